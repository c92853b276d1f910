using System.Text;
using CardScanner.Host;
using CardScanner.Models.LocalStorage;
using CardScanner.Services.Storage;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace CardScanner.Tests;

// One app per test process (its state is static): the stand-in server on a loopback port, the
// platform with a fresh data folder, then the app started as the phone starts it.
public sealed class AppFixture : IDisposable
{
    public static readonly StringBuilder ConsoleLog = new();
    public static string Url { get; private set; }
    public static string FirstPage { get; private set; }
    static Microsoft.AspNetCore.Builder.WebApplication server;
    /// <summary>The stand-in server's seed, which a test may change while it runs.</summary>
    public static HRServer.Seed Seed => server.Services.GetRequiredService<HRServer.State>().Seed;
    readonly string data = Path.Combine(Path.GetTempPath(), "cardscanner-tests-" + Guid.NewGuid().ToString("N"));

    public AppFixture()
    {
        Console.SetOut(new Tee(Console.Out));
        server = HRServer.StandInServer.StartAsync("https://127.0.0.1:0").GetAwaiter().GetResult();
        Url = server.Urls.First();
        HostPlatform.Install(new HostOptions { DataDir = data, ServerUrl = Url });
        HostPlatform.Start(pool: false);
        // The loader's work runs on the pool, which Start does not wait for: on a busy machine it is still shown.
        var until = DateTime.Now.AddSeconds(15);
        while (Driver.PageName == "LoaderPage" && DateTime.Now < until) Thread.Sleep(100);
        FirstPage = Driver.PageName;
    }

    public void Dispose()
    {
        server.StopAsync().Wait();
        try { Directory.Delete(data, true); } catch (IOException) { }
    }

    sealed class Tee(TextWriter inner) : TextWriter
    {
        public override Encoding Encoding => inner.Encoding;
        public override void Write(char c) { lock (ConsoleLog) ConsoleLog.Append(c); }
        public override void Write(string s) { lock (ConsoleLog) ConsoleLog.Append(s); }
        public override void WriteLine(string s) { lock (ConsoleLog) ConsoleLog.AppendLine(s); }
    }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture> { }

/// <summary>The user's hands on the host's screen, and the states the job tests start from.</summary>
public static class Driver
{
    static int vatSeed = 10000000;

    static readonly Type Texts = typeof(App).Assembly.GetType("CardScanner.Resources.Languages.AppResources");
    /// <summary>A text of the app in the language it shows now.</summary>
    public static string T(string name) => (string)Texts.GetProperty(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);

    public static string PageName => Screen.CurrentPage?.GetType().Name;
    public static string Shown => Screen.Describe();
    public static T Get<T>() => App.ServiceProvider.GetRequiredService<T>();

    public static void Settle() => HostPlatform.Settle(300, pool: false);

    public static void Tap(string what) { Screen.Describe(); Assert.True(Screen.Tap(what), $"no '{what}' on\n{Shown}"); Settle(); }
    public static void Type(string entry, string text)
    {
        Screen.Describe();
        var item = Screen.Items.FirstOrDefault(i => i.Target is InputView && i.Kind.StartsWith(entry));
        Assert.True(item != null && Screen.Type(item.Index.ToString(), text), $"no '{entry}' on\n{Shown}");
    }
    public static void Answer(string button) { WaitFor(() => HostPlatform.Alerts.Count > 0); Assert.True(Screen.Answer(button), Shown); Settle(); }
    public static void Scan(string qr) { Assert.True(Screen.Scan(qr), $"no scanner on\n{Shown}"); Settle(); }
    public static void Ui(Func<Task> f) { HostPlatform.Ui(() => { _ = f(); }); Settle(); }

    public static void WaitFor(Func<bool> done, int ms = 15000)
    {
        var until = DateTime.Now.AddMilliseconds(ms);
        while (!done() && DateTime.Now < until) Thread.Sleep(100);
        Assert.True(done(), Shown);
    }

    public static void WaitForPage(string name) => WaitFor(() => PageName == name);

    /// <summary>A VAT the server and the app accept (mod-11 check digit), new on every call.</summary>
    public static string NewVat()
    {
        var head = Interlocked.Increment(ref vatSeed).ToString("D8");
        int sum = 0;
        for (int i = 0; i < 8; i++) sum += (head[i] - '0') << (8 - i);
        return head + sum % 11 % 10;
    }

    public static string Qr(string vat, string id = "E094012348") => $"x|nm:Νίκος;ln:Δοκιμής;afm:{vat};id:{id}";

    public static List<CheckInOutLog> Rows(string vat) =>
        Get<IDBStoreCheckInsOut<CheckInOutLog>>().GetItemsAsync().Result.Where(r => r.EmpVat == vat).ToList();

    public static void Snackbars() => HostPlatform.Events.Clear();
    public static bool Saw(string text) => HostPlatform.Events.Any(e => e.Contains(text));

