/*
 * Extends LPRequest with further strings such as Hostname, Domain, Username and OS, and can log
 * one call as a new row in a WASRequest collection. protocolRequest copies inherited and own
 * properties into the row's named fields and stamps the caller IP and the current time. It then
 * writes the collection, then the row's extra data, and returns the row or null. Every string
 * property starts as an empty string and every integer as 0, except ActivationKeytype, which
 * starts at 2.
 */
using System;
using System.Reflection;

using PelteLin.NET;
using log4net;

namespace DraleLia
	{
	public class LPAdvRequest : LPRequest
		{
		private string sDomain = "";
		private string sHostname = "";
		private string sUsername = "";
		private string sOS = "";
		private string sLicData = "";
		private string sSpecial = "";
		private string sLVSName = "";
		private string sCode = "";
		private int iActivationKeytype = 2;
		private int iDownloadMode = 0;
		private string sReseller = "";
		private string sAppVersion = "";
		private int iActionmode = 0;
		private string sAdditional = "";
		private string sSystemID = "";

		private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public LPAdvRequest()
			{
			}

		public string Domain
		{
			get{ return sDomain; }
			set{ sDomain = value; }
		}
		public string Hostname
		{
			get{ return sHostname; }
			set{ sHostname = value; }
		}
		public string Username
		{
			get{ return sUsername; }
			set{ sUsername = value; }
		}
		public string OS
		{
			get{ return sOS; }
			set{ sOS = value; }
		}
		public string LicData
		{
			get{ return sLicData; }
			set{ sLicData = value; }
		}
		public string Special
		{
			get{ return sSpecial; }
			set{ sSpecial = value; }
		}
		public string LVSName
		{
			get{ return sLVSName; }
			set{ sLVSName = value; }
	    }
		public string Code
		{
			get{ return sCode; }
			set{ sCode = value; }
		}
		public int DownloadMode
		{
			get{ return iDownloadMode; }
			set{ iDownloadMode = value; }
		}
		public int ActivationKeytype
		{
			get{ return iActivationKeytype; }
			set{ iActivationKeytype = value; }
		}
		public int Actionmode
		{
			get{ return iActionmode; }
			set{ iActionmode = value; }
		}
		public string Reseller
		{
			get{ return sReseller; }
			set{ sReseller = value; }
		}
		public string AppVersion
		{
			get{ return sAppVersion; }
			set{ sAppVersion = value; }
		}
		public string Additional
		{
			get{ return sAdditional; }
			set{ sAdditional = value; }
		}
		public string SystemID
		{
			get{ return sSystemID; }
			set{ sSystemID = value; }
		}


		/// <summary>
		/// Returns the stored row, or null when either store step fails or any exception occurs.
		/// Once added, the row stays in reqs in all of these cases, because it is added before any
		/// field is set or anything is written.
		/// </summary>
		public WASRequest protocolRequest( SJDBProperty dbp, string ip, WASRequests reqs )
			{
			WASRequest rc = null;

			log.Debug( "called protocolRequest()..." );

			try
				{
				WASRequest one = new WASRequest();
				// The row is bound to reqs with initObject before Add, the same sequence
				// LPWASUser.AddProject uses.
				one.initObject( (PelteLinObjects) reqs );
				reqs.Add( one );

				one.getFieldByName("Projectname").AsString = Projectname;
				one.getFieldByName("LicenceID").AsString = LicFileID;
				one.getFieldByName("eMail").AsString = EMailAdr;
				one.getFieldByName("TheKey").AsString = EntryKey;
				one.getFieldByName("FileVersion").AsInteger = LicFileVersion;
				one.getFieldByName("FileDate").AsDate = LicFileDate;
				// LPVersion and CallerType are both cut from the same LPVersion property around a
				// ':' separator and trimmed; the third arguments are LPVersion itself and "LP".
				one.getFieldByName("LPVersion").AsString = SWUtil.getStrFrom( LPVersion, ":", LPVersion ).Trim();
				one.getFieldByName("CallerType").AsString = SWUtil.getStrUpTo( LPVersion, ":", "LP" ).Trim();
				one.getFieldByName("Customername").AsString = Customername;
				one.getFieldByName("RunNo").AsInteger = RunNo;
				one.getFieldByName("ModuleID").AsString = Modulename;
				one.getFieldByName("IPAddress").AsString = ip;
				one.getFieldByName("RequestTime").AsDate = DateTime.Now;
				one.getFieldByName("Requesttype").AsInteger = Requesttype;
				// Result is written as 3009 when the row is first stored; nothing in this method
				// changes it afterwards.
				one.getFieldByName("Result").AsInteger = 3009;
				one.getFieldByName("OEMname").AsString = OEMName;
				one.getFieldByName( "Hostname" ).AsString = Hostname;
				one.getFieldByName( "Domain" ).AsString = Domain;
				one.getFieldByName( "Username" ).AsString = Username;
				one.getFieldByName( "OS" ).AsString = OS;
				one.getFieldByName( "LVSName" ).AsString = LVSName;
				one.getFieldByName( "code" ).AsString = Code;
				one.getFieldByName( "DownloadMode" ).AsInteger = DownloadMode;
				one.getFieldByName( "Reseller" ).AsString = Reseller;
				one.getFieldByName( "AppVersion" ).AsString = AppVersion;
				one.getFieldByName( "Additional" ).AsString = Additional;
				one.getFieldByName( "SystemID" ).AsString = SystemID;

				one.getFieldByName( "Downloaded" ).AsBoolean = false;
				one.getFieldByName( "Uploaded" ).AsBoolean = false;

				// Install codes are attached after all scalar fields are set and before either
				// store call.
				one.insertInstcodes( InstCodes );

				// The collection is written first, and storeAllData on the row runs only when that
				// succeeds. A failure in either step is logged as a warning and yields null.
				if( ! reqs.storeCollInDB( dbp ) )
					{
					log.Warn( "WASRequest could not be stored." );
					rc = null;
					}
				else if( ! one.storeAllData( dbp ) )
					{
						log.Warn( "WASRequest data could not be stored." );
					rc = null;
					}
				else
					{
					rc = one;
					}
				}
			catch( Exception e )
				{
				// Any exception is logged and turned into a null result, so callers must check for
				// null.
				log.Error( "protocolRequest failed", e );
				rc = null;
				}
			return rc;
			}
		}
	}
