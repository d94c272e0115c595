/*
 * Polls once a second on a background thread for USB devices with a fixed interface GUID, connects
 * to each newly seen device path, and drops paths that have vanished. Start launches WatcherMain,
 * and only that method reads or writes the per-path status map. Each successful connection is
 * registered by profile in Globals.Devices and Globals.Settings, then announced through
 * DeviceConnected. When a device goes away, DeviceDisconnected is raised before the device is
 * removed and disposed. Dispose cancels the token, interrupts the thread and waits for it to exit,
 * and both events are raised on the watcher thread.
 */
using MadWizard.WinUSBNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyneRex.PetiteMonitor.Core;

public class DeviceWatcher : IDisposable
{
    private readonly Guid DeviceGUID = Guid.Parse("{79c2a30d-6b18-42ee-aa56-dc7ad1b042e9}");
    private Thread? threadWatcher;
    /// <summary>
    /// Keyed by device path. A path whose connect failed stays here with Error status, so it is not
    /// retried until it drops out of an enumeration and then appears again.
    /// </summary>
    private Dictionary<string, DeviceStatus> DeviceConnections = new Dictionary<string, DeviceStatus>();
    private bool disposed = false;

    private enum DeviceStatus 
    { 
        NotConnected, 
        Connected, 
        Error 
    }

    public DeviceWatcher()
    {
    }

    public void Start()
    {
        // A second Start throws for as long as threadWatcher is set, and only Dispose clears it.
        if (threadWatcher != null)
        {
            throw new InvalidOperationException("DeviceWatcher is already started");
        }
        threadWatcher = new Thread(WatcherMain);
        threadWatcher.Start();
    }

    public event DeviceConnectedEventHandler? DeviceConnected;
    public event DeviceDisconnectedEventHandler? DeviceDisconnected;

    private CancellationTokenSource ctsWatcher = new CancellationTokenSource();

    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                if (this.threadWatcher != null && this.threadWatcher.IsAlive)
                {
                    // Cancelling first ends the pending Task.Delay, and Interrupt covers a thread
                    // blocked anywhere else. The loop below then checks every 50 ms until
                    // WatcherMain returns.
                    ctsWatcher.Cancel();
                    this.threadWatcher.Interrupt();
                    while (this.threadWatcher.IsAlive)
                    {
                        Thread.Sleep(50);
                    }
                    this.threadWatcher = null;
                }
                ctsWatcher.Dispose();
            }
            this.disposed = true;
        }
    }
    
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void WatcherMain()
    {
        var cancellationToken = ctsWatcher.Token;
        while (true)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                USBDeviceInfo[] deviceInfoList = USBDevice.GetDevices(DeviceGUID);
                // The keys are copied into a list before this scan because the removal loop below
                // deletes entries from DeviceConnections while it walks them.
                var keyList = DeviceConnections.Keys.ToList();
                List<string> devicePathList = new List<string>();

                foreach (var detectedDevice in deviceInfoList)
                {
                    string devicePath = detectedDevice.DevicePath;
                    devicePathList.Add(devicePath);
                    if (!DeviceConnections.ContainsKey(devicePath))
                    {
                        // Marks the path as seen before connecting, so an entry exists even if
                        // Connect throws.
                        DeviceConnections[devicePath] = DeviceStatus.NotConnected;
                        try
                        {
                            var device = PetiteMonitorDevice.Connect(devicePath);
                            DeviceConnections[devicePath] = DeviceStatus.Connected;

                            Globals.Devices[device.Profile] = device;
                            Globals.Settings[device.Profile] = device.Settings;

                            DeviceConnectedEventArgs args = new DeviceConnectedEventArgs(devicePath, device);
                            DeviceConnected?.Invoke(args);
                        }
                        catch
                        {
                            DeviceConnections[devicePath] = DeviceStatus.Error;
                        }
                    }
                }
                foreach (var disconnectedDevicePath in keyList)
                {
                    if (!devicePathList.Contains(disconnectedDevicePath))
                    {
                        var device = Globals.Devices.FindDevice(disconnectedDevicePath);
                        if (device != null)
                        {
                            // Handlers run before Remove and Dispose, so they still receive a
                            // usable device.
                            DeviceDisconnectedEventArgs args = new DeviceDisconnectedEventArgs(disconnectedDevicePath, device);
                            DeviceDisconnected?.Invoke(args);

                            Globals.Devices.Remove(device.Profile);
                            device.Dispose();
                        }
                        
                        DeviceConnections.Remove(disconnectedDevicePath);
                    }
                }

            }
            catch (TaskCanceledException)
            {
                break;
            }
            catch (ThreadInterruptedException)
            {
                break;
            }
            catch (OperationCanceledException)
            {
                break;
            }
            try
            {
                // Sets the one-second poll interval. Cancellation makes Wait throw, and the bare
                // catch then ends the loop.
                Task.Delay(1000, cancellationToken).Wait();
            }
            catch
            {
                break;
            }
        }
    }

}
