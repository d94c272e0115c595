/*
 * Animates a search scene: a loupe image circles the control on a looping path while an icon sits
 * at a position given in percent, and a blinking message is centered over both. The WinForms timer
 * only invalidates the control, so all drawing and state changes happen in the Paint handler.
 * There, the handler tracks when the lens has covered more than half of the icon and later left it
 * completely, and then moves the icon to a random spot clear of the lens. From the fourth such
 * move on, each move has a one-in-ten chance to show the cat image, drawn on a background whose
 * hue cycles.
 */
using CyneRex.PetiteMonitor.Core;
using CyneRex.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

namespace CyneRex.PetiteMonitor
{
    /// <summary>
    /// Searching Device PictureBox.
    /// </summary>
    public class SearchingDevicePictureBox : UserControl
    {
        /// <summary>
        /// Start time
        /// </summary>
        DateTime start;

        /// <summary>
        /// Timer
        /// </summary>
        System.Windows.Forms.Timer timer;

        /// <summary>
        /// Loupe Image
        /// </summary>
        readonly Bitmap bmpLoupe;

        /// <summary>
        /// PetiteMonitor Image
        /// </summary>
        readonly Bitmap bmpAppImage;

        /// <summary>
        /// Cat Image
        /// </summary>
        readonly Bitmap bmpCat;

        /// <summary>
        /// Icon Image
        /// </summary>
        Bitmap bmpIcon;

        /// <summary>
        /// Random class
        /// </summary>
        readonly Random rand = new();

        /// <summary>
        /// The Point of the Icon Image
        /// </summary>
        Point pIcon;

        /// <summary>
        /// Is Icon visible in loupe visual
        /// </summary>
        bool iconVisibleInLoupe;

        /// <summary>
        /// The count of the icon changed
        /// </summary>
        int countIconChanged;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer? components;

        /// <summary>
        /// Constructor
        /// </summary>
        public SearchingDevicePictureBox()
        {
            // Runs first so the components container exists before anything else; Dispose relies
            // on it.
            InitializeComponent();

            this.bmpLoupe = Resources.Loupe;
            this.bmpAppImage = Resources.AppImage;
            this.bmpCat = Resources.Cat;
            // The icon starts as the app image. Paint tells the cat apart by reference equality
            // with bmpCat, so bmpIcon must only ever hold one of these two instances.
            this.bmpIcon = this.bmpAppImage;

            // Paint clears to white and redraws everything on each tick, so double buffering keeps
            // the repeated redraws from flickering.
            this.DoubleBuffered = true;
            this.Paint += SearchingDevicePictureBox_Paint;
            this.SizeChanged += SearchingDevicePictureBox_SizeChanged;

            // init the variables of the loupe visual
            start = DateTime.Now;
            timer = new System.Windows.Forms.Timer();
            timer.Interval = 16;  // about 60fps
            timer.Tick += Timer_Tick;
            // A WinForms timer ticks on the UI thread, so Paint never runs at the same time as
            // another tick.
            timer.Start();
        }

        /// <summary>
        /// A tick of the timer.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event args</param>
        private void Timer_Tick(object? sender, EventArgs e)
        {
            // Only requests a repaint. Positions are computed from the clock inside Paint, so a
            // late or skipped tick does not slow the motion.
            this.Invalidate();
        }

        /// <summary>
        /// Size changed handler
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event args</param>
        private void SearchingDevicePictureBox_SizeChanged(object? sender, EventArgs e)
        {
            // The values are percent of the free space, not pixels, so a resize puts the icon back
            // at a quarter of the way across and down. iconVisibleInLoupe is left as it was.
            this.pIcon = new Point(25, 25);  // %
            this.Invalidate();
        }

