// Stand-in for MadWizard.WinUSBNet (a Windows-only library, not served here). It simulates USB
// devices through files in the folder named by PETITEMONITOR_USB_DIR: each *.dev file is a
// plugged-in device holding "product subproduct version serial"; OUTPUT frames go to <file>.out.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace MadWizard.WinUSBNet
{
    public class USBException : Exception
    {
        public USBException(string message) : base(message) { }
    }

    /// <summary>
    /// Only VendorSpecific is defined here, whereas WinUSBNet's enum also lists the other USB class
    /// codes.
    /// </summary>
    public enum USBBaseClass
    {
        VendorSpecific = 0xFF,
    }

    /// <summary>
    /// Carries only DevicePath, whereas the library's device info also exposes vendor and product
    /// IDs and descriptor strings.
    /// </summary>
    public sealed class USBDeviceInfo
    {
        internal USBDeviceInfo(string path) { DevicePath = path; }
        public string DevicePath { get; }
    }

    public sealed class USBDevice : IDisposable
    {
        private readonly object sync = new object();
        private readonly string path;
        private byte[]? pending;    // answer waiting for Read
        private bool closed;

        // The folder of simulated devices; read on every call so it can change at run time.
        private static string DeviceFolder
        {
            get
            {
                string? dir = Environment.GetEnvironmentVariable("PETITEMONITOR_USB_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "PetiteMonitorUSB") : dir!;
            }
        }

        // Every *.dev file is a device; the interface GUID is ignored. Never throws.
        public static USBDeviceInfo[] GetDevices(Guid guid)
        {
            try
            {
                string dir = DeviceFolder;
                if (!Directory.Exists(dir)) return new USBDeviceInfo[0];
                return Directory.GetFiles(dir, "*.dev").OrderBy(f => f, StringComparer.Ordinal)
                    .Select(f => new USBDeviceInfo(Path.GetFullPath(f))).ToArray();
            }
            catch (Exception)
            {
                return new USBDeviceInfo[0];
            }
        }

        public USBDevice(string devicePath)
        {
            if (!File.Exists(devicePath)) throw new USBException("USB device not found: " + devicePath);
            path = devicePath;
            var iface = new USBInterface(USBBaseClass.VendorSpecific, new USBPipe(this, true), new USBPipe(this, false));
            Interfaces = new USBInterfaceCollection(new[] { iface });
        }

        public USBInterfaceCollection Interfaces { get; }

        public void Dispose()
        {
            lock (sync) { closed = true; pending = null; Monitor.PulseAll(sync); }
        }

        private void CheckPresent()
        {
            if (closed) throw new USBException("USB device is closed.");
            if (!File.Exists(path)) throw new USBException("USB device was removed: " + path);
        }

        internal int Read(byte[] buffer, int timeoutMs)
        {
            lock (sync)
            {
                CheckPresent();
                // A timeout of 0 gives up at once here, whereas WinUSB treats a zero pipe timeout
                // as no timeout and waits.
                if (pending == null) Monitor.Wait(sync, Math.Max(0, timeoutMs));
                CheckPresent();
                if (pending == null) throw new USBException("USB read timed out.");
                int n = Math.Min(buffer.Length, pending.Length);
                Array.Copy(pending, buffer, n);
                pending = null;
                return n;
            }
        }

        /// <summary>
        /// Instead of sending the packet over USB, this runs the command at once and keeps a single
        /// answer, so a second answer written before Read replaces the first.
        /// </summary>
        internal void Write(byte[] packet)
        {
            lock (sync)
            {
                CheckPresent();
                byte[] data = new byte[63];     // parameters after the command byte
                if (packet.Length > 1) Array.Copy(packet, 1, data, 0, Math.Min(63, packet.Length - 1));
                byte[]? answer = Execute(packet.Length > 0 ? packet[0] : (byte)0, data);
                if (answer != null)
                {
                    pending = answer;
                    Monitor.PulseAll(sync);
                }
            }
        }

        // Runs one command and returns its 64-byte answer (null for OUTPUT, which has none).
        private byte[]? Execute(byte cmd, byte[] data)
        {
            byte[] answer = new byte[64];       // answer[0] stays 0x00 (failure) unless set
            if (cmd == 0x01)    // OUTPUT
            {
                WriteOutput(data);
                return null;
            }
            if (cmd != 0xFF && cmd != 0xFE) return answer;
            try
            {
                uint[]? cfg = ReadConfig();
                if (cfg == null) return answer;
                if (cmd == 0xFE)    // CMD_WRITE_SERIAL: store the little-endian serial and echo it
                {
                    cfg[3] = (uint)(data[0] | data[1] << 8 | data[2] << 16 | data[3] << 24);
                    File.WriteAllText(path, string.Join(" ", cfg) + "\n");
                    Array.Copy(data, 0, answer, 1, 4);
                }
                else                // GET_CONFIG: product, subproduct, version, serial (little-endian)
                {
                    answer[1] = (byte)cfg[0];
                    answer[2] = (byte)cfg[1];
                    answer[3] = (byte)cfg[2];
                    for (int i = 0; i < 4; i++) answer[4 + i] = (byte)(cfg[3] >> (8 * i));
                }
                answer[0] = 0x01;
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return answer;
        }

        // Parses "product subproduct version serial"; null when the line is malformed.
        private uint[]? ReadConfig()
        {
            try
            {
                string[] parts = File.ReadAllText(path).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 4) return null;
                return new[] { (uint)byte.Parse(parts[0], CultureInfo.InvariantCulture), byte.Parse(parts[1], CultureInfo.InvariantCulture),
                    byte.Parse(parts[2], CultureInfo.InvariantCulture), uint.Parse(parts[3], CultureInfo.InvariantCulture) };
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                return null;
            }
        }

        // Writes the 63 output bytes as one line of hex to <file>.out; a collision drops the frame.
        private void WriteOutput(byte[] data)
        {
            string line = string.Join(" ", data.Select(b => b.ToString("X2", CultureInfo.InvariantCulture))) + "\n";
            for (int attempt = 0; attempt < 2; attempt++)
            {
                try { File.WriteAllText(path + ".out", line); return; }
                catch (IOException) { }
            }
        }
    }

    /// <summary>
    /// Offers only Find, whereas the library's collection can also be enumerated and indexed.
    /// </summary>
    public sealed class USBInterfaceCollection
    {
        private readonly USBInterface[] items;
        internal USBInterfaceCollection(USBInterface[] items) { this.items = items; }

        public USBInterface? Find(USBBaseClass baseClass)
        {
            return items.FirstOrDefault(i => i.BaseClass == baseClass);
        }
    }

    public sealed class USBInterface
    {
        internal USBInterface(USBBaseClass baseClass, USBPipe inPipe, USBPipe outPipe)
        {
            BaseClass = baseClass;
            InPipe = inPipe;
            OutPipe = outPipe;
        }

        public USBBaseClass BaseClass { get; }
        public USBPipe InPipe { get; }
        public USBPipe OutPipe { get; }
    }

    /// <summary>
    /// Holds only the timeout, whereas the library's policy also exposes other WinUSB pipe settings
    /// such as automatic stall clearing.
    /// </summary>
    public sealed class USBPipePolicy
    {
        public int PipeTransferTimeout { get; set; }   // milliseconds
    }

    public sealed class USBPipe
    {
        private readonly USBDevice device;
        private readonly bool isIn;

        internal USBPipe(USBDevice device, bool isIn)
        {
            this.device = device;
            this.isIn = isIn;
        }

        public USBPipePolicy Policy { get; } = new USBPipePolicy();

        // Copies the pending answer into buffer; waits PipeTransferTimeout ms, then throws.
        public int Read(byte[] buffer)
        {
            if (!isIn) throw new USBException("Cannot read from an OUT pipe.");
            return device.Read(buffer, Policy.PipeTransferTimeout);
        }

        public void Write(byte[] buffer)
        {
            if (isIn) throw new USBException("Cannot write to an IN pipe.");
            device.Write(buffer);
        }
    }
}
