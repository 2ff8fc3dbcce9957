using System;

namespace DraleLia
{
    /// <summary>
    /// Return codes of the web service calls (Returncode of LPResult, stored in tblWASRequest.Result).
    /// The codes follow the literals the code writes for the same conditions: 3006 empty project
    /// name, 3011 unknown project, 3014 access denied (LPRequest.checkRequest), 3008 a failed store,
    /// 3009 a failed read (DataWorker), 3010 no more tries (AddActivationRequest offers to raise
    /// MaxTries), 3998 other error, 3999 exception (LpWs); the others are the codes whose result
    /// text (LPWASDataManipulation) names the condition.
    /// </summary>
    public enum TASResult
    {
        AsOkay = 0,
        ArgInvalid = 3006,
        ArgUnknownRequesttype = 3007,
        AsDbInsert = 3008,
        ASReadActDb = 3009,
        ASMaxUsageReached = 3010,
        ASProjectNotFound = 3011,
        ASWrongIPOrNotFound = 3014,
        ASEntryNotFound = 3015,
        ASKeyOutdated = 3018,
        ASKeyLocked = 3020,
        ASKeyExpired = 3021,
        AsInitNotActive = 3030,
        ALGCallNotAllowed = 3040,
        CriticalError = 3998,
        AsDbSql = 3999
    }

    /// <summary>
    /// Request types (LPRequest.Requesttype, tblWASRequest.Requesttype).
    /// CallInitLicence sends 31, CallCheckModule 41, the key generator form and the manual
    /// activation 1 and 2; the others are the types whose text names the request.
    /// </summary>
    public class TRequestType
    {
        public const int LPRT_CheckKey = 1;
        public const int LPRT_ActivateModule = 2;
        public const int LPRT_CheckLicence = 4;
        public const int LPRT_DeactivateModule = 5;
        public const int LPRT_DeactivateLicence = 11;
        public const int LPRT_CheckAndGetLicenceInfo = 12;
        public const int LPRT_CheckAndDownloadModule = 22;
        public const int LPRT_InitLicence = 31;
        public const int LPRT_CheckModule = 41;
    }

    /// <summary>
    /// Result of WASActivation.checkKeyOk.
    /// </summary>
    public enum TKeyStatus
    {
        LPKS_Outdated = -5,
        LPKS_Expired = -4,
        LPKS_Unknown = -3,
        LPKS_Locked = -2,
        LPKS_TriesExceeded = -1,
        LPKS_CanUse = 0,
        LPKS_UsageInfinit = 1
    }

    /// <summary>
    /// Values of WebProject.CustomerInfoMapping (always = 0, first = 1, last = 2).
    /// </summary>
    public class TCustomerInfoType
    {
        public const int AT_PrimaryUser = 0;
        public const int AT_OtherUser = 2;
    }

    /// <summary>
    /// Installation code type; ChkLic sends the code derived from the system id in the first slot.
    /// </summary>
    public enum TInstCodeType
    {
        IC_MD5 = 0
    }

    /// <summary>
    /// tblWASActivation.Keytype: 1 activation key (empty ModuleID), 2 module, 3 licence
    /// (ModuleID 'Licence'), as ManualActivation writes them.
    /// </summary>
    public class TLicTableKeyType
    {
        public const int LTKT_ActivationKey = 1;
        public const int LTKT_Module = 2;
        public const int LTKT_Licence = 3;
        public const int LTKT_Init = 4;
    }

    /// <summary>
    /// LPAdvRequest.DownloadMode of UploadLic: create the activation when it is missing.
    /// </summary>
    public class TLicUploadCreateActivation
    {
        public const int UCA_Upload_and_Create = 1;
    }

    /// <summary>
    /// tblLicValueSet.Sourcetype (1 and 2 are the two types the licence view names).
    /// </summary>
    public enum TLicValueSetSourceType
    {
        LVSST_Web = 1,
        LVSST_Client = 2
    }

    /// <summary>
    /// LPAdvRequest.Actionmode; a secure call runs the key generator.
    /// </summary>
    public enum TRequestAction
    {
        LPAC_Secure = 1
    }

    /// <summary>
    /// Acknowledge type written to tblToAcknowledge; None writes no acknowledgement.
    /// </summary>
    public enum TWASAck
    {
        WACK_None = (int)BasicValues.ACKNOWLEDGETYPES.atNothing
    }

    /// <summary>
    /// tblHistory.Result of a request that counted a try.
    /// </summary>
    public enum TWASHistRequest
    {
        WASHIST_ActivateModule = 3,
        WASHIST_InitLicence = 4
    }

    /// <summary>
    /// tblHistory.Result after checkIncreaseAndSecureEntry.
    /// </summary>
    public enum TWASHistRequestResult
    {
        WASHR_Success = 1,
        WASHR_Invalid = 2
    }

    public class DraleLiaConstants
    {
        /// <summary>
        /// An abused activation still gets a normal answer when the answer refuses the key anyway.
        /// </summary>
        public static bool ignoreAbusiveForReturncode(int returncode)
        {
            switch (returncode)
            {
                case (int)TASResult.ASMaxUsageReached:
                case (int)TASResult.ASKeyLocked:
                case (int)TASResult.ASKeyExpired:
                case (int)TASResult.ASKeyOutdated:
                    return true;
                default:
                    return false;
            }
        }
    }
}
