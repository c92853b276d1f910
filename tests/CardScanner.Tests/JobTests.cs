/*
 * Drives the app through its screen as a user would. Most tests first reach a known state with the
 * Driver helpers (logged out, logged in on-premise or by SSO, or on the home page). They then tap
 * and type by visible label, wait for a page or a text, and check what the app stored. Every test
 * shares the one app and server of the "app" collection, so xUnit runs them one after another.
 * Changes to the shared seed, settings or endpoint are put back in finally blocks so later tests
 * start from the usual state. NewVat gives each check's rows a VAT that no earlier test in the
 * same database used.
 */
using CardScanner.Extensions;
using CardScanner.Host;
using CardScanner.Models.LocalStorage;
using CardScanner.Services.Storage;
using CardScanner.Services.SyncDataService;
using Xunit;
using static CardScanner.Tests.Driver;

namespace CardScanner.Tests;

// One test a job of shared/JOBS.md (J01..J33), driven through the screen as a user drives the app.
[Collection("app")]
public class JobTests
{
    /// <summary>
    /// The fixture reads FirstPage once, after the loader leaves, so this checks where the start
    /// with an empty data folder landed, whatever ran since.
    /// </summary>
    [Fact]
    public void J01_StartRoutesToTheLoginSelection() => Assert.Equal("LoginSelectionTypePage", AppFixture.FirstPage);

    [Fact]
    public void J02_ChooseLoginType()
    {
        // Starts logged out on the selection page. Each login button leads to its own page, and
        // Back returns to the selection.
        LoggedOut();
        Tap("Login with Smart Ergani");
        WaitForPage("LoginSSOPage");
        Screen.Back();
        WaitForPage("LoginSelectionTypePage");
        Tap("Login with server");
        WaitForPage("LoginOnPremisePage");
    }

    [Fact]
    public void J03_LoginOnPremise()
    {
        Snackbars();
        // again: true forces a full sign-in through the login pages even when already logged in
        // on-premise, so the stored endpoint and token checked below come from this login.
        LoginOnPremise(again: true);
        Assert.False(Saw(T("LoginExpireSoon")));
        Assert.Equal(LoginType.OnPremise, App.loginType);
        Assert.Equal(AppFixture.Url, App.startUpApplicationService.GetServerData().Result.EndPoint);
        Assert.False(string.IsNullOrEmpty(App.startUpApplicationService.GetTokenData().Result?.Token));
        // The flyout header shows the branch number in parentheses before the branch name.
        Screen.Menu();
        Assert.Contains("(1) Κεντρικό", Shown);
    }

    [Fact]
    public void J04_RenewAnExpiringLogin()
    {
        // A server below API 1.4.0.0 signs in through api/login, which gives no refresh token.
        AppFixture.Seed.ApiVersion = "1.3.0.0";
        try
        {
            Snackbars();
            LoginOnPremise(again: true);
        }
        finally
        {
            // Restored before the waits below, so a failing assertion cannot leave later logins on
            // the older API. The session already made keeps its missing refresh token.
            AppFixture.Seed.ApiVersion = "1.4.0.0";
        }
        // Snackbars() cleared earlier events, so only this login's expiry warning matches. Its
        // action reopens the on-premise login with the VAT still filled in.
        WaitFor(() => Saw(T("LoginExpireSoon")));
        Tap("snackbar action");
        WaitForPage("LoginOnPremisePage");
        Assert.Contains("094012348", Shown);
        Type("entry (e.g. user@example.com)", "admin");
        Type("password", "admin123");
        // The shell in place before signing in, compared in the wait below.
        var shell = HostPlatform.Window.Page;
        Tap("Sign in");
        // The login ends on a new shell (half a second after the old one shows MainPage) and its update question.
        WaitFor(() => HostPlatform.Window.Page != shell && PageName == "MainPage");
        Answer("Later");
        // The renewal went through the newer API, which stores a refresh token.
        Assert.NotNull(App.startUpApplicationService.GetTokenData().Result.JwtRefreshToken);
    }

