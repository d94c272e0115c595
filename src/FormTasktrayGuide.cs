/*
 * Shows a fixed-size, topmost message window with the app image and one button. ShowGuide places
 * it near the bottom-right corner of the primary screen's working area and shows it without
 * blocking. The button is both AcceptButton and CancelButton, so Enter, Escape and a click all
 * close the window.
 */
using CyneRex.PetiteMonitor.Properties;

namespace CyneRex.PetiteMonitor
{
    /// <summary>
    /// Tells the user, the first time the window goes to the task tray, how to get it back.
    /// Closing disposes the form; the owner's later Dispose call does nothing.
    /// </summary>
    public class FormTasktrayGuide : Form
    {
        public FormTasktrayGuide()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the guide without blocking, at the bottom right of the working area where the
        /// task tray usually is.
        /// </summary>
        public void ShowGuide()
        {
            var area = Screen.PrimaryScreen.WorkingArea;
            // StartPosition is Manual, so Show keeps this Location. The form's outer size comes
            // from InitializeComponent, and the corner sits 12 pixels in from the working area's
            // edges: a working area ending at 1920 by 1040 and a 456 by 239 form give 1452, 789.
            Location = new Point(area.Right - Width - 12, area.Bottom - Height - 12);
            Show();
        }

        private void buttonOK_Click(object? sender, EventArgs e)
        {
            Close();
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
            pictureBoxAppIcon = new PictureBox();
            labelMessage = new Label();
            buttonOK = new Button();
            ((System.ComponentModel.ISupportInitialize)pictureBoxAppIcon).BeginInit();
            SuspendLayout();
            // 
            // pictureBoxAppIcon
            // 
            pictureBoxAppIcon.Image = Resources.AppImage;
            pictureBoxAppIcon.Location = new Point(12, 12);
            pictureBoxAppIcon.Name = "pictureBoxAppIcon";
            pictureBoxAppIcon.Size = new Size(48, 48);
            pictureBoxAppIcon.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBoxAppIcon.TabIndex = 2;
            pictureBoxAppIcon.TabStop = false;
            // 
            // labelMessage
            // 
            labelMessage.Location = new Point(72, 12);
            labelMessage.Name = "labelMessage";
            labelMessage.Size = new Size(356, 147);
            labelMessage.TabIndex = 1;
            labelMessage.Text = "プチモニはタスクトレイに入って、動き続けています。\r\n\r\nコントロールパネルをもう一度開くには、タスクトレイのプチモニのアイコンをクリックするか、アイコンを右クリックして「コントロールパネルを開く」を選んでください。\r\nプチモニを終了するには、アイコンを右クリックして「プチモニを終了する」を選んでください。";
            // 
            // buttonOK
            // 
            buttonOK.Location = new Point(337, 165);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(91, 23);
            buttonOK.TabIndex = 0;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += buttonOK_Click;
            // 
            // FormTasktrayGuide
            // 
            AcceptButton = buttonOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonOK;
            ClientSize = new Size(440, 200);
            Controls.Add(buttonOK);
            Controls.Add(labelMessage);
            Controls.Add(pictureBoxAppIcon);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormTasktrayGuide";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "プチモニ";
            TopMost = true;
            ((System.ComponentModel.ISupportInitialize)pictureBoxAppIcon).EndInit();
            ResumeLayout(false);
        }

        private PictureBox pictureBoxAppIcon;
        private Label labelMessage;
        private Button buttonOK;

        #endregion
    }
}
