/*
 * Event data and delegates for device connect and disconnect notifications. Each args object
 * carries the device path and instance, fixed at construction. The delegates pass only the args,
 * with no sender.
 */
using System;

namespace CyneRex.PetiteMonitor.Core;

/// <summary>
/// 新しいデバイスが接続されたことを通知するイベントのデータ。
/// </summary>
public class DeviceConnectedEventArgs : EventArgs
{

    public DeviceConnectedEventArgs(string path, PetiteMonitorDevice dev)
    {
        DevicePath = path;
        Device = dev;
    }

    /// <summary>
    /// 新しいデバイスのパス。
    /// </summary>
    public string DevicePath { get; private set; }

    /// <summary>
    /// 新しいデバイスのインスタンス。
    /// </summary>
    public PetiteMonitorDevice Device { get; private set; }
}

/// <summary>
/// デバイスが切断されたことを通知するイベントのデータ。
/// </summary>
public class DeviceDisconnectedEventArgs : EventArgs
{
    /// <param name="path">切断されたデバイスのパス</param>
    /// <param name="dev">切断されたデバイスのインスタンス</param>
    public DeviceDisconnectedEventArgs(string path, PetiteMonitorDevice dev)
    {
        DevicePath = path;
        Device = dev;
    }

    /// <summary>
    /// 切断されたデバイスのパス。
    /// </summary>
    public string DevicePath { get; private set; }

    public PetiteMonitorDevice Device { get; private set; }
}

/// <summary>
/// Unlike EventHandler, there is no sender parameter, so handlers must identify the device from the
/// args alone.
/// </summary>
public delegate void DeviceConnectedEventHandler(DeviceConnectedEventArgs e);

public delegate void DeviceDisconnectedEventHandler(DeviceDisconnectedEventArgs e);
