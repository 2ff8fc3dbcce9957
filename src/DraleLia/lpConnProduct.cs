/*
 * Holds the settings of one product as a property bag. Each public property reads and writes one
 * private field, with no validation, conversion or logging. The class has no constructor, so until
 * set every String is null, every bool false, every int 0, and EndVerification is
 * DateTime.MinValue. lpConnConfig gathers instances of this type in a list.
 */
using System;
using System.Data.SqlClient;
using System.Data.Odbc;
using log4net;


namespace DraleLia
{
    public class lpConnProduct
    {
        //-----------------------------------------------------------------
        // Logging...
        //-----------------------------------------------------------------
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        //-----------------------------------------------------------------


        private String sProductID;
        /// <summary>
        /// Product identity and project file name; like every String field here they start as null,
        /// not empty.
        /// </summary>
        private String sProductName;
        private String sProjectFilename;
        /// <summary>
        /// Three independent bool flags; nothing in this class links them.
        /// </summary>
        private bool bLicenceFile;
        private bool bActivationKey;
        private bool bLicenceFileID;
        /// <summary>
        /// Stored as an int, so it can hold values other than 0 and 1; no range is enforced here.
        /// </summary>
        private int iCopyProtection;
        private bool bUseManufacturerFromOrder;
        /// <summary>
        /// The key-creation options from here on come in threes: a Create flag followed by its
        /// ForceOnline and LocalReuse variants. Each is stored separately, so setting a variant
        /// does not set the base flag.
        /// </summary>
        private bool bCreateCopyProtectionKey;
        private bool bCreateCopyUnprotectionKey;
        private bool bCreateTamperDetectionSwitchOffKey;
        private bool bCreateTamperDetectionSwitchOffKeyForceOnline;
        private bool bCreateTamperDetectionSwitchOffKeyLocalReuse;
        private bool bCreateTamperDetectionSwitchOnKey;
        private bool bCreateTamperDetectionSwitchOnKeyForceOnline;
        private bool bCreateTamperDetectionSwitchOnKeyLocalReuse;
        private bool bCreateLocalRunNumberResetKey;
        private bool bCreateLocalRunNumberResetKeyForceOnline;
        private bool bCreateLocalRunNumberResetKeyLocalReuse;
        private bool bCreateGlobalRunNumberResetKey;
        private bool bCreateGlobalRunNumberResetKeyForceOnline;
        private bool bCreateGlobalRunNumberResetKeyLocalReuse;
        /// <summary>
        /// A day count stored as given; zero and negative values are accepted.
        /// </summary>
        private int iNumberOfDaysForLocalReset;
        /// <summary>
        /// Like every int setting below, this is kept unchecked, so any range rules are applied
        /// outside this class.
        /// </summary>
        private int iKeyOutputStyle;
        /// <summary>
        /// Stored as given, with no check of the URL format.
        /// </summary>
        private String sWebServiceURL;
        /// <summary>
        /// The three ShowWA page settings are ints, not bools, and are stored separately.
        /// </summary>
        private int iShowWAStartPage;
        private int iShowWAProgressPage;
        private int iShowWAResultPage;
        private int iKeyTextLanguage;
        private int iSecurityLevel;
        private int iTamperDetectionMode;
        private int iTamperDetectionDays;
        private int iTamperDetectionGraceTimes;
        private int iLicenceVerification;
        /// <summary>
        /// Defaults to DateTime.MinValue, which callers cannot tell apart from a minimum set on
        /// purpose.
        /// </summary>
        private DateTime dtEndVerification;
        /// <summary>
        /// AllowChangeWASURL and AllowSetVal are ints as well.
        /// </summary>
        private int iAllowChangeWASURL;
        private int iAllowSetVal;
        /// <summary>
        /// TamperDetection is stored separately from TamperDetectionMode, Days and GraceTimes, so
        /// setting one leaves the others unchanged.
        /// </summary>
        private int iTamperDetection;
        /// <summary>
        /// A free-form tag string, null until set.
        /// </summary>
        private String sTagValue;
        /// <summary>
        /// The last plain int settings, stored as given.
        /// </summary>
        private int iConcurrentUserLevel;
        private int iCheckInterval;
        private int iDiffPct;

        /// <summary>
        /// Properties follow the fields one to one. A setter only assigns, so reading back returns
        /// exactly what was set, null included.
        /// </summary>
        public String ProductID  {
            get { return sProductID; }
            set { sProductID = value; }
        }

        public String ProductName  {
            get { return sProductName; }
            set { sProductName = value; }
        }

        public String ProjectFilename  {
            get { return sProjectFilename; }
            set { sProjectFilename = value; }
        }

        public bool LicenceFile  {
            get { return bLicenceFile; }
            set { bLicenceFile = value; }
        }

        public bool ActivationKey  {
            get { return bActivationKey; }
            set { bActivationKey = value; }
        }

        public bool LicenceFileID  {
            get { return bLicenceFileID; }
            set { bLicenceFileID = value; }
        }

        public int CopyProtection  {
            get { return iCopyProtection; }
            set { iCopyProtection = value; }
        }

        public bool UseManufacturerFromOrder  {
            get { return bUseManufacturerFromOrder; }
            set { bUseManufacturerFromOrder = value; }
        }

        public bool CreateCopyProtectionKey  {
            get { return bCreateCopyProtectionKey; }
            set { bCreateCopyProtectionKey = value; }
        }

        public bool CreateCopyUnprotectionKey  {
            get { return bCreateCopyUnprotectionKey; }
            set { bCreateCopyUnprotectionKey = value; }
        }

