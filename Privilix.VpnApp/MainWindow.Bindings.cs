/*
 * Connects the window's controls to the view model in code instead of markup. BindViewModel pairs
 * each control property with a view model property name, and Bind turns each pair into a Binding
 * whose source is the ViewModel value read at that moment. BindViewModel therefore has to run
 * after ViewModel is assigned. No binding here is two-way, so no control writes back to the view
 * model through these bindings.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;

namespace Privilix.VpnApp
{
    public sealed partial class MainWindow
    {
        // Commands and the differences list are bound once; text, switches and busy rings follow the view model.
        private void BindViewModel()
        {
            Bind(ProblemText, TextBlock.TextProperty, nameof(VpnViewModel.Problem), BindingMode.OneWay);
            Bind(NoteText, TextBlock.TextProperty, nameof(VpnViewModel.Note), BindingMode.OneWay);

            Bind(UninstallButton, ButtonBase.CommandProperty, nameof(VpnViewModel.UninstallCommand), BindingMode.OneTime);
            Bind(RemoveButton, ButtonBase.CommandProperty, nameof(VpnViewModel.RemoveCommand), BindingMode.OneTime);

            Bind(UpdateStatusText, TextBlock.TextProperty, nameof(VpnViewModel.UpdateText), BindingMode.OneWay);
            Bind(CheckNowButton, ButtonBase.CommandProperty, nameof(VpnViewModel.CheckNowCommand), BindingMode.OneTime);
            Bind(InstallUpdateButton, ButtonBase.CommandProperty, nameof(VpnViewModel.InstallUpdateCommand), BindingMode.OneTime);

            // With OneWay, flipping the switch does not set AutoConnect; the binding only shows
            // the view model's value.
            Bind(AutoConnectSwitch, ToggleSwitch.IsOnProperty, nameof(VpnViewModel.AutoConnect), BindingMode.OneWay);

            Bind(RestoreStatusText, TextBlock.TextProperty, nameof(VpnViewModel.RestoreText), BindingMode.OneWay);
            // With OneTime, the list reads Differences once, so giving the property a new
            // collection later does not show up in the list.
            Bind(DifferencesList, ItemsControl.ItemsSourceProperty, nameof(VpnViewModel.Differences), BindingMode.OneTime);
            Bind(SnapshotStatusText, TextBlock.TextProperty, nameof(VpnViewModel.SnapshotText), BindingMode.OneWay);
            Bind(RestoreButton, ButtonBase.CommandProperty, nameof(VpnViewModel.RestoreCommand), BindingMode.OneTime);

            // Both rings follow the same Busy value, so they spin and stop together.
            Bind(RestoreProgress, ProgressRing.IsActiveProperty, nameof(VpnViewModel.Busy), BindingMode.OneWay);
            Bind(BusyProgress, ProgressRing.IsActiveProperty, nameof(VpnViewModel.Busy), BindingMode.OneWay);

            Bind(ServerProblemText, TextBlock.TextProperty, nameof(VpnViewModel.ServerProblem), BindingMode.OneWay);
            Bind(SaveDataStatusText, TextBlock.TextProperty, nameof(VpnViewModel.SaveDataText), BindingMode.OneWay);

            Bind(SaveDataOffButton, ButtonBase.CommandProperty, nameof(VpnViewModel.SaveDataOffCommand), BindingMode.OneTime);
            // These three buttons share SaveDataForCommand, and their bindings are identical.
            Bind(SaveDataForAnHourButton, ButtonBase.CommandProperty, nameof(VpnViewModel.SaveDataForCommand), BindingMode.OneTime);
            Bind(SaveDataForThreeHoursButton, ButtonBase.CommandProperty, nameof(VpnViewModel.SaveDataForCommand), BindingMode.OneTime);
            Bind(SaveDataUntilOffButton, ButtonBase.CommandProperty, nameof(VpnViewModel.SaveDataForCommand), BindingMode.OneTime);

            Bind(BlockThreatsSwitch, ToggleSwitch.IsOnProperty, nameof(VpnViewModel.BlockThreats), BindingMode.OneWay);
            // Both protection switches are enabled or disabled together by ProtectionAvailable,
            // whatever their on state.
            Bind(BlockThreatsSwitch, Control.IsEnabledProperty, nameof(VpnViewModel.ProtectionAvailable), BindingMode.OneWay);
            Bind(BlockAdsSwitch, Control.IsEnabledProperty, nameof(VpnViewModel.ProtectionAvailable), BindingMode.OneWay);
            Bind(BlockAdsSwitch, ToggleSwitch.IsOnProperty, nameof(VpnViewModel.BlockAds), BindingMode.OneWay);
        }

        /// <summary>
        /// Each call builds a new Binding. Calling it again for the same target and property
        /// replaces the earlier binding.
        /// </summary>
        private void Bind(DependencyObject target, DependencyProperty property, string path, BindingMode mode)
        {
            BindingOperations.SetBinding(target, property, new Binding
            {
                Source = ViewModel,
                Path = new PropertyPath(path),
                Mode = mode,
            });
        }
    }
}
