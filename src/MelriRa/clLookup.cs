using System;
using System.Collections;
using System.Data.SqlClient;
using System.Web.SessionState;
using BrimeVik;
using MKLanguageCollection;

namespace MelriRa
{
    /// <summary>
    /// Modes of clLookup.PrepareLookup: 1 lists only the asked address type, WITH_RESELLER lists
    /// customers and resellers together in a customer lookup.
    /// </summary>
    public enum LookupModes
    {
        WITH_RESELLER = 2
    }

    /// <summary>
    /// Settings of the lookup popup (Lookup.aspx), kept in Session["LookupSettings"]. A page
    /// prepares it for a field (customer, reseller, key or licence file), the popup lists the
    /// matching rows and stores the picked row's id in Result and its text in DisplayResult.
    /// </summary>
    public class clLookup
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // Address types of tblCustomerInfo
        private const int ADDRESS_CUSTOMER = 1;
        private const int ADDRESS_RESELLER = 2;

        private string sResult = "";
        private string sDisplayResult = "";
        private string sRequestedField = "";
        private string sDisplayField = "";
        private string sSQLStatement = "";
        private string sDefaultSearch = "";
        private string sProjectname = "";
        private string sSearchInformation = "";
        private string sAddText = "";
        private int iType = 1;
        private int iAddressType = 0;
        private ArrayList alColumns = null;
        private ArrayList alRows = null;
        private DataFields dfSearchFields = new DataFields();

        public string Result { get { return sResult; } set { sResult = value; } }
        public string DisplayResult { get { return sDisplayResult; } set { sDisplayResult = value; } }
        /// <summary>The field whose value is the result; "newitem" after a new address was entered.</summary>
        public string RequestedField { get { return sRequestedField; } set { sRequestedField = value; } }
        public string DisplayField { get { return sDisplayField; } }
        /// <summary>Select statement with the parameters @Lookup (like pattern) and, if used, @ProjectId.</summary>
        public string SQLStatement { get { return sSQLStatement; } }
        public string ConnectionStringName { get { return "AS3"; } }
        public string DefaultSearch { get { return sDefaultSearch; } }
        public string Projectname { get { return sProjectname; } }
        public string SearchInformation { get { return sSearchInformation; } }
        public string AddText { get { return sAddText; } }
        public string AddImageURL { get { return ""; } }
        /// <summary>0 = keys (with project and unused-keys filter), 1 = addresses, 2 = licence files.</summary>
        public int Type { get { return iType; } }
        public int Theme { get { return 0; } }
        /// <summary>Columns of the row for a new address (null when nothing can be added).</summary>
        public ArrayList Columns { get { return alColumns; } }
        public ArrayList Rows { get { return alRows; } }
        public DataFields SearchFields { get { return dfSearchFields; } }

        /// <summary>
        /// The notice of the picked key (key lookups only).
        /// </summary>
        public string Notice
        {
            get
            {
                int id;
                if (iType != 0 || !int.TryParse(sResult, out id))
                    return "";
                using (SqlConnection conn = new SqlConnection(ASConfiguration.ConnectionString))
                {
                    SqlCommand cmd = new SqlCommand("select Notice from tblWASActivation where idWASActivation = @id", conn);
                    cmd.Parameters.AddWithValue("@id", id);
                    conn.Open();
                    object notice = cmd.ExecuteScalar();
                    return notice == null || notice == DBNull.Value ? "" : notice.ToString();
                }
            }
        }

