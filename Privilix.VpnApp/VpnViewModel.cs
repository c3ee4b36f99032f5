using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Privilix.VpnApp.Services;
using Privilix.VpnClient;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Dispatching;
using Windows.ApplicationModel.DataTransfer;

namespace Privilix.VpnApp;

/// <summary>
/// All the state behind the window: what the tunnel is doing, what the driver
/// says, what the server calls it and the one place state changes happen.
///
/// State is a question asked of the one place that knows the answer, every
/// few seconds, through the service's pipe — never kept here and re-derived, so the
/// window never shows what BelviRa VPN is about to do rather than what it did.
/// </summary>
public sealed partial class VpnViewModel : ObservableObject
{
    private readonly DispatcherQueueTimer _poll;
    private VpnState? _lastState;
    /// <summary>The newest release found by the last check, kept until the install button is pressed.</summary>
    private UpdateManifest? _update;
    private DateTimeOffset _serverAt = DateTimeOffset.MinValue;
    /// <summary>Status requests numbered as sent, and the newest whose answer has been drawn.</summary>
    private long _statusAsked, _statusDrawn;

    /// <summary>
    /// Asks the user to confirm: title, text and the button's label.
    /// The interface fills it in; until then every question is answered no.
    /// </summary>
    public Func<string, string, string, Task<bool>> Confirm { get; set; } = (_, _, _) => Task.FromResult(false);

    [ObservableProperty] private string _section = "home";

    /// <summary>True when the service does not answer at all, so every page says so.</summary>
    [ObservableProperty] private bool _serviceMissing;

    [ObservableProperty] private VpnState _state = VpnState.Disconnected;
    [ObservableProperty] private string _headline = "Starting…";
    [ObservableProperty] private string _subline = string.Empty;

    // Two separate counters, because adding them into one number hides which way the
    // traffic is going — the question a person is actually asking.
    [ObservableProperty] private string _received = "—";
    [ObservableProperty] private string _sent = "—";
    [ObservableProperty] private string _handshake = "—";
    [ObservableProperty] private string _since = "—";
    [ObservableProperty] private string _tunnelAddress = "—";
    [ObservableProperty] private string _endpoint = "—";
    [ObservableProperty] private string _deviceName = string.Empty;

    [ObservableProperty] private string _linkText = string.Empty;
    [ObservableProperty] private bool _foundLink;
    [ObservableProperty] private bool _busy;
    [ObservableProperty] private string _busyText = string.Empty;
    [ObservableProperty] private string _note = string.Empty;
    [ObservableProperty] private string _problem = string.Empty;

    /// <summary>True while a tunnel WireGuard for Windows still runs without an owner.</summary>
    [ObservableProperty] private bool _oldTunnel;
    [ObservableProperty] private bool _autoConnect;
    [ObservableProperty] private string _driverVersion = "not loaded";
    [ObservableProperty] private string _serviceVersion = "—";
    [ObservableProperty] private string _snapshotText = "Not taken yet.";

    /// <summary>The server's Ads & threats settings, as they answered last.</summary>
    [ObservableProperty] private bool _hasServerState;
    [ObservableProperty] private bool _blockAds;
    [ObservableProperty] private bool _blockThreats;
    [ObservableProperty] private bool _protectionAvailable;
    [ObservableProperty] private bool _saveData;
    /// <summary>What Save data means right now, in the words a person sees.</summary>
    [ObservableProperty] private string _saveDataText = string.Empty;
    [ObservableProperty] private string _location = string.Empty;
    /// <summary>What the month has sent so far, next to the line it ends at.</summary>
    [ObservableProperty] private string _monthText = string.Empty;
    /// <summary>What the server last said when a settings change did not work.</summary>
    [ObservableProperty] private string _serverProblem = string.Empty;
    /// <summary>The result that came back from the service.</summary>
    [ObservableProperty] private string _restoreText = string.Empty;

    /// <summary>What Restore compared: each line is one difference, so the user can see it moved.</summary>
    public ObservableCollection<string> Differences { get; } = new();

    /// <summary>The newest release, named, when there is one.</summary>
    [ObservableProperty] private string _updateText = $"Version {Updater.Current.ToString(3)}.";
    [ObservableProperty] private bool _updateAvailable;

    public string Version => Updater.Current.ToString(3);

