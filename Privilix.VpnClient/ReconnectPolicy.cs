namespace Privilix.VpnClient;

/// <summary>
/// When a dropped tunnel is reconnected and what the user is told about it.</summary>
public static class ReconnectPolicy
{
    /// <summary>A wake-up this long after the last tick means the machine was asleep.</summary>
    public static readonly TimeSpan ResumeGap = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Strictly more than ResumeGap is needed. A gap of exactly 30 seconds is not treated as a
    /// wake.
    /// </summary>
    public static bool Woke(DateTimeOffset lastTick, DateTimeOffset now)
        => now - lastTick > ResumeGap;

    /// <summary>How long to wait before the <paramref name="attempt"/>-th reconnection, counting
    /// from 1. Zero for an attempt below 1, so the next tick retries at once.</summary>
    public static TimeSpan Delay(int attempt) => attempt switch
    {
        < 1 => TimeSpan.Zero,
        1 => TimeSpan.FromSeconds(10),
        2 => TimeSpan.FromSeconds(30),
        3 => TimeSpan.FromMinutes(1),
        4 => TimeSpan.FromMinutes(2),
        _ => TimeSpan.FromMinutes(5)
    };



    /// <summary>The message shown when the link was dropped and traffic therefore stopped going into it.</summary>
    public static string Note(string what) => what
        + ", so the VPN was switched off and this PC uses its own internet for now. It reconnects"
        + " by itself as soon as the server answers.";
}
