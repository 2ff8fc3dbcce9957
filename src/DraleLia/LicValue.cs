/*
 * Represents one licence value row whose effective value depends on its Modifier field. When
 * Modifier is non-zero, the pending LVChangeValue is read; otherwise LVValue is read. A transient
 * tag, cleared at construction and never saved as a column, marks rows that deleteIfTagged may
 * later remove.
 */
namespace DraleLia {
  using log4net;
  using PelteLin.NET ;

  public class LicValue : PelteLinObject {

    private static ILog
      log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private bool tag;

    public LicValue () {
      InitBlock();
    }

    private void InitBlock() {
      this.tag = false;
    }

    public void tagIt() {
      this.tag = true;
    }

    public void unTagIt() {
      this.tag = false;
    }

    /// <summary>
    /// Deletes only when tagged and Modifier is zero, so rows with pending changes survive; returns true
    /// only when deleteMe ran.
    /// </summary>
    public bool deleteIfTagged() {
      bool result = false;
      if (this.tag
          && this.getFieldByName("Modifier").AsInteger == 0
          ) {
        this.deleteMe();
        result = true;
      }
      return result;
    }

    /// <summary>
    /// Mode 1 accepts every value, and mode 2 accepts only values with a pending change (Modifier
    /// non-zero). Any other mode returns false.
    /// </summary>
    public bool useValue(int mode) {
      bool result = mode == 1;
      result = result
          || (mode == 2
          && this.getFieldByName("Modifier").AsInteger != 0)
          ;
      return result;
    }

    public string getValue() {
      string result = "";
      if (this.getFieldByName("Modifier").AsInteger != 0) {
        result = this.getFieldByName("LVChangeValue").AsString;
      } else {
        result = this.getFieldByName("LVValue").AsString;
      }
      return result;
    }

    /// <summary>
    /// With Modifier 1, the new value always goes to LVChangeValue. Otherwise a value equal to
    /// LVValue changes nothing, so rewriting the same value does not mark the row modified. For
    /// example, with LVValue "5", setValue("7") sets LVChangeValue to "7" and Modifier to 1.
    /// </summary>
    public void setValue(string val) {
      if (this.getFieldByName("Modifier").AsInteger == 1) {
        this.getFieldByName("LVChangeValue").AsString = val;
      } else {
        if (this.getFieldByName("LVValue").AsString != val) {
          this.getFieldByName("LVChangeValue").AsString = val;
          this.getFieldByName("Modifier").AsInteger = 1;
        }
      }
    }

  }
}
