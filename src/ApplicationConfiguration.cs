namespace CyneRex.PetiteMonitor
{
    /// <summary>
    /// The .NET 6+ Windows Forms SDK generates this class; net48 needs it written.
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
