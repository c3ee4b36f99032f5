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
