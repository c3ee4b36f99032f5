/*
 * Drives a Windows Installer package through install, upgrade, repair and removal from one window
 * of swappable pages. The constructor reads the embedded payload and takes its version from the
 * file name. Start then finds the installed product by upgrade code and picks the first page.
 * Buttons lead to RunAsync, which unpacks the package, runs the installer on a worker thread,
 * marshals progress back through the Dispatcher, and checks that the product is registered before
 * showing the done page or an error page. A one-second timer watches for open copies of the app
 * and disables the action buttons while any are open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Win32;
using Path = System.IO.Path;

namespace Privilix.Setup
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Brand data: names, colours, features, upgrade code and the executable name used
        /// throughout.
        /// </summary>
        private readonly Theme _theme;
        private readonly Options _options;
        /// <summary>
        /// Null when the setup carries no package; Start then offers only maintenance or removal.
        /// </summary>
        private readonly Payload _payload;
        /// <summary>
        /// Parsed from the payload file name, not read from the package; null if no part of the
        /// name parses as a version.
        /// </summary>
        private readonly Version _payloadVersion;
        /// <summary>
        /// Highest-versioned product registered under the theme's upgrade code, or null; set in
        /// Start and read by PerUser, the pages and CommandLine.
        /// </summary>
        private InstalledProduct _installed;
        /// <summary>
        /// The job the welcome page, Retry and BackToStart act on; RunAsync overwrites it with the
        /// job it starts.
        /// </summary>
        private Job _job = Job.Install;
        /// <summary>
        /// The installer run in flight; OnCancel and OnClosing reach it through this field.
        /// </summary>
        private MsiRun _run;
        /// <summary>
        /// True only while RunAsync is working; OnClosing checks it so closing the window cancels
        /// the run instead.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// Null when nothing is being watched; WatchRunningApp replaces it and
        /// StopWatchingRunningApp clears it.
        /// </summary>
        private DispatcherTimer _runningTimer;
        private bool _dark;
        /// <summary>
        /// A validated folder from the folder page, or empty to let the package use its default
        /// location.
        /// </summary>
        private string _chosenFolder = "";
        /// <summary>
        /// Log of the last installer run; the error page shows its button only when this file
        /// exists.
        /// </summary>
        private string _logPath = "";
        /// <summary>
        /// A message from BackToStart that stays in the running-app note until the app closes.
        /// </summary>
        private string _heldNote = "";

        /// <summary>
        /// Native window-frame call used by FrameStyle; its return code is ignored.
        /// </summary>
        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        private static extern int DwmSetWindowAttribute(nint hwnd, int attribute, ref int value, int size);

        /// <summary>
        /// Reads the payload before InitializeComponent. ApplyPalette must run before any page is
        /// built, because the pages look up brushes by key.
        /// </summary>
        internal MainWindow(Theme theme, Options options)
        {
            _theme = theme;
            _options = options;
            _payload = Payload.Read();
            // With a file name like app-1.4.2-x64.msi, the version becomes 1.4.2. A name with no
            // dotted numeric part leaves this null, and Start treats that like a missing payload.
            _payloadVersion = _payload != null
                ? Version.TryParse(VersionFromName(_payload.FileName), out var v) ? v : null
                : null;
            InitializeComponent();
            Title = theme.Product + " Setup";
            ApplyPalette();
            // Frame attributes need the native window handle, which exists only from
            // SourceInitialized on.
            SourceInitialized += (_, _) => FrameStyle();
            Loaded += (_, _) => Start();
        }

        /// <summary>
        /// The installer result as an int, or Msi.Fatal for failures found by setup itself; the
        /// caller reads it after the window closes.
        /// </summary>
        public int ExitCode { get; private set; }

        /// <summary>
        /// An existing install's scope wins over the options. A fresh install is per-user only when
        /// both the /peruser option and the theme allow it.
        /// </summary>
        private bool PerUser => _installed != null
            ? !_installed.PerMachine
            : (_options.PerUser && _theme.AllowsPerUser);

        /// <summary>
        /// Per-user: LocalApplicationData\Programs\FolderName; per-machine: Program
        /// Files\FolderName.
        /// </summary>
        private string RecommendedFolder => PerUser
            ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Programs", _theme.FolderName)
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), _theme.FolderName);

        // ----- Opening -----------------------------------------------------

        private void Start()
        {
            AppIcon.Source = LoadIcon();
            ProductName.Text = _theme.Product;
            Tagline.Text = _theme.Tagline;
            VersionLine.Text = _payloadVersion != null
                ? "Version " + Short(_payloadVersion)
                : _installed != null ? "Version " + Short(_installed.Version) : "";
            _theme.CreateScene().Build(SceneCanvas, _theme);

            // Animates the name's container when it has one, so the name and its surroundings
            // slide in together.
            Effects.Enter(ProductName.Parent as UIElement ?? ProductName, 200, -14, 0, 460);
            Effects.Enter(Tagline, 320, -14, 0, 460);

            // Several registered versions can share the upgrade code; the highest one counts.
            _installed = Msi.Find(_theme.UpgradeCode).OrderByDescending(p => p.Version).FirstOrDefault();
            if (_installed != null && VersionLine.Text.Length == 0)
            {
                VersionLine.Text = "Version " + Short(_installed.Version);
            }

            // An uninstall request never looks at the payload: it shows the remove page or says
            // there is nothing to remove.
            if (_options.Uninstall)
            {
                if (_installed == null) ShowDone(removed: true, already: true);
                else ShowRemove();
                return;
            }

            // A setup whose package is missing or unversioned cannot install. It can only offer
            // removal (no repair) or say there is nothing to do.
            if (_payload == null || _payloadVersion == null)
            {
                // A copy of the setup with the product removed.
                if (_installed != null) ShowMaintain(false);
                else ShowError("Nothing to do",
                    "This copy of the setup removes " + _theme.Product + ", and " + _theme.Short + " is not installed.",
                    details: "", retry: false);
                return;
            }

            // Compares installed and payload versions. None installed: install. Older installed:
            // upgrade. Same: maintain. Newer installed: info page only.
            if (_installed == null)
            {
                _job = Job.Install;
                ShowWelcome();
            }
            else if (_installed.Version < _payloadVersion)
            {
                _job = Job.Upgrade;
                // Update mode skips the welcome page and starts the upgrade at once; the task is
                // not awaited.
                if (_options.Update) RunAsync(Job.Upgrade);
                else ShowWelcome();
            }
            else if (_installed.Version == _payloadVersion)
            {
                // In update mode, the same version needs no work, so the app is relaunched (unless
                // /noreopen) and setup closes without showing a page.
                if (_options.Update) { if (!_options.NoReopen) OpenApp(); Close(); }
                else ShowMaintain(canRepair: true);
            }
            else
            {
                // A downgrade is never offered; the info page just offers to open the installed
                // app.
                ShowInfo("A newer version is already installed",
                    _theme.Product + " " + Short(_installed.Version) + " is on this PC. " +
                    "This setup has version " + Short(_payloadVersion) + ", so nothing needs to change.");
            }
        }

        /// <summary>
        /// Exactly one step is visible at a time, and the new one animates in.
        /// </summary>
        private void Show(FrameworkElement step)
        {
            foreach (var s in new FrameworkElement[] { StepWelcome, StepFolder, StepProgress, StepDone,
                StepError, StepMaintain, StepRemove })
            {
                s.Visibility = s == step ? Visibility.Visible : Visibility.Collapsed;
            }
            Effects.Enter(step, 0, 24, 0, 420);
        }

        /// <summary>
        /// Shared by install and upgrade; _job must already be set, and for upgrade _installed must
        /// not be null.
        /// </summary>
        private void ShowWelcome()
        {
            bool upgrade = _job == Job.Upgrade;
            WelcomeEyebrow.Text = upgrade ? "UPDATE" : "SETUP";
            WelcomeTitle.Text = upgrade ? "Update " + _theme.Short + " to " + Short(_payloadVersion)
                : "Install " + _theme.Product;
            WelcomeText.Text = upgrade
                ? "Version " + Short(_installed.Version) + " is on this PC. The update keeps your settings " +
                  "and takes about a minute."
                : "Everything it does happens on this PC. Here is what you get:";
            InstallLabel.Text = upgrade ? "Update now" : "Install";
            ChooseFolderLink.Visibility = upgrade ? Visibility.Collapsed : Visibility.Visible;
            // An upgrade keeps the existing location, so the folder link is hidden and the
            // footnote names that location instead.
            WelcomeFootnote.Text = upgrade
                ? "It stays in " + _installed.Location.TrimEnd('\\') + "."
                : (PerUser
                    ? "Installs for you only, in " + RecommendedFolder + ". No permission prompt."
                    : "Installs for everyone on this PC, in " + RecommendedFolder + ". Windows will ask for permission.");

            // Rows are rebuilt on each visit, so going Back from the folder page does not
            // duplicate them.
            FeatureList.Children.Clear();
            for (int i = 0; i < _theme.Features.Length; i++)
            {
                var feature = _theme.Features[i];
                var row = new DockPanel { Margin = new Thickness(0, 0, 0, 14) };
                var medallion = new Border
                {
                    Width = 42, Height = 42, CornerRadius = new CornerRadius(12),
                    Background = (Brush)FindResource("Soft"), Margin = new Thickness(0, 0, 14, 0),
                    Child = new TextBlock
                    {
                        Text = feature.Glyph, FontFamily = (FontFamily)FindResource("Icons"), FontSize = 18,
                        Foreground = (Brush)FindResource("AccentInk"), HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                    },
                };
                DockPanel.SetDock(medallion, Dock.Left);
                row.Children.Add(medallion);
                var text = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
                text.Children.Add(new TextBlock
                {
                    Text = feature.Title, FontWeight = FontWeights.SemiBold, FontSize = 15,
                    Foreground = (Brush)FindResource("Ink"),
                });
                text.Children.Add(new TextBlock
                {
                    Text = feature.Text, Style = (Style)FindResource("Body"), FontSize = 13.5,
                    Margin = new Thickness(0, 1, 0, 0),
                });
                row.Children.Add(text);
                FeatureList.Children.Add(row);
                // Each row's animation starts 110 ms after the previous one: the third row enters
                // at 480 ms and its medallion pops at 520 ms.
                Effects.Enter(row, 260 + i * 110, 26, 0, 520);
                Effects.Pop(medallion, 300 + i * 110, 0.5, 520);
            }

            Show(StepWelcome);
            // Welcome's buttons depend on whether the app is open, so watching starts with the
            // page.
            WatchRunningApp();
        }

        private void ShowFolder()
        {
            RecommendedText.Text = "Recommended: " + RecommendedFolder;
            RecommendedWhy.Text = PerUser
                ? "Your own Programs folder: only you can use the app, and no permission is needed."
                : "Program Files is where Windows keeps apps for everyone, protected from changes.";
            // Shows the last valid choice. UpdateFolderState then recomputes _chosenFolder from
            // the box, so an empty box clears it.
            FolderBox.Text = _chosenFolder;
            UpdateFolderState();
            Show(StepFolder);
        }

        private void ShowProgress(Job job)
        {
            // The label follows the job passed in, because _job is updated only after this page is
            // shown.
            ProgressEyebrow.Text = job == Job.Upgrade ? "UPDATING"
                : job == Job.Repair ? "REPAIRING"
                : job == Job.Remove ? "REMOVING" : "INSTALLING";
            ProgressTitle.Text = job == Job.Upgrade ? "Updating " + _theme.Short + " to " + Short(_payloadVersion)
                : job == Job.Repair ? "Repairing " + _theme.Short
                : job == Job.Remove ? "Removing " + _theme.Short
                : "Installing " + _theme.Short;
            // Per-machine installs raise an elevation prompt, so the note warns of it until
            // SetProgress replaces it past 8%.
            ProgressNote.Text = PerUser
                ? "This takes about a minute."
                : "Windows may ask for permission. Choose Yes to continue.";
            // The ring is reset to zero on every run, so a retry starts from 0%, not from where
            // the failed run stopped.
            ProgressRing.Track = (Brush)FindResource("Soft");
            ProgressRing.Fill = (Brush)FindResource("AccentInk");
            ProgressRing.Value = 0;
            ProgressPercent.Text = "0%";
            ProgressStep.Text = "Getting ready";
            CancelButton.IsEnabled = true;
            Show(StepProgress);
        }

        /// <summary>
        /// already: nothing was installed to begin with. restart: the installer asked for a reboot,
        /// and its explanation is appended to the text.
        /// </summary>
        private void ShowDone(bool removed, bool already = false, bool restart = false)
        {
            DoneTitle.Text = removed
                ? (already ? _theme.Product + " is not installed" : _theme.Product + " has been removed")
                : _job == Job.Upgrade ? _theme.Short + " " + Short(_payloadVersion) + " is ready"
                : _job == Job.Repair ? _theme.Short + " is repaired"
                : _theme.Short + " is ready";
            // The reopen promise matches RunAsync, which opens the app after an update unless
            // /noreopen was given.
            DoneText.Text = removed
                ? (already ? "There is nothing to remove." : "Thank you for using it. You can install it again any time from belvira.example.")
                : (_options.Update && !_options.NoReopen ? _theme.Short + " opens again by itself." : "Find it in the Start menu and on your desktop.");
            if (restart) DoneText.Text += " " + Msi.Explain(Msi.RebootRequired);
            OpenAppLabel.Text = "Open " + _theme.Short;
            OpenAppButton.Visibility = removed ? Visibility.Collapsed : Visibility.Visible;
            // After a removal, Close becomes the main action, because no Open button is shown.
            DoneCloseButton.Style = (Style)FindResource(removed ? "Primary" : "Secondary");
            Show(StepDone);
            Celebrate(removed);
        }

        private void ShowInfo(string title, string text)
        {
            // Goes through the error page first so that its reset runs; the lines below then
            // restyle it as a neutral notice with an Open button.
            ShowError(title, text, "", false);
            ErrorBadge.Background = (Brush)FindResource("Soft");
            ErrorGlyph.Text = "\uE946";
            ErrorGlyph.Foreground = (Brush)FindResource("AccentInk");
            LogButton.Visibility = Visibility.Collapsed;
            ErrorOpenButton.Content = "Open " + _theme.Short;
            ErrorOpenButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Resets badge, glyph and Open button each time, undoing anything ShowInfo changed on an
        /// earlier visit.
        /// </summary>
        private void ShowError(string title, string text, string details, bool retry)
        {
            ErrorBadge.Background = (Brush)FindResource("DangerSoft");
            ErrorGlyph.Text = "\uE7BA";
            ErrorGlyph.Foreground = (Brush)FindResource("Danger");
            ErrorOpenButton.Visibility = Visibility.Collapsed;
            ErrorTitle.Text = title;
            ErrorText.Text = text;
            ErrorDetailText.Text = details;
            // The details box shows only when details are given; ShowInfo and the "Nothing to do"
            // page pass none.
            ErrorDetails.Visibility = details.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
            RetryButton.Visibility = retry ? Visibility.Visible : Visibility.Collapsed;
            LogButton.Visibility = _logPath.Length > 0 && File.Exists(_logPath)
                ? Visibility.Visible : Visibility.Collapsed;
            Show(StepError);
            Effects.Pop(ErrorBadge, 120, 0.6, 520);
        }

        /// <summary>
        /// _installed must not be null. canRepair is false when the setup has no package to repair
        /// from.
        /// </summary>
        private void ShowMaintain(bool canRepair)
        {
            MaintainTitle.Text = _theme.Short + " " + Short(_installed.Version) + " is installed";
            RepairChoice.Visibility = canRepair ? Visibility.Visible : Visibility.Collapsed;
            MaintainOpenButton.Content = "Open " + _theme.Short;
            Show(StepMaintain);
            Effects.Enter(RepairChoice, 200, 24, 0, 460);
            Effects.Enter(RemoveChoice, 320, 24, 0, 460);
        }

        private void ShowRemove()
        {
            RemoveTitle.Text = "Remove " + _theme.Product + "?";
            RemoveList.Children.Clear();
            // One row per removed item, each entering 100 ms after the previous.
            for (int i = 0; i < _theme.RemovesWhat.Length; i++)
            {
                var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 8) };
                row.Children.Add(new TextBlock
                {
                    Text = "\uE74D", FontFamily = (FontFamily)FindResource("Icons"), FontSize = 14,
                    Foreground = (Brush)FindResource("Danger"), VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 10, 0),
                });
                row.Children.Add(new TextBlock
                {
                    Text = _theme.RemovesWhat[i], Style = (Style)FindResource("Body"),
                    Foreground = (Brush)FindResource("Ink"),
                });
                RemoveList.Children.Add(row);
                Effects.Enter(row, 200 + i * 100, 18, 0, 460);
            }
            Show(StepRemove);
            // The Remove button is locked while the app is open.
            WatchRunningApp();
        }

        // ----- Doing work --------------------------------------------------

        private async Task RunAsync(Job job)
        {
            // The running-app note belongs to the pages whose buttons it locks, not to the run.
            StopWatchingRunningApp();
            // Runs one job from start to finish on the UI thread; only unpacking and the installer
            // calls go to worker threads. Every exit path sets ExitCode and shows a done or error
            // page, and _busy goes back to false in the finally.
            ShowProgress(job);
            _busy = true;
            // Taken on the UI thread and captured, because worker threads cannot read the window.
            var hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            var run = new MsiRun();
            _run = run;
            _job = job;

            // Installer progress fills the ring from 5% to 100%, above unpacking's first 5%: a
            // fraction of 0.4 shows 0.05 + 0.38 = 43%.
            void SetFromWorker(double fraction, string step)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                    SetProgress(0.05 + 0.95 * fraction, step)));
            }
            // The handler stays attached to this MsiRun only, which is dropped after the run; a
            // retry creates a fresh one.
            run.Progress += SetFromWorker;

            try
            {
                // The engine's log goes beside the unpacked package, where CleanOldTempCopies
                // sweeps old ones.
                Directory.CreateDirectory(Payload.TempFolder);
                // The job name and a timestamp to the second keep logs apart, e.g. an Id of vpn
                // gives vpn-repair-<date>-<time>.log.
                run.LogPath = Path.Combine(Payload.TempFolder, _theme.Id + "-" + job.ToString().ToLowerInvariant() + "-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".log");
                // Update mode gets here at once, while the app that started the setup is still
                // closing; a copy still open after that goes back to the start with a note.
                if (!await WaitForAppToCloseAsync(TimeSpan.FromSeconds(30)))
                {
                    // _busy is cleared by the finally even on this early return.
                    BackToStart(_theme.Short + " is still open. Close it, then try again.");
                    return;
                }
                if (job == Job.Remove)
                {
                    // Copied to a local before the worker thread starts, so the lambda does not
                    // read the field.
                    string product = _installed.ProductCode;
                    uint removeResult = await Task.Run(() => run.Remove(hwnd, product));
                    _logPath = run.LogPath;
                    // A failed removal result still counts as success when the product is no
                    // longer registered. Only a removal that leaves the product behind shows the
                    // error.
                    if (!Msi.Finished(removeResult) && !_installed.StillThere()) removeResult = 0;
                    // ExitCode is set before the check, so a failed removal exits with the
                    // installer's own code.
                    ExitCode = (int)removeResult;
                    if (!Msi.Finished(removeResult))
                    {
                        ShowError("Could not remove " + _theme.Product,
                            Msi.Explain(removeResult), Details(removeResult, run), retry: false);
                        return;
                    }
                }
                else
                {
                    // Extract returns the package file itself; a damaged or short copy throws, and the
                    // catch below turns that into an error page.
                    string msi = await Task.Run(() => _payload.Extract(f => Dispatcher.BeginInvoke(
                        new Action(() => SetProgress(0.05 * f, "Unpacking")))));

                    // Built after unpacking, because repair compares the ProductCode inside the
                    // unpacked package.
                    string commandLine = CommandLine(job, msi);
                    // Any code Msi.Finished accepts, including the reboot-required one, counts as
                    // success.
                    uint result = await Task.Run(() => run.Install(hwnd, msi, commandLine));
                    _logPath = run.LogPath;
                    ExitCode = (int)result;
                    if (!Msi.Finished(result))
                    {
                        ShowError(job == Job.Upgrade ? "Could not update " + _theme.Product :
                            job == Job.Repair ? "Could not repair " + _theme.Product :
                            "Could not install " + _theme.Product,
                            Msi.Explain(result), Details(result, run), retry: true);
                        return;
                    }
                }

                // Registration is read again after the run so that the check below sees the
                // installer's result, not the list cached at start.
                Msi.Refresh();
                bool removed = job == Job.Remove;
                bool present = Msi.Find(_theme.UpgradeCode).Any();
                // A run that reports success but leaves nothing registered is turned into an error
                // with the Fatal exit code.
                if (!removed && !present)
                {
                    ExitCode = (int)Msi.Fatal;
                    ShowError("Nothing was installed",
                        "The installer finished, but " + _theme.Short + " is not on this PC. Open the log for details.",
                        Details(0, run), retry: true);
                    return;
                }

                // The ring reaches 100% and holds briefly before the done page replaces it.
                await AnimateRingTo(1);
                // An update started by the app opens it again, as the done page says.
                if (!removed && _options.Update && !_options.NoReopen) OpenApp();
                // Only an install result equal to RebootRequired adds the restart note.
                ShowDone(removed, restart: ExitCode == Msi.RebootRequired);
            }
            catch (Exception e)
            {
                // Unpacking or launching errors land here. The log path is kept if the run got far
                // enough to set it, and the exception text becomes the error message.
                _logPath = run.LogPath;
                ExitCode = (int)Msi.Fatal;
                ShowError(job == Job.Upgrade ? "Could not update " + _theme.Product :
                    "Could not finish", e.Message, Details(0, run), retry: true);
            }
            finally
            {
                _busy = false;
            }
        }

        /// <summary>
        /// Per-user, upgrade, existing location C:\Apps\X\: REBOOT=ReallySuppress XGSETUP=1
        /// MSIINSTALLPERUSER=1 ALLUSERS=2 INSTALLFOLDER="C:\Apps\X\".
        /// </summary>
        private string CommandLine(Job job, string msi)
        {
            // Reboot suppression hands a required restart back as a result code, which ShowDone
            // turns into a note.
            var parts = new List<string> { "REBOOT=ReallySuppress", "XGSETUP=1" };
            if (PerUser) { parts.Add("MSIINSTALLPERUSER=1"); parts.Add("ALLUSERS=2"); }
            // A new install uses the folder page's choice (empty means the package default); other
            // jobs keep the installed location.
            string folder = job == Job.Install ? _chosenFolder : _installed?.Location ?? "";
            // Trimming and adding one backslash gives exactly one trailing separator whether or
            // not the user typed one.
            if (folder.Length > 0) parts.Add("INSTALLFOLDER=\"" + folder.TrimEnd('\\') + "\\\"");
            // A full reinstall is requested only when the package has the same ProductCode as the
            // installed product; otherwise the package runs with no reinstall properties.
            if (job == Job.Repair && _installed != null &&
                string.Equals(Msi.PackageProperty(msi, "ProductCode"), _installed.ProductCode,
                    StringComparison.OrdinalIgnoreCase))
            {
                parts.Add("REINSTALL=ALL");
                parts.Add("REINSTALLMODE=amus");
            }
            return string.Join(" ", parts);
        }

        /// <summary>
        /// Three lines: the numeric result, the engine's last error if any, and the log path for
        /// the user to open.
        /// </summary>
        private static string Details(uint code, MsiRun run)
        {
            return string.Format("Windows Installer result {0}.", code) +
                (run.LastError.Length > 0 ? Environment.NewLine + run.LastError : "") +
                Environment.NewLine + "Log: " + run.LogPath;
        }

        /// <summary>
        /// An empty step keeps the previous text, so callers can move the ring without renaming the
        /// step.
        /// </summary>
        private void SetProgress(double value, string step)
        {
            if (step.Length > 0) ProgressStep.Text = step;
            // The ring never goes backwards or past full: at 0.6 a report of 0.4 stays at 60%, and
            // a report of 1.3 shows 100%.
            double v = Math.Max(ProgressRing.Value, Math.Min(1, value));
            Effects.AnimateTo(ProgressRing, Ring.ValueProperty, v, 350);
            ProgressPercent.Text = string.Format("{0}%", (int)Math.Round(v * 100));
            // Once past 8% the permission prompt is taken as answered, so the note changes.
            if (v > 0.08) ProgressNote.Text = "Almost there. You can keep using your PC.";
        }

        /// <summary>
        /// Also disables Cancel, since the run is already over.
        /// </summary>
        private async Task AnimateRingTo(double value)
        {
            Effects.AnimateTo(ProgressRing, Ring.ValueProperty, value, 400);
            ProgressPercent.Text = string.Format("{0}%", (int)Math.Round(value * 100));
            ProgressStep.Text = "Done";
            CancelButton.IsEnabled = false;
            // With motion turned off there is no pause before the next page.
            await Task.Delay(Effects.Motion ? 600 : 0);
        }

        /// <summary>
        /// Used when the app would not close. It returns to the page the job started from and shows
        /// the note there; _heldNote must be set first, since the page's watcher reads it.
        /// </summary>
        private void BackToStart(string note)
        {
            _heldNote = note;
            // Removal checks _job before Upgrade, so a removal that followed an update offer goes
            // back to the remove page.
            if (_installed == null) ShowWelcome();
            else if (_job == Job.Remove) ShowRemove();
            else if (_job == Job.Upgrade) ShowWelcome();
            // The watcher shows the note until the app has closed; welcome and remove start it
            // themselves, maintain does not.
            else { ShowMaintain(canRepair: _payload != null); WatchRunningApp(); }
        }

        // ----- The app ------------------------------------------------------

        private Process[] RunningApp()
        {
            // Other people's copies are not ours to close.
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(_theme.ExeName))
                .Where(p => p.SessionId == Process.GetCurrentProcess().SessionId).ToArray();
        }

        /// <summary>
        /// Checks once at once, then every second. Stopping first means repeated calls never leave
        /// two timers running.
        /// </summary>
        private void WatchRunningApp()
        {
            StopWatchingRunningApp();
            WatchingApp();
            _runningTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _runningTimer.Tick += (_, _) => WatchingApp();
            _runningTimer.Start();
        }

        private void WatchingApp()
        {
            // Polls process names on each tick, so closing the app by hand re-enables the buttons
            // within a second.
            bool running = RunningApp().Length > 0;
            // BackToStart's note, with the close button hidden, stays until the app has closed.
            if (!running) _heldNote = "";
            RunningNote.Visibility = running ? Visibility.Visible : Visibility.Collapsed;
            // While a held note shows, the Close button is hidden and the note text is the held
            // message.
            CloseAppButton.Visibility = _heldNote.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
            RunningText.Text = _heldNote.Length > 0 ? _heldNote : _theme.Short + " is open. Save your work and close it to continue.";
            InstallButton.IsEnabled = !running;
            // The folder page's Install needs both a valid folder and a closed app.
            FolderInstallButton.IsEnabled = !running && _chosenFolder.Length > 0;
            ConfirmRemoveButton.IsEnabled = !running;
        }

        /// <summary>
        /// Also hides the note, so pages that do not watch never show a stale one.
        /// </summary>
        private void StopWatchingRunningApp()
        {
            _runningTimer?.Stop();
            _runningTimer = null;
            RunningNote.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Polls every 400 ms, about 75 checks over 30 seconds; returns false once the deadline
        /// passes with a copy still open.
        /// </summary>
        private async Task<bool> WaitForAppToCloseAsync(TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (RunningApp().Length > 0)
            {
                if (DateTime.UtcNow > deadline) return false;
                ProgressStep.Text = "Waiting for " + _theme.Short + " to close";
                await Task.Delay(400);
            }
            return true;
        }

        /// <summary>
        /// Asks each of the user's copies to close, waits five seconds, then re-enables the button.
        /// The watcher timer updates the page meanwhile.
        /// </summary>
        private async void OnCloseApp(object sender, RoutedEventArgs e)
        {
            CloseAppButton.IsEnabled = false;
            foreach (var p in RunningApp())
            {
                // A process that has already exited throws here; it is skipped.
                try { p.CloseMainWindow(); } catch (InvalidOperationException) { }
            }
            await Task.Delay(5000);
            // A stubborn copy (a blocked dialog, a stuck network step) closes
            // ourselves. The VPN service keeps the disconnect going; the user
            // gets their internet back.
            if (_theme.Id == "vpn")
            {
                // Only the theme with Id vpn force-ends copies still open after the wait; other
                // products leave them running.
                foreach (var p in RunningApp())
                {
                    // Processes that exit first or cannot be ended are skipped without an error.
                    try { p.Kill(); } catch (Exception ex) when (ex is InvalidOperationException || ex is Win32Exception) { }
                }
            }
            CloseAppButton.IsEnabled = true;
        }

        // ----- The end ------------------------------------------------------

        private void Celebrate(bool removed)
        {
            // Cleared first, so a second done page does not stack a new burst on top of the old
            // one.
            Celebration.Children.Clear();
            // A removal uses a muted disc and a dash; an install uses the accent colour and a
            // check mark.
            Brush burst = (Brush)FindResource(removed ? "Ink3" : "AccentInk");
            var disc = new Ellipse { Width = 104, Height = 104, Fill = burst };
            Canvas.SetLeft(disc, 18);
            Canvas.SetTop(disc, 18);
            Celebration.Children.Add(disc);
            Effects.Pop(disc, 60, 0.3, 620);

            // The 12/12 dash pattern plus an offset animated from 12 to 0 draws the stroke in.
            var mark = new System.Windows.Shapes.Path
            {
                Data = Geometry.Parse(removed ? "M 0,0 L 36,0" : "M 0,20 L 14,34 L 42,4"),
                Stroke = (Brush)FindResource("OnAccent"),
                StrokeThickness = 9,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                StrokeLineJoin = PenLineJoin.Round,
                StrokeDashArray = new DoubleCollection { 12, 12 },
            };
            Canvas.SetLeft(mark, removed ? 52 : 48);
            Canvas.SetTop(mark, removed ? 70 : 52);
            Celebration.Children.Add(mark);
            Effects.FromTo(mark, Shape.StrokeDashOffsetProperty, 12, 0, 520, Effects.Out, 360);

            // Confetti is shown only for installs, upgrades and repairs.
            if (removed) return;
            Color[] colors =
            {
                _theme.Accent, Theme.C("#3730A3"), Theme.C("#8A1538"),
                Theme.C("#15803D"), Theme.C("#4ADE80"), Theme.C("#A5B4FC"),
            };
            // A fixed seed makes the confetti look the same on every run.
            var rng = new Random(7);
            const int pieces = 22;
            for (int i = 0; i < pieces; i++)
            {
                // 22 pieces spread evenly, about 16.4 degrees apart, each turned by up to 0.2
                // radians more; reach is 78 to 124 pixels.
                double angle = i * (360.0 / pieces) * Math.PI / 180 + rng.NextDouble() * 0.2;
                double reach = 78 + rng.NextDouble() * 46;
                var piece = new Rectangle
                {
                    Width = 6 + rng.Next(4), Height = 10 + rng.Next(6), RadiusX = 2, RadiusY = 2,
                    Fill = Effects.CreateFrozenBrush(colors[i % colors.Length]),
                };
                // All pieces start together near the disc's middle and fly out from there.
                Canvas.SetLeft(piece, 67);
                Canvas.SetTop(piece, 64);
                Celebration.Children.Add(piece);
                // With motion off the pieces are hidden, so no static confetti is left on screen.
                if (!Effects.Motion) { piece.Opacity = 0; continue; }
                var (_, move, spin) = Effects.GetTransforms(piece);
                int delay = 300 + rng.Next(120);
                Effects.FromTo(move, TranslateTransform.XProperty, 0, Math.Cos(angle) * reach, 900, Effects.Out, delay);
                // The added 18 pixels pulls every piece down, so the burst sags as it spreads.
                Effects.FromTo(move, TranslateTransform.YProperty, 0, Math.Sin(angle) * reach + 18, 900, Effects.Out, delay);
                Effects.FromTo(spin, RotateTransform.AngleProperty, 0, rng.Next(-260, 260), 900, Effects.Out, delay);
                // The fade starts 500 ms after the move and lasts 700 ms, ending after the 900 ms
                // flight is over.
                Effects.FromTo(piece, UIElement.OpacityProperty, 1, 0, 700, Effects.InOut, delay + 500);
            }
        }

        // ----- Buttons -----------------------------------------------------

        private void OnInstall(object sender, RoutedEventArgs e)
        {
            // Install from the welcome page clears any folder typed earlier, so the package
            // default is used.
            if (_job == Job.Install) _chosenFolder = "";
            // Not awaited; RunAsync handles its own errors and pages.
            RunAsync(_job);
        }

        private void OnChooseFolder(object sender, RoutedEventArgs e)
        {
            // The folder page needs its own watch, because its Install button is updated by the
            // same timer.
            StopWatchingRunningApp();
            ShowFolder();
            WatchRunningApp();
        }

        /// <summary>
        /// Rebuilds the welcome page, which also restarts watching.
        /// </summary>
        private void OnBack(object sender, RoutedEventArgs e) => ShowWelcome();

        private void OnUseRecommended(object sender, RoutedEventArgs e)
        {
            // Setting the text fires OnFolderChanged, which validates it and updates
            // _chosenFolder.
            FolderBox.Text = RecommendedFolder;
            FolderBox.CaretIndex = FolderBox.Text.Length;
        }

        private void OnBrowse(object sender, RoutedEventArgs e)
        {
            string chosen = FolderPicker.Pick(new System.Windows.Interop.WindowInteropHelper(this).Handle,
                "Choose where to install " + _theme.Product);
            if (chosen != null)
            {
                // Adds the product folder unless the picked path already ends with it: D:\Tools
                // becomes D:\Tools\FolderName.
                FolderBox.Text = chosen.TrimEnd('\\').EndsWith(_theme.FolderName, StringComparison.OrdinalIgnoreCase)
                    ? chosen
                    : Path.Combine(chosen, _theme.FolderName);
            }
        }

        private void OnFolderChanged(object sender, TextChangedEventArgs e) => UpdateFolderState();

        private void UpdateFolderState()
        {
            // Surrounding spaces are ignored. An empty box shows the hint instead of a problem and
            // leaves no folder chosen.
            string path = FolderBox.Text.Trim();
            FolderHint.Visibility = path.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
            string problem = path.Length == 0 ? "" : FolderProblemFor(path);
            FolderProblem.Text = problem;
            FolderProblem.Visibility = problem.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
            // _chosenFolder holds only a path that passed every check, so CommandLine never gets a
            // rejected one.
            _chosenFolder = path.Length > 0 && problem.Length == 0 ? path : "";
            FolderInstallButton.IsEnabled = _chosenFolder.Length > 0 && RunningApp().Length == 0;
        }

        /// <summary>
        /// Returns an empty string when the path is usable, otherwise the message shown under the
        /// box.
        /// </summary>
        private static string FolderProblemFor(string path)
        {
            try
            {
                // Rejects relative paths, such as Apps\Name, and network paths that start with two
                // backslashes.
                if (!Path.IsPathRooted(path) || path.StartsWith(@"\\", StringComparison.Ordinal))
                    return "Use a full folder on this PC, like C:\\Apps\\Name.";
                string full = Path.GetFullPath(path);
                string root = Path.GetPathRoot(full) ?? "";
                // A rooted path on a missing drive letter, such as Q:\Apps, fails here.
                if (!Directory.Exists(root))
                    return "The drive " + root + " is not on this PC.";
                // C:\ or C: alone is the whole drive and is refused.
                if (full.TrimEnd('\\').Equals(root.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
                    return "Choose a folder, not the whole drive.";
                string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
                // A plain prefix test against the Windows folder, ignoring case.
                if (full.StartsWith(windows, StringComparison.OrdinalIgnoreCase))
                    return "The Windows folder is not a place for apps.";
                return "";
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is PathTooLongException)
            {
                // Illegal characters or an over-long name reach here instead of failing the page.
                return "That is not a valid folder name.";
            }
        }

        private void OnInstallFromFolder(object sender, RoutedEventArgs e)
        {
            // The button is disabled without a valid folder; this guard covers any other way the
            // handler is reached.
            if (_chosenFolder.Length > 0) RunAsync(Job.Install);
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            CancelButton.IsEnabled = false;
            ProgressStep.Text = "Cancelling";
            // Requests cancellation from the running installer. RunAsync still ends through its
            // normal result path.
            _run?.Cancel();
        }

        private void OnRepair(object sender, RoutedEventArgs e) => RunAsync(Job.Repair);

        private void OnRemoveChoice(object sender, RoutedEventArgs e) => ShowRemove();

        /// <summary>
        /// The remove page's confirm button starts the removal job.
        /// </summary>
        private void OnRemove(object sender, RoutedEventArgs e) => RunAsync(Job.Remove);

        private void OnKeep(object sender, RoutedEventArgs e)
        {
            StopWatchingRunningApp();
            // An uninstall request has no other page to go back to, so keeping the app closes
            // setup.
            if (_options.Uninstall) Close();
            else ShowMaintain(canRepair: _payload != null);
        }

        /// <summary>
        /// Repeats the last job, with whatever folder and options are still set.
        /// </summary>
        private void OnRetry(object sender, RoutedEventArgs e) => RunAsync(_job);

        private void OnOpenLog(object sender, RoutedEventArgs e)
        {
            if (_logPath.Length > 0 && File.Exists(_logPath))
            {
                // The path is quoted so that spaces in the temp folder survive as one argument.
                Process.Start(new ProcessStartInfo("notepad.exe", "\"" + _logPath + "\"") { UseShellExecute = true });
            }
        }

        private void OnOpenApp(object sender, RoutedEventArgs e)
        {
            // Closing right after launch lets setup exit while the app starts.
            OpenApp();
            Close();
        }

        private void OpenApp()
        {
            // Prefers the registered location, then the folder chosen on the folder page, then the
            // recommended folder for the current scope.
            string folder = _installed?.Location is { Length: > 0 } loc ? loc
                : _chosenFolder.Length > 0 ? _chosenFolder
                : RecommendedFolder;
            string exe = Path.Combine(folder, _theme.ExeName);
            // A missing executable is silently skipped rather than raising an error.
            if (File.Exists(exe))
            {
                Process.Start(new ProcessStartInfo(exe) { UseShellExecute = true, WorkingDirectory = folder });
            }
        }

        private void OnMinimize(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;

        private void OnClose(object sender, RoutedEventArgs e) => Close();

        protected override void OnClosing(CancelEventArgs e)
        {
            // While a run is busy, closing the window only requests cancellation and the window
            // stays open.
            if (_busy && _run != null)
            {
                e.Cancel = true;
                OnCancel(this, new RoutedEventArgs());
                return;
            }
            base.OnClosing(e);
        }

        // ----- Looks -------------------------------------------------------

        private void ApplyPalette()
        {
            // Read once at startup; a later Windows theme change does not repaint setup.
            _dark = IsDarkMode();
            var t = _theme;
            Res("Panel", t.Panel);
            Res("Accent", t.Accent);
            // Darkens each channel: k = 0.88 turns a channel value of 200 into 176.
            Res("AccentHover", Shade(t.Accent, 0.88));
            Res("AccentShade", Shade(t.Accent, 0.62));
            // In dark mode, text on the accent uses the dark background colour so it contrasts
            // with the bright accent.
            Res("OnAccent", _dark ? Theme.C("#17161F") : Colors.White);
            if (_dark)
            {
                Res("Bg", Theme.C("#17161F"));
                Res("Raised", Theme.C("#201F2A"));
                Res("Ink", Theme.C("#F3F2F8"));
                Res("Ink2", Theme.C("#B9B6C9"));
                Res("Ink3", Theme.C("#7E7B90"));
                Res("Line", Theme.C("#34323F"));
                Res("Soft", t.SoftDark);
                Res("AccentInk", t.AccentOnDark);
                Res("Danger", Theme.C("#C42D5F"));
                Res("DangerShade", Theme.C("#7A1B3B"));
                Res("DangerSoft", Theme.C("#3A1626"));
            }
            else
            {
                Res("Bg", Theme.C("#FBFBFD"));
                Res("Raised", Colors.White);
                Res("Ink", Theme.C("#16141F"));
                Res("Ink2", Theme.C("#5B5870"));
                Res("Ink3", Theme.C("#9A97AB"));
                Res("Line", Theme.C("#E4E2EC"));
                Res("Soft", t.Soft);
                Res("AccentInk", t.Accent);
                Res("Danger", Theme.C("#8A1538"));
                Res("DangerShade", Theme.C("#560D23"));
                Res("DangerSoft", Theme.C("#F6E3EA"));
            }
        }

        private void Res(string key, Color c)
        {
            // Replaces any brush under the same key; page code and Celebrate read these keys with
            // FindResource.
            Resources[key] = Effects.CreateFrozenBrush(c);
        }

        private static Color Shade(Color c, double k)
        {
            // Multiplies each channel and truncates; alpha is dropped, so the result is opaque.
            return Color.FromRgb((byte)(c.R * k), (byte)(c.G * k), (byte)(c.B * k));
        }

        private static bool IsDarkMode()
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize"))
                {
                    // Dark only when the value is an int equal to 0; a missing key or value means
                    // light.
                    return key?.GetValue("AppsUseLightTheme") is int v && v == 0;
                }
            }
            catch (System.Security.SecurityException) { return false; }
        }

        /// <summary>
        /// Sets two native frame attributes: the rounded-corner preference, and a flag that is 1 in
        /// dark mode and 0 otherwise. Their return codes are ignored.
        /// </summary>
        private void FrameStyle()
        {
            var hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            int corners = 2; // Round
            DwmSetWindowAttribute(hwnd, 33, ref corners, 4);
            int dark = _dark ? 1 : 0;
            DwmSetWindowAttribute(hwnd, 20, ref dark, 4);
        }

        private static BitmapSource LoadIcon()
        {
            using (var stream = typeof(MainWindow).Assembly.GetManifestResourceStream("appicon.png"))
            {
                if (stream == null) return null;
                var icon = new BitmapImage();
                icon.BeginInit();
                // Decodes the whole image during EndInit, so the stream can be disposed when the
                // using block ends.
                icon.CacheOption = BitmapCacheOption.OnLoad;
                icon.StreamSource = stream;
                icon.EndInit();
                // Frozen so it can be shared without a tie to the thread that created it.
                icon.Freeze();
                return icon;
            }
        }

        private static string Short(Version v)
        {
            return v.Build > 0 ? string.Format("{0}.{1}.{2}", v.Major, v.Minor, v.Build) : string.Format("{0}.{1}.0", v.Major, v.Minor);
        }

        private static string VersionFromName(string fileName)
        {
            // Uses the first dash-separated part that starts with a digit and contains a dot.
            // x64-2.1.0 gives 2.1.0, and a name with no such part gives an empty string.
            string[] parts = Path.GetFileNameWithoutExtension(fileName).Split('-');
            return parts.FirstOrDefault(p => p.Length > 0 && char.IsDigit(p[0]) && p.IndexOf('.') > 0) ?? "";
        }

        /// <summary>
        /// The kind of work a run performs; it chooses labels, the command line and which installer
        /// call is made.
        /// </summary>
        private enum Job
        {
            Install,
            Upgrade,
            Repair,
            Remove,
        }
    }
}
