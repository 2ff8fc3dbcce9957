using System;
using System.Xml;
using log4net;
using MKLanguageCollection;
using System.IO;
using PelteLin.NET;
using System.Reflection;

namespace MelriRa
{
    /// <summary>
	/// configurations for data-page (always separately for english and french):
	///		- interval in which the license file can be generated, e.g. every day or every two minutes
	///		- how many requests can be requested from one host in this interval
	///		- which protocol should be used (http or https)
	///		- password for the accessing the data-page
	///		- (if you change these setting please don't forget to change the respective page)
	///		# XML-Structure: see method StoreXml or ReadSettings
	/// </summary>
	public class DataPageSettings
	{
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		// different intervals, e.g. 'every two hours' or 'every three days'
		// -> IntervalType specifies what 'day' or 'hour' means
		public const int INTERVAL_TYPE_DAYS = 1;
		/// <summary>
		/// StoreXml writes these values as "day", "hour" and "minute". CheckIntervalType maps text
		/// back to them.
		/// </summary>
		public const int INTERVAL_TYPE_HOURS = 2;
		public const int INTERVAL_TYPE_MINUTES = 3;
		private int intervaltype;
		public int IntervalType { get { return this.intervaltype; } set { this.intervaltype = value; } }

		// maximum number of request from one specific host with one specific customer number in the given interval
		private int maxrequests;
		public int MaxRequests { get { return this.maxrequests; } set { this.maxrequests = value; } }

		// length of the period
		private int interval;
		public int Interval { get { return this.interval; } set { this.interval = value; } }

		private bool https;
		public bool Https { get { return this.https; } set { https = value; } }

		// the password which is needed to access the data pages
		public string Password { get; set; }

		// constructor setting default values
		public DataPageSettings()
		{
			// These values stay in effect when the file lacks a setting or holds an unrecognised
			// type.
			this.intervaltype = DataPageSettings.INTERVAL_TYPE_HOURS;
			this.maxrequests = 30;
			this.interval = 3;
			this.https = false;
			this.Password = string.Empty;
		}

		// store XML file at %filename%
		// -> look at ReadSettings for the structure of the XML file
		public string StoreXml(string filename, string language)
		{
			// Returns "" on success, otherwise a localized error text.
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;

			try
			{
				// the XML file must already exist, missing settings are added to it
				if (File.Exists(filename))
				{
					doc.Load(filename);

					// interval
					XmlNode node;
					// Each setting is found by its id child. A missing setting is appended under
					// the settings root. If that root is missing, or an existing setting has no
					// value child, the write throws and the unexpected-error text is returned.
					XmlNode node_interval = doc.SelectSingleNode("settings/setting[id='interval']");
					if (node_interval == null)
					{
						node_interval = doc.CreateElement("setting");
						node = doc.CreateElement("id");
						node.InnerText = "interval";
						node_interval.AppendChild(node.Clone());
						node = doc.CreateElement("value");
						node_interval.AppendChild(node.Clone());
						doc.SelectSingleNode("settings").AppendChild(node_interval);
					}
					node_interval.SelectSingleNode("value").InnerText = this.interval.ToString();

					// type
					XmlNode node_type = doc.SelectSingleNode("settings/setting[id='type']");
					if (node_type == null)
					{
						node_type = doc.CreateElement("setting");
						node = doc.CreateElement("id");
						node.InnerText = "type";
						node_type.AppendChild(node.Clone());
						node = doc.CreateElement("value");
						node_type.AppendChild(node.Clone());
						doc.SelectSingleNode("settings").AppendChild(node_type);
					}
					// An intervaltype outside 1 to 3 leaves the stored type value as it was.
					switch (this.intervaltype)
					{
						case DataPageSettings.INTERVAL_TYPE_DAYS:
							node_type.SelectSingleNode("value").InnerText = "day";
							break;
						case DataPageSettings.INTERVAL_TYPE_HOURS:
							node_type.SelectSingleNode("value").InnerText = "hour";
							break;
						case DataPageSettings.INTERVAL_TYPE_MINUTES:
							node_type.SelectSingleNode("value").InnerText = "minute";
							break;
					}

					// maximum number of requests
					XmlNode node_maxrequests = doc.SelectSingleNode("settings/setting[id='maxrequests']");
					if (node_maxrequests == null)
					{
						node_maxrequests = doc.CreateElement("setting");
						node = doc.CreateElement("id");
						node.InnerText = "maxrequests";
						node_maxrequests.AppendChild(node.Clone());
						node = doc.CreateElement("value");
						node_maxrequests.AppendChild(node.Clone());
						doc.SelectSingleNode("settings").AppendChild(node_maxrequests);
					}
					node_maxrequests.SelectSingleNode("value").InnerText = this.maxrequests.ToString();

					// protocol https
					XmlNode node_https = doc.SelectSingleNode("settings/setting[id='https']");
					if (node_https == null)
					{
						node_https = doc.CreateElement("setting");
						node = doc.CreateElement("id");
						node.InnerText = "https";
						node_https.AppendChild(node.Clone());
						node = doc.CreateElement("value");
						node_https.AppendChild(node.Clone());
						doc.SelectSingleNode("settings").AppendChild(node_https);
					}
					node_https.SelectSingleNode("value").InnerText = (this.https) ? "true" : "false";

					// password
					XmlNode node_password = doc.SelectSingleNode("settings/setting[id='password']");
					if (node_password == null)
					{
						node_password = doc.CreateElement("setting");
						node = doc.CreateElement("id");
						node.InnerText = "password";
						node_password.AppendChild(node.Clone());
						node = doc.CreateElement("value");
						node_password.AppendChild(node.Clone());
						doc.SelectSingleNode("settings").AppendChild(node_password);
					}
					node_password.SelectSingleNode("value").InnerText = this.Password;

					// The loaded document is saved back as a whole, so elements other than these
					// five are kept.
					doc.Save(filename);
				}
				else
				{
                    log.Error("Error while saving configuration " + filename + " configuration: file doesn't exist");
					return LanguageCollection.getTextForID(language, 509);
				}
			}
			catch (Exception ex)
			{
                log.Error("Unable to store data page settings for " + filename + ":", ex);
				return LPWASLanguageCollection.getErrorText(language, "unexpected.error");
			}

			return "";
		}

