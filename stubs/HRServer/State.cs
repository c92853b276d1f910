// Stand-in for the outside servers' data (on-premise HR API, clocking gateway, Kronos sign-in,
// store lookup): the seed file, the JWTs they issue and the checks they keep in memory.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace HRServer;

public class Seed
{
    public string SigningKey { get; set; }
    public int AccessTokenMinutes { get; set; } = 60;
    public int RefreshTokenDays { get; set; } = 30;
    public int OtpMinutes { get; set; } = 10;
    public string ApiVersion { get; set; }
    public string BackendVersion { get; set; }
    public int ActiveStatus { get; set; }
    public bool NeedsDeviceCheck { get; set; }
    /// <summary>The device ids (the phone's name) the on-premise server authorises.</summary>
    public List<string> Devices { get; set; } = [];
    public SeedCompany Company { get; set; }
    public List<SeedUser> Users { get; set; } = [];
    public List<SeedAccount> Accounts { get; set; } = [];
    public SeedApp App { get; set; }
}

public class SeedCompany
{
    public string CompanyId { get; set; }
    public string ErganiId { get; set; }
    public string Afm { get; set; }
    public string Name { get; set; }
    public string Logo { get; set; }
    public List<SeedBranch> Branches { get; set; } = [];
}

public record SeedBranch(string Code, string Name);
public record SeedUser(string Username, string Password);

public class SeedAccount
{
    public string Email { get; set; }
    public string Password { get; set; }
    public bool TwoFactor { get; set; }
    public string Recipient { get; set; }
    public List<SeedSubscription> Subscriptions { get; set; } = [];
}

public class SeedSubscription
{
    public int Id { get; set; }
    public int Status { get; set; }
    public string Family { get; set; }
    public string ItemIdentifier { get; set; }
    public string ItemDescription { get; set; }
    public string Name { get; set; }
    public string AppIdentifier { get; set; }
    public DateTime ExpirationDate { get; set; }
}

public class SeedApp
{
    public List<string> BundleIds { get; set; } = [];
    public string Version { get; set; }
    public long TrackId { get; set; }
}

/// <summary>One accepted check: the employee's VAT, in (true) or out, the device time sent.</summary>
public record Check(string Afm, bool In, DateTime Dt, string Branch);

/// <summary>A pending two-factor sign-in: the account, the one-time code sent to it, the item family asked for.</summary>
public record OtpChallenge(SeedAccount Account, string Otp, DateTime Expires, string Family);

public class State
{
    public Seed Seed { get; }
    public List<Check> Checks { get; } = [];
    public Dictionary<string, string> EmployeeIds { get; } = [];
    public HashSet<string> Warned { get; } = [];
    public HashSet<string> UsedRefresh { get; } = [];
    public Dictionary<string, OtpChallenge> Challenges { get; } = [];
    readonly byte[] _key;

    public State(Seed seed)
    {
        Seed = seed;
        _key = Encoding.UTF8.GetBytes(seed.SigningKey ?? Convert.ToHexString(RandomNumberGenerator.GetBytes(32)));
    }

    /// <summary>The employee id the server gives a VAT the first time it sees it.</summary>
    public string EmployeeId(string afm)
    {
        lock (EmployeeIds)
        {
            if (!EmployeeIds.TryGetValue(afm, out var id))
                EmployeeIds[afm] = id = (1000 + EmployeeIds.Count + 1).ToString();
            return id;
        }
    }

    /// <summary>An access token of the given kind and, bound to it, its refresh token.</summary>
    public (string Token, DateTime Expires, string Refresh, DateTime RefreshExpires) IssuePair(string kind, string sub, Dictionary<string, string> claims = null)
    {
        var expires = DateTime.UtcNow.AddMinutes(Seed.AccessTokenMinutes);
        var refreshExpires = DateTime.UtcNow.AddDays(Seed.RefreshTokenDays);
        var jti = Guid.NewGuid().ToString("N");
        var payload = new JsonObject { ["sub"] = sub, ["kind"] = kind, ["jti"] = jti };
        foreach (var c in claims ?? []) payload[c.Key] = c.Value;
        var refresh = new JsonObject { ["sub"] = sub, ["kind"] = kind + "-refresh", ["jti"] = Guid.NewGuid().ToString("N"), ["pair"] = jti };
        return (Sign(payload, expires), expires, Sign(refresh, refreshExpires), refreshExpires);
    }

    string Sign(JsonObject payload, DateTime expires)
    {
        payload["iat"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        payload["exp"] = new DateTimeOffset(expires).ToUnixTimeSeconds();
        var head = B64("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"u8.ToArray()) + "." + B64(Encoding.UTF8.GetBytes(payload.ToJsonString()));
        return head + "." + B64(HMACSHA256.HashData(_key, Encoding.ASCII.GetBytes(head)));
    }

    /// <summary>
    /// The claims of a token this server signed, of the given kind and not expired (unless
    /// allowExpired); null otherwise.
    /// </summary>
    public JsonObject Read(string token, string kind, bool allowExpired = false)
    {
        try
        {
            var parts = token?.Split('.');
            if (parts is not { Length: 3 }) return null;
            var sig = HMACSHA256.HashData(_key, Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]));
            if (!CryptographicOperations.FixedTimeEquals(sig, FromB64(parts[2]))) return null;
            var claims = JsonNode.Parse(FromB64(parts[1])) as JsonObject;
            if ((string)claims?["kind"] != kind) return null;
            if (!allowExpired && (long)claims["exp"] <= DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return null;
            return claims;
        }
        catch (Exception ex) when (ex is FormatException or JsonException or InvalidOperationException)
        {
            return null;
        }
    }

    /// <summary>
    /// Checks a refresh token against the access token it was issued with and spends it; the
    /// subject on success, else null.
    /// </summary>
    public string SpendRefresh(string token, string refresh, string kind)
    {
        var access = Read(token, kind, allowExpired: true);
        var r = Read(refresh, kind + "-refresh");
        if (access is null || r is null || (string)r["pair"] != (string)access["jti"] || (string)r["sub"] != (string)access["sub"])
            return null;
        lock (UsedRefresh)
            return UsedRefresh.Add((string)r["jti"]) ? (string)r["sub"] : null;
    }

    /// <summary>Greek VAT check: 9 digits, not all zeros, mod-11 check digit.</summary>
    public static bool ValidAfm(string afm)
    {
        if (afm is not { Length: 9 } || !afm.All(char.IsAsciiDigit) || afm == "000000000") return false;
        var sum = 0;
        for (var i = 0; i < 8; i++) sum += (afm[i] - '0') << (8 - i);
        return sum % 11 % 10 == afm[8] - '0';
    }

    static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    static byte[] FromB64(string s)
    {
        s = s.Replace('-', '+').Replace('_', '/');
        return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
    }
}