    [Fact]
    public void J05_LoginSSOWithBranchChoice()
    {
        // Name and branch list are saved and put back in finally, since every test shares the
        // seed.
        var company = AppFixture.Seed.Company;
        var (name, branches) = (company.Name, company.Branches);
        try
        {
            // A company without a name does not complete the sign-on.
            company.Name = "";
            LoggedOut();
            Tap("Login with Smart Ergani");
            Type("entry (e.g. user@example.com)", "nikos@example.com");
            Type("password", "Nikos#2026");
            Tap("Sign in");
            WaitFor(() => Shown.Contains(T("IncompleteCompanyInformation")));
            Assert.Equal(("LoginSSOPage", LoginType.LogedOut), (PageName, App.loginType));
            // With one subscription and one branch the sign-on ends at once and keeps that subscription.
            company.Name = name;
            company.Branches = branches.Take(1).ToList();
            // Tapped again on the same page without retyping: the entries still hold the
            // credentials.
            Tap("Sign in");
            WaitForPage("MainPage");
            Answer("Later");
            // The sign-on stores exactly one subscription record.
            Assert.Equal("tenant-101", Assert.Single(Get<IDBStorage>().GetAllItemsAsync<SubscriptionData>().Result).AppIdentifier);
        }
        finally { (company.Name, company.Branches) = (name, branches); }
        // The second account has several subscriptions and branches, so the app asks for the
        // subscription first and then the branch.
        LoggedOut();
        Tap("Login with Smart Ergani");
        Type("entry (e.g. user@example.com)", "eleni@example.com");
        Type("password", "Eleni#2026");
        Tap("Sign in");
        WaitFor(() => Shown.Contains("Αποθήκη Πειραιά - Κάρτα"));
        Tap("Αποθήκη Πειραιά - Κάρτα");
        WaitFor(() => Shown.Contains("Υποκατάστημα Πειραιά"));
        Tap("Υποκατάστημα Πειραιά");
        WaitForPage("MainPage");
        // Branch number "2" and the identifier show that both choices were stored.
        Assert.Equal((LoginType.SSO, "2", "tenant-302"), (App.loginType, App.CompanyView.BranchΑΑ, App.profile.AppIdentifier));
    }

    [Fact]
    public void J06_EnterTheResentOneTimeCode()
    {
        // The seeded account whose recipient is changed for the first send and reset in finally.
        var maria = AppFixture.Seed.Accounts.First(a => a.Email == "maria@example.com");
        LoggedOut();
        Tap("Login with Smart Ergani");
        Type("entry (e.g. user@example.com)", "maria@example.com");
        Type("password", "Maria#2026");
        // A recipient whose name is shorter than the three letters left unmasked.
        maria.Recipient = "mo@example.com";
        try
        {
            Tap("Sign in");
            WaitForPage("OTPPage");
            WaitFor(() => Shown.Contains(T("EnterOTPCode") + "mo@example.com"));
        }
        finally { maria.Recipient = "maria@example.com"; }
        // The resend goes out after the recipient was reset. Only the newest code is typed, so
        // logging in shows the resent code is accepted.
        Tap(T("ResendPassword"));
        // Waits until the log holds two codes for this account. TakeLast(2) in Otps keeps the
        // latest pair even if earlier tests logged codes.
        WaitFor(() => Otps().Count == 2);
        foreach (var d in Otps()[1]) Tap($"\"{d}\"");
        WaitFor(() => Shown.Contains("Κεντρικό"));
        Tap("Κεντρικό");
        WaitForPage("MainPage");
        Assert.Equal(LoginType.SSO, App.loginType);
    }

