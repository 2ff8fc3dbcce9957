using System;
using PelteLin.NET;

namespace DraleLia
{
    /// <summary>
    /// Constants of the acknowledge rollback, the history and the installation code types.
    /// </summary>
    public class LPConstants
    {
        // tblToAcknowledge.AckType, undone by ToAcknowledge.doRollback
        public const int ACKTYPE_REMOVEWAS = 1;
        public const int ACKTYPE_NEWHISTORY = 2;
        public const int ACKTYPE_UPDATEWAS = 3;
        public const int ACKTYPE_NEWWAS = 4;
        public const int ACKTYPE_TRYREMOVED = 5;
        public const int ACKTYPE_UNLOCKWAS = 6;
        public const int ACKTYPE_UPDSIGNATURE = 7;

        // tblHistory.Active
        public const int HISTORYACTIVE_ACTIVE = 1;
        public const int HISTORYACTIVE_NOACTIVATION = 2;

        // installation code types that are not local codes
        public const int INSTCODE_ISPROVIDER_APPWINSTALLER = 101;
        public const int INSTCODE_ISPROVIDER_OTHERREGDOWNLOAD = 102;
        public const int INSTCODE_ISPROVIDER_OTHEROFFLINE = 103;
        public const int INSTCODE_ISPROVIDER_TN = 104;
        public const int INSTCODE_ISPROVIDER_OTHERAPP = 105;
        public const int INSTCODE_ISPROVIDER_LICENSEPROJECT = 106;
        public const int INSTCODE_ISRESELLER_APPWINSTALLER = 111;
        public const int INSTCODE_ISRESELLER_OTHERREGDOWNLOAD = 112;
        public const int INSTCODE_ISRESELLER_OTHEROFFLINE = 113;
        public const int INSTCODE_ISRESELLER_TN = 114;
        public const int INSTCODE_ISRESELLER_OTHERAPP = 115;
        public const int INSTCODE_ISGROUPLICENSING_ADVANCED = 121;

        /// <summary>
        /// Licence data download mode (LicValueSet.getTransportData: 1 full, 2 incremental).
        /// </summary>
        public enum LICDOWNLOADEDPARTS
        {
            LDNone = 0
        }
    }

    /// <summary>
    /// Error codes of the key generator calls and the acknowledge rollback (the generator's own
    /// exit codes 1 to 13 are passed on as they are).
    /// </summary>
    public class EC
    {
        public const int EC_WASINTERFACE_ROLLBACK_FAILED = 3004;
        public const int EC_ALGESSENTIALFILENOTFOUND = 3050;
        public const int EC_ALG_XML_IMPORT_ORDER = 3052;
        public const int EC_ALG_XML_IMPORT_CONFIG = 3053;
        public const int EC_ALG_XML_LICFILE = 3054;
        public const int EC_ALG_NOLICFILE = 3055;
    }

    /// <summary>
    /// Return codes of DataWorker, given back as web service return codes.
    /// </summary>
    public class errorDictionary
    {
        public const int ERROR_LP_STD_SUCCESS = (int)TASResult.AsOkay;
        public const int ERROR_LP_STD_SERVERERROR = (int)TASResult.AsDbInsert;
        public const int ERROR_DRALELIA_NOMORETRIES = (int)TASResult.ASMaxUsageReached;
        public const int ERROR_DRALELIA_ISLOCKED = (int)TASResult.ASKeyLocked;
        public const int ERROR_DRALELIA_HASEXPIRED = (int)TASResult.ASKeyExpired;
        public const int ERROR_DRALELIA_VERSIONOUTDATED = (int)TASResult.ASKeyOutdated;
        public const int ERROR_LP_WASReq_UNKNOWN_ENTRYKEY = (int)TASResult.ASEntryNotFound;
        public const int ERROR_LP_WASReq_CANT_DEAKTIVATE = 3019;
    }

    /// <summary>
    /// Values of DataWorker's activation, history and acknowledge rows.
    /// </summary>
    public class BasicValues
    {
        /// <summary>
        /// tblToAcknowledge.AckType as the rollback reads it (LPConstants.ACKTYPE_*).
        /// </summary>
        public enum ACKNOWLEDGETYPES
        {
            atNothing = 0,
            atNewEntryKey = LPConstants.ACKTYPE_REMOVEWAS,
            atNewLicenceEntryKey = LPConstants.ACKTYPE_REMOVEWAS,
            atOldEntryKey = LPConstants.ACKTYPE_NEWWAS,
            atNewLicenceCheck = LPConstants.ACKTYPE_NEWWAS,
            atOldEntryKeyNoLicenceRequest = LPConstants.ACKTYPE_NEWHISTORY,
            atDeactivate = LPConstants.ACKTYPE_UPDATEWAS,
            atFrozenLicence = LPConstants.ACKTYPE_UNLOCKWAS
        }

