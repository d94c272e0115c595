// TEMPORARY shells so the build is green; each is replaced by its real file.
using CyneRex.PetiteMonitor.Core;
namespace CyneRex.PetiteMonitor.FirstSetup
{
    public class FormConfirmAdminMode : Form
    {
        public class AdminModeConfirmedEventArgs : EventArgs { public bool IsAdminMode { get; set; } }
        public event EventHandler? AdminModeConfirmed;
    }
    public class FormConfirmAutoStart : Form
    {
        public class AutoStartConfirmedEventArgs : EventArgs { public bool IsAutoStart { get; set; } }
        public event EventHandler? AutoStartConfirmed;
        public event EventHandler? BackClicked;
    }
    public class FormConfirmLast : Form
    {
        public event EventHandler? BackClicked;
        public event EventHandler? OKClicked;
    }
}
namespace CyneRex.PetiteMonitor
{
    public class FormTasktrayGuide : Form { public void ShowGuide() { } }
    public class FormSupportInfo : Form { }
}
