/*
 * Dialog that, once shown, gathers product, OS and runtime versions, the connected devices, the
 * collector's debug readings and its debug log into a read-only text box. Gathering runs on the UI
 * thread inside the Shown handler, after a waiting message and the wait cursor are put up. コピー
 * puts the whole text on the clipboard.
 */
using System.Text;
using CyneRex.PetiteMonitor.Core;
using CyneRex.PetiteMonitor.Properties;
using CyneRex.Utils;

namespace CyneRex.PetiteMonitor
{
    public class FormSupportInfo : Form
    {
        public FormSupportInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gathering blocks the UI thread, so the waiting message is painted before it starts.
        /// </summary>
        private void FormSupportInfo_Shown(object? sender, EventArgs e)
        {
            textBoxInfo.Text = Resources.MSG_CorrectingSupportInfo;
            // Refresh paints the waiting text now; without it, the blocked message loop would show
            // nothing until collection ends.
            Refresh();

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The finally block restores the cursor even if collecting throws.
                textBoxInfo.Text = CollectSupportInfo();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            // A zero-length selection at the start keeps the text from showing highlighted and
            // puts the caret at the top.
            textBoxInfo.Select(0, 0);
        }

        /// <summary>
        /// Blocks while the data collector reads every sensor once, a few hundred milliseconds.
        /// </summary>
        private static string CollectSupportInfo()
        {
            var builder = new StringBuilder();

            // The same lines as the error log and the uninstall log.
            builder.AppendLine(AssemblyUtils.GetProductName() + " " + AssemblyUtils.GetAssemblyVersion());
            builder.AppendLine("OS: " + Environment.OSVersion.VersionString);
            builder.AppendLine($"CLR: {Environment.Version}");
            builder.AppendLine();

            builder.AppendLine("== Devices ==");
            // The device watcher thread changes the list, so a copy is enumerated.
            var devices = Globals.Devices.Values.ToList();
            foreach (var device in devices)
            {
                builder.AppendLine($"{device.DeviceNickname}: {device.ProductName} ({device.Profile})");
            }
            if (devices.Count == 0)
            {
                builder.AppendLine("(No device)");
            }
            builder.AppendLine();

            builder.AppendLine("== Data Sources ==");
            // DebugData is read only after this wait returns, so the listed values come from this
            // request.
            Globals.DataCollector.RequestDebugDataAndWait();
            // Sorting by key keeps the listing in the same order on every run.
            foreach (var item in Globals.DataCollector.DebugData.OrderBy(p => p.Key))
            {
                var data = item.Value;
                // A source with ErrorInfo prints its error message instead of its value, for
                // example "Error: ...".
                var value = data.ErrorInfo is null ? data.Value.ToString() : "Error: " + data.ErrorInfo.ErrorMessage;
                builder.AppendLine($"{SysConsts.IndicatorDataSourceDescriptions[item.Key].Text} ({item.Key}): {value}");
            }
            builder.AppendLine();

            builder.AppendLine("== Debug Log ==");
            builder.Append(Globals.DataCollector.RetrieveDebugLog());

            return builder.ToString();
        }

        private void buttonCopy_Click(object? sender, EventArgs e)
        {
            Clipboard.SetText(textBoxInfo.Text);
        }

        private void buttonClose_Click(object? sender, EventArgs e)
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

        /// <summary>
        /// AcceptButton and CancelButton are both 閉じる, so Enter and Esc both close the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            textBoxInfo = new TextBox();
            buttonCopy = new Button();
            buttonClose = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 9);
            label1.Name = "label1";
            label1.Size = new Size(331, 15);
            label1.TabIndex = 3;
            label1.Text = "お問い合わせの際は、以下の内容をコピーしてお知らせください。";
            // 
            // textBoxInfo
            // 
            textBoxInfo.Location = new Point(12, 30);
            textBoxInfo.Multiline = true;
            textBoxInfo.Name = "textBoxInfo";
            textBoxInfo.ReadOnly = true;
            textBoxInfo.ScrollBars = ScrollBars.Both;
            textBoxInfo.Size = new Size(560, 340);
            textBoxInfo.TabIndex = 2;
            textBoxInfo.WordWrap = false;
            // 
            // buttonCopy
            // 
            buttonCopy.Location = new Point(384, 376);
            buttonCopy.Name = "buttonCopy";
            buttonCopy.Size = new Size(91, 23);
            buttonCopy.TabIndex = 1;
            buttonCopy.Text = "コピー";
            buttonCopy.UseVisualStyleBackColor = true;
            buttonCopy.Click += buttonCopy_Click;
            // 
            // buttonClose
            // 
            buttonClose.Location = new Point(481, 376);
            buttonClose.Name = "buttonClose";
            buttonClose.Size = new Size(91, 23);
            buttonClose.TabIndex = 0;
            buttonClose.Text = "閉じる";
            buttonClose.UseVisualStyleBackColor = true;
            buttonClose.Click += buttonClose_Click;
            // 
            // FormSupportInfo
            // 
            AcceptButton = buttonClose;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonClose;
            ClientSize = new Size(584, 411);
            Controls.Add(buttonClose);
            Controls.Add(buttonCopy);
            Controls.Add(textBoxInfo);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormSupportInfo";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "サポート用の情報";
            Shown += FormSupportInfo_Shown;
            ResumeLayout(false);
            PerformLayout();
        }

        private Label label1;
        private TextBox textBoxInfo;
        private Button buttonCopy;
        private Button buttonClose;

        #endregion
    }
}
