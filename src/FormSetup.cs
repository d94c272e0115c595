/*
 * Edits three on/off settings, each through a pair of radio buttons. Load checks one button of
 * each pair from the current Settings.Default values and then brings the dialog to the front. Both
 * handlers of a pair read the same button, so the setting ends up matching whichever of them
 * fires, and in whichever order. Checking buttons in Load fires these handlers too, which writes
 * the loaded values back unchanged. The recommended button changes only the permission and startup
 * pairs.
 */
using CyneRex.PetiteMonitor.Properties;

namespace CyneRex.PetiteMonitor
{
    public class FormSetup : Form
    {
        public FormSetup()
        {
            InitializeComponent();

            // The support link's text comes from a resource rather than from the designer text.
            urlLinkSupport.Text = Resources.UrlSupport;
        }

        private void FormSetup_Load(object? sender, EventArgs e)
        {
            // Each pair shares a group box, so checking one button unchecks its partner. Exactly
            // one button per pair ends up checked.
            if (Settings.Default.AdminMode)
            {
                radioButtonAdminMode.Checked = true;
            }
            else
            {
                radioButtonUserMode.Checked = true;
            }

            if (Settings.Default.AutoStart)
            {
                radioButtonAutoStart.Checked = true;
            }
            else
            {
                radioButtonManualStart.Checked = true;
            }

            if (Settings.Default.EnableUserSensor)
            {
                radioButtonEnableUserSensor.Checked = true;
            }
            else
            {
                radioButtonDisableUserSensor.Checked = true;
            }

            // Runs after the radio buttons are set, so the dialog is raised with the loaded
            // choices already shown.
            WinFormsHelper.BringToFront(this);
        }

        private void buttonRecommended_Click(object? sender, EventArgs e)
        {
            // The user-extension pair is left as it is. Checking these buttons fires their
            // CheckedChanged handlers, which store the new values at once.
            radioButtonAdminMode.Checked = true;
            radioButtonAutoStart.Checked = true;
        }

        private void buttonClose_Click(object? sender, EventArgs e)
        {
            Close();
        }

        private void radioButtonUserMode_CheckedChanged(object? sender, EventArgs e)
        {
            // Reads the admin button rather than this sender. That way the user-button and
            // admin-button events store the same value.
            Settings.Default.AdminMode = radioButtonAdminMode.Checked;
        }

        private void radioButtonAdminMode_CheckedChanged(object? sender, EventArgs e)
        {
            Settings.Default.AdminMode = radioButtonAdminMode.Checked;
        }

        private void radioButtonManualStart_CheckedChanged(object? sender, EventArgs e)
        {
            // Reads the auto-start button, as its partner's handler does, so either event gives
            // the same result.
            Settings.Default.AutoStart = radioButtonAutoStart.Checked;
        }

        private void radioButtonAutoStart_CheckedChanged(object? sender, EventArgs e)
        {
            Settings.Default.AutoStart = radioButtonAutoStart.Checked;
        }

        private void radioButtonEnableUserSensor_CheckedChanged(object? sender, EventArgs e)
        {
            // Reads the enable button, as its partner's handler does, so either event gives the
            // same result.
            Settings.Default.EnableUserSensor = radioButtonEnableUserSensor.Checked;
        }

