// Stand-in for the phone's platform layer (Android + MAUI's platform code): installs MAUI Essentials,
// a UI-thread dispatcher with timers and the alert/action-sheet answers, then creates MainApplication,
// the App's window and MainActivity as Android would and passes lifecycle events to them.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using System.Text.Json;
using CardScanner.Helpers;
using HarmonyLib;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace CardScanner.Host;

/// <summary>
/// Host settings read from environment variables with defaults; FromArgs can override them.
/// </summary>
public sealed class HostOptions
{
    /// <summary>"phone" (a generic Android phone) or "datalogic" (Datalogic Joya Touch A6).</summary>
    public string Device { get; set; } = Environment.GetEnvironmentVariable("CARDSCANNER_DEVICE") ?? "phone";
    /// <summary>
    /// Holds preferences.json, the cache folder and the app's data files.
    /// </summary>
    public string DataDir { get; set; } = Environment.GetEnvironmentVariable("CARDSCANNER_DATA") ?? Path.Combine(Path.GetTempPath(), "cardscanner-data");
    /// <summary>The stand-in server on this machine; every outside address of the app points here.</summary>
    public string ServerUrl { get; set; } = Environment.GetEnvironmentVariable("HRSERVER_URL") ?? "https://127.0.0.1:5443";
    /// <summary>The user's answer to the camera permission request.</summary>
    public bool GrantCamera { get; set; } = true;
    /// <summary>
    /// The comparison ignores case, so "Datalogic" also matches; any other name counts as a phone.
    /// </summary>
    public bool IsDatalogic => Device.Equals("datalogic", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Reads flag and value pairs at even positions, and unknown flags are skipped with their
    /// value. For example, ["--camera","deny","--device","datalogic"] denies the camera and selects
    /// the datalogic device. In ["--x","--device","datalogic"] the pairs fall out of step and the
    /// device stays "phone". Any camera value other than "deny" grants the camera.
    /// </summary>
    public static HostOptions FromArgs(string[] args)
    {
        var o = new HostOptions();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--device": o.Device = args[i + 1]; break;
                case "--data": o.DataDir = args[i + 1]; break;
                case "--server": o.ServerUrl = args[i + 1]; break;
                case "--camera": o.GrantCamera = args[i + 1] != "deny"; break;
            }
        }
        return o;
    }
}

/// <summary>What the screen shows besides the page: an alert or action sheet waiting for an answer.</summary>
public sealed record PendingAlert(Page Page, string Title, string Message, IReadOnlyList<string> Buttons, Action<string> Answer);

public static class HostPlatform
{
    public static HostOptions Options { get; private set; }
    public static HostDispatcher Dispatcher { get; } = new();
    public static MainApplication MainApplication { get; private set; }
    public static MainActivity Activity { get; private set; }
    public static Window Window { get; private set; }
    /// <summary>
    /// Ask and the answer callbacks lock this list, so readers should lock it too.
    /// </summary>
    public static readonly List<PendingAlert> Alerts = new();
    /// <summary>What the platform did besides drawing pages (snackbars, toasts, sounds, opened links, mails).</summary>
    public static readonly ConcurrentQueue<string> Events = new();
    /// <summary>The snackbars on the screen, each until its duration has passed or its action is tapped.</summary>
    public static readonly List<(CommunityToolkit.Maui.Alerts.Snackbar Bar, DateTime Until)> Snackbars = new();
    /// <summary>
    /// Raised when the process is killed or when the app's Terminate command runs.
    /// </summary>
    public static event Action Killed;
    /// <summary>
    /// Raised and lowered by HttpCounter; Settle waits for it to reach zero.
    /// </summary>
    static int httpInFlight;
    /// <summary>
    /// The Harmony prefixes and event subscriptions are added once per process. A later Install
    /// only replaces the options and the Essentials implementations.
    /// </summary>
    static bool hooked;