    /// <summary>
    /// Reads codes from everything written to the console, which the fixture's Tee captures. Group
    /// 1 of each match is the six-digit code.
    /// </summary>
    static List<string> Otps() => System.Text.RegularExpressions.Regex.Matches(AppFixture.ConsoleLog.ToString(), @"OTP for maria@example.com sent to \S+: (\d{6})")
        .Select(m => m.Groups[1].Value).TakeLast(2).ToList();

    [Fact]
    public void J07_CheckInWithTheCamera()
    {
        // Reuses an on-premise session that is already open and just returns to the home page.
        LoginOnPremise();
        var vat = NewVat();
        Tap(T("Attendance"));
        ScanPage();
        // Qr puts this VAT into the scanned text, so the only row found by that VAT is the one
        // this scan made.
        Scan(Qr(vat));
        WaitForPage("QRCodeResultPage");
        Assert.Contains(T("StatementSuccessful"), Shown);
        var row = Assert.Single(Rows(vat));
        // Attendance stores an arrival; Checkout, in J08, stores a leave.
        Assert.Equal((EmployeeAction.Arrival, CheckInStatus.Success), (row.InOut, row.checkInStatus));
    }

    [Fact]
    public void J08_CheckOutWithTheCamera()
    {
        LoginOnPremise();
        var vat = NewVat();
        Tap(T("Checkout"));
        ScanPage();
        Scan(Qr(vat));
        WaitForPage("QRCodeResultPage");
        var row = Assert.Single(Rows(vat));
        Assert.Equal((EmployeeAction.Leave, CheckInStatus.Success), (row.InOut, row.checkInStatus));
    }

    [Fact]
    public void J09_CheckInWithTheDatalogicTrigger()
    {
        LoginOnPremise();
        var vat = NewVat();
        // Native camera type and quick mode send this device to ScanNewQRCodePage, and the result
        // page's new-statement button back to it, as the waits below check.
        App.settingsData.CameraViewType = (int)CameraViewType.Native;
        App.settingsData.IsQuickModeEnabled = true;
        var phone = HostPlatform.Options;
        // Reinstalls the platform as the named scanner device with the same data folder and
        // server, so the app's data stays. The earlier options come back in finally.
        HostPlatform.Install(new HostOptions { Device = "datalogic", DataDir = phone.DataDir, ServerUrl = phone.ServerUrl });
        try
        {
            Tap(T("Attendance"));
            WaitForPage("ScanNewQRCodePage");
            // Text as the device's trigger reads it: a prefix before the QR fields. The stored row
            // shows the app took the VAT from it.
            Scan("datalogic prefix erg|nm:Νίκος;ln:Δοκιμής;afm:" + vat + ";id:E094012348");
            WaitForPage("QRCodeResultPage");
            Tap(T("NewStatement"));
            WaitForPage("ScanNewQRCodePage");
        }
        finally { HostPlatform.Install(phone); App.settingsData.IsQuickModeEnabled = false; }
        Assert.Equal(CheckInStatus.Success, Assert.Single(Rows(vat)).checkInStatus);
    }

    [Fact]
    public void J10_ScanPageSwitchesToDeparture()
    {
        LoginOnPremise();
        var vat = NewVat();
        Tap(T("Attendance"));
        ScanPage();
        // The arrow image on the scan page switches the action, so this scan is stored as a leave.
        Tap("left_green.png");
        Scan(Qr(vat));
        WaitForPage("QRCodeResultPage");
        Assert.Equal(EmployeeAction.Leave, Assert.Single(Rows(vat)).InOut);
    }

