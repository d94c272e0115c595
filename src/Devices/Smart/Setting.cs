/*
 * Stores the Smart device's settings: the shared DeviceSetting data plus a SmoothingSpeed that
 * defaults to 3, which Device accepts only in the range 0 to 4.
 */
using System.Text.Json.Serialization;
using CyneRex.PetiteMonitor.CommonPanels;
using CyneRex.PetiteMonitor.Core;

namespace CyneRex.PetiteMonitor.Devices.Smart
{
    internal class Setting : DeviceSetting
    {
        public int SmoothingSpeed { get; set; } = 3;

        public Setting() : base()
        {
        }

        public Setting(DeviceProfile prof, int count) : base(prof, count)
        {
        }
        public Setting(string DeviceNickname, int count, int Version) : base(DeviceNickname, count, Version)
        {
        }

        /// <summary>
        /// System.Text.Json binds JSON properties to these parameters by name, so SmoothingSpeed
        /// survives a save and reload.
        /// </summary>
        [JsonConstructor]
        public Setting(string DeviceNickname, GenericIndicatorSetting[] IndicatorSettings, int Version, int SmoothingSpeed) : base(DeviceNickname, IndicatorSettings, Version)
        {
            this.SmoothingSpeed = SmoothingSpeed;
        }
    }
}
