/*
 * Models a menu: LPWASMenuItem holds one entry's text, URL, CSS class, target and description, and
 * LPWASMenuItems is a typed CollectionBase of them that also carries a header, user name and
 * version. Items are looked up by index or by Text, and Sorted copies the collection ordered by
 * Text.
 */
using System;
using System.Web;
using System.Collections;
using log4net;

namespace MelriRa
{
	public class LPWASMenuItem
	{
		private string text;
		private string url;
		private string cssclass;
		private string target;
		private string description;

		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		public string Url
		{
			get { return url; }
			set { url = value; }
		}

		public string CssClass
		{
			get { return cssclass; }
			set { cssclass = value; }
		}

		public string Target
		{
			get { return target; }
			set { target = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}
		
		/// <summary>
		/// Without a description argument, Description becomes "" rather than null.
		/// </summary>
		public LPWASMenuItem (string text, string url, string cssclass, string target)
		{
			Text = text;
			Url = url;
			CssClass = cssclass;
			Target = target;
			Description = "";
		}

		public LPWASMenuItem (string text, string url, string cssclass, string target, string description)
		{
			Text = text;
			Url = url;
			CssClass = cssclass;
			Target = target;
			Description = description;
		}
	}

	/// <summary>
	/// Represents a collection of menu items.
	/// </summary>
	public class LPWASMenuItems : System.Collections.CollectionBase
	{
		private string header;
		public string Header
		{
			get { return header; }
			set { header = value; }
		}

		private string username;
		public string Username
		{
			get { return username; }
			set { username = value; }
		}

		private string version;
		public string Version
		{
			get { return version; }
			set { version = value; }
		}

		public LPWASMenuItems Sorted
		{
			get
			{
				// Sorted sorts only the texts, using ArrayList.Sort's default culture-sensitive
				// comparison, then maps each text back through Get(string). Two items with the
				// same Text both map to the first of them, so that item appears twice and the
				// other is dropped; a null Text makes ToString throw.
				ArrayList liste = new ArrayList();
				LPWASMenuItems menu = new LPWASMenuItems(); 
				menu.Header = header;
				menu.Username = username;
				menu.Version = version;
				for (int i=0;i<this.Count;i++)
				{
					liste.Add(this.Get(i).Text);
				}
				liste.Sort();
				for (int j=0;j<liste.Count;j++)
				{
					menu.Add(this.Get(liste[j].ToString()));
				}
				return menu;
			}
		}

		public LPWASMenuItems()
		{
			Header = "";
			Username = "";
			Version = "";
		}

		public LPWASMenuItems(string header, string username, string version)
		{
			Header = header;
			Username = username;
			Version = version;
		}

		public void Add(LPWASMenuItem obj)
		{
			List.Add(obj);
		}

		public void Insert(int index, LPWASMenuItem obj)
		{
			List.Insert(index, obj);
		}

		public LPWASMenuItem Get(int index)
		{
			return (LPWASMenuItem)List[index];
		}

		public LPWASMenuItem Get(string text)
		{
			// Linear search with ordinal, case-sensitive ==; returns the first match or null.
			for (int i=0; i<this.Count;i++)
			{
				if (this.Get(i).Text == text)
				{
					return this.Get(i);
				}
			}
			return null;
		}
	}
}
