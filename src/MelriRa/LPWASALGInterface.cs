/*
 * Produces licence keys by running an external key generator program. Each public Generate method
 * fixes a key type and fills the rest of GenerateKey's long argument list. GenerateKey copies
 * those arguments into instance fields and writes an XML order file; for serial, additional and
 * tamper-detection keys it also writes a generated product config. It then runs the generator on
 * these files and reads the result back, either as text into the keys string or as XML into an
 * ALGkeys object. WriteOrderFile, WriteConfigFile and GenerateEmailLink read the stored fields, so
 * they depend on an earlier GenerateKey call.
 */
namespace MelriRa {
	using System;
  using System.Diagnostics;
  using System.IO;
  using System.Text;
  using System.Xml;

  using log4net;
  using MKLanguageCollection;
  using BrimeVik;
  using PelteLin.NET;
  using DraleLia;

	public class LPWASALGInterface {

    private static ILog
      log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Static, so every instance shares one lock; the order, config, key and log file names are
    /// fixed, and calls using the same output directory touch the same files.
    /// </summary>
    private static object lock_ALGObject = new object();

    /// <summary>keyType for generating license keys for Serial Numbers and Additional License Keys </summary>
    private const int KT_SerialNumber = 0;
    /// <summary>keyType for generating license keys for Serial Numbers and Additional License Keys </summary>
    private const int KT_AdditionalKey = 1;
    /// <summary>keyType for generating license keys for Copyprotection Reset by Service </summary>
    private const int KT_Service = 2;
    /// <summary>keyType for generating license keys for Keys without copy protection </summary>
    private const int KT_WithoutCopyProtection = 3;
    /// <summary>keyType for generating license keys for TamperDetection</summary>
    private const int KT_TamperDetection = 4;

    /// <summary>Reference to the Project</summary>
    private WebProject      wpProject;
    /// <summary>full qualified path of the output directory</summary>
    private string          sOutputDirectory;
    /// <summary>current language of the user</summary>
    private string          sLanguage;
    /// <summary>license keys read from the file created by the license key generator</summary>
    private string          sKeys;
    /// <summary>file, where the license key generator stores his results</summary>
    private string          sKeyFile;
    /// <summary>full qualified path of the license key generator</summary>
    private string          sALG;
    /// <summary>full qualified path of the license key generator log file</summary>
    private string          sLog;

    /// <summary>
    /// These hold copies of the last GenerateKey call's arguments. They stay set after the call, so
    /// the file writers and GenerateEmailLink see the values of the most recent generation.
    /// </summary>
    private string sModuleId;
    private string sInstCode;
    private string sOrderId;
    private string sValidUntilDay;
    private string sRegistrationName;
    private string sAdditionalDays;
    private string sDemoversion;
    private string sActivationState;
    private string sManufacturer;
    private string sTamperDetectionType;

    private int iAdditionalLicences;
    private int iInstCodeType;
    /// <summary>
    /// Key type of the last generation; GenerateEmailLink treats 0 (KT_SerialNumber) as a serial
    /// number and every other type as an additional key.
    /// </summary>
    private int iLastType;

    private bool bForceOnlineCheck;
    private bool bUnlimitedInstallations;
    private bool bAbsoluteValue;
    private bool bAbsoluteDays;
    private bool bMakeSerial;

		/// <summary>Konstruktor</summary>
		public LPWASALGInterface(WebProject prj, string outputDirectory, string langauge){
			wpProject = prj;
      // File names are later appended straight onto this path, so the code relies on the form
      // fitPath gives it.
      sOutputDirectory = SWUtil.fitPath(outputDirectory);
      sLanguage = langauge;
		}

