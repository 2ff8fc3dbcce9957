using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using BrimeVik;
using DraleLia;
using MKLanguageCollection;
using PelteLin.NET;
using ZaldeTro;

namespace MelriRa
{
    /// <summary>
    /// The state of one login session of the web front end, kept in Session["DraleLiaFrontend"]:
    /// the logged-in user and the user being edited, the users, the grid field lists and their
    /// SQL, the remembered grid sort, combo fillers, date helpers and the menus. The static
    /// members are helpers the pages and the web service share.
    /// </summary>
    public class DraleLiaFrontend
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>Language used while nobody is logged in.</summary>
        private const string DEFAULT_LANGUAGE = "english";
        /// <summary>Date format used while nobody is logged in (as LPWASDataManipulation.Date).</summary>
        private const string DEFAULT_DATEFORMAT = "YYYY-MM-DD";
        /// <summary>Image codes of LPWASDataManipulation.Image.</summary>
        private const string IMG_LOCKED = "1", IMG_MAXTRIES = "2", IMG_UPLOADED = "3", IMG_NOTICE = "4";

        private LPWASUser userLoggedIn;
        private LPWASUser userForSettings;
        private LPWASUsers users;
        private LPWASDataManipulation dataManipulation;
        private LPWASMenuItems reportsMenu;
        private LPWASMenuItems toolsMenu;
        private LPWASReportDataCollection reportCollection;
        private ArrayList activationDisplayFields;
        private ArrayList requestDisplayFields;
        private Hashtable lastSortExpressions = new Hashtable();
        private Hashtable lastSortDirections = new Hashtable();
        private string orgStatus = "";

        public DraleLiaFrontend()
        {
            Clear();
        }

        #region State

        public LPWASUser userloggedin
        {
            get { return userLoggedIn; }
            set { userLoggedIn = value; DisplayFieldsChanged(); ReloadMenues(); }
        }

        /// <summary>The user whose settings a settings page shows (may be another user).</summary>
        public LPWASUser user4settings
        {
            get { return userForSettings; }
            set { userForSettings = value; }
        }

        /// <summary>
        /// All users of tblUser with their projects and access lists, read on first use. Setting
        /// null makes the next read load them again.
        /// </summary>
        public LPWASUsers Users
        {
            get
            {
                if (users == null)
                {
                    LPWASUsers read = new LPWASUsers();
                    SJDBProperty dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                    try
                    {
                        dbp.open("", "", true);
                        read.readCollFromDB(dbp, "select * from tblUser");
                        read.ReadDetailData(dbp);
                    }
                    finally
                    {
                        dbp.close();
                    }
                    users = read;
                }
                return users;
            }
            set { users = value; }
        }

        /// <summary>The language of the logged-in user, else "english".</summary>
        public string Language
        {
            get
            {
                if (userLoggedIn != null && userLoggedIn.getFieldByName("Language").AsString != "")
                    return userLoggedIn.getFieldByName("Language").AsString;
                return DEFAULT_LANGUAGE;
            }
        }

        /// <summary>The version of this web application.</summary>
        public string Version
        {
            get { return typeof(DraleLiaFrontend).Assembly.GetName().Version.ToString(); }
        }

        public bool IsPasswordRequired { get; set; }
        public string ApplicationPath { get; set; }
        /// <summary>The module combo of the key pages, kept here for their Ajax calls.</summary>
        public DropDownList ddlModules { get; set; }
        public LPWASKeyDefinitions kdFieldsAdditionalKey { get; set; }
        public string sAjaxDate { get; set; }
        public string sProject { get; set; }
        public string sStatus { get; set; }
        /// <summary>The status text a search starts from before its date range is added.</summary>
        public string sOrgStatus { get { return orgStatus; } }

        /// <summary>The language dependent parts of the grids (texts, images, dates).</summary>
        public LPWASDataManipulation DataManipulation
        {
            get
            {
                if (dataManipulation == null)
                    dataManipulation = new LPWASDataManipulation(this);
                return dataManipulation;
            }
        }

        /// <summary>The reports generated in this session.</summary>
        public LPWASReportDataCollection ReportCollection
        {
            get
            {
                if (reportCollection == null)
                    reportCollection = new LPWASReportDataCollection();
                return reportCollection;
            }
        }

        /// <summary>The items of the menu's reports tab.</summary>
        public LPWASMenuItems ReportsMenu
        {
            get
            {
                if (reportsMenu == null)
                    reportsMenu = MenuItemsOfTab(1);
                return reportsMenu;
            }
        }

        /// <summary>The items of the menu's tools tab.</summary>
        public LPWASMenuItems ToolsMenu
        {
            get
            {
                if (toolsMenu == null)
                    toolsMenu = MenuItemsOfTab(4);
                return toolsMenu;
            }
        }

        /// <summary>
        /// Forgets everything of a previous login.
        /// </summary>
        public void Clear()
        {
            userLoggedIn = null;
            userForSettings = null;
            users = null;
            IsPasswordRequired = false;
            ApplicationPath = "";
            ddlModules = null;
            kdFieldsAdditionalKey = null;
            sAjaxDate = "";
            sProject = "";
            sStatus = "";
            orgStatus = "";
            reportCollection = null;
            lastSortExpressions.Clear();
            lastSortDirections.Clear();
            DisplayFieldsChanged();
            ReloadMenues();
        }

        /// <summary>
        /// The menus, grid texts and images follow the user's language; they are built again on
        /// their next use.
        /// </summary>
        public void ReloadMenues()
        {
            reportsMenu = null;
            toolsMenu = null;
            dataManipulation = null;
        }

        /// <summary>
        /// The user's choice of grid columns is read again on the next use of a field list.
        /// </summary>
        public void DisplayFieldsChanged()
        {
            activationDisplayFields = null;
            requestDisplayFields = null;
        }

