/*
 * Holds one licence value set and its groups of licence values, reads and stores them through the
 * database, and converts them to and from the transport format exchanged with a client.
 * readAllData and storeAllData work on the LicValueGroups collection first and then on each group,
 * and stop calling further groups after the first failure. applyTransportData reads an uploaded
 * list as section markers followed by token/value pairs. Between pairs it remembers the active
 * module, key, user and config name, and passes each item through private wrappers to the groups
 * collection. getTransportData builds the same marker layout from the groups and joins it into one
 * string.
 */
using System;
using System.Linq;
using System.Web;
using System.Collections;
using System.Data.SqlClient;
using System.Data.Odbc;
using log4net;
using PelteLin.NET;

namespace DraleLia
{
    /// <summary>
    /// Main class to hold all Activation data
    /// 
    /// 
    /// </summary>
    public class LicValueSet : PelteLinObject
    {
        //-----------------------------------------------------------------
        // Logging...
        //-----------------------------------------------------------------
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        //-----------------------------------------------------------------


        //-------------------------------------------------------------
        // Private Declarations
        //-------------------------------------------------------------
        private LicValueGroups licvaluegroups;
        //-------------------------------------------------------------

        // Field names of tblLicValueSet (LicValueSets.FieldDefs)
        public const string C_FN_LVSName = "LVSName";
        public const string C_FN_LicValueSetID = "idLicValueSet";

        /// <summary>
        /// The collection is created here, so the tag, delete and transport methods can iterate it
        /// even before anything has been read from the database.
        /// </summary>
        public LicValueSet()
        {
            licvaluegroups = new LicValueGroups();
        }


        /// <summary>
        /// For now only the groups are read; _stat starts true, and each read step runs only while
        /// it is still true.
        /// </summary>
        public bool readAllData(SJDBProperty dbp)
        {
            bool _stat = true;

            log.Debug("called LicValueSet.readAllData()...");
            if (_stat) _stat = readLicValueGroups(dbp);
            log.Debug("LicValueSet.readAllData leaving with " + _stat);
            return _stat;
        }


        public bool readLicValueGroups(SJDBProperty dbp)
        {
            bool _stat = true;

            // A fresh collection replaces the one in memory, so groups from an earlier read, or
            // groups not yet stored, are dropped.
            try
            {
                licvaluegroups = new LicValueGroups();
                // Loads the groups whose idxLicValueSet column equals this set's IDString, then
                // lets each group read its own data.
                if( licvaluegroups.readCollFromDB(dbp, "select * from tblLicValueGroup where idxLicValueSet = "+IDString) )
                {
                    foreach(LicValueGroup olvg in licvaluegroups)
                    {
                        // && short-circuits, so after the first group whose read fails,
                        // readAllData is not called on later groups and the result stays false.
                        _stat = _stat && olvg.readAllData(dbp);
                    }
                }
                else
                {
                    // A false result from readCollFromDB skips every group read.
                    log.Error("Reading LicValueGroups failed.");
                    _stat = false;
                }



            }
            catch( Exception e)
            {
                // Any exception, from the query or from a group, is logged and returned as false
                // instead of reaching the caller.
                log.Error("LicValueSet.readLicValueGroups() failed.", e);
                _stat = false;
            }

            return _stat;
        }



        /// <summary>
        /// The group collection is stored first, and each group's storeAllData runs only after that
        /// store succeeds.
        /// </summary>
        public bool storeAllData(SJDBProperty dbp)
        {
            log.Debug("called LicValueSet.storeAllData()...");

            bool _stat = true;
            // Passes the parent column name idxLicValueSet and this set's IDString to the
            // collection before it is stored.
            licvaluegroups.integrateToFamily("idxLicValueSet", IDString);

            //-- Save in database
            if (!licvaluegroups.storeCollInDB(dbp))
            {
                // A failed collection store skips storeAllData on every group.
                log.Error("LicValueSet.storeAllData: Saving of LicValueGroups failed.");
                _stat = false;
            }
            else
            {
                _stat = true;

                //-- Lower structures
                foreach (LicValueGroup olvg in licvaluegroups)
                {
                    // As in readLicValueGroups, the first group that fails to store stops calls to
                    // the remaining groups.
                    _stat = _stat && olvg.storeAllData(dbp);
                }
            }

            return _stat;
        }


