/*
 * Converts an IPAddress to and from a fixed 28-byte socket-address layout, where the Family tag
 * decides which address field holds the bytes. From writes the tag and bytes, ToAddress reads them
 * back by the same tag, and RouteInfo carries a route entry keyed by an interface LUID.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Privilix.VpnClient;

[StructLayout(LayoutKind.Explicit, Size = 28)]
public unsafe struct SockaddrInet
{
    [FieldOffset(0)]   public ushort Family;
    [FieldOffset(2)]   public ushort PortNetworkOrder;

    // sockaddr_in starts at offset 4, sockaddr_in6 at offset 8.
    [FieldOffset(4)]   public fixed byte V4[4];
    [FieldOffset(8)]   public fixed byte V6[16];
    // V6 ends at 8+16 = 24, so ScopeId sits at 24.
    [FieldOffset(24)]  public uint ScopeId;

    public static SockaddrInet From(IPAddress address)
    {
        ArgumentNullException.ThrowIfNull(address);
        // Starting from default zeroes the port, the scope id and the address field that goes
        // unused.
        SockaddrInet sa = default;
        if (address.AddressFamily == AddressFamily.InterNetworkV6)
        {
            sa.Family = (ushort)AddressFamily.InterNetworkV6;
            // A 16-byte span holds any IPv6 address, so the whole address is written.
            address.TryWriteBytes(new Span<byte>(sa.V6, 16), out _);
        }
        else
        {
            // Any family other than IPv6 lands here and is tagged IPv4.
            sa.Family = (ushort)AddressFamily.InterNetwork;
            address.TryWriteBytes(new Span<byte>(sa.V4, 4), out _);
        }
        return sa;
    }

    public readonly unsafe IPAddress? ToAddress()
    {
        fixed (byte* v4 = V4)
        fixed (byte* v6 = V6)
        {
            // Any other tag, such as the 0 left in a default struct, yields null.
            return Family switch
            {
                (ushort)AddressFamily.InterNetwork   => new IPAddress(new ReadOnlySpan<byte>(v4, 4)),
                (ushort)AddressFamily.InterNetworkV6 => new IPAddress(new ReadOnlySpan<byte>(v6, 16)),
                _ => null,
            };
        }
    }
}

public sealed record RouteInfo(
    ulong  InterfaceLuid,
    string Destination,
    string NextHop,
    uint   Metric);
