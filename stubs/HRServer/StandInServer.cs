// Stand-in for the outside servers the app talks to (a plain working replacement, one HTTPS
// address for all): the on-premise HR API, the clocking gateway, the Kronos sign-in service and the
// app-store lookup.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace HRServer;

public static class StandInServer
{
    static readonly object CertLock = new();

    /// <summary>
    /// Starts the server on the given https address (port 0 picks a free one, read it from
    /// app.Urls) with the seed file given, or seed.json beside the assembly.
    /// </summary>
    public static async Task<WebApplication> StartAsync(string url, string seedFile = null)
    {
        seedFile ??= Path.Combine(AppContext.BaseDirectory, "seed.json");
        var state = new State(JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedFile), JsonSerializerOptions.Web));
        var cert = Certificate();

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = ["--hostBuilder:reloadConfigOnChange=false"], ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url).ConfigureKestrel(k => k.ConfigureHttpsDefaults(h => h.ServerCertificate = cert));
        builder.Services.AddSingleton(state);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping);
        var app = builder.Build();

        // One line per request; "//" (a server address typed with a trailing slash) is collapsed.
        app.Use(async (ctx, next) =>
        {
            ctx.Request.Path = new PathString(Regex.Replace(ctx.Request.Path.Value ?? "/", "/{2,}", "/"));
            await next();
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
        });
        app.UseRouting();

        OnPremise(app, state);
        Gateway(app, state);
        Kronos(app, state);
        app.MapGet("/lookup", (HttpContext ctx) =>
        {
            var known = state.Seed.App.BundleIds.Contains(ctx.Request.Query["bundleId"].ToString()) && ctx.Request.Query["country"] == "gr";
            return Results.Json(new { resultCount = known ? 1 : 0, results = known ? new[] { new { version = state.Seed.App.Version, trackId = state.Seed.App.TrackId } } : [] });
        });

        await app.StartAsync();
        return app;
    }

    #region On-premise HR API

    static void OnPremise(WebApplication app, State state)
    {
        var company = state.Seed.Company;
        app.MapGet("/api/GetApiVersion", () => Results.Json(new { apiVersion = state.Seed.ApiVersion }));

        app.MapPost("/api/signin", Task<IResult> (HttpContext ctx) => SignIn(ctx, state, true));
        // The older sign-in (API versions below 1.4.0.0) gives no refresh token.
        app.MapPost("/api/login", Task<IResult> (HttpContext ctx) => SignIn(ctx, state, false));

        app.MapPost("/api/refreshtoken", async (HttpContext ctx) =>
        {
            var req = await Body<RefreshOnPremise>(ctx);
            var old = state.Read(req?.Token, "onprem", allowExpired: true);
            if (old is null || state.SpendRefresh(req.Token, req.Refresh, "onprem") is null)
                return Problem(405, "Η σύνδεση έληξε. Συνδεθείτε ξανά.");
            var pair = state.IssuePair("onprem", (string)old["sub"], new() { ["afm"] = (string)old["afm"], ["code"] = (string)old["code"] });
            return Results.Json(new { token = pair.Token, refresh = pair.Refresh });
        });

        app.MapGet("/api/GetCompanyData", (HttpContext ctx) =>
        {
            var claims = Bearer(ctx, state, "onprem");
            if (claims is null) return Problem(401, "Μη εξουσιοδοτημένη πρόσβαση");
            var branch = company.Branches.First(b => b.Code == (string)claims["code"]);
            return Results.Json(new { companyID = company.CompanyId, erganiID = company.ErganiId, companyAFM = company.Afm, companyName = company.Name, branchΑΑ = branch.Code, branchName = branch.Name });
        });

        app.MapGet("/api/Getlogo", (HttpContext ctx) => Bearer(ctx, state, "onprem") is null ? Problem(401, "Μη εξουσιοδοτημένη πρόσβαση") : Results.Json(new { logo = company.Logo ?? "" }));
        app.MapGet("/api/GetBackendVersion", (HttpContext ctx) => Bearer(ctx, state, "onprem") is null ? Problem(401, "Μη εξουσιοδοτημένη πρόσβαση") : Results.Json(new { backendVersion = state.Seed.BackendVersion }));
        app.MapGet("/api/Needsdevicecheck", (HttpContext ctx) => Bearer(ctx, state, "onprem") is null ? Problem(401, "Μη εξουσιοδοτημένη πρόσβαση") : Results.Json(new { needsDeviceCheck = state.Seed.NeedsDeviceCheck }));
        app.MapPost("/api/isauthorized", async (HttpContext ctx) =>
        {
            if (Bearer(ctx, state, "onprem") is null) return Problem(401, "Μη εξουσιοδοτημένη πρόσβαση");
            var req = await Body<DeviceInfo>(ctx);
            return req is null ? Problem(400, "Λείπει η συσκευή") : Results.Json(new { isAuthorized = state.Seed.Devices.Contains(req.DeviceId) });
        });

        app.MapPost("/card/in", Task<IResult> (HttpContext ctx) => OnPremiseCard(ctx, state, true));
        app.MapPost("/card/out", Task<IResult> (HttpContext ctx) => OnPremiseCard(ctx, state, false));
    }

    static async Task<IResult> SignIn(HttpContext ctx, State state, bool withRefresh)
    {
        var req = await Body<LoginRequest>(ctx);
        var company = state.Seed.Company;
        if (req is null) return Problem(400, "Λείπουν στοιχεία σύνδεσης");
        if (!state.Seed.Users.Any(u => u.Username == req.Username && u.Password == req.Password))
            return Problem(401, "Λάθος όνομα χρήστη ή κωδικός");
        if (req.Afm != company.Afm || !company.Branches.Any(b => b.Code == req.Code))
            return Problem(401, "Λάθος ΑΦΜ εταιρείας ή κωδικός υποκαταστήματος");
        var pair = state.IssuePair("onprem", req.Username, new() { ["afm"] = req.Afm, ["code"] = req.Code });
        return withRefresh ? Results.Json(new { token = pair.Token, logo = company.Logo ?? "", refresh = pair.Refresh }) : Results.Json(new { token = pair.Token, logo = company.Logo ?? "" });
    }

    static async Task<IResult> OnPremiseCard(HttpContext ctx, State state, bool isIn)
    {
        var claims = Bearer(ctx, state, "onprem");
        if (claims is null) return Problem(401, "Μη εξουσιοδοτημένη πρόσβαση");
        var req = await Body<CardRequest>(ctx);
        var company = state.Seed.Company;
        if (req?.Afm is null || req.Dt == default) return Problem(400, "Ελλιπή στοιχεία κάρτας");
        if (req.Id != company.ErganiId) return Problem(405, "Η κάρτα δεν ανήκει σε αυτή την εταιρεία", "2");
        if (!State.ValidAfm(req.Afm)) return Problem(405, "Μη έγκυρο ΑΦΜ εργαζομένου", "2");

        var empId = state.EmployeeId(req.Afm);
        var name = $"{req.Ln} {req.Nm}";
        var dt = DateTime.SpecifyKind(req.Dt, DateTimeKind.Unspecified);
        var confirmed = req.CMPID == company.CompanyId && req.EMPID == empId;
        var last = Record(state, new Check(req.Afm, isIn, dt, (string)claims["code"]), confirmed);
        if (last is not null)
            return Problem(409, $"{name}: υπάρχει ήδη {Action(isIn)} στις {last.Dt:dd/MM/yyyy HH:mm}. Να καταχωρηθεί ξανά;", "1", $"{(isIn ? "in" : "out")};{company.CompanyId};{empId}");
        return Results.Json(new { success = true, name, dt, message = $"Καταχωρήθηκε {Action(isIn)}: {name}, {dt:dd/MM/yyyy HH:mm}", alertlevel = 0, alertcode = "", cmpid = company.CompanyId, empid = empId });
    }

    #endregion

    #region Clocking gateway

    static void Gateway(WebApplication app, State state)
    {
        var company = state.Seed.Company;
        app.MapGet("/health", () => Results.Text("Healthy", "text/plain"));

        app.MapGet("/api/company", (HttpContext ctx) =>
        {
            if (Bearer(ctx, state, "kronos") is not { } claims) return Problem(401, "Μη εξουσιοδοτημένη πρόσβαση");
            if (Tenant(ctx, state, claims) is null) return Results.Text("Δεν υπάρχει ενεργή συνδρομή για αυτόν τον λογαριασμό", "text/plain", statusCode: 406);
            return Results.Json(new { companyID = company.CompanyId, erganiID = company.ErganiId, companyAFM = company.Afm, companyName = company.Name, branches = company.Branches.Select(b => new { branchAA = b.Code, branchName = b.Name }) });
        });

        app.MapPost("/api/card", async (HttpContext ctx) =>
        {
            if (Bearer(ctx, state, "kronos") is not { } claims) return Problem(401, "Μη εξουσιοδοτημένη πρόσβαση");
            if (Tenant(ctx, state, claims) is not { } tenant) return Problem(403, "Η συνδρομή δεν είναι ενεργή");
            var card = await Body<GatewayCard>(ctx);
            if (card?.EAFM is null || card.Dt == default) return Problem(400, "Ελλιπή στοιχεία κάρτας");
            var name = $"{card.ELn} {card.ENm}";
            var refusal = card.Io is not (0 or 1) ? "Άγνωστη κίνηση"
                : card.CId != company.ErganiId ? "Η κάρτα δεν ανήκει σε αυτή την εταιρεία"
                : !company.Branches.Any(b => b.Code == card.BAA) ? "Άγνωστο υποκατάστημα"
                : !State.ValidAfm(card.EAFM) ? "Μη έγκυρο ΑΦΜ εργαζομένου" : null;
            if (refusal is not null) return Results.Json(new { name, message = refusal }, statusCode: 406);

            var isIn = card.Io == 0;
            var dt = DateTime.SpecifyKind(card.Dt, DateTimeKind.Unspecified);
            var key = $"{tenant}|{card.EAFM}|{card.Io}|{dt:O}";
            bool confirmed;
            lock (state.Warned) confirmed = state.Warned.Remove(key);
            var last = Record(state, new Check(card.EAFM, isIn, dt, card.BAA), confirmed);
            if (last is not null)
            {
                lock (state.Warned) state.Warned.Add(key);
                return Results.Json(new { name, message = $"{name}: υπάρχει ήδη {Action(isIn)} στις {last.Dt:dd/MM/yyyy HH:mm}. Να καταχωρηθεί ξανά;" }, statusCode: 409);
            }
            return Results.Json(new { name, message = $"Καταχωρήθηκε {Action(isIn)}: {name}, {dt:dd/MM/yyyy HH:mm}" }, statusCode: 202);
        });
    }

    /// <summary>The x-tenant-id when it names an active subscription of the signed-in account.</summary>
    static string Tenant(HttpContext ctx, State state, System.Text.Json.Nodes.JsonObject claims)
    {
        var tenant = ctx.Request.Headers["x-tenant-id"].ToString();
        var account = state.Seed.Accounts.FirstOrDefault(a => a.Email == (string)claims["sub"]);
        return account?.Subscriptions.Any(s => s.AppIdentifier == tenant && s.Status == state.Seed.ActiveStatus && s.ExpirationDate > DateTime.Now) == true ? tenant : null;
    }

    #endregion

    #region Kronos sign-in

    static void Kronos(WebApplication app, State state)
    {
        app.MapPost("/api/auth/login", async (HttpContext ctx) =>
        {
            var req = await Body<KronosCredentials>(ctx);
            if (string.IsNullOrWhiteSpace(req?.Email) || string.IsNullOrEmpty(req.Password)) return Problem(400, "Συμπληρώστε email και κωδικό");
            var account = state.Seed.Accounts.FirstOrDefault(a => string.Equals(a.Email, req.Email.Trim(), StringComparison.OrdinalIgnoreCase) && a.Password == req.Password);
            if (account is null) return Problem(401, "Λάθος email ή κωδικός");
            if (!account.TwoFactor) return AccessInfo(state, account, req.ItemFamilyAppIdentifier);
            var code = Challenge(state, account, req.ItemFamilyAppIdentifier);
            return Results.Json(new { jwt = (string)null, jwtExpiration = (DateTime?)null, jwtRefreshToken = (string)null, jwtRefreshTokenExpiration = (DateTime?)null, isMerchant = false, isSandbox = false, subscriptions = (object)null, twoFactorAuthenticationEnabled = true, authorizationCode = code, twoFactorRecipient = account.Recipient });
        });

        app.MapPost("/api/auth/verify-otp", async (HttpContext ctx) =>
        {
            var code = ctx.Request.Headers["AuthorizationCode"].ToString();
            var req = await Body<VerifyOtp>(ctx);
            OtpChallenge challenge;
            lock (state.Challenges)
            {
                if (!state.Challenges.TryGetValue(code, out challenge) || challenge.Expires < DateTime.UtcNow) return Problem(401, "Ο κωδικός εξουσιοδότησης έληξε. Συνδεθείτε ξανά.");
                if (challenge.Otp is null || req?.Token?.Trim() != challenge.Otp) return Problem(400, "Λάθος κωδικός μίας χρήσης");
                state.Challenges.Remove(code);
            }
            return AccessInfo(state, challenge.Account, challenge.Family);
        });

        app.MapGet("/api/auth/generate-otp", (HttpContext ctx) =>
        {
            var code = ctx.Request.Headers["AuthorizationCode"].ToString();
            OtpChallenge challenge;
            lock (state.Challenges)
                if (!state.Challenges.Remove(code, out challenge) || challenge.Expires < DateTime.UtcNow) return Problem(401, "Ο κωδικός εξουσιοδότησης έληξε. Συνδεθείτε ξανά.");
            // The sign-in keeps the code it was first given for further resends; only the new code
            // and its one-time code verify.
            var next = Challenge(state, challenge.Account, challenge.Family);
            lock (state.Challenges) state.Challenges[code] = state.Challenges[next] with { Otp = null };
            return Results.Text(next, "text/plain");
        });

        app.MapPost("/api/auth/refresh-token", async (HttpContext ctx) =>
        {
            var req = await Body<KronosRefresh>(ctx);
            var email = state.SpendRefresh(req?.Token, req?.RefreshToken, "kronos");
            var account = state.Seed.Accounts.FirstOrDefault(a => a.Email == email);
            if (account is null) return Problem(401, "Η σύνδεση έληξε. Συνδεθείτε ξανά.");
            var pair = state.IssuePair("kronos", account.Email);
            return Results.Json(new { jwt = pair.Token, jwtExpiration = pair.Expires, jwtRefreshToken = pair.Refresh, jwtRefreshTokenExpiration = pair.RefreshExpires, isMerchant = false, isSandbox = false, twoFactorAuthenticationEnabled = account.TwoFactor, authorizationCode = (string)null, twoFactorRecipient = (string)null });
        });
    }

    /// <summary>
    /// A new authorization code and a new one-time code, which is "sent" to the recipient by
    /// printing it.
    /// </summary>
    static string Challenge(State state, SeedAccount account, string family)
    {
        var code = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        var otp = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
        lock (state.Challenges) state.Challenges[code] = new OtpChallenge(account, otp, DateTime.UtcNow.AddMinutes(state.Seed.OtpMinutes), family);
        Console.WriteLine($"OTP for {account.Email} sent to {account.Recipient}: {otp}");
        return code;
    }

    static IResult AccessInfo(State state, SeedAccount account, string family)
    {
        var pair = state.IssuePair("kronos", account.Email);
        var subscriptions = account.Subscriptions.Where(s => family is null || s.Family == family).Select(s => new
        {
            id = s.Id, status = s.Status, itemIdentifier = s.ItemIdentifier, itemDescription = s.ItemDescription, name = s.Name,
            subscriptionUserId = account.Email, appIdentifier = s.AppIdentifier, url1 = (string)null, url2 = (string)null, itemImageUrl = (string)null,
            userDefText01 = (string)null, userDefText02 = (string)null, userDefText03 = (string)null, userDefText04 = (string)null,
            isDefault = s == account.Subscriptions[0], expirationDate = s.ExpirationDate, hasPendingNotifications = false
        });
        return Results.Json(new { jwt = pair.Token, jwtExpiration = pair.Expires, jwtRefreshToken = pair.Refresh, jwtRefreshTokenExpiration = pair.RefreshExpires, isMerchant = false, isSandbox = false, subscriptions, twoFactorAuthenticationEnabled = account.TwoFactor, authorizationCode = (string)null, twoFactorRecipient = (string)null });
    }

    #endregion

    #region Common

    /// <summary>
    /// Keeps a check unless it contradicts the employee's previous one (same direction) and was
    /// not confirmed; returns that previous check then. A check already kept is not kept twice.
    /// </summary>
    static Check Record(State state, Check check, bool confirmed)
    {
        lock (state.Checks)
        {
            if (state.Checks.Contains(check)) return null;
            var last = state.Checks.Where(c => c.Afm == check.Afm && c.Dt <= check.Dt).OrderBy(c => c.Dt).LastOrDefault();
            if (last is not null && last.In == check.In && !confirmed) return last;
            state.Checks.Add(check);
            return null;
        }
    }

    static string Action(bool isIn) => isIn ? "άφιξη" : "αποχώρηση";

    static System.Text.Json.Nodes.JsonObject Bearer(HttpContext ctx, State state, string kind)
    {
        var auth = ctx.Request.Headers.Authorization.ToString();
        return auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? state.Read(auth[7..].Trim(), kind) : null;
    }

    static async Task<T> Body<T>(HttpContext ctx) where T : class
    {
        try { return await ctx.Request.ReadFromJsonAsync<T>(); }
        catch (Exception ex) when (ex is JsonException or InvalidOperationException) { return null; }
    }

    static IResult Problem(int status, string title, string detail = null, string instance = null) =>
        Results.Json(new { type = "about:blank", title, status, detail, instance }, statusCode: status);

    /// <summary>
    /// The self-signed certificate for 127.0.0.1 and localhost, written as PEM (key beside it)
    /// before Kestrel starts, or the valid one already there.
    /// </summary>
    static X509Certificate2 Certificate()
    {
        var path = Environment.GetEnvironmentVariable("HRSERVER_CERT_FILE") is { Length: > 0 } p ? p : Path.Combine(Path.GetTempPath(), "cardscanner-hrserver.pem");
        var keyPath = path + ".key";
        lock (CertLock)
        {
            using var fileLock = LockFile(path + ".lock");
            try
            {
                if (File.Exists(path) && File.Exists(keyPath))
                {
                    var existing = X509Certificate2.CreateFromPemFile(path, keyPath);
                    if (existing.NotBefore <= DateTime.Now && existing.NotAfter > DateTime.Now.AddDays(1)) return existing;
                }
            }
            catch (CryptographicException) { }

            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var req = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256);
            var san = new SubjectAlternativeNameBuilder();
            san.AddIpAddress(IPAddress.Loopback);
            san.AddDnsName("localhost");
            req.CertificateExtensions.Add(san.Build());
            req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature, true));
            req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new System.Security.Cryptography.Oid("1.3.6.1.5.5.7.3.1")], false));
            using var cert = req.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            File.WriteAllText(keyPath, key.ExportPkcs8PrivateKeyPem());
            File.WriteAllText(path, cert.ExportCertificatePem());
            return X509Certificate2.CreateFromPemFile(path, keyPath);
        }
    }

    /// <summary>Holds a lock file so that two processes do not write the certificate at once.</summary>
    static FileStream LockFile(string path)
    {
        for (var i = 0; ; i++)
        {
            try { return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose); }
            catch (IOException) when (i < 100) { Thread.Sleep(100); }
        }
    }

    #endregion

    record LoginRequest(string Username, string Password, string Afm, string Code);
    record RefreshOnPremise(string Token, string Refresh);
    record DeviceInfo(string DeviceId);
    record CardRequest(string Id, string Nm, string Ln, string Afm, DateTime Dt, int? CFR, string CMPID, string EMPID);
    record GatewayCard(string ENm, string ELn, string EAFM, string CId, string BAA, int Io, DateTime Dt, int? CFR);
    record KronosCredentials(string Email, string Password, string ItemFamilyAppIdentifier, int Domain);
    record VerifyOtp(string Token, bool RememberMe);
    record KronosRefresh(string Token, string RefreshToken);
}
