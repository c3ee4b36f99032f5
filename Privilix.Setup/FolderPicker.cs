using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;

namespace Privilix.Setup;

/// <summary>Windows' own folder dialog, over the window it is given.</summary>
internal static class FolderPicker
{
    /// <summary>The chosen folder, or null when the dialog was cancelled.</summary>
    public static string Pick(nint owner, string title)
    {
        var dialog = new OpenFolderDialog { Title = title };
        var window = HwndSource.FromHwnd(owner)?.RootVisual as Window;
        return (window is null ? dialog.ShowDialog() : dialog.ShowDialog(window)) == true ? dialog.FolderName : null;
    }
}
