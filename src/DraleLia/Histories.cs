/*
 * Maps the tblHistory table. Histories is a PelteLinObjects collection whose items are History
 * objects, and its constructor sets the table name and the full column list.
 */
namespace DraleLia {
  using log4net;
  using PelteLin.NET;
  using System.Net.Mail;

  public class Histories : PelteLinObjects {

    private static ILog
      log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public Histories ()
      : base(typeof(History)) {
      InitBlock();
      // The IsDebugEnabled check skips building the message when debug logging is off.
      if (log.IsDebugEnabled) {
        log.Debug("Histories is instantiated");
      }
      FieldDefs.Tablename = "tblHistory";
      FieldDefs.add("idHistory", FieldDef.fieldtype.INTEGER, 4, false);
      FieldDefs.add("idxWASRequest", FieldDef.fieldtype.INTEGER, 1, true);
      FieldDefs.add("idxWASActivation", FieldDef.fieldtype.INTEGER, 1, true);
      FieldDefs.add("Active", FieldDef.fieldtype.INTEGER, 1, true);
      FieldDefs.add("Try", FieldDef.fieldtype.INTEGER, 1, true);
      FieldDefs.add("Result", FieldDef.fieldtype.INTEGER, 1, true);
      FieldDefs.add("NextCheckLicence", FieldDef.fieldtype.DATE, 1, true);
      // Created and Modified are TIMESTAMP columns here, whereas ASUserNotifications declares
      // columns with the same names as DATE.
      FieldDefs.add("Created", FieldDef.fieldtype.TIMESTAMP, 1, true);
      FieldDefs.add("CreatedBy", FieldDef.fieldtype.TEXT, 1, true, 40);
      FieldDefs.add("Modified", FieldDef.fieldtype.TIMESTAMP, 1, true);
      FieldDefs.add("ModifiedBy", FieldDef.fieldtype.TEXT, 1, true, 40);
    }

    private void InitBlock() {
    }

  }

}
