/*
 * Plain data holder for a login answer: Session and Ticket strings plus an integer Returncode.
 * They start as empty strings and 0, so a fresh instance has no null strings.
 */
using System.Reflection;

using log4net;

namespace DraleLia
	{
	public class ASLoginResult
		{
		private string sSession = "";
		private int iReturncode = 0;
		private string sTicket = "";

		private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public ASLoginResult()
			{
			}

		public string Session
			{
				get{ return sSession; }
				set{ sSession = value; }
			}
		public int Returncode
			{
				get{ return iReturncode; }
				set{ iReturncode = value; }
			}
		public string Ticket
			{
				get{ return sTicket; }
				set{ sTicket = value; }
			}
		}
	}
