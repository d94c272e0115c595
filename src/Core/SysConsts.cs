/*
 * Holds the program's fixed tables as static fields. These cover the sensor classes and, for each
 * data source, its name, icons, data type and unit. They also list which data types each indicator
 * appearance accepts, the digital LED color choices, the gradation presets, the product tables and
 * the command-line option strings. The small classes below are the entry types of these tables,
 * and each takes all its values in its constructor. The tables are built once, when SysConsts is
 * first used. Several of them share keys, so a key left out of one table is absent only from that
 * table.
 */
using CyneRex.PetiteMonitor.Sensors;
using CyneRex.Utils.Collections;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using static CyneRex.PetiteMonitor.IndicatorDataTypes;
using static CyneRex.PetiteMonitor.IndicatorUnit;
using static CyneRex.PetiteMonitor.Products;

namespace CyneRex.PetiteMonitor.Core
{
	/// <summary>
	/// 各種列挙体やテーブルの定義。
	/// </summary>
	public static class SysConsts
	{
		/// <summary>
		/// nameof yields the simple name without any namespace, so AppName is the string
		/// "PetiteMonitor".
		/// </summary>
		public const string AppName = nameof(PetiteMonitor);

		#region Sensors

		/// <summary>
		/// Holds Type objects, not sensor instances. The field is readonly only as a reference, so
		/// the list's entries can still be added or removed at run time.
		/// </summary>
		public static readonly List<Type> Sensors = new()
		{
			typeof(IMESensor),
			typeof(HWMSensor),
			typeof(ConstSensor),
			typeof(UserSensor),
		};

		#endregion

		#region Product Definitions

		/// <summary>
		/// This dictionary keeps insertion order, so enumeration yields the data sources in the
		/// listed order with None last. Each entry gives the display text, the icons with the first
		/// one as representative, the data type and the raw unit. The None entry has empty text and
		/// an empty icon array, so it has no representative icon for code to take.
		/// </summary>
		public static readonly OrderedDictionaryNet8<
			IndicatorDataSource,
			IndicatorDataSourceDescription
		> IndicatorDataSourceDescriptions = new()
		{
			{ IndicatorDataSource.IME_Mode	, new IndicatorDataSourceDescription("全角/半角"		, [Resources.ICON_IME]								, Digital , OnOff ) },
			{ IndicatorDataSource.CPU_Load	, new IndicatorDataSourceDescription("CPU負荷"		, [Resources.ICON_CPU	, Resources.ICON_power	]	, Analog  , Percent ) },
			{ IndicatorDataSource.CPU_Temp	, new IndicatorDataSourceDescription("CPU温度"		, [Resources.ICON_CPU	, Resources.ICON_temp	]	, Analog  , Degree ) },
			{ IndicatorDataSource.GPU_Load	, new IndicatorDataSourceDescription("GPU負荷"		, [Resources.ICON_GPU	, Resources.ICON_power	]	, Analog  , Percent ) },
			{ IndicatorDataSource.GPU_Temp	, new IndicatorDataSourceDescription("GPU温度"		, [Resources.ICON_GPU	, Resources.ICON_temp	]	, Analog  , Degree ) },
			{ IndicatorDataSource.RAM_Usage	, new IndicatorDataSourceDescription("RAM使用率"	, [Resources.ICON_RAM	, Resources.ICON_power	]	, Analog  , Percent ) },
			{ IndicatorDataSource.UserDigital1, new IndicatorDataSourceDescription("ユーザー拡張デジタル１", [Resources.ICON_user, Resources.ICON_digital]	, Digital , OnOff ) },
			{ IndicatorDataSource.UserDigital2, new IndicatorDataSourceDescription("ユーザー拡張デジタル２", [Resources.ICON_user, Resources.ICON_digital]	, Digital , OnOff ) },
			{ IndicatorDataSource.UserDigital3, new IndicatorDataSourceDescription("ユーザー拡張デジタル３", [Resources.ICON_user, Resources.ICON_digital]	, Digital , OnOff ) },
			{ IndicatorDataSource.UserDigital4, new IndicatorDataSourceDescription("ユーザー拡張デジタル４", [Resources.ICON_user, Resources.ICON_digital]	, Digital , OnOff ) },
			{ IndicatorDataSource.UserAnalog1 , new IndicatorDataSourceDescription("ユーザー拡張アナログ１", [Resources.ICON_user, Resources.ICON_analog]	, Analog  , Percent ) },
			{ IndicatorDataSource.UserAnalog2 , new IndicatorDataSourceDescription("ユーザー拡張アナログ２", [Resources.ICON_user, Resources.ICON_analog]	, Analog  , Percent ) },
			{ IndicatorDataSource.UserAnalog3 , new IndicatorDataSourceDescription("ユーザー拡張アナログ３", [Resources.ICON_user, Resources.ICON_analog]	, Analog  , Percent ) },
			{ IndicatorDataSource.UserAnalog4 , new IndicatorDataSourceDescription("ユーザー拡張アナログ４", [Resources.ICON_user, Resources.ICON_analog]	, Analog  , Percent ) },
			{ IndicatorDataSource.Const_ON    , new IndicatorDataSourceDescription("常に点灯"		, [Resources.ICON_on]								, Const1  , IndicatorUnit.None ) },
			{ IndicatorDataSource.Const_OFF   , new IndicatorDataSourceDescription("消灯"			, [Resources.ICON_off]								, Const0  , IndicatorUnit.None ) },
			{ IndicatorDataSource.None        , new IndicatorDataSourceDescription("", []											, IndicatorDataTypes.None    , IndicatorUnit.None ) },
		};

