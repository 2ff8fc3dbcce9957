/*
 * Wraps the LicValues collection that belongs to one part record and forwards reads, stores,
 * additions and exports to it. readLicValues replaces the collection with the tblLicValue rows
 * whose idxLicValuePart equals this part's IDString. storeAllData first hands that id and column
 * to integrateToFamily and then saves the collection. The add methods pass their arguments
 * straight through. The tag and delete methods call tagIt on every value and later deleteIfTagged
 * on each one. The fill methods append to a list supplied by the caller, and several of them add
 * this part's PartID.
 */
using System;
using System.Collections;
using System.Diagnostics;
using PelteLin.NET;

namespace DraleLia
{
    public class LicValuePart : PelteLinObject
    {
        #region logging

        static log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        /// <summary>
        /// Never null: it is set in the constructor and only ever replaced by a new instance, in
        /// readLicValues.
        /// </summary>
        private LicValues licvalues;

        #region constructor

        public LicValuePart() : base ()
        {
            InitBlock();
            licvalues = new LicValues();
        }
        private void InitBlock()
        {
        }
        #endregion

        #region SJDB

        #region read

        /// <summary>
        /// retVal starts as true, so the guard always runs readLicValues; the result is that call's
        /// result.
        /// </summary>
        public bool readAllData(SJDBProperty dbp)
        {
            bool retVal = true;

            log.Debug("called LicValuePart.readAllData()...");

            if (retVal == true)
            {
                retVal = readLicValues(dbp);
            }
            log.Debug("LicValuePart.readAllData leaving with " + retVal);

            return retVal;
        }

        /// <summary>
        /// A fresh collection replaces the old one before the query runs, so after a failed read
        /// the previous values are gone. Exceptions are logged and reported as false.
        /// </summary>
        public bool readLicValues(SJDBProperty dbp)
        {
            bool retVal = false;

            try
            {
                licvalues = new LicValues();
                // The part's IDString is appended as the idxLicValuePart value in the query.
                if (licvalues.readCollFromDB(dbp,
                    "select * from tblLicValue where idxLicValuePart = " + IDString))
                {
                    retVal = true;
                }
                else
                {
                    log.Error("Reading LicValues failed.");
                }
            }
            catch (Exception ex)
            {
                log.Error("LicValuePart.readLicValues() failed.", ex);
            }
            return retVal;
        }

        #endregion

        #region store

        /// <summary>
        /// integrateToFamily gets the link column and this part's IDString before the store, so the
        /// values are saved tied to this part. This part's id must therefore already be set when
        /// this runs.
        /// </summary>
        public bool storeAllData(SJDBProperty dbp)
        {
            log.Debug("called LicValuePart.storeAllData()...");

            bool retVal = true;

            licvalues.integrateToFamily("idxLicValuePart", this.IDString);

            if (!licvalues.storeCollInDB(dbp))
            {
                log.Error("LicValuePart.storeAllData: Saving of LicValues failed.");
                retVal = false;
            }

            return retVal;
        }

        #endregion

        #endregion

        #region Setting and changing license values

        #region licence

        /// <summary>
        /// The licence methods, and the module methods below, return the LicValues result
        /// unchanged.
        /// </summary>
        public bool addLicenceData(int token, string value, bool overwriteServerChanges)
        {
            return licvalues.addLicenceData(
                    token,
                    value,
                    overwriteServerChanges
                    );
        }

        public bool addLicenceKey(string key, bool isVisible, bool overwriteServerChanges)
        {
            return licvalues.addLicenceKey(
                    key,
                    isVisible,
                    overwriteServerChanges
                    );
        }

        #endregion

        #region module

        public bool addModuleData(int token, string value, bool overwriteServerChanges)
        {
            return licvalues.addModuleData(
                    token,
                    value,
                    overwriteServerChanges
                    );
        }

        public bool addModuleKey(string key, bool isVisible, bool overwriteServerChanges)
        {
            return licvalues.addModuleKey(
                    key,
                    isVisible,
                    overwriteServerChanges
                    );
        }

        public bool addModuleUser(string user, string usertype, bool isDeactivated, bool useIsDeactivated, string lastValidation, bool overwriteServerChanges)
        {
            return licvalues.addModuleUser(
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
        /// Forwards to LicValues.addConfig with every argument in the same order.
        /// </summary>
        public bool addConfig(string configname, string configvalue, bool useValue, bool isVisible, bool useIsVisible, bool isSystem, bool useIsSystem, int tag, bool useTag, bool overwriteServerChanges)
        {
            return licvalues.addConfig(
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

        #region Deletion of licvalues (needed when the values are deleted in the target database)
        /// <summary>
        /// Marks every current value; deleteTaggedLicValues later acts on the marks.
        /// </summary>
        public void tagAllLicValues()
        {
            foreach (LicValue lic in licvalues)
            {
                lic.tagIt();
            }
        }

        /// <summary>
        /// count starts at the collection size and drops by one for each value whose deleteIfTagged
        /// returns true. The method returns true only when every value did so. For example, 3
        /// values with 2 deleted leave count at 1 and give false. An empty collection starts at 0
        /// and gives true.
        /// </summary>
        public bool deleteTaggedLicValues()
        {
            bool retVal = false;
            int count = licvalues.Count;

            foreach (LicValue lic in licvalues)
            {
                if (lic.deleteIfTagged())
                {
                    count--;
                }
            }

            if (count == 0)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// if every licvalue is empty, the licvaluepart is deleted.
        /// returns true, when the licvaluepart was deleted
        /// </summary>
        public bool removeEmpties(SJDBProperty dbp)
        {
            bool retVal = false;
            // Counts the same way as deleteTaggedLicValues, but on State Empty. An empty
            // collection also reaches 0, so it deletes the part.
            int count = licvalues.Count;

            foreach (LicValue lic in licvalues)
            {
                if (lic.State == eRecordState.Empty)
                {
                    count--;
                }
            }

            if (count == 0)
            {
                // deleteMe is called on the part itself; the values are not touched here.
                this.deleteMe();
                retVal = true;
            }

            return retVal;
        }

        #endregion
        #region Transfer of license values in arrays (for the fillers)

        public void fillLicenceData(ArrayList al, int mode)
        {
            licvalues.fillLicenceData(al, mode);
        }

        public void fillLicenceKeysData(ArrayList al, int mode)
        {
            // The key, module key, module user and config exports also receive this part's PartID
            // as an integer; the licence and module data exports do not.
            licvalues.fillLicenceKeyData(al, this.getFieldByName("PartID").AsInteger, mode);
        }

        public void fillModuleData(ArrayList al, string moduleid, int mode)
        {
            licvalues.fillModuleData(al, moduleid, mode);
        }

        public void fillModuleKeyData(ArrayList al, string moduleid, int mode)
        {
            licvalues.fillModuleKeyData(al, this.getFieldByName("PartID").AsInteger, moduleid, mode);
        }

        public void fillModuleUserData(ArrayList al, string moduleid, int mode)
        {
            licvalues.fillModuleUserData(al, this.getFieldByName("PartID").AsInteger, moduleid, mode);
        }

        public void fillConfigData(ArrayList al, int mode)
        {
            // A "CID" entry followed by the PartID as a string is added to the list before
            // fillConfigData appends the config values.
            al.Add("CID");
            al.Add(this.getFieldByName("PartID").AsString);

            licvalues.fillConfigData(al, this.getFieldByName("PartID").AsInteger, mode);

        }

        #endregion
    }
}
