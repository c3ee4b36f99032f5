/*
 * Tests the VPN client's network helpers: how TunnelMtu picks the underlying interface from
 * default routes and derives the tunnel MTU, the SockaddrInet round trip, ReconnectPolicy's
 * back-off and sleep detection, and NetworkSnapshot's saving, loading, comparing and labels. Route
 * and interface rows are built in memory, so nothing reads the machine's real tables.
 */
using System.Net;
using System.Net.Sockets;
using Privilix.VpnClient;

namespace Privilix.Tests.VpnClient;

public class NetworkTests
{
    /// <summary>
    /// These are the address-family numbers Windows uses: 2 for IPv4 and 23 for IPv6.
    /// </summary>
    private const ushort V4 = 2, V6 = 23;

    private static ForwardRow Route(ulong luid, uint metric, string prefix = "0.0.0.0", byte length = 0) => new()
    {
        InterfaceLuid = luid, Metric = metric, DestinationPrefix = SockaddrInet.From(IPAddress.Parse(prefix)), DestinationPrefixLength = length,
    };

    private static InterfaceRow Interface(ulong luid, uint metric, uint mtu, ushort family = V4, byte connected = 1) => new()
    {
        InterfaceLuid = luid, Metric = metric, NlMtu = mtu, Family = family, Connected = connected,
    };

    [Fact]
    public void Underlying_PicksTheCheapestDefaultRouteAndItsMtuGivesTheInnerMtu()
    {
        // The cost is the route metric plus the interface metric: interface 1 costs 50 + 10 = 60
        // and interface 2 costs 5 + 25 = 30, so interface 2 wins with its 1492 MTU.
        var routes = new[] { Route(1, 50), Route(2, 5) };
        var interfaces = new[] { Interface(1, 10, 1500), Interface(2, 25, 1492) };

        var under = TunnelMtu.Underlying(routes, interfaces, ownLuid: 99, V4);

        Assert.Equal((2ul, 1492u), under);
        // The inner MTU is the underlay less 80 bytes, so 1492 gives 1412.
        Assert.Equal(1412, TunnelMtu.FromUnderlying(under!.Value.InterfaceMtu));
    }

    [Fact]
    public void Underlying_LeavesOutTheTunnelOtherFamiliesDownLinksAndNarrowerRoutes()
    {
        var interfaces = new[]
        {
            Interface(1, 0, 1400), // the tunnel itself
            Interface(2, 0, 1300, family: V6),
            Interface(3, 0, 1200, connected: 0),
            Interface(4, 0, 1100),
            Interface(5, 50, 1500),
        };
        var routes = new[] { Route(1, 0), Route(2, 0, "::"), Route(3, 0), Route(4, 0, "10.0.0.0", 8), Route(6, 0), Route(5, 0) };

        Assert.Equal((5ul, 1500u), TunnelMtu.Underlying(routes, interfaces, ownLuid: 1, V4));
        // Without the last route, the one for interface 5, no candidate remains and the result is
        // null.
        Assert.Null(TunnelMtu.Underlying(routes[..5], interfaces, ownLuid: 1, V4));
    }

    [Fact]
    public void Underlying_KeepsTheFirstRouteOnATieAndAddsMetricsWithoutWrapping()
    {
        var interfaces = new[] { Interface(1, 25, 1500), Interface(2, 15, 1480), Interface(3, uint.MaxValue, 1000) };
        // Both routes cost 25 (0 + 25 and 10 + 15), and the one listed first is kept.
        Assert.Equal((1ul, 1500u), TunnelMtu.Underlying([Route(1, 0), Route(2, 10)], interfaces, 0, V4));
        // Route 3's route metric and interface metric are both uint.MaxValue, and their sum must
        // still rank above route 1's cost of 25.
        Assert.Equal((1ul, 1500u), TunnelMtu.Underlying([Route(3, uint.MaxValue), Route(1, 0)], interfaces, 0, V4));
    }

    /// <summary>
    /// The inner MTU is the underlay less 80, kept between 1280 and 1420: 1400 gives 1320, 9000 is
    /// capped at 1420, and 0 also gives 1420 rather than the floor.
    /// </summary>
    [Theory]
    [InlineData(0u, 1420)]
    [InlineData(1500u, 1420)]
    [InlineData(9000u, 1420)]
    [InlineData(1400u, 1320)]
    [InlineData(1280u, 1280)]
    public void FromUnderlying_StaysBetweenTheIpv6FloorAndTheEthernetCeiling(uint underlay, int inner)
        => Assert.Equal(inner, TunnelMtu.FromUnderlying(underlay));

