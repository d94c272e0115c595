namespace CyneRex.PetiteMonitor.Devices.Smart
{
  partial class ControlPanel
  {
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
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
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.ledControl3 = new CyneRex.PetiteMonitor.CommonPanels.ColorLEDControl();
      this.ledControl2 = new CyneRex.PetiteMonitor.CommonPanels.ColorLEDControl();
      this.ledControl1 = new CyneRex.PetiteMonitor.CommonPanels.ColorLEDControl();
      this.pictureBoxDeviceImage = new System.Windows.Forms.PictureBox();
      this.tableLayoutPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDeviceImage)).BeginInit();
      this.SuspendLayout();
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.ColumnCount = 3;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
      this.tableLayoutPanel1.Controls.Add(this.ledControl3, 2, 0);
      this.tableLayoutPanel1.Controls.Add(this.ledControl2, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.ledControl1, 0, 0);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 1;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(750, 277);
      this.tableLayoutPanel1.TabIndex = 0;
      // 
      // ledControl3
      // 
      this.ledControl3.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ledControl3.Location = new System.Drawing.Point(503, 3);
      this.ledControl3.Name = "ledControl3";
      this.ledControl3.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
      this.ledControl3.Size = new System.Drawing.Size(244, 271);
      this.ledControl3.TabIndex = 4;
      this.ledControl3.Text = "LED3";
      // 
      // ledControl2
      // 
      this.ledControl2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ledControl2.Location = new System.Drawing.Point(253, 3);
      this.ledControl2.Name = "ledControl2";
      this.ledControl2.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
      this.ledControl2.Size = new System.Drawing.Size(244, 271);
      this.ledControl2.TabIndex = 3;
      this.ledControl2.Text = "LED2";
      // 
      // ledControl1
      // 
      this.ledControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ledControl1.Location = new System.Drawing.Point(3, 3);
      this.ledControl1.Name = "ledControl1";
      this.ledControl1.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
      this.ledControl1.Size = new System.Drawing.Size(244, 271);
      this.ledControl1.TabIndex = 2;
      this.ledControl1.Text = "LED1";
      // 
      // pictureBoxDeviceImage
      // 
      this.pictureBoxDeviceImage.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pictureBoxDeviceImage.Location = new System.Drawing.Point(0, 277);
      this.pictureBoxDeviceImage.Name = "pictureBoxDeviceImage";
      this.pictureBoxDeviceImage.Size = new System.Drawing.Size(750, 383);
      this.pictureBoxDeviceImage.TabIndex = 1;
      this.pictureBoxDeviceImage.TabStop = false;
      // 
      // ControlPanel
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.pictureBoxDeviceImage);
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "ControlPanel";
      this.tableLayoutPanel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDeviceImage)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion


    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.PictureBox pictureBoxDeviceImage;
    private CommonPanels.ColorLEDControl ledControl3;
    private CommonPanels.ColorLEDControl ledControl2;
    private CommonPanels.ColorLEDControl ledControl1;
  }
}
