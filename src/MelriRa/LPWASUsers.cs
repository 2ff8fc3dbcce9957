/*
 * Holds LPWASUser records mapped to tblUser and offers lookups by id, alias and username. It also
 * loads each user's projects and access lists in bulk. The constructor declares the table's
 * columns. The lookups scan the loaded records linearly and return the first match or null.
 * ReadDetailData runs the project read and then the access-list read, and each of those wraps its
 * loop in its own try, so errors are logged rather than thrown.
 */
using System;
using PelteLin.NET;

namespace MelriRa
{
    public class LPWASUsers : PelteLinObjects
    {

        #region logging

        static log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion


        #region Indexers

        /// <summary>
        /// Casts with as, so an element of another type yields null rather than an exception.
        /// </summary>
        public LPWASUser this[int index]
        {
            get { return base[index] as LPWASUser; }
            set { base[index] = value; }
        }

        #endregion

        #region Constructor

        public LPWASUsers()
            : base((new LPWASUser()).GetType())
        {
            // idUser is the identity key. Text columns give their maximum length as the last
            // argument, for example 50 for Username and 255 for eMail.
            FieldDefs.Tablename = "tblUser";
            FieldDefs.add("idUser", eFieldDataType.integer, eFieldType.identity, false);
            FieldDefs.add("Username", eFieldDataType.varchar, eFieldType.indb, true, 50);
            FieldDefs.add("Password", eFieldDataType.varchar, eFieldType.indb, true, 50);
            FieldDefs.add("FirstName", eFieldDataType.varchar, eFieldType.indb, true, 50);
            FieldDefs.add("LastName", eFieldDataType.varchar, eFieldType.indb, true, 50);
            FieldDefs.add("Alias", eFieldDataType.varchar, eFieldType.indb, true, 50);
            FieldDefs.add("eMail", eFieldDataType.varchar, eFieldType.indb, true, 255);
            FieldDefs.add("IsAdministrator", eFieldDataType.boolean, eFieldType.indb, true);
            FieldDefs.add("ViewAndModify", eFieldDataType.boolean, eFieldType.indb, true);
            FieldDefs.add("Tools", eFieldDataType.boolean, eFieldType.indb, true);
            FieldDefs.add("IsActive", eFieldDataType.boolean, eFieldType.indb, true);
            FieldDefs.add("ChangePassword", eFieldDataType.boolean, eFieldType.indb, true);
            FieldDefs.add("CreateKeys", eFieldDataType.boolean, eFieldType.indb, true);
            FieldDefs.add("Reports", eFieldDataType.boolean, eFieldType.indb, true);
            FieldDefs.add("Language", eFieldDataType.varchar, eFieldType.indb, true, 50);
            FieldDefs.add("LastLogin", eFieldDataType.date, eFieldType.indb, true);
            FieldDefs.add("DateFormat", eFieldDataType.varchar, eFieldType.indb, true, 40);
            FieldDefs.add("DisplayFieldsWASRequest", eFieldDataType.varchar, eFieldType.indb, true, 255);
            FieldDefs.add("DisplayFieldsWASActivation", eFieldDataType.varchar, eFieldType.indb, true, 255);
            FieldDefs.add("GridFontSize", eFieldDataType.varchar, eFieldType.indb, true, 40);
            FieldDefs.add("GridRowCount", eFieldDataType.integer, eFieldType.indb, true);
            FieldDefs.add("ReportGenTimeout", eFieldDataType.integer, eFieldType.indb, true);
            FieldDefs.add("DefaultProject", eFieldDataType.varchar, eFieldType.indb, true, 255);
            FieldDefs.add("AllProjects", eFieldDataType.boolean, eFieldType.indb, true);
            FieldDefs.add("ShowModulename", eFieldDataType.boolean, eFieldType.indb, true);
            FieldDefs.add("SessionTimeout", eFieldDataType.integer, eFieldType.indb, true);
            FieldDefs.add("Created", eFieldDataType.date, eFieldType.indb, true);
            FieldDefs.add("CreatedBy", eFieldDataType.varchar, eFieldType.indb, true, 40);
            FieldDefs.add("Modified", eFieldDataType.date, eFieldType.indb, true);
            FieldDefs.add("ModifiedBy", eFieldDataType.varchar, eFieldType.indb, true, 40);
            FieldDefs.add("Timezone", eFieldDataType.varchar, eFieldType.indb, true, 250);
            FieldDefs.add("TransactionPeriodInMonths", eFieldDataType.integer, eFieldType.indb, true);
        }

        #endregion

        #region public

        /// <summary>
        /// Exact, case-sensitive match on the string form of idUser.
        /// </summary>
        public LPWASUser GetByID(string id)
        {
            foreach (LPWASUser user in this)
            {
                if (user.getFieldByName("idUser").AsString == id) return user;
            }

            return null;
        }

        /// <summary>
        /// Exact match; two users with the same Alias give back only the first.
        /// </summary>
        public LPWASUser GetByAlias(string alias)
        {
            foreach (LPWASUser user in this)
            {
                if (user.getFieldByName("Alias").AsString == alias) return user;
            }

            return null;
        }

        /// <summary>
        /// Case-insensitive because both sides are lower-cased; username must not be null, since
        /// ToLower is called on it.
        /// </summary>
        public LPWASUser GetByUsername(string username)
        {
            foreach (LPWASUser user in this)
            {
                if (user.getFieldByName("Username").AsString.ToLower() == username.ToLower()) return user;
            }

            return null;
        }

        public void ReadDetailData(SJDBProperty dbp)
        {
            try
            {
                // Projects are read before access lists. Each inner method catches its own errors,
                // so a failure in the first does not stop the second.
                ReadUserProjects(dbp);
                ReadAccessLists(dbp);
            }
            catch (Exception ex)
            {
                log.Error("Users.ReadDetailData causes an exception: ", ex);
            }
        }

        public void ReadUserProjects(SJDBProperty dbp)
        {
            try
            {
                // An exception for one user ends the loop, so the users after it are not read.
                foreach (LPWASUser user in this)
                {
                    user.ReadUserProjects(dbp);
                }
            }
            catch (Exception ex)
            {
                log.Error("Users.ReadUserProjects causes an exception: ", ex);
            }
        }

        public void ReadAccessLists(SJDBProperty dbp)
        {
            try
            {
                // Same pattern as ReadUserProjects: a failure stops the remaining users and is
                // only logged.
                foreach (LPWASUser user in this)
                {
                    user.ReadAccessLists(dbp);
                }
            }
            catch (Exception ex)
            {
                log.Error("Users.ReadAccessLists causes an exception: ", ex);
            }
        }
        #endregion

    }

}
