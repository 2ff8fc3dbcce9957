using System;
using System.Linq;
using System.Web;
using PelteLin.NET;

namespace MelriRa {
    /// <summary>
    /// WAS Access list.
    /// </summary>
    public class AccessList : PelteLinObject {
        /// <summary>
        /// Values stored in the Type field.
        /// </summary>
        public const int Type_Other = 0;
        public const int Type_IPAddress = 1;
        public const int Type_Project = 2;

        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private AccessListItems accListItems;

        /// <summary>
        /// Access list items property.
        /// </summary>
        public AccessListItems AccessListItems {
            get { return accListItems; }
            set { accListItems = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AccessList() {
            // Created here so that ReadItems and storeInRecord have a collection even before any
            // read.
            accListItems = new AccessListItems();
        }

        /// <summary>
        /// Read the access list items from database.
        /// </summary>
        public bool ReadItems(SJDBProperty dbp) {
            // Any exception is logged and turned into false. The item read's own result is not
            // checked.
            try {
                accListItems.readCollFromDB(dbp, "select * from tblAccessListItem where idxAccessList = " + this.getFieldByName("idAccessList").AsString);
                return true;
            }
            catch (Exception e) {
                log.Error("AccessList.ReadItems for id " + this.getFieldByName("idAccessList").AsString + " caused an exception:", e);
                return false;
            }
        }

        /// <summary>
        /// Store access list and child items in database.
        /// </summary>
        /// <param name="dbp">Database connection</param>
        /// <returns>Success</returns>
        public override bool storeInRecord(SJDBProperty dbp) {
            // The list is stored first so its idAccessList is known, and the items then receive it
            // as idxAccessList. Items are not stored if the list store fails.
            bool ret = base.storeInRecord(dbp);
            if (ret) {
                accListItems.integrateToFamily("idxAccessList", this.getFieldByName("idAccessList").AsString);
                ret = accListItems.storeCollInDB(dbp);
            }
            return ret;
        }

        /// <summary>
        /// Assigns this list to a specific user.
        /// </summary>
        /// <param name="dbp">Database connection.</param>
        /// <param name="idUser">ID of user to assign to.</param>
        /// <returns>Success</returns>
        public bool AssignToUser(SJDBProperty dbp, string idUser) {

            long userId;
            // A non-numeric user id returns false without a query. The insert runs only when the
            // pair is missing, so repeated calls add no duplicate rows.
            if (!long.TryParse(idUser, out userId)) {
                return false;
            }

            string query = "if not exists (select * from tblUserAccessList where idxAccessList = " + this.getFieldByName("idAccessList").AsString + " and idxUser = " + userId + ") " + 
                " insert into tblUserAccessList (idxUser, idxAccessList) values (" + userId + ", " + this.getFieldByName("idAccessList").AsString + ")";

            return dbp.execQuery(query);
        }
    }
}
