using System.Text.RegularExpressions;
using Privilix.VpnClient;

namespace Privilix.VpnApp.Services;

/// <summary>Reads the admin panel's text for the setup link it hands to this PC.</summary>
public static partial class LinkScanner
{
    /// <summary>The first link in the text that SetupLinks accepts, or null.</summary>
    public static string? FindPayload(string pageText) => Links().Matches(pageText)
        // A sentence may end right after a link, so trailing punctuation is not part of it.
        .Select(m => m.Value.TrimEnd('.', ',', ';', ':', ')'))
        .FirstOrDefault(link => SetupLinks.Parse(link) is not null);

    [GeneratedRegex(@"https://[^\s""'<>]+", RegexOptions.IgnoreCase)]
    private static partial Regex Links();
}
