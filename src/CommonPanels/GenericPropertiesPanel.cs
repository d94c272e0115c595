using CyneRex.PetiteMonitor.Core;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CyneRex.PetiteMonitor.CommonPanels
{
    /// <summary>
    /// Base of the property editors. Owners load a property through LoadProperty and listen to
    /// PropertyChanged.
    /// </summary>
    public class GenericPropertiesPanel : UserControl
    {
        /// <summary>
        /// 編集中のプロパティ。null until the first Initialize.
        /// </summary>
        public GenericProperty? Properties { get; private set; }

        /// <summary>
        /// False while a property is being loaded, so the control handlers of derived panels
        /// ignore the events that loading causes and leave the property as stored.
        /// </summary>
        public bool Initialized { get; private set; }

        /// <summary>
        /// Raised after the panel wrote a value into Properties; PropertyName is the member written.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Loads a property into the panel. Initialized is false while the virtual Initialize runs
        /// and becomes true only after it has returned (it stays false if Initialize throws).
        /// </summary>
        public void LoadProperty(GenericProperty property)
        {
            Initialized = false;
            Initialize(property);
            Initialized = true;
        }

        /// <summary>
        /// Shows the property in the controls. Derived panels call this first; it stores the
        /// property. Use LoadProperty to load a panel.
        /// </summary>
        public virtual void Initialize(GenericProperty property)
        {
            Properties = property ?? throw new ArgumentNullException(nameof(property));
        }

        /// <summary>
        /// The data source the property is used with (e.g. for the unit). Nothing in the base.
        /// </summary>
        public virtual void SetReferentialDataSource(IndicatorDataSource source)
        {
        }

        protected void InvokePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
