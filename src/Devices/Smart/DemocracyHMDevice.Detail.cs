/*
 * A device detail window that, when loaded, checks that the inherited Device and its Settings are
 * of types Device and Setting, throwing InvalidOperationException otherwise.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CyneRex.PetiteMonitor.Core;


namespace CyneRex.PetiteMonitor.Devices.Smart
{
    public class FormDetail : FormDeviceDetail
    {
        private IContainer? components = null;

        public FormDetail()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs only because InitializeComponent subscribes it to Load; removing that subscription
        /// skips both type checks.
        /// </summary>
        private void FormDetail_Load(object sender, EventArgs e)
        {
            if(!(Device is Device))
            {
                throw new InvalidOperationException("Invalid device class, expected Device");
            }

            if(!(Device.Settings is Setting))
            {
                throw new InvalidOperationException("Invalid setting class, expected Setting");
            }

        }

        /// <summary>
        /// Releases the designer container, if any, before the base form disposes.
        /// </summary>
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
            this.SuspendLayout();
            // 
            // FormDetail
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Name = "FormDetail";
            this.Text = "FormDetail";
            this.Load += new EventHandler(this.FormDetail_Load);
            this.ResumeLayout(false);
        }
    }
}
