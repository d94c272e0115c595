/*
 * Checks Program.ProcessCommandLineArgs: --TEST turns on the test-related options but leaves
 * ForceFirstRun off, and an unrecognised option makes the whole result null.
 */
using CyneRex.PetiteMonitor;
using CyneRex.PetiteMonitor.Core;

namespace PetiteMonitor.Tests;

public class ProgramTests
{
    [Fact]
    public void TestOptionTurnsOnTestFlagsButNotForceFirstRun()
    {
        var options = Program.ProcessCommandLineArgs(["--TEST"])!;

        Assert.True(options.TestMode);
        Assert.True(options.ShowWindow);
        Assert.True(options.NoElevate);
        Assert.True(options.NoStartupTask);
        Assert.True(options.UseDummyHardwareMonitor);
        Assert.True(options.ExitWhenClosed);
        Assert.False(options.ForceFirstRun);
    }

    [Fact]
    public void UnknownOptionGivesNull()
    {
        Globals.CommandLineOptions = Program.ProcessCommandLineArgs(["--silent"])!;

        Assert.Null(Program.ProcessCommandLineArgs(["--no-startup", "--bogus"]));
    }
}
