/*
 * Handles the main window's own events: closing and closed, a once-a-second status timer, keyboard
 * shortcuts, size and state changes, and load. It also connects this window to the layout manager,
 * the timeline and the shared managers. RegisterCallbackFunctions creates the key handlers, sets
 * up the timer and links the timeline and m_lytUIMngr to each other in both directions.
 * OnWindowLoaded restores the menu check states and sets m_viewerStarted, which OnMWStateChanged
 * uses up once. OnClosing may cancel the close after save prompts; if the close goes ahead, it
 * records the open layouts, removes them, and OnWindowClosed then releases handlers and starts a
 * shutdown thread. Most per-window shortcuts act on the video window identified by m_selSsgId and
 * m_selId.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CMN = ViewerComm.CMN;
using System.ServiceModel;
using ViewerComm.CMN;


namespace Viewer
{
    /// <summary>
    /// Viewer Main Window
    /// </summary> 
    /// 
    public sealed partial class MainWindow : System.Windows.Window, IDisposable
    {
        #region callbacks
        /// <summary>
        /// OnClosing window event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The max-cameras callback is detached for the whole closing sequence. Every branch
            // that cancels the close re-registers it, so a cancelled close leaves the subscription
            // as it was before.
            m_configMngr.UnregisterForMaxCamerasReached(TotalCamerasReachedMaximum);

            // When the first child is a ScrollViewer, the window is handled as one layout without
            // tabs. Otherwise every item in m_lytUIMngr.TabControl is prompted for in turn.
            if (controlGridLayout.Children[0] is ScrollViewer)
            {
                // The close is cancelled only when DisplaySavePrompt returns false and
                // GetConnectedSSGCount is above zero. With no connections counted, a false prompt
                // result still lets the window close.
                if (!DisplaySavePrompt()
                    && SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSSGCount() > 0)
                {
                    // Cancelling undoes everything done so far in this method. It sets
                    // m_closecanceled, restores the max-cameras registration and sets the layout
                    // manager's closing flag back to false.
                    e.Cancel = true;
                    m_closecanceled = true;
                    m_configMngr.RegisterForMaxCamerasReached(new VCM.MaxCamerasForClientReachedCallback(TotalCamerasReachedMaximum));
                    m_lytUIMngr.SetIsMainWindowClosing(false);
                    return;
                }
                else
                {
                    m_closecanceled = false;
                }
            }
            else
            {
                // Each tab is selected before its prompt, so the prompt applies to that tab's
                // layout. The first tab whose prompt returns false while SSGs are connected stops
                // the loop and stays selected. For example, with three tabs and a false result on
                // tab 1, tab 0 is passed and the close is cancelled with tab 1 showing.
                for (int i = 0; i < m_lytUIMngr.TabControl.Items.Count; i++)
                {
                    m_lytUIMngr.SetSelectedTab(i);
                    if (!DisplaySavePrompt()
                        && SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSSGCount() > 0)
                    {
                        e.Cancel = true;
                        m_closecanceled = true;
                        m_configMngr.RegisterForMaxCamerasReached(new VCM.MaxCamerasForClientReachedCallback(TotalCamerasReachedMaximum));
                        m_lytUIMngr.SetIsMainWindowClosing(false);
                        return;
                    }
                    else
                    {
                        m_closecanceled = false;
                    }
                }
            }

            // The joystick timers are stopped only when GetAllMainWindows reports exactly one
            // window.
            if (ViewerUIUtilities.GetAllMainWindows().Count == 1)
            {
                m_joystickMngr.StopTimers();
            }
            // GetClosingTypeOfMW(true) runs under the same single-window condition and only if a
            // closing type is registered.
            if (ViewerUIUtilities.IsClosingTypeRegistered() && ViewerUIUtilities.GetAllMainWindows().Count == 1)
            {
                ViewerUIUtilities.GetClosingTypeOfMW(true);
            }

            // Each active layout's root name of its logical path, its opaque data id and its name
            // are copied into ListTabs. This must happen before the removal loop below, which
            // empties the active layout list.
            for (int i = 0; i < m_lytUIMngr.GetActiveLytListCount(); i++)
            {
                UI.UI_LayoutInfo lytInfo = new UI.UI_LayoutInfo();
                lytInfo.SsgId = LytUIMngr.ActiveLytList[i].LogicalPath.GetRootName();
                lytInfo.OpqId = LytUIMngr.ActiveLytList[i].OpqDataId;
                lytInfo.Name = LytUIMngr.ActiveLytList[i].Name;

                m_lytUIMngr.ListTabs.Add(lytInfo);
            }
            // The closing flag is set to true only once no prompt has cancelled the close; the
            // cancel branches above set it to false.
            m_lytUIMngr.SetIsMainWindowClosing(true);

            // The loop ends when the active layout count reaches 0. In tab mode each pass closes
            // the selected tab and relies on CloseTab to lower the count. In single-layout mode
            // one pass removes all video windows and the current layout, then breaks whatever
            // count remains.
            while (m_lytUIMngr.GetActiveLytListCount() != 0)
            {
                //Removing all the VideoWindows from Active Layout
                if (controlGridLayout.Children[0] is ScrollViewer)
                {
                    GetOwnedMW(this);
                    m_lytUIMngr.RemoveAllVW(m_lytUIMngr.SrcCurView, true);
                    m_lytUIMngr.RemoveCurrentLayout();
                    break;
                }
                else
                    m_lytUIMngr.CloseTab(m_lytUIMngr.TabControl.SelectedItem as TabItem);
            }

            // The video info tied to this MainWindowId is removed last, after all layouts are
            // gone.
            VVM.VVM_VideoMngr.GetInstance().RemoveVideoInfoInCamInfo(MainWindowId);
        }

        #region timer for CPU usage and frame rate display
        /// <summary>
        /// Timer for CPU usage and frame rate display
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDispatcherTimerTick(object sender, EventArgs e)
        {
            // The timer is stopped while the tick runs and restarted only at the end. If
            // GetCurMainWindow returns null, the timer stays stopped after this tick.
            dispatcherTimer.Stop();

            // get CPU usage
            int cpuUsage =
                ViewerComm.CMN.CMN_CPUUsage.GetInstance().getCPUUsage();
            // A negative CPU reading is shown as 0.
            if (cpuUsage < 0)
            {
                cpuUsage = 0;
            }
            // The label is the MsgCPU resource text followed by the integer and "%"; a reading of
            // 37 ends in "37%".
            string ApplicationCPUString = (string)Application.Current.FindResource("MsgCPU");
            controlTextBlockCpuUsage.Text = ApplicationCPUString + cpuUsage + "%";

            // get current layout's frame rate
            Collection<string> fsIds = m_lytUIMngr.CamOnLayoutList;

            // With no current main window, the frame rate text keeps its old value and the timer
            // is not restarted here.
            if (ViewerUIUtilities.GetCurMainWindow() != null)
            {
                double fps =
                    VVM.VVM_VideoMngr.GetInstance().GetTotalFrameRate(
                    fsIds, m_id);
                // The frame rate is formatted with one decimal before it goes into the
                // MsgFrameRate format string; 12.345 becomes "12.3".
                controlTextBlockFrameRate.Text =
                       string.Format((Application.Current.FindResource("MsgFrameRate")).ToString(), fps.ToString("0.0"));

                dispatcherTimer.Start();
            }
        }
        #endregion timer

        #region Keyboard Event Handlers
        /// <summary>
        /// Event handler for MainKeyDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMainKeyDown(object sender, KeyEventArgs e)
        {
            //Ignore shortcuts if mouse is clicked
            if (Mouse.LeftButton != MouseButtonState.Pressed &&
                 Mouse.MiddleButton != MouseButtonState.Pressed &&
                 Mouse.RightButton != MouseButtonState.Pressed &&
                 Mouse.XButton1 != MouseButtonState.Pressed &&
                 Mouse.XButton2 != MouseButtonState.Pressed &&
                 !e.IsRepeat)
            {
                // Everything up to the return near the end of this block runs only when no mouse
                // button is held and the key is not auto-repeating, so holding a key fires its
                // shortcut once. Ctrl and Shift are read once here for all shortcuts below.
                bool bIsCntrlDown =
                       Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
                bool bisShiftDown =
                    Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

                //for Alt + Enter, Alt + Space 
                if (e.SystemKey == Key.Return)
                {
                    // Alt+Enter arrives as SystemKey rather than Key. With Alt held, it switches
                    // to full screen and skips all other shortcut handling.
                    bool altDown = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
                    if (altDown)
                    {
                        SetFullScreenMainWindow(true);
                        return;
                    }
                }
                else if (e.SystemKey == Key.Space)
                {
                    bool altDown = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
                    // Alt+Space is marked handled only in the borderless maximized state. In any
                    // other state it falls through to the checks below.
                    if(altDown && WindowState == WindowState.Maximized && WindowStyle == WindowStyle.None)
                    {
                        e.Handled = true;
                        return;
                    }
                }

                //For Ctrl + (keys)
                if (bIsCntrlDown)
                {
                    // Every matched Ctrl case returns, so a handled Ctrl shortcut never reaches
                    // the single-key checks below. Ctrl combinations not listed here, such as
                    // Ctrl+R or Ctrl+NumPad keys, fall through to those checks.
                    switch (e.Key)
                    {
                        case Key.A:
                            OnMenuEditSelectAllClick(null, null);
                            return;

                        case Key.T:
                            // Ctrl+Shift+T flips the timeline menu check based on the splitter: a
                            // collapsed splitter checks the item, a visible one unchecks it.
                            // Ctrl+T without Shift opens a new tab.
                            if (bisShiftDown)
                            {
                                if (controlGridSplitterMain.Visibility == Visibility.Collapsed)
                                {
                                    controlMenuItemTimeline.IsChecked = true;
                                }
                                else
                                {
                                    controlMenuItemTimeline.IsChecked = false;
                                }
                            }

                            else
                            {
                                OnMenuFileNewTabClick(null, null);
                            }
                            return;

                        case Key.W:
                            OnMenuFileCloseTabClick(null, null);
                            return;

                        case Key.S:
                            // Ctrl+S always logs IsMainMenu. It then does nothing more when
                            // IsConnectedWithSSLite is true; otherwise Shift chooses Save As and
                            // no Shift chooses Save.
                            VLM.VLM_LogMngr.GetInstance().ConsoleWriteLine(controlMenuBar.IsMainMenu.ToString());
                            if (SSC.SSC_Utilities.IsConnectedWithSSLite())
                            {
                                return;
                            }
                                if (bisShiftDown)
                                    {
                                        OnMenuFileSaveLayoutAsClick(null, null);
                                    }
                                    else
                                    {
                                        OnMenuFileSaveLayoutClick(null, null);
                                    }
                                return;

                        case Key.N:
                            // Ctrl+N opens a window only while the count is below
                            // MaximumMainWindow. With a maximum of 4 and 4 windows open, the key
                            // is ignored.
                            if (GetMainWindowCountHandler() < m_restrictionInfos.MaximumMainWindow)
                            {
                                OnMenuFileNewWindowClick(null, null);
                            }
                            return;

                        case Key.B:
                            // Ctrl+B keeps the status bar visibility and its menu check in step.
                            // It then stores the check state in m_statusBar, which OnWindowLoaded
                            // reads back.
                            if (controlStatusBarMain.Visibility == Visibility.Collapsed)
                            {
                                controlStatusBarMain.Visibility = Visibility.Visible;
                                controlMenuItemStatusBar.IsChecked = true;
                            }
                            else
                            {
                                controlStatusBarMain.Visibility = Visibility.Collapsed;
                                controlMenuItemStatusBar.IsChecked = false;
                            }
                            m_statusBar = controlMenuItemStatusBar.IsChecked;
                            return;

                        case Key.M:
                            OnMenuWindowCameraSelectorClick(null, null);
                            return;

                        case Key.O:
                            OnMenuWindowCameraControlClick(null, null);
                            return;

                        case Key.F:
                            OnMenuEditEventSearchClick(null, null);
                            return;

                        case Key.Space:
                            // Ctrl+Space toggles playback only when Play or Pause is enabled and
                            // IsIgnoreResponse is false. When IsPlay is true, the pause button is
                            // shown and "Play" is passed; otherwise the play button is shown and
                            // "Pause" is passed. Handled is set only when the toggle runs.
                            if (this.TimelineUI.controlButtonPlay.IsEnabled || this.TimelineUI.controlButtonPause.IsEnabled)
                            {
                                if (this.TimelineUI.IsIgnoreResponse)
                                {
                                    return;
                                }

                                if (this.TimelineUI.IsPlay)
                                {
                                    this.TimelineUI.ShowPauseButton();
                                    this.TimelineUI.SetPlaybackEvent("Play", false);
                                }
                                else
                                {
                                    this.TimelineUI.ShowPlayButton();
                                    this.TimelineUI.SetPlaybackEvent("Pause", false);
                                }
                                e.Handled = true;
                            }
                            return;

                        case Key.L:
                            OnMenuWindowAudioPanelClick(null, null);
                            return;

                        case Key.E:
                            OnMenuWindowLiveEventsLogClick(null, null);
                            return;

                        case Key.X:
                            OnMenuEditCutClick(null, null);
                            return;

                        case Key.C:
                            OnMenuEditCopyClick(null, null);
                            return;

                        case Key.V:
                            OnMenuEditPasteClick(null, null);
                            return;
                    }
                }

                // for S key
                if (e.Key == Key.S)
                {
                    // S without Ctrl only writes IsMainMenu to the log.
                    VLM.VLM_LogMngr.GetInstance().ConsoleWriteLine(controlMenuBar.IsMainMenu.ToString());
                    return;
                }

                // for R key
                if (e.Key == Key.R)
                {
                    // Ctrl+R without Shift resumes the layout sequence, and Ctrl+Shift+R does
                    // nothing. R alone opens the live events log unless the key came from a
                    // TextBox, such as a tab header being renamed.
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        if (!bisShiftDown)
                        {
                            OnResumeLayoutSequenceClick(null, null);
                        }
                    }
                    // for R key when TabItem header is in edit mode
                    else if (e.Source.GetType() != typeof(TextBox))
                    {
                        OnMenuWindowLiveEventsLogClick(null, null);
                    }

                    return;
                }

                // for escape
                if (e.Key == Key.Escape)
                {
                    // Escape leaves borderless mode through SetWindowToPreviousState. There is no
                    // return here, but none of the later checks match Escape, so control reaches
                    // the closing return.
                    if (this.WindowStyle == WindowStyle.None)
                    {
                        SetWindowToPreviousState();
                    }
                }

                // for Delete key
                if (e.Key == Key.Delete)
                {
                    OnMenuEditDeleteClick(null, null);
                    return;
                }

                //for D key
                if (e.Key == Key.D)
                {
                    // The single-letter shortcuts below ignore keys whose source is exactly a
                    // TextBox. GetType() == typeof(...) compares the exact type, so subclasses of
                    // TextBox do not match.
                    if (e.Source.GetType() == typeof(TextBox))
                    {
                        return;
                    }

                    // D switches to another main window, and G and H below move the tab selection
                    // left and right through the same path the joystick uses.
                    ViewerUIUtilities.ChangeMainWindow();

                    return;
                }

                //for G key
                if (e.Key == Key.G)
                {
                    if (e.Source.GetType() == typeof(TextBox))
                    {
                        return;
                    }

                    ViewerUIUtilities.SetSelectedTabForJoyOrKey("Left");

                    return;
                }

                //for H key
                if (e.Key == Key.H)
                {
                    if (e.Source.GetType() == typeof(TextBox))
                    {
                        return;
                    }

                    ViewerUIUtilities.SetSelectedTabForJoyOrKey("Right");

                    return;
                }

                //for Q key
                if (e.Key == Key.Q)
                {
                    if (e.Source.GetType() == typeof(TextBox))
                    {
                        return;
                    }

                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() != 1)
                    {
                        return;
                    }

                    VideoWindowFrameworkElement currentVW = GetVideoWindowUI(m_selSsgId, m_selId);
                    if (currentVW != null)
                    {
                        currentVW.GetCameraControlViaJoyOrKey();
                    }
                }

                //For Z key for release
                if (e.Key == Key.Z)
                {
                    if (e.Source.GetType() == typeof(TextBox))
                    {
                        return;
                    }

                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() != 1)
                    {
                        return;
                    }

                    VideoWindowFrameworkElement currentVW = GetVideoWindowUI(m_selSsgId, m_selId);
                    if (currentVW != null)
                    {
                        currentVW.ReleaseCameraViaJoyOrKey();
                    }
                }

                //for U key
                if (e.Key == Key.U)
                {
                    if (e.Source.GetType() == typeof(TextBox))
                    {
                        return;
                    }

                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() != 1)
                    {
                        return;
                    }

                    VideoWindowFrameworkElement currentVW = GetVideoWindowUI(m_selSsgId, m_selId);
                    if (currentVW != null)
                    {
                        currentVW.StartManualRecordingViaJoyOrKey();
                    }
                }

                //for Y key
                if (e.Key == Key.Y)
                {
                    if (e.Source.GetType() == typeof(TextBox))
                    {
                        return;
                    }

                    this.TimelineUI.SetPlayheadToLive();
                }

                // for NumPad arrow keys
                if (e.Key == Key.NumPad8 || e.Key == Key.NumPad6 || e.Key == Key.NumPad4 || e.Key == Key.NumPad2)
                {
                    // NumPad 8, 6, 4 and 2 are ignored when they come from a TextBox, a
                    // WindowsFormsHost or a TimeEditSpinBox. With Ctrl held and one video window
                    // selected they drive PTZ; without Ctrl they move the video window selection.
                    // For example, NumPad4 becomes "Left" through GetDirectionBasedFromKey.
                    if (e.Source.GetType() == typeof(TextBox) ||
                        e.Source.GetType() == typeof(System.Windows.Forms.Integration.WindowsFormsHost))
                    {
                        return;
                    }

                    if (e.Source.GetType() == typeof(TimeEditSpinBox))
                    {
                        return;
                    }

                    if (bIsCntrlDown)
                    {
                        if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() != 1)
                        {
                            return;
                        }

                        VideoWindowFrameworkElement vw = GetVideoWindowUI(m_selSsgId, m_selId);
                        if (vw != null)
                        {
                            vw.ProcessPTZOperationViaKey(e);
                        }
                    }
                    else
                    {
                        ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SelectVideoWindowViaJoyOrKey
                                (GetDirectionBasedFromKey(e.Key));
                    }
                }

                // PTZ from the NumPad area
                if (e.Key == Key.NumPad1 || e.Key == Key.NumPad3 || e.Key == Key.NumPad5 ||
                    e.Key == Key.NumPad7 || e.Key == Key.NumPad9 || e.Key == Key.Add || e.Key == Key.Subtract)
                {
                    // The other numpad keys and +/- do something only with Ctrl held and one video
                    // window selected. In that case the whole key event goes to
                    // ProcessPTZOperationViaKey.
                    if (e.Source.GetType() == typeof(TextBox))
                    {
                        return;
                    }

                    if (bIsCntrlDown)
                    {
                        if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() != 1)
                        {
                            return;
                        }

                        VideoWindowFrameworkElement vw =
                            GetVideoWindowUI(m_selSsgId, m_selId);
                        if (vw != null)
                        {
                            vw.ProcessPTZOperationViaKey(e);
                        }
                    }
                }

                //for J key
                if (e.Key == Key.J)
                {
                    if (e.Source.GetType() == typeof(TextBox))
                    {
                        return;
                    }

                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() != 1)
                    {
                        return;
                    }

                    VideoWindowFrameworkElement currentVW = GetVideoWindowUI(m_selSsgId, m_selId);
                    if (currentVW != null)
                    {
                        currentVW.SaveSnapShotViaJoyOrKey();
                    }
                }

                //for I key
                if (e.Key == Key.I)
                {
                    if (e.Source.GetType() == typeof(TextBox))
                    {
                        return;
                    }

                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() != 1)
                    {
                        return;
                    }

                    VideoWindowFrameworkElement currentVW = GetVideoWindowUI(m_selSsgId, m_selId);
                    if (currentVW != null)
                    {
                        currentVW.SetVideoDisplaySize("Smaller");
                    }
                }

                //for K key
                if (e.Key == Key.K)
                {
                    if (e.Source.GetType() == typeof(TextBox))
                    {
                        return;
                    }

                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() != 1)
                    {
                        return;
                    }

                    VideoWindowFrameworkElement currentVW = GetVideoWindowUI(m_selSsgId, m_selId);
                    if (currentVW != null)
                    {
                        currentVW.SetVideoDisplaySize("Larger");
                    }
                }

                // Every path through the block above returns. So the Tab handling below runs only
                // when a mouse button is held or the key is auto-repeating.
                return;
            }

            // delete rubberband and highlight on Tab
            if (e.Key == Key.Tab)
            {
                // Tab clears the rubberbands in all video windows, clears the callout rubberbands
                // in this layout and cancels PTZ control of this window's selected video window.
                ViewerUIUtilities.DeleteRubberbandForAllVWs();
                LytUIMngr.DeleteCalloutRubberbandForAllVWs();

                //Cancel PTZ control while TAB Key is pressed
                ViewerUIUtilities.CancelPTZControlOfSelectedVW(this);

                return;
            }
        }

        private string GetDirectionBasedFromKey(Key pressedKey)
        {
            // Keys other than the four handled cases give an empty string; the only caller passes
            // just NumPad 8, 6, 4 or 2.
            string direction = string.Empty;
            switch (pressedKey)
            {
                case Key.NumPad8:
                    direction = "Upward";
                    break;

                case Key.NumPad6:
                    direction = "Right";
                    break;

                case Key.NumPad4:
                    direction = "Left";
                    break;

                case Key.NumPad2:
                    direction = "Downward";
                    break;
            }
            return direction;
        }

        /// <summary>
        /// Event handler for MainKeyUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMainKeyUp(object sender, KeyEventArgs e)
        {
            // Key-up uses the same mouse and repeat filter as key-down, plus the TextBox check.
            // Ctrl must still be held when the key is released; letting go of Ctrl first skips
            // both stop calls below.
            if (e.Source.GetType() != typeof(TextBox) &&
                 Mouse.LeftButton != MouseButtonState.Pressed &&
                 Mouse.MiddleButton != MouseButtonState.Pressed &&
                 Mouse.RightButton != MouseButtonState.Pressed &&
                 Mouse.XButton1 != MouseButtonState.Pressed &&
                 Mouse.XButton2 != MouseButtonState.Pressed &&
                 !e.IsRepeat)
            {
                if (e.Key == Key.NumPad9 || e.Key == Key.NumPad8 || e.Key == Key.NumPad7 || e.Key == Key.NumPad6
                    || e.Key == Key.NumPad4 || e.Key == Key.NumPad3 || e.Key == Key.NumPad2 || e.Key == Key.NumPad1
                    || e.Key == Key.NumPad5 || e.Key == Key.Add || e.Key == Key.Subtract)
                {
                    bool bIsCntrlDown =
                       Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

                    if (bIsCntrlDown)
                    {
                        if (e.Key == Key.NumPad5)
                        {
                            // Releasing NumPad5 sends "stop" through m_videoMngr, using the
                            // current main window's selection. Releasing any other PTZ key calls
                            // StopPTZOperation with this window's selection instead.
                            m_videoMngr.SetCurrentPTZDirection(ViewerUIUtilities.GetCurMainWindow().SelSsgId,
                               ViewerUIUtilities.GetCurMainWindow().SelId, "stop");
                            return;
                        }

                        CSM.CSM_CameraSettingsMngr.GetInstance().StopPTZOperation(m_selSsgId, m_selId);
                    }
                }
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is forwarded to KeyDownHandler during the preview phase, before the focused
            // element sees it. Auto-repeated Space is not forwarded.
            if (!e.IsRepeat)
            {
            if (e.Key == Key.Space)
            {
              KeyDownHandler(sender, e);
            }
        }
        }
        #endregion Keyboard handlers

        #region SizeChanged Event
        /// <summary>
        /// Event handler for when the window's size changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMWSizeChanged(Object sender, EventArgs e)
        {
            // Nothing is done while m_lytUIMngr is null. A dynamic layout has its video windows
            // rearranged to the new size; every layout then has its grid size adjusted.
            if (m_lytUIMngr != null)
            {
                // change layout
                LYT.LYT_Layout layout = m_lytUIMngr.GetCurrentLayout();
                LYT.LYT_DynamicLayout dynamicLayout = layout as LYT.LYT_DynamicLayout;
                if (dynamicLayout != null)
                {
                    m_lytUIMngr.ReArrangeVideoWindows(dynamicLayout);
                }
                m_lytUIMngr.AutoAdjustLayoutGridSize();
            }
        }
        #endregion SizeChanged

        #region StateChanged Event Handler
       /// <summary>
       /// MainWindow state change event handler
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
        private void OnMWStateChanged(object sender, EventArgs e)
        {
            // The direct cast throws InvalidCastException if the sender is not a MainWindow.
            MainWindow window = (MainWindow)sender;

            CMD.CMD_Interpreter cmdInter = CMD.CMD_Interpreter.GetInstance();
            CMD.CMD_Options cmdOptions = cmdInter.CMDOptions;
            m_initSettings = InitSettingsDataProvider.GetInstance();

            //Get MainWindow position only for the first window opened
            if (cmdOptions.MainWindow == 0 && window.WindowState == WindowState.Normal)
            {
                // m_viewerStarted is set by OnWindowLoaded. The first change to the Normal state
                // after that, when cmdOptions.MainWindow is 0, moves the window to 0,0 and
                // initializes the shared dialogs. Clearing the flag limits this to once per load.
                if(m_viewerStarted)
                {
                    window.Top = window.Left = 0;

                    SharedDialogsPresenter.InitializeSharedDialogs(m_initSettings);
                    m_viewerStarted = false;
                }
            }

            // raise the event
            if (m_eventHandler2 != null)
            {
                // Subscribers of m_eventHandler2 receive the original sender and arguments after
                // the positioning above.
                m_eventHandler2(sender, e);
            }
        }
        #endregion StateChanged

        #region Misc Callbacks

        #region Timeline Loaded Event
        /// <summary>
        /// TimelineUI loaded event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimelineLoadedEventHandler(object sender, RoutedEventArgs e)
        {
            // Subscribers are called with this window rather than the timeline that raised Loaded.
            m_timelineLoaded(this);
        }
        #endregion

        #region MainWindow Event Handlers
        /// <summary>
        /// OnWindowClosed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowClosed(Object sender, EventArgs e)
        {
            // Handlers and layout manager callbacks are removed first, so later steps run with
            // this window already detached from events.
            DisconnectAllHandlers();
            m_lytUIMngr.UnregisterAllCallbacks();

            m_browser = null;

            m_timelineLoaded = null;

            // Save timeline height
            m_timelineHeight = controlRowDefinitionTimeline.Height.Value;
            //Save Background Path before exiting
            ((App)Application.Current).BkgdMngr.SaveBkgdListXml();

            // Ctrl+N in OnMainKeyDown calls this handler, so it is cleared only once the window is
            // closed.
            GetMainWindowCountHandler = null;

            // The permission and camera-not-found registrations and the joystick instance are
            // released only when exactly one main window is listed.
            if(ViewerUIUtilities.GetAllMainWindows().Count == 1)
            {
                m_configMngr.UnregisterForPermissions(UpdateForPermissionChange);
                m_configMngr.UnRegisterForDisplayCameraNotFoundMessage(DisplayCameraNotFoundMessage);
                JoystickManager.ReleaseInstance();
            }

            // These removals pair with the AddAcknowledgeEventDelegate calls in
            // RegisterCallbackFunctions.
            EventsGrid.RemoveAcknowledgeEventDelegate(SetAcknowledgeEventState);
            EventSearch.RemoveAcknowledgeEventDelegate(SetAcknowledgeEventState);

            // A new Thread is a foreground thread by default, so ShutdownThreadProc keeps the
            // process running until it returns.
            Thread thread = new Thread(ShutdownThreadProc);
            thread.Start();

            // m_eventHandler3 is raised last, after this window's own cleanup is done.
            m_eventHandler3(this, e);
        }
        /// <summary>
        /// Window loaded event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowLoaded(Object sender, EventArgs e)
        {
            // restore UI state            
            controlMenuItemVideoWindowTitleBars.IsChecked = m_titleBar;
            // The menu check states are restored from the stored fields before the matching
            // Show/Hide calls apply the same values to the UI.
            controlMenuItemToolbar.IsChecked = m_toolBar;
            controlMenuItemTimeline.IsChecked = m_timelineBar;
            controlMenuItemStatusBar.IsChecked = m_statusBar;

            ShowHideVideoWindowTitlebars(m_titleBar);
            ShowHideToolbar(m_toolBar);
            ShowHideTimeline(m_timelineBar);
            // This flag lets OnMWStateChanged do its first-window positioning once, after loading.
            m_viewerStarted = true;
        }

        private void StatusBarIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Showing the status bar refreshes the video window count, displayed events and
            // connection state items. Hiding it stops the dispatcher timer, which this handler
            // does not restart.
            if (controlStatusBarMain.IsVisible == true)
            {
                RefreshStatusBar(CMN.StatusBarItem.VIDEO_WINDOW_COUNT);
                RefreshStatusBar(CMN.StatusBarItem.DisplayedEvents);
                RefreshStatusBar(CMN.StatusBarItem.GENERATIVE_CONNECTION_STATE);
            }
            else
            {
                dispatcherTimer.Stop();
            }
        }

        /// <summary>
        ///  Register all callback functions
        /// </summary>
        /// 
        private void RegisterCallbackFunctions()
        {
            //Register window level event handlers
            m_keyDownHandler = new KeyEventHandler(OnMainKeyDown);
            // These handlers are only created and stored in fields here.
            m_keyUpHandler = new KeyEventHandler(OnMainKeyUp);


            m_routedEventHandler1 = new RoutedEventHandler(CloseTab);
            m_routedEventHandler3 = new RoutedEventHandler(LayoutMenuItemSelected);
            m_routedEventHandler4 = new RoutedEventHandler(LayoutSeqMenuItemSelected);

            // timer 
            dispatcherTimer.Tick +=
                new EventHandler(OnDispatcherTimerTick);
            // The timer ticks once per second, measured from each restart in
            // OnDispatcherTimerTick.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);


            // register callback function with other managers
            m_timelineUI.Loaded += new RoutedEventHandler(OnTimelineLoadedEventHandler);
            // The timeline reports playhead position, layout timeline info and playback button
            // clicks to m_lytUIMngr.
            m_timelineUI.RegisterPlayheadPosition(
                new TimelineUI.PlayheadPositionCallback(m_lytUIMngr.PlayheadPositionCallback));

            m_timelineUI.SetRefreshStatusBarCallBack(new TimelineUI.RefreshStatusBarHandler(RefreshStatusBar));

            m_timelineUI.RegisterSetLayoutTimelineInfo(
                new TimelineUI.SetLayoutTimelineInfoDelegate(m_lytUIMngr.SetLayoutTimelineInfo));

            m_timelineUI.RegisterPlaybackControlsClickEvent(
                new TimelineUI.PlaybackControlsCallback(m_lytUIMngr.OnPlaybackControlClick));

            // The layout manager calls back into this window to close tabs, set the title, save
            // layouts, refresh the status bar, read the width and update buttons.
            m_lytUIMngr.SetCloseTabHandler(new RoutedEventHandler(CloseTab));
            m_lytUIMngr.SetMainTitleHandler(new LayoutUIMngr.SetMainTitleDelegate(SetTitleMain));
            m_lytUIMngr.SetSaveLayoutHandler(new RoutedEventHandler(OnMenuFileSaveLayoutClick));
            m_lytUIMngr.SetRefreshStatusBarCallBack(new LayoutUIMngr.RefreshStatusBarHandler(RefreshStatusBar));
            m_lytUIMngr.SetGetMainWindowWidthCallBack(new LayoutUIMngr.GetMainWindowWidthHandler(GetMainWindowWidth));
            m_lytUIMngr.SetChangeZoomBtnHandler(new LayoutUIMngr.SetZoomBtnEnableStateDelegate(SetZoomBtnEnableState));
            m_lytUIMngr.SetUpdateLayoutsHistoryButtons(new LayoutUIMngr.UpdateLayoutsHistoryButtonsHandler(UpdateLayoutsHistoryButtons));

            // The layout manager requests camera events from the timeline, deletes them there and
            // asks it to redraw from layout info.
            m_lytUIMngr.SetRequestCameraEventsHandler(new LayoutUIMngr.RequestCameraEventsCB(m_timelineUI.GetTimelineMngr().RequestCameraEvents));
            m_lytUIMngr.SetDeleteCameraEventsHandler(new LayoutUIMngr.DeleteCameraEventsCB(m_timelineUI.DeleteSSCameraEvents));
            m_lytUIMngr.SetUpdateTimelineDisplayHandler(new LayoutUIMngr.UpdateTimelineDisplayCB(this.TimelineUI.GetTimelineMngr().UpdateTimelineFromLytInfo));

            // VWSelectedState event 
            m_lytUIMngr.RegisterForVWSelectedState(
                new LayoutUIMngr.VWSelectedStateCallback(m_timelineUI.GetTimelineMngr().OnUpdateVWSelectionState));
            // Video window selection state, date/time and selected count changes are reported from
            // m_lytUIMngr to the timeline.
            m_lytUIMngr.RegisterVWDateTime(new LayoutUIMngr.VWDateTimeCallback(m_timelineUI.OnUpdatePlayheadDateTime));
            m_lytUIMngr.RegisterForSelectedVWCount(new LayoutUIMngr.VWSelectedCountCallback(m_timelineUI.OnNotifySelectedVWCount));

            // Register with CMN_ViewerSettingsDataProvider for view preferences.
            Collection<CMN.keyWords> keys = new Collection<CMN.keyWords>();
            // Only CONFIG_AUTO_ADJUST_FRAMERATE_RESOLUTION is registered. Changes to that setting
            // reach SetAutoAdjustFramerate.
            keys.Add(CMN.keyWords.CONFIG_AUTO_ADJUST_FRAMERATE_RESOLUTION);
            CMN.CMN_ViewerSettingsDataProvider.GetInstance().RegisterClient(
                keys, SetAutoAdjustFramerate);

            EventsGrid.AddAcknowledgeEventDelegate(SetAcknowledgeEventState);
            EventSearch.AddAcknowledgeEventDelegate(SetAcknowledgeEventState);

            // HandleConfigUpdatesCallback receives configuration updates from m_configMngr.
            m_configMngr.RegisterClient(HandleConfigUpdatesCallback);

            if (ViewerUIUtilities.GetAllMainWindows == null)
            {
                // These two registrations pair with the unregistrations in OnWindowClosed, which
                // run only when one main window remains.
                m_configMngr.RegisterForPermissions(UpdateForPermissionChange);
                m_configMngr.RegisterForDisplayCameraNotFoundMessage(DisplayCameraNotFoundMessage);
            }
            // Register for SSG disconnections
            m_commMngr.RegisterForSSGDisconnectionEvents(
                new SSC.OnSSGDisconnectedDelegate(CloseDialogsOnSSGDisconnection));

            // Register with Connection Bridge for perf reconnect activities
            m_connectionBridge.RegisterPerfReconnectAct(
                new SSC.SSC_ConnectionBridge.
                PerfReconnectActivitiesDelegate(SetMainWindowCursor));
        }
        #endregion

        /// <summary>
        /// UnRegister all callback functions
        /// </summary>
        /// 
        public void UnregisterCallbackFunctions()
        {
            // This reverses the SSG disconnection and reconnect-cursor registrations made above.
            // It also drops this window's joystick manager reference, so later joystick calls
            // through m_joystickMngr would need a new instance.
            m_commMngr.UnregisterForSSGDisconnectionEvents(CloseDialogsOnSSGDisconnection);
            m_connectionBridge.UnregisterPerfReconnectAct(SetMainWindowCursor);
            OPQ.OPQ_OpaqueDataMngr.GetInstance().UnregisterSSGDisconnectedCallback();
            m_joystickMngr = null;

        }
        #endregion
        #endregion callbacks

        #region Callback manager Integration
        public void RegisterCloseAllWindows(CloseAllWindows callback)
        {
            // Delegates are combined with +=, so each registered callback is kept in the
            // invocation list.
            CloseWindows += callback;
        }
        public void UnregisterCloseAllWindows(CloseAllWindows callback)
        {
            if (CloseWindows != null)
            {
                // Removing a delegate that is not in the list leaves CloseWindows unchanged.
                CloseWindows -= callback;
            }
        }

        public void RegisterForSSLiteConnection(UpdateForSSLiteConnetionDelegate callback)
        {
            // Several callbacks can be combined here; each one added is invoked together with the
            // others.
            m_updateForSSLiteConnectionCallback += callback;
         }
        #endregion
    }
}
