/*
 * A WinForms panel that edits an AnalogColorLEDProperty through three controls: a gradation
 * dropdown, an upper-limit and lower-limit slider pair, and a lightness slider. The sliders work
 * in normalized 0..1 positions. The panel maps positions to integers in RangeMin..RangeMax when
 * writing to the property, and GetSliderPosition maps them back. Initialize pushes the property's
 * values into the controls. SetReferentialDataSource picks the unit suffix shown in the value
 * labels. Each change handler does nothing while Initialized is false; otherwise it writes the new
 * value into the property and reports the member name through InvokePropertyChanged.
 */
using CyneRex.Controls;
using CyneRex.PetiteMonitor.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CyneRex.PetiteMonitor.CommonPanels
{
    public class AnalogColorLEDPropertiesPanel : GenericPropertiesPanel
    {
        /// <summary>
        /// Integer value range that slider position 0 and 1 stand for; the defaults give 0..100.
        /// </summary>
        private int _RangeMin;
        private int _RangeMax = 100;
        /// <summary>
        /// Smallest allowed gap, in value units, between the upper and lower limits; the two
        /// sliders limit each other by this amount.
        /// </summary>
        private int _RangeMinimumSpan = 10;

        private IContainer? components;
        private Label label1 = null!;
        private ImageDropdownList dropdownListGradationType = null!;
        private Label label2 = null!;
        private ThermoSlider thermoSliderMax = null!;
        private Label labelMaxValue = null!;
        private Label labelMinValue = null!;
        private ThermoSlider thermoSliderMin = null!;
        private Label label5 = null!;
        private Label label3 = null!;
        private GradientColorSlider colorSliderLightness = null!;

        protected IndicatorDataSource ReferentialDataSource { get; private set; }
        /// <summary>
        /// Resolves the data source to its unit and then to a suffix; a unit missing from
        /// UnitTypeDescriptions makes the dictionary indexer throw.
        /// </summary>
        protected UnitTypeDescription UnitDesc => UnitTypeDescriptions[SysConsts.IndicatorDataSourceDescriptions[ReferentialDataSource].Unit];
        public int RangeMax
        {
            get => _RangeMax;
            set => _RangeMax = value;
        }
        public int RangeMin
        {
            get => _RangeMin;
            set => _RangeMin = value;
        }
        public int RangeMinimumSpan
        {
            get => _RangeMinimumSpan;
            set => _RangeMinimumSpan = value;
        }

        /// <summary>
        /// Suffix appended to the numbers in the limit labels, one entry per supported unit.
        /// </summary>
        protected readonly Dictionary<IndicatorUnit, UnitTypeDescription> UnitTypeDescriptions = new()
        {
            { IndicatorUnit.None, new(){ UnitText = string.Empty} },
            { IndicatorUnit.Percent, new(){ UnitText = "%" } },
            { IndicatorUnit.Degree, new(){ UnitText = "℃" } },
        };

        public AnalogColorLEDPropertiesPanel()
        {
            InitializeComponent();

            // Each item stores its GradationTypes key as Data; Initialize and the selection
            // handler both depend on that.
            SysConsts.GradationDescriptions.ToList()
                .ForEach(x => dropdownListGradationType.Items.Add(new ImageDropdownList.ItemData(x.Value.SampleImage, x.Value.Name, x.Key)));

            dropdownListGradationType.SelectedIndexChanged += DropdownListGradationType_SelectedIndexChanged;
            thermoSliderMax.ValueChanged += ThermoSliderMax_ValueChanged;
            thermoSliderMin.ValueChanged += ThermoSliderMin_ValueChanged;
            colorSliderLightness.ValueChanged += ColorSliderLightness_ValueChanged;

            // Makes sure the dropdown has a selection before any property is loaded.
            dropdownListGradationType.SelectedIndex = 0;
        }

        public override void Initialize(GenericProperty property)
        {
            base.Initialize(property);
            if (Properties is not AnalogColorLEDProperty prop)
            {
                throw new InvalidOperationException("Invalid property type, expected AnalogColorLEDProperty");
            }

            // Finds the item whose stored key matches the property. If none matches, the code
            // falls back to the first item instead of leaving the dropdown empty.
            var item = dropdownListGradationType.Items.Cast<ImageDropdownList.ItemData>().FirstOrDefault(x => (GradationTypes)x.Data! == prop.GradationType);
            if (item != null)
            {
                dropdownListGradationType.SelectedItem = item;
            }
            else
            {
                dropdownListGradationType.SelectedIndex = 0;
            }
            // Stored integers become slider positions; values outside RangeMin..RangeMax are
            // clamped to the ends.
            thermoSliderMax.Position = GetSliderPosition(prop.MaxValue);
            thermoSliderMin.Position = GetSliderPosition(prop.MinValue);
            colorSliderLightness.Position = prop.Lightness;
        }
        /// <summary>
        /// Needs Properties to already be an AnalogColorLEDProperty, so it must follow Initialize.
        /// The stored source decides which unit suffix the labels show.
        /// </summary>
        public override void SetReferentialDataSource(IndicatorDataSource source)
        {
            if (!SysConsts.IndicatorDataSourceDescriptions.ContainsKey(source))
            {
                throw new ArgumentException("Undefined data source");
            }
            if (Properties is not AnalogColorLEDProperty prop)
            {
                throw new InvalidOperationException("Invalid property type, expected AnalogColorLEDProperty");
            }
            ReferentialDataSource = source;
            UpdateLabels(prop);
        }

        private void DropdownListGradationType_SelectedIndexChanged(object? sender, EventArgs e)
        {
            if (!Initialized)
            {
                return;
            }
            if (Properties is not AnalogColorLEDProperty prop)
            {
                throw new InvalidOperationException("Invalid property type, expected AnalogColorLEDProperty");
            }
            if (dropdownListGradationType.SelectedItem is not ImageDropdownList.ItemData item)
            {
                throw new InvalidOperationException("Invalid item type, expected ItemData");
            }
            // Only a GradationTypes payload is accepted; anything else throws rather than writing
            // a wrong type.
            prop.GradationType = item.Data is GradationTypes grad
                ? grad
                : throw new InvalidOperationException("Invalid data type, expected GradationTypes");
            InvokePropertyChanged(nameof(AnalogColorLEDProperty.GradationType));
        }
        private void ThermoSliderMax_ValueChanged(object? sender, EventArgs e)
        {
            if (!Initialized)
            {
                return;
            }
            if (Properties is not AnalogColorLEDProperty prop)
            {
                throw new InvalidOperationException("Invalid property type, expected AnalogColorLEDProperty");
            }
            // Maps position to value and rounds. For example, with range 0..100, position 0.734
            // gives 73.
            prop.MaxValue = (int)Math.Round(RangeMin + (RangeMax - RangeMin) * thermoSliderMax.Position);
            // Keeps the lower slider at least RangeMinimumSpan below the new maximum. With max 73
            // and span 10, the lower slider's LimitMax becomes 0.63.
            thermoSliderMin.LimitMax = GetSliderPosition(prop.MaxValue - RangeMinimumSpan);
            UpdateLabels(prop);
            InvokePropertyChanged(nameof(AnalogColorLEDProperty.MaxValue));
        }
        private void ThermoSliderMin_ValueChanged(object? sender, EventArgs e)
        {
            if (!Initialized)
            {
                return;
            }
            if (Properties is not AnalogColorLEDProperty prop)
            {
                throw new InvalidOperationException("Invalid property type, expected AnalogColorLEDProperty");
            }
            prop.MinValue = (int)Math.Round(RangeMin + (RangeMax - RangeMin) * thermoSliderMin.Position);
            // Mirror of the max handler. With min 20 and span 10, the upper slider can't go below
            // position 0.30.
            thermoSliderMax.LimitMin = GetSliderPosition(prop.MinValue + RangeMinimumSpan);
            UpdateLabels(prop);
            InvokePropertyChanged(nameof(AnalogColorLEDProperty.MinValue));
        }
        private void ColorSliderLightness_ValueChanged(object? sender, EventArgs e)
        {
            if (!Initialized)
            {
                return;
            }
            if (Properties is not AnalogColorLEDProperty prop)
            {
                throw new InvalidOperationException("Invalid property type, expected AnalogColorLEDProperty");
            }
            // Lightness is stored as the raw 0..1 position, with no mapping to the value range.
            prop.Lightness = colorSliderLightness.Position;
            InvokePropertyChanged(nameof(AnalogColorLEDProperty.Lightness));
        }

        /// <summary>
        /// Both labels are rewritten together, so a change to either limit refreshes both.
        /// </summary>
        private void UpdateLabels(AnalogColorLEDProperty prop)
        {
            labelMaxValue.Text = prop.MaxValue.ToString() + UnitDesc.UnitText;
            labelMinValue.Text = prop.MinValue.ToString() + UnitDesc.UnitText;
        }
        /// <summary>
        /// Inverse of the handlers' mapping. With range 0..100, the value 120 gives 1.2, which is
        /// clamped to 1.0.
        /// </summary>
        private float GetSliderPosition(int value)
        {
            return Math.Clamp((float)(value - RangeMin) / (RangeMax - RangeMin), 0.0f, 1.0f);
        }

        /// <summary>
        /// Releases the designer component container before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds and lays out the child controls. All three sliders start at position 0.5 with the
        /// full 0..1 limits until Initialize sets real values.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            dropdownListGradationType = new ImageDropdownList();
            label2 = new Label();
            thermoSliderMax = new ThermoSlider();
            labelMaxValue = new Label();
            labelMinValue = new Label();
            thermoSliderMin = new ThermoSlider();
            label5 = new Label();
            label3 = new Label();
            colorSliderLightness = new GradientColorSlider();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(3, 0);
            label1.Name = "label1";
            label1.Size = new Size(67, 15);
            label1.TabIndex = 0;
            label1.Text = "グラデーション";
            // 
            // dropdownListGradationType
            // 
            dropdownListGradationType.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            dropdownListGradationType.DrawMode = DrawMode.OwnerDrawVariable;
            dropdownListGradationType.DropDownHeight = 250;
            dropdownListGradationType.DropDownStyle = ComboBoxStyle.DropDownList;
            dropdownListGradationType.FormattingEnabled = true;
            dropdownListGradationType.ImageToTextMargin = 0.1F;
            dropdownListGradationType.IntegralHeight = false;
            dropdownListGradationType.ItemHeightFactor = 1F;
            dropdownListGradationType.LineMargin = 1;
            dropdownListGradationType.Location = new Point(3, 21);
            dropdownListGradationType.Name = "dropdownListGradationType";
            dropdownListGradationType.Size = new Size(289, 24);
            dropdownListGradationType.TabIndex = 1;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(3, 54);
            label2.Name = "label2";
            label2.Size = new Size(31, 15);
            label2.TabIndex = 2;
            label2.Text = "上限";
            // 
            // thermoSliderMax
            // 
            thermoSliderMax.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            thermoSliderMax.BarWidth = 12;
            thermoSliderMax.BorderColor = Color.Black;
            thermoSliderMax.BorderWidth = 1;
            thermoSliderMax.LimitMax = 1F;
            thermoSliderMax.LimitMin = 0F;
            thermoSliderMax.Location = new Point(3, 72);
            thermoSliderMax.Name = "thermoSliderMax";
            thermoSliderMax.Position = 0.5F;
            thermoSliderMax.Size = new Size(289, 26);
            thermoSliderMax.SliderColor = Color.White;
            thermoSliderMax.TabIndex = 3;
            thermoSliderMax.ThermoBarColor = Color.Red;
            thermoSliderMax.ThumbSize = 1.75F;
            thermoSliderMax.Tick = 0.05F;
            thermoSliderMax.TickMark = true;
            // 
            // labelMaxValue
            // 
            labelMaxValue.Location = new Point(42, 54);
            labelMaxValue.Name = "labelMaxValue";
            labelMaxValue.Size = new Size(40, 15);
            labelMaxValue.TabIndex = 4;
            labelMaxValue.Text = "100℃";
            labelMaxValue.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelMinValue
            // 
            labelMinValue.Location = new Point(42, 103);
            labelMinValue.Name = "labelMinValue";
            labelMinValue.Size = new Size(40, 15);
            labelMinValue.TabIndex = 7;
            labelMinValue.Text = "100℃";
            labelMinValue.TextAlign = ContentAlignment.MiddleRight;
            // 
            // thermoSliderMin
            // 
            thermoSliderMin.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            thermoSliderMin.BarWidth = 12;
            thermoSliderMin.BorderColor = Color.Black;
            thermoSliderMin.BorderWidth = 1;
            thermoSliderMin.LimitMax = 1F;
            thermoSliderMin.LimitMin = 0F;
            thermoSliderMin.Location = new Point(3, 121);
            thermoSliderMin.Name = "thermoSliderMin";
            thermoSliderMin.Position = 0.5F;
            thermoSliderMin.Size = new Size(289, 26);
            thermoSliderMin.SliderColor = Color.White;
            thermoSliderMin.TabIndex = 6;
            thermoSliderMin.ThermoBarColor = Color.Red;
            thermoSliderMin.ThumbSize = 1.75F;
            thermoSliderMin.Tick = 0.05F;
            thermoSliderMin.TickMark = true;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(3, 103);
            label5.Name = "label5";
            label5.Size = new Size(31, 15);
            label5.TabIndex = 5;
            label5.Text = "下限";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(3, 152);
            label3.Name = "label3";
            label3.Size = new Size(36, 15);
            label3.TabIndex = 8;
            label3.Text = "明るさ";
            // 
            // colorSliderLightness
            // 
            colorSliderLightness.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            colorSliderLightness.BarWidth = 12;
            colorSliderLightness.BorderColor = Color.Black;
            colorSliderLightness.BorderWidth = 1;
            colorSliderLightness.EndColor = Color.White;
            colorSliderLightness.GradientType = GradientColorSlider.GradientTypes.Linear;
            colorSliderLightness.LimitMax = 1F;
            colorSliderLightness.LimitMin = 0F;
            colorSliderLightness.Location = new Point(3, 170);
            colorSliderLightness.Name = "colorSliderLightness";
            colorSliderLightness.Position = 0.5F;
            colorSliderLightness.Size = new Size(289, 26);
            colorSliderLightness.StartColor = Color.Black;
            colorSliderLightness.TabIndex = 9;
            colorSliderLightness.ThumbSize = 1.75F;
            colorSliderLightness.Tick = 0.05F;
            colorSliderLightness.TickMark = false;
            // 
            // AnalogColorLEDPropertiesPanel
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(colorSliderLightness);
            Controls.Add(label3);
            Controls.Add(labelMinValue);
            Controls.Add(thermoSliderMin);
            Controls.Add(label5);
            Controls.Add(labelMaxValue);
            Controls.Add(thermoSliderMax);
            Controls.Add(label2);
            Controls.Add(dropdownListGradationType);
            Controls.Add(label1);
            Name = "AnalogColorLEDPropertiesPanel";
            Size = new Size(295, 200);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Holds the text suffix shown after numeric values for one unit.
        /// </summary>
        protected class UnitTypeDescription
        {
            public required string UnitText;
        }
    }
}