        private LPWASMenuItems MenuItemsOfTab(int tab)
        {
            LPWASMenuItems items = new LPWASMenuItems("", userLoggedIn == null ? "" : userLoggedIn.getFieldByName("Username").AsString, Version);
            ASMenuTab menuTab = new ASMenu(Language, userLoggedIn).tabs[tab];
            if (menuTab.groups != null)
            {
                foreach (ASMenuItemGroup group in menuTab.groups)
                {
                    foreach (ASMenuItem item in group.items)
                    {
                        if (item.visible)
                            items.Add(new LPWASMenuItem(item.title, item.url, "", "", item.description));
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Makes the client ids of the page's controls known to the page script as
        /// clientIds["serverId"] (the first control of an id wins).
        /// </summary>
        public void PrepareJSWithClientIds(Page page)
        {
            Hashtable ids = new Hashtable();
            StringBuilder script = new StringBuilder("var clientIds = {");
            CollectClientIds(page, ids, script);
            script.Append("};");
            page.ClientScript.RegisterClientScriptBlock(typeof(DraleLiaFrontend), "clientIds", script.ToString(), true);
        }

        private static void CollectClientIds(Control control, Hashtable ids, StringBuilder script)
        {
            foreach (Control child in control.Controls)
            {
                if (!string.IsNullOrEmpty(child.ID) && !ids.ContainsKey(child.ID))
                {
                    ids[child.ID] = child.ClientID;
                    script.Append(ids.Count > 1 ? "," : "").Append("\"").Append(HttpUtility.JavaScriptStringEncode(child.ID))
                        .Append("\":\"").Append(HttpUtility.JavaScriptStringEncode(child.ClientID)).Append("\"");
                }
                if (child.HasControls())
                    CollectClientIds(child, ids, script);
            }
        }

        #endregion

        #region Grid field lists

        /// <summary>The text ids of the key columns the user chose (tblUser.DisplayFieldsWASActivation).</summary>
        private ArrayList ActivationDisplayFields
        {
            get
            {
                if (activationDisplayFields == null)
                    activationDisplayFields = String2ArrayList(userLoggedIn == null ? "" : userLoggedIn.getFieldByName("DisplayFieldsWASActivation").AsString, ";");
                return activationDisplayFields;
            }
        }

        /// <summary>The text ids of the request columns the user chose (tblUser.DisplayFieldsWASRequest).</summary>
        private ArrayList RequestDisplayFields
        {
            get
            {
                if (requestDisplayFields == null)
                    requestDisplayFields = String2ArrayList(userLoggedIn == null ? "" : userLoggedIn.getFieldByName("DisplayFieldsWASRequest").AsString, ";");
                return requestDisplayFields;
            }
        }

        /// <summary>
        /// A data column captioned by text textId; it is shown when the user chose no columns at
        /// all or chose this one (shown == null: always).
        /// </summary>
        private DataField Column(DataFields fields, string field, int textId, int controlType, TypeCode type, ArrayList shown, ZaldeTro.ManipulationField manipulation)
        {
            bool visible = shown == null || shown.Count == 0 || shown.Contains(textId.ToString());
            DataField df = new DataField(LanguageCollection.getTextForID(Language, textId), field, controlType, type, visible, false, true);
            if (manipulation != null)
                df.ManipulationData = manipulation;
            fields.Add(df);
            return df;
        }

        /// <summary>A link column to url; the link carries the list's requested (id) fields.</summary>
        private DataField LinkColumn(DataFields fields, string field, int textId, string url, ArrayList shown, ZaldeTro.ManipulationField manipulation)
        {
            bool visible = shown == null || shown.Count == 0 || shown.Contains(textId.ToString());
            DataField df = new DataField(LanguageCollection.getTextForID(Language, textId), field, DataField.ControlType_Link, TypeCode.String, visible, false, "", url, false, true);
            if (manipulation != null)
                df.ManipulationData = manipulation;
            fields.Add(df);
            return df;
        }

        /// <summary>A hidden column whose value the link columns pass on.</summary>
        private static void IdColumn(DataFields fields, string field)
        {
            fields.Add(new DataField(field, field, DataField.ControlType_Label, TypeCode.Int32, false, true, true));
        }

        /// <summary>A hidden column another column's texts depend on.</summary>
        private static void HiddenColumn(DataFields fields, string field, ZaldeTro.ManipulationField manipulation)
        {
            DataField df = new DataField(field, field, DataField.ControlType_Label, TypeCode.String, false, false, false);
            if (manipulation != null)
                df.ManipulationData = manipulation;
            fields.Add(df);
        }

        private void StatusImageColumn(DataFields fields)
        {
            fields.Add(new DataField("", "Image", "pagecontent/img/grid_column/", DataManipulation.Image, false));
        }

        private ZaldeTro.ManipulationField ModuleNames
        {
            get { return userLoggedIn != null && userLoggedIn.getFieldByName("ShowModulename").AsBoolean ? DataManipulation.ModuleName : null; }
        }

        /// <summary>Columns of the key grids (vActivation).</summary>
        public DataFields ActivationFields
        {
            get { return BuildActivationFields(ActivationDisplayFields); }
        }

        /// <summary>Columns of the key reports (the same columns as the key grid).</summary>
        public DataFields ActivationFields4Report
        {
            get { return BuildActivationFields(ActivationDisplayFields); }
        }

        private DataFields BuildActivationFields(ArrayList shown)
        {
            DataFields f = new DataFields();
            StatusImageColumn(f);
            IdColumn(f, "idWASActivation");
            LinkColumn(f, "Entrykey", 39, "EditKey.aspx", shown, null);
            Column(f, "Projectname", 85, DataField.ControlType_Dropdownlist, TypeCode.String, shown, DataManipulation.Projectname);
            Column(f, "ModuleID", 46, DataField.ControlType_Textfield, TypeCode.String, shown, ModuleNames);
            Column(f, "Keytype", 64, DataField.ControlType_Dropdownlist, TypeCode.Int32, shown, DataManipulation.KeyType);
            Column(f, "IsLocked", 35, DataField.ControlType_CheckBox, TypeCode.Boolean, shown, null);
            Column(f, "Tries", 70, DataField.ControlType_Textfield, TypeCode.Int32, shown, null);
            Column(f, "MaxTries", 36, DataField.ControlType_Textfield, TypeCode.Int32, shown, DataManipulation.MaxTries);
            Column(f, "CheckLicenceDays", 71, DataField.ControlType_Textfield, TypeCode.Int32, shown, null);
            Column(f, "ExternalGroup", 87, DataField.ControlType_Textfield, TypeCode.String, shown, null);
            Column(f, "ExternalID", 88, DataField.ControlType_Textfield, TypeCode.String, shown, null);
            Column(f, "CompanyName", 38, DataField.ControlType_Lookup, TypeCode.String, shown, null);
            Column(f, "eMail", 45, DataField.ControlType_Email, TypeCode.String, shown, null);
            Column(f, "CompanyNameReseller", 492, DataField.ControlType_Textfield, TypeCode.String, shown, null);
            Column(f, "Country", 203, DataField.ControlType_Textfield, TypeCode.String, shown, null);
            Column(f, "Created", 89, DataField.ControlType_Calendar, TypeCode.DateTime, shown, DataManipulation.DateTime);
            return f;
        }

        /// <summary>Columns of the request grids (vRequest), as the user chose them.</summary>
        public DataFields RequestFields
        {
            get { return BuildRequestFields(RequestDisplayFields); }
        }

        /// <summary>Columns of the requests of one key (all columns shown).</summary>
        public DataFields RequestFieldsDetail
        {
            get { return BuildRequestFields(null); }
        }

        private DataFields BuildRequestFields(ArrayList shown)
        {
            DataFields f = new DataFields();
            StatusImageColumn(f);
            IdColumn(f, "idWASRequest");
            LinkColumn(f, "RequestTime", 100, "EditActivationRequest.aspx", shown, null);
            Column(f, "Projectname", 85, DataField.ControlType_Dropdownlist, TypeCode.String, shown, DataManipulation.Projectname);
            Column(f, "ModuleID", 46, DataField.ControlType_Textfield, TypeCode.String, shown, ModuleNames);
            Column(f, "Requesttype", 68, DataField.ControlType_Dropdownlist, TypeCode.Int32, shown, DataManipulation.RequestType);
            Column(f, "Result", 69, DataField.ControlType_Dropdownlist, TypeCode.Int32, shown, DataManipulation.RequestResult);
            Column(f, "TheKey", 39, DataField.ControlType_Textfield, TypeCode.String, shown, null);
            Column(f, "Customername", 38, DataField.ControlType_Lookup, TypeCode.String, shown, null);
            Column(f, "eMail", 45, DataField.ControlType_Email, TypeCode.String, shown, null);
            Column(f, "IPAddress", 47, DataField.ControlType_Textfield, TypeCode.String, shown, null);
            Column(f, "LicenceID", 44, DataField.ControlType_Textfield, TypeCode.String, shown, DataManipulation.Hex2Integer);
            Column(f, "FileVersion", 95, DataField.ControlType_Textfield, TypeCode.Int32, shown, null);
            Column(f, "FileDate", 96, DataField.ControlType_Calendar, TypeCode.DateTime, shown, DataManipulation.DateTime);
            Column(f, "LPVersion", 97, DataField.ControlType_Textfield, TypeCode.String, shown, null);
            Column(f, "OEMname", 98, DataField.ControlType_Textfield, TypeCode.String, shown, null);
            Column(f, "RunNo", 99, DataField.ControlType_Textfield, TypeCode.Int32, shown, null);
            Column(f, "Reseller", 492, DataField.ControlType_Textfield, TypeCode.String, shown, null);
            Column(f, "AppVersion", 493, DataField.ControlType_Textfield, TypeCode.String, shown, null);
            Column(f, "CallerType", 496, DataField.ControlType_Dropdownlist, TypeCode.String, shown, DataManipulation.CallerType);
            HiddenColumn(f, "IsReactivation", null);
            HiddenColumn(f, "tblHistory_Result", DataManipulation.HistoryResult);
            return f;
        }

        /// <summary>Columns of the licence file grids.</summary>
        public DataFields LicenseFileFields
        {
            get
            {
                DataFields f = new DataFields();
                StatusImageColumn(f);
                IdColumn(f, "idLicValueSet");
                LinkColumn(f, "LVSName", 490, "LicenseView.aspx", null, null);
                Column(f, "Entrykey", 39, DataField.ControlType_Textfield, TypeCode.String, null, null);
                Column(f, "Projectname", 85, DataField.ControlType_Dropdownlist, TypeCode.String, null, DataManipulation.Projectname);
                Column(f, "ModuleID", 46, DataField.ControlType_Textfield, TypeCode.String, null, ModuleNames);
                Column(f, "Tries", 70, DataField.ControlType_Textfield, TypeCode.Int32, null, null);
                Column(f, "MaxTries", 36, DataField.ControlType_Textfield, TypeCode.Int32, null, DataManipulation.MaxTries);
                Column(f, "CompanyName", 38, DataField.ControlType_Lookup, TypeCode.String, null, null);
                Column(f, "CompanyNameReseller", 492, DataField.ControlType_Textfield, TypeCode.String, null, null);
                Column(f, "Created", 89, DataField.ControlType_Calendar, TypeCode.DateTime, null, DataManipulation.DateTime);
                return f;
            }
        }

        /// <summary>Columns of the address list report (the report hides the project column when it shows one project).</summary>
        public DataFields AddressListFields
        {
            get
            {
                DataFields f = new DataFields();
                IdColumn(f, "idCustomerInfo");
                LinkColumn(f, "CompanyName", 192, "ManageCustomer.aspx?Mode=1", null, null);
                Column(f, "Projectname", 85, DataField.ControlType_Dropdownlist, TypeCode.String, null, DataManipulation.Projectname);
                AddressColumns(f);
                Column(f, "Phone1", 204, DataField.ControlType_Textfield, TypeCode.String, null, null);
                return f;
            }
        }

        /// <summary>Columns of the customer (mode "1") or reseller (mode "2") grids.</summary>
        public DataFields CustomerFields(string mode)
        {
            DataFields f = new DataFields();
            IdColumn(f, "idCustomerInfo");
            LinkColumn(f, "CompanyName", 192, "ManageCustomer.aspx?Mode=" + HttpUtility.UrlEncode(mode ?? ""), null, null);
            Column(f, "JobTitle", 197, DataField.ControlType_Textfield, TypeCode.String, null, null);
            AddressColumns(f);
            Column(f, "Language", 206, DataField.ControlType_Textfield, TypeCode.String, null, DataManipulation.LPLanguages);
            return f;
        }

        private void AddressColumns(DataFields f)
        {
            Column(f, "FirstName", 193, DataField.ControlType_Textfield, TypeCode.String, null, null);
            Column(f, "LastName", 194, DataField.ControlType_Textfield, TypeCode.String, null, null);
            Column(f, "StreetAddress1", 198, DataField.ControlType_Textfield, TypeCode.String, null, null);
            Column(f, "ZIP", 200, DataField.ControlType_Textfield, TypeCode.String, null, null);
            Column(f, "City", 201, DataField.ControlType_Textfield, TypeCode.String, null, null);
            Column(f, "State", 202, DataField.ControlType_Textfield, TypeCode.String, null, null);
            Column(f, "Country", 203, DataField.ControlType_Textfield, TypeCode.String, null, null);
            Column(f, "eMail", 45, DataField.ControlType_Email, TypeCode.String, null, null);
        }

        #endregion

        #region SQL of the grids and reports

        private const string ACTIVATIONS_SELECT = "SELECT vA.*, CI.Country FROM vActivation vA LEFT JOIN tblCustomerInfo CI ON CI.idCustomerInfo = vA.idCustomerInfo";
        private const string LICENSEFILES_SELECT = "SELECT LVS.idLicValueSet, LVS.LVSName, LVS.Created, LVS.LastUploaded, LVS.LastDownloaded, " +
            "vA.idWASActivation, vA.Entrykey, vA.Projectname, vA.ModuleID, vA.Keytype, vA.Tries, vA.MaxTries, vA.IsLocked, vA.Notice, " +
            "CI.idCustomerInfo, CI.CompanyName, CIR.idCustomerInfo AS idCustomerInfoReseller, CIR.CompanyName AS CompanyNameReseller " +
            "FROM tblLicValueSet LVS INNER JOIN tblLVSActivation LVSA ON LVSA.idxLicValueSet = LVS.idLicValueSet " +
            "INNER JOIN vActivation vA ON vA.idWASActivation = LVSA.idxWASActivation " +
            "LEFT JOIN tblCustomerInfo CI ON CI.idCustomerInfo = vA.idCustomerInfo " +
            "LEFT JOIN tblCustomerInfo CIR ON CIR.idCustomerInfo = vA.idCustomerInfoReseller";

        /// <summary>A string as T-SQL literal.</summary>
        private static string SqlText(string s)
        {
            return "N'" + (s ?? "").Replace("'", "''") + "'";
        }

        /// <summary>
        /// Filter on keys linked to a customer or reseller and on customer and reseller names. The
        /// link table holds customers and resellers alike, so mode ("1" customer, "2" reseller)
        /// needs no own condition.
        /// </summary>
        private static string KeyFilter(string idCustomerInfo, string customername, string reseller)
        {
            string where = "";
            if (!string.IsNullOrEmpty(idCustomerInfo))
            {
                int id;
                int.TryParse(idCustomerInfo, out id);
                where += " AND vA.idWASActivation IN (SELECT idxWASActivation FROM tblCustomerInfoWASActivation WHERE idxCustomerInfo = " + id + ")";
            }
            if (!string.IsNullOrEmpty(customername))
                where += " AND (vA.Customername LIKE " + SqlText("%" + customername + "%") + " OR vA.CompanyName LIKE " + SqlText("%" + customername + "%") + ")";
            if (!string.IsNullOrEmpty(reseller))
                where += " AND (vA.Reseller LIKE " + SqlText("%" + reseller + "%") + " OR vA.CompanyNameReseller LIKE " + SqlText("%" + reseller + "%") + ")";
            return where;
        }

        /// <summary>Keys (alias vA); has a WHERE clause, so searches add " AND ...".</summary>
        public string ActivationsSQL(string idCustomerInfo, string mode, string customername, string reseller)
        {
            // the keys of a customer can be unlinked from it: column "delete" (1, DeleteKeyImage)
            string select = string.IsNullOrEmpty(idCustomerInfo) ? ACTIVATIONS_SELECT : ACTIVATIONS_SELECT.Replace("CI.Country", "CI.Country, 1 AS \"delete\"");
            return select + " WHERE 1 = 1" + KeyFilter(idCustomerInfo, customername, reseller);
        }

        /// <summary>Licence files with their keys (aliases LVS, LVSA, vA, CI, CIR); has a WHERE clause.</summary>
        public string LicenseFileSQL(string idCustomerInfo, string mode, string customername, string reseller)
        {
            return LICENSEFILES_SELECT + " WHERE 1 = 1" + KeyFilter(idCustomerInfo, customername, reseller);
        }

        /// <summary>Keys whose key, customer, reseller, external ids or notice match the like pattern.</summary>
        public string ActivationsSQL4StartPage(string searchValue)
        {
            string v = SqlText(searchValue);
            return ACTIVATIONS_SELECT + " WHERE (vA.Entrykey LIKE " + v + " OR vA.Customername LIKE " + v + " OR vA.CompanyName LIKE " + v +
                " OR vA.CompanyNameReseller LIKE " + v + " OR vA.ExternalGroup LIKE " + v + " OR vA.ExternalID LIKE " + v + " OR vA.Notice LIKE " + v + ")";
        }

        /// <summary>Requests (alias R) whose key, customer, e-mail or host match the like pattern.</summary>
        public string RequestsSQL4Start(string searchValue)
        {
            string v = SqlText(searchValue);
            return "SELECT R.* FROM vRequest R WHERE (R.TheKey LIKE " + v + " OR R.Customername LIKE " + v + " OR R.CompanyName LIKE " + v +
                " OR R.eMail LIKE " + v + " OR R.Hostname LIKE " + v + ")";
        }

        /// <summary>Licence files whose name or key match the like pattern.</summary>
        public string LicenseFileSQL4StartPage(string searchValue)
        {
            string v = SqlText(searchValue);
            return LICENSEFILES_SELECT + " WHERE (LVS.LVSName LIKE " + v + " OR vA.Entrykey LIKE " + v + " OR CI.CompanyName LIKE " + v + ")";
        }

        /// <summary>Requests (alias vR) of the view and modify grid; no WHERE clause.</summary>
        public string RequestsSQL4VnM
        {
            get { return "SELECT vR.* FROM vRequest vR"; }
        }

        /// <summary>Requests (alias vR) of the key editor; the caller adds the WHERE clause.</summary>
        public string RequestsSQL4EditAct
        {
            get { return "SELECT vR.* FROM vRequest vR"; }
        }

        /// <summary>vRequest rows meeting condition, as derived table vR (searches add " WHERE ...").</summary>
        private static string Requests(string condition)
        {
            return "SELECT vR.* FROM (SELECT * FROM vRequest WHERE " + condition + ") vR";
        }

        /// <summary>Key grid rows meeting condition (on alias vA), as derived table vA.</summary>
        private static string Activations(string condition)
        {
            return "SELECT vA.* FROM (" + ACTIVATIONS_SELECT + " WHERE " + condition + ") vA";
        }

        /// <summary>All addresses (alias C), once per project of the keys they are linked to (vA; for the project and key filters).</summary>
        public string Report_AddressListSQL
        {
            get
            {
                return "SELECT DISTINCT C.idCustomerInfo, C.CompanyName, C.FirstName, C.LastName, C.StreetAddress1, C.ZIP, C.City, C.State, C.Country, C.eMail, C.Phone1, vA.Projectname " +
                    "FROM tblCustomerInfo C LEFT JOIN tblCustomerInfoWASActivation CA ON CA.idxCustomerInfo = C.idCustomerInfo " +
                    "LEFT JOIN vActivation vA ON vA.idWASActivation = CA.idxWASActivation";
            }
        }

        public string Report_ActivationsSQL
        {
            get { return ACTIVATIONS_SELECT; }
        }

        /// <summary>Keys whose last request failed.</summary>
        public string Report_ErroneousActivationsSQL
        {
            get { return Activations("vA.Result <> " + (int)TASResult.AsOkay); }
        }

        /// <summary>Keys whose last request succeeded.</summary>
        public string Report_SuccessfulActivationsSQL
        {
            get { return Activations("vA.Result = " + (int)TASResult.AsOkay); }
        }

        public string Report_RequestsSQL
        {
            get { return "SELECT vR.* FROM vRequest vR"; }
        }

        public string Report_ErroneousRequestsSQL
        {
            get { return Requests("Result <> " + (int)TASResult.AsOkay); }
        }

        public string Report_SuccessfulRequestsSQL
        {
            get { return Requests("Result = " + (int)TASResult.AsOkay); }
        }

        /// <summary>Requests refused because the key is locked.</summary>
        public string Report_LockedLicencesSQL
        {
            get { return Requests("Result = " + (int)TASResult.ASKeyLocked); }
        }

        /// <summary>Licence checks of the clients.</summary>
        public string Report_LicenceVerificationChecksSQL
        {
            get { return Requests("Requesttype IN (" + TRequestType.LPRT_CheckLicence + ", " + TRequestType.LPRT_CheckAndGetLicenceInfo + ")"); }
        }

        /// <summary>Deactivations, which free a licence to be moved to another computer.</summary>
        public string Report_MovedLicencesSQL
        {
            get { return Requests("Requesttype IN (" + TRequestType.LPRT_DeactivateModule + ", " + TRequestType.LPRT_DeactivateLicence + ")"); }
        }

        /// <summary>Activations again on the same computer.</summary>
        public string Report_ReactivationsSQL
        {
            get { return Requests("IsReactivation = 1"); }
        }

        /// <summary>Successful activations of a key already used before on another computer.</summary>
        public string Report_ReusedKeysSQL
        {
            get
            {
                return Requests("Result = " + (int)TASResult.AsOkay + " AND Requesttype = " + TRequestType.LPRT_ActivateModule +
                    " AND ISNULL(IsReactivation, 0) = 0 AND Try > 1");
            }
        }

        /// <summary>The columns of tblAnswer under alias.</summary>
        public string GetTblAnswerFields(string alias)
        {
            return alias + ".idAnswer, " + alias + ".Sentkey AS SentKey, " + alias + ".Keytype, " + alias + ".IsAcknowledged, " +
                alias + ".SetInstcodeType, " + alias + ".Created";
        }

        /// <summary>The columns of tblInstcode under alias; withRequest adds the request id.</summary>
        public string GetTblInstCodeFields(string alias, bool withRequest)
        {
            return alias + ".idInstcode AS idInstCode, " + alias + ".Code, " + alias + ".Instcode AS InstCode" +
                (withRequest ? ", " + alias + ".idxWASRequest" : "");
        }

        /// <summary>
        /// The alias (with ".") under which sql selects field, judged by the statement's own
        /// level (not its subqueries): none when sql names field as a column alias ("AS field"),
        /// the table alias of the first "alias.field", else defaultPrefix.
        /// </summary>
        public string GetFieldPrefix(string sql, string field, string defaultPrefix)
        {
            sql = Regex.Replace(sql, @"'[^']*'", "''");
            while (Regex.IsMatch(sql, @"\([^()]*\)"))
                sql = Regex.Replace(sql, @"\([^()]*\)", " ");
            if (Regex.IsMatch(sql, @"\bAS\s+\[?" + Regex.Escape(field) + @"\]?(?![\w.])", RegexOptions.IgnoreCase))
                return "";
            Match m = Regex.Match(sql, @"(?<![\w.\]])(\w+)\." + Regex.Escape(field) + @"(?![\w])", RegexOptions.IgnoreCase);
            if (m.Success)
                return m.Groups[1].Value + ".";
            return string.IsNullOrEmpty(defaultPrefix) ? "" : defaultPrefix + ".";
        }

        /// <summary>
        /// Adds searchCondition (" WHERE ..." or " AND ...") to sql in front of its GROUP BY and
        /// ORDER BY, and orders by the sort remembered for gridKey. A new sortExpression becomes
        /// the grid's sort, ascending; the current one turns the direction round unless the call
        /// changes the page (pageChanged), which keeps the sort. Without a remembered sort the
        /// ORDER BY of sql stays.
        /// </summary>
        public string IntegrateSearchNSortInSQL(string sql, string searchCondition, string sortExpression, bool pageChanged, string gridKey, string tablePrefix)
        {
            if (!string.IsNullOrEmpty(sortExpression) && IsSqlName(sortExpression))
            {
                if (sortExpression == getLastSortExpression(gridKey))
                {
                    if (!pageChanged)
                        setLastSortDirection(gridKey, getLastSortDirection(gridKey) == SortDirection.Ascending ? SortDirection.Descending : SortDirection.Ascending);
                }
                else
                {
                    setLastSortExpression(gridKey, sortExpression);
                    setLastSortDirection(gridKey, SortDirection.Ascending);
                }
            }

            string body = sql;
            string orderBy = "";
            int orderPos = TopLevelIndexOf(sql, "ORDER BY");
            if (orderPos >= 0)
            {
                body = sql.Substring(0, orderPos);
                orderBy = sql.Substring(orderPos).Trim();
            }

            if (!string.IsNullOrEmpty(searchCondition) && searchCondition.Trim() != "")
            {
                string condition = searchCondition.Trim();
                if (condition.StartsWith("WHERE ", StringComparison.OrdinalIgnoreCase) && TopLevelIndexOf(body, "WHERE") >= 0)
                    condition = "AND " + condition.Substring(6);
                int groupPos = TopLevelIndexOf(body, "GROUP BY");
                body = groupPos >= 0
                    ? body.Substring(0, groupPos).TrimEnd() + " " + condition + " " + body.Substring(groupPos)
                    : body.TrimEnd() + " " + condition;
            }

            string sort = getLastSortExpression(gridKey);
            if (IsSqlName(sort))
            {
                string prefix = sort.IndexOf('.') == -1 ? GetFieldPrefix(sql, sort, tablePrefix) : "";
                orderBy = "ORDER BY " + prefix + sort + (getLastSortDirection(gridKey) == SortDirection.Descending ? " DESC" : " ASC");
            }

            return body.TrimEnd() + (orderBy != "" ? " " + orderBy : "");
        }

        /// <summary>Column names only: letters, digits, '_' and '.'.</summary>
        private static bool IsSqlName(string s)
        {
            return !string.IsNullOrEmpty(s) && Regex.IsMatch(s, @"^[A-Za-z_][\w.]*$");
        }

        /// <summary>
        /// The position of the last keyword outside brackets and string literals, or -1.
        /// </summary>
        private static int TopLevelIndexOf(string sql, string keyword)
        {
            int depth = 0, found = -1;
            bool inText = false;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'') inText = !inText;
                if (inText) continue;
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (depth == 0 && string.Compare(sql, i, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) == 0
                    && (i == 0 || !char.IsLetterOrDigit(sql[i - 1]))
                    && (i + keyword.Length == sql.Length || !char.IsLetterOrDigit(sql[i + keyword.Length])))
                {
                    found = i;
                }
            }
            return found;
        }

        public void setLastSortExpression(string gridKey, string expression)
        {
            lastSortExpressions[gridKey] = expression;
        }

        /// <summary>"" when nothing is remembered for gridKey.</summary>
        public string getLastSortExpression(string gridKey)
        {
            return lastSortExpressions[gridKey] as string ?? "";
        }

        public void setLastSortDirection(string gridKey, SortDirection direction)
        {
            lastSortDirections[gridKey] = direction;
        }

        private SortDirection getLastSortDirection(string gridKey)
        {
            object direction = lastSortDirections[gridKey];
            return direction == null ? SortDirection.Ascending : (SortDirection)direction;
        }

        #endregion

        #region Grid data

        /// <summary>
        /// Adds the column "Image" with the state images of the rows on the shown page
        /// (LPWASDataManipulation.Image): locked, maximum tries reached, licence file uploaded,
        /// has a notice; several joined by ';'.
        /// </summary>
        public void AddImageColumn(DataTable dt, int pageIndex, int pageSize)
        {
            if (!dt.Columns.Contains("Image"))
                dt.Columns.Add("Image", typeof(string));

            int first = Math.Max(0, pageIndex * pageSize);
            int last = pageSize > 0 ? Math.Min(dt.Rows.Count, first + pageSize) : dt.Rows.Count;
            for (int i = first; i < last; i++)
            {
                DataRow row = dt.Rows[i];
                ArrayList images = new ArrayList();
                if (dt.Columns.Contains("IsLocked") && SWUtil.isStrYes(row["IsLocked"].ToString()))
                    images.Add(IMG_LOCKED);
                int tries, maxTries;
                if (dt.Columns.Contains("Tries") && dt.Columns.Contains("MaxTries")
                    && int.TryParse(row["Tries"].ToString(), out tries) && int.TryParse(row["MaxTries"].ToString(), out maxTries)
                    && maxTries > 0 && tries >= maxTries)
                    images.Add(IMG_MAXTRIES);
                if (dt.Columns.Contains("LastUploaded") && row["LastUploaded"] != DBNull.Value)
                    images.Add(IMG_UPLOADED);
                if ((dt.Columns.Contains("Notice") && row["Notice"].ToString().Trim() != "")
                    || (dt.Columns.Contains("Additional") && row["Additional"].ToString().Trim() != ""))
                    images.Add(IMG_NOTICE);
                row["Image"] = string.Join(";", (string[])images.ToArray(typeof(string)));
            }
        }

        /// <summary>
        /// Fills an empty MaxTries with the default of the row's project and key type.
        /// </summary>
        public void UpdateMaxTries(DataTable dt)
        {
            if (!dt.Columns.Contains("MaxTries") || !dt.Columns.Contains("Projectname") || !dt.Columns.Contains("Keytype"))
                return;
            bool readOnly = dt.Columns["MaxTries"].ReadOnly;
            dt.Columns["MaxTries"].ReadOnly = false;
            foreach (DataRow row in dt.Rows)
            {
                int keyType;
                if (row["MaxTries"] == DBNull.Value && int.TryParse(row["Keytype"].ToString(), out keyType))
                {
                    string maxTries = getMaxTries(row["Projectname"].ToString(), keyType);
                    if (maxTries != "")
                        row["MaxTries"] = Convert.ChangeType(maxTries, dt.Columns["MaxTries"].DataType);
                }
            }
            dt.Columns["MaxTries"].ReadOnly = readOnly;
        }

        /// <summary>
        /// The project's default number of tries for a key type: NoOfAllowedKeyOccur for
        /// activation keys, NoOfAllowedInitOccur for init keys, else NoOfAllowedEntryOccur. ""
        /// for an unknown project.
        /// </summary>
        public string getMaxTries(string projectname, int keyType)
        {
            WebProject project = ASConfiguration.Projects.getProjectByIdOrDesc(projectname);
            if (project == null)
                return "";
            if (keyType == TLicTableKeyType.LTKT_ActivationKey)
                return project.NoOfAllowedKeyOccur.ToString();
            if (keyType == TLicTableKeyType.LTKT_Init)
                return project.NoOfAllowedInitOccur.ToString();
            return project.NoOfAllowedEntryOccur.ToString();
        }

        /// <summary>
        /// Writes dt to filename as CSV (';', header line of the column captions, UTF-8).
        /// </summary>
        public bool Export(DataTable dt, string filename)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(filename, false, new UTF8Encoding(true)))
                {
                    string[] cells = new string[dt.Columns.Count];
                    for (int i = 0; i < dt.Columns.Count; i++)
                        cells[i] = CsvCell(dt.Columns[i].Caption);
                    writer.WriteLine(string.Join(";", cells));
                    foreach (DataRow row in dt.Rows)
                    {
                        for (int i = 0; i < dt.Columns.Count; i++)
                            cells[i] = CsvCell(row[i].ToString());
                        writer.WriteLine(string.Join(";", cells));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Error("DraleLiaFrontend.Export to " + filename + " failed: ", ex);
                return false;
            }
        }

        private static string CsvCell(string s)
        {
            if (s.IndexOfAny(new char[] { ';', '"', '\r', '\n' }) == -1)
                return s;
            return "\"" + s.Replace("\"", "\"\"") + "\"";
        }

        #endregion

        #region Search helpers

        /// <summary>
        /// A value chosen in a search dropdown ("a-,-b" for several stored values) as the stored
        /// values "a,b"; a text typed for Keytype, Requesttype or Result (also an older text of
        /// it) as the stored values it names.
        /// </summary>
        public string GetSearchValueForUpdatedField(string searchField, string searchValue)
        {
            string value = searchValue.Replace("-,-", ",");
            bool stored = true;
            foreach (string part in value.Split(','))
            {
                int number;
                if (!int.TryParse(part.Trim(), out number) && part.IndexOf('=') <= 0)
                    stored = false;
            }
            if (stored)
                return value;

            ZaldeTro.ManipulationField field = null;
            switch (searchField.ToLower())
            {
                case "keytype": field = DataManipulation.KeyType; break;
                case "requesttype": field = DataManipulation.RequestType; break;
                case "result":
                case "vr.result": field = DataManipulation.RequestResult; break;
            }
            return field == null ? value : field.Display2DBValue(value);
        }

        /// <summary>
        /// The configured projects whose id or description meet the condition ("like" and "not
        /// like" with % or * as wildcards, "=", "&lt;&gt;"/"!=", ignoring case).
        /// </summary>
        public ArrayList findProjects(string searchValue, string searchCondition)
        {
            ArrayList found = new ArrayList();
            string condition = (searchCondition ?? "").Trim().ToLower();
            string pattern = "^" + Regex.Escape(searchValue ?? "").Replace("%", ".*").Replace(@"\*", ".*") + "$";
            if (condition == "like" || condition == "not like")
                pattern = "^.*" + pattern.Substring(1, pattern.Length - 2) + ".*$";
            foreach (WebProject project in ASConfiguration.Projects)
            {
                bool match;
                if (condition == "like" || condition == "not like")
                    match = Regex.IsMatch(project.ProjectID ?? "", pattern, RegexOptions.IgnoreCase)
                        || Regex.IsMatch(project.ProjectDescription ?? "", pattern, RegexOptions.IgnoreCase);
                else
                    match = string.Equals(project.ProjectID, searchValue, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(project.ProjectDescription, searchValue, StringComparison.OrdinalIgnoreCase);
                if (condition == "not like" || condition == "<>" || condition == "!=")
                    match = !match;
                if (match)
                    found.Add(project);
            }
            return found;
        }

        #endregion

        #region Combos

        /// <summary>
        /// Fills ddl with the projects the logged-in user may use (value: project id, text: its
        /// description). Returns "" or the error text when there is no such project.
        /// </summary>
        public string FillProjectCombo(DropDownList ddl, bool addEmpty, bool addAll, bool selectDefault, bool onlyWithGenerator)
        {
            return FillProjectCombo(ddl, addEmpty, addAll, selectDefault, onlyWithGenerator, userLoggedIn);
        }

        /// <summary>
        /// Fills ddl with the projects user may use: addEmpty puts an empty item first, addAll an
        /// item "%" for all projects, selectDefault selects the user's default project,
        /// onlyWithGenerator lists only projects with a key generator. Returns "" or the error
        /// text when there is no such project.
        /// </summary>
        public string FillProjectCombo(DropDownList ddl, bool addEmpty, bool addAll, bool selectDefault, bool onlyWithGenerator, LPWASUser user)
        {
            ddl.Items.Clear();
            if (addEmpty)
                ddl.Items.Add(new ListItem("", ""));
            if (addAll)
                ddl.Items.Add(new ListItem(LanguageCollection.getTextForID(Language, 541), "%"));

            int projects = 0;
            foreach (WebProject project in ASConfiguration.Projects)
            {
                if (user == null || !user.CanAccessProject(project.ProjectID))
                    continue;
                if (onlyWithGenerator && string.IsNullOrEmpty(project.GeneratorApp))
                    continue;
                ddl.Items.Add(new ListItem(string.IsNullOrEmpty(project.ProjectDescription) ? project.ProjectID : project.ProjectDescription, project.ProjectID));
                projects++;
            }

            if (selectDefault && user != null && user.getFieldByName("DefaultProject").AsString != "")
            {
                WebProject defaultProject = ASConfiguration.Projects.getProjectByIdOrDesc(user.getFieldByName("DefaultProject").AsString);
                if (defaultProject != null && ddl.Items.FindByValue(defaultProject.ProjectID) != null)
                    ddl.SelectedValue = defaultProject.ProjectID;
            }

            return projects == 0 ? LanguageCollection.getTextForID(Language, 467) : "";
        }

        /// <summary>
        /// Fills ddl with the modules of project (value: module id): selectFirst selects the first
        /// module, withNames shows "id (name)" instead of the id, generatorOnly lists only the
        /// modules configured for the key generator.
        /// </summary>
        public void FillModuleCombo(DropDownList ddl, WebProject project, bool selectFirst, bool withNames, bool generatorOnly)
        {
            ddl.Items.Clear();
            if (project == null || project.ProjectXMLFile == null)
                return;
            foreach (LPModule module in project.ProjectXMLFile)
            {
                if (generatorOnly && !module.IsConfiguredForALG)
                    continue;
                string text = !withNames || string.IsNullOrEmpty(module.ModuleName) || module.ModuleName == module.ModuleID
                    ? module.ModuleID : module.ModuleID + " (" + module.ModuleName + ")";
                ddl.Items.Add(new ListItem(text, module.ModuleID));
            }
            if (selectFirst && ddl.Items.Count > 0)
                ddl.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills ddl with the installation code types of project (value: type, text: its name):
        /// addNone puts the type 0 (none) first, selectFirst selects the first item, allTypes
        /// lists all types instead of the project's.
        /// </summary>
        public void FillInstCodeCombo(DropDownList ddl, WebProject project, bool addNone, bool selectFirst, bool allTypes)
        {
            ddl.Items.Clear();
            if (addNone)
                ddl.Items.Add(new ListItem(LanguageCollection.getTextForID(Language, 2550), "0"));
            ArrayList types = new ArrayList();
            if (allTypes || project == null)
            {
                for (int i = 1; i <= ASConfiguration.NumberOfInstCodes; i++)
                    types.Add(i);
            }
            else
            {
                foreach (object type in project.InstCodeTypes)
                    types.Add(Convert.ToInt32(type.ToString(), 10));
            }
            foreach (int type in types)
                ddl.Items.Add(new ListItem(LanguageCollection.getTextForID(Language, 2550 + type), type.ToString()));
            if (selectFirst && ddl.Items.Count > 0)
                ddl.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills ddlModules (and ddlInstCodeTypes, if given) for project as FillModuleCombo does,
        /// for an Ajax reply: the modules as "text-|-value" joined by ';', followed by "-~-" and
        /// the installation code types in the same form when ddlInstCodeTypes is given.
        /// </summary>
        public string DetermineModules(WebProject project, DropDownList ddlModules, DropDownList ddlInstCodeTypes, bool selectFirst, bool withNames, bool generatorOnly)
        {
            FillModuleCombo(ddlModules, project, selectFirst, withNames, generatorOnly);
            string reply = DDLString(ddlModules);
            if (ddlInstCodeTypes != null)
            {
                FillInstCodeCombo(ddlInstCodeTypes, project, true, false, false);
                reply += "-~-" + DDLString(ddlInstCodeTypes);
            }
            return reply;
        }

        private static string DDLString(DropDownList ddl)
        {
            string[] items = new string[ddl.Items.Count];
            for (int i = 0; i < ddl.Items.Count; i++)
                items[i] = ddl.Items[i].Text + "-|-" + ddl.Items[i].Value;
            return string.Join(";", items);
        }

        /// <summary>
        /// Fills ddl with the users (value: user name) and selects the user whose settings are
        /// shown. The supervisor is listed only to himself.
        /// </summary>
        public void FillUserCombo(DropDownList ddl)
        {
            ddl.Items.Clear();
            bool supervisor = userLoggedIn != null && userLoggedIn.getFieldByName("Username").AsString.ToLower() == "supervisor";
            foreach (LPWASUser user in Users)
            {
                string username = user.getFieldByName("Username").AsString;
                if (username.ToLower() == "supervisor" && !supervisor)
                    continue;
                string name = (user.getFieldByName("FirstName").AsString + " " + user.getFieldByName("LastName").AsString).Trim();
                ddl.Items.Add(new ListItem(name == "" ? username : username + " (" + name + ")", username));
            }
            LPWASUser shown = userForSettings ?? userLoggedIn;
            if (shown != null && ddl.Items.FindByValue(shown.getFieldByName("Username").AsString) != null)
                ddl.SelectedValue = shown.getFieldByName("Username").AsString;
        }

        #endregion

        #region Dates

        private string DateFormat
        {
            get
            {
                if (userLoggedIn != null && userLoggedIn.getFieldByName("DateFormat").AsString != "")
                    return userLoggedIn.getFieldByName("DateFormat").AsString;
                return DEFAULT_DATEFORMAT;
            }
        }

        /// <summary>date and time in the user's date format.</summary>
        public string GetFormatedDateString(DateTime date)
        {
            return GetFormatedDateString(date, DateFormat);
        }

        /// <summary>date and time in format (e.g. "DD/MM/YYYY").</summary>
        public string GetFormatedDateString(DateTime date, string format)
        {
            return ManipulationItem.FormateDate(date, format, false);
        }

        /// <summary>
        /// The date (a time part is ignored) in the user's date format, or DateTime.MinValue when
        /// it is empty or no such date.
        /// </summary>
        public DateTime GetDateFromFormated(string date)
        {
            string text = (date ?? "").Trim();
            if (text.IndexOf(' ') != -1)
                text = text.Substring(0, text.IndexOf(' '));
            if (text == "")
                return DateTime.MinValue;
            DateTime result;
            if (DateTime.TryParseExact(ManipulationItem.DecodeDate(text, DateFormat, "yyyy-MM-dd"), "yyyy-MM-dd",
                    System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result)
                && ManipulationItem.FormateDate(result, DateFormat, true) == text)
                return result;
            return DateTime.MinValue;
        }

        /// <summary>Empty or a date in the user's date format.</summary>
        public bool IsValidDate(string date)
        {
            return string.IsNullOrEmpty((date ?? "").Trim()) || GetDateFromFormated(date) != DateTime.MinValue;
        }

        /// <summary>date as T-SQL datetime expression.</summary>
        public string GetSQLDate(DateTime date)
        {
            return SWUtil.getDateTimeToMSSQLStr(date);
        }

        #endregion

        #region Static helpers

        /// <summary>The web application's help (appSetting Help).</summary>
        public static string HelpLink
        {
            get { return ASConfiguration.Help; }
        }

        /// <summary>
        /// Input as it may be stored and put into SQL text and pages: without quotes and angle
        /// brackets, trimmed; "" for null.
        /// </summary>
        public static string ValidateString(string s)
        {
            if (s == null)
                return "";
            return Regex.Replace(s, "['\"<>]", "").Trim();
        }

        /// <summary>True when s has nothing ValidateString removes (empty is valid).</summary>
        public static bool IsValidString(string s)
        {
            return s != null && !Regex.IsMatch(s, "['\"<>]");
        }

        public static bool IsEmail(string s)
        {
            return !string.IsNullOrEmpty(s) && Regex.IsMatch(s.Trim(), @"^[^@\s;,<>""']+@[^@\s;,<>""']+\.[A-Za-z]{2,}$");
        }

        /// <summary>An installation code: 8 hexadecimal digits.</summary>
        public static bool IsValidInstCode(string s)
        {
            return !string.IsNullOrEmpty(s) && Regex.IsMatch(s, "^[0-9A-Fa-f]{8}$");
        }

        /// <summary>true as "1", false as "0".</summary>
        public static string BoolToSQL(bool b)
        {
            return b ? "1" : "0";
        }

        /// <summary>s encoded for an URL (mailto bodies, return addresses).</summary>
        public static string NormalizeString2URL(string s)
        {
            return Uri.EscapeDataString(s ?? "");
        }

        /// <summary>A random string of letters and digits (passwords, file names).</summary>
        public static string GenerateGenericString(int length)
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789";
            byte[] random = new byte[length];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                rng.GetBytes(random);
            StringBuilder sb = new StringBuilder(length);
            foreach (byte b in random)
                sb.Append(chars[b % chars.Length]);
            return sb.ToString();
        }

        /// <summary>The letter at pos of the alphabet (0 = "a").</summary>
        public static string GetLetterByPosition(int pos)
        {
            return ((char)('a' + pos % 26)).ToString();
        }

        public static ArrayList String2ArrayList(string s, string separator)
        {
            return ManipulationItem.String2ArrayList(s ?? "", separator);
        }

        public static string ArrayList2String(ArrayList list, string separator)
        {
            string[] items = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
                items[i] = Convert.ToString(list[i]);
            return string.Join(separator, items);
        }

        /// <summary>
        /// The module id in a module combo's text ("id (name)") or value; a plain id comes back
        /// unchanged.
        /// </summary>
        public static string AcquireModuleID(string s)
        {
            if (string.IsNullOrEmpty(s))
                return "";
            int pos = s.IndexOf(" (");
            return pos > 0 && s.EndsWith(")") ? s.Substring(0, pos) : s;
        }

        /// <summary>
        /// The key in the key generator's output: the first of its lines ("&lt;br/&gt;"
        /// separated) that is no "name: value" information.
        /// </summary>
        public static string AcquireKey(string s)
        {
            foreach (string line in (s ?? "").Split(new string[] { "<br/>" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.Trim() != "" && line.IndexOf(":") < 0)
                    return line.Trim();
            }
            return "";
        }

        /// <summary>
        /// The installation codes of a request: one ';'-separated slot per code type
        /// (NumberOfInstCodes), instCode in the slot of instCodeType (1 = first); type 0 gives
        /// only empty slots.
        /// </summary>
        public static string InstCodeString(string instCode, string instCodeType)
        {
            string[] slots = new string[ASConfiguration.NumberOfInstCodes];
            int type;
            if (int.TryParse(instCodeType, out type) && type >= 1 && type <= slots.Length)
                slots[type - 1] = instCode;
            return string.Join(";", slots);
        }

        /// <summary>
        /// The English text of a web service return code (as the request result column shows
        /// it); for 3018 with the reason the request type gives. Unknown codes as they are.
        /// </summary>
        public static string GetRequestResultString(string returncode, int requesttype)
        {
            int code;
            if (!int.TryParse(returncode, out code))
                return returncode;
            int textId = 0;
            if (code >= 3002 && code <= 3018)
                textId = 2018 + code - 3002;
            else
            {
                switch (code)
                {
                    case 3020: textId = 2035; break;
                    case 3021: textId = 2053; break;
                    case 3030: textId = 2036; break;
                    case 3040: textId = 2045; break;
                    case 3997: textId = 2058; break;
                    case 3998: textId = 2038; break;
                    case 3999: textId = 2037; break;
                }
            }
            if (textId == 0)
                return returncode;
            string text = LanguageCollection.getTextForID(DEFAULT_LANGUAGE, textId);
            if (code == 3018 && requesttype >= 1 && requesttype <= 6)
                text += ": " + LanguageCollection.getTextForID(DEFAULT_LANGUAGE, requesttype == 6 ? 2017 : 2013 + Math.Min(requesttype, 4) - 1);
            return text;
        }

        /// <summary>A generated key with its description, one "caption: value" per line.</summary>
        public static string AddKeyDescription(string key, string language)
        {
            return LanguageCollection.getTextForID(language, 39) + ": " + key + "\n";
        }

        /// <summary>
        /// The result of the lookup popup prepared in session (clLookup) as "Result#_#DisplayResult";
        /// an address entered in the popup is stored first.
        /// </summary>
        public static string HandleCustomerLookupResult(HttpSessionState session, string field)
        {
            clLookup lookup = session["LookupSettings"] as clLookup;
            if (lookup == null)
                return "";
            DraleLiaFrontend lpwebfrontend = session["DraleLiaFrontend"] as DraleLiaFrontend;
            try
            {
                return lookup.StoreNewAddress(lpwebfrontend != null && lpwebfrontend.userloggedin != null
                    ? lpwebfrontend.userloggedin.getFieldByName("Alias").AsString : "");
            }
            catch (Exception ex)
            {
                log.Error("DraleLiaFrontend.HandleCustomerLookupResult for " + field + " failed: ", ex);
                return "";
            }
        }

        /// <summary>Sends the file at path to the browser as download filename and ends the response.</summary>
        public static void ForceDownload(HttpResponse response, string path, string filename)
        {
            response.Clear();
            response.ContentType = "application/octet-stream";
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + filename.Replace("\"", "") + "\"");
            response.TransmitFile(path);
            response.Flush();
            response.End();
        }

        /// <summary>The first control below root (root included) with id, or null.</summary>
        public static Control FindControl(Control root, string id)
        {
            if (root.ID == id)
                return root;
            foreach (Control child in root.Controls)
            {
                Control found = FindControl(child, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The settings the application cannot run without: the connection string AS3 and the
        /// appSettings naming the web service configuration and the language file.
        /// </summary>
        public static bool CheckAppSettings()
        {
            System.Configuration.ConnectionStringSettings cs = System.Configuration.ConfigurationManager.ConnectionStrings["AS3"];
            if (cs == null || string.IsNullOrEmpty(cs.ConnectionString))
            {
                log.Error("Connection string AS3 missing.");
                return false;
            }
            foreach (string key in new string[] { "licprotectorwsconfig", "languagefile" })
            {
                if (System.Configuration.ConfigurationManager.AppSettings[key] == null)
                {
                    log.Error("appSetting " + key + " missing.");
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
