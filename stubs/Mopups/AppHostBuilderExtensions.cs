// Stand-in for Mopups' ConfigureMopups(): registers the popup navigation as a service.
using Microsoft.Extensions.DependencyInjection;
using Mopups.Interfaces;
using Mopups.Services;

namespace Mopups.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder)
    {
        builder.Services.AddSingleton(MopupService.Instance);
        return builder;
    }
}
