using System.ComponentModel;
using System.Diagnostics;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;
using Privilix.VpnClient;

namespace Privilix.VpnApp.Services;

/// <summary>A release, as the update server describes it.</summary>
/// <param name="Notes">What is new, one line each.</param>
/// <param name="Url">Where its setup is: absolute, or in the manifest relative to it.</param>
/// <param name="Sha256">The setup's SHA-256 in hex; a download that does not match is never started.</param>
public sealed record UpdateManifest(string Version, string[]? Notes, string Url, string Sha256);

/// <summary>Finds newer releases, hands them to the setup's update mode, and starts the installed setup's removal.</summary>
public static class Updater
{
    /// <summary>The setup (003) as it is installed beside the app.</summary>
    private const string SetupName = "BelviRaVpnSetup.exe";

    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromMinutes(10) };

    private static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);

    /// <summary>This app's own version.</summary>
    public static Version Current => typeof(Updater).Assembly.GetName().Version ?? new Version(0, 0, 0, 0);

    // Override: XGVPN_UPDATES_URL; "off" disables update checks.
    private static Uri? ManifestUrl
    {
        get
        {
            var env = Environment.GetEnvironmentVariable("XGVPN_UPDATES_URL");
            if (!string.IsNullOrEmpty(env))
            {
                return env == "off" ? null : new Uri(env);
            }

            return new Uri("https://api.belvira.com/vpn/app/update.json");
        }
    }

    /// <summary>The newest release when it is newer than this app; null otherwise.</summary>
    public static async Task<UpdateManifest?> CheckAsync(CancellationToken ct)
    {
        if (ManifestUrl is not { } url) return null;
        var manifest = await Http.GetFromJsonAsync<UpdateManifest>(url, Web, ct).ConfigureAwait(false);
        // The setup's address is made absolute here, while the manifest's own is at hand.
        return manifest is not null && Version.TryParse(manifest.Version, out var version) && version > Current
            ? manifest with { Url = new Uri(url, manifest.Url).ToString() }
            : null;
    }

    /// <summary>
    /// Downloads the release's setup to the temp folder, checks its SHA-256 and starts it in update
    /// mode, then closes this window: the setup waits for the app to close before it replaces it.
    /// </summary>
    public static async Task<VpnReply> InstallAsync(UpdateManifest update, CancellationToken ct)
    {
        var path = Path.Combine(Path.GetTempPath(), $"BelviRaVpnSetup-{update.Version}.exe");
        try
        {
            using (var response = await Http.GetAsync(update.Url, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                await using var file = File.Create(path);
                await response.Content.CopyToAsync(file, ct).ConfigureAwait(false);
            }

            string hash;
            await using (var written = File.OpenRead(path))
                hash = Convert.ToHexString(await SHA256.HashDataAsync(written, ct).ConfigureAwait(false));
            if (!hash.Equals(update.Sha256, StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(path);
                return new VpnReply(false, $"The download of version {update.Version} is damaged, so it was not started. Try again.");
            }

            Process.Start(new ProcessStartInfo(path, "/update") { UseShellExecute = true });
            Process.GetCurrentProcess().CloseMainWindow();
            return new VpnReply(true, $"Version {update.Version} is being installed. BelviRa VPN closes and opens again when it is done.");
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or IOException or UnauthorizedAccessException or Win32Exception)
        {
            return new VpnReply(false, $"Version {update.Version} could not be installed: {e.Message}");
        }
    }

    /// <summary>
    /// Starts the setup installed beside the app with /uninstall (it relaunches itself from temp
    /// to remove this folder). False when this copy has no setup beside it.
    /// </summary>
    public static bool StartUninstall()
    {
        var setup = Path.Combine(AppContext.BaseDirectory, SetupName);
        if (!File.Exists(setup)) return false;
        Process.Start(new ProcessStartInfo(setup, "/uninstall") { UseShellExecute = true });
        return true;
    }
}
