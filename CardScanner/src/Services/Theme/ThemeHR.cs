/*
 * Attaches a status bar behavior to a page, with colors that follow the app's current light or
 * dark theme.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;

namespace CardScanner.Services.Theme;

public class ThemeHR : IThemeHR
{
    public void SetStatusBarColor(Page page)
    {
        // Dark theme gives a black bar with light content. Otherwise the bar uses the
        // StatusBarColorLight resource, or white if it is missing, with dark content.
        page.Behaviors.Add(new StatusBarBehavior()
        {
            StatusBarColor = Application.Current.RequestedTheme == AppTheme.Dark
            ? Colors.Black : Application.Current.Resources.TryGetValue("StatusBarColorLight", out object statusBarBackgroundColor) ? (Color)statusBarBackgroundColor : Colors.White,
            StatusBarStyle = Application.Current.RequestedTheme == AppTheme.Dark
            ? StatusBarStyle.LightContent : StatusBarStyle.DarkContent,
        });
    }
}
