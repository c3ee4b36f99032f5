using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography;

namespace Privilix.VpnClient;

/// <param name="Ok">The tunnel reached its peer: DNS answered, then a web server answered by name.</param>
/// <param name="Step">dns | web.</param>
/// <param name="Detail">A short description that is shown to the user.</param>
public sealed record CheckResult(bool Ok, string Step, string Detail);

/// <summary>Proves the tunnel end to end with nothing but standard library sockets.
/// One DNS query over UDP and one plain HTTP/1.1 GET over TCP, both bound to the
/// peer's own address so the kernel uses the tunnel whatever the default route says.</summary>
public static class TunnelCheck
{
    public const string TestHost = "www.msftconnecttest.com";
    public const string TestPath = "/connecttest.txt";
    /// <summary>What that file contains. Its presence is what is tested — a
    /// captive portal, an interception box or a filter all fail this.</summary>
    public const string TestAnswer = "Microsoft Connect Test";

    /// <summary>Retries until <paramref name="budget"/> is spent, because the
    /// first packets of a fresh tunnel are allowed to be lost.</summary>
    public static async Task<CheckResult> RunAsync(IPAddress dns, IPAddress source, TimeSpan budget, CancellationToken ct, int webPort = 80, int dnsPort = 53)
    {
        ArgumentNullException.ThrowIfNull(dns);
        ArgumentNullException.ThrowIfNull(source);

        var deadline = DateTimeOffset.UtcNow + budget;
        var last = new CheckResult(false, "dns", "no attempt was made");
        while (DateTimeOffset.UtcNow < deadline)
        {
            var left = deadline - DateTimeOffset.UtcNow;
            // Each DNS try gets between 1 and 4 seconds, e.g. 2.5 seconds left gives 2.5 and 10
            // left gives 4.
            var attempt = TimeSpan.FromSeconds(Math.Min(4, Math.Max(1, left.TotalSeconds)));

            IPAddress target;
            try
            {
                var resolved = await ResolveAsync(dns, TestHost, source, attempt, ct, dnsPort).ConfigureAwait(false);
                if (resolved is null)
                {
                    last = new CheckResult(false, "dns", $"the VPN's DNS server {dns} gave no address for {TestHost}");
                    continue;
                }
                target = resolved;
            }
            catch (Exception ex) when (ex is SocketException or TimeoutException or OperationCanceledException && !ct.IsCancellationRequested)
            {
                last = new CheckResult(false, "dns", $"the VPN's DNS server {dns} did not answer through the tunnel ({Reason(ex)})");
                continue;
            }

            try
            {
                // The page is fetched by the name that was resolved, because that
                // is what a browser does — and a server that only answers for its
                // own host name refuses a GET that arrives as a bare address.
                var reply = await FetchAsync(target, webPort, TestHost, TestPath, source, TimeSpan.FromSeconds(Math.Max(3, (deadline - DateTimeOffset.UtcNow).TotalSeconds)), ct).ConfigureAwait(false);
                if (reply.Contains(TestAnswer, StringComparison.Ordinal))
                    return new CheckResult(true, "web", $"{TestHost} ({target}) answered through the tunnel");
                // A wrong answer is recorded and the loop retries while time remains, in case it
                // came from a tunnel still settling.
                last = new CheckResult(false, "web", $"{TestHost} ({target}) gave an unexpected answer");
            }
            catch (Exception ex) when (ex is SocketException or TimeoutException or IOException or OperationCanceledException && !ct.IsCancellationRequested)
            {
                last = new CheckResult(false, "web", $"{TestHost} ({target}) could not be reached through the tunnel ({Reason(ex)})");
            }
        }
        // After the deadline the last failure seen is what the caller gets back.
        return last;
    }

    /// <summary>One A query, answered from one socket bound to the peer address.
    /// Returns the first address in the answer section, or null when the server
    /// answered but had nothing to say — which is itself a finding.</summary>
    public static async Task<IPAddress?> ResolveAsync(IPAddress server, string name, IPAddress source, TimeSpan timeout, CancellationToken ct, int port = 53)
    {
        ArgumentNullException.ThrowIfNull(server);
        ArgumentNullException.ThrowIfNull(source);

        // Binding to the peer address is what sends the query through the tunnel rather than the
        // default route.
        using var udp = new UdpClient(new IPEndPoint(source, 0));
        // The id is random in 1 to 65534 so a reply can be matched to this query.
        var id = (ushort)RandomNumberGenerator.GetInt32(1, ushort.MaxValue);
        var query = BuildQuery(id, name);
        using var limit = CancellationTokenSource.CreateLinkedTokenSource(ct);
        limit.CancelAfter(timeout);

        await udp.SendAsync(query, new IPEndPoint(server, port), limit.Token).ConfigureAwait(false);
        while (true)
        {
            var received = await udp.ReceiveAsync(limit.Token).ConfigureAwait(false);
            // Datagrams too short to hold an id or carrying another id are dropped, and the wait
            // continues until the timeout.
            if (received.Buffer.Length < 2 || BinaryPrimitives.ReadUInt16BigEndian(received.Buffer) != id) continue;
            return ReadFirstA(received.Buffer);
        }
    }