    [Theory]
    [InlineData("192.0.2.33", AddressFamily.InterNetwork)]
    [InlineData("2001:db8::7", AddressFamily.InterNetworkV6)]
    [InlineData("::ffff:192.0.2.1", AddressFamily.InterNetworkV6)]
    public void SockaddrInet_RoundTripsBothFamilies(string text, AddressFamily family)
    {
        var sa = SockaddrInet.From(IPAddress.Parse(text));
        Assert.Equal((ushort)family, sa.Family);
        Assert.Equal(IPAddress.Parse(text), sa.ToAddress());
        // A zeroed struct has Family 0, so ToAddress returns null.
        Assert.Null(default(SockaddrInet).ToAddress());
    }

    [Fact]
    public void ReconnectPolicy_BacksOffAndKnowsASleepFromATick()
    {
        // The delay grows with the attempt number and stops at 5 minutes: attempt 0 retries at
        // once, and attempt 50 still waits 5 minutes.
        Assert.Equal(
            [TimeSpan.Zero, TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(30), TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(2), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5)],
            new[] { 0, 1, 2, 3, 4, 5, 50 }.Select(ReconnectPolicy.Delay));
        var now = DateTimeOffset.UtcNow;
        // A gap of exactly ResumeGap counts as a normal tick; a gap one tick longer counts as
        // waking from sleep.
        Assert.False(ReconnectPolicy.Woke(now - ReconnectPolicy.ResumeGap, now));
        Assert.True(ReconnectPolicy.Woke(now - ReconnectPolicy.ResumeGap - TimeSpan.FromTicks(1), now));
        Assert.StartsWith("The server stopped answering, so the VPN was switched off", ReconnectPolicy.Note("The server stopped answering"));
    }

    [Fact]
    public void Snapshot_SavedAndLoadedComparesTheVpnsOwnKeysFirst()
    {
        var folder = Directory.CreateTempSubdirectory();
        try
        {
            var path = Path.Combine(folder.FullName, "sub", "before.json");
            var taken = DateTimeOffset.UtcNow;
            NetworkSnapshot.Save(path, new Dictionary<string, string> { ["dns:Wi-Fi"] = "1.1.1.1", ["route:x"] = "persistent", ["proxy:winhttp"] = "AB" }, taken);
            var before = NetworkSnapshot.Load(path)!;
            Assert.Equal(taken, before.TakenAt);

            var now = new Dictionary<string, string>
            {
                ["dns:Wi-Fi"] = "9.9.9.9", ["proxy:winhttp"] = "AB", ["driver:wireguard"] = "in the driver store",
                ["adapter:BelviRa VPN"] = "WireGuard Tunnel", ["hosts:file"] = "CD",
            };
            // The filter passed to Compare leaves out hosts:file, so its addition is not reported.
            var differences = NetworkSnapshot.Compare(before.Settings, now, key => key == "hosts:file");

            // The VPN's own adapter and driver keys come first, marked Ours. Then come the changed
            // DNS and the removed route; proxy:winhttp is unchanged and does not appear.
            Assert.Equal(["adapter:BelviRa VPN", "driver:wireguard", "dns:Wi-Fi", "route:x"], differences.Select(d => d.Key));
            Assert.Equal([true, true, false, false], differences.Select(d => d.Ours));
            Assert.Equal(
            [
                "Network adapter BelviRa VPN: added since (WireGuard Tunnel)",
                "The WireGuard driver: added since (in the driver store)",
                "DNS set by hand on Wi-Fi: 1.1.1.1 before, 9.9.9.9 now",
                "Persistent route x: removed since (was persistent)",
            ], differences.Select(d => d.Describe()));
        }
        finally { folder.Delete(true); }
    }

    [Fact]
    public void Snapshot_LoadReadsABrokenOrMissingFileAsNoBaseline()
    {
        // GetTempFileName creates the file, which is then filled with invalid JSON. Once the file
        // is deleted, the same path tests a missing file.
        var path = Path.GetTempFileName();
        try
        {
            File.WriteAllText(path, "{ not json");
            Assert.Null(NetworkSnapshot.Load(path));
            File.Delete(path);
            Assert.Null(NetworkSnapshot.Load(path));
        }
        finally { File.Delete(path); }
    }

    /// <summary>
    /// Known prefixes get a label that keeps the part after the colon where it names something, and
    /// unknown keys print unchanged.
    /// </summary>
    [Theory]
    [InlineData("proxy:winhttp", "System proxy (WinHTTP)")]
    [InlineData("proxy:S-1-5-21-1", "Proxy for S-1-5-21-1")]
    [InlineData("nrpt:rules", "DNS policy rules (NRPT)")]
    [InlineData("unknown:thing", "unknown:thing")]
    [InlineData("plain", "plain")]
    public void SnapshotDifference_NamesEachKindOfSetting(string key, string label)
        => Assert.Equal(label + ": a before, b now", new SnapshotDifference(key, "a", "b", false).Describe());
}
