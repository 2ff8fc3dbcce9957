namespace MelriRa
{
    /// <summary>
    /// Themes of the master page (ASMaster.Theme): 0 = reports, 1 = view and modify, 2 = tools.
    /// </summary>
    public enum MenuTheme
    {
        Green = 0,
        Violet = 2
    }

    /// <summary>
    /// Master page theme of the configuration pages (see MenuTheme).
    /// </summary>
    public static class Theme
    {
        public const int turquoise = 2;
    }

    /// <summary>
    /// Master page theme of the customer pages (see MenuTheme).
    /// </summary>
    public static class Theme_All
    {
        public const int white_orange = 2;
    }

    /// <summary>
    /// Result of the server's own licence check (ASLicenceInfo.Result): OK, or valid but about to
    /// expire by time or by value.
    /// </summary>
    public enum LicenseResultState
    {
        OK = 0,
        LeaveWarningTime = 1,
        LeaveToWarningValue = 2
    }
}
