// Replaces the missing client library namespace ViewerComm.Exceptions: the connection exceptions the client
// libraries raise when connecting to a storage server group, and the process's unhandled-exception handler.
using System;
using System.IO;

namespace ViewerComm.Exceptions
{
    /// <summary>A connection to a storage server group failed; the subclasses tell why.</summary>
    public class ConnectionException : Exception
    {
        public ConnectionException() { }
        public ConnectionException(string message) : base(message) { }
    }

    /// <summary>The host did not answer.</summary>
    public class PingFailedException : ConnectionException
    {
        public PingFailedException() { }
        public PingFailedException(string message) : base(message) { }
    }

    public class SSGAlreadyConnectedException : ConnectionException
    {
        public SSGAlreadyConnectedException(string message) : base(message) { }
    }

    /// <summary>The group's configuration could not be read.</summary>
    public class ConfigUpdateFailedException : ConnectionException
    {
        public ConfigUpdateFailedException(string message) : base(message) { }
    }

    public class IncorrectCredentialException : ConnectionException
    {
        public IncorrectCredentialException(string message) : base(message) { }
    }

    public class InsufficientPermissionException : ConnectionException
    {
        public InsufficientPermissionException(string message) : base(message) { }
    }

    /// <summary>Another client holds the group; Message names that client's host.</summary>
    public class ConcurrentUserException : ConnectionException
    {
        public ConcurrentUserException(string otherHost) : base(otherHost) { }
    }

    /// <summary>
    /// The server's version does not match. ConnectionCapability: 0 = cannot connect, 1 = cannot connect and an
    /// update is offered at InstallerUrl, 2 = can connect anyway (with the User, Password and PortNum tried).
    /// </summary>
    public class VersionIncompatibleException : ConnectionException
    {
        public VersionIncompatibleException(string message, int connectionCapability, string installerUrl,
                                            string user, string password, int portNum) : base(message)
        {
            ConnectionCapability = connectionCapability;
            InstallerUrl = installerUrl;
            User = user;
            Password = password;
            PortNum = portNum;
        }

        public int ConnectionCapability { get; private set; }
        public string InstallerUrl { get; private set; }
        public string User { get; private set; }
        public string Password { get; private set; }
        public int PortNum { get; private set; }
    }

    /// <summary>
    /// The handler for exceptions no thread catches: writes the exception to the log and the crash report,
    /// then shows the recorded message under the product name before the process ends.
    /// </summary>
    public static class CMN_UnhandledExceptionMngr
    {
        private static string s_productName;
        private static string s_message;
        private static bool s_registered;

        public static void SetUnhandledExceptionFilter(string productName, string message)
        {
            s_productName = productName;
            s_message = message;
            if (s_registered)
                return;
            s_registered = true;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string text = Convert.ToString(e.ExceptionObject);
            try
            {
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, text);
                VLM.VLM_LogMngr.GetInstance().WriteFlush();
                using (VLM.VLM_Logger crash = new VLM.VLM_Logger(Path.Combine(VLM.VLM_LogMngr.DefaultLogFilePath, "CrashReport.txt"), VLM.LogMode.Append))
                    crash.LogMessage(text);
                if (Environment.UserInteractive && !string.IsNullOrEmpty(s_message))
                    System.Windows.Forms.MessageBox.Show(s_message, s_productName ?? string.Empty,
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            catch (Exception) { }
        }
    }
}
