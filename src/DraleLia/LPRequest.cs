/*
 * Holds the values a client sends with a service call and acts on them. checkRequest checks the
 * project name and, when asked, the ticket against the WebProjects configuration, returning 0 or
 * an error code with a message. protocolRequest records the request and its installation codes as
 * a WASRequest in the database and returns it, or null. getValidInstcode and getInstcodeNo pick a
 * code from the semicolon-separated InstCodes by 1-based type.
 */
using System;
using PelteLin.NET;
using System.Collections;

using log4net;

namespace DraleLia
{
	/// <summary>
	/// Includes the information which are sent to the serice together
	/// with the name of the called method
	/// </summary>
	public class LPRequest
	{
		private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private string sLicFileID = "";
		public string LicFileID
		{
			get {return sLicFileID;}
			set {sLicFileID = value;}
		}

		/// <summary>
		/// A default of -1, like that of RunNo, is passed unchanged to protocolRequest when a
		/// client leaves the value unset.
		/// </summary>
		private int iLicFileVersion = -1;
		public int LicFileVersion
		{
			get {return iLicFileVersion;}
			set {iLicFileVersion = value;}
		}

		private string sLPVersion = "";
		public string LPVersion
		{
			get {return sLPVersion;}
			set {sLPVersion = value;}
		}

		private string sEMailAdr = "";
		public string EMailAdr
		{
			get {return sEMailAdr;}
			set {sEMailAdr = value;}
		}

		private int iRequesttype;
		public int Requesttype
		{
			get {return iRequesttype;}
			set {iRequesttype = value;}
		}

		private string sCustomername = "";
		public string Customername
		{
			get {return sCustomername;}
			set {sCustomername = value;}
		}

		private string sEntryKey = "";
		public string EntryKey
		{
			get {return sEntryKey;}
			set {sEntryKey = value;}
		}

		private string sOEMName = "";
		public string OEMName
		{
			get {return sOEMName;}
			set {sOEMName = value;}
		}

		private string sInstCodes = "";
		public string InstCodes
		{
			get {return sInstCodes;}
			set {sInstCodes = value;}
		}

		private int iRunNo = -1;
		public int RunNo
		{
			get {return iRunNo;}
			set {iRunNo = value;}
		}

		private string sProjectname = "";
		public string Projectname
		{
			get {return sProjectname;}
			set {sProjectname = value;}
		}

		private string sModulename = "";
		public string Modulename
		{
			get {return sModulename;}
			set {sModulename = value;}
		}

		private DateTime dtLicFileDate;
		public DateTime LicFileDate
		{
			get {return dtLicFileDate;}
			set {dtLicFileDate = value;}
		}

		private string sTicket = "";
		public string Ticket
		{
			get {return sTicket;}
			set {sTicket = value;}
		}
		
		public LPRequest()
		{
		}

		/// <summary>
		/// Runs the checks in order and skips each later one once returncode is non-zero, so only
		/// the first failure is reported: 3006 for an empty Projectname, 3011 for a project missing
		/// from webprojs, 3014 for a rejected ticket. On success it returns 0 and leaves msg
		/// untouched; reqID only prefixes the log lines.
		/// </summary>
		public int checkRequest(ref string msg,WebProjects webprojs,bool checkTicket,string reqID)
		{
			int returncode = 0;

			if(returncode==0)
			{
				if(Projectname.Equals(""))
				{
					log.Info(LPUtils.outputID(reqID)+"Projectname is empty");
					returncode = 3006;
					msg = "Projectname has to be set";
				}
			}

			if(returncode==0)
			{
				WebProject project = webprojs.findProject(Projectname);
				if(project==null)
				{
					log.Warn(LPUtils.outputID(reqID)+"Projectname '"+Projectname+"' could not be found in config");
					returncode = 3011;
					msg = "Project '"+Projectname+"' could not be found";
				}
				else
				{
					if(checkTicket)
					{
            // The ticket is checked only when checkTicket is true, with the project's
            // TicketValidMinutes as its lifetime; a project with AcceptCallWithoutValidTicket set
            // lets an invalid ticket through with just a debug log.
            if (!SWUtil.isTicketValid(Ticket, "TICKET_SECRET_PLACEHOLDER", project.TicketValidMinutes))
						{
							if(!project.AcceptCallWithoutValidTicket)
							{
								log.Warn(LPUtils.outputID(reqID)+"Ticket in WASRequest is invalid");
								returncode = 3014;
								msg = "Access denied";
							}
							else
							{
								log.Debug(LPUtils.outputID(reqID)+"Ticket in WASRequest is invalid but project is set to AcceptCallWithoutValidTicket!");
							}
						}
					}
				}
			}

			return returncode;
		}

