/*
 * Holds the LicValueGroup records of one licence value set and sends each added or exported value
 * to the group of the matching kind. The records map to tblLicValueGroup through the field
 * definitions set in the constructor. Three private lookups find a group by its Grouptype, and
 * module groups also by ModuleID. The add methods call these lookups with provide set to true, so
 * a missing group is created and appended first. The fill methods pass false and do nothing when
 * no group exists. Each lookup returns the first match, so a later duplicate group is never
 * reached by the add methods or by the single-group fill methods.
 */
using System;
using PelteLin.NET;

namespace DraleLia
{
    /// <summary>
    /// The base constructor receives the LicValueGroup type, taken from a throwaway instance.
    /// </summary>
    public class LicValueGroups : PelteLinObjects
    {

        #region logging

        /// <summary>
        /// One logger per class, named after the declaring type found by reflection and shared by
        /// all instances.
        /// </summary>
        static log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Constructor

        public LicValueGroups()
            : base((new LicValueGroup()).GetType())
        {
            InitBlock();
            // The IsDebugEnabled check skips the debug call when debug logging is off.
            if (log.IsDebugEnabled)
            {
                log.Debug("LicValueGroups is instantiated");
            }

            // idLicValueGroup is the identity key and idxLicValueSet links a group to its parent
            // set. Grouptype holds an eGrouptype value. Within this class only getModuleGroup
            // writes ModuleID (up to 50 characters).
            FieldDefs.Tablename = "tblLicValueGroup";
            FieldDefs.add("idLicValueGroup", eFieldDataType.integer, eFieldType.identity, false);
            FieldDefs.add("idxLicValueSet", eFieldDataType.integer, eFieldType.indb, true);
            FieldDefs.add("Grouptype", eFieldDataType.integer, eFieldType.indb, false);
            FieldDefs.add("ModuleID", eFieldDataType.varchar, eFieldType.indb, true, 50);
            FieldDefs.add("Created", eFieldDataType.datetime, eFieldType.indb, true);
            FieldDefs.add("CreatedBy", eFieldDataType.varchar, eFieldType.indb, true, 40);
            FieldDefs.add("Modified", eFieldDataType.datetime, eFieldType.indb, true);
            FieldDefs.add("ModifiedBy", eFieldDataType.varchar, eFieldType.indb, true, 40);
        }
        private void InitBlock()
        {
        }
        #endregion

        #region Getting specialized LicValues from the collection

        /// <summary>
        /// Scans linearly for the first group whose Grouptype equals eGrouptype.licence. With no
        /// match, provide true creates the group and provide false returns null.
        /// </summary>
        private LicValueGroup getLicenceGroup(bool provide)
        {
            LicValueGroup retVal = null;

            foreach (LicValueGroup g in this)
            {
                if (g.getFieldByName("Grouptype").AsInteger == Convert.ToInt32(eGrouptype.licence))
                {
                    retVal = g;
                    break;
                }
            }

            if (retVal == null)
            {
                if (provide)
                {
                    retVal = new LicValueGroup();
                    // The new group is initialised against this collection and added before its
                    // Grouptype is set. A later lookup still finds it, because the scan reads
                    // Grouptype each time it runs.
                    retVal.initObject(this);
                    this.Add(retVal);
                    retVal.getFieldByName("Grouptype").AsInteger = Convert.ToInt32(eGrouptype.licence);
                }
            }

            return retVal;
        }

