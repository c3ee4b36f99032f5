/*
 * Tests the app's client pieces: VpnPipe against a pipe server the test hosts itself,
 * LinkScanner's search for a setup link in text, and Updater against a local HTTP listener. The
 * pipe tests all use the service's pipe name, so they share one collection that xUnit runs without
 * parallelism. The update tests point Updater at the listener through the XGVPN_UPDATES_URL
 * variable and clear it afterwards.
 */
using System.IO.Pipes;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Privilix.VpnApp.Services;
using Privilix.VpnClient;

namespace Privilix.Tests.App;

/// <summary>Tests that use the service's pipe name run one at a time.</summary>
[CollectionDefinition("pipe", DisableParallelization = true)]
public class PipeCollection;

/// <summary>
/// Putting the class in the "pipe" collection keeps these tests from holding the pipe name at the
/// same time as another test in it.
/// </summary>
[Collection("pipe")]
public class VpnPipeTests
{
    [Fact]
    public async Task SendAsync_WritesOneRequestAndReadsItsReply()
    {
        // This server allows one instance. The task below plays the service's side of a single
        // exchange and hands back the request it decoded.
        await using var server = new NamedPipeServerStream(NetworkSnapshot.ServiceName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        var serving = Task.Run(async () =>
        {
            await server.WaitForConnectionAsync();
            using var reader = new StreamReader(server, leaveOpen: true);
            await using var writer = new StreamWriter(server, leaveOpen: true) { AutoFlush = true };
            var request = JsonSerializer.Deserialize<VpnRequest>((await reader.ReadLineAsync())!, VpnPipe.Json)!;
            // The reply's AutoConnect echoes the request's On flag, so the later assert on
            // AutoConnect proves the flag crossed the pipe.
            var status = new VpnStatus(VpnState.Protected, "Office PC", null, null, null, null, 1, 2, null, null, null, request.On == true, false, null, "2.1");
            await writer.WriteLineAsync(JsonSerializer.Serialize(new VpnReply(true, "Auto-connect is on.", status, Differences: ["a"]), VpnPipe.Json));
            return request;
        });

        var reply = await VpnPipe.SendAsync(new VpnRequest("autoconnect", null, null, null, true), CancellationToken.None, 5000);

        // Records compare by value, so the decoded request must equal one built with only On set:
        // Link, Path and Body arrive as null.
        Assert.Equal(new VpnRequest("autoconnect", On: true), await serving);
        Assert.True(reply.Ok);
        Assert.Equal((VpnState.Protected, true, "2.1"), (reply.Status!.State, reply.Status.AutoConnect, reply.Status.ServiceVersion));
        Assert.Equal(["a"], reply.Differences);
    }

    [Fact]
    public async Task SendAsync_TimesOutWhenTheServiceIsAbsentOrSilent()
    {
        // No server exists yet, so ConnectAsync waits until the 300 ms limit cancels it, and
        // SendAsync turns that cancellation into TimeoutException.
        await Assert.ThrowsAsync<TimeoutException>(() => VpnPipe.SendAsync(new VpnRequest("status"), CancellationToken.None, 300));

        // This server accepts the connection but never writes a line, so the timeout now falls on
        // the read of the reply.
        await using var server = new NamedPipeServerStream(NetworkSnapshot.ServiceName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        var accepting = server.WaitForConnectionAsync();
        await Assert.ThrowsAsync<TimeoutException>(() => VpnPipe.SendAsync(new VpnRequest("status"), CancellationToken.None, 500));
        await accepting;
    }

    [Fact]
    public async Task SendAsync_LeavesACallersOwnCancellationAsItIs()
    {
        using var cancelled = new CancellationTokenSource();
        cancelled.Cancel();
        // The caller's own token is already cancelled, so the exception filter in SendAsync does
        // not match. The cancellation therefore propagates as it is instead of becoming a
        // TimeoutException.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => VpnPipe.SendAsync(new VpnRequest("status"), cancelled.Token, 5000));
    }
}

public class LinkScannerTests
{
    [Fact]
    public void FindPayload_TakesTheFirstLinkSetupLinksAccepts()
    {
        var id = Guid.NewGuid();
        // The expected answer is the setup link on the second line. The earlier links use http or
        // another host, and the later link on the same host comes after it.
        var page = $"""
            Docs at http://api.belvira.example/vpn/app#0123456789abcdef and https://elsewhere.example/vpn/app#0123456789abcdef.
            Your link: https://api.belvira.example/vpn/setup/{id}#0123456789abcdef. Later: https://api.belvira.example/vpn/app#zzzzzzzzzzzzzzzz
            """;
        Assert.Equal($"https://api.belvira.example/vpn/setup/{id}#0123456789abcdef", LinkScanner.FindPayload(page));
        Assert.Null(LinkScanner.FindPayload("Waiting for approval… https://api.belvira.example/vpn/app#short"));
    }
}

public class UpdaterTests
{
    [Fact]
    public async Task CheckAsync_ReturnsOnlyANewerReleaseWithItsSetupMadeAbsolute()
    {
        using var server = new Served();
        // Updater takes the manifest address from this variable; the finally block clears it so
        // other tests see the default.
        Environment.SetEnvironmentVariable("XGVPN_UPDATES_URL", server.Base + "update.json");
        try
        {
            server.Manifest = """{"version":"1.0.1","notes":["Faster"],"url":"files/setup.exe","sha256":"00"}""";
            var newer = await Updater.CheckAsync(CancellationToken.None);
            // The manifest's relative url resolves against the manifest's address: Base +
            // "update.json" with "files/setup.exe" gives Base + "files/setup.exe".
            Assert.Equal(("1.0.1", server.Base + "files/setup.exe"), (newer!.Version, newer.Url));
            Assert.Equal(["Faster"], newer.Notes);

            // Each of these must give null: the running version itself, "1.0", "0.9.9" and text
            // that is not a version.
            foreach (var same in new[] { Updater.Current.ToString(), "1.0", "0.9.9", "not a version" })
            {
                server.Manifest = $$"""{"version":"{{same}}","url":"setup.exe","sha256":"00"}""";
                Assert.Null(await Updater.CheckAsync(CancellationToken.None));
            }

            // With the value "off", the unchanged request count shows that CheckAsync returns null
            // without calling the server.
            Environment.SetEnvironmentVariable("XGVPN_UPDATES_URL", "off");
            var asked = server.Requests;
            Assert.Null(await Updater.CheckAsync(CancellationToken.None));
            Assert.Equal(asked, server.Requests);
        }
        finally { Environment.SetEnvironmentVariable("XGVPN_UPDATES_URL", null); }
    }

    [Fact]
    public async Task InstallAsync_DeletesADownloadWhoseHashDoesNotMatchAndStartsNothing()
    {
        using var server = new Served();
        // The expected hash is of the bytes "other", while the server sends "setup bytes" for
        // every path except /missing, so the download never matches.
        var update = new UpdateManifest("1.0.7", null, server.Base + "setup.exe", Convert.ToHexString(SHA256.HashData("other"u8)));

        var reply = await Updater.InstallAsync(update, CancellationToken.None);

        Assert.False(reply.Ok);
        Assert.Contains("damaged", reply.Message);
        // The download was saved in the temp folder under a name that carries the version, and it
        // must be gone after the mismatch.
        Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "BelviRaVpnSetup-1.0.7.exe")));
        // A 404 from /missing also makes the install fail.
        Assert.False((await Updater.InstallAsync(update with { Url = server.Base + "missing" }, CancellationToken.None)).Ok);
    }

    /// <summary>The update server: the manifest at /update.json, a setup's bytes anywhere else but /missing.</summary>
    private sealed class Served : IDisposable
    {
        private readonly HttpListener _listener = new();

        public Served()
        {
            // Binding port 0 on loopback lets the system pick a free port, which is then released
            // so that HttpListener can take that number.
            var port = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Base = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();
            _listener.Prefixes.Add(Base);
            _listener.Start();
            _ = ServeAsync();
        }

        public string Base { get; }
        public string Manifest { get; set; } = "{}";
        public int Requests { get; private set; }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                // Every request is counted, including manifest fetches; the "off" check compares
                // this count before and after.
                Requests++;
                var path = context.Request.Url!.AbsolutePath;
                context.Response.StatusCode = path == "/missing" ? 404 : 200;
                var body = Encoding.UTF8.GetBytes(path == "/update.json" ? Manifest : "setup bytes");
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
