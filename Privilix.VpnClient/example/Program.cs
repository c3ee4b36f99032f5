/*
 * Parses the WireGuard .conf file named by the first argument with TunnelConfig.Parse, then prints
 * its addresses, DNS servers, MTU and each peer. Two optional arguments add more output:
 * --underlay prints the inner MTU that TunnelMtu derives, and --link prints how SetupLinks reads a
 * link. The exit code is 2 when no file is given, 1 when the parser rejects the file, and 0
 * otherwise.
 */
using Privilix.VpnClient;

// Prints what the library makes of a WireGuard .conf file:
//   dotnet run --project Privilix.VpnClient/example -- tunnel.conf [--underlay 1492] [--link URL]
if (args.Length == 0)
{
    Console.Error.WriteLine("usage: example <file.conf> [--underlay MTU] [--link URL]");
    return 2;
}

TunnelConfig config;
try
{
    config = TunnelConfig.Parse(File.ReadAllText(args[0]));
}
catch (FormatException e)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}

Console.WriteLine("Addresses: " + string.Join(", ", config.Addresses));
Console.WriteLine("DNS:       " + string.Join(", ", config.Dns));
// A file with no MTU prints TunnelConfig.DefaultMtu, marked as the default.
Console.WriteLine("MTU:       " + (config.Mtu is { } mtu ? $"{mtu}" : $"{TunnelConfig.DefaultMtu} (default)"));
for (var i = 0; i < config.Peers.Count; i++)
{
    var peer = config.Peers[i];
    Console.WriteLine($"Peer {i + 1}:    {peer.EndpointHost} port {peer.EndpointPort}");
    Console.WriteLine("  allowed: " + string.Join(", ", peer.AllowedIps.Select(p => p.Masked())));
    Console.WriteLine("  carries everything: " + (peer.CarriesEverything ? "yes" : "no"));
}

// The index must be above 0 because args[0] is the file, and a value must follow the switch.
var underlay = Array.IndexOf(args, "--underlay");
if (underlay > 0 && underlay + 1 < args.Length)
    Console.WriteLine($"Underlay MTU {args[underlay + 1]} gives an inner MTU of {TunnelMtu.FromUnderlying(uint.Parse(args[underlay + 1]))}");

var link = Array.IndexOf(args, "--link");
if (link > 0 && link + 1 < args.Length)
    Console.WriteLine(SetupLinks.Parse(args[link + 1]) is { } parsed
        ? $"Link:      {parsed.Kind} link on {parsed.Server}"
        : "Link:      not a link the app acts on");
return 0;
