/*
 * Edits a DigitalColorLEDProperty through two colour drop-downs and a lightness slider. The
 * constructor fills both lists with one item per SysConsts.DigitalLEDColorList key, each carrying
 * the int key as its data, and then attaches the handlers. LoadProperty in the base runs
 * Initialize while Initialized is false, so the selections it makes are ignored by the handlers.
 * After that, each user change is written into the stored property, and PropertyChanged is raised
 * with the member name, which ColorLEDControl passes on as SettingChanged.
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
    /// <summary>
    /// Editor for DigitalColorLEDProperty. It holds the ON and OFF colours (keys of
    /// SysConsts.DigitalLEDColorList) and the lightness.
    /// </summary>
    public class DigitalColorLEDPropertiesPanel : GenericPropertiesPanel
    {
        /// <summary>
        /// One swatch per colour key, made once and shared by all panels.
        /// </summary>
        private static readonly Dictionary<int, Bitmap> ColorSwatches = SysConsts.DigitalLEDColorList.Keys
            .ToDictionary(key => key, key => CreateSwatch(SysConsts.DigitalLEDColorList[key].Color));

        private Label label1 = null!;
        private ImageDropdownList dropdownListColorON = null!;
        private Label label2 = null!;
        private ImageDropdownList dropdownListColorOFF = null!;
        private Label label3 = null!;
        private GradientColorSlider colorSliderLightness = null!;

        /// <summary>
        /// Handlers are attached only after InitializeComponent and the list filling, so the
        /// designer's slider Position of 0.5 writes nothing.
        /// </summary>
        public DigitalColorLEDPropertiesPanel()
        {
            InitializeComponent();

            foreach (var (key, color) in SysConsts.DigitalLEDColorList)
            {
                // Both lists share the same cached Bitmap for a key; the int key is what
                // SelectColor matches and what the handlers read back.
                dropdownListColorON.Items.Add(new ImageDropdownList.ItemData(ColorSwatches[key], color.Name, key));
                dropdownListColorOFF.Items.Add(new ImageDropdownList.ItemData(ColorSwatches[key], color.Name, key));
            }

            dropdownListColorON.SelectedIndexChanged += DropdownListColorON_SelectedIndexChanged;
            dropdownListColorOFF.SelectedIndexChanged += DropdownListColorOFF_SelectedIndexChanged;
            colorSliderLightness.ValueChanged += ColorSliderLightness_ValueChanged;
        }

        /// <summary>
        /// The base stores the property before the type check, so a wrong type throws with
        /// Properties already pointing at it.
        /// </summary>
        public override void Initialize(GenericProperty property)
        {
            base.Initialize(property);
            if (Properties is not DigitalColorLEDProperty prop)
            {
                throw new InvalidOperationException("Invalid property type, expected DigitalColorLEDProperty");
            }

            // A key missing from the list selects nothing rather than showing another colour.
            SelectColor(dropdownListColorON, prop.ColorON);
            SelectColor(dropdownListColorOFF, prop.ColorOFF);
            // The slider runs from LimitMin 0 to LimitMax 1, the same 0..1 range as Lightness, so
            // the value is copied unchanged.
            colorSliderLightness.Position = prop.Lightness;
        }

        private static void SelectColor(ImageDropdownList list, int key)
        {
            // Matches on the boxed int in Data; no match gives null, which clears the selection.
            list.SelectedItem = list.Items.Cast<ImageDropdownList.ItemData>().FirstOrDefault(x => x.Data is int k && k == key);
        }

        private void DropdownListColorON_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // Ignored while loading, so loading never writes to the property.
            if (!Initialized)
            {
                return;
            }
            if (Properties is not DigitalColorLEDProperty prop)
            {
                throw new InvalidOperationException("Invalid property type, expected DigitalColorLEDProperty");
            }
            // A cleared selection writes nothing, so the stored key stays.
            if (dropdownListColorON.SelectedItem is not ImageDropdownList.ItemData item)
            {
                return;
            }
            // Items hold only int keys added in the constructor, so the throw fires only if
            // non-int items are put in the list.
            prop.ColorON = item.Data is int key
                ? key
                : throw new InvalidOperationException("Invalid data type, expected int");
            InvokePropertyChanged(nameof(DigitalColorLEDProperty.ColorON));
        }
        /// <summary>
        /// Same steps as the ON handler, for ColorOFF.
        /// </summary>
        private void DropdownListColorOFF_SelectedIndexChanged(object? sender, EventArgs e)
        {
            if (!Initialized)
            {
                return;
            }
            if (Properties is not DigitalColorLEDProperty prop)
            {
                throw new InvalidOperationException("Invalid property type, expected DigitalColorLEDProperty");
            }
            if (dropdownListColorOFF.SelectedItem is not ImageDropdownList.ItemData item)
            {
                return;
            }
            prop.ColorOFF = item.Data is int key
                ? key
                : throw new InvalidOperationException("Invalid data type, expected int");
            InvokePropertyChanged(nameof(DigitalColorLEDProperty.ColorOFF));
        }
        private void ColorSliderLightness_ValueChanged(object? sender, EventArgs e)
        {
            if (!Initialized)
            {
                return;
            }
            if (Properties is not DigitalColorLEDProperty prop)
            {
                throw new InvalidOperationException("Invalid property type, expected DigitalColorLEDProperty");
            }
            // Stored directly as the slider position, as in the analog panel.
            prop.Lightness = colorSliderLightness.Position;
            InvokePropertyChanged(nameof(DigitalColorLEDProperty.Lightness));
        }

        /// <summary>
        /// 16x16 square of the colour with a grey frame, so black and white stay visible.
        /// </summary>
        private static Bitmap CreateSwatch(Color color)
        {
            // The bitmap is not disposed here; the static ColorSwatches dictionary keeps it for
            // all panels.
            var bmp = new Bitmap(16, 16);
            using var g = Graphics.FromImage(bmp);
            using var brush = new SolidBrush(color);
            g.FillRectangle(brush, 0, 0, 16, 16);
            // A 1-pixel pen on a width of 15 covers pixels 0 to 15, so the frame fills the outer
            // edge of the 16x16 bitmap.
            g.DrawRectangle(Pens.Gray, 0, 0, 15, 15);
            return bmp;
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            dropdownListColorON = new ImageDropdownList();
            label2 = new Label();
            dropdownListColorOFF = new ImageDropdownList();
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
            label1.Text = "点灯時の色";
            // 
            // dropdownListColorON
            // 
            dropdownListColorON.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            dropdownListColorON.DrawMode = DrawMode.OwnerDrawVariable;
            dropdownListColorON.DropDownHeight = 250;
            dropdownListColorON.DropDownStyle = ComboBoxStyle.DropDownList;
            dropdownListColorON.FormattingEnabled = true;
            dropdownListColorON.ImageToTextMargin = 0.3F;
            dropdownListColorON.IntegralHeight = false;
            dropdownListColorON.ItemHeightFactor = 1F;
            dropdownListColorON.LineMargin = 1;
            dropdownListColorON.Location = new Point(3, 21);
            dropdownListColorON.Name = "dropdownListColorON";
            dropdownListColorON.Size = new Size(289, 24);
            dropdownListColorON.TabIndex = 1;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(3, 54);
            label2.Name = "label2";
            label2.Size = new Size(67, 15);
            label2.TabIndex = 2;
            label2.Text = "消灯時の色";
            // 
            // dropdownListColorOFF
            // 
            dropdownListColorOFF.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            dropdownListColorOFF.DrawMode = DrawMode.OwnerDrawVariable;
            dropdownListColorOFF.DropDownHeight = 250;
            dropdownListColorOFF.DropDownStyle = ComboBoxStyle.DropDownList;
            dropdownListColorOFF.FormattingEnabled = true;
            dropdownListColorOFF.ImageToTextMargin = 0.3F;
            dropdownListColorOFF.IntegralHeight = false;
            dropdownListColorOFF.ItemHeightFactor = 1F;
            dropdownListColorOFF.LineMargin = 1;
            dropdownListColorOFF.Location = new Point(3, 75);
            dropdownListColorOFF.Name = "dropdownListColorOFF";
            dropdownListColorOFF.Size = new Size(289, 24);
            dropdownListColorOFF.TabIndex = 3;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(3, 108);
            label3.Name = "label3";
            label3.Size = new Size(36, 15);
            label3.TabIndex = 4;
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
            colorSliderLightness.Location = new Point(3, 126);
            colorSliderLightness.Name = "colorSliderLightness";
            colorSliderLightness.Position = 0.5F;
            colorSliderLightness.Size = new Size(289, 26);
            colorSliderLightness.StartColor = Color.Black;
            colorSliderLightness.TabIndex = 5;
            colorSliderLightness.ThumbSize = 1.75F;
            colorSliderLightness.Tick = 0.05F;
            colorSliderLightness.TickMark = false;
            // 
            // DigitalColorLEDPropertiesPanel
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(colorSliderLightness);
            Controls.Add(label3);
            Controls.Add(dropdownListColorOFF);
            Controls.Add(label2);
            Controls.Add(dropdownListColorON);
            Controls.Add(label1);
            Name = "DigitalColorLEDPropertiesPanel";
            Size = new Size(295, 200);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