		/// <summary>
		/// Lists, for each appearance, the IndicatorDataTypes values it accepts, to be compared
		/// with the DataType of the descriptions above. For example, CPU_Load is Analog, which is
		/// in the ColorLED and AnalogMeter arrays but not in DigitalLED. None maps to an empty
		/// array.
		/// </summary>
		public static readonly Dictionary<
			IndicatorAppearance,
			IndicatorDataTypes[]
		> AcceptableDataTypeMap = new()
		{
			{ IndicatorAppearance.None			, [] },
			{ IndicatorAppearance.DigitalLED	, [ Digital, Const0 ] },
			{ IndicatorAppearance.ColorLED		, [ Digital, Analog, Const0 ] },
			{ IndicatorAppearance.AnalogMeter	, [ Analog ] },
		};

		/// <summary>
		/// Keyed by an int code. Keys 1 to 11 are added first and 0, the off entry with black, is
		/// added last. Ordered enumeration therefore shows it at the end, while a lookup by key 0
		/// still finds it. Every entry uses effect None and the three-argument constructor, so
		/// ColorSecondary stays at Color.Black.
		/// </summary>
		public static readonly OrderedDictionaryNet8<
			int, DigitalLEDColor
		> DigitalLEDColorList = new()
		{
			{ 1, new DigitalLEDColor("赤"		, DigitalLEDEffectTypes.None , Color.FromArgb(255,   0,   0)) },
			{ 2, new DigitalLEDColor("桜色"		, DigitalLEDEffectTypes.None , Color.FromArgb(255, 182, 193)) },
			{ 3, new DigitalLEDColor("オレンジ"	, DigitalLEDEffectTypes.None , Color.FromArgb(255, 127,  80)) },
			{ 4, new DigitalLEDColor("黄色"		, DigitalLEDEffectTypes.None , Color.FromArgb(255, 221,   0)) },
			{ 5, new DigitalLEDColor("緑"		, DigitalLEDEffectTypes.None , Color.FromArgb(  0, 255,   0)) },
			{ 6, new DigitalLEDColor("若緑"		, DigitalLEDEffectTypes.None , Color.FromArgb(200, 255, 182)) },
			{ 7, new DigitalLEDColor("空色"		, DigitalLEDEffectTypes.None , Color.FromArgb(135, 207, 255)) },
			{ 8, new DigitalLEDColor("青"		, DigitalLEDEffectTypes.None , Color.FromArgb(  0,   0, 255)) },
			{ 9, new DigitalLEDColor("赤紫"		, DigitalLEDEffectTypes.None , Color.FromArgb(255, 100, 240)) },
			{10, new DigitalLEDColor("薄紫"		, DigitalLEDEffectTypes.None , Color.FromArgb(238, 160, 255)) },
			{11, new DigitalLEDColor("白"		, DigitalLEDEffectTypes.None , Color.FromArgb(255, 255, 255)) },
			{ 0, new DigitalLEDColor("(消灯)"		, DigitalLEDEffectTypes.None , Color.FromArgb(  0,   0,   0)) },
		};

