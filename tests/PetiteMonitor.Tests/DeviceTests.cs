using System.Collections.Concurrent;
using CyneRex.PetiteMonitor;
using CyneRex.PetiteMonitor.CommonPanels;
using CyneRex.PetiteMonitor.Core;
using CyneRex.PetiteMonitor.Devices.Smart;

namespace PetiteMonitor.Tests;

public class DeviceTests
{
    [Fact]
    public void WatcherConnectsADeviceFileAndDropsItWhenUnplugged()
    {
        using var usb = new UsbFolder();
        using var globals = new GlobalsScope();
        var connected = new BlockingCollection<DeviceConnectedEventArgs>();
        var disconnected = new BlockingCollection<DeviceDisconnectedEventArgs>();
        Globals.DeviceWatcher.DeviceConnected += connected.Add;
        Globals.DeviceWatcher.DeviceDisconnected += disconnected.Add;
        usb.Plug("unknown.dev", "9 0 1 5");
        var path = usb.Plug("smart.dev", "1 0 1 0");

        Globals.DeviceWatcher.Start();

        Assert.True(connected.TryTake(out var args, 5000));
        Assert.IsType<Device>(args.Device);
        Assert.Equal(path, args.DevicePath);
        var profile = args.Device.Profile;
        Assert.Equal((Products.Smart, 0, 1), (profile.Product, profile.SubProduct, profile.Version));
        Assert.NotEqual(0u, profile.SerialNumber);
        Assert.Equal($"1 0 1 {profile.SerialNumber}", File.ReadAllText(path).Trim());
        Assert.Same(args.Device, Globals.Devices[profile]);
        Assert.Same(args.Device.Settings, Globals.Settings[profile]);
        // The unknown product connects nothing.
        Assert.False(connected.TryTake(out _, 1500));

        File.Delete(path);

        Assert.True(disconnected.TryTake(out var gone, 5000));
        Assert.Same(args.Device, gone.Device);
        Assert.True(Wait.Until(() => Globals.Devices.Count == 0));
    }

    [Fact]
    public void WorkerSendsTheComputedColourToTheDevice()
    {
        using var usb = new UsbFolder();
        using var globals = new GlobalsScope("--use-dummy-hwm");
        Globals.DataCollector.Start();
        var connected = new BlockingCollection<PetiteMonitorDevice>();
        Globals.DeviceWatcher.DeviceConnected += e => connected.Add(e.Device);
        var path = usb.Plug("smart.dev", "1 0 1 0");
        Globals.DeviceWatcher.Start();
        Assert.True(connected.TryTake(out var device, 5000));

        // LED2 shows the CPU load (50 with the dummy monitor) on the red gradation.
        var led = (ColorLEDSettings)device.Settings.IndicatorSettings[1];
        led.DataSource = IndicatorDataSource.CPU_Load;
        var property = (AnalogColorLEDProperty)led.Properties[led.ActiveProperty];
        property.GradationType = GradationTypes.Red;
        property.Lightness = 1f;
        // What MainForm does with a new device and a setting change.
        Wait.EnsureMainForm();
        var panel = device.CreateControlPanelPage();
        panel.SettingChanged += (s, e) => Globals.DataCollector.RequiredDataSources = Globals.Devices.GetRequiredDataSources();
        panel.InvokeSettingChanged();

        // LED2 is the middle of the three reversed RGB triples.
        Assert.True(Wait.Until(() => ReadFrame(path + ".out").Skip(3).Take(3).SequenceEqual(new byte[] { 128, 0, 0 })));

        // A passing USB failure, too short for the watcher (stopped here) to see, drops frames
        // only; the worker sends again once the device answers.
        Globals.DeviceWatcher.Dispose();
        File.Move(path, path + ".away");
        Thread.Sleep(500);
        File.Delete(path + ".out");
        File.Move(path + ".away", path);
        Assert.True(Wait.Until(() => ReadFrame(path + ".out").Length > 0));
        panel.Dispose();
    }

    private static byte[] ReadFrame(string path)
    {
        try
        {
            return File.ReadAllText(path).Trim().Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray();
        }
        // Not written yet, or caught empty or halfway through a write.
        catch (Exception e) when (e is IOException or FormatException or ArgumentException)
        {
            return [];
        }
    }
}