		// read XML file from %filename%
		// if doesn't exist then create one with default values
		public string ReadSettings(string filename, string language)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;

			// read XML file or write one with default values
			if (File.Exists(filename))
			{
				// The load is outside the try, so an exception from a malformed file reaches the
				// caller instead of returning 508.
				doc.Load(filename);
				XmlNodeList settings = doc.GetElementsByTagName("setting");
				if (settings.Count > 0)
				// read config file
				{
					try
					{
						for (int i = 0; i < settings.Count; i++)
						{
							// Ids are matched case-insensitively and unknown ids are ignored. If
							// an id repeats, the last one wins. A setting with no id or value
							// child throws and returns text 508, and the values read before it are
							// kept.
							switch (settings.Item(i).SelectSingleNode("id").InnerText.ToLower())
							{
								case "interval":
									// A non-numeric value throws here and returns text 508.
									this.interval = Convert.ToInt32(settings.Item(i).SelectSingleNode("value").InnerText, 10);
									break;
								case "type":
									this.CheckIntervalType(settings.Item(i).SelectSingleNode("value").InnerText);
									break;
								case "maxrequests":
									this.maxrequests = Convert.ToInt32(settings.Item(i).SelectSingleNode("value").InnerText, 10);
									break;
								case "https":
									this.https = SWUtil.isStrYes(settings.Item(i).SelectSingleNode("value").InnerText);
									break;
								case "password":
									this.Password = settings.Item(i).SelectSingleNode("value").InnerText;
									break;
							}
						}
					}
					catch (Exception ex)
					{
						log.Error("Error while reading configuration " + filename + ": ", ex);
						return LanguageCollection.getTextForID(language, 508);
					}
				}
			}
			else
			{
				// A missing file is created with these defaults and "" is returned. This object is
				// not loaded from them and keeps the constructor values.
				string content = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
					"<settings>" +
						"<setting>" +
							"<id>interval</id>" +
							"<value>1</value>" +
						"</setting>" +
						"<setting>" +
							"<id>type</id>" +
							"<value>minute</value>" +
						"</setting>" +
						"<setting>" +
							"<id>maxrequests</id>" +
							"<value>30</value>" +
						"</setting>" +
						"<setting>" +
							"<id>https</id>" +
							"<value>true</value>" +
						"</setting>" +
						"<setting>" +
							"<id>password</id>" +
							"<value>true</value>" +
						"</setting>" +
					"</settings>";

				// StreamWriter writes UTF-8 by default, which matches the declaration in the
				// content.
				StreamWriter sw = new StreamWriter(filename);
				sw.Write(content);
				sw.Close();
			}

			return "";
		}

		// read type of interval
		private void CheckIntervalType(string type)
		{
			// The checks run in the order day, hour, minute, and the first match wins. A value
			// matching none leaves intervaltype unchanged.
			if (this.IntervalIsDay(type))
			{
				this.intervaltype = DataPageSettings.INTERVAL_TYPE_DAYS;
				return;
			}
			if (this.IntervalIsHour(type))
			{
				this.intervaltype = DataPageSettings.INTERVAL_TYPE_HOURS;
				return;
			}
			if (this.IntervalIsMinute(type))
			{
				this.intervaltype = DataPageSettings.INTERVAL_TYPE_MINUTES;
				return;
			}
		}

		// returns true if value is one of the possible values for 'day'
		private bool IntervalIsDay(string type)
		{
			bool ret = false;
			// Case-insensitive. The value must be exactly "d" or "t", or contain "day" or "tag";
			// for example "Tage" and "days" both match.
			if (type.ToLower() == "d" || type.ToLower().IndexOf("day") != -1 ||
				type.ToLower() == "t" || type.ToLower().IndexOf("tag") != -1)
			{
				ret = true;
			}
			return ret;
		}

		// returns true if value is one of the possible values for 'hour'
		private bool IntervalIsHour(string type)
		{
			bool ret = false;
			if (type.ToLower() == "h" || type.ToLower().IndexOf("hour") != -1 ||
				type.ToLower() == "std" || type.ToLower().IndexOf("stunde") != -1)
			{
				ret = true;
			}
			return ret;
		}

		// returns true if value is one of the possible values for 'minute'
		private bool IntervalIsMinute(string type)
		{
			bool ret = false;
			// Any value containing "min" matches, for example "Minuten" or "min".
			if (type.ToLower() == "m" || type.ToLower().IndexOf("minute") != -1 ||
				type.ToLower().IndexOf("min") != -1)
			{
				ret = true;
			}
			return ret;
		}
	}
}
