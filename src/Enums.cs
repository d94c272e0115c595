namespace CyneRex.PetiteMonitor
{
    /// <summary>
    /// インジケーターに表示するデータの種類。None is 0, so a default setting has no source.
    /// </summary>
    public enum IndicatorDataSource
    {
        None = 0,
        IME_Mode,
        CPU_Load,
        CPU_Temp,
        GPU_Load,
        GPU_Temp,
        RAM_Usage,
        UserDigital1,
        UserDigital2,
        UserDigital3,
        UserDigital4,
        UserAnalog1,
        UserAnalog2,
        UserAnalog3,
        UserAnalog4,
        Const_ON,
        Const_OFF,
    }

    /// <summary>
    /// データの型
    /// </summary>
    public enum IndicatorDataTypes
    {
        Digital,
        Analog,
        Const0,
        Const1,
        None,
    }

    /// <summary>
    /// 生データの単位
    /// </summary>
    public enum IndicatorUnit
    {
        None,
        Percent,
        Degree,
        OnOff,
    }

    /// <summary>
    /// インジケーターの外観
    /// </summary>
    public enum IndicatorAppearance
    {
        None,
        DigitalLED,
        ColorLED,
        AnalogMeter,
    }

    public enum DigitalLEDEffectTypes
    {
        None,
    }

    public enum GradationTypes
    {
        Rainbow,
        ColorTemperature,
        CoolToWarm,
        Red,
        Green,
        Blue,
        White,
    }

    /// <summary>
    /// グラデーションの色の補間方法
    /// </summary>
    public enum GradationColorTypes
    {
        Linear,
        HSV,
        ColorTemperature,
    }

    /// <summary>
    /// 製品。The value is the product byte the device reports in its configuration.
    /// </summary>
    public enum Products
    {
        Unknown = 0,
        Smart = 1,
    }

    /// <summary>
    /// パイプで送るコマンド
    /// </summary>
    public enum AppCommand : byte
    {
        RestoreFromTray = 1,
        Exit = 2,
    }
}
