/*
 * Declares LVSActivation, a PelteLinObject subclass whose constructor calls InitBlock, a method
 * with an empty body.
 */
using System.Reflection;
using DraleLia;
using BrimeVik;
using log4net;
using PelteLin.NET;
using System.Web.UI.WebControls;
/// <summary>
/// Summary description for LVSActivation.
/// </summary>
namespace DraleLia
{
	public class LVSActivation : PelteLinObject
	{
		private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region constructors
		public LVSActivation()
		{
			InitBlock();
		}

		private void InitBlock()
		{
		}
		#endregion constructors

	}
}