    /// <summary>
    /// Tamper-detection keys carry no module, order or licence count. tamperDetectionType reaches
    /// WriteConfigFile, where it selects the run-number key type. Returns GenerateKey's code, which
    /// is 0 on success.
    /// </summary>
    public int GenerateTamperDetectionKey(string tamperDetectionType, string registrationName, int instCodeType, string instCode, string additionalDays, bool forceOnlineCheck, bool unlimitedInstallations, ref string keys, ref string error) {

      if (log.IsDebugEnabled) {
        log.Debug("called GenerateTamperDetectionKey: "
            + tamperDetectionType
            + ", " + registrationName
            + ", " + instCodeType
            + ", " + instCode
            + ", " + forceOnlineCheck
            + ", " + unlimitedInstallations);
      }
      ALGkeys algkeys = new ALGkeys();
      return this.GenerateKey("", registrationName, "", 0, additionalDays, "",
          forceOnlineCheck, instCodeType, instCode, "", ref keys, ref algkeys,
          ref error, KT_TamperDetection, "",
          unlimitedInstallations, false, "", false, false, tamperDetectionType, false);
    }

    /// <summary>
    /// Serial numbers use activation state "1", take no installation code, never force an online
    /// check and always set makeSerial. The key text comes back in keys, with &lt;br/&gt; after
    /// each line.
    /// </summary>
    public int GenerateSerialNumber(string moduleId, string registrationName, string orderId, int additionalLicences, string additionalDays, string validUntilDay, ref string keys, ref string error, bool keyDetails, bool unlimitedInstallations) {
      if (log.IsDebugEnabled) {
        log.Debug("called GenerateSerialNumber: "
            + moduleId + ", "
            + registrationName + ", "
            + additionalDays);
      }
      ALGkeys aKeys = new ALGkeys();
      return this.GenerateKey(moduleId, registrationName, orderId, additionalLicences,
          additionalDays, validUntilDay, false, 0, "", "",
          ref keys, ref aKeys, ref error, KT_SerialNumber,
          "1", unlimitedInstallations, true, "", keyDetails, false, "", true);
    }

    /// <summary>
    /// This is the only entry point that forwards every order option: absolute days and licences,
    /// activation state, demo version, make-serial and the caller's installation code. They end up
    /// as elements in the order file's Product and Registration sections.
    /// </summary>
    public int GenerateAdditionalKey(string moduleId, string registrationName, string orderId, int additionalLicences,
        string additionalDays, string validUntilDay,
        bool forceOnlineCheck, int instCodeType, string instCode, string demoversion,
        ref string keys, ref string error,
        string activationState, bool unlimitedInstallations, bool absoluteValue, bool absoluteDays,
        bool makeSerial, bool keyDetails) {

      if (log.IsDebugEnabled) {
        log.Debug("called GenerateAdditionalKey: "
            + moduleId + ", "
            + registrationName + ", "
            + additionalDays + ", "
            + validUntilDay + ", "
            + forceOnlineCheck + ", "
            + instCodeType + ", "
            + instCode);
      }
      ALGkeys aKeys = new ALGkeys();
      return this.GenerateKey(moduleId, registrationName, orderId, additionalLicences,
          additionalDays, validUntilDay,
          forceOnlineCheck, instCodeType, instCode, demoversion,
          ref keys, ref aKeys, ref error, KT_AdditionalKey,
          activationState, unlimitedInstallations, absoluteValue, "", keyDetails,
          absoluteDays, "", makeSerial);
    }

    /// <summary>
    /// Hier wird nur noch der Key zur Servicekonzentratoraktivierung erstellt!
    /// </summary>
    /// <param name="moduleId">ID des Moduls, für das ein Lizenzschlüssel generiert werden soll</param>
    public int GenerateKey4Service(string moduleId, string registrationName, int instCodeType, string instCode, ref ALGkeys algkeys, ref  string error) {

      if (log.IsDebugEnabled) {
        log.Debug("called GenerateAdditionalKey: " + moduleId + ", " + registrationName + ", " + instCodeType + ", " + instCode);
      }
      // keys is not filled for this type; the generator's XML result comes back through algkeys,
      // and registrationName is also passed as the order id.
      string keys = "";

      return this.GenerateKey(moduleId, registrationName, registrationName, 0, "",
          "", false, instCodeType, instCode,
          "", ref keys, ref algkeys, ref error, KT_Service, "3", false, false,"", false, false,"", false
          );
    }

