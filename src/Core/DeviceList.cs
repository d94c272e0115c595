/*
 * Holds the connected devices in a dictionary keyed by DeviceProfile, compared by value, and
 * passes calls on to every device: lookup by USB path, switching preview mode, collecting needed
 * data sources, and disposal.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyneRex.PetiteMonitor.Core
{
    // デバイスリストのデータ型
    // KeyにDeviceProfile、デバイスクラスを値にもつ辞書
    // デバイスの検索関数とまとめて動作モード変更関数を
    // 含んでいる
    public class DeviceList : Dictionary<DeviceProfile, PetiteMonitorDevice>
    {
        /// <summary>
        /// The comparer makes two profiles with equal fields the same key.
        /// </summary>
        public DeviceList() : base(new DeviceProfileEqualityComparer())
        {
        }

        /// <summary>
        /// Linear scan that returns the first device whose USB_path equals path, or null when none
        /// matches.
        /// </summary>
        public PetiteMonitorDevice FindDevice(string path)
        {
            foreach (var item in this)
            {
                if (item.Value.USB_path == path)
                {
                    return item.Value;
                }
            }
            return null;
        }

        public void EnterPreviewMode()
        {
            foreach (var item in this)
            {
                item.Value.EnterPreviewMode();
            }
        }

        public void LeavePreviewMode()
        {
            foreach (var item in this)
            {
                item.Value.LeavePreviewMode();
            }
        }

        public List<IndicatorDataSource> GetRequiredDataSources()
        {
            // Flattens each device's sources and drops duplicates, so a source shared by two
            // devices appears once.
            return this.SelectMany(device => device.Value.RequiredDataSources).Distinct().ToList();
        }

        public void DisposeAll()
        {
            // Each entry is removed before its device is disposed, so the dictionary is never
            // changed while being enumerated.
            while (this.Count > 0)
            {
                KeyValuePair<DeviceProfile, PetiteMonitorDevice> device = this.First();
                Remove(device.Key);
                device.Value.Dispose();
            }
        }
    }
}
