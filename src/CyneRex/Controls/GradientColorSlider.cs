using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CyneRex.Controls;

/// <summary>
/// Slider whose bar is a gradient from StartColor (position 0) to EndColor (position 1); the
/// thumb is filled with the colour at its position.
/// </summary>
public class GradientColorSlider : RoundedSimpleSlider
{
    public enum GradientTypes
    {
        Linear,
    }

    public GradientColorSlider()
    {
        InitializeComponent();
    }

    private Color _StartColor = Color.Black;

    public Color StartColor
    {
        get => _StartColor;
        set => SetPropertyAndRedraw(ref _StartColor, value);
    }

    private Color _EndColor = Color.White;

    public Color EndColor
    {
        get => _EndColor;
        set => SetPropertyAndRedraw(ref _EndColor, value);
    }

    private GradientTypes _GradientType = GradientTypes.Linear;

    public GradientTypes GradientType
    {
        get => _GradientType;
        set => SetPropertyAndRedraw(ref _GradientType, value);
    }

    /// <summary>
    /// Colour at a position from 0 to 1. With black to white, 0.5 gives (128, 128, 128).
    /// </summary>
    protected Color GetColorAt(float pos)
    {
        pos = Math.Clamp(pos, 0f, 1f);
        int Lerp(int a, int b) => (int)Math.Round(a + (b - a) * pos);
        return Color.FromArgb(
            Lerp(StartColor.A, EndColor.A),
            Lerp(StartColor.R, EndColor.R),
            Lerp(StartColor.G, EndColor.G),
            Lerp(StartColor.B, EndColor.B));
    }

    protected override void DrawSliderBackground(
        Graphics g,
        int BarWidth_scaled,
        int xLeft,
        int xRight,
        int yTop,
        int yBottom,
        float yCenter,
        float rBar)
    {
        // The end caps left of xLeft and right of xRight take the end colours.
        g.Clear(StartColor);
        using (var endBrush = new SolidBrush(EndColor))
            g.FillRectangle(endBrush, xRight, 0, Width - xRight, Height);

        // A brush of zero width would throw, e.g. while the control is collapsed.
        if (xRight > xLeft)
        {
            var rect = new Rectangle(xLeft, 0, xRight - xLeft, Math.Max(1, Height));
            using var brush = new LinearGradientBrush(rect, StartColor, EndColor, LinearGradientMode.Horizontal);
            // TileFlipX keeps the edge pixels from wrapping to the opposite colour.
            brush.WrapMode = WrapMode.TileFlipX;
            g.FillRectangle(brush, rect);
        }
    }

    protected override Color GetThumbColor()
    {
        return GetColorAt(Position);
    }

    #region Win Form Component Designer

    private System.ComponentModel.IContainer? components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        AutoScaleMode = AutoScaleMode.Font;
    }

    #endregion
}
