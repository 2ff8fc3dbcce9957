/*
 * Declares LVSCtrl, a PelteLinObject subclass with a class logger and a constructor that calls
 * base() and then the empty InitBlock.
 */
using log4net;
using PelteLin.NET;
namespace DraleLia
{
	public class LVSCtrl : PelteLinObject
	{
		//======================
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		//======================
		#region constructor
		public LVSCtrl()
			: base()
		{
			InitBlock();
		}
		private void InitBlock()
		{	
			
		}
		#endregion
	} /* end of class LVSCtrl */
} /* end of namespace DraleLia */
