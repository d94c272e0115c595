/*
 * A slider whose bar is filled in ThermoBarColor from the left up to the thumb and in SliderColor
 * beyond it; layout, input and the thumb come unchanged from RoundedSimpleSlider.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CyneRex.Controls;

public class ThermoSlider : RoundedSimpleSlider
{
    public ThermoSlider()
    {
        InitializeComponent();
    }

    private Color _ThermoBarColor = Color.Red;

    public Color ThermoBarColor
    {
        get => _ThermoBarColor;
        set => SetPropertyAndRedraw(ref _ThermoBarColor, value);
    }

    /// <summary>
    /// Fills from x = 0, not xLeft, across the full height; the base BackColor mask trims it to the
    /// rounded bar, so the left cap is always colored. A thumb at x 187 colors columns 0 to 186.
    /// </summary>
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
        g.Clear(SliderColor);

        var posThumb = GetThumbPosition(Position);

        using (var barBrush = new SolidBrush(ThermoBarColor))
            g.FillRectangle(barBrush, 0, 0, posThumb.X, Height);
    }

    #region Win Form Component Designer

    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer 產生的程式碼

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        AutoScaleMode = AutoScaleMode.Font;
    }

    #endregion

    #endregion
}
