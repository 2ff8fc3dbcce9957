/*
 * Holds the settings of one licensing project, read from a Project element of an XML configuration
 * by readFromNodeList. That method falls back to a fixed default for each missing or unparsable
 * value and logs a warning for bad numbers. It then loads the generator config named by
 * GeneratorPath and GeneratorConfig through ReadProjectFileInfo, which builds the Projectfile of
 * modules. MainModule, getCheckModuleDays, getProjectXMLasString and the module lookups read that
 * Projectfile. projectConfigFile resolves a relative GeneratorPath while reading, and
 * storeProjectConfig writes the current values back into the same Project element of that file.
 * The reading and storing methods catch their exceptions, log them and report a nonzero code or
 * false instead.
 */
using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Xml;
using MelriRa;
using log4net;
using log4net.Config;
using System.Text.RegularExpressions;
using PelteLin.NET;

namespace DraleLia {
	/// <summary>
	/// Instances start with the field initializers below and get their real values from
	/// readFromNodeList; projectConfigFile is set directly by the caller, while productFilename is
	/// filled as a side effect of reading the generator config.
	/// </summary>
	public class WebProject {
		// <summary>
		// A list of manufacturers (seperated by ';') of which license files are generated here.
		// This is an optional feature of this class! If the list is not given, any file will be generated.
		// If the list is given, license files for other manufacturers (also ordered in other projects) will
		// not be generated.
		// </summary>
		public string Manufacturers { get { return sManufacturers; } set { sManufacturers = value; } }

		/// <summary>
		/// Holds the raw text of every InstCodeType entry that parses as a number, in document
		/// order; unlike InstCodeTypes, entries that fail to parse are left out rather than stored
		/// as -1.
		/// </summary>
		public ArrayList InstCodes { get { return alInstCodes;} set { alInstCodes=value; } }
		/// <summary>
		/// Raw-text counterpart of CheckInstCodeTypes, filled the same way as InstCodes from the
		/// CheckInstCodeTypeN entries.
		/// </summary>
		public ArrayList CheckInstCodes { get { return alCheckInstCodes; } set { alCheckInstCodes=value; } }
		public bool CheckActivationKeys { get {return bCheckActivationKeys ;} set { bCheckActivationKeys = value;} } 
		public bool CheckEntries { get {return bCheckEntries ;} set { bCheckEntries = value;} } 

		public bool CheckInits { get {return bCheckInits ;} set { bCheckInits = value;} }
		/// <summary>
		/// One int per InstCodeTypeN element, with -1 standing in the position of an entry that did
		/// not parse, so index k always corresponds to element InstCodeType(k+1).
		/// </summary>
		public ArrayList InstCodeTypes { get { return alInstCodeTypes; } set { alInstCodeTypes = value; } }
		public ArrayList CheckInstCodeTypes { get {return alCheckInstCodeTypes ;} set { alCheckInstCodeTypes = value;} }
		
		public int NoOfAllowedEntryOccur {
			get {return iNoOfAllowedEntryOccur ;} 
			set { iNoOfAllowedEntryOccur = value;} 
		}
		public int NoOfAllowedKeyOccur { 
			get { return iNoOfAllowedKeyOccur; }
			set { iNoOfAllowedKeyOccur = value; } 
		}
		public int NoOfAllowedInitOccur { 
			get { return iNoOfAllowedInitOccur; }
			set { iNoOfAllowedInitOccur = value; } 
		}
		public string ProjectID { get { return sProjectID; } set { sProjectID=value; } }
		public string ProjectDescription { get { return sProjectDescription; } set { sProjectDescription=value; } }
		public string GeneratorApp { get { return sGeneratorApp; } set { sGeneratorApp=value; } }
		public string GeneratorConfig { get { return sGeneratorConfig; } set { sGeneratorConfig=value; } }
		public string GeneratorPath { get { return sGeneratorPath; } set { sGeneratorPath=value; } }
		/// <summary>
		/// Semicolon-joined list built from every IsSerial element, later extended with modules the
		/// project file marks as serial; for example, two elements "A" and "B" give "A;B".
		/// </summary>
		public string IsSerial { get { return sIsSerial; } set { sIsSerial=value; } }
		public bool StoreKey { get { return bStoreKey; } set { bStoreKey = value; } }
		public int NumberOfKeysToDisplay { get { return iNumberOfKeysToDisplay; } set { iNumberOfKeysToDisplay=value; } }
		public int NewWebActivationForModule { get { return iNewWebActivationForModule; } set { iNewWebActivationForModule = value; } }
		public bool EntryRequired { 
			get { return bEntryRequired; } 
			set { bEntryRequired= value; }
		}
		public bool InitSystemIDRequired { get { return bInitSystemIDRequired; } set { bInitSystemIDRequired=value; } }
		
		public bool ActivationKeyRequired {
			get { return bActivationKeyRequired; }
			set { bActivationKeyRequired=value; }
		}
		public bool AllowReactivation { get { return bAllowReactivation; } set { bAllowReactivation=value; } }
		public int MinIdenticalInstcodes {
			get { return iMinIdenticalInstcodes; }
			set { iMinIdenticalInstcodes=value; }
		}


		public bool IgnoreLocalInstCodes {
			get { return bIgnoreLocalInstCodes; }
			set { bIgnoreLocalInstCodes=value; }
		}

		public int TicketValidMinutes { get { return iTicketValidMinutes; } set { iTicketValidMinutes=value; } }
		public int CheckLicenceDays { get { return iCheckLicenceDays; } set { iCheckLicenceDays=value; } }
		public bool MultipleLVS { get{return bMultipleLVS; } set { bMultipleLVS = value; } }
		public string LvsDefaultName { get{return sLvsDefaultName; } set { sLvsDefaultName = value; } }
		public bool LvsOverwriteServerChanges { get { return bLvsOverwriteServerChanges; } set { bLvsOverwriteServerChanges= value; } }
		public bool AcceptCallWithoutValidTicket { get { return bAcceptCallWithoutValidTicket; } set { bAcceptCallWithoutValidTicket= value; } }

		public string ALGCallAllowedFrom { get { return sALGCallAllowedFrom; } set { sALGCallAllowedFrom=value; } }
		public int CustomerInfoMapping { get { return iCustomerInfoMapping; } set { iCustomerInfoMapping = value; } }


