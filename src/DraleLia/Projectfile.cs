/*
 * Holds a project's license settings as public fields plus the list of modules, which is stored in
 * the ArrayList itself, and the project's Configs. readFromXML loads a ProjectXML file: it reads
 * every setting from LicenceProtector/Default with a fallback value, turns textual levels into
 * numbers, adds each Module element as an LPModule, and reads Configs only if the modules were
 * read without error. It returns 0, or an error code from 3070 to 3079. buildXMLstring goes the
 * other way: it writes the settings, the modules via addModuleToXML and the configs via
 * addConfigToXML into one XML string. In that string only ProjectSecureKey is encoded, with the
 * project password.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using PelteLin.NET;
namespace DraleLia
{	
	/// <summary>
	/// hold license file properties
	/// </summary>
	public class Projectfile : ArrayList	
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); 
		/// <summary>
		/// Integer and bool fields without an initializer stay 0 or false until readFromXML runs.
		/// </summary>
		public int CopyProtection;
		public int DefaultDiffPct;
		public string ProjectSecureKey = "";
		public string ReadKey = "";
		public string WriteKey = "";
		public string WriteKeyProtected = "";
		public string ReadKeyProtected = "";
		public string ProjectName = "";
		public string NameLicenceFile = "";
		public string CustomerName = "";
		public string TagValue = "";
		public string Filename = "";
		public string WebServiceURL = "";
		public bool ShowWAStartPage = true;
		public bool ShowWAProgressPage = true;
		public bool ShowWAResultPage = true;
		/// <summary>
		/// After readFromXML this is either the number found in the file or 1 for the text
		/// "advanced", and 0 otherwise.
		/// </summary>
		public int SecurityLevel;
		public int TamperDetectionMode;
		public int TamperDetectionDays;
		public int TamperDetectionGraceTimes;
		public int LicenceVerification;
		public string EndVerification = "";
		public string Manufacturers = "";
		public int NextLicFileKey;
		public bool AllowChangeWASURL = true;
		public bool AllowSetVal = true;
		public bool TamperDetection;
		public int ConcurrentUserLevel;
		public int CheckInterval;
		public string Reseller = "";
		public string AppVersion = "";
		public int DiffPct;
		public bool AllowApplySerialKey = true;
		public string MainModuleID = "";

		/// <summary>
		/// Created once with the object. Reading clears and refills it in place, so references to
		/// it stay valid.
		/// </summary>
		public LPConfigs Configs = new LPConfigs();
		public bool UseAlwaysAllModulesForCPSwOn;
		public bool NoKeys;

		public Projectfile()
		{
		}


		/// <summary>
		/// indexed default property - returns LPModule base class
		/// </summary>
		new public LPModule this[int index]
		{
			get
			{
				// Returns null for entries that are not LPModule objects.
				return base[index] as LPModule;
			}
			set
			{
				base[index] = value;
			}
		}

		/// <summary>
		/// indexed by key property - returns LPModule base class
		/// </summary>
		public LPModule this[string moduleid]
		{
			get
			{
				for ( int i=0; i<this.Count; i++ )
				{
					LPModule mod = this[i];
					// An entry matches when the key equals either its ModuleID or its ModuleName
					// (case-sensitive). The first match is returned, and null when there is none.
					if( mod.ModuleID == moduleid || mod.ModuleName == moduleid)
					{
						return mod;
					}
				}
				return null;
			}
			set
			{
				for ( int i=0; i<this.Count; i++ )
				{
					// Replaces every match and adds nothing when there is no match.
					if ( this[i].ModuleID == moduleid || this[i].ModuleName == moduleid) 
					{
						this[i] = value;
					}
				}
			}
		}

		/// <summary>
		/// read the contents of an xml file into an projectfile structure
		/// </summary>
		/// <param name="filename">Name of XML file</param>
		/// <returns>retcode</returns>
		public int readFromXML(string filename)
		{
			int iRes = 0;
			try
			{
				// A missing file returns 3079 without throwing.
				System.IO.FileInfo fiTestforFile = new System.IO.FileInfo (filename);
				if (fiTestforFile.Exists)
				{
					System.Xml.XmlDocument doc = new XmlDocument();
					// Stops XmlDocument from fetching external DTDs or entities while loading.
					doc.XmlResolver = null;
					doc.Load(filename); 

					log.Debug("ProjectXML "+filename+" successfully opened.");
					// Only the module list is cleared. The scalar fields are overwritten one by
					// one below, so if Default is missing they keep their earlier values.
					this.Clear();

					XmlNode node = doc.SelectSingleNode("LicenceProtector");
					if (node != null)
					{
						XmlNode nDefault = node.SelectSingleNode("Default");
						if (nDefault != null)
						{
							// Each getter is given the value used when the element is absent. For
							// example, NextLicFileKey falls back to 1 and the Show* and Allow*
							// flags fall back to true.
							this.CopyProtection	    = LPUtils.getIntFromNode(nDefault,  "CopyProtection", 0);
							this.DefaultDiffPct     = LPUtils.getIntFromNode(nDefault,  "DefaultDiffPct", 0);
							this.Manufacturers      = LPUtils.getStringFromNode(nDefault,  "Manufacturers", "");
							this.ProjectSecureKey   = LPUtils.getStringFromNode(nDefault, "ProjectSecureKey", "");
							this.ReadKeyProtected   = LPUtils.getStringFromNode(nDefault, "ReadKeyProtected", "");
							this.WriteKeyProtected  = LPUtils.getStringFromNode(nDefault, "WriteKeyProtected", "");
							this.WriteKey           = LPUtils.getStringFromNode(nDefault, "WriteKey", "");
							this.ReadKey			= LPUtils.getStringFromNode(nDefault, "ReadKey", "");
							this.ProjectName	    = LPUtils.getStringFromNode(nDefault,  "ProjectName", "");
							this.NameLicenceFile    = LPUtils.getStringFromNode(nDefault,  "NameLicenceFile", "");
							this.CustomerName	    = LPUtils.getStringFromNode(nDefault,  "CustomerName", "");
							this.TagValue		    = LPUtils.getStringFromNode(nDefault,   "TagValue", "");
							this.WebServiceURL	    = LPUtils.getStringFromNode(nDefault,  "WebServiceURL", "");
							this.ShowWAStartPage    = LPUtils.getBoolFromNode(nDefault,  "ShowWAStartPage", true);
							this.ShowWAProgressPage = LPUtils.getBoolFromNode(nDefault,  "ShowWAProgressPage", true);
							this.ShowWAResultPage   = LPUtils.getBoolFromNode(nDefault,  "ShowWAResultPage", true);
							this.AllowChangeWASURL  = LPUtils.getBoolFromNode(nDefault,  "AllowChangeWASURL", true);
							this.AllowSetVal        = LPUtils.getBoolFromNode(nDefault,  "AllowSetVal", true);
							// Tamper detection is on by default when the element is absent.
							this.TamperDetection    = LPUtils.getBoolFromNode(nDefault,  "TamperDetection", true);

							// First tries a numeric value. If the result is -1, the text is
							// checked instead: " Advanced " is trimmed and lower-cased to
							// "advanced" and gives 1; any other text gives 0.
							this.SecurityLevel		= LPUtils.getIntFromNode(nDefault, "SecurityLevel", -1);
							if (SecurityLevel == -1)
							{
								string secLevel          = LPUtils.getStringFromNode(nDefault,  "SecurityLevel", "");
								if (secLevel.Trim().ToLower() == "advanced") 
								{
									this.SecurityLevel = 1;
								}
								else
								{ 
									this.SecurityLevel = 0;
								}
							}

							this.TamperDetectionMode = LPUtils.getIntFromNode   (nDefault, "TamperDetectionMode", -1);
							if (TamperDetectionMode == -1)
							{
								// Mapping: "auto" to 1, "manual" to 2, "online" to 3, and anything
								// else, including an empty string, to 0.
								string sTdm = LPUtils.getStringFromNode(nDefault,  "TamperDetectionMode", "").Trim().ToLower();
								switch (sTdm)
								{
									case "auto" :
										TamperDetectionMode = 1;
										break;
									case "manual" : 
										TamperDetectionMode = 2;
										break;
									case "online" : 
										TamperDetectionMode = 3;
										break;
									default:
										TamperDetectionMode = 0;
										break;
								}
							}

							// No text fallback here, so -1 stays when the number is not available.
							this.TamperDetectionDays  = LPUtils.getIntFromNode(nDefault,  "TamperDetectionDays", -1);
							this.TamperDetectionGraceTimes = LPUtils.getIntFromNode(nDefault, "TamperDetectionGraceTimes", 0);
							this.ConcurrentUserLevel  = LPUtils.getIntFromNode(nDefault, "ConcurrentUserLevel", -1);
							// Same fallback as SecurityLevel: "light" gives 1 and any other text
							// gives 0.
							if (ConcurrentUserLevel == -1)
							{
								string sCul  = LPUtils.getStringFromNode(nDefault,  "ConcurrentUserLevel", "");
								if (sCul.Trim().ToLower() == "light")
								{
									ConcurrentUserLevel = 1;
								}
								else
								{
									ConcurrentUserLevel = 0;
								}
							}
							
							this.CheckInterval		 = LPUtils.getIntFromNode(nDefault, "CheckInterval", -1);
							this.DiffPct			 = LPUtils.getIntFromNode(nDefault, "DiffPct", 0);
							this.NextLicFileKey		 = LPUtils.getIntFromNode(nDefault, "NextLicFileKey", 1);
							this.LicenceVerification = LPUtils.getIntFromNode(nDefault, "LicenceVerification", -1);

							if (LicenceVerification == -1)
							{
								// Mapping: "on" to 1, "frozen" to 2, "deactivated" to 3, and
								// anything else to 0.
								string sLv = LPUtils.getStringFromNode(nDefault, "LicenceVerification", "").Trim().ToLower();
								switch(sLv)
								{
									case "on" :
										LicenceVerification = 1;
										break;
									case "frozen":
										LicenceVerification = 2;
										break;
									case "deactivated":
										LicenceVerification = 3;
										break;
									default :
										LicenceVerification = 0;
										break;
								}
							}
							this.EndVerification     =  LPUtils.getStringFromNode(nDefault,  "EndVerification", "");
							this.Reseller            =  LPUtils.getStringFromNode(nDefault,  "Reseller", "");
							this.AppVersion          =  LPUtils.getStringFromNode(nDefault,  "AppVersion", "");
							this.AllowApplySerialKey =  LPUtils.getBoolFromNode(nDefault,    "AllowApplySerialKey", true);
							this.MainModuleID        =  LPUtils.getStringFromNode(nDefault,  "MainModuleID", "");
							this.UseAlwaysAllModulesForCPSwOn = LPUtils.getBoolFromNode(nDefault,  "UseAlwaysAllModulesForCPSwOn", false);
							this.NoKeys				 = LPUtils.getBoolFromNode(nDefault, "NoKeys", false); 
							this.AppVersion			 = LPUtils.getStringFromNode(nDefault, "AppVersion", "");
							// GetElementsByTagName finds Module elements at any depth in the whole
							// document, not only under LicenceProtector.
							XmlNodeList el = doc.GetElementsByTagName("Module");
							if (el != null)
							{
								foreach (XmlNode element in el)
								{
									// ModuleNumber takes precedence, and ModuleID is used only
									// when ModuleNumber is absent.
									XmlNode nMid = element.SelectSingleNode("ModuleNumber");
									if (nMid == null) 
									{
										nMid = element.SelectSingleNode("ModuleID");
									}
									if (nMid==null)
									{
										// Codes set inside this loop (3072, 3073, 3074, or a
										// non-zero result from readFromNodeList) are only logged.
										// After the loop iRes is reset to 0 whenever at least one
										// module was added.
										iRes = 3072;
										log.Error("Error "+iRes+":node ModuleID in Module not found.");
									}
									else
									{
										// Counts the raw inner text, including any surrounding
										// whitespace. For example, "ABCDEFG" (7 characters) is
										// rejected with 3074.
										if (nMid.InnerText.Length <= 6)
										{
											// The upper-cased text is compared against the
											// ModuleID and ModuleName of modules already added. A
											// module whose readFromNodeList failed was never
											// added, so it does not block a later module with the
											// same ID.
											if (this[nMid.InnerText.ToUpper()] == null) // redefined modules are not allowed
											{
												LPModule modul = new LPModule();
												iRes = modul.readFromNodeList(element);
												if (iRes == 0)
												{
													// Only modules that read cleanly are added, in
													// document order.
													this.Add(modul);
												}
											}
											else
											{
												iRes = 3073;
												log.Error("Error "+iRes+": Module "+nMid.InnerText+" redefined");
											}
										}
										else
										{
											iRes = 3074;
											log.Error("Error "+iRes+": Module "+nMid.InnerText+" ignored because name longer than 6 characters!");
										}
									} // nMid ok 
								} // for all nodes
								// The whole file fails with 3075 only when no module at all could
								// be added.
								if (Count == 0)
								{
									iRes = 3075;
									log.Error("Error "+iRes+": No modules in projectfile");
								}
								else 
								{
									iRes = 0;
								}

							}
							else
							{
								iRes = 3076;
								log.Error("Error "+iRes+": Node Module not found in projectfile");
							}
							if (iRes == 0)
							{
								// Configs are read from the LicenceProtector node, and only when
								// the module step ended with 0.
								iRes = Configs.readConfigsFromProjectXML(node);
							}

						}
						else
						{
							iRes = 3077;
							log.Error("Error "+iRes+": Projectfile "+filename+" is not a valid ProjectXML (missing Default)");
						}
					}
					else
					{
						iRes = 3078;
						log.Error("Error "+iRes+": Projectfile "+filename+" is not a valid ProjectXML");
					}
				}
				else
				{ 
					iRes = 3079;
					log.Error("Error "+iRes+": Projectfile "+filename+" does not exist");
				}
			}
			catch (Exception ex)
			{
				log.Error("Error reading ProjectXML", ex);
				// A code already set before the exception is kept. Otherwise, for example with
				// malformed XML on Load, 3070 is returned.
				if (iRes == 0)
				{
					iRes = 3070;
				}				
			}
			return iRes;
		}

		/// <summary>
		/// returns all properties besides the modules as an XML string (for license creation)
		/// </summary>
		/// <param name="pw">projectpw</param>
		/// <param name="controlType">Used for generating correct XML for Client and cloud</param>
		/// <returns>XML string</returns>
		public string buildXMLstring(int controlType, string pw)
		{
			string retval = "";
			try
			{
				// building of licencefile-header-document starts here:
				// we build our XML-Tree now
				XmlDocument doc = new XmlDocument();
				// add XML-declaration section
				// as in: <?xml version="1.0" encoding="UTF-8" standalone="yes"?>
				XmlDeclaration xmldecl;
				// The declaration says UTF-8 and standalone, and it appears at the start of the
				// OuterXml string whatever encoding the string is later saved in.
				xmldecl = doc.CreateXmlDeclaration("1.0", null, null);
				xmldecl.Encoding   = "UTF-8";
				xmldecl.Standalone = "yes";
				doc.AppendChild(xmldecl);

				XmlElement root = doc.CreateElement("LicenceProtector"); // root node
				doc.AppendChild(root);

				XmlElement nodeDef  = doc.CreateElement("Default"); 
				root.AppendChild(nodeDef);
				LPUtils.addSimpleXMLElement("CopyProtection", 	System.Convert.ToString(this.CopyProtection), nodeDef, doc);
				LPUtils.addSimpleXMLElement("DefaultDiffPct",		System.Convert.ToString(this.DefaultDiffPct ), nodeDef, doc);
				LPUtils.addSimpleXMLElement("Manufacturers",			this.Manufacturers, nodeDef, doc);
				// ProjectSecureKey is the only value encoded, using codeStringForMac with the key
				// from getMacPw3(pw). ReadKey, WriteKey, their protected forms and NoKeys are not
				// written.
				LPUtils.addSimpleXMLElement("ProjectSecureKey",	LPUtils.codeStringForMac(this.ProjectSecureKey, LPUtils.getMacPw3(pw)), nodeDef, doc);
				LPUtils.addSimpleXMLElement("ProjectName",			this.ProjectName, nodeDef, doc); 
				LPUtils.addSimpleXMLElement("NameLicenceFile",   this.NameLicenceFile, nodeDef, doc);
				LPUtils.addSimpleXMLElement("CustomerName", 		this.CustomerName, nodeDef, doc);
				LPUtils.addSimpleXMLElement("TagValue",			this.TagValue, nodeDef, doc);
				LPUtils.addSimpleXMLElement("WebServiceURL", 	this.WebServiceURL, nodeDef, doc);
				LPUtils.addSimpleXMLElement("ShowWAStartPage",	System.Convert.ToString(this.ShowWAStartPage), nodeDef, doc);
				LPUtils.addSimpleXMLElement("ShowWAProgressPage",	System.Convert.ToString(this.ShowWAProgressPage), nodeDef, doc);
				LPUtils.addSimpleXMLElement("ShowWAResultPage", 	System.Convert.ToString(this.ShowWAResultPage), nodeDef, doc);
				LPUtils.addSimpleXMLElement("AllowChangeWASURL",	System.Convert.ToString(this.AllowChangeWASURL), nodeDef, doc);
				LPUtils.addSimpleXMLElement("AllowSetVal",	System.Convert.ToString(this.AllowSetVal), nodeDef, doc);
				LPUtils.addSimpleXMLElement("TamperDetection",	System.Convert.ToString(this.TamperDetection), nodeDef, doc);
				LPUtils.addSimpleXMLElement("SecurityLevel",		System.Convert.ToString(this.SecurityLevel), nodeDef, doc);
				LPUtils.addSimpleXMLElement("TamperDetectionMode",			System.Convert.ToString(this.TamperDetectionMode), nodeDef, doc);
				LPUtils.addSimpleXMLElement("TamperDetectionDays",			System.Convert.ToString(this.TamperDetectionDays), nodeDef, doc);
				LPUtils.addSimpleXMLElement("TamperDetectionGraceTimes",		System.Convert.ToString(this.TamperDetectionGraceTimes), nodeDef, doc);
				LPUtils.addSimpleXMLElement("ConcurrentUserLevel",			System.Convert.ToString(this.ConcurrentUserLevel), nodeDef, doc);
				LPUtils.addSimpleXMLElement("CheckInterval",		System.Convert.ToString(this.CheckInterval), 	nodeDef, doc);
				LPUtils.addSimpleXMLElement("DiffPct",			System.Convert.ToString(this.DiffPct), nodeDef, doc);
				LPUtils.addSimpleXMLElement("NextLicFileKey",	System.Convert.ToString(this.NextLicFileKey), nodeDef, doc);
				LPUtils.addSimpleXMLElement("LicenceVerification",	System.Convert.ToString(this.LicenceVerification), nodeDef, doc);
				LPUtils.addSimpleXMLElement("EndVerification",	this.EndVerification, nodeDef, doc);
				LPUtils.addSimpleXMLElement("Reseller",			this.Reseller, nodeDef, doc);
				LPUtils.addSimpleXMLElement("AppVersion",		this.AppVersion, nodeDef, doc);
				LPUtils.addSimpleXMLElement("MainModuleID",		this.MainModuleID, nodeDef, doc);
				LPUtils.addSimpleXMLElement("AllowApplySerialKey",	System.Convert.ToString(this.AllowApplySerialKey), nodeDef, doc);
				LPUtils.addSimpleXMLElement("UseAlwaysAllModulesForCPSwOn",	System.Convert.ToString(this.UseAlwaysAllModulesForCPSwOn), nodeDef, doc);

			
				// <LicenceModules>
				XmlElement nodeLICENCEMODS = doc.CreateElement("LicenceModules"); 
				root.AppendChild(nodeLICENCEMODS);

				// The foreach casts each entry to LPModule. A non-LPModule entry throws, which the
				// catch below turns into an empty result.
				foreach (LPModule curmod in this)
				{
					curmod.addModuleToXML(nodeLICENCEMODS, doc);
				}


				// <Configs>
				XmlElement nodeConf  = doc.CreateElement("Configs"); 
				root.AppendChild(nodeConf);

				foreach( LPConfig curConfig in this.Configs)
				{
					curConfig.addConfigToXML(nodeConf, doc);
				}


				// OuterXml includes the declaration, so the returned string is a complete
				// document.
				retval            = doc.OuterXml;
			}
			catch (Exception ex)
			{
				log.Error("Building projectfile XML for controlType "+controlType+" failed", ex);
				// Any failure returns an empty string, which callers can test for.
				retval = "";
			}
			return retval;
			
		} // buildXMLstring
	}
}
