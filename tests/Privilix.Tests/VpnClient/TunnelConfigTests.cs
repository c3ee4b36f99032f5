using System.Net;
using Privilix.VpnClient;

namespace Privilix.Tests.VpnClient;

public class TunnelConfigTests
{
    private const string Key = "yAnz5TF+lXXJte14tji3zlMNq+hd2rYUIgJBgB3fBmk=";

    internal const string TwoPeers = $"""
        # a comment
        [Interface]
        PrivateKey = {Key}
        Address = 10.8.0.2/24, fd00:8::2/64
        DNS = 10.8.0.1, corp.example
        MTU = 1380

        [Peer]
        PublicKey = {Key}
        PresharedKey = {Key}
        Endpoint = vpn.example.com:51820
        AllowedIPs = 0.0.0.0/0, ::/0
        PersistentKeepalive = 25

        [Peer]
        PublicKey = {Key}
        Endpoint = [2001:db8::1]:51821
        AllowedIPs = 192.168.77.9/20
        """;

    [Fact]
    public void Parse_ReadsTheInterfaceAndEveryPeerOnItsOwn()
    {
        var config = TunnelConfig.Parse(TwoPeers.Replace("\n", "\r\n"));

        Assert.Equal(32, config.PrivateKey.Length);
        Assert.Equal(["10.8.0.2/24", "fd00:8::2/64"], config.Addresses.Select(a => a.ToString()));
        Assert.Equal([IPAddress.Parse("10.8.0.1")], config.Dns);
        Assert.Equal(1380, config.Mtu);
        Assert.Equal(2, config.Peers.Count);

        var (first, second) = (config.Peers[0], config.Peers[1]);
        Assert.Equal(("vpn.example.com", 51820, 25), (first.EndpointHost, first.EndpointPort, first.Keepalive));
        Assert.NotNull(first.PresharedKey);
        Assert.True(first.CarriesEverything);
        // The second peer inherits nothing from the first.
        Assert.Equal(("2001:db8::1", 51821, 0), (second.EndpointHost, second.EndpointPort, second.Keepalive));
        Assert.Null(second.PresharedKey);
        Assert.Equal("192.168.77.9/20", Assert.Single(second.AllowedIps).ToString());
        Assert.False(second.CarriesEverything);
    }

    [Theory]
    [InlineData("[Interface]\nAddress = 10.0.0.2/32", "No [Interface] with a PrivateKey.")]
    [InlineData($"[Interface]\nPrivateKey = {Key}\n[Peer]\nEndpoint = a:1", "A [Peer] section needs PublicKey and Endpoint.")]
    [InlineData($"[Interface]\nPrivateKey = {Key}\njust words", "A .conf line is not Key = value: just words.")]
    [InlineData("[Interface]\n= value", "A .conf line is not Key = value: = value.")]
    [InlineData("[Interface]\nPrivateKey = not base64!", "PrivateKey is not a WireGuard key.")]
    [InlineData("[Interface]\nPrivateKey = AAAA", "PrivateKey is not a WireGuard key (32 bytes).")]
    [InlineData($"[interface]\nPrivateKey = {Key}", "A .conf line is not Key = value: [interface].")]
    public void Parse_RefusesMalformedFilesWithItsOwnMessage(string text, string message)
        => Assert.Equal(message, Assert.Throws<FormatException>(() => TunnelConfig.Parse(text)).Message);

    [Theory]
    [InlineData("[fe80::1]:51820", "fe80::1", 51820)]
    [InlineData("10.0.0.1:1", "10.0.0.1", 1)]
    [InlineData("host.example:65535", "host.example", 65535)]
    public void SplitEndpoint_SplitsAtTheLastColonOrAfterTheBracket(string endpoint, string host, int port)
        => Assert.Equal((host, port), TunnelConfig.SplitEndpoint(endpoint));

    [Theory]
    [InlineData("[fe80::1]51820")]
    [InlineData("[fe80::1")]
    [InlineData("[fe80::1]")]
    [InlineData(":51820")]
    [InlineData("host")]
    [InlineData("host:0")]
    [InlineData("host:65536")]
    [InlineData("host:+5")]
    public void SplitEndpoint_RefusesWhatIsNotHostAndPort(string endpoint)
        => Assert.Throws<FormatException>(() => TunnelConfig.SplitEndpoint(endpoint));

    [Fact]
    public async Task ResolveAsync_TakesALiteralAsItIsAndLooksUpAName()
    {
        var literal = new TunnelPeer([], null, "192.0.2.7", 51820, [], 0);
        Assert.Equal(new IPEndPoint(IPAddress.Parse("192.0.2.7"), 51820), await TunnelConfig.ResolveAsync(literal, CancellationToken.None));

        var name = literal with { EndpointHost = "localhost", EndpointPort = 4000 };
        var resolved = await TunnelConfig.ResolveAsync(name, CancellationToken.None);
        Assert.True(IPAddress.IsLoopback(resolved.Address));
        Assert.Equal(4000, resolved.Port);
    }

    [Theory]
    [InlineData("10.1.2.3/20", "10.1.0.0/20")]
    [InlineData("10.1.2.3/0", "0.0.0.0/0")]
    [InlineData("10.1.2.3", "10.1.2.3/32")]
    [InlineData("fd00:8::2/64", "fd00:8::/64")]
    [InlineData(" 192.168.1.255 / 25 ", "192.168.1.128/25")]
    public void IpPrefix_ParsesAndMasksToTheRangeBase(string text, string masked)
        => Assert.Equal(masked, IpPrefix.Parse(text).Masked().ToString());

    [Theory]
    [InlineData("10.0.0.0/33")]
    [InlineData("::/129")]
    [InlineData("10.0.0.0/-1")]
    [InlineData("10.0.0.0/")]
    [InlineData("not-an-address/8")]
    public void IpPrefix_RefusesLengthsOutsideTheFamily(string text)
        => Assert.Throws<FormatException>(() => IpPrefix.Parse(text));
}
