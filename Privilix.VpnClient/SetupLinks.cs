using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Privilix.VpnClient;

/// Everything a pasted one‑time link gives us: where the gateway is and the
/// configuration itself. The link carries its own decryption key in the
/// fragment, which browsers never send anywhere.
public sealed record Activation(string Server, string? AppKey, string Config, string? DeviceName, string? SetupId);

/// <summary>Reads the link shapes the API issues:
/// /vpn/setup/{id}#{key}, /vpn/app#{key} and /vpn/request#{key}.
/// Anything not on a known BelviRa host is refused.</summary>
public static class SetupLinks
{
    /// <param name="Server">https://host, without a trailing slash.</param>
    /// <param name="Secret">The link's fragment. Used as the AES key for setup links.</param>
    /// <param name="SetupId">Only for setup links: the resource to unlock.</param>
    public sealed record Parsed(Kind Kind, string Server, string Secret, string? SetupId);

    public enum Kind { Setup, App, Request }

    /// <summary>
    /// Host names compare without regard to case, so a link typed as API.BELVIRA.EXAMPLE still
    /// matches.
    /// </summary>
    public static readonly IReadOnlySet<string> TrustedHosts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "api.belvira.example",
    };

    /// <summary>Returns null when the text is not a link we will act on.</summary>
    public static Parsed? Parse(string? text, IReadOnlySet<string>? hosts = null)
    {
        // Only absolute https links are accepted, so the fragment key and the fetched
        // configuration never travel over plain http.
        if (string.IsNullOrWhiteSpace(text)
            || !Uri.TryCreate(text.Trim(), UriKind.Absolute, out var uri)
            || uri.Scheme != Uri.UriSchemeHttps)
            return null;
        if (!(hosts ?? TrustedHosts).Contains(uri.Host)) return null;

        // The fragment, minus its '#', is the secret; fewer than 16 characters is treated as no
        // link at all.
        var secret = uri.Fragment.TrimStart('#');
        if (secret.Length < 16) return null;

        // Authority keeps a non-default port, and rebuilding from it drops path, query and
        // fragment, so the server string never has a trailing slash.
        var server = "https://" + uri.Authority;
        var segments = uri.AbsolutePath.Trim('/').Split('/');
        // A setup link needs a third segment that parses as a Guid; anything after it is ignored.
        if (segments is ["vpn", "setup", var id, ..] && Guid.TryParse(id, out _)) return new Parsed(Kind.Setup, server, secret, id);
        return segments is ["vpn", "app", ..] ? new Parsed(Kind.App, server, secret, null)
            : segments is ["vpn", "request", ..] ? new Parsed(Kind.Request, server, secret, null)
            : null;
    }

    /// Fetches the sealed configuration and opens it.
    public static async Task<Activation> UnlockAsync(HttpClient http, Parsed link, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(http);
        ArgumentNullException.ThrowIfNull(link);

        // The request has no body; the setup id alone names what to open, and an App or Request
        // link puts an empty id in this path.
        using var response = await http.PostAsync($"{link.Server}/vpn/setup/{link.SetupId}/open", content: null, ct).ConfigureAwait(false);
        var body = await response.Content.ReadFromJsonAsync<JsonElement>(ct).ConfigureAwait(false);
        // A missing or false "ok" fails with the server's own message when it sent one; GetBoolean
        // throws if "ok" is not a JSON boolean.
        if (!body.TryGetProperty("ok", out var ok) || !ok.GetBoolean())
            throw new InvalidOperationException(Text(body, "message") ?? "This setup link no longer works.");

        var opened = Open(link.Secret, Text(body, "nonce"), Text(body, "ciphertext"));
        // Older API builds sealed the raw configuration; newer ones seal the
        // {config, app} pair so a participant's credential is enrolled too.
        string config = opened;
        string? appCredential = null;
        // A leading '{' marks the {config, app} envelope; any other text is taken as the
        // configuration itself.
        if (opened.TrimStart().StartsWith('{'))
        {
            using var envelope = JsonDocument.Parse(opened);
            config = Text(envelope.RootElement, "config") ?? opened;
            // The enclosed app link must be on the same host as the setup link, and only an
            // App-kind link yields a credential.
            if (Text(envelope.RootElement, "app") is { } appLink
                && Parse(appLink, new HashSet<string>([new Uri(link.Server).Host])) is { Kind: Kind.App } app)
                appCredential = app.Secret;
        }
        // AppCredential stays null when no envelope or no usable app link was found.
        return new Activation(link.Server, appCredential, config, Text(body, "deviceName"), link.SetupId);
    }

    /// <summary>AES-256-GCM with base64url, no padding — the service's format.</summary>
    public static string Open(string key, string? nonce, string? ciphertext)
    {
        var keyBytes = Base64Url(key);
        var nonceBytes = Base64Url(nonce!);
        var box = Base64Url(ciphertext!);
        // The last 16 bytes are the GCM tag, so anything shorter cannot hold even an empty
        // message.
        if (box.Length < 16) throw new CryptographicException("The sealed configuration is too short.");

        var clear = new byte[box.Length - 16];
        try
        {
            // The key must decode to 16, 24 or 32 bytes; any other length throws here and surfaces
            // as the same mismatch message.
            using var gcm = new AesGcm(keyBytes, 16);
            gcm.Decrypt(nonceBytes, box.AsSpan(0, clear.Length), box.AsSpan(clear.Length), clear);
        }
        catch (CryptographicException) { throw new InvalidOperationException("The link's key does not match. Paste the full link exactly as you received it."); }
        return Encoding.UTF8.GetString(clear);
    }

    public static byte[] Base64Url(string text)
    {
        ArgumentNullException.ThrowIfNull(text);
        var padded = text.Replace('-', '+').Replace('_', '/');
        // Pads to a multiple of four, e.g. a length of 22 gets 2 '=' to reach 24 and a length of
        // 24 gets none.
        padded = padded.PadRight(padded.Length + (4 - padded.Length % 4) % 4, '=');
        return Convert.FromBase64String(padded);
    }

    private static string? Text(JsonElement e, string name) =>
        e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
}