        private void radioButtonDisableUserSensor_CheckedChanged(object? sender, EventArgs e)
        {
            Settings.Default.EnableUserSensor = radioButtonEnableUserSensor.Checked;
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
            groupBox1 = new GroupBox();
            label1 = new Label();
            radioButtonAdminMode = new RadioButton();
            radioButtonUserMode = new RadioButton();
            groupBox2 = new GroupBox();
            label2 = new Label();
            radioButtonAutoStart = new RadioButton();
            radioButtonManualStart = new RadioButton();
            buttonClose = new Button();
            buttonRecommended = new Button();
            groupBox3 = new GroupBox();
            label3 = new Label();
            radioButtonDisableUserSensor = new RadioButton();
            radioButtonEnableUserSensor = new RadioButton();
            urlLinkSupport = new CyneRex.Controls.UrlLinkLabel();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox3.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(radioButtonAdminMode);
            groupBox1.Controls.Add(radioButtonUserMode);
            groupBox1.Location = new Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(511, 88);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "プチモニの権限";
            // 
            // label1
            // 
            label1.Location = new Point(143, 19);
            label1.Name = "label1";
            label1.Size = new Size(362, 66);
            label1.TabIndex = 2;
            label1.Text = "CPUの温度など、パソコン内部の一部の情報を扱うには、一般ユーザーよりも権限が大きい「管理者権限」が必要です。\r\nプチモニのすべての機能をお使いいただくためには、管理者権限を選択してください。";
            // 
            // radioButtonAdminMode
            // 
            radioButtonAdminMode.AutoSize = true;
            radioButtonAdminMode.Location = new Point(6, 47);
            radioButtonAdminMode.Name = "radioButtonAdminMode";
            radioButtonAdminMode.Size = new Size(85, 19);
            radioButtonAdminMode.TabIndex = 1;
            radioButtonAdminMode.TabStop = true;
            radioButtonAdminMode.Text = "管理者権限";
            radioButtonAdminMode.UseVisualStyleBackColor = true;
            radioButtonAdminMode.CheckedChanged += radioButtonAdminMode_CheckedChanged;
            // 
            // radioButtonUserMode
            // 
            radioButtonUserMode.AutoSize = true;
            radioButtonUserMode.Location = new Point(6, 22);
            radioButtonUserMode.Name = "radioButtonUserMode";
            radioButtonUserMode.Size = new Size(109, 19);
            radioButtonUserMode.TabIndex = 0;
            radioButtonUserMode.TabStop = true;
            radioButtonUserMode.Text = "一般ユーザー権限";
            radioButtonUserMode.UseVisualStyleBackColor = true;
            radioButtonUserMode.CheckedChanged += radioButtonUserMode_CheckedChanged;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(label2);
            groupBox2.Controls.Add(radioButtonAutoStart);
            groupBox2.Controls.Add(radioButtonManualStart);
            groupBox2.Location = new Point(12, 106);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(511, 91);
            groupBox2.TabIndex = 1;
            groupBox2.TabStop = false;
            groupBox2.Text = "自動起動";
            // 
            // label2
            // 
            label2.Location = new Point(143, 19);
            label2.Name = "label2";
            label2.Size = new Size(362, 69);
            label2.TabIndex = 2;
            label2.Text = "Windowsにログインしたときに自動的にプチモニを起動することができます。\r\nもちろん、必要な時だけ手動で起動していただくこともできます。";
            // 
            // radioButtonAutoStart
            // 
            radioButtonAutoStart.AutoSize = true;
            radioButtonAutoStart.Location = new Point(6, 47);
            radioButtonAutoStart.Name = "radioButtonAutoStart";
            radioButtonAutoStart.Size = new Size(113, 19);
            radioButtonAutoStart.TabIndex = 1;
            radioButtonAutoStart.TabStop = true;
            radioButtonAutoStart.Text = "自動的に起動する";
            radioButtonAutoStart.UseVisualStyleBackColor = true;
            radioButtonAutoStart.CheckedChanged += radioButtonAutoStart_CheckedChanged;
            // 
            // radioButtonManualStart
            // 
            radioButtonManualStart.AutoSize = true;
            radioButtonManualStart.Location = new Point(6, 22);
            radioButtonManualStart.Name = "radioButtonManualStart";
            radioButtonManualStart.Size = new Size(102, 19);
            radioButtonManualStart.TabIndex = 0;
            radioButtonManualStart.TabStop = true;
            radioButtonManualStart.Text = "手動で起動する";
            radioButtonManualStart.UseVisualStyleBackColor = true;
            radioButtonManualStart.CheckedChanged += radioButtonManualStart_CheckedChanged;
            // 
            // buttonClose
            // 
            buttonClose.Location = new Point(432, 300);
            buttonClose.Name = "buttonClose";
            buttonClose.Size = new Size(91, 23);
            buttonClose.TabIndex = 3;
            buttonClose.Text = "OK";
            buttonClose.UseVisualStyleBackColor = true;
            buttonClose.Click += buttonClose_Click;
            // 
            // buttonRecommended
            // 
            buttonRecommended.Location = new Point(12, 300);
            buttonRecommended.Name = "buttonRecommended";
            buttonRecommended.Size = new Size(91, 23);
            buttonRecommended.TabIndex = 2;
            buttonRecommended.Text = "おすすめ設定";
            buttonRecommended.UseVisualStyleBackColor = true;
            buttonRecommended.Click += buttonRecommended_Click;
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(urlLinkSupport);
            groupBox3.Controls.Add(label3);
            groupBox3.Controls.Add(radioButtonDisableUserSensor);
            groupBox3.Controls.Add(radioButtonEnableUserSensor);
            groupBox3.Location = new Point(12, 203);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new Size(511, 91);
            groupBox3.TabIndex = 4;
            groupBox3.TabStop = false;
            groupBox3.Text = "ユーザー拡張";
            // 
            // label3
            // 
            label3.Location = new Point(143, 19);
            label3.Name = "label3";
            label3.Size = new Size(362, 36);
            label3.TabIndex = 2;
            label3.Text = "他のアプリからプチモニをコントロールすることもできます。\r\n詳しくは以下のサイトをご参照ください。";
            // 
            // radioButtonDisableUserSensor
            // 
            radioButtonDisableUserSensor.AutoSize = true;
            radioButtonDisableUserSensor.Location = new Point(6, 47);
            radioButtonDisableUserSensor.Name = "radioButtonDisableUserSensor";
            radioButtonDisableUserSensor.Size = new Size(77, 19);
            radioButtonDisableUserSensor.TabIndex = 1;
            radioButtonDisableUserSensor.TabStop = true;
            radioButtonDisableUserSensor.Text = "利用しない";
            radioButtonDisableUserSensor.UseVisualStyleBackColor = true;
            radioButtonDisableUserSensor.CheckedChanged += radioButtonDisableUserSensor_CheckedChanged;
            // 
            // radioButtonEnableUserSensor
            // 
            radioButtonEnableUserSensor.AutoSize = true;
            radioButtonEnableUserSensor.Location = new Point(6, 22);
            radioButtonEnableUserSensor.Name = "radioButtonEnableUserSensor";
            radioButtonEnableUserSensor.Size = new Size(68, 19);
            radioButtonEnableUserSensor.TabIndex = 0;
            radioButtonEnableUserSensor.TabStop = true;
            radioButtonEnableUserSensor.Text = "利用する";
            radioButtonEnableUserSensor.UseVisualStyleBackColor = true;
            radioButtonEnableUserSensor.CheckedChanged += radioButtonEnableUserSensor_CheckedChanged;
            // 
            // urlLinkSupport
            // 
            urlLinkSupport.AutoSize = true;
            urlLinkSupport.Location = new Point(143, 55);
            urlLinkSupport.Name = "urlLinkSupport";
            urlLinkSupport.Size = new Size(77, 15);
            urlLinkSupport.TabIndex = 3;
            urlLinkSupport.TabStop = true;
            urlLinkSupport.Text = "urlLinkLabel1";
            // 
            // FormSetup
            // 
            AcceptButton = buttonClose;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(535, 332);
            Controls.Add(groupBox3);
            Controls.Add(buttonRecommended);
            Controls.Add(buttonClose);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormSetup";
            Text = "プチモニ設定";
            Load += FormSetup_Load;
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            ResumeLayout(false);
        }

        private GroupBox groupBox1;
        private Label label1;
        private RadioButton radioButtonAdminMode;
        private RadioButton radioButtonUserMode;
        private GroupBox groupBox2;
        private Label label2;
        private RadioButton radioButtonAutoStart;
        private RadioButton radioButtonManualStart;
        private Button buttonClose;
        private Button buttonRecommended;
        private GroupBox groupBox3;
        private Label label3;
        private RadioButton radioButtonDisableUserSensor;
        private RadioButton radioButtonEnableUserSensor;
        private CyneRex.Controls.UrlLinkLabel urlLinkSupport;

        #endregion
    }
}
