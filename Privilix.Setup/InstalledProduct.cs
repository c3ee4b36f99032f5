namespace Privilix.Setup;

/// <summary>
/// One installed copy. Version is 0.0 when the stored version string does not parse.
/// </summary>
internal sealed record InstalledProduct(
    string ProductCode,
    Version Version,
    string Location,
    bool PerMachine)
{
    /// <summary>Whether the engine still knows this product code (after a removal that reported a failure).</summary>
    public bool StillThere() => Msi.Info(ProductCode, "VersionString").Length > 0;
}
