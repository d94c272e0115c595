/*
 * Second setup page: on Load it checks the radio button that matches the saved AutoStart setting.
 * 次へ reports the checked choice through AutoStartConfirmed, and 戻る raises BackClicked. Like the
 * first page, it stores nothing and leaves saving and navigation to the subscriber.
 */
using CyneRex.PetiteMonitor.Properties;

namespace CyneRex.PetiteMonitor.FirstSetup
{
    /// <summary>
    /// 初期設定の2ページ目。ログイン時の自動起動を選ぶ。
    /// </summary>
    public class FormConfirmAutoStart : Form
    {
        public class AutoStartConfirmedEventArgs : EventArgs
        {
            public bool IsAutoStart { get; set; }
        }

        /// <summary>
        /// Raised by 次へ; the page saves nothing itself.
        /// </summary>
        public event EventHandler? AutoStartConfirmed;

        public event EventHandler? BackClicked;

        public FormConfirmAutoStart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// There is no base call, so the shared setup background is the only fill under the
        /// transparent controls.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            FormFirstSetup.DrawBackground(e.Graphics, Width, Height);
        }

        /// <summary>
        /// Checking one radio button unchecks the other, so exactly one choice is preselected.
        /// </summary>
        private void FormConfirmAutoStart_Load(object? sender, EventArgs e)
        {
            if (Settings.Default.AutoStart)
            {
                radioButtonAutoStart.Checked = true;
            }
            else
            {
                radioButtonManualStart.Checked = true;
            }
        }

        private void buttonNext_Click(object? sender, EventArgs e)
        {
            // Subscribers must cast e to AutoStartConfirmedEventArgs; true means 自動的に起動する was
            // checked.
            AutoStartConfirmed?.Invoke(this, new AutoStartConfirmedEventArgs { IsAutoStart = radioButtonAutoStart.Checked });
        }

        private void buttonBack_Click(object? sender, EventArgs e)
        {
            BackClicked?.Invoke(this, EventArgs.Empty);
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

        /// <summary>
        /// AcceptButton makes Enter press 次へ, not 戻る.
        /// </summary>
        private void InitializeComponent()
        {
            labelTitle = new Label();
            labelDescription = new Label();
            radioButtonManualStart = new RadioButton();
            radioButtonAutoStart = new RadioButton();
            buttonBack = new Button();
            buttonNext = new Button();
            SuspendLayout();
            // 
            // labelTitle
            // 
            labelTitle.AutoSize = true;
            labelTitle.BackColor = Color.Transparent;
            labelTitle.Font = new Font("Yu Gothic UI", 12F, FontStyle.Bold, GraphicsUnit.Point, 128);
            labelTitle.Location = new Point(12, 12);
            labelTitle.Name = "labelTitle";
            labelTitle.Size = new Size(238, 21);
            labelTitle.TabIndex = 0;
            labelTitle.Text = "自動起動の方法を選んでください";
            // 
            // labelDescription
            // 
            labelDescription.BackColor = Color.Transparent;
            labelDescription.Location = new Point(14, 48);
            labelDescription.Name = "labelDescription";
            labelDescription.Size = new Size(516, 66);
            labelDescription.TabIndex = 1;
            labelDescription.Text = "Windowsにログインしたときに自動的にプチモニを起動することができます。\r\nもちろん、必要な時だけ手動で起動していただくこともできます。";
            // 
            // radioButtonManualStart
            // 
            radioButtonManualStart.AutoSize = true;
            radioButtonManualStart.BackColor = Color.Transparent;
            radioButtonManualStart.Location = new Point(30, 120);
            radioButtonManualStart.Name = "radioButtonManualStart";
            radioButtonManualStart.Size = new Size(102, 19);
            radioButtonManualStart.TabIndex = 2;
            radioButtonManualStart.TabStop = true;
            radioButtonManualStart.Text = "手動で起動する";
            radioButtonManualStart.UseVisualStyleBackColor = false;
            // 
            // radioButtonAutoStart
            // 
            radioButtonAutoStart.AutoSize = true;
            radioButtonAutoStart.BackColor = Color.Transparent;
            radioButtonAutoStart.Location = new Point(30, 145);
            radioButtonAutoStart.Name = "radioButtonAutoStart";
            radioButtonAutoStart.Size = new Size(113, 19);
            radioButtonAutoStart.TabIndex = 3;
            radioButtonAutoStart.TabStop = true;
            radioButtonAutoStart.Text = "自動的に起動する";
            radioButtonAutoStart.UseVisualStyleBackColor = false;
            // 
            // buttonBack
            // 
            buttonBack.Location = new Point(344, 233);
            buttonBack.Name = "buttonBack";
            buttonBack.Size = new Size(91, 23);
            buttonBack.TabIndex = 4;
            buttonBack.Text = "戻る";
            buttonBack.UseVisualStyleBackColor = true;
            buttonBack.Click += buttonBack_Click;
            // 
            // buttonNext
            // 
            buttonNext.Location = new Point(441, 233);
            buttonNext.Name = "buttonNext";
            buttonNext.Size = new Size(91, 23);
            buttonNext.TabIndex = 5;
            buttonNext.Text = "次へ";
            buttonNext.UseVisualStyleBackColor = true;
            buttonNext.Click += buttonNext_Click;
            // 
            // FormConfirmAutoStart
            // 
            AcceptButton = buttonNext;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(544, 268);
            Controls.Add(buttonNext);
            Controls.Add(buttonBack);
            Controls.Add(radioButtonAutoStart);
            Controls.Add(radioButtonManualStart);
            Controls.Add(labelDescription);
            Controls.Add(labelTitle);
            FormBorderStyle = FormBorderStyle.None;
            Name = "FormConfirmAutoStart";
            Text = "自動起動";
            Load += FormConfirmAutoStart_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        private Label labelTitle;
        private Label labelDescription;
        private RadioButton radioButtonManualStart;
        private RadioButton radioButtonAutoStart;
        private Button buttonBack;
        private Button buttonNext;

        #endregion
    }
}
