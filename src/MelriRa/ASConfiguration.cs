using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Security.Principal;
using System.Data.SqlClient;
using PelteLin.NET;
using DraleLia;
using System.Security.Cryptography;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace MelriRa
{
    /// <summary>
    /// Class holding values of the LPWAS.config
    /// </summary>
    public static class ASConfiguration
    {
        /// <summary>
        /// Shared by every request in the application domain.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Stays empty until the first access to Projects, or again after RefreshProjects, and then
        /// ReadProjects fills it.
        /// </summary>
        private static DraleLia.WebProjects wpCol = new DraleLia.WebProjects();
        private static readonly object projectsLock = new object();

        /// <summary>
        /// List of LPWAS projects
        /// </summary>
        public static DraleLia.WebProjects Projects
        {
            get
            {
                // An empty collection is read again on every access. If the product files yield no
                // projects, each call repeats the file read and the database sync.
                lock (projectsLock)
                {
                    if (wpCol.Count == 0)
                    {
                        ReadProjects();
                    }
                    return wpCol;
                }
            }
        }

        /// <summary>
        /// Value of connection string &quot;AS3&quot; from LPWAS.config. Format:
        /// &quot;Uid=UID;Password=PASSWORD;Data Source=DATASOURCE;Catalog=LPWAS&quot;
        /// </summary>
        public static string ConnectionString
        {
            // If the "AS3" entry is missing, the indexer returns null and this throws
            // NullReferenceException.
            get { return ConfigurationManager.ConnectionStrings["AS3"].ConnectionString; }
        }

        /// <summary>
        /// path to the licprotectorws.config as absolute path or relative to the application path.
        /// To read it the method SWUtil.getAppConfig is used.
        /// </summary>
        public static string LicProtectorWSConfig
        {
            get { return SWUtil.getAppConfig("licprotectorwsconfig", "licprotectorws.config", true); }
        }

        /// <summary>
        /// True if the value of key &quot;MME&quot; from LPWAS.config is &quot;true&quot; or &quot;yes&quot;
        /// </summary>
        public static bool IsMME
        {
            get { return SWUtil.isStrYes(ConfigurationManager.AppSettings["MME"]); }
        }

        /// <summary>
        /// List of ASLicInfo that contains the licence data for the different APIs and their instcode types
        /// </summary>
        public static List<ASLicenceInfo> ASLicenceInfos { get; set; }

        /// <summary>
        /// true when the current assembly IS running in a hosting environment and is listening to a virtual directory (different root)
        /// </summary>
        public static bool IsHosting { get; set; }

        /// <summary>
        /// path to the root of the web application
        /// </summary>
        public static string ApplicationPath
        {
            // This is the base directory of the current application domain.
            get { return SWUtil.fitPath(Thread.GetDomain().BaseDirectory); }
        }

        /// <summary>
        /// loglevel as read from the LPWAS.config
        /// </summary>
        public static int LogLevel
        {
            get
            {
        	try
        	{
        	    // A missing setting converts to 0. A non-numeric setting throws FormatException,
        	    // which is caught and also gives 0.
        	    return Convert.ToInt32(ConfigurationManager.AppSettings["loglevel"], 10);
        	}
        	catch(Exception)
        	{
        	    return 0;
        	}
            }
        }

        /// <summary>
        /// path to the backup directory as read from the LPWAS.config. If this is not set
        /// the path to a directory called "DBBackup" in the parent directory of the app is taken.
        /// </summary>
        public static string BackupPath
        {
            get
            {
                if (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["BackupPath"]))
                {
                	return SWUtil.fitPath(ConfigurationManager.AppSettings["BackupPath"]);
                }
                // This is used only when BackupPath is missing or empty.
                return SWUtil.fitPath(new DirectoryInfo(ApplicationPath).Parent.FullName) + "DBBackup";
            }
        }

        /// <summary>
        /// URL to LPWAS email conofigurator as read from the LPWAS.config
        /// </summary>
        public static string EmailConfiguratorURL
        {
            get { return ConfigurationManager.AppSettings["EmailConfiguratorURL"]; }
        }

        /// <summary>
        /// Shop data as read ASConfiguration.readShopsFromConfig()
        /// </summary>
        public static Shops Shops { get; set; }

        /// <summary>
        /// number of instcodes as read from ALGMelriRa.config
        /// </summary>
        public static int NumberOfInstCodes
        {
            get
            {
                if (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["NumberOfInstCodes"]))
                {
                    // Only a missing or empty setting falls back to 14. A non-numeric value throws
                    // to the caller.
                    return Convert.ToInt32(ConfigurationManager.AppSettings["NumberOfInstCodes"]);  
                }
                else
                    return 14;
            }
        }

        /// <summary>
        /// URL to the web application help as read from the LPWAS.config
        /// </summary>
        public static string Help
        {
            get
            {
                String result = ConfigurationManager.AppSettings["Help"];
                // If no Help URL is configured, the default help depends on IsMME.
                if(String.IsNullOrEmpty(result))
                {
                    if(ASConfiguration.IsMME)
                    {
                        result = "http://docs.example/onlinehelp/lpmme/was/admin/4.0/help2000/index.html";
                    }
                    else
                    {
                        result = "http://docs.example/onlinehelp/lp/was/admin/4.0/help2000/index.html";
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Path to the ALGWAS Executable as read from the LPWAS.config
        /// </summary>
        public static string ALGWAS
        {
            get
            {
                // The fallback needs Server to be set first. While it is null, this throws
                // NullReferenceException.
                if (!String.IsNullOrEmpty(ConfigurationManager.AppSettings["ALGWAS"]))
                    return ConfigurationManager.AppSettings["ALGWAS"];
                else
                    return Server.MapPath("alg/ALGWAS.exe");
            }
        }

        /// <summary>
        /// True when the LPWAS.config sets the abuse protection to be always on.
        /// </summary>
        public static bool AbuseProtectionAlwaysOn
        {
            // A missing or empty setting means false.
            get { return !String.IsNullOrEmpty(ConfigurationManager.AppSettings["AbuseProtectionAlwaysOn"]) && SWUtil.isStrYes(ConfigurationManager.AppSettings["AbuseProtectionAlwaysOn"]); }    
        }

        /// <summary>
        /// True when LPWAS is not licenses for the web interface
        /// </summary>
        public static bool BasicLicense
        {
            get 
            {
                // Only the first two entries are checked, and if either of them is licensed this
                // is not a basic licence. A null list or one with fewer than two entries counts as
                // basic.
                if (ASLicenceInfos != null && ASLicenceInfos.Count >= 2)
                    return !ASLicenceInfos[0].Licensed && !ASLicenceInfos[1].Licensed;
                return true;
            }
        }

        /// <summary>
        /// This object is need by the ajax library to get context informations in a static environment
        /// </summary>
        public static HttpServerUtility Server { get; set; }

        /// <summary>
        /// reads the DRALELIA product files configured in the ALGMelriRa.config.
        /// </summary>
        private static void ReadProjects()
        {
        	int result = 0;
        	WebProject wp;
        	LPWASProjects LPWASprjs;
        	LPWASProject LPWASprj;
        	SJDBProperty dbw = null;

        	// The result code is kept for the warning below.
        	result = wpCol.readFromXML(LicProtectorWSConfig);
        	// Codes 3002 and 3005 are tolerated as long as at least one project was read. Any
        	// other nonzero code, or these codes with an empty collection, logs a warning.
        	if (result != 0
        	    && ((result != 3002 && result != 3005)
        	    || wpCol.Count == 0))
        	{
        		//only log when an error occured
        		log.Warn("Reading product files failed with: "+ DraleLiaFrontend.GetRequestResultString(result.ToString(), 0));
        	}
        	//this has to be read form the DB anyway to control the loops.
        	//else it would mean handling different projects in a number of function calls.
        	//or it means creating an object that holds the information and an ID field
        	LPWASprjs = new LPWASProjects();
        	try
        	{
        	    dbw = new SJDBProperty("", ConnectionString);
        	    dbw.open("", "");
        	    // A failed read is only logged. The sync loop below still runs against whatever
        	    // the collection holds.
        	    if (!LPWASprjs.readCollFromDB(dbw, "select * from tblProject"))
        	    {
        	        log.Error("Error while reading projects from db!");
        	    }
        	    for (int i = 0; i < wpCol.Count; i++)
        	    {
        	        wp = wpCol[i] as WebProject;
        	        // Projects are matched by ProjectID. Unknown ones are added and existing ones
        	        // get their name updated. Database rows with no matching product file are
        	        // never removed here.
        	        LPWASprj = LPWASprjs.GetByProjectId(wp.ProjectID);

        	        if (LPWASprj == null)
        	        {
        	            //object does not exist

        	            LPWASprj = new LPWASProject();
        	            LPWASprj.initObject(LPWASprjs);
        	            ((PelteLinObject)LPWASprj).getFieldByName("ProjectId").AsString = wp.ProjectID;
        	            ((PelteLinObject)LPWASprj).getFieldByName("Projectname").AsString = wp.ProjectDescription;

        	            LPWASprjs.Add(LPWASprj);
        	        }
        	        else
        	        {
        	            //LPWASprj does exist. check field value;
                            if (((PelteLinObject)LPWASprj).getFieldByName("Projectname").AsString != wp.ProjectDescription)
        	            {
        	                ((PelteLinObject)LPWASprj).getFieldByName("Projectname").AsString = wp.ProjectDescription;
        	            }
        	        }
        	    }
        	    //for update just call store because it updates only changed records.
        	    //except if DeveloperCode changes (not changeable and no update anyway)
        	    if (!LPWASprjs.storeCollInDB(dbw))
        	    {
        	        log.Error("Error while storing projects to db!");
        	    }
        	}
        	catch (Exception ex)
        	{
        	    log.Error("ASConfiguration.ReadProjects caused an exception: ", ex);
        	}
        	finally
        	{
        	    // The connection is closed only if it was opened, so a failed constructor or open
        	    // call does not throw again from finally.
        	    if (dbw != null && dbw.Open) dbw.close();
        	}
        }

        /// <summary>
        /// called after web server channel configuration has been changed
        /// </summary>
        public static void RefreshProjects()
        {
            // An empty collection makes the next Projects access read the product files again and
            // resync the database.
            lock (projectsLock)
            {
                wpCol = new WebProjects();
            }
        }


        /// <summary>
        /// The first entry whose Type matches (ordinal, case-sensitive) decides the result. No
        /// match or a null list means false.
        /// </summary>
        private static bool isTypeAllowed(string theType)
        {
            bool result=false;

            if (ASLicenceInfos != null)
            {
                foreach (ASLicenceInfo il in ASLicenceInfos)
                {
                    if (il.Type == theType)
                    {
                        result = il.Licensed;
                        break;
                    }
                }
            }
            return result;
        }

        #region configuration methods
        public static bool isMacAllowed()
        {
            return isTypeAllowed("mac");
        }

        public static bool isWinAllowed()
        {
            return isTypeAllowed("win");
        }


        #endregion
    }
}//eof namespace MelriRa
