using System.Net.Sockets;

namespace Privilix.VpnClient;

/// <summary>
/// The datagram ceiling that must survive the tunnel: inner MTU + 80 (WireGuard over UDP) must
/// stay at most the underlay interface MTU. A fixed inner MTU breaks across underlays (1500 Ethernet
/// gives exactly 1420; PPPoE's 1492 gives 1412).
/// </summary>
public static class TunnelMtu
{
    /// <summary>WireGuard-over-UDP overhead: 32 WireGuard + 40 IPv6 + 8 UDP.</summary>
    public const int Overhead = 80;

    /// <summary>
    /// 1280 is the floor IPv6 requires of every link, so the inner MTU never drops below it even on
    /// a small underlay.
    /// </summary>
    public const int Min = 1280;
    public const int Max = 1420;

    /// <summary>Inner MTU for an underlay interface MTU.</summary>
    public static int FromUnderlying(uint underlying)
        => underlying == 0 ? Max : Math.Clamp((int) underlying - Overhead, Min, Max);

    /// <summary>
    /// The underlay interface behind the highest-priority non-tunnel default route of
    /// <paramref name="family"/> (the tunnel's own adapter excluded): each route's metric plus its
    /// interface's metric, lowest wins. Null when nothing is eligible.
    /// </summary>
    public static (ulong Luid, uint InterfaceMtu)? Underlying(
        IEnumerable<ForwardRow> routes, IEnumerable<InterfaceRow> interfaces,
        ulong ownLuid, ushort family)
    {
        // Interfaces of the other family, disconnected ones and the tunnel's own adapter never
        // enter the map, so routes over them are never picked.
        var byLuid = new Dictionary<ulong, InterfaceRow>();
        foreach (var i in interfaces)
        {
            if (i.Family == family && i.Connected != 0 && i.InterfaceLuid != ownLuid)
                byLuid[i.InterfaceLuid] = i;
        }
        (ulong, uint)? best = null;
        var bestMetric = long.MaxValue;
        foreach (var r in routes)
        {
            // Only default routes (prefix length 0) of the requested family count, and a route
            // whose interface was filtered out above is skipped.
            if (r.DestinationPrefixLength != 0 || r.DestinationPrefix.Family != family
                || r.InterfaceLuid == ownLuid || !byLuid.TryGetValue(r.InterfaceLuid, out var i))
                continue;
            // Both metrics are widened to long first, so two large uint metrics add without
            // wrapping.
            var metric = (long) r.Metric + i.Metric;
            // Strict less-than keeps the first route seen on a tie. For example, metrics 0+25 and
            // 10+15 both give 25, and the earlier route stays.
            if (metric < bestMetric)
            {
                bestMetric = metric;
                best = (i.InterfaceLuid, i.NlMtu);
            }
        }
        return best;
    }

    /// <summary>
    /// The inner MTU for a tunnel whose UDP endpoint is <paramref name="endpointFamily"/>: the
    /// physical interface a datagram to that endpoint would leave through decides the ceiling.
    /// Clamped to [Min, Max]; Max when no query can be made.
    /// </summary>
    public static int ForEndpoint(ulong ownLuid, AddressFamily endpointFamily)
    {
        try
        {
            // The IP helper tables take the Windows address family values. Any family other than
            // IPv6 is treated as IPv4.
            var family = (ushort)(endpointFamily == AddressFamily.InterNetworkV6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork);
            var under = Underlying(IpConfig.ForwardRows(), IpConfig.Interfaces(), ownLuid, family);
            // With no eligible route, 0 is passed and FromUnderlying returns Max, the 1500-byte
            // Ethernet case.
            return FromUnderlying(under?.InterfaceMtu ?? 0);
        }
        catch (System.ComponentModel.Win32Exception) { return Max; }
    }
}
