using Windows.UI;
using WinRT.Interop;

namespace BelviRa.Shared;

/// <summary>An open-source component listed on the About card.</summary>
public sealed record AboutComponent(string Name, string Licence, string Url, string Use);

/// <summary>
/// Everything the About card shows. A host fills this in from its own version, text,
/// and open-source stack.
/// </summary>
public sealed class AboutInfo
{
    /// <summary>The name of the app, shown as the large title.</summary>
    public required string Product { get; init; }

    /// <summary>The version, shown as the smaller label under it.</summary>
    public required string Version { get; init; }

    /// <summary>The sentence under the version, which says what the app is and does.</summary>
    public required string Tagline { get; init; }

    /// <summary>The <c>.ico</c> path the card fetches the app icon from.</summary>
    public required string IconPath { get; init; }

    /// <summary>The accent colour of the product.</summary>
    public required Color Accent { get; init; }

    /// <summary>The accent colour of the product on a dark card.</summary>
    public required Color AccentOnDark { get; init; }

    /// <summary>Returns the project's own licence text.</summary>
    public Func<string>? Licence { get; init; }

    /// <summary>
    /// Looks for a newer version of this app and returns the result as text, or
    /// <see langword="null"/> when the host offers no update check.
    /// </summary>
    public Func<Task<string>>? CheckForUpdates { get; init; }

    /// <summary>The details about the app, as plain text lines.</summary>
    public Func<IEnumerable<string>>? Details { get; init; }

    /// <summary>What is new in this version, laid out as one paragraph per line.</summary>
    public IReadOnlyList<string> WhatsNew { get; init; } = [];

    /// <summary>Each thing the app does with the data it handles, one line each.</summary>
    public IReadOnlyList<string> Privacy { get; init; } = [];

    /// <summary>The open-source components the app is built on.</summary>
    public IReadOnlyList<AboutComponent> Components { get; init; } = [];
}
