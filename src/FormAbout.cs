/*
 * Shows the about dialog. On load it appends the assembly version to the version label, or "?.?.?"
 * when none is returned, and fills the read-only license box from an embedded UTF-8 resource. It
 * also renders a scaled, recolored banner into a bitmap that the form owns and disposes when it
 * closes.
 */
using System.Text;
using CyneRex.PetiteMonitor.Properties;
using CyneRex.Utils;

namespace CyneRex.PetiteMonitor
{
    public class FormAbout : Form
    {
        private Bitmap? bmpBanner;

        public FormAbout()
        {
            InitializeComponent();
        }

        private void FormAbout_Load(object? sender, EventArgs e)
        {
            // The icon box is laid out 100x100 and stretches its image, so copying the width into
            // the height keeps it square after font auto-scaling.
            pictureBoxAppIcon.Height = pictureBoxAppIcon.Width;

            var version = CyneRex.Utils.AssemblyUtils.GetAssemblyVersion() ?? "?.?.?";
            labelVersion.Text += version;

            textBoxLicense.Text = Encoding.UTF8.GetString(Resources.Licenses).Trim();
            // Moves the caret to the start with nothing selected, so the license text does not
            // open highlighted.
            textBoxLicense.Select(0, 0);

            bmpBanner = new Bitmap(pictureBoxBanner.Width, pictureBoxBanner.Height);
            using (var g = Graphics.FromImage(bmpBanner))
            {
                // Fills with the form's back color so any part of the box the scaled banner leaves
                // uncovered blends with the dialog.
                g.Clear(BackColor);

                var bitmapSize = Resources.Banner.Size;
                // The smaller ratio fits the banner inside the box and keeps its aspect. For
                // example, a 634x100 banner in the 317x67 box gives min(0.5, 0.67) = 0.5, so it is
                // drawn at 317x50 from the top-left corner.
                float scale = Math.Min((float)bmpBanner.Width / bitmapSize.Width, (float)bmpBanner.Height / bitmapSize.Height);
                var newSize = new Size((int)(bitmapSize.Width * scale), (int)(bitmapSize.Height * scale));
                GraphicsUtils.DrawColoredImage(g, Resources.Banner, new Rectangle(0, 0, newSize.Width, newSize.Height), ForeColor);
            }
            pictureBoxBanner.Image = bmpBanner;
        }

        private void buttonClose_Click(object? sender, EventArgs e)
        {
            Close();
        }

        private void FormAbout_FormClosed(object? sender, FormClosedEventArgs e)
        {
            // The bitmap was created in Load, so it is released here once the form closes.
            bmpBanner?.Dispose();
        }

        #region Generated Code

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAbout));
            pictureBoxAppIcon = new PictureBox();
            labelVersion = new Label();
            groupBox1 = new GroupBox();
            textBoxLicense = new TextBox();
            buttonClose = new Button();
            label2 = new Label();
            pictureBoxBanner = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)pictureBoxAppIcon).BeginInit();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBoxBanner).BeginInit();
            SuspendLayout();
            // 
            // pictureBoxAppIcon
            // 
            pictureBoxAppIcon.BackgroundImageLayout = ImageLayout.Stretch;
            pictureBoxAppIcon.Image = Resources.AppImage;
            pictureBoxAppIcon.Location = new Point(12, 12);
            pictureBoxAppIcon.Name = "pictureBoxAppIcon";
            pictureBoxAppIcon.Size = new Size(100, 100);
            pictureBoxAppIcon.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBoxAppIcon.TabIndex = 0;
            pictureBoxAppIcon.TabStop = false;
            // 
            // labelVersion
            // 
            labelVersion.AutoSize = true;
            labelVersion.Location = new Point(118, 82);
            labelVersion.Name = "labelVersion";
            labelVersion.Size = new Size(51, 15);
            labelVersion.TabIndex = 3;
            labelVersion.Text = "Version: ";
            // 
            // groupBox1
            // 
            groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBox1.Controls.Add(textBoxLicense);
            groupBox1.Location = new Point(12, 118);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(426, 146);
            groupBox1.TabIndex = 5;
            groupBox1.TabStop = false;
            groupBox1.Text = "ライセンス情報";
            // 
            // textBoxLicense
            // 
            textBoxLicense.BorderStyle = BorderStyle.None;
            textBoxLicense.Dock = DockStyle.Fill;
            textBoxLicense.Location = new Point(3, 19);
            textBoxLicense.Multiline = true;
            textBoxLicense.Name = "textBoxLicense";
            textBoxLicense.ReadOnly = true;
            textBoxLicense.ScrollBars = ScrollBars.Vertical;
            textBoxLicense.Size = new Size(420, 124);
            textBoxLicense.TabIndex = 0;
            // 
            // buttonClose
            // 
            buttonClose.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            buttonClose.Location = new Point(360, 270);
            buttonClose.Name = "buttonClose";
            buttonClose.Size = new Size(75, 23);
            buttonClose.TabIndex = 0;
            buttonClose.Text = "閉じる";
            buttonClose.UseVisualStyleBackColor = true;
            buttonClose.Click += buttonClose_Click;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(118, 97);
            label2.Name = "label2";
            label2.Size = new Size(171, 15);
            label2.TabIndex = 4;
            label2.Text = "Copyright  © 2025 Cynerex.";
            // 
            // pictureBoxBanner
            // 
            pictureBoxBanner.Location = new Point(118, 12);
            pictureBoxBanner.Name = "pictureBoxBanner";
            pictureBoxBanner.Size = new Size(317, 67);
            pictureBoxBanner.TabIndex = 6;
            pictureBoxBanner.TabStop = false;
            // 
            // FormAbout
            // 
            AcceptButton = buttonClose;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonClose;
            ClientSize = new Size(450, 305);
            Controls.Add(pictureBoxBanner);
            Controls.Add(label2);
            Controls.Add(buttonClose);
            Controls.Add(groupBox1);
            Controls.Add(labelVersion);
            Controls.Add(pictureBoxAppIcon);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormAbout";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "プチモニについて";
            FormClosed += FormAbout_FormClosed;
            Load += FormAbout_Load;
            ((System.ComponentModel.ISupportInitialize)pictureBoxAppIcon).EndInit();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBoxBanner).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private Label labelVersion;
        private GroupBox groupBox1;
        private TextBox textBoxLicense;
        private Button buttonClose;
        private Label label2;
        private PictureBox pictureBoxAppIcon;
        private PictureBox pictureBoxBanner;

        #endregion
    }
}