    /// <summary>
    /// Must run before Start, because it installs the dispatcher and every Essentials
    /// implementation the app reaches during startup.
    /// </summary>
    public static void Install(HostOptions o)
    {
        Options = o;
        Directory.CreateDirectory(Path.Combine(o.DataDir, "cache"));
        DispatcherProvider.SetCurrent(Dispatcher);
        var prefs = new FilePreferences(Path.Combine(o.DataDir, "preferences.json"));
        var appInfo = new HostAppInfo();
        // IsMainThread is true only on the dispatcher's thread, and BeginInvokeOnMainThread queues
        // work on that thread.
        Set(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => !Dispatcher.IsDispatchRequired), (Action<Action>)(a => Dispatcher.Dispatch(a)));
        Set(typeof(Preferences), "SetDefault", prefs);
        Set(typeof(FileSystem), "SetCurrent", new HostFileSystem(o.DataDir));
        Set(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo(o.IsDatalogic));
        Set(typeof(DeviceDisplay), "SetCurrent", new HostDisplay(o.IsDatalogic));
        Set(typeof(AppInfo), "SetCurrent", appInfo);
        Set(typeof(Connectivity), "SetCurrent", connectivity);
        Set(typeof(Launcher), "SetDefault", new HostLauncher());
        Set(typeof(Email), "SetDefault", new HostEmail());
        // The implementation type is not public, so it is built by reflection from the same
        // preferences and app info.
        var tracking = typeof(VersionTracking).Assembly.GetType("Microsoft.Maui.ApplicationModel.VersionTrackingImplementation");
        Set(typeof(VersionTracking), "SetDefault", Activator.CreateInstance(tracking, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { prefs, appInfo }, null));
        Constants.ClockingEndPoint = o.ServerUrl;
        HRMobileLib.AppUpdateChecker.LookupUrl = o.ServerUrl.TrimEnd('/') + "/lookup";

