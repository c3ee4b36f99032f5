namespace Privilix.VpnClient;

using System.Linq;

/// <summary>One [Peer].</summary>
/// <param name="PublicKey">32 bytes.</param>
/// <param name="PresharedKey">32 bytes, or null.</param>
/// <param name="EndpointHost">An address or a name.</param>
/// <param name="EndpointPort">The UDP port.</param>
/// <param name="AllowedIps">What we accept from, and send to it.</param>
/// <param name="Keepalive">Seconds; 0 = none.</param>
public sealed record TunnelPeer(byte[] PublicKey, byte[]? PresharedKey, string EndpointHost, int EndpointPort,
    IReadOnlyList<IpPrefix> AllowedIps, int Keepalive) {
    /// <summary>True if the ranges include 0.0.0.0/0.</summary>
    public bool CarriesEverything => AllowedIps.Any(p => !p.IsV6 && p.Cidr == 0);
}
