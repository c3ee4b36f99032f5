using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;

namespace Privilix.Setup;

/// <summary>
/// An installation or removal through the engine. Its progress messages are turned
/// into a fraction: <see cref="Progress"/> reports 0..1 throughout, and the text is
/// what the engine is doing now, named in the user's terms.
/// </summary>
internal sealed class MsiRun
{
    /// <summary>
    /// Raised from the engine callback while Install or Remove is still running. The text is empty
    /// when only the fraction moved.
    /// </summary>
    public event Action<double, string>? Progress;

    /// <summary>
    /// Combined, these make the engine show nothing of its own but the elevation prompt, owned by
    /// the window passed in.
    /// </summary>
    private const int UiLevelNone = 2;
    private const int UiLevelUacOnly = 512;
    private const int InstallStateAbsent = 2;

    /// <summary>
    /// Answers the callback hands back to the engine.
    /// </summary>
    private const int IdOk = 1;
    private const int IdCancel = 2;
    private const int IdIgnore = 5;

    /// <summary>
    /// The last error message the engine reported. Empty until one arrives.
    /// </summary>
    public string LastError { get; private set; } = "";

    /// <summary>
    /// Where the engine writes its verbose log during a run. Empty for none.
    /// </summary>
    public string LogPath { get; set; } = "";

    /// <summary>
    /// Cancel the current run: the next message from the engine is answered with Cancel.
    /// </summary>
    public void Cancel() => _cancel = true;

    public bool Cancelled => _cancel;

    /// <summary>
    /// Run an installation through the engine.
    /// </summary>
    /// <param name="window">Handle of the window the progress is shown over.</param>
    /// <param name="package">The package to install.</param>
    /// <param name="commandLine">Its PROPERTY=VALUE list.</param>
    public uint Install(nint window, string package, string commandLine)
        => Run(window, () => Msi.MsiInstallProduct(package, commandLine));

    /// <summary>
    /// Run a removal of the installed product. It sets the product's state to absent
    /// and suppresses any reboot.
    /// </summary>
    public uint Remove(nint window, string productCode)
        => Run(window, () => Msi.MsiConfigureProductEx(productCode, 0, InstallStateAbsent,
            "REBOOT=ReallySuppress"));

    private uint Run(nint window, Func<uint> action)
    {
        nint windowHandle = window;
        Msi.MsiSetInternalUI(UiLevelNone | UiLevelUacOnly, ref windowHandle);
        // The engine keeps only a native pointer, so the delegate is held in a field. Otherwise it
        // could be collected while a run is still calling it.
        _handler = Handle;
        const uint filter = 0x0200373F; // messages, files in use, actions, progress, start and end
        var previous = Msi.MsiSetExternalUI(_handler, filter, IntPtr.Zero);
        if (LogPath.Length > 0)
            Msi.MsiEnableLog(0x1FDF, LogPath, 0); // verbose, but only while installing
        try
        {
            return action();
        }
        finally
        {
            // The previous handler comes back even when the action throws.
            Msi.MsiSetExternalUI(previous, 0, IntPtr.Zero);
            if (LogPath.Length > 0)
                Msi.MsiEnableLog(0, null, 0);
        }
    }

    private int Handle(nint context, uint messageType, string? message)
    {
        // The top byte carries the message type; the lower bits carry flags such as the buttons
        // wanted.
        switch ((MessageType)(messageType & 0xFF000000))
        {
            case MessageType.Progress:
                OnProgress(message ?? "");
                break;
            case MessageType.ActionData:
                // ACTIONDATA moves the bar only when the last type 1 progress message switched it
                // on, by _step for each message.
                if (_actionData && _total > 0)
                {
                    _done += _forward ? _step : -_step;
                    Report(null);
                }
                break;
            case MessageType.ActionStart:
                Report(Friendly(message ?? ""));
                break;
            case MessageType.FatalExit:
            case MessageType.Error:
                if (!string.IsNullOrWhiteSpace(message))
                    LastError = message.Trim();
                // Returning 0 leaves the message to the engine. With its own UI at none nothing is
                // shown, so the text is kept for the caller.
                return 0;
            case MessageType.RestartManagerFilesInUse:
                // Both files-in-use prompts are answered at once, so a run never waits on a dialog
                // nobody sees.
                return IdOk;
            case MessageType.FilesInUse:
                return IdIgnore;
        }
        // Every other message is answered here, and this is where a Cancel takes effect.
        return _cancel ? IdCancel : IdOk;
    }

