/*
 * Base window for a device's detail settings. The caller must assign Device before the form loads.
 * On load, the title becomes the device nickname followed by "の詳細設定" and the window is brought to
 * the front.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CyneRex.PetiteMonitor.Core
{
    /// <summary>
    /// デバイスの詳細設定を表示するためのフォーム。
    /// </summary>
    public class FormDeviceDetail : Form
    {
        public FormDeviceDetail()
        {
            Load += new EventHandler(FormDeviceDetail_Load);
        }

        /// <summary>
        /// Hidden from the designer so it is never written into designer code; it is set at run
        /// time.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PetiteMonitorDevice? Device { get; set; }

        private void FormDeviceDetail_Load(object? sender, EventArgs e)
        {
            // In the designer no Device is assigned, so returning here avoids the exception below.
            if (DesignMode)
            {
                return;
            }

            if (Device == null)
            {
                throw new InvalidOperationException(
                    "Device is not set at FormDeviceDetail_Load");
            }

            Text = Device.DeviceNickname + "の詳細設定";
            Activate();
        }
    }
}
