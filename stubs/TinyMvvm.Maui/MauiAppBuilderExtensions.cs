// Stand-in for TinyMvvm.Maui's UseTinyMvvm(): makes the app's services known to the navigation, which
// builds pages of routes from them when no Shell is current.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace TinyMvvm;

public static class MauiAppBuilderExtensions
{
    public static MauiAppBuilder UseTinyMvvm(this MauiAppBuilder builder)
    {
        builder.Services.AddSingleton<IMauiInitializeService>(new ServicesCatcher());
        return builder;
    }

    sealed class ServicesCatcher : IMauiInitializeService
    {
        public void Initialize(IServiceProvider services) => TinyNavigation.Services = services;
    }
}