		/// <summary>
		/// Falls back to ProjectID when no password was set, then pads short values to exactly 20
		/// characters with a prefix of a fixed string; for example, ProjectID "P1" (2 chars) gets
		/// the first 18 characters appended. Values of 20 or more characters are returned
		/// unchanged, and the setter stores the raw value, so the padding is applied on every read.
		/// </summary>
		public string ProjectPassword { get {
				string pw;
				if (sProjectPassword != "") pw = sProjectPassword;
				else pw = ProjectID;
				if (pw.Length < 20) pw += "YOUR_PASSWORD_PADDING_KEY_HERE".Substring(0, 20-pw.Length);
				return pw;
			} 
			set { sProjectPassword = value; }
		}

		public string MainModuleID {
			get { return sMainModuleID; }
			set { sMainModuleID = value; }
		}

		/// <summary>
		/// Looks up sMainModuleID in the Projectfile, so it needs readFromNodeList to have loaded a
		/// generator config first; before that projectXMLfile is null.
		/// </summary>
		public LPModule MainModule {
			get { return projectXMLfile[sMainModuleID]; }
		}

		/// <summary>
		/// Stays null until ReadProjectFileInfo succeeds, and is reset to null when a project XML
		/// fails to load.
		/// </summary>
		public Projectfile ProjectXMLFile {
			get { return projectXMLfile; }
		}

		public int NoOfErrsToActivateAbuse { 
			get { return iNoOfErrsToActivateAbuse; }
			set { iNoOfErrsToActivateAbuse= value;}
		}

		public int SerialType {
			get { return iSerialType; }
			set { iSerialType = value; }
		}

		public int SerialLength {
			get { return iSerialLength; }
			set { iSerialLength = value;}
		}

		public string SerialDelimChar {
			get { return sSerialDelimChar; }
			set { sSerialDelimChar = value; }
		}

		public int SerialDelimEvery {
			get { return iSerialDelimEvery; }
			set { iSerialDelimEvery = value; }
		}

		/// <summary>
		/// Set or get a default string to use when creating a new license file.
		/// Default is "".
		/// </summary>
		public string DefaultLicenceInfo
		{
			get { return sDefaultLicenceInfo; }
			set { sDefaultLicenceInfo = value; }
		}

		/// <summary>
		/// Set or get the start time (in hours) of the process creating new license files.
		/// Default is 0 (0 a clock).
		/// </summary>
		public int ExpiresAfterDay
		{
			get { return iExpiresAfterDay; }
			set { iExpiresAfterDay = value; }
		}
		
		/// <summary>
		/// Set or get a default string to use when creating a new license file.
		/// Default is "".
		/// </summary>
		public string DefaultMaxVersion
		{
			get { return sDefaultMaxVersion; }
			set { sDefaultMaxVersion = value; }
		}

		
		#region variables
		private string	sProjectID = "";
		private string	sProjectDescription = "";
		private bool	bCheckActivationKeys = true;
		private int		iNoOfAllowedKeyOccur = 1;
		private int		iNoOfAllowedInitOccur = 1;
		private bool	bCheckInits;
		private bool	bCheckEntries = true;
		private int		iMinIdenticalInstcodes = 2;
		private ArrayList alCheckInstCodeTypes = new ArrayList();
		private bool    bIgnoreLocalInstCodes = true;
		private bool	bEntryRequired;
		private int		iNoOfAllowedEntryOccur = 1;
		private ArrayList alInstCodeTypes = new ArrayList();
		private bool	bActivationKeyRequired;
		private bool	bInitSystemIDRequired;
		private int		iCheckLicenceDays = 10;

		private int		iTicketValidMinutes = 1440; // == 24h
		private string	sGeneratorPath = ""; 
		private string	sGeneratorApp = "AutoLicGenerator.exe";
		private string	sGeneratorConfig = "config-autogenerator.xml";
		private string	sIsSerial = "";
		private bool	bStoreKey;
		private int		iNumberOfKeysToDisplay = 1;
		/// <summary>
		/// Each of the four state values can also be given in the config as the words none,
		/// required, activated and erroneous, which readFromNodeList maps to 0 to 3.
		/// </summary>
		private int		iNewWebActivationForModule = 2;   // 0==NONE/succeeded/Not_Required, 1==REQUIRED/new, 2==ACTIVATED/done,3==ERROR/erroneous
		private bool	bAllowReactivation;
		private ArrayList alInstCodes = new ArrayList();
		private ArrayList alCheckInstCodes = new ArrayList();
		private string	sManufacturers = "";
		private bool	bMultipleLVS;
		private string	sLvsDefaultName = "default";
		private bool	bLvsOverwriteServerChanges;
		private string	sALGCallAllowedFrom ="";
		private bool	bAcceptCallWithoutValidTicket;

		/// <summary>
		/// 0 means always, 1 means first, 2 means last; readFromNodeList and storeProjectConfig
		/// convert between these numbers and those words.
		/// </summary>
		private int		iCustomerInfoMapping = 2; // LAST

		/// <summary>
		/// The module list loaded from the generator's product file; shared by every module lookup
		/// in this class.
		/// </summary>
		private Projectfile projectXMLfile;
				
		/// <summary>
		/// Path of the XML file that holds this project; used to resolve a relative GeneratorPath
		/// and as the file storeProjectConfig rewrites.
		/// </summary>
		public string	projectConfigFile = "";
		/// <summary>
		/// Set as a side effect of ReadProjectFileInfo to the ProjectFilename of the last Product
		/// element that has one.
		/// </summary>
		public string	productFilename	= "";
		public string	sMainModuleID = "";
		private string	sProjectPassword = "";
		/// <summary>
		/// 0=do not accumulate (old manner)
		/// cmdAbuseLogAddUser
		/// !=0: accumulate
		/// </summary>
		private int		iNoOfErrsToActivateAbuse = 10;
		/// <summary>
		/// 0=LP, 1=Numbers , 2=lowercase, 3=uppercase , 4= lowercase+numbers , 5=uppercase+numbers
		/// </summary>
		private int		iSerialType = 0;
		/// <summary>
		/// >= 4
		/// </summary>
		private int		iSerialLength = 10;
		/// <summary>
		/// default: "-"
		/// </summary>
		private string sSerialDelimChar = "-";

		/// <summary>
		/// 0 = no delimiters. Default: 0
		/// </summary>
		private int	    iSerialDelimEvery = 0;

		/// <summary>
		/// Default is empty.
		/// </summary>
		private string sDefaultLicenceInfo = "";

		/// <summary>
		/// Default is 0 ( 0 o'clock )
		/// </summary>
		private int iExpiresAfterDay = 0;
		
