using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CyneRex.PetiteMonitor.Core
{
    /// <summary>
    /// Provides the base class for a device configuration control. Each device class must provide a class that represent its configurabl 
    /// property set and derive a class from DeviceControlPanel class. The class derived from this control shoulld contain the controllers 
    /// for the properties defined in the setting class.
    /// </summary>
    public class DeviceControlPanel : UserControl
    {
        private PetiteMonitorDevice? _OwnerDevice = null;

        private IContainer? components = null;

        /// <summary>
        /// Creates an instance of DeviceControlPanel class.
        /// </summary>
        public DeviceControlPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Occurs when any data in the setting object associated with this device control changes.
        /// </summary>
        public event EventHandler SettingChanged = delegate { };

        /// <summary>
        /// Primarily called by the device class to associate it with this device configuration control.
        /// Dervied classes can overload this method to initialize its control data when the control is added to 
        /// the device domain. When overloading this method, call this method before doing anything.
        /// </summary>
        /// <remarks>
        /// Once a control is initialized, it will not be reinitialized.
        /// </remarks>
        /// <param name="owner">The device object that owns this control</param>
        public virtual void Initialize(PetiteMonitorDevice owner)
        {
            // OwnerDevice can be set only once, so a second Initialize throws here; overrides that
            // call this first fail before changing any control.
            this.OwnerDevice = owner;
        }

        /// <summary>
        /// A DeviceSetting object that holds the device configuration.
        /// </summary>
        protected DeviceSetting Settings
        {
            get
            {
                // Throws InvalidOperationException until Initialize has run, so derived controls
                // must not read Settings from their constructor.
                return this.OwnerDevice.Settings;
            }
        }

        /// <summary>
        /// Retrieves the state of MainForm form, which corresponds to whether the user wants to see the configurationm screen or not.
        /// </summary>
        public bool IsFormVisible 
        {
            get
            {
                // In the designer this returns true without touching Globals.MainForm.
                return this.DesignMode || Globals.MainForm.Visible;
            }
        }

        #region Backing method for events. Device class can call these methods to raise events.
        /// <summary>
        /// Raise SettingChanged event.
        /// </summary>
        public void InvokeSettingChanged() => this.SettingChanged(this, new EventArgs());

        #endregion

        /// <summary>
        /// Returns the object that owns this device COnfigurationControl
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Throws when this obejct is not initialized.</exception>
        /// <exception cref="System.InvalidOperationException">Throws when Set accessor is called twice.</exception>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PetiteMonitorDevice OwnerDevice
        {
            get
            {
               // Throws rather than returning null, so a missing Initialize surfaces at first use.
               if(_OwnerDevice == null)
               {
                    throw new InvalidOperationException("OwnerDevice is not set. ");
               }

                return _OwnerDevice;
            }
            private set
            {
                if(_OwnerDevice != null)
                {
                    throw new InvalidOperationException("Reassigning OwnerDevice is not allowed");
                }
                _OwnerDevice = value;
            }
        }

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
            // DeviceControlPanel
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Name = "DeviceControlPanel";
            this.Size = new Size(750, 660);
            this.ResumeLayout(false);
        }
    }
}
