/*
 * Keeps one enrollment request as a bindable row that refreshes itself in place as the request
 * changes. The constructor fixes the Id once, then hands the item to Update, which copies the
 * changeable fields and rebuilds the QR image only when the setup link changes. The display
 * properties are computed from those fields, so Update raises their change notices by hand.
 */
using Privilix.VpnClient;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml.Media;

namespace Privilix.VpnApp;

/// One row in the enrollment list. INotifyPropertyChanged so the list updates as the request
/// moves from waiting to ready.
public sealed partial class EnrollCard : ObservableObject
{
    public EnrollCard(EnrollItem item)
    {
        Id = item.Id;
        Update(item);
    }

    public string Id { get; }
    [ObservableProperty] public partial string Name { get; set; }
    [ObservableProperty] public partial string Kind { get; set; }
    [ObservableProperty] public partial string Status { get; set; }
    [ObservableProperty] public partial string? Message { get; set; }
    [ObservableProperty] public partial string Link { get; set; }
    [ObservableProperty] public partial ImageSource? Qr { get; set; }

    public string KindTitle => EnrollViewModel.Title(Kind);
    public string StatusTitle => Status switch
    {
        "approved" => "APPROVED",
        "rejected" => "NOT APPROVED",
        "unknown" => "EXPIRED",
        _ => "WAITING FOR APPROVAL",
    };
    /// <summary>
    /// An approved request with an empty link is still not ready, and a "thispc" request never is.
    /// </summary>
    public bool IsReady => Status == "approved" && Link.Length > 0 && Kind != "thispc";
    public bool IsWaiting => Status == "pending";
    public string HowTo => EnrollViewModel.HowTo(Kind);

    public void Update(EnrollItem item)
    {
        Name = item.Name;
        Kind = item.Kind;
        Status = item.Status;
        Message = item.Message;
        var link = item.SetupLink ?? string.Empty;
        // Comparing first avoids rebuilding the QR image on every refresh when the link is
        // unchanged.
        if (link != Link)
        {
            Link = link;
            Qr = link.Length > 0 ? EnrollViewModel.QrImage(link) : null;
        }
        // These computed properties have no setters, so bound views learn of changes only through
        // these calls, made after their inputs are assigned.
        OnPropertyChanged(nameof(StatusTitle));
        OnPropertyChanged(nameof(IsReady));
        OnPropertyChanged(nameof(IsWaiting));
        OnPropertyChanged(nameof(KindTitle));
        OnPropertyChanged(nameof(HowTo));
    }
}
