/*
 * Return value of LpWs.ALGCall: an integer Returncode plus Key and LicFile strings. The strings
 * start empty, so a result that only gets a Returncode, as in ALGCall's licence-failure and
 * exception paths, holds no null strings.
 */
using System.Reflection;

using log4net;

namespace DraleLia
	{
	public class ALGCallResult
		{
		private string sKey = "";
		private int iReturncode = 0;
		private string sLicFile = "";

		private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public ALGCallResult()
			{
			}

		public string Key
			{
				get{ return sKey; }
				set{ sKey = value; }
			}
		public int Returncode
			{
				get{ return iReturncode; }
				set{ iReturncode = value; }
			}
		public string LicFile
			{
				get{ return sLicFile; }
				set{ sLicFile = value; }
			}
		}
	}