        /// <summary>
        /// tblHistory.Active
        /// </summary>
        public enum ACTIVENESS
        {
            acHistClosed = 0,
            acOK = LPConstants.HISTORYACTIVE_ACTIVE,
            acErronous = LPConstants.HISTORYACTIVE_NOACTIVATION
        }

        /// <summary>
        /// tblHistory.Result
        /// </summary>
        public enum REASONS_FOR_REQUEST
        {
            rrCheck = 11,
            rrCheckKey = 12,
            rrCheckKeyFrozen = 13,
            rrCheckKeyButNoIncTry = 14,
            rrDeactivate = 15,
            rrDeactivated = 16,
            rrReadKey = 17
        }

        /// <summary>
        /// tblWASActivation.Keytype
        /// </summary>
        public enum KEYTYPES
        {
            ktModul = TLicTableKeyType.LTKT_Module,
            ktLicence = TLicTableKeyType.LTKT_Licence
        }

        public enum ERRORS
        {
            ERROR_DRALELIA_ISLOCKED = errorDictionary.ERROR_DRALELIA_ISLOCKED,
            ERROR_DRALELIA_HASEXPIRED = errorDictionary.ERROR_DRALELIA_HASEXPIRED,
            ERROR_DRALELIA_VERSIONOUTDATED = errorDictionary.ERROR_DRALELIA_VERSIONOUTDATED
        }

        /// <summary>
        /// Command of DataWorker.invalidateTry; the callers pass the request type.
        /// </summary>
        public enum LPSERVERTYPES
        {
            LP_UPDATE = TRequestType.LPRT_InitLicence,
            LP_CHECK = TRequestType.LPRT_CheckModule,
            LP_CHECK_LICENCE = TRequestType.LPRT_CheckLicence,
            LP_DEACTIVATE = TRequestType.LPRT_DeactivateModule,
            LP_READ_KEYS = TRequestType.LPRT_ActivateModule
        }
    }

    /// <summary>
    /// PelteLinObject.State values DataWorker compares; a changed unmodified row is written as
    /// an update.
    /// </summary>
    public class DBSaveState
    {
        public const int stUnchanged = PelteLinConstants.OS_NORM;
        public const int stModified = PelteLinConstants.OS_NORM;
    }

    /// <summary>
    /// State of a licence value; a value deleted from the database counts as empty.
    /// </summary>
    public class eRecordState
    {
        public const int Empty = PelteLinConstants.OS_DELETED;
    }

    /// <summary>
    /// tblLicValueGroup.Grouptype (the licence views read 0 licence, 1 modules, 2 configs).
    /// </summary>
    public enum eGrouptype
    {
        licence = 0,
        module = 1,
        config = 2
    }

    /// <summary>
    /// Tokens of the licence data part (LicValues.getValue).
    /// </summary>
    public enum LicParameters
    {
        COPYPROTECTION = 1,
        INSTCODE = 2,
        MANUFACTURERNAME = 3,
        CUSTOMERNAME = 4,
        LICENSEFILEVERSION = 5,
        LICENSEFILEID = 6,
        INTERNALFLAGLICENSEFILE = 7,
        LICENSETYPE = 8,
        ACTIVATIONSERVERURL = 9,
        MODEOFLICCONTROL = 10,
        NEXTLICENSECONTROL = 11,
        SECURITYLEVEL = 12,
        MODEOFMANIPULATIONRECOGNITION = 13,
        LICENSECONTROLENDS = 14,
        ENABLEMANIPULATIONRECOGNITION = 15,
        ALLOWSETVALADDRESS = 16,
        ALLOWLOCATIONURLSCHANGINGS = 17,
        CONCURRENTUSERSTEP = 18,
        CHECKINTERVALL = 19,
        TOLERANCEPERCENTAGE = 20,
        RESELLERNAME = 21,
        PROJECTVERSION = 22,
        CREATIONDATE = 23,
        MODULEID = 24
    }
}
