using System;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;

namespace Selnevel.VNCViewer
{
    /// <summary>
    /// The program's start: logging from the .config, the connect dialog, then the main window.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Logging.Init(ConnectForm.GetConfigValue("logFile", "SelnevelVNCViewer.log"));
            // Init resets the level to NONE, so the level is set after it.
            Logging.LogLevel level;
            Logging.Level = Enum.TryParse(ConnectForm.GetConfigValue("logLevel", "INFO"), true, out level) ? level : Logging.LogLevel.INFO;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Errors of the receive and paint workers arrive on the UI thread, those of the polling timer on
            // its own thread (the process then ends): both are logged and shown.
            Application.ThreadException += (sender, e) =>
            {
                ShowError(e.Exception);
                Application.Exit();
            };
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => ShowError(e.ExceptionObject as Exception);

            VNCClient client;
            string address;
            using (var form = new ConnectForm())
            {
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                client = form.Client;
                address = form.Address;
            }
            Application.Run(new MainForm(ref client, address));
            Logging.Dispose();
        }

        private static void ShowError(Exception exception)
        {
            Logging.Exception(exception, "Main");
            var lost = exception is IOException || exception is SocketException;
            MessageManager.ShowMessageDialog(lost ? Utility.MESSAGE_CODE_ERROR_CONNECT_LOST : Utility.MESSAGE_CODE_ERROR_APPLICATION_ERROR);
        }
    }
}
