// Stand-in for Mopups' ConfigureMopups(): the app reaches the popups through MopupService.Instance,
// so there is nothing to register.
namespace Mopups.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder) => builder;
}
