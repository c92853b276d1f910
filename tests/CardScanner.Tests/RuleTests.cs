/*
 * Exercises the app's rules through its real services, which are resolved with Get and driven by
 * the helpers imported statically from Driver. The tests belong to the "app" xUnit collection, so
 * they don't run in parallel with other tests that share App's global state. Several tests change
 * global fields such as loginType, tokenData, HRAPIVersion, serverData.EndPoint and settingsData,
 * and restore them in finally blocks so later tests start from the logged-in setup. Canned is a
 * loopback HTTP server that replays queued replies in order, which lets the REST client's handling
 * of each status be checked without a real backend.
 */
using System.Net;
using System.Text;
using CardScanner.Extensions;
using CardScanner.Helpers;
using CardScanner.Models.LocalStorage;
using CardScanner.Services.InOutService;
using CardScanner.Services.Login;
using CardScanner.Services.RestFactory;
using CardScanner.Services.Storage;
using CardScanner.Services.SyncDataService;
using CardScanner.Utilities;
using HRMobileAPIs.Commons;
using HRMobileAPIs.DTO.HRAPI;
using HRMobileAPIs.DTO.SmartErgani;
using HRMobileAPIs.Entities;
using Xunit;
using static CardScanner.Tests.Driver;

namespace CardScanner.Tests;

// The rules the jobs rest on, called through the app's own classes.
[Collection("app")]
public class RuleTests
{
    /// <summary>
    /// Text before the bar is dropped, and text without a bar is read whole. The result is null
    /// when nm is missing, when a fifth key is added, or when a part has no colon. An unknown key
    /// still parses but leaves id unset, and afm is not validated here.
    /// </summary>
    [Fact]
    public void QrText_NeedsFourKeyedPartsAfterTheBar()
    {
        var e = Utils.DeserializeQRCodeText("erg|nm:Γιώργος;ln:Παπάς;afm:111222336;id:E094012348");
        Assert.Equal(("Γιώργος", "Παπάς", "111222336", "E094012348"), (e.nm, e.ln, e.afm, e.id));
        Assert.Equal("111222336", Utils.DeserializeQRCodeText("nm:Α;ln:Β;afm:111222336;id:E1").afm);
        Assert.Null(Utils.DeserializeQRCodeText("x|ln:Β;afm:111222336;id:E1"));
        Assert.Null(Utils.DeserializeQRCodeText("x|nm:Α;ln:Β;afm:111222336;id:E1;x:1"));
        Assert.Null(Utils.DeserializeQRCodeText("x|nm:Α;ln:Β;afm111222336;id:E1"));
        var unknown = Utils.DeserializeQRCodeText("x|nm:Α;ln:Β;afm:1;zz:E1");
        Assert.Null(unknown.id);
    }

    /// <summary>
    /// Only nine-digit strings can pass, and the last digit must agree with the first eight, so
    /// changing 8 to 7 fails. A short string, a letter, all zeros and an empty string are refused.
    /// </summary>
    [Fact]
    public void VatCheckDigit_IsMod11OfTheWeightedDigits()
    {
        Assert.True(Validators.ValidateAfm("094012348"));
        Assert.True(Validators.ValidateAfm("100000090"));
        Assert.False(Validators.ValidateAfm("094012347"));
        Assert.False(Validators.ValidateAfm("09401234"));
        Assert.False(Validators.ValidateAfm("09401234a"));
        Assert.False(Validators.ValidateAfm("000000000"));
        Assert.False(Validators.ValidateAfm(""));
    }

    [Fact]
    public void Versions_CompareNumericallyAndPickTheSigninRoute()
    {
        Assert.Equal(0, Utils.CompareHRAPIVersions("1.4.0.0", "1.4.0.0"));
        Assert.True(Utils.CompareHRAPIVersions("1.3.9.9", "1.4.0.0") < 0);
        Assert.True(Utils.CompareHRAPIVersions("1.10.0.0", "1.4.0.0") > 0);
        Assert.Equal(0, Utils.CompareHRAPIVersions(null, "1.4.0.0"));
        Assert.True(Validators.VersionComparison("2.0", "1.9"));
        Assert.False(Validators.VersionComparison("1.2", "1.10"));
    }

