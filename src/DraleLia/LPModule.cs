using System;
using System.Xml;
using PelteLin.NET;

namespace DraleLia
{
	/// <summary>
	/// One Module entry of the project XML (the item of Projectfile). readFromNodeList reads the
	/// Module element, addModuleToXML writes it back below LicenceModules for the licence file.
	/// Successor of clModule_VERALTET: the ID is ModuleID, IsSerial and ModuleType are numbers.
	/// </summary>
	public class LPModule
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); 

		private string sModuleID = "";
		private string sModuleName = "";
		private int iModuleType;
		private int iIsSerial;
		private bool bIsConfiguredForALG;
		private bool bDemoversion;
		private string sValue = "";
		private bool bFixedValue;
		private bool bAbsoluteLics;
		private int iDays;
		private bool bAbsoluteDays;
		private string sValidUntilDay = "";
		private int iWebActivation;
		private bool bForceOnlineCheck;
		private string sEndOfVerification = "";
		private int iLicenceMoveType;
		/// <summary>
		/// -2 is the value for "no CheckModuleDays node"; WebProject.getCheckModuleDays then uses
		/// the project's CheckLicenceDays.
		/// </summary>
		private int iCheckModuleDays = -2;
		private int iActivationStateAfterCPon;

		public LPModule()
		{
		}

		#region properties
		public string ModuleID
		{
			get { return sModuleID; }
			set { sModuleID = value; }
		}

		public string ModuleName
		{
			get { return sModuleName; }
			set { sModuleName = value; }
		}

		/// <summary>
		/// Module type 1 to 7 (user, computer, counter, yes/no, item, concurrent, usage); 0 unknown.
		/// </summary>
		public int ModuleType
		{
			get { return iModuleType; }
		}

		/// <summary>
		/// Letter of the module type, empty for a type outside 1 to 7.
		/// </summary>
		public string ModuleTypeChar
		{
			get
			{
				string result = "";
				if (iModuleType >= 1 && iModuleType <= 7)
				{
					result = "uscyira".Substring(iModuleType - 1, 1);
				}
				return result;
			}
		}

		/// <summary>
		/// 1 when the module uses serial numbers, else 0.
		/// </summary>
		public int IsSerial
		{
			get { return iIsSerial; }
		}

		public bool IsConfiguredForALG
		{
			get { return bIsConfiguredForALG; }
			set { bIsConfiguredForALG = value; }
		}

		public int CheckModuleDays
		{
			get { return iCheckModuleDays; }
		}

		public int ActivationStateAfterCPon
		{
			get { return iActivationStateAfterCPon; }
		}
		#endregion

		#region methods
		/// <summary>
		/// Maps a module type given as number, name or letter to 1..7; unknown text gives 0.
		/// </summary>
		private static int moduleTypeFromString(string value)
		{
			int result = SWUtil.strToIntDef(value, -1);
			if (result < 0)
			{
				switch (value.Trim().ToLower())
				{
					case "user":
					case "u":
						result = 1;
						break;
					case "computer":
					case "s":
						result = 2;
						break;
					case "counter":
					case "c":
						result = 3;
						break;
					case "yesno":
					case "y":
						result = 4;
						break;
					case "item":
					case "i":
						result = 5;
						break;
					case "concurrent":
					case "r":
						result = 6;
						break;
					case "usage":
					case "a":
						result = 7;
						break;
					default:
						result = 0;
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Reads a Module element of the project XML. The ID comes from ModuleNumber, or from
		/// ModuleID when that node is absent. Returns 0, or 3002 when reading fails.
		/// </summary>
		public int readFromNodeList(XmlNode element)
		{
			int result = 0;
			try
			{
				if (element.SelectSingleNode("ModuleNumber") != null)
					ModuleID = element.SelectSingleNode("ModuleNumber").InnerText;
				else
					ModuleID = LPUtils.getStringFromNode(element, "ModuleID", "");
				ModuleName = LPUtils.getStringFromNode(element, "ModuleName", "");
				iModuleType = moduleTypeFromString(LPUtils.getStringFromNode(element, "ModuleType", ""));
				iIsSerial = LPUtils.getBoolFromNode(element, "IsSerial", false) ? 1 : 0;
				bDemoversion = LPUtils.getBoolFromNode(element, "Demoversion", false);
				sValue = LPUtils.getStringFromNode(element, "Value", "");
				bFixedValue = LPUtils.getBoolFromNode(element, "FixedValue", false);
				bAbsoluteLics = LPUtils.getBoolFromNode(element, "AbsoluteLics", false);
				iDays = LPUtils.getIntFromNode(element, "Days", 0);
				bAbsoluteDays = LPUtils.getBoolFromNode(element, "AbsoluteDays", false);
				sValidUntilDay = LPUtils.getStringFromNode(element, "ValidUntilDay", "");
				iWebActivation = LPUtils.getIntFromNode(element, "WebActivation", 0);
				bForceOnlineCheck = LPUtils.getBoolFromNode(element, "ForceOnlineCheck", false);
				sEndOfVerification = LPUtils.getStringFromNode(element, "EndOfVerification", "");
				iLicenceMoveType = LPUtils.getIntFromNode(element, "LicenceMoveType", 0);
				iCheckModuleDays = LPUtils.getIntFromNode(element, "CheckModuleDays", -2);
				iActivationStateAfterCPon = LPUtils.getIntFromNode(element, "ActivationStateAfterCPon", 0);
			}
			catch (Exception ex)
			{
				log.Error("LPModule.readFromNodeList in project XML failed", ex);
				result = 3002;
			}
			return result;
		}

		/// <summary>
		/// add module as a Module node to the LicenceModules node of an xml doc
		/// </summary>
		/// <param name="parent">XML node representing the LicenceModules-Node</param>
		/// <param name="doc">XML document which contains the parent</param>
		public void addModuleToXML(XmlElement parent, XmlDocument doc)
		{
			try
			{
				XmlElement nodeMod = doc.CreateElement("Module");
				LPUtils.addSimpleXMLElement("ModuleID", this.ModuleID, nodeMod, doc);
				LPUtils.addSimpleXMLElement("ModuleName", this.ModuleName, nodeMod, doc);
				LPUtils.addSimpleXMLElement("ModuleType", System.Convert.ToString(this.ModuleType), nodeMod, doc);
				LPUtils.addSimpleXMLElement("IsSerial", System.Convert.ToString(this.IsSerial == 1), nodeMod, doc);
				LPUtils.addSimpleXMLElement("Demoversion", System.Convert.ToString(bDemoversion), nodeMod, doc);
				LPUtils.addSimpleXMLElement("Value", sValue, nodeMod, doc);
				LPUtils.addSimpleXMLElement("FixedValue", System.Convert.ToString(bFixedValue), nodeMod, doc);
				LPUtils.addSimpleXMLElement("AbsoluteLics", System.Convert.ToString(bAbsoluteLics), nodeMod, doc);
				LPUtils.addSimpleXMLElement("Days", System.Convert.ToString(iDays), nodeMod, doc);
				LPUtils.addSimpleXMLElement("AbsoluteDays", System.Convert.ToString(bAbsoluteDays), nodeMod, doc);
				LPUtils.addSimpleXMLElement("ValidUntilDay", sValidUntilDay, nodeMod, doc);
				LPUtils.addSimpleXMLElement("WebActivation", System.Convert.ToString(iWebActivation), nodeMod, doc);
				LPUtils.addSimpleXMLElement("ForceOnlineCheck", System.Convert.ToString(bForceOnlineCheck), nodeMod, doc);
				LPUtils.addSimpleXMLElement("EndOfVerification", sEndOfVerification, nodeMod, doc);
				LPUtils.addSimpleXMLElement("LicenceMoveType", System.Convert.ToString(iLicenceMoveType), nodeMod, doc);
				LPUtils.addSimpleXMLElement("CheckModuleDays", System.Convert.ToString(this.CheckModuleDays), nodeMod, doc);
				LPUtils.addSimpleXMLElement("ActivationStateAfterCPon", System.Convert.ToString(this.ActivationStateAfterCPon), nodeMod, doc);
				parent.AppendChild(nodeMod);
			}
			catch (Exception ex)
			{
				log.Error("Error building module as XML!", ex);
			}
		}
		#endregion
	}
}
