namespace CardScanner
{
    /// <summary>
    /// Shell routes navigated to by name.
    /// </summary>
    public static class PageNames
    {
        public const string ScanNewQRCodePage = "//MainPage/ScanNewQRCodePage";
        public const string ScanNewQRCodeWithNativePage = "//MainPage/ScanNewQRCodeWithNativePage";
        public const string LoginOnPremisePage = nameof(CardScanner.LoginOnPremisePage);
    }
}