		public WASRequest protocolRequest(SJDBProperty dbp,string ip,WASRequests reqs)
		{
			WASRequest protocol = null;

			log.Debug("called protocolRequest()...");

			/* Documents the request within  DB Table tblWASRequests */
			try
			{
				WASRequest wasRequest = new WASRequest();
				wasRequest.initObject(reqs);
				// The new request is added to reqs before its fields are set and before any store,
				// so it stays in the collection even when storing fails or an exception follows.
				reqs.Add(wasRequest);

				wasRequest.getFieldByName("Projectname").AsString     	= Projectname;
				wasRequest.getFieldByName("LicenceID").AsString				= LicFileID;
				wasRequest.getFieldByName("eMail").AsString						= EMailAdr;
				wasRequest.getFieldByName("TheKey").AsString					= EntryKey;
				wasRequest.getFieldByName("FileVersion").AsInteger		= LicFileVersion;
				wasRequest.getFieldByName("FileDate").AsDate					= LicFileDate;
				wasRequest.getFieldByName("LPVersion").AsString				= LPVersion;
				wasRequest.getFieldByName("Customername").AsString		= Customername;
				// OEMName carries two values: piece 1, split at the delimiter -+##.#, goes to
				// OEMname and piece 2 goes to Hostname.
				wasRequest.getFieldByName("OEMname").AsString					= SWUtil.getNthSubstrDelimitedBy(OEMName,"-+##.#",1);
				wasRequest.getFieldByName("Hostname").AsString				= SWUtil.getNthSubstrDelimitedBy(OEMName,"-+##.#",2);
				wasRequest.getFieldByName("RunNo").AsInteger					= RunNo;
				wasRequest.getFieldByName("ModuleID").AsString			  	= Modulename;
				wasRequest.getFieldByName("IPAddress").AsString				= ip;
				wasRequest.getFieldByName("RequestTime").AsDate				= DateTime.Now;
				wasRequest.getFieldByName("Requesttype").AsInteger		= Requesttype;
				wasRequest.getFieldByName("Result").AsInteger					= 3009;
				
				wasRequest.insertInstcodes(InstCodes);
				
				// The collection is stored first, then the request's own data; a failure in either
				// step, or any exception, makes the method return null instead of the request.
				if(!reqs.storeCollInDB(dbp))
				{
					log.Warn("WASRequest could not be stored.");
					protocol = null;
				}
				else if(!wasRequest.storeAllData(dbp))
				{
					log.Warn("WASRequest data could not be stored.");
					protocol = null;
				}
				else
				{
					protocol = wasRequest;
				}
			}
			catch(Exception exc)
			{
				log.Error("protocolRequest failed",exc);
				protocol = null;
			}

			return protocol;
		}

		/// <summary>
		/// Tries the types in list order and returns the first trimmed non-empty code, setting
		/// usedCopyProtection to its type; with no match it returns "" and -1. Example: InstCodes
		/// "A1;;C3" and types [2,3] give "C3" with usedCopyProtection 3. Items must be boxed ints
		/// or the cast throws.
		/// </summary>
		public string getValidInstcode(ArrayList alInstcodetypes,ref int usedCopyProtection)
		{
			string validInstcode = "";
			usedCopyProtection = -1;
			for(int i=0;i<alInstcodetypes.Count;i++)
			{
				int CpType = (int)alInstcodetypes[i];
				validInstcode = getInstcodeNo(CpType).Trim();
				if(!validInstcode.Equals(""))
				{
					usedCopyProtection = CpType;
					break;
				}
			}
			return validInstcode;
		}

		public string getInstcodeNo(int type)
		{
			string returncode = "";

			// type is 1-based: with "A1;;C3", type 1 gives "A1", type 2 gives "", and 0 or 4 fail
			// the range check and also give ""; the code is not trimmed here.
			string[] aCodes = InstCodes.Split(new char[] {';'});
			if(type-1<aCodes.Length && type-1>=0)
			{
				returncode = aCodes[type-1];
			}

			log.Debug("getInstcodeNo("+type+") returns '"+returncode+"'.");
			return returncode;
		}
	}
}
