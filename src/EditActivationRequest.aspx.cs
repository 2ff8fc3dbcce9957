/*
 * Shows one activation request in detail: the request id comes from the query string, is kept in a
 * hidden field and is spliced as a number into every SQL statement. On first load Page_Load runs
 * InitAttributes, FillLabels, FillGrids and FillTextBoxes in that order. Together they build the
 * two grid queries, set language texts, fill the answers and inst codes grids, copy request
 * columns into labels and look up the linked activation id. On postback only InitAttributes runs
 * again, and the grid paging and sorting handlers then rebuild both grids. The activation id found
 * by FillTextBoxes is kept in a hidden field; Page_Load uses it to decide whether the key link and
 * the embedded key details control are shown.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZaldeTro;
using MelriRa;

using log4net;
using log4net.Config;

using PelteLin.NET;

using DraleLia;

using BrimeVik;

public partial class EditActivationRequest : ActivationServerPage, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// One logger for the whole class, named after the declaring type through reflection so that
    /// the line can be copied unchanged between pages.
    /// </summary>
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Shared by both grid adapters in FillGrids; it is never opened here, and SqlDataAdapter.Fill
    /// opens a closed connection itself and closes it again afterwards.
    /// </summary>
    private System.Data.SqlClient.SqlConnection sqlConn = new System.Data.SqlClient.SqlConnection(MelriRa.ASConfiguration.ConnectionString);
    /// <summary>
    /// Built by InitAttributes; instance fields are lost between requests, so it must be rebuilt on
    /// every request before FillGrids runs.
    /// </summary>
    private String sAnswersSQL;
    private String sInstCodesSQL;

    /// <summary>
    /// Taken from session at the top of Page_Load; every other method dereferences it, so nothing
    /// may run before that assignment.
    /// </summary>
    private DraleLiaFrontend lpwebfrontend;
    /// <summary>
    /// Reused for the answers query and then the inst codes query within one FillGrids call.
    /// </summary>
    private System.Data.SqlClient.SqlDataAdapter sqlData;

    /// <summary>
    /// Rebuilt on every FillGrids call and then stored in session under "DataGridAnswers".
    /// </summary>
    private GridViewFrame gvfAnswers;
    private DataTable dtAnswers;

    /// <summary>
    /// Rebuilt on every FillGrids call and then stored in session under "DataGridInstCodes".
    /// </summary>
    private GridViewFrame gvfInstCodes;
    private DataTable dtInstCodes;

    /// <summary>
    /// The request id from the hidden field as a number for use in SQL statements.
    /// </summary>
    private string IdWASRequestSql
    {
        // Every query in this class concatenates this value, so only a parsed integer text or "-1"
        // ever reaches the SQL.
        get
        {
            long id;
            // With the default integer style " 42 " gives "42" and "-5" stays "-5", while "12a",
            // an empty value or a number too large for long gives "-1", which matches no request,
            // so the queries return no rows.
            return long.TryParse(hfIdWASRequest.Value, out id) ? id.ToString() : "-1";
        }
    }

    /// <summary>
    /// Determines which inst code type was used for the request if any.
    /// </summary>
    /// <returns></returns>
    private int getUsedInstCodeType()
    {
        // Declared outside the try so that the finally block can close it even when open or the
        // query fails.
        SJDBProperty sjdb = null;
        try
        {
            sjdb =
                new SJDBProperty(
                    "",
                    MelriRa.ASConfiguration.ConnectionString
                    );
            sjdb.open("", "");
            // isnull turns a NULL column into -1, so a request without a stored type and a failed
            // lookup both end up at -1.
            String query = 
                "select isnull(UsedInstcodeType, -1) as UsedInstcodeType " +
                "from tblWASRequest where idWASRequest = " + IdWASRequestSql;
            // Any exception from here is logged below and the method falls through to the final
            // return of -1.
            return sjdb.getInt(query, "UsedInstcodeType");
        }
        catch (Exception ex)
        {
            log.Error("Unable to determine the used inst code type for request " + hfIdWASRequest.Value, ex);
        }
        finally
        {
            // If the constructor threw, sjdb is still null and there is nothing to close.
            if (sjdb != null)
            {
                sjdb.close();
            }
        }
        // Callers treat any value not above zero as no used inst code type.
        return -1;
    }
    /// <summary>
    /// Initialization of all internal attributes.
    /// </summary>
    private void InitAttributes()
    {
        log.Debug("EditRqsts.InitAttributes called");

        // The request id filter sits in the join condition here rather than in a WHERE clause; for
        // an inner join both give the same rows.
        sAnswersSQL = "SELECT R.idWASRequest, " +
                        lpwebfrontend.GetTblAnswerFields("ANS") + 
                        " FROM tblAnswer ANS " + 
                        "INNER JOIN tblWASRequest R ON ANS.idxWASRequest=R.idWASRequest " +
                        "AND R.idWASRequest=" + IdWASRequestSql;

        // Same shape as the answers query, but filtered with WHERE; the field list comes from the
        // frontend with the "IC" alias.
        sInstCodesSQL = "SELECT R.idWASRequest, " +
                        lpwebfrontend.GetTblInstCodeFields("IC", false) +
                        " FROM tblInstCode IC " +
                        "INNER JOIN tblWASRequest R ON IC.idxWASRequest=R.idWASRequest " +
                        "WHERE R.idWASRequest=" + IdWASRequestSql;
    }

    /// <summary>
    /// Filling both grid view controls
    /// </summary>
    /// <param name="pageIndexAnswers"></param>
    /// <param name="pageIndexInstCodes"></param>
    /// <param name="sortExpressionAnswers"></param>
    /// <param name="sortExpressionInstCodes"></param>
    private void FillGrids(int pageIndexAnswers, int pageIndexInstCodes, string sortExpressionAnswers, string sortExpressionInstCodes)
    {
        // Both grids are always rebuilt together, so the grid not named by the calling event is
        // reset to page 0 with an empty sort expression.
        log.Debug("EditRqsts.FillGrids called");

        #region Grid, tblAnswers

        gvfAnswers = new GridViewFrame(gvAnswers);
        gvfAnswers.Grid.AllowSorting = true;
        gvfAnswers.Grid.AllowPaging = true;
        // A positive user setting wins; for 0 or a negative value, say -3, the page size falls
        // back to 25.
        if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
        {
            gvfAnswers.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
        }
        else
        {
            gvfAnswers.Grid.PageSize = 25;
        }

        gvfAnswers.Grid.EditRowStyle.CssClass = "Basic_EditItem";
        gvfAnswers.Grid.RowStyle.CssClass = "Basic_Item";
        gvfAnswers.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
        gvfAnswers.Grid.HeaderStyle.CssClass = "Basic_Header";
        gvfAnswers.Grid.FooterStyle.CssClass = "Basic_Footer";
        gvfAnswers.Grid.PagerStyle.CssClass = "Basic_Pager";

        DataField dataField = new DataField("idWASRequest", "idWASRequest", 5, System.TypeCode.Int32, false, false, true);
        gvfAnswers.DataFields.Add(dataField);

        dataField = new DataField("idAnswer", "idAnswer", 5, System.TypeCode.Int32, false, false, true);
        gvfAnswers.DataFields.Add(dataField);

        // The visible column header text is taken from the language collection for the user's
        // language.
        dataField = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 110), "SentKey", 5, System.TypeCode.String, true);
        gvfAnswers.DataFields.Add(dataField);

        // The default sort is stored under the "er_a" key only when nothing is stored yet, so a
        // sort chosen earlier by the user is kept.
        if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("er_a")))
            lpwebfrontend.setLastSortExpression("er_a", "SentKey");

        // The fourth argument is true when the requested page differs from the grid's current
        // page; paging answers from index 0 to 2 gives 2 != 0, so true.
        sqlData = new System.Data.SqlClient.SqlDataAdapter(
            lpwebfrontend.IntegrateSearchNSortInSQL(
                sAnswersSQL
                , ""
                , sortExpressionAnswers
                , !(pageIndexAnswers == gvAnswers.PageIndex)
                , "er_a"
                , ""), sqlConn);

        dtAnswers = new DataTable("tblAnswer");
        // Fill loads every matching row, not just one page; the GridView pages in memory over the
        // whole table.
        sqlData.Fill(dtAnswers);
        gvfAnswers.Grid.DataSource = dtAnswers;
        gvfAnswers.GenerateColumns();
        // The page index is set after the data source and columns and before DataBind, which
        // renders that page.
        gvfAnswers.Grid.PageIndex = pageIndexAnswers;

        // HttpSessionState.Add overwrites an existing entry, so each call replaces the frame
        // stored by the previous request.
        Session.Add("DataGridAnswers", gvfAnswers);

        // The status text counts all rows of the request, not the rows on the current page; with
        // no rows the whole block is hidden.
        if (dtAnswers.Rows.Count > 0)
        {
            lblStatusAnswers.Text = dtAnswers.Rows.Count.ToString() + " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 75);
            divAnswers.Visible = true;
        }
        else
            divAnswers.Visible = false;

        gvfAnswers.Grid.DataBind();

        #endregion

        #region Grid, tblInstcodes

        // Same setup as the answers grid, with its own frame, sort key "er_ic" and session entry.
        gvfInstCodes = new GridViewFrame(gvInstCodes);

        gvfInstCodes.Grid.AllowSorting = true;
        gvfInstCodes.Grid.AllowPaging = true;
        if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
        {
            gvfInstCodes.Grid.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
        }
        else
        {
            gvfInstCodes.Grid.PageSize = 25;
        }

        gvfInstCodes.Grid.EditRowStyle.CssClass = "Basic_EditItem";
        gvfInstCodes.Grid.RowStyle.CssClass = "Basic_Item";
        gvfInstCodes.Grid.AlternatingRowStyle.CssClass = "Basic_AlternateItem";
        gvfInstCodes.Grid.HeaderStyle.CssClass = "Basic_Header";
        gvfInstCodes.Grid.FooterStyle.CssClass = "Basic_Footer";
        gvfInstCodes.Grid.PagerStyle.CssClass = "Basic_Pager";

        dataField = new DataField("idWASRequest", "idWASRequest", 5, System.TypeCode.Int32, false, false, true);
        gvfInstCodes.DataFields.Add(dataField);

        dataField = new DataField("idInstCode", "idInstCode", 5, System.TypeCode.Int32, false, false, true);
        gvfInstCodes.DataFields.Add(dataField);

        // The Code column is built before it is added so that a manipulation entry can be attached
        // first.
        dataField = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 166), "Code", 5, System.TypeCode.Int32, true);
        ZaldeTro.ManipulationField mf = new ManipulationField("", "");
        // Costs one extra database round trip on every FillGrids call, including each paging and
        // sorting postback.
        int idxForType0 = getUsedInstCodeType();
        // Only a positive stored type is used; for type 3 an item built from "3" and "*3" is
        // attached to the Code column and the info label is shown, while -1 or 0 attaches nothing
        // and hides it.
        if (idxForType0 > 0)
        {
            mf.Add(new ManipulationItem(idxForType0.ToString(), "", "*" + idxForType0.ToString()));
            dataField.ManipulationData = mf;
            lblUsedInstCodeInfo.Visible = true;
        }
        else
        {
            lblUsedInstCodeInfo.Visible = false;
        }
        gvfInstCodes.DataFields.Add(dataField);

        dataField = new DataField(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 139), "InstCode", 5, System.TypeCode.String, true);
        gvfInstCodes.DataFields.Add(dataField);

        // Same rule as for answers: "Code" becomes the sort only if none is stored yet for
        // "er_ic".
        if (String.IsNullOrEmpty(lpwebfrontend.getLastSortExpression("er_ic")))
            lpwebfrontend.setLastSortExpression("er_ic", "Code");

        // The flag again compares the requested inst codes page index with the grid's current one.
        sqlData = new System.Data.SqlClient.SqlDataAdapter(
            lpwebfrontend.IntegrateSearchNSortInSQL(
                sInstCodesSQL,
                "",
                sortExpressionInstCodes,
                !(pageIndexInstCodes == gvInstCodes.PageIndex),
                "er_ic",
                ""), sqlConn);

        dtInstCodes = new DataTable("tblInstcode");
        sqlData.Fill(dtInstCodes);
        gvfInstCodes.Grid.DataSource = dtInstCodes;
        gvfInstCodes.GenerateColumns();
        gvfInstCodes.Grid.PageIndex = pageIndexInstCodes;

        Session.Add("DataGridInstCodes", gvfInstCodes);

        // The status text again shows the full row count, and an empty result hides the inst codes
        // block.
        if (dtInstCodes.Rows.Count > 0)
        {
            lblStatusInstCodes.Text = dtInstCodes.Rows.Count.ToString() + " " + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 138);
            divInstCodes.Visible = true;
        }
        else
            divInstCodes.Visible = false;

        gvfInstCodes.Grid.DataBind();
        #endregion
    }

    /// <summary>
    /// Filling of all label controls with the needed text values including language informations
    /// </summary>
    private void FillLabels()
    {
        log.Debug("EditRqsts.FillLabels called");
        // All label texts come from numbered entries of the language collection in the user's
        // language; a new label needs its own entry there.
        lblHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 122);

        lblProjectname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 40);
        lblLicenceId.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 44);
        lblEmail.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45);
        lblTheKey.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 39);
        lblCustomername.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 481);
        lblModuleId.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 46);
        lblIPAddresse.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 47);
        lblRequesttype.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 68);
        lblResult.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 69);
        lblReseller.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 492);
        lblVersion.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 493);
        lblCallerType.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 496);
        lblActivationHeader.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 136);
        lblRequestTime.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 100);
        lblNotice.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 135);
        lblInformation.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 609);
        lblUsedInstCodeInfo.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 640); //Used inst code
        lblHostname.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 65); //Hostname
        lblNextLicCheck.Text = MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 107); //Next licence check
    }

    /// <summary>
    /// Filling of all textbox controls with the needed values from database.
    /// </summary>
    private void FillTextBoxes()
    {
        // Reads the request row from the vRequest view and assigns each known column to its
        // control by matching the column caption; unknown columns are ignored.
        log.Debug("EditRqsts.FillTextBoxes called");
        
        // A connection separate from the shared field is opened here, because ExecuteScalar below
        // needs an open connection, which Fill alone would not leave behind.
        System.Data.SqlClient.SqlConnection connection = null;
        System.Data.SqlClient.SqlDataAdapter sqlData = null;
        System.Data.SqlClient.SqlCommand sqlCommand = null;

        try
        {
            string connectionString = ASConfiguration.ConnectionString;
            // The id is numeric text, so at most one request row is expected; only the first row
            // is read.
            string sqlStatement = "SELECT * FROM vRequest WHERE idWASRequest=" + IdWASRequestSql;
           
            connection = new System.Data.SqlClient.SqlConnection(connectionString);
            connection.Open();

            sqlData = new System.Data.SqlClient.SqlDataAdapter(sqlStatement, connection);
            DataSet dsWASRequest = new DataSet();
            sqlData.Fill(dsWASRequest);
            

            // With no row nothing is filled and no activation is looked up, so hfIdWASActivation
            // stays as it was, which on first load means empty and the key details stay hidden.
            if (dsWASRequest.Tables[0].Rows.Count > 0)
            {
                // Links the module and project cases, whose columns may come in either order. If
                // moduleid is read before projectname, the project label is still empty, so the
                // raw module id is shown and this flag asks the later projectname case to resolve
                // the name.
                bool bModuleResolved = false;
                string sResult = string.Empty;
                string sHistoryResult = string.Empty;
                string sIsReactivation = string.Empty;
                string sRequestType = string.Empty;
                // Result, history result, request type and reactivation flag are only buffered
                // inside the loop and combined after it, because their columns can come in any
                // order.
                for (int intIdx = 0; intIdx < dsWASRequest.Tables[0].Columns.Count; intIdx++)
                {
                    // The caption is lower-cased before matching, so the view may use any letter
                    // case for these column names.
                    switch (dsWASRequest.Tables[0].Columns[intIdx].Caption.ToLower())
                    {
                        case "projectname":
                        case "tblwasrequest_projectname":
                            string sProjName = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            // Lookup with the raw column value; when no project is found the raw
                            // value itself is shown.
                            WebProject prj = ASConfiguration.Projects.getProjectByIdOrDesc(sProjName);
                            if (prj != null)
                            {
                                // The description is preferred; a project with an empty
                                // description shows its id instead.
                                sProjName = !string.IsNullOrEmpty(prj.ProjectDescription) ? prj.ProjectDescription : prj.ProjectID;

                                // Only runs when the moduleid case came first and left a raw
                                // module id for resolution.
                                if (bModuleResolved && !string.IsNullOrEmpty(lblModuleIdTxt.Text))
                                {
                                    // Check if the project has a PropertyXMLFile element.
                                    if (prj.ProjectXMLFile == null)
                                    {
                                        log.Info("The project " + prj.ProjectID + " has no ProjectXMLFile information!");
                                    }
                                    else
                                    {
                                        // The module is looked up by the raw id text the moduleid
                                        // case put into the label, and the label is replaced with
                                        // the module name on success.
                                        LPModule module = prj.ProjectXMLFile[lblModuleIdTxt.Text];
                                        if (module != null)
                                        {
                                            lblModuleIdTxt.Text = module.ModuleName;
                                        }
                                        else
                                        {
                                            log.Error("PRJ: Couldn't find module '" + lblModuleIdTxt.Text + "' in project '" + sProjName + "'");
                                        }
                                    }
                                }
                            }
                            lblProjectnameTxt.Text = sProjName;
                            break;
                        case "thekey":
                            // The key goes into both the link and the plain label; which of the
                            // two is visible is decided after the activation lookup.
                            hlTheKey.Text = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            lblTheKeyTxt.Text = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            break;
                        case "ipaddress":
                            lblIPAddresseTxt.Text = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            break;
                        case "licenceid":
                            string licid = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            // The licence id is stored as hexadecimal text: "1A" is shown as 26
                            // and an empty value as empty text.
                            if (licid == "")
                                lblLicenceIdTxt.Text = "";
                            else
                                lblLicenceIdTxt.Text = Convert.ToInt32(licid, 16).ToString();
                            break;
                        case "customername":
                            lblCustomernameTxt.Text = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            break;
                        case "requesttype":
                            // Converted for display here, but the label is set only after the
                            // loop, once the reactivation flag is known.
                            sRequestType = lpwebfrontend.DataManipulation.RequestType.DB2DisplayValue(dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString(), "");
                            break;
                        case "requesttime":
                            lblRequestTimeTxt.Text = lpwebfrontend.DataManipulation.DateTime.DB2DisplayValue(dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString(), "");
                            break;
                        case "result":
                        case "tblwasrequest_result":
                            // Kept raw, because its display text also depends on the history
                            // result column.
                            sResult = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            break;
                        case "moduleid":
                        case "tblwasrequest_moduleidD":
                            string sModName = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            // An empty module column leaves the module label unchanged.
                            if (!string.IsNullOrEmpty(sModName))
                            {
                                WebProject prjProd = null;
                                // Only set when the projectname case has already run, which is
                                // what decides between resolving the name here and leaving it to
                                // the projectname case.
                                if (!string.IsNullOrEmpty(lblProjectnameTxt.Text))
                                {
                                    prjProd = ASConfiguration.Projects.getProjectByIdOrDesc(lblProjectnameTxt.Text);
                                }

                                // The name is resolved here only when the project is known and the
                                // user's ShowModulename setting is on.
                                if (prjProd != null && lpwebfrontend.userloggedin.getFieldByName("ShowModulename").AsBoolean == true)
                                {
                                    // Check if the project has a PropertyXMLFile element.
                                    if (prjProd.ProjectXMLFile == null)
                                    {
                                        log.Info("The project " + prjProd.ProjectID + " has no ProjectXMLFile information!");
                                    }
                                    else
                                    {
                                        LPModule module = prjProd.ProjectXMLFile[sModName];
                                        if (module != null)
                                        {
                                            lblModuleIdTxt.Text = module.ModuleName;
                                        }
                                        else
                                        {
                                            log.Error("MOD: Couldn't find module '" + sModName + "' in project '" + lblProjectnameTxt.Text + "'");
                                        }
                                    }
                                }
                                else
                                {
                                    // If no module is resolved, diplay it's value anyway.
                                    lblModuleIdTxt.Text = sModName;
                                    // Module is explicitly resolved if project and module are resolved. 
                                    bModuleResolved = lpwebfrontend.userloggedin.getFieldByName("ShowModulename").AsBoolean; 
                                }
                            }
                            break;
                        case "email":
                            // A non-empty address becomes a mailto link; an empty one clears both
                            // the link target and its text.
                            if (dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString() != "")
                            {
                                hlEmail.NavigateUrl = "mailto:" + dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                                hlEmail.Text = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            }
                            else
                            {
                                hlEmail.NavigateUrl = "";
                                hlEmail.Text = "";
                            }
                            break;
                        case "reseller":
                            lblResellerTxt.Text = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            break;
                        case "appversion":
                            lblVersionTxt.Text = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            break;
                        case "callertype":
                            lblCallerTypeTxt.Text = lpwebfrontend.DataManipulation.CallerType.DB2DisplayValue(dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString(), "");
                            break;
                        case "additional":
                            tbNotice.Text = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            break;
                        case "hostname":
                            lblHostnameTxt.Text = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            break;
                        case "nextchecklicence":
                            string sTime = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            // An empty next check time leaves the label as it was instead of
                            // formatting an empty value.
                            if (string.IsNullOrEmpty(sTime)) break;
                            lblNextLicCheckTxt.Text = lpwebfrontend.DataManipulation.DateTime.DB2DisplayValue(sTime, "");
     
                            break;
                        case "tblhistory_result":
                            sHistoryResult = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            break;
                        case "isreactivation":
                            sIsReactivation = dsWASRequest.Tables[0].Rows[0].ItemArray.GetValue(intIdx).ToString();
                            break;
                    }
                }

                // Set after the loop because both the request result and the history result are
                // needed, in whatever order their columns came.
                lblResultTxt.Text = lpwebfrontend.DataManipulation.RequestResult.DB2DisplayValue(sResult, sHistoryResult);
                // Combines the already converted request type with the reactivation flag read in
                // the loop.
                lblRequesttypeTxt.Text = lpwebfrontend.DataManipulation.RequestType.DB2DisplayValue(sRequestType, sIsReactivation);
     
                // Get idWASActivation for the TheKeyLink
                sqlStatement = "SELECT A.idwasactivation FROM tblWASActivation A " +
                            "INNER JOIN tblHistory H ON A.idWASActivation = H.idxWASActivation " +
                            "INNER JOIN tblWASRequest R ON H.idxWASRequest = R.idWASRequest " +
                            "LEFT JOIN tblCustomerInfoWASActivation CIA ON A.idWASActivation = CIA.idxWASActivation " +
                            "LEFT JOIN tblCustomerInfo CI ON CIA.idxCustomerInfo = CI.idCustomerInfo " +
                            "WHERE R.idWASRequest=" + IdWASRequestSql;
                sqlCommand = new System.Data.SqlClient.SqlCommand(sqlStatement, connection);
                // ExecuteScalar returns the first column of the first row, or null when there is
                // no row; null is turned into an empty string below.
                object o = sqlCommand.ExecuteScalar();
                hfIdWASActivation.Value = o == null ? string.Empty : o.ToString();
                // Without an activation the key is shown as plain text; with one it links to the
                // key editor for that activation id.
                if (string.IsNullOrEmpty(hfIdWASActivation.Value))
                {
                    hlTheKey.Visible = false;
                    lblTheKeyTxt.Visible = true;
                }
                else
                {
                    hlTheKey.NavigateUrl = "EditKey.aspx?BrimeVikRF_idWASActivation=" + hfIdWASActivation.Value;
                    hlTheKey.Visible = true;
                    lblTheKeyTxt.Visible = false;
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure is only logged, so the page still renders with whatever fields were
            // filled before it.
            log.Error("Error while filling TextBoxes: ", ex);
        }
        finally
        {
            connection.Close();
        }
    }
    
    #region PageHandling

    protected void Page_Init(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Load of page for initialization of all elements.
    /// </summary>
    /// <param name="sender">Load invoking object</param>
    /// <param name="e">Event arguments of invokation</param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Must come first, since IsUserValid and all fill methods read user settings and the
        // language from this object.
        lpwebfrontend = (DraleLiaFrontend)Session["DraleLiaFrontend"];
        lblError.Visible = false;
        lblError.Text = "";

        bool IsActiveUser = true;
        // Any user not accepted for this page is sent to the start page in the else branch below.
        IsActiveUser = IsUserValid(lpwebfrontend,"vam");
        log.Info("EditActivationRequest.aspx");
        if (IsActiveUser)
        {
            Master.Theme = 1;
            if (!IsPostBack)
            {
                gvAnswers.AllowPaging = true;
                // The same page size rule as in FillGrids, applied here to the controls before the
                // first fill.
                if (lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger > 0)
                {
                    gvAnswers.PageSize = lpwebfrontend.userloggedin.getFieldByName("GridRowCount").AsInteger;
                }
                else
                {
                    gvAnswers.PageSize = 25;
                }

                gvInstCodes.AllowPaging = true;
                // The inst codes grid always uses the same page size as the answers grid.
                gvInstCodes.PageSize = gvAnswers.PageSize;

                // This query parameter must be present: calling ToString on a missing parameter
                // throws a NullReferenceException.
                hfIdWASRequest.Value = Request.Params["BrimeVikRF_idWASRequest"].ToString();
                // PI is optional; when present it is kept in a hidden field and passed on to the
                // key details control as PageCount.
                if (Request.Params["PI"] != null)
                {
                    hfPageCount.Value = Request.Params["PI"].ToString();
                }

                // The order matters: InitAttributes builds the SQL used by FillGrids, and
                // FillTextBoxes sets hfIdWASActivation, which is read right after this block.
                InitAttributes();
                FillLabels();
                FillGrids(0, 0, "", "");
                FillTextBoxes();
            }
            else
            {
                // On postback the SQL strings must be rebuilt from the posted hidden field id
                // before the paging or sorting handlers call FillGrids.
                InitAttributes();
            }

            // Setting the web control attributes
            if (!string.IsNullOrEmpty(hfIdWASActivation.Value))
            {
                // The embedded key control gets both ids and the page count, and is put into
                // activation mode.
                ekcObject.idWASActivation = hfIdWASActivation.Value;
                ekcObject.idWASRequest = hfIdWASRequest.Value;
                ekcObject.PageCount = hfPageCount.Value;
                ekcObject.Mode = LPWASEditKey.Activation_Mode;
                divKeyDetailsHead.Visible = true;
                divKeyDetails.Visible = true;
            }
            else // No activation was found for the request
            {
                // Without a linked activation both the key details heading and body are hidden.
                divKeyDetailsHead.Visible = false;
                divKeyDetails.Visible = false;
            }
        }
        else
        {
            log.Debug("Access Denied!");
            // Response.Redirect ends the current response by default, so nothing after it in the
            // page lifecycle runs for this request.
            Response.Redirect("Start.aspx?access=denied");
        }
    }

    #endregion
    
    #region GridHandling

    /// <summary>
    /// Paging of the inst codes grid
    /// </summary>
    protected void GridViewInstCodes_PageIndexChanging(Object sender, GridViewPageEventArgs e)
    {
        // Only the inst codes grid moves to the new page; the answers grid returns to index 0 and
        // both sort arguments are empty, so moving inst codes to index 3 resets answers to the
        // first page.
        FillGrids(0, e.NewPageIndex, "", "");
    }

    /// <summary>
    /// Paging of the answers grid
    /// </summary>
    protected void GridViewAnswers_PageIndexChanging(Object sender, GridViewPageEventArgs e)
    {
        // Mirror of the inst codes handler: answers get the new page index and inst codes go back
        // to index 0.
        FillGrids(e.NewPageIndex, 0, "", "");
    }

    /// <summary>
    /// Sorting of the inst codes grid
    /// </summary>
    protected void GridViewInstCodes_Sorting(Object sender, GridViewSortEventArgs e)
    {
        // The sort expression is passed only for inst codes; both grids return to page index 0.
        FillGrids(0, 0, "", e.SortExpression);
    }

    /// <summary>
    /// Sorting of the answers grid
    /// </summary>
    protected void GridViewAnswers_Sorting(Object sender, GridViewSortEventArgs e)
    {
        // The sort expression is passed only for answers; both grids return to page index 0 as
        // well.
        FillGrids(0, 0, e.SortExpression, "");
    }

    #endregion
}
