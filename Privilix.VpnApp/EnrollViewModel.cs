using System.Collections.ObjectModel;
using System.Net.Http.Json;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Privilix.VpnClient;
using QRCoder;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage.Streams;

namespace Privilix.VpnApp;

/// <summary>
/// The admin's side of enrollment: the admin server's requests, a card each, asked for every few
/// seconds while a server and an admin token are set; and whether the admin panel is open.
/// </summary>
public sealed partial class EnrollViewModel : ObservableObject
{
    private static readonly HttpClient Http = HttpClients.NewHttpClient(HttpClients.EnterpriseTrustHandler());
    private readonly VpnViewModel _vpn;
    private readonly DispatcherQueueTimer _poll;
    /// <summary>A slow answer must not overlap the next tick, or one request would get two cards.</summary>
    private bool _asking;

    /// <summary>The admin server, as the window sets it and the admin may change it.</summary>
    [ObservableProperty] public partial string Server { get; set; }
    /// <summary>What the admin types in; the server's requests are only theirs to see.</summary>
    [ObservableProperty] public partial string AdminToken { get; set; }
    [ObservableProperty] public partial bool AdminOpen { get; set; }

    public ObservableCollection<EnrollCard> Cards { get; } = new();

    public EnrollViewModel(VpnViewModel vpn, DispatcherQueue queue)
    {
        _vpn = vpn;
        Server = string.Empty;
        AdminToken = string.Empty;
        _poll = queue.CreateTimer();
        _poll.Interval = TimeSpan.FromSeconds(5);
        _poll.Tick += async (_, _) => await RefreshAsync();
        _poll.Start();
    }

    private string Url(string path) => Server.Trim().TrimEnd('/') + path;

    /// <summary>Adds a card per new request, updates the known ones and drops those the server no longer lists.</summary>
    private async Task RefreshAsync()
    {
        if (_asking || string.IsNullOrWhiteSpace(Server) || string.IsNullOrWhiteSpace(AdminToken)) return;
        _asking = true;
        try
        {
            using var response = await Http.PostAsJsonAsync(Url("/api/enroll/list"), new { adminToken = AdminToken });
            if (!response.IsSuccessStatusCode) return;
            var items = (await response.Content.ReadFromJsonAsync<EnrollList>(VpnPipe.Json))?.Items ?? [];
            foreach (var item in items)
            {
                if (Cards.FirstOrDefault(c => c.Id == item.Id) is { } card) card.Update(item);
                else Cards.Add(new EnrollCard(item));
            }
            foreach (var gone in Cards.Where(c => items.All(i => i.Id != c.Id)).ToList()) Cards.Remove(gone);
        }
        // A server still being typed in, or one that does not answer: the next tick asks again.
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or JsonException or InvalidOperationException or UriFormatException) { }
        finally { _asking = false; }
    }

    [RelayCommand]
    private void Copy(EnrollCard card)
    {
        var package = new DataPackage();
        package.SetText(card.Link);
        Clipboard.SetContent(package);
    }

    [RelayCommand]
    private async Task WhatsAppAsync(EnrollCard card) =>
        await Windows.System.Launcher.LaunchUriAsync(new Uri("https://wa.me/?text=" + Uri.EscapeDataString(card.HowTo + "\n" + card.Link)));

    [RelayCommand]
    private async Task EmailAsync(EnrollCard card) =>
        await Windows.System.Launcher.LaunchUriAsync(new Uri("mailto:?subject=" + Uri.EscapeDataString("Your BelviRa VPN link")
            + "&body=" + Uri.EscapeDataString(card.HowTo + "\n\n" + card.Link)));

    /// <summary>The server forgets the request, then the card goes; a refusal is said on the page.</summary>
    [RelayCommand]
    private async Task ForgetAsync(EnrollCard card)
    {
        try
        {
            using var response = await Http.PostAsJsonAsync(Url("/api/enroll/forget"), new { adminToken = AdminToken, id = card.Id });
            if (response.IsSuccessStatusCode)
            {
                Cards.Remove(card);
                return;
            }
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or InvalidOperationException or UriFormatException) { }
        _vpn.Problem = $"The admin server did not forget {card.Name}. Try again.";
    }

    public static string Title(string kind) => kind switch
    {
        "thispc" => "This PC",
        "windows" => "Windows PC",
        "mac" => "Mac",
        "iphone" => "iPhone or iPad",
        "android" => "Android phone",
        _ => kind,
    };

    public static string HowTo(string kind) => kind switch
    {
        "thispc" => "Paste the link on this app's Set up page.",
        "windows" => "Install BelviRa VPN on that PC, open it and paste the link.",
        "mac" or "iphone" or "android" => "Open the link on the device, or scan the QR code with its camera, and follow the steps.",
        _ => "Open the link on the device and follow the steps.",
    };

    /// <summary>The link as a QR code, for a phone's camera.</summary>
    public static ImageSource QrImage(string link)
    {
        using var data = new QRCodeGenerator().CreateQrCode(link, QRCodeGenerator.ECCLevel.M);
        var png = new PngByteQRCode(data).GetGraphic(6);
        var stream = new InMemoryRandomAccessStream();
        var writer = stream.AsStreamForWrite();
        writer.Write(png);
        writer.Flush();
        stream.Seek(0);
        var image = new BitmapImage();
        image.SetSource(stream);
        return image;
    }

    private sealed record EnrollList(EnrollItem[]? Items);
}
