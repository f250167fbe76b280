/*
 * Shows the viewer's modal dialogs: each method looks up a localized text by resource key in
 * Application.Current, fills any placeholders with string.Format, and displays it either through
 * the stock WPF MessageBox or through CustomMsgBox. Most captions come from the "MsgProductName"
 * resource, and the dialog is tied to the caller's owner window. Confirmation methods block on
 * ShowDialog or Show and then turn the button result into a bool. Two static flags are shared
 * between methods: one lets CloseDisconnectFromSsgMessageBox end the open disconnect prompt from
 * outside, and the other keeps disconnection dialogs from stacking. IncompatibleVersionMsg can
 * also start a reconnect on a new thread after the user answers Yes.
 */
using System.Windows;
using System.Windows.Interop;
using System;
using ViewerComm.Exceptions;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Input;


namespace Viewer
{
    /// <summary>
    /// This class is used to display warning message to the user
    /// </summary>
    ///
    public static class MessageDisplayer
    {
        /// <summary>
        /// True only while DisconnectFromSSGMsg is blocked inside MessageBox.Show: it is set just
        /// before the call and cleared right after. CloseDisconnectFromSsgMessageBox reads it so
        /// that it searches for a native dialog only while that prompt can be open.
        /// </summary>
        private static bool m_isDisconnectFromSsgMsgOpen;

        /// <summary>
        /// Blocks a second disconnection dialog. UnexpectedDisconnectionMsg sets it for the life of
        /// its dialog and clears it afterwards. UnexpectedDisconnectionWarningMsg sets it and does
        /// not clear it, so both methods stay silent until something assigns false through
        /// IsUnexpectedDisconnectionMsgDisplayed.
        /// </summary>
        private static bool m_isUnexpectedDisconnectionMsgDisplayed;

        /// <summary>
        /// Event used to wait for a warning message; created in the signaled state.
        /// </summary>
        private static ManualResetEvent m_waitWarningMessageEvent = null;

        /// <summary>
        /// Created lazily on the first read and reused on every later read. Because it starts
        /// signaled, WaitOne returns at once until some caller Resets it; nothing in this class
        /// Resets or Sets it.
        /// </summary>
        public static ManualResetEvent WaitWarningMessageEvent
        {
            get
            {
                if (m_waitWarningMessageEvent == null)
                {
                    m_waitWarningMessageEvent = new ManualResetEvent(true);
                }
                return m_waitWarningMessageEvent;
            }
        }


        /// <summary>
        /// Displays message when the time of storage server group is out of synchronization with Viewer.
        /// </summary>
        public static void TimeOutOfSynchMsg(Window owner)
        {

            // FindResource throws if the key is absent from the application resources, so every
            // key used in this class must exist in the loaded dictionaries.
            string sMsg = Application.Current.FindResource("MsgTimesOutOfSynchWarning").ToString();
            string sCaption = Application.Current.FindResource("MsgProductName").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, sCaption, sMsg, System.Windows.MessageBoxButton.OK);
            // Set before Owner and ShowDialog, the same order ConnectToAdditionalSSGsMsg uses;
            // most other CustomMsgBox callers here leave it untouched.
            msgBox.IsMessageBoxShown = true;
            msgBox.Owner = owner;
            // owner must not be null, because owner.Icon is read directly. Copying the icon gives
            // the dialog the same title-bar icon as the window it belongs to.
            msgBox.Icon = owner.Icon;
            // ShowDialog blocks the calling UI thread until the box is closed, so the method
            // returns only after the user dismisses it.
            msgBox.ShowDialog();
        }