        /// <summary>
        /// Stores the settings for a lookup of field in session["LookupSettings"]. A field naming a
        /// key opens the key lookup, one naming a licence the licence file lookup, one naming a
        /// reseller the reseller lookup, any other the customer lookup. customer is the preset
        /// search text, project the preset project.
        /// </summary>
        public static void PrepareLookup(string field, string customer, string project, HttpSessionState session, int mode)
        {
            DraleLiaFrontend lpwebfrontend = session["DraleLiaFrontend"] as DraleLiaFrontend;
            string language = lpwebfrontend != null ? lpwebfrontend.Language : "english";
            string f = (field ?? "").ToLower();

            clLookup lookup = new clLookup();
            lookup.sDefaultSearch = customer ?? "";
            lookup.sProjectname = project ?? "";
            lookup.sSearchInformation = LanguageCollection.getTextForID(language, 115);

            if (f.IndexOf("licen") != -1)
            {
                lookup.iType = 2;
                lookup.sRequestedField = "idLicValueSet";
                lookup.sDisplayField = "LVSName";
                lookup.sSQLStatement = "select LVS.idLicValueSet, LVS.LVSName, A.Entrykey, A.Projectname from tblLicValueSet LVS " +
                    "inner join tblLVSActivation LA on LA.idxLicValueSet = LVS.idLicValueSet " +
                    "inner join tblWASActivation A on A.idWASActivation = LA.idxWASActivation " +
                    "where (LVS.LVSName like @Lookup or A.Entrykey like @Lookup) and A.Projectname like @ProjectId ORDER BY LVS.LVSName";
                lookup.AddField("idLicValueSet", "idLicValueSet", false, TypeCode.Int32);
                lookup.AddField(LanguageCollection.getTextForID(language, 490), "LVSName", true, TypeCode.String);
                lookup.AddField(LanguageCollection.getTextForID(language, 39), "Entrykey", false, TypeCode.String);
                lookup.AddField(LanguageCollection.getTextForID(language, 85), "Projectname", false, TypeCode.String);
            }
            else if (f.IndexOf("key") != -1)
            {
                lookup.iType = 0;
                lookup.sRequestedField = "idWASActivation";
                lookup.sDisplayField = "Entrykey";
                lookup.sSQLStatement = "select A.idWASActivation, A.Entrykey, A.Projectname, A.ModuleID, A.Keytype, A.Tries, A.MaxTries from tblWASActivation A " +
                    "where A.Entrykey like @Lookup and A.Projectname like @ProjectId ORDER BY A.Entrykey";
                lookup.AddField("idWASActivation", "idWASActivation", false, TypeCode.Int32);
                lookup.AddField(LanguageCollection.getTextForID(language, 39), "Entrykey", true, TypeCode.String);
                lookup.AddField(LanguageCollection.getTextForID(language, 85), "Projectname", false, TypeCode.String);
                lookup.AddField(LanguageCollection.getTextForID(language, 46), "ModuleID", false, TypeCode.String);
                lookup.AddField(LanguageCollection.getTextForID(language, 70), "Tries", false, TypeCode.String);
                lookup.AddField(LanguageCollection.getTextForID(language, 36), "MaxTries", false, TypeCode.String);
            }
            else
            {
                lookup.iType = 1;
                lookup.iAddressType = f.IndexOf("reseller") != -1 ? ADDRESS_RESELLER : ADDRESS_CUSTOMER;
                lookup.sRequestedField = "idCustomerInfo";
                lookup.sDisplayField = "CompanyName";
                string addressTypes = (lookup.iAddressType == ADDRESS_CUSTOMER && mode == (int)LookupModes.WITH_RESELLER)
                    ? "(1, 2)" : "(" + lookup.iAddressType + ")";
                lookup.sSQLStatement = "select C.idCustomerInfo, C.CompanyName, C.FirstName, C.LastName, C.City, C.eMail from tblCustomerInfo C " +
                    "where isnull(C.AddressType, 1) in " + addressTypes + " and (C.CompanyName like @Lookup or C.LastName like @Lookup or C.eMail like @Lookup) ORDER BY C.CompanyName";
                lookup.AddField("idCustomerInfo", "idCustomerInfo", false, TypeCode.Int32);
                lookup.AddField(LanguageCollection.getTextForID(language, 192), "CompanyName", true, TypeCode.String);
                lookup.AddField(LanguageCollection.getTextForID(language, 193), "FirstName", false, TypeCode.String);
                lookup.AddField(LanguageCollection.getTextForID(language, 194), "LastName", false, TypeCode.String);
                lookup.AddField(LanguageCollection.getTextForID(language, 201), "City", false, TypeCode.String);
                lookup.AddField(LanguageCollection.getTextForID(language, 45), "eMail", false, TypeCode.String);

                // A new address can be entered in the popup: company, first and last name, e-mail.
                lookup.sAddText = LanguageCollection.getTextForID(language, lookup.iAddressType == ADDRESS_RESELLER ? 527 : 403);
                lookup.alColumns = new ArrayList();
                foreach (int textId in new int[] { 192, 193, 194, 45 })
                {
                    lookup.alColumns.Add(new ddmbColumn(LanguageCollection.getTextForID(language, textId), "", ddmbColumn.Type_TextBox, "", ""));
                }
                lookup.alRows = new ArrayList();
                lookup.alRows.Add(new ddmbRow(new string[] { "", "", "", "" }));
            }

            session["LookupSettings"] = lookup;
        }

        /// <summary>
        /// A grid column; the display field links back to the popup with the requested and the
        /// display field as parameters.
        /// </summary>
        private void AddField(string caption, string field, bool link, TypeCode type)
        {
            bool visible = field != sRequestedField;
            bool requested = field == sRequestedField || field == sDisplayField;
            DataField df = link
                ? new DataField(caption, field, DataField.ControlType_Link, type, visible, requested, "", "Lookup.aspx", false, false)
                : new DataField(caption, field, DataField.ControlType_Label, type, visible, requested, false);
            dfSearchFields.Add(df);
        }

        /// <summary>
        /// When a new address was entered in the popup, stores it in tblCustomerInfo and makes it
        /// the result. Returns "Result#_#DisplayResult" of the lookup in the session.
        /// </summary>
        internal string StoreNewAddress(string alias)
        {
            if (sRequestedField == "newitem" && alRows != null && alRows.Count > 0)
            {
                ddmbValue[] values = (alRows[0] as ddmbRow).Values;
                if (!string.IsNullOrEmpty(values[0].Value) || !string.IsNullOrEmpty(values[2].Value))
                {
                    using (SqlConnection conn = new SqlConnection(ASConfiguration.ConnectionString))
                    {
                        SqlCommand cmd = new SqlCommand("insert into tblCustomerInfo (CompanyName, FirstName, LastName, eMail, AddressType, Created, CreatedBy) " +
                            "values (@CompanyName, @FirstName, @LastName, @eMail, @AddressType, getdate(), @CreatedBy); select @@IDENTITY as id", conn);
                        cmd.Parameters.AddWithValue("@CompanyName", DraleLiaFrontend.ValidateString(values[0].Value));
                        cmd.Parameters.AddWithValue("@FirstName", DraleLiaFrontend.ValidateString(values[1].Value));
                        cmd.Parameters.AddWithValue("@LastName", DraleLiaFrontend.ValidateString(values[2].Value));
                        cmd.Parameters.AddWithValue("@eMail", DraleLiaFrontend.ValidateString(values[3].Value));
                        cmd.Parameters.AddWithValue("@AddressType", iAddressType);
                        cmd.Parameters.AddWithValue("@CreatedBy", alias ?? "");
                        conn.Open();
                        sResult = Convert.ToInt32(cmd.ExecuteScalar()).ToString();
                    }
                    sDisplayResult = string.IsNullOrEmpty(values[0].Value) ? values[2].Value : values[0].Value;
                }
                sRequestedField = "idCustomerInfo";
            }
            return sResult + "#_#" + sDisplayResult;
        }
    }
}
