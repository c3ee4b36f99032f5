/*
 * Takes snapshots of the machine settings a VPN install can change, compares two of them and saves
 * one to disk. Capture reads registry keys, network adapters, the hosts file and the data folder
 * into an ordinally sorted map whose keys have the form "kind:name". Compare turns two such maps
 * into SnapshotDifference records, and Describe turns each one into a sentence through Label. Save
 * and Load keep a snapshot as JSON. Open and SafeAdapters turn access and network errors into
 * missing results, so a source that cannot be read leaves its keys out instead of failing the
 * capture.
 */
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Text;

namespace Privilix.VpnClient;

/// <summary>One setting whose value differs between two snapshots.</summary>
public sealed record SnapshotDifference(string Key, string? Before, string? Now, bool Ours)
{
    /// <summary>A readable sentence describing the difference.</summary>
    public string Describe()
    {
        var label = Label(Key);
        return Before is null
            ? $"{label}: added since ({Now})"
            : Now is null ? $"{label}: removed since (was {Before})" : $"{label}: {Before} before, {Now} now";
    }
    private static string Label(string key)
    {
        // Splitting into at most two parts keeps any later colons in the name, so "folder:C:\Data"
        // gives "folder" and "C:\Data". A key with no colon, or with an unknown prefix, is
        // returned unchanged.
        var parts = key.Split(':', 2);
        if (parts.Length == 2)
        {
            return parts[0] switch
            {
                "dns" => $"DNS set by hand on {parts[1]}",
                "proxy" when parts[1] == "winhttp" => "System proxy (WinHTTP)",
                "proxy" => $"Proxy for {parts[1]}",
                "firewall" => $"Firewall rule {parts[1]}",
                "service" => $"Service {parts[1]}",
                "adapter" => $"Network adapter {parts[1]}",
                "profile" => $"Network profile {parts[1]}",
                "tcpip" => $"TCP/IP settings of {parts[1]}",
                "route" => $"Persistent route {parts[1]}",
                "folder" => $"Folder {parts[1]}",
                "hosts" => "The hosts file",
                "nrpt" => "DNS policy rules (NRPT)",
                "driver" => "The WireGuard driver",
                _ => key
            };
        }
        return key;
    }
}

/// <summary>Records the network settings a VPN install tends to touch, so that two states of the
/// machine can be compared.</summary>
public static class NetworkSnapshot
{

