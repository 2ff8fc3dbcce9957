using log4net;

namespace DraleLia
{
	/// <summary>
	/// Includes the information which will be shown in the dialog's information area
	/// at first called generator dialog for satis inserted in lp webservices environment
	/// </summary>
	public class LPResult
	{
		private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private string sTicket = "";
		public string Ticket
		{
			get {return sTicket;}
			set {sTicket = value;}
		}

		/// <summary>
		/// Has no initialiser, so Returncode is 0 until set.
		/// </summary>
		private int iReturncode;

		/* For the next calls the ackknowledge will be 0 for nearly ok or 1 for really ok 
		 * if a call was not ok -1 is set 
		 */
		private int iAck = -1;
		public int Ack
		{
			get {return iAck;}
			set {iAck = value;}
		}

		/* If any Keys should be created, they will be returned in this variable */
		private string sKeys = "";
		public string Keys
		{
			get {return sKeys;}
			set {sKeys = value;}
		}
		
		/* For ackname = 1 and 2 any Error messages should be produced here */
		private string sErrormessage = "";
		public string Errormessage
		{
			get {return sErrormessage;}
			set {sErrormessage = value;}
		}

		/* At the end in any case a returncode will be created */
		public int Returncode
		{
			get {return iReturncode;}
			set {iReturncode = value;}
		}

		/* Sets a new WebActivation state as returned from WAS to Release */
		private int iNewWebActivationState = 2;
		public int NewWebActivationState
		{
			get {return iNewWebActivationState;}
			set {iNewWebActivationState = value;}
		}

		public LPResult()
		{
		}
	}
}
