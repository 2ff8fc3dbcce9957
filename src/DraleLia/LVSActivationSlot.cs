/*
 * Declares an activation-slot type derived from PelteLinObject; its constructor only runs an empty
 * InitBlock, so a new instance adds no state beyond its base and a static class logger.
 */
using System.Data.SqlClient;
using PelteLin.NET;

using System.Reflection;           
using log4net;        


namespace DraleLia
{
  /// <summary>
  /// Zusammenfassung für LVSActivationSlot.
  /// </summary>
  public class LVSActivationSlot : PelteLinObject
  {
    private static ILog log = LogManager.GetLogger(
                                   MethodBase.GetCurrentMethod().DeclaringType );

    public LVSActivationSlot()
    {
      InitBlock();
    }

    #region private members

    private void InitBlock()
    {
    }
    
    #endregion
  }
}
