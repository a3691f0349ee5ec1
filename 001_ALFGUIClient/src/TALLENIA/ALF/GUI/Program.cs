/*
 * Starts the desktop client: widens the allowed TLS protocols, then runs the main form on a
 * single-threaded apartment UI thread until it closes.
 */
using System;
using System.Net;
using System.Windows.Forms;
namespace TALLENIA.ALF.GUI
{
    internal static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The OR keeps every protocol already enabled and adds TLS 1.1 and 1.2 alongside them.
            ServicePointManager.SecurityProtocol = ServicePointManager.SecurityProtocol | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmALFGUI());
        }
    }
}
