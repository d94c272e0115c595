using CyneRex.PetiteMonitor;
using CyneRex.PetiteMonitor.Core;

namespace PetiteMonitor.Tests;

/// <summary>
/// Starts the static globals the way Program.Main does, with the given options (always silent),
/// and disposes them again.
/// </summary>
internal sealed class GlobalsScope : IDisposable
{
    public GlobalsScope(params string[] args)
    {
        Globals.CommandLineOptions = Program.ProcessCommandLineArgs(["--silent", .. args])!;
        Globals.Settings.Clear();
        Globals.InitializeAll();
    }

    public void Dispose()
    {
        Globals.DisposeAll();
        Globals.Settings.Clear();
    }
}

/// <summary>
/// A fresh folder of simulated USB devices (PETITEMONITOR_USB_DIR).
/// </summary>
internal sealed class UsbFolder : IDisposable
{
    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "pm-usb-" + Guid.NewGuid().ToString("N"));

    public UsbFolder()
    {
        Directory.CreateDirectory(Folder);
        Environment.SetEnvironmentVariable("PETITEMONITOR_USB_DIR", Folder);
    }

    public string Plug(string name, string config)
    {
        var path = Path.Combine(Folder, name);
        File.WriteAllText(path, config);
        return path;
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("PETITEMONITOR_USB_DIR", null);
        Directory.Delete(Folder, true);
    }
}

internal static class Wait
{
    private static MainForm? mainForm;

    /// <summary>
    /// Control panels read Globals.MainForm, which can be set once per process.
    /// </summary>
    public static void EnsureMainForm()
    {
        if (mainForm is null)
        {
            mainForm = new MainForm();
            Globals.MainForm = mainForm;
        }
    }

    /// <summary>
    /// Polls the condition for up to the timeout, pumping the message queue in between.
    /// </summary>
    public static bool Until(Func<bool> condition, int timeoutMs = 5000)
    {
        var end = DateTime.Now.AddMilliseconds(timeoutMs);
        while (!condition())
        {
            if (DateTime.Now > end)
                return false;
            Application.DoEvents();
            Thread.Sleep(50);
        }
        return true;
    }
}