    [Fact]
    public void J11_CancelACheckWithinFiveSeconds()
    {
        LoginOnPremise();
        var vat = NewVat();
        // A re-login may still be replacing App.settingsData: the flag is set until the object stays.
        WaitFor(() => { var s = App.settingsData; s.MustShowIntermediateConfirmationPage = true; Settle(); return s == App.settingsData; });
        try
        {
            Tap(T("Attendance"));
            ScanPage();
            // Checked after the scan page opens, so a settings object replaced by a late re-login
            // fails here and not later.
            Assert.True(App.settingsData.MustShowIntermediateConfirmationPage);
            Scan(Qr(vat));
            WaitForPage("CheckInOutConfirmationPage");
            // Started when the confirmation shows, so the sleep waits only for what is left of 5.5
            // s. For example, 1.2 s spent cancelling leaves a sleep of 4.3 s.
            var shown = System.Diagnostics.Stopwatch.StartNew();
            Tap(T("Cancel"));
            WaitForPage("MainPage");
            // Past the five seconds after which the page would have sent the check.
            Thread.Sleep(Math.Max(0, 5500 - (int)shown.ElapsedMilliseconds));
            // No row means the cancel stopped the send, not just delayed it.
            Assert.Empty(Rows(vat));
        }
        finally { App.settingsData.MustShowIntermediateConfirmationPage = false; }
    }

    [Fact]
    public void J12_ResultPageStartsANewCheck()
    {
        LoginOnPremise();
        Tap(T("Attendance"));
        ScanPage();
        // The test reads back no row, so a fixed VAT will do.
        Scan(Qr("12345678"));
        WaitForPage("QRCodeResultPage");
        Tap(T("NewStatement"));
        // In the camera flow, New statement returns home; in J09's quick mode it reopened the scan
        // page instead.
        WaitForPage("MainPage");
    }

    [Fact]
    public void J13_ConfirmACheckTheServerWarnsAbout()
    {
        LoginOnPremise();
        var vat = NewVat();
        // An arrival sent an hour earlier through the app's own check service, so the next arrival
        // for this VAT brings up AlertPage.
        Get<Services.InOutService.ICheckInOutService>().InOutService(new HRMobileAPIs.Entities.Employee { afm = vat, nm = "Α", ln = "Β", id = "E094012348" }, EmployeeAction.Arrival, DateTime.Now.AddHours(-1)).Wait();
        Tap(T("Attendance"));
        ScanPage();
        Scan(Qr(vat));
        WaitForPage("AlertPage");
        // Continuing past the warning still sends the check and ends on success.
        Tap(T("Continue"));
        WaitForPage("QRCodeResultPage");
        Assert.Contains(T("StatementSuccessful"), Shown);
    }

    [Fact]
    public void J14_StoreOfflineThenSyncAndPurge()
    {
        LoginOnPremise();
        var vat = NewVat();
        // The live endpoint is saved and replaced, so the scan and the first sync do not reach the
        // test server. Finally restores it.
        var server = App.serverData.EndPoint;
        App.serverData.EndPoint = "https://127.0.0.1:1";
        try
        {
            Tap(T("Attendance"));
            ScanPage();
            Scan(Qr(vat));
            WaitForPage("QRCodeResultPage");
            // A marker: a sync that reaches no server leaves LastCheck as it was.
            Preferences.Set("LastCheck", "-");
            Get<ISyncService>().SyncPendingData().Wait();
            Assert.Equal("-", Preferences.Get("LastCheck", ""));
        }
        finally { App.serverData.EndPoint = server; }
        // The endpoint is back here, and the row stays pending until the next sync.
        Assert.Equal(CheckInStatus.Pending, Assert.Single(Rows(vat)).checkInStatus);
        Get<ISyncService>().SyncPendingData().Wait();
        // After success the row is kept, stamped with the time it stopped being pending, and
        // LastCheck is updated.
        Assert.NotNull(Assert.Single(Rows(vat)).WasPendingBecameSuccessDate);
        Assert.NotEqual("-", Preferences.Get("LastCheck", ""));
        var store = Get<IDBStoreCheckInsOut<CheckInOutLog>>();
        // An eight-day-old successful row for this VAT, and LastDeleted set to yesterday. After
        // the purge only the fresh row is left.
        store.AddItemAsync(new CheckInOutLog { EmpVat = vat, CreationDate = DateTime.Now.AddDays(-8), checkInStatus = CheckInStatus.Success }).Wait();
        Preferences.Set("LastDeleted", DateTime.Today.AddDays(-1));
        Get<ISyncService>().DeleteOldDataAsync().Wait();
        Assert.Single(Rows(vat));
        // A row the server still does not take (no VAT: 400) stays pending, and the sync says so.
        var stuck = new CheckInOutLog { ID_Ergani = "E094012348", nm = "Α", ln = "Β", empId = "E094012348", InOut = EmployeeAction.Arrival, CreationDate = DateTime.Now.AddMinutes(-5), checkInStatus = CheckInStatus.Pending, CFR = 2 };
        store.AddItemAsync(stuck).Wait();
        // Item1 of the sync result is false when a row could not be sent. The row is deleted in
        // finally so it stays out of later syncs.
        try { Assert.False(Get<ISyncService>().SyncPendingData().Result.Item1); }
        finally { store.DeleteItemAsync(stuck.Id).Wait(); }
    }