    /// <summary>
    /// Two encryptions of the same PIN differ, yet each decrypts back to it. Null encrypts to an
    /// empty string, and an empty string decrypts to one. PinCode hands back the plain value it was
    /// given.
    /// </summary>
    [Fact]
    public void Pin_EncryptsWithAFreshIvAndDecryptsBack()
    {
        Assert.NotEqual("1234".Encrypt(), "1234".Encrypt());
        Assert.Equal("1234", "1234".Encrypt().Decrypt());
        Assert.Equal("", ((string)null).Encrypt());
        Assert.Equal("", "".Decrypt());
        Assert.Equal("1234", new ApplicationPin { PinCode = "1234" }.PinCode);
    }

    /// <summary>
    /// The same status maps differently per login type. 202 and 406 are Pending on premise but
    /// Success and Failure under SSO. 409 asks for confirmation, and 500 under SSO stays Pending.
    /// </summary>
    [Theory]
    [InlineData(LoginType.OnPremise, 200, CheckInStatus.Success)]
    [InlineData(LoginType.OnPremise, 202, CheckInStatus.Pending)]
    [InlineData(LoginType.OnPremise, 409, CheckInStatus.NeedsConfirmation)]
    [InlineData(LoginType.OnPremise, 405, CheckInStatus.Failure)]
    [InlineData(LoginType.OnPremise, 406, CheckInStatus.Pending)]
    [InlineData(LoginType.SSO, 202, CheckInStatus.Success)]
    [InlineData(LoginType.SSO, 406, CheckInStatus.Failure)]
    [InlineData(LoginType.SSO, 500, CheckInStatus.Pending)]
    public void HttpStatus_MapsToCheckInStatusByLoginType(LoginType login, int status, CheckInStatus expected)
    {
        // GetStatus reads the global App.loginType, so each case sets it and restores it in
        // finally to leave other tests' login intact.
        var was = App.loginType;
        App.loginType = login;
        try { Assert.Equal(expected, Utils.GetStatus((HttpStatusCode)status)); }
        finally { App.loginType = was; }
    }

    /// <summary>
    /// Refusal goes by calendar minute, not by a 60-second window. 03:07:05 and 03:07:45 share a
    /// minute, so the second arrival gets AlreadyIn with the SameStatement text. A Leave in that
    /// same minute succeeds, and an arrival at 03:08:05 is not refused. The refused call stores no
    /// row, which leaves three.
    /// </summary>
    [Fact]
    public void SameMinute_SameActionIsRefusedLocally()
    {
        LoginOnPremise();
        var service = Get<ICheckInOutService>();
        var emp = new Employee { afm = NewVat(), nm = "Α", ln = "Β", id = "E094012348" };
        var at = DateTime.Today.AddHours(3).AddMinutes(7).AddSeconds(5);
        Assert.Equal(CheckInStatus.Success, service.InOutService(emp, EmployeeAction.Arrival, at).Result.checkInStatus);
        var again = service.InOutService(emp, EmployeeAction.Arrival, at.AddSeconds(40)).Result;
        Assert.Equal((CheckInStatus.AlreadyIn, T("SameStatement")), (again.checkInStatus, again.PostResult.ErrorMsg));
        Assert.Equal(CheckInStatus.Success, service.InOutService(emp, EmployeeAction.Leave, at.AddSeconds(41)).Result.checkInStatus);
        Assert.NotEqual(CheckInStatus.AlreadyIn, service.InOutService(emp, EmployeeAction.Arrival, at.AddSeconds(60)).Result.checkInStatus);
        Assert.Equal(3, Rows(emp.afm).Count);
    }

