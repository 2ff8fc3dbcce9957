/*
 * Holds the queries and field names that drive a multiple-selection list, and stores one such
 * setup in the ASP.NET session. For the "projects" field, PrepareMultipleSelection builds two
 * queries: one listing the configured projects, and a check query listing those linked to the user
 * named by limitation. It saves the result under the session key MultipleSelectionSettings, where
 * later requests can read it. Result is a string slot for the caller that starts empty.
 */
namespace MelriRa {
	using System;
  using System.Web;
  using System.Web.SessionState;

  using log4net;
  using DraleLia;
  using PelteLin.NET;

  public class clMultipleSelection{

    private static ILog
      log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private String sQry;
    private String sCheckQry;
    private string sRequestedField;
    private string sDisplayField;
    private string sCheckField;
    private string sResult;
    private string sConnectionStringName;

    public String SQLStatement {
      get{return sQry;}
      set{sQry=value;}
    }

    public String CheckSQLStatement {
      set{sCheckQry = value;}
      get{return sCheckQry;}
    }

    public string RequestedField {
      get {return sRequestedField;}
    }
    public string DisplayField {
      // Falls back to RequestedField when no display field is set (null or empty).
      get {
        if ((sDisplayField == null) || (sDisplayField == "")) {
          return sRequestedField;
        } else {
          return sDisplayField;
        }
      }
    }
    public string CheckField {
      get {return sCheckField;}
    }
    public string Result {
      get {return sResult;}
      set {sResult = value;}
    }
    public string ConnectionStringName {
      get {
        return sConnectionStringName;
      }
      set {
        sConnectionStringName = value;
      }
    }

    /// <summary>
    /// The requested, display and check field names are not set here; PrepareMultipleSelection
    /// assigns the private fields directly.
    /// </summary>
    public clMultipleSelection(string qry, string checkQry, string connectionStringName){
      sQry=qry;
      sCheckQry = checkQry;
      sResult = "";
      this.sConnectionStringName = connectionStringName;
    }

    public static void PrepareMultipleSelection(string field, string limitation,
        HttpSessionState session) {

      string sCondition, sSql, sCheckSql;
      sCondition = sSql = sCheckSql = "";
      clMultipleSelection cMultiSel = null;

      // Only "projects" is handled. For any other field, cMultiSel stays null and null is stored
      // in the session, replacing any earlier setup.
      switch (field) {
        case "projects":
          foreach (WebProject project in ASConfiguration.Projects) {
            if (!String.IsNullOrEmpty(sCondition)) {
              sCondition += ",";
            }
            // Project ids from the configuration are quoted into an IN list, for example 'A','B'.
            sCondition += "'" + project.ProjectID + "'";
          }

          sSql = "SELECT"
              + " P.[idProject],"
              + " P.[ProjectId],"
              + " isnull(P.[Projectname], P.[ProjectId]) as Projectname"
              + " FROM tblProject P"
              + " where P.[ProjectId] in ("
              + sCondition + ")"
              + " order by P.[Projectname], P.[ProjectId]"
              ;
          // The user name is embedded as an N'' literal with single quotes doubled, so ab'c
          // becomes N'ab''c', and a null limitation becomes an empty name.
          sCheckSql = "select P.* FROM tblProject P inner join"
              + " tblProjectUser PU on PU.[idxProject] = P.[idProject]"
              + " inner join tblUser U on U.[idUser] = PU.[idxUser]"
              + " where U.[Username] = N'" + (limitation ?? "").Replace("'", "''") + "'"
              + " and P.[ProjectId] in (" + sCondition + ")"
              + " order by P.[Projectname], P.[ProjectId]";
          // "AS3" is stored as ConnectionStringName, naming the connection both queries are meant
          // to run on.
          cMultiSel = new clMultipleSelection(sSql, sCheckSql, "AS3");
          cMultiSel.sRequestedField = "ProjectId";
          cMultiSel.sDisplayField = "Projectname";
          cMultiSel.sCheckField = "idProject";
          break;

      }
      // Add is used when the key is missing and the indexer otherwise; either way the key ends up
      // holding cMultiSel.
      if (session["MultipleSelectionSettings"] == null) {
        session.Add("MultipleSelectionSettings", cMultiSel);
      } else {
        session["MultipleSelectionSettings"] = cMultiSel;
      }
    }

  }
}
