/*
 * Holds one licence value group as a database record together with its collection of
 * LicValueParts, and cascades work down to those parts. Reading selects the parts whose
 * idxLicValueGroup matches this group's ID and then lets each part read its own data. Storing
 * first sets that foreign key, saves the collection, and then lets each part store its data. The
 * add and fill methods forward to the collection, while the tag, delete and removeEmpties methods
 * visit every part and report whether all of them came back true.
 */
using System;
using System.Xml.Serialization;
using System.Reflection;
using PelteLin.NET;
using System.Collections;

namespace DraleLia
{
    #region class(es) LicValueGroup
    public class LicValueGroup : PelteLinObject
    {

        /// <summary>
        /// This is never null, because the constructor creates it and readLicValueParts replaces
        /// it, so the add, fill and tag methods work before any read.
        /// </summary>
        private LicValueParts licvalueparts;
        private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        public LicValueGroup()
        {
            InitBlock();
            licvalueparts = new LicValueParts();
        }

        private void InitBlock()
        {
        }


        public bool readAllData(SJDBProperty dbp)
        {
            bool result = true;

            log.Debug("called LicValueGroup.readAllData()...");

            // result starts true, so readLicValueParts always runs and decides the return value.
            if (result)
            {
                result = readLicValueParts(dbp);
            }
            log.Debug("LicValueGroup.readAllData leaving with " + result);
            return result;
        }


        public bool readLicValueParts(SJDBProperty dbp)
        {
            bool result = false;

            try
            {
                // A fresh collection replaces the parts already in memory, so parts added before a
                // read are dropped even when the read then fails.
                licvalueparts = new LicValueParts();
                if (licvalueparts.readCollFromDB(dbp, "select * from tblLicValuePart where idxLicValueGroup = " + IDString))
                {
                    result = true;
                    foreach (LicValuePart part in licvalueparts)
                    {
                        // The && short-circuits: if part 1 succeeds and part 2 fails, part 3 is
                        // never read and the result is false.
                        result = result && part.readAllData(dbp);
                    }
                }
                else
                    log.Error("Reading LicValueParts failed.");
            }
            catch (Exception e)
            {
                // An exception leaves result false.
                log.Error("LicValueGroup.readLicValueParts() failed.", e);
            }
            return result;
        }


        public bool storeAllData(SJDBProperty dbp)
        {
            log.Debug("called LicValueGroup.storeAllData()...");
            bool result = true;

            //ensure correct foreign keys
            licvalueparts.integrateToFamily("idxLicValueGroup", IDString);

            // Part rows are stored after integrateToFamily has set their idxLicValueGroup; if this
            // fails, no part's own data is stored.
            if (!licvalueparts.storeCollInDB(dbp))
            {
                log.Error("LicValueGroup.storeAllData: Saving of LicValueParts failed.");
                result = false;
            }
            else
            {
                foreach (LicValuePart part in licvalueparts)
                {
                    // As when reading, parts after the first failure are not stored.
                    result = result && part.storeAllData(dbp);
                }
            }
            return result;
        }



        #region licvaluegroup-methods
        /// <summary>
        /// These add methods forward unchanged to the collection, which decides how
        /// overwriteServerChanges is applied.
        /// </summary>
        public bool addLicenceData(int token, string value, bool overwriteServerChanges)
        {
            return licvalueparts.addLicenceData(token, value, overwriteServerChanges);
        }
        public bool addLicenceKey(string key, bool isVisible, bool overwriteServerChanges)
        {
            return licvalueparts.addLicenceKey(key, isVisible, overwriteServerChanges);
        }
        public bool addModuleData(int token, string value, bool overwriteServerChanges)
        {
            return licvalueparts.addModuleData(token, value, overwriteServerChanges);
        }
        public bool addModuleKey(string key, bool isVisible, bool overwriteServerChanges)
        {
            return licvalueparts.addModuleKey(key, isVisible, overwriteServerChanges);
        }
        public bool addModuleUser(string user, string usertype, bool isDeactivated, bool useIsDeactivated, string lastValidation, bool overwriteServerChanges)
        {
            return licvalueparts.addModuleUser(user, usertype, isDeactivated, useIsDeactivated, lastValidation, overwriteServerChanges);
        }
        public bool addConfigData(string configname, string configvalue, bool useValue, bool isVisible, bool useIsVisible, bool isSystem, bool useIsSystem, int tag, bool useTag, bool overwriteServerChanges)
        {
            return licvalueparts.addConfigData(configname, configvalue, useValue, isVisible, useIsVisible, isSystem, useIsSystem, tag, useTag, overwriteServerChanges);
        }
        #endregion

        public void tagAllLicValues()
        {
            foreach (LicValuePart licvaluepart in licvalueparts)
            {
                licvaluepart.tagAllLicValues();
            }
        }

        public bool deleteTaggedLicValues()
        {
            bool delwstatus = false;
            // Counts down once for each part that reports true, and every part is visited. With
            // three parts of which two report true, one remains and the result is false; with no
            // parts the result is true at once.
            int nrOfParts = licvalueparts.Count;
            foreach (LicValuePart licvaluepart in licvalueparts)
            {
                if (licvaluepart.deleteTaggedLicValues())
                    nrOfParts--;
            }
            if (nrOfParts == 0)
            {
                delwstatus = true;
            }
            return delwstatus;
        }


        public bool removeEmpties(SJDBProperty dbp)
        {
            bool delwstatus = false;
            // Uses the same count-down: the group deletes itself when every part reports empty, or
            // when it has no parts.
            int nrOfParts = licvalueparts.Count;
            try
            {
                foreach (LicValuePart licvaluepart in licvalueparts)
                {
                    if (licvaluepart.removeEmpties(dbp))
                        nrOfParts--;
                }
                if (nrOfParts == 0)
                {
                    deleteMe();
                    delwstatus = true;
                }
                // The collection is stored whether or not the group was deleted, so the parts'
                // removals are written either way.
                licvalueparts.storeCollInDB(dbp);
            }
            catch (Exception ex)
            {
                log.Error("Error removing empties", ex);
            }
            return delwstatus;
        }


        // for filling in ALG
        public void fillLicenceData(ArrayList al, int mode)
        {
            licvalueparts.fillLicenceData(al, mode);
        }

        public void fillLicenceKeysData(ArrayList al, int mode)
        {
            licvalueparts.fillLicenceKeysData(al, mode);
        }


        public void fillModuleData(ArrayList al, int mode)
        {
            // The module ID goes in as a "MID" pair ahead of the parts' data, and the same ID is
            // also passed to the parts.
            al.Add("MID");
            al.Add(getFieldByName("ModuleID").AsString);
            licvalueparts.fillModuleData(al, getFieldByName("ModuleID").AsString, mode);
        }

        public void fillConfigsData(ArrayList al, int mode)
        {
            licvalueparts.fillConfigsData(al, mode);
        }
    }
    #endregion
}
