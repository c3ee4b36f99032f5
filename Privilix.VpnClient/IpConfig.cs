using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Privilix.VpnClient;

/// <summary>
/// One row of the IP helper's route table (MIB_IPFORWARD_ROW2, 104 bytes). Only the fields
/// TunnelMtu reads are named; the offsets are the native ones, so rows are read in place.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 104)]
public struct ForwardRow
{
    [FieldOffset(0)] public ulong InterfaceLuid;
    // IP_ADDRESS_PREFIX: the 28-byte SOCKADDR_INET after the 4-byte interface index, then its
    // length.
    [FieldOffset(12)] public SockaddrInet DestinationPrefix;
    [FieldOffset(40)] public byte DestinationPrefixLength;
    [FieldOffset(84)] public uint Metric;
}

/// <summary>
/// One row of the IP helper's interface table (MIB_IPINTERFACE_ROW, 168 bytes), named as
/// TunnelMtu reads it.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 168)]
public struct InterfaceRow
{
    [FieldOffset(0)] public ushort Family;
    [FieldOffset(8)] public ulong InterfaceLuid;
    [FieldOffset(148)] public uint Metric;
    [FieldOffset(152)] public uint NlMtu;
    [FieldOffset(156)] public byte Connected;
}

/// <summary>The Windows IP helper's route and interface tables, for both families.</summary>
public static class IpConfig
{
    private const ushort AnyFamily = 0;

    [DllImport("iphlpapi.dll")] private static extern uint GetIpForwardTable2(ushort family, out nint table);
    [DllImport("iphlpapi.dll")] private static extern uint GetIpInterfaceTable(ushort family, out nint table);
    [DllImport("iphlpapi.dll")] private static extern void FreeMibTable(nint memory);

    /// <summary>Every route of both families; a failing call throws Win32Exception.</summary>
    public static ForwardRow[] ForwardRows() => Read<ForwardRow>(GetIpForwardTable2(AnyFamily, out var table), table);

    /// <summary>Every interface of both families; a failing call throws Win32Exception.</summary>
    public static InterfaceRow[] Interfaces() => Read<InterfaceRow>(GetIpInterfaceTable(AnyFamily, out var table), table);

    private static unsafe T[] Read<T>(uint error, nint table) where T : unmanaged
    {
        if (error != 0) throw new Win32Exception((int)error);
        try
        {
            // The rows hold 64-bit LUIDs, so the 4-byte count is padded to 8 before the first row.
            return new ReadOnlySpan<T>((byte*)table + 8, (int)*(uint*)table).ToArray();
        }
        finally { FreeMibTable(table); }
    }
}
