/*
 * A WPF dialog collects a user name and password plus either a host name or IP and port, or a
 * group picked from history, and connects on a worker thread. The constructors choose which
 * history feeds the dialog. OnTextChanged gates the Connect button. OnConnectClick packs the
 * fields into an object array and starts StartConnecting or StartConnectingToMultipleSSGs on a new
 * Thread. Workers call the connection bridge and post results through Dispatcher.BeginInvoke to
 * the post-connection or error handlers, which may start a second thread for previously connected
 * SSGs. A static m_self holds the current dialog, and the comm manager's OngoingConnection flag
 * blocks closing while a connection runs.
 */
namespace Viewer
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Viewer.Interfaces;

    using ViewerComm.CMN;
    using ViewerComm.Exceptions;

    using VCM;
    using SSC;

    public sealed partial class ConnectToStorageServerGroup : Window, IModalProperty
    {
        #region IModalProperty Implementation

        /// <summary>
        /// The value is fixed, so callers using IModalProperty always treat this window as modal.
        /// </summary>
        bool IModalProperty.IsModal()
        {
            return true;
        }

        #endregion

        #region Constructors

        // Empty host and ssg information.
        public ConnectToStorageServerGroup()
        {
            // Every constructor calls InitializeFunctionalComponents first because it builds the
            // controls and fetches the providers that the following lines read; m_historyProv is
            // still null before it.
            InitializeFunctionalComponents();
            m_hostHistory = m_historyProv.HostHistory;
            m_groupHistory = m_historyProv.SSGHistory;
            InitializeDialogUI();
            // Called with null arguments to set the Connect button's initial enabled state; the
            // handler never reads its arguments.
            OnTextChanged(null, null);
        }

        // Only uses group name.
        public ConnectToStorageServerGroup(Collection<SSC_UseGroupHistory> groupHistory)
        {
            InitializeFunctionalComponents();
            m_hostHistory = m_historyProv.HostHistory;
            // The caller's collection replaces the full SSG history, so only those groups can be
            // offered by LoadUseGroupDialog.
            m_groupHistory = groupHistory;
            InitializeDialogUI();
            OnTextChanged(null, null);
        }

        // Only uses ip address.
        public ConnectToStorageServerGroup(string ipHostName)
        {
            InitializeFunctionalComponents();
            m_hostHistory = m_historyProv.HostHistory;
            m_groupHistory = m_historyProv.SSGHistory;
            // Goes straight to the host layout instead of through InitializeDialogUI, so the NVR
            // flag is not consulted for this constructor.
            LoadHostUI();
            LoadUseHostDialog(ipHostName);
            OnTextChanged(null, null);
        }

        /// <summary>
        /// Builds the group list from the given SSG IDs by matching them against the stored SSG
        /// history.
        /// </summary>
        public ConnectToStorageServerGroup(Collection<string> ssgIds)
        {
            InitializeFunctionalComponents();
            // Initialize m_groupHistory to have only the SSGs in ssgIds
            // and initialize combobox.
            m_hostHistory = m_historyProv.HostHistory;
            m_groupHistory = new Collection<SSC_UseGroupHistory>();

            // Two or more IDs make Connect use StartConnectingToMultipleSSGs; zero or one keeps
            // the single-connection path.
            if (ssgIds.Count > 1)
            {
                m_connectToMultiple = true;
            }

            // Outer loop follows ssgIds order and the inner break keeps only the first matching
            // history entry per ID; IDs with no history entry are dropped. For example, IDs {A, Z}
            // with only A in history give one entry, while m_connectToMultiple is already true.
            foreach (string s in ssgIds)
            {
                foreach (SSC_UseGroupHistory gpHistory in m_historyProv.SSGHistory)
                {
                    // String.Equals on two strings is an ordinal, case-sensitive comparison.
                    if (String.Equals(gpHistory.SSGID, s))
                    {
                        m_groupHistory.Add(gpHistory);
                        break;
                    }
                }
            }

            InitializeDialogUI();
            OnTextChanged(null, null);
        }

        #endregion // Constructors

        #region Methods

        ///<summary>
        /// Initialize all instances that this dialog relies on.
        ///</summary>
        private void InitializeFunctionalComponents()
        {
            // Must run before any control is read below; ReInitialize also comes through here, so
            // it runs again on a reused dialog.
            InitializeComponent();
            m_historyProv = SSC_HistoryProvider.GetInstance();
            m_connectionBridge = SSC_ConnectionBridge.GetInstance();
            m_viewerSettingsProv = CMN_ViewerSettingsDataProvider.GetInstance();
            m_initSettingsProv = InitSettingsDataProvider.GetInstance();
            m_commMngr = SSC_SSGCommMngr.GetInstance();
            m_configMngr = VCM_ConfigMngr.GetInstance();
            m_notConnectedSSGs = new Collection<SSC_UseGroupHistory>();
            m_lastValidUser = controlTextBoxUserName.Text;
            m_lastValidPassword = controlPasswordBoxUserPassword.Password;
            // m_savedUser is the fallback OnTextChanged restores when a typed user name fails
            // validation.
            m_savedUser = controlTextBoxUserName.Text;

            // Disable InputMethodEditor for username, password and IP.
            InputMethod.SetIsInputMethodEnabled(controlTextBoxUserName, false);
            InputMethod.SetIsInputMethodEnabled(controlPasswordBoxUserPassword, false);
            InputMethod.SetIsInputMethodEnabled(controlTextBoxHostNameOrIP, false);
            InputMethod.SetIsInputMethodEnabled(controlTextBoxPort, false);
            // Created signaled; WaitForFindSSUpdates resets it before each wait and
            // TargetHostUpdateReceived sets it.
            m_hostUpdatedWaitEvent = new ManualResetEvent(true);

            // GetInstance and HasInstance read this static reference; because every constructor
            // and ReInitialize pass through here, the newest dialog always replaces the previous
            // one.
            m_self = this;

            // The three edit boxes share one context menu looked up from application resources;
            // FindResource throws if the key is absent.
            controlTextBoxHostNameOrIP.ContextMenu = (ContextMenu)Application.Current.FindResource("EditBoxContextMenu");
            controlTextBoxUserName.ContextMenu = (ContextMenu)Application.Current.FindResource("EditBoxContextMenu");
            controlTextBoxPort.ContextMenu = (ContextMenu)Application.Current.FindResource("EditBoxContextMenu");
        }

        private void InitializeDialogUI()
        {
            // With the NVR flag OFF the group list is offered; otherwise the dialog is fixed to
            // host mode on localhost with the host box and the mode toggle disabled.
            if (CMN_NVRInfo.NVRFlag() == CMN_NVRInfo.NVRFlagValue.OFF)
            {
                LoadUseGroupDialog();
            }
            else
            {
                LoadHostUI();
                LoadUseHostDialog();

                // Set after LoadUseHostDialog so it overrides the host taken from history.
                controlTextBoxHostNameOrIP.Text = "localhost";
                controlTextBoxHostNameOrIP.IsEnabled = false;
                controlButtonGroupHostIP.IsEnabled = false;
            }
        }

        // Uses last successful connected IP address
        private void LoadUseHostDialog()
        {
            // The remember flag is stored as text and compared case-sensitively with "True", the
            // form bool.ToString writes in OnConnectClick.
            controlTextBoxHostNameOrIP.Text = m_hostHistory.Host;
            if (String.Equals(m_historyProv.RememberUser, "True"))
            {
                controlTextBoxUserName.Text = m_hostHistory.User;
                controlCheckBoxRemember.IsChecked = true;
            }
            else
            {
                controlTextBoxUserName.Text = String.Empty;
                controlCheckBoxRemember.IsChecked = false;
            }
            // The password is never prefilled from history; it is always cleared.
            controlPasswordBoxUserPassword.Password = String.Empty;
            controlTextBoxPort.Text = m_hostHistory.Port;
            // Seeds the fallback that OnTextChanged restores when an invalid host is typed.
            m_savedHostIP = m_hostHistory.Host;
        }

        /// <summary>
        /// Same as the parameterless overload, except the host comes from the argument and the
        /// toggle may be disabled.
        /// </summary>
        private void LoadUseHostDialog(string ipHostName)
        {
            controlTextBoxHostNameOrIP.Text = ipHostName;
            if (String.Equals(m_historyProv.RememberUser, "True"))
            {
                controlTextBoxUserName.Text = m_hostHistory.User;
                controlCheckBoxRemember.IsChecked = true;
            }
            else
            {
                controlTextBoxUserName.Text = String.Empty;
                controlCheckBoxRemember.IsChecked = false;
            }

            // Check whether it's connected by any chance.
            if (m_groupHistory.Count == m_commMngr.GetConnectedSsgIds().Count)
            {
                // Only counts are compared: when the number of history groups equals the number of
                // connected SSG IDs, switching to the group view is turned off.
                controlButtonGroupHostIP.IsEnabled = false;
            }

            controlPasswordBoxUserPassword.Password = String.Empty;
            controlTextBoxPort.Text = m_hostHistory.Port;
            m_savedHostIP = ipHostName;
        }

        /// <summary>
        /// Returns the stored dialog, or builds one with the parameterless constructor; that
        /// constructor stores itself in m_self, so a second call returns the same window.
        /// </summary>
        public static ConnectToStorageServerGroup GetInstance()
        {
            if (m_self == null)
            {
                return new ConnectToStorageServerGroup();
            }

            return m_self;
        }

        /// <summary>
        /// Only the static reference is cleared; the window itself is not closed here.
        /// </summary>
        public static void DestroyInstance()
        {
            if (m_self != null)
            {
                m_self = null;
            }
        }

        /// <summary>
        /// Prepares a reused dialog: clears the wait cursor, re-enables input disabled by
        /// OnConnectClick, reruns setup and always shows the group view, keeping the existing
        /// m_groupHistory and m_hostHistory.
        /// </summary>
        public void ReInitialize()
        {
            Mouse.OverrideCursor = null;
            IsEnabled = true;
            this.Focus();
            InitializeFunctionalComponents();
            LoadUseGroupDialog();
            OnTextChanged(null, null);
        }

        public static bool HasInstance()
        {
            bool instanceExists = false;
            if (ConnectToStorageServerGroup.m_self != null)
            {
                instanceExists = true;
            }

            return instanceExists;
        }

        // Load Use SSG (Storage Server Group) Dialog.
        private void LoadUseGroupDialog()
        {
            // Only history groups not already connected are listed, and m_notConnectedSSGs is
            // filled in the same order as the combo items, so a combo index also indexes that
            // collection.
            Collection<string> ssgIdCollection = m_commMngr.GetConnectedSsgIds();
            controlComboBoxGroups.Items.Clear();
            m_notConnectedSSGs.Clear();

            for (int i = 0; i < m_groupHistory.Count; i++)
            {
                // No more than 32 groups in dialog.
                if (i >= 32)
                {
                    // The cap counts history positions, not listed items: with 40 history entries
                    // of which the first 30 are connected, only entries 30 and 31 can be listed.
                    break;
                }

                if (!ssgIdCollection.Contains(m_groupHistory[i].SSGID))
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = m_groupHistory[i].SSGName;
                    // The Tag holds the SSG ID that OnConnectClick sends as the host argument in
                    // group mode.
                    item.Tag = m_groupHistory[i].SSGID;
                    controlComboBoxGroups.Items.Add(item);
                    m_notConnectedSSGs.Add(m_groupHistory[i]);
                }
            }
            // When groups are listed, the first is selected and its remembered user, if any, fills
            // the user box.
            if (controlComboBoxGroups.Items.Count > 0)
            {
                controlComboBoxGroups.SelectedIndex = 0;
                controlPasswordBoxUserPassword.Password = String.Empty;
                controlButtonGroupHostIP.IsEnabled = true;

                SSC_UseGroupHistory history = m_notConnectedSSGs[0];
                if (String.Equals(history.RememberUser, "True"))
                {
                    controlTextBoxUserName.Text = m_notConnectedSSGs[0].User;
                    controlCheckBoxRemember.IsChecked = true;
                }
                else
                {
                    controlTextBoxUserName.Text = String.Empty;
                    controlCheckBoxRemember.IsChecked = false;
                }

                LoadGroupUI();
            }
            else
            {
                // With nothing left to connect by group, the dialog falls back to host entry and
                // disables the toggle, so the user cannot switch to an empty list.
                LoadHostUI();
                LoadUseHostDialog();
                controlButtonGroupHostIP.IsEnabled = false;
            }
        }

        private void OnConnectToSSGClosed(object sender, EventArgs e)
        {
            // When the dialog closed without success and no SSG is connected at all, every child
            // dialog and main window is closed.
            if (!DialogResult.Value && SSC_SSGCommMngr.GetInstance().GetConnectedSSGCount() == 0)
            {
                ViewerUIUtilities.CloseAllChildDialogs(ViewerUIUtilities.GetCurMainWindow());
                ViewerUIUtilities.GetCurMainWindow().CloseAllMainWindows();
            }
            // Cleared on every close so the next GetInstance builds a fresh dialog.
            m_self = null;
        }

        // Use SSG(Storage Server Group) button has been clicked.
        private void OnGroupHostIPClick(object sender, RoutedEventArgs e)
        {
            // The visible grid tells the current mode; the layout is switched first and the fields
            // are then loaded for the new mode.
            if (controlGridSelectSSG.IsVisible)
            {
                LoadHostUI();
                LoadUseHostDialog();
            }
            else
            {
                LoadGroupUI();
                // LoadUseGroupDialog can switch back to the host layout itself when no unconnected
                // group remains.
                LoadUseGroupDialog();
            }
        }

        // Load UI as for Host IP Address.
        private void LoadHostUI()
        {
            // The toggle button's caption names the mode the user can switch to, not the current
            // one.
            controlButtonGroupHostIP.Content = Application.Current.FindResource("MsgUseGroupName").ToString();
            controlGridSelectSSG.Visibility = Visibility.Hidden;
            controlGridEnterSSG.Visibility = Visibility.Visible;
        }

        // Load UI as for Group name
        private void LoadGroupUI()
        {
            controlButtonGroupHostIP.Content = Application.Current.FindResource("MsgUseHostNameOrIP").ToString();
            controlGridSelectSSG.Visibility = Visibility.Visible;
            controlGridEnterSSG.Visibility = Visibility.Hidden;
        }

        private void CheckUsername()
        {
            // Clears the whole clipboard when its text fails IsAlphaNumeric with the argument 1.
            if (!ViewerUIUtilities.IsAlphaNumeric(Clipboard.GetText(), 1))
            {
                Clipboard.Clear();
            }
        }

        private void OnPortPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled stops the non-numeric character before it reaches the port
            // box.
            if (!InputValidator.IsNumeric(e.Text))
            {
                e.Handled = true;
            }
        }

        private void OnPortPreviewKeyDown(object sender, KeyEventArgs e)
        {
            InputValidator.NumericKeyDownHandler(sender, e);
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            InputValidator.KeyDownHandler(e);
        }

        private void OnPortPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            // Pasted text does not raise PreviewTextInput, so paste is checked here; the whole
            // paste is cancelled if any part is non-numeric.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string pasteString = (string)e.DataObject.GetData(DataFormats.UnicodeText);
                if (!InputValidator.IsNumeric(pasteString))
                {
                    e.CancelCommand();
                }
            }
        }

        // The method to select all of the text when the user clicks
        // the username or password textboxes.
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // PasswordBox does not derive from TextBox, so both casts are needed to select all
            // text in either kind of box.
            TextBox txt = sender as TextBox;
            if (txt == null)
            {
                PasswordBox pb = sender as PasswordBox;
                if (pb != null) pb.SelectAll();
            }
            else
            {
                txt.SelectAll();
            }
        }

        ///<summary>
        /// Cancel user action
        ///</summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // A false result is what OnConnectToSSGClosed reads as an unsuccessful close.
            DialogResult = false;
        }

        ///<summary>
        /// Used SSG host IP address for login
        ///</summary>
        private void OnConnectClick(object sender, RoutedEventArgs e)
        {
            // Input is disabled at once to block repeat clicks; the error handlers and
            // ReInitialize re-enable it.
            IsEnabled = false;

            if (HasInvalidInput())
            {
                IsEnabled = true;
                Mouse.OverrideCursor = null;
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;

            // An existing SSLite connection is stopped and every SSG disconnected before a new
            // connection starts.
            if (SSC_Utilities.IsConnectedWithSSLite())
            {
                SSC_SSLiteManager.GetInstance().StopSSLite();
                m_connectionBridge.DisconnectAllSSGs(true);
            }

            // Set before the thread starts so OnClosingToSSG refuses to close the dialog
            // mid-connection; the post-connection and error handlers clear it.
            m_commMngr.OngoingConnection = true;
            object[] arrParam = new object[5];
            arrParam[2] = controlTextBoxUserName.Text;
            arrParam[3] = controlPasswordBoxUserPassword.Password;

            if (controlGridEnterSSG.IsVisible)
            {
                arrParam[0] = controlTextBoxHostNameOrIP.Text;
                arrParam[1] = controlTextBoxPort.Text;
            }
            else
            {
                ComboBoxItem item = controlComboBoxGroups.SelectedItem as ComboBoxItem;
                arrParam[0] = item.Tag;
                arrParam[1] = String.Empty;
            }

            arrParam[4] = true;

            // Saved as "True" or "False", matching the string comparisons used when the dialog is
            // loaded.
            m_historyProv.RememberUser = controlCheckBoxRemember.IsChecked.Value.ToString();

            // m_connectToMultiple is set only by the SSG ID list constructor when it receives two
            // or more IDs.
            if (!m_connectToMultiple)
            {
                m_connectThread = new Thread(StartConnecting);
                m_connectThread.Start(arrParam);
            }
            else
            {
                m_connectThread = new Thread(StartConnectingToMultipleSSGs);
                m_connectThread.Start(arrParam);
            }
        }

        ///<summary>
        /// Wait for Find SS updates before attempting to connect to the SSG.
        ///</summary>
        private bool WaitForFindSSUpdates(string targetHost)
        {
            // Registers for this host's update, resets the event, restarts Find SS, then waits up
            // to 5000 ms; it returns true only if TargetHostUpdateReceived fired within that time.
            // Resetting before the restart keeps an early update from being wiped.
            bool isValidConfigUpdate = false;
            m_configMngr.RegisterForUpdatedTargetHostInformation(new UpdatedTargetHostInfomationDelegate(TargetHostUpdateReceived), targetHost);
            m_hostUpdatedWaitEvent.Reset();

            // Force Find SS
            m_configMngr.StopFindSS();
            m_configMngr.StartFindSS();

            isValidConfigUpdate = m_hostUpdatedWaitEvent.WaitOne(5000);
            // A new delegate for the same instance and method compares equal to the one that was
            // registered.
            m_configMngr.UnregisterForUpdatedTargetHostInformation(new UpdatedTargetHostInfomationDelegate(TargetHostUpdateReceived));

            return isValidConfigUpdate;
        }

        private void TargetHostUpdateReceived()
        {
            // Releases the wait in WaitForFindSSUpdates.
            m_hostUpdatedWaitEvent.Set();
        }

        ///<summary>
        /// Function to be used only in the thread started in OnConnectClick
        ///</summary>
        public void StartConnecting(Object objParam)
        {
            // Runs on the worker thread from OnConnectClick, so every UI step is posted through
            // Dispatcher.BeginInvoke rather than done here.
            string ssgId = string.Empty;
            object[] obj = objParam as object[];
            string host = (string)obj[0];
            string port = (string)obj[1];
            string user = (string)obj[2];
            string pwd  = (string)obj[3];
            bool isFromConnectToSSGDlg = (bool)obj[4];

            // Only while other SSGs are reconnecting and the host is a literal IP address is a
            // fresh Find SS round awaited first; a timeout reports PingFailedException and no
            // connection is attempted.
            if (m_commMngr.GetReconnectingSSGIds.Count > 0 &&
                ViewerUIUtilities.IsValidIpAddress(host))
            {
                if (!WaitForFindSSUpdates(host))
                {
                    // The first argument, true when the port is empty, tells DisplayBadMessages to
                    // take the failed name from the combo box.
                    this.Dispatcher.BeginInvoke(new ErrorConnectionDelegate(DisplayBadMessages), new object[] { String.IsNullOrEmpty(port), new PingFailedException()});
                    return;
                }
            }

            try
            {
                // An empty port marks group mode, where host holds the SSG ID.
                if (String.IsNullOrEmpty(port))
                {
                    // SSG ID has been passed as host
                    m_connectionBridge.StartConnectingToSSG(host, user, pwd, isFromConnectToSSGDlg, ref ssgId);
                }
                else
                {
                    m_connectionBridge.StartConnectingToSS(host, port, user, pwd, isFromConnectToSSGDlg, ref ssgId);
                }

                // The bridge reports success by filling ssgId; an empty ID is treated as failure
                // with an exception built here.
                if (String.IsNullOrEmpty(ssgId))
                {
                    this.Dispatcher.BeginInvoke(new ErrorConnectionDelegate(DisplayBadMessages), new object[] { String.IsNullOrEmpty(port), new ConnectionException("Invalid ssgID") });
                }
                else
                {
                    // Success continues on the UI thread in PostConnectionActions with the new ID
                    // and the credentials.
                    this.Dispatcher.BeginInvoke(new AfterConnectionDelegate(PostConnectionActions), new object[] { ssgId, user, pwd });
                }
            }
            catch (ConnectionException exception)
            {
                // Only ConnectionException is caught here and turned into an error message.
                this.Dispatcher.BeginInvoke(new ErrorConnectionDelegate(DisplayBadMessages),
                                            new object[] { String.IsNullOrEmpty(port), exception });
            }
            return;
        }

        ///<summary>
        /// Method used by PostConnectionActionMethod if the user clicked yes to connect to multiple SSGs.
        ///</summary>
        public void StartConnectingFromIncompatibleVersionMsg(Object objParam)
        {
            // Takes a six-slot array; slot [5] chooses which UI handler receives a successful
            // result.
            string ssgId = string.Empty;
            object[] obj = objParam as object[];

            string hostName     = (string)obj[0];
            string port         = (string)obj[1];
            string user         = (string)obj[2];
            string pwd          = (string)obj[3];

            bool isFromConnectToSSGDlg  = (bool)obj[4];
            bool isFromIncompatibleMsg  = (bool)obj[5];

            SSC_HistoryProvider provider = SSC_HistoryProvider.GetInstance();
            SSC_UseGroupHistory history = new SSC_UseGroupHistory();
            // The host value is looked up as an SSG name in history; a found SSGID means
            // connecting by group, otherwise by host and port.
            provider.GetGroupHistoryBySSGName(hostName, ref history);

            try
            {
                if (!string.IsNullOrEmpty(history.SSGID))
                {
                    // SSG ID has been passed as host
                    m_connectionBridge.StartConnectingToSSG(history.SSGID, user, pwd, isFromConnectToSSGDlg, ref ssgId);
                }
                else
                {
                    m_connectionBridge.StartConnectingToSS(hostName, port, user, pwd, isFromConnectToSSGDlg, ref ssgId);
                }

                if (String.IsNullOrEmpty(ssgId))
                {
                    this.Dispatcher.BeginInvoke(new ErrorConnectionFromIncompatibleMsgDelegate(DisplayBadMessagesFromIncompatibleVersionMsg),
                                                new object[] { hostName, new ConnectionException("Invalid ssgID") });
                }
                else if (isFromIncompatibleMsg)
                {
                    // Coming from the incompatible-version message, success only runs the
                    // time-sync check, without history updates or prompts.
                    this.Dispatcher.BeginInvoke(new AfterCollectionForCommandLineOrConnectionHistoryDelegate(PostConnectionActionsNotFromConnectToSsg), DispatcherPriority.Normal, new object[] { ssgId });
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new AfterConnectionDelegate(PostConnectionActions), new object[] { ssgId, user, pwd });
                }
            }
            catch (ConnectionException exception)
            {
                this.Dispatcher.BeginInvoke(new ErrorConnectionFromIncompatibleMsgDelegate(DisplayBadMessagesFromIncompatibleVersionMsg),
                                            new object[] { hostName, exception });
            }
            finally
            {
                // Signaled on every exit from the try, releasing waits in DisplayBadMessages and
                // PostConnectionActionsForPreviousSSGs.
                WaitConnectionEvent.Set();
            }
            return;
        }

        ///<summary>
        /// Method used by PostConnectionActionMethod if the user clicked yes to connect to multiple SSGs.
        ///</summary>
        private void StartConnectingToMultipleSSGs(Object objParam)
        {
            object[] obj = objParam as object[];
            string user = String.Empty;
            string pwd  = String.Empty;

            // Credentials are read only when the array has more than three slots; OnConnectClick
            // passes five.
            if (obj.Length > 3)
            {
                user = (string)obj[2];
                pwd = (string)obj[3];
            }

            // The targets are every group in m_groupHistory, in order, not the combo selection.
            Collection<string> ssgIdsToConnect = new Collection<string>();
            foreach (SSC_UseGroupHistory history in m_groupHistory)
            {
                ssgIdsToConnect.Add(history.SSGID);
            }

            Collection<string> ssgIdsSuccessful = new Collection<string>();
            Dictionary<string, ConnectionException> failedConnectionHosts = new Dictionary<string, ConnectionException>();

            AfterConnectionForPreviousSSGDelegate MultipleSsgDelegate = new AfterConnectionForPreviousSSGDelegate(PostConnectionActionsForPreviousSSGs);
            m_commMngr.OngoingConnection = true;

            // The bridge fills the list of connected IDs and a map of failures keyed by host.
            m_connectionBridge.StartConnectingToMultipleSSG(user,
                                                            pwd,
                                                            ssgIdsToConnect,
                                                            ref ssgIdsSuccessful,
                                                            ref failedConnectionHosts);
            // Buffered config updates are applied for each success under the same lock
            // PostConnectionActions uses.
            lock (m_configMngr.LockConfigUpdateBuffer)
            {
                foreach (string ssgId in ssgIdsSuccessful)
                {
                    m_configMngr.ApplyBufferredConfigUpdates(ssgId);
                }
            }

            // Cleared before posting so the dialog can close once the result handler runs.
            m_commMngr.OngoingConnection = false;

            // The full target list is posted, not only the successes, so every group gets either
            // an error or a time-sync check.
            this.Dispatcher.BeginInvoke(MultipleSsgDelegate, new object[] { ssgIdsToConnect, failedConnectionHosts });

            return;
        }

        ///<summary>
        /// Function to be used by ThreadPoolStartConnecting
        ///</summary>
        private void PostConnectionActions(string ssgID, string user, string pwd)
        {
            // Runs on the UI thread after a single successful connection; the buffered config
            // updates for that SSG are applied first.
            lock (m_configMngr.LockConfigUpdateBuffer)
            {
                m_configMngr.ApplyBufferredConfigUpdates(ssgID);
            }
            m_commMngr.OngoingConnection = false;

            bool connectToMultiple = false;

            // Previously connected IDs, minus any that no longer have a name in history.
            Collection<string> prevSSGIDs = m_initSettingsProv.GetPrevConnectedSSGIds();
            CheckPrevSSGIDAvailability(ref prevSSGIDs);

            string notConnectedSsgNames = string.Empty;
            // Names the previous SSGs still not connected, for the prompt offering to connect
            // them.
            if (prevSSGIDs.Count > 0)
            {
                notConnectedSsgNames = this.GetNotConnectedSSGNames(ssgID, prevSSGIDs);
            }

            // In wizard mode no messages are shown, so connectToMultiple stays false and the
            // dialog is not closed here.
            if (!this.m_isFromWizard)
            {
                Mouse.OverrideCursor = null;
                DisplayGoodMessages(ssgID, notConnectedSsgNames, ref connectToMultiple);
            }

            // If the SSG is no longer in the connected list, the dialog is re-enabled and kept
            // open for another attempt.
            if (!m_commMngr.GetConnectedSsgIds().Contains(ssgID))
            {
                IsEnabled = true;
                return;
            }

            // When the user accepts the prompt, a new thread connects the previous SSGs; the
            // dialog stays open with the wait cursor until PostConnectionActionsForPreviousSSGs
            // sets DialogResult.
            if (connectToMultiple)
            {
                object[] obj = new object[1];
                obj[0] = prevSSGIDs;

                Mouse.OverrideCursor = Cursors.Wait;
                Thread connectionThread = new Thread(StartConnectingToPreviousSSGs);
                connectionThread.Start(obj);
            }
            else
            {
                // The dialog closes with success only when it is not in wizard mode and still
                // visible.
                if (!this.m_isFromWizard && this.IsVisible)
                {
                    DialogResult = true;
                }
            }

            this.m_isFromIncompatibleErrMsg = false;
        }

        ///<summary>
        /// Function to be used by ThreadPoolStartConnecting
        ///</summary>
        private void PostConnectionActionsNotFromConnectToSsg(string ssgId)
        {
            // Used after a connection from the incompatible-version message; it only clears the
            // ongoing flag and cursor and may warn about time sync on main window 0.
            m_commMngr.OngoingConnection = false;
            Mouse.OverrideCursor = null;

            //Timesync check
            bool checkTime = Boolean.Parse(m_viewerSettingsProv.GetIndividualSetting(keyWords.CheckTimeSync));
            if (checkTime == true)
            {
                int minutes;
                string tolerance = m_viewerSettingsProv.GetIndividualSetting(keyWords.TimeTolerance);

                // The check runs only if the tolerance setting parses as an int; the verdict comes
                // from the SSG object's IsTimeInSync.
                if (int.TryParse(tolerance, out minutes))
                {
                    SSC_SSGObject ssg = m_commMngr.GetSSGObject(ssgId);
                    if (ssg.IsTimeInSync == false)
                    {
                        MessageDisplayer.TimeOutOfSynchMsg(ViewerUIUtilities.GetMainWindow(0));
                    }
                }
            }
        }

        ///<summary>
        /// Check up which SSGIDS are available currently.
        /// If not remove it from the list
        ///</summary>
        private void CheckPrevSSGIDAvailability(ref Collection<string> prevSSGIDs)
        {
            // Removing at i then decrementing keeps the loop on the element that moved into place:
            // with [A, B, C] and B unnamed, i=1 removes B, i goes back to 0, and the next pass
            // checks C at index 1.
            for (int i = 0; i < prevSSGIDs.Count; i++)
            {
                string s = m_historyProv.GetSSGNameInHistory(prevSSGIDs[i]);
                if (String.IsNullOrEmpty(s))
                {
                    prevSSGIDs.RemoveAt(i);
                    i--;
                }
            }
        }

        private void OnTextChanged(object sender, RoutedEventArgs e)
        {
            // Returns early when the Connect button field is still null, as when a change event
            // fires while InitializeComponent is still building the controls.
            if (this.controlButtonConnect == null)
            {
                return;
            }

            // Host mode needs host, port, user and password; group mode needs user, password and a
            // group; when neither grid is visible, Connect stays disabled.
            if (controlGridEnterSSG.IsVisible)
            {
                controlButtonConnect.IsEnabled = ( !String.IsNullOrEmpty(controlTextBoxHostNameOrIP.Text)
                                                && !String.IsNullOrEmpty(controlTextBoxPort.Text)
                                                && !String.IsNullOrEmpty(controlTextBoxUserName.Text)
                                                && !String.IsNullOrEmpty(controlPasswordBoxUserPassword.Password) );
            }
            else if (controlGridSelectSSG.IsVisible)
            {
                controlButtonConnect.IsEnabled = ( !String.IsNullOrEmpty(controlTextBoxUserName.Text)
                                                && !String.IsNullOrEmpty(controlPasswordBoxUserPassword.Password)
                                                && !String.IsNullOrEmpty(controlComboBoxGroups.Text) );
            }
            else
            {
                controlButtonConnect.IsEnabled = false;
            }

            // An invalid user name is replaced by the last accepted one and the method returns, so
            // the host check waits for the next call; a valid or empty name becomes the new
            // fallback.
            if (!String.IsNullOrEmpty(this.controlTextBoxUserName.Text) && 
                !InputValidator.IsAlpanumericUnderscore(this.controlTextBoxUserName.Text))
            {
                controlTextBoxUserName.Text = m_savedUser;
                return;
            }
            else
            {
                m_savedUser = controlTextBoxUserName.Text;
            }
            // The host box follows the same scheme, falling back to m_savedHostIP.
            if (!String.IsNullOrEmpty(this.controlTextBoxHostNameOrIP.Text) &&
                !InputValidator.IsValidHostnameOrIPAddress(this.controlTextBoxHostNameOrIP.Text))
            {
                controlTextBoxHostNameOrIP.Text = m_savedHostIP;
            }
            else
            {
                m_savedHostIP = controlTextBoxHostNameOrIP.Text;
            }
        }

        private void UserNameAndPasswordPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            // The user name and password share one paste rule: the whole paste is cancelled unless
            // it is letters, digits and underscores.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string pasteString = (string)e.DataObject.GetData(DataFormats.UnicodeText);
                if (!InputValidator.IsAlpanumericUnderscore(pasteString))
                {
                    e.CancelCommand();
                }
            }
        }

        private void OnUserNameAndPasswordPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed character is checked on its own and dropped if it fails.
            if (!InputValidator.IsAlpanumericUnderscore(e.Text))
            {
                e.Handled = true;
            }
        }

        private void OnComboBoxSelectionChangedClick(object sender, SelectionChangedEventArgs e)
        {
            int selectedIndex = controlComboBoxGroups.SelectedIndex;
            // The index is -1 when nothing is selected, such as after the items are cleared, and
            // then the user fields are cleared too.
            if (selectedIndex != -1)
            {
                // If this index is out of range while the index is not -1, this exception
                // will be delegated to the caller of this method and end up with abnormal termination.
                SSC_UseGroupHistory history = m_notConnectedSSGs[selectedIndex];
                if (String.Equals(history.RememberUser, "True"))
                {
                    controlTextBoxUserName.Text = m_notConnectedSSGs[selectedIndex].User;
                    controlCheckBoxRemember.IsChecked = true;
                }
                else
                {
                    controlTextBoxUserName.Text = String.Empty;
                    controlCheckBoxRemember.IsChecked = false;
                }
            }
            else
            {
                controlTextBoxUserName.Text = String.Empty;
                controlCheckBoxRemember.IsChecked = false;
            }
        }

        /// <summary>
        /// Message boxes are owned by main window 0 after an incompatible-version retry, otherwise
        /// by this dialog.
        /// </summary>
        private void DisplayGoodMessages(string ssgId, string notConnectedSsgs, ref bool connectToMultiple)
        {
            Window parentWindow;
            if (this.m_isFromIncompatibleErrMsg)
            {
                parentWindow = ViewerUIUtilities.GetMainWindow(0);
            }
            else
            {
                parentWindow = this;
            }

            // Only update the history when connecting to an SSG by
            // hostname and port.
            if (controlGridEnterSSG.IsVisible)
            {
                // History is updated only in host mode, with the host, user, port and remember
                // flag.
                string newUser = controlTextBoxUserName.Text;
                string remember = controlCheckBoxRemember.IsChecked.Value.ToString();
                m_historyProv.RememberUser = remember;
                m_historyProv.UpdateSSInHistory(controlTextBoxHostNameOrIP.Text,
                                                                newUser,
                                                                controlTextBoxPort.Text,
                                                                remember);
            }
            // Warn if more than 12 clients are connected to the SSG.
            MessageDisplayer.WaitWarningMessageEvent.Reset();

            // The warning needs more than 12 clients: 13 warns, 12 does not.
            if (m_commMngr.GetNumConnectedViewerClients(ssgId) > 12)
            {
                MessageDisplayer.ExceedClientMsg(parentWindow);
            }

            // If the connection has failed, no need to display further warnings
            if (!m_commMngr.GetConnectedSsgIds().Contains(ssgId))
            {
                // The event is set before this early return so waiters are not left blocked.
                MessageDisplayer.WaitWarningMessageEvent.Set();
                return;
            }

            bool checkTime = Boolean.Parse(m_viewerSettingsProv.GetIndividualSetting(keyWords.CheckTimeSync));
            if (checkTime == true)
            {
                int minutes;
                string tolerance = m_viewerSettingsProv.GetIndividualSetting(keyWords.TimeTolerance);

                if (int.TryParse(tolerance, out minutes))
                {
                    SSC_SSGObject ssg = m_commMngr.GetSSGObject(ssgId);
                    if (ssg.IsTimeInSync == false)
                    {
                        MessageDisplayer.TimeOutOfSynchMsg(parentWindow);
                    }
                }
            }

            // The static flag makes the prompt appear only once across all dialogs until
            // ShouldDisplayConnectToPrevSsgsMsg turns it back on; the user's answer comes back
            // through connectToMultiple.
            if (ConnectToStorageServerGroup.m_shouldDisplayConnectToPrevSsgsMsg)
            {
                connectToMultiple = MessageDisplayer.ConnectToAdditionalSSGsMsg(notConnectedSsgs, parentWindow);
                m_shouldDisplayConnectToPrevSsgsMsg = false;
            }

            MessageDisplayer.WaitWarningMessageEvent.Set();
        }

        /// <summary>
        /// Returns empty unless the just-connected ID was one of the previous ones. Otherwise
        /// connected IDs are removed from the caller's collection, which PostConnectionActions
        /// later sends to StartConnectingToPreviousSSGs. For example, previous [A, B, C] with A and
        /// C connected leaves [B] and returns B's history name.
        /// </summary>
        private string GetNotConnectedSSGNames(string ssgId, Collection<string> prevSSGIDs)
        {
            // Check that there are previous ssgIds that have failed to connect
            if (prevSSGIDs.Contains(ssgId))
            {
                Collection<string> connectedSSgIds = m_commMngr.GetConnectedSsgIds();
                for (int i = 0; i < prevSSGIDs.Count; i++)
                {
                    if (connectedSSgIds.Contains(prevSSGIDs[i]))
                    {
                        prevSSGIDs.RemoveAt(i);
                        i--;
                    }
                }
            }
            else
            {
                return string.Empty;
            }

            string notConnectedSSgNames = string.Empty;
            for (int i = 0; i < prevSSGIDs.Count; i++)
            {
                // Only the last name goes without the ", " separator.
                if (i == prevSSGIDs.Count-1)
                {
                    notConnectedSSgNames += m_historyProv.GetSSGNameInHistory(prevSSGIDs[i]);
                }
                else
                {
                    notConnectedSSgNames += m_historyProv.GetSSGNameInHistory(prevSSGIDs[i]) +  ", ";
                }
            }

            return notConnectedSSgNames;
        }

        ///<summary>
        /// Start connecting to previous SSGs irrespective of whether the ssg that the user tried to
        ///  connect to was successful or not.
        ///</summary>
        private void StartConnectingToPreviousSSGs(Object objParam)
        {
            // Gets the ID list already pruned by GetNotConnectedSSGNames and connects those SSGs
            // without new credentials.
            object[] obj = objParam as object[];
            Collection<string> prevSSGIds = (Collection<string>)(obj[0]);

            Collection<string> ssgIdsSuccessful = new Collection<string>();
            Dictionary<string, ConnectionException> failedConnectionHosts = new Dictionary<string, ConnectionException>();

            AfterConnectionForPreviousSSGDelegate MultipleSsgDelegate = new AfterConnectionForPreviousSSGDelegate(PostConnectionActionsForPreviousSSGs);

            m_commMngr.OngoingConnection = true;

            m_connectionBridge.StartConnectingToPreviousSSG(prevSSGIds, ref ssgIdsSuccessful, ref failedConnectionHosts);
            // Applies buffered config updates for each new connection under the shared lock, as
            // StartConnectingToMultipleSSGs does.
            lock (m_configMngr.LockConfigUpdateBuffer)
            {
                foreach (string ssgId in ssgIdsSuccessful)
                {
                    m_configMngr.ApplyBufferredConfigUpdates(ssgId);
                }
            }

            m_commMngr.OngoingConnection = false;

            this.Dispatcher.BeginInvoke(MultipleSsgDelegate, new object[] { prevSSGIds, failedConnectionHosts });

            return;
        }

        private void OnHostNameOrIPPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed character is validated on its own as a host name or IP fragment.
            if (!InputValidator.IsValidHostnameOrIPAddress(e.Text))
            {
                e.Handled = true;
            }
        }

        private void OnHostNameOrIPPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string pasteString = (string)e.DataObject.GetData(DataFormats.UnicodeText);
                if (!InputValidator.IsValidHostnameOrIPAddress(pasteString))
                {
                    e.CancelCommand();
                }
            }
        }

        private bool HasInvalidInput()
        {
            // The label range check applies only in host mode; the message is owned by this
            // dialog.
            if (controlGridEnterSSG.IsVisible && !ViewerUIUtilities.IsLabelInRange(this.controlTextBoxHostNameOrIP.Text))
            {
                MessageDisplayer.InvalidLabelMsg(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// isHost is the empty-port flag, so true means group mode and the name shown comes from
        /// the selected combo item; false uses the host box.
        /// </summary>
        private void DisplayBadMessages(bool isHost, ConnectionException exception)
        {
            m_commMngr.OngoingConnection = false;
            string hostIP = String.Empty;
            if (isHost)
            {
                ComboBoxItem item = controlComboBoxGroups.SelectedItem as ComboBoxItem;
                hostIP = item.Content.ToString();
            }
            else
            {
                hostIP = this.controlTextBoxHostNameOrIP.Text;
            }

            Mouse.OverrideCursor = null;
            ViewerUIUtilities.GetCurMainWindow().DisplayBadMessages(hostIP, exception);

            // If this is for wizard, just exit so the wizard can display the bad message.
            if (m_isFromWizard)
            {
                // In wizard mode the wizard's callback is told of the failure.
                this.m_regFromWizardError(false);
            }

            // Blocks the UI thread until WaitConnectionEvent is signaled; it starts signaled, so
            // this returns at once unless it has been reset.
            WaitConnectionEvent.WaitOne();
            this.IsEnabled = true;
        }

        private void DisplayBadMessagesFromIncompatibleVersionMsg(string host, ConnectionException exception)
        {
            // Unlike DisplayBadMessages, it does not re-enable the dialog or wait on
            // WaitConnectionEvent.
            m_commMngr.OngoingConnection = false;
            Mouse.OverrideCursor = null;
            ViewerUIUtilities.GetCurMainWindow().DisplayBadMessages(host, exception);
        }

        private void DisplayMultipleLoginFailure(Collection<string> SSGHosts)
        {
            // Hosts are joined with ", "; for example ["h1", "h2"] gives "h1, h2", and a single
            // host gets no separator.
            m_commMngr.OngoingConnection = false;
            string hostIPs = string.Empty;
            for (int i = 0; i < SSGHosts.Count; ++i)
            {
                hostIPs += SSGHosts[i];
                if (i != SSGHosts.Count - 1)
                {
                    hostIPs += ", ";
                }
            }

            Mouse.OverrideCursor = null;
            ViewerUIUtilities.GetCurMainWindow().DisplayMultipleLoginFailureMsg(hostIPs);

            // Marks all SSG connections finished in MainWindowMngr and re-enables the dialog.
            MainWindowMngr.GetInstance().AreAllSsgConnectionsFinished = true;
            this.IsEnabled = true;
        }

        private void OnClosingToSSG(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any close attempt is cancelled while a connection is in progress.
            if (m_commMngr.OngoingConnection)
            {
                e.Cancel = true;
            }
        }

        // If there are SSGs that failed to connect.
        private void PostConnectionActionsForPreviousSSGs(Collection<string> previousSsgIds, Dictionary<string, ConnectionException> failedConnectionHosts)
        {
            Mouse.OverrideCursor = null;
            // Closes the dialog with success before the per-SSG messages are shown.
            DialogResult = true;
            m_commMngr.OngoingConnection = false;
            // Raised while the messages are shown and lowered at the end of the method.
            ViewerUIUtilities.IsNotFromConnectToSsg = true;

            foreach (string ssgId in previousSsgIds)
            {
                SSC_UseGroupHistory history = m_historyProv.GetGroupHistoryBySSGID(ssgId);
                // The failure map is keyed by host, so each SSG is looked up by the host of its
                // first SS entry in history.
                string hostName = history.SSList[0].Host;
                if (failedConnectionHosts.ContainsKey(hostName))
                {
                    ViewerUIUtilities.GetCurMainWindow().DisplayBadMessages(hostName, failedConnectionHosts[hostName]);
                }
                else
                {
                    // Timesync check
                    bool checkTime = Boolean.Parse(m_viewerSettingsProv.GetIndividualSetting(keyWords.CheckTimeSync));
                    if (checkTime == true)
                    {
                        int minutes;
                        string tolerance = m_viewerSettingsProv.GetIndividualSetting(keyWords.TimeTolerance);

                        if (int.TryParse(tolerance, out minutes))
                        {
                            SSC_SSGObject ssg = m_commMngr.GetSSGObject(ssgId);
                            if (ssg.IsTimeInSync == false)
                            {
                                MessageDisplayer.TimeOutOfSynchMsg(ViewerUIUtilities.GetMainWindow(0));
                            }
                        }
                    }
                }
            }

            // Waits for WaitConnectionEvent, then clears the static instance so a later
            // GetInstance builds a new dialog.
            WaitConnectionEvent.WaitOne();
            ViewerUIUtilities.IsNotFromConnectToSsg = false;
            DestroyInstance();
        }

        private void OnPortTxtboxLostFocus(object sender, RoutedEventArgs e)
        {
            // An empty port becomes "80"; a numeric one is passed through GetMinMaxPortNumber;
            // text that fails int.TryParse, such as "99999999999", is left as it is.
            if (String.IsNullOrEmpty(this.controlTextBoxPort.Text))
            {
                this.controlTextBoxPort.Text = "80";
            }
            else
            {
                int portNumber;
                if (int.TryParse(controlTextBoxPort.Text, out portNumber))
                {
                    portNumber = ConfigUtilities.GetMinMaxPortNumber(portNumber);
                    this.controlTextBoxPort.Text = portNumber.ToString();
                }
            }
        }

        /// <summary>
        /// Same layout as LoadHostUI, but it also clears the fields, sets port 80 and checks
        /// remember, without updating m_savedHostIP.
        /// </summary>
        public void SetHostUI()
        {
            controlButtonGroupHostIP.Content = Application.Current.FindResource("MsgUseGroupName").ToString();
            controlGridSelectSSG.Visibility = Visibility.Hidden;
            controlGridEnterSSG.Visibility = Visibility.Visible;
            controlTextBoxHostNameOrIP.Text = String.Empty;
            controlTextBoxPort.Text = 80.ToString();
            controlTextBoxUserName.Text = String.Empty;
            controlPasswordBoxUserPassword.Password = String.Empty;
            controlCheckBoxRemember.IsChecked = true;
        }
        #endregion // Methods

        #region Properties
        /// <summary>
        /// Holds only the most recent worker started by OnConnectClick.
        /// </summary>
        public Thread ConnectThread
        {
            get
            {
                return m_connectThread;
            }
            set
            {
                m_connectThread = value;
            }
        }

        public bool IsFromWizard
        {
            get
            {
                return this.m_isFromWizard;
            }
            set
            {
                this.m_isFromWizard = value;
            }
        }

        public OnSSGRegFromWizardError SSGRegFromWizardError
        {
            get { return m_regFromWizardError; }
            set { m_regFromWizardError = value; }
        }
        public bool IsFromIncompatibleErrMsg
        {
            get { return m_isFromIncompatibleErrMsg; }
            set { m_isFromIncompatibleErrMsg = value; }
        }

        /// <summary>
        /// Created lazily in the signaled state.
        /// </summary>
        public ManualResetEvent WaitConnectionEvent
        {
            get
            {
                if (m_waitConnectionEvent == null)
                {
                    m_waitConnectionEvent = new ManualResetEvent(true);
                }
                return m_waitConnectionEvent;
            }
        }

        /// <summary>
        /// Static, so the value is shared by every instance of the dialog.
        /// </summary>
        public static bool ShouldDisplayConnectToPrevSsgsMsg
        {
            get
            {
                return ConnectToStorageServerGroup.m_shouldDisplayConnectToPrevSsgsMsg;
            }
            set
            {
                ConnectToStorageServerGroup.m_shouldDisplayConnectToPrevSsgsMsg = value;
            }
        }
        #endregion // Properites

        #region Inner Types
        /// <summary>
        /// Callback that DisplayBadMessages invokes with false in wizard mode.
        /// </summary>
        public delegate void OnSSGRegFromWizardError(bool success);

        /// <summary>
        /// The delegate types below let worker threads post typed calls through
        /// Dispatcher.BeginInvoke.
        /// </summary>
        delegate void ErrorConnectionDelegate(bool isHost, ConnectionException exception);
        delegate void ErrorConnectionFromIncompatibleMsgDelegate(string host, ConnectionException exception);
        delegate void AfterConnectionDelegate(string ssgID, string user, string pwd);
        delegate void ErrorFailedConnection(Dictionary<string, ConnectionException> ssgHosts);
        delegate void AfterConnectionForPreviousSSGDelegate(Collection<string> previousSSGIds, Dictionary<string, ConnectionException> failedConnectionHosts);
        delegate void AfterCollectionForCommandLineOrConnectionHistoryDelegate(string ssgID);
        #endregion // Inner Types

        #region Fields
        SSC_SSGCommMngr m_commMngr;
        VCM_ConfigMngr m_configMngr;
        InitSettingsDataProvider m_initSettingsProv;
        CMN_ViewerSettingsDataProvider m_viewerSettingsProv;
        SSC_HistoryProvider m_historyProv;
        SSC_ConnectionBridge m_connectionBridge;
        SSC_UseHostHistory m_hostHistory;
        /// <summary>
        /// Groups the dialog may offer or connect; set by the constructors and read by
        /// LoadUseGroupDialog and StartConnectingToMultipleSSGs.
        /// </summary>
        Collection<SSC_UseGroupHistory> m_groupHistory;
        /// <summary>
        /// Kept in the same order as the combo items, so a combo index is also an index into this
        /// list.
        /// </summary>
        Collection<SSC_UseGroupHistory> m_notConnectedSSGs;
        static bool m_shouldDisplayConnectToPrevSsgsMsg = true;
        /// <summary>
        /// True only when the SSG ID list constructor received two or more IDs.
        /// </summary>
        bool m_connectToMultiple = false;
        Thread m_connectThread;
        bool m_isFromWizard;
        OnSSGRegFromWizardError m_regFromWizardError;
        string m_lastValidUser;
        string m_savedUser;
        string m_savedHostIP;
        string m_lastValidPassword;
        /// <summary>
        /// The current dialog, set during setup and cleared on close or by DestroyInstance.
        /// </summary>
        static ConnectToStorageServerGroup m_self = null;

        /// <summary>
        /// Signaled by TargetHostUpdateReceived to end the wait in WaitForFindSSUpdates.
        /// </summary>
        private ManualResetEvent m_hostUpdatedWaitEvent;
        /// <summary>
        /// True makes DisplayGoodMessages use main window 0 as the owner; PostConnectionActions
        /// resets it after a connection that stays in the connected list.
        /// </summary>
        bool m_isFromIncompatibleErrMsg = false;

        //this is used to wait for the dialog to be closed after a bad connection.
        private ManualResetEvent m_waitConnectionEvent;
        #endregion // Fields
    }
}