    /// <summary>Logs out through the app's own logout when logged in, ending on the login selection page.</summary>
    public static void LoggedOut()
    {
        Ui(async () =>
        {
            await ClosePopups();
            if (PageName == "LoginSelectionTypePage" && App.loginType == LoginType.LogedOut) return;
            if (App.loginType != LoginType.LogedOut) await Utilities.Utils.LogOutActionAsync();
            Utilities.Utils.GoSelectionPage();
        });
        CloseAlerts();
        WaitForPage("LoginSelectionTypePage");
    }

    static async Task ClosePopups() { while (Mopups.Services.MopupService.Instance.PopupStack.Count > 0) await Mopups.Services.MopupService.Instance.PopAsync(); }
    static void CloseAlerts() => HostPlatform.Alerts.ToList().ForEach(a => a.Answer(a.Buttons.Last()));

    /// <summary>Logged in to the on-premise server through the login pages, on the home page.</summary>
    public static void LoginOnPremise(bool again = false)
    {
        if (!again && App.loginType == LoginType.OnPremise && HostPlatform.Window.Page is Shell)
        {
            Home();
            return;
        }
        SignInOnPremise();
        Answer("Later");
    }

    /// <summary>From any state through the on-premise login page to the home page and its update question.</summary>
    public static void SignInOnPremise(bool toHome = true)
    {
        LoggedOut();
        Tap("Login with server");
        Type("entry ()", AppFixture.Url);
        Type("entry (e.g. 123456789)", "094012348");
        Type("entry (e.g. 0)", "1");
        Type("entry (e.g. user@example.com)", "admin");
        Type("password", "admin123");
        Tap("Sign in");
        if (toHome) WaitForPage("MainPage");
    }

    /// <summary>Logged in by SSO as nikos to the given branch, on the home page.</summary>
    public static void LoginSSO(string branch)
    {
        LoggedOut();
        Tap("Login with Smart Ergani");
        Type("entry (e.g. user@example.com)", "nikos@example.com");
        Type("password", "Nikos#2026");
        Tap("Sign in");
        WaitFor(() => Shown.Contains(branch));
        Tap(branch);
        Answer("Later");
    }

    /// <summary>Back on the home page with nothing open.</summary>
    public static void Home()
    {
        CloseAlerts();
        Ui(async () =>
        {
            await ClosePopups();
            Shell.Current.FlyoutIsPresented = false;
            await Shell.Current.GoToAsync("//MainPage");
        });
        WaitForPage("MainPage");
    }

    /// <summary>Opens the menu (again, if a new shell took its place) until the item is in it, and taps it.</summary>
    public static void Menu(string item)
    {
        WaitFor(() => { Screen.Menu(); Settle(); Screen.Describe(); return Screen.Find(item) != null; });
        Tap(item);
    }

    public static void ScanPage() => WaitFor(() => PageName is "ScanNewQRCodePage" or "ScanNewQRCodeWithNativePage");

    public static void Pin(string digits)
    {
        WaitForPage("PinPage");
        var pin = Screen.CurrentPage;
        foreach (var d in digits) Tap($"\"{d}\"");
        WaitFor(() => Screen.CurrentPage != pin || HostPlatform.Alerts.Count > 0, 5000);
    }

    /// <summary>The on-premise user's credentials typed on the confirmation page.</summary>
    public static void Credentials()
    {
        WaitForPage("PinLoginCredentialsConfirmationPage");
        Type("entry", "admin");
        Type("password", "admin123");
        Screen.Describe();
        Tap(Screen.Items.Last(i => i.Kind == "button").Index.ToString());
    }

    public static (string, PinCodeStatus) StoredPin()
    {
        var pin = App.applicationPinStorage.GetPinCodeAsync().Result;
        return (pin?.PinCode, pin?.PinCodeStatus ?? PinCodeStatus.Disabled);
    }

    /// <summary>The PIN stored as the app's PIN service stores it, and taken up as at start.</summary>
    public static void PinOn(string pin) => SetPin(pin, PinCodeStatus.Enabled);
    public static void PinOff() => SetPin("", PinCodeStatus.Disabled);
    static void SetPin(string pin, PinCodeStatus status)
    {
        var id = App.applicationPinStorage.GetPinCodeAsync().Result?.ApplicationPinId;
        Get<Services.PinManagement.IApplicationPinService>().InsertOrUpdatePinCode(pin, status, id).Wait();
        App.StoredApplicationPin = new Models.Entities.ApplicationPinEntity(App.applicationPinStorage.GetPinCodeAsync().Result);
    }

    public static void OpenProfile()
    {
        PinOff();
        Menu(T("Settings"));
        WaitForPage("SettingsPage");
        Tap(T("ServerAddress"));
        WaitForPage("ProfileDetailsPage");
    }
}
