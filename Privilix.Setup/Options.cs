namespace Privilix.Setup;

/// <summary>The setup's command-line switches, such as /uninstall; case and a leading - instead of / do not matter.</summary>
internal sealed class Options
{
    /// <summary>Go straight to the removal page.</summary>
    public bool Uninstall { get; private init; }
    /// <summary>This is the copy Program.RelaunchFromTemp started, so it does not relaunch again.</summary>
    public bool FromTemp { get; private init; }
    /// <summary>Install for the current user only, where the product allows it.</summary>
    public bool PerUser { get; private init; }
    /// <summary>Started by the app to update itself: no welcome page.</summary>
    public bool Update { get; private init; }
    /// <summary>With /update: leave the app closed afterwards.</summary>
    public bool NoReopen { get; private init; }

    public static Options Parse(string[] args)
    {
        var switches = args.Select(a => a.Trim().TrimStart('/', '-').ToLowerInvariant()).ToHashSet();
        return new Options
        {
            Uninstall = switches.Contains("uninstall"),
            FromTemp = switches.Contains("fromtemp"),
            PerUser = switches.Contains("peruser"),
            Update = switches.Contains("update"),
            NoReopen = switches.Contains("noreopen"),
        };
    }
}
