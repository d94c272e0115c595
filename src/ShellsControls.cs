// TEMPORARY shells so the build is green; each is replaced by its real file.
using CyneRex.PetiteMonitor.Core;
namespace CyneRex.Controls
{
    public class ImageDropdownList : ComboBox
    {
        public class ItemData(Image image, string text, object? data) { public Image Image = image; public string Text = text; public object? Data { get; } = data; }
        public float ImageToTextMargin { get; set; }
        public float ItemHeightFactor { get; set; }
        public int LineMargin { get; set; }
    }
    public class GradientColorSlider : RoundedSimpleSlider
    {
        public enum GradientTypes { Linear }
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
        public GradientTypes GradientType { get; set; }
    }
}
namespace CyneRex.PetiteMonitor.CommonPanels
{
    public class GenericPropertiesPanel : UserControl
    {
        public GenericProperty? Properties { get; private set; }
        public bool Initialized { get; private set; }
        public virtual void Initialize(GenericProperty property) { Properties = property; Initialized = true; }
        public virtual void SetReferentialDataSource(IndicatorDataSource source) { }
        public event EventHandler? PropertyChanged;
        protected void InvokePropertyChanged(string name) => PropertyChanged?.Invoke(this, EventArgs.Empty);
    }
    public class ColorLEDControl : UserControl
    {
        public ColorLEDSettings Settings { get; private set; } = new();
        public event EventHandler? SettingChanged;
        public void Initialize(ColorLEDSettings settings) { Settings = settings; SettingChanged?.Invoke(this, EventArgs.Empty); }
        public static bool CheckIndicatorSettingStructure(ColorLEDSettings s) => true;
    }
}
