/*
 * Holds one configuration entry: its name, its text value, a visible flag, a system flag and an
 * integer tag. addConfigToXML writes the entry as a "Config" element, and
 * LPConfigs.readConfigsFromProjectXML reads such elements back. The constructor that takes a
 * collection stores its owning LPConfigs.
 */
using System;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using PelteLin.NET;


namespace DraleLia
{
	/// <summary>
	/// hold information for configvalue
	/// </summary>
	public class LPConfig
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); 
		private string sConfigname = "";
		private string sConfigvalue = "";
		private LPConfigs collection = null;
		/// <summary>
		/// These defaults apply only to entries built in code. The XML reader sets every flag
		/// explicitly and uses false for a missing visible attribute.
		/// </summary>
		private bool bIsVisible = true;
		private bool bIsSystem = false;
		private int iTag = 0;

		#region properties
		public string Configname
		{
			get { return sConfigname;}
			set { sConfigname = value;}
		}

		public string Configvalue
		{
			get { return sConfigvalue;}
			set { sConfigvalue = value;}
		}

		public bool IsSystem
		{
			get { return bIsSystem; }
			set { bIsSystem = value; }
		}

		public bool isVisible
		{
			get { return bIsVisible; }
			set { bIsVisible = value; }
		}

		public int Tag
		{
			get { return iTag; }
			set { iTag = value; }
		}
		#endregion

		#region constructor
		public LPConfig()
		{
		}

		public LPConfig(LPConfigs coll)
		{
			collection = coll;
		}
		#endregion

		#region methods

		
		/// <summary>
		/// add config as a node to an xml doc
		/// </summary>
		/// <param name="configsnode">XML node representing the Configs-Node</param>
		/// <param name="xmldoc">XML document which contains the configsnode</param>
		public void addConfigToXML(XmlNode configsnode, XmlDocument xmldoc)
		{
			try
			{
				XmlElement elConfig = xmldoc.CreateElement("Config");

				// The value goes in as element text, so XmlDocument escapes any markup characters
				// in it.
				elConfig.InnerText = this.Configvalue; 

				XmlAttribute attrName = xmldoc.CreateAttribute("name");
				attrName.Value = this.Configname;
				elConfig.Attributes.Append( attrName );
				XmlAttribute attrVisible = xmldoc.CreateAttribute("visible");
				// Convert.ToString on a bool writes "True" or "False". On reading, LPConfigs
				// parses these strings with SWUtil.isStrNo and isStrYes.
				attrVisible.Value = System.Convert.ToString(this.isVisible);
				elConfig.Attributes.Append( attrVisible );
				XmlAttribute attrSystem = xmldoc.CreateAttribute("system");
				attrSystem.Value = System.Convert.ToString(this.IsSystem);
				elConfig.Attributes.Append( attrSystem );
				XmlAttribute attrTag = xmldoc.CreateAttribute("tag");
				attrTag.Value = System.Convert.ToString(this.Tag);
				elConfig.Attributes.Append( attrTag );

				// The element is attached only after all four attributes are set, so an exception
				// earlier leaves configsnode unchanged.
				configsnode.AppendChild(elConfig);

			}
			catch (Exception ex)
			{
				// Errors are logged and swallowed, and the caller gets no indication that the
				// entry is missing from the output.
				log.Error("Error building config as XML!",ex);
			}
		}
		#endregion
	}
}
