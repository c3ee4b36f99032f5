using System;

namespace Privilix.VpnClient;

/// <summary>
/// Positional record: value equality compares all fields, so two snapshots differing only in
/// SnapshotTakenAt are unequal.
/// </summary>
public sealed record VpnStatus(
    VpnState State,
    string? DeviceName,
    string? Server,
    string? Address,
    string? Endpoint,
    DateTimeOffset? Since,
    long ReceivedBytes,
    long SentBytes,
    DateTimeOffset? LastHandshake,
    string? DriverVersion,
    string? Error,
    bool AutoConnect,
    bool OldTunnel,
    DateTimeOffset? SnapshotTakenAt,
    string? ServiceVersion);

/// <summary>Where the tunnel stands, as the service reports it.</summary>
public enum VpnState
{
    /// <summary>No setup link has been used on this PC yet.</summary>
    NotActivated,
    Disconnected,
    Connecting,
    Protected,
    /// <summary>The last connection attempt ended in an error; VpnStatus.Error says which.</summary>
    Failed,
}
