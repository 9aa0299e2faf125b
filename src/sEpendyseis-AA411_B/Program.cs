/*
 * Starts the Windows Forms app with visual styles enabled and runs frmMain as the main window.
 */
using System;
using System.Windows.Forms;

namespace sEpendyseis_AA411_B
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
