/*
 * Answers each licence request with plain text, by activating a module through a shared
 * web-service worker or by generating serial numbers and additional keys locally. Page_Load reads
 * KeyGenerator.xml into _dpsKG, applies its HTTPS switch, loads the language file and the security
 * settings into _ssObj, and opens one database connection that its finally closes. The request
 * fields are filled either from a shop order (a POST without requesttype or typeofrequest, mapped
 * through tblFieldMapping and tblShopArticle) or from named parameters, and then decide the
 * dispatch. Activation goes to ActivateModule, which runs CheckRequired and CheckRequest and calls
 * the WSWorker held in application state. Serial and additional-key requests must pass
 * CheckIPAddress and then reach CreateKey, which runs CheckPasswordKG and CheckRequest, can store
 * customer records, and calls KeyGenerator. Both paths format their keys through PrepareKeys and
 * end the response with Response.End.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using MKLanguageCollection;
using MelriRa;
using DraleLia;
using PelteLin.NET;


/// <summary>
/// Single endpoint for licence requests. Activation goes through the shared web-service worker.
/// Serial numbers and additional keys are generated locally after the address and password checks.
/// Every path writes plain text and ends the response.
/// </summary>
public class KeyGeneratorForm : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{

    /// <summary>
    /// Typed view of the request's profile object; the explicit cast throws InvalidCastException if
    /// the context holds a profile of another type.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }

    /// <summary>
    /// Typed view of the running application instance, cast to the site's global_asax class.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }

    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    /// <summary>
    /// The request fields below start empty or at their defaults and are filled once per request,
    /// either by the shop mapping loop or by the named-parameter loop in Page_Load. ActivateModule,
    /// CreateKey, PrepareKeys and the Check methods read them directly instead of taking
    /// parameters, so they must be filled before dispatch.
    /// </summary>
    string _customername = "";
    string _email = "";
    string _OEMName = "";
    string _projectname = "";
    /// <summary>
    /// Holds a single 8-character hex install code or a semicolon-separated list of them; a ';'
    /// anywhere switches ActivateModule, CheckInstCodeType and CheckInstCode to list handling.
    /// </summary>
    string _instCode = "";
    /// <summary>
    /// Kept as text; CreateKey converts it to an int for the additional-key generator, where an
    /// empty value means 0.
    /// </summary>
    string _instCodeType = "";
    string _moduleID = "";
    /// <summary>
    /// Read only on the activation path: "ma" or "2" ask ActivateModule for a named module, any
    /// other value sends request type 1 without a module name.
    /// </summary>
    string _requesttype = "";
    string _entryKey = "";
    /// <summary>
    /// PrepareKeys tests this text with SWUtil.isStrYes to decide between returning every key or
    /// only the first one.
    /// </summary>
    string _allKeys = "";
    /// <summary>
    /// Compared with the security-settings password on the activation path and with the
    /// KeyGenerator.xml password on the serial and additional-key paths; shop orders read it from
    /// the password parameter.
    /// </summary>
    string _password = "";
    /// <summary>
    /// When true, PrepareKeys replaces each returned key with the text from AddKeyDescription, with
    /// newlines turned into &lt;br/&gt;.
    /// </summary>
    bool _description = false;
    string _additionalDays = "";
    /// <summary>
    /// Controls whether CreateKey looks up or creates reseller and customer records, and is passed
    /// on to both generators; shop orders switch it on unconditionally.
    /// </summary>
    bool _storeInDB = false;
    bool _isLocked = false;
    string _externalGroup = "";
    string _externalId = "";
    string _reseller = "";
    string _notice = "";
    /// <summary>
    /// Defaults to 0. It is set from the additionallicenses parameter, or in shop orders from the
    /// mapped quantity, which the licence split after the mapping loop then rewrites.
    /// </summary>
    int _additionalLicenses = 0;
    /// <summary>
    /// Bad maxtries or numberofkeys values fall back to 0 and 1. Shop orders derive both from the
    /// article's licence kind and the quantity instead of from parameters.
    /// </summary>
    int _maxTries = 0;
    int _numberOfKeys = 1;
    /// <summary>
    /// Starts as activation, so a request without typeofrequest activates a module.
    /// </summary>
    int _typeOfRequest = 1;
    /// <summary>
    /// _activationState, _additionalKeyValue, _additionalKeyValueFixed, _numberOfDaysFixed,
    /// _onlineValidationRequired, _demoversion, _regularLicenseChecks and _isSerialnumber reach
    /// only GenerateAdditionalKey; _expiryDate and _unlimitInstallations go to both generators.
    /// </summary>
    string _activationState = "";
    string _additionalKeyValue = "";
    bool _additionalKeyValueFixed = false;
    string _expiryDate = "";
    bool _numberOfDaysFixed = false;
    bool _onlineValidationRequired = false;
    string _demoversion = String.Empty;
    bool _unlimitInstallations = false;
    /// <summary>
    /// -1 is both the starting value and the value restored when regularlicensechecks does not
    /// parse.
    /// </summary>
    int _regularLicenseChecks = -1;
    bool _isSerialnumber = false;
    /// <summary>
    /// Selects the tblShop row for a shop order; it must pass the integer test and name an active
    /// shop before any mapping is read.
    /// </summary>
    string _shopId = String.Empty;
    /// <summary>
    /// The address fields are set only by shop mappings. CreateKey copies them into a new reseller
    /// or customer record, so on the named-parameter path such records get empty address data.
    /// </summary>
    string _firstname = String.Empty;
    string _lastname = String.Empty;
    string _city = String.Empty;
    string _street = String.Empty;
    string _postalCode = String.Empty;
    string _country = String.Empty;

    /// <summary>
    /// Filled by ReadConfiguration in Page_Load; its WebsiteActivation part supplies the activation
    /// password and the restricted address list used by CheckPassword, CheckIPAddress and
    /// CheckRequest.
    /// </summary>
    SecuritySettings _ssObj = new SecuritySettings();
    /// <summary>
    /// Filled from KeyGenerator.xml by ReadSetting; it supplies the HTTPS switch, the generator
    /// password, and the IntervalType, Interval and MaxRequests values used by the request limit.
    /// </summary>
    DataPageSettings _dpsKG = new DataPageSettings();

    /// <summary>
    /// These values match the digits accepted by the typeofrequest parameter: 1 activates a module,
    /// 2 creates a serial number and 3 creates an additional key.
    /// </summary>
    const int Type_ActivateModule = 1;
    const int Type_CreateSerialnumber = 2;
    const int Type_AdditionalKey = 3;

    /// <summary>
    /// Runs the whole request in one pass: settings, transport check, language and security
    /// configuration, field parsing, then dispatch to activation or local generation. Every branch
    /// writes a text reply and calls Response.End.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        // Only the first request to the page is handled; a postback passes through without a reply
        // from this method.
        if (!IsPostBack)
        {
            // The key-generator settings are read before anything else because the HTTPS switch,
            // the generator password and the request limit all come from them.
            string error = ReadSetting();

            // A null or empty text means the settings were read; any other text is sent as the
            // whole reply.
            if (!String.IsNullOrEmpty(error))
            {
                // This text comes straight from ReadSettings; the language file is not loaded yet
                // at this point.
                Response.Clear();
                Response.Write(error);
                Response.Flush();
                Response.End();

                return;
            }
            // HTTPS is required only when the Https setting is on. Otherwise plain HTTP is
            // accepted.
            if ((_dpsKG.Https && Request.IsSecureConnection) || !_dpsKG.Https)
            {

                // Every getTextForID call further down depends on this language file being loaded
                // first; the path comes from the languagefile application setting.
                LanguageCollection.ReadLanguageFile(SWUtil.getAppConfig("languagefile", "languages\\langConfig.xml", true));
                // read security settings
                if (_ssObj.ReadConfiguration())
                {
                    // Turns false only in the shop branch's general catch, which has already
                    // written the error text, so the dispatch below is skipped for that request.
                    bool blResult = true;
                    // One connection is shared by the shop lookups and by CreateKey; the finally
                    // at the end of this block closes it whether the request succeeds, fails or
                    // ends early.
                    SJDBProperty dbp = null;
                    try
                    {
                        dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                        dbp.open("", "");

                        // Both names are read up front only to pick the branch: a POST that
                        // carries neither is taken as a shop order, and every other request,
                        // including a GET without parameters, is read from named parameters and
                        // defaults to activation.
                        string sRequestType = Request.Params["requesttype"];
                        string sTypeOfRequest = Request.Params["typeofrequest"];

                        //*************shop api*********************//
                        if (Request.HttpMethod.ToLower() == "post" &&
                           String.IsNullOrEmpty(sRequestType) && String.IsNullOrEmpty(sTypeOfRequest))
                        {
                            try
                            {
                                // A missing password becomes empty, which passes only when no
                                // password is configured.
                                _password = Request.Params["password"] == null ? String.Empty : Request.Params["password"];
                                // An absent shopId becomes empty and gets the specify-field reply
                                // just below, before the database is queried.
                                _shopId = Request.Params["shopId"] == null ? String.Empty : Request.Params["shopId"];
                                // Shop orders always record customers and keys in the database.
                                _storeInDB = true;

                                if (String.IsNullOrEmpty(_shopId))
                                {
                                    Response.Clear();
                                    Response.Write(LPWASLanguageCollection.getErrorText("english", "specify.field", "Shop ID"));
                                    Response.Flush();
                                    Response.End();
                                }
                                else
                                {
                                    // shopId must pass the integer test before it is joined into
                                    // the query. A non-integer, unknown or inactive shop gets the
                                    // same "doesn't exist or is inactive" reply.
                                    if (SWUtil.isStringAnInteger(_shopId) && dbp.existsRecord("select * from tblShop where idShop = " + _shopId + " and Active = 1"))
                                    {
                                        // The shop's field mappings tell which request control
                                        // carries each order value. A failed read aborts the
                                        // order; a successful read with no rows leaves sa null and
                                        // ends in the no-article error after the loop.
                                        FieldMappings fms = new FieldMappings();
                                        if (fms.readCollFromDB(dbp, "select * from tblFieldMapping where idxShop = " + _shopId))
                                        {
                                            // Set only by a shopid mapping; its fields later pick
                                            // the project, module, day count and licence split.
                                            ShopArticle sa = null;
                                            // Each mapping links a request control name to a
                                            // target field. Mappings whose control is missing or
                                            // empty are logged and skipped rather than failing the
                                            // order.
                                            foreach (FieldMapping fm in fms)
                                            {
                                                // The HttpRequest indexer searches query string,
                                                // form, cookies and server variables for the control
                                                // name stored in the mapping.
                                                string sControl = Request[fm.getFieldByName("Control").AsString];
                                                if (String.IsNullOrEmpty(sControl))
                                                {
                                                    // A missing value is only a warning. If the absent
                                                    // value is the shopid control, the order still fails
                                                    // later, because sa stays null.
                                                    log.Warn("The request doesn't contain information for field " + fm.getFieldByName("Field").AsString 
                                                        + " in control " + fm.getFieldByName("Control").AsString);
                                                    continue;
                                                }
                                                log.Debug("The request contains information for field " + fm.getFieldByName("Field").AsString 
                                                    + " in control " + fm.getFieldByName("Control").AsString + ": " + sControl);
                                                // When the mapping has an XPath, the control value
                                                // is treated as an XML document and replaced by the
                                                // selected node's text. If no node matches, the raw
                                                // XML stays as the value and the error is only
                                                // logged. LoadXml sits outside the inner try, so
                                                // malformed XML reaches the outer catch, and its
                                                // message is sent back.
                                                if (!String.IsNullOrEmpty(fm.getFieldByName("XPath").AsString))
                                                {
                                                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                                                    // No resolver, so loading posted XML does not fetch
                                                    // external DTDs or entities.
                                                    doc.XmlResolver = null;
                                                    // The namespace table is built from the raw text
                                                    // before parsing, so prefixes declared in the posted
                                                    // XML can be used in the mapping's XPath expression.
                                                    System.Xml.XmlNamespaceManager ns = CreateNSManagerFromXMLString(sControl, doc.NameTable);
                                                    doc.LoadXml(sControl);
                                                    try
                                                    {
                                                        System.Xml.XmlNode node = doc.SelectSingleNode(fm.getFieldByName("XPath").AsString, ns);
                                                        if (node != null)
                                                        {
                                                            // SelectSingleNode returns the first match, so an
                                                            // XPath that matches several elements yields the
                                                            // text of the first one only.
                                                            sControl = node.InnerText;
                                                        }
                                                        else
                                                        {
                                                            // When no node matches, sControl still holds the
                                                            // whole XML text and is handed to the field switch
                                                            // below as the value.
                                                            log.Error("Failed to read xpath information of field " + fm.getFieldByName("Field").AsString 
                                                                + " with " + fm.getFieldByName("XPath").AsString);
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // An invalid XPath expression throws from
                                                        // SelectSingleNode and lands here, leaving the raw
                                                        // XML as the value instead of failing the order.
                                                        log.Error("Failed to read xpath information of field " + fm.getFieldByName("Field").AsString
                                                            + " with " + fm.getFieldByName("XPath").AsString + " due to an exception:", ex);
                                                    } 

                                                }
                                                // Field names are compared case-insensitively, and
                                                // unknown names are ignored.
                                                switch (fm.getFieldByName("Field").AsString.ToLower())
                                                {
                                                    // The quantity sets _additionalLicenses for the
                                                    // licence split that runs after the loop; a value
                                                    // failing SWUtil.isStringAnInteger aborts the whole
                                                    // order with the wrong-type text.
                                                    case "quantity":
                                                        if (!SWUtil.isStringAnInteger(sControl))
                                                        {
                                                            throw new Exception(LPWASLanguageCollection.getErrorText("english", "wrong.type", "Quantity"));
                                                        }
                                                        // The integer test runs first, but a value too large
                                                        // for Int32 still throws OverflowException into the
                                                        // outer catch.
                                                        _additionalLicenses = Convert.ToInt32(sControl, 10);
                                                        break;
                                                    case "shopid":
                                                        ShopArticles sas = new ShopArticles();
                                                        // This shopid is the article identifier taken from
                                                        // the order data, not the shopId request parameter.
                                                        // Quotes are doubled to keep the value inside the
                                                        // SQL literal. When several rows match, only the
                                                        // first article is used.
                                                        if (sas.readCollFromDB(dbp, "select * from tblShopArticle where ShopId = '" + sControl.Replace("'", "''") + "'"))
                                                        {
                                                            // A successful query that finds no matching article
                                                            // is treated as an error too, not as a skipped
                                                            // field.
                                                            if (sas.Count == 0)
                                                            {
                                                                log.Error("There is no shop article for shop id " + sControl + " specified in the database!");
                                                                throw new Exception("There is no shop article specified in the database!");
                                                            }
                                                            sa = sas[0] as ShopArticle;
                                                            // The project is resolved from the article's
                                                            // idxProject and then looked up in the configured
                                                            // projects. An unknown project aborts the order.
                                                            _projectname = dbp.getStr("select ProjectId from tblProject where idproject = " + sa.getFieldByName("idxProject").AsString, "ProjectId");
                                                            // Module id, day count and expiry date are taken
                                                            // from the article as text and reach KeyGenerator
                                                            // without further change in this class.
                                                            _moduleID = sa.getFieldByName("ModuleId").AsString;
                                                            _additionalDays = sa.getFieldByName("Days").AsString;
                                                            _expiryDate = sa.getFieldByName("ExpiryDate").AsString;
                                                            
                                                            DraleLia.WebProject wp = ASConfiguration.Projects.getProjectByIdOrDesc(_projectname);
                                                            if (wp != null)
                                                            {
                                                                // Serial modules produce a serial number with
                                                                // unlimited installations, unless
                                                                // ActivationStateAfterCPon is 10 or more. All other
                                                                // modules produce an additional key that needs
                                                                // online validation and has no fixed day count.
                                                                if (wp.ProjectXMLFile != null && wp.ProjectXMLFile[_moduleID].IsSerial == 1)
                                                                {
                                                                    // Worked case: a serial module with
                                                                    // ActivationStateAfterCPon 10 yields a serial number
                                                                    // with limited installations, while one with 5 keeps
                                                                    // unlimited installations.
                                                                    _typeOfRequest = Type_CreateSerialnumber;
                                                                    _unlimitInstallations = true;
                                                                    if (wp.ProjectXMLFile != null && wp.ProjectXMLFile[_moduleID].ActivationStateAfterCPon >= 10)
                                                                    {
                                                                        _unlimitInstallations = false;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // These flags are set here because a shop order
                                                                    // never passes through the named-parameter loop that
                                                                    // would otherwise supply them.
                                                                    _typeOfRequest = Type_AdditionalKey;
                                                                    _onlineValidationRequired = true;
                                                                    _activationState = String.Empty;
                                                                    _unlimitInstallations = true;
                                                                    _numberOfDaysFixed = false;
                                                                }
                                                                // Module type 4 forces the additional key value to
                                                                // "yes" for either request type.
                                                                if (wp.ProjectXMLFile != null && wp.ProjectXMLFile[_moduleID].ModuleType == 4)
                                                                {
                                                                    _additionalKeyValue = "yes";
                                                                }
                                                            }
                                                            else
                                                            {
                                                                throw new Exception("Project not found!");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            log.Error("Unable to read shop article data for shop id " + sControl + " from database!");
                                                            throw new Exception("Unable to read shop article data from database!");
                                                        }
                                                        break;
                                                    // The remaining mapped fields are copied as text;
                                                    // company becomes the customer name that CreateKey
                                                    // uses to find or create the customer record.
                                                    case "email":
                                                        _email = sControl;
                                                        break;
                                                    case "company":
                                                        _customername = sControl;
                                                        break;
                                                    case "firstname":
                                                        _firstname = sControl;
                                                        break;
                                                    case "lastname":
                                                        _lastname = sControl;
                                                        break;
                                                    case "street":
                                                        _street = sControl;
                                                        break;
                                                    case "postalcode":
                                                        _postalCode = sControl;
                                                        break;
                                                    case "city":
                                                        _city = sControl;
                                                        break;
                                                    case "country":
                                                        _country = sControl;
                                                        break;
                                                }
                                            }
                                            // Licence split for a shop order, where Quantity is
                                            // the mapped quantity (0 if none was mapped). The
                                            // network flag is tested first and wins over
                                            // SingleUserLicense. For quantity 5: a network licence
                                            // gives 1 key, 1 try and 5 licences; a single-user
                                            // article gives 1 key, 5 tries and 1 licence; any
                                            // other article gives 5 keys, 1 try and 1 licence
                                            // each. This runs after the loop, so mapping order
                                            // does not matter. sa is null when no shopid control
                                            // was present, and that is rejected.
                                            if (sa != null)
                                            {
                                                
                                                if (sa.getFieldByName("NetworkLicense").AsBoolean)
                                                {
                                                    _maxTries = 1;
                                                }
                                                else if (sa.getFieldByName("SingleUserLicense").AsInteger == 1)
                                                {
                                                    _numberOfKeys = 1;
                                                    _maxTries = _additionalLicenses;
                                                    _additionalLicenses = 1;
                                                }
                                                else
                                                {
                                                    _numberOfKeys = _additionalLicenses;
                                                    _maxTries = 1;
                                                    _additionalLicenses = 1;
                                                }

                                            }
                                            else
                                            {
                                                throw new Exception("There is no shop article specified in the database!");
                                            }
                                        }
                                        else
                                        {
                                            throw new Exception("There are no shop field mappings specified in the database!");
                                        }
                                    }
                                    else
                                    {
                                        // A shopId that fails the integer test also ends here, so
                                        // it never reaches the query text.
                                        Response.Clear();
                                        Response.Write("The specified shop doesn't exist or is inactive!");
                                        Response.Flush();
                                        Response.End();
                                    }
                                }
                            }
                            catch (System.Threading.ThreadAbortException)
                            {
                                // the Response.End of a reply above: the request ends with that reply
                                throw;
                            }
                            catch (Exception ex)
                            {
                                // Every other failure in the shop branch, including the order
                                // errors thrown above and XML parse errors, is logged in full and
                                // its message is written back as the reply.
                                log.Error("Error while handling shop licensing:", ex);
                                blResult = false;
                                Response.Clear();
                                Response.Write(ex.Message);
                                Response.Flush();
                                Response.End();
                            }
                        }
                        else
                        {
                            // Request.Params merges query string, form, cookies and server
                            // variables, matched case-insensitively. A name sent twice arrives
                            // comma-joined, for example "1,2", which fails the numeric parses
                            // below and falls back to their defaults.
                            for (int i = 0; i < Request.Params.Count; i++)
                            {
                                // Keys are lowered, so parameter names match regardless of case;
                                // names not listed in the switch are ignored.
                                switch (Request.Params.GetKey(i).ToLower())
                                {
                                    case "projectname":
                                        _projectname = Request.Params[i];
                                        break;
                                    case "entrykey":
                                        _entryKey = Request.Params[i];
                                        break;
                                    case "email":
                                        _email = Request.Params[i];
                                        break;
                                    case "oemname":
                                        _OEMName = Request.Params[i];
                                        break;
                                    case "instcode":
                                        _instCode = Request.Params[i];
                                        break;
                                    case "instcodetype":
                                        _instCodeType = Request.Params[i];
                                        break;
                                    case "moduleid":
                                        _moduleID = Request.Params[i];
                                        break;
                                    case "requesttype":
                                        _requesttype = Request.Params[i];
                                        break;
                                    case "customername":
                                        _customername = Request.Params[i];
                                        break;
                                    // Kept as raw text; PrepareKeys applies the yes test later.
                                    case "allkeys":
                                        _allKeys = Request.Params[i];
                                        break;
                                    case "password":
                                        // The same parameter serves both password checks,
                                        // depending on the request type.
                                        _password = Request.Params[i];
                                        break;
                                    case "description":
                                        // Commas are removed before the yes test, so a flag sent
                                        // twice is tested as one joined value instead of failing
                                        // the test on the comma.
                                        _description = SWUtil.isStrYes(Request.Params[i].Replace(",", ""));
                                        break;
                                    case "additionaldays":
                                        _additionalDays = Request.Params[i];
                                        break;
                                    case "additionallicenses":
                                        try
                                        {
                                            // Non-numeric or out-of-range input silently becomes 0
                                            // instead of being rejected.
                                            _additionalLicenses = Convert.ToInt32(Request.Params[i], 10);
                                        }
                                        catch (Exception)
                                        {
                                            _additionalLicenses = 0;
                                        }
                                        break;
                                    case "externalgroup":
                                        _externalGroup = Request.Params[i];
                                        break;
                                    case "externalid":
                                        _externalId = Request.Params[i];
                                        break;
                                    case "reseller":
                                        _reseller = Request.Params[i];
                                        break;
                                    case "notice":
                                        _notice = Request.Params[i];
                                        break;
                                    case "numberofkeys":
                                        try
                                        {
                                            // Falls back to a single key on bad input.
                                            _numberOfKeys = Convert.ToInt32(Request.Params[i], 10);
                                        }
                                        catch (Exception)
                                        {
                                            _numberOfKeys = 1;
                                        }
                                        break;
                                    case "maxtries":
                                        try
                                        {
                                            // A missing or unparsable maxtries both give 0.
                                            _maxTries = Convert.ToInt32(Request.Params[i], 10);
                                        }
                                        catch (Exception)
                                        {
                                            _maxTries = 0;
                                        }
                                        break;
                                    case "storeindb":
                                        _storeInDB = SWUtil.isStrYes(Request.Params[i].Replace(",", ""));
                                        break;
                                    case "islocked":
                                        _isLocked = SWUtil.isStrYes(Request.Params[i].Replace(",", ""));
                                        break;
                                    case "activationstate":
                                        _activationState = Request.Params[i];
                                        break;
                                    case "additionalkeyvalue":
                                        _additionalKeyValue = Request.Params[i];
                                        break;
                                    case "expirydate":
                                        _expiryDate = Request.Params[i];
                                        break;
                                    case "additionalkeyvaluefixed":
                                        _additionalKeyValueFixed = SWUtil.isStrYes(Request.Params[i].Replace(",", ""));
                                        break;
                                    case "demoversion":
                                        _demoversion = Request.Params[i];
                                        break;
                                    case "isserialnumber":
                                        _isSerialnumber = SWUtil.isStrYes(Request.Params[i].Replace(",", ""));
                                        break;
                                    case "numberofdaysfixed":
                                        _numberOfDaysFixed = SWUtil.isStrYes(Request.Params[i].Replace(",", ""));
                                        break;
                                    case "onlinevalidationrequired":
                                        _onlineValidationRequired = SWUtil.isStrYes(Request.Params[i].Replace(",", ""));
                                        break;
                                    case "unlimitinstallations":
                                        _unlimitInstallations = SWUtil.isStrYes(Request.Params[i].Replace(",", ""));
                                        break;
                                    case "regularlicensechecks":
                                        try
                                        {
                                            // Bad input restores -1, the field's starting value.
                                            _regularLicenseChecks = Convert.ToInt32(Request.Params[i], 10);
                                        }
                                        catch (Exception)
                                        {
                                            _regularLicenseChecks = -1;
                                        }
                                        break;
                                    case "typeofrequest":
                                        // Accepts the letter code or the digit. Any other value
                                        // leaves the current type, which defaults to activation.
                                        switch (Request.Params[i].ToLower())
                                        {
                                            case "am":
                                            case "1":
                                                _typeOfRequest = Type_ActivateModule;
                                                break;
                                            case "cs":
                                            case "2":
                                                _typeOfRequest = Type_CreateSerialnumber;
                                                break;
                                            case "ak":
                                            case "3":
                                                _typeOfRequest = Type_AdditionalKey;
                                                break;
                                        }
                                        break;
                                }
                            }
                        }

                        // The type here is 1, 2 or 3. A shop order that reaches this point has
                        // always been set to 2 or 3 by its article, so shop orders never activate
                        // through the worker.
                        if (blResult)
                        {
                            // Activation requests skip the address list and are checked by
                            // CheckRequired against the security-settings password. Serial and
                            // additional-key requests must pass the address list and then the
                            // KeyGenerator.xml password in CreateKey.
                            if (_typeOfRequest == Type_ActivateModule)
                            {
                                // ActivateModule does not use the database connection; the finally
                                // below still closes it.
                                ActivateModule();
                            }
                            else if (!CheckIPAddress())
                            {
                                Response.Clear();
                                // The address-denied reply is a language-file text chosen by id.
                                Response.Write(LanguageCollection.getTextForID("english", 543));
                                Response.Flush();
                                Response.End();
                            }
                            else
                            {
                                // The open connection is passed on for the customer lookups and
                                // for the key generators.
                                CreateKey(dbp);
                            }
                        }
                    }
                    finally
                    {
                        // Response.End raises ThreadAbortException, which still leaves through
                        // this finally, so the connection is closed on every path that opened it.
                        if (dbp != null && dbp.Open) dbp.close();
                    }
                }
                else
                {
                    // Without readable security settings nothing is parsed or generated and the
                    // connection is never opened.
                    Response.Clear();
                    Response.Write(LanguageCollection.getTextForID("english", 426));
                    Response.Flush();
                    Response.End();
                    return;
                }
            }
            else
            {
                // A plain HTTP request is refused while the Https setting is on, before any
                // configuration or database work.
                Response.Clear();
                Response.Write(LanguageCollection.getTextForID("english", 448));
                Response.Flush();
                Response.End();
            }
        }
    }

    /// <summary>
    /// Validates the activation fields, counts the request against the shared limit, sends one
    /// activation request to the WSWorker, writes the keys or the error text, and acknowledges a
    /// successful activation before ending the response.
    /// </summary>
    private void ActivateModule()
    {
        string strErr = CheckRequired();
        // The limit check runs only when the field and password checks have passed, so a rejected
        // activation does not use up the request quota.
        if (string.IsNullOrEmpty(strErr)) strErr = CheckRequest();

        if (string.IsNullOrEmpty(strErr))
        {
            // preperations for activateModule call
            int rc;
            DraleLia.WSWorker wsWorker;
            DraleLia.LPAdvResult res;
            DraleLia.LPAdvRequest req = new DraleLia.LPAdvRequest();

            // Every text field sent to the worker passes through ValidateString first.
            req.Customername = DraleLiaFrontend.ValidateString(_customername);
            req.EMailAdr = DraleLiaFrontend.ValidateString(_email);
            req.EntryKey = DraleLiaFrontend.ValidateString(_entryKey);

            // A value containing ';' is taken as an already formatted list of install codes. A
            // single code is combined with its type first.
            if (_instCode.IndexOf(";") != -1)
            {
                req.InstCodes = DraleLiaFrontend.ValidateString(_instCode);
            }
            else
            {
                req.InstCodes = DraleLiaFrontend.ValidateString(DraleLiaFrontend.InstCodeString(_instCode, _instCodeType));
            }

            // The ticket built here is sent again with the acknowledge call below, so both calls
            // use the same value.
            req.Ticket = PelteLin.NET.SWUtil.getTicket(ManualActivation.sKey1 + "REPLACE_ME" + ManualActivation.sKey3);
            // The version line is the language text with id 2056, a colon, and the executing
            // assembly's version number.
            req.LPVersion = LanguageCollection.getTextForID("english", 2056) + ": " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            req.OEMName = DraleLiaFrontend.ValidateString(_OEMName);
            req.Projectname = DraleLiaFrontend.ValidateString(_projectname);

            // "ma" or "2", trimmed and case-insensitive, requests a specific module. Anything else
            // sends request type 1 with an empty module name.
            if (_requesttype.Trim().ToLower() == "ma" || _requesttype.Trim() == "2")
            {
                // The module name is required on this path, but CheckModuleID enforces it only
                // when _requesttype is exactly MA.
                req.Modulename = DraleLiaFrontend.ValidateString(_moduleID);
                req.Requesttype = 2; //request either an entry key or a keycode without prefix
            }
            else
            {
                req.Modulename = "";
                req.Requesttype = 1; //request a tr-code or a tr-serial
            }

            // Worker instance shared through application state under "wsworker".
            wsWorker = (DraleLia.WSWorker)Application["wsworker"];

            // Activate modules, get keys
            log.Debug("activate module...");
            // The worker must already be stored in application state under wsworker, otherwise
            // this call fails with a null reference. The client's address travels with the
            // request.
            res = wsWorker.AdvActivateModule(req, this.Context.Request.UserHostAddress.ToString(), true, "");
            rc = res.Returncode;
            log.Debug("...returns " + rc);

            // A non-zero return code becomes the text with id 262 followed by the result string
            // for that code and request type.
            if (rc != 0)
            {
                Response.Clear();
                Response.Write(LanguageCollection.getTextForID("english", 262)
                + " " + DraleLiaFrontend.GetRequestResultString(rc.ToString(), req.Requesttype));
            }
            else
            {
                // A successful call that returns no keys still counts as a success and is
                // acknowledged below.
                if (res.Keys == "")
                {
                    Response.Clear();
                    Response.Write("no keys has been generated");
                }
                else
                {
                    Response.Clear();
                    Response.Write(PrepareKeys(res.Keys));
                }
            }
            // Acknowledge runs only after a successful activation. If it fails, the keys already
            // written are cleared, so the caller never receives keys whose delivery was not
            // acknowledged.
            if (rc == 0)
            {
                //ack request
                log.Debug("acknowledge...");
                // The acknowledge call repeats the ticket and sends the Ack value taken from the
                // activation result.
                rc = wsWorker.Acknowledge(this.Context.Request.UserHostAddress.ToString(), req.Ticket, res.Ack, true, "");
                log.Debug("...returns " + rc);

                if (rc != 0)
                {
                    Response.Clear();
                    strErr = LanguageCollection.getTextForID("english", 262)
                    + " " + DraleLiaFrontend.GetRequestResultString(res.Returncode.ToString(), req.Requesttype);
                    Response.Write(strErr);
                    log.Debug("KeyGen: Send failed with: '" + strErr + "'");
                }
            }

            // Flush and End send whatever the buffer holds at this point: the keys, the activation
            // error or the acknowledge error.
            Response.Flush();
            Response.End();

        }
        else
        {
            Response.Clear();
            Response.Write(strErr);
            Response.Flush();
            Response.End();
        }
        Clear();
    }

    /// <summary>
    /// Resets only the fields used by activation. The other request fields keep their values.
    /// </summary>
    private void Clear()
    {
        _customername = "";
        _email = "";
        _OEMName = "";
        _projectname = "";
        _instCode = "";
        _instCodeType = "";
        _moduleID = "";
        _requesttype = "";
        _entryKey = "";
        _allKeys = "";
    }

    /// <summary>
    /// Generated keys arrive as a semicolon-separated list where only the even positions (0, 2, 4,
    /// ...) are returned as keys. For "K1;a;K2;b" with allkeys=yes the output is "K1&lt;br/&gt;K2";
    /// without it, only "K1". Empty entries are skipped. With description on, the newlines in the
    /// description text become &lt;br/&gt; so the output renders as HTML.
    /// </summary>
    private string PrepareKeys(string keys)
    {
        log.Debug("ManReqs.PrepareKeys called");

        string rtc = "";
        // Split always yields at least one element, so an empty key list gives a single empty
        // entry and the method returns an empty string.
        string[] strKeys = keys.Split(';');

        if (SWUtil.isStrYes(_allKeys))
        {
            // The step of two reads positions 0, 2 and 4 of a five-entry list and never looks at
            // the odd positions.
            for (int i = 0; i < strKeys.Length; i += 2)
            {
                if (strKeys.GetValue(i).ToString() != "")
                {
                    // The separator is added only when text is already present, so skipped empty
                    // entries leave no extra <br/> behind.
                    if (rtc != "")
                    {
                        rtc += "<br/>";
                    }

                    if (_description)
                    {
                        rtc += DraleLiaFrontend.AddKeyDescription(strKeys.GetValue(i).ToString(), "english").Replace("\n", "<br/>");
                    }
                    else
                    {
                        rtc += strKeys.GetValue(i).ToString();
                    }
                }
            }
        }
        else
        {
            // Without allkeys only the first entry counts: for ";K2" the result is empty even
            // though K2 follows.
            if (strKeys.Length > 0 && strKeys.GetValue(0).ToString() != "")
            {
                if (_description)
                {
                    rtc += DraleLiaFrontend.AddKeyDescription(strKeys.GetValue(0).ToString(), "english").Replace("\n", "<br/>");
                }
                else
                {
                    rtc += strKeys.GetValue(0).ToString();
                }
            }
        }
        return rtc;
    }

    /// <summary>
    /// Checks the generator password and the request limit, optionally finds or creates the
    /// reseller and customer records, then calls the serial-number or additional-key generator with
    /// the request fields and writes either the keys or the generator's text.
    /// </summary>
    private void CreateKey(SJDBProperty dbp)
    {

        string strErr = CheckPasswordKG();
        // A wrong password is reported before the limit is checked, so it does not consume a
        // request from the shared quota.
        if (string.IsNullOrEmpty(strErr)) strErr = CheckRequest();

        if (string.IsNullOrEmpty(strErr))
        {
            // Create serial number
            try
            {
                // strKDs and strAddInfo are filled by the generator through ref; rId and cId stay
                // empty unless a record is found or created below.
                string strKDs = string.Empty;
                string strAddInfo = string.Empty;
                string rId = string.Empty;
                string cId = string.Empty;

                DraleLia.CustomerInfo ci;

                // Reseller and customer records are looked up by name only when storing is on:
                // type 2 for resellers, type 1 for customers. A missing record is created from the
                // order's address fields. If storing fails, it is only logged, the id stays empty,
                // and generation still goes ahead.
                if (_storeInDB)
                {
                    // In shop orders _reseller is always empty, because the mapping switch has no
                    // reseller field, so only the customer part runs there.
                    if (!String.IsNullOrEmpty(_reseller))
                    {
                        log.Debug("Search for reseller: " + _reseller);
                        ci = DraleLia.CustomerInfo.ReadByName(dbp, _reseller, DraleLia.CustomerInfo.ADDRESSTYPE_RESELLER);
                        if (ci == null)
                        {
                            log.Debug("Reseller " + _reseller + " not found, create it!");
                            // A new record takes its address fields from the order; on the
                            // named-parameter path these are empty, since only shop mappings set
                            // them.
                            ci = new CustomerInfo();
                            ci.initObject(new CustomerInfos());
                            ci.getFieldByName("CompanyName").AsString = _reseller;
                            ci.getFieldByName("Firstname").AsString = _firstname;
                            ci.getFieldByName("Lastname").AsString = _lastname;
                            ci.getFieldByName("StreetAddress1").AsString = _street;
                            ci.getFieldByName("City").AsString = _city;
                            ci.getFieldByName("ZIP").AsString = _postalCode;
                            ci.getFieldByName("Country").AsString = _country;
                            ci.getFieldByName("eMail").AsString = _email;
                            ci.getFieldByName("AddressType").AsInteger = DraleLia.CustomerInfo.ADDRESSTYPE_RESELLER;
                            // CreatedBy gets the same text with id 2056 that is also passed to
                            // both generators.
                            ci.getFieldByName("CreatedBy").AsString = LanguageCollection.getTextForID("english", 2056);
                            if (ci.storeInRecord(dbp))
                            {
                                // The new id is read back from the record only after storeInRecord
                                // reports success.
                                rId = ci.getFieldByName("idCustomerInfo").AsString;
                                log.Debug("Created id " + rId + " for reseller " + _reseller);
                            }
                            else
                            {
                                log.Error("Unable to create reseller due to an error!");
                            }
                        } 
                        else
                        {
                            rId = ci.getFieldByName("idCustomerInfo").AsString;
                            log.Debug("Found id " + rId + " for reseller " + _reseller);
                        }
                    }
                    if (!string.IsNullOrEmpty(_customername))
                    {
                        log.Debug("Search for customer: " + _customername);
                        ci = DraleLia.CustomerInfo.ReadByName(dbp, _customername, DraleLia.CustomerInfo.ADDRESSTYPE_CUSTOMER);
                        if (ci == null)
                        {
                            log.Debug("Customer " + _customername + " not found, create it!");
                            ci = new CustomerInfo();
                            ci.initObject(new CustomerInfos());
                            ci.getFieldByName("CompanyName").AsString = _customername;
                            ci.getFieldByName("Firstname").AsString = _firstname;
                            ci.getFieldByName("Lastname").AsString = _lastname;
                            ci.getFieldByName("StreetAddress1").AsString = _street;
                            ci.getFieldByName("City").AsString = _city;
                            ci.getFieldByName("ZIP").AsString = _postalCode;
                            ci.getFieldByName("Country").AsString = _country;
                            ci.getFieldByName("eMail").AsString = _email;
                            ci.getFieldByName("AddressType").AsInteger = DraleLia.CustomerInfo.ADDRESSTYPE_CUSTOMER;
                            ci.getFieldByName("CreatedBy").AsString = LanguageCollection.getTextForID("english", 2056);
                            if (ci.storeInRecord(dbp))
                            {
                                cId = ci.getFieldByName("idCustomerInfo").AsString;
                                log.Debug("Created id " + cId + " for customer " + _customername);
                            }
                            else
                            {
                                log.Error("Unable to create customer due to an error!");
                            }
                        }
                        else
                        {
                            cId = ci.getFieldByName("idCustomerInfo").AsString;
                            log.Debug("Found id " + cId + " for customer " + _customername);
                        }
                    }
                }
                // Scratch directory per session. It is removed afterwards only when this request
                // created it, so a directory left by an earlier request is kept.
                string strSavePath = Server.MapPath("pagecontent/UserDirectories/") + Session.SessionID + "/";
                // The path uses Session.SessionID, which needs the session state this page
                // requests through IRequiresSessionState.
                bool bDeleteSaveDirectory = false;
                //create savepath if necessary
                if (!System.IO.Directory.Exists(strSavePath))
                {
                    // Only a directory created here is marked for deletion once generation
                    // finishes.
                    System.IO.Directory.CreateDirectory(strSavePath);
                    bDeleteSaveDirectory = true;
                }

                string strTRC = string.Empty;
                // Type 2 calls the serial-number generator and type 3 the additional-key
                // generator; both return an empty text on success and put the keys into strKDs
                // through ref.
                if (_typeOfRequest == Type_CreateSerialnumber)
                {
                    strTRC = KeyGenerator.GenerateSerialnumber(_projectname,
                                                               _moduleID,
                                                               _additionalDays,
                                                               _expiryDate,
                                                               _additionalLicenses,
                                                               _description,
                                                               _storeInDB,
                                                               false,
                                                               _externalGroup,
                                                               _externalId,
                                                               _isLocked,
                                                               _maxTries,
                                                               cId,
                                                               rId,
                                                               _reseller,
                                                               _notice,
                                                               Request.UserHostAddress,
                                                               _numberOfKeys,
                                                               "english",
                                                               LanguageCollection.getTextForID("english", 2056),
                                                               ref strKDs,
                                                               ref strAddInfo,
                                                               dbp,
                                                               ASConfiguration.Projects,
                                                               strSavePath,
                                                               Response,
                                                               Server,
                                                               _unlimitInstallations);
                }
                else if (_typeOfRequest == Type_AdditionalKey)
                {
                    
                    // A non-numeric instcodetype makes the Convert.ToInt32 in the argument list
                    // throw, which ends in the generic unexpected-error reply; an empty value is
                    // passed as 0.
                    strTRC = KeyGenerator.GenerateAdditionalKey(_projectname,
                                                                    _moduleID,
                                                                    _additionalDays,
                                                                    _additionalKeyValue,
                                                                    _description,
                                                                    _expiryDate,
                                                                    String.IsNullOrEmpty(_instCodeType) ? 0 : Convert.ToInt32(_instCodeType, 10),
                                                                    _instCode,
                                                                    _onlineValidationRequired,
                                                                    _demoversion,
                                                                    _activationState,
                                                                    _unlimitInstallations,
                                                                    _additionalKeyValueFixed,
                                                                    _numberOfDaysFixed,
                                                                    _isSerialnumber,
                                                                    _regularLicenseChecks,
                                                                    _storeInDB,
                                                                    false,
                                                                    _externalGroup,
                                                                    _externalId,
                                                                    _isLocked,
                                                                    _maxTries,
                                                                    cId,
                                                                    rId,
                                                                    _reseller,
                                                                    _notice,
                                                                    Request.UserHostAddress,
                                                                    _numberOfKeys,
                                                                    "english",
                                                                    LanguageCollection.getTextForID("english", 2056),
                                                                    ref strKDs,
                                                                    ref strAddInfo,
                                                                    dbp,
                                                                    strSavePath,
                                                                    Response,
                                                                    Server);
                }

                // Deletion is recursive, so files the generator left in the new directory are
                // removed along with it.
                if (bDeleteSaveDirectory)
                {
                    System.IO.Directory.Delete(strSavePath, true);
                }

                // An empty result means success, and the keys in strKDs are returned. A non-empty
                // result is written out instead of the keys.
                if (string.IsNullOrEmpty(strTRC))
                {
                    // The keys are formatted by PrepareKeys with the same allkeys and description
                    // rules as on the activation path.
                    Response.Clear();
                    Response.Write(PrepareKeys(strKDs));
                    Response.Flush();
                    Response.End();
                }
                else
                {
                    // A non-empty generator result becomes the whole reply, and no key text is
                    // sent.
                    Response.Clear();
                    Response.Write(strTRC);
                    Response.Flush();
                    Response.End();
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // the Response.End after the keys: the request ends with them
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged with its exception but answered only with the
                // generic unexpected-error text.
                log.Error("KeyGeneratorForm caused an error while generating a serial numer:", ex);
                Response.Clear();
                Response.Write(LPWASLanguageCollection.getErrorText("english", "unexpected.error"));
                Response.Flush();
                Response.End();
            }
        }
        else
        {
            // A password or limit failure sends its text and skips both record handling and
            // generation.
            Response.Clear();
            Response.Write(strErr);
            Response.Flush();
            Response.End();
        }
    }

    /// <summary>
    /// Returns an error text, or empty when the settings file was read.
    /// </summary>
    private string ReadSetting()
    {
        string strErr;
        // MapPath resolves this relative path against the current request, so KeyGenerator.xml is
        // expected in the pagecontent folder next to the page.
        string filename = Server.MapPath("pagecontent/KeyGenerator.xml");
        // The returned text is passed on unchanged; Page_Load treats any non-empty value as fatal
        // and sends it as the reply.
        strErr = _dpsKG.ReadSettings(filename, "english");
        return strErr;
    }

    /// <summary>
    /// An empty restriction list allows every address. Entries may be separated by commas or
    /// semicolons, and spaces are removed. Each entry needs exactly four dot-separated parts, and
    /// "*" matches any value in its part, so "10.1.*.*" admits 10.1.7.20. Entries without four
    /// parts are logged and skipped. An address with fewer than four parts never matches. An empty
    /// client address is denied whenever a list is set.
    /// </summary>
    private bool CheckIPAddress()
    {
        // Starts as denied and turns true on the first matching entry, or when no list is
        // configured at all.
        bool bResult = false;
        if (!String.IsNullOrEmpty(_ssObj.WebsiteActivation.RestrictedIPAddresses))
        {
            if (!String.IsNullOrEmpty(Request.UserHostAddress))
            {
                // The client address is split into dot-separated parts. An IPv6 address such as
                // ::1 gives one part, so no four-part entry can match it, not even *.*.*.*.
                string[] split = Request.UserHostAddress.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string ipAddress in _ssObj.WebsiteActivation.RestrictedIPAddresses.Replace(" ", "").Replace(";", ",")
                                                                                           .Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                {
                    log.Debug("Compare request ip " + Request.UserHostAddress + " with " + ipAddress);
                    string[] split2 = ipAddress.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                    // An entry like 10.* has two parts, so it is logged as invalid and never
                    // matches.
                    if (split2.Length == 4)
                    {
                        bool bAllow = true;
                        for (int i = 0; i < 4; i++)
                        {
                            if (i >= split.Length || (split2[i] != split[i] && split2[i] != "*"))
                            {
                                bAllow = false;
                                break;
                            }
                        }
                        if (bAllow)
                        {
                            bResult = true;
                            break;
                        }
                    }
                    else
                    {
                        log.Error("There is an invalid ip address specified in security settings: " + ipAddress);
                    }
                }
            }
            else
            {
                log.Error("The ip address of the request couldn't be retrieved!");
            }
        }
        else
            bResult = true;

        // Every denial is logged with the client address, whatever the reason was.
        if (!bResult)
            log.Error("The access for the ip address " + Request.UserHostAddress + " is denied!");

        return bResult;
    }

    /// <summary>
    /// Application-wide request limit, shared by every client. The window starts at the first
    /// counted request and resets once Interval days, hours or minutes (IntervalType 1, 2 or 3)
    /// have passed; any other IntervalType never resets it. With MaxRequests 100 and a one-hour
    /// interval, the 101st request in that hour gets the exhausted message with the time of the
    /// next window. The address must equal one entry of the list (separated by commas or semicolons).
    /// </summary>
    private string CheckRequest()
    {
        log.Debug("KeyGen.CheckRequest called....");
        if (!String.IsNullOrEmpty(_ssObj.WebsiteActivation.RestrictedIPAddresses)
            && Array.IndexOf(_ssObj.WebsiteActivation.RestrictedIPAddresses.Replace(" ", "").Replace(",", ";").Split(';'), Request.UserHostAddress) == -1)
        {
            log.Error("The access for the ip address " + Request.UserHostAddress + " is denied!");
            return "ERROR";
        }

        // The counter and the window start live in application state, so every session and client
        // shares one quota; both are created by the first call after the application starts.
        if (Application["KeyGenRequests"] == null)
            Application.Add("KeyGenRequests", 0);

        if (Application["KeyGenRequestTime"] == null)
            Application.Add("KeyGenRequestTime", DateTime.Now);

        // For example, with hours and an Interval of 2, a window that started at 10:00 is reset by
        // the first call at 12:00 or later.
        switch (_dpsKG.IntervalType)
        {
            case DataPageSettings.INTERVAL_TYPE_DAYS:
                if (Convert.ToDateTime(Application.Get("KeyGenRequestTime")).AddDays(_dpsKG.Interval) <= DateTime.Now)
                {
                    // Both values are reset together and the new window starts at the current
                    // time, not at the end of the old one: a one-hour window from 10:00 that next
                    // sees a call at 13:20 restarts at 13:20.
                    Application.Set("KeyGenRequests", 0);
                    Application.Set("KeyGenRequestTime", DateTime.Now);
                }
                break;
            case DataPageSettings.INTERVAL_TYPE_HOURS:
                if (Convert.ToDateTime(Application.Get("KeyGenRequestTime")).AddHours(_dpsKG.Interval) <= DateTime.Now)
                {
                    Application.Set("KeyGenRequests", 0);
                    Application.Set("KeyGenRequestTime", DateTime.Now);
                }
                break;
            case DataPageSettings.INTERVAL_TYPE_MINUTES:
                if (Convert.ToDateTime(Application.Get("KeyGenRequestTime")).AddMinutes(_dpsKG.Interval) <= DateTime.Now)
                {
                    Application.Set("KeyGenRequests", 0);
                    Application.Set("KeyGenRequestTime", DateTime.Now);
                }
                break;
        }

        // With MaxRequests 3, calls one to three in a window pass and the fourth is refused; with
        // MaxRequests 0 every request is refused.
        if (Convert.ToInt32(Application.Get("KeyGenRequests")) < _dpsKG.MaxRequests)
        {
            // Only accepted calls raise the counter, so refused calls do not push the count
            // further.
            Application.Set("KeyGenRequests", Convert.ToInt32(Application["KeyGenRequests"]) + 1);
            return "";
        }
        else
        {
            log.Debug("KeyGen.CheckRequest: number of requests exhausted");
            string type = "";
            // For an IntervalType outside the three cases the next time keeps DateTime's default
            // value and the unit text stays empty.
            DateTime nextRequest = new DateTime();
            switch (_dpsKG.IntervalType)
            {
                case DataPageSettings.INTERVAL_TYPE_DAYS:
                    nextRequest = Convert.ToDateTime(Application.Get("KeyGenRequestTime")).AddDays(_dpsKG.Interval);
                    // An Interval of 1 gives the singular unit; any other value gives the number
                    // and the plural, for example "3 hours".
                    if (_dpsKG.Interval == 1) type = "day";
                    else type = _dpsKG.Interval + " days";
                    break;
                case DataPageSettings.INTERVAL_TYPE_HOURS:
                    nextRequest = Convert.ToDateTime(Application.Get("KeyGenRequestTime")).AddHours(_dpsKG.Interval);
                    if (_dpsKG.Interval == 1) type = "hour";
                    else type = _dpsKG.Interval + " hours";
                    break;
                case DataPageSettings.INTERVAL_TYPE_MINUTES:
                    nextRequest = Convert.ToDateTime(Application.Get("KeyGenRequestTime")).AddMinutes(_dpsKG.Interval);
                    if (_dpsKG.Interval == 1) type = "minute";
                    else type = _dpsKG.Interval + " minutes";
                    break;
            }
            MelriRa.DraleLiaFrontend wf = new MelriRa.DraleLiaFrontend();
            // The reply is the requests.exhausted text filled with the unit and the start of the
            // next window, formatted with the DD/MM/YYYY pattern.
            return LPWASLanguageCollection.getErrorText("english", "requests.exhausted", type, wf.GetFormatedDateString(nextRequest, "DD/MM/YYYY"));
        }
    }

    /// <summary>
    /// Checks run in a fixed order and stop at the first failure, so the order decides which single
    /// error the caller sees.
    /// </summary>
    private string CheckRequired()
    {
        log.Debug("KeyGen.CheckRequired called");
        // Only ActivateModule calls this chain, so serial and additional-key requests never check
        // these fields or the install code format.
        string errString = CheckProjectname();

        if (errString == "")
        {
            errString = CheckCustomername();
        }
        if (errString == "")
        {
            errString = CheckRequestType();
        }
        if (errString == "")
        {
            errString = CheckEntryKey();
        }
        if (errString == "")
        {
            errString = CheckModuleID();
        }
        if (errString == "")
        {
            errString = CheckInstCodeType();
        }
        if (errString == "")
        {
            errString = CheckInstCode();
        }
        if (errString == "")
        {
            // The password comes last, so a request with a missing field reports that field even
            // when its password is wrong as well.
            errString = CheckPassword();
        }

        return errString;
    }

    private string CheckProjectname()
    {
        log.Debug("KeyGen.CheckProjectname called");
        // Compared only with the empty string, so a name made of spaces passes.
        if (_projectname == "")
        {
            log.Error("Projectname mustn't be empty!");
            return LPWASLanguageCollection.getErrorText("English", "specify.field", "Projectname");
        }
        return "";
    }

    private string CheckCustomername()
    {
        log.Debug("KeyGen.CheckCustomername called");
        // The customer name, request type and entry key are required only for activation requests.
        if (_typeOfRequest == Type_ActivateModule && string.IsNullOrEmpty(_customername))
        {
            log.Error("Customername mustn't be empty!");
            return LPWASLanguageCollection.getErrorText("English", "specify.field", "Customername");
        }
        return "";
    }

    private string CheckRequestType()
    {
        log.Debug("KeyGen.CheckRequestType called");
        if (_typeOfRequest == Type_ActivateModule && String.IsNullOrEmpty(_requesttype))
        {
            log.Error("RequestType mustn't be empty!");
            return LPWASLanguageCollection.getErrorText("English", "specify.field", "RequestType");
        }
        return "";
    }

    private string CheckEntryKey()
    {
        log.Debug("KeyGen.CheckEntryKey called");
        if (_typeOfRequest == Type_ActivateModule && String.IsNullOrEmpty(_entryKey))
        {
            log.Error("EntryKey mustn't be empty!");
            return LPWASLanguageCollection.getErrorText("English", "specify.field", "EntryKey");
        }
        return "";
    }

    private string CheckModuleID()
    {
        log.Debug("KeyGen.CheckModuleID called");
        // The comparison is exact and case-sensitive, so it applies to MA but not to ma or 2,
        // which ActivateModule also treats as module requests.
        if (_requesttype == "MA" && _moduleID == "")
        {
            log.Error("Module ID mustn't be empty!");
            return LPWASLanguageCollection.getErrorText("English", "specify.field", "Module ID");
        }
        return "";
    }

    private string CheckInstCodeType()
    {
        // With a single code and no type, activation stops here, before the code itself is
        // checked.
        log.Debug("KeyGen.CheckInstCodeType called");
        // The install code type is required only for a single code. A semicolon list carries its
        // own formatting.
        if (_instCode.IndexOf(";") == -1 && _instCodeType == "")
        {
            log.Error("InstCodeType mustn't be empty!");
            return LPWASLanguageCollection.getErrorText("English", "specify.field", "InstCodeType");
        }
        return "";
    }

    /// <summary>
    /// Each install code must be exactly 8 characters and parse as hex; the parsed value is thrown
    /// away. Base-16 ToInt32 accepts the full 00000000 to FFFFFFFF range, with FFFFFFFF reading as
    /// -1. In a semicolon list, empty entries (for example from a trailing ";") are skipped. A
    /// wrong length gives invalid.range, and a non-hex character gives wrong.type.
    /// </summary>
    private string CheckInstCode()
    {
        log.Debug("KeyGen.CheckInstCode called");
        try
        {
            // Worked cases: 1234ABCD passes, 1234ABC gives invalid.range, and 1234ABCG gives
            // wrong.type; the list 1234ABCD;00FF00FF; passes because the trailing empty entry is
            // skipped.
            if (_instCode.IndexOf(";") != -1)
            {
                string[] instCd = _instCode.Split(new string[]{";"}, StringSplitOptions.None);
                foreach (string ic in instCd)
                {
                    if (!string.IsNullOrEmpty(ic))
                    {
                        if (ic.Length == 8)
                        {
                            Convert.ToInt32(ic, 16);
                        }
                        else
                        {
                            log.Error("InstCode " + ic + " has an invalid length, must be 8 characters long!");
                            return LPWASLanguageCollection.getErrorText("English", "invalid.range", "Inst Code", "00000000", "FFFFFFFF");
                        }
                    }
                }
            }
            else
            {
                // An empty single code has length 0 and gets invalid.range.
                if (_instCode.Length == 8)
                {
                    Convert.ToInt32(_instCode, 16);
                }
                else
                {
                    log.Error("InstCode " + _instCode + " has an invalid length, must be 8 characters long!");
                    return LPWASLanguageCollection.getErrorText("English", "invalid.range", "Inst Code", "00000000", "FFFFFFFF");
                }
            }
        }
        catch (Exception e)
        {
            // The whole field is logged, even when only one entry of a list failed.
            log.Error("Error converting " + _instCode + " to hex: ", e);
            return LPWASLanguageCollection.getErrorText("English", "wrong.type", "Inst Code", LanguageCollection.getTextForID("English", 258));
        }
        return "";
    }

    /// <summary>
    /// The password is enforced only when one is configured in the security settings. An empty
    /// setting accepts any value, including none.
    /// </summary>
    private string CheckPassword()
    {
        log.Debug("KeyGen.CheckPassword called");
        // The comparison is exact and case-sensitive.
        if (!String.IsNullOrEmpty(_ssObj.WebsiteActivation.Password) && _password != _ssObj.WebsiteActivation.Password)
        {
            log.Error("The password is incorrect!");
            return LanguageCollection.getTextForID("english", 429);
        }
        return "";
    }

    /// <summary>
    /// Same rule as CheckPassword, but against the password from KeyGenerator.xml, which guards
    /// serial and additional-key generation.
    /// </summary>
    private string CheckPasswordKG()
    {
        log.Debug("KeyGen.CheckPassword called");
        if (!String.IsNullOrEmpty(_dpsKG.Password) && _password != _dpsKG.Password)
        {
            log.Error("The password is incorrect!");
            return LanguageCollection.getTextForID("english", 429);
        }
        return "";
    }

    /// <summary>
    /// A negative value means unset and takes the given type. A second, different type marks the
    /// request as conflicting with -2.
    /// </summary>
    private void SetTypeOfRequest(int type)
    {
        if (_typeOfRequest < 0)
        {
            _typeOfRequest = type;
        }
        else if (_typeOfRequest != type)
        {
            _typeOfRequest = -2;
        }
    }

    /// <summary>
    /// Builds the namespace table by plain text splitting on "xmlns", so XPath prefixes resolve the
    /// same way as in the posted document. Only prefixed declarations in double quotes are
    /// registered: xmlns:o="urn:a" maps prefix o to urn:a. A default xmlns="..." part does not
    /// start with ':' and is not added.
    /// </summary>
    private System.Xml.XmlNamespaceManager CreateNSManagerFromXMLString(string xml, System.Xml.XmlNameTable nt)
    {
        System.Xml.XmlNamespaceManager n = new System.Xml.XmlNamespaceManager(nt);
        // Splitting removes the text xmlns itself, so each declaration part starts right after it,
        // with ':' for a prefixed one.
        string[] xmlns = xml.Split(new string[] { "xmlns" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string att in xmlns)
        {
            if (att.StartsWith(":"))
            {
                // For <r xmlns:a="urn:x"><a:v/></r>, the part after xmlns splits into a and
                // urn:x"><a:v/></r>, and the text up to the next quote, urn:x, is registered for
                // a. A declaration in single quotes gives no ="" split and is skipped.
                string[] ns = att.Substring(1).Split(new string[] { "=\"" }, StringSplitOptions.RemoveEmptyEntries);
                if (ns.Length > 1 && ns[1].IndexOf("\"") >= 0)
                {
                    n.AddNamespace(ns[0], ns[1].Substring(0, ns[1].IndexOf("\"")));
                }
            }
        }
        return n;
    }

    /// <summary>
    /// One logger for the class, named after its type.
    /// </summary>
    private static log4net.ILog log =
        log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
}
