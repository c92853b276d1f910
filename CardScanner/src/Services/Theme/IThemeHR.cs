/*
 * Sets the status bar colour for a given MAUI page.
 */
namespace CardScanner.Services.Theme
{
    public interface IThemeHR
    {
        void SetStatusBarColor(Microsoft.Maui.Controls.Page page);
    }
}
