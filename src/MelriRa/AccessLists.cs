/*
 * Collection of access lists read from tblAccessList. Reading the collection also loads each
 * list's items, and assigning to a user is delegated to each list in turn. Lists can be looked up
 * by position or by name, and the name match ignores case.
 */
using System;
using System.Linq;
using System.Web;
using PelteLin.NET;

namespace MelriRa {
    /// <summary>
    /// The AccessLists object.
    /// </summary>
    public class AccessLists : PelteLinObjects {
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType); 

        /// <summary>
        /// Constructor.
        /// </summary>
        public AccessLists() : base(new AccessList().GetType()) {
            FieldDefs.Tablename = "tblAccessList";
            FieldDefs.add("idAccessList", PelteLinField.FieldType.typeDatenbankid, 4, false);
            FieldDefs.add("Name", PelteLinField.FieldType.typeString, 1, true, 40);
            FieldDefs.add("isBlacklist", PelteLinField.FieldType.typeBoolean, 1, true, 40);
            FieldDefs.add("Internal", PelteLinField.FieldType.typeBoolean, 1, true, 40);
            FieldDefs.add("Type", PelteLinField.FieldType.typeInteger, 1, true, 40);
            FieldDefs.add("Created", PelteLinField.FieldType.typeDate, 1, true);
            FieldDefs.add("CreatedBy", PelteLinField.FieldType.typeString, 1, true, 40);
            FieldDefs.add("Modified", PelteLinField.FieldType.typeDate, 1, true);
            FieldDefs.add("ModifiedBy", PelteLinField.FieldType.typeString, 1, true, 40);
        }

        /// <summary>
        /// Indexer.
        /// </summary>
        public new AccessList this[int idx] {
            get { return base[idx] as AccessList; }
            set { base[idx] = value; }
        }

        /// <summary>
        /// Indexer.
        /// </summary>
        public new AccessList this[string name] {
            get {
                // Linear search comparing names in lower case; the first match wins, and null is
                // returned when no list matches.
                foreach (AccessList obj in this) {
                    if (obj.getFieldByName("Name").AsString.ToLower() == name.ToLower()) {
                        return obj;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Read the objects from the database.
        /// </summary>
        public override bool readCollFromDB(SJDBProperty dbp, string sDoSQL) {

            // Items are loaded only after the base read succeeds, with one extra query per list;
            // the returned value reflects only the base read, not the item reads.
            bool ret = base.readCollFromDB(dbp, sDoSQL);
            if (ret) {
                foreach (AccessList accList in this) {
                    accList.ReadItems(dbp);
                }  
            }
            return ret;
        }

        /// <summary>
        /// Assigns all access lists to the user.
        /// </summary>
        /// <param name="dbp">Database connection</param>
        /// <param name="idUser">ID of usser to assign</param>
        public bool AssignToUser(SJDBProperty dbp, string idUser) {
            // Stops at the first list that fails to assign, leaving the lists assigned before it
            // in place; an empty collection returns true.
            bool ret = true;
            try {
                foreach (AccessList accList in this) {
                    ret = accList.AssignToUser(dbp, idUser);
                    if (!ret) {
                        break;
                    }
                }
            }
            catch (Exception e) {
                log.Error("AccessLists.AssigntoUser caused an excption:", e);
                ret = false;
            }
            return ret;
        }
    }
}
