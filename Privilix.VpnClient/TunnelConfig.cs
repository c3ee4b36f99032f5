/*
 * Turns the text of a WireGuard configuration into a record of interface settings and peers, and
 * turns a peer's endpoint into a socket address. Parse reads the text line by line and tracks the
 * current section in a local. It gathers peer fields into locals that the nested CommitPeer turns
 * into a TunnelPeer when the next header or the end of the text arrives. Endpoints are split into
 * host and port while parsing, but names are resolved only by ResolveAsync.
 */
namespace Privilix.VpnClient;

using System.Globalization;
using System.Net;
using System.Net.Sockets;

/// <summary>A WireGuard [Interface] and its [Peer]s.</summary>
public sealed record TunnelConfig(byte[] PrivateKey, IReadOnlyList<IpPrefix> Addresses,
    IReadOnlyList<IPAddress> Dns, int? Mtu, IReadOnlyList<TunnelPeer> Peers) {
    /// <summary>The MTU used when the [Interface] names none.</summary>
    public const int DefaultMtu = 1420;

    /// <summary>Parses the text of a WireGuard .conf file.</summary>
    public static TunnelConfig Parse(string text) {
        ArgumentNullException.ThrowIfNull(text);
        string? section = null, endpoint = null;
        byte[]? privateKey = null, publicKey = null, psk = null;
        List<IpPrefix> addresses = [], allowed = [];
        var dns = new List<IPAddress>();
        int? mtu = null;
        var keepalive = 0;
        var peers = new List<TunnelPeer>();

        // Does nothing outside a [Peer] section, so the [Interface] header adds no peer. It must
        // run before each header and once after the loop, or the last peer is lost. The reset
        // afterwards keeps one peer's AllowedIPs and keepalive from carrying into the next;
        // ToArray copies the list because it is cleared.
        void CommitPeer() {
            if (section != "peer") return;
            if (publicKey is null || endpoint is null) throw new FormatException("A [Peer] section needs PublicKey and Endpoint.");

            var (host, port) = SplitEndpoint(endpoint);
            peers.Add(new TunnelPeer(publicKey, psk, host, port, allowed.ToArray(), keepalive));
            publicKey = psk = null; endpoint = null; allowed.Clear(); keepalive = 0;
        }

        // Splitting on '\n' alone also handles CRLF text, since Trim strips the trailing '\r'.
        foreach (var rawLine in text.Split('\n')) {
            var line = rawLine.Trim();
            if (line == "" || line.StartsWith('#') || line.StartsWith(';')) continue;

            // Headers match exactly, so "[peer]" in lower case is not a header; it has no '=' and
            // throws below.
            if (line == "[Interface]") { CommitPeer(); section = "interface"; continue; }
            if (line == "[Peer]") { CommitPeer(); section = "peer"; continue; }

            var equals = line.IndexOf('=', StringComparison.Ordinal);
            // A value of 0 means the line starts with '=', so the key would be empty.
            if (equals <= 0) throw new FormatException("A .conf line is not Key = value: " + line + ".");
            var key = line[..equals].Trim();
            var value = line[(equals + 1)..].Trim();

            // Key names match in any case, but a key before any header has a null section and
            // falls to default. A repeated single-value key keeps the last value, while Address
            // and AllowedIPs lines add to their lists.
            switch (section, key.ToLowerInvariant()) {
                case ("interface", "privatekey"): privateKey = Key(value, "PrivateKey"); break;
                case ("interface", "address"):
                    foreach (var address in List(value))
                        addresses.Add(IpPrefix.Parse(address));
                    break;
                case ("interface", "dns"):
                    // Entries that are not IP addresses are dropped without an error.
                    dns.AddRange(List(value).Where(v => IPAddress.TryParse(v, out _)).Select(IPAddress.Parse));
                    break;
                case ("interface", "mtu"): mtu = int.Parse(value, CultureInfo.InvariantCulture); break;
                case ("peer", "publickey"): publicKey = Key(value, "PublicKey"); break;
                case ("peer", "presharedkey"): psk = Key(value, "PresharedKey"); break;
                case ("peer", "endpoint"): endpoint = value; break;
                case ("peer", "allowedips"):
                    foreach (var acl in List(value))
                        allowed.Add(IpPrefix.Parse(acl));
                    break;
                case ("peer", "persistentkeepalive"): keepalive = int.Parse(value, CultureInfo.InvariantCulture); break;
                default: break; // An unknown key is ignored.
            }
        }
        CommitPeer();

        // Only a missing PrivateKey is fatal; a config with no Address or no peers still parses.
        return privateKey is null ? throw new FormatException("No [Interface] with a PrivateKey.")
            : new TunnelConfig(privateKey, addresses, dns, mtu, peers);
    }

    /// <summary>host:port for an IP or a name, [address]:port with brackets for IPv6.</summary>
    public static (string host, int port) SplitEndpoint(string endpoint) {
        ArgumentNullException.ThrowIfNull(endpoint);
        (string host, string port) halves;
        if (endpoint.StartsWith('[')) {
            var close = endpoint.IndexOf(']', StringComparison.Ordinal);
            if (close < 0 || close + 1 >= endpoint.Length || endpoint[close + 1] != ':')
                throw new FormatException($"Endpoint {endpoint} is not [address]:port.");
            // For "[fd00::1]:51820", close is 8, the host is "fd00::1" and the port text is
            // "51820".
            halves = (endpoint[1..close], endpoint[(close + 2)..]);
        } else {
            // The last colon is used, so "fe80::1:51820" splits into "fe80::1" and 51820. A value
            // of 0 rejects ":51820", whose host would be empty.
            var colon = endpoint.LastIndexOf(':');
            if (colon <= 0) throw new FormatException($"Endpoint {endpoint} has no port.");
            halves = (endpoint[..colon], endpoint[(colon + 1)..]);
        }

        // NumberStyles.None rejects signs and spaces, and an empty port text throws here; the next
        // check limits the port to 1 to 65535.
        var port = int.Parse(halves.port, NumberStyles.None, CultureInfo.InvariantCulture);
        return port is <= 0 or >= 65536 ? throw new FormatException($"Endpoint {endpoint} has no valid port.")
            : (halves.host, port);
    }

    /// <summary>The peer's host as an endpoint, resolving a name once and preferring an IPv4 address.</summary>
    public static async Task<IPEndPoint> ResolveAsync(TunnelPeer peer, CancellationToken ct) {
        ArgumentNullException.ThrowIfNull(peer);
        if (IPAddress.TryParse(peer.EndpointHost, out var address)) return new IPEndPoint(address, peer.EndpointPort);

        var addresses = await System.Net.Dns.GetHostAddressesAsync(peer.EndpointHost, ct).ConfigureAwait(false);
        // Takes the first IPv4 address, else the first of any family; an empty answer throws
        // HostNotFound.
        var pick = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.FirstOrDefault()
            ?? throw new SocketException((int)SocketError.HostNotFound);
        return new IPEndPoint(pick, peer.EndpointPort);
    }

    /// <summary>Decodes a base64 key, which must be 32 bytes.</summary>
    private static byte[] Key(string value, string name) {
        byte[] key;
        try { key = Convert.FromBase64String(value); }
        catch (FormatException) { throw new FormatException($"{name} is not a WireGuard key."); }

        // A 32-byte key is 44 base64 characters.
        return key.Length != 32 ? throw new FormatException($"{name} is not a WireGuard key (32 bytes).") : key;
    }

    private static string[] List(string value) => value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
}