    public VpnViewModel(DispatcherQueue queue)
    {
        _poll = queue.CreateTimer();
        _poll.Interval = TimeSpan.FromMilliseconds(1500);
        // A tick does not wait for the previous refresh, so with a 5 s pipe timeout and a 1.5 s
        // interval several status requests can be out at once; an answer older than one already
        // drawn is dropped.
        _poll.Tick += async (_, _) => await RefreshAsync();
        _poll.Start();

        // The timer's first tick comes only after 1.5 s, so the first status is asked for at once.
        _ = RefreshAsync();
        _ = CheckUpdateAsync(quiet: true);
    }

    /// <summary>True once the BelviRa VPN is set up on this PC.</summary>
    public bool IsActivated => State != VpnState.NotActivated;

    /// <summary>Raised whenever State changes.</summary>
    public event Action<VpnState>? StateChanged;

    partial void OnStateChanged(VpnState value)
    {
        OnPropertyChanged(nameof(IsActivated));
        StateChanged?.Invoke(value);
    }

    [RelayCommand]
    private void Go(string section)
    {
        // Leaving a page clears its messages, so a note or problem from one page never shows on
        // the next.
        Section = section;
        Note = string.Empty;
        Problem = string.Empty;
    }

    /// <summary>
    /// Asks the service, so every window agrees.
    /// </summary>
    private async Task RefreshAsync()
    {
        VpnReply reply;
        long asked = ++_statusAsked;
        try
        {
            // Five seconds, shorter than the 60 s given to connect or restore, because a status
            // answer is cheap and the next tick asks again anyway.
            reply = await VpnPipe.SendAsync(new VpnRequest("status", null, null, null), CancellationToken.None, 5000);
        }
        catch (Exception e) when (e is TimeoutException or IOException or OperationCanceledException or UnauthorizedAccessException)
        {
            ServiceMissing = true;
            Headline = "The BelviRa VPN service is not running";
            Subline = "Reinstall BelviRa VPN, or start the service \"BelviRa VPN\" in Windows' Services.";
            return;
        }

        ServiceMissing = false;
        if (reply.Status is not null && asked > _statusDrawn)
        {
            _statusDrawn = asked;
            Apply(reply.Status);
        }
    }

    private void Apply(VpnStatus s)
    {
        State = s.State;
        DeviceName = s.DeviceName ?? string.Empty;
        OldTunnel = s.OldTunnel;
        AutoConnect = s.AutoConnect;
        DriverVersion = s.DriverVersion is null ? "Driver not loaded (it loads when the VPN connects)." : $"WireGuard driver {s.DriverVersion}";
        ServiceVersion = s.ServiceVersion;
        SnapshotText = s.SnapshotTakenAt is { } t
            ? $"Taken on {t.ToLocalTime():d MMMM yyyy 'at' HH:mm}, before BelviRa VPN changed anything on this PC."
            : "Not taken yet.";

        Received = Bytes(s.ReceivedBytes);
        Sent = Bytes(s.SentBytes);
        TunnelAddress = s.Address ?? "—";
        Endpoint = s.Endpoint ?? "—";
        Since = s.Since is { } since ? Ago(DateTimeOffset.UtcNow - since) : "—";
        Handshake = s.LastHandshake is { } h ? Ago(DateTimeOffset.UtcNow - h) + " ago" : "—";

        (Headline, Subline) = s.State switch
        {
            VpnState.NotActivated => ("Set up this PC", "Paste the link your administrator sent. It takes a few seconds and needs no other app."),
            VpnState.Connecting => ("Connecting…", "Reaching the BelviRa server. If it does not answer in 25 seconds, the VPN switches itself off and your internet stays as it is."),
            VpnState.Protected => ("Protected", "Everything this PC sends goes through BelviRa" + (Location.Length > 0 ? " · " + Location : string.Empty) + "."),
            VpnState.Failed => ("Not connected", s.Error ?? "The VPN could not connect."),
            _ => ("Not protected", "The VPN is off. This PC uses its own internet connection."),
        };

        // A change of state, or the very first answer, is the only time the server-state timer can
        // be reset; steady polling every 1.5 s reaches the server at most once a minute.
        if (_lastState is not { } last || last != s.State)
        {
            // The first answer counts as a change even when disconnected, so the server numbers
            // load on opening; NotActivated is excluded because there is no link to ask with.
            if (s.State == VpnState.Protected || _lastState is null && s.State != VpnState.NotActivated)
            {
                // Ask the server again at once when the tunnel comes up, or on the first answer.
                _serverAt = DateTimeOffset.MinValue;
            }
            _lastState = s.State;
        }
        // _serverAt starts at MinValue, so the first activated answer always passes this test; the
        // stamp is set before the call so the next ticks do not start a second request while this
        // one is still out.
        if (s.State != VpnState.NotActivated && DateTimeOffset.UtcNow - _serverAt > TimeSpan.FromMinutes(1))
        {
            _serverAt = DateTimeOffset.UtcNow;
            _ = LoadServerStateAsync();
        }
    }

