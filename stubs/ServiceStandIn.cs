// Stand-in for the Windows service "BelviRa VPN", which drives the WireGuard driver and is not in
// this repository: it serves the pipe the way VpnPipe talks (one JSON line each way per
// connection) and keeps the VPN's state in memory. No driver, no tunnel: a connect turns
// Protected after a short wait, where the real service waits for the handshake.
using System.IO.Pipes;
using System.Text;
using System.Text.Json;
using Privilix.VpnClient;

namespace Privilix.Stubs;

internal sealed class ServiceStandIn
{
    private static readonly TimeSpan Handshake = TimeSpan.FromSeconds(2);
    private readonly HttpClient _http;
    private readonly IReadOnlySet<string> _hosts;
    private readonly Lock _lock = new();
    /// <summary>The machine's network settings when the service started, where it can read them.</summary>
    private readonly SortedDictionary<string, string>? _baseline = Snapshot();
    private readonly DateTimeOffset _baselineAt = DateTimeOffset.UtcNow;
    private VpnState _state = VpnState.NotActivated;
    private string? _device, _server;
    private DateTimeOffset? _since, _connectingAt;
    private bool _autoConnect;
    /// <summary>A tunnel left by WireGuard for Windows, until the app retires it.</summary>
    private bool _oldTunnel = true;

    public ServiceStandIn(Uri server)
    {
        _http = new HttpClient { BaseAddress = server };
        // Links on the stand-in server's own host are accepted as well as the product's.
        _hosts = new HashSet<string>(SetupLinks.TrustedHosts, StringComparer.OrdinalIgnoreCase) { server.Host };
    }

    public async Task ServeAsync(CancellationToken stop)
    {
        while (!stop.IsCancellationRequested)
        {
            // A new instance per caller, so a slow answer never holds up the next status poll.
            var pipe = new NamedPipeServerStream(NetworkSnapshot.ServiceName, PipeDirection.InOut,
                NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            await pipe.WaitForConnectionAsync(stop);
            _ = AnswerAsync(pipe);
        }
    }

    private async Task AnswerAsync(NamedPipeServerStream pipe)
    {
        await using (pipe)
        {
            try
            {
                using var reader = new StreamReader(pipe, leaveOpen: true);
                await using var writer = new StreamWriter(pipe, leaveOpen: true) { AutoFlush = true };
                if (await reader.ReadLineAsync() is not { } line) return;
                var reply = await HandleAsync(JsonSerializer.Deserialize<VpnRequest>(line, VpnPipe.Json)!);
                await writer.WriteLineAsync(JsonSerializer.Serialize(reply, VpnPipe.Json));
            }
            // The app stopped waiting, or sent something that is not a request.
            catch (Exception e) when (e is IOException or JsonException) { }
        }
    }

    private async Task<VpnReply> HandleAsync(VpnRequest request)
    {
        if (request.Command == "api") return await ApiAsync(request);
        lock (_lock)
        {
            if (request.Command == "restore") return Restore();
            var (ok, message) = request.Command switch
            {
                "status" => (true, string.Empty),
                "activate" => Activate(request.Link),
                "connect" when _state == VpnState.NotActivated => (false, "Set up this PC first."),
                "connect" => Move(VpnState.Connecting, "Connecting to " + new Uri(_server!).Host + "…"),
                "disconnect" when _state == VpnState.NotActivated => (false, "This PC is not set up."),
                "disconnect" => Move(VpnState.Disconnected, "The VPN is off."),
                "autoconnect" => AutoConnect(request.On == true),
                "retire-old-tunnel" => RetireOldTunnel(),
                "remove" when _state == VpnState.NotActivated => (false, "This PC is not set up, so there is nothing to remove."),
                "remove" => Remove(),
                _ => (false, $"The service does not know the command \"{request.Command}\"."),
            };
            return new VpnReply(ok, message, Status());
        }
    }

    private VpnStatus Status()
    {
        if (_state == VpnState.Connecting && DateTimeOffset.UtcNow - _connectingAt >= Handshake)
        {
            _state = VpnState.Protected;
            _since = DateTimeOffset.UtcNow;
        }
        return new VpnStatus(_state, _device, _server, null, null, _since,
            0, 0, _since, null, null, _autoConnect, _oldTunnel, _baseline is null ? null : _baselineAt, "stand-in");
    }

    private (bool, string) Activate(string? link)
    {
        if (SetupLinks.Parse(link, _hosts) is not { } parsed)
            return (false, "That is not a BelviRa setup link. Paste the whole link your administrator sent.");
        _server = parsed.Server;
        _device = Environment.MachineName;
        return Move(VpnState.Disconnected, "This PC is set up. Switch the VPN on when you like.");
    }

    private (bool, string) Move(VpnState state, string message)
    {
        _state = state;
        _connectingAt = state == VpnState.Connecting ? DateTimeOffset.UtcNow : null;
        _since = null;
        return (true, message);
    }

    private (bool, string) AutoConnect(bool on)
    {
        _autoConnect = on;
        return (true, on ? "The VPN connects by itself when Windows starts." : "The VPN waits for you to switch it on.");
    }

    private (bool, string) RetireOldTunnel()
    {
        _oldTunnel = false;
        return (true, "The old tunnel is stopped and removed.");
    }

    private (bool, string) Remove()
    {
        _server = _device = null;
        return Move(VpnState.NotActivated, "This PC is removed and its keys are deleted.");
    }

    private VpnReply Restore()
    {
        if (_state != VpnState.NotActivated) Move(VpnState.Disconnected, string.Empty);
        var now = Snapshot();
        if (_baseline is null || now is null)
            return new VpnReply(true, "The VPN is off. This machine has no Windows network settings to compare.", Status(), Differences: []);
        var differences = NetworkSnapshot.Compare(_baseline, now).Select(d => d.Describe()).ToArray();
        return new VpnReply(true, differences.Length == 0
            ? "The VPN is off, and nothing differs from how this PC was before."
            : $"The VPN is off. {differences.Length} settings differ from how this PC was before.", Status(), Differences: differences);
    }

    /// <summary>Hands the path and body on to the server with this PC's setup, as the real service does.</summary>
    private async Task<VpnReply> ApiAsync(VpnRequest request)
    {
        lock (_lock)
        {
            if (_state == VpnState.NotActivated) return new VpnReply(false, "This PC is not set up, so the server does not know it.", Status());
        }
        try
        {
            using var body = new StringContent(request.Body?.GetRawText() ?? "{}", Encoding.UTF8, "application/json");
            using var response = await _http.PostAsync(request.Path, body);
            var json = await response.Content.ReadAsStringAsync();
            lock (_lock) return new VpnReply(response.IsSuccessStatusCode, $"The server answered {(int)response.StatusCode}.", Status(), json);
        }
        catch (Exception e) when (e is HttpRequestException or InvalidOperationException)
        {
            lock (_lock) return new VpnReply(false, "The BelviRa server could not be reached.", Status());
        }
    }

    /// <summary>The registry snapshot exists only on Windows.</summary>
    private static SortedDictionary<string, string>? Snapshot() => OperatingSystem.IsWindows() ? NetworkSnapshot.Capture() : null;
}