    /// <summary>
    /// Uses demo version "no" and activation state "3". The order file marks the key with
    /// CopyProtection 0 and WebActivation 0, and the result is returned as XML in algkeys.
    /// </summary>
    public int GenerateActivationKeyWithoutCopyProtection(string moduleId, string registrationName, ref ALGkeys algkeys, ref string error, string manufacturer) {

      if (log.IsDebugEnabled) {
        log.Debug("called GenerateActivationKeyWithoutCopyProtection: "
            + moduleId + ", "
            + registrationName + ", "
            + manufacturer);
      }
      string keys = "";

      return this.GenerateKey(moduleId, registrationName, registrationName, 0, "",
          "", false, 0, "",
          "no", ref keys, ref algkeys, ref error, KT_WithoutCopyProtection,
          "3", false, false, manufacturer, false, false, "", false);
    }

    /// <summary>
    /// Returns 0 on success, 3051 when the order file cannot be written, 3012 when the key file is
    /// missing or its XML cannot be read, and 3013 on a non-zero generator exit or any exception.
    /// The 3012 case leaves error untouched; the others write a message into it.
    /// </summary>
    private int GenerateKey(string moduleId, string registrationName,
        string orderId, int additionalLicences, string additionalDays, string validUntilDay,
        bool forceOnlineCheck, int instCodeType, string instCode, string demoversion,
        ref string keys, ref ALGkeys algkeys,
        ref string error, int type, string activationState, bool unlimitedInstallations,
        bool absoluteValue, string manufacturer, bool keyDetails, bool absoluteDays,
        string tamperDetectionType, bool makeSerial) {

      int result = 0;

      // All work runs under the static lock because the instance fields and the fixed file names
      // would otherwise be overwritten by a concurrent call.
      lock (lock_ALGObject) {
        try {
          sModuleId = moduleId;
          sRegistrationName = registrationName;
          sOrderId = orderId;
          sAdditionalDays = additionalDays;
          sValidUntilDay = validUntilDay;
          bForceOnlineCheck = forceOnlineCheck;
          iInstCodeType = instCodeType;
          sInstCode = instCode;
          iLastType = type;
          iAdditionalLicences = additionalLicences;
          sDemoversion = demoversion;
          sActivationState = activationState;
          bUnlimitedInstallations = unlimitedInstallations;
          bAbsoluteValue = absoluteValue;
          sManufacturer = manufacturer;
          bAbsoluteDays = absoluteDays;
          sTamperDetectionType = tamperDetectionType;
          bMakeSerial = makeSerial;

          // The order file name is fixed, and the generated config path is derived from it by
          // swapping the file name, so both live in the output directory.
          string outputPath = this.sOutputDirectory + "lpwasorder.xml";
          if (this.WriteOrderFile(outputPath, type, keyDetails)) {

            // Service and no-copy-protection keys are returned as XML (the generator also gets
            // "-xml yes" below); all other types are returned as a plain-text key list.
            if (type == KT_Service || type == KT_WithoutCopyProtection) {
              this.sKeyFile = this.sOutputDirectory + "algoutput.xml";
            } else {
              this.sKeyFile = this.sOutputDirectory + "lpwassn.txt";
            }

            sALG = SWUtil.fitPath(wpProject.GeneratorPath) + wpProject.GeneratorApp;
            string sOrgConfig;
            // Serial, additional and tamper-detection keys use a config written for this call; the
            // other two types use the project's stored generator config.
            if (type == KT_SerialNumber || type == KT_AdditionalKey || type == KT_TamperDetection) {
              sOrgConfig = outputPath.Replace("lpwasorder.xml", "config-autogen.xml");
              if (!WriteConfigFile(wpProject, moduleId, sOrgConfig, type, tamperDetectionType)) {
                // If writing the config fails, only an error is logged and the generator still
                // runs, with an empty -c path.
                sOrgConfig = "";
                log.Error("Unable to write config file!");
              }
            }
            else {
              sOrgConfig = SWUtil.fitPath(wpProject.GeneratorPath)  + wpProject.GeneratorConfig;
            }

            // A key file left over from an earlier run is removed first, so the existence check
            // after the run sees only this run's output.
            if (File.Exists(this.sKeyFile)) {
              File.Delete(this.sKeyFile);
            }

            this.sLog = this.sOutputDirectory + "lpwassn.log";

            // For output directory C:\out\ and a serial number, this gives -o
            // "C:\out\lpwasorder.xml" -c "C:\out\config-autogen.xml" -xk "C:\out\lpwassn.txt" -l
            // "C:\out\lpwassn.log".
            string ArgString = "-o \"" + outputPath + "\" -c \"" + sOrgConfig + "\" -xk \"" + this.sKeyFile + "\" -l \"" + this.sLog + "\"";

            if (type == KT_Service || type == KT_WithoutCopyProtection) {
              ArgString += " -xml yes";
            }
            // -tck passes a value that SWUtil.scrambleTimestamp derives from the current time.
            ArgString += " -tck " + PelteLin.NET.SWUtil.scrambleTimestamp(DateTime.Now, "<TIMESTAMP_SCRAMBLE_KEY>", 5);

            ProcessStartInfo alg = new ProcessStartInfo(sALG, ArgString);
            alg.WindowStyle = ProcessWindowStyle.Hidden;
            alg.UseShellExecute = false;
            alg.RedirectStandardOutput = true;
            // The generator runs in its own folder rather than the output directory; every file it
            // is given uses a full path.
            alg.WorkingDirectory = SWUtil.fitPath(wpProject.GeneratorPath);

            Process lkGen = new Process();
            lkGen.StartInfo = alg;
            lkGen.Start();

            // Standard output is redirected, so it is drained before WaitForExit; waiting first
            // could block once the generator fills the output pipe.
            lkGen.StandardOutput.ReadToEnd();

            lkGen.WaitForExit();

            // Exit code 0 alone does not count as success; the key file must also exist.
            if (lkGen.ExitCode == 0) {
              if (File.Exists(sKeyFile)) {

                log.Debug("Reading ALG result...");
                
                log.Debug("try to read keyfile '" + sKeyFile + "'");
                
                if (type == KT_Service || type == KT_WithoutCopyProtection) {
                  algkeys = new ALGkeys();
                  int readResult = algkeys.readFromXML(sKeyFile);
                  if (readResult == 0) {
                    log.Debug("ALG result successfully read.");
                  } else {
                    log.Error("Can not read ALG results from file '" + sKeyFile + "'.");
                    result = 3012;
                  }
                } else {
                  // Each line is appended followed by <br/>, and an empty line adds only the
                  // break. For example, lines "A", "", "B" give "A<br/><br/>B<br/>". sKeys keeps
                  // the same text with CRLF in place of the breaks, for GenerateEmailLink.
                  StreamReader kFile = new StreamReader(sKeyFile, Encoding.UTF7);
                  keys = "";
                  string keyLine;
                  while ((keyLine = kFile.ReadLine()) != null) {
                    if (keyLine != "") {
                      keys += keyLine;
                    }
                    keys += "<br/>";
                  }
                  kFile.Close();

                  sKeys = keys.Replace("<br/>", "\r\n");
                }
              }
              else {
                log.Warn("No outputfile '" + sKeyFile + "' found!");
                result = 3012;
              }
            }
            else {
              // Only serial, additional and tamper-detection keys get a localised prefix, which
              // replaces error. For the other two types, the exit message is appended to whatever
              // text the caller passed in.
              result = 3013;
              if (type == KT_SerialNumber) {
                error = LanguageCollection.getTextForID(sLanguage, 329) + " ";
              }
              else if (type == KT_AdditionalKey) {
                error = LanguageCollection.getTextForID(sLanguage, 330) + " ";
              }
              else if (type == KT_TamperDetection) {
                error = LanguageCollection.getTextForID(sLanguage, 589) + " ";
              }

              // Generator exit codes 1 to 13 map to fixed English messages; any other code gives
              // "unknown error".
              switch (lkGen.ExitCode) {
                case 1:       error += "no product in product configuration"; break;
                case 2:       error += "product configuration could not be read. Check for a XML error"; break;
                case 3:       error += "no Modules for an project found"; break;
                case 4:       error += "loading of module failed"; break;
                case 5:       error += "inconsistent  product data"; break;
                case 6:       error += "inconsistent module data"; break;
                case 7:       error += "order file could not be read. Check for a XML error"; break;
                case 8:       error += "inconsistent order file"; break;
                case 9:       error += "order process failed"; break;
                case 10:      error += "writing of files failed"; break;
                case 11:      error += "licence expired. Perhaps no of projects exhausted or necessary rights to write to this folder are missing."; break;
                case 12:      error += "wrong count of arguments"; break;
                case 13:      error += "Licence too old"; break;
                default:      error += "unknown error"; break;
              }
            }
            if (!lkGen.HasExited) {
              if (!lkGen.CloseMainWindow()) {
                lkGen.Kill();
              }
            }
          }
          else {
            error = LanguageCollection.getTextForID(sLanguage, 300);
            result = 3051;
          }
        }
        catch (Exception ex) {
          error = "Error while generating a key: " + ex.Message;
          log.Error("Error while generating a key: ", ex);
          result = 3013;
        }
      }
      return result;
    }

