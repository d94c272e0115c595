/*
 * Identifies a device by product, sub-product, version and serial number. A profile is built from
 * a raw byte report or from a dash-separated string, and has value equality so it can key the
 * device dictionary. ToString and Parse convert between the four numeric fields and that string
 * form.
 */
using System;

namespace CyneRex.PetiteMonitor.Core
{
    // デバイスリストのキーに使用されているデータ型
    // デバイスの種類、スタイル、ハードウェアリビジョン、
    // 製造年、種類ごとのシリアル番号、
    // ホスト->デバイスパケットID、
    // デバイス->ホストパケットIDを格納している。
    // Equalsメソッドが実装されていないと、辞書で
    // 期待どおりの動作とならない。
    public class DeviceProfile : IEquatable<DeviceProfile>
    {
        public DeviceProfile()
        {
            Product = Products.Unknown;
        }

        public DeviceProfile(byte[] data)
        {
            Product = (Products)data[0];
            SubProduct = data[1];
            Version = data[2];
            // Bytes 3 to 6 hold the serial least significant first, so 0x01, 0x02, 0x00, 0x00
            // gives 513.
            SerialNumber = (uint)(data[3] + (data[4] << 8) + (data[5] << 16) + (data[6] << 24));
        }

        public Products Product
        {
            get; set;
        }

        public int SubProduct
        {
            get; set;
        }

        public int Version
        {
            get; set;
        }

        public uint SerialNumber
        {
            get; set;
        }

        public override string ToString()
        {
            // Example: product 2, sub-product 1, version 3, serial 1000 gives "2-1-3-1000", which
            // Parse reads back.
            return $"{(int)Product}-{SubProduct}-{Version}-{SerialNumber}";
        }

        public static DeviceProfile Parse(string s)
        {
            var parts = s.Split('-');
            // Any count other than four parts throws; a non-numeric part makes int.Parse or
            // uint.Parse throw.
            if (parts.Length != 4)
            {
                throw new System.FormatException("Invalid profile format");
            }
            return new DeviceProfile()
            {
                Product = (Products)int.Parse(parts[0]),
                SubProduct = int.Parse(parts[1]),
                Version = int.Parse(parts[2]),
                SerialNumber = uint.Parse(parts[3])
            };
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DeviceProfile);
        }

        public override int GetHashCode()
        {
            // Hashes the same four fields that Equals compares, so equal profiles land in the same
            // bucket.
            return System.HashCode.Combine(Product, SubProduct, Version, SerialNumber);
        }

        //IEquatable
        public bool Equals(DeviceProfile other)
        {
            return other != null && Product == other.Product && SubProduct == other.SubProduct && Version == other.Version && SerialNumber == other.SerialNumber;
        }
    }
}
