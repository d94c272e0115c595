/*
 * A horizontal slider control that draws itself entirely in OnPaint: a rounded bar whose end
 * centres are sliderLeft and sliderRight, optional tick marks every Tick, and a round thumb at
 * Position, a fraction from 0 to 1 mapped linearly onto that span. Mouse clicks and drags and the
 * arrow keys turn into new Position values clamped to LimitMin..LimitMax. Most setters go through
 * SetPropertyAndRedraw, so only a changed value repaints. Sizes given in logical pixels are
 * multiplied by scale, the DPI factor read once in the constructor, and subclasses change the bar
 * fill and thumb color through DrawSliderBackground and GetThumbColor.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CyneRex.Controls;

public class RoundedSimpleSlider : UserControl
{
    public RoundedSimpleSlider()
    {
        InitializeComponent();
        // UserPaint with AllPaintingInWmPaint and double buffering leaves all drawing to OnPaint
        // on an off-screen buffer.
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);

        // Reading Handle creates the window if needed; scale is 1 at 96 DPI and 1.5 at 144 DPI.
        using var g = Graphics.FromHwnd(Handle);
        scale = g.DpiX / 96f;
    }

    #region properties

    private int _BarWidth = 12;

    public int BarWidth
    {
        get => _BarWidth;
        set => SetPropertyAndRedraw(ref _BarWidth, value);
    }

    /// <summary>
    /// Thumb diameter as a multiple of the scaled bar width: BarWidth 12 at scale 1 gives a thumb
    /// 21 px across.
    /// </summary>
    private float _ThumbSize = 1.75f;

    public float ThumbSize
    {
        get => _ThumbSize;
        set => SetPropertyAndRedraw(ref _ThumbSize, value);
    }

    private int _BorderWidth = 1;

    public int BorderWidth
    {
        get => _BorderWidth;
        set => SetPropertyAndRedraw(ref _BorderWidth, value);
    }

    private Color _BorderColor = Color.Black;

    public Color BorderColor
    {
        get => _BorderColor;
        set => SetPropertyAndRedraw(ref _BorderColor, value);
    }

    private Color _SliderColor = Color.White;

    public Color SliderColor
    {
        get => _SliderColor;
        set => SetPropertyAndRedraw(ref _SliderColor, value);
    }

    private float _Position = 0.5f;

    public float Position
    {
        get => _Position;
        set
        {
            // ValueChanged is raised on every set, even when the value is unchanged and no redraw
            // happens; the setter itself does not clamp.
            SetPropertyAndRedraw(ref _Position, value);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler? ValueChanged;

    private float _LimitMin = 0;

    public float LimitMin
    {
        get => _LimitMin;
        set
        {
            // Only moves Position when it now lies outside the limit; the limit change alone does
            // not repaint.
            _LimitMin = value;
            if (Position < LimitMin)
                Position = LimitMin;
        }
    }

    private float _LimitMax = 1;

    public float LimitMax
    {
        get => _LimitMax;
        set
        {
            _LimitMax = value;
            if (Position > LimitMax)
                Position = LimitMax;
        }
    }

    /// <summary>
    /// Also the keyboard step size.
    /// </summary>
    private float _Tick = 0.05f;

    public float Tick
    {
        get => _Tick;
        set => SetPropertyAndRedraw(ref _Tick, value);
    }

    private bool _TickMark = true;

    public bool TickMark
    {
        get => _TickMark;
        set => SetPropertyAndRedraw(ref _TickMark, value);
    }

    protected void SetPropertyAndRedraw<T>(ref T field, T value)
    {
        if (!EqualityComparer<T>.Default.Equals(field, value))
        {
            field = value;
            Invalidate();
        }
    }

    # endregion

    # region Render drawing

    protected float scale;
    protected const int marginSide = 10;

    /// <summary>
    /// Left end of travel: room for the bar's rounded cap plus border, or for half the thumb,
    /// whichever is larger. BarWidth 12, scale 1, BorderWidth 1 and ThumbSize 1.75 give max(7, 11)
    /// = 11.
    /// </summary>
    protected int sliderLeft => Math.Max(
            (int)Math.Ceiling(BarWidth * scale / 2f + BorderWidth),
            (int)Math.Ceiling(BarWidth * scale / 2f * ThumbSize));

    /// <summary>
    /// Mirrors the left margin from the last pixel column; Width 374 gives 374 - 11 - 1 = 362.
    /// </summary>
    protected int sliderRight => Width - sliderLeft - 1;

    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
        Invalidate();
    }

    protected PointF GetThumbPosition(float pos)
    {
        int mleft = sliderLeft;
        int mright = sliderRight;
        int height = Height;

        // X is rounded to a whole pixel: with travel 11..362, pos 0.25 gives 11 + round(87.75) =
        // 99.
        int x = mleft + (int)Math.Round((mright - mleft) * pos);
        float y = height / 2f;
        return new PointF(x, y);
    }

    protected PointF GetThumbPosition() => GetThumbPosition(Position);

    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics;
        int BarWidth_scaled = (int)(BarWidth * scale);
        int xLeft = sliderLeft;
        int xRight = sliderRight;
        int yTop = 0;
        int yBottom = Height;
        float yCenter = Height / 2f;
        float rBar = BarWidth_scaled / 2f;

        // The background is drawn without antialiasing; the bar, ticks and thumb that follow use
        // it.
        g.SmoothingMode = SmoothingMode.None;

        DrawSliderBackground(g, BarWidth_scaled, xLeft, xRight, yTop, yBottom, yCenter, rBar);

        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.PixelOffsetMode = PixelOffsetMode.Default;

        // A stadium outline: the left half circle, the top edge, the right half circle, then the
        // bottom edge, with circle centres at xLeft and xRight.
        using (var pathBar = new GraphicsPath())
        {
            var rectLeft = new RectangleF(xLeft - rBar, yCenter - rBar, BarWidth_scaled, BarWidth_scaled);
            var rectRight = new RectangleF(xRight - rBar, yCenter - rBar, BarWidth_scaled, BarWidth_scaled);

            pathBar.AddArc(rectLeft, 90, 180);
            pathBar.AddLine((rectLeft.Left + rectLeft.Right) / 2, rectLeft.Top, (rectRight.Left + rectRight.Right) / 2, rectRight.Top);
            pathBar.AddArc(rectRight, -90, 180);
            pathBar.AddLine((rectRight.Left + rectRight.Right) / 2, rectRight.Bottom, (rectLeft.Left + rectLeft.Right) / 2, rectLeft.Bottom);

            using (var outerRegion = (GraphicsPath)pathBar.Clone())
            {
                // With the default alternate fill mode, the bar's inside lies in both shapes and
                // is left unfilled, so this paints BackColor over everything outside the rounded
                // bar; the rectangle runs one pixel past each edge so the control's edges are
                // covered too.
                outerRegion.AddRectangle(new Rectangle(-1, -1, Width + 2, Height + 2));
                using (var brush = new SolidBrush(BackColor))
                {
                    g.PixelOffsetMode = PixelOffsetMode.Half;
                    g.FillPath(brush, outerRegion);
                }
            }

            g.PixelOffsetMode = PixelOffsetMode.Default;

            // No border when its width is zero or its color is Transparent.
            if (BorderWidth > 0 && BorderColor != Color.Transparent)
            {
                using (var pen = new Pen(BorderColor, BorderWidth * scale))
                {
                    g.DrawPath(pen, pathBar);
                }
            }
        }

        // Draw Tick
        if (TickMark)
        {
            var orign_smode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.Default;
            using (var pen = new Pen(BorderColor, 1))
            {
                // Marks go at i * Tick for i = 0..TickCount: Tick 0.25 gives 5 marks, while 0.3
                // gives 4 ending at 0.9, short of the right end.
                int TickCount = (int)(1 / Tick);
                for (int i = 0; i <= TickCount; i++)
                {
                    var iter_pos = GetThumbPosition(i * Tick);
                    // Each mark spans 40% of the bar thickness, centred on it.
                    g.DrawLine(pen, iter_pos.X, iter_pos.Y - rBar * 0.2f, iter_pos.X, iter_pos.Y + rBar * 0.2f);
                }
            }
            g.SmoothingMode = orign_smode;
        }

        // Draw thumb
        var posThumb = GetThumbPosition();
        float rThumb = (BarWidth_scaled * ThumbSize) / 2f;
        Color colorBorder;

        // Focus shows as a highlight-colored thumb border plus a dotted inner ring.
        if (Focused)
        {
            colorBorder = SystemColors.Highlight;
        }
        else
        {
            colorBorder = BorderColor;
        }

        var thumbColor = GetThumbColor();

        // At least 1 px wide, so the thumb keeps an outline when BorderWidth is 0.
        using (var pen = new Pen(colorBorder, Math.Max(1f, BorderWidth * scale)))
        using (var fillBrush = new SolidBrush(thumbColor))
        {
            var rect = new RectangleF(posThumb.X - rThumb, yCenter - rThumb, rThumb * 2, rThumb * 2);
            g.FillEllipse(fillBrush, rect);
            g.DrawEllipse(pen, rect);
        }

        if (Focused)
        {
            using var pen = new Pen(Color.Black, 1f);
            pen.DashStyle = DashStyle.Dot;
            // Inset 2 px inside the thumb edge.
            var rect = new RectangleF(posThumb.X - rThumb + 2, yCenter - rThumb + 2, rThumb * 2 - 4, rThumb * 2 - 4);
            g.DrawEllipse(pen, rect);
        }

        if (!Enabled)
        {
            // A wash of BackColor at alpha 192 of 255 over everything drawn.
            DrawDisableMask(g);
        }
    }

    protected virtual void DrawSliderBackground(
        Graphics g,
        int BarWidth_scaled,
        int xLeft,
        int xRight,
        int yTop,
        int yBottom,
        float yCenter,
        float rBar)
    {
        // Fills the whole control; the BackColor mask drawn afterwards leaves this color only
        // inside the bar.
        g.Clear(SliderColor);
    }

    protected virtual Color GetThumbColor()
    {
        return SliderColor;
    }

    protected void DrawDisableMask(Graphics g)
    {
        using (var mask = new SolidBrush(Color.FromArgb(192, BackColor)))
            g.FillRectangle(mask, 0, 0, Width, Height);
    }

    /// <summary>
    /// Nothing is erased here, so DrawSliderBackground must cover every pixel, as both shown
    /// versions do with Clear.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
        // For solving flickering issue.
    }

    # endregion

    # region Mouse Interaction

    /// <summary>
    /// Outside the travel the fraction is 0 or 1, inside it is linear, then it is held to the
    /// limits: with travel 11..362, x = 99 gives 88 / 351 ≈ 0.2507.
    /// </summary>
    float CalcPosition(int x)
    {
        int mleft = sliderLeft;
        int mright = sliderRight;
        float pos;

        if (x < mleft)
            pos = 0;
        else if (x > mright)
            pos = 1;
        else
            pos = (float)(x - mleft) / (float)(mright - mleft);

        pos = Math.Clamp(pos, LimitMin, LimitMax);

        return pos;
    }

    /// <summary>
    /// Pixels from the thumb centre to the grab point, so a drag doesn't make the thumb jump to the
    /// pointer.
    /// </summary>
    int MouseDraggingOffset = 0;

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);

        var ClickXY = e.Location;
        var ThumbXY = GetThumbPosition();
        var rThumb = BarWidth * scale * ThumbSize / 2;

        // Squared distances are compared, so no square root is needed: a click outside the thumb
        // circle jumps there and drags from the centre, a click inside keeps its offset.
        if ((ClickXY.X - ThumbXY.X) * (ClickXY.X - ThumbXY.X)
            + (ClickXY.Y - ThumbXY.Y) * (ClickXY.Y - ThumbXY.Y)
            > rThumb * rThumb)
        {
            Position = CalcPosition(ClickXY.X);
            MouseDraggingOffset = 0;
        }
        else
        {
            MouseDraggingOffset = (int)(ClickXY.X - ThumbXY.X);
        }
        // Dragging continues until OnMouseUp, whichever branch ran.
        ThumbDragging = true;
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        ThumbDragging = false;
    }

    bool ThumbDragging = false;

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);

        if (ThumbDragging)
        {
            // Grabbing 4 px right of the centre and moving to x = 103 places the centre at
            // CalcPosition(99).
            Position = CalcPosition(e.Location.X - MouseDraggingOffset);
        }
    }

    # endregion

    # region Keyboard Interaction

    /// <summary>
    /// Arrow keys count as input keys so they reach OnKeyDown instead of moving focus.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
    {
        switch (keyData)
        {
            case Keys.Left:
            case Keys.Right:
            case Keys.Up:
            case Keys.Down:
            return true;
        }

        return false;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (Focused)
        {
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Down)
            {
                // Snaps to the nearest tick before stepping: with Tick 0.25 and Position 0.3,
                // round(1.2) = 1, so Left gives 0 and Right gives 0.5, each then held to 0..1 and
                // the limits.
                int TickCount = (int)Math.Round(Position / Tick);
                TickCount--;
                Position = Math.Clamp(Math.Clamp(TickCount * Tick, 0, 1), LimitMin, LimitMax);
            }
            else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Up)
            {
                int TickCount = (int)Math.Round(Position / Tick);
                TickCount++;
                Position = Math.Clamp(Math.Clamp(TickCount * Tick, 0, 1), LimitMin, LimitMax);
            }
        }
    }

    protected override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);
        // Repaints so the focus colors and ring appear.
        Invalidate();
    }

    protected override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);
        // Repaints so the focus colors and ring go away.
        Invalidate();
    }

    # endregion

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
        SuspendLayout();
        // 
        // GradientColorSlider
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        Name = "GradientColorSlider";
        Size = new Size(374, 58);
        ResumeLayout(false);
    }

    #endregion

    #endregion
}
