using System.Net;
using System.Net.Sockets;
using System.Text;
using Privilix.VpnClient;

namespace Privilix.Tests.VpnClient;

public class TunnelCheckTests
{
    [Theory]
    [InlineData(TunnelCheck.TestAnswer, true, "web")]
    [InlineData("<html>Sign in to the hotel Wi-Fi</html>", false, "web")]
    public async Task RunAsync_ResolvesThenFetchesThroughTheGivenSource(string page, bool ok, string step)
    {
        var loopback = IPAddress.Loopback;
        using var dns = new UdpClient(new IPEndPoint(loopback, 0));
        using var web = new TcpListener(loopback, 0);
        web.Start();
        using var stop = new CancellationTokenSource();
        _ = AnswerDnsAsync(dns, loopback, stop.Token);
        _ = ServePageAsync(web, page, stop.Token);

        var result = await TunnelCheck.RunAsync(loopback, loopback, TimeSpan.FromSeconds(ok ? 10 : 1.5), CancellationToken.None,
            ((IPEndPoint)web.LocalEndpoint).Port, ((IPEndPoint)dns.Client.LocalEndPoint!).Port);
        stop.Cancel();

        Assert.Equal((ok, step), (result.Ok, result.Step));
        Assert.Contains("127.0.0.1", result.Detail);
    }

    [Fact]
    public async Task RunAsync_SaysTheDnsServerDidNotAnswer()
    {
        using var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        var result = await TunnelCheck.RunAsync(IPAddress.Loopback, IPAddress.Loopback, TimeSpan.FromSeconds(1), CancellationToken.None,
            dnsPort: ((IPEndPoint)silent.Client.LocalEndPoint!).Port);
        Assert.Equal((false, "dns"), (result.Ok, result.Step));
        Assert.Contains("did not answer", result.Detail);
    }

    [Fact]
    public void ReadFirstA_SkipsOtherRecordsAndNamesToTheFirstA()
    {
        var query = TunnelCheck.BuildQuery(0x1234, "www.example.com.");
        var cname = Record([0xC0, 0x0C], 5, [3, (byte)'c', (byte)'d', (byte)'n', 0]);
        var a = Record([0xC0, 0x0C], 1, [192, 0, 2, 9]);
        Assert.Equal(IPAddress.Parse("192.0.2.9"), TunnelCheck.ReadFirstA(Answer(query, 2, cname, a)));
    }

    [Fact]
    public void ReadFirstA_GivesNothingForErrorsAndTruncatedAnswers()
    {
        var query = TunnelCheck.BuildQuery(1, "example.com");
        var full = Answer(query, 1, Record([0xC0, 0x0C], 1, [192, 0, 2, 9]));

        var nxdomain = (byte[])full.Clone();
        nxdomain[3] |= 3;
        Assert.Null(TunnelCheck.ReadFirstA(nxdomain));
        Assert.Null(TunnelCheck.ReadFirstA(full.AsSpan(0, 11)));
        // Cut inside the question, inside the record header, and inside the address.
        foreach (var cut in new[] { query.Length - 2, query.Length + 6, full.Length - 1 })
            Assert.Null(TunnelCheck.ReadFirstA(full.AsSpan(0, cut)));
        Assert.Null(TunnelCheck.ReadFirstA(Answer(query, 0)));
    }

    [Theory]
    [InlineData("a..b")]
    [InlineData("")]
    public void BuildQuery_RefusesEmptyLabels(string name) => Assert.ThrowsAny<ArgumentException>(() => TunnelCheck.BuildQuery(1, name));

    private static byte[] Record(byte[] name, ushort type, byte[] data) =>
        [.. name, 0, (byte)type, 0, 1, 0, 0, 0, 60, 0, (byte)data.Length, .. data];

    private static byte[] Answer(byte[] query, int count, params byte[][] records)
    {
        var packet = new List<byte>(query);
        packet[2] = 0x81;
        packet[3] = 0x80;
        packet[7] = (byte)count;
        foreach (var r in records) packet.AddRange(r);
        return [.. packet];
    }

    /// <summary>Answers every A query with 127.0.0.1, the way the tunnel's resolver answers with the test host.</summary>
    private static async Task AnswerDnsAsync(UdpClient udp, IPAddress address, CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            var query = await udp.ReceiveAsync(ct);
            var answer = Answer(query.Buffer, 1, Record([0xC0, 0x0C], 1, address.GetAddressBytes()));
            await udp.SendAsync(answer, query.RemoteEndPoint, ct);
        }
    }

    private static async Task ServePageAsync(TcpListener listener, string page, CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            using var client = await listener.AcceptTcpClientAsync(ct);
            var stream = client.GetStream();
            var request = new StringBuilder();
            var buffer = new byte[1024];
            while (!request.ToString().Contains("\r\n\r\n"))
                request.Append(Encoding.ASCII.GetString(buffer, 0, await stream.ReadAsync(buffer, ct)));
            Assert.StartsWith($"GET {TunnelCheck.TestPath} HTTP/1.1\r\nHost: {TunnelCheck.TestHost}\r\n", request.ToString());
            await stream.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {page.Length}\r\n\r\n{page}"), ct);
        }
    }
}