    [Fact]
    public void J15_SyncByHandFromTheMenu()
    {
        LoginOnPremise();
        var vat = NewVat();
        // A pending row, half an hour old, with the fields a send needs, placed directly in the
        // store for the menu's sync.
        Get<IDBStoreCheckInsOut<CheckInOutLog>>().AddItemAsync(new CheckInOutLog { EmpVat = vat, ID_Ergani = "E094012348", nm = "Α", ln = "Β", empId = "E094012348", InOut = EmployeeAction.Arrival, CreationDate = DateTime.Now.AddMinutes(-30), checkInStatus = CheckInStatus.Pending, CFR = 2 }).Wait();
        Snackbars();
        Menu(T("Sync"));
        // The success shows as a snackbar event; clearing events first keeps older ones from
        // matching.
        WaitFor(() => Saw(T("SuccessfulSynchronization")));
        Assert.Equal(CheckInStatus.Success, Assert.Single(Rows(vat)).checkInStatus);
    }

    [Fact]
    public void J16_StatementsHistoryListsAndFiltersPending()
    {
        LoginOnPremise();
        var vat = NewVat();
        Get<IDBStoreCheckInsOut<CheckInOutLog>>().AddItemAsync(new CheckInOutLog { EmpVat = vat, EmpName = "Εκκρεμής Δήλωση", InOut = EmployeeAction.Arrival, CreationDate = DateTime.Now, checkInStatus = CheckInStatus.Pending, CFR = 7 }).Wait();
        // With the PIN off, no PIN page stands between the menu and the history; J21 shows that
        // page when a PIN is on.
        PinOff();
        Menu(T("Statements"));
        WaitForPage("StatementsHistoryPage");
        Assert.Contains("row", Shown);
        // Option 1 of the filter picker keeps only pending rows, as the check that every shown row
        // reads Pending confirms.
        Screen.Pick("picker", "1");
        Settle();
        // List rows are the description lines containing "] row ", each checked on its own.
        var rows = Shown.Split('\n').Where(l => l.Contains("] row ")).ToList();
        Assert.NotEmpty(rows);
        Assert.All(rows, r => Assert.Contains(T("Pending"), r));
    }

    [Fact]
    public void J17_EnablePin()
    {
        LoginOnPremise();
        // Activation needs the PIN off first. The credentials page confirms the on-premise user
        // before a PIN is chosen.
        PinOff();
        Menu(T("ApplicationPIN"));
        Tap(T("Activation"));
        Credentials();
        // The new PIN is entered, then repeated.
        Pin("1357");
        Pin("1357");
        WaitForPage("ApplicationPinManagementPage");
        Assert.Equal(("1357", PinCodeStatus.Enabled), StoredPin());
        // Read straight from the database: the stored column decrypts to the chosen digits.
        var stored = Get<Services.Storage.Factory.ILocalDatabaseService>().GetDb().Result.ExecuteScalarAsync<string>("SELECT PinCode FROM ApplicationPin").Result;
        Assert.Equal("1357", stored.Decrypt());
    }

