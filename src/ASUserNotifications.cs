/*
 * Maps user-notification rows to the tblUserNotification table. ASUserNotifications declares the
 * table's columns and creates ASUserNotification items, and its indexer returns each row already
 * typed as ASUserNotification.
 */
using PelteLin.NET;
using System.Net.Mail;

public class ASUserNotification : PelteLin.NET.PelteLinObject {

  /// <summary>
  /// default constructor
  /// </summary>
  public ASUserNotification () {

  }

}

public class ASUserNotifications : PelteLin.NET.PelteLinObjects {

  public ASUserNotifications ()
    : base(typeof(ASUserNotification)) {
    FieldDefs.Tablename = "tblUserNotification";
    FieldDefs.add("idUserNotification",
      FieldDef.fieldtype.INTEGER, 4, false);
    FieldDefs.add("idxUser",           FieldDef.fieldtype.INTEGER, 2, false);
    FieldDefs.add("NotificationId",    FieldDef.fieldtype.TEXT   , 1, true, 255);
    FieldDefs.add("Rejected",          FieldDef.fieldtype.BOOLEAN, 1, true);
    FieldDefs.add("Created",           FieldDef.fieldtype.DATE   , 1, true);
    FieldDefs.add("CreatedBy",         FieldDef.fieldtype.TEXT   , 1, true, 40);
    FieldDefs.add("Modified",          FieldDef.fieldtype.DATE   , 1, true);
    FieldDefs.add("ModifiedBy",        FieldDef.fieldtype.TEXT   , 1, true, 40);
  }

  /// <summary>
  /// Hides the base indexer so callers get ASUserNotification directly; the 'as' cast gives null
  /// instead of throwing if a stored item is of another type.
  /// </summary>
  public new ASUserNotification this[int index]{
    get {
      return base[index] as ASUserNotification;
    }
    set {
      base[index] = value;
    }
  }

}
