namespace Privilix.VpnClient;

/// <summary>One enrollment request as the admin server lists it.</summary>
/// <param name="Kind">thispc, or the kind of device the link is for.</param>
/// <param name="Status">pending, approved, rejected or unknown (expired).</param>
/// <param name="Message">What the server says about it, if anything.</param>
/// <param name="SetupLink">Once approved: the link that sets the device up.</param>
public sealed record EnrollItem(string Id, string Name, string Kind, string Status, string? Message, string? SetupLink);
