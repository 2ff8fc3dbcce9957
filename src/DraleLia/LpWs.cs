/*
 * Exposes the service's operations as ASP.NET SOAP web methods, each forwarding to one shared
 * WSWorker kept in Application["wsworker"]. Several methods follow one pattern. They take an ID
 * from LPUtils.GetNewID to tag every log line and check the licence for control type 715 through
 * checkLicence. They then call the worker with the caller's IP address, mapping a licence failure
 * to return code 3090 and an exception to 3999. A result whose Ticket is "###ABUSED###" is
 * replaced by null, so the client gets an empty answer. The worker must be in application state
 * before any request arrives; only TestConfiguration checks for it.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Reflection;

using PelteLin.NET;
using log4net;

namespace DraleLia
	{
	[WebService(
		Namespace="http://www.licencevendor.example/",
		Description="LicenceProtector WebService",
		Name="LicenceProtector-ASP.Net-WebService" )]
	public class LpWs : WebService
		{
		private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// ASP.NET creates a service instance for each request, so this version line is logged on
		/// every call, not once at start-up.
		/// </summary>
		public LpWs()
			{
			log.Debug( "-------------------------------------- LP WAS " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + " started..." );
			}

		//
		// The webservice methods
		//
		[WebMethod]
		public LPResult ActivateModule(LPRequest request)
			{
			// ActivateModule answers with a plain LPResult: the worker returns an LPAdvResult,
			// which is converted with ToLPResult unless its ticket marks abuse.
			LPResult rc = null;
			string myID = LPUtils.GetNewID();

			try
				{
				log.Debug( LPUtils.outputID( myID ) + "ActivateModule called from " + Context.Request.UserHostAddress.ToString() + "..." );

				// A failed licence check for control type 715 yields code 3090 without calling the
				// worker.
				if( ! checkLicence(715) )
					{
					log.Error( LPUtils.outputID( myID ) + "ActivateModule fails due to an unsufficient licence." );

					rc = new LPResult();
					rc.Returncode = 3090;
					}
				else
					{
					LPAdvResult hlp = ((WSWorker)Application["wsworker"]).ActivateModule(request, Context.Request.UserHostAddress.ToString(), myID );

					if( hlp.Ticket == "###ABUSED###" )
						{
						// user is abusing us. don't fill us the answer

						rc = null;

						log.Warn( LPUtils.outputID( myID ) + " abuse protection. Killing answer." );
						}
					else
						{
						rc = hlp.ToLPResult();

						log.Debug( LPUtils.outputID( myID ) + "NewWebActivationState will be set to " + rc.NewWebActivationState );
						}
					}
				}
			catch( Exception e )
				{
				log.Error( LPUtils.outputID( myID ) + "ActivateModule fails.", e );

				// Any exception yields a fresh result with code 3999, so only the abuse path
				// returns null.
				rc = new LPResult();
				rc.Returncode = 3999;
				}
				
			// The null check keeps the abuse path from logging a return code.
			if( rc != null )
				{
				log.Debug( LPUtils.outputID( myID ) + "ActivateModule returns with code " + Convert.ToString( rc.Returncode ) );
				}

			return rc;
			}


		[WebMethod]
		public LPAdvResult CheckModule(LPAdvRequest request)
			{
			// CheckModule passes true as the third argument to AdvActivateModule and returns its
			// LPAdvResult unchanged, apart from the abuse check.
			LPAdvResult rc = null;
			string myID = LPUtils.GetNewID();

			try
				{
				log.Debug( LPUtils.outputID( myID ) + "CheckModule called from " + Context.Request.UserHostAddress.ToString() + "..." );

				if( ! checkLicence(715) )
					{
					log.Error( LPUtils.outputID( myID ) + "CheckModule fails due to an unsufficient licence." );

					rc = new LPAdvResult();
					rc.Returncode = 3090;
					}
				else
					rc = ((WSWorker)Application["wsworker"]).AdvActivateModule(request, Context.Request.UserHostAddress.ToString(), true, myID );

				if( rc.Ticket == "###ABUSED###" )
					{
					// user is abusing us. don't fill us the answer

					rc = null;
					log.Warn( LPUtils.outputID( myID ) + " abuse protection. Killing answer." );
					}
				}
			catch( Exception e )
				{
				log.Error( LPUtils.outputID( myID ) + "CheckModule fails.", e );

				rc = new LPAdvResult();
				rc.Returncode = 3999;
				}

			if( rc != null )
				{
				log.Debug( LPUtils.outputID( myID ) + "CheckModule returns with code " + Convert.ToString( rc.Returncode ) );
				}

			return rc;
			}


		[WebMethod]
		public LPAdvResult DeactivateModule(LPAdvRequest request)
			{
			// DeactivateModule makes the same AdvActivateModule call, with the same arguments, as
			// CheckModule.
			LPAdvResult rc = null;
			string myID = LPUtils.GetNewID();

			try
				{
				log.Debug( LPUtils.outputID( myID ) + "DeactivateModule called from " + Context.Request.UserHostAddress.ToString() + "..." );

				if( ! checkLicence(715) )
					{
					log.Error( LPUtils.outputID( myID ) + "DeactivateModule fails due to an unsufficient licence." );

					rc = new LPAdvResult();
					rc.Returncode = 3090;
					}
				else
					rc = ((WSWorker)Application["wsworker"]).AdvActivateModule(request, Context.Request.UserHostAddress.ToString(), true, myID );

				if( rc.Ticket == "###ABUSED###" )
					{
					// user is abusing us. don't fill us the answer

					rc = null;
					log.Warn( LPUtils.outputID( myID ) + " abuse protection. Killing answer." );
					}
				}
			catch( Exception e )
				{
				log.Error( LPUtils.outputID( myID ) + "DeactivateModule fails.", e );

				rc = new LPAdvResult();
				rc.Returncode = 3999;
				}

			if( rc != null )
				{
				log.Debug( LPUtils.outputID( myID ) + "DeactivateModule returns with code " + Convert.ToString( rc.Returncode ) );
				}

			return rc;
			}


		[WebMethod]
		public int UploadLic(LPAdvRequest request)
			{
			// UploadLic returns a bare integer code: 3090 on a failed licence check, 3999 on an
			// exception, otherwise the worker's code.
			int rc = 3999;
			string myID = LPUtils.GetNewID();

			try
				{
				log.Debug( LPUtils.outputID( myID ) + "UploadLic called from " + Context.Request.UserHostAddress.ToString() + "..." );

				if( ! checkLicence(715) )
					{
					log.Error( LPUtils.outputID( myID ) + "UploadLic fails due to an unsufficient licence." );

					rc = 3090;
					}
				else
					rc = ((WSWorker)Application["wsworker"]).UploadLic(request, Context.Request.UserHostAddress.ToString(), myID );
				}
			catch( Exception e )
				{
				log.Error( LPUtils.outputID( myID ) + "UploadLic fails.", e );

				rc = 3999;
				}

			log.Debug( LPUtils.outputID( myID ) + "UploadLic returns with code " + Convert.ToString( rc ) );
			return rc;
			}


		[WebMethod]
		public LPAdvResult DownloadLic(LPAdvRequest request, string reqID)
			{
			// DownloadLic logs with the reqID the client sends rather than a new ID. It starts
			// from a non-null result, so the catch block can set 3999 on it.
			LPAdvResult rc = new LPAdvResult();

			try
				{
				log.Debug( LPUtils.outputID( reqID ) + "DownloadLic called from " + Context.Request.UserHostAddress.ToString() + "..." );

				if( ! checkLicence(715) )
					{
					log.Error( LPUtils.outputID( reqID ) + "DownloadLic fails due to an unsufficient licence." );

					rc = new LPAdvResult();
					rc.Returncode = 3090;
					}
				else
					rc = ((WSWorker)Application["wsworker"]).DownloadLic(request, Context.Request.UserHostAddress.ToString(), reqID );

				if( rc.Ticket == "###ABUSED###" )
					{
					// user is abusing us. don't fill us the answer

					rc = null;
					log.Warn( LPUtils.outputID( reqID ) + " abuse protection. Killing answer." );
					}
				}
			catch( Exception e )
				{
				log.Error( LPUtils.outputID( reqID ) + "DownloadLic fails.", e );

				rc.Returncode = 3999;
				}

			if( rc != null )
				{
				log.Debug( LPUtils.outputID( reqID ) + "DownloadLic returns with code " + Convert.ToString( rc.Returncode ) );
				}

			return rc;
			}


		[WebMethod]
		public int Acknowledge(string ticket, int ackID, bool ok)
			{
			// Acknowledge, Refresh and Version have no try block, so a worker exception propagates
			// to the web service framework instead of becoming 3999.
			int rc = 3999;
			string myID = LPUtils.GetNewID();

			log.Debug( LPUtils.outputID( myID ) + "Acknowledge(" + ticket + ", " + ackID + ", " + Convert.ToString(ok) + ") called from " + Context.Request.UserHostAddress.ToString() + "..." );

			rc = ((WSWorker)Application["wsworker"]).Acknowledge(Context.Request.UserHostAddress.ToString(), ticket, ackID, ok, myID );

			log.Debug( LPUtils.outputID( myID ) + "Acknowledge returns with code " + Convert.ToString(rc) );
			return rc;
			}

		[WebMethod]
		public int Refresh(string ticket)
			{
			int rc = 3999;
			string myID = LPUtils.GetNewID();

			log.Debug( LPUtils.outputID( myID ) + "Refresh called from " + Context.Request.UserHostAddress.ToString() + "..." );

			rc = ((WSWorker)Application["wsworker"]).Refresh(myID);

			log.Debug( LPUtils.outputID( myID ) + "Refresh returns with code " + Convert.ToString(rc) );
			return rc;
			}

		[WebMethod]
		public string TestConfiguration(string project, string moduleID)
			{
			string rc = "No result";
		    string myID = LPUtils.GetNewID();

			log.Debug( LPUtils.outputID( myID ) + "TestConfiguration(" + project + ", " + moduleID + ") called from " + Context.Request.UserHostAddress.ToString() + "..." );

			// Returns diagnostic text rather than a code: a message when the worker is missing or
			// the licence check fails, otherwise the worker's answer.
			if( ( (WSWorker) Application["wsworker"] ) != null )
				{
				if( ! checkLicence(715) )
					{
					log.Error( LPUtils.outputID( myID ) + "###TestConfiguration fails due to an unsufficient licence." );

					rc = "checkLicence failed!";
					}
				else
					rc = ((WSWorker)Application["wsworker"]).TestConfiguration(project, moduleID, myID);
				}
			else
				rc = "no worker object";

			log.Debug( LPUtils.outputID( myID ) + "TestConfiguration returns with '" + rc + "'" );
            return( rc );
			}


		[WebMethod]
		public string Version(bool fullInfo)
			{
			string rc = "unknown";
			string myID = LPUtils.GetNewID();

			log.Debug( LPUtils.outputID( myID ) + "Version called from " + Context.Request.UserHostAddress.ToString() + "..." );

			// fullInfo goes straight to the worker, whose string becomes the whole reply.
			rc = ((WSWorker)Application["wsworker"]).Version( fullInfo, myID );

			log.Debug( LPUtils.outputID( myID ) + "Version returns with " + rc );
	        return rc;
			}

		[WebMethod]
		public int SendCustomerinfo(LPCustomerinfo cust)
			{
			// No licence check is made here; any worker exception becomes 3999.
			int rc = 3999;
			string myID = LPUtils.GetNewID();

			try
				{
				log.Debug( LPUtils.outputID( myID ) + "SendCustomerinfo called from " + Context.Request.UserHostAddress.ToString() + "..." );

				rc = ((WSWorker)Application["wsworker"]).SendCustomerinfo( cust, myID );
				}
			catch(Exception e)
				{
				log.Error( LPUtils.outputID( myID ) + "SendCustomerinfo fails.", e );

				rc = 3999;
				}

			log.Debug( LPUtils.outputID( myID ) + "SendCustomerinfo returns with code " + Convert.ToString( rc ) );
			return rc;
			}

		[WebMethod]
		public ALGCallResult ALGCall(string projectname, string order, string config)
			{
			ALGCallResult rc = null;
			string myID = LPUtils.GetNewID();

			try
				{
				log.Debug( LPUtils.outputID( myID ) + "ALGCall called from " + Context.Request.UserHostAddress.ToString() + "..." );

				// Uses the same 715 gate as the activation methods; a failure returns an
				// ALGCallResult with code 3090.
				if( ! checkLicence(715) )
					{
					log.Error( LPUtils.outputID( myID ) + "ALGCall fails due to an unsufficient licence." );

					rc = new ALGCallResult();
					rc.Returncode = 3090;
					}
				else
					rc = ((WSWorker)Application["wsworker"]).ALGCall( Context.Request.UserHostAddress.ToString(),
																	  projectname, order, config, myID );
				}
			catch( Exception e )
				{
				log.Error( LPUtils.outputID( myID ) + "ALGCall fails.", e );

				rc = new ALGCallResult();
				rc.Returncode = 3999;
				}

			log.Debug( LPUtils.outputID( myID ) + "ALGCall returns with code " + Convert.ToString( rc.Returncode ) );

			return rc;
			}

		[WebMethod]
		public string ASReq(string projectname, int ctype, string parms)
			{
			string rc = "";
			string myID = LPUtils.GetNewID();

			try
				{
				log.Debug( LPUtils.outputID( myID ) + "ASReq(" + projectname + "(" + ctype + ") called from " + Context.Request.UserHostAddress.ToString() + "..." );

				// Here the caller's ctype itself is checked instead of 715. A failed check and an
				// exception both return an empty string.
				if( ! checkLicence(ctype) )
					{
					log.Error( LPUtils.outputID( myID ) + "ASReq fails due to an unsufficient licence." );
					}
				else
					rc = ((WSWorker)Application["wsworker"]).ASReq( projectname,
																	ctype, parms,
																	Context.Request.UserHostAddress.ToString(), myID );
				}
			catch( Exception e )
				{
				log.Error( LPUtils.outputID( myID ) + "ASReq fails.", e );
				}

			return rc;
			}

		[WebMethod]
		public string ChkLic(string projectname, int ctype, string entrykey,
							 string sysid, string customer, string email,
							 string version)
			{
			string rc = "";
			string myID = LPUtils.GetNewID();

			try
				{
				log.Debug( LPUtils.outputID( myID ) + "ChkLic(prj=" + projectname + ", type=" + ctype + ", key=" + entrykey + ", id=" + sysid + ", cust=" + customer + " " + email + ", version=" + version + ") called from " + Context.Request.UserHostAddress.ToString() + "..." );

				// Only control type 83 is accepted; any other value returns an empty string
				// without calling the worker. Otherwise the worker also receives the caller's host
				// name.
				if( ctype != 83 )
					{
					log.Error( LPUtils.outputID( myID ) + "ChkLic fails due to an invalid control type." );
					}
				else
					rc = ((WSWorker)Application["wsworker"]).ChkLic( projectname,
																	ctype, entrykey,
																	sysid, customer, email,
																	version,
																	Context.Request.UserHostAddress.ToString(),
																	Context.Request.UserHostName,
																	myID );
				}
			catch( Exception e )
				{
				log.Error( LPUtils.outputID( myID ) + "ChkLic fails.", e );
				}

			return rc;
			}

		[WebMethod]
		public string Test(string teststring)
			{
			string rc = "";

			log.Debug( "Calling Test..." );

			// Builds an ASRPs list from the raw test string, logs it and reports the integer that
			// buildASRP returns.
			ASRPs l = new ASRPs();
			int x = l.buildASRP( teststring );
			l.logMe();

			rc = "Result: " + x;

			return rc;
			}

		[WebMethod]
		public string TestASReq(string projectname, string paramsclear, string projectPw, string systemid, string rpw)
			{
			string rc = "";
			string myID = LPUtils.GetNewID();

			log.Debug( "Calling TestASReq (" + myID + ")... topsecret in Pw7 is ..." );

			try
				{
				// Runs a full round trip for control type 101. The project password yields the
				// encoding key mk, and the parameters are framed with a validity time, encoded and
				// sent through the worker's ASReq. The encoded reply is decoded with rpw and only
				// logged.
				string mk = LPUtils.getMacPw3( projectPw );
				if( ! string.IsNullOrEmpty( mk ) )
					{
					DateTime now = DateTime.Now;
					// With Y the current year number, the two steps give now plus Y hours minus Y
					// minutes plus 5 minutes, so the stamp lies 59·Y + 5 minutes ahead of now.
					DateTime payloadtime = now.AddHours( DateTime.Now.Year );
					payloadtime = payloadtime.AddMinutes( -1 * DateTime.Now.Year + 5 );	// +5 min gueltigkeit

					// The stamp is formatted to the second, with the local UTC offset (zzz).
					string validatetime = string.Format( "{0:yyyy-MM-ddTHH:mm:sszzz}", payloadtime );

					// %SID% gets the system ID encoded with a key derived from the password and
					// the current time, while %ACK% gets the system ID in clear.
					string newsysid = LPUtils.codeStringForMac( systemid,
																LPUtils.getMacPw8( projectPw, now ) );

					paramsclear = paramsclear.Replace( "%SID%", newsysid );
					paramsclear = paramsclear.Replace( "%ACK%", systemid );

					// The validity stamp and the parameters are joined between fixed marker
					// strings, and the whole is then encoded with mk.
					string wxs = LPUtils.codeStringForMac( "bullshit##*#+" + validatetime + "#++#*#" + paramsclear,
														   mk );

					log.Debug( "Encoded Paramstring: '" + wxs + "'" );

					rc = ((WSWorker)Application["wsworker"]).ASReq( projectname,
																	101, wxs,
																	Context.Request.UserHostAddress.ToString(), myID );
					}
				else
					rc = "Error: Empty password!";

				// Die Antwort entschluesseln...
				string resultclear = LPUtils.decodeStringForMac( rc, rpw );
				// The decoded reply is cut at its marker strings into an encoded ticket part (hyt)
				// and the result text; the ticket key is rpw encoded with a fixed string.
				string dspl = SWUtil.getStrFrom( resultclear, "***##+", "" );
				string hyt = SWUtil.getStrUpTo( dspl, "**##**", "" );
				string result = SWUtil.getStrFrom( dspl, "**##**", "" );

				string ticketclear = LPUtils.decodeStringForMac( hyt,
																 LPUtils.codeStringForMac(
																	rpw,
																	"REPLACE_WITH_TICKET_KEY" ) );

				log.Debug( "=========> TestASReq" );
				log.Debug( "Ticket: " + ticketclear );
				log.Debug( result );
				}
			catch( Exception e )
				{
				log.Error( LPUtils.outputID( myID ) + "TestASReq fails.", e );

				// On failure the exception message becomes the reply; on success the still-encoded
				// worker reply is returned, not the decoded text.
				rc = e.Message;
				}

			return rc;
			}

		/// <summary>
		/// Asks the shared worker about the given control type. A missing worker ends in a
		/// NullReferenceException, which most callers' try blocks turn into 3999 or an empty reply.
		/// </summary>
		private bool checkLicence( int ctype )
			{
			return( ((WSWorker)Application["wsworker"]).checkLicenceForCType( ctype ) );
			}
		}
	}
