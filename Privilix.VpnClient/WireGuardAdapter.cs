namespace Privilix.VpnClient;

/// <summary>The VPN's own network adapter, as the service creates it through the WireGuard driver.</summary>
public static class WireGuardAdapter
{
    /// <summary>
    /// The service asks the driver for this GUID every time, so the adapter keeps one identity
    /// across reconnects and reinstalls and Windows finds its per-interface settings again.
    /// </summary>
    public static readonly Guid AdapterGuid = new("6F2B8E3A-4C1D-4B7E-9A52-0E7C3D9B1A64");
}
