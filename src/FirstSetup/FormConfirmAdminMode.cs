/*
 * First setup page: on Load it checks the radio button that matches the saved AdminMode setting,
 * and 次へ reports the checked choice through AdminModeConfirmed. The page keeps no state of its
 * own, so the subscriber decides what to store and which page follows.
 */
using CyneRex.PetiteMonitor.Properties;

namespace CyneRex.PetiteMonitor.FirstSetup
{
    /// <summary>
    /// 初期設定の1ページ目。プチモニの権限を選ぶ。
    /// </summary>
    public class FormConfirmAdminMode : Form
    {
        public class AdminModeConfirmedEventArgs : EventArgs
        {
            public bool IsAdminMode { get; set; }
        }

        /// <summary>
        /// Raised by 次へ; the page saves nothing itself.
        /// </summary>
        public event EventHandler? AdminModeConfirmed;

        public FormConfirmAdminMode()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Skipping the base call lets the shared setup background replace the default fill behind
        /// the transparent labels and radio buttons.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            FormFirstSetup.DrawBackground(e.Graphics, Width, Height);
        }

        /// <summary>
        /// Both radio buttons share one container, so checking one unchecks the other and exactly
        /// one choice is preselected.
        /// </summary>
        private void FormConfirmAdminMode_Load(object? sender, EventArgs e)
        {
            if (Settings.Default.AdminMode)
            {
                radioButtonAdminMode.Checked = true;
            }
            else
            {
                radioButtonUserMode.Checked = true;
            }
        }

        private void buttonNext_Click(object? sender, EventArgs e)
        {
            // The event is typed as plain EventHandler, so subscribers cast e to
            // AdminModeConfirmedEventArgs to read IsAdminMode.
            AdminModeConfirmed?.Invoke(this, new AdminModeConfirmedEventArgs { IsAdminMode = radioButtonAdminMode.Checked });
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
            labelTitle = new Label();
            labelDescription = new Label();
            radioButtonUserMode = new RadioButton();
            radioButtonAdminMode = new RadioButton();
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
            labelTitle.Text = "プチモニの権限を選んでください";
            // 
            // labelDescription
            // 
            labelDescription.BackColor = Color.Transparent;
            labelDescription.Location = new Point(14, 48);
            labelDescription.Name = "labelDescription";
            labelDescription.Size = new Size(516, 66);
            labelDescription.TabIndex = 1;
            labelDescription.Text = "CPUの温度など、パソコン内部の一部の情報を扱うには、一般ユーザーよりも権限が大きい「管理者権限」が必要です。\r\nプチモニのすべての機能をお使いいただくためには、管理者権限を選択してください。";
            // 
            // radioButtonUserMode
            // 
            radioButtonUserMode.AutoSize = true;
            radioButtonUserMode.BackColor = Color.Transparent;
            radioButtonUserMode.Location = new Point(30, 120);
            radioButtonUserMode.Name = "radioButtonUserMode";
            radioButtonUserMode.Size = new Size(109, 19);
            radioButtonUserMode.TabIndex = 2;
            radioButtonUserMode.TabStop = true;
            radioButtonUserMode.Text = "一般ユーザー権限";
            radioButtonUserMode.UseVisualStyleBackColor = false;
            // 
            // radioButtonAdminMode
            // 
            radioButtonAdminMode.AutoSize = true;
            radioButtonAdminMode.BackColor = Color.Transparent;
            radioButtonAdminMode.Location = new Point(30, 145);
            radioButtonAdminMode.Name = "radioButtonAdminMode";
            radioButtonAdminMode.Size = new Size(85, 19);
            radioButtonAdminMode.TabIndex = 3;
            radioButtonAdminMode.TabStop = true;
            radioButtonAdminMode.Text = "管理者権限";
            radioButtonAdminMode.UseVisualStyleBackColor = false;
            // 
            // buttonNext
            // 
            buttonNext.Location = new Point(441, 233);
            buttonNext.Name = "buttonNext";
            buttonNext.Size = new Size(91, 23);
            buttonNext.TabIndex = 4;
            buttonNext.Text = "次へ";
            buttonNext.UseVisualStyleBackColor = true;
            buttonNext.Click += buttonNext_Click;
            // 
            // FormConfirmAdminMode
            // 
            AcceptButton = buttonNext;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(544, 268);
            Controls.Add(buttonNext);
            Controls.Add(radioButtonAdminMode);
            Controls.Add(radioButtonUserMode);
            Controls.Add(labelDescription);
            Controls.Add(labelTitle);
            FormBorderStyle = FormBorderStyle.None;
            Name = "FormConfirmAdminMode";
            Text = "プチモニの権限";
            Load += FormConfirmAdminMode_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        private Label labelTitle;
        private Label labelDescription;
        private RadioButton radioButtonUserMode;
        private RadioButton radioButtonAdminMode;
        private Button buttonNext;

        #endregion
    }
}