    [Fact]
    public void J18_DisablePin()
    {
        LoginOnPremise();
        PinOn("2468");
        Menu(T("ApplicationPIN"));
        Tap(T("Deactivation"));
        // Deactivation asks only for the current PIN.
        Pin("2468");
        WaitForPage("ApplicationPinManagementPage");
        Assert.Equal(PinCodeStatus.Disabled, StoredPin().Item2);
    }

    [Fact]
    public void J19_ChangePin()
    {
        LoginOnPremise();
        PinOn("2468");
        Menu(T("ApplicationPIN"));
        Tap(T("ChangePIN"));
        // Old PIN first, then the new one and its repeat.
        Pin("2468");
        Pin("9753");
        Pin("9753");
        WaitForPage("ApplicationPinManagementPage");
        Assert.Equal(("9753", PinCodeStatus.Enabled), StoredPin());
    }

    [Fact]
    public void J20_ForgetPinAndSetANewOne()
    {
        LoginOnPremise();
        PinOn("2468");
        Menu(T("ApplicationPIN"));
        Tap(T("ForgotMyPIN"));
        // A forgotten PIN is replaced after the credentials, without the old PIN.
        Credentials();
        Pin("8642");
        Pin("8642");
        WaitForPage("ApplicationPinManagementPage");
        Assert.Equal(("8642", PinCodeStatus.Enabled), StoredPin());
    }

    [Fact]
    public void J21_UnlockStatementsWithPin()
    {
        LoginOnPremise();
        PinOn("2468");
        Menu(T("Statements"));
        // With a PIN on, the history opens only after the PIN page.
        WaitForPage("PinPage");
        Pin("2468");
        WaitForPage("StatementsHistoryPage");
    }

    [Fact]
    public void J22_ChangeASettingThatIsKept()
    {
        LoginOnPremise();
        PinOff();
        Menu(T("Settings"));
        WaitForPage("SettingsPage");
        // Picks option 1 of the picker showing "Both"; the stored settings then read it as
        // check-in only.
        Screen.Pick("Both", "1");
        Home();
        // Read back from storage rather than memory, so the choice was saved.
        Assert.Equal(Device3ModeType.OnlyCheckIn, App.startUpApplicationService.GetAndInitAppSettings().Result.Device3ModeType);
        Tap(T("Checkout"));
        // In this mode Checkout does nothing, and the home page stays.
        Assert.Equal("MainPage", PageName);
        // Both-ways mode is restored in memory and in storage for later tests.
        App.settingsData.Device3ModeType = Device3ModeType.BothWays;
        App.startUpApplicationService.AddSettingsData(App.settingsData).Wait();
    }

    [Fact]
    public void J23_ChangeTheLanguage()
    {
        LoginOnPremise();
        PinOff();
        // The Settings text in the current language, to compare after the switch.
        var settings = T("Settings");
        try
        {
            // Option 0 of the language picker turns the texts Greek: T returns the new words and
            // the menu shows the Greek heading. Language(1) in finally switches back.
            Language(0);
            Assert.NotEqual(settings, T("Settings"));
            Screen.Menu();
            Assert.Contains("Ρυθμίσεις", Shown);
        }
        finally { Language(1); }
    }

    static void Language(int index)
    {
        Menu(T("Settings"));
        WaitForPage("SettingsPage");
        Screen.Describe();
        // The language picker is found by its label, which names Greek in the current language;
        // index is the option to pick.
        Assert.True(Screen.Pick(Screen.Items.First(i => i.Kind.Contains(T("Greek"))).Index.ToString(), index.ToString()));
        Home();
    }

