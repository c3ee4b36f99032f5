/*
 * Hosts the VPN window: it binds the view model, plays orb animations on each state change, and
 * opens an embedded admin panel whenever the enrollment model's AdminOpen turns true. Opening
 * posts the admin token to the server's mint endpoint, prepares a local web folder from the
 * returned session, and shows it in a WebView2. The page text is scanned for an enrollment payload
 * after each successful navigation and every two seconds. A found payload enrolls the device and
 * closes the panel. Closing stops the timer, closes the view and deletes the folder in the
 * background, while leftover folders are swept at construction.
 */
using System.IO.Compression;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Privilix.VpnApp.Services;
using Privilix.VpnClient;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.Web.WebView2.Core;
using WinRT.Interop;
using SystemPath = System.IO.Path;

namespace Privilix.VpnApp;

public sealed partial class MainWindow : Window
{
    private Storyboard? _motion;
    private const string AdminServer = "https://api.vpn-admin.example";
    private WebView2? _web;
    private string? _webFolder;
    private Microsoft.UI.Dispatching.DispatcherQueueTimer? _scan;

    public MainWindow()
    {
        InitializeComponent();
        BindViewModel();
        // The About view is rebuilt each time the section becomes "about", so it shows the view
        // model's content as it is at that moment.
        ViewModel.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(VpnViewModel.Section) && ViewModel.Section == "about")
            {
                AboutSection.Children.Clear();
                AboutSection.Children.Add(new BelviRa.Shared.AboutView(AboutContent.Create(ViewModel), false));
            }
        };
        AppWindow.SetIcon(SystemPath.Combine(AppContext.BaseDirectory, "Assets", "CymeRio.ico"));
        AppWindow.Resize(new Windows.Graphics.SizeInt32(1120, 780));
        ViewModel.Confirm = ConfirmAsync;
        ViewModel.StateChanged += Animate;
        // Animates the state already current when the window loads, in addition to the changes
        // delivered later through StateChanged.
        Root.Loaded += (_, _) => Animate(ViewModel.State);
        // Removes admin folders that an earlier run's background delete gave up on, before any new
        // one is created.
        DeleteStaleAdminFolders();
        // One admin server: the XGVPN_ADMIN_URL setting over the built-in one.
        Enroll.Server = Environment.GetEnvironmentVariable("XGVPN_ADMIN_URL") is { Length: > 0 } admin ? admin : AdminServer;
        Enroll.PropertyChanged += async (_, e) =>
        {
            // AdminOpen is the single switch: true mints and opens, false tears down; failure
            // paths in OpenAdminAsync set it false, which comes back here and runs CloseAdmin.
            if (e.PropertyName == nameof(EnrollViewModel.AdminOpen)) { if (Enroll.AdminOpen) await OpenAdminAsync(); else CloseAdmin(); }
        };
        Closed += (_, _) => CloseAdmin();
        Activated += async (_, e) =>
        {
            // Any activation other than deactivation re-runs the copied-link offer.
            if (e.WindowActivationState != WindowActivationState.Deactivated) await ViewModel.OfferCopiedLinkAsync();
        };
        ViewModel.StateChanged += async state =>
        {
            if (state == VpnState.NotActivated) await ViewModel.OfferCopiedLinkAsync();
        };
    }

    public VpnViewModel ViewModel => App.ViewModel;
    public EnrollViewModel Enroll => App.Enroll;

    private async Task OpenAdminAsync()
    {
        try
        {
            using var handler = HttpClients.EnterpriseTrustHandler();
            using var client = HttpClients.NewHttpClient(handler);
            var response = await client.PostAsJsonAsync(
                Enroll.Server.TrimEnd('/') + "/api/handoff/mint",
                new { adminToken = Enroll.AdminToken });
            // A refused mint only closes the panel; CloseAdmin then finds no view, timer or folder
            // to release.
            if (!response.IsSuccessStatusCode) { Enroll.AdminOpen = false; return; }
            using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
            // A missing "session" property throws and lands in the catch; a JSON null yields an
            // empty session string.
            var session = json.RootElement.GetProperty("session").GetString() ?? "";
            // The panel may have been closed, or closed and opened again, while the mint was out;
            // only a panel that is open and has no page yet gets one.
            if (!Enroll.AdminOpen || _web is not null) return;
            _webFolder = WebUi.Prepare(Enroll.Server, session);
            _web = new WebView2 { Source = new Uri(SystemPath.Combine(_webFolder, WebUi.Entry)) };
            _web.NavigationCompleted += OnAdminNavigationCompleted;
            AdminHost.Child = _web;
            // The timer comes from the window's dispatcher queue, so its ticks run on the UI
            // thread where AdminHost and the WebView2 may be touched.
            _scan = DispatcherQueue.CreateTimer();
            _scan.Interval = TimeSpan.FromSeconds(2);
            _scan.IsRepeating = true;
            _scan.Tick += async (_, _) => await ScanForLinkAsync();
            _scan.Start();
        }
        catch { Enroll.AdminOpen = false; }
    }

    private async Task ScanForLinkAsync()
    {
        // Any failure in a scan is swallowed; the next tick or navigation simply tries again.
        try
        {
            // ExecuteScriptAsync returns the script result JSON-encoded, so it is deserialized
            // before scanning; once the host no longer holds a WebView2, the scan does nothing.
            if (AdminHost.Child is not WebView2 web || await web.ExecuteScriptAsync("document.body.innerText") is not { } page) return;
            var payload = LinkScanner.FindPayload(JsonSerializer.Deserialize<string>(page) ?? "");
            if (payload is null) return;
            await ViewModel.EnrollByPayloadAsync(payload);
            // Closing the panel after enrollment stops the timer and so ends further scans.
            Enroll.AdminOpen = false;
        }
        catch { }
    }

    /// <summary>A panel that could not load closes, as a refused mint does; a loaded page is read at once.</summary>
    private async void OnAdminNavigationCompleted(WebView2 sender, CoreWebView2NavigationCompletedEventArgs args)
    {
        if (!args.IsSuccess) Enroll.AdminOpen = false;
        else await ScanForLinkAsync();
    }

    private void CloseAdmin()
    {
        // The timer is stopped before the view is closed, so later ticks find no WebView2 in
        // AdminHost.
        _scan?.Stop();
        _scan = null;
        _web?.Close();
        _web = null;
        AdminHost.Child = null;
        // The folder is captured and the field cleared before the background task starts, so a
        // reopened panel can store a new folder without this delete touching it.
        var folder = _webFolder;
        if (folder is null) return;
        _webFolder = null;
        // Best effort: retry for a few seconds; anything left is swept at next launch.
        Task.Run(async () =>
        {
            // At most ten attempts, each waiting a second first, so a folder still in use gets
            // time to be freed; one still present after all ten is removed by
            // DeleteStaleAdminFolders on the next launch.
            for (var attempt = 0; attempt < 10 && Directory.Exists(folder); attempt++)
            {
                await Task.Delay(1000);
                try { Directory.Delete(folder, true); }
                catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
            }
        });
    }

    private static void DeleteStaleAdminFolders()
    {
        try
        {
            // Matches folders by name pattern in the temp directory; each delete failure is
            // ignored per folder, so one locked folder does not stop the rest.
            foreach (var folder in Directory.GetDirectories(SystemPath.GetTempPath(), "CymeRio-admin-*"))
            {
                try { Directory.Delete(folder, true); }
                catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
            }
        }
        catch (IOException) { }
    }

    // Card actions (wired in the XAML Enrollment section; the relay/clipboard/WhatsApp/mail
    // logic itself lives in EnrollViewModel).
    private void EnrollCopy_Click(object sender, RoutedEventArgs e) => Enroll.CopyCommand.Execute((EnrollCard)((FrameworkElement)sender).Tag);
    /// <summary>
    /// Each card button carries its EnrollCard in Tag; any other Tag value makes the cast throw.
    /// </summary>
    private void EnrollWhatsApp_Click(object sender, RoutedEventArgs e) => Enroll.WhatsAppCommand.Execute((EnrollCard)((FrameworkElement)sender).Tag);
    private void EnrollEmail_Click(object sender, RoutedEventArgs e) => Enroll.EmailCommand.Execute((EnrollCard)((FrameworkElement)sender).Tag);
    private void EnrollForget_Click(object sender, RoutedEventArgs e) => Enroll.ForgetCommand.Execute((EnrollCard)((FrameworkElement)sender).Tag);

    private void Animate(VpnState state)
    {
        // The previous storyboard is stopped first so its forever-repeating animations do not keep
        // running under the new state.
        _motion?.Stop();
        _motion = new Storyboard();
        Spinner.Opacity = state == VpnState.Connecting ? 1 : 0;
        Halo.Opacity = 0;
        // While connecting, the spinner turns a full 360 degrees every 1.4 seconds, repeating.
        if (state == VpnState.Connecting) Add(_motion, SpinnerTurn, "Angle", 0, 360, 1.4, true);
        if (state == VpnState.Protected)
        {
            // When protected, the halo grows from 82% to full size while fading from 0.9 to 0,
            // repeating every 2.2 seconds as a pulse.
            Add(_motion, HaloScale, "ScaleX", .82, 1, 2.2, true);
            Add(_motion, HaloScale, "ScaleY", .82, 1, 2.2, true);
            Add(_motion, Halo, "Opacity", .9, 0, 2.2, true);
        }
        // Every state gets a one-shot pop: the orb starts at 90% scale and springs to 100% over
        // 420 ms with one elastic overshoot.
        var pop = new DoubleAnimationUsingKeyFrames();
        pop.KeyFrames.Add(new EasingDoubleKeyFrame { KeyTime = System.TimeSpan.Zero, Value = .9 });
        pop.KeyFrames.Add(new EasingDoubleKeyFrame { KeyTime = System.TimeSpan.FromMilliseconds(420), Value = 1, EasingFunction = new ElasticEase { Oscillations = 1, Springiness = 4 } });
        var squash = new DoubleAnimationUsingKeyFrames();
        // A timeline targets one property, so ScaleY gets its own copy of pop's key frames with
        // the same times, values and easing.
        foreach (DoubleKeyFrame key in pop.KeyFrames)
            squash.KeyFrames.Add(new EasingDoubleKeyFrame { KeyTime = key.KeyTime, Value = key.Value, EasingFunction = (key as EasingDoubleKeyFrame)?.EasingFunction });
        Storyboard.SetTarget(pop, OrbScale);
        Storyboard.SetTargetProperty(pop, "ScaleX");
        Storyboard.SetTarget(squash, OrbScale);
        Storyboard.SetTargetProperty(squash, "ScaleY");
        _motion.Children.Add(pop);
        _motion.Children.Add(squash);
        _motion.Begin();
    }

    private static void Add(Storyboard board, DependencyObject target, string property, double from, double to, double seconds, bool forever)
    {
        // Each animation runs From to To once per duration; with forever set it repeats until
        // Animate stops the storyboard.
        var animation = new DoubleAnimation { From = from, To = to, Duration = TimeSpan.FromSeconds(seconds), EnableDependentAnimation = false };
        if (forever) animation.RepeatBehavior = RepeatBehavior.Forever;
        Storyboard.SetTarget(animation, target);
        Storyboard.SetTargetProperty(animation, property);
        board.Children.Add(animation);
    }

    private async Task<bool> ConfirmAsync(string title, string text, string button)
    {
        // The dialog is attached to the window content's XamlRoot; only the primary button yields
        // true, and Cancel or any other dismissal yields false.
        var dialog = new ContentDialog { Title = title, Content = text, PrimaryButtonText = button, CloseButtonText = "Cancel", XamlRoot = Content.XamlRoot };
        return await dialog.ShowAsync() == ContentDialogResult.Primary;
    }

    /// <summary>
    /// The guard skips the command when the switch already matches the model, for example when the
    /// model's own update set IsOn.
    /// </summary>
    private void Ads_Toggled(object sender, RoutedEventArgs e) { if (BlockAdsSwitch.IsOn != ViewModel.BlockAds) ViewModel.SetBlockAdsCommand.Execute(BlockAdsSwitch.IsOn); }
    private void Threats_Toggled(object sender, RoutedEventArgs e) { if (BlockThreatsSwitch.IsOn != ViewModel.BlockThreats) ViewModel.SetBlockThreatsCommand.Execute(BlockThreatsSwitch.IsOn); }
    private void Auto_Toggled(object sender, RoutedEventArgs e) { if (AutoConnectSwitch.IsOn != ViewModel.AutoConnect) ViewModel.SetAutoConnectCommand.Execute(AutoConnectSwitch.IsOn); }
    private void Exit_Click(object sender, RoutedEventArgs e) => Application.Current.Exit();
}