    private void OnProgress(string message)
    {
        // A message such as "1: 0 2: 1500 3: 0 4: 1" becomes {1:0, 2:1500, 3:0, 4:1}. A field that
        // is absent reads as 0.
        var fields = new Dictionary<int, long>();
        static long F(Dictionary<int, long> values, int field) => values.TryGetValue(field, out var v) ? v : 0;
        foreach (Match match in Fields.Matches(message))
            fields[int.Parse(match.Groups[1].Value)] = long.Parse(match.Groups[2].Value);

        switch (F(fields, 1))
        {
            case 0: // a phase is starting
                _total = F(fields, 2);
                _forward = F(fields, 3) == 0;
                // A backward phase starts full and counts down to zero.
                _done = _forward ? 0 : _total;
                _scriptPhase = F(fields, 4) == 1;
                _phase++;
                // Each phase starts with ACTIONDATA stepping off until a type 1 message turns it
                // on.
                _actionData = false;
                break;
            case 1: // what the next ACTIONDATA means
                _step = F(fields, 2);
                _actionData = F(fields, 3) == 1;
                break;
            case 2: // done so far
                // Ignored until a phase has given a total.
                if (_total > 0) _done += _forward ? F(fields, 2) : -F(fields, 2);
                break;
            case 3: // more work discovered as it goes
                _total += F(fields, 2);
                break;
        }
        Report(null);
    }

    private void Report(string? step)
    {
        double fraction;
        // No total yet, so the bar stays where it was.
        if (_total <= 0) fraction = _shown;
        else
        {
            // With a total of 1000 and 250 done, within is 0.25. That shows 0.03 in the script
            // phase and 0.12 + 0.22 = 0.34 otherwise.
            var within = Math.Max(0, Math.Min(1, _done / (double)_total));
            // The script phase takes the first 12% of the bar, the rest of the work the remainder.
            fraction = _scriptPhase ? 0.12 * within : 0.12 + 0.88 * within;
        }
        // Capped at 0.995 so the bar is never full from engine messages alone. A new phase
        // restarting at 0 cannot move it back.
        _shown = Math.Max(_shown, Math.Min(0.995, fraction)); // never goes back down
        Progress?.Invoke(_shown, step ?? "");
    }

    /// <summary>
    /// The engine's own action names, in the user's terms. Other actions show their
    /// own description.
    /// </summary>
    internal static string Friendly(string actionStart)
    {
        var name = actionStart;
        // For "Action 12:34:56: InstallFiles. Copying new files" the search starts after the first
        // colon and finds the ": " after the seconds. That leaves "InstallFiles. Copying new
        // files".
        var space = name.IndexOf(": ", name.IndexOf(':') + 1, StringComparison.Ordinal);
        if (name.StartsWith("Action", StringComparison.Ordinal) && space > 0)
            name = name.Substring(space + 2);
        var dot = name.IndexOf('.');
        var verb = dot > 0 ? name.Substring(0, dot) : name;
        var noun = dot > 0 ? name.Substring(dot + 1).Trim() : "";
        var plain = verb switch
        {
            "CostInitialize" or "FileCost" or "CostFinalize" or "AppSearch"
                or "LaunchConditions" or "FindRelatedProducts" or "InstallValidate" => "Checking this PC",
            "InstallFiles" or "DuplicateFiles" or "MoveFiles" or "PatchFiles" => "Copying files",
            "RemoveExistingProducts" => "Replacing the previous version",
            "RemoveFiles" or "RemoveFolders" or "RemoveDuplicateFiles" => "Removing files",
            "RegisterProduct" or "PublishProduct" or "PublishFeatures"
                or "RegisterUser" or "WriteRegistryValues" => "Registering with Windows",
            "RemoveRegistryValues" or "UnpublishProduct" or "UnpublishFeatures" => "Removing its Windows entries",
            "StartServices" or "InstallServices" => "Starting its service",
            "StopServices" or "DeleteServices" => "Stopping its service",
            "CreateShortcuts" => "Adding shortcuts",
            "RemoveShortcuts" => "Removing shortcuts",
            "InstallFinalize" => "Finishing",
            "Rollback" => "Undoing the changes",
            _ => null,
        };
        // An unknown action shows its description with the first letter upper-cased and trailing
        // dots cut. An action with no description shows empty text.
        return plain ?? (noun.Length == 0 ? "" : char.ToUpperInvariant(noun[0]) + noun.Substring(1).TrimEnd('.'));
    }

    /// <summary>
    /// Only the top byte of the engine's message types, as the mask above leaves it.
    /// </summary>
    private enum MessageType : uint
    {
        FatalExit = 0x00000000,
        Error = 0x01000000,
        FilesInUse = 0x05000000,
        ActionStart = 0x08000000,
        ActionData = 0x09000000,
        Progress = 0x0A000000,
        RestartManagerFilesInUse = 0x19000000,
    }

    private Msi.InstallUiHandler? _handler;
    private long _total, _done, _step;
    private bool _forward = true, _actionData;
    private int _phase;
    private bool _scriptPhase;
    private double _shown;
    /// <summary>
    /// Written by Cancel and read in the engine callback, which may be on different threads.
    /// </summary>
    private volatile bool _cancel;

    /// <summary>
    /// Pairs such as "2: 1500". The value may be negative.
    /// </summary>
    private static readonly Regex Fields = new(@"(\d+):\s+(-?\d+)", RegexOptions.Compiled);
}