    [RelayCommand]
    private async Task ToggleAsync()
    {
        // A second click while a command runs is dropped; without a setup there is nothing to
        // connect.
        if (State == VpnState.NotActivated || Busy)
        {
            return;
        }
        // Every state but Protected, including Connecting and Failed, is treated as off, so a
        // click then sends connect again.
        bool up = State != VpnState.Protected;
        await RunAsync(up ? "Connecting…" : "Disconnecting…", new VpnRequest(up ? "connect" : "disconnect"));
    }

    [RelayCommand]
    private async Task ActivateAsync()
    {
        if (string.IsNullOrWhiteSpace(LinkText))
        {
            Problem = "Paste the link first. It starts with https://api.belvira.com/vpn/";
            return;
        }
        string used = LinkText.Trim();
        bool ok = await RunAsync("Setting up this PC…", new VpnRequest("activate", used));
        if (ok)
        {
            LinkText = string.Empty;
            FoundLink = false;
            await ForgetCopiedLinkAsync(used);
            Section = "home";
        }
    }

    /// <summary>Sets this PC up with the link the admin panel handed over, as the Set up button does.</summary>
    public Task EnrollByPayloadAsync(string payload)
    {
        LinkText = payload;
        return ActivateAsync();
    }

    /// <summary>
    /// The Welcome screen's invitation: when the clipboard holds a setup link, lift it as
    /// "found in your clipboard". Content only, no clipboard history permission —
    /// reading it never touches whatever else is stored there.
    /// </summary>
    public async Task OfferCopiedLinkAsync()
    {
        // Text the user typed, pasted or changed in the box is theirs; only an empty box or an
        // earlier offer is filled.
        if (LinkText.Length > 0 && !FoundLink)
        {
            return;
        }
        var package = Clipboard.GetContent();
        if (!package.Contains(StandardDataFormats.Text))
        {
            return;
        }
        string text = (await package.GetTextAsync()).Trim();
        // Only a link this app acts on is offered; any other text leaves the box as it is.
        if (SetupLinks.Parse(text) is null)
        {
            return;
        }
        LinkText = text;
        FoundLink = true;
    }

    /// <summary>An edited or replaced link is no longer the one found in the clipboard.</summary>
    partial void OnLinkTextChanged(string value) => FoundLink = false;

    /// <summary>
    /// What Activate supports: the clipboard is deleted once this PC is set up.
    /// A failed attempt leaves it, so one typo does not cost a trip to the admin
    /// for a fresh link. Only when unchanged: it may be something else by now.
    /// </summary>
    private static async Task ForgetCopiedLinkAsync(string used)
    {
        try
        {
            var package = Clipboard.GetContent();
            if (package.Contains(StandardDataFormats.Text) &&
                string.Equals((await package.GetTextAsync()).Trim(), used, StringComparison.Ordinal))
            {
                // An empty package replaces the text, and Flush keeps that empty state after the
                // app closes.
                Clipboard.SetContent(new DataPackage());
                Clipboard.Flush();
            }
        }
        catch
        {
            // An empty clipboard, or another app holding it open.
        }
    }

    [RelayCommand]
    private async Task PasteLinkAsync()
    {
        var package = Clipboard.GetContent();
        if (package.Contains(StandardDataFormats.Text))
        {
            LinkText = (await package.GetTextAsync()).Trim();
        }
    }

    [RelayCommand]
    private async Task SetAutoConnectAsync(bool on)
    {
        await RunAsync(null, new VpnRequest("autoconnect", null, null, null, on));
    }

