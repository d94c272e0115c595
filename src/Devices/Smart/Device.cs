/*
 * Drives a device with three colour LED indicators. Each DeviceWorkerLoop pass asks every
 * indicator for a (Color, lightness) pair. In preview mode the pair comes from
 * GetIndicatorPreview, driven by the clock; otherwise it comes from GetIndicatorOutput, driven by
 * collected data. The loop scales each colour by its lightness and sends three bytes per indicator
 * in one buffer. Defaults come from a fixed list of data sources, and loaded settings are
 * validated against the indicator count and a smoothing range.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Timers;
using LibreHardwareMonitor.Hardware;
using CyneRex.PetiteMonitor.CommonPanels;
using CyneRex.PetiteMonitor.Core;

namespace CyneRex.PetiteMonitor.Devices.Smart
{
    using ColorAndLightness = ValueTuple<Color, float>;

    public class Device : PetiteMonitorDevice
    {
        public override Type SettingClass => typeof(Setting);
        public override Type ControlPanelClass => typeof(ControlPanel);
        public override Type DeviceDetailDialogClass => typeof(FormDetail);
        /// <summary>
        /// Templates for indicator positions 0 to 2: IME mode, CPU load and RAM usage.
        /// </summary>
        private static readonly ColorLEDSettings[] DefaultSettings =
        [
            new(null)
            {
                DataSource = IndicatorDataSource.IME_Mode
            },
            new(null)
            {
                DataSource = IndicatorDataSource.CPU_Load
            },
            new(null)
            {
                DataSource = IndicatorDataSource.RAM_Usage
            }
        ];

        public Device(DeviceProfile config) : base(config)
        {
        }

        #region "Settings functions"
        public override DeviceSetting CreateDefaultSetting()
        {
            // Each slot gets a new ColorLEDSettings built from a template rather than the static
            // template object itself; in test mode every slot is built from the CPU load template.
            var ret = new Setting(Profile, NumIndicators);
            if (!Globals.CommandLineOptions.TestMode)
            {
                for (var i = 0; i < DefaultSettings.Length; i++)
                {
                    ret.IndicatorSettings[i] = new ColorLEDSettings(DefaultSettings[i]);
                }
            }
            else
            {
                for (var i = 0; i < DefaultSettings.Length; i++)
                {
                    ret.IndicatorSettings[i] = new ColorLEDSettings(DefaultSettings[1]);
                }
            }
            return ret;
        }

        public override bool CheckSettingsStructure(DeviceSetting setting)
        {
            // The checks run in order: base structure, concrete type, indicator count, each
            // indicator's settings, then SmoothingSpeed within 0 to 4; the first failure returns
            // false.
            if (!base.CheckSettingsStructure(setting))
            {
                return false;
            }
            if (setting is not Setting smartSetting)
            {
                return false;
            }
            if (smartSetting.IndicatorSettings.Length != NumIndicators)
            {
                return false;
            }
            for (var i = 0; i < NumIndicators; i++)
            {
                if (smartSetting.IndicatorSettings[i] is not ColorLEDSettings st)
                {
                    return false;
                }
                if (!ColorLEDControl.CheckIndicatorSettingStructure(st))
                {
                    return false;
                }
            }
            if (smartSetting.SmoothingSpeed < 0 || smartSetting.SmoothingSpeed > 4)
            {
                return false;
            }
            return true;
        }

        // 旧バージョンからの設定ファイル更新
        protected override void UpdateSettings()
        {
            // まだ不要
        }
        #endregion

        #region "LED UI connection functions"
        /// <summary>
        /// One ColorLED entry per indicator, matching the three tuple types in
        /// IndicatorDataObjectTypes.
        /// </summary>
        public override IndicatorAppearance[] Indicators => [
                IndicatorAppearance.ColorLED,
                IndicatorAppearance.ColorLED,
                IndicatorAppearance.ColorLED
                ];

        public override void EnterPreviewMode()
        {
            base.EnterPreviewMode();
        }

        public override void LeavePreviewMode()
        {
            base.LeavePreviewMode();
        }
        #endregion

        #region "Device output functions"

        protected override void InitDeviceWorker()
        {
        }

        protected override void DeviceWorkerLoop()
        {
            byte[] buf = CreateOutputBuffer();

            // One timestamp is shared by all indicators, so their previews stay in step within a
            // pass.
            var t = DateTime.Now;

            for (var i = 0; i < NumIndicators; i++)
            {
                var prop = GetIndicatorProperty(i);

                // 出力するべき色の初期化
                Color current = Color.Empty;
                float lightness = 0;

                // プレビューモードである場合
                if (IsPreviewMode)
                {
                    var retPreviewVal = GetIndicatorPreview(i, t, prop.datatype, prop.property) as ITuple;
                    // The result arrives as object; anything other than a two-element tuple of
                    // Color and float throws InvalidCastException, and then nothing is sent for
                    // this pass.
                    if ((retPreviewVal == null) || retPreviewVal.Length != 2 || retPreviewVal[0] is not Color || retPreviewVal[1] is not float)
                    {
                        throw new InvalidCastException("Invalid preview data type, expected (Color, float)");
                    }
                    current = (Color)retPreviewVal[0];
                    lightness = (float)retPreviewVal[1];
                }
                else
                {
                    var retOutputVal = GetIndicatorOutput(i, prop.source, prop.datatype, prop.property) as ITuple;
                    if ((retOutputVal == null) || retOutputVal.Length != 2 || retOutputVal[0] is not Color || retOutputVal[1] is not float)
                    {
                        throw new InvalidCastException("Invalid output data type, expected (Color, float)");
                    }
                    current = (Color)retOutputVal[0];
                    lightness = (float)retOutputVal[1];
                }

                // Indicators are written in reverse order: with three indicators, index 0 goes to
                // bytes 6 to 8 and index 2 goes to bytes 0 to 2.
                var offset = ((NumIndicators - i - 1) * 3);
                // Each channel is scaled by lightness, rounded and clamped: R 200 at lightness 1.5
                // gives 300, which is sent as 255; at lightness 0.5 it gives 100.
                buf[offset + 0] = (byte)Math.Clamp(Math.Round(current.R * lightness), 0, 255);
                buf[offset + 1] = (byte)Math.Clamp(Math.Round(current.G * lightness), 0, 255);
                buf[offset + 2] = (byte)Math.Clamp(Math.Round(current.B * lightness), 0, 255);
            }
            SendOutput(buf);
        }
        #endregion

        #region "LED output calculation functions"

        public override Type[] IndicatorDataObjectTypes => _IndicatorDataObjectTypes;
        /// <summary>
        /// Each indicator's data object is a (Color, float) tuple, the shape DeviceWorkerLoop
        /// unpacks.
        /// </summary>
        private static readonly Type[] _IndicatorDataObjectTypes = [typeof(ColorAndLightness), typeof(ColorAndLightness), typeof(ColorAndLightness)];

        public override object GetIndicatorOutput(int index, IndicatorDataSource source, IndicatorDataTypes datatype, GenericProperty property)
        {
            Color color = Color.Empty;
            float lightness = 0;

            var data = Globals.DataCollector.GetData(source);
            // With no data for the source, the result stays (Color.Empty, 0), which the loop sends
            // as all-zero bytes.
            if (data != null)
            {
                switch (datatype)
                {
                    case IndicatorDataTypes.Digital:
                        // A property of the wrong type leaves the default pair instead of
                        // throwing.
                        if (property is DigitalColorLEDProperty digpro)
                        {
                            // Zero means off and any other value means on; both colours are looked
                            // up by index in DigitalLEDColorList.
                            if (data == 0)
                            {
                                color = SysConsts.DigitalLEDColorList[digpro.ColorOFF].Color;
                            }
                            else
                            {
                                color = SysConsts.DigitalLEDColorList[digpro.ColorON].Color;
                            }
                            lightness = digpro.Lightness;
                        }
                        break;
                    case IndicatorDataTypes.Analog:
                        if (property is AnalogColorLEDProperty anapro)
                        {
                            float gpos;
                            // Normalises the data into a gradient position: min 0, max 100 and
                            // data 25 give 0.25. Values outside the range are not clamped here. An
                            // empty or inverted range uses 0, which avoids a division by zero.
                            if (anapro.MaxValue > anapro.MinValue)
                            {
                                gpos = ((float)data - (float)anapro.MinValue) / (anapro.MaxValue - anapro.MinValue);
                            }
                            else
                            {
                                gpos = 0;
                            }
                            color = ColorUtils.GetGradationColor(anapro.GradationType, gpos);
                            lightness = anapro.Lightness;
                        }
                        break;
                    default:
                        break;
                }
            }
            return (color, lightness);
        }
        public override object GetIndicatorPreview(int index, DateTime t, IndicatorDataTypes datatype, GenericProperty property)
        {
            Color color = Color.Black;
            float lightness = 0;
            // A null property yields black at lightness 0. The casts below throw if the property
            // type does not match datatype, and any other datatype keeps black but still reads
            // Lightness.
            if (property != null)
            {
                if (datatype == IndicatorDataTypes.Analog)
                {
                    var prop = (AnalogColorLEDProperty)property;
                    color = PreviewAnalogLED(t, prop);
                }
                else if (datatype == IndicatorDataTypes.Digital)
                {
                    var prop = (DigitalColorLEDProperty)property;
                    color = PreviewDigitalLED(t, prop);
                }
                lightness = ((GenericLEDProperty)property).Lightness;
            }
            return (color, lightness);
        }

        private static Color PreviewDigitalLED(DateTime t, DigitalColorLEDProperty property)
        {
            Color color;
            // Alternates every second: even seconds show ColorON and odd seconds show ColorOFF.
            if ((t.Second) % 2 == 0)
            {
                color = SysConsts.DigitalLEDColorList[property.ColorON].Color;
            }
            else
            {
                color = SysConsts.DigitalLEDColorList[property.ColorOFF].Color;
            }
            return color;
        }

        private static Color PreviewAnalogLED(DateTime t, AnalogColorLEDProperty property)
        {
            // A five-second cycle: hold 0 for 0.5 s, ramp up to 1 over 2 s, hold 1 for 0.5 s, then
            // ramp back down over 2 s. For example, ms 1500 and ms 4000 both give 0.5. Because
            // 60000 is a multiple of 5000, the cycle does not jump when the minute changes.
            float ms = (t.Second * 1000 + t.Millisecond) % 5000;
            float gpos;
            if (ms < 500)
            {
                gpos = 0;
            }
            else if (ms < 2500)
            {
                gpos = (ms - 500) / 2000;
            }
            else if (ms < 3000)
            {
                gpos = 1;
            }
            else
            {
                gpos = 1 - ((ms - 3000) / 2000);
            }
            return ColorUtils.GetGradationColor(property.GradationType, gpos);
        }

        #endregion
    }
}
