using CyneRex.PetiteMonitor.Core;
using System.Text.Json.Serialization;

namespace CyneRex.PetiteMonitor.CommonPanels
{
    /// <summary>
    /// インジケーター設定の基本クラス
    /// </summary>
    [JsonDerivedType(typeof(GenericIndicatorSetting), "generic")]
    [JsonDerivedType(typeof(ColorLEDSettings), "colorled")]
    public class GenericIndicatorSetting
    {
        public GenericIndicatorSetting()
        {
            Properties = [];
        }

        /// <summary>
        /// Copy constructor; the copy gets its own property objects.
        /// </summary>
        public GenericIndicatorSetting(GenericIndicatorSetting other)
        {
            Properties = other.Properties.Select(p => p.Clone()).ToArray();
            DataSource = other.DataSource;
            ActiveProperty = other.ActiveProperty;
        }

        public virtual IndicatorDataSource DataSource { get; set; }

        public GenericProperty[] Properties { get; set; }

        /// <summary>
        /// 使用中のプロパティ (Propertiesのインデックス)
        /// </summary>
        public int ActiveProperty { get; set; }
    }

    /// <summary>
    /// カラーLEDの設定。Properties holds a DigitalColorLEDProperty and an AnalogColorLEDProperty.
    /// </summary>
    public class ColorLEDSettings : GenericIndicatorSetting
    {
        public const int DigitalPropertyIndex = 0;
        public const int AnalogPropertyIndex = 1;

        public ColorLEDSettings() : this(null)
        {
        }

        /// <summary>
        /// Copies other, or builds the defaults when other is null.
        /// </summary>
        public ColorLEDSettings(ColorLEDSettings? other) : base(other ?? new GenericIndicatorSetting { Properties = [new DigitalColorLEDProperty(), new AnalogColorLEDProperty()] })
        {
        }

        /// <summary>
        /// Setting the source also points ActiveProperty at the property its data type needs.
        /// </summary>
        public override IndicatorDataSource DataSource
        {
            get => base.DataSource;
            set
            {
                base.DataSource = value;
                ActiveProperty = GetPropertyIndex(value);
            }
        }

        public static int GetPropertyIndex(IndicatorDataSource source)
            => SysConsts.IndicatorDataSourceDescriptions[source].DataType == IndicatorDataTypes.Analog ? AnalogPropertyIndex : DigitalPropertyIndex;
    }
}