    /// <summary>
    /// The rows differ only in status and CFR. Pending with CFR 2 is resent and becomes Success.
    /// Pending with CFR 0 stays Pending. A Failure row is left alone, so
    /// WasPendingBecameSuccessDate stays null.
    /// </summary>
    [Fact]
    public void Sync_ResendsOnlyPendingRowsMarkedForResend()
    {
        LoginOnPremise();
        var store = Get<IDBStoreCheckInsOut<CheckInOutLog>>();
        CheckInOutLog Row(CheckInStatus status, int? cfr)
        {
            // CreationDate five minutes back puts each row in the past when the sync runs.
            var row = new CheckInOutLog { EmpVat = NewVat(), ID_Ergani = "E094012348", nm = "Α", ln = "Β", empId = "E094012348", InOut = EmployeeAction.Arrival, CreationDate = DateTime.Now.AddMinutes(-5), checkInStatus = status, CFR = cfr };
            store.AddItemAsync(row).Wait();
            return row;
        }
        var resent = Row(CheckInStatus.Pending, 2);
        var kept = Row(CheckInStatus.Pending, 0);
        var done = Row(CheckInStatus.Failure, 2);
        Assert.Equal((true, true), Get<ISyncService>().SyncPendingData().Result.ToValueTuple());
        Assert.Equal(CheckInStatus.Success, Rows(resent.EmpVat)[0].checkInStatus);
        Assert.Equal(CheckInStatus.Pending, Rows(kept.EmpVat)[0].checkInStatus);
        Assert.Null(Rows(done.EmpVat)[0].WasPendingBecameSuccessDate);
    }

    /// <summary>
    /// Expiry comes from the token's exp claim. A string that is not a JWT gives DateTime.MinValue,
    /// and the login token expires about 60 minutes out.
    /// </summary>
    [Fact]
    public void Token_ExpiryFromTheJwtDecidesTheRefresh()
    {
        LoginOnPremise();
        var (token, version) = (App.tokenData, App.HRAPIVersion);
        var login = Get<ILoginOnPremiseService>();
        // The finally restores the version. It restores the original token when the current one is
        // still that token or one built by Jwt. A token from the forced refresh is kept instead.
        try
        {
            Assert.Equal(DateTime.MinValue, new TokenData { Token = " " }.JwtExpiration);
            Assert.True(Math.Abs((token.JwtExpiration - DateTime.UtcNow.AddMinutes(60)).TotalMinutes) < 2);
            // A token far from expiry is kept, as the same instance, and the caller is told to
            // reloop.
            Assert.Equal(HandleAction.ReloopToProcess, login.GetValidToken().Result.handleAction);
            Assert.Same(token, App.tokenData);
            // A token four minutes from expiry, whose refresh token the server doesn't know, leads
            // to a plain on-premise login request.
            App.tokenData = new TokenData { Token = Jwt(DateTime.UtcNow.AddMinutes(4)), JwtRefreshToken = "unknown" };
            Assert.Equal(HandleAction.OnPremiseLoginSimply, login.GetValidToken().Result.handleAction);
            App.HRAPIVersion = "1.3.0.0";
            Assert.Equal(HandleAction.ReloopToProcessNoToken, login.GetValidToken().Result.handleAction);
            App.HRAPIVersion = version;
            App.tokenData = token;
            // forceRefresh replaces even a fresh token, and the new one is stored, so GetTokenData
            // returns a different token.
            Assert.Equal(HandleAction.ReloopToProcess, login.GetValidToken(forceRefresh: true).Result.handleAction);
            Assert.NotEqual(token.Token, App.startUpApplicationService.GetTokenData().Result.Token);
            // No token stored yet, as after a logout.
            var current = App.tokenData;
            App.tokenData = null;
            Assert.Equal(HandleAction.ReloopToProcessNoToken, login.GetValidToken().Result.handleAction);
            App.tokenData = current;
        }
        finally { App.HRAPIVersion = version; if (App.tokenData.Token == token.Token || App.tokenData.Token.StartsWith("eyJhbGciOiJub25l")) App.tokenData = token; }
    }

