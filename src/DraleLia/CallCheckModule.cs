/*
 * Exposes the parameters of an incoming check-module call as typed, read-only properties and the
 * call's three answers as read-write results, each looked up by a short token through the CallBase
 * helpers. SystemID is the exception: it reads the "SID" entry from asrps directly and decodes it
 * only for control type 101, with a key built from the project password and the ticket timestamp.
 * fillAdvRequest hides the base method, so it runs only when called through a CallCheckModule
 * reference. It lets the base class fill the record first and then adds the request type and the
 * decoded SystemID.
 */
using System;
using PelteLin.NET;

namespace DraleLia
{
	public class CallCheckModule: CallBase
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); 

		#region Params
		public string LicFileID {
			get { return getParamByToken("LID", ""); }
		}
		public int LicFileVersion{
			get { return getParamByToken("LFV", 0); }
		}
		public string LPType {
			get { return getParamByToken("LPT", ""); }
		}
		public string LPVersion {
			get { return getParamByToken("LPV", ""); }
		}
		public DateTime LicFileDate{
			get { return getParamByToken("LFD", DateTime.MinValue); }
		}
		public string SystemID {
			get
			{
				// Three outcomes: "SID" missing gives a warning and an empty string; present with
				// ControlType 101 gives the decoded value; present with any other control type
				// also gives an empty string, because val keeps its initial value.
				ASRP asrp = asrps["SID"];
				string val = "";
				if (asrp != null)
				{
					switch(asrps.ControlType)
					{
						case 101 : // CheckModule Server
						{
							// The key comes from ProjectPassword together with TicketTSinUTC, so
							// both must be the values used when the sender encoded the ID.
							val  =  LPUtils.decodeStringForMac(asrp.ValueString, LPUtils.getMacPw8(asrps.ProjectPassword, asrps.TicketTSinUTC));
							break;
						}
						default :
						{
							break;
						}
					}
				}
				else
				{
					log.Warn("SystemID does not exist in Params! (Old version?)");
					val = "";
				}
				return val;
			}
		}
		public string EMailAdr 	   {
			get { return getParamByToken("EM", ""); }
		}
		public string Customername {
			get { return getParamByToken("CN", ""); }
		}
		public string EntryKey 	   {
			get { return getParamByToken("EK", ""); }
		}
		public string OEMName 	   {
			get { return getParamByToken("ON", ""); }
		}
		public string InstCodes    {
			get { return getParamByToken("IC", ""); }
		}
		public int    RunNo 	   {
			get { return getParamByToken("RN", 0); }
		}
		public string Projectname  {
			get { return getParamByToken("PN", ""); }
		}
		public string ModuleID 	   {
			get { return getParamByToken("MID", ""); }
		}
		public string Domain 	   {
			get { return getParamByToken("DM", ""); }
		}
		public string Hostname 	   {
			get { return getParamByToken("HN", ""); }
		}
		public string Username 	   {
			get { return getParamByToken("UN", ""); }
		}
		public string OS 		   {
			get { return getParamByToken("OS", ""); }
		}
		public string Reseller 	   {
			get { return getParamByToken("RS", ""); }
		}
		public string AppVersion   {
			get { return getParamByToken("AV", ""); }
		}
		#endregion

		#region Results
		public int NewWebActivationState {
			// Reads back -1 while no result has been set under "NAS".
			get { return getResultByToken("NAS", -1); }
			set { setResultByToken("NAS", value); }
		}
		public string NextValidation {
			get { return getResultByToken("NV", ""); }
			set { setResultByToken("NV", value); }
		}
		public string EndValidation {
			get { return getResultByToken("EV", ""); }
			set { setResultByToken("EV", value); }
		}
		#endregion

		#region constructor
		public CallCheckModule(ASRPs myASRPs) : base (myASRPs)
		{
		}
		#endregion

		#region methods

		/// <summary>
		/// fill an advRequest record
		/// </summary>
		/// <param name="advreq">an unsaved advRequest record</param>
		/// <returns>retcode</returns>
		new public int fillAdvRequest(LPAdvRequest advreq)
		{
			// call ancestor 
			int iRes = base.fillAdvRequest(advreq);
			// Requesttype is set to 41 even when the base fill failed, but SystemID is copied only
			// when the base returned 0.
			advreq.Requesttype = 41; 
			if (iRes == 0)
			{
				// add more specific records
				advreq.SystemID   = this.SystemID;
			} 

			// The caller gets the base class's retcode unchanged; this override adds no error
			// codes of its own.
			return iRes;
		}
		#endregion
	}
}
