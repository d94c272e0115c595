/*
 * WinForms tests for the first-setup wizard, the main form's tray preview, the support information
 * window and the device detail dialog. Device tests use a temporary USB folder, globals started
 * with the dummy hardware monitor, and Wait to poll while pumping messages. Dialogs are driven
 * from their Shown handlers because ShowDialog blocks until they close.
 */
using System.Collections.Concurrent;
using System.Reflection;
using CyneRex.PetiteMonitor;
using CyneRex.PetiteMonitor.Core;
using CyneRex.PetiteMonitor.Devices.Smart;
using CyneRex.PetiteMonitor.FirstSetup;
using CyneRex.PetiteMonitor.Properties;

namespace PetiteMonitor.Tests;

public class WindowsTests
{
    /// <summary>
    /// Searches all nested controls by name. Single throws if no control or more than one control
    /// matches.
    /// </summary>
    private static void Click(Form page, string button) => ((Button)page.Controls.Find(button, true).Single()).PerformClick();

    private static void Check(Form page, string radioButton) => ((RadioButton)page.Controls.Find(radioButton, true).Single()).Checked = true;

    [Fact]
    public void FirstSetupWizardStoresTheChoicesOnOK()
    {
        // Both values start false, so the later true assertions show that the wizard wrote them.
        Settings.Default.AdminMode = false;
        Settings.Default.AutoStart = false;
        using var wizard = new FormFirstSetup();
        // Wizard pages are forms hosted inside panel1 and are found by their type.
        T Page<T>() where T : Form => wizard.Controls.Find("panel1", true).Single().Controls.OfType<T>().Single();
        // Clicks through the pages as a user would, once the dialog is up.
        wizard.Shown += (s, e) =>
        {
            Check(Page<FormConfirmAdminMode>(), "radioButtonAdminMode");
            Click(Page<FormConfirmAdminMode>(), "buttonNext");
            // Going back from the auto-start page must show the admin page again, as checked next.
            Click(Page<FormConfirmAutoStart>(), "buttonBack");
            Assert.True(Page<FormConfirmAdminMode>().Visible);
            Click(Page<FormConfirmAdminMode>(), "buttonNext");
            Check(Page<FormConfirmAutoStart>(), "radioButtonAutoStart");
            Click(Page<FormConfirmAutoStart>(), "buttonNext");
            Click(Page<FormConfirmLast>(), "buttonBack");
            Click(Page<FormConfirmAutoStart>(), "buttonNext");
            Click(Page<FormConfirmLast>(), "buttonOK");
            // A page that ignored its clicks would leave the dialog open.
            if (wizard.DialogResult != DialogResult.OK)
                wizard.Close();
        };

        // ShowDialog returns only after the Shown handler has clicked OK or closed the dialog.
        Assert.Equal(DialogResult.OK, wizard.ShowDialog());
        Assert.True(Settings.Default.AdminMode);
        Assert.True(Settings.Default.AutoStart);
    }

    [Fact]
    public void FirstSetupWizardClosedBeforeOKIsCancelled()
    {
        using var wizard = new FormFirstSetup();
        // Closing a modal dialog without choosing a result gives Cancel.
        wizard.Shown += (s, e) => wizard.Close();

        Assert.Equal(DialogResult.Cancel, wizard.ShowDialog());
    }

    [Fact]
    public void WindowOpenedFromTheTrayPreviewsTheDeviceUntilItGoesBackToTheTray()
    {
        using var usb = new UsbFolder();
        using var globals = new GlobalsScope("--use-dummy-hwm");
        // IsPreviewMode is non-public, so it is read through reflection.
        var previewing = typeof(PetiteMonitorDevice).GetProperty("IsPreviewMode", BindingFlags.NonPublic | BindingFlags.Instance)!;
        bool Previewing() => Globals.Devices.Values.Any(d => (bool)previewing.GetValue(d)!);
        usb.Plug("smart.dev", "1 0 1 0");
        // The shared MainForm can be set only once per process, so it is created on first use.
        Wait.EnsureMainForm();
        // Made on this thread, which the shared form may not be; started as the program starts
        // without --show-window: hidden in the tray.
        using var form = new MainForm();
        form.Show();
        // Waits until the device in the USB folder is detected.
        Assert.True(Wait.Until(() => Globals.Devices.Count == 1));
        // While the window is hidden in the tray, no device previews.
        Assert.False(Previewing());

        // What a second copy asks for.
        AppPipeServer.SendCommand(AppCommand.RestoreFromTray);
        // The restore command shows the window, and the device switches to preview.
        Assert.True(Wait.Until(Previewing));

        form.Close();
        // Closing sends the window back to the tray, hidden rather than gone, and preview must
        // stop.
        Assert.True(Wait.Until(() => !form.Visible && !Previewing()));
    }

    [Fact]
    public void SupportInformationHoldsSensorsReadingsAndDevices()
    {
        using var usb = new UsbFolder();
        using var globals = new GlobalsScope("--use-dummy-hwm");
        // The collector is started so that readings are available for the support text.
        Globals.DataCollector.Start();
        // The event may be raised on another thread, so a thread-safe collection carries the
        // device to the test.
        var connected = new BlockingCollection<PetiteMonitorDevice>();
        Globals.DeviceWatcher.DeviceConnected += e => connected.Add(e.Device);
        usb.Plug("smart.dev", "1 0 1 0");
        Globals.DeviceWatcher.Start();
        // Waits up to five seconds for the connection.
        Assert.True(connected.TryTake(out var device, 5000));

        using var form = new FormSupportInfo();
        form.Show();
        var text = form.Controls.Find("textBoxInfo", true).Single();
        // The text fills in asynchronously, so the test waits for the hardware monitor section
        // before checking the rest.
        Assert.True(Wait.Until(() => text.Text.Contains("[HWMSensor]")));

        foreach (var sensor in new[] { "[ConstSensor]", "[HWMSensor]", "[IMESensor]" })
            Assert.Contains(sensor, text.Text);
        // With the dummy hardware monitor, the CPU load reading is expected to be 50.
        Assert.Contains("CPU負荷 (CPU_Load): 50", text.Text);
        Assert.Contains($"{device.DeviceNickname}: プチモニ ({device.Profile})", text.Text);
    }

    [Fact]
    public void DeviceDetailDialogIsTheSmartOneTitledWithTheNickname()
    {
        // Only the options are set, without starting all globals, just like the Device tests in
        // SettingsTests.
        Globals.CommandLineOptions = Program.ProcessCommandLineArgs(["--silent"])!;
        using var device = new Device(new DeviceProfile { Product = Products.Smart, Version = 1, SerialNumber = 4 });

        using var dialog = device.CreateDeviceDetailDialog();
        dialog.Show();

        Assert.IsType<FormDetail>(dialog);
        // The title is the nickname followed by a fixed suffix.
        Assert.Equal(device.DeviceNickname + "の詳細設定", dialog.Text);
    }
}