        public bool CreateTamperDetectionSwitchOffKey  {
            get { return bCreateTamperDetectionSwitchOffKey; }
            set { bCreateTamperDetectionSwitchOffKey = value; }
        }

        public bool CreateTamperDetectionSwitchOffKeyForceOnline  {
            get { return bCreateTamperDetectionSwitchOffKeyForceOnline; }
            set { bCreateTamperDetectionSwitchOffKeyForceOnline = value; }
        }

        public bool CreateTamperDetectionSwitchOffKeyLocalReuse  {
            get { return bCreateTamperDetectionSwitchOffKeyLocalReuse; }
            set { bCreateTamperDetectionSwitchOffKeyLocalReuse = value; }
        }

        public bool CreateTamperDetectionSwitchOnKey  {
            get { return bCreateTamperDetectionSwitchOnKey; }
            set { bCreateTamperDetectionSwitchOnKey = value; }
        }

        public bool CreateTamperDetectionSwitchOnKeyForceOnline  {
            get { return bCreateTamperDetectionSwitchOnKeyForceOnline; }
            set { bCreateTamperDetectionSwitchOnKeyForceOnline = value; }
        }

        public bool CreateTamperDetectionSwitchOnKeyLocalReuse  {
            get { return bCreateTamperDetectionSwitchOnKeyLocalReuse; }
            set { bCreateTamperDetectionSwitchOnKeyLocalReuse = value; }
        }

        public bool CreateLocalRunNumberResetKey  {
            get { return bCreateLocalRunNumberResetKey; }
            set { bCreateLocalRunNumberResetKey = value; }
        }

        public bool CreateLocalRunNumberResetKeyForceOnline  {
            get { return bCreateLocalRunNumberResetKeyForceOnline; }
            set { bCreateLocalRunNumberResetKeyForceOnline = value; }
        }

        public bool CreateLocalRunNumberResetKeyLocalReuse  {
            get { return bCreateLocalRunNumberResetKeyLocalReuse; }
            set { bCreateLocalRunNumberResetKeyLocalReuse = value; }
        }

        public bool CreateGlobalRunNumberResetKey  {
            get { return bCreateGlobalRunNumberResetKey; }
            set{ bCreateGlobalRunNumberResetKey = value;}
        }

        public bool CreateGlobalRunNumberResetKeyForceOnline  {
            get { return bCreateGlobalRunNumberResetKeyForceOnline; }
            set { bCreateGlobalRunNumberResetKeyForceOnline = value; }
        }

        public bool CreateGlobalRunNumberResetKeyLocalReuse  {
            get { return bCreateGlobalRunNumberResetKeyLocalReuse; }
            set { bCreateGlobalRunNumberResetKeyLocalReuse = value; }
        }

        public int NumberOfDaysForLocalReset  {
            get { return iNumberOfDaysForLocalReset; }
            set { iNumberOfDaysForLocalReset = value; }
        }

        public int KeyOutputStyle  {
            get { return iKeyOutputStyle; }
            set { iKeyOutputStyle = value; }
        }

        public String WebServiceURL  {
            get { return sWebServiceURL; }
            set { sWebServiceURL = value; }
        }

        public int ShowWAStartPage  {
            get { return iShowWAStartPage; }
            set { iShowWAStartPage = value; }
        }

        public int ShowWAProgressPage  {
            get { return iShowWAProgressPage; }
            set { iShowWAProgressPage = value; }
        }

        public int ShowWAResultPage  {
            get { return iShowWAResultPage; }
            set { iShowWAResultPage = value; }
        }

        public int KeyTextLanguage  {
            get { return iKeyTextLanguage; }
            set { iKeyTextLanguage = value; }
        }

        public int SecurityLevel  {
            get { return iSecurityLevel; }
            set { iSecurityLevel = value; }
        }

        public int TamperDetectionMode  {
            get { return iTamperDetectionMode; }
            set { iTamperDetectionMode = value; }
        }

        public int TamperDetectionDays  {
            get { return iTamperDetectionDays; }
            set { iTamperDetectionDays = value; }
        }

        public int TamperDetectionGraceTimes  {
            get { return iTamperDetectionGraceTimes; }
            set { iTamperDetectionGraceTimes = value; }
        }

        public int LicenceVerification  {
            get { return iLicenceVerification; }
            set { iLicenceVerification = value; }
        }

        /// <summary>
        /// DateTime is a value type, so the getter returns a copy, and changing that copy does not
        /// alter the stored value.
        /// </summary>
        public DateTime EndVerification  {
            get { return dtEndVerification; }
            set { dtEndVerification = value; }
        }

        public int AllowChangeWASURL  {
            get { return iAllowChangeWASURL; }
            set { iAllowChangeWASURL = value; }
        }

        public int AllowSetVal {
            get { return iAllowSetVal; }
            set { iAllowSetVal = value; }
        }

        public int TamperDetection  {
            get { return iTamperDetection; }
            set { iTamperDetection = value; }
        }

        public String TagValue  {
            get { return sTagValue; }
            set { sTagValue = value; }
        }

        public int ConcurrentUserLevel  {
            get { return iConcurrentUserLevel; }
            set { iConcurrentUserLevel = value; }
        }

        public int CheckInterval  {
            get { return iCheckInterval; }
            set { iCheckInterval = value; }
        }

        /// <summary>
        /// The last setting. A new setting needs both a field and a matching property in this
        /// class.
        /// </summary>
        public int DiffPct  {
            get { return iDiffPct; }
            set { iDiffPct = value; }
        }

    }
}