        /// <summary>
        /// A match needs both the module Grouptype and a ModuleID equal by ordinal, case-sensitive
        /// Equals, so "ModA" and "moda" get separate groups. Equals with a null moduleID returns
        /// false, so such a call never finds an existing group and, with provide set, adds a new
        /// one on every call.
        /// </summary>
        private LicValueGroup getModuleGroup(string moduleID, bool provide)
        {
            LicValueGroup retVal = null;

            foreach (LicValueGroup g in this)
            {
                if (g.getFieldByName("Grouptype").AsInteger == Convert.ToInt32(eGrouptype.module) &&
                    g.getFieldByName("ModuleID").AsString.Equals(moduleID))
                {
                    retVal = g;
                    break;
                }
            }

            if (retVal == null)
            {
                if (provide)
                {
                    retVal = new LicValueGroup();
                    retVal.initObject(this);
                    this.Add(retVal);
                    retVal.getFieldByName("Grouptype").AsInteger = Convert.ToInt32(eGrouptype.module);
                    // ModuleID is written together with Grouptype so that the next getModuleGroup
                    // call with the same id finds this group.
                    retVal.getFieldByName("ModuleID").AsString = moduleID;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Same pattern as getLicenceGroup, keyed on eGrouptype.config.
        /// </summary>
        private LicValueGroup getConfigGroup(bool provide)
        {
            LicValueGroup retVal = null;

            foreach (LicValueGroup g in this)
            {
                if (g.getFieldByName("Grouptype").AsInteger == Convert.ToInt32(eGrouptype.config))
                {
                    retVal = g;
                    break;
                }
            }

            if (retVal == null)
            {
                if (provide)
                {
                    retVal = new LicValueGroup();
                    retVal.initObject(this);
                    this.Add(retVal);
                    retVal.getFieldByName("Grouptype").AsInteger = Convert.ToInt32(eGrouptype.config);
                }
            }

            return retVal;
        }

        #endregion

        #region add single license values

        #region license

        /// <summary>
        /// Creates the licence group on first use, then passes the call on and returns the group's
        /// result unchanged.
        /// </summary>
        public bool addLicenceData(int token, string value, bool overwriteServerChanges)
        {
            LicValueGroup licValueGroup = this.getLicenceGroup(true);

            return licValueGroup.addLicenceData(
                token,
                value,
                overwriteServerChanges
            );
        }

        public bool addLicenceKey(string key, bool isVisible, bool overwriteServerChanges)
        {
            LicValueGroup licValueGroup = this.getLicenceGroup(true);

            return licValueGroup.addLicenceKey(
                key,
                isVisible,
                overwriteServerChanges
            );
        }

        #endregion

        #region module

        /// <summary>
        /// Each distinct moduleID gets its own group; token and value are stored in that group
        /// only.
        /// </summary>
        public bool addModuleData(string moduleID, int token, string value, bool overwriteServerChanges)
        {
            LicValueGroup licValueGroup = this.getModuleGroup(moduleID, true);

            return licValueGroup.addModuleData(
                token,
                value,
                overwriteServerChanges
            );
        }

        /// <summary>
        /// The key goes to the group of moduleID, which is created here if it does not exist yet.
        /// </summary>
        public bool addModuleKey(string moduleID, string key, bool isVisible, bool overwriteServerChanges)
        {
            LicValueGroup licValueGroup = this.getModuleGroup(moduleID, true);

            return licValueGroup.addModuleKey(
                key,
                isVisible,
                overwriteServerChanges
            );
        }

        /// <summary>
        /// All user arguments except moduleID pass through unchanged to the module's group.
        /// </summary>
        public bool addModuleUser(string moduleID, string user, string usertype, bool isDeactivated, bool useIsDeactivated, string lastValidation, bool overwriteServerChanges)
        {
            LicValueGroup licValueGroup = this.getModuleGroup(moduleID, true);

            return licValueGroup.addModuleUser(
                user,
                usertype,
                isDeactivated,
                useIsDeactivated,
                lastValidation,
                overwriteServerChanges
            );
        }

        #endregion

        #region configs

        /// <summary>
        /// All ten arguments reach the single config group unchanged; only the method is resolved
        /// here.
        /// </summary>
        public bool addConfigData(string configname, string configvalue, bool useValue, bool isVisible, bool useIsVisible, bool isSystem, bool useIsSystem, int tag, bool useTag, bool overwriteServerChanges)
        {
            LicValueGroup licValueGroup = this.getConfigGroup(true);

            return licValueGroup.addConfigData(
                configname,
                configvalue,
                useValue,
                isVisible,
                useIsVisible,
                isSystem,
                useIsSystem,
                tag,
                useTag,
                overwriteServerChanges
            );
        }
        #endregion

        #endregion

        #region Transfer of data in output-arrays (for the filler objects).
        /// <summary>
        /// The fill methods pass provide false, so exporting never creates an empty group; with no
        /// licence group the list is left as it is.
        /// </summary>
        public void fillLicenceData(System.Collections.ArrayList al, int mode)
        {
            LicValueGroup licValueGroup = this.getLicenceGroup(false);

            if (licValueGroup != null)
            {
                licValueGroup.fillLicenceData(al, mode);
            }
        }

        public void fillLicenceKeysData(System.Collections.ArrayList al, int mode)
        {
            LicValueGroup licValueGroup = this.getLicenceGroup(false);

            if (licValueGroup != null)
            {
                licValueGroup.fillLicenceKeysData(al, mode);
            }
        }

        /// <summary>
        /// Unlike the other fill methods, this one walks every module group and appends each
        /// group's data in collection order, with no ModuleID filter.
        /// </summary>
        public void fillModulesData(System.Collections.ArrayList al, int mode)
        {
            foreach (LicValueGroup g in this)
            {
                if (g.getFieldByName("Grouptype").AsInteger == Convert.ToInt32(eGrouptype.module))
                {
                    g.fillModuleData(al, mode);
                }
            }
        }

        /// <summary>
        /// Does nothing when no config group exists.
        /// </summary>
        public void fillConfigsData(System.Collections.ArrayList al, int mode)
        {
            LicValueGroup licValueGroup = this.getConfigGroup(false);

            if (licValueGroup != null)
            {
                licValueGroup.fillConfigsData(al, mode);
            }
        }
        #endregion
    }
}
