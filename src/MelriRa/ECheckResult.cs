using System;

namespace MelriRa
{
    /// <summary>
    /// Failed results of licence check requests (tblWASRequest.Result); a key with enough of them
    /// is marked as abused at application start.
    /// </summary>
    public enum ECheckResult
    {
        UnknownMacAddress = 4001,
        MacAddressNotFound = 4002,
        UnknownActivationData = 4003,
        ActivationDataNotFound = 4004,
        UnknownSystemKeyHash = 4005,
        SystemKeyHashNotFound = 4006,
        UnknownProject = 4007,
        ProjectMismatch = 4008,
        InvalidCheckLicenseModuleRequest = 4009
    }
}
