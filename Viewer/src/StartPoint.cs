/*
 * Starts the viewer process. Main first confirms the required .NET Framework by walking a chain of
 * registry subkeys, then reads command-line options to configure logging and to decide whether
 * this launch may run next to others. A named mutex built from a fixed or freshly generated GUID
 * decides the next step: either this process becomes the running copy, or it asks the existing
 * copy over IPC to open a new window and then exits. The running copy sets up logging, detects
 * guest accounts, initialises server communication, may show the native splash screen and runs the
 * App. Exceptions caught in Main and those raised on the WPF dispatcher are written to the log and
 * to a crash report file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;

namespace Viewer
{
    /// <summary>
    /// Process entry point: checks the runtime, enforces one running copy per machine, sets up
    /// logging and runs the WPF application.
    /// </summary>
    public static class StartPoint
    {
        private const string DefaultCrashReportFilename = "CrashReport.txt";
        /// <summary>
        /// Fixed GUID used by every single-instance launch, so a second launch builds the same
        /// mutex name and IPC address as the first.
        /// </summary>
        private const string VR_GUID = "{00CBCD71-F840-479c-BD74-AF77BFCB434D}";

        private static string m_ssUIGUID;
        private static string m_vrGUID;
        /// <summary>
        /// Null until RunViewer creates the App, which happens for guest accounts too.
        /// </summary>
        private static App m_application;
        /// <summary>
        /// Non-null only between OpenSplashScreen and CloseSplashScreen. It stays null when the
        /// Splash option is 0 or the user is a guest.
        /// </summary>
        private static SplashScreen m_splashScreen;
        /// <summary>
        /// Set in Main when the Windows principal is in the Guest role. It suppresses the splash
        /// and makes RunViewer show an error instead of running the app.
        /// </summary>
        private static bool m_isGuest;
        /// <summary>
        /// Set by the first dispatcher exception, so later exceptions skip the message box and are
        /// only logged.
        /// </summary>
        private static bool m_flag;

        public static App Application
        {
            get { return m_application; }
        }

        public static bool IsGuestAccount
        {
            get { return m_isGuest; }
        }

        public static string VrGUID
        {
            get { return m_vrGUID; }
            // Main assigns the field itself before building the mutex name, so any value set
            // through this property earlier is overwritten.
            set { m_vrGUID = value; }
        }

        public static string SsUIGUID
        {
            get { return m_ssUIGUID; }
            set { m_ssUIGUID = value; }
        }

        /// <summary>
        /// Clearing the field after Close makes repeated calls do nothing.
        /// </summary>
        public static void CloseSplashScreen()
        {
            if (m_splashScreen != null)
            {
                m_splashScreen.Close();
                m_splashScreen = null;
            }
        }

        /// <summary>
        /// On Windows 8 and later (version 6.2 or higher) the check switches to the v4.0 Client key
        /// and its Install value, and hkversion is changed for the caller.
        /// </summary>
        public static bool IsFrameworkInstalled(ref string hkversion)
        {
            OperatingSystem osInfo = Environment.OSVersion;
            int majorVersion = osInfo.Version.Major;
            int minorVersion = osInfo.Version.Minor;
            string installKeyName = "Setup";
            string installValueName = "InstallSuccess";
            // Example: version 6.1 keeps the Setup key and the InstallSuccess value, while 6.2 or
            // 10.0 takes this branch.
            if (majorVersion > 6 || (majorVersion == 6 && minorVersion >= 2))
            {
                hkversion = "v4.0";
                installKeyName = "Client";
                installValueName = "Install";
            }

            // Each level is checked before opening so a missing key returns false instead of
            // throwing on null.
            RegistryKey microsoftKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft", RegistryKeyPermissionCheck.Default, RegistryRights.ExecuteKey);
            if (!IsSubKeyExists(microsoftKey, "NET Framework Setup"))
            {
                return false;
            }
            RegistryKey setupKey = microsoftKey.OpenSubKey("NET Framework Setup", RegistryKeyPermissionCheck.Default, RegistryRights.ExecuteKey);
            if (!IsSubKeyExists(setupKey, "NDP"))
            {
                return false;
            }
            RegistryKey ndpKey = setupKey.OpenSubKey("NDP", RegistryKeyPermissionCheck.Default, RegistryRights.ExecuteKey);
            if (!IsSubKeyExists(ndpKey, hkversion))
            {
                return false;
            }
            // Example: on 6.2 the chain ends at SOFTWARE\Microsoft\NET Framework
            // Setup\NDP\v4.0\Client, whose Install value is read next.
            RegistryKey versionKey = ndpKey.OpenSubKey(hkversion, RegistryKeyPermissionCheck.Default, RegistryRights.ExecuteKey);
            if (!IsSubKeyExists(versionKey, installKeyName))
            {
                return false;
            }

            // TryParse overwrites this value, with 0 on failure, so non-numeric text yields false.
            int installFlag = -1;
            // Throws if the value is missing, because ToString is called on null; only the value 1
            // counts as installed.
            if (int.TryParse(versionKey.OpenSubKey(installKeyName).GetValue(installValueName).ToString(), out installFlag) && installFlag == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the first unhandled exception shows a message; later ones are logged. Every path
        /// ends by killing this process.
        /// </summary>
        public static void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // The try keeps a failure in the message display or the logging from propagating out
            // of the handler.
            try
            {
                if (m_flag)
                {
                    e.Handled = true;
                    WriteUnhandledExceptionMessage(e.Exception);
                    // Returning here leaves the method before the kill call below is reached.
                    return;
                }
                m_flag = true;
                // The resource text is a format string whose placeholder receives the product
                // name. A missing resource throws and is swallowed by the empty catch.
                string message = string.Format(System.Windows.Application.Current.FindResource("stringMsgUnhandledExceptionMessage").ToString(), System.Windows.Application.Current.FindResource("MsgProductName").ToString());
                MessageDisplayer.ErrorMessageWithOkButton(System.Windows.Application.Current.MainWindow, message);
                e.Handled = true;
                WriteUnhandledExceptionMessage(e.Exception);
            }
            catch
            {
            }
            KillRMMVRProcess();
        }

        /// <summary>
        /// Writes the exception text to the main log, to debug output and to CrashReport.txt in the
        /// default log folder, then flushes the main log.
        /// </summary>
        private static void WriteUnhandledExceptionMessage(Exception e)
        {
            string exceptionText = e.ToString();
            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, exceptionText);
            VLM.VLM_LogMngr.GetInstance().DebugWriteLine(exceptionText);
            string crashReportPath = Path.Combine(VLM.VLM_LogMngr.DefaultLogFilePath, DefaultCrashReportFilename);
            // Append mode keeps earlier crash reports in the file. The logger is disposed right
            // after its single message.
            VLM.VLM_Logger crashLogger = new VLM.VLM_Logger(crashReportPath, VLM.LogMode.Append);
            crashLogger.LogMessage(exceptionText);
            crashLogger.Dispose();
            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, "Client has closed unexpectedly.");
            VLM.VLM_LogMngr.GetInstance().WriteFlush();
        }

        /// <summary>
        /// Looks up every process sharing this process's name but kills only the one whose Id
        /// matches, so other running copies are left alone.
        /// </summary>
        private static void KillRMMVRProcess()
        {
            Process currentProcess = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);
            foreach (Process process in processes)
            {
                if (process.Id == currentProcess.Id)
                {
                    process.Kill();
                }
            }
        }

        /// <summary>
        /// Case-sensitive name comparison, unlike the registry's own lookup.
        /// </summary>
        private static bool IsSubKeyExists(RegistryKey key, string path)
        {
            // A null key, which OpenSubKey returns for a missing subkey, gives false.
            if (key != null)
            {
                string[] subKeyNames = key.GetSubKeyNames();
                for (int index = 0; index < subKeyNames.Length; index++)
                {
                    if (string.Compare(path, subKeyNames[index]) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// MultiDomainHost lets application domains share strong-named assemblies. STAThread gives
        /// the UI thread the single-threaded apartment that WPF requires.
        /// </summary>
        [LoaderOptimization(LoaderOptimization.MultiDomainHost)]
        [STAThread]
        private static void Main(string[] args)
        {
            // Starts at v3.0; IsFrameworkInstalled may raise it to v4.0, which picks the 4.5 error
            // text.
            string frameworkVersion = "v3.0";
            if (!IsFrameworkInstalled(ref frameworkVersion))
            {
                // No App exists yet, so the texts are read from the string resources directly.
                ResourceDictionary texts = (ResourceDictionary)System.Windows.Application.LoadComponent(new Uri("/Viewer;component/src/Resources/Strings.xaml", UriKind.Relative));
                string errorMessage = texts["stringErrorMsgFramework3NotInstalled"].ToString();
                if (frameworkVersion.Equals("v4.0"))
                {
                    errorMessage = texts["stringErrorMsgFramework45NotInstalled"].ToString();
                }
                MessageBox.Show(errorMessage, texts["stringErrorMsgError"].ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                // Main returns here before any mutex or logger exists.
                return;
            }

            // Declared outside the try so that the finally block can release the mutex.
            Mutex instanceMutex = null;
            bool createdNew = false;
            bool multipleInstances = false;
            string instanceSuffix = string.Empty;
            try
            {
                CMD.CMD_Interpreter interpreter = CMD.CMD_Interpreter.GetInstance();
                string logName = "viewer";
                VLM.VLM_LogLevel logLevel = VLM.VLM_LogLevel.LOG_INFO;
                int loggerThreshold = 1000;
                int loggerFlushInterval = 1;
                bool showSrcLog = false;
                bool logSync = false;
                bool eventTracing = true;
                // Without arguments every default above stays, including a single shared instance
                // and the log name viewer.
                if (args.Length > 0)
                {
                    interpreter.InterpretCommandLineArgs(args);
                    eventTracing = interpreter.CMDOptions.EventTracingForWindows > 0;
                    logSync = interpreter.CMDOptions.LogSync;
                    showSrcLog = interpreter.CMDOptions.ShowSrcLog;
                    // Values of -1 or lower leave LOG_INFO in place. Any other value is cast
                    // directly to VLM_LogLevel.
                    if (interpreter.CMDOptions.Log > -1)
                    {
                        logLevel = (VLM.VLM_LogLevel)interpreter.CMDOptions.Log;
                    }
                    // Thresholds under 500 are ignored and the default of 1000 is kept.
                    if (interpreter.CMDOptions.LoggerThreshold >= 500)
                    {
                        loggerThreshold = interpreter.CMDOptions.LoggerThreshold;
                    }
                    if (interpreter.CMDOptions.LoggerFlushInterval > 0)
                    {
                        loggerFlushInterval = interpreter.CMDOptions.LoggerFlushInterval;
                    }
                    // With multiple instances each process gets its own log name and a fresh GUID,
                    // so the mutex never collides and every launch runs standalone.
                    if (interpreter.CMDOptions.MultipleViewerInstances > 0)
                    {
                        instanceSuffix = Process.GetCurrentProcess().Id.ToString();
                        multipleInstances = true;
                    }
                    // Example: with multiple instances and process Id 4321 the log name is
                    // viewer4321. Otherwise the suffix is empty and the name stays viewer.
                    logName = "viewer" + instanceSuffix;
                }

                string mutexName = string.Empty;
                // The returned resolver instance is discarded, so this call only makes sure the
                // singleton exists before startup continues.
                ViewerComm.CMN.CMN_DNSResolver.GetInstance();
                if (multipleInstances)
                {
                    m_vrGUID = Guid.NewGuid().ToString();
                }
                else
                {
                    m_vrGUID = VR_GUID;
                }
                // The Global prefix makes the mutex span all sessions, so only one copy per
                // machine runs.
                mutexName = "Global\\" + m_vrGUID;
                try
                {
                    // Requests initial ownership. createdNew is true only when this call created
                    // the mutex.
                    instanceMutex = new Mutex(true, mutexName, out createdNew);
                }
                catch (UnauthorizedAccessException)
                {
                    // A mutex that exists but cannot be opened is treated as another running copy.
                    createdNew = false;
                }

                if (!createdNew)
                {
                    VLM.VLM_LogMngr.GetInstance(true);
                    try
                    {
                        VLM.VLM_LogMngr.GetInstance().logEtwEntry(VLM.VLM_LogLevel.LOG_INFO, "viewer already in used.");
                        // An unnamed client channel. The true argument to RegisterChannel turns on
                        // channel security.
                        IpcChannel channel = new IpcChannel();
                        ChannelServices.RegisterChannel(channel, true);
                        // Asks the running copy to open a new window through its IPC endpoint and
                        // then exits.
                        NewWindowMessage newWindowMessage = (NewWindowMessage)Activator.GetObject(typeof(NewWindowMessage), "ipc://Viewer" + m_vrGUID + "/Viewer" + m_vrGUID + ".rem");
                        newWindowMessage.CreateWindow();
                    }
                    catch (RemotingException ex)
                    {
                        // An unreachable endpoint is only logged. The process then exits normally,
                        // and the finally block releases nothing because createdNew is false.
                        VLM.VLM_LogMngr.GetInstance().logEtwEntry(VLM.VLM_LogLevel.LOG_INFO, ex.Message.ToString());
                    }
                }
                else
                {
                    // The full logger is configured only in the copy that owns the mutex, using
                    // the options read above.
                    VLM.VLM_LogMngr.GetInstance(logName, "Selnevel Network Video Recording Software RM Viewer", logLevel, loggerThreshold, loggerFlushInterval, showSrcLog, logSync, eventTracing);
                    WindowsIdentity identity = WindowsIdentity.GetCurrent();
                    WindowsPrincipal principal = new WindowsPrincipal(identity);
                    if (principal.IsInRole(WindowsBuiltInRole.Guest))
                    {
                        m_isGuest = true;
                    }
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, string.Concat(new object[] { "Environment Information: Main{NoOfCPUs: ", Environment.ProcessorCount, "<>OsVersion: ", Environment.OSVersion.VersionString, "<>Runtime Version: ", Environment.Version, "}" }));
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, "User Information: Main{UserDomainName: " + Environment.UserDomainName + "<>UserName: " + Environment.UserName + "}");
                    // On failure Main returns, and the finally block still flushes the log and
                    // releases the mutex.
                    if (!SSC.SSC_SSGCommMngr.Initialize())
                    {
                        return;
                    }
                    if (interpreter.CMDOptions.Splash != 0 && !m_isGuest)
                    {
                        // The native splash appears before the App is built and stays open until
                        // CloseSplashScreen is called.
                        OpenSplashScreen();
                    }
                    RunViewer();
                }
            }
            catch (Exception ex)
            {
                WriteUnhandledExceptionMessage(ex);
            }
            finally
            {
                // Runs on every exit from the try, including the early return after a failed
                // server initialisation.
                VLM.VLM_LogMngr.GetInstance().WriteFlush();
                // Only the copy that created the mutex releases it.
                if (instanceMutex != null && createdNew)
                {
                    // ReleaseMutex must run on the thread that acquired the mutex, which holds
                    // here because Main runs entirely on one thread.
                    instanceMutex.ReleaseMutex();
                }
            }
        }

        private static void OpenSplashScreen()
        {
            m_splashScreen = new SplashScreen();
            m_splashScreen.Open();
        }

        private static void RunViewer()
        {
            try
            {
                // Stored before Run so that the Application property returns this instance while
                // the app runs.
                m_application = new App();
                m_application.InitializeComponent();
                // Registered after InitializeComponent so resources used in the message lookup are
                // loaded.
                System.Windows.Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Application_DispatcherUnhandledException);
                // Passes the same product name and formatted message that the dispatcher handler
                // uses to the exception manager's filter.
                ViewerComm.Exceptions.CMN_UnhandledExceptionMngr.SetUnhandledExceptionFilter(System.Windows.Application.Current.FindResource("MsgProductName").ToString(), string.Format(System.Windows.Application.Current.FindResource("stringMsgUnhandledExceptionMessage").ToString(), System.Windows.Application.Current.FindResource("MsgProductName").ToString()));
                // Guest accounts are not allowed to run the viewer and only see an error message.
                if (!m_isGuest)
                {
                    // Run blocks until the application shuts down, after which control returns to
                    // Main's finally block.
                    m_application.Run();
                }
                else
                {
                    string productName = System.Windows.Application.Current.FindResource("MsgProductName").ToString();
                    string message = System.Windows.Application.Current.FindResource("MsgRunAsAdminAccount").ToString();
                    MessageBox.Show(message, productName, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                // Exceptions escaping Run or the setup above are logged here without a message
                // box, and Main then flushes the log.
                WriteUnhandledExceptionMessage(ex);
            }
        }
    }
}
