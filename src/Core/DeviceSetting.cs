/*
 * Holds one device's saved settings (a nickname, a settings version and one indicator setting per
 * indicator slot) and serializes them as polymorphic JSON tagged "generic" or "smart". The
 * parameterless constructor gives an empty nickname, version 0 and no indicators. The profile
 * constructor takes the nickname and the latest version from the profile. The explicit constructor
 * takes both from the caller. The JSON constructor stores whatever was deserialized.
 */
using CyneRex.PetiteMonitor.CommonPanels;
using System;
using System.Text.Json.Serialization;

namespace CyneRex.PetiteMonitor.Core;

/// <summary>
/// 製品設定を格納する基本クラス
/// </summary>
[JsonDerivedType(typeof(DeviceSetting), "generic")]
[JsonDerivedType(typeof(Devices.Smart.Setting), "smart")]
public class DeviceSetting
{

    /// <summary>
    /// デフォルト製品設定を読み出すコンストラクタ
    /// </summary>
    public DeviceSetting()
    {
        // The empty array, not null, lets callers loop over IndicatorSettings without a null
        // check.
        DeviceNickname = string.Empty;
        IndicatorSettings = Array.Empty<GenericIndicatorSetting>();
    }

    /// <summary>
    /// 製品設定を新規作成するコンストラクタ
    /// </summary>
    /// <param name="prof">製品</param>
    public DeviceSetting(DeviceProfile prof, int count)
    {
        DeviceNickname = PetiteMonitorDevice.GenerateNickname(prof, null);
        // A new setting starts at the current version for the profile's product.
        Version = SysConsts.CurrentSettingVersion[prof.Product];
        IndicatorSettings = new GenericIndicatorSetting[count];
        // Each slot gets a default instance, so no element is null. A count of 0 gives an empty
        // array, and a negative count makes the array allocation throw OverflowException.
        for (int i = 0; i < count; i++)
        {
            IndicatorSettings[i] = new();
        }
    }
    /// <summary>
    /// 製品設定を新規作成するコンストラクタ
    /// </summary>
    /// <param name="DeviceNickname">製品ニックネーム</param>
    /// <param name="count">インジケーターの数</param>
    public DeviceSetting(string DeviceNickname, int count, int Version)
    {
        this.DeviceNickname = DeviceNickname;
        IndicatorSettings = new GenericIndicatorSetting[count];
        for (int i = 0; i < count; i++)
        {
            IndicatorSettings[i] = new();
        }
        this.Version = Version;
    }

    /// <summary>
    /// JSONのデシリアライズ用のコンストラクタ
    /// </summary>
    [JsonConstructor]
    public DeviceSetting(string DeviceNickname, GenericIndicatorSetting[] IndicatorSettings, int Version)
    {
        this.DeviceNickname = DeviceNickname;
        // The array is kept by reference, exactly as deserialized, with no check of its length or
        // elements.
        this.IndicatorSettings = IndicatorSettings;
        this.Version = Version;
    }

    /// <summary>
    /// 各インジケーター設定
    /// </summary>
    public GenericIndicatorSetting[] IndicatorSettings { get; private set; }

    /// <summary>
    /// 製品ニックネーム
    /// </summary>
    public string DeviceNickname { get; set; }

    /// <summary>
    /// 設定バージョン
    /// </summary>
    public int Version { get; private set; }
}