    /// <summary>
    /// Capture skips the service with exactly this name, even though the name itself contains
    /// "BelviRa".
    /// </summary>
    public const string ServiceName = "BelviRaVpn";
    private const string TcpipInterfaces = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces";
    private const string Tcpip6Interfaces = @"SYSTEM\CurrentControlSet\Services\Tcpip6\Parameters\Interfaces";
    private const string Profiles = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\NetworkList\Profiles";
    /// <summary>Where the baseline survives the process.</summary>
    public static string DataFolder => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BelviRa VPN");
    /// <summary>
    /// This lies inside DataFolder, and Capture records whether DataFolder exists, so writing a
    /// snapshot here itself adds a "folder:" key to later captures.
    /// </summary>
    public static string BeforePath => Path.Combine(DataFolder, "before.json");
    public static SortedDictionary<string, string> Capture()
    {
        var settings = new SortedDictionary<string, string>(StringComparer.Ordinal);
        // The braced, upper-case GUID matches the form used for interface subkey names. It serves
        // both to exclude the VPN's own DNS entry and to find its TCP/IP subkeys further down.
        var ours = $"{{{WireGuardAdapter.AdapterGuid}}}".ToUpperInvariant();
        var names = SafeAdapters().ToDictionary(n => n.Id.ToUpperInvariant(), n => n.Name);

        // DNS written atop each interface: the switch to a public resolver.
        using (var k = Open(Microsoft.Win32.Registry.LocalMachine, TcpipInterfaces))
        {
            foreach (var g in k?.GetSubKeyNames() ?? [])
            {
                using var sub = Open(k, g);
                var ns = sub?.GetValue("NameServer") as string;
                // The key uses the adapter's friendly name, or the raw GUID subkey name when no
                // present adapter has that Id, for example after an adapter was removed.
                if (!string.IsNullOrEmpty(ns) && !g.Equals(ours, StringComparison.OrdinalIgnoreCase))
                    settings["dns:" + names.GetValueOrDefault(g.ToUpperInvariant(), g)] = ns;
            }
        }

        // A proxy forced onto the machine or one user.
        using (var k = Open(Microsoft.Win32.Registry.LocalMachine,
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\Connections"))
        {
            var bytes = k?.GetValue("WinHttpSettings") as byte[];
            // Only the first 16 hex characters of the SHA-256 (8 bytes) are kept, which is enough
            // to see a change without storing the blob.
            if (bytes is not null) settings["proxy:winhttp"] = Convert.ToHexString(
                System.Security.Cryptography.SHA256.HashData(bytes))[..16];
        }
        // Only SIDs starting with S-1-5-21- are read, and the matching "_Classes" hives are
        // skipped.
        foreach (var user in Microsoft.Win32.Registry.Users.GetSubKeyNames()
            .Where(s => s.StartsWith("S-1-5-21-", StringComparison.Ordinal) && !s.EndsWith("_Classes", StringComparison.Ordinal)))
        {
            using var k = Open(Microsoft.Win32.Registry.Users,
                user + @"\Software\Microsoft\Windows\CurrentVersion\Internet Settings");
            if (k is null) continue;
            var enabled = k.GetValue("ProxyEnable") is int e && e != 0;
            var server = k.GetValue("ProxyServer") as string;
            var pac = k.GetValue("AutoConfigURL") as string;
            // A user is recorded when the proxy is enabled or a PAC URL is set. With only a PAC
            // URL, the value reads "off pac <url>"; with an enabled server "host:8080" and no PAC,
            // it is just "host:8080".
            if (enabled || !string.IsNullOrEmpty(pac))
                settings["proxy:" + user] = (enabled ? server : "off")
                    + (string.IsNullOrEmpty(pac) ? string.Empty : " pac " + pac);
        }

        // The hosts file, by hash.
        var hosts = Path.Combine(Environment.SystemDirectory, @"drivers\etc\hosts");
        if (File.Exists(hosts))
        {
            // If the read fails, the key is simply absent, and Compare then reports it as removed
            // when the earlier snapshot had it.
            try { settings["hosts:file"] = Convert.ToHexString(
                System.Security.Cryptography.SHA256.HashData(File.ReadAllBytes(hosts)))[..16]; }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        // DNS policy rules, the second place an install redirects resolution.
        var policies = new List<string>();
        foreach (var policyRoot in new[] {
            @"SOFTWARE\Policies\Microsoft\Windows NT\DNSClient\DnsPolicyConfig",
            @"SYSTEM\CurrentControlSet\Services\Dnscache\Parameters\DnsPolicyConfig"})
        {
            using var k = Open(Microsoft.Win32.Registry.LocalMachine, policyRoot);
            policies.AddRange(k?.GetSubKeyNames() ?? []);
        }
        // Subkey names from both roots are sorted and joined, so the value stays the same for the
        // same rule set and changes when any rule is added or removed.
        if (policies.Count > 0) settings["nrpt:rules"] = string.Join(",", policies.Order(StringComparer.Ordinal));

        // Firewall rules carrying our name, by hash.
        using var fw = Open(Microsoft.Win32.Registry.LocalMachine,
            @"SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy\FirewallRules");
        foreach (var valueName in fw?.GetValueNames() ?? [])
        {
            // A rule is recorded only when its text mentions WireGuard or BelviRa, so unrelated
            // firewall churn never appears.
            if (fw?.GetValue(valueName) is not string rule || !Mentions(rule)) continue;
            // Value names from this key are used as-is in the key, and each rule text is stored as
            // a 12-hex-character hash.
            settings["firewall:" + valueName] = Convert.ToHexString(
                System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(rule)))[..12];
        }

        // Services created with our name, by start type.
        using var services = Open(Microsoft.Win32.Registry.LocalMachine, @"SYSTEM\CurrentControlSet\Services");
        foreach (var name in services?.GetSubKeyNames() ?? [])
        {
            if (!Mentions(name) || name.Equals(ServiceName, StringComparison.OrdinalIgnoreCase)) continue;
            using var sub = Open(services, name);
            // The value is the service's Start value, or "?" when it is missing or the subkey
            // could not be opened.
            settings["service:" + name] = "start " + (sub?.GetValue("Start") ?? "?");
        }

        // Drivers the installer put into the store.
        using var store = Open(Microsoft.Win32.Registry.LocalMachine, @"SYSTEM\DriverDatabase\DriverPackages");
        // Comparing with true treats a store that could not be opened the same as one without the
        // package.
        if (store?.GetSubKeyNames().Any(n => n.StartsWith("wireguard.inf_", StringComparison.OrdinalIgnoreCase)) == true)
            settings["driver:wireguard"] = "in the driver store";

        // Adapters and network profiles carrying our name.
        foreach (var iface in SafeAdapters().Where(a => Mentions(a.Name) || Mentions(a.Description)))
            settings["adapter:" + iface.Name] = iface.Description;
        using var profiles = Open(Microsoft.Win32.Registry.LocalMachine, Profiles);
        foreach (var id in profiles?.GetSubKeyNames() ?? [])
        {
            using var sub = Open(profiles, id);
            // Profiles are keyed by their name, and the value is the profile's subkey id.
            if (sub?.GetValue("ProfileName") is string pn && Mentions(pn)) settings["profile:" + pn] = id;
        }

        // Per-interface TCP/IP parameters left for our adapter, per family.
        foreach (var (root, family) in
            new[] { (TcpipInterfaces, "IPv4"), (Tcpip6Interfaces, "IPv6") })
        {
            // Only the presence of the VPN adapter's own subkey is recorded, once for IPv4 and
            // once for IPv6.
            using var sub = Open(Microsoft.Win32.Registry.LocalMachine, root + @"\" + ours);
            if (sub is not null) settings["tcpip:BelviRa VPN (" + family + ")"] = "present";
        }

        // Persistent routes.
        using var routes = Open(Microsoft.Win32.Registry.LocalMachine,
            @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\PersistentRoutes");
        // Only the route names are recorded; the route data itself is not compared.
        foreach (var route in routes?.GetValueNames() ?? []) settings["route:" + route] = "persistent";

        // Our own data folder.
        if (Directory.Exists(DataFolder)) settings["folder:" + DataFolder] = "present";
        return settings;
    }

    /// <summary>Every key whose value differs between the two snapshots, the VPN's own keys first.
    /// Keys for which <paramref name="ignore"/> returns true are skipped.</summary>
    public static List<SnapshotDifference> Compare(
        IReadOnlyDictionary<string, string> before, IReadOnlyDictionary<string, string> now,
        Func<string, bool>? ignore = null)
    {
        ArgumentNullException.ThrowIfNull(before);
        ArgumentNullException.ThrowIfNull(now);
        var items = new List<SnapshotDifference>();
        // Keys are taken from both sides and visited in ordinal order. A key present on only one
        // side gives null for the other side, so it counts as added or removed.
        foreach (var key in before.Keys.Union(now.Keys).Order(StringComparer.Ordinal))
        {
            // The ignore filter runs before the values are looked at, so an ignored key is never
            // reported.
            if (ignore?.Invoke(key) is true) continue;
            var b = before.GetValueOrDefault(key); var n = now.GetValueOrDefault(key);
            if (string.Equals(b, n, StringComparison.Ordinal)) continue;
            items.Add(new SnapshotDifference(key, b, n, IsOurs(key)));
        }
        // Ordering on the bool puts true first, and because LINQ ordering is stable, each group
        // keeps its ordinal key order.
        return [.. items.OrderByDescending(d => d.Ours)];
    }

    /// <summary>Whether a key names something the VPN itself puts on the machine: its driver,
    /// TCP/IP parameters, data folder, adapter and network profile.</summary>
    public static bool IsOurs(string key)
        => key.StartsWith("driver:", StringComparison.Ordinal)
           || key.StartsWith("tcpip:", StringComparison.Ordinal)
           || key.StartsWith("folder:", StringComparison.Ordinal)
           || key == "adapter:BelviRa VPN"
           || key.StartsWith("profile:BelviRa VPN", StringComparison.Ordinal);

    /// <summary>
    /// The snapshot is copied into an ordinally sorted dictionary so the JSON is written with its
    /// keys in a fixed order. The parent directory is created first so that writing to a fresh path
    /// does not fail.
    /// </summary>
    public static void Save(string path, IReadOnlyDictionary<string, string> snapshot, DateTimeOffset takenAt)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, System.Text.Json.JsonSerializer.Serialize(
            new SavedSnapshot(takenAt, new SortedDictionary<string, string>(snapshot.ToDictionary(p => p.Key, p => p.Value), StringComparer.Ordinal))));
    }

    /// <summary>
    /// Returns null when the file is missing, its JSON is malformed, or an IOException occurs.
    /// </summary>
    public static SavedSnapshot? Load(string path)
    {
        try
        {
            return File.Exists(path)
                ? System.Text.Json.JsonSerializer.Deserialize<SavedSnapshot>(File.ReadAllText(path))
                : null;
        }
        catch (System.Text.Json.JsonException) { return null; }
        catch (IOException) { return null; }
    }
    /// <summary>
    /// Returns null for a null parent, a missing key or denied access, which lets callers chain the
    /// result with ?. and ?? [].
    /// </summary>
    private static Microsoft.Win32.RegistryKey? Open(Microsoft.Win32.RegistryKey? parent, string path)
    {
        try { return parent?.OpenSubKey(path); }
        catch (System.Security.SecurityException) { return null; }
        catch (UnauthorizedAccessException) { return null; }
    }
    /// <summary>
    /// Matches are case-insensitive, so "wireguard" and "BELVIRA" both count.
    /// </summary>
    private static bool Mentions(string text) => text is not null
        && (text.Contains("WireGuard", StringComparison.OrdinalIgnoreCase)
            || text.Contains("BelviRa", StringComparison.OrdinalIgnoreCase));
    /// <summary>
    /// If the adapter list cannot be read, an empty array is returned, so the DNS names fall back
    /// to GUIDs and no adapter keys appear.
    /// </summary>
    private static NetworkInterface[] SafeAdapters()
    {
        try { return NetworkInterface.GetAllNetworkInterfaces(); }
        catch (NetworkInformationException) { return []; }
    }
}

/// <summary>
/// Compare sorts keys itself, so the comparer of a deserialized Settings dictionary does not change
/// its output.
/// </summary>
public sealed record SavedSnapshot(DateTimeOffset TakenAt, SortedDictionary<string, string> Settings);
