using System;
using PelteLin.NET;

namespace MelriRa
{
    /// <summary>
    /// Checks at application start that the database has the structure this version of the server
    /// needs. The structure version is the highest VersionNo in tblVersion.
    /// </summary>
    public static class DatabaseUpdater
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The lowest structure version the code works with (the same value the web service's
        /// TestConfiguration demands).
        /// </summary>
        public const int RequiredVersion = 20500;

        /// <summary>
        /// Returns false when tblVersion is missing, empty or holds an older version, or when the
        /// database cannot be reached. Failures are only logged.
        /// </summary>
        public static bool CheckDatabase()
        {
            SJDBProperty dbp = null;
            try
            {
                dbp = new SJDBProperty("", ASConfiguration.ConnectionString);
                dbp.open("", "", true);
                int version = dbp.getInt("select max(VersionNo) as maxvers from tblVersion", "maxvers");
                if (version < RequiredVersion)
                {
                    log.Error("Database version " + version + " is older than the required version " + RequiredVersion + ".");
                    return false;
                }
                log.Debug("Database version " + version + " ok.");
                return true;
            }
            catch (Exception ex)
            {
                log.Error("DatabaseUpdater.CheckDatabase: the database structure could not be checked: ", ex);
                return false;
            }
            finally
            {
                if (dbp != null)
                {
                    dbp.close();
                }
            }
        }
    }
}
