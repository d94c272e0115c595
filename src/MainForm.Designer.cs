namespace CyneRex.PetiteMonitor;

partial class MainForm
{
    private System.ComponentModel.IContainer components = null!;
    private System.Windows.Forms.TabControl tabControl1 = null!;
    private System.Windows.Forms.ContextMenuStrip contextMenuStripNotifyIcon = null!;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemOpenControlPanel = null!;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemClose = null!;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1 = null!;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSetup = null!;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDetail = null!;
    private System.Windows.Forms.ToolStripMenuItem ヘルプToolStripMenuItem = null!;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSupportInfo = null!;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAbout = null!;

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
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
        tabControl1 = new System.Windows.Forms.TabControl();
        contextMenuStripNotifyIcon = new System.Windows.Forms.ContextMenuStrip(components);
        toolStripMenuItemOpenControlPanel = new System.Windows.Forms.ToolStripMenuItem();
        toolStripMenuItemSetup = new System.Windows.Forms.ToolStripMenuItem();
        toolStripMenuItemDetail = new System.Windows.Forms.ToolStripMenuItem();
        toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        toolStripMenuItemClose = new System.Windows.Forms.ToolStripMenuItem();
        ヘルプToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        toolStripMenuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
        toolStripMenuItemSupportInfo = new System.Windows.Forms.ToolStripMenuItem();
        contextMenuStripNotifyIcon.SuspendLayout();
        SuspendLayout();
        // 
        // tabControl1
        // 
        tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        tabControl1.Location = new System.Drawing.Point(0, 0);
        tabControl1.Name = "tabControl1";
        tabControl1.SelectedIndex = 0;
        tabControl1.Size = new System.Drawing.Size(800, 624);
        tabControl1.TabIndex = 0;
        // 
        // contextMenuStripNotifyIcon
        // 
        contextMenuStripNotifyIcon.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripMenuItemOpenControlPanel, toolStripMenuItemSetup, toolStripMenuItemDetail, toolStripSeparator1, ヘルプToolStripMenuItem, toolStripMenuItemClose });
        contextMenuStripNotifyIcon.Name = "contextMenuStrip1";
        contextMenuStripNotifyIcon.Size = new System.Drawing.Size(185, 120);
        contextMenuStripNotifyIcon.Opening += contextMenuStripNotifyIcon_Opening;
        // 
        // toolStripMenuItemOpenControlPanel
        // 
        toolStripMenuItemOpenControlPanel.Name = "toolStripMenuItemOpenControlPanel";
        toolStripMenuItemOpenControlPanel.Size = new System.Drawing.Size(184, 22);
        toolStripMenuItemOpenControlPanel.Text = "コントロールパネルを開く";
        toolStripMenuItemOpenControlPanel.Click += toolStripMenuItemOpenControlPanel_Click;
        // 
        // toolStripMenuItemSetup
        // 
        toolStripMenuItemSetup.Name = "toolStripMenuItemSetup";
        toolStripMenuItemSetup.Size = new System.Drawing.Size(184, 22);
        toolStripMenuItemSetup.Text = "設定";
        toolStripMenuItemSetup.Click += toolStripMenuItemSetup_Click;
        // 
        // toolStripMenuItemDetail
        // 
        toolStripMenuItemDetail.Name = "toolStripMenuItemDetail";
        toolStripMenuItemDetail.Size = new System.Drawing.Size(184, 22);
        toolStripMenuItemDetail.Text = "詳細設定";
        // 
        // toolStripSeparator1
        // 
        toolStripSeparator1.Name = "toolStripSeparator1";
        toolStripSeparator1.Size = new System.Drawing.Size(181, 6);
        // 
        // toolStripMenuItemClose
        // 
        toolStripMenuItemClose.Name = "toolStripMenuItemClose";
        toolStripMenuItemClose.Size = new System.Drawing.Size(184, 22);
        toolStripMenuItemClose.Text = "プチモニを終了する";
        toolStripMenuItemClose.Click += toolStripMenuItemClose_Click;
        // 
        // ヘルプToolStripMenuItem
        // 
        ヘルプToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripMenuItemSupportInfo, toolStripMenuItemAbout });
        ヘルプToolStripMenuItem.Name = "ヘルプToolStripMenuItem";
        ヘルプToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
        ヘルプToolStripMenuItem.Text = "ヘルプ";
        // 
        // toolStripMenuItemAbout
        // 
        toolStripMenuItemAbout.Name = "toolStripMenuItemAbout";
        toolStripMenuItemAbout.Size = new System.Drawing.Size(156, 22);
        toolStripMenuItemAbout.Text = "プチモニについて";
        toolStripMenuItemAbout.Click += toolStripMenuItemAbout_Click;
        // 
        // toolStripMenuItemSupportInfo
        // 
        toolStripMenuItemSupportInfo.Name = "toolStripMenuItemSupportInfo";
        toolStripMenuItemSupportInfo.Size = new System.Drawing.Size(156, 22);
        toolStripMenuItemSupportInfo.Text = "サポート用の情報";
        toolStripMenuItemSupportInfo.Click += toolStripMenuItemSupportInfo_Click;
        // 
        // MainForm
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        BackColor = System.Drawing.Color.White;
        ClientSize = new System.Drawing.Size(800, 624);
        Controls.Add(tabControl1);
        Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "MainForm";
        Text = "プチモニコントロールパネル";
        contextMenuStripNotifyIcon.ResumeLayout(false);
        ResumeLayout(false);
    }
}
