using System;
using System.Windows.Forms;

namespace IMS_v2
{
    static class Program
    {
        /// <summary>
        /// Starts the program's one window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Global.frmclient = new frmClient();
            Application.Run(Global.frmclient);
        }
    }
}
