/*
 * Drives an external license tool, whose path comes from ASConfiguration.ALGWAS, through XML files
 * in the application's alg folder. Each operation writes a command file, deletes any stale result
 * file, starts the tool with the file paths as arguments, and parses the result XML the tool
 * leaves behind. CheckAndReadWASLicense queries the license state for the two module ids and, when
 * either reports activation state 2, runs a second checkmodule pass; the outcome is published in
 * ASConfiguration.ASLicenceInfos. ApplyWASKey submits a key and then re-reads the state through
 * CheckAndReadWASLicense. Both methods hold lockObject and delete their work files in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Web;
using DraleLia;
using PelteLin.NET;
using System.Diagnostics;
using System.Xml;
using System.IO;
using MKLanguageCollection;

namespace MelriRa
{
    public class ALGWASWorker
    {
        #region Memebers
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Folder path as returned by SWUtil.fitPath. The file names below are appended to it
        /// directly.
        /// </summary>
        private string _algDir;
        private string _checkCommandFile;
        private string _checkResultFile;
        private string _checkModuleCommandFile;
        private string _checkModuleResultFile;
        private string _actCommandFile;
        private string _actResultFile;
        private string _logFile;
        /// <summary>
        /// Serializes tool runs in CallALGWAS, while lockObject serializes whole operations. Both
        /// are per-instance, so they only order calls made on the same worker object.
        /// </summary>
        private Object lockALGWASObject = new Object();
        private Object lockObject = new Object();
        #endregion

        #region CTOR
        /// <summary>
        /// Reads HttpContext.Current, so it can only be constructed while an HTTP context exists;
        /// otherwise the dereference throws a NullReferenceException.
        /// </summary>
        public ALGWASWorker()
        {
            _algDir = SWUtil.fitPath(System.Web.HttpContext.Current.Server.MapPath("~/alg"));
            _checkCommandFile = _algDir + "ALGWASCmd_Check.xml";
            _checkResultFile = _algDir + "ALGWASRes_Check.xml";
            _checkModuleCommandFile = _algDir + "ALGWASCmd_CheckModule.xml";
            _checkModuleResultFile = _algDir + "ALGWASRes_CheckModule.xml";

            _actCommandFile = _algDir + "ALGWASCmd_Activation.xml";
            _actResultFile = _algDir + "ALGWASRes_Activation.xml";
            _logFile = _algDir + "alg_lic_call.log";
        }
        #endregion


        /// <summary>
        /// Returns true once the license infos are stored. That includes a nonzero exit code from
        /// the tool, in which case the two objects keep their constructed values. Returns false
        /// only when an exception is caught, and then ASConfiguration.ASLicenceInfos is left
        /// unchanged. forceCheckModule is written into the ForceCheck element as True or False.
        /// </summary>
        public Boolean CheckAndReadWASLicense(bool forceCheckModule)
        {
            lock (lockObject)
            {
                try
                {
                    log.Debug("ALGWASWorker.ReadWASLicense called...");

                    // Both infos are created up front so the Windows and Mac entries are stored
                    // even when the tool fails and nothing is parsed.
                    ASLicenceInfo aliWindows = new ASLicenceInfo();
                    ASLicenceInfo aliMac = new ASLicenceInfo();

                    string sCommands = "<ALGWASCmd><Commands><Command id=\"check_win\" type=\"check\"><ModuleID>MMF001</ModuleID></Command><Command id=\"check_mac\" type=\"check\"><ModuleID>MMF002</ModuleID></Command></Commands></ALGWASCmd>";

                    log.Info("Call Check with command: " + sCommands);
                    
                    // Create the command file if it doesn't exist (don't overwrite it)
                    StreamWriter SW = null;
                    // An existing check command file is reused as it is, so on that run the tool
                    // reads its content, not sCommands.
                    if (!File.Exists(_checkCommandFile))
                    {
                        SW = new StreamWriter(_checkCommandFile);
                        SW.Write(sCommands);
                        SW.Close();
                    }
                    // Delete the Result File if it exists
                    if (File.Exists(_checkResultFile))
                    {
                        log.Debug("The result file already exists. Delete it...");
                        File.Delete(_checkResultFile);
                    }

                    // Arguments: -lic is the command file, -xlic is the result file the tool
                    // writes, and -l is the shared log file. The paths are quoted so that spaces
                    // survive.
                    string sParam = " -lic \"" + _checkCommandFile + "\" -xlic \"" + _checkResultFile + "\" -l \"" + _logFile + "\"";

                    // Call the ALG Base License Worker
                    Int32 iReturn = CallALGWAS(sParam);

                    switch (iReturn)
                    {
                        // Only exit code 0 leads to parsing. If the result file is then missing,
                        // that counts as an error and ends the method with false.
                        case 0:
                            // ALG Base License Worker exited successfully. 
                            if (File.Exists(_checkResultFile))
                            {
                                // Parse the reults file. 
                                XmlDocument xmldoc = new XmlDocument();
                                xmldoc.Load(_checkResultFile);

                                //Windows
                                XmlNode xmlN = xmldoc.SelectSingleNode("//Command[@id='check_win']");
                                // A result file without the check_win entry is treated as a
                                // failure: the exception skips storing the infos and the method
                                // returns false.
                                if (xmlN == null)
                                {
                                    throw new Exception("The result file doesn't contain win information!");
                                }

                                aliWindows.Type = "win";
                                // A missing result attribute becomes -1 and a missing
                                // ActivationState becomes 0. A non-numeric value makes
                                // Convert.ToInt32 throw, and the method returns false.
                                aliWindows.Result = Convert.ToInt32(ReadAttribute(xmlN, "result", "-1"));
                                aliWindows.ActivationState = Convert.ToInt32(ReadNode(xmlN, "ActivationState", "0"));
                                if (aliWindows.Result == 0 || aliWindows.Result == 1) //no error or license almost expired
                                {
                                    aliWindows.Licensed = true;
                                }
                                else
                                {
                                    aliWindows.Licensed = false;
                                }

                                // A missing Expires node yields DateTime.MinValue serialized,
                                // which parses back to MinValue; an empty node is caught by the
                                // string check. The space is replaced by T so that a value written
                                // as yyyy-MM-dd HH:mm:ss becomes the yyyy-MM-ddTHH:mm:ss form
                                // XmlConvert accepts.
                                string sDate = ReadNode(xmlN, "Expires", XmlConvert.ToString(DateTime.MinValue, XmlDateTimeSerializationMode.Local));
                                aliWindows.Expires = sDate == string.Empty ? DateTime.MinValue : XmlConvert.ToDateTime(sDate.Replace(" ", "T"), XmlDateTimeSerializationMode.Local);

                                //MAC
                                xmlN = xmldoc.SelectSingleNode("//Command[@id='check_mac']");
                                if (xmlN == null)
                                {
                                    throw new Exception("The result file doesn't contain mac information!");
                                }

                                // Parsed exactly like the Windows entry above, from the check_mac
                                // command.
                                aliMac.Type = "mac";
                                aliMac.Result = Convert.ToInt32(ReadAttribute(xmlN, "result", "-1"));
                                aliMac.ActivationState = Convert.ToInt32(ReadNode(xmlN, "ActivationState", "0"));
                                if (aliMac.Result == 0 || aliMac.Result == 1)  //no error or license almost expired
                                {
                                    aliMac.Licensed = true;
                                }
                                else
                                {
                                    aliMac.Licensed = false;
                                }

                                sDate = ReadNode(xmlN, "Expires", XmlConvert.ToString(DateTime.MinValue, XmlDateTimeSerializationMode.Local));
                                aliMac.Expires = sDate == string.Empty ? DateTime.MinValue : XmlConvert.ToDateTime(sDate.Replace(" ", "T"), XmlDateTimeSerializationMode.Local);
                            }
                            else
                            {
                                throw new Exception("There result file wasn't created!");
                            }
                            break;
                        // Exit code 20 is logged like any other nonzero code. The infos keep their
                        // constructed values and are still stored below.
                        case 20:
                            log.Error("The ALGWAS returns: " + iReturn);
                            break;
                        default:
                            log.Error("The ALGWAS returns: " + iReturn);
                            break;
                    }

                    // read module information, too
                    if (aliWindows.ActivationState == 2 || aliMac.ActivationState == 2)
                    {
                        // Build the commands
                        sCommands = "<ALGWASCmd><Commands>" +
                                    (aliWindows.ActivationState == 2 ? "<Command id=\"checkmodule_win\" type=\"checkmodule\"><ModuleID>MMF001</ModuleID><ForceCheck>" + forceCheckModule + "</ForceCheck></Command>" : string.Empty) +
                                    (aliMac.ActivationState == 2 ? "<Command id=\"checkmodule_mac\" type=\"checkmodule\"><ModuleID>MMF002</ModuleID><ForceCheck>" + forceCheckModule + "</ForceCheck></Command>" : string.Empty) +
                                    "</Commands></ALGWASCmd>";

                        log.Info("Call CheckModule with command: " + sCommands);

                        // Delete the command file if it exists
                        if (File.Exists(_checkModuleCommandFile))
                        {
                            log.Debug("The cmd file already exists. Delete it...");
                            File.Delete(_checkModuleCommandFile);
                        }

                        // Write the command file
                        SW = new StreamWriter(_checkModuleCommandFile);
                        SW.Write(sCommands);
                        SW.Close();

                        // Delete the Result File if it exists
                        if (File.Exists(_checkModuleResultFile))
                        {
                            log.Debug("The result file already exists. Delete it...");
                            File.Delete(_checkModuleResultFile);
                        }

                        // Build the command parameter list
                        sParam = " -lic \"" + _checkModuleCommandFile + "\" -xlic \"" + _checkModuleResultFile + "\" -l \"" + _logFile + "\"";

                        // Call the ALG Base License Worker
                        iReturn = CallALGWAS(sParam);

                        // Exit codes of this second call are handled like the first. A nonzero
                        // code only logs and leaves CheckModuleResult unset.
                        switch (iReturn)
                        {
                            case 0:
                                // ALG Base License Worker exited successfully. 
                                if (File.Exists(_checkModuleResultFile))
                                {
                                    // Parse the reults file. 
                                    XmlDocument xmldoc = new XmlDocument();
                                    xmldoc.Load(_checkModuleResultFile);

                                    // Each module is looked up only when it was included in the
                                    // command, so a missing node here means the tool omitted an
                                    // entry that was requested.
                                    if (aliWindows.ActivationState == 2)
                                    {
                                        //Windows
                                        XmlNode xmlNWin = xmldoc.SelectSingleNode("//Command[@id='checkmodule_win']");
                                        if (xmlNWin == null)
                                        {
                                            throw new Exception("The result file doesn't contain win information!");
                                        }

                                        // Stores -1 when the result attribute is missing.
                                        aliWindows.CheckModuleResult = Convert.ToInt32(ReadAttribute(xmlNWin, "result", "-1"));
                                        log.Debug("CheckModule Win returns: " + aliWindows.CheckModuleResult);
                                    }

                                    if (aliMac.ActivationState == 2)
                                    {
                                        //MAC
                                        XmlNode xmlNMac = xmldoc.SelectSingleNode("//Command[@id='checkmodule_mac']");
                                        if (xmlNMac == null)
                                        {
                                            throw new Exception("The result file doesn't contain mac information!");
                                        }
                                        
                                        aliMac.CheckModuleResult = Convert.ToInt32(ReadAttribute(xmlNMac, "result", "-1"));
                                        log.Debug("CheckModule Mac returns: " + aliMac.CheckModuleResult);
                                    }
                                }
                                else
                                {
                                    throw new Exception("There result file wasn't created!");
                                }
                                break;
                            case 20:
                                log.Error("The ALGWAS returns: " + iReturn);
                                break;
                            default:
                                log.Error("The ALGWAS returns: " + iReturn);
                                break;
                        }
                    }

                    // Replaces the shared list as a whole, Windows entry first and then Mac.
                    // Session_Start reloads the license only while this list is null.
                    ASConfiguration.ASLicenceInfos = new List<ASLicenceInfo>() { aliWindows, aliMac };
                    return true;
                }
                catch (Exception ex)
                {
                    log.Error("ALGWASWorker.IsWASLicensed caused an exception:", ex);
                    return false;
                }
                finally
                {
                    // Delete work Files
                    if (File.Exists(_checkModuleCommandFile))
                    {
                        log.Debug("Clean up check module command file...");
                        File.Delete(_checkModuleCommandFile);
                    }
                    if (File.Exists(_checkModuleResultFile))
                    {
                        log.Debug("Clean up check module result file...");
                        File.Delete(_checkModuleResultFile);
                    }

                    if (File.Exists(_checkCommandFile))
                    {
                        log.Debug("Clean up check command file...");
                        File.Delete(_checkCommandFile);
                    }
                    if (File.Exists(_checkResultFile))
                    {
                        log.Debug("Clean up check result file...");
                        File.Delete(_checkResultFile);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string on success and an error text otherwise: "Error: 258 (...)" with
        /// language text 627 for result 258, "Error: n" for other results, and the unexpected.error
        /// text for a nonzero exit code or any exception, including a null info or an empty key.
        /// </summary>
        public String ApplyWASKey(ASLicenceInfo info, string language)
        {
            // Holds the same lock as CheckAndReadWASLicense, so on one worker an activation and a
            // license check never overlap on the shared files.
            lock (lockObject)
            {            
                try
                {
                    log.Debug("ALGWASWorker.ActivateWAS called...");

                    // Validation failures are thrown into the catch below and become the generic
                    // error text.
                    if (info == null)
                    {
                        throw new Exception("ASLicenceInfo is null");
                    }
                    if (String.IsNullOrEmpty(info.Key))
                    {
                        throw new Exception("ASLicenceInfo doesn't contain a key");
                    }

                    // Build the commands
                    string commands = "<ALGWASCmd><Commands><Command id=\"applyoractivate\" type=\"applyoractivate\"><Key>" + info.Key + "</Key><Customername>" + info.CustomerName + "</Customername><EMail>" + info.Email + "</EMail></Command></Commands></ALGWASCmd>";

                    // Delete the command file if it exists
                    if (File.Exists(_actCommandFile))
                    {
                        log.Debug("The command file already exists. Delete it...");
                        File.Delete(_actCommandFile);
                    }

                    // Write the command file
                    log.Info("Write command file: " + _actCommandFile);
                    StreamWriter SW = new StreamWriter(_actCommandFile);
                    SW.Write(commands);
                    SW.Close();

                    // Delete the result File if it exists
                    if (File.Exists(_actResultFile))
                    {
                        log.Debug("The result file already exists. Delete it...");
                        File.Delete(_actResultFile);
                    }

                    // Build the command parameter list
                    string sParam = " -lic \"" + _actCommandFile + "\" -xlic \"" + _actResultFile + "\" -tck " + SWUtil.scrambleTimestamp(System.DateTime.Now, "<TIMESTAMP_SCRAMBLE_KEY>", 5) + " -l \"" + _logFile + "\"";

                    // Call the ALG Base License Worker
                    Int32 iReturn = CallALGWAS(sParam);

                    switch (iReturn)
                    {
                        case 0:
                            // ALG Base License Worker exited successfully. 
                            if (File.Exists(_actResultFile))
                            {
                                // Parse the reults file. 
                                XmlDocument xmldoc = new XmlDocument();
                                xmldoc.Load(_actResultFile);

                                XmlNode xmlN = xmldoc.SelectSingleNode("//Command[@id='applyoractivate']");
                                if (xmlN == null)
                                {
                                    throw new Exception("The result file doesn't contain applyoractivate information!");
                                }

                                // The apply result, not the exit code, decides the returned
                                // message. A missing attribute gives -1, which falls into the
                                // default branch.
                                int iResult = Convert.ToInt32(ReadAttribute(xmlN, "result", "-1"));

                                //read current state
                                CheckAndReadWASLicense(false);

                                switch (iResult)
                                {
                                    case 0:
                                        return string.Empty;
                                    case 258:
                                        return "Error: 258 (" + LanguageCollection.getTextForID(language, 627) + ")";
                                    default:
                                        return "Error: " + iResult.ToString();
                                }
                            }
                            else
                            {
                                throw new Exception("There result file wasn't created!");
                            }
                        // Every nonzero exit code, including -1 from a failed start in CallALGWAS,
                        // returns the generic error text without a license refresh.
                        default:
                            log.Error("The ALGWAS returns: " + iReturn);
                            return LPWASLanguageCollection.getErrorText(language, "unexpected.error");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("ALGWASWorker.ActivateWAS caused an exception:", ex);
                    return LPWASLanguageCollection.getErrorText(language, "unexpected.error");
                }
                finally
                {
                    //delete work files
                    if (File.Exists(_actCommandFile))
                    {
                        log.Debug("Clean up command file...");
                        File.Delete(_actCommandFile);
                    }
                    if (File.Exists(_actResultFile))
                    {
                        log.Debug("Clean up result file...");
                        File.Delete(_actResultFile);
                    }
                }
            }
        }

        #region Private Functions
        /// <summary>
        /// Looks up a child by XPath relative to parent and returns its text, or defaultValue when
        /// no node matches. An existing empty node yields an empty string, not the default.
        /// </summary>
        private string ReadNode(XmlNode parent, string name, string defaultValue)
        {
            XmlNode node = parent.SelectSingleNode(name);
            if (node == null)
            {
                return defaultValue;
            }
            return node.InnerText;
        }

        /// <summary>
        /// Returns the named attribute's value, or defaultValue when the attribute is absent.
        /// </summary>
        private string ReadAttribute(XmlNode parent, string name, string defaultValue)
        {
            XmlAttribute attr = parent.Attributes[name];
            if (attr == null)
            {
                return defaultValue;
            }
            return attr.Value;
        }

        /// <summary>
        /// Runs the tool with a hidden window, no shell and redirected standard output, and returns
        /// its exit code, or -1 when starting or reading fails.
        /// </summary>
        private Int32 CallALGWAS(string paramList)
        {
            try
            {
                log.Debug("ALGWASWorker.CallALGWAS was called with: " + ASConfiguration.ALGWAS + " " + paramList);

                ProcessStartInfo processInfo = new ProcessStartInfo(ASConfiguration.ALGWAS, paramList);                
                processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                processInfo.UseShellExecute = false;
                processInfo.RedirectStandardOutput = true;                

                using (Process process = new Process())
                {
                    lock (lockALGWASObject)
                    {
                        process.StartInfo = processInfo;
                        process.Start();

                        // synchronously read the standard output of the spawned process. 
                        string output = process.StandardOutput.ReadToEnd();

                        process.WaitForExit();
                        int exitCode = process.ExitCode;

                        // Logged at error level on every run, together with the tool's full
                        // output.
                        log.Error("The ALGWAS returns " + exitCode + ": " + output);

                        return exitCode;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ALGWASWorker.CallALGWAS caused an exception:", ex);
                return -1;
            }
        }
        #endregion
    }
}
