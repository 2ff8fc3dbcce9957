namespace KeyGenDays
{
    /// <summary>
    /// Language text ids of the grid columns a user can show or hide (DisplayFields.aspx). The
    /// ids are stored in tblUser.DisplayFieldsWASActivation / DisplayFieldsWASRequest, and the
    /// texts are the column captions of DraleLiaFrontend's field lists.
    /// </summary>
    public enum TextID
    {
        IsLocked = 35,
        MaxTrials = 36,
        CustomerName = 38,
        Entrykey = 39,
        LicenceID = 44,
        EmailAddress = 45,
        ModuleIDModuleName = 46,
        IPAddress = 47,
        Keytype = 64,
        Requesttype = 68,
        Result = 69,
        Trials = 70,
        CheckLicenceDays = 71,
        Projectname = 85,
        ExternalGroup = 87,
        ExternalID = 88,
        Created = 89,
        FileVersion = 95,
        FileDate = 96,
        LPVersion = 97,
        OEMname = 98,
        RunNo = 99,
        RequestTime = 100,
        Country = 203,
        Reseller = 492,
        Version = 493,
        Callertype = 496
    }
}
