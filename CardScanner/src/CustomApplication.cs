/*
 * Hands the given service provider to the toolkit's shared Ioc container on construction.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using TinyMvvm;

namespace CardScanner;
public class CustomApplication : TinyApplication
{
    public CustomApplication(IServiceProvider services)
    {
        Ioc.Default.ConfigureServices(services);
    }
}
