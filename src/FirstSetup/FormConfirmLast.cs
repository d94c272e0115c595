/*
 * Last setup page: whenever it becomes visible it reads AdminMode and AutoStart from the settings
 * and shows them as text. Its 戻る and OK buttons only raise BackClicked and OKClicked, and the page
 * writes no setting itself.
 */
using CyneRex.PetiteMonitor.Properties;

namespace CyneRex.PetiteMonitor.FirstSetup
{
    /// <summary>
    /// 初期設定の最終ページ。選んだ内容を表示する。
    /// </summary>
    public class FormConfirmLast : Form
    {
        public event EventHandler? BackClicked;

        public event EventHandler? OKClicked;

        public FormConfirmLast()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This uses the same shared background as the other setup pages, with no base call.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            FormFirstSetup.DrawBackground(e.Graphics, Width, Height);
        }

        /// <summary>
        /// The wizard saves each choice before it shows this page, so the settings are read each
        /// time the page appears.
        /// </summary>
        private void FormConfirmLast_VisibleChanged(object? sender, EventArgs e)
        {
            // VisibleChanged also fires when the page is hidden; only the showing case refreshes
            // the labels.
            if (!Visible)
            {
                return;
            }

            // The texts match the radio button captions of the earlier pages, so AdminMode false
            // shows 一般ユーザー権限.
            labelAdminMode.Text = Settings.Default.AdminMode ? "管理者権限" : "一般ユーザー権限";
            labelAutoStart.Text = Settings.Default.AutoStart ? "自動的に起動する" : "手動で起動する";
        }

        private void buttonBack_Click(object? sender, EventArgs e)
        {
            BackClicked?.Invoke(this, EventArgs.Empty);
        }

        private void buttonOK_Click(object? sender, EventArgs e)
        {
            OKClicked?.Invoke(this, EventArgs.Empty);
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
        /// labelAdminMode and labelAutoStart start with the user-mode and manual texts until the
        /// VisibleChanged handler overwrites them; AcceptButton makes Enter press OK.
        /// </summary>
        private void InitializeComponent()
        {
            labelTitle = new Label();
            labelDescription = new Label();
            label1 = new Label();
            labelAdminMode = new Label();
            label2 = new Label();
            labelAutoStart = new Label();
            buttonBack = new Button();
            buttonOK = new Button();
            SuspendLayout();
            // 
            // labelTitle
            // 
            labelTitle.AutoSize = true;
            labelTitle.BackColor = Color.Transparent;
            labelTitle.Font = new Font("Yu Gothic UI", 12F, FontStyle.Bold, GraphicsUnit.Point, 128);
            labelTitle.Location = new Point(12, 12);
            labelTitle.Name = "labelTitle";
            labelTitle.Size = new Size(186, 21);
            labelTitle.TabIndex = 0;
            labelTitle.Text = "初期設定が完了しました";
            // 
            // labelDescription
            // 
            labelDescription.BackColor = Color.Transparent;
            labelDescription.Location = new Point(14, 48);
            labelDescription.Name = "labelDescription";
            labelDescription.Size = new Size(516, 51);
            labelDescription.TabIndex = 1;
            labelDescription.Text = "以下の内容で設定しました。OKを押すとプチモニが起動します。\r\n設定は、タスクトレイのプチモニのアイコンのメニューにある「設定」から後で変更できます。";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.BackColor = Color.Transparent;
            label1.Location = new Point(30, 120);
            label1.Name = "label1";
            label1.Size = new Size(79, 15);
            label1.TabIndex = 2;
            label1.Text = "プチモニの権限";
            // 
            // labelAdminMode
            // 
            labelAdminMode.AutoSize = true;
            labelAdminMode.BackColor = Color.Transparent;
            labelAdminMode.Location = new Point(143, 120);
            labelAdminMode.Name = "labelAdminMode";
            labelAdminMode.Size = new Size(91, 15);
            labelAdminMode.TabIndex = 3;
            labelAdminMode.Text = "一般ユーザー権限";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.BackColor = Color.Transparent;
            label2.Location = new Point(30, 145);
            label2.Name = "label2";
            label2.Size = new Size(55, 15);
            label2.TabIndex = 4;
            label2.Text = "自動起動";
            // 
            // labelAutoStart
            // 
            labelAutoStart.AutoSize = true;
            labelAutoStart.BackColor = Color.Transparent;
            labelAutoStart.Location = new Point(143, 145);
            labelAutoStart.Name = "labelAutoStart";
            labelAutoStart.Size = new Size(84, 15);
            labelAutoStart.TabIndex = 5;
            labelAutoStart.Text = "手動で起動する";
            // 
            // buttonBack
            // 
            buttonBack.Location = new Point(344, 233);
            buttonBack.Name = "buttonBack";
            buttonBack.Size = new Size(91, 23);
            buttonBack.TabIndex = 6;
            buttonBack.Text = "戻る";
            buttonBack.UseVisualStyleBackColor = true;
            buttonBack.Click += buttonBack_Click;
            // 
            // buttonOK
            // 
            buttonOK.Location = new Point(441, 233);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(91, 23);
            buttonOK.TabIndex = 7;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += buttonOK_Click;
            // 
            // FormConfirmLast
            // 
            AcceptButton = buttonOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(544, 268);
            Controls.Add(buttonOK);
            Controls.Add(buttonBack);
            Controls.Add(labelAutoStart);
            Controls.Add(label2);
            Controls.Add(labelAdminMode);
            Controls.Add(label1);
            Controls.Add(labelDescription);
            Controls.Add(labelTitle);
            FormBorderStyle = FormBorderStyle.None;
            Name = "FormConfirmLast";
            Text = "初期設定の完了";
            VisibleChanged += FormConfirmLast_VisibleChanged;
            ResumeLayout(false);
            PerformLayout();
        }

        private Label labelTitle;
        private Label labelDescription;
        private Label label1;
        private Label labelAdminMode;
        private Label label2;
        private Label labelAutoStart;
        private Button buttonBack;
        private Button buttonOK;

        #endregion
    }
}