        /// <summary>
        /// The Paint event handler.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The paint event args</param>
        void SearchingDevicePictureBox_Paint(object? sender, PaintEventArgs e)
        {
            // While the main form is hidden nothing is drawn, and neither the detection flag nor
            // the icon position changes.
            if (Globals.MainForm.Visible == false)
            {
                return;
            }

            Graphics g = e.Graphics;

            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;  // high quality
            g.Clear(Color.White);

            // The loupe is scaled to 85% of the control height and the icon to 25%, whatever the
            // bitmap sizes. Example: a 400 px high control and a 400 px high loupe bitmap give
            // loupeScale 0.85.
            float loupeScale = ((float)this.Height / this.bmpLoupe.Height) * 0.85f;
            float iconScale = ((float)this.Height / this.bmpIcon.Height) * 0.25f;

            // Gives seconds since system start as a fraction, which drives both the loupe path and
            // the cat hue.
            double tick = System.Environment.TickCount / 1000.0;
            // The path is the control center plus a quarter of the size times
            // sin(t)+0.3·cos(2.5t), and cos(t)+0.3·sin(2.5t) for y. Subtracting 163 scaled pixels
            // makes the bitmap point (163,163), the lens center, follow the path. Example: Width
            // 800 at t=0 gives a center x of 400+200·0.3=460.
            Point ploupe = new Point(
                (int)((this.Width / 2) + ((this.Width / 4) * (Math.Sin(tick) + (0.3 * Math.Cos(tick * 2.5)))) - (163.0f * loupeScale)),
                (int)((this.Height / 2) + ((this.Height / 4) * (Math.Cos(tick) + (0.3 * Math.Sin(tick * 2.5)))) - (163.0f * loupeScale))
            );
            // The percent is applied to the control size minus the scaled icon, so 0..100 keeps
            // the icon fully inside. Example: Width 800 and a scaled icon 100 wide with pIcon.X 25
            // give x=25·700/100=175.
            Point pIconLocation = new Point(
                (int)(pIcon.X * (this.Width - (this.bmpIcon.Width * iconScale)) / 100.0),
                (int)(pIcon.Y * (this.Height - (this.bmpIcon.Height * iconScale)) / 100.0)
            );
            Rectangle rIcon = new Rectangle(pIconLocation.X, pIconLocation.Y, (int)(this.bmpIcon.Width * iconScale), (int)(this.bmpIcon.Height * iconScale));

            Color bgColor;
            // For the cat, the hue completes one full turn every second (tick·360 mod 360), at
            // saturation 0.7 and value 1.
            if (this.bmpIcon == this.bmpCat)
            {
                bgColor = ColorUtils.ColorFromHSV((float)((tick * 360.0) % 360.0), 0.7f, 1.0f);
            }
            else
            {
                bgColor = Color.Black;
            }

            GraphicsUtils.DrawColoredImage(g, this.bmpIcon, rIcon, bgColor);

            Rectangle rloupe = new Rectangle(ploupe.X, ploupe.Y, (int)(this.bmpLoupe.Width * loupeScale), (int)(this.bmpLoupe.Height * loupeScale));
            // This is the same 163-pixel lens center that was subtracted at ploupe, so pLens lands
            // back on the path point, apart from int truncation.
            Point pLens = new Point(
                (int)(rloupe.X + (163.0f * loupeScale)),
                (int)(rloupe.Y + (163.0f * loupeScale))
            );
            int lensRadius = 150;
            // rLens is the bounding square of a lens of radius 150 bitmap pixels, scaled like the
            // loupe. Later overlap tests use this square, not the circle.
            Rectangle rLens = new Rectangle((int)(pLens.X - (lensRadius * loupeScale)), (int)(pLens.Y - (lensRadius * loupeScale)), (int)(2 * lensRadius * loupeScale), (int)(2 * lensRadius * loupeScale));

            using (var p = new GraphicsPath())
            {
                // The ellipse and the full-control rectangle share one path. With GraphicsPath's
                // default alternate fill mode, the ellipse becomes a hole, so everything outside
                // the lens is painted white and the icon shows only through the lens.
                p.AddEllipse(rLens);
                p.AddRectangle(new Rectangle(0, 0, this.Width, this.Height));
                g.FillPath(Brushes.White, p);
            }
            // Drawn after the white mask so that the mask does not cover the loupe frame.
            g.DrawImage(this.bmpLoupe, rloupe);

            // blink
            string msg;
            // Uses a 6-second cycle counted from construction: the first 3 seconds show message 1
            // and the last 3 show message 2.
            if (((DateTime.Now - start).TotalSeconds % 6) < 3)
            {
                msg = string.Format(Resources.MSG_SearchingDevice1, Resources.AppName);
            }
            else
            {
                msg = string.Format(Resources.MSG_SearchingDevice2, Resources.AppName);
            }
            using (Font f = new Font("MS PGothic", 20))
            using (StringFormat sf = new StringFormat())
            {
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;

                Rectangle r = new Rectangle(0, 0, this.Width, this.Height);
                // Draws the text in white at the eight one-pixel offsets around the center, then
                // in black at the center at 211. This outlines the text so it stays readable over
                // the icon and loupe.
                for (int y = -1; y <= 1; y++)
                {
                    for (int x = -1; x <= 1; x++)
                    {
                        if (x == 0 && y == 0)
                        {
                            continue;
                        }

                        Rectangle shifted = r;
                        shifted.Offset(x, y);
                        g.DrawString(msg, f, Brushes.White, shifted, sf);
                    }
                }

                g.DrawString(msg, f, Brushes.Black, r, sf);
            }

            // check the icon visibility in the Loupe visual
            Rectangle intersection = Rectangle.Intersect(rIcon, rLens);
            // Rectangle.Intersect returns an empty rectangle when there is no overlap, so the
            // ratio is 0 then. Example: a 100×100 icon overlapped by 60×50 gives 0.3.
            float relativeInVisibility = (float)(intersection.Width * intersection.Height) / (rIcon.Width * rIcon.Height); // 0 - 1
            // This is hysteresis: the flag is set only when more than half the icon is covered. It
            // stays set through partial overlaps until the overlap drops to exactly 0, and only
            // then does the icon move.
            if (relativeInVisibility > 0.5f)
            {
                this.iconVisibleInLoupe = true;
            }
            if (this.iconVisibleInLoupe && relativeInVisibility == 0)
            {
                this.iconVisibleInLoupe = false;
                // search a new position
                do
                {
                    // Draws new percent positions until the icon rectangle no longer touches the
                    // current lens square at all.
                    pIcon = GetRandomPoint();
                    pIconLocation = new Point(
                        (int)(pIcon.X * (this.Width - (this.bmpIcon.Width * iconScale)) / 100.0),
                        (int)(pIcon.Y * (this.Height - (this.bmpIcon.Height * iconScale)) / 100.0)
                    );
                    rIcon = new Rectangle(pIconLocation.X, pIconLocation.Y, (int)(this.bmpIcon.Width * iconScale), (int)(this.bmpIcon.Height * iconScale));

                    intersection = Rectangle.Intersect(rIcon, rLens);
                    relativeInVisibility = (float)(intersection.Width * intersection.Height) / (rIcon.Width * rIcon.Height); // 0 - 1
                } while (relativeInVisibility > 0);

                // The counter is never reset. Once it exceeds 3, every move picks the cat with
                // probability 1/10; otherwise the app image comes back. The new position was
                // computed with the old image's size and scale.
                this.countIconChanged++;
                if (this.countIconChanged > 3 && this.rand.Next(10) == 0)
                {
                    this.bmpIcon = this.bmpCat;  // cat is rare
                }
                else
                {
                    this.bmpIcon = this.bmpAppImage;
                }
            }
        }

        /// <summary>
        /// Get the random point
        /// </summary>
        /// <returns>The random point</returns>
        private Point GetRandomPoint()
        {
            // Rejects points inside the four corner triangles, where the distance to a corner (x
            // plus y, measured from that corner) is under 20, so a new icon never lands in a
            // corner. Example: (5,10) sums to 15 and is redrawn, while (50,5) is accepted.
            // Next(100) yields 0..99.
            bool skip;  // the point is in the outside of the loupe visual
            int x, y;
            do
            {
                skip = false;
                x = rand.Next(100);
                y = rand.Next(100);

                if ((x + y) < 20)
                {
                    skip = true;
                }
                else if ((100 - x) + (100 - y) < 20)
                {
                    skip = true;
                }
                else if ((100 - x) + (y) < 20)
                {
                    skip = true;
                }
                else if ((x) + (100 - y) < 20)
                {
                    skip = true;
                }
            } while (skip);
            return new Point(x, y);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container and the timer are released only on the disposing path.
            // Disposing the timer stops further repaints.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                timer.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
