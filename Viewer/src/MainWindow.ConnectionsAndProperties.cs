/*
 * Part of the viewer main window that installs callbacks supplied by owner code, reports
 * connection outcomes, and tidies up dialogs and layouts when a storage server group disconnects.
 * Owner code installs handlers through the Set and Register methods, and these overwrite the same
 * backing fields that the private events combine into with lock-free compare-exchange loops.
 * Connection results flow from the command interpreter's connection list, or from reconnect
 * attempts, into DisplayBadMessages and the MessageDisplayer calls. The rest handles tab closing
 * with a save prompt, video window title bars, drag and mouse forwarding to the current layout
 * view, and edit menu copy, cut, delete and paste through the clipboard under a 32-window cap.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using CMN = ViewerComm.CMN;
using UIAutoProvider = System.Windows.Automation.Provider;

namespace Viewer
{
    public sealed partial class MainWindow : Window
    {
        #region Delegates


        /// <summary>
        /// Removes a callback from the SSLite connection multicast delegate. The null check skips
        /// removal when nothing is registered, and removing a callback that was never added leaves
        /// the list unchanged.
        /// </summary>
        public void UnregisterForSSLiteConnection(UpdateForSSLiteConnetionDelegate callback)
        {
            if (m_updateForSSLiteConnectionCallback != null)
            {
                m_updateForSSLiteConnectionCallback -= callback;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the callback to the GetOwnedMW multicast delegate. Adding the same callback twice
        /// registers it twice, so each registration needs its own unregister call.
        /// </summary>
        public void RegisterGetOwnedWindows(GetOwnedWindows callback)
        {
            GetOwnedMW += callback;
        }

        /// <summary>
        /// Removes one registration of the callback, and is skipped when no callback is registered
        /// at all.
        /// </summary>
        public void UnregisterGetOwnedWindows(GetOwnedWindows callback)
        {
            if (GetOwnedMW != null)
            {
                GetOwnedMW -= callback;
            }
        }

        /// <summary>
        /// Replaces every handler in the field behind the private CreateNewWindowHandler event
        /// rather than adding to it, by wrapping the argument's Invoke in a new delegate. Because
        /// Invoke is bound on the argument, the argument must not be null.
        /// </summary>
        public void SetCreateNewWindowHandler(RoutedEventHandler e)
        {
            this.m_openNewMainWindowHandler = new RoutedEventHandler(e.Invoke);
        }

        /// <summary>
        /// Stores the callback used to ask how many main windows exist; a later call overwrites it.
        /// </summary>
        public void SetGetMainWindowCountHandler(MainWindow.GetMainWindowCountCallback handler)
        {
            this.GetMainWindowCountHandler = handler;
        }

        /// <summary>
        /// Overwrites the field behind MainWindowActivatedHandler with a wrapper around the
        /// argument's Invoke, which drops any handlers added through the event. The argument must
        /// be non-null.
        /// </summary>
        public void SetMainWindowActivatedHandler(EventHandler e)
        {
            this.m_eventHandler1 = new EventHandler(e.Invoke);
        }

        /// <summary>
        /// Assigns the handler directly, so passing null clears the state-changed handlers, and
        /// anything added earlier through MainWindowStateChangedHandler is replaced.
        /// </summary>
        public void SetMainWindowStateChangedHandler(EventHandler e)
        {
            this.m_eventHandler2 = e;
        }

        /// <summary>
        /// Uses the same direct assignment for the closed handler, so null clears it and earlier
        /// event subscriptions are dropped.
        /// </summary>
        public void SetMainWindowClosedHandler(EventHandler e)
        {
            this.m_eventHandler3 = e;
        }

        /// <summary>
        /// Wraps the delegate's Invoke in a new TimeLineLoadedDelegate and stores it, replacing any
        /// earlier timeline-loaded callback. The argument must be non-null.
        /// </summary>
        public void SetTimelineLoadedHandler(MainWindow.TimeLineLoadedDelegate timelineLoadedDelegate)
        {
            m_timelineLoaded = new MainWindow.TimeLineLoadedDelegate(timelineLoadedDelegate.Invoke);
        }

        /// <summary>
        /// For each history entry, tries the first storage server of its list with the credentials
        /// of each currently connected group in turn, and stops at the first attempt that does not
        /// throw. Entries for which every attempt throws are left out of connectionSucceeded. If
        /// any entry failed, the failure dialog is queued on the UI dispatcher with the whole
        /// history. Each entry's SSList needs at least one element, and OngoingConnection is
        /// cleared at the end whatever the outcome.
        /// </summary>
        public void ConnectToSSGToGetVWInfo(Collection<SSC.SSC_UseGroupHistory> tempHistory)
        {
            // Read once up front, so groups that connect during the loop are not tried.
            Collection<string> connectedIds = m_commMngr.GetConnectedSsgIds();
            Collection<int> connectionSucceeded = new Collection<int>();
            // Shared by every attempt and passed by ref, so after the loop it holds whatever the
            // last attempt left in it.
            string error = string.Empty;
            for (int i = 0; i < tempHistory.Count; i++)
            {
                SSC.SSC_UseGroupHistory hist = tempHistory[i];
                for (int j = 0; j < connectedIds.Count; j++)
                {
                    try
                    {
                        // Only SSList[0] is used. The port is formatted with the invariant culture
                        // so the string carries no culture-specific formatting, and the boolean
                        // argument is true for each attempt.
                        m_connectionBridge.StartConnectingToSS(hist.SSList[0].Host,
                            hist.SSList[0].Port.ToString(CultureInfo.InvariantCulture),
                            m_commMngr.GetSSGUser(connectedIds[j]), m_commMngr.GetSSGPassword(connectedIds[j]),
                            true, ref error);
                        // Records the history index, not the group index, and the break below
                        // means each entry is counted at most once.
                        connectionSucceeded.Add(i);
                    }
                    catch(Exception)
                    {
                        // An attempt that throws moves on to the next connected group's
                        // credentials.
                        continue;
                    }
                    // Reached only after a successful attempt; it stops trying further groups for
                    // this entry.
                    break;
                }
            }

            // Example: with three entries, where the second fails with all groups, there are two
            // successes, 2 < 3, so the failure dialog is queued. With no connected groups the
            // inner loop never runs, nothing succeeds, and any nonempty history triggers the
            // dialog.
            if (connectionSucceeded.Count < tempHistory.Count)
            {
                m_dispConnectDelegate = DisplayConnectToSSGForFailedConnection;
                // BeginInvoke queues the call asynchronously, so this method does not wait for the
                // dialog before clearing OngoingConnection. The delegate is kept in a field.
                Dispatcher.BeginInvoke(m_dispConnectDelegate, new object[] { tempHistory });
            }

            m_commMngr.OngoingConnection = false;
        }

        /// <summary>
        /// Reports the outcome of each connection the command interpreter recorded. It does this
        /// only when this window is the current main window, so other windows stay silent. Failed
        /// entries go to DisplayBadMessages. Successful ones get the client-count and time-sync
        /// checks, which run between resetting and setting
        /// MessageDisplayer.WaitWarningMessageEvent.
        /// </summary>
        public void DisplayConnectionMessages()
        {
            CMD.CMD_Interpreter interpreter = CMD.CMD_Interpreter.GetInstance();
            Collection<CMD.CMD_ConnectionSettings> connectList = interpreter.ConnectionList;

            if (this == ViewerUIUtilities.GetCurMainWindow())
            {
                for (int i = 0; i < connectList.Count; i++)
                {
                    CMD.CMD_ConnectionSettings settings = connectList[i];
                    if (settings.Exception != null)
                    {
                        DisplayBadMessages(connectList[i].Host, settings.Exception);
                    }
                    else
                    {
                        // Reset before the warnings and Set after them, so code waiting on this
                        // event is held back while these messages run.
                        MessageDisplayer.WaitWarningMessageEvent.Reset();
                        // More than 12 connected viewer clients on the group triggers the warning;
                        // exactly 12 does not.
                        if (m_commMngr.GetNumConnectedViewerClients(connectList[i].SSGID) > 12)
                        {
                            MessageDisplayer.ExceedClientMsg(this);
                        }

                        // The time check runs only when the group is still among the connected
                        // ones.
                        if (m_commMngr.GetConnectedSsgIds().Contains(connectList[i].SSGID))
                        {
                            // bool.Parse accepts only text equal to true or false, ignoring case
                            // and surrounding white space; any other setting text throws here.
                            bool timeSyncFlag = bool.Parse(
                                CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(
                                CMN.keyWords.CheckTimeSync));
                            if (timeSyncFlag)
                            {
                                DisplayTimeOutOfSynchMsg(connectList, i);
                            }
                        }
                        MessageDisplayer.WaitWarningMessageEvent.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Raises CloseWindows when it has subscribers; with none, nothing happens.
        /// </summary>
        public void CloseAllMainWindows()
        {
            if (CloseWindows != null) CloseWindows();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Shows the out-of-sync message for the group of connectList[i] when the time-tolerance
        /// setting parses as an integer and the group object reports it is not in sync. The parsed
        /// tolerance is not compared with anything here and only gates the check, so a setting that
        /// does not parse suppresses the message. i must be a valid index into connectList.
        /// </summary>
        private void DisplayTimeOutOfSynchMsg(
            Collection<CMD.CMD_ConnectionSettings> connectList, int i)
        {
            int timeDifference;
            string timeDifferenceSetting = CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(
                            CMN.keyWords.TimeTolerance);
            if (Int32.TryParse(timeDifferenceSetting, out timeDifference))
            {
                SSC.SSC_SSGObject ssgObject = m_commMngr.GetSSGObject(connectList[i].SSGID);
                if (!ssgObject.IsTimeInSync)
                {
                    MessageDisplayer.TimeOutOfSynchMsg(this);
                }
            }
        }

        /// <summary>
        /// Maps the connection exception's runtime type to a message. Types are tested in order, so
        /// if one type derives from another, the first matching branch wins. Every call passes the
        /// ConnectToStorageServerGroup instance, and only the concurrent-user message also carries
        /// the exception's text. Any other exception type falls back to the same message as a
        /// failed ping.
        /// </summary>
        public void DisplayBadMessages(string hostOrSSGName, ViewerComm.Exceptions.ConnectionException exception)
        {
            if (exception is ViewerComm.Exceptions.PingFailedException)
            {
                MessageDisplayer.CannotFindStorageServerMsg(hostOrSSGName,
                    ConnectToStorageServerGroup.GetInstance());
            }
            else if (exception is ViewerComm.Exceptions.SSGAlreadyConnectedException)
            {
                MessageDisplayer.SSGAlreadyConnectedMsg(hostOrSSGName,
                    ConnectToStorageServerGroup.GetInstance());
            }
            else if (exception is ViewerComm.Exceptions.VersionIncompatibleException)
            {
                MessageDisplayer.IncompatibleVersionMsg(hostOrSSGName,
                ConnectToStorageServerGroup.GetInstance(), (ViewerComm.Exceptions.VersionIncompatibleException)exception);
            }
            else if (exception is ViewerComm.Exceptions.ConfigUpdateFailedException)
            {
                MessageDisplayer.UnableToGetConfigurationMsg(hostOrSSGName,
                    ConnectToStorageServerGroup.GetInstance());
            }
            else if (exception is ViewerComm.Exceptions.IncorrectCredentialException)
            {
                MessageDisplayer.IncorrectUserOrPasswordMsg(hostOrSSGName,
                    ConnectToStorageServerGroup.GetInstance());
            }
            else if (exception is ViewerComm.Exceptions.InsufficientPermissionException)
            {
                MessageDisplayer.InsufficientPermissionMsg(hostOrSSGName,
                    ConnectToStorageServerGroup.GetInstance());
            }
            else if (exception is ViewerComm.Exceptions.ConcurrentUserException)
            {
                MessageDisplayer.ConcurrentUserMsg(hostOrSSGName, ((Exception)exception).Message,
                    ConnectToStorageServerGroup.GetInstance());
            }
            else
            {
                MessageDisplayer.CannotFindStorageServerMsg(hostOrSSGName, ConnectToStorageServerGroup.GetInstance());
            }
        }

        /// <summary>
        /// Shows the repeated-login-failure message for the host or group, passing the
        /// ConnectToStorageServerGroup instance like the other messages.
        /// </summary>
        public void DisplayMultipleLoginFailureMsg(string hostOrSSGName)
        {
            MessageDisplayer.MultipleLoginFailureMsg(hostOrSSGName,
                    ConnectToStorageServerGroup.GetInstance());
        }

        /// <summary>
        /// Undoes the callback wiring between this window, the settings provider, the configuration
        /// manager, the layout manager and the timeline. Passing null to the Set and Register
        /// methods clears each slot. m_timelineUI must be non-null, because its timeline manager
        /// supplies the callback removed from the layout manager.
        /// </summary>
        private void DisconnectAllHandlers()
        {
            Collection<CMN.keyWords> alertLostConnKeys = new Collection<CMN.keyWords>();
            alertLostConnKeys.Add(CMN.keyWords.Viewer_AlertLostConnection);
            // Unregisters SetAutoAdjustFramerate for the lost-connection alert key only, since the
            // key collection holds just that one entry.
            CMN.CMN_ViewerSettingsDataProvider.GetInstance().UnregisterClient(alertLostConnKeys,SetAutoAdjustFramerate);            
            
            m_configMngr.UnregisterClient(HandleConfigUpdatesCallback);
            
            m_lytUIMngr.SetRequestCameraEventsHandler(null);
            m_lytUIMngr.SetDeleteCameraEventsHandler(null);
            m_lytUIMngr.SetUpdateTimelineDisplayHandler(null);
            m_timelineUI.UnregisterPlayheadPosition(m_lytUIMngr.PlayheadPositionCallback);

            m_timelineUI.RegisterSetLayoutTimelineInfo(null);
            m_lytUIMngr.UnregisterForVWSelectedState(m_timelineUI.GetTimelineMngr().OnUpdateVWSelectionState);
            m_lytUIMngr.RegisterVWDateTime(null);
            m_lytUIMngr.RegisterForSelectedVWCount(null);
            m_timelineUI.RegisterPlaybackControlsClickEvent(null);
        }

        /// <summary>
        /// Clears the layout history for the disconnected group, then brings up the connect dialog.
        /// HasInstance is read before GetInstance so the code knows whether the dialog existed
        /// before this call. A dialog that already existed has its child dialogs closed and is
        /// reinitialized. A new one is given its owner and shown modally, unless the application is
        /// still connecting from command-line arguments.
        /// </summary>
        public void PerformPostDisconnectionActivities(string ssgID)
        {
            m_lytUIMngr.ClearLayoutHistory(ssgID);

            bool isInstanceAvailable = ConnectToStorageServerGroup.HasInstance();
            ConnectToStorageServerGroup instance = ConnectToStorageServerGroup.GetInstance(); 
            if (!isInstanceAvailable)
            {
                if (!((App)System.Windows.Application.Current).CommandLineArgumentsConnectionOngoing)
                {
                    MainWindowUtilities.SetOwner(instance);
                    // ShowDialog blocks until the dialog closes, so on this path the flag below is
                    // cleared only afterwards.
                    instance.ShowDialog();
                }
            }
            else
            {
                ViewerUIUtilities.CloseAllChildDialogs(instance);
                instance.ReInitialize();
            }
            // Cleared on every path, including when the dialog is not shown.
            ViewerUIUtilities.IsSsgCommRelatedDlgOpen = false;
        }

        /// <summary>
        /// Refreshes the title, then walks the owned windows and closes those that should not stay
        /// open after a disconnection. Each owned window has its own child dialogs closed first,
        /// even when the window itself is kept.
        /// </summary>
        public void CloseDialogsOnSSGDisconnection()
        {
            Type instanceType = null;

            WindowCollection dialogs = OwnedWindows;
            
            SetMainWindowTitle();

            for (int i = 0; i < dialogs.Count; i++)
            {
                instanceType = dialogs[i].GetType();
                ViewerUIUtilities.CloseAllChildDialogs(dialogs[i]);

                bool closeDialog = true;

                // This is an exact type match, so subclasses of CustomMsgBox skip this branch and
                // are judged only by IsDialogForClosing.
                if (instanceType.Equals(typeof(CustomMsgBox)))
                {
                    CustomMsgBox dlg = dialogs[i] as CustomMsgBox;

                    // A message box closes only if it is flagged IsCustomMsgBoxForClosing;
                    // otherwise closeDialog becomes false and the box stays open.
                    if (dlg != null)
                        closeDialog = dlg.IsCustomMsgBoxForClosing;
                }

                // Both checks must agree. CustomMsgBox is not in IsDialogForClosing's keep list,
                // so for a message box the flag alone decides.
                if (closeDialog && IsDialogForClosing(instanceType))
                {
                    dialogs[i].Close();
                }
            }
        }

        /// <summary>
        /// Returns whether a window of this exact type should close on disconnection. The connect
        /// dialog, the folder browser and the group-related tool dialogs are kept. The disconnect
        /// dialog is kept only while more than one group is connected, and every other type closes.
        /// Comparison uses type equality, so derived types do not match.
        /// </summary>
        private bool IsDialogForClosing(Type dialogType)
        {
            bool retValue = true;

            bool isSsgCommmRelatedDialog =
                        dialogType.Equals(typeof(CameraControl)) ||
                        dialogType.Equals(typeof(CameraSelector)) ||
                        dialogType.Equals(typeof(LiveEventsList)) ||
                        dialogType.Equals(typeof(EventSearch)) ||
                        dialogType.Equals(typeof(Panorama)) ||
                        dialogType.Equals(typeof(Audio)) ||
                        dialogType.Equals(typeof(ViewerPTZ)) ||
                        dialogType.Equals(typeof(AdvancedCameraControl));

            if (dialogType.Equals(typeof(ConnectToStorageServerGroup))
            || dialogType.Equals(typeof(System.Windows.Forms.FolderBrowserDialog))
            || isSsgCommmRelatedDialog)
            {
                retValue = false;
            }
            else if (dialogType.Equals(typeof(DisconnectStorageServerGroup)))
            {
                // Example: with two groups connected the disconnect dialog stays open; with one it
                // closes.
                if (m_commMngr.GetConnectedSSGCount() > 1)
                {
                    retValue = false;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Closes the timeline first and only then sets the flag that HasShutdownFinished reports,
        /// so a true value means Close has returned.
        /// </summary>
        private void ShutdownThreadProc()
        {
            m_timelineUI.Close();
            m_hasShutdownFinished = true;
        }

        #endregion Private Methods

        #region Properties

        public bool HasShutdownFinished
        {
            get { return this.m_hasShutdownFinished; }
        }

        /// <summary>
        /// Reads m_closecanceled, the same field SaveChangesIfCurLytModified checks after running
        /// the save handler.
        /// </summary>
        public bool IsCloseCanceled
        {
            get { return this.m_closecanceled; }
        }

        public KeyEventHandler KeyDownHandler
        {
            get { return this.m_keyDownHandler; }
        }

        public KeyEventHandler KeyUpHandler
        {
            get { return this.m_keyUpHandler; }
        }

        /// <summary>
        /// This and the following properties store to and read from their fields directly, with no
        /// validation or change notification.
        /// </summary>
        public System.Windows.Controls.MenuItem LayoutItem
        {
            get { return this.m_item; }
            set { this.m_item = value; }
        }

        public string LayoutName
        {
            get { return this.m_lytName; }
            set { this.m_lytName = value; }
        }

        public LYT.LYT_LogicalPath LayoutPath
        {
            get { return this.m_strCurLogicalPath; }
            set { this.m_strCurLogicalPath = value; }
        }

        public LayoutUIMngr LytUIMngr
        {
            get { return this.m_lytUIMngr; }
            set { this.m_lytUIMngr = value; }
        }

        public CMN.Position Pos
        {
            get { return this.m_pos; }
            set { this.m_pos = value; }
        }

        public string SelId
        {
            get { return this.m_selId; }
            set { this.m_selId = value; }
        }

        public string SelSsgId
        {
            get { return this.m_selSsgId; }
            set { this.m_selSsgId = value; }
        }

        public bool StatusBarShowHide
        {
            get { return this.m_statusBar; }
            set { this.m_statusBar = value; }
        }

        public bool TimelineBar
        {
            get { return this.m_timelineBar; }
            set { this.m_timelineBar = value; }
        }

        public double TimelineHeight
        {
            get { return this.m_timelineHeight; }
            set { this.m_timelineHeight = value; }
        }

        /// <summary>
        /// Read-only, because the timeline UI field has no public setter.
        /// </summary>
        public TimelineUI TimelineUI
        {
            get { return this.m_timelineUI; }
        }

        public bool TitleBar
        {
            get { return this.m_titleBar; }
            set { this.m_titleBar = value; }
        }

        public bool ToolBarShowHide
        {
            get { return this.m_toolBar; }
            set { this.m_toolBar = value; }
        }

        /// <summary>
        /// Read-only identifier of this window, taken from m_id.
        /// </summary>
        public string MainWindowId
        {
            get
            {
                return this.m_id;
            }
        }

        #endregion
        # region Private events

        /// <summary>
        /// The private events below all use the same lock-free add and remove pattern. Each reads
        /// the backing field, builds the combined or reduced delegate, and swaps it in with
        /// CompareExchange only if the field still holds the value read. If another thread changed
        /// the field in between, the loop retries with the newer value, so no concurrent
        /// subscription is lost.
        /// </summary>
        private event RoutedEventHandler CloseTabDelegate
        {
            add
            {
                RoutedEventHandler closeTabDelegate = this.m_routedEventHandler1;
                RoutedEventHandler comparand;
                do
                {
                    comparand = closeTabDelegate;
                    RoutedEventHandler value2 = (RoutedEventHandler)Delegate.Combine(comparand, value);
                    // CompareExchange returns the value the field held before the call; equality
                    // with comparand means the swap took effect and the loop ends.
                    closeTabDelegate = Interlocked.CompareExchange<RoutedEventHandler>(ref this.m_routedEventHandler1, value2, comparand);
                }
                while (closeTabDelegate != comparand);
            }
            remove
            {
                RoutedEventHandler closeTabDelegate = this.m_routedEventHandler1;
                RoutedEventHandler comparand;
                do
                {
                    comparand = closeTabDelegate;
                    // Delegate.Remove drops the last matching occurrence. Removing a handler that
                    // is not present leaves the list unchanged, and removing the only handler
                    // yields null.
                    RoutedEventHandler value2 = (RoutedEventHandler)Delegate.Remove(comparand, value);
                    closeTabDelegate = Interlocked.CompareExchange<RoutedEventHandler>(ref this.m_routedEventHandler1, value2, comparand);
                }
                while (closeTabDelegate != comparand);
            }
        }

        /// <summary>
        /// Shares m_openNewMainWindowHandler with SetCreateNewWindowHandler, which overwrites
        /// whatever handlers this event has added.
        /// </summary>
        private event RoutedEventHandler CreateNewWindowHandler
        {
            add
            {
                RoutedEventHandler createNewWindowHandler = this.m_openNewMainWindowHandler;
                RoutedEventHandler comparand;
                do
                {
                    comparand = createNewWindowHandler;
                    RoutedEventHandler value2 = (RoutedEventHandler)Delegate.Combine(comparand, value);
                    createNewWindowHandler = Interlocked.CompareExchange<RoutedEventHandler>(ref this.m_openNewMainWindowHandler, value2, comparand);
                }
                while (createNewWindowHandler != comparand);
            }
            remove
            {
                RoutedEventHandler createNewWindowHandler = this.m_openNewMainWindowHandler;
                RoutedEventHandler comparand;
                do
                {
                    comparand = createNewWindowHandler;
                    RoutedEventHandler value2 = (RoutedEventHandler)Delegate.Remove(comparand, value);
                    createNewWindowHandler = Interlocked.CompareExchange<RoutedEventHandler>(ref this.m_openNewMainWindowHandler, value2, comparand);
                }
                while (createNewWindowHandler != comparand);
            }
        }

        /// <summary>
        /// Uses the same compare-exchange pattern over m_routedEventHandler3.
        /// </summary>
        private event RoutedEventHandler LayoutMenuItemHandler
        {
            add
            {
                RoutedEventHandler layoutMenuItemHandler = this.m_routedEventHandler3;
                RoutedEventHandler comparand;
                do
                {
                    comparand = layoutMenuItemHandler;
                    RoutedEventHandler value2 = (RoutedEventHandler)Delegate.Combine(comparand, value);
                    layoutMenuItemHandler = Interlocked.CompareExchange<RoutedEventHandler>(ref this.m_routedEventHandler3, value2, comparand);
                }
                while (layoutMenuItemHandler != comparand);
            }
            remove
            {
                RoutedEventHandler layoutMenuItemHandler = this.m_routedEventHandler3;
                RoutedEventHandler comparand;
                do
                {
                    comparand = layoutMenuItemHandler;
                    RoutedEventHandler value2 = (RoutedEventHandler)Delegate.Remove(comparand, value);
                    layoutMenuItemHandler = Interlocked.CompareExchange<RoutedEventHandler>(ref this.m_routedEventHandler3, value2, comparand);
                }
                while (layoutMenuItemHandler != comparand);
            }
        }

        /// <summary>
        /// Uses the same compare-exchange pattern over m_routedEventHandler4.
        /// </summary>
        private event RoutedEventHandler LayoutSeqMenuItemHandler
        {
            add
            {
                RoutedEventHandler layoutSeqMenuItemHandler = this.m_routedEventHandler4;
                RoutedEventHandler comparand;
                do
                {
                    comparand = layoutSeqMenuItemHandler;
                    RoutedEventHandler value2 = (RoutedEventHandler)Delegate.Combine(comparand, value);
                    layoutSeqMenuItemHandler = Interlocked.CompareExchange<RoutedEventHandler>(ref this.m_routedEventHandler4, value2, comparand);
                }
                while (layoutSeqMenuItemHandler != comparand);
            }
            remove
            {
                RoutedEventHandler layoutSeqMenuItemHandler = this.m_routedEventHandler4;
                RoutedEventHandler comparand;
                do
                {
                    comparand = layoutSeqMenuItemHandler;
                    RoutedEventHandler value2 = (RoutedEventHandler)Delegate.Remove(comparand, value);
                    layoutSeqMenuItemHandler = Interlocked.CompareExchange<RoutedEventHandler>(ref this.m_routedEventHandler4, value2, comparand);
                }
                while (layoutSeqMenuItemHandler != comparand);
            }
        }

        /// <summary>
        /// Backed by m_eventHandler1, which SetMainWindowActivatedHandler overwrites.
        /// </summary>
        private event EventHandler MainWindowActivatedHandler
        {
            add
            {
                EventHandler mainWindowActivatedHandler = this.m_eventHandler1;
                EventHandler comparand;
                do
                {
                    comparand = mainWindowActivatedHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(comparand, value);
                    mainWindowActivatedHandler = Interlocked.CompareExchange<EventHandler>(ref this.m_eventHandler1, value2, comparand);
                }
                while (mainWindowActivatedHandler != comparand);
            }
            remove
            {
                EventHandler mainWindowActivatedHandler = this.m_eventHandler1;
                EventHandler comparand;
                do
                {
                    comparand = mainWindowActivatedHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(comparand, value);
                    mainWindowActivatedHandler = Interlocked.CompareExchange<EventHandler>(ref this.m_eventHandler1, value2, comparand);
                }
                while (mainWindowActivatedHandler != comparand);
            }
        }

        /// <summary>
        /// Backed by m_eventHandler2, which SetMainWindowStateChangedHandler replaces wholesale.
        /// </summary>
        private event EventHandler MainWindowStateChangedHandler
        {
            add
            {
                EventHandler mainWindowStatehandledHandler = this.m_eventHandler2;
                EventHandler comparand;
                do
                {
                    comparand = mainWindowStatehandledHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(comparand, value);
                    mainWindowStatehandledHandler = Interlocked.CompareExchange<EventHandler>(ref this.m_eventHandler2, value2, comparand);
                }
                while (mainWindowStatehandledHandler != comparand);
            }
            remove
            {
                EventHandler mainWindowStatehandledHandler = this.m_eventHandler2;
                EventHandler comparand;
                do
                {
                    comparand = mainWindowStatehandledHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(comparand, value);
                    mainWindowStatehandledHandler = Interlocked.CompareExchange<EventHandler>(ref this.m_eventHandler2, value2, comparand);
                }
                while (mainWindowStatehandledHandler != comparand);
            }
        }

        /// <summary>
        /// Backed by m_eventHandler3, which SetMainWindowClosedHandler replaces wholesale.
        /// </summary>
        private event EventHandler MainWindowClosedHandler
        {
            add
            {
                EventHandler _mwindowhandler = this.m_eventHandler3;
                EventHandler comparand;
                do
                {
                    comparand = _mwindowhandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(comparand, value);
                    _mwindowhandler = Interlocked.CompareExchange<EventHandler>(ref this.m_eventHandler3, value2, comparand);
                }
                while (_mwindowhandler != comparand);
            }
            remove
            {
                EventHandler _mwindowhandler = this.m_eventHandler3;
                EventHandler comparand;
                do
                {
                    comparand = _mwindowhandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(comparand, value);
                    _mwindowhandler = Interlocked.CompareExchange<EventHandler>(ref this.m_eventHandler3, value2, comparand);
                }
                while (_mwindowhandler != comparand);
            }
        }

        #endregion Events

        #region New Implementations
        
        /// <summary>
        /// Closes tabs until none remain. If the first child of the layout grid is a ScrollViewer
        /// the window is in single-layout view; that case stops any sequence, prompts to save and
        /// replaces the view with an untitled layout instead of closing tabs. Returns false if the
        /// user cancels the save prompt; otherwise true.
        /// </summary>
        public bool CloseAllTabs()
        {
            // Each pass either closes one tab or leaves the method, so the loop relies on CloseTab
            // lowering the active layout count.
            while (m_lytUIMngr.GetActiveLytListCount() != 0)
            {
                // Requires controlGridLayout to have at least one child.
                if (this.controlGridLayout.Children[0] is ScrollViewer)
                {
                    m_lytUIMngr.StopCurrentLytSeq();
                    // A false result means the user cancelled the save prompt, so the view is left
                    // as it is.
                    if (!DisplaySavePrompt())
                    {
                        return false;
                    }
                    // The replacement layout takes its name from the stringConstantUntitled
                    // resource, and the back button is then disabled.
                    m_lytUIMngr.CreateSingleLayout(controlGridLayout, false, Application.Current.FindResource("stringConstantUntitled").ToString());
                    controlButtonBackTo.IsEnabled = false;
                    return true;
                }
                m_lytUIMngr.CloseTab();
            }
            return true;
        }

        /// <summary>
        /// Handles a tab being closed on the sender TabControl and ignores senders of other types.
        /// Fewer than 5 items re-enables the New Tab menu item. When exactly 1 item is counted, the
        /// window switches to single-layout view and then removes the tab control.
        /// </summary>
        private void CloseTab(object sender, RoutedEventArgs e)
        {
            TabControl tabControl = sender as TabControl;
            if (tabControl != null)
            {
                if (tabControl.Items.Count < 5)
                {
                    this.controlMenuItemNewTab.IsEnabled = true;
                }

                if (tabControl.Items.Count == 1)
                {
                    m_lytUIMngr.SetSingleLayoutView(controlGridLayout);
                    m_lytUIMngr.RemoveTabControl(controlGridLayout);
                }
            }
        }

        /// <summary>
        /// Returns false only when the user cancels saving. Layouts without ids are removed first,
        /// even when the prompt is disabled. In that case it returns true at once and skips both
        /// the save and the pause.
        /// </summary>
        private bool DisplaySavePrompt()
        {
            m_lytUIMngr.RemoveLayoutsWithoutIds();
            if (MainWindowUtilities.CheckIfSavePromptDisabled() == true)
            {
                return true;
            }

            if (!SaveChangesIfCurLytModified())
            {
                return false;
            }

            // Only item type 2 pauses the current layout sequence after a successful prompt.
            if (m_lytUIMngr.GetCurItemType() == 2)
            {
                m_lytUIMngr.PauseCurrentLytSeq();
            }

            return true;
        }

        /// <summary>
        /// Searches the current main window's current view, which need not be this window, for the
        /// first selected video window whose group and camera ids both match. The match uses
        /// case-sensitive string equality. Returns null when either id is null or empty, or when
        /// nothing matches.
        /// </summary>
        private VideoWindowFrameworkElement GetVideoWindowUI(string ssgId, string camId)
        {
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId))
            {
                MainWindow window = ViewerUIUtilities.GetCurMainWindow();
                LayoutUIMngr uiMgr = window.LytUIMngr;
                Grid srcCurGridLayout = uiMgr.SrcCurView.Content as Grid;

                for (int i = 0; i < srcCurGridLayout.Children.Count; i++)
                {
                    // Children that are not video windows become null through the as cast and are
                    // skipped.
                    VideoWindowFrameworkElement uiElement = uiMgr.SrcCurView.controlGridTabLayout.Children[i] as VideoWindowFrameworkElement;
                    if (uiElement != null && uiElement.SsgId.Equals(ssgId)
                        && uiElement.CamId.Equals(camId) && uiElement.IsSelected)
                    {
                        return uiElement;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false when the user cancels or the save is cancelled, and true otherwise. The
        /// prompt appears only when the current layout is modified and the viewer is not connected
        /// with SSLite; otherwise nothing is asked and the result is true.
        /// </summary>
        private bool SaveChangesIfCurLytModified()
        {
            if ((m_lytUIMngr.IsCurrentLytModified()) && 
                (!SSC.SSC_Utilities.IsConnectedWithSSLite()))
            {
                MessageBoxResult response = NVR30MessageBox.ShowResourceString((Window)this, "MsgSaveChangesToLayout", MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
                // None counts as Cancel, so closing the box without choosing also stops the
                // caller.
                if (response == MessageBoxResult.Cancel || response == MessageBoxResult.None)
                {
                    return false;
                }

                else if (response == MessageBoxResult.Yes)
                {
                    // Runs the save menu handler with null arguments and then reads
                    // m_closecanceled, so a cancelled save also returns false. Answering No falls
                    // through and returns true without saving.
                    OnMenuFileSaveLayoutClick(null, null);   

                    if (m_closecanceled)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Index -1 hides the indicator. Any other index places it at that tab's left edge, on the
        /// assumption that every tab is as wide as CurrentTabItem. Example: tabs 120 wide and index
        /// 2 give 120 * 2 - 5 = 235, which puts the indicator 5 units left of the third tab's edge.
        /// The top margin is kept, and right and bottom are set to 0.
        /// </summary>
        public void ShowTabIndicator(int index)
        {
            if (index == -1)
            {
                controlImageTabIndicator.Visibility = Visibility.Collapsed;
            }
            else
            {
                double indicatorLeft = (m_lytUIMngr.CurrentTabItem.ActualWidth * index) - 5;
                controlImageTabIndicator.Margin = new
                    Thickness(indicatorLeft, controlImageTabIndicator.Margin.Top, 0, 0);
                controlImageTabIndicator.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Shows or hides the title bar of each video window in the viewer's tab grid; other
        /// children are skipped.
        /// </summary>
        private void ShowHideTitleBar(LayoutScrollViewer lytScrVwr, bool isShow)
        {
            for (int i = 0; i < lytScrVwr.controlGridTabLayout.Children.Count; i++)
            {
                VideoWindowFrameworkElement vw =
                lytScrVwr.controlGridTabLayout.Children[i]
                 as VideoWindowFrameworkElement;

                if (vw != null)
                {
                    if (isShow)
                        vw.ShowTitlebar();
                    else
                        vw.HideTitlebar();
                }
            }
        }

        /// <summary>
        /// With a tab control, each tab must be a LayoutTabItem whose content is a Grid. The first
        /// child of that Grid is checked as a LayoutScrollViewer, and tabs whose first child is
        /// something else are skipped. Without tabs, only the current single view is updated.
        /// </summary>
        public void ShowHideVideoWindowTitlebars(bool isShow)
        {
            if (m_lytUIMngr.TabControl != null)
            {
                for (int i = 0; i < m_lytUIMngr.TabControl.Items.Count; i++)
                {
                    LayoutScrollViewer lytSc = ((((LayoutTabItem)
                    m_lytUIMngr.TabControl.Items[i]).Content
                    as Grid).Children[0] as LayoutScrollViewer);

                    if (lytSc != null)
                    {
                        ShowHideTitleBar(lytSc, isShow);
                    }
                }
            }
            else
            {
                ShowHideTitleBar(m_lytUIMngr.SrcCurView, isShow);
            }
        }

        /// <summary>
        /// This and the following drag, drop and mouse handlers forward to SrcCurView as read at
        /// event time, so they follow whichever view is current.
        /// </summary>
        private void OnGridDragOver(object sender, DragEventArgs e)
        {
            m_lytUIMngr.SrcCurView.GridDragOverEventInLytScrollViewer(
                sender, e);
        }

        private void OnGridDragEnter(object sender, DragEventArgs e)
        {
            m_lytUIMngr.SrcCurView.GridDragEnterEventInLytScrollViewer(
                sender, e);
        }

        private void OnGridDragLeave(object sender, DragEventArgs e)
        {
            m_lytUIMngr.SrcCurView.GridDragLeaveEventInLytScrollViewer(
                sender, e);
        }

        private void OnMouseLeftButtonDown(object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            m_lytUIMngr.SrcCurView.MouseLeftButtonDownEventInLytScrollViewer(
                sender, e);
        }

        private void OnGridDrop(object sender, DragEventArgs e)
        {
            m_lytUIMngr.SrcCurView.GridDropEventInLytScrollViewer(sender, e);
        }

        /// <summary>
        /// sender must be a MenuItem; its items are handed to the shared menu-loading helper.
        /// </summary>
        private void OnLayoutGridsLoaded(object sender, RoutedEventArgs e)
        {
            ViewerUIUtilities.LayoutGridsMenuLoaded(((MenuItem)sender).Items);            
        }        

        /// <summary>
        /// Acknowledges the pending event in both the live events list and event search, then
        /// clears it so a repeated click does nothing until a new event is stored.
        /// </summary>
        private void OnMenuEditAcknowledgeEventClick(object sender, RoutedEventArgs e)
        {
            if (m_eventItemToBeAcknowledged != null)
            {
                LiveEventsList.GetInstance().EventsGridInstance.AcknowledgeLiveEvent(m_eventItemToBeAcknowledged);
                EventSearch.GetInstance().AcknowledgeSearchEvent(m_eventItemToBeAcknowledged);
                m_eventItemToBeAcknowledged = null;
            }                                   
        }

        /// <summary>
        /// Copies the selected video windows of a static layout to the clipboard under the
        /// ViewerVideoWindow format, which paste reads back. Nothing happens for other layout types
        /// or when no video window is selected.
        /// </summary>
        private void OnMenuEditCopyClick(object sender, RoutedEventArgs e)
        {
            LYT.LYT_Layout curLayout = m_lytUIMngr.GetCurrentLayout();
            if (curLayout is LYT.LYT_StaticLayout && 
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() != 0)
            {
                Collection<LYT.LYT_VideoWindow> clipboardVWs = m_lytUIMngr.GetSelectedVWObjects();
                IDataObject data = new DataObject();
                data.SetData("ViewerVideoWindow", clipboardVWs);
                try
                {
                    // Passing false means the data is not kept on the clipboard after the
                    // application exits. The call retries up to 10 times with 100 ms between
                    // attempts, and a COMException is logged rather than rethrown.
                    System.Windows.Forms.Clipboard.SetDataObject(data, false, 10, 100);
                }
                catch(System.Runtime.InteropServices.COMException comException)
                {
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, comException.Message);
                }
            }
        }

        /// <summary>
        /// Works like copy and then deletes the selected windows. The delete comes after
        /// SetDataObject in the try block, so a clipboard failure leaves the windows in place.
        /// </summary>
        private void OnMenuEditCutClick(object sender, RoutedEventArgs e)
        {
            LYT.LYT_Layout curLayout = m_lytUIMngr.GetCurrentLayout();
            if (curLayout is LYT.LYT_StaticLayout && 
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() != 0)
            {
                Collection<LYT.LYT_VideoWindow> clipboardVWs = m_lytUIMngr.GetSelectedVWObjects();
                IDataObject data = new DataObject();
                data.SetData("ViewerVideoWindow", clipboardVWs);
                try
                {
                    System.Windows.Forms.Clipboard.SetDataObject(data, false, 10, 100);
                    // The layout status is updated only when the delete reports a change.
                    if (m_lytUIMngr.DeleteSelVWInCurrentLayout() == true)
                    { 
                        // Change the layout status and other attributes if it has been changed
                        m_lytUIMngr.SetCurrentLytStatus(true, CMN.LayoutStatus.None);  
                    }
                }
                catch (System.Runtime.InteropServices.COMException comException)
                {
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, comException.Message);
                }
            }
        }

        /// <summary>
        /// Applies only to static layouts. Rubberbands for all video windows and callouts are
        /// cleared before deleting, the clipboard is not touched, and the status changes only if
        /// the delete reports a change.
        /// </summary>
        private void OnMenuEditDeleteClick(object sender, RoutedEventArgs e)
        {
            LYT.LYT_Layout curLayout = m_lytUIMngr.GetCurrentLayout();
            if (curLayout is LYT.LYT_StaticLayout)
            {
                ViewerUIUtilities.DeleteRubberbandForAllVWs();
                this.LytUIMngr.DeleteCalloutRubberbandForAllVWs();
                if (m_lytUIMngr.DeleteSelVWInCurrentLayout() == true)
                {
                    // Change the layout status and other attributes if it has been changed
                    m_lytUIMngr.SetCurrentLytStatus(true, CMN.LayoutStatus.None); 
                }
            }
        }

        /// <summary>
        /// Sort and filter are reset only while the window is not visible, so an open search keeps
        /// its state; the view is refreshed after launching.
        /// </summary>
        private void OnMenuEditEventSearchClick(object sender, RoutedEventArgs e)
        {
            EventSearch eventSearchWindow = EventSearch.GetInstance();

            if (eventSearchWindow.Visibility != Visibility.Visible)
            {
                eventSearchWindow.ResetSortAndFilter();
            }
            MainWindowUtilities.LaunchDialog(eventSearchWindow, MainWindowUtilities.ShowDialogType.ShowActivate);
            eventSearchWindow.RefreshView();
        }

        private void OnGridSelectionClick(object sender, RoutedEventArgs e)
        {
            m_lytUIMngr.SrcCurView.GridSelectionClickHandler(sender, e);
        }

        /// <summary>
        /// Pastes clipboard video windows into a static layout, keeping only cameras that the
        /// configuration manager lists in their group, and stops at 32 windows. The first
        /// successful paste deselects everything once, so after the loop the pasted windows form
        /// the selection.
        /// </summary>
        private void OnMenuEditPasteClick(object sender, RoutedEventArgs e)
        {
            LYT.LYT_Layout curLayout = m_lytUIMngr.GetCurrentLayout();
            if (curLayout is LYT.LYT_StaticLayout)
            {
                Collection<LYT.LYT_VideoWindow> clipboardVWs = new Collection<LYT.LYT_VideoWindow>();
                // Read through the WPF clipboard. Without the ViewerVideoWindow format the list
                // stays empty and nothing is pasted.
                IDataObject data = System.Windows.Clipboard.GetDataObject();
                if (data.GetDataPresent("ViewerVideoWindow"))
                {
                    // A payload of another type becomes null here and is skipped below.
                    clipboardVWs = data.GetData("ViewerVideoWindow")
                    as Collection<LYT.LYT_VideoWindow>;
                }

                if (clipboardVWs != null)
                {
                    bool deselectVW = false; bool breakLoop = false;
                    for (int i = 0; i < clipboardVWs.Count; i++)
                    {
                        LYT.LYT_VideoWindow vw = clipboardVWs[i];
                        if (VCM.VCM_ConfigMngr.GetInstance().IsCamInSsg(vw.SsgID, vw.CameraID))
                        {
                            // The cap is checked before each paste. Example: with 30 windows and
                            // three to paste, two are pasted, bringing the count to 31 and then
                            // 32, and the third sets breakLoop.
                            if (m_lytUIMngr.GetVWCount() >= 32)
                            {
                                breakLoop = true;
                                break;
                            }

                            // A clone of the clipboard entry is pasted; null means the paste did
                            // not produce a window, and it is not selected.
                            VideoWindowFrameworkElement pasteVw = m_lytUIMngr.PasteVideoWindow(vw.Clone());
                            if (pasteVw != null)
                            {
                                // Captured before the new window is selected, then passed to
                                // StopAudioOfNotSelectedVideoWindows.
                                Collection<VideoWindowFrameworkElement> selVws = 
                                    m_lytUIMngr.GetSelectedVideoWindows();
                                if (!deselectVW)
                                {
                                    ViewerUIUtilities.GetCurMainWindow().LytUIMngr.DeselectAllVW(
                                        ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SrcCurView);
                                    deselectVW = true;
                                }
                                pasteVw.SelectVideoWindow();
                                m_lytUIMngr.StopAudioOfNotSelectedVideoWindows(selVws);
                            }
                        }
                    }

                    // Reaching 32 always logs a warning, but the user message appears only when
                    // the loop stopped at the cap. Example: 30 windows plus two pasted ends at 32
                    // with breakLoop false, so only the already-32 line is logged.
                    if (m_lytUIMngr.GetVWCount() >= 32)
                    {
                        string logMessage;
                        if (breakLoop)
                        {
                            MessageDisplayer.ExceededMaximumVideoWindows(this);
                            logMessage = string.Format(CultureInfo.InvariantCulture,
                                "Cannot display any more video windows because there are already {0} displayed.",                                
                                32);
                        }
                        else
                        {
                            logMessage = string.Format(CultureInfo.InvariantCulture,
                                "There are already {0} video windows.", 32);
                        }
                        VLM.VLM_LogMngr.GetInstance().LogEx(
                            VLM.VLM_LogLevel.WARNING, __MODULE_NAME__,
                            logMessage);
                    }
                }
            }
        }
        #endregion
    }
}