		/// <summary>
		/// Default is empty.
		/// </summary>
		private string sDefaultMaxVersion = "";
		
		#endregion

		#region construction
		public WebProject() {
		}
		#endregion
		#region methods
		
		/// <summary>
		/// reads all configuration values of one project
		/// </summary>
		/// <param name="item">weitergehende Informationen entnehmen</param>
		public int readFromNodeList(XmlNode item) {
			int		i = 0;

			try {
				string sPath;
				XmlNode tempLook;
				//ProjectID
				tempLook = item.SelectSingleNode("ProjectID");
				if (tempLook!=null) { ProjectID = tempLook.InnerText; }else { ProjectID=""; }

				//ProjectDescription
				tempLook = item.SelectSingleNode("ProjectDescription");
				if (tempLook!=null) { ProjectDescription = tempLook.InnerText; }else { ProjectDescription=""; }

				//CheckActivationKeys
				tempLook = item.SelectSingleNode("CheckActivationKeys");
				// Default-on flags like this one use !isStrNo, so any text that SWUtil.isStrNo
				// does not accept turns the flag on; default-off flags use isStrYes and need an
				// accepted yes value.
				if (tempLook!=null) { CheckActivationKeys = !SWUtil.isStrNo(tempLook.InnerText); }else { CheckActivationKeys=true; }
				
				//NoOfAllowedKeyOccur
				tempLook = item.SelectSingleNode("NoOfAllowedKeyOccur");
				if (tempLook!=null) {
					try {
						NoOfAllowedKeyOccur = Convert.ToInt16(tempLook.InnerText);
					}catch { NoOfAllowedKeyOccur = 1; log.Warn("NoOfAllowedKeyOccur is no number. Ignoring..."); }
				}else { NoOfAllowedKeyOccur=1; }

				//CheckEntries
				tempLook = item.SelectSingleNode("CheckEntries");
				if (tempLook!=null) { CheckEntries = !SWUtil.isStrNo(tempLook.InnerText); }else { CheckEntries=true; }

				//CheckInits
				tempLook = item.SelectSingleNode("CheckInits");
				if (tempLook != null) { CheckInits = !SWUtil.isStrNo(tempLook.InnerText); } else {CheckInits = false;}

				//EntryRequired
				tempLook = item.SelectSingleNode("EntryRequired");
				if (tempLook!=null) { EntryRequired = SWUtil.isStrYes(tempLook.InnerText); }else { EntryRequired=false; }

				//InitSystemIDRequired
				tempLook = item.SelectSingleNode("InitSystemIDRequired");
				if (tempLook != null) { InitSystemIDRequired = SWUtil.isStrYes(tempLook.InnerText); } else {InitSystemIDRequired = false;}

				//ActivationKeyRequired
				tempLook = item.SelectSingleNode("ActivationKeyRequired");
				if (tempLook!=null) { ActivationKeyRequired = SWUtil.isStrYes(tempLook.InnerText); }else { ActivationKeyRequired=false; }

				//AllowReactivation
				tempLook = item.SelectSingleNode("AllowReactivation");
				if (tempLook!=null) { AllowReactivation = SWUtil.isStrYes(tempLook.InnerText); }else { AllowReactivation=false; }

				//IgnoreLocalInstCodes
				tempLook = item.SelectSingleNode("IgnoreLocalInstCodes");
				if (tempLook!=null) { IgnoreLocalInstCodes = !SWUtil.isStrNo(tempLook.InnerText); }else { IgnoreLocalInstCodes = true; }

				//MinIdenticalInstcodes
				tempLook = item.SelectSingleNode("MinIdenticalInstcodes");
				if (tempLook!=null) {
					try {
						MinIdenticalInstcodes = Convert.ToInt16(tempLook.InnerText);
					} catch { MinIdenticalInstcodes = 2; log.Warn("MinIdenticalInstcodes is no number. Ignoring and using 2 ..."); }
				} else {
					// The spelling with a capital C in InstCodes is accepted as a fallback when
					// the lowercase-c element is absent.
					tempLook = item.SelectSingleNode("MinIdenticalInstCodes");
					if (tempLook != null) {
						try {
							MinIdenticalInstcodes = Convert.ToInt16(tempLook.InnerText);
						} catch { MinIdenticalInstcodes = 2; log.Warn("MinIdenticalInstcodes is no number. Ignoring and using 2 ..."); }
					} else {
						MinIdenticalInstcodes = 2;
					}
				}

				//NoOfAllowedEntryOccur
				tempLook = item.SelectSingleNode("NoOfAllowedEntryOccur");
				if (tempLook!=null) {
					try {
						NoOfAllowedEntryOccur = Convert.ToInt16(tempLook.InnerText);
					} catch {
						NoOfAllowedEntryOccur = 1;
						log.Warn("NoOfAllowedEntryOccur is no number. Ignoring...");
					};
				}else { NoOfAllowedEntryOccur=1; }

				//NoOfAllowedInitOccur
				tempLook = item.SelectSingleNode("NoOfAllowedInitOccur");
				if (tempLook!=null) {
					try {
						NoOfAllowedInitOccur = Convert.ToInt16(tempLook.InnerText);
					} catch {
						NoOfAllowedInitOccur = 1;
						log.Warn("NoOfAllowedInitOccur is no number. Ignoring...");
					};
				}else { NoOfAllowedInitOccur=1; }

				//CheckLicenceDays
				tempLook = item.SelectSingleNode("CheckLicenceDays");
				if (tempLook!=null) {
					try {
						CheckLicenceDays = Convert.ToInt16(tempLook.InnerText);
					} catch { CheckLicenceDays = 10; log.Warn("CheckLicenceDays is no number. Ignoring and set to 10..."); }
				}else { CheckLicenceDays = 10; }

				//InstCodeTypes
				int j = 1;
				// Cleared first so a repeated read replaces the list instead of appending to it.
				alInstCodeTypes.Clear();
				// Reads InstCodeType1, InstCodeType2, … and stops at the first missing number, so
				// a gap (1 and 3 present, 2 absent) ends the list after entry 1.
				while (true) {
					tempLook = item.SelectSingleNode("InstCodeType"+j);
					if (tempLook==null) break;
						int sub = -1;
						try {
							sub = Convert.ToInt16(tempLook.InnerText);
						} catch { log.Warn("InstCodeType"+j+" is no number. Ignoring..."); }
					// A non-numeric entry is still added as -1 to keep the list positions aligned
					// with the element numbers; testConfiguration ignores these negative
					// placeholders.
					alInstCodeTypes.Add(sub);
					j++;
				}
				
				//CheckInstCodeTypes 
				j = 1;
				alCheckInstCodeTypes.Clear();
				while (true) {
					tempLook = item.SelectSingleNode("CheckInstCodeType"+j);
					if (tempLook==null) break;
						int sub = -1;
						try {
							sub = Convert.ToInt16(tempLook.InnerText);
						} catch { log.Warn("CheckInstCodeType"+j+" is no number. Ignoring..."); }
					alCheckInstCodeTypes.Add(sub);
					j++;
				}

				//GeneratorPath
				tempLook = item.SelectSingleNode("GeneratorPath");
				// A relative path is taken from the directory of the file holding the project.
				if (tempLook!=null) { GeneratorPath = (tempLook.InnerText == "" || projectConfigFile == "") ? tempLook.InnerText : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(projectConfigFile)), tempLook.InnerText); }else { GeneratorPath=""; }

