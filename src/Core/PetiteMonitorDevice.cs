using MadWizard.WinUSBNet;
using CyneRex.PetiteMonitor.CommonPanels;
using CyneRex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace CyneRex.PetiteMonitor.Core
{

    public abstract class PetiteMonitorDevice : IDisposable
    {
        public abstract Type ControlPanelClass { get; }
        public abstract Type SettingClass { get; }
        public abstract Type DeviceDetailDialogClass { get; }
        protected readonly object lockSettings = new();

        protected abstract void UpdateSettings();

        public abstract IndicatorAppearance[] Indicators { get; }

        /// <summary>
        /// Empty until the first control panel setting change fills it.
        /// </summary>
        public List<IndicatorDataSource> RequiredDataSources { get; private set; } = new List<IndicatorDataSource>();

        public DeviceSetting Settings { get; private set; } = new DeviceSetting();
        public DeviceSetting SettingsSnapshot { get; private set; } = new DeviceSetting();
        public virtual Type[] IndicatorDataObjectTypes => Array.Empty<Type>();

        protected CancellationTokenSource ctsWorker = new CancellationTokenSource();

        protected Thread threadWorker;

        // Create instance from device information
        protected PetiteMonitorDevice(DeviceProfile profile)
        {

            // Load settings from the global settings dictionary
            if (profile != null)
            {
                Profile = profile;    // set Profile first for the SettingClass property
                // Stored settings are reused only if they exist for this profile, pass the derived
                // structure check and test mode is off. Otherwise defaults are built.
                if (Globals.Settings.TryGetValue(Profile,out DeviceSetting? setting) && CheckSettingsStructure(setting) && !Globals.CommandLineOptions.TestMode)
                {
                    Settings = setting;
                }
                else
                {
                    IsNewDevice = true;     // if no existing settings, create new settings
                    Settings = CreateDefaultSetting();
                    // Must follow CreateDefaultSetting, because it overwrites the nickname in the
                    // fresh Settings object.
                    AssignDeviceNickname();
                }
            }
            else
            {
                // rare case but used by developer for testing.  Test mode uses the new device folder
                Profile = new();
                Settings = CreateDefaultSetting();
            }
            // if the settings are not of the correct type, throw an exception
            if (Settings.GetType() != SettingClass)
            {
                // Derived classes must produce exactly SettingClass, not a subclass, from both
                // stored and default settings.
                throw new InvalidOperationException($"Invalid setting class at loading settings for {Profile}");
            }
            // The worker and GetIndicatorProperty read only SettingsSnapshot, so it must exist
            // before the thread is created.
            UpdateSettingSnapshot();

            // Created but not started; Connect starts it once the USB handles are attached.
            threadWorker = new Thread(DeviceWorker);

        }

        // Connect
        public static PetiteMonitorDevice? Connect(string path)
        {

            USBDevice? dev = null;
            try
            {
                // connect device
                dev = new USBDevice(path);

                if (dev == null)
                {
                    // throw new exceptsion if the device is not found
                    throw new InvalidOperationException("PetiteMonitorDevice: USB Device not found");
                }

                // get communication interface
                USBInterface? iface = dev.Interfaces.Find(USBBaseClass.VendorSpecific);

                if (iface == null)
                {
                    // throw new io exception if interface is not found
                    throw new InvalidOperationException("PetiteMonitorDevice: Interface not found");
                }

                // apply timeout
                iface.InPipe.Policy.PipeTransferTimeout = 100;
                // In milliseconds. A device that does not answer makes Read/Write fail instead of
                // blocking forever.
                iface.OutPipe.Policy.PipeTransferTimeout = 100;

                // get device information
                SendCommand(iface, Command.GET_CONFIG, Array.Empty<byte>());
                var (resp, ret) = ReadResponse(iface);
                if (resp != Response.SUCCESS)
                {
                    throw new InvalidOperationException("PetiteMonitorDevice: Failed to get configuration");
                }

                // get device information
                DeviceProfile profile = new(ret);

                // create device instance
                if(SysConsts.ProductDescriptions[profile.Product]?.DeviceClass.GetConstructor(new Type[] { typeof(DeviceProfile) })?.Invoke(new object[] { profile }) is PetiteMonitorDevice device)
                {
                    // These must be set before WriteSerialNumber and before the worker starts,
                    // because the instance SendCommand/ReadResponse throw while USB_iface is null.
                    device.USB_dev = dev;
                    device.USB_iface = iface;
                    device.USB_path = path;

                    // generate serial number if it was default value
                    if(profile.SerialNumber == 0)
                    {
                        uint serial;
                        do
                        {
                            // The low 32 bits of (seconds since 2000 XOR current ticks); for
                            // example, a result of 0x1_2345_6789 is masked to 0x2345_6789. Zero is
                            // retried because a serial of 0 means none is assigned.
                            serial = (uint)(((long)(DateTime.Now - new DateTime(2000, 1, 1)).TotalSeconds ^ DateTime.Now.Ticks) & 0xffffffff);
                        } while (serial == 0);
                        // The device must confirm the write before Profile is updated. If the
                        // write throws, the catch below disposes the USB device and no instance is
                        // returned.
                        device.WriteSerialNumber(serial);
                        device.Profile.SerialNumber = serial;
                    }
                    // The worker starts only here, after the USB fields are set, so
                    // DeviceWorkerLoop never runs without an interface.
                    device.threadWorker.Start();
                    return device;

                }
                else
                {
                    throw new InvalidOperationException("PetiteMonitorDevice: Invalid device class");
                }
            }
            catch
            {
                // Any failure after opening releases the USB handle, and the bare rethrow keeps
                // the original stack.
                dev?.Dispose();
                throw;
            }
        }


        // dispose managed resources

        private bool disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // dispose managed resources
                    if (threadWorker.IsAlive)
                    {
                        // Cancel threadWorker
                        ctsWorker.Cancel();
                        // Interrupt wakes the worker from Thread.Sleep, so it exits through
                        // ThreadInterruptedException without waiting out the 100 ms sleep.
                        threadWorker.Interrupt();

                        // wait for the thread stop
                        while (threadWorker.IsAlive)
                        {
                            // Polls until the worker has left its loop, so the USB device below is
                            // not disposed while a loop pass may still use it.
                            Thread.Sleep(50);
                        }

                        ctsWorker.Dispose();
                    }
                    if(USB_dev != null)
                    {
                        // dispose USB device
                        USB_dev.Dispose();
                        // Nulling the handles makes later SendCommand/ReadResponse calls throw
                        // InvalidOperationException.
                        USB_dev = null;
                        USB_iface = null;
                    }
                }
                // Set even when disposing is false, so a second Dispose call does nothing.
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        // check the structure of the settings - check members in derived types
        public virtual bool CheckSettingsStructure(DeviceSetting setting)
        {
            // check the type of settings
            return true;
        }

        // Build the control panel GUI
        public DeviceControlPanel CreateControlPanelPage()
        {
            // ControlPanelClass needs a public parameterless constructor and must derive from
            // DeviceControlPanel.
            if (ControlPanelClass.GetConstructor(Type.EmptyTypes)?.Invoke(null) is DeviceControlPanel p)
            {
                ControlPanel = p;
                ControlPanel.Initialize(this);
                // Subscribed after Initialize, so a SettingChanged raised during Initialize would
                // not reach this handler.
                ControlPanel.SettingChanged += ControlPanel_SettingChanged;
                return ControlPanel;
            }
            throw new InvalidOperationException("Failed to create ControlPanel");
        }


        public FormDeviceDetail CreateDeviceDetailDialog()
        {
            if (DeviceDetailDialogClass != null)
            {
                // DeviceDetailDialogClass needs a public parameterless constructor and must derive
                // from FormDeviceDetail.
                if (DeviceDetailDialogClass.GetConstructor(Type.EmptyTypes)?.Invoke(null) is FormDeviceDetail p)
                {
                    p.Device = this;
                    return p;
                }
                throw new InvalidOperationException("Failed to create FormDeviceDetail");
            }
            else
            {
                throw new InvalidOperationException("No device detail form defined.");
            }
        }

        public bool SettingLoaded { get; private set; } = false;

        // get snap shot of settings object
        public void UpdateSettingSnapshot()
        {
            lock (lockSettings)
            {
                SettingsSnapshot = CloneSettings();
            }
        }

        // event handler for setting changed in the control panel
        private void ControlPanel_SettingChanged(object? sender, EventArgs e)
        {
            // copy settings to the SettingsSnapshot object for use in
            // the device worker thread.
            if (ControlPanel == null)
            {
                throw new InvalidOperationException("ControlPanel is not set.");
            }
            UpdateSettingSnapshot();

            // update the list of data sources required by the indicators.
            // required data source can be changed after button clicked.
            int num = NumIndicators;
            // Duplicates are removed while first-seen order is kept; for example, sources A, B, A
            // give [A, B].
            List<IndicatorDataSource> required = new();
            for (int i = 0; i < num; i++)
            {
                var ind = GetIndicatorProperty(i);
                if (!required.Contains(ind.source))
                {
                    required.Add(ind.source);
                }
            }
            // Replaced rather than cleared and refilled, so a reader holding the previous list
            // never sees it change.
            RequiredDataSources = required;

            // set the flag that the setting is loaded
            SettingLoaded = true;

            UpdateSettings();
        }


        // PetiteMonitor device interface
        public string USB_path { get; private set; }
        protected USBDevice? USB_dev { get; private set; } = null;
        protected USBInterface? USB_iface { get; private set; } = null;
        public DeviceProfile Profile { get; private set; }
        public bool IsNewDevice { get; private set; } = false;    // true if the device is new to the system

        // private fields
        private static byte[] packet_SendCommand = new byte[64];
        /// <summary>
        /// Static, so commands from every device instance are serialized through one shared 64-byte
        /// buffer.
        /// </summary>
        private static object lock_SendCommand = new();

        // send commnad to Petite Monitor
        protected static void SendCommand(USBInterface iface, Command cmd, byte[] param)
        {
            lock(lock_SendCommand)
            {
                packet_SendCommand[0] = (byte)cmd;
                // Byte 0 is the command. Parameters longer than 63 bytes are cut off silently.
                Array.Copy(param, 0, packet_SendCommand, 1, Math.Min(param.Length,packet_SendCommand.Length-1));
                iface.OutPipe.Write(packet_SendCommand);
            }
            
        }
        // The instance method version of SendCommand
        protected void SendCommand(Command cmd, byte[] param)
        {
            if (USB_iface == null)
            {
                throw new InvalidOperationException("USB Interface is not initialized.");
            }
            SendCommand(USB_iface, cmd, param);
        }


        // the command response type
        protected enum Response : byte
        {
            SUCCESS = 0x01,
            FAILURE = 0x00
        }
        // read response from Petite Monitor
        protected static (Response, byte[]) ReadResponse(USBInterface iface)
        {
            byte[] buf = new byte[64];
            iface.InPipe.Read(buf);
            // Byte 0 is the status and the remaining 63 bytes are the payload. Status values other
            // than 0x01 and 0x00 are cast through unchanged.
            return ((Response)buf[0], buf.Skip(1).ToArray());
        }
        // The instance method version of ReadResponse
        protected (Response, byte[]) ReadResponse()
        {
            if (USB_iface == null)
            {
                throw new InvalidOperationException("USB Interface is not initialized.");
            }
            return ReadResponse(USB_iface);
        }

        protected enum Command : byte
        {
            NOP = 0x00,
            OUTPUT = 0x01,
            DIRECTOUT = 0x02,
            FADEOUT = 0x03,
            GETOPERATION = 0x10,
            GET_PARAM = 0xF0,
            SET_PARAM = 0xF1,
            READ_NVSTORAGE = 0xF2,
            WRITE_NVSTORAGE = 0xF3,
            CMD_WRITE_SERIAL = 0xFE,
            GET_CONFIG = 0xFF,
        }
        // instance methods for device IO

        // send output data to Petite Monitor
        protected void SendOutput(byte[] output)
        {
            this.SendCommand(Command.OUTPUT, output);
        }

        // set output stream in the output buffer
        protected void SetOutputStream(int IndicatorIndex, byte[] data, byte[] output)
        {
            // data must be exactly the byte count that the product description gives for this
            // indicator.
            if (SysConsts.ProductDescriptions[Product].OutputByteStream[IndicatorIndex] != data.Length)
            {
                throw new ArgumentException("Invalid data length");
            }
            // The offset is the sum of the lengths of the earlier indicators; for example, stream
            // sizes {3,3,1} and index 2 give offset 6.
            var offset = SysConsts.ProductDescriptions[Product].OutputByteStream.Take(IndicatorIndex).Sum();
            Array.Copy(data, 0, output, offset, data.Length);
        }

        // Create an output buffer
        private int size_CreatedOutputBuffer = 0;
        protected byte[] CreateOutputBuffer()
        {
            // 0 marks "not computed yet". A product whose stream sizes sum to 0 is recomputed on
            // every call.
            if (size_CreatedOutputBuffer == 0)
            {
                size_CreatedOutputBuffer = SysConsts.ProductDescriptions[Product].OutputByteStream.Sum();
            }
            return new byte[size_CreatedOutputBuffer];
        }

        // indexes for device parameters

        protected enum DeviceParamIndex : byte
        {
            FADESPEED = 0x00,
        }

        // set device parameter
        protected void SetDeviceParam(DeviceParamIndex param, byte value)
        {
            this.SendCommand(Command.SET_PARAM, new byte[] { (byte)param, value });
            if (this.ReadResponse().Item1 != Response.SUCCESS)
            {
                throw new InvalidOperationException("Failed to set device parameter");
            }
        }
        protected void SetDeviceParam(DeviceParamIndex param, byte[] values)
        {
            this.SendCommand(Command.SET_PARAM, new byte[] { (byte)param }.Concat(values).ToArray());
            if (this.ReadResponse().Item1 != Response.SUCCESS)
            {
                throw new InvalidOperationException("Failed to set device parameter");
            }
        }

        // get device parameter
        protected byte GetDeviceParam(DeviceParamIndex param)
        {
            this.SendCommand(Command.GET_PARAM, new byte[] { (byte)param });
            var (resp, ret) = this.ReadResponse();
            // The device echoes the parameter index in ret[0], and the value follows in ret[1].
            if (resp != Response.SUCCESS || ret[0] != (byte)param)
            {
                throw new InvalidOperationException("Failed to get device parameter");
            }
            return ret[1];
        }
        // get device parameter array
        protected byte[] GetDeviceParams(DeviceParamIndex param)
        {
            this.SendCommand(Command.GET_PARAM, new byte[] { (byte)param });
            var (resp, ret) = this.ReadResponse();
            if (resp != Response.SUCCESS || ret[0] != (byte)param)
            {
                throw new InvalidOperationException("Failed to get device parameter");
            }
            // Returns all 62 bytes after the echoed index; the caller decides how many are
            // meaningful.
            return ret.Skip(1).ToArray();
        }

        // device profile settings

        public DeviceProfile ReadDeviceProfile()
        {
            this.SendCommand(Command.GET_CONFIG, Array.Empty<byte>());
            var (resp, ret) = this.ReadResponse();
            if (resp != Response.SUCCESS)
            {
                throw new InvalidOperationException("Failed to get device profile");
            }
            return new DeviceProfile(ret);
        }

        public void WriteSerialNumber(uint serial)
        {
            byte[] bytes = new byte[4];
            // The serial is sent little-endian; for example, 0x12345678 goes out as 78 56 34 12.
            bytes[0] = (byte)(serial & 0xff);
            bytes[1] = (byte)((serial >> 8) & 0xff);
            bytes[2] = (byte)((serial >> 16) & 0xff);
            bytes[3] = (byte)((serial >> 24) & 0xff);
            this.SendCommand(Command.CMD_WRITE_SERIAL, bytes);
            var (resp, ret) = this.ReadResponse();
            if (resp != Response.SUCCESS)
            {
                throw new InvalidOperationException("Failed to write serial number");
            }
            // The device must echo the four serial bytes back in the same order.
            if(ret[0] != bytes[0] || ret[1] != bytes[1] || ret[2] != bytes[2] || ret[3] != bytes[3])
            {
                throw new InvalidOperationException("Failed to write serial number, verification failed");
            }
        }

        // Helper properties

        public DeviceControlPanel? ControlPanel { get; private set; }
        public Products Product => Profile.Product;
        public string ProductName => GetProductName(Profile);
        public string DeviceNickname => Settings.DeviceNickname;

        public int NumIndicators => SysConsts.ProductDescriptions[Product].NumIndicators;

        protected bool IsPreviewMode { get; private set; } = false;
        public virtual void EnterPreviewMode() => IsPreviewMode = true;
        public virtual void LeavePreviewMode() => IsPreviewMode = false;

        // get product name string depending on the produdct name.
        public static string GetProductName(Products product, int subproduct)
        {
            // A subproduct-specific name takes precedence; otherwise the product's generic name is
            // used.
            if (SysConsts.SubproductNames.TryGetValue(product, out Dictionary<int, string>? subproductNames) && subproductNames.TryGetValue(subproduct, out string? name))
            {
                return name;
            }
            else
            {
                return SysConsts.ProductDescriptions[product].Name;
            }
        }
        public static string GetProductName(DeviceProfile profile)
        {
            return GetProductName(profile.Product, profile.SubProduct);
        }


        // Assign device nickname
        private void AssignDeviceNickname()
        {
            // try to inherit existing setting with the same profile
            var MyKey = Profile;
            // Settings can exist for this profile even here, when they failed the structure check
            // or test mode is on. The old nickname is then kept.
            if(Globals.Settings.TryGetValue(MyKey, out DeviceSetting? currsetting))
            {
                Settings.DeviceNickname = currsetting.DeviceNickname;
            }
            else
            {
                // this device have new profile
                if (Globals.Settings.Any(setting => setting.Key != MyKey && setting.Value.DeviceNickname == Settings.DeviceNickname))
                {   // if have duplicated product name in the existing settings, generate number suffixed name and register the nickname to the settings
                    // Numbering starts at 2. For example, if the base name and the name with
                    // suffix 2 are both taken by other profiles, suffix 3 is used.
                    int n = 2;
                    while (true)
                    {
                        string newname = GenerateNickname(n);
                        if (!Globals.Settings.Any(setting => setting.Key != MyKey && setting.Value.DeviceNickname == newname))
                        {
                            Settings.DeviceNickname = newname;
                            break;
                        }
                        n++;
                    }
                    // Suffix 2 means no numbered duplicate existed yet. The first device of the
                    // same product still named plainly after the product is renamed with suffix 1.
                    if(n == 2)
                    {
                        // if the name was changed to Foo (2), check if there is an existing "Foo" and change that name to "Foo (1)"
                        foreach(var prof in Globals.Settings.Keys)
                        {
                            if (prof.Product == Profile.Product && Globals.Settings[prof].DeviceNickname == ProductName)
                            {
                                Globals.Settings[prof].DeviceNickname = GenerateNickname(1);
                                break;
                            }
                        }
                    }
                }
            }
        }
        // generate nickname with a number
        private string GenerateNickname(int? n)
        {
            return GenerateNickname(this.Profile, n);
        }
        public static string GenerateNickname(DeviceProfile prof, int? n)
        {
            if (n == null)
            {
                return GetProductName(prof);
            }
            // The number is written with full-width digits. A null n gives the plain product name.
            return string.Format(Resources.NicknameTemplate, GetProductName(prof), StringUtils.ConvertToFullWidth(n.ToString()));
        }


        // clone settings.  GenericIndicatorSetting uses its copy constructor to clone each indicator setting.
        public DeviceSetting CloneSettings()
        {
            // The clone keeps the nickname, version and indicator count, so the worker never
            // shares indicator objects with the UI-edited Settings.
            DeviceSetting newsetting = new(Settings.DeviceNickname, Settings.IndicatorSettings.Length, Settings.Version);
            for (int i = 0; i < newsetting.IndicatorSettings.Length; i++)
            {
                Type t = Settings.IndicatorSettings[i].GetType();
                // Each indicator setting type must have a copy constructor taking its own type;
                // otherwise cloning throws.
                if (t.GetConstructor(new[] { t })?.Invoke(new object[] { Settings.IndicatorSettings[i] }) is not GenericIndicatorSetting setting)
                {
                    throw new InvalidOperationException("Failed to create a new indicator setting instance.");
                }
                newsetting.IndicatorSettings[i] = setting;
            }

            return newsetting;
        }

        // Device Class API for inherited classes

        public virtual object? GetIndicatorOutput(int index, IndicatorDataSource source, IndicatorDataTypes datatype, GenericProperty property)
        {
            // Device Class must override this method to do something useful.    Returns byte[] or ColorTuple
            return null;
        }

        public virtual object? GetIndicatorPreview(int index, DateTime t, IndicatorDataTypes datatype, GenericProperty property)
        {
            // Device Class must override this method to do something useful.    Returns Image
            return null;
        }

        // struct to store indicator property parameters as a tupble
        public struct IndicatorPropertySet
        {
            public IndicatorPropertySet(IndicatorDataSource source, IndicatorDataTypes datatype, GenericProperty property)
            {
                this.source = source;
                this.datatype = datatype;
                this.property = property;
            }
            public IndicatorDataSource source { get; private set; }
            public IndicatorDataTypes datatype { get; private set; }
            public GenericProperty property { get; private set; }
        }

        // Get selected datasource, datatype and property of the specified indicator of the device.
        public IndicatorPropertySet GetIndicatorProperty(int index)
        {
            lock(lockSettings)
            {
                var source = SettingsSnapshot.IndicatorSettings[index].DataSource;
                var type = SysConsts.IndicatorDataSourceDescriptions[source].DataType;
                // ActiveProperty selects which entry of Properties is in use for the indicator.
                var setting = SettingsSnapshot.IndicatorSettings[index].Properties[SettingsSnapshot.IndicatorSettings[index].ActiveProperty];
                return new IndicatorPropertySet(source, type, setting);
            }
        }

        // get list of data sources that can be used for given indicator appearance
        public static List<IndicatorDataSource> GetAcceptableDataSources(IndicatorAppearance appearance)
        {
            List<IndicatorDataSource> ret = new ();
            foreach (var (source, desc) in SysConsts.IndicatorDataSourceDescriptions)
            {
                // A source is acceptable when its data type appears in the list for this
                // appearance.
                if (SysConsts.AcceptableDataTypeMap[appearance].Where(a => a == desc.DataType).Any())
                {
                    ret.Add(source);
                }
               
            }
            return ret;
        }

        // ====================================================

        // Device Worker

        // ====================================================

        // These methods must be overridden by the inherited class
        protected abstract void InitDeviceWorker();
        protected abstract void DeviceWorkerLoop();


        private void DeviceWorker()
        {

            // need to call this worker for the derived class
            InitDeviceWorker();

            var token = ctsWorker.Token;
            bool error = false;

            while (true)
            {
                try
                {
                    // Cancellation is checked once per iteration, before any device work.
                    token.ThrowIfCancellationRequested();
                    // do something useful if the thread was not canceled
                    lock(lockSettings)
                    {
                        // After any exception but a USB failure, error stays true for the life
                        // of this instance. DeviceWorkerLoop is never called again, but the
                        // thread keeps running until it is cancelled.
                        if(SettingLoaded && !error)
                        {
                            // Runs while holding lockSettings, so UpdateSettingSnapshot on the UI
                            // thread blocks until the current pass ends.
                            DeviceWorkerLoop();
                        }
                    }
                    // The sleep is outside the lock, giving the UI thread a window to swap the
                    // snapshot. The cadence is about 100 ms plus the loop time.
                    Thread.Sleep(100);
                }
                catch(OperationCanceledException)   //treat thread canceling
                {
                    break;
                }
                catch (ThreadInterruptedException)  // treat thread interruption
                {
                    // Essentially the same as the cancel, but this exception occurs in blocking wait by Thread.Join or WaitHandle.WaitAny
                    break;
                }
                catch (USBException)
                {
                    // A USB failure such as a read timeout drops only this frame.
                }
                catch (Exception)
                {
                    error = true;
                }
            }
        }
        public virtual DeviceSetting CreateDefaultSetting()
        {
            return new DeviceSetting();
        }
    }

    // Define the basic operations of Abstract Sensor class
    public abstract class Sensor : IDisposable
    {
        public static readonly SensorDescription Description = new SensorDescription("Sensor", typeof(Sensor));
        public StringBuilder DebugLog { get; } = new();
        public Dictionary<IndicatorDataSource, int> Data { get; private set; } = new();
        protected bool disposed = false;
        public class SensorException : Exception
        {
            public SensorException(string message) : base(message) { }
        }


        public abstract void Start();

        public abstract List<IndicatorDataSource> GetAvailableDataSources();

        public abstract void RetrieveData();

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // The log is cleared once, on the first Dispose call.
                DebugLog.Clear();
                disposed = true;
            }
        }
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        // this method need to be re-implemented by the child class is the error needs to be ignored.
        public virtual bool IgnoreError { get { return false; } }
        // override PollingInterval when the sensor type requires longer time to rertive data, or requires high accuracy data update.
        public virtual int PollingInterval { get { return 200; } }
    }
}
