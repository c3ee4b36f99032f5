using System;
using System.Linq;
using Privilix.VpnApp.Services;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;

namespace Privilix.VpnApp;

public partial class App : Application
{
    public static VpnViewModel ViewModel { get; private set; } = default!;
    public static EnrollViewModel Enroll { get; private set; } = default!;
    public static MainWindow? Window { get; private set; }

    /// Bring the window forward, restoring it first if it is minimized.
    public static void BringToFront() => Window?.DispatcherQueue.TryEnqueue(() =>
    {
        // Only an overlapped window can be minimized; a restore is needed before Activate brings
        // it forward.
        if (Window!.AppWindow.Presenter is Microsoft.UI.Windowing.OverlappedPresenter p && p.State == Microsoft.UI.Windowing.OverlappedPresenterState.Minimized)
        {
            p.Restore();
        }
        Window!.Activate();
    });

    public App()
    {
        InitializeComponent();
        // Never let an exception tear the whole app down, and never let one hide silently
        // either: it's reported. On screen it also shows as a line.
        UnhandledException += (_, e) =>
        {
            // Marking it handled keeps the app running; the crash still goes to the reporter on
            // the next line.
            e.Handled = true;
            ErrorReporter.Report(e.Exception, "On screen");
            // An exception can arrive before OnLaunched has created the view model, so the
            // on-screen line is skipped then.
            if (ViewModel is not null)
            {
                ViewModel.Problem = "Something went wrong: " + e.Exception.Message;
            }
        };
        AppDomain.CurrentDomain.UnhandledException += (_, e) =>
        {
            if (e.ExceptionObject is Exception ex)
            {
                // Non-UI thread exceptions can't be handled here, so they're reported as fatal.
                ErrorReporter.Report(ex, "In the background", fatal: true);
            }
        };
        System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (_, e) =>
        {
            ErrorReporter.Report(e.Exception, "In the background");
            // Marking it observed stops an unobserved task exception from escalating once it has
            // been reported.
            e.SetObserved();
        };
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        // Both view models must exist before MainWindow is built, and Enroll depends on ViewModel.
        ViewModel = new VpnViewModel(DispatcherQueue.GetForCurrentThread());
        Enroll = new EnrollViewModel(ViewModel, DispatcherQueue.GetForCurrentThread());
        // The flag is matched case-insensitively and may appear anywhere among the arguments.
        if (Environment.GetCommandLineArgs().Any(a => string.Equals(a, "--restore", StringComparison.OrdinalIgnoreCase)))
        {
            // Started with --restore: come back up in Health.
            ViewModel.Section = "health";
        }
        Window = new MainWindow();
        Window.Activate();
    }
}