    public static async Task<string> FetchAsync(IPAddress target, int port, string host, string path, IPAddress source, TimeSpan timeout, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(target);
        ArgumentNullException.ThrowIfNull(source);

        using var limit = CancellationTokenSource.CreateLinkedTokenSource(ct);
        limit.CancelAfter(timeout);

        using var socket = new Socket(target.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        // The same source binding as the DNS query keeps the TCP connection on the tunnel.
        socket.Bind(new IPEndPoint(source, 0));
        await socket.ConnectAsync(new IPEndPoint(target, port), limit.Token).ConfigureAwait(false);

        // HTTP/1.1 with Connection: close so the server's answer is simply
        // "everything until it closes the socket".
        var request = Encoding.ASCII.GetBytes($"GET {path} HTTP/1.1\r\nHost: {host}\r\nUser-Agent: BelviRaVpn\r\nConnection: close\r\n\r\n");
        await socket.SendAsync(request, SocketFlags.None, limit.Token).ConfigureAwait(false);

        var buffer = new byte[16 * 1024];
        var total = 0;
        // The reply is cut off at 16 KiB, more than enough to hold the short test file.
        while (total < buffer.Length)
        {
            var n = await socket.ReceiveAsync(buffer.AsMemory(total), SocketFlags.None, limit.Token).ConfigureAwait(false);
            if (n == 0) break;
            total += n;
        }
        return Encoding.ASCII.GetString(buffer, 0, total);
    }

    /// <summary>An ordinary DNS query: standard, recursion desired, one A/IN question.</summary>
    public static byte[] BuildQuery(ushort id, string name)
    {
        // A trailing dot is trimmed first, so "example.com." and "example.com" build the same
        // packet.
        ArgumentException.ThrowIfNullOrWhiteSpace(name);

        var packet = new List<byte>(32 + name.Length);
        packet.AddRange([
            (byte)(id >> 8), (byte)id,
            0x01, 0x00,             // QR=0 OPCODE=0, RD=1
            0x00, 0x01,             // one question
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, // no answers, no authority, no extra
        ]);

        foreach (var label in name.TrimEnd('.').Split('.'))
        {
            var bytes = Encoding.ASCII.GetBytes(label);
            // Each label must be 1 to 63 bytes; an empty label such as in "a..b" is rejected.
            if (bytes.Length is > 63 or 0) throw new ArgumentException($"{name} is not a valid name.", nameof(name));
            packet.Add((byte)bytes.Length);
            packet.AddRange(bytes);
        }
        packet.AddRange([0x00, 0x00, 0x01, 0x00, 0x01]); // root, type A, class IN
        return packet.ToArray();
    }

    /// <summary>Walks past the question and then the answer section, returning
    /// the first A record. Names are skipped rather than decompressed: the
    /// address is all this check wants, and a follower of a compression
    /// pointer can loop.</summary>
    public static IPAddress? ReadFirstA(ReadOnlySpan<byte> packet)
    {
        // A short packet or any nonzero RCODE in the low four bits of byte 3 means no address.
        if (packet.Length < 12 || (packet[3] & 0x0F) != 0) return null;

        var questions = BinaryPrimitives.ReadUInt16BigEndian(packet[4..]);
        var answers = BinaryPrimitives.ReadUInt16BigEndian(packet[6..]);
        var at = 12;

        for (var i = 0; i < questions; i++)
        {
            if (!SkipName(packet, ref at) || at + 4 > packet.Length) return null;
            // Skips QTYPE and QCLASS.
            at += 4;
        }

        for (var i = 0; i < answers; i++)
        {
            // Each answer needs 10 bytes after its name: type, class, TTL and data length.
            if (!SkipName(packet, ref at) || at + 10 > packet.Length) return null;
            var type = BinaryPrimitives.ReadUInt16BigEndian(packet[at..]);
            var length = BinaryPrimitives.ReadUInt16BigEndian(packet[(at + 8)..]);
            at += 10;
            if (at + length > packet.Length) return null;
            // Only an A record with exactly 4 bytes of data counts; CNAMEs and other records are
            // passed over.
            if (type == 1 && length == 4) return new IPAddress(packet.Slice(at, 4));
            at += length;
        }
        return null;
    }

    private static bool SkipName(ReadOnlySpan<byte> packet, ref int at)
    {
        while (at < packet.Length)
        {
            var label = packet[at];
            if (label == 0) { at++; return true; }                  // root
            // A compression pointer is two bytes and ends the name, so no pointer is ever
            // followed.
            if ((label & 0xC0) == 0xC0) { at += 2; return at <= packet.Length; } // pointer
            // A plain label advances by its length byte plus its content, and running off the end
            // returns false.
            at += 1 + label;
        }
        return false;
    }

    private static string Reason(Exception ex) =>
        ex is SocketException s ? s.SocketErrorCode.ToString()
        : ex is TimeoutException or OperationCanceledException ? "no answer in time"
        : ex.Message;
}
