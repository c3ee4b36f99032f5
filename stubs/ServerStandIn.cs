// Stand-in for the BelviRa servers, which are not in this repository, on 127.0.0.1 only: the app
// settings the service relays (/vpn/app/state, /protection, /savedata), the admin server (handoff,
// the admin panel, enrollment requests), the update server and the error sink. Only the calls the
// project's code makes; the state is kept in memory.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Privilix.VpnClient;

namespace Privilix.Stubs;

internal sealed class ServerStandIn(string adminToken, (string Version, string File)? release)
{
    /// <summary>The cap Save data puts on this PC.</summary>
    private const int SaveDataMbps = 8;
    private static readonly string[] Kinds = ["windows", "mac", "iphone", "android"];
    private readonly Lock _lock = new();
    private readonly HashSet<string> _sessions = [];
    private readonly List<EnrollItem> _requests = [];
    private bool _blockAds, _blockThreats, _saveData;
    private DateTimeOffset? _saveDataUntil;

    public void Map(WebApplication app)
    {
        app.MapPost("/vpn/app/state", () => State());
        app.MapPost("/vpn/app/protection", (Protection change) =>
        {
            lock (_lock) (_blockAds, _blockThreats) = (change.BlockAds, change.BlockThreats);
            return State();
        });
        app.MapPost("/vpn/app/savedata", (SaveData change) =>
        {
            // 0 hours (or none) keeps it on until it is switched off.
            lock (_lock) (_saveData, _saveDataUntil) = (change.On, change.On && change.Hours > 0 ? DateTimeOffset.UtcNow.AddHours(change.Hours) : null);
            return State();
        });

        app.MapPost("/api/handoff/mint", (Admin admin) => admin.AdminToken == adminToken
            ? Results.Json(new { ok = true, session = NewSession() })
            : Results.Json(new { ok = false, message = "That admin token is not valid." }, statusCode: 401));
        app.MapPost("/admin", async (HttpRequest request) => Panel(await request.ReadFormAsync()));
        app.MapPost("/api/enroll/list", (Admin admin) =>
        {
            if (admin.AdminToken != adminToken) return Results.Json(new { ok = false }, statusCode: 401);
            lock (_lock) return Results.Json(new { ok = true, items = _requests.ToArray() });
        });
        app.MapPost("/api/enroll/forget", (Forget forget) =>
        {
            if (forget.AdminToken != adminToken) return Results.Json(new { ok = false }, statusCode: 401);
            lock (_lock) return _requests.RemoveAll(r => r.Id == forget.Id) > 0 ? Results.Json(new { ok = true }) : Results.NotFound(new { ok = false });
        });

        // The manifest is relative to its own address, so the setup is /vpn/app/setup.exe.
        app.MapGet("/vpn/app/update.json", () => release is (var version, var file)
            ? Results.Json(new { version, url = "setup.exe", sha256 = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(file))) })
            : Results.NotFound(new { ok = false, message = "No release is published." }));
        app.MapGet("/vpn/app/setup.exe", () => release is (_, var file)
            ? Results.File(Path.GetFullPath(file), "application/octet-stream")
            : Results.NotFound());

        app.MapPost("/v1/errors", (ErrorBatch batch) =>
        {
            foreach (var e in batch.Errors) Console.WriteLine($"{e.Kind} from {e.Product} {e.Version}: {e.Title} [{e.Signature}]");
            return Results.Json(new { ok = true, received = batch.Errors.Length });
        });
    }

    /// <summary>The whole settings state, as the app's ApplyServer reads it.</summary>
    private object State()
    {
        lock (_lock)
        {
            if (_saveDataUntil < DateTimeOffset.UtcNow) (_saveData, _saveDataUntil) = (false, null);
            return new
            {
                ok = true, blockAds = _blockAds, blockThreats = _blockThreats, protectionAvailable = true,
                saveData = _saveData, saveDataMbps = SaveDataMbps, saveDataUntil = _saveDataUntil?.ToUnixTimeSeconds(), monthBytes = 0,
            };
        }
    }

    private string NewSession()
    {
        var session = Secret();
        lock (_lock) _sessions.Add(session);
        return session;
    }

    /// <summary>
    /// The admin panel: add a device (it gets a setup link at once), the requests so far, and
    /// "Set up this PC", which shows this PC's link for the app to take.
    /// </summary>
    private IResult Panel(IFormCollection form)
    {
        var session = form["session"].ToString();
        string? thisPc = null;
        lock (_lock)
        {
            if (!_sessions.Contains(session))
                return Results.Content("<p>This session is not valid. Close the admin panel and open it again.</p>", "text/html", statusCode: 403);
            if (form["action"] == "add" && Kinds.Contains(form["kind"].ToString()) && form["name"].ToString().Trim() is { Length: > 0 } name)
                _requests.Add(new EnrollItem(Guid.NewGuid().ToString("N"), name, form["kind"]!, "approved", null, NewLink()));
            if (form["action"] == "thispc")
            {
                thisPc = NewLink();
                _requests.Add(new EnrollItem(Guid.NewGuid().ToString("N"), Environment.MachineName, "thispc", "approved", "Handed over in the admin panel.", thisPc));
            }
        }

        var html = new StringBuilder("<!DOCTYPE html><html><body><h1>BelviRa admin (stand-in)</h1>");
        if (thisPc is not null) html.Append($"<p>Setup link for this PC: {WebUtility.HtmlEncode(thisPc)}</p>");
        html.Append($"<form method=\"post\"><input type=\"hidden\" name=\"session\" value=\"{WebUtility.HtmlEncode(session)}\">")
            .Append("<button name=\"action\" value=\"thispc\">Set up this PC</button></form>")
            .Append($"<h2>Add a device</h2><form method=\"post\"><input type=\"hidden\" name=\"session\" value=\"{WebUtility.HtmlEncode(session)}\">")
            .Append("<input name=\"name\" placeholder=\"Name\"><select name=\"kind\">")
            .Append(string.Concat(Kinds.Select(k => $"<option>{k}</option>")))
            .Append("</select><button name=\"action\" value=\"add\">Add</button></form><h2>Requests</h2><ul>");
        lock (_lock)
        {
            foreach (var r in _requests) html.Append($"<li>{WebUtility.HtmlEncode(r.Name)} ({r.Kind}): {r.Status}</li>");
        }
        return Results.Content(html.Append("</ul></body></html>").ToString(), "text/html");
    }

    /// <summary>A setup link on the product's link host, which SetupLinks accepts; only its shape is real.</summary>
    private static string NewLink() => $"https://{SetupLinks.TrustedHosts.First()}/vpn/setup/{Guid.NewGuid()}#{Secret()}";

    private static string Secret() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private sealed record Protection(bool BlockAds, bool BlockThreats);
    private sealed record SaveData(bool On, int Hours);
    private sealed record Admin(string? AdminToken);
    private sealed record Forget(string? AdminToken, string Id);
    private sealed record ErrorBatch(ErrorEntry[] Errors);
    private sealed record ErrorEntry(string Product, string Version, string Kind, string Title, string Signature);
}
