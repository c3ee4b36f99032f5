using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;

namespace Privilix.Setup;

internal static class Program
{
    [STAThread]
    private static int Main(string[] args)
    {
        var theme = Theme.Current;
        var options = Options.Parse(args);

        // An uninstall started from the installed copy's own folder runs from a copy
        // in the temp folder instead, so this process does not hold a file it removes.
        if (options.Uninstall && !options.FromTemp && RunsFromAppFolder(theme))
            return RelaunchFromTemp(theme, args);
        // Also runs in the copy started from temp, which skips its own file by path.
        CleanOldTempCopies(theme);

        // One setup at a time, and a second attempt brings the first forward rather
        // than starting another installation over it.
        using var single = new Mutex(true, "Local\\BelviRa.Setup." + theme.Id, out bool mine);
        if (!mine)
        {
            BringOtherToFront();
            // The second attempt exits with 0 once the first one is brought forward.
            return 0;
        }

        var application = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
        var window = new MainWindow(theme, options);
        application.Run(window);
        return window.ExitCode;
    }

    private static bool RunsFromAppFolder(Theme theme)
    {
        var folder = Path.GetDirectoryName(Payload.ExePath) ?? "";
        // The product's own executable beside this one marks its installed folder.
        return File.Exists(Path.Combine(folder, theme.ExeName));
    }

    /// <summary>
    /// Start a copy of this program from the temp folder, passing the arguments on
    /// with /fromtemp appended. Falls back to running in place when the copy or its
    /// start fails.
    /// </summary>
    private static int RelaunchFromTemp(Theme theme, string[] args)
    {
        try
        {
            Directory.CreateDirectory(Payload.TempFolder);
            // A unique name: a previous run's copy may still be held by its own
            // window (the running program cannot delete itself).
            var copy = Path.Combine(Payload.TempFolder,
                $"{theme.Id}-uninstall-{Guid.NewGuid():N}.exe");
            // The copy takes a new GUID name each time, so overwrite never replaces a running
            // copy.
            File.Copy(Payload.ExePath, copy, true);

            var quoted = string.Join(" ", args.Select(a => Quote(a)));
            Process.Start(new ProcessStartInfo(copy, quoted + " /fromtemp")
            {
                UseShellExecute = false,
                WorkingDirectory = Payload.TempFolder,
            });
            // This process exits at once, leaving the copy to carry on.
            return 0;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.ComponentModel.Win32Exception)
        {
            var application = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            // Runs in place with /fromtemp added, as the copy would have, so the relaunch is not
            // tried again.
            var window = new MainWindow(theme, Options.Parse(args.Concat(new[] { "/fromtemp" }).ToArray()));
            application.Run(window);
            return window.ExitCode;
        }
    }

    /// <summary>
    /// One argument quoted so the started copy reads it back unchanged, backslashes
    /// and quotes included.
    /// </summary>
    private static string Quote(string argument)
    {
        // C:\dir\ becomes "C:\dir\\" so the trailing backslash cannot escape the closing quote.
        // say "hi" becomes "say \"hi\"".
        var builder = new StringBuilder("\"");
        int backslashes = 0;
        foreach (var c in argument)
        {
            if (c == '\\') { backslashes++; continue; }
            // Backslashes before a quote are doubled, plus one to escape the quote itself.
            // Anywhere else they stay as they are.
            builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
            backslashes = 0;
            builder.Append(c);
        }
        builder.Append('\\', backslashes * 2).Append('"');
        return builder.ToString();
    }

    /// <summary>
    /// Left-over /fromtemp copies from earlier runs (their parent removed itself
    /// before exiting and could not delete this copy while it ran).
    /// </summary>
    private static void CleanOldTempCopies(Theme theme)
    {
        try
        {
            if (!Directory.Exists(Payload.TempFolder)) return;
            foreach (var old in Directory.GetFiles(Payload.TempFolder, theme.Id + "-uninstall-*.exe"))
            {
                if (string.Equals(old, Payload.ExePath, StringComparison.OrdinalIgnoreCase)) continue;
                // Only copies older than ten minutes, so a run still going keeps its own.
                if (File.GetLastWriteTimeUtc(old) < DateTime.UtcNow.AddMinutes(-10))
                {
                    try { File.Delete(old); }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }
            }
            // The engine's logs from earlier runs, after two weeks.
            foreach (var old in Directory.GetFiles(Payload.TempFolder, "*.log")
                .Where(f => File.GetLastWriteTimeUtc(f) < DateTime.UtcNow.AddDays(-14)))
            {
                try { File.Delete(old); }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }

    [DllImport("user32.dll")] private static extern bool SetForegroundWindow(nint hwnd);
    [DllImport("user32.dll")] private static extern bool ShowWindow(nint hwnd, int command);

    private static void BringOtherToFront()
    {
        var me = Process.GetCurrentProcess();
        // Finds processes under the same executable name, which is how a second setup finds the
        // first.
        foreach (var other in Process.GetProcessesByName(me.ProcessName))
        {
            // Skips this process and any process with no main window yet.
            if (other.Id == me.Id || other.MainWindowHandle == IntPtr.Zero) continue;
            ShowWindow(other.MainWindowHandle, 9); // restore
            SetForegroundWindow(other.MainWindowHandle);
        }
    }
}