    [RelayCommand]
    private async Task RetireOldTunnelAsync()
    {
        bool ok = await Confirm(
            "Remove the old tunnel?",
            "The BelviRa tunnel that the BelviRa app set up in WireGuard for Windows is stopped and removed, so it never competes with this app. WireGuard for Windows stays installed.",
            "Remove the old tunnel");
        if (ok)
        {
            await RunAsync("Removing the old tunnel…", new VpnRequest("retire-old-tunnel"));
        }
    }

    // ── Ads & threats ────────────────────────────────────────────────────
    //
    // Every setting round-trips to the server, which answers with the whole truth
    // as it now stands — so the switches and the save-data text are never
    // computed here a second way.

    /// <summary>Talks to the server when a link is set up, through BelviRa VPN itself.</summary>
    private async Task<JsonElement?> ApiAsync(string path, object? body = null)
    {
        JsonElement? data = body is null ? null : JsonSerializer.SerializeToElement(body, VpnPipe.Json);
        try
        {
            var reply = await VpnPipe.SendAsync(new VpnRequest("api", null, path, data), CancellationToken.None, 30_000);
            if (reply.Json is null)
            {
                ServerProblem = reply.Message;
                return null;
            }
            // Cloned, so the element stays valid on its own after the document it was read from is
            // disposed.
            using var holder = JsonDocument.Parse(reply.Json);
            JsonElement e = holder.RootElement.Clone();
            // A reply whose "ok" is missing or not true counts as a server problem, shown with its
            // message or, without one, the service's.
            ServerProblem = Bool(e, "ok") ? string.Empty : Str(e, "message") ?? reply.Message;
            return e;
        }
        catch (Exception e) when (e is TimeoutException or IOException or OperationCanceledException or JsonException)
        {
            ServerProblem = "The BelviRa server could not be reached.";
            return null;
        }
    }

    /// <summary>The server numbers, once a link is set up.</summary>
    private async Task LoadServerStateAsync()
    {
        var state = await ApiAsync("/vpn/app/state");
        if (state is { } s)
        {
            ApplyServer(s);
        }
    }

    private void ApplyServer(JsonElement e)
    {
        // An answer without ok = true hides the whole Ads & threats page rather than showing stale
        // switches beside an error.
        if (!Bool(e, "ok"))
        {
            HasServerState = false;
            return;
        }
        HasServerState = true;
        BlockAds = Bool(e, "blockAds");
        BlockThreats = Bool(e, "blockThreats");
        ProtectionAvailable = Bool(e, "protectionAvailable");

        SaveData = Bool(e, "saveData");
        long mbps = Num(e, "saveDataMbps");
        // A missing or zero speed falls back to 8 Mbit/s, so the text always names a cap.
        long cap = mbps > 0 ? mbps : 8;
        long until = Num(e, "saveDataUntil");
        // saveDataUntil is Unix seconds; a missing value (0) means it stays on until turned off.
        SaveDataText = SaveData && until == 0
            ? $"On until you turn it off: this PC is capped at {cap} Mbit/s each way."
            : SaveData
            ? $"On until {DateTimeOffset.FromUnixTimeSeconds(until).ToLocalTime():HH:mm}: this PC is capped at {cap} Mbit/s each way, then it switches itself off."
            : $"Off: full speed. On, it caps this PC at {cap} Mbit/s each way, so videos stream in standard quality and use about a third of the data.";

        string? city = Str(e, "city");
        string? country = Str(e, "country");
        Location = string.Join(", ", new[] { city, country }.Where(x => !string.IsNullOrWhiteSpace(x)));

        long bytes = Num(e, "monthBytes");
        // A missing or non-number quota means no limit, so the text shows only what was sent, e.g.
        // "1.2 GB this month" instead of "1.2 GB of 50 GB this month".
        long? quota = e.TryGetProperty("quotaBytes", out var q) && q.ValueKind == JsonValueKind.Number ? q.GetInt64() : null;
        MonthText = quota is { } limit ? Bytes(bytes) + " of " + Bytes(limit) + " this month" : Bytes(bytes) + " this month";

        // Location may arrive after Apply wrote the Protected subline, so it is written again here
        // with the place in it.
        if (State == VpnState.Protected)
        {
            Subline = "Everything this PC sends goes through BelviRa" + (Location.Length > 0 ? " · " + Location : string.Empty) + ".";
        }
    }

