/*
 * Shows three color LED settings controls in a row above a picture box. A 50 ms timer redraws an
 * offscreen buffer with the device image fitted to the area below that row, a tinted glow for each
 * indicator, and lines from each LED up to its column. When an LED control reports a change, its
 * settings go back into the matching IndicatorSettings slot and the panel raises its own change.
 * Initialize must set the owner device before the first draw, since DrawDeviceImage throws without
 * one.
 */
using CyneRex.PetiteMonitor.CommonPanels;
using CyneRex.PetiteMonitor.Core;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace CyneRex.PetiteMonitor.Devices.Smart;

public partial class ControlPanel : DeviceControlPanel
{
  /// <summary>
  /// Border color
  /// </summary>
  private readonly Color colBorder = Color.DarkGray;
  /// <summary>
  /// Device image
  /// </summary>
  private Bitmap bmpDeviceImage;
  /// <summary>
  /// Glow image
  /// </summary>
  private Bitmap bmpGlow;
  /// <summary>
  /// Off buffer image
  /// </summary>
  private Bitmap bmpBuffer;
  /// <summary>
  /// Timer
  /// </summary>
  private System.Windows.Forms.Timer timer;
  /// <summary>
  /// Pos of LEDs
  /// </summary>
  private readonly PointF[] posLEDs = [new PointF(220, 150), new PointF(440, 150), new PointF(660, 150)];
  /// <summary>
  /// Constructor
  /// </summary>
  public ControlPanel()
  {
    // The child controls must exist before the buffer is attached, and Width and Height here are
    // still the designer size.
    InitializeComponent();

    //Load image
    bmpDeviceImage = Resources.DeviceImage;

    // The glow is one sprite, drawn once per indicator and tinted at draw time by a color matrix.
    bmpGlow = Resources.Glow;

    //Create buffer
    bmpBuffer = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);
    // The picture box shows this bitmap object itself, so each redraw paints into it in place and
    // then only needs a Refresh.
    pictureBoxDeviceImage.Image = bmpBuffer;

    //Create and start timer
    timer = new System.Windows.Forms.Timer();
    // 50 ms gives about 20 redraws per second.
    timer.Interval = 50;
    timer.Tick += Timer_Tick;
    // The timer is never started in the designer, so DrawDeviceImage does not run without an owner
    // device. DesignMode is not set yet in a constructor.
    if (System.ComponentModel.LicenseManager.UsageMode != System.ComponentModel.LicenseUsageMode.Designtime)
      timer.Start();

