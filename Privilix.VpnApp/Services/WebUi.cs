using System.Net;

namespace Privilix.VpnApp.Services;

/// <summary>
/// The admin panel's start: a fresh temp folder with a page that posts the session to the admin
/// server, so the session never stands in a URL. The folder is also the panel's browser profile,
/// so nothing of a panel outlives its closing (MainWindow deletes it, or the next start does).
/// </summary>
public static class WebUi
{
    /// <summary>The page in the folder that the panel opens first.</summary>
    public const string Entry = "index.html";

    public static string Prepare(string server, string session)
    {
        var folder = Path.Combine(Path.GetTempPath(), "CymeRio-admin-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", folder);
        File.WriteAllText(Path.Combine(folder, Entry), $"""
            <!DOCTYPE html>
            <html><body>
            <form method="post" action="{WebUtility.HtmlEncode(server.TrimEnd('/') + "/admin")}">
              <input type="hidden" name="session" value="{WebUtility.HtmlEncode(session)}">
            </form>
            <script>document.forms[0].submit();</script>
            </body></html>
            """);
        return folder;
    }
}