    [Fact]
    public void J24_ViewProfileDetails()
    {
        LoginOnPremise();
        OpenProfile();
        Assert.Contains("Δοκιμαστική Εταιρεία Α.Ε.", Shown);
        Assert.Contains(AppFixture.Url, Shown);
        Assert.Contains(T("Annex_"), Shown);
        // After an SSO login the account is shown, without the branch row and the refresh button.
        LoginSSO("Κεντρικό");
        PinOff();
        Menu(T("Settings"));
        // After SSO, the settings row leading to the profile shows the account's address in place
        // of the server address.
        Tap("nikos@example.com");
        WaitForPage("ProfileDetailsPage");
        Assert.Contains("Δοκιμαστική Εταιρεία - Κάρτα", Shown);
        Assert.DoesNotContain(T("Annex_"), Shown);
        Assert.DoesNotContain("arrows_rotate_reg.png", Shown);
    }

    [Fact]
    public void J25_RefreshCompanyData()
    {
        LoginOnPremise();
        // A stale name in memory, so only a refresh from the server brings back the seeded one.
        App.CompanyView.CompanyName = "Παλιό όνομα";
        OpenProfile();
        Snackbars();
        // The rotate image is the refresh button; J24 shows it is absent after SSO.
        Tap("arrows_rotate_reg.png");
        WaitFor(() => Saw(T("AccountDetailsUpdatedSuccessfully")));
        Assert.Equal("Δοκιμαστική Εταιρεία Α.Ε.", App.CompanyView.CompanyName);
    }

    [Fact]
    public void J26_LogOutClearsTheStoredLogin()
    {
        LoginOnPremise();
        OpenProfile();
        Tap(T("LogOut"));
        // Yes confirms the logout alert.
        Answer(T("Yes"));
        WaitForPage("LoginSelectionTypePage");
        Assert.Equal(LoginType.LogedOut, App.loginType);
        Assert.True(string.IsNullOrEmpty(App.startUpApplicationService.GetTokenData().Result?.Token));
        Assert.True(string.IsNullOrEmpty(App.startUpApplicationService.GetServerData().Result?.EndPoint));
    }

    [Fact]
    public void J27_SupportSendsLogsAndOpensAnyDesk()
    {
        LoginOnPremise();
        // Writes a log entry before the support page sends the logs.
        Serilog.Log.Information("support test");
        Snackbars();
        Menu("Need help?");
        WaitForPage("SupportPage");
        Tap("Install AnyDesk");
        Tap("Send information");
        // The platform records the composed mail and each opened link as events. The "opened: "
        // event comes from the install link.
        WaitFor(() => Saw("mail composed"));
        Assert.True(Saw("opened: "), string.Join("\n", HostPlatform.Events));
    }

    [Fact]
    public void J28_UsageInstructionsPopup()
    {
        LoginOnPremise();
        Tap(T("InstructionsForUse"));
        // The instructions open as a popup on the Mopups stack, not as a page, so the stack count
        // is what the test waits for.
        WaitFor(() => Mopups.Services.MopupService.Instance.PopupStack.Count == 1);
        Assert.Contains(T("UsageInstructionsTitle"), Shown);
    }

    [Fact]
    public void J29_UpdateOpensTheStore()
    {
        Snackbars();
        // SignInOnPremise stops on the home page with the update question still open; this test
        // answers it.
        SignInOnPremise();
        Answer(T("UpdateAppOk"));
        // Accepting the update opens the store link, recorded as an "opened: " event.
        WaitFor(() => Saw("opened: "));
    }