    [RelayCommand]
    private async Task SetBlockAdsAsync(bool on)
    {
        // The switch's binding can call back with the value it already shows; skipping it avoids a
        // needless round trip.
        if (on == BlockAds)
        {
            return;
        }
        // Each click states the whole pair again, so the server applies it as one
        // change rather than two read-modify-writes that could land in opposite orders.
        if (await ApiAsync("/vpn/app/protection", new { blockAds = on, blockThreats = BlockThreats }) is { } state)
        {
            ApplyServer(state);
        }
    }

    [RelayCommand]
    private async Task SetBlockThreatsAsync(bool on)
    {
        if (on == BlockThreats)
        {
            return;
        }
        // Same whole-pair rule as SetBlockAdsAsync, with blockAds taken from the last server
        // answer.
        if (await ApiAsync("/vpn/app/protection", new { blockAds = BlockAds, blockThreats = on }) is { } state)
        {
            ApplyServer(state);
        }
    }

    /// <summary>Save data for a number of hours, after which the VPN switches itself off. 0 means until they turn it off.</summary>
    [RelayCommand]
    private async Task SaveDataForAsync(string hours)
    {
        // hours comes from a command parameter; text that is not a whole number throws here before
        // anything is sent.
        int h = int.Parse(hours, System.Globalization.CultureInfo.InvariantCulture);
        if (await ApiAsync("/vpn/app/savedata", new { on = true, hours = h }) is { } state)
        {
            ApplyServer(state);
        }
    }

    [RelayCommand]
    private async Task SaveDataOffAsync()
    {
        if (await ApiAsync("/vpn/app/savedata", new { on = false }) is { } state)
        {
            ApplyServer(state);
        }
    }

    [RelayCommand]
    private async Task RestoreAsync()
    {
        bool ok = await Confirm(
            "Restore this PC?",
            "The VPN switches off and does not come back by itself, its network adapter is removed (with its routes and DNS), and the PC is compared with how it was before BelviRa VPN. Your setup stays: you can switch the VPN on again at any time.",
            "Restore");
        if (!ok)
        {
            return;
        }

        // Restore sets Busy itself rather than through RunAsync because its reply carries the
        // Differences list and its message goes to RestoreText, not Note or Problem.
        Busy = true;
        BusyText = "Restoring…";
        try
        {
            var reply = await VpnPipe.SendAsync(new VpnRequest("restore"), CancellationToken.None, 60_000);
            RestoreText = reply.Message;
            // Cleared before filling, so a reply without differences leaves an empty list rather
            // than the previous run's.
            Differences.Clear();
            foreach (var d in reply.Differences ?? Array.Empty<string>())
            {
                Differences.Add(d);
            }
            if (reply.Status is not null)
            {
                // As in RunAsync, this answer is newer than any status request still out.
                _statusDrawn = _statusAsked;
                Apply(reply.Status);
            }
        }
        catch (Exception e) when (e is TimeoutException or IOException or OperationCanceledException)
        {
            RestoreText = "The BelviRa VPN service did not answer. Restart the PC: the VPN's adapter does not outlive the service.";
        }
        finally
        {
            Busy = false;
        }
    }

    [RelayCommand]
    private async Task RemoveAsync()
    {
        const string Title = "Remove the VPN from this PC?";
        const string Body =
            "The VPN switches off, the server revokes this PC so its keys stop working anywhere, and the keys are deleted here. The app stays installed; to use it again you need a new link.";
        if (await Confirm(Title, Body, "Remove from this PC"))
        {
            await RunAsync("Removing…", new VpnRequest("remove"));
            // The server no longer knows this PC, so its last settings are hidden until a new link
            // is set up.
            HasServerState = false;
        }
    }

    /// <summary>
    /// Removes BelviRa VPN through the installer's uninstall, after asking first.
    /// When this copy was not installed by the installer, says to use Settings instead.
    /// </summary>
    [RelayCommand]
    private async Task UninstallAsync()
    {
        const string Title = "Uninstall BelviRa VPN?";
        const string Body =
            "Windows asks for permission, then removes the app, its service, the VPN adapter and driver, Windows' memory of the adapter, the keys and every setting. The server revokes this PC. Nothing else on the PC is changed.";
        if (!await Confirm(Title, Body, "Uninstall"))
        {
            return;
        }
        // StartUninstall returns false when there is no installer record to run.
        if (!Updater.StartUninstall())
        {
            Problem = "This copy was not installed with the installer. Open Settings › Apps to remove BelviRa VPN.";
        }
    }

