/*
 * Small Windows Forms helpers: raising a form above other windows, detecting the designer, and
 * inserting tab pages in sorted position by title.
 */
using CyneRex.PetiteMonitor.Core;
using System.ComponentModel;

namespace CyneRex.PetiteMonitor
{

    internal static class WinFormsHelper
    {
        public static void BringToFront(Form form)
        {
            // Setting topmost and then clearing it lifts the window to the top of the z-order
            // without leaving it always on top; the flags make the zero position and size ignored.
            Win32.SetWindowPos(
                form.Handle, Win32.HWND_TOPMOST,
                0, 0, 0, 0,
                Win32.SWP_NOMOVE | Win32.SWP_NOSIZE);
            Win32.SetWindowPos(
                form.Handle, Win32.HWND_NOTOPMOST,
                0, 0, 0, 0,
                Win32.SWP_NOMOVE | Win32.SWP_NOSIZE);
        }
        public static bool IsInDesignMode()
        {
            return LicenseManager.UsageMode == LicenseUsageMode.Designtime;
        }
        public static int AddAscendingly(this TabControl.TabPageCollection tabPages, TabPage newPage)
        {
            int Index = tabPages.Count;
            for (int i = 0; i < tabPages.Count; i++)
            {
                // Inserts before the first page whose title sorts after the new one, so equal
                // titles go after existing ones; with pages "A" and "C", adding "B" returns 1. The
                // result is ordered only if the pages already were.
                if (string.Compare(tabPages[i].Text, newPage.Text, StringComparison.Ordinal) > 0)
                {
                    Index = i;
                    break;
                }
            }
            tabPages.Insert(Index, newPage);
            return Index;
        }
        public static int AddDescendingly(this TabControl.TabPageCollection tabPages, TabPage newPage)
        {
            int Index = tabPages.Count;
            for (int i = 0; i < tabPages.Count; i++)
            {
                // Mirror of AddAscendingly: inserts before the first page whose title sorts lower,
                // or appends when none does.
                if (string.Compare(tabPages[i].Text, newPage.Text, StringComparison.Ordinal) < 0)
                {
                    Index = i;
                    break;
                }
            }
            tabPages.Insert(Index, newPage);
            return Index;
        }
    }
}
