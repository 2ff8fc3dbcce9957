using System;

namespace BrimeVik.DraleLia.MK
{
    /// <summary>
    /// Result of the licence data upload and download (LicUploader); SUCCESS is 0 like the web
    /// service's AsOkay, since UploadLic returns both kinds of code.
    /// </summary>
    public enum FEStatus
    {
        SUCCESS = 0,
        ERROR_FATAL = 1,
        ERROR_PASSIVATION_DB_READ = 2,
        ERROR_ACT_DB_WRITE = 3,
        ERROR_VALIDATE_CODE_FAILED = 4,
        WARN_NO_LIC_INFO_AVAILABLE = 5
    }

    /// <summary>
    /// Source of a licence value set (tblLicValueSet.Sourcetype).
    /// </summary>
    public enum SourceType
    {
        srcTrsCRM = 3
    }

    /// <summary>
    /// Mode of LicValueSet.getTransportData.
    /// </summary>
    public enum TransportType
    {
        trpFull = 1,
        trpIncremental = 2
    }
}
