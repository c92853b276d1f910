// Stand-in for IeuanWalker.Maui.Switch: the app only registers it; no switch of this package is on a page.
namespace IeuanWalker.Maui.Switch;

public static class MauiAppBuilderExtensions
{
    public static MauiAppBuilder UseSwitch(this MauiAppBuilder builder) => builder;
}