		/// <summary>
		/// Rainbow and ColorTemperature carry empty point arrays and use the HSV and
		/// ColorTemperature color types. Each Linear preset gives exactly two points, at positions
		/// 0.0 and 1.0. Red, Green, Blue and White start from black at 0.0, while CoolToWarm runs
		/// between two non-black colors.
		/// </summary>
		public static readonly OrderedDictionaryNet8<GradationTypes, GradationDescription> GradationDescriptions = new()
		{
			{ GradationTypes.Rainbow		, new GradationDescription(Resources.GradationSample_Rainbow	, "虹色"	, GradationColorTypes.HSV					, []) },
			{ GradationTypes.ColorTemperature, new GradationDescription(Resources.GradationSample_CT		, "星の色"	, GradationColorTypes.ColorTemperature		, []) },
			{ GradationTypes.CoolToWarm		, new GradationDescription(Resources.GradationSample_CoolToWarm, "寒色/暖色", GradationColorTypes.Linear					,
				[
					new GradationPoint( 0.0f, Color.FromArgb(130, 250, 255)),
					new GradationPoint( 1.0f, Color.FromArgb(255, 222, 154)),
				]
			) },
			{ GradationTypes.Red			, new GradationDescription(Resources.GradationSample_Red		, "赤"		, GradationColorTypes.Linear					,
				[
					new GradationPoint( 0.0f, Color.FromArgb(  0,   0,   0)),
					new GradationPoint( 1.0f, Color.FromArgb(255,   0,   0)),
				]
			) },
			{ GradationTypes.Green			, new GradationDescription(Resources.GradationSample_Green		, "緑"		, GradationColorTypes.Linear					,
				[
					new GradationPoint( 0.0f, Color.FromArgb(  0,   0,   0)),
					new GradationPoint( 1.0f, Color.FromArgb(  0, 255,   0)),
				]
			) },
			{ GradationTypes.Blue			, new GradationDescription(Resources.GradationSample_Blue		, "青"		, GradationColorTypes.Linear					,
				[
					new GradationPoint( 0.0f, Color.FromArgb(  0,   0,   0)),
					new GradationPoint( 1.0f, Color.FromArgb(  0,   0, 255)),
				]
			) },
			{ GradationTypes.White			, new GradationDescription(Resources.GradationSample_White		, "白"		, GradationColorTypes.Linear					,
				[
					new GradationPoint( 0.0f, Color.FromArgb(  0,   0,   0)),
					new GradationPoint( 1.0f, Color.FromArgb(255, 255, 255)),
				]
			) },
		};

		/// <summary>
		/// Smart is the only product. Its entry names its device class, passes 3 as NumIndicators
		/// and stores the given array as OutputByteStream.
		/// </summary>
		public static readonly OrderedDictionaryNet8<Products, ProductDescription> ProductDescriptions = new()
		{
			{ Smart, new ProductDescription("プチモニ", typeof(Devices.Smart.Device), 3, [ 3, 3, 3]) },
		};

		/// <summary>
		/// Smart maps to an empty dictionary, so any sub-product lookup in it finds no name.
		/// </summary>
		public static readonly Dictionary<Products, Dictionary<int, string>> SubproductNames = new()
		{
			{ Smart, new() },
		};

		/// <summary>
		/// Gives the setting version number per product, currently 1 for Smart. A product missing
		/// here has no entry in this table.
		/// </summary>
		public static readonly Dictionary<Products, int> CurrentSettingVersion = new()
		{
			{ Smart, 1 },
		};

		#endregion

		/// <summary>
		/// Long options begin with two dashes. UnregisterStartup and Init also have one-letter
		/// short forms held as separate constants, so code that accepts either form has two strings
		/// to compare against.
		/// </summary>
		public static class CommandlineOptions
		{
			public const string ShowWindow					= "--show-window";
			public const string NoElevate					= "--no-elevate";
			public const string ExitWhenClosed				= "--exit-when-closed";
			public const string UseDummyHardwareMonitor		= "--use-dummy-hwm";
			public const string ForceFirstRun				= "--force-first-run";
			public const string NoStartupTask				= "--no-startup";
			public const string RegisterStartup				= "--register-startup";
			public const string Elevated					= "--elevated";
			public const string NoDoubleInstanceCheck		= "--no-double-instance-check";
			public const string UnregisterStartup			= "--unregister-startup";
			public const string UnregisterStartup_short		= "-u";
			public const string Init						= "--init";
			public const string Init_short					= "-i";
			public const string Silent						= "--silent";
			public const string Uninstall					= "--uninstall";
			public const string NoExceptionHandling			= "--no-exception-handling";
			public const string TestMode					= "--test";
		}
	}

	/// <summary>
	/// 製品の情報を保持するクラス
	/// </summary>
	public class ProductDescription
	{
		/// <summary>
		/// The array is stored as the same reference the caller passed, so later changes to it show
		/// through OutputByteStream.
		/// </summary>
		public ProductDescription(string name, Type deviceClass, int numInd, int[] stream)
		{
			Name = name;
			DeviceClass = deviceClass;
			NumIndicators = numInd;
			OutputByteStream = stream;
		}

