// Stand-in for what the app talks to and this repository does not hold: the Windows service
// "BelviRa VPN" (ServiceStandIn, on the pipe BelviRaVpn) and the BelviRa servers (ServerStandIn,
// on 127.0.0.1 only). No tunnel, no driver: both keep their state in memory.
//   dotnet run --project stubs -- [--port 5080] [--admin-token TOKEN] [--release 1.2.0 setup.exe]
using Privilix.Stubs;

var port = int.Parse(Option("--port") ?? "5080");
var adminToken = Option("--admin-token") ?? Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(8));
var release = Array.IndexOf(args, "--release") is var at and >= 0 && at + 2 < args.Length ? (args[at + 1], args[at + 2]) : ((string, string)?)null;

var server = new ServerStandIn(adminToken, release);
var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
var app = builder.Build();
server.Map(app);
await app.StartAsync();

Console.WriteLine($"BelviRa server stand-in on http://127.0.0.1:{port}, admin token {adminToken}");
Console.WriteLine($"BelviRa VPN service stand-in on the pipe {Privilix.VpnClient.NetworkSnapshot.ServiceName}");
await new ServiceStandIn(new Uri($"http://127.0.0.1:{port}")).ServeAsync(app.Lifetime.ApplicationStopping);

string? Option(string name) => Array.IndexOf(args, name) is var i and >= 0 && i + 1 < args.Length ? args[i + 1] : null;
