using System.Windows.Media;

namespace Privilix.Setup;

/// <summary>One thing the product does, as the welcome page lists it.</summary>
internal sealed record Feature(string Glyph, string Title, string Text);

/// <summary>
/// Everything the setup says and shows about the product it installs. This repository ships one
/// product, BelviRa VPN; the other scenes belong to other products' setups.
/// </summary>
internal sealed class Theme
{
    public static Theme Current { get; } = new()
    {
        Id = "vpn",
        Product = "BelviRa VPN",
        Short = "BelviRa",
        Tagline = "A private tunnel for everything this PC sends.",
        // The app's own executable (002's AssemblyName), which the setup opens and waits for.
        ExeName = "BelviRaVpn.exe",
        FolderName = "BelviRa VPN",
        UpgradeCode = "{3C7A1E52-9B84-4D0F-A6E3-58D21F0B7C49}",
        // The VPN installs a service and a network driver, which only a per-machine install can.
        AllowsPerUser = false,
        Features =
        [
            new("\uE72E", "Private on every network", "Everything this PC sends goes through an encrypted WireGuard tunnel."),
            new("\uE8A7", "Set up with one link", "Paste the link your administrator sent. No account, no other app."),
            new("\uE7BA", "Ads and threats blocked", "Known ad and malware addresses never reach this PC, if you want."),
        ],
        RemovesWhat =
        [
            "The app and its background service",
            "The VPN adapter and its WireGuard driver",
            "The keys and every setting on this PC",
        ],
        Accent = C("#2A7BE4"),
        AccentOnDark = C("#64A7FF"),
        Soft = C("#E3EEFC"),
        SoftDark = C("#1B2A40"),
        Panel = C("#1D4E89"),
    };

    /// <summary>Short and stable: it names the setup's mutex and its temp copies.</summary>
    public required string Id { get; init; }
    public required string Product { get; init; }
    /// <summary>The name used inside sentences once the product has been named.</summary>
    public required string Short { get; init; }
    public required string Tagline { get; init; }
    public required string ExeName { get; init; }
    public required string FolderName { get; init; }
    /// <summary>Shared by every version, so the engine finds the installed copy to update or remove.</summary>
    public required string UpgradeCode { get; init; }
    public required bool AllowsPerUser { get; init; }
    public required Feature[] Features { get; init; }
    public required string[] RemovesWhat { get; init; }
    public required Color Accent { get; init; }
    public required Color AccentOnDark { get; init; }
    public required Color Soft { get; init; }
    public required Color SoftDark { get; init; }
    public required Color Panel { get; init; }

    public Scene CreateScene() => new ShieldScene();

    /// <summary>A colour from its #RRGGBB text.</summary>
    public static Color C(string hex) => (Color)ColorConverter.ConvertFromString(hex);
}
