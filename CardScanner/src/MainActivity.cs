/*
 * Android launcher activity. At creation it applies display settings: keep-screen-on, light theme,
 * orientation by device type and back handling. AttachBaseContext fixes the font scale from a
 * stored preference. AddQRCodeListener configures the BarcodeManager for UTF-8 QR codes and
 * registers the activity as its read listener. Each decoded read is sent as a
 * MessengerMessageAsString through WeakReferenceMessenger, and RemoveQRCodeListener detaches the
 * activity again. MainApplication hands app construction to MauiProgram.
 */
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Lifecycle;
using CardScanner.Models.Messages;
using CardScanner.Platforms.Android.AndroidHelper;
using CommunityToolkit.Mvvm.Messaging;
using Com.Datalogic.Decode;
using Com.Datalogic.Decode.Configuration;
using Com.Datalogic.Device;
using Microsoft.Maui.Devices;

namespace CardScanner;

/// <summary>
/// The listed ConfigurationChanges are handled by the activity itself rather than by recreating it.
/// The portrait lock set here is changed in OnCreate for tablets.
/// </summary>
[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity, IReadListener
{
    private readonly String LOGTAG = typeof(MainActivity).Name;

    // The BarcodeManager instance
    private BarcodeManager decoder = null;
    /// <summary>
    /// Overwritten on each AddQRCodeListener call.
    /// </summary>
    private ScannerProperties configuration;

    protected override void OnCreate(Android.OS.Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // Keep-screen-on is applied only when someone is logged in; when logged out the device
        // setting is left unchanged.
        if (App.loginType != LoginType.LogedOut)
        {
            DeviceDisplay.Current.KeepScreenOn = App.settingsData.AlwaysOnDisplay;
        }

        // Forces light mode whatever the system theme.
        AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;

        // Phones stay in portrait and tablets follow the sensor; any other idiom keeps the
        // portrait lock from the attribute.
        if (DeviceInfo.Idiom == DeviceIdiom.Phone)
        {
            this.RequestedOrientation = ScreenOrientation.Portrait;
        }
        else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
        {
            this.RequestedOrientation = ScreenOrientation.FullSensor;
        }

        // The BackPress callback is registered only on Android 13 (API 33) and later.
        if (OperatingSystem.IsAndroidVersionAtLeast((int)Android.OS.BuildVersionCodes.Tiramisu))
        {
            this.OnBackPressedDispatcher.AddCallback(this, new BackPress(this));
        }
    }

    /// <summary>
    /// Runs before OnCreate, so the overridden font scale covers every view the activity creates.
    /// The preference defaults to -1 when absent, which gives scale 1. Only the value 1 gives 0.85,
    /// and the system font-size setting is ignored either way.
    /// </summary>
    protected override void AttachBaseContext(Android.Content.Context @base)
    {
        var configuration = new Configuration(@base.Resources.Configuration);

        if (Microsoft.Maui.Storage.Preferences.Get("IsJOYADevice", -1) == 1)
        {
            configuration.FontScale = 0.85f;
        }
        else
        {
            configuration.FontScale = 1f;
        }

        ApplyOverrideConfiguration(configuration);
        base.AttachBaseContext(@base);
    }

    protected override void OnResume()
    {
        base.OnResume();
    }

    protected override void OnPause()
    {
        base.OnPause();
    }

    /// <summary>
    /// The decoder is created once and reused; the QR configuration is read and stored again on
    /// every call.
    /// </summary>
    public void AddQRCodeListener()
    {
        if (decoder == null)
        {
            decoder = new BarcodeManager();
        }

        // Configure Data Capture
        configuration = ScannerProperties.Edit(decoder);

        // QRCode
        if (configuration.QrCode.IsSupported)
        {
            configuration.QrCode.Enable.Set(true);
            configuration.QrCode.CharacterSetMode.Set(CharacterSetMode.Utf8);
        }

        // Store the configuration
        configuration.Store(decoder, true);

        // Turned on before AddReadListener, so a failure there can arrive as the DecodeException
        // caught below.
        ErrorManager.EnableExceptions(true);

        try
        {
            decoder.AddReadListener(this);
        }
        catch (DecodeException ede)
        {
            Android.Util.Log.Error(LOGTAG, "Error while trying to bind a listener to BarcodeManager", ede);
        }
    }

    /// <summary>
    /// Does nothing if AddQRCodeListener never created a decoder; a failure is logged, not thrown.
    /// </summary>
    public void RemoveQRCodeListener()
    {
        if (decoder != null)
        {
            try
            {
                decoder.RemoveReadListener(this);
            }
            catch (Exception e)
            {
                Android.Util.Log.Error(LOGTAG, "Error while trying to remove a listener from BarcodeManager", e);
            }
        }
    }

    /// <summary>
    /// Explicit interface implementation, so it is reached only through IReadListener. The decoded
    /// text goes to every recipient registered for MessengerMessageAsString.
    /// </summary>
    void IReadListener.OnRead(IDecodeResult decodeResult)
    {
        WeakReferenceMessenger.Default.Send(new MessengerMessageAsString(decodeResult.Text));
    }
}

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }
    /// <summary>
    /// Building the MAUI app is left entirely to MauiProgram.
    /// </summary>
    protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp()
    {
        return MauiProgram.CreateMauiApp();
    }
}