		/// <summary>
		/// All four setters are private and only the constructor assigns them, so these values are
		/// fixed once the object is built.
		/// </summary>
		public string Name { get; private set; }
		public Type DeviceClass { get; private set; }
		public int NumIndicators { get; private set; }
		public int[] OutputByteStream { get; private set; }
	}

	/// <summary>
	/// 各指示項目の詳細情報を保持するクラス
	/// </summary>
	public class IndicatorDataSourceDescription
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="text">名称</param>
		/// <param name="icons">アイコンのリスト。リストの先頭にあるアイコンがrepresentative</param>
		/// <param name="dataType">データの型</param>
		/// <param name="unit">生データの単位</param>
		public IndicatorDataSourceDescription(string text, Bitmap[] icons, IndicatorDataTypes dataType, IndicatorUnit unit)
		{
			// Icons keeps the array passed in, which may be empty, as it is for the None data
			// source.
			Text = text;
			Icons = icons;
			DataType = dataType;
			Unit = unit;
		}

		/// <summary>
		/// 名称取得
		/// </summary>
		public string Text { get; private set; }
		/// <summary>
		/// アイコンのリストを取得。リストの先頭にあるアイコンがrepresentative
		/// </summary>
		public Bitmap[] Icons { get; private set; }
		/// <summary>
		/// データの型を取得
		/// </summary>
		public IndicatorDataTypes DataType { get; private set; }
		/// <summary>
		/// 生データの単位を取得
		/// </summary>
		public IndicatorUnit Unit { get; private set; }
	}

	/// <summary>
	/// デジタルLED設定の情報を保持するクラス
	/// </summary>
	public class DigitalLEDColor
	{
		/// <summary>
		/// This overload leaves ColorSecondary at its Color.Black initializer.
		/// </summary>
		public DigitalLEDColor(string name, DigitalLEDEffectTypes effect, Color color)
		{
			Name = name;
			Effect = effect;
			Color = color;
		}

		/// <summary>
		/// Only this overload sets ColorSecondary. No entry in DigitalLEDColorList uses it.
		/// </summary>
		public DigitalLEDColor(string name, DigitalLEDEffectTypes effect, Color color, Color colorSecondary)
		{
			Name = name;
			Effect = effect;
			Color = color;
			ColorSecondary = colorSecondary;
		}

		public DigitalLEDEffectTypes Effect {
			get; private set;
		}

		public Color Color {
			get; private set;
		}

		/// <summary>
		/// The property initializer runs before either constructor body, so the value is Black
		/// unless the four-argument constructor overwrites it.
		/// </summary>
		public Color ColorSecondary {
			get; private set;
		} = Color.Black;

		/// <summary>
		/// Unlike the other properties, Name has a public setter. It can therefore be changed after
		/// construction, including on the shared entries of DigitalLEDColorList.
		/// </summary>
		public string Name { get; set; }
	}

	/// <summary>
	/// グラデーション設定の情報を保持するクラス
	/// </summary>
	public class GradationDescription
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="sample">グラデーションのサンプル画像</param>
		/// <param name="name">グラデーション名</param>
		/// <param name="ColorType">GradationPointに指定した色をどのように補間するか</param>
		/// <param name="points">色点の配列</param>
		public GradationDescription(Bitmap sample, string name, GradationColorTypes ColorType, GradationPoint[] points)
		{
			// Points is stored as passed in. The presets whose color types need no points get
			// zero-length arrays, not null.
			SampleImage = sample;
			Name = name;
			GradationColorType = ColorType;
			Points = points;
		}

		/// <summary>
		/// グラデーション名
		/// </summary>
		public string Name { get; private set; }
		/// <summary>
		/// サンプル画像
		/// </summary>
		public Bitmap SampleImage { get; private set; }
		/// <summary>
		/// GradationPointに指定した色をどのように補間するか
		/// </summary>
		public GradationColorTypes GradationColorType { get; private set; }
		/// <summary>
		/// 色点の配列
		/// </summary>
		public GradationPoint[] Points { get; private set; }
	}

	/// <summary>
	/// グラデーションの色点を保持する構造体
	/// </summary>
	public struct GradationPoint
	{
		/// <summary>
		/// GradationPoint is a struct, so each copy is an independent value. A default instance has
		/// Position 0 and the default Color value.
		/// </summary>
		public GradationPoint(float position, Color color)
		{
			Position = position;
			Color = color;
		}

		/// <summary>
		/// グラデーションの左端からの位置
		/// </summary>
		public float Position { get; private set; }
		/// <summary>
		/// その位置における色
		/// </summary>
		public Color Color { get; private set; }
	}
}
