/*
 * Declares Answer, a PelteLinObject subclass that has only a class logger and a constructor
 * calling InitBlock, which does nothing.
 */
using log4net;
using PelteLin.NET;
//======================
namespace DraleLia
{
	public class Answer : PelteLinObject
	{
		//======================
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		//======================

		#region constructor
		public Answer()
		{
			InitBlock();
		}
		#endregion

		#region Private
		private void InitBlock()
		{
		}
		#endregion


	}
}
