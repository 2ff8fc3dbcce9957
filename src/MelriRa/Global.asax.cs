/*
 * Handles the web application's lifecycle events. Application_Start configures log4net, loads
 * language texts, detects a hosting installation and checks the database. It then reads the
 * license state through ALGWASWorker and the active shops into ASConfiguration, registers a
 * WSWorker in application state, clears old per-session user directories, and flags activations as
 * abused per project. Session_Start reloads the license state if it is still missing, and
 * Session_End deletes the session's user directory.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.IO;
using System.Reflection;
using BrimeVik;

using PelteLin.NET;
using MKLanguageCollection;
using DraleLia;
using MelriRa;


namespace MelriRa
{
	public class GlobalClass : System.Web.HttpApplication
	{
		#region Members
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created in Application_Start and also stored in application state under the key
        /// wsworker.
        /// </summary>
        public WSWorker wsworker;
		#endregion


		/// <summary>
		/// The first try block stops at its first failure: an exception, for example from the
		/// license check or the shop query, skips the remaining steps in it. The WSWorker creation
		/// and the later cleanup steps still run.
		/// </summary>
		void Application_Start(object sender, EventArgs e)
		{
            // Read configuration
            try
            {
                // Read log.config
                string sLogFile = SWUtil.getAppConfig("LogConfig", "log.config", true);
                System.IO.FileInfo fiLogFile = new System.IO.FileInfo(sLogFile);
                // Logging is configured first so that the messages from the following steps are
                // written with this configuration.
                log4net.Config.XmlConfigurator.Configure(fiLogFile);

                log.Debug("---------------------------------------");
                log.Debug("LicenceProtector WebService " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + " started...");
                // texts of the pages that answer without a login (ChkLic, SendCustomerInfo)
                LPWASLanguageCollection.ReadLanguageFile();



                // check for hosting file
                try
                {
                    FileInfo af = new FileInfo(SWUtil.getAppConfig("NotificationFile", ""));
                    // The installation counts as hosting when a marker file with this fixed name
                    // exists in the folder of the NotificationFile setting. Failures here are only
                    // logged and leave IsHosting unchanged.
                    if (File.Exists(SWUtil.fitPath(af.DirectoryName) + "j7892fhde2dz73zwdhx278zdhe28gd.hosting"))
                    {
                        ASConfiguration.IsHosting = true;
                        log.Debug("application is a hosting!");
                    }
                }
                catch (Exception ex)
                {
                    log.Debug("Unable to determine whether its a hosting or not on application start.");
                }

                // Auf Datenbankstruktur prüfen
                log.Debug("checking database...");
                // A failed database check is only logged; startup continues.
                if (false == DatabaseUpdater.CheckDatabase())
                {
                    log.Debug("...failed!");
                }


                // Lizenzinformation einlesen
                log.Debug("load licence information...");

                ASConfiguration.Server = Server;


                // Stores the license infos in ASConfiguration.ASLicenceInfos on success. On
                // failure the list is not replaced, and Session_Start retries while it is null.
                ALGWASWorker algWASWorker = new ALGWASWorker();
                if (algWASWorker.CheckAndReadWASLicense(false))
                {
                    log.Debug("...successfully!");
                }
                else
                {
                    log.Error("...failed!");
                }

                // read services
                SJDBProperty SJDB = new SJDBProperty("", ASConfiguration.ConnectionString);
                try
                {
                    SJDB.open("", "");
                    Shops myShops = new Shops();
                    // Only active shops are kept. If the read fails, ASConfiguration.Shops is left
                    // unchanged.
                    if (myShops.readCollFromDB(SJDB, "select * from tblShop where Active = 1") == true)
                    {
                        ASConfiguration.Shops = myShops;
                    }
                    else
                    {
                        log.Error("Unable to read shops from database!");
                    }
                }
                finally
                {
                    if (SJDB.Open == true)
                    {
                        SJDB.close();
                    }
                }
            }
            catch (Exception ex1)
            {
                log.Error("Error in Applikation.Start: ", ex1);
            }


            log.Debug("creating WSWorker...");
            wsworker = new WSWorker();
            // Add and the indexer both store the worker; the branch differs only in whether the
            // key already existed.
            if (Application["wsworker"] == null)
            {
                Application.Add("wsworker", wsworker);
            }
            else
            {
                Application["wsworker"] = wsworker;
            }

            // Userverzeichnisse löschen
            try
            {
                string sUserDirBase = Server.MapPath("pagecontent/UserDirectories/");
                DirectoryInfo di = new DirectoryInfo(sUserDirBase);
                DirectoryInfo[] diSub = di.GetDirectories();
                if (diSub.Length > 0)
                {
                    log.Debug("try to clear user directory...");
                    for (int i = 0; i < diSub.Length; i++)
                    {
                        // Compares year, month and day separately. A directory last accessed today
                        // is kept, while one last accessed on an earlier day of the current month
                        // has a smaller day and is deleted with its contents.
                        if (diSub[i].LastAccessTime.Year >= DateTime.Now.Year && diSub[i].LastAccessTime.Month >= DateTime.Now.Month && diSub[i].LastAccessTime.Day >= DateTime.Now.Day)
                            continue;
                        System.IO.Directory.Delete(diSub[i].FullName, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // ignore this error
            }


            try
            {
                log.Debug("Automatically set IsAbused...");
                SJDBProperty SJDB = null;
                try
                {
                    SJDB = new SJDBProperty("", ASConfiguration.ConnectionString);
                    SJDB.open("", "");

                    // Projects is read from ASConfiguration. An exception here, as in the loop, is
                    // logged by the outer catch.
                    foreach (WebProject p in ASConfiguration.Projects)
                    {
                        // A threshold of 0 or less turns off automatic abuse flagging for the
                        // project.
                        if (p.NoOfErrsToActivateAbuse > 0)
                        {
                            log.Debug("In Project " + p.ProjectID + " the automatic setting of abusive usage is set to every activation with at least " + p.NoOfErrsToActivateAbuse + " errors...");

                            // Flags the project's unflagged activations whose entry key has at
                            // least NoOfErrsToActivateAbuse requests with one of the listed error
                            // results. With a threshold of 3, a key with three such failed
                            // requests is flagged and one with two is not.
                            string sQuery = "UPDATE tblWASActivation set isAbused = 1 where isnull(isAbused, 0) = 0 and projectname = N'" + SqlText(p.ProjectID) + "'" +
                                            " and entrykey in " +
                                            "   (select thekey " +
                                            "    from tblwasrequest " +
                                            "    where isnull(result, 0) in (" + (int)ECheckResult.UnknownMacAddress + ", " + (int)ECheckResult.MacAddressNotFound + ", " + (int)ECheckResult.UnknownActivationData + ", " + (int)ECheckResult.ActivationDataNotFound +
                                                                               ", " + (int)ECheckResult.UnknownSystemKeyHash + ", " + (int)ECheckResult.SystemKeyHashNotFound + ", " + (int)ECheckResult.UnknownProject + ", " + (int)ECheckResult.ProjectMismatch +
                                                                               ", " + (int)ECheckResult.InvalidCheckLicenseModuleRequest + ")" +
                                            "    and thekey is not null " +
                                            "    and projectname = N'" + SqlText(p.ProjectID) + "'" +
                                            "    group by thekey " +
                                            "    having count(*) >= " + p.NoOfErrsToActivateAbuse + " " +
                                            "   )";
                            if (!SJDB.execQuery(sQuery))
                            {
                                log.Warn("For Project " + p.ProjectID + " the automatic setting of abusive usage failed!");
                            }
                        }
                        else
                        {
                            log.Debug("In Project " + p.ProjectID + " is the automatic setting of abusive usage not switched on");

                        }
                    }
                }
                finally
                {
                    // Closes whenever the object was created, even if open failed.
                    if (SJDB != null)
                    {
                        SJDB.close();
                    }
                }
            }
            catch (Exception ex1)
            {
                log.Error("The automatic setting of abusive usage failed!", ex1);
            }
		}

        /// <summary>
        /// Doubles single quotes for use inside N'...' literals. Convert.ToString turns null into
        /// an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }


		void Application_End(object sender, EventArgs e)
		{
			
		}

		void Application_Error(object sender, EventArgs e)
		{
			
		}

		void Session_Start(object sender, EventArgs e)
		{
            log.Debug("Session in LicenceProtector WebService " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + " started...");

            // Each session starts with an empty user directory entry.
            Session.Add("UserDirectory", "");

            // Retries the license check on each new session as long as no infos are stored, for
            // example when the check at startup failed.
            if (null == ASConfiguration.ASLicenceInfos)
            {
                // Lizenzinformation einlesen
                log.Debug("load licence information...");
                ALGWASWorker algWASWorker = new ALGWASWorker();
                if (algWASWorker.CheckAndReadWASLicense(false))
                {
                    log.Debug("...successfully!");
                }
                else
                {
                    log.Error("...failed!");
                }
            }
        }

		void Session_End(object sender, EventArgs e)
		{
			// Code that runs when a session ends.
			// Note: The Session_End event is raised only when the sessionstate mode
			// is set to InProc in the Web.config file. If session mode is set to StateServer
			// or SQLServer, the event is not raised.
            log.Debug("Session in LicenceProtector WebService ends...");

            try
            {
                // The session's user directory is named by its session id under
                // pagecontent/UserDirectories. Deletion errors are logged and not rethrown.
                string sDir = System.Web.HttpRuntime.AppDomainAppPath + "/pagecontent/UserDirectories/" + Session.SessionID + "/";
                if (Directory.Exists(sDir))
                {
                    Directory.Delete(sDir, true);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error in Session_End: ", ex);
            }
		}
       
	}


}
