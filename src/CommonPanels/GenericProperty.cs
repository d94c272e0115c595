using System.Text.Json.Serialization;

namespace CyneRex.PetiteMonitor.CommonPanels
{
    /// <summary>
    /// インジケーターのプロパティの基本クラス
    /// </summary>
    [JsonDerivedType(typeof(DigitalColorLEDProperty), "digitalcolorled")]
    [JsonDerivedType(typeof(AnalogColorLEDProperty), "analogcolorled")]
    public class GenericProperty
    {
        /// <summary>
        /// Properties hold only values, so a member-wise copy shares nothing with the original.
        /// </summary>
        public GenericProperty Clone() => (GenericProperty)MemberwiseClone();
    }

    /// <summary>
    /// LEDのプロパティ
    /// </summary>
    public class GenericLEDProperty : GenericProperty
    {
        /// <summary>
        /// 明るさ (0..1)
        /// </summary>
        public float Lightness { get; set; } = 1.0f;
    }

    /// <summary>
    /// デジタル表示のカラーLEDのプロパティ
    /// </summary>
    public class DigitalColorLEDProperty : GenericLEDProperty
    {
        /// <summary>
        /// 点灯時の色 (SysConsts.DigitalLEDColorListのキー)
        /// </summary>
        public int ColorON { get; set; } = 1;

        /// <summary>
        /// 消灯時の色 (SysConsts.DigitalLEDColorListのキー)
        /// </summary>
        public int ColorOFF { get; set; } = 0;
    }

    /// <summary>
    /// アナログ表示のカラーLEDのプロパティ
    /// </summary>
    public class AnalogColorLEDProperty : GenericLEDProperty
    {
        public GradationTypes GradationType { get; set; } = GradationTypes.Rainbow;

        /// <summary>
        /// 下限 (データの単位)
        /// </summary>
        public int MinValue { get; set; } = 0;

        /// <summary>
        /// 上限 (データの単位)
        /// </summary>
        public int MaxValue { get; set; } = 100;
    }
}