        /// <summary>
        ///  Connect When Any Storage Server Groups Are Discovered Online
        /// </summary>
        public static bool ConnectToAdditionalSSGsMsg(String ssgNames, Window owner)
        {
            // A null or empty name list shows nothing and returns false, the same answer as No.
            if (!string.IsNullOrEmpty(ssgNames))
            {
                // ssgNames fills the {0} placeholder of the resource text, for example "SSG1,
                // SSG2" produces one prompt that lists both groups.
                string sMsg = string.Format(Application.Current.FindResource("MsgConnectToAdditionalStorageServerGroups").ToString(), ssgNames);
                string sCaption = Application.Current.FindResource("MsgProductName").ToString();
                CustomMsgBox msgBox = new CustomMsgBox(sCaption, sMsg, System.Windows.MessageBoxButton.YesNo);
                msgBox.IsMessageBoxShown = true;
                msgBox.Owner = owner;
                msgBox.Icon = owner.Icon;
                msgBox.ShowDialog();

                // Yes gives true. Any other Result, No included, falls through to the false below.
                if (msgBox.Result == MessageBoxResult.Yes)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        ///  Enter Valid Host Name and Port Number Message
        /// </summary>
        public static void InvalidHostPortMsg(Window owner)
        {
            // The stock WPF MessageBox is used here with owner as its parent, so it is modal to
            // that window. MessageBoxImage.Hand shows the error (stop) icon.
            MessageBox.Show(owner,
                Application.Current.FindResource("MsgInvalidPortNumberStorageServerError").ToString(),
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }

        /// <summary>
        ///  Specify A Unique Storage Server Name
        /// </summary>
        public static void InvalidLabelMsg(Window owner)
        {

            // Same stock error box as InvalidHostPortMsg, with a different resource key and no
            // placeholders.
            MessageBox.Show(owner,
                Application.Current.FindResource("MsgInvalidLabel").ToString(),
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }


        /// <summary>
        ///  Displays Cannot Find Storage Server Message
        /// </summary>

        public static void CannotFindStorageServerMsg(string host, Window owner)
        {

            // host fills {0}, so the text names the server that could not be found.
            string sMsg = string.Format(Application.Current.FindResource("MsgCannotFindStorageServer").ToString(), host);
            MessageBox.Show(owner,
                sMsg,
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }


        /// <summary>
        ///  Displays Incorrect User name or Password Message
        /// </summary>
        public static void IncorrectUserOrPasswordMsg(String host, Window owner)
        {
            // host fills {0} of the credential error text. The dialog is shown only; it returns
            // nothing to the caller.
            string sMsg = string.Format(Application.Current.FindResource("MsgIncorrectUserNameOrPassWord").ToString(), host);
            MessageBox.Show(owner,
                sMsg,
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }


        /// <summary>
        ///  Displays Permission denied Message
        /// </summary>
        public static void InsufficientPermissionMsg(String host, Window owner)
        {

            // host fills {0}, so the permission error names the server that refused the login.
            string sMsg = string.Format(Application.Current.FindResource("MsgInsufficientPermission").ToString(), host);
            MessageBox.Show(owner,
                sMsg,
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }

        /// <summary>
        ///  Displays Already Connected to another RM manager Message
        /// </summary>
        public static void ConcurrentUserMsg(String SSGHost, String RMManagerHost, Window owner)
        {

            // Argument order differs from parameter order: RMManagerHost fills {0} and SSGHost
            // fills {1}.
            string sMsg = string.Format(Application.Current.FindResource("MsgConcurrentUser").ToString(), RMManagerHost, SSGHost);
            MessageBox.Show(owner,
                sMsg,
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }

        /// <summary>
        ///  Displays max cameras reach even while adding a camera message.
        /// </summary>
        public static void MaxCamerasReachedDuringAddMsg(Window owner)
        {

            string sMsg = string.Format(Application.Current.FindResource("MsgMaxCamerasReachedInAdd").ToString(), owner);
            // Unlike TimeOutOfSynchMsg, this box sets no IsMessageBoxShown before it is shown.
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();

        }

        /// <summary>
        ///  Displays message on not able to save file to directory.
        /// </summary>
        public static void CannotSaveFileToDirectory(Window owner, string filePath)
        {

            // filePath fills {0}, so the user sees the directory or file that failed.
            string sMsg = string.Format(Application.Current.FindResource("MsgCannotSaveToDirectory").ToString(), filePath);
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();

        }


        /// <summary>
        ///  Displays max cameras reached  while connecting message.
        /// </summary>
        public static void DisconnectWhenMaxCamerasReachedMsg(string SSGHost, Window owner)
        {

            // The fixed value 512 fills {0} and SSGHost fills {1} of the resource text.
            string sMsg = string.Format(Application.Current.FindResource("MsgDisconnectWhenMaxCameraForClientReached").ToString(), 512, SSGHost);
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        /// <summary>
        ///  Displays warning message while maximum camera reached .
        /// </summary>
        public static void MaxCamerasReachedinViewerWarningMsg(Window owner)
        {

            // Two separate resources are joined with a newline, with no formatting, so neither
            // text may depend on placeholders.
            string sMsg = Application.Current.FindResource("MsgSystemRequirementsNotMet").ToString() + "\n" + Application.Current.FindResource("MsgCameraAdded").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        /// <summary>
        ///  Displays information message about registering cameras.
        /// </summary>
        public static void RegisterCamerasMsg(String ssgName, Window owner)
        {

            string sMsg = string.Format(Application.Current.FindResource("RegisterCamerasInformation").ToString(), ssgName);
            // This constructor also receives owner, and Owner and Icon are still set explicitly
            // afterwards.
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Asterisk, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK, owner);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            // Which path runs depends on IsMessageBoxShown as the constructor left it. When it is
            // true, display goes through DelayShowWindow instead of an immediate blocking
            // ShowDialog, so this method may return before the box appears.
            if (msgBox.IsMessageBoxShown)
            {
                msgBox.DelayShowWindow(msgBox);
            }
            else
            {
                msgBox.ShowDialog();
            }
        }


        /// <summary>
        ///  Same License Provided
        /// </summary>
        public static void SameLicenseProvidedWarningMsg(Window owner)
        {

            // Plain text with no placeholders, shown with the warning (Exclamation) icon.
            string sMsg = Application.Current.FindResource("MsgSameLicenseProvided").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        /// <summary>
        ///  New License Allows less cameras
        /// </summary>
        public static void NewLicenseHasLessCamerasErrorMsg(Window owner)
        {

            // Error icon (Hand). The method returns nothing, so the caller must already have
            // decided to reject the license.
            string sMsg = Application.Current.FindResource("MsgNewLicenseAllowLessCameras").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        /// <summary>
        ///  License Upgrade Successful
        /// </summary>
        public static void LicenseUpgradeSuccessfulMsg(Window owner)
        {

            // Information icon (Asterisk) for the success case. LicenseUpgradeNotSuccessfulMsg is
            // the Hand-icon counterpart.
            string sMsg = Application.Current.FindResource("MsgLicenseUpgradeSuccessful").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Asterisk, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        /// <summary>
        ///  License Upgrade Not Successful
        /// </summary>
        public static void LicenseUpgradeNotSuccessfulMsg(Window owner)
        {

            // Same layout as the success message, with the error icon and a different key.
            string sMsg = Application.Current.FindResource("MsgLicenseUpgradeNotSuccessful").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        /// <summary>
        ///  License Revert Not Successful
        /// </summary>
        public static void LicenseRollbackNotSuccessful(Window owner, string ssList)
        {
            // ssList fills {0}, so the text lists the servers whose revert failed, for example
            // "SS1, SS2".
            string sMsg = String.Format(Application.Current.FindResource("MsgLicenseRevertNotSuccessful").ToString(), ssList);
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        /// <summary>
        /// Multiple Login Failure 
        /// </summary>
        public static void MultipleLoginFailureMsg(string SSGHosts, Window owner)
        {
            // The result is the formatted failure line with SSGHosts in {0}, then a blank line
            // from "\n\n", then the unformatted info resource.
            string sMsg = string.Format(Application.Current.FindResource("MsgMultipleLoginFailure").ToString(), SSGHosts)
                            + "\n\n"
                            + Application.Current.FindResource("MsgMultipleLoginFailureInfo").ToString();
            MessageBox.Show(owner,
                sMsg,
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }

        /// <summary>
        ///  Incompatible Version Message
        /// </summary>
        public static void IncompatibleVersionMsg(string host, Window owner,
                                                  VersionIncompatibleException exception)
        {
            // The caption is read once and used by the plain box. The custom boxes below look the
            // same resource up again.
            string sCaption = Application.Current.FindResource("MsgProductName").ToString();
            string sMsg = string.Empty;

            // ConnectionCapability picks one of three dialogs. A value of 0 gives a plain error, 1
            // gives an OK-only box with the installer link, and any other value (for example 2 or
            // -1) gives a Yes/No box that can start a reconnect.
            if (exception.ConnectionCapability == 0)
            {
                sMsg = string.Format(Application.Current.FindResource
                        ("MsgIncompatibleStorageServerVersionErrorViewer").ToString(), host);
                MessageBox.Show(owner, sMsg, sCaption,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else if (exception.ConnectionCapability == 1)
            {
                sMsg = string.Format(Application.Current.FindResource("MsgRecommendUpdateSSVersionViewerCannotConnect").ToString(), host);
                // This overload takes a second message (null here, so none) and
                // exception.InstallerUrl, which the box receives as its last argument.
                CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, Application.Current.FindResource("MsgProductName").ToString(), sMsg, null, MessageBoxButton.OK, exception.InstallerUrl);
                // The WPF Owner setter throws InvalidOperationException in some owner window
                // states, such as an owner that has not been shown. The catch chooses a
                // replacement owner so that the dialog can still be shown.
                try
                {
                    msgBox.Owner = owner;
                }
                catch (InvalidOperationException)
                {
                    Window ownerIOE = ViewerUIUtilities.GetActiveWindow();
                    // If the rejected owner is itself the active window, the main window from
                    // GetMainWindow is used. Otherwise the currently active window becomes the
                    // owner.
                    if (owner == ownerIOE)
                    {
                        msgBox.Owner = (Window)ViewerUIUtilities.GetMainWindow.Invoke(0);
                    }
                    else
                    {
                        msgBox.Owner = ViewerUIUtilities.GetActiveWindow();
                    }
                }
                // The icon is still taken from the original owner, even when the catch above chose
                // another window as Owner.
                msgBox.Icon = owner.Icon;
                msgBox.ShowDialog();
            }
            else
            {
                sMsg = string.Format(Application.Current.FindResource("MsgRecommendUpdateSSVersionViewerCanConnect").ToString(), host);
                // Second message text, passed into the constructor's extra-message slot, next to
                // the installer link.
                string sMsg1 = Application.Current.FindResource("MsgConnectSSWithtoutUpdatingOrNotConnect").ToString();
                CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, Application.Current.FindResource("MsgProductName").ToString(), sMsg, sMsg1, MessageBoxButton.YesNo, exception.InstallerUrl);
                try
                {
                    msgBox.Owner = owner;
                }
                catch (InvalidOperationException)
                {
                    Window ownerIOE = ViewerUIUtilities.GetActiveWindow();
                    if (owner == ownerIOE)
                    {
                        msgBox.Owner = (Window)ViewerUIUtilities.GetMainWindow.Invoke(0);
                    }
                    else
                    {
                        msgBox.Owner = ViewerUIUtilities.GetActiveWindow();
                    }
                }
                msgBox.Icon = owner.Icon;
                msgBox.ShowDialog();
                // Only Yes starts a connection. No or any other result ends the method with
                // nothing changed.
                if (msgBox.Result == MessageBoxResult.Yes)
                {
                    // The slot order must match what StartConnectingFromIncompatibleVersionMsg
                    // reads: host, port as a string, user, password, the literal false, and the
                    // IsNotFromConnectToSsg flag.
                    object[] connectThdParams = new object[6];
                    ConnectToStorageServerGroup ssgconView = ConnectToStorageServerGroup.GetInstance();
                    // Resetting the ManualResetEvent before the thread starts means any code that
                    // waits on WaitConnectionEvent blocks from this point on, rather than passing
                    // a stale signaled state.
                    ssgconView.WaitConnectionEvent.Reset();
                    connectThdParams[0] = host;
                    // The port number from the exception is sent as text, for example 8080 becomes
                    // "8080".
                    connectThdParams[1] = exception.PortNum.ToString();
                    connectThdParams[2] = exception.User;
                    connectThdParams[3] = exception.Password;
                    connectThdParams[4] = false;
                    connectThdParams[5] = ViewerUIUtilities.IsNotFromConnectToSsg;
                    // OngoingConnection and IsFromIncompatibleErrMsg are set on the UI thread
                    // before the thread starts, so the connect routine sees them from its first
                    // instruction.
                    SSC.SSC_SSGCommMngr.GetInstance().OngoingConnection = true;
                    ssgconView.IsFromIncompatibleErrMsg = true;
                    // OverrideCursor applies the wait cursor across the whole application. It is
                    // not restored here, so the restore has to come from the code that finishes
                    // the connection.
                    Mouse.OverrideCursor = Cursors.Wait;
                    // The connection runs on a new thread and this method returns at once without
                    // joining it. The parameter array is the thread's only input.
                    Thread connectThd = new Thread(new ParameterizedThreadStart(ssgconView.StartConnectingFromIncompatibleVersionMsg));
                    connectThd.Start(connectThdParams);
                }
            }
        }

        /// <summary>
        ///  Storage Server Already Connected Message
        /// </summary>
        public static void SSGAlreadyConnectedMsg(string host, Window owner)
        {

            string sMsg = string.Format(Application.Current.FindResource("MsgErrSsgAlreadyConnected").ToString(), host);
            MessageBox.Show(owner,
                sMsg,
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }

        /// <summary>
        /// UnableToGetConfiguration Message
        /// </summary>
        public static void UnableToGetConfigurationMsg(string ssgName, Window owner)
        {
            string sMsg = string.Format(Application.Current.FindResource("MsgUnableToGetConfiguration").ToString(), ssgName);
            MessageBox.Show(owner,
                sMsg,
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }

        /// <summary>
        /// This function displays message for storage server group deleting 
        /// from RM manager
        /// </summary>

        public static bool DisconnectFromSSGMsg(string ssgName, Window owner)
        {
            // ssgName fills {0}. The open flag is raised before the blocking Show, so
            // CloseDisconnectFromSsgMessageBox can find and end this box while it is up.
            string sMsg = string.Format(Application.Current.FindResource("MsgDisconnectingFromStorageServerGroups").ToString(), ssgName);
            m_isDisconnectFromSsgMsgOpen = true;
            MessageBoxResult state = MessageBox.Show(owner,
                sMsg,
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.YesNo,
                MessageBoxImage.None);
            // Cleared however Show returns, whether the user answered or the box was ended from
            // outside.
            m_isDisconnectFromSsgMsgOpen = false;
            // A Yes returns true only if ssgName still matches, by exact case-sensitive
            // comparison, the name of a currently connected group. If the group dropped out while
            // the box was open, the result is false.
            if (state == MessageBoxResult.Yes)
            {
                // The connected IDs are fetched once. Each ID is then turned into a name through
                // the singleton and compared, and the first match ends the loop with true.
                System.Collections.ObjectModel.Collection<string> ssgIdCollection =
                    SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
                for (int counter = 0; counter < ssgIdCollection.Count; counter++)
                {
                    if (ssgName.Equals(SSC.SSC_SSGCommMngr.GetInstance().GetSSGName(ssgIdCollection[counter])))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;

        }

        /// <summary>
        /// This function closes the DisconnectFromSsgMsgBox message box.
        /// </summary>
        public static void CloseDisconnectFromSsgMessageBox()
        {
            // Runs only while DisconnectFromSSGMsg has its box open, otherwise nothing is
            // searched.
            if (m_isDisconnectFromSsgMsgOpen)
            {
                // "#32770" is the Win32 class of standard dialog windows such as MessageBox. The
                // search matches on that class and the product-name caption together, and returns
                // the first top-level window that fits.
                IntPtr winHandle = NativeMethods.FindWindow("#32770", Application.Current.FindResource("MsgProductName").ToString());
                if (winHandle != IntPtr.Zero)
                {
                    IntPtr win = IntPtr.Zero;
                    // EndDialog closes the box with a result of zero. That is not Yes, so the
                    // blocked DisconnectFromSSGMsg resumes and returns false.
                    NativeMethods.EndDialog(winHandle, win);
                }
            }
        }

        /// <summary>
        /// This function displays message for connecting to Backup
        /// </summary>
        public static bool ConnectToBackupVideoMsg(Window owner)
        {
            // The stock box with Yes/No and the warning icon. The answer converts directly to a
            // bool below.
            MessageBoxResult state = MessageBox.Show(owner,
                Application.Current.FindResource("MsgConnectToBackupVideoWarning").ToString(),
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.YesNo,
                MessageBoxImage.Exclamation);

            if (state == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// This function displays message for connecting to Other SSG to view video
        /// </summary>
        public static bool ConnectToOtherSSGToViewLiveVideo(String ssgNames, Window owner)
        {
            // ssgNames fills {0}. Unlike ConnectToAdditionalSSGsMsg, there is no empty-list check,
            // so the prompt is shown even for an empty name list.
            string sMsg = String.Format(Application.Current.FindResource("MsgConnectToAdditionalSSGForVW").ToString(), ssgNames);
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.YesNo);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();

            // Only Yes returns true; No or any other close returns false.
            if (msgBox.Result == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This function displays message for disconnecting from Backup
        /// </summary>
        public static bool DisconnectFromBackupMsg(Window owner)
        {
            // Same Yes/No pattern as ConnectToBackupVideoMsg, using the disconnect-from-backup
            // text.
            MessageBoxResult state = MessageBox.Show(owner,
                Application.Current.FindResource("MsgDisconnectingFromBackup").ToString(),
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.YesNo,
                MessageBoxImage.Exclamation);

            if (state == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This message box indicates error in extract video dialog
        /// </summary>
        public static void ErrorOutOfRangeMsg(Window owner)
        {
            // Extract-video range error, shown with the stock MessageBox and the error icon, with
            // no placeholders.
            MessageBox.Show(owner,
                Application.Current.FindResource("ExtractVideoErrorOutOfRange").ToString(),
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }
        /// <summary>
        /// This message box indicates error in extract video dialog
        /// </summary>
        public static void VideoErrorExceedOneHourMsg(Window owner)
        {
            // Stock error box for the extract-video text keyed ExtractVideoErrorExceedOneHour.
            MessageBox.Show(owner,
                Application.Current.FindResource("ExtractVideoErrorExceedOneHour").ToString(),
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }
        /// <summary>
        /// This message box indicates error in extract video dialog when there is an ongoing extraction
        /// </summary>
        public static void VideoErrorOngoingExtractionMsg(Window owner)
        {
            // Stock error box for an extraction that is already in progress.
            MessageBox.Show(owner,
                Application.Current.FindResource("ExtractVideoErrorOngoingExtraction").ToString(),
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }
        /// <summary>
        /// This message box indicates error in extract video dialog when the duration<=0
        /// </summary>
        public static void ExtractFromBackupErrorMinDurationMsg(Window owner)
        {
            // Stock error box with the ExtractFromBackupErrorMinDuration text for the
            // extract-from-backup dialog.
            MessageBox.Show(owner,
                Application.Current.FindResource("ExtractFromBackupErrorMinDuration").ToString(),
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }
        /// <summary>
        /// This message box indicates error in extract video dialog when the duration > 1 hour
        /// </summary>
        public static void ExtractFromBackupErrorMaxDurationMsg(Window owner)
        {
            // Counterpart of the minimum-duration message, using the
            // ExtractFromBackupErrorMaxDuration key.
            MessageBox.Show(owner,
                Application.Current.FindResource("ExtractFromBackupErrorMaxDuration").ToString(),
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }

        /// <summary>
        /// Function to display warning message while attempting to edit sequence
        /// </summary>
        public static bool ConfirmEditLayoutSequenceMsg(Window owner, string title)
        {
            // A direct cast, not ToString, so the resource must be a string, or an
            // InvalidCastException is thrown. The caption is the caller's title, not the product
            // name.
            string sMsg = (string)Application.Current.FindResource("MsgConfirmEditLayoutSequence");
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, title, sMsg, MessageBoxButton.YesNo);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
            // Yes confirms the edit; any other answer returns false.
            if (msgBox.Result == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///  This function displays a message regarding ssg Disconnection 
        /// </summary>
        public static bool UnexpectedDisconnectionMsg(string ssgName, Window owner)
        {
            // While another disconnection dialog is up, or after a warning has left the flag set,
            // the call shows nothing and returns false.
            if (!m_isUnexpectedDisconnectionMsgDisplayed)
            {
                string sMsg = string.Format(Application.Current.FindResource("MsgStorageServerGroupDisconnected").ToString(), ssgName);
                // The flag is set before CameraProperties is closed and the dialog is shown, so a
                // second call made during that time returns false at once instead of stacking a
                // dialog.
                m_isUnexpectedDisconnectionMsgDisplayed = true;

                // The open CameraProperties window is closed first, but only when it exists and
                // IsUpdateDialogNotFromCamProperties is false.
                if (!ViewerUIUtilities.IsUpdateDialogNotFromCamProperties && CameraProperties.HasInstance())
                {
                    CameraProperties.GetInstance().Close();
                }

                CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand,
                    Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.YesNo);
                msgBox.Owner = owner;
                msgBox.Icon = owner.Icon;
                msgBox.IsCustomMsgBoxForClosing = false;
                msgBox.ShowDialog();
                // Cleared once the dialog closes, so the next disconnection can be reported again.
                m_isUnexpectedDisconnectionMsgDisplayed = false;

                // Returns true only for Yes; No or a suppressed call give false.
                if (msgBox.Result == MessageBoxResult.Yes)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// This message box indicates that there is an abort extraction message
        /// </summary>
        public static void AbortExtractionMsg(Window owner)
        {

            // The abort-extraction text is shown with the warning icon and OK only.
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation,
                Application.Current.FindResource("MsgProductName").ToString(),
                Application.Current.FindResource("ExtractVideoAbortExtractionOnDisconnect").ToString(), MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        /// <summary>
        /// Unexpected Disconnection Warning Message Box
        /// </summary>
        public static void UnexpectedDisconnectionWarningMsg(string ssgName, Window owner)
        {
            // Shares the flag with UnexpectedDisconnectionMsg, so only one of the two
            // disconnection dialogs appears at a time.
            if (!m_isUnexpectedDisconnectionMsgDisplayed)
            {
                string sStrConst = "MsgStorageServerGroupDisconnectedWarning";
                string sMsg = string.Format(Application.Current.FindResource(sStrConst).ToString(), ssgName);
                // Set here and never cleared in this method, so later disconnection dialogs stay
                // suppressed until IsUnexpectedDisconnectionMsgDisplayed is set back to false.
                m_isUnexpectedDisconnectionMsgDisplayed = true;
                CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
                msgBox.Owner = owner;
                msgBox.Icon = owner.Icon;
                msgBox.ShowDialog();
            }
        }


        #region ExceedClientMessage

        /// <summary>
        /// This function displays message when user dragged more video windows than allowed.
        /// </summary>
        public static void ExceedClientMsg(Window owner)
        {
            // Plain resource text with the warning icon and OK only.
            string sMsg = Application.Current.FindResource("ExceedClientMsg").ToString();
            string sCaption = Application.Current.FindResource("MsgProductName").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, sCaption, sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        /// <summary>
        /// This function displays message when user dragged more video windows than allowed.
        /// </summary>
        public static void ExceededMaximumVideoWindows(Window owner)
        {
            // The fixed value 32 fills {0} of the resource text.
            string sMsg = String.Format(Application.Current.FindResource("stringErrorMsgSomeVideosCannotBeAdded").ToString(), 32);
            string sCaption = Application.Current.FindResource("MsgProductName").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, sCaption, sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }       

        /// <summary>
        ///  This function displays message if there are multiple client
        /// </summary>
        public static bool MultipleClientMsg(Window owner)
        {
            // "\n\n" is passed as the format argument, so the resource can place a blank line
            // wherever its {0} sits. No Icon is copied from the owner here.
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation,
                Application.Current.FindResource("MsgProductName").ToString(),
                String.Format(Application.Current.FindResource("MultipleClientMsg").ToString(), "\n\n"),
                MessageBoxButton.YesNo);
            msgBox.Owner = owner;
            msgBox.ShowDialog();

            // Yes gives true; any other result gives false.
            if (msgBox.Result == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This function displays message when invalid xml template file is loaded.
        /// </summary>
        public static void InvalidXmlTemplateMsg(Window owner)
        {
            // Format with no arguments still processes braces, so doubled braces in the resource
            // collapse to single ones, and a stray {0} would throw FormatException.
            string sMsg = String.Format(Application.Current.FindResource("MsgInvalidXmlTemplate").ToString());
            string sCaption = Application.Current.FindResource("MsgProductName").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, sCaption, sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        /// <summary>
        /// This function displays message to notify that a server role in non-modifiable
        /// </summary>
        public static void UnableToModifyServerRole(Window owner, string role, string host)
        {
            // role fills {0} and host fills {1}, for example "{0} on {1}" would read with the role
            // name first.
            string sMsg = String.Format(Application.Current.FindResource("MsgUnableToModifyServerRole").ToString(), role, host);
            string sCaption = Application.Current.FindResource("MsgProductName").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, sCaption, sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }


        /// <summary>
        /// This function displays message that a certain camera has not been found
        /// </summary>
        public static void CameraNameNotFoundMsg(Window owner)
        {
            // Stock MessageBox with the warning icon, not the error icon that the other stock
            // boxes here use.
            MessageBox.Show(owner,
                Application.Current.FindResource("MsgCameraNameNotFoundError").ToString(),
                Application.Current.FindResource("MsgProductName").ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Information box whose caption and text both come from the caller, with no resource
        /// lookup.
        /// </summary>
        public static void InformationMessage(Window owner, string title, string msg)
        {
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Asterisk, title, msg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        /// <summary>
        /// Despite the name, this asks a Yes/No question with the warning icon and returns true
        /// only for Yes.
        /// </summary>
        public static bool ErrorMessage(Window owner, string msg)
        {
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, Application.Current.FindResource("MsgProductName").ToString(), msg, MessageBoxButton.YesNo);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();

            if (msgBox.Result == MessageBoxResult.Yes)
            {

                return true;
            }

            return false;
        }

        /// <summary>
        /// OK-only box with the error icon and caller-supplied text under the product caption.
        /// </summary>
        public static void ErrorMessageWithOkButton(Window owner, string msg)
        {
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, Application.Current.FindResource("MsgProductName").ToString(), msg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        /// <summary>
        /// OK-only box with the warning icon and caller-supplied text.
        /// </summary>
        public static void WarningMessage(Window owner, string msg)
        {

            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, Application.Current.FindResource("MsgProductName").ToString(), msg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        /// <summary>
        /// Yes/No box with the warning icon; only Yes returns true.
        /// </summary>
        public static bool WarningMessageWithYesNo(Window owner, string msg)
        {
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, Application.Current.FindResource("MsgProductName").ToString(), msg, MessageBoxButton.YesNo);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();


            if (msgBox.Result == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// OK/Cancel box. Only OK returns true, so Cancel and any other close both give false.
        /// </summary>
        public static bool WarningMessageWithOKCancel(Window owner, string msg)
        {
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, Application.Current.FindResource("MsgProductName").ToString(), msg, MessageBoxButton.OKCancel);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();


            if (msgBox.Result == MessageBoxResult.OK)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the raw Result, so the caller can tell Yes, No and Cancel apart instead of
        /// getting a bool.
        /// </summary>
        public static MessageBoxResult WarningMessageWithYesNoCancel(Window owner, string msg)
        {
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation,
                Application.Current.FindResource("MsgProductName").ToString(), msg, MessageBoxButton.YesNoCancel);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
            return msgBox.Result;
        }

        /// <summary>
        /// Same as WarningMessageWithYesNo, but with the question icon.
        /// </summary>
        public static bool QuestionMessage(Window owner, string msg)
        {
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Question, Application.Current.FindResource("MsgProductName").ToString(), msg, MessageBoxButton.YesNo);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();

            if (msgBox.Result == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// "\n\n" fills {0} of the ExitSetupWizard text, and no Icon is copied from the owner.
        /// </summary>
        public static bool ExitWizard(Window owner)
        {
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, Application.Current.FindResource("MsgProductName").ToString(),
                String.Format(Application.Current.FindResource("ExitSetupWizard").ToString(), "\n\n"), MessageBoxButton.YesNo);
            msgBox.Owner = owner;
            msgBox.ShowDialog();

            if (msgBox.Result == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same "\n\n" placeholder pattern as ExitWizard. Yes means go on and overwrite the
        /// schedules.
        /// </summary>
        public static bool ContinueImportOfRecordingSchedules(Window owner)
        {
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, Application.Current.FindResource("MsgProductName").ToString(),
                String.Format(Application.Current.FindResource("MsgOverwriteSchedulesDuringImport").ToString(), "\n\n"), MessageBoxButton.YesNo);
            msgBox.Owner = owner;
            msgBox.ShowDialog();

            if (msgBox.Result == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        public static void ImportScheduleFinishMsg(Window owner)
        {
            // Format with no arguments behaves as in InvalidXmlTemplateMsg: escaped braces
            // collapse and a placeholder would throw.
            string sMsg = String.Format(Application.Current.FindResource("MsgImportSchedulesFinish").ToString());
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Asterisk, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        public static void ImportScheduleSomeCamerasFailedMsg(Window owner)
        {
            // Warning icon, OK only, plain resource text about cameras that failed during the
            // import.
            string sMsg = Application.Current.FindResource("MsgImportFailedSomeCameras").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        public static void IPChangeSuccess(Window owner)
        {
            // Information icon for a successful IP change. The IPChange methods below report the
            // failure cases with the error icon.
            string sMsg = Application.Current.FindResource("MsgChangeIPSuccess").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Asterisk, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        public static void IPChangeUnabletoPingSS(Window owner)
        {
            // Error box used when the machine could not be pinged during an IP change.
            string sMsg = Application.Current.FindResource("MsgUnabletoPingMachine").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        public static void IPChangeMissingDetails(Window owner)
        {
            // Error box for incomplete IP-change details.
            string sMsg = Application.Current.FindResource("MsgIncompleteDetails").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        public static void IPChangeSameIP(Window owner)
        {
            // Error box for the IPChangeSameIP case, with the MsgSameIP text.
            string sMsg = Application.Current.FindResource("MsgSameIP").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        public static void IPChangeIncorrectUSId(Window owner)
        {
            // Error box with the MsgIncorrectUSID text, shown by IPChangeIncorrectUSId.
            string sMsg = Application.Current.FindResource("MsgIncorrectUSID").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        public static void IPChangeGenericError(Window owner)
        {
            // Fallback error box for IP-change failures that have no specific message of their
            // own.
            string sMsg = Application.Current.FindResource("MsgGenericIPChangeError").ToString();
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Hand, Application.Current.FindResource("MsgProductName").ToString(), sMsg, MessageBoxButton.OK);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();
        }

        /// <summary>
        /// Both the caption and the text come from dedicated resources, not the product name. Only
        /// Yes returns true.
        /// </summary>
        public static bool ResetServersRefTimeConfirmationMessage(Window owner)
        {
            CustomMsgBox msgBox = new CustomMsgBox(System.Windows.MessageBoxImage.Exclamation,
                Application.Current.FindResource("MsgResetServersRefTimeTitle").ToString(),
                Application.Current.FindResource("MsgResetServersRefTimeProceed").ToString(),
                MessageBoxButton.YesNo);
            msgBox.Owner = owner;
            msgBox.Icon = owner.Icon;
            msgBox.ShowDialog();

            if (msgBox.Result == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lets other code read or reset the disconnection flag. Assigning false here is the only
        /// way shown to re-enable disconnection dialogs after UnexpectedDisconnectionWarningMsg.
        /// </summary>
        public static bool IsUnexpectedDisconnectionMsgDisplayed
        {
            get { return m_isUnexpectedDisconnectionMsgDisplayed; }
            set { m_isUnexpectedDisconnectionMsgDisplayed = value; }
        }

        #endregion ExceedClientMessage


    }
}
