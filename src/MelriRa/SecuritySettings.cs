/*
 * Reads and writes the website activation settings, a restricted IP address list and a password,
 * in an XML file located through SWUtil.getAppConfig with key SecuritySettingsFile and
 * pagecontent\SecuritySettings.xml as second argument. SecuritySettings creates one
 * WebsiteActivation in its constructor; ReadConfiguration fills it from the
 * SecuritySettings/WebsiteActivation element, and WriteConfiguration puts its two values back into
 * that element of the same file. Both methods log any exception and return false instead of
 * throwing.
 */
using System;
using System.Xml;
using PelteLin.NET;

using log4net;

namespace MelriRa
{
	public class SecuritySettings
	{
		private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private WebsiteActivation waObj = null;
		public WebsiteActivation WebsiteActivation
		{
			get { return waObj; }
			set { waObj = value; }
		}

		public SecuritySettings()
		{
			waObj = new WebsiteActivation();
		}

		public bool ReadConfiguration()
		{
			bool bRetVal = true;
			try
			{
				XmlNode xNodeRoot;
				XmlNode xNodeWA;
				XmlNode xNode;

				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.Load(SWUtil.getAppConfig("SecuritySettingsFile", @"pagecontent\SecuritySettings.xml", true));

				// A missing SecuritySettings root or WebsiteActivation element leaves a null node,
				// and the resulting exception makes the method return false; missing child
				// elements only leave the current values, empty after construction, in place.
				xNodeRoot = xmlDoc.SelectSingleNode("SecuritySettings");
				xNodeWA = xNodeRoot.SelectSingleNode("WebsiteActivation");

				// RestrictedIPAddresses: 
				xNode = xNodeWA.SelectSingleNode("RestrictedIPAddresses");
				if (xNode != null)
				{
					waObj.RestrictedIPAddresses = xNode.InnerText;
				}
				// Password: 
				xNode = xNodeWA.SelectSingleNode("Password");
				if (xNode != null)
				{
					waObj.Password = xNode.InnerText;
				}
				
			}
			catch (Exception exc)
			{
				bRetVal = false; 
				log.Error("Error in SecuritySettings.ReadConfiguration: ", exc);
			}
			return bRetVal;
		}  // ReadConfiguration


		public bool WriteConfiguration()
		{
			bool bRetVal = true;
			XmlNode xNode = null;
			try
			{
				string confSetFile;

				XmlDocument xmlDoc = new XmlDocument();
				confSetFile = 		SWUtil.getAppConfig("SecuritySettingsFile", @"pagecontent\SecuritySettings.xml", true);
				xmlDoc.Load(confSetFile);

				// RestrictedIPAddresses: 
				xNode = xmlDoc.SelectSingleNode("SecuritySettings/WebsiteActivation/RestrictedIPAddresses");
				xNode.InnerText = waObj.RestrictedIPAddresses;
				// Password: 
				xNode = xmlDoc.SelectSingleNode("SecuritySettings/WebsiteActivation/Password");
				xNode.InnerText = waObj.Password;
				
				// The loaded document is saved back to the same path, so content outside the two
				// elements is kept.
				xmlDoc.Save(confSetFile);
			}
			catch (Exception exc)
			{
				bRetVal = false; 
				log.Error("Error in SecuritySettings.ReadConfiguration: ", exc);
			}
			return bRetVal;
		}  // WriteConfiguration


	}  // SecuritySettings
	

	public class WebsiteActivation
	{
		private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private string sRestrictedIPAddresses;
		private string sPassword;  // The password given by user. The user gets this password from admin via phone or email!

		public string RestrictedIPAddresses
		{
			get { return sRestrictedIPAddresses; }
			set { sRestrictedIPAddresses = value; }
		}

		public string Password
		{
			get { return sPassword; }
			set { sPassword = value; }
		}

		public WebsiteActivation()
		{
			sRestrictedIPAddresses = "";
			sPassword = "";
		}

	}  // WebsiteActivation



}