        /// <summary>
        /// Adds licence data to the collection
        /// </summary>
        /// <param name="token">The licence data token</param>
        /// <param name="value">The value of the licence data</param>
        /// <param name="overwriteServerChanges">Whether changes made on the server are overwritten</param>
        /// <returns>True if the data was added</returns>
        private bool addLicenceData(int token, String value, bool overwriteServerChanges)
        {
            // These private wrappers only fix arguments of the LicValueGroups calls.
            // applyTransportData ignores their bool results, so a rejected item does not change
            // its return code.
            return licvaluegroups.addLicenceData(token, value, overwriteServerChanges);
        }

        /// <summary>
        /// Adds a licence key to the collection
        /// </summary>
        /// <param name="key">The licence key</param>
        /// <param name="isVisible">Whether the key is visible</param>
        /// <param name="overwriteServerChanges">Whether changes made on the server are overwritten</param>
        /// <returns>True if the key was added</returns>
        private bool addLicenceKey(String key, bool isVisible, bool overwriteServerChanges)
        {
            return licvaluegroups.addLicenceKey(key, isVisible, overwriteServerChanges);
        }


        /// <summary>
        /// Module data, keys and users are forwarded with the module ID as the first argument.
        /// </summary>
        private bool addModuleData(string moduleID, int token, String value, bool overwriteServerChanges)
        {
            return licvaluegroups.addModuleData(moduleID, token, value, overwriteServerChanges);
        }

        private bool addModuleKey(string moduleID, string key, bool isVisible, bool overwriteServerChanges)
        {
            return licvaluegroups.addModuleKey(moduleID, key, isVisible, overwriteServerChanges);
        }

        /// <summary>
        /// The three addModuleUser overloads are told apart by argument types. This one takes five
        /// arguments and passes the user type and deactivation state, true after them, and an empty
        /// last-validation string.
        /// </summary>
        private bool addModuleUser(string moduleID, string user, string usertype, bool isDeactivated, bool overwriteServerChanges)
        {
            return licvaluegroups.addModuleUser(moduleID, user, usertype, isDeactivated, true, "", overwriteServerChanges);
        }

        /// <summary>
        /// Four arguments with a bool third pick this overload: empty user type, the deactivation
        /// state, true, and an empty last-validation string.
        /// </summary>
        private bool addModuleUser(string moduleID, string user, bool isDeactivated, bool overwriteServerChanges)
        {
            return licvaluegroups.addModuleUser(moduleID, user, "", isDeactivated, true, "", overwriteServerChanges);
        }

        /// <summary>
        /// Four arguments with a string third pick this overload: no user type, false for
        /// deactivation and for the flag after it, and the last-validation string.
        /// </summary>
        private bool addModuleUser(string moduleID, string user, string lastValidation, bool overwriteServerChanges)
        {
            return licvaluegroups.addModuleUser(moduleID, user, "", false, false, lastValidation, overwriteServerChanges);
        }


        /// <summary>
        /// Each addConfigData wrapper fills exactly one of the value, visibility, system and tag
        /// positions and sets the bool after it to true. The other positions stay empty, false or
        /// 0.
        /// </summary>
        private bool addConfigData(string configname, string configvalue, bool overwriteServerChanges)
        {
            return licvaluegroups.addConfigData(configname, configvalue, true, false, false, false, false, 0, false, overwriteServerChanges);
        }

        private bool addConfigDataVisibility(string configname, bool isVisible, bool overwriteServerChanges)
        {
            return licvaluegroups.addConfigData(configname, "", false, isVisible, true, false, false, 0, false, overwriteServerChanges);
        }

        private bool addConfigDataSystem(string configname, bool isSystem, bool overwriteServerChanges)
        {
            return licvaluegroups.addConfigData(configname, "", false, false, false, isSystem, true, 0, false, overwriteServerChanges);
        }

        /// <summary>
        /// Overloads the string-value version: an int second argument selects this tag variant.
        /// </summary>
        private bool addConfigData(string configname, int tag, bool overwriteServerChanges)
        {
            return licvaluegroups.addConfigData(configname, "", false, false, false, false, false, tag, true, overwriteServerChanges);
        }