    /// <summary>
    /// Builds a Connector/Product config for the generator and saves it to sNewConfig, returning
    /// false after logging any exception. It reads sAdditionalDays, sDemoversion,
    /// bForceOnlineCheck, bUnlimitedInstallations and iAdditionalLicences, so it must run after
    /// GenerateKey has stored them.
    /// </summary>
    private bool WriteConfigFile(WebProject prj, string moduleId, string sNewConfig, int type, string tamperDetectionType) {

      bool result = true;
      XmlDocument xmlDocument = new XmlDocument();
      try {
        // Tamper detection gets a product id of the project id plus "_TD" and a single
        // RunNumberKey. WriteOrderFile writes the same "_TD" id into the order.
        if (type == KT_TamperDetection) {
          XmlElement configNode = xmlDocument.CreateElement("Connector");
          XmlElement productNode = xmlDocument.CreateElement("Product");
          NewXMLElement(xmlDocument, productNode, "ProductID",              prj.ProjectID + "_TD");
          NewXMLElement(xmlDocument, productNode, "ProductName",            prj.ProjectDescription);
          NewXMLElement(xmlDocument, productNode, "ProjectFilename",        prj.productFilename);
          NewXMLElement(xmlDocument, productNode, "ActivationKey",          "yes");
          XmlElement runNumberKeysNode = xmlDocument.CreateElement("RunNumberKeys");
          XmlElement runNumberKeyNode = xmlDocument.CreateElement("RunNumberKey");
          // A type string other than these four writes no Type element. Only "reset global" adds
          // Days, and only when days were given.
          if (tamperDetectionType == "off") {
            NewXMLElement(xmlDocument, runNumberKeyNode, "Type",            "TamperDetectionOff");
          } else if (tamperDetectionType == "on") {
            NewXMLElement(xmlDocument, runNumberKeyNode, "Type",            "TamperDetectionOn");
          } else if (tamperDetectionType == "reset local") {
            NewXMLElement(xmlDocument, runNumberKeyNode, "Type",            "ResetLocalRunNumber");
          } else if (tamperDetectionType == "reset global") {
            NewXMLElement(xmlDocument, runNumberKeyNode, "Type",            "ResetGlobalRunNumber");
            if (!String.IsNullOrEmpty(sAdditionalDays)) {
              NewXMLElement(xmlDocument, runNumberKeyNode, "Days",          sAdditionalDays);
            }
          }
          NewXMLElement(xmlDocument, runNumberKeyNode, "Active",            "yes");
          NewXMLElement(xmlDocument, runNumberKeyNode, "ForceOnlineCheck",  this.bForceOnlineCheck ? "yes" : "no");
          NewXMLElement(xmlDocument, runNumberKeyNode, "LocalReuse",       this.bUnlimitedInstallations ? "yes" : "no");
          runNumberKeysNode.AppendChild(runNumberKeyNode);
          productNode.AppendChild(runNumberKeysNode);
          configNode.AppendChild(productNode);
          xmlDocument.AppendChild(configNode);
          xmlDocument.Save(sNewConfig);
        } else {
          XmlElement configNode = xmlDocument.CreateElement("Connector");
          XmlElement productNode = xmlDocument.CreateElement("Product");
          configNode.AppendChild(productNode);
          xmlDocument.AppendChild(configNode);
          NewXMLElement(xmlDocument, productNode, "ProductID",             moduleId);
          NewXMLElement(xmlDocument, productNode, "ProductName",           prj.ProjectDescription);
          NewXMLElement(xmlDocument, productNode, "ProjectFilename",       prj.productFilename);
          NewXMLElement(xmlDocument, productNode, "LicenceFileID", "no");
          NewXMLElement(xmlDocument, productNode, "LicenceFile", "no");
          NewXMLElement(xmlDocument, productNode, "ActivationKey",         "yes");
          NewXMLElement(xmlDocument, productNode, "CreateCopyProtectionKey", "no");
          XmlElement modulesNode = xmlDocument.CreateElement("Modules");
          XmlElement moduleNode = xmlDocument.CreateElement("Module");
          NewXMLElement(xmlDocument, moduleNode, "ModuleNumber",           moduleId);
          modulesNode.AppendChild(moduleNode);
          productNode.AppendChild(modulesNode);
          if (!String.IsNullOrEmpty(sDemoversion)) {
            NewXMLElement(xmlDocument, moduleNode, "Demoversion",          sDemoversion);
          }
          // Additional keys get no WebActivation element here; the order file carries their
          // activation state instead.
          if (type == KT_SerialNumber) {
            NewXMLElement(xmlDocument, moduleNode, "WebActivation",        "1");
          } else if (type == KT_WithoutCopyProtection) {
            NewXMLElement(xmlDocument, moduleNode, "WebActivation",        "0");
          }

          // LocalReuse and Value are written only for serial and additional keys. For example,
          // additionalLicences 5 writes Value 5 under FixedValue yes.
          if (type == KT_SerialNumber || type == KT_AdditionalKey) {
            NewXMLElement(xmlDocument, moduleNode, "LocalReuse",
                this.bUnlimitedInstallations == true ? "yes" : "no");
          }
          NewXMLElement(xmlDocument, moduleNode, "ForceOnlineCheck",       "no");
          NewXMLElement(xmlDocument, moduleNode, "CreateMultipleKeys",     "no");
          NewXMLElement(xmlDocument, moduleNode, "FixedValue",             "yes");
          if (type == KT_SerialNumber || type == KT_AdditionalKey) {
            NewXMLElement(xmlDocument, moduleNode, "Value",                this.iAdditionalLicences.ToString());
          }
          if (File.Exists(sNewConfig)) {
            File.Delete(sNewConfig);
          }
          xmlDocument.Save(sNewConfig);
        }
      } catch (Exception ex) {
        log.Error("Error in LPWASALGInterface.WriteConfigFile: ", ex);
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Writes the LP-Order XML with OrderInformation, Product and Registration sections, replacing
    /// any earlier file at orderPath. Returns false after logging any exception; GenerateKey then
    /// reports 3051.
    /// </summary>
    private bool WriteOrderFile(string orderPath, int type, bool keyDetails) {
      bool result = true;
      try {
        XmlDocument xmlDocument = new XmlDocument();
        XmlDeclaration xmldecl;
        xmldecl = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
        XmlElement nOrderNode = xmlDocument.CreateElement("LP-Order");
        xmlDocument.InsertBefore(xmldecl, xmlDocument.DocumentElement);
        xmlDocument.AppendChild(nOrderNode);

        // Order -> OrderInformation
        XmlElement kOrderNode = xmlDocument.CreateElement("OrderInformation");
        // Service, no-copy-protection and tamper-detection orders keep an empty OrderInformation
        // element. The others carry the order id, the current time as purchase date, a localised
        // key text language, one key and the output style set by keyDetails.
        if ((type != KT_Service) && (type != KT_WithoutCopyProtection)
            && (type != KT_TamperDetection)
            ) {
          NewXMLElement(xmlDocument, kOrderNode,
              "OrderID",              this.sOrderId);
          // DateTime.ToString() without a format follows the server's current culture, so the date
          // text varies with that setting.
          NewXMLElement(xmlDocument, kOrderNode,
              "PurchaseDate",         DateTime.Now.ToString());
          NewXMLElement(xmlDocument, kOrderNode,
              "KeyTextLanguage",      LanguageCollection.getTextForID(sLanguage, 331));
          NewXMLElement(xmlDocument, kOrderNode, "NoOfKeys",           "1");
          if (keyDetails) {
            NewXMLElement(xmlDocument, kOrderNode, "KeyOutputStyle", "1");
          } else {
            NewXMLElement(xmlDocument, kOrderNode, "KeyOutputStyle", "0");
          }
        }
        nOrderNode.AppendChild(kOrderNode);

        // Order -> Product
        kOrderNode = xmlDocument.CreateElement("Product");
        NewXMLElement(xmlDocument, kOrderNode,   "Quantity",         "1");
        if (type == KT_TamperDetection) {
          NewXMLElement(xmlDocument, kOrderNode,
              "ProductID",          this.wpProject.ProjectID + "_TD");
        } else {
          NewXMLElement(xmlDocument, kOrderNode,
              "ProductID",            DraleLiaFrontend.AcquireModuleID(sModuleId));
        }

        // Service orders get nothing in Product beyond Quantity and ProductID. For the three types
        // handled here, an empty days string is written as Days 0.
        if ((type == KT_AdditionalKey) || (type == KT_SerialNumber) || (type == KT_TamperDetection)) {
          if (this.sAdditionalDays != "") {
            NewXMLElement(xmlDocument, kOrderNode, "Days", this.sAdditionalDays);
          } else {
            NewXMLElement(xmlDocument, kOrderNode, "Days", "0");
          }
          if (type == KT_AdditionalKey) {
            if (this.bAbsoluteDays) {
              NewXMLElement(xmlDocument, kOrderNode,
                  "AbsoluteDays", "yes");
            } else {
              NewXMLElement(xmlDocument, kOrderNode,
                  "AbsoluteDays", "no");
            }
            if (this.bAbsoluteValue) {
              NewXMLElement(xmlDocument, kOrderNode,
                  "AbsoluteLics", "yes");
            } else {
              NewXMLElement(xmlDocument, kOrderNode,
                  "AbsoluteLics", "no");
            }
            if (this.sValidUntilDay != "") {
              NewXMLElement(xmlDocument,
                  kOrderNode, "ValidUntilDay", this.sValidUntilDay);
            }
            // Additional keys fall back to WebActivation 3 when no activation state is given.
            if (String.IsNullOrEmpty(this.sActivationState)) {
            NewXMLElement(xmlDocument, kOrderNode,
                "WebActivation", "3");
            } else {
            NewXMLElement(xmlDocument, kOrderNode,
                "WebActivation", this.sActivationState);
            }
            // bool.ToString() writes "True" or "False" here, whereas the config file uses "yes"
            // and "no".
            NewXMLElement(xmlDocument, kOrderNode,
                "ForceOnlineCheck", this.bForceOnlineCheck.ToString());
            NewXMLElement(xmlDocument, kOrderNode,
                 "MakeSerial",      this.bMakeSerial.ToString()); 
          } else if (type == KT_SerialNumber) {
            NewXMLElement(xmlDocument, kOrderNode,
                "AbsoluteLics", "yes");
            NewXMLElement(xmlDocument, kOrderNode,
                "WebActivation", "1");
            NewXMLElement(xmlDocument, kOrderNode, 
                "ForceOnlineCheck", "");
            NewXMLElement(xmlDocument, kOrderNode,
                 "MakeSerial",      "true");
          
            // For serial numbers, AbsoluteDays is "no" when a ValidUntilDay is given and "yes"
            // otherwise.
            if (this.sValidUntilDay != "") {
              NewXMLElement(xmlDocument,
                  kOrderNode, "ValidUntilDay", this.sValidUntilDay);
              NewXMLElement(xmlDocument, kOrderNode,
                  "AbsoluteDays", "no");
            } else {
              NewXMLElement(xmlDocument, kOrderNode,
                  "AbsoluteDays", "yes");
            }
          }
        } else if (type == KT_WithoutCopyProtection) {
            NewXMLElement(xmlDocument, kOrderNode,
                "AbsoluteLics", "no");
            NewXMLElement(xmlDocument, kOrderNode,
                "WebActivation", "0");
            NewXMLElement(xmlDocument, kOrderNode, 
                "ForceOnlineCheck", "");
        }
        nOrderNode.AppendChild(kOrderNode);

        // Order -> Registration
        kOrderNode = xmlDocument.CreateElement("Registration");
        NewXMLElement(xmlDocument, kOrderNode,   "RegistrationName",
            this.sRegistrationName);
        if (!String.IsNullOrEmpty(this.sManufacturer)) {
          NewXMLElement(xmlDocument, kOrderNode,   "Manufacturer",
              this.sManufacturer);
        }

        //Kopierschützung  0: ohne;  -1: Webactivation
        if (type == KT_SerialNumber) {
          NewXMLElement(xmlDocument, kOrderNode,   "CopyProtection",
              "-1");
          NewXMLElement(xmlDocument, kOrderNode,   "InstallationCode",
              DraleLiaFrontend.InstCodeString("", "0"));
        } else if (type == KT_WithoutCopyProtection) {
          NewXMLElement(xmlDocument, kOrderNode,   "CopyProtection",
              "0");
          NewXMLElement(xmlDocument, kOrderNode,   "InstallationCode",
              DraleLiaFrontend.InstCodeString("", "0"));
        } else if (type == KT_TamperDetection) {
          // Tamper detection writes CopyProtection 1 and the installation code only when a code
          // was given; otherwise Registration holds just the name and any manufacturer.
          if (!String.IsNullOrEmpty(this.sInstCode)) {
            NewXMLElement(xmlDocument, kOrderNode,   "CopyProtection",
                1.ToString());
            NewXMLElement(xmlDocument, kOrderNode,   "InstallationCode",
                this.sInstCode);
          }
        } else {
          // Additional and service keys pass the caller's installation code type and code through
          // unchanged.
          NewXMLElement(xmlDocument, kOrderNode,   "CopyProtection",
              this.iInstCodeType.ToString());
          NewXMLElement(xmlDocument, kOrderNode,   "InstallationCode",
              this.sInstCode);
        }
        nOrderNode.AppendChild(kOrderNode);

        if (File.Exists(orderPath)) {
          File.Delete(orderPath);
        }
        xmlDocument.Save(orderPath);

      } catch (Exception ex) {
        log.Error("Error while writing order file: ", ex);
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Errors from CreateElement reach the caller's catch. If creating the text node fails, nothing
    /// is appended and the caller is not told, so the file is saved without that element.
    /// </summary>
    private void NewXMLElement(XmlDocument xmlDoc, XmlElement parent, string name, string value) {
      XmlElement subRoot = xmlDoc.CreateElement(name);
      try {
        XmlText textNode = xmlDoc.CreateTextNode(value);

        parent.AppendChild(subRoot);
        subRoot.AppendChild(textNode);

      } catch (Exception ex) {
        log.Error("Error while creating XMLElement: ", ex);
      }
    }

    /// <summary>
    /// Returns true only when both the generator executable and the project's generator config
    /// exist under GeneratorPath.
    /// </summary>
    private bool PrepareALGInfo() {
      bool result = true;

      if (!File.Exists(SWUtil.fitPath(wpProject.GeneratorPath) + wpProject.GeneratorApp)) {
        result = false;
      }
      if (result && !File.Exists(SWUtil.fitPath(wpProject.GeneratorPath) + wpProject.GeneratorConfig)) {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Builds a mailto link for the last generation. The subject is the project id plus a localised
    /// title, and the body is a localised template whose [GeneratedKey] marker is replaced by
    /// sKeys. Only the body goes through NormalizeString2URL; the subject is inserted as it is.
    /// </summary>
    public String GenerateEmailLink() {
      string subject;
      string body;
      string email = "the.customer@company.example";
      if (this.iLastType == 0) {
        log.Debug("GenerateEmailLink after generating a serial number");
        subject = this.wpProject.ProjectID + ": "
            + LanguageCollection.getTextForID(sLanguage, 327);
        body = LanguageCollection.getTextForID(sLanguage, 1002);
      } else {
        log.Debug("GenerateEmailLink after generating an additional key");
        subject = this.wpProject.ProjectID + ": "
            + LanguageCollection.getTextForID(sLanguage, 328);
        body = LanguageCollection.getTextForID(sLanguage, 1003);
      }
      body = body.Replace("[GeneratedKey]", this.sKeys);
      body = DraleLiaFrontend.NormalizeString2URL(body);

      return "mailto:" + email + "?subject=" + subject + "&body=" + body;
    }
	}
}