				//GeneratorApp
				tempLook = item.SelectSingleNode("GeneratorApp");
				if (tempLook!=null) { GeneratorApp = tempLook.InnerText; }else { GeneratorApp="AutoLicGenerator.exe"; }

				//GeneratorConfig
				tempLook = item.SelectSingleNode("GeneratorConfig");
				if (tempLook!=null) { GeneratorConfig = tempLook.InnerText; }else { GeneratorConfig="config-autogenerator.xml"; }

				//IsSerial
				XmlNodeList nl = item.SelectNodes("IsSerial");
				// Reset before the loop because IsSerial is built by appending; without it, a
				// second read would keep the old entries.
				IsSerial = "";
				for (int k = 0; k < nl.Count; k++) {
					if (IsSerial!="") IsSerial+=";";
					IsSerial+=nl.Item(k).InnerText;
				}

				//StoreKey
				tempLook = item.SelectSingleNode("StoreKey");
				if (tempLook != null) { StoreKey = SWUtil.isStrYes(tempLook.InnerText); } else { StoreKey = false; }

				//NumberOfKeysToDisplay
				tempLook = item.SelectSingleNode("NumberOfKeysToDisplay");
				if (tempLook != null) {
					try {
						NumberOfKeysToDisplay = Convert.ToInt32(tempLook.InnerText);
					} catch { NumberOfKeysToDisplay = 1; log.Warn("NumberOfKeysToDisplay is no number. Using 1..."); };
				} else { NumberOfKeysToDisplay = 1; }

				//TicketValidMinutes
				tempLook = item.SelectSingleNode("TicketValidMinutes");
				if (tempLook != null) {
					try {
						TicketValidMinutes = Convert.ToInt32(tempLook.InnerText);
					} catch { TicketValidMinutes = 1440; log.Warn("TicketValidMinutes is no number. Using 1 day..."); };
				} else { TicketValidMinutes = 1440; }

				//NewWebActivationForModule
				tempLook = item.SelectSingleNode("NewWebActivationForModule");
				if (tempLook != null) {
					try {
						// Numeric text is tried first; only when it is not a number are the state
						// words compared, case-insensitively, and an unknown word keeps 2. An
						// out-of-range number such as 7 passes here but is rejected by checkData
						// with 3002.
						NewWebActivationForModule = Convert.ToInt16(tempLook.InnerText);
					} catch {
						NewWebActivationForModule = 2;
						if (tempLook.InnerText.ToLower().Equals("none")) NewWebActivationForModule = 0;
						if (tempLook.InnerText.ToLower().Equals("required")) NewWebActivationForModule = 1;
						if (tempLook.InnerText.ToLower().Equals("activated")) NewWebActivationForModule = 2; 
						if (tempLook.InnerText.ToLower().Equals("erroneous")) NewWebActivationForModule = 3; 
					};
				} else { NewWebActivationForModule = 2; }

				//MultipleLVS
				tempLook = item.SelectSingleNode("MultipleLVS");
				if (tempLook != null) { MultipleLVS = !SWUtil.isStrNo(tempLook.InnerText); } else {MultipleLVS = true;}

				//LvsDefaultName
				tempLook = item.SelectSingleNode("LvsDefaultName");
				// An empty element is treated like a missing one, so LvsDefaultName is never left
				// empty.
				if (tempLook != null) { 
					LvsDefaultName = tempLook.InnerText;
					if (LvsDefaultName.Equals("")) LvsDefaultName = "default";
				} else { 
					LvsDefaultName = "default"; 
				}

				//LvsOverwriteServerChanges
				tempLook = item.SelectSingleNode("LvsOverwriteServerChanges");
				if (tempLook != null) { LvsOverwriteServerChanges = SWUtil.isStrYes(tempLook.InnerText); } else { LvsOverwriteServerChanges = false; }

				//AcceptCallWithoutValidTicket
				tempLook = item.SelectSingleNode("AcceptCallWithoutValidTicket");
				if (tempLook != null) { AcceptCallWithoutValidTicket = SWUtil.isStrYes(tempLook.InnerText); } else { AcceptCallWithoutValidTicket = false; }

				//ALGCallAllowedFrom
				tempLook = item.SelectSingleNode("ALGCallAllowedFrom");
				if (tempLook != null) { ALGCallAllowedFrom = tempLook.InnerText; } else {ALGCallAllowedFrom = "";}

				//ProjectPassword
				tempLook = item.SelectSingleNode("ProjectPassword");
				if (tempLook != null) { ProjectPassword = tempLook.InnerText; } else { ProjectPassword = ""; }

				//CustomerInfoMapping
				tempLook = item.SelectSingleNode("CustomerInfoMapping");
				if (tempLook != null) {
					// Trimmed and case-insensitive; for example " First " maps to 1, and an
					// unknown word falls back to 2 with a warning.
					if (tempLook.InnerText.Trim().ToLower().Equals("last")) {
						CustomerInfoMapping = 2;
						log.Debug("CustomerInfoMapping is set to ONLYLAST");
					}  else if (tempLook.InnerText.Trim().ToLower().Equals("always")) {
						CustomerInfoMapping = 0;
						log.Debug("CustomerInfoMapping is set to ALWAYS");
					}  else if (tempLook.InnerText.Trim().ToLower().Equals("first")) {
						CustomerInfoMapping = 1;
						log.Debug("CustomerInfoMapping is set to KEEPFIRST");
					} else {
						CustomerInfoMapping = 2;
						log.Warn("CustomerInfoMapping '" + tempLook.InnerText + "' is unknown! Using LAST.");
					}
				} else{
					CustomerInfoMapping = 2;
					log.Debug("CustomerInfoMapping is not set. Keep only LAST");
				}


