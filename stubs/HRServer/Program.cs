// Stand-in server for the app's outside services (on-premise HR API, clocking gateway, Kronos
// sign-in, store lookup). Usage: HRServer [--urls https://127.0.0.1:5443] [--seed seed.json];
// env HRSERVER_URL sets the address too, HRSERVER_CERT_FILE where the certificate is written.
namespace HRServer;

public static class Program
{
    public static async Task Main(string[] args)
    {
        string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault()
            ?? args.FirstOrDefault(a => a.StartsWith(name + "="))?[(name.Length + 1)..];

        var env = Environment.GetEnvironmentVariable("HRSERVER_URL");
        var url = Arg("--urls") ?? (string.IsNullOrEmpty(env) ? "https://127.0.0.1:5443" : env);
        await using var app = await StandInServer.StartAsync(url, Arg("--seed"));
        Console.WriteLine($"HRServer listening on {string.Join(", ", app.Urls)}; certificate: {Environment.GetEnvironmentVariable("HRSERVER_CERT_FILE") ?? Path.Combine(Path.GetTempPath(), "cardscanner-hrserver.pem")}");
        await app.WaitForShutdownAsync();
    }
}
