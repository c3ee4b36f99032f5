namespace Privilix.VpnClient;

using System.Globalization;
using System.Net;
using System.Net.Sockets;

/// <summary>One AllowedIPs range: an address and its prefix length.</summary>
public readonly record struct IpPrefix(IPAddress Address, int Cidr) {
    /// <summary>True for an IPv6 range.</summary>
    public bool IsV6 => Address.AddressFamily == AddressFamily.InterNetworkV6;

    /// <summary>Parses a.b.c.d/n or a bare address, which is as wide as its family.</summary>
    public static IpPrefix Parse(string text) {
        // Without a slash the whole text is the address and the range is a single host.
        ArgumentNullException.ThrowIfNull(text);
        var slash = text.IndexOf('/', StringComparison.Ordinal);
        var address = IPAddress.Parse(slash < 0 ? text.Trim() : text[..slash].Trim());
        var width = address.AddressFamily == AddressFamily.InterNetworkV6 ? 128 : 32;
        // NumberStyles.None rejects signs and spaces, so only the upper bound can actually fail
        // below.
        var cidr = slash < 0 ? width
            : int.Parse(text[(slash + 1)..].Trim(), NumberStyles.None, CultureInfo.InvariantCulture);
        return cidr < 0 || cidr > width ? throw new FormatException($"{text} has a prefix length outside 0 to {width}.")
            : new IpPrefix(address, cidr);
    }

    /// <summary>With the host bits cleared, the range's base.</summary>
    public IpPrefix Masked() {
        var bytes = Address.GetAddressBytes();
        for (var i = 0; i < bytes.Length; i++) {
            // How many bits of this byte the prefix covers; for /20, byte 2 keeps 20 - 16 = 4
            // bits, giving mask 0xF0.
            var keep = Math.Clamp(Cidr - i * 8, 0, 8);
            // The subtraction binds before the shift; with keep 0, 0xFF << 8 is 0xFF00, which
            // casts to byte 0 and clears the byte.
            bytes[i] &= (byte)(0xFF << 8 - keep);
        }

        return new IpPrefix(new IPAddress(bytes), Cidr);
    }

    /// <inheritdoc/>
    public override string ToString() => $"{Address}/{Cidr}";
}