        if (!hooked)
        {
            hooked = true;
            // Essentials keeps no injection point for permissions, the app asks the OS for its Android API
            // level, and the network can be off: the platform's answers are patched in.
            Patch(typeof(Permissions.BasePlatformPermission).GetMethod("CheckStatusAsync"), nameof(PermissionAnswer));
            Patch(typeof(Permissions.BasePlatformPermission).GetMethod("RequestAsync"), nameof(PermissionAnswer));
            Patch(typeof(OperatingSystem).GetMethod(nameof(OperatingSystem.IsAndroidVersionAtLeast)), nameof(AndroidVersion));
            Patch(typeof(HttpMessageInvoker).GetMethod("SendAsync", new[] { typeof(HttpRequestMessage), typeof(CancellationToken) }), nameof(NoNetwork));
            // Each snackbar is kept until now plus its Duration and is also logged as an event.
            CommunityToolkit.Maui.Alerts.Snackbar.Shown += s => { lock (Snackbars) Snackbars.Add((s, DateTime.Now + s.Duration)); Events.Enqueue($"snackbar: {s.Text}"); };
            Android.Widget.Toast.Shown += t => Events.Enqueue($"toast: {t.Text}");
            Android.Media.MediaPlayer.Played += a => Events.Enqueue($"sound: {a}");
            Android.OS.Process.Killed += () => { Events.Enqueue("process killed"); Killed?.Invoke(); };
            // HttpCounter watches every DiagnosticListener and subscribes only to the HTTP
            // handler's listener.
            DiagnosticListener.AllListeners.Subscribe(new HttpCounter());
        }
    }

    /// <summary>Creates the app as Android does: MainApplication.OnCreate (MauiProgram.CreateMauiApp),
    /// the App's window, then MainActivity.OnCreate; the window is started and resumed. (pool: see Settle.)</summary>
    public static Application Start(bool pool = true)
    {
        // Everything is built on the UI thread, and the method returns only after Settle.
        Ui(() =>
        {
            MainApplication = new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            MainApplication.OnCreate();
            var context = new MauiContext(MainApplication.Services);
            Window = (Window)MainApplication.Application.CreateWindow(new ActivationState(context));
            // Giving the Application and Window a handler lets calls that need one, such as
            // Application.Quit sending Terminate, reach the host.
            foreach (var element in new IElement[] { MainApplication.Application, Window })
            {
                var handler = new HostHandler();
                handler.SetMauiContext(context);
                element.Handler = handler;
            }
            // Pages have no handlers here: a shown page is marked as drawn, or its alerts wait for ever, and
            // the window's alerts and action sheets come to the host.
            typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Window,
                DispatchProxy.Create(typeof(Window).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManager"), typeof(AlertManager)));
            // IsPlatformEnabled is not public, so it is set by reflection.
            var drawn = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            void Shown()
            {
                drawn.SetValue(Window.Page, true);
                // The Shell's renderer creates the page of the Shell's current content when it is shown.
                if (Window.Page is Shell shell)
                {
                    shell.Navigated += (_, _) => DrawShell(shell);
                    Dispatcher.Dispatch(() => DrawShell(shell));
                }
            }
            // Runs again whenever the window's page is replaced, for example when the app sets
            // MainPage to a new AppShell.
            Window.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Window.Page)) Shown(); };
            ((Application)MainApplication.Application).PageAppearing += (_, p) => drawn.SetValue(p, true);
            Shown();
            ((IWindow)Window).Created();
            // The activity is created after the window's Created call and before Resumed and
            // Activated.
            Activity = new MainActivity();
            Activity.PerformCreate(new Android.OS.Bundle());
            ((IWindow)Window).Resumed();
            ((IWindow)Window).Activated();
        });
        Settle(pool: pool);
        // The Kronos address lives in the stored profile, which the app loads while it starts.
        if (App.profile != null) App.profile.EndPointKronos = Options.ServerUrl;
        return Application.Current;
    }

    /// <summary>
    /// Walks from ShellItem to ShellSection to ShellContent; any missing level makes it do nothing.
    /// </summary>
    static void DrawShell(Shell shell) => (shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.GetOrCreateContent();

    /// <summary>The app goes to the background (sleep) or comes back (resume).</summary>
    public static void Sleep() => Ui(() => { Activity.PerformPause(); ((IWindow)Window).Deactivated(); ((IWindow)Window).Stopped(); });
    /// <summary>
    /// Unlike Sleep, this calls no activity method, only the window's lifecycle.
    /// </summary>
    public static void Resume() => Ui(() => { ((IWindow)Window).Resumed(); ((IWindow)Window).Activated(); });

    /// <summary>Runs on the UI thread and waits.</summary>
    public static void Ui(Action a) => Ui<object>(() => { a(); return null; });
    /// <summary>
    /// On the UI thread f runs inline, since waiting on its own queue would block for ever. From
    /// another thread the caller blocks until the work has run, and any exception is rethrown to
    /// the caller.
    /// </summary>
    public static T Ui<T>(Func<T> f)
    {
        if (!Dispatcher.IsDispatchRequired) return f();
        var tcs = new TaskCompletionSource<T>();
        Dispatcher.Dispatch(() => { try { tcs.SetResult(f()); } catch (Exception e) { tcs.SetException(e); } });
        return tcs.Task.GetAwaiter().GetResult();
    }

    /// <summary>Waits until the UI thread, the app's HTTP calls and (with pool) the thread pool, less
    /// the caller, have been quiet for a moment; a test runner's pool is never idle.</summary>
    public static void Settle(int quietMs = 700, bool pool = true, int maxMs = 20000)
    {
        // Polls every 50 ms and gives up without error after maxMs. Called from a pool thread that
        // is the only busy one, max - free is 1, which passes because caller is 1.
        var sw = Stopwatch.StartNew();
        while (sw.ElapsedMilliseconds < maxMs)
        {
            Thread.Sleep(50);
            ThreadPool.GetAvailableThreads(out int free, out _);
            ThreadPool.GetMaxThreads(out int max, out _);
            int caller = Thread.CurrentThread.IsThreadPoolThread ? 1 : 0;
            if (Dispatcher.IdleMs >= quietMs && Volatile.Read(ref httpInFlight) == 0 && (!pool || max - free <= caller && ThreadPool.PendingWorkItemCount == 0)) return;
        }
    }

    /// <summary>
    /// A Harmony prefix; returning false skips the original. Every permission checked or requested
    /// through BasePlatformPermission gets the configured camera answer.
    /// </summary>
    static bool PermissionAnswer(ref Task<PermissionStatus> __result)
    {
        __result = Task.FromResult(Options.GrantCamera ? PermissionStatus.Granted : PermissionStatus.Denied);
        return false;
    }

    /// <summary>The phone's network (airplane mode off/on): without it every request of the app fails.</summary>
    public static bool Online
    {
        get => online;
        // The connectivity change event is raised on the UI thread, after the flag has changed.
        set { online = value; Dispatcher.Dispatch(connectivity.Changed); }
    }
    static bool online = true;
    static readonly HostConnectivity connectivity = new();

    /// <summary>
    /// While online, the original SendAsync runs. Offline, the caller gets a faulted task with
    /// HttpRequestException instead.
    /// </summary>
    static bool NoNetwork(ref Task<HttpResponseMessage> __result)
    {
        if (online) return true;
        __result = Task.FromException<HttpResponseMessage>(new HttpRequestException("Network is unreachable"));
        return false;
    }

    /// <summary>
    /// The prefix is found by name among this class's private static methods.
    /// </summary>
    static void Patch(MethodInfo original, string prefix) =>
        new Harmony("CardScanner.Host").Patch(original, prefix: new HarmonyMethod(typeof(HostPlatform).GetMethod(prefix, BindingFlags.Static | BindingFlags.NonPublic)));

    /// <summary>The API level of the chosen device: Android 14 (34) or, on the Joya Touch A6, Android 10 (29).</summary>
    static bool AndroidVersion(int major, ref bool __result)
    {
        // Only major is compared. For example, asking for at least 31 gives false on the datalogic
        // device (29) and true on a phone (34).
        __result = (Options.IsDatalogic ? 29 : 34) >= major;
        return false;
    }

    /// <summary>
    /// Calls a static method by name, public or not, with the given arguments.
    /// </summary>
    static void Set(Type t, string method, params object[] args) =>
        t.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, args);

    /// <summary>
    /// Null buttons are dropped, so an alert without a cancel button shows only one. Answering
    /// removes the alert before the app's callback runs; alert is declared first so that the lambda
    /// can capture it.
    /// </summary>
    static void Ask(Page page, string title, string message, IEnumerable<string> buttons, Action<string> answered)
    {
        PendingAlert alert = null;
        alert = new PendingAlert(page, title, message, buttons.Where(b => b != null).ToList(), b => { lock (Alerts) Alerts.Remove(alert); answered(b); });
        lock (Alerts) Alerts.Add(alert);
    }

    /// <summary>The window's alert manager: shows the app's alerts and action sheets and hands back the user's answer.</summary>
    public class AlertManager : DispatchProxy
    {
        /// <summary>
        /// args[0] is the page and args[1] the arguments. An alert returns true only when the
        /// Accept text is chosen. An action sheet lists its buttons, then destruction, then cancel.
        /// Any other call returns null.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (args?.Length > 1 && args[1] is AlertArguments a)
                Ask((Page)args[0], a.Title, a.Message, new[] { a.Accept, a.Cancel }, b => a.SetResult(b == a.Accept));
            else if (args?.Length > 1 && args[1] is ActionSheetArguments s)
                Ask((Page)args[0], s.Title, null, s.Buttons.Append(s.Destruction).Append(s.Cancel), s.SetResult);
            return null;
        }
    }

    /// <summary>The platform side of the app and its window: Application.Quit ends the app.</summary>
    sealed class HostHandler() : ElementHandler<IElement, object>(new PropertyMapper<IElement, HostHandler>(),
        new CommandMapper<IElement, HostHandler> { ["Terminate"] = (_, _, _) => { Events.Enqueue("app quit"); Killed?.Invoke(); } })
    {
        // The platform element is a plain object, because nothing is drawn.
        protected override object CreatePlatformElement() => new();
    }

    sealed class HttpCounter : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public void OnNext(DiagnosticListener l) { if (l.Name == "HttpHandlerDiagnosticListener") l.Subscribe(this, _ => true); }
        public void OnNext(KeyValuePair<string, object> e)
        {
            // Each request raises the in-flight count and each response lowers it.
            if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref httpInFlight);
            else if (e.Key == "System.Net.Http.Response") Interlocked.Decrement(ref httpInFlight);
        }
        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }

    sealed class FilePreferences(string file) : IPreferences
    {
        /// <summary>
        /// Every value is stored as a string. The file is read once when the object is built and
        /// rewritten in full after every change.
        /// </summary>
        readonly Dictionary<string, string> values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new();
        /// <summary>
        /// For example, key "token" with shared "auth" becomes "auth/token", and with no shared
        /// name it stays "token".
        /// </summary>
        static string K(string key, string shared) => (shared == null ? "" : shared + "/") + key;
        void Save() => File.WriteAllText(file, JsonSerializer.Serialize(values));
        public bool ContainsKey(string key, string shared) { lock (values) return values.ContainsKey(K(key, shared)); }
        public void Remove(string key, string shared) { lock (values) { values.Remove(K(key, shared)); Save(); } }
        /// <summary>
        /// With no shared name the prefix is "", so every key is removed; with "auth" only keys
        /// starting "auth/" are removed.
        /// </summary>
        public void Clear(string shared) { lock (values) { foreach (var k in values.Keys.Where(k => k.StartsWith(K("", shared))).ToList()) values.Remove(k); Save(); } }
        public void Set<T>(string key, T value, string shared)
        {
            lock (values)
            {
                // Setting null removes the key. A DateTime is stored as its ToBinary number so
                // that its kind survives the round trip, and other values use the invariant
                // culture.
                if (value == null) values.Remove(K(key, shared));
                else values[K(key, shared)] = value is DateTime d ? d.ToBinary().ToString() : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                Save();
            }
        }
        public T Get<T>(string key, T defaultValue, string shared)
        {
            lock (values)
            {
                if (!values.TryGetValue(K(key, shared), out var s)) return defaultValue;
                // Reads back both encodings used by Set: the binary DateTime and a
                // culture-invariant conversion for every other type.
                if (typeof(T) == typeof(DateTime)) return (T)(object)DateTime.FromBinary(long.Parse(s));
                return (T)Convert.ChangeType(s, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }

    sealed class HostFileSystem(string dir) : IFileSystem
    {
        /// <summary>
        /// The folder is created by Install.
        /// </summary>
        public string CacheDirectory => Path.Combine(dir, "cache");
        public string AppDataDirectory => dir;
        /// <summary>
        /// Package files are read from the host's base directory.
        /// </summary>
        static string Package(string name) => Path.Combine(AppContext.BaseDirectory, name);
        public Task<Stream> OpenAppPackageFileAsync(string name) => Task.FromResult<Stream>(File.OpenRead(Package(name)));
        public Task<bool> AppPackageFileExistsAsync(string name) => Task.FromResult(File.Exists(Package(name)));
    }

    sealed class HostDeviceInfo(bool datalogic) : IDeviceInfo
    {
        public string Model => datalogic ? "Joya Touch A6" : "Pixel 7";
        public string Manufacturer => datalogic ? "Datalogic" : "Google";
        public string Name => Model;
        public string VersionString => datalogic ? "10" : "14";
        public Version Version => new(VersionString + ".0");
        public DevicePlatform Platform => DevicePlatform.Android;
        /// <summary>
        /// Always Phone, so DeviceIdiomToWidthConverter returns the full portrait width.
        /// </summary>
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Physical;
    }

    sealed class HostDisplay(bool datalogic) : IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }
        /// <summary>
        /// In device units the datalogic screen is 480 / 1.5 = 320 wide and the phone's is 1080 /
        /// 2.625 ≈ 411.
        /// </summary>
        public DisplayInfo MainDisplayInfo => datalogic
            ? new DisplayInfo(480, 854, 1.5, DisplayOrientation.Portrait, DisplayRotation.Rotation0)
            : new DisplayInfo(1080, 2400, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
        /// <summary>
        /// Handlers are discarded, because the display never changes.
        /// </summary>
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    sealed class HostAppInfo : IAppInfo
    {
        public string PackageName => "com.companyname.cardscanner";
        public string Name => "CardScanner";
        public string VersionString => "1.0.0";
        public Version Version => new(1, 0, 0);
        public string BuildString => "1";
        public void ShowSettingsUI() => Events.Enqueue("opened: app settings");
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    sealed class HostConnectivity : IConnectivity
    {
        /// <summary>
        /// Follows the Online flag: Wi-Fi with internet while on, no profiles and no access while
        /// off.
        /// </summary>
        public IEnumerable<ConnectionProfile> ConnectionProfiles => online ? new[] { ConnectionProfile.WiFi } : Array.Empty<ConnectionProfile>();
        public NetworkAccess NetworkAccess => online ? NetworkAccess.Internet : NetworkAccess.None;
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
        public void Changed() => ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
    }

    sealed class HostLauncher : ILauncher
    {
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        /// <summary>
        /// Opening a link is only logged and always reports success.
        /// </summary>
        public Task<bool> OpenAsync(Uri uri) { Events.Enqueue($"opened: {uri}"); return Task.FromResult(true); }
        public Task<bool> OpenAsync(OpenFileRequest request) { Events.Enqueue($"opened file: {request.File?.FullPath}"); return Task.FromResult(true); }
        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    sealed class HostEmail : IEmail
    {
        public bool IsComposeSupported => true;
        public Task ComposeAsync(EmailMessage m)
        {
            // Logs recipients, subject and attachment count, treating a null message as empty.
            Events.Enqueue($"mail composed: to {string.Join(",", m?.To ?? new())} \"{m?.Subject}\" ({m?.Attachments?.Count ?? 0} attachments)");
            return Task.CompletedTask;
        }
    }
}

/// <summary>The UI thread: one thread with a work queue, delayed work and timers. A timer's tick
/// does not count as the app being busy, or a page's clock would keep Settle waiting.</summary>
public sealed class HostDispatcher : IDispatcher, IDispatcherProvider
{
    /// <summary>
    /// Each queued item carries a flag saying whether it is a timer tick.
    /// </summary>
    readonly BlockingCollection<(Action Work, bool Tick)> queue = new();
    readonly Thread thread;
    /// <summary>
    /// Time of the last non-tick work, whether queued or finished, which IdleMs measures from.
    /// </summary>
    long lastBusy = Environment.TickCount64;
    int running;

    public HostDispatcher()
    {
        // A background thread, so it does not keep the process alive.
        thread = new Thread(Run) { IsBackground = true, Name = "UI" };
        thread.Start();
    }

    void Run()
    {
        // Awaits that start on the UI thread resume there through Context.Post.
        SynchronizationContext.SetSynchronizationContext(new Context(this));
        foreach (var (work, tick) in queue.GetConsumingEnumerable())
        {
            running = 1;
            // A crash is logged as an event, and the thread goes on with the queue.
            try { work(); }
            catch (Exception e) { HostPlatform.Events.Enqueue($"crash on the UI thread: {e}"); }
            running = 0;
            if (!tick) lastBusy = Environment.TickCount64;
        }
    }

    /// <summary>
    /// Zero while work is queued or running. Otherwise it is the time since lastBusy; for example,
    /// 900 ms after the last work with an empty queue it is 900, enough for Settle's default 700.
    /// </summary>
    public long IdleMs => queue.Count > 0 || running == 1 ? 0 : Environment.TickCount64 - Interlocked.Read(ref lastBusy);
    public bool IsDispatchRequired => Thread.CurrentThread != thread;
    public bool Dispatch(Action action) => Add(action, false);
    bool Add(Action action, bool tick)
    {
        // Queuing ordinary work counts as busy straight away, before it runs.
        if (!tick) lastBusy = Environment.TickCount64;
        queue.Add((action, tick));
        return true;
    }
    /// <summary>
    /// The delay itself is not counted as busy; the action is queued as ordinary work once the
    /// delay ends.
    /// </summary>
    public bool DispatchDelayed(TimeSpan delay, Action action) { Task.Delay(delay).ContinueWith(_ => Dispatch(action)); return true; }
    public IDispatcherTimer CreateTimer() => new Timer(this);
    public IDispatcher GetForCurrentThread() => this;

    /// <summary>
    /// Post queues the callback. Send runs it inline on the UI thread, or blocks a caller on any
    /// other thread until it has run.
    /// </summary>
    sealed class Context(HostDispatcher d) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback cb, object state) => d.Dispatch(() => cb(state));
        public override void Send(SendOrPostCallback cb, object state) => HostPlatform.Ui(() => cb(state));
        public override SynchronizationContext CreateCopy() => this;
    }

    /// <summary>
    /// Each System.Threading.Timer callback queues the Tick as tick work. Interval and IsRepeating
    /// are read only in Start.
    /// </summary>
    sealed class Timer(HostDispatcher d) : IDispatcherTimer
    {
        System.Threading.Timer timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;
        public void Start()
        {
            // Start also restarts a running timer.
            Stop();
            timer = new System.Threading.Timer(_ => d.Add(() =>
            {
                // A tick queued before Stop is dropped.
                if (timer == null) return;
                // A one-shot timer stops before Tick runs, so a handler can start it again.
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }, true), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }
        public void Stop() { timer?.Dispose(); timer = null; }
    }
}
