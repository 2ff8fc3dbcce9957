/*
 * Row type for the Histories collection; it adds nothing beyond the base object and an empty init
 * step.
 */
namespace DraleLia {
  using log4net;
  using PelteLin.NET;

  public class History : PelteLinObject {

    private static ILog
      log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public History() {
      InitBlock();
    }

    private void InitBlock() {
    }

  }
}
