using CyneRex.Controls;
using CyneRex.PetiteMonitor.Core;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CyneRex.PetiteMonitor.CommonPanels
{
    /// <summary>
    /// Editor for one colour LED: the data source and, below it, the panel for the source's data
    /// type. It edits the ColorLEDSettings given to Initialize in place.
    /// </summary>
    public class ColorLEDControl : UserControl
    {
        /// <summary>
        /// False until Initialize has finished, so selections made while loading raise nothing.
        /// </summary>
        private bool initialized;

        private Label labelTitle = null!;
        private Label labelDataSource = null!;
        private ImageDropdownList dropdownListDataSource = null!;
        private Panel panelProperties = null!;
        private DigitalColorLEDPropertiesPanel digitalPropertiesPanel = null!;
        private AnalogColorLEDPropertiesPanel analogPropertiesPanel = null!;

        public ColorLEDControl()
        {
            InitializeComponent();

            dropdownListDataSource.SelectedIndexChanged += DropdownListDataSource_SelectedIndexChanged;
            digitalPropertiesPanel.PropertyChanged += PropertiesPanel_PropertyChanged;
            analogPropertiesPanel.PropertyChanged += PropertiesPanel_PropertyChanged;
        }

        /// <summary>
        /// 編集中の設定。The object given to Initialize, edited in place.
        /// </summary>
        public ColorLEDSettings Settings { get; private set; } = new();

        /// <summary>
        /// Raised after the user changed the source or a property.
        /// </summary>
        public event EventHandler? SettingChanged;

        /// <summary>
        /// The title shown at the top (e.g. "LED1").
        /// </summary>
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get => base.Text;
            set
            {
                base.Text = value;
                if (labelTitle != null)
                {
                    labelTitle.Text = value;
                }
            }
        }

        /// <summary>
        /// Lists the sources, selects the stored one and loads both property panels. Raises
        /// nothing. Needs Globals.DataCollector.
        /// </summary>
        public void Initialize(ColorLEDSettings settings)
        {
            initialized = false;
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));

            // Sources a colour LED accepts and a running sensor offers, plus the stored one.
            var acceptable = PetiteMonitorDevice.GetAcceptableDataSources(IndicatorAppearance.ColorLED);
            var available = Globals.DataCollector.AvailableDataSources;
            dropdownListDataSource.Items.Clear();
            foreach (var (source, desc) in SysConsts.IndicatorDataSourceDescriptions)
            {
                if (source == settings.DataSource || (acceptable.Contains(source) && available.Contains(source)))
                {
                    dropdownListDataSource.Items.Add(new ImageDropdownList.ItemData(desc.Icons.FirstOrDefault(), desc.Text, source));
                }
            }
            dropdownListDataSource.SelectedItem = dropdownListDataSource.Items.Cast<ImageDropdownList.ItemData>()
                .FirstOrDefault(x => x.Data is IndicatorDataSource s && s == settings.DataSource);

            digitalPropertiesPanel.LoadProperty(settings.Properties[ColorLEDSettings.DigitalPropertyIndex]);
            analogPropertiesPanel.LoadProperty(settings.Properties[ColorLEDSettings.AnalogPropertyIndex]);
            ShowPropertiesPanel(settings.DataSource);

            initialized = true;
        }

        /// <summary>
        /// True when the device worker can use the setting: the two properties ColorLEDSettings
        /// holds, an ActiveProperty matching the source, a source a colour LED accepts, and colour
        /// keys from SysConsts.DigitalLEDColorList.
        /// </summary>
        public static bool CheckIndicatorSettingStructure(ColorLEDSettings setting)
        {
            if (setting.Properties is not { Length: 2 } props)
            {
                return false;
            }
            if (props[ColorLEDSettings.DigitalPropertyIndex] is not DigitalColorLEDProperty digital
                || props[ColorLEDSettings.AnalogPropertyIndex] is not AnalogColorLEDProperty)
            {
                return false;
            }
            // Checked before GetPropertyIndex, which throws for a source without a description.
            if (!PetiteMonitorDevice.GetAcceptableDataSources(IndicatorAppearance.ColorLED).Contains(setting.DataSource))
            {
                return false;
            }
            if (setting.ActiveProperty != ColorLEDSettings.GetPropertyIndex(setting.DataSource))
            {
                return false;
            }
            return SysConsts.DigitalLEDColorList.ContainsKey(digital.ColorON)
                && SysConsts.DigitalLEDColorList.ContainsKey(digital.ColorOFF);
        }

        private void DropdownListDataSource_SelectedIndexChanged(object? sender, EventArgs e)
        {
            if (!initialized)
            {
                return;
            }
            if (dropdownListDataSource.SelectedItem is not ImageDropdownList.ItemData { Data: IndicatorDataSource source })
            {
                return;
            }
            // Setting DataSource also sets ActiveProperty.
            Settings.DataSource = source;
            ShowPropertiesPanel(source);
            SettingChanged?.Invoke(this, EventArgs.Empty);
        }

        private void PropertiesPanel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            SettingChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Digital panel for Digital, analog panel for Analog, none otherwise (e.g. Const0).
        /// </summary>
        private void ShowPropertiesPanel(IndicatorDataSource source)
        {
            var dataType = SysConsts.IndicatorDataSourceDescriptions[source].DataType;
            if (dataType == IndicatorDataTypes.Analog)
            {
                // The analog panel shows its limits in the unit of the source.
                analogPropertiesPanel.SetReferentialDataSource(source);
            }
            digitalPropertiesPanel.Visible = dataType == IndicatorDataTypes.Digital;
            analogPropertiesPanel.Visible = dataType == IndicatorDataTypes.Analog;
        }

        private void InitializeComponent()
        {
            labelTitle = new Label();
            labelDataSource = new Label();
            dropdownListDataSource = new ImageDropdownList();
            panelProperties = new Panel();
            digitalPropertiesPanel = new DigitalColorLEDPropertiesPanel();
            analogPropertiesPanel = new AnalogColorLEDPropertiesPanel();
            panelProperties.SuspendLayout();
            SuspendLayout();
            // 
            // labelTitle
            // 
            labelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelTitle.Location = new Point(10, 0);
            labelTitle.Name = "labelTitle";
            labelTitle.Size = new Size(224, 20);
            labelTitle.TabIndex = 0;
            labelTitle.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelDataSource
            // 
            labelDataSource.AutoSize = true;
            labelDataSource.Location = new Point(10, 22);
            labelDataSource.Name = "labelDataSource";
            labelDataSource.Size = new Size(67, 15);
            labelDataSource.TabIndex = 1;
            labelDataSource.Text = "表示する情報";
            // 
            // dropdownListDataSource
            // 
            dropdownListDataSource.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            dropdownListDataSource.DrawMode = DrawMode.OwnerDrawVariable;
            dropdownListDataSource.DropDownHeight = 250;
            dropdownListDataSource.DropDownStyle = ComboBoxStyle.DropDownList;
            dropdownListDataSource.FormattingEnabled = true;
            dropdownListDataSource.ImageToTextMargin = 0.3F;
            dropdownListDataSource.IntegralHeight = false;
            dropdownListDataSource.ItemHeightFactor = 1F;
            dropdownListDataSource.LineMargin = 1;
            dropdownListDataSource.Location = new Point(10, 40);
            dropdownListDataSource.Name = "dropdownListDataSource";
            dropdownListDataSource.Size = new Size(224, 24);
            dropdownListDataSource.TabIndex = 2;
            // 
            // panelProperties
            // 
            // Holds the property panel of the chosen source. It is placed 3 pixels left of the list,
            // so the panels' own controls (at x = 3) line up with the list.
            panelProperties.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panelProperties.Controls.Add(analogPropertiesPanel);
            panelProperties.Controls.Add(digitalPropertiesPanel);
            panelProperties.Location = new Point(7, 70);
            panelProperties.Name = "panelProperties";
            panelProperties.Size = new Size(230, 201);
            panelProperties.TabIndex = 3;
            // 
            // digitalPropertiesPanel
            // 
            digitalPropertiesPanel.Dock = DockStyle.Fill;
            digitalPropertiesPanel.Location = new Point(0, 0);
            digitalPropertiesPanel.Name = "digitalPropertiesPanel";
            digitalPropertiesPanel.Size = new Size(230, 201);
            digitalPropertiesPanel.TabIndex = 0;
            digitalPropertiesPanel.Visible = false;
            // 
            // analogPropertiesPanel
            // 
            analogPropertiesPanel.Dock = DockStyle.Fill;
            analogPropertiesPanel.Location = new Point(0, 0);
            analogPropertiesPanel.Name = "analogPropertiesPanel";
            analogPropertiesPanel.Size = new Size(230, 201);
            analogPropertiesPanel.TabIndex = 1;
            analogPropertiesPanel.Visible = false;
            // 
            // ColorLEDControl
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Padding = new Padding(10, 0, 10, 0);
            Controls.Add(panelProperties);
            Controls.Add(dropdownListDataSource);
            Controls.Add(labelDataSource);
            Controls.Add(labelTitle);
            Name = "ColorLEDControl";
            Size = new Size(244, 271);
            Text = "LED";
            panelProperties.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
