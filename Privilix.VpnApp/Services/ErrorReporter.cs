using System.Collections.Concurrent;
using System.Net.Http.Json;
using System.Text.Json;

namespace Privilix.VpnApp.Services;

// One record in the error report batch.
public sealed record ErrorReport(
    string Product,
    string Version,
    string Kind,        // crash | error
    string Title,
    string Where,       // top-most project frame — the signature's location half
    string Signature,   // exception type + "|" + where
    string Details,     // capped, scrubbed exception text
    Dictionary<string, string> Context,
    Guid InstallId,
    DateTimeOffset At);

// Anonymous error/crash reporting with a random per-run install id.
public static class ErrorReporter
{
    public const string Product = "BelviRa VPN";

    // Override: XGVPN_ERRORS_URL; "off" disables sending entirely.
    private static string? Endpoint
    {
        get
        {
            var env = Environment.GetEnvironmentVariable("XGVPN_ERRORS_URL");
            if (!string.IsNullOrEmpty(env))
            {
                return env == "off" ? null : env;
            }

            return "https://api.belvira.com/v1/errors";
        }
    }

    // Every distinct issue is sent once per process run.
    private static readonly ConcurrentDictionary<string, bool> SentThisRun =
        new(StringComparer.Ordinal);

    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(20) };

    private static readonly Guid Install = Guid.NewGuid();

    // Send is fire-and-forget; fatal sends wait up to five seconds.
    public static void Report(Exception ex, string stage, bool fatal = false)
    {
        ArgumentNullException.ThrowIfNull(ex);

        var root = ex.GetBaseException();
        // The location is the first trimmed stack line starting "at Privilix", or empty when no
        // frame matches, so all such exceptions of one type share a single signature.
        var where = (root.StackTrace ?? string.Empty).Split('\n')
            .Select(l => l.Trim())
            .FirstOrDefault(l => l.StartsWith("at Privilix", StringComparison.Ordinal))
            ?? string.Empty;
        var signature = root.GetType().FullName + "|" + where;

        var endpoint = Endpoint;
        // TryAdd runs only when sending is enabled, so a disabled run records nothing; a signature
        // counts as sent even if the post later fails, so it is never retried this run.
        if (endpoint is null || !SentThisRun.TryAdd(signature, true))
        {
            return;
        }

        var report = new ErrorReport(
            Product: Product,
            Version: Updater.Current.ToString(3),
            Kind: fatal ? "crash" : "error",
            Title: Clip(Scrub(root.Message), 300),
            Where: Clip(where, 300),
            Signature: Clip(signature, 2000),
            Details: Clip(Scrub(ex.ToString()), 8000),
            Context: new Dictionary<string, string>
            {
                ["Stage"] = stage,
                ["Windows"] = Environment.OSVersion.Version.ToString(),
            },
            InstallId: Install,
            At: DateTimeOffset.Now);

        // The post runs on the thread pool so the caller never awaits it.
        var send = Task.Run(async () =>
        {
            try
            {
                // Web defaults serialize property names in camelCase.
                var response = await Http.PostAsJsonAsync(
                    endpoint, new { Errors = new[] { report } }, new JsonSerializerOptions(JsonSerializerDefaults.Web)).ConfigureAwait(false);
                response.Dispose();
            }
            catch (Exception transport) when (transport is HttpRequestException or TaskCanceledException)
            {
                // Intentionally silent.
            }
        });

        if (fatal)
        {
            // Wait returns after five seconds even if the 20-second client timeout has not
            // elapsed, so a crash report may be cut off.
            send.Wait(TimeSpan.FromSeconds(5));
        }
    }

    /// <summary>
    /// Replace with an empty user or machine name would throw, so both are assumed non-empty.
    /// </summary>
    private static string Scrub(string text) =>
        text.Replace(Environment.UserName, "<user>", StringComparison.OrdinalIgnoreCase)
            .Replace(Environment.MachineName, "<pc>", StringComparison.OrdinalIgnoreCase);

    private static string Clip(string text, int max) => text.Length <= max ? text : text[..max];
}
