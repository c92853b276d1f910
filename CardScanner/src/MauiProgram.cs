using BarcodeScanning;
using CardScanner.Extensions;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Markup;
using IeuanWalker.Maui.Switch;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.LifecycleEvents;
using Mopups.Hosting;
using Serilog;
using SkiaSharp.Views.Maui.Controls.Hosting;
using Telerik.Maui.Controls.Compatibility;
using TinyMvvm;
using ZXing.Net.Maui.Controls;

#if ANDROID
using Android.App;
using Android.Content.Res;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Storage;
#endif

namespace CardScanner;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		SetupSerilog();
		builder
			.UseMauiApp<App>()
			.UseSkiaSharp()
			.UseTelerik()
            .UseTinyMvvm()
			.UseMauiCommunityToolkit()
			.UseMauiCommunityToolkitMarkup()
			.UseSkiaSharp()
			.UseBarcodeReader()
			.UseBarcodeScanning()
            .ConfigureMopups()
            .UseSwitch() 
            .ConfigureMyServices()
            .ConfigureViewModels()
            .ConfigureViews()
            .ConfigureEssentials(essentials =>
            {
                essentials.UseVersionTracking();
            })
            .ConfigureLifecycleEvents(lifecycle =>
            {
                lifecycle.AddAndroid(android =>
                {
                    android.OnPause(activity =>
                    {
                        HandleAppPause();
                    });
                });
            });

        builder.Logging.AddSerilog(dispose: true);
        var app = builder.Build();

        App.ServiceProvider = app.Services;
        return app;
	}

    private static void SetupSerilog()
    {
        var warnLogTimeSpan = new TimeSpan(0,0,1); // 1 second

        var levelSwitch = new Serilog.Core.LoggingLevelSwitch(Serilog.Events.LogEventLevel.Information);
        levelSwitch.MinimumLevel = Serilog.Events.LogEventLevel.Information;


        // NOTE: Logs are written to the internal app private storage:
        // /data/user/0/com.companyname.cardscanner/cache/Logs
        Serilog.Log.Logger = new Serilog.LoggerConfiguration().WriteTo.File(
            path: Path.Combine(FileSystem.CacheDirectory + "/Logs", "CardScannerLogs_.txt"),
            outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] [{SourceContext}] {Message}{NewLine}{Exception}",
            fileSizeLimitBytes: 2000000,
            shared: false,
            retainedFileCountLimit: 5,
            flushToDiskInterval: warnLogTimeSpan,
            rollingInterval: Serilog.RollingInterval.Day, 
            rollOnFileSizeLimit: true,
            encoding: System.Text.Encoding.UTF8,
            buffered: false)
        .MinimumLevel.ControlledBy(levelSwitch)
        .CreateLogger();
    } // SetupSerilog


    private static async void HandleAppPause()
    {
        await SaveSettingsDataAsync();
    }

    private static async Task SaveSettingsDataAsync()
    {
        try
        {
            await Task.Run( () =>
            {
                return App.startUpApplicationService.AddSettingsData(App.settingsData);
            });
        }
        catch (Exception ex)
        {
            Log.Error(ex, $"CardScanner - SaveSettingsDataAsync Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
        }
    } // SaveSettingsDataAsync
}
