using BelviRa.Shared;
using Privilix.VpnApp.Services;
using Windows.UI;

namespace Privilix.VpnApp;

/// <summary>This app's facts for the shared About page.</summary>
public static class AboutContent
{
    public static AboutInfo Create(VpnViewModel viewModel) => new()
    {
        Product = ErrorReporter.Product,
        Version = viewModel.Version,
        Tagline = "A private WireGuard tunnel for everything this PC sends.",
        // The window's own icon, so the page and the title bar show the same.
        IconPath = Path.Combine("Assets", "CymeRio.ico"),
        Accent = Color.FromArgb(255, 0x2A, 0x7B, 0xE4),
        AccentOnDark = Color.FromArgb(255, 0x64, 0xA7, 0xFF),
        // The same check as Settings' button, so both say the same thing.
        CheckForUpdates = async () =>
        {
            await viewModel.CheckNowCommand.ExecuteAsync(null);
            return viewModel.UpdateText;
        },
        Details = () =>
        [
            $"VPN: {viewModel.State}",
            viewModel.DriverVersion,
            $"Service {viewModel.ServiceVersion}",
            $"Device: {viewModel.DeviceName}",
            $"Endpoint: {viewModel.Endpoint}",
        ],
    };
}