        /// <summary>
        /// Splits a transport data token with module data into its components
        /// </summary>
        /// <param name="sToken">The transport data token, including module identifier and module data type and limit</param>
        /// <param name="sXModuleID">Holds on exit the module identifier</param>
        /// <param name="iXType">Holds on exit the module data type (0 = value, 1 = key, 2 = user)</param>
        /// <param name="iXItem">Holds on exit the module data limit</param>
        /// <param name="iXToken">Holds on exit the actual module data token</param>
        private void splitIntoModuleData(string sToken, ref string sXModuleID, ref int iXType, ref int iXItem, ref int iXToken)
        {
            // Parses tokens of the form module--letter item##token. Example: "M7--K3##1" gives
            // module "M7" and the rest "K3##1". That splits into type 1 from the letter K, item 3
            // and token 1.
            int iPos;
            string sX, sY;

            //-- Modultoken contains '--'. That means it is a module with module id
            iPos = sToken.IndexOf("--");
            if (iPos >= 0)
            {
                //-- extract moduleid
                sX = sToken;
                sXModuleID = sX.Substring(0, iPos);
                // Skips the module ID and the two-character "--" separator.
                sX = sX.Substring((sXModuleID.Length + 2));

                //-- extract type and item
                iPos = sX.IndexOf("##");
                if (iPos >= 0)
                {
                    sY = sX.Substring(0, iPos);
                    sX = sX.Substring((sY.Length + 2));
                    // Only the first letter decides the type: K gives 1, U gives 2, anything else
                    // 0. An empty part before "##" makes Substring throw, and the try block in
                    // applyTransportData catches it.
                    if (sY.Substring(0, 1).Equals("K"))
                        iXType = 1;
                    else if (sY.Substring(0, 1).Equals("U"))
                        iXType = 2;
                    else
                        iXType = 0;
                    sY = sY.Substring(1);
                    // Item and token text are parsed with default 0.
                    iXItem = SWUtil.strToIntDef(sY, 0);
                    iXToken = SWUtil.strToIntDef(sX, 0);
                }
                else
                {
                    // Without "##", for example "M7--5", the entry is plain module data: type 0,
                    // item 0, token 5.
                    iXType = 0;
                    iXItem = 0;
                    iXToken = SWUtil.strToIntDef(sX, 0);
                }
            }
            else
            {
                // Without "--" only the module ID is cleared. Type, item and token keep the
                // caller's values, which applyTransportData sets to -1, so such a token ends in
                // its invalid-type warning.
                sXModuleID = "";
            }

        }




        /// <summary>
        /// Splits a transport data token with config data into its components
        /// </summary>
        /// <param name="sToken">The transport data token, including config name identifier and config data type and limit</param>
        /// <param name="iXItem">Holds on exit the configs name identifier</param>
        /// <param name="iXToken">Holds on exit the config data limit</param>
        private void splitIntoConfigData(string sToken, ref int iXItem, ref int iXToken)
        {
            // Parses tokens of the form item--C token. Example: "12--C2" gives item 12 and token
            // 2.
            int iPos;
            string sConfItem;
            string sConfName;
            string sConfType;

            //-- icd token contains '--'. That means it is a config with config name
            iPos = sToken.IndexOf("--");
            if (iPos >= 0)
            {
                sConfName = sToken.Substring(0, iPos);
                sConfType = sToken.Substring(iPos + 2);

                sConfItem = sConfName;
                // The part before "--" is parsed with default -1, so a non-numeric name part
                // yields -1.
                iXItem = SWUtil.strToIntDef(sConfItem, -1);
                // Only a type part starting with C carries a token; any other letter gives -1. An
                // empty type part after "--" makes Substring throw.
                if (sConfType.Substring(0, 1).Equals("C"))
                {
                    sConfType = sConfType.Substring(1);
                    iXToken = SWUtil.strToIntDef(sConfType, -1);
                }
                else
                {
                    iXToken = -1;
                }
            }
            else
            {
                // Without "--" only the item is set to -1. iXToken keeps the caller's value, -1 in
                // applyTransportData, so the entry reaches the invalid-token warning.
                iXItem = -1;
            }

        }
        //-------------------------------------------------------------------------