    SizeChanged += ControlPanel_SizeChanged;
    Disposed += ControlPanel_Disposed;
  }
  /// <summary>
  /// Initialize
  /// </summary>
  /// <param name="owner"></param>
  public override void Initialize(PetiteMonitorDevice owner)
  {
    base.Initialize(owner);
    if (Settings is not Setting settings)
      throw new InvalidCastException("Invalid settings type, expected Setting");

    // Slots 0 to 2 belong to ledControl1 to ledControl3 in that order, and the change handlers
    // write back to the same indices.
    if (settings.IndicatorSettings[0] is not ColorLEDSettings settings1)
      throw new InvalidCastException("Invalid settings type, expected ColorLEDSettings");
    if (settings.IndicatorSettings[1] is not ColorLEDSettings settings2)
      throw new InvalidCastException("Invalid settings type, expected ColorLEDSettings");
    if (settings.IndicatorSettings[2] is not ColorLEDSettings settings3)
      throw new InvalidCastException("Invalid settings type, expected ColorLEDSettings");

    ledControl1.Initialize(settings1);
    ledControl2.Initialize(settings2);
    ledControl3.Initialize(settings3);

    ledControl1.SettingChanged += LedControl1_SettingChanged;
    ledControl2.SettingChanged += LedControl2_SettingChanged;
    ledControl3.SettingChanged += LedControl3_SettingChanged;
  }

  /// <summary>
  /// Timer tick
  /// </summary>
  private void Timer_Tick(object? sender, EventArgs e)
  {
    // Skips all drawing while the panel has zero size or the form is hidden.
    if (Width == 0 || Height == 0 || !IsFormVisible)
      return;

    DrawDeviceImage();
    pictureBoxDeviceImage.Refresh();
  }

  /// <summary>
  /// Size changed
  /// </summary>
  private void ControlPanel_SizeChanged(object? sender, EventArgs e)
  {
    if (Width <= 0 || Height <= 0)
      return;

    // The old buffer is kept until the picture box points at the new one, so the box never shows a
    // disposed bitmap.
    var bmpTemp = bmpBuffer;
    bmpBuffer = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);

    DrawDeviceImage();

    pictureBoxDeviceImage.Image = bmpBuffer;
    pictureBoxDeviceImage.Refresh();
    
    bmpTemp.Dispose();
  }

  /// <summary>
  /// Disposed
  /// </summary>
  private void ControlPanel_Disposed(object? sender, EventArgs e)
  {
    timer.Stop();
    timer.Dispose();
    bmpBuffer.Dispose();
  }

  /// <summary>
  /// LED1 setting changed
  /// </summary>
  private void LedControl1_SettingChanged(object? sender, EventArgs e)
  {
    if (Settings is not Setting settings)
      throw new InvalidCastException("Invalid settings type, expected Setting");

    // The control's current settings replace slot 0 before the panel's own change is raised, so
    // listeners read the updated value.
    settings.IndicatorSettings[0] = ledControl1.Settings;
    InvokeSettingChanged();
  }
  
  /// <summary>
  /// LED2 setting changed
  /// </summary>
  private void LedControl2_SettingChanged(object? sender, EventArgs e)
  {
    if (Settings is not Setting settings)
      throw new InvalidCastException("Invalid settings type, expected Setting");

    settings.IndicatorSettings[1] = ledControl2.Settings;
    InvokeSettingChanged();
  }
  
  /// <summary>
  /// LED3 setting changed
  /// </summary>
  private void LedControl3_SettingChanged(object? sender, EventArgs e)
  {
    if (Settings is not Setting settings)
      throw new InvalidCastException("Invalid settings type, expected Setting");

    settings.IndicatorSettings[2] = ledControl3.Settings;
    InvokeSettingChanged();
  }

  /// <summary>
  /// Draw device image
  /// </summary>
  private void DrawDeviceImage()
  {
    if (OwnerDevice == null)
      throw new InvalidOperationException("OwnerDevice is not set");

    using var g = Graphics.FromImage(bmpBuffer);
    g.SmoothingMode = SmoothingMode.AntiAlias;
    g.InterpolationMode = InterpolationMode.NearestNeighbor;
    g.Clear(BackColor);

    // The draw area is the part left below the LED row. This is the picture box's own size, and
    // the buffer's origin is the box's top-left.
    var rcDraw = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height - tableLayoutPanel1.Height);

    // Size of the original image
    Size imageSize = bmpDeviceImage.Size;

    // The smaller ratio fits the whole image and keeps its aspect. For example, a 1000x500 image
    // in a 750x383 area gives scale 0.75, so it is drawn at 750x375 and centered 4 pixels down.
    float scaleX = (float)rcDraw.Width / imageSize.Width;
    float scaleY = (float)rcDraw.Height / imageSize.Height;
    float scale = Math.Min(scaleX, scaleY);

    SizeF size = new SizeF(imageSize.Width * scale, imageSize.Height * scale);
    RectangleF rectangle = new RectangleF(
        rcDraw.Left + (rcDraw.Width - size.Width) / 2,
        rcDraw.Top + (rcDraw.Height - size.Height) / 2,
        size.Width,
        size.Height);

    g.DrawImage(bmpDeviceImage, rectangle);

    // Coordinate to frame coordinate conversion
    var centerOfImage = new PointF(imageSize.Width / 2f, imageSize.Height / 2f);
    var centerOfFrame = rectangle.Location + new SizeF(size.Width / 2, size.Height / 2);

    // draw glow
    PointF[] coords = new PointF[OwnerDevice.NumIndicators];
    for (int i = 0; i < OwnerDevice.NumIndicators; i++)
    {
      float diffX = posLEDs[i].X - centerOfImage.X;
      float diffY = posLEDs[i].Y - centerOfImage.Y;

      diffX *= scale;
      diffY *= scale;

      var x = centerOfFrame.X + diffX;
      var y = centerOfFrame.Y + diffY;
      coords[i] = new PointF(x, y);
    }

    for (int i = 0; i < OwnerDevice.NumIndicators; i++)
    {
      var prop = OwnerDevice.GetIndicatorProperty(i);
      var pos = coords[i];
      // The glow's 200-pixel size is in image pixels, so it shrinks and grows with the device
      // image.
      float dimension = 200 * scale;

      var now = DateTime.Now;
      if (OwnerDevice.GetIndicatorPreview(i, now, prop.datatype, prop.property) is not (Color color, float stage))
        throw new InvalidCastException("Invalid preview data type, expected (Color, float)");
      // Stage dims the color. The channels are then rescaled so the brightest is near 255, and
      // shade keeps the brightness. For example, (200,100,0) at stage 0.5 becomes (100,50,0), with
      // shade about 0.39, and then roughly (255,127,0). Black turns into white with shade 0.
      color = Color.FromArgb((int)(color.R * stage), (int)(color.G * stage), (int)(color.B * stage));
      byte maxVal = Math.Max(Math.Max(color.R, color.G), color.B);
      float shade = (float)maxVal / 0xff;
      if (maxVal > 0)
        color = Color.FromArgb((int)(color.R / shade), (int)(color.G / shade), (int)(color.B / shade));
      else
        color = Color.FromArgb(0xff, 0xff, 0xff);

      float ratioR = (float)color.R / 0xff;
      float ratioG = (float)color.G / 0xff;
      float ratioB = (float)color.B / 0xff;

      var colorMatrix = new ColorMatrix();
      colorMatrix.Matrix00 = ratioR;
      colorMatrix.Matrix11 = ratioG;
      colorMatrix.Matrix22 = ratioB;
      // Alpha is shade^0.8 * 1.5, so shade 0 gives an invisible glow and shade 0.39 gives about
      // 0.71.
      colorMatrix.Matrix33 = (float)Math.Pow(shade, 0.8) * 1.5f;

      using var imageAttributes = new ImageAttributes();
      imageAttributes.SetColorMatrix(colorMatrix);

      var destRect = new Rectangle((int)(pos.X - (dimension / 2)), (int)(pos.Y - (dimension / 2)), (int)dimension, (int)dimension);

      g.DrawImage(bmpGlow, destRect, 0, 0, bmpGlow.Width, bmpGlow.Height, GraphicsUnit.Pixel, imageAttributes);
    }

    // Each LED gets a 6-pixel dot and a line. The line runs to half the LED's height at its column
    // center, then straight up to the LED row at y 0.
    using var p = new Pen(colBorder, 1);
    using var b = new SolidBrush(colBorder);

    for (int i = 0; i < posLEDs.Length; i++)
    {
      var points = new PointF[3];
      points[0] = coords[i];
      // This is integer arithmetic and finds the center of column i. A width of 750 gives 125, 375
      // and 625.
      var x = pictureBoxDeviceImage.Width * (i * 2 + 1) / 6;
      var y = coords[i].Y / 2;
      points[1] = new PointF(x, y);
      points[2] = new PointF(x, 0);
      g.DrawLines(p, points);
      g.FillEllipse(b, points[0].X - 3, points[0].Y - 3, 6, 6);
    }
  }
}
