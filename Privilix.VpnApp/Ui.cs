using Microsoft.UI.Xaml;

namespace Privilix.VpnApp;

/// <summary>The window's x:Bind functions: which page and which parts of it show.</summary>
public static class Ui
{
    /// <summary>Visible on the page named <paramref name="name"/> only.</summary>
    public static Visibility Show(string section, string name) => When(section == name);

    /// <summary>Visible while there is text to show.</summary>
    public static Visibility Has(string? text) => When(!string.IsNullOrEmpty(text));

    public static Visibility When(bool on) => on ? Visibility.Visible : Visibility.Collapsed;

    public static Visibility Unless(bool on) => When(!on);
}
