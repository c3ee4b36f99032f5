/*
 * Checks three parts of the setup program. MsiRun.Friendly turns an installer's ActionStart line
 * into words for the user, and Msi.Finished decides which result codes count as a finished run.
 * Options.Parse reads the command-line switches.
 */
using Privilix.Setup;

namespace Privilix.Tests.Setup;

public class SetupTests
{
    /// <summary>
    /// WriteNetworkConfig shows its own text with the first letter raised and the trailing dots
    /// cut, and nothing when it has no text. A bare InstallFinalize and an empty line are covered
    /// too.
    /// </summary>
    [Theory]
    [InlineData("Action 12:34:56: InstallFiles. Copying new files", "Copying files")]
    [InlineData("Action 09:00:01: StopServices. Stopping services", "Stopping its service")]
    [InlineData("Action 09:00:01: RemoveExistingProducts. Removing applications", "Replacing the previous version")]
    [InlineData("Action 09:00:01: WriteNetworkConfig. writing the adapter settings...", "Writing the adapter settings")]
    [InlineData("Action 09:00:01: WriteNetworkConfig.", "")]
    [InlineData("InstallFinalize", "Finishing")]
    [InlineData("", "")]
    public void Friendly_NamesTheEnginesActionsInTheUsersTerms(string actionStart, string shown)
        => Assert.Equal(shown, MsiRun.Friendly(actionStart));

    [Fact]
    public void Msi_CountsARestartPendingRunAsFinishedAndNothingElseThatFailed()
    {
        Assert.True(Msi.Finished(Msi.Success));
        Assert.True(Msi.Finished(Msi.RebootRequired));
        Assert.False(Msi.Finished(Msi.UserExit));
        Assert.False(Msi.Finished(Msi.Fatal));
    }

    [Fact]
    public void Options_ReadsTheSwitchesRelaunchFromTempWrites()
    {
        var options = Options.Parse(["/Uninstall", "/fromtemp"]);
        Assert.Equal((true, true, false, false, false), (options.Uninstall, options.FromTemp, options.PerUser, options.Update, options.NoReopen));

        // Switches match with either - or /, whatever their case and surrounding spaces. Unknown
        // or misspelled switches such as "uninstal" are passed over without an error.
        options = Options.Parse(["-update", " /NOREOPEN ", "/peruser", "/unknown", "uninstal"]);
        Assert.Equal((false, false, true, true, true), (options.Uninstall, options.FromTemp, options.PerUser, options.Update, options.NoReopen));
    }
}