				//NoOfErrsToActivateAbuse
				tempLook = item.SelectSingleNode("NoOfErrsToActivateAbuse");
				if (tempLook != null) {
					try {
						NoOfErrsToActivateAbuse = Convert.ToInt32(tempLook.InnerText);
					} catch { NoOfErrsToActivateAbuse = 10; log.Warn("NoOfErrsToActivateAbuse is no number. Using " + 10 + "..."); };
				} else { NoOfErrsToActivateAbuse = 10; }
				
				//SerialType
				tempLook = item.SelectSingleNode("SerialType");
				if (tempLook != null) {
					// Note that lowercasedigits maps to 4 and uppercase to 3, matching the
					// numbering in the iSerialType comment rather than the order of the checks.
					if (tempLook.InnerText.Trim().ToLower().Equals("lp")) {
						SerialType = 0;
					} else if (tempLook.InnerText.Trim().ToLower().Equals("digits")) {
						SerialType = 1;
					} else if (tempLook.InnerText.Trim().ToLower().Equals("lowercase")) {
						SerialType = 2;
					} else if (tempLook.InnerText.Trim().ToLower().Equals("lowercasedigits")) {
						SerialType = 4;
					} else if (tempLook.InnerText.Trim().ToLower().Equals("uppercase")) {
						SerialType = 3;
					} else if (tempLook.InnerText.Trim().ToLower().Equals("uppercasedigits")) {
						SerialType = 5;
					} else {
						SerialType = 0;
						log.Warn("SerialType '" + tempLook.InnerText + "' is unknown! Using default LP.");
					}
				} else { SerialType = 0; }

				//SerialLength
				tempLook = item.SelectSingleNode("SerialLength");
				if (tempLook != null) {
					try {
						SerialLength = Convert.ToInt32(tempLook.InnerText);
					} catch { SerialLength = 10; log.Warn("SerialLength is no number. Using 10..."); };
				} else { SerialLength = 10; }

				//SerialDelimChar
				tempLook = item.SelectSingleNode("SerialDelimChar");
				if (tempLook != null) { SerialDelimChar = tempLook.InnerText; } else { SerialDelimChar = "-"; }

				//SerialDelimEvery
				tempLook = item.SelectSingleNode("SerialDelimEvery");
				if (tempLook != null) {
					try {
						SerialDelimEvery = Convert.ToInt32(tempLook.InnerText);
					} catch { SerialDelimEvery = 0; log.Warn("SerialDelimEvery is no number. Using 0..."); };
				} else { SerialDelimEvery = 0; }

				//DefaultLicenceInfo
				tempLook = item.SelectSingleNode("DefaultLicenceInfo");
				if (tempLook != null) { DefaultLicenceInfo= tempLook.InnerText; } else { DefaultLicenceInfo = ""; }

				//ExpiresAfterDay
				tempLook = item.SelectSingleNode("ExpiresAfterDay");
				if (tempLook != null) {
					try {
						ExpiresAfterDay = Convert.ToInt32(tempLook.InnerText);
					} catch { ExpiresAfterDay = 0; log.Warn("ExpiresAfterDay is no number. Using 0..."); };
				} else { ExpiresAfterDay = 0; }

				//DefaultMaxVersion
				tempLook = item.SelectSingleNode("DefaultMaxVersion");
				if (tempLook != null) { DefaultMaxVersion = tempLook.InnerText; } else { DefaultMaxVersion = ""; }

				// Validates the basic settings before the generator config is loaded.
				if (i == 0) i = checkData();

				LPModule m;
				// The generator config is only read when both a path and a file name are set;
				// otherwise projectXMLfile stays as it was.
				if (GeneratorPath != "" && GeneratorConfig != "") {
					// ReadProjectFileInfo joins path and file name by plain concatenation, so a
					// separator is appended when missing; for example "C:\gen" becomes "C:\gen/".
					if (GeneratorPath.Substring(GeneratorPath.Length - 1, 1) == "/" || GeneratorPath.Substring(GeneratorPath.Length - 1, 1) == "\\") { sPath = GeneratorPath; }
					else { sPath = GeneratorPath + "/"; }
					int iRead = ReadProjectFileInfo(sPath, GeneratorConfig);
					// A code from checkData takes precedence; the generator read result only
					// counts if checkData returned 0.
					if (i == 0) i = iRead;

					// Modules whose IsSerial flag is 1 are appended to IsSerial unless their name
					// or ID already occurs in the list, preferring the ID and using the name only
					// when the ID is empty.
					log.Debug("add IsSerial modules if neccessary");
					for (int x = 0; x < projectXMLfile.Count; x++) {
						m = projectXMLfile[x];
						if (m.IsSerial == 1) {
							if (IsSerial.IndexOf(m.ModuleName) == -1 && IsSerial.IndexOf(m.ModuleID)==-1) {
								if (m.ModuleID != "") {
									if (IsSerial != "") IsSerial += ";";
									IsSerial += m.ModuleID;
								} else if (m.ModuleName != "") {
									if (IsSerial != "") IsSerial += ";";
									IsSerial += m.ModuleName;
								} else {
									log.Warn("module has no name or number");
								}
							}
						}
					}
				}

				// A second pass over the same elements fills alInstCodes with the text of each
				// numeric entry; Convert.ToInt16 is called only to test the value, and its result
				// is discarded.
				j = 1;
				// The postfix j++ reads element j and then advances, so each loop step looks up
				// the next number until one is missing.
				tempLook = item.SelectSingleNode("InstCodeType"+j++);
				while (tempLook != null) {
					try {
						Convert.ToInt16(tempLook.InnerText);
						alInstCodes.Add(tempLook.InnerText);
					} catch { log.Warn("InstCodeType"+j+" is no number. Ignoring..."); }
					tempLook = item.SelectSingleNode("InstCodeType"+j++);
				}
				
