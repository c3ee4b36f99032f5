using System.Runtime.InteropServices;
using System.Text;

namespace Privilix.Setup;

/// <summary>
/// The Windows Installer engine calls the setup rests on. It finds the installed
/// copies and their properties, reads a package's own properties, and runs an
/// installation or removal.
/// </summary>
internal static class Msi
{
    /// <summary>
    /// Result codes the engine returns from an installation or removal, compared by callers.
    /// </summary>
    public const uint Success = 0;
    public const uint RebootRequired = 3010;
    public const uint UserExit = 1602;
    public const uint Fatal = 1603;
    public const uint AnotherInstall = 1618;
    public const uint NewerInstalled = 1638;

    /// <summary>A run that did its work; REBOOT=ReallySuppress turns a needed restart into 3010.</summary>
    public static bool Finished(uint result) => result is Success or RebootRequired;

    [DllImport("msi.dll", CharSet = CharSet.Unicode)]
    private static extern uint MsiEnumRelatedProducts(string upgradeCode, uint reserved, uint index, StringBuilder productCode);

    [DllImport("msi.dll", CharSet = CharSet.Unicode)]
    private static extern uint MsiGetProductInfo(string product, string property, StringBuilder value, ref uint size);

    [DllImport("msi.dll", CharSet = CharSet.Unicode)]
    private static extern uint MsiOpenDatabase(string path, nint persist, out nint handle);

    [DllImport("msi.dll", CharSet = CharSet.Unicode)]
    private static extern uint MsiDatabaseOpenView(nint db, string query, out nint view);

    [DllImport("msi.dll")]
    private static extern uint MsiViewExecute(nint view, nint record);

    [DllImport("msi.dll")]
    private static extern uint MsiViewFetch(nint view, out nint record);

    [DllImport("msi.dll", CharSet = CharSet.Unicode)]
    private static extern uint MsiRecordGetString(nint record, uint field, StringBuilder value, ref uint size);

    [DllImport("msi.dll")]
    private static extern nint MsiCreateRecord(uint fields);

    [DllImport("msi.dll", CharSet = CharSet.Unicode)]
    private static extern uint MsiRecordSetString(nint record, uint field, string value);

    [DllImport("msi.dll")]
    private static extern uint MsiCloseHandle(nint handle);

    /// <summary>
    /// The installed copies of the product with this upgrade code. There may be more
    /// than one.
    /// </summary>
    public static List<InstalledProduct> Find(string upgradeCode)
    {
        if (Known.TryGetValue(upgradeCode, out var known)) return known;
        var found = Known[upgradeCode] = new List<InstalledProduct>();
        for (uint index = 0; ; index++)
        {
            // A product code is a braced GUID of 38 characters, plus one for the terminator.
            var buffer = new StringBuilder(39);
            // Any nonzero result ends the walk. That covers both the normal end of the list and a
            // real failure, so a failure yields the copies found so far.
            if (MsiEnumRelatedProducts(upgradeCode, 0, index, buffer) != 0)
                break;
            var code = buffer.ToString();
            found.Add(new InstalledProduct(
                code,
                Version.TryParse(Info(code, "VersionString"), out var version) ? version : new Version(0, 0),
                Info(code, "InstallLocation"),
                Info(code, "AssignmentType") == "1"));
        }
        return found;
    }

    /// <summary>The copies Find has read, per upgrade code, until Refresh.</summary>
    private static readonly Dictionary<string, List<InstalledProduct>> Known = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Forgets the copies read so far, so that Find asks the engine again after a run.</summary>
    public static void Refresh() => Known.Clear();

    /// <summary>A failed run's result code, in the user's words.</summary>
    public static string Explain(uint result) => result switch
    {
        UserExit => "It was cancelled, so nothing was changed.",
        Fatal => "Windows Installer ran into an error and undid what it had changed.",
        AnotherInstall => "Another installation is running. Wait until it has finished, then try again.",
        NewerInstalled => "Another version of this product is already installed.",
        RebootRequired => "Restart the PC to finish.",
        _ => "Windows Installer stopped with result " + result + ".",
    };

    public static string Info(string product, string property)
    {
        // Size is in characters. On return it holds the value's length without the terminator.
        uint size = 512;
        var buffer = new StringBuilder((int)size);
        var code = MsiGetProductInfo(product, property, buffer, ref size);
        if (code == 234) // more text than fitted: asks again at the exact length
        {
            // The second call's length excludes the terminator, so one more character is needed
            // for it.
            size += 1;
            buffer = new StringBuilder((int)size);
            code = MsiGetProductInfo(product, property, buffer, ref size);
        }
        // Any failure, an unknown product or property included, reads as an empty string.
        return code == 0 ? buffer.ToString() : "";
    }

    /// <summary>
    /// One property of a package's own database (ProductVersion, ProductCode), read
    /// without installing anything first.
    /// </summary>
    public static string PackageProperty(string msiPath, string name)
    {
        // Persist mode 0 opens the package read-only, so reading it changes nothing.
        if (MsiOpenDatabase(msiPath, IntPtr.Zero, out var db) != 0)
            return "";
        try
        {
            // The name goes in as a parameter rather than into the query text.
            if (MsiDatabaseOpenView(db, "SELECT `Value` FROM `Property` WHERE `Property`=?", out var view) != 0)
                return "";
            try
            {
                var parameters = MsiCreateRecord(1);
                MsiRecordSetString(parameters, 1, name);
                var executed = MsiViewExecute(view, parameters);
                // Only the view needs the parameter record, so it is closed once the view has run.
                MsiCloseHandle(parameters);
                // No row means the package does not define the property, which reads as empty.
                if (executed != 0 || MsiViewFetch(view, out var record) != 0)
                    return "";
                try
                {
                    // The buffer holds 1024 characters, and this read is not retried.
                    uint size = 1024;
                    var buffer = new StringBuilder((int)size);
                    return MsiRecordGetString(record, 1, buffer, ref size) == 0 ? buffer.ToString() : "";
                }
                finally { MsiCloseHandle(record); }
            }
            finally { MsiCloseHandle(view); }
        }
        finally { MsiCloseHandle(db); }
    }

    /// <summary>
    /// The engine's external UI callback: its messages, progress included, arrive here
    /// while an installation or removal runs.
    /// </summary>
    internal delegate int InstallUiHandler(nint context, uint messageType, [MarshalAs(UnmanagedType.LPWStr)] string message);

    [DllImport("msi.dll")]
    internal static extern int MsiSetInternalUI(int level, ref nint window);

    /// <summary>
    /// Returns the handler that was set before, so a run can put it back afterwards.
    /// </summary>
    [DllImport("msi.dll", CharSet = CharSet.Unicode)]
    internal static extern InstallUiHandler? MsiSetExternalUI(InstallUiHandler handler, uint filter, nint context);

    [DllImport("msi.dll", CharSet = CharSet.Unicode)]
    internal static extern uint MsiInstallProduct(string package, string commandLine);

    [DllImport("msi.dll", CharSet = CharSet.Unicode)]
    internal static extern uint MsiConfigureProductEx(string product, int installLevel, int installState, string commandLine);

    [DllImport("msi.dll", CharSet = CharSet.Unicode)]
    internal static extern uint MsiEnableLog(uint logMode, string logFile, uint attributes);
}