    /// <summary>
    /// Builds an unsigned JWT in base64url, with padding trimmed and + and / swapped. It carries
    /// only sub and exp, with exp in Unix seconds. The trailing dot leaves the signature empty.
    /// </summary>
    static string Jwt(DateTime exp)
    {
        static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        return B64("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + B64($"{{\"sub\":\"admin\",\"exp\":{new DateTimeOffset(exp).ToUnixTimeSeconds()}}}") + ".";
    }

    /// <summary>
    /// In OnlyCheckOut mode, tapping Attendance leaves the app on MainPage, while Checkout reaches
    /// the scan page. The finally resets BothWays and returns home, so later UI tests start from
    /// the main page.
    /// </summary>
    [Fact]
    public void Device3Mode_GatesTheArrivalAndDepartureTiles()
    {
        LoginOnPremise();
        App.settingsData.Device3ModeType = Device3ModeType.OnlyCheckOut;
        try
        {
            Tap(T("Attendance"));
            Assert.Equal("MainPage", PageName);
            Tap(T("Checkout"));
            ScanPage();
        }
        finally { App.settingsData.Device3ModeType = Device3ModeType.BothWays; Home(); }
    }

    /// <summary>
    /// Logout clears the PIN and the company list but leaves the check-in log. Logging in again to
    /// the same account keeps the single row.
    /// </summary>
    [Fact]
    public void Logout_DeletesTheLoginAndPinButKeepsTheSameAccountsLog()
    {
        LoginOnPremise();
        PinOn("1111");
        var vat = NewVat();
        Get<IDBStoreCheckInsOut<CheckInOutLog>>().AddItemAsync(new CheckInOutLog { EmpVat = vat, CreationDate = DateTime.Now, checkInStatus = CheckInStatus.Success }).Wait();
        Ui(Utils.LogOutActionAsync);
        // Any stored PIN with text maps to "pin" and fails the null check. A missing PIN object
        // and an empty code both pass.
        Assert.Null(App.applicationPinStorage.GetPinCodeAsync().Result?.PinCode is { Length: > 0 } ? "pin" : null);
        Assert.Empty(App.dbStoreCompanyView.GetItemsAsync().Result);
        Assert.Single(Rows(vat));
        LoginOnPremise(again: true);
        Assert.Single(Rows(vat));
    }

    /// <summary>
    /// A 2xx body lands in Data, and a JSON error body's fields land in RestObjectResult. A
    /// non-JSON error body is replaced by the ServerCommunicationError text. A call that can't
    /// connect reports HttpStatus -1.
    /// </summary>
    [Fact]
    public void RestClient_ReadsEachStatusAsTheCallersExpect()
    {
        using var server = new Canned();
        var rest = Get<IRestClient>();
        // A quoted version sent as text/plain is still read into ApiVersion.
        server.Next(200, "\"1.4.0.0\"", "text/plain");
        Assert.Equal("1.4.0.0", rest.GetAsync<ApiInfo>(server.Url, "api/GetApiVersion", CardScanner.HttpCallOptions.UnAuthorized).Result.Data.ApiVersion);
        server.Next(405, "{\"title\":\"Η σύνδεση έληξε\",\"status\":405}");
        Assert.Equal("Η σύνδεση έληξε", rest.GetAsync<ApiInfo>(server.Url, "api/x", CardScanner.HttpCallOptions.UnAuthorized).Result.RestObjectResult.title);
        server.Next(500, "<html>oops</html>", "text/html");
        var failed = rest.GetAsync<ApiInfo>(server.Url, "api/x", CardScanner.HttpCallOptions.UnAuthorized).Result;
        Assert.Equal((500, T("ServerCommunicationError")), (failed.HttpStatus, failed.RestObjectResult.title));
        server.Next(409, "{\"title\":\"ήδη\",\"status\":409,\"detail\":\"1\",\"instance\":\"in;12;1001\"}");
        var conflict = rest.PostAsync<CheckInOutResponse>(server.Url, "card/in", new { }, CardScanner.HttpCallOptions.UnAuthorized).Result;
        Assert.Equal((409, "1", "in;12;1001"), (conflict.HttpStatus, conflict.RestObjectResult.detail, conflict.RestObjectResult.instance));
        Assert.Equal(-1, rest.GetAsync<ApiInfo>("http://127.0.0.1:1", "api/x", CardScanner.HttpCallOptions.UnAuthorized).Result.HttpStatus);

        // The ESmart calls take only a path and use App.serverData.EndPoint, so the endpoint
        // points at the canned server and is restored in finally.
        LoginOnPremise();
        var endpoint = App.serverData.EndPoint;
        App.serverData.EndPoint = server.Url;
        try
        {
            // On an ESmart card post, a 409 body is read into Data, but a 200 with the same body
            // leaves Data null.
            server.Next(409, "{\"name\":\"Β Α\",\"message\":\"μήνυμα\"}");
            var card = rest.PostAsyncESmart<CheckInResponseSmart>("api/card", new { }).Result;
            Assert.Equal((409, "μήνυμα"), (card.HttpStatus, card.Data?.Message));
            server.Next(200, "{\"name\":\"Β Α\",\"message\":\"μήνυμα\"}");
            Assert.Null(rest.PostAsyncESmart<CheckInResponseSmart>("api/card", new { }).Result.Data);
            // A plain-text 406 lands in ErrorMsg and a JSON 401 in ApiErrors.Title. An HTML 401
            // still reports its status.
            server.Next(406, "Δεν υπάρχει ενεργή συνδρομή", "text/plain");
            var refused = rest.GetAsyncESmart<object>("api/company").Result;
            Assert.Equal((406, "Δεν υπάρχει ενεργή συνδρομή"), (refused.HttpStatus, refused.ErrorMsg));
            server.Next(401, "{\"title\":\"Μη εξουσιοδοτημένη\"}");
            var unauthorized = rest.GetAsyncESmart<object>("api/company").Result;
            Assert.Equal((401, "Μη εξουσιοδοτημένη"), (unauthorized.HttpStatus, unauthorized.ApiErrors.Title));
            server.Next(401, "<html>denied</html>", "text/html");
            Assert.Equal(401, rest.GetAsyncESmart<object>("api/company").Result.HttpStatus);
        }
        finally { App.serverData.EndPoint = endpoint; }
    }

    [Fact]
    public void DbStorage_AWriteThatFailsReturnsFalse()
    {
        // Employee has no table and no primary key.
        var storage = Get<IDBStorage>();
        // Add, update and delete each report a failed write as false; none of the three throws.
        Assert.False(storage.AddItemAsync(new Employee()).Result);
        Assert.False(storage.UpdateItemAsync(new Employee()).Result);
        Assert.False(storage.DeleteAllRows("NoSuchTable").Result);
    }

    /// <summary>A loopback HTTP server that answers each request with the next canned reply.</summary>
    sealed class Canned : IDisposable
    {
        readonly HttpListener listener = new();
        /// <summary>
        /// Next enqueues on the test thread and Serve dequeues on a pool thread, so both lock the
        /// queue.
        /// </summary>
        readonly Queue<(int, string, string)> replies = new();
        public string Url { get; }

        public Canned()
        {
            // Port 0 lets the OS pick a free port. The TcpListener is stopped at once so that
            // HttpListener can register the same port.
            var port = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // Serve runs in the background for the server's lifetime. The constructor returns once
            // listening has started.
            Task.Run(Serve);
        }

        public void Next(int status, string body, string type = "application/json") { lock (replies) replies.Enqueue((status, body, type)); }

        /// <summary>
        /// Handles one request at a time, in arrival order, and each request takes exactly one
        /// queued reply. A test must therefore call Next before every request it makes.
        /// </summary>
        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContextAsync throws after Dispose closes the listener, which ends the loop.
                try { ctx = await listener.GetContextAsync(); } catch { return; }
                (int status, string body, string type) reply;
                lock (replies) reply = replies.Dequeue();
                var bytes = Encoding.UTF8.GetBytes(reply.body);
                ctx.Response.StatusCode = reply.status;
                ctx.Response.ContentType = reply.type;
                await ctx.Response.OutputStream.WriteAsync(bytes);
                ctx.Response.Close();
            }
        }

        /// <summary>
        /// Closing the listener ends Serve's pending wait for a request.
        /// </summary>
        public void Dispose() => listener.Close();
    }
}