				j = 1;
				tempLook = item.SelectSingleNode("CheckInstCodeType"+j++);
				while (tempLook != null) {
					try {
						Convert.ToInt16(tempLook.InnerText);
						alCheckInstCodes.Add(tempLook.InnerText);
					} catch { log.Warn("CheckInstCodeType"+j+" is no number. Ignoring..."); }
					tempLook = item.SelectSingleNode("CheckInstCodeType"+j++);
				}
			} catch (Exception ex) {
				log.Error("readFromNodeList in config failed",ex);
				i = 3002;
			}
			return i;
		}// readFromNodeList

		/// <summary>
		/// Loads the generator config at configPath + configFile and, for each Product element,
		/// loads the product file named by ProjectFilename into a new Projectfile, so with several
		/// products the last one loaded is kept. It returns 3002 when the config is missing, a
		/// product file is missing, or an exception occurs, and 0 otherwise.
		/// </summary>
		private int ReadProjectFileInfo(string configPath, string configFile) {
			int i = 0;
			XmlDocument product = new XmlDocument();
			if (File.Exists(configPath + configFile)) {
				try {
					product.Load(configPath + configFile);
					XmlNodeList tempList = product.GetElementsByTagName("Product");
					for (int x = 0; x < tempList.Count; x++) {
						// A Product without ProjectFilename reuses the file name from an earlier
						// Product.
						if (tempList.Item(x).SelectSingleNode("ProjectFilename") != null) productFilename = tempList.Item(x).SelectSingleNode("ProjectFilename").InnerText;
						if (File.Exists(configPath + productFilename)) {
							projectXMLfile = new Projectfile();
							// Here the path is built with Path.Combine, while the existence check
							// above uses concatenation; both rely on configPath ending in a
							// separator.
							if (projectXMLfile.readFromXML(Path.Combine(configPath, productFilename)) != 0) {
								log.Error("Project XML " + Path.Combine(configPath, productFilename) + " can not be read!");
								projectXMLfile = null;
							} // else: readFromXML returns 0
						} else {
							log.Error("Product file " + configPath + productFilename + " does not exist.");
							i = 3002;
						}
					}
					// Set a flag for Projectfile-rows for ALG
					if (projectXMLfile!=null) {
						string moduleID;
						for (int x = 0; x < tempList.Count; x++) {
							moduleID = tempList[x].SelectSingleNode("ProductID").InnerText;
							bool b = false;
							// Stops at the first module with the same ID, so only one module per
							// ProductID is flagged.
							for (int y = 0; y < projectXMLfile.Count; y++) {
								if (moduleID == projectXMLfile[y].ModuleID) {
									projectXMLfile[y].IsConfiguredForALG = true;
									b = true;
									break;
								}
							}
							if (!b) {
								// a module is configured for the ALG but not found in the file -> add it
								log.Debug("No Module found for ProductId '" + moduleID + "'. Add it...");
								// add as new
								LPModule lpNew = new LPModule();
								lpNew.ModuleID = moduleID;
								if (tempList[x].SelectSingleNode("ProductName") != null)
								{
									lpNew.ModuleName = tempList[x].SelectSingleNode("ProductName").InnerText;
								}
								lpNew.IsConfiguredForALG = true;
								projectXMLfile.Add(lpNew);
							}
						}
					}
				} catch (Exception ex) {
					log.Error("Error in clWebProject.ReadProjectFileInfo: ", ex);
					i = 3002;
				}
			} else {
				log.Error("Project file " + configPath + configFile + " does not exist."); i = 3002;
			}
			return i;
		}

		// ------------------------------------
		// method for readFromNodeList
		// ------------------------------------
		private int checkData() {
			int i = 0;
			if (ProjectID=="") {
				i = 3003;
			}
			if (i == 0) {
				if (!(NewWebActivationForModule >= 0 && NewWebActivationForModule <= 3)) {
					i = 3002;
					log.Error("NewWebActivationForModule has wrong state "+NewWebActivationForModule+".");
				}
			}
			return i;
		}//


		//  for tests only / complete set of values / taken from readFromNodeList
		public void logMe(int idx) {
			log.Debug("cpcpcpcpcp  content of Project "+idx+":");
			log.Debug("  ProjectID                    = " + ProjectID);
			log.Debug("  CheckActivationKeys          = " + CheckActivationKeys);
			log.Debug("  NoOfAllowedKeyOccur          = " + iNoOfAllowedKeyOccur);
			log.Debug("  CheckEntries                 = " + CheckEntries);
			log.Debug("  NoOfAllowedEntryOccur        = " + iNoOfAllowedEntryOccur);
			log.Debug("  EntryRequired                = " + EntryRequired);
			log.Debug("  CheckInits                   = " + CheckInits);
			log.Debug("  NoOfAllowedInitOccur         = " + NoOfAllowedInitOccur);
			log.Debug("  InitSystemIDRequired         = " + InitSystemIDRequired);
			log.Debug("  ActivationKeyRequired        = " + ActivationKeyRequired);
			log.Debug("  AllowReactivation            = " + AllowReactivation);
			log.Debug("  MinIdenticalInstcodes        = " + MinIdenticalInstcodes);
			log.Debug("  IgnoreLocalInstCodes         = " + IgnoreLocalInstCodes);
			for (int j=0; j<alCheckInstCodeTypes.Count; j++) {
				log.Debug("  CheckInstCodeType" + j + "    = " + (int)alCheckInstCodeTypes[j]);
			}
			log.Debug("  NewWebActivationForModule    = " + iNewWebActivationForModule);
			for (int j=0;j<alInstCodeTypes.Count;j++) {
				log.Debug("  InstCodeType" + j + "     = " + (int)alInstCodeTypes[j]);
			}
			log.Debug("  -------------------------------------------");
			log.Debug("  GeneratorPath                = " + GeneratorPath);
			log.Debug("  GeneratorApp\t              = " + GeneratorApp);
			log.Debug("  GeneratorConfig              = " + GeneratorConfig);

			log.Debug("  TicketValidMinutes           = " + TicketValidMinutes);
			log.Debug("  CheckLicenceDays             = " + CheckLicenceDays);
			log.Debug("  MultipleLVS                  = " + MultipleLVS);
			log.Debug("  LvsDefaultName               = " + LvsDefaultName);
			log.Debug("  LvsOverwriteServerChanges    = " + LvsOverwriteServerChanges);
			log.Debug("  AcceptCallWithoutValidTicket = " + AcceptCallWithoutValidTicket);
			log.Debug("  ALGCallAllowedFrom           = " + ALGCallAllowedFrom);
			log.Debug("  CustomerInfoMapping          = " + CustomerInfoMapping);
			log.Debug("  LvsOverwriteServerChanges    = " + LvsOverwriteServerChanges);
			log.Debug("  projectConfigFile            = " + projectConfigFile);
			log.Debug("  productFilename              = " + productFilename);
			log.Debug("  MainModuleID                 = " + MainModuleID);
			log.Debug("  NoOfErrsToActivateAbuse      = " + NoOfErrsToActivateAbuse);
			log.Debug("  SerialType                   = " + SerialType);
			log.Debug("  SerialLength                 = " + SerialLength);
			log.Debug("  SerialDelimChar              = " + SerialDelimChar);
			log.Debug("  SerialDelimEvery             = " + SerialDelimEvery);
			log.Debug("  DefaultLicenceInfo           = " + DefaultLicenceInfo);
			log.Debug("  ExpiresAfterDay              = " + ExpiresAfterDay);
			log.Debug("  DefaultMaxVersion            = " + DefaultMaxVersion);
		}

		/// <summary>
		/// Tests the project configuration for possible errors or misconfiguration.
		/// The result will only be valid if the license generator configuration file have been read AND the Project-Packaging-XML was initialized.		 
		/// </summary>
		/// <param name="ok">OK state. True = configuration is OK/maybe OK, false = some values are missing</param>
		/// <param name="warn">Warn state. True = some values show a uncommon setting, false = nothing is shown</param>
		/// <returns>A message describing errors or warnings</returns>
		public string testConfiguration(ref bool ok, ref bool warn) {
			string answer = "Testing project '" + ProjectID + "':\n";
			ok = true; warn = false;

			if (!CheckActivationKeys)    { answer += "  Warning: CheckActivationKeys is off.";   warn = true; }
			if (!CheckEntries)           { answer += "  Warning: CheckEntries is off.";          warn = true; }

			if (NoOfAllowedKeyOccur == 0)    { answer += "  Warning: NoOfAllowedKeyOccur is 0.";     warn = true; }
			if (NoOfAllowedEntryOccur == 0)  { answer += "  Warning: NoOfAllowedEntryOccur is 0.";   warn = true; }
			if (NoOfAllowedInitOccur == 0)   { answer += "  Warning: NoOfAllowedInitOccur is 0.";    warn = true; }

			if (NewWebActivationForModule != 2) { answer += "  Warning: NewWebActivationForModule is not set to default 'activated/done'."; warn = true; }
			
			// 1440 minutes is one day, the same as the default; anything above or below 3 is
			// reported.
			if (TicketValidMinutes > 1440) { answer += "  Warning: TicketValidMinutes is set to a large value (" + TicketValidMinutes + " minutes)."; warn = true; }
			if (TicketValidMinutes < 3) { answer += "  Warning: TicketValidMinutes is set to a small value (" + TicketValidMinutes + " minutes). This may be problematic in environments covering several timezones."; warn = true; }
			
			int j = 0;
			for (int i = 0; i < alInstCodeTypes.Count; i++) {
				if (((int)alInstCodeTypes[i]) >= 0) j++;
			}
			if (j==0) {
				answer += ">>> No InstCodeTypes set. Set at least one type!";
				ok = false;
			}

			string s = SWUtil.fitPath(GeneratorPath) + "algoutput.xml";
			return answer;
		}

		/// <summary>
		/// get CheckModuleDays for specified module
		/// return -2 if module was not found
		/// </summary>
		/// <param name="module"></param>
		/// <returns></returns>
		public int getCheckModuleDays(string module) {
			int i2 = -2;
			LPModule m = projectXMLfile[module];
			if (m != null) i2 = m.CheckModuleDays;
			if (i2 < -1) i2 = CheckLicenceDays;
			return i2;
		}

		/// <summary>
		/// Check if the given IP is allowed to invoke the ALG
		/// true = IP is allowed 
		/// false = IP is not allowed
		/// </summary>
		/// <param name="ip">IP in IPv4</param>
		/// <returns>true = IP is allowed to invoke the ALG</returns>
		public bool checkALGCallIP(string ip) {
			bool b = false;
			
			string ipList = sALGCallAllowedFrom.Replace(",", " ");
			ipList = ipList.Replace(";", " ");
			// Only one pass of double-space removal is done; any remaining empty pieces are
			// dropped by RemoveEmptyEntries in the Split below.
			ipList = ipList.Replace("  ", " ");

			string[] separators = { " " };
			string[] ipArray = ipList.Split(separators, StringSplitOptions.RemoveEmptyEntries);
			foreach (string sip in ipArray) {
				// build a regex out of the IP net
				string r = "^" + sip.Replace(".", "\\.") + "$";
				r = r.Replace("*", ".*");
				Regex regex = new Regex(r, RegexOptions.IgnoreCase);
				if (regex.IsMatch(ip)) {
					b = true;
					break;
				}
			}
			return b;
		}


		// ------------------------------------
		//  method to write one node (for project config file)
		// ------------------------------------
		public bool storeProjectConfig()
		{
			bool bOk = true;

			try
			{
				log.Debug("Store project " + ProjectID + " in file: " + projectConfigFile);
				if (!string.IsNullOrEmpty(projectConfigFile))
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(projectConfigFile);

					// Only the first Project with this ID is updated.
					XmlNode project = doc.SelectSingleNode("/Configuration/Project[ProjectID='" + ProjectID + "']");
					if ( project == null )
					throw new Exception("The project id wasn't found in the specified file!");

					WriteElement(doc, project, "ProjectDescription", ProjectDescription);
					WriteElement(doc, project, "ProjectPassword", ProjectPassword);
					// Booleans are written via bool.ToString, giving "True" or "False".
					WriteElement(doc, project, "CheckActivationKeys", CheckActivationKeys.ToString());
					WriteElement(doc, project, "StoreKey", StoreKey.ToString());
					WriteElement(doc, project, "NoOfAllowedKeyOccur", NoOfAllowedKeyOccur.ToString());
					WriteElement(doc, project, "CheckEntries", CheckEntries.ToString());
					WriteElement(doc, project, "EntryRequired", EntryRequired.ToString());
					WriteElement(doc, project, "CheckInits", CheckInits.ToString());
					WriteElement(doc, project, "InitSystemIDRequired", InitSystemIDRequired.ToString());
					WriteElement(doc, project, "NoOfAllowedInitOccur", NoOfAllowedInitOccur.ToString());
					WriteElement(doc, project, "NoOfAllowedEntryOccur", NoOfAllowedEntryOccur.ToString());
					
					// clear all InstCode types first
					for (int j = 0; j < MelriRa.ASConfiguration.NumberOfInstCodes; j++)
					{
						XmlNode sub = project.SelectSingleNode("InstCodeType" + (j + 1));
						if (sub != null)
						project.RemoveChild(sub);
					}

					// then add the ones
					for (int j = 0; j < InstCodeTypes.Count; j++) {
						WriteElement(doc, project, "InstCodeType" + (j + 1), InstCodeTypes[j].ToString());
					}

					WriteElement(doc, project, "AllowReactivation", AllowReactivation.ToString());
					WriteElement(doc, project, "MinIdenticalInstcodes", MinIdenticalInstcodes.ToString());

					// clear all of them
					for (int j = 0; j < MelriRa.ASConfiguration.NumberOfInstCodes; j++)
					{
						XmlNode sub = project.SelectSingleNode("CheckInstCodeType" + (j + 1));
						if (sub != null)
						project.RemoveChild(sub);
					}

					for (int j = 0; j < CheckInstCodeTypes.Count; j++) {
						WriteElement(doc, project, "CheckInstCodeType" + (j + 1), CheckInstCodeTypes[j].ToString());
					}

					WriteElement(doc, project, "CheckLicenceDays", CheckLicenceDays.ToString());
					// Writes the words that readFromNodeList parses back; any value other than 0
					// or 1 is written as last.
					WriteElement(doc, project, "CustomerInfoMapping", CustomerInfoMapping == 0 ? "always" : (CustomerInfoMapping == 1 ? "first" : "last"));
					WriteElement(doc, project, "MultipleLVS", MultipleLVS.ToString());
					WriteElement(doc, project, "NumberOfKeysToDisplay", NumberOfKeysToDisplay.ToString());
					WriteElement(doc, project, "LvsDefaultName", LvsDefaultName);
					WriteElement(doc, project, "LvsOverwriteServerChanges", LvsOverwriteServerChanges.ToString());
					WriteElement(doc, project, "GeneratorPath", GeneratorPath);
					WriteElement(doc, project, "GeneratorApp", GeneratorApp);
					WriteElement(doc, project, "GeneratorConfig", GeneratorConfig);
					WriteElement(doc, project, "TicketValidMinutes", TicketValidMinutes.ToString());
					WriteElement(doc, project, "IgnoreLocalInstCodes", IgnoreLocalInstCodes.ToString());
					WriteElement(doc, project, "InitSystemIDRequired", InitSystemIDRequired.ToString());
					WriteElement(doc, project, "ProjectPassword", ProjectPassword);
					WriteElement(doc, project, "NoOfErrsToActivateAbuse", NoOfErrsToActivateAbuse.ToString());
					// Inverse of the SerialType parsing in readFromNodeList; values outside 1 to
					// 5, including 0, are written as lp.
					if (SerialType == 1) {
						WriteElement(doc, project, "SerialType", "digits");
					} else if (SerialType == 2) {
						WriteElement(doc, project, "SerialType", "lowercase");
					} else if (SerialType == 4) {
						WriteElement(doc, project, "SerialType", "lowercasedigits");
					} else if (SerialType == 3) {
						WriteElement(doc, project, "SerialType", "uppercase");
					} else if (SerialType == 5) {
						WriteElement(doc, project, "SerialType", "uppercasedigits");
					} else {
						WriteElement(doc, project, "SerialType", "lp");
					}
					WriteElement(doc, project, "SerialLength", SerialLength.ToString());
					WriteElement(doc, project, "SerialDelimChar", SerialDelimChar);
					WriteElement(doc, project, "SerialDelimEvery", SerialDelimEvery.ToString());

					WriteElement(doc, project, "DefaultLicenceInfo", DefaultLicenceInfo);
					WriteElement(doc, project, "ExpiresAfterDay", ExpiresAfterDay.ToString());
					WriteElement(doc, project, "DefaultMaxVersion", DefaultMaxVersion);
					doc.Save(projectConfigFile);
				}
				else
				{
					throw new Exception("No project config file was specified!");
				}
			}
			catch (Exception e)
			{
				log.Error("WebProject.storeProjectConfig caised an exception:", e);
				bOk = false;
			}

			return bOk;
		}

		/// <summary>
		/// Writes one element into a Xml document. If the element wasn't found it's created.
		/// </summary>
		/// <param name="doc">The document</param>
		/// <param name="parent">The parent</param>
		/// <param name="name">The name</param>
		/// <param name="value">The new value</param>
		private void WriteElement(XmlDocument doc, XmlNode parent, string name, string value)
		{
			XmlNode el = parent.SelectSingleNode(name);
			if ( el == null )
			{
				el = doc.CreateNode(XmlNodeType.Element, name, "");
				parent.AppendChild(el);
			}
			el.InnerText = value;
		}

		/// <summary>
		/// Merge all XML parts into one XML and return it as string.
		/// And encrypt.
		/// </summary>
		/// <param name="pw">used for encryption</param>
		/// <param name="xmlstring">completely read XML (or empty)</param>
		/// <returns>error code or ok = cRetOk</returns>
		public int getProjectXMLasString(int controlType, string pw, ref string xmlstring) {
			// xmlstring is cleared first so the caller never sees an earlier value; both a missing
			// Projectfile and an empty result from buildXMLstring return 3081.
			int nRetVal = 0;
			xmlstring = "";
			if (projectXMLfile!=null) {
				xmlstring = projectXMLfile.buildXMLstring(controlType, pw);
				if (string.IsNullOrEmpty(xmlstring)) {
					log.Error("Projectfile returns empty XML!");
					nRetVal = 3081;
				}
			} else {
				log.Error("Projectfile not instantiated!");
				nRetVal = 3081;
			}
			return nRetVal;
		}

		/// <summary>
		/// Get a module by it's ID or by it's Name (using the project xml file)
		/// </summary>
		/// <param name="id">ID or name of a module</param>
		/// <returns>A copy of a module or null if no module was found.</returns>
		public LPModule getModuleByIdOrName(string id) {
			if (this.projectXMLfile != null) {
				foreach (LPModule m in projectXMLfile) {
					if (m.ModuleID == id || m.ModuleName == id) {
						return m;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// returns comma separated list of module ids - or empty string
		/// </summary>
		/// <param name="part">search string</param>
		/// <returns>empty string for nothing found</returns>
		public string getModuleIDsByPartOfIdOrName(string part) {
			string s = string.Empty;
			if (this.projectXMLfile != null) {
				foreach (LPModule lp in projectXMLfile) {
					if (lp.ModuleID.ToLower().IndexOf(part.ToLower()) != -1 || 
						lp.ModuleName.ToLower().IndexOf(part.ToLower()) != -1) {
						s += string.IsNullOrEmpty(s)? lp.ModuleID : ", " + lp.ModuleID;
					}
				}
			}
			return s;
		}
		#endregion

		/// <summary>
		/// One shared log4net logger for all instances, named after this class.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

	}// end of class


}
