/*
 * Compares DeviceProfile dictionary keys by value; a null on either side, even on both, counts as
 * unequal.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace CyneRex.PetiteMonitor.Core
{
    // デバイスリストで使用するDeviceProfile用のイコール
    // 関数実装
    public class DeviceProfileEqualityComparer : IEqualityComparer<DeviceProfile>
    {
        public bool Equals(DeviceProfile x, DeviceProfile y)
        {
            return (x != null && y != null && x.Equals(y));
        }

        public int GetHashCode([DisallowNull] DeviceProfile obj)
        {
            return obj.GetHashCode();
        }
    }
}