    [Fact]
    public void J30_NoConnectionIconAndPopup()
    {
        LoginOnPremise();
        var server = App.serverData.EndPoint;
        App.serverData.EndPoint = "https://127.0.0.1:1";
        try
        {
            Get<IDBStoreCheckInsOut<CheckInOutLog>>().AddItemAsync(new CheckInOutLog { EmpVat = NewVat(), ID_Ergani = "E094012348", nm = "Α", ln = "Β", empId = "E094012348", InOut = EmployeeAction.Arrival, CreationDate = DateTime.Now, checkInStatus = CheckInStatus.Pending, CFR = 2 }).Wait();
            // A sync that fails with a pending row waiting is what turns on the no-connection
            // icon.
            Get<ISyncService>().SyncPendingData().Wait();
            Menu("Need help?");
            WaitForPage("SupportPage");
            // The icon on the support page opens an alert.
            Tap("wifi_slash_reg.png");
            WaitFor(() => HostPlatform.Alerts.Count > 0);
        }
        finally { App.serverData.EndPoint = server; Home(); }
        // Back on the home page, hidden meanwhile: the next sync clears its icon.
        Assert.Contains("wifi_slash_reg.png", Shown);
        // The endpoint is restored, so this sync succeeds and the icon goes away.
        Get<ISyncService>().SyncPendingData().Wait();
        WaitFor(() => !Shown.Contains("wifi_slash_reg.png"));
    }

    [Fact]
    public void J31_BackButton()
    {
        LoginOnPremise();
        Tap(T("Attendance"));
        ScanPage();
        // Screen.Back acts as the device's back button.
        Screen.Back();
        WaitForPage("MainPage");
    }

    [Fact]
    public void J32_FlyoutHeaderAndHome()
    {
        LoginOnPremise();
        Screen.Menu();
        Assert.Contains("VAT: 094012348", Shown);
        Tap(T("Home"));
        // Read on the UI thread through HostPlatform.Ui, which returns the value.
        Assert.False(HostPlatform.Ui(() => Shell.Current.FlyoutIsPresented));
        Assert.Equal("MainPage", PageName);
        // A new login in the same run shows its own branch.
        LoginSSO("Υποκατάστημα Πειραιά");
        Screen.Menu();
        // The header follows the new login and does not keep the earlier branch.
        Assert.Contains("(2) Υποκατάστημα Πειραιά", Shown);
    }

    [Fact]
    public void J33_OnPremiseLoginNeedsAKnownDevice()
    {
        // The host's device name is removed from the server's known devices, so the on-premise
        // login is refused. Finally adds it back.
        AppFixture.Seed.Devices.Remove(DeviceInfo.Current.Name);
        try
        {
            Snackbars();
            SignInOnPremise(toHome: false);
            WaitFor(() => Saw(T("DeviceNotIdentified")));
            // One more settle, so a navigation that came late after the message would show before
            // the page check.
            Settle();
            Assert.Equal("LoginOnPremisePage", PageName);
        }
        finally
        {
            AppFixture.Seed.Devices.Add(DeviceInfo.Current.Name);
        }
        LoginOnPremise(again: true);
        Assert.True(App.profile.NeedsDeviceCheck);
    }

    [Fact]
    public void J16_StatementsHistoryNextPageAndPullToRefresh()
    {
        LoginOnPremise();
        var store = Get<IDBStoreCheckInsOut<CheckInOutLog>>();
        // Eleven new rows, one more than the ten of the first page, so a second page exists
        // whatever else is stored.
        for (int i = 0; i < 11; i++) store.AddItemAsync(new CheckInOutLog { EmpVat = NewVat(), EmpName = "Σελίδα", CreationDate = DateTime.Now, checkInStatus = CheckInStatus.Success }).Wait();
        PinOff();
        Menu(T("Statements"));
        WaitForPage("StatementsHistoryPage");
        int Shows() => Shown.Split('\n').Count(l => l.Contains("] row "));
        Assert.Equal(10, Shows());
        // Scrolling to the end loads the next page.
        Assert.True(Screen.Scroll());
        Settle();
        Assert.True(Shows() > 10);
        var vat = NewVat();
        // A row one minute ahead must be on the reloaded first page, which is back to ten rows
        // after the pull-to-refresh.
        store.AddItemAsync(new CheckInOutLog { EmpVat = vat, CreationDate = DateTime.Now.AddMinutes(1), checkInStatus = CheckInStatus.Success }).Wait();
        Assert.True(Screen.Refresh());
        Settle();
        Assert.Equal(10, Shows());
        Assert.Contains(vat, Shown);
    }
}