    /// <summary>Settings' button. Says what happened, in words rather than a version comparison.</summary>
    [RelayCommand]
    private Task CheckNowAsync() => CheckUpdateAsync(quiet: false);

    private async Task CheckUpdateAsync(bool quiet)
    {
        try
        {
            _update = await Updater.CheckAsync(CancellationToken.None);
            UpdateAvailable = _update is not null;
            UpdateText = _update is not null
                ? $"Version {_update.Version} is ready (you have {Version}).{(_update.Notes is { Length: > 0 } notes ? " " + string.Join(" · ", notes) : string.Empty)}"
                : $"Version {Version} is the newest.";
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or JsonException)
        {
            // The quiet check at start-up keeps the version text as it was when the server cannot
            // be reached; only the Settings button reports the failure.
            if (!quiet)
            {
                UpdateText = "Updates could not be checked: api.belvira.com did not answer.";
            }
        }
    }

    [RelayCommand]
    private async Task InstallUpdateAsync()
    {
        if (_update is { } update)
        {
            // The request is null here because the update call replaces the pipe request entirely;
            // the busy text still locks the buttons while downloading.
            await RunAsync("Downloading version " + update.Version + "…", null!, () => Updater.InstallAsync(update, CancellationToken.None));
        }
    }

    /// <param name="busy">Null means the button does not lock and no "working" text appears. That is for switches.</param>
    private async Task<bool> RunAsync(string? busy, VpnRequest request, Func<Task<VpnReply>>? call = null)
    {
        Problem = string.Empty;
        Note = string.Empty;
        // Only a call that set Busy clears it, so a switch never ends another command's busy state.
        if (busy is not null)
        {
            Busy = true;
            BusyText = busy;
        }
        try
        {
            // ?? evaluates the right operand only when the left is null.
            VpnReply reply = await (call?.Invoke() ?? VpnPipe.SendAsync(request, CancellationToken.None, 60_000));
            if (reply.Status is not null)
            {
                // A command's answer is newer than any status request still out.
                _statusDrawn = _statusAsked;
                Apply(reply.Status);
            }
            if (reply.Ok)
            {
                Note = reply.Message;
            }
            else
            {
                Problem = reply.Message;
            }
            // The return value lets ActivateAsync clear the link and the clipboard only after a
            // success.
            return reply.Ok;
        }
        catch (Exception e) when (e is TimeoutException or IOException or OperationCanceledException or UnauthorizedAccessException)
        {
            Problem = "The BelviRa VPN service did not answer.";
            return false;
        }
        finally
        {
            if (busy is not null)
            {
                Busy = false;
            }
        }
    }

    /// <summary>
    /// Units are powers of 1024; e.g. 1536 gives "1.5 KB" and 5 368 709 120 gives "5 GB".
    /// </summary>
    public static string Bytes(long b) => b switch
    {
        < 1024 => $"{b} B",
        < 1024 * 1024 => $"{b / 1024.0:0.#} KB",
        < 1024L * 1024 * 1024 => $"{b / (1024.0 * 1024):0.#} MB",
        _ => $"{b / (1024.0 * 1024 * 1024):0.##} GB",
    };

    /// <summary>
    /// A negative span, when the service's clock is ahead of this PC's, shows "just now"; e.g. 3725
    /// s gives "1 h 2 min" and 90 000 s gives "1 d 1 h".
    /// </summary>
    public static string Ago(TimeSpan t) => t.TotalSeconds switch
    {
        < 0 => "just now",
        < 60 => $"{t.Seconds} s",
        < 3600 => $"{(int)t.TotalMinutes} min",
        < 86400 => $"{(int)t.TotalHours} h {t.Minutes} min",
        _ => $"{(int)t.TotalDays} d {t.Hours} h",
    };

    // ── Reading answers from the service ──────────────────────────────────
    // Strict reads: a missing field is false, 0 or null, never an exception.

    private static bool Bool(JsonElement e, string name) =>
        e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.True;

    /// <summary>
    /// GetInt64 still throws for a number with a fraction or beyond the range of long.
    /// </summary>
    private static long Num(JsonElement e, string name) =>
        e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt64() : 0;

    private static string? Str(JsonElement e, string name) =>
        e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
}