        /// <summary>
        /// Applies a transport data arraylist that has been uploaded by the client system onto the licence data on the WAS-server
        /// </summary>
        /// <param name="al">Transportdata as ArrayList</param>
        /// <returns>0 if the end token was reached, otherwise 3998</returns>
        public int applyTransportData(ArrayList al, bool overwriteServerChanges)
        {
            // The list is logged before parsing, so the raw upload shows up in the log even when
            // parsing fails.
            logTransportArrayList(al, "Uploaded transport data to apply");


            // These markers are the same strings getTransportDataList writes, so a list produced
            // there can be parsed here.
            const string CONST_TOKEN_LIPLDATASTART = "$$$PL#$$$";
            const string CONST_TOKEN_MODULESTART = "$$$PM#$$$";
            const string CONST_TOKEN_KEYDATASTART = "$$$LK#$$$$";
            const string CONST_TOKEN_CONFIGSTART = "$$$PC#$$$";

            const string CONST_DATA_END = "$$$X#$$$";

            // iStatus records which section the following token/value pairs belong to.
            const int CONST_STATUS_NONE = 0;
            const int CONST_STATUS_LIPLDATA = 1;
            const int CONST_STATUS_MODULEDATA = 2;
            const int CONST_STATUS_KEYDATA = 3;
            const int CONST_STATUS_CONFIGDATA = 4;
            const int CONST_STATUS_END = -1;

            int iStatus = CONST_STATUS_NONE;
            int i;
            int iConfVal;

            // iResult stays 3998 unless the end marker is reached. Running out of entries, a
            // missing value and an exception all leave it at 3998.
            int iResult = 3998;

            // These carry context from one pair to the next: the MID module, the last module key,
            // the last validation, the last user and the last config name apply to the pairs after
            // them.
            string sActiveModuleID = "";
            string sActiveActivationKey = "";
            string sActiveLastValidation = "";
            string sActiveUser = "";

            string sActiveConfigName = "";

            if (log.IsDebugEnabled)
            {
                log.Debug("applyTransportData: overwriteServerChanges is " + overwriteServerChanges);
            }


            try
            {

                // Each entry is first compared with the section markers. Any other entry is a
                // token and the next entry is its value, so i advances by two for each pair.
                for (i = 0; i < al.Count; i++)
                {

                    //-- Scanning for start tokens to event data arrays
                    if (((String)al[i]).Equals(CONST_TOKEN_LIPLDATASTART))
                    {
                        iStatus = CONST_STATUS_LIPLDATA;
                    }
                    else if (((String)al[i]).Equals(CONST_TOKEN_MODULESTART))
                    {
                        iStatus = CONST_STATUS_MODULEDATA;
                    }
                    else if (((String)al[i]).Equals(CONST_TOKEN_KEYDATASTART))
                    {
                        iStatus = CONST_STATUS_KEYDATA;
                    }
                    else if (((String)al[i]).Equals(CONST_TOKEN_CONFIGSTART))
                    {
                        iStatus = CONST_STATUS_CONFIGDATA;
                    }
                    else if (((String)al[i]).Equals(CONST_DATA_END))
                    {
                        iStatus = CONST_STATUS_END;

                        // all done!
                        iResult = 0;

                        // Leaving the loop here ignores any entries after the end marker.
                        break;
                    }
                    else
                    {
                        //-- Parsing ArrayList with event data
                        int iToken = CONST_STATUS_NONE;

                        string _token = (String)al[i];
                        string _value = "";
                        // The value slot is not compared with the markers, so a value that equals
                        // a marker is still treated as data.
                        i++;
                        if (i < al.Count)
                        {
                            _value = (String)al[i];
                        }
                        else
                        {
                            // A trailing token without a value stops parsing with the result still
                            // 3998.
                            log.Warn("No value field for token " + _token + " found.");
                            break;
                        }

                        // Pairs that come before any section marker match no case here and are
                        // skipped.
                        switch (iStatus)
                        {
                            case CONST_STATUS_LIPLDATA:
                                // Licence data tokens must be numeric. Parsing with default -1
                                // makes a non-numeric token skip its value.
                                iToken = SWUtil.strToIntDef(_token, -1);
                                if (iToken != -1)
                                {
                                    addLicenceData(iToken, _value, overwriteServerChanges);
                                }
                                else
                                {
                                    log.Warn("Invalid Licence Token " + _token + ". Ignoring value...");
                                }
                                break;

                            case CONST_STATUS_MODULEDATA:

                                //-- ModuleId --> special handling, this is the id of the next module data to follow
                                if (_token.Equals("MID"))
                                {
                                    // A MID pair only changes the active module for the module
                                    // values and keys that follow; nothing is stored for it.
                                    sActiveModuleID = _value;
                                    break;
                                }
                                //-- Regular processing
                                int iXType = -1;
                                int iXItem = -1;
                                int iXToken = -1;
                                string sXModuleID = "";
                                splitIntoModuleData(_token,
                                                    ref sXModuleID,
                                                    ref iXType,
                                                    ref iXItem,
                                                    ref iXToken);

                                switch (iXType)
                                {
                                    case 0:
                                        // Plain module values go to the active module from MID,
                                        // not to the module parsed from the token.
                                        addModuleData(sActiveModuleID, iXToken, _value, overwriteServerChanges);
                                        break;

                                    case 1:
                                        switch (iXToken)
                                        {
                                            case 1:
                                                // Key token 1 carries the key text; it is remembered
                                                // and added as visible.
                                                sActiveActivationKey = _value;
                                                addModuleKey(sActiveModuleID, _value, true, overwriteServerChanges);
                                                break;
                                            // Key token 2 carries a yes/no flag and re-adds the
                                            // remembered key with that visibility, so it has to
                                            // follow the token 1 pair it belongs to.
                                            case 2:
                                                addModuleKey(sActiveModuleID, sActiveActivationKey, SWUtil.isStrYes(_value), overwriteServerChanges);
                                                break;
                                            default:
                                                log.Warn("Invalid token " + iXToken + " in transport data for Module key");
                                                break;
                                        }
                                        break;

                                    case 2:
                                        switch (iXToken)
                                        {
                                            case 1:
                                                // User token 1 only remembers the last-validation
                                                // value for the user pairs that follow it.
                                                sActiveLastValidation = _value;
                                                break;
                                            case 2:
                                                // User token 2 names the user and remembers it for
                                                // tokens 3 and 4. User pairs use the module parsed
                                                // from their own token, not the MID value.
                                                sActiveUser = _value;
                                                addModuleUser(sXModuleID, _value, sActiveLastValidation, false, overwriteServerChanges);
                                                break;
                                            case 3:
                                                // Token 3 sends a yes/no deactivation flag for the
                                                // remembered user and token 4 a last-validation
                                                // string; the argument types of each call pick the
                                                // matching overload.
                                                addModuleUser(sXModuleID, sActiveUser, SWUtil.isStrYes(_value), overwriteServerChanges);
                                                break;
                                            case 4:
                                                addModuleUser(sXModuleID, sActiveUser, _value, overwriteServerChanges);
                                                break;
                                            default:
                                                log.Warn("Invalid token " + iXToken + " in transport data for Module User");
                                                break;
                                        }
                                        break;
                                    default:
                                        log.Warn("Invalid type " + iXType + " in transport data for Module");
                                        break;
                                }
                                break;

                            case CONST_STATUS_KEYDATA:
                                // Only tokens that start with "KEY--K" are accepted, and the
                                // licence key is added as not visible.
                                if (_token.IndexOf("KEY--K") == 0)    //Flag should be at pos 0
                                    addLicenceKey(_value, false, overwriteServerChanges);
                                else
                                    log.Warn("Expected Flag for Licence Key but received " + _token);
                                break;

                            case CONST_STATUS_CONFIGDATA:

                                //-- ConfigId --> special handling, this is the id of the next config to follow
                                if (_token.Equals("CID"))
                                {
                                    // A CID pair is consumed here, and no config entry is added
                                    // for it.
                                    iConfVal = SWUtil.strToIntDef(_value, -1);
                                    break;
                                }


                                int iXConfItem = -1;
                                int iXConfToken = -1;

                                splitIntoConfigData(_token,
                                                    ref iXConfItem,
                                                    ref iXConfToken);

                                // Config tokens work the same way, remembering first and then
                                // applying. Token 1 names a config and adds it with an empty
                                // value; tokens 2 to 5 set the value, visibility, system flag and
                                // numeric tag of that name.
                                switch (iXConfToken)
                                {
                                    case 1:
                                        {
                                            sActiveConfigName = _value;

                                            addConfigData(_value, "", overwriteServerChanges);
                                            break;
                                        }

                                    case 2:
                                        {
                                            addConfigData(sActiveConfigName, _value, overwriteServerChanges);
                                            break;
                                        }

                                    case 3:
                                        {
                                            addConfigDataVisibility(sActiveConfigName, SWUtil.isStrYes(_value), overwriteServerChanges);
                                            break;
                                        }

                                    case 4:
                                        {
                                            addConfigDataSystem(sActiveConfigName, SWUtil.isStrYes(_value), overwriteServerChanges);
                                            break;
                                        }

                                    case 5:
                                        {
                                            // A non-numeric tag is parsed with default 0.
                                            addConfigData(sActiveConfigName, SWUtil.strToIntDef(_value, 0), overwriteServerChanges);
                                            break;
                                        }

                                    default:
                                        {

                                            log.Warn("Invalid token " + iXConfToken + " in transport data for Config");
                                            break;
                                        }
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A cast or parsing exception stops processing. Items already passed to the groups
                // before it are not undone here.
                log.Error("Error applying transport data", e);
                iResult = 3998;
            }
            return iResult;

        }

        public string getTransportData(int mode, bool useUnicode)
        {
            String mystring = "";

            // Only modes 1 and 2 produce data; any other mode returns an empty string.
            if (mode == 1 || mode == 2)
            {
                ArrayList al = getTransportDataList(mode, useUnicode);

                logTransportArrayList(al, "Transport data to download");


                foreach (string s in al)
                {

                    // Entries are joined with clsVB.Chr(0) between them. The empty-string check
                    // works as a first-entry test because the list always starts with a non-empty
                    // marker or header.
                    if (!mystring.Equals(""))
                    {
                        mystring += clsVB.Chr(0);
                    }
                    mystring += s;
                }
            }
            else
            {
                log.Debug("getTransportData with mode NODATA");
            }

            return mystring;
        }

        /// <summary>
        /// Forwards to every group; the tagging rules belong to LicValueGroup.
        /// </summary>
        public void tagAllLicValues()
        {
            foreach (LicValueGroup olvg in licvaluegroups)
            {
                olvg.tagAllLicValues();
            }
        }

        /// <summary>
        /// Forwards to every group, which deletes whatever it has tagged.
        /// </summary>
        public void deleteTaggedLicValues()
        {
            foreach (LicValueGroup olvg in licvaluegroups)
            {
                olvg.deleteTaggedLicValues();
            }
        }

        public void removeEmpties(SJDBProperty dbp)
        {
            try
            {
                // Each group removes its own empties, then the whole collection is stored. The
                // store result is not checked, and exceptions are only logged.
                foreach (LicValueGroup olvg in licvaluegroups)
                {
                    olvg.removeEmpties(dbp);
                }

                licvaluegroups.storeCollInDB(dbp);
            }
            catch (Exception e)
            {
                log.Error("Error removing empties", e);
            }
        }



        private ArrayList getTransportDataList(int mode, bool useUnicode)
        {
            ArrayList transportdata = new ArrayList();

            // Sections are written in the order licence data, modules, licence keys, configs, end
            // marker, which are the markers applyTransportData switches on.
            transportdata.Add("$$$PL#$$$");
            // Each fill call appends the entries of its section for the given mode.
            licvaluegroups.fillLicenceData(transportdata, mode);

            transportdata.Add("$$$PM#$$$");
            licvaluegroups.fillModulesData(transportdata, mode);

            transportdata.Add("$$$LK#$$$$");
            licvaluegroups.fillLicenceKeysData(transportdata, mode);

            transportdata.Add("$$$PC#$$$");
            licvaluegroups.fillConfigsData(transportdata, mode);

            transportdata.Add("$$$X#$$$");

            // With useUnicode every entry, markers included, is converted by StringToHex4String.
            // The header is inserted at index 0 afterwards, so it stays unconverted.
            if (useUnicode)
            {
                for (int i = 0; i < transportdata.Count; i++)
                {
                    transportdata[i] = SWUtil.StringToHex4String(transportdata[i].ToString());
                }

                transportdata.Insert(0, "$##$ID4##$$#$");
            }

            return transportdata;
        }


        private void logTransportArrayList(ArrayList al, String comment)
        {
            log.Debug("----------------------------");
            log.Debug("Arraylog - " + comment);


            // Each entry is logged at Debug level with its index, for example "0 -> $$$PL#$$$".
            for (int i = 0; i < al.Count; i++)
            {
                log.Debug(i + " -> " + al[i]);
            }

            log.Debug("----------------------------");
        }

    }
}
