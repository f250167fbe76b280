using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows;
using System.Linq;
using System.Windows.Input;
using System.Windows.Interop;
using UI;
using System.Windows.Automation;
using CMN = ViewerComm.CMN;

namespace Viewer
{
    /**
     * Main window of Viewer application that displays the available video windows and
     * allows select and manipulation of the video windows.
     */
    public sealed partial class MainWindow : Window
    {
        #region Event handlers
        /// <summary>
        /// Handles one joystick poll: button presses go to ProcessOperation, and with no buttons
        /// pressed the stick drives pan, tilt and zoom of the single selected video window. Nothing
        /// happens unless at least one SSG is connected, this process owns the foreground window,
        /// the layout manager exists and no modal dialog is running.
        /// </summary>
        private void ProcessJoystickInputState(int xAxis, int yAxis, int zAxis, Collection<int> buttonCollection)
        {
            if ((m_commMngr.GetConnectedSSGCount() < 1) || (IsApplicationActivated() == false) || (m_lytUIMngr == null) || ComponentDispatcher.IsThreadModal == true)
            {
                return;
            }

            // Invert the Y axis
            yAxis = yAxis * -1;

            // Larger of the absolute X and Y stick values.
            int stickValue = Math.Abs(xAxis) > Math.Abs(yAxis) ? Math.Abs(xAxis) : Math.Abs(yAxis);

            // Check any buttons has response.
            int buttonCount = 0;

            // Store the index of the first button in the buttonCollection that is pressed.
            int buttonNumber = 0;
            int index = 0;

            lock (m_joystickMngr.ButtonCollectionLock)
            {
                // Every entry of buttonCollection is examined. With a collection of 12 entries,
                // indexes 0 to 11 are scanned.
                while (index < buttonCollection.Count)
                {
                    if (buttonCollection[index] != 0)
                    {
                        // Only the lowest pressed index is kept; buttonCount still counts every
                        // pressed button, so pressing two at once is seen as a chord and ignored
                        // below.
                        if (buttonCount == 0)
                        {
                            buttonNumber = index;
                        }

                        buttonCount++;
                    }

                    index++;
                }

                // If only one button is pressed and stick Z is not moved:
                if ((buttonCount == 1) && ( Math.Abs(zAxis) < 10))
                {
                    // Retreive the button state of last joys input
                    Collection<int> buttonStateOld = ViewerUIUtilities.RetrieveJoysButton();

                    // The saved state and the new state may differ in length, so both bounds are
                    // checked before indexing either one.
                    if ( (buttonNumber < buttonStateOld.Count) && (buttonNumber < buttonCollection.Count) )
                    {
                        // A button acts only on a state change, so holding it down fires once. The
                        // select-video-window button is exempt, so a held select button with stick
                        // movement is reported on every poll and ProcessOperation decides what to
                        // do.
                        if  ((buttonStateOld[buttonNumber] != buttonCollection[buttonNumber]) || (buttonNumber == (int)ButtonNumber.Btn_SelectVideoWindow ))
                        {
                            ProcessOperation(buttonNumber, stickValue, xAxis, yAxis);
                        }
                    }
                }

                // Save the new button state.
                ViewerUIUtilities.SaveJoysButton(buttonCollection);
            } 
            
            // Process the pan, tilt and zoom operation via joystick in current main window.
            if (buttonCount == 0)
            {
                // Pan, tilt and zoom act on the current main window and its single selected video
                // window, even when this handler runs on a different main window instance.
                MainWindow currMW = ViewerUIUtilities.GetCurMainWindow();

                if (currMW.LytUIMngr.GetSelVWCount() != 1)
                {
                    return;
                }

                VideoWindowFrameworkElement vwUI = currMW.GetVideoWindowUI(m_selSsgId, m_selId);

                if (vwUI != null)
                {
                    bool canControlCamera = false;
                    bool hasPTZHardware = false;
                    bool canControlPTZ = false;

                    // If the video window is not live or user doesn't have the permission, cancel the pan, tilt, zoom function.
                    vwUI.GetCamStatusPermitAndControlInfo(ref canControlCamera, ref hasPTZHardware, ref canControlPTZ);

                    // All three permission flags must be set and the window must show live video
                    // before a PTZ command is sent.
                    if (!canControlCamera || !hasPTZHardware || !canControlPTZ || !vwUI.IsLive)
                    {
                        return;
                    }

                     // If the stream format is JPEG, cancel the pan, tilt, zoom function.
                    VVM.VideoFormatType videoFmtType = m_videoMngr.GetCameraVideoFormatType(m_selSsgId, m_selId, currMW.MainWindowId);

                    // JPEG streams never receive PTZ commands from the joystick.
                    if (videoFmtType == VVM.VideoFormatType.JPEG)
                    {
                        return;
                    }
                    
                    vwUI.ProcessPTZOperationViaJoy(xAxis, yAxis, zAxis);
                }
            }

            // Record the max stick value after the process of joystick
            ViewerUIUtilities.SaveStickValue(stickValue);
        }

        /// <summary>
        /// Runs the action bound to one joystick button. Every button except select-video-window is
        /// ignored while the stick is deflected by 10 or more, so a press made while steering does
        /// not trigger a command.
        /// </summary>
        private void ProcessOperation(int buttonNumber, int stickValue, int xAxis, int yAxis)
        {
            if ((buttonNumber != (int)ButtonNumber.Btn_SelectVideoWindow) && (stickValue >= 10))
            {
                return;
            }

            // Check if a full screen video window is open.
            bool isJoystickCommand = false;
            // A full screen video window switches the joystick to full-screen mode, where only the
            // full screen button is processed.
            foreach (Window currentWnd in Application.Current.Windows)
            {
                if (currentWnd is FullScreenVideoWindow)
                {
                    isJoystickCommand = true;
                    break;
                }
            }

            // While a full screen video window is open, only the full screen button is handled.
            // Otherwise, the operation is skipped while a dialog is in modal state.
            if (((buttonNumber != (int)ButtonNumber.Btn_FullscreenVideoWindow) && (isJoystickCommand != false)) || ((isJoystickCommand == false) && (ComponentDispatcher.IsThreadModal == true)))
            {
                // With a full screen window open, the modal check is skipped on purpose, so the
                // full screen button still works even if that window counts as a modal state.
                return;
            }
            
            // Check buttonNumber value and perform operation.
            switch ((ButtonNumber)buttonNumber)
            {
                case ButtonNumber.Btn_TabLeft:
                    // Set focus to left tab
                    ViewerUIUtilities.SetSelectedTabForJoyOrKey("Left");
                    break;

                case ButtonNumber.Btn_TabRight:
                    // Set focus to Right tab
                    ViewerUIUtilities.SetSelectedTabForJoyOrKey("Right");
                    break;

                case ButtonNumber.Btn_MainWindow:
                    // Change focus to next main window
                    ViewerUIUtilities.ChangeMainWindow();
                    break;
                                    
                // The camera actions below need exactly one selected video window; with none or
                // several selected they do nothing.
                case ButtonNumber.Btn_ReleaseCamControl:
                    // Release camera control of the selected video window.
                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1)
                    {
                        VideoWindowFrameworkElement currVW = GetVideoWindowUI(m_selSsgId, m_selId);
                        if (currVW != null)
                        {
                            currVW.ReleaseCameraViaJoyOrKey();
                        }
                    }
                    break;

                case ButtonNumber.Btn_StartManualRecord:
                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1)
                    {
                        VideoWindowFrameworkElement currVW = GetVideoWindowUI(m_selSsgId, m_selId);
                        if (currVW != null)
                        {
                            currVW.StartManualRecordingViaJoyOrKey();
                        }
                    }
                    break;

                case ButtonNumber.Btn_DisplayLiveEvents:
                    OnMenuWindowLiveEventsLogClick(null, null);
                    break;

                case ButtonNumber.Btn_CaptureSingleFrame:
                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1)
                    {
                        VideoWindowFrameworkElement currVW = GetVideoWindowUI(m_selSsgId, m_selId);
                        if (currVW != null)
                        {
                            currVW.SaveSnapShotViaJoyOrKey();
                        }
                    }
                    break;

                // Returning to live needs at least one selected video window, but unlike the
                // camera actions it allows several.
                case ButtonNumber.Btn_ViewLiveView:
                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 0)
                    {
                        return;
                    }
                    TimelineUI.SetPlayheadToLive();
                    break;

                case ButtonNumber.Btn_ReduceVideoDispSize:
                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1)
                    {
                        VideoWindowFrameworkElement currVW = GetVideoWindowUI(m_selSsgId, m_selId);
                        if (currVW != null)
                        {
                            currVW.SetVideoDisplaySize("Smaller");
                        }
                    }
                    break;

                case ButtonNumber.Btn_ExpandVideoDispSize:
                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1)
                    {
                        VideoWindowFrameworkElement currVW = GetVideoWindowUI(m_selSsgId, m_selId);
                        if (currVW != null)
                        {
                            currVW.SetVideoDisplaySize("Larger");
                        }
                    }
                    break;

                case ButtonNumber.Btn_GetCameraControl:
                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1)
                    {
                        VideoWindowFrameworkElement currVW = GetVideoWindowUI(m_selSsgId, m_selId);
                        if (currVW != null)
                        {
                            currVW.GetCameraControlViaJoyOrKey();
                        }
                    }
                    break;

                case ButtonNumber.Btn_SelectVideoWindow:
                    // Selection moves only on the poll where the stick leaves the centre: the
                    // previous stick value must be 10 or less and the current one greater than 10.
                    // A held stick therefore moves the selection one step, not one step per poll.
                    if (ViewerUIUtilities.RetrieveStickVal() > 10)
                    {
                        return;
                    }                    
                    else if (stickValue > 10)
                    {
                        // Use the dominant axis to decide the direction of the selection
                        yAxis = (Math.Abs(yAxis) > Math.Abs(xAxis)) ? yAxis : 0;
                        // yAxis was already zeroed when it was not dominant, so this keeps xAxis
                        // only when it is strictly larger. With x = 40 and y = -40, y is zeroed
                        // first, then x is kept, giving a move to the right. With x = 0 and y =
                        // 50, the move is upward.
                        xAxis = (Math.Abs(xAxis) > Math.Abs(yAxis)) ? xAxis : 0;

                        // select video windows
                        MainWindow currMW = ViewerUIUtilities.GetCurMainWindow();
                        LayoutUIMngr currLytUIMngr = currMW.LytUIMngr;

                        if (yAxis != 0)
                        {
                            if (yAxis > 0)
                            {
                                // Move up one Pitch
                                currLytUIMngr.SelectVideoWindowViaJoyOrKey("Upward");
                            }
                            else
                            {
                                // Move down one Pitch
                                currLytUIMngr.SelectVideoWindowViaJoyOrKey("Downward");
                            }
                        }
                        else
                        {
                            // A zero xAxis here falls through to "Left"; this can only happen when
                            // both axes are zero, which the stickValue > 10 check above rules out.
                            if (xAxis > 0)
                            {
                                // Move right one Pitch
                                currLytUIMngr.SelectVideoWindowViaJoyOrKey("Right");
                            }
                            else
                            {
                                // Move left one Pitch
                                currLytUIMngr.SelectVideoWindowViaJoyOrKey("Left");
                            }
                        }
                    }

                    break;
                
                default:
                    return;
            }
        }

        /// <summary>
        /// True only when the foreground window belongs to this process, so joystick input is
        /// ignored while another application has focus. A zero handle means no foreground window
        /// and returns false.
        /// </summary>
        public bool IsApplicationActivated()
        {
            IntPtr foregroundWindow = NativeMethods.GetForegroundWindow();

            if (foregroundWindow == IntPtr.Zero)
                return false;

            int currentProcId = Process.GetCurrentProcess().Id;
            int foregroundProcId;
            NativeMethods.GetWindowThreadProcessId(foregroundWindow, out foregroundProcId);
            return foregroundProcId == currentProcId;
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Initialize the various limits on this instance.
        /// </summary>
        private static MainWindowRestrictionInfo InitializeMaxLimits()
        {
            // A missing or non-numeric setting falls back to UnboundedLimit rather than failing,
            // and the problem is written to the error log.
            MainWindowRestrictionInfo info = new MainWindowRestrictionInfo();

            // Obtain the maximum number of main windows from the viewer settings
            string maximumWindowString = ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(ViewerComm.CMN.keyWords.VC_MaximumMainWindow);
            // -1 is only the value before parsing; it is overwritten when conversion succeeds and
            // unused otherwise.
            int maximumWindow = -1;
            if (ViewerUIUtilities.ConvertToInt(maximumWindowString, ref maximumWindow) == true)
            {
                info.MaximumMainWindow = maximumWindow;
            }
            else
            {
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, "Can't find Max MainWindow Limit from Viewer Settings.");
                info.MaximumMainWindow = UnboundedLimit;
            }

            // Obtain the maximum number of ssgs that could be connected at once
            string maximumConnectedSsgString = ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(ViewerComm.CMN.keyWords.VC_MaximumSSGsConnected);
            int maximumConnectedSsg = -1;
            if (ViewerUIUtilities.ConvertToInt(maximumConnectedSsgString, ref maximumConnectedSsg) == true)
            {
                info.MaximumSSGConnected = maximumConnectedSsg;
            }
            else
            {
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, "Can't find Max SSG Connected Limit from Viewer Settings.");
                info.MaximumSSGConnected = UnboundedLimit;
            }

            return info;
        }

        /**
         * Refreshes the status bar
         */
        public void RefreshStatusBar(CMN.StatusBarItem statusBarItem)
        {
            switch (statusBarItem)
            {
                case CMN.StatusBarItem.GENERATIVE_CONNECTION_STATE:
                    // The connection state is not written here; the timer refreshes it later.
                    dispatcherTimer.Start();
                    break;

                // Refresh the count of video window
                case CMN.StatusBarItem.VIDEO_WINDOW_COUNT:
                    // Update the video windows count in the status bar 
                    string videoWindowTextLab;
                    videoWindowTextLab = (string)Application.Current.FindResource("MsgVideoWindow");
                    controlTextBlockVideoWindow.Text = videoWindowTextLab + m_lytUIMngr.GetVWCount().ToString();
                    break;

                // Refresh the count of live display event
                case CMN.StatusBarItem.DisplayedEvents:
                    // Update the live display events count in the status bar 
                    string eventLogTextLab;
                    eventLogTextLab = (string)Application.Current.FindResource("MsgEventLog");
                    controlTextBlockDisplayEvent.Text = eventLogTextLab + m_timelineUI.GetELCount().ToString();
                    break;
            }
        }

        // Stores the window state and style before going into full screen mode
        private void RememberWindowState()
        {
            // Store current window state and style to be restored when user
            // escapes full screen
            m_prevState = windowTitleLayoutName.WindowState;
            // Must run before SetWindowToFullScreenState, which overwrites both values that
            // SetWindowToPreviousState later restores.
            m_prevStyle = windowTitleLayoutName.WindowStyle;
        }

        /**
         * Set auto adjust framerate
         */
        public void SetAutoAdjustFramerate(Dictionary<ViewerComm.CMN.keyWords, string> modifiedValues)
        {
            string autoAdjustFrameRateData = ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(ViewerComm.CMN.keyWords.CONFIG_AUTO_ADJUST_FRAMERATE_RESOLUTION);         

            VVM.VVM_VideoMngr.GetInstance().AutoAdjustEnabled(autoAdjustFrameRateData);
        }


        /// <summary>
        /// Only a window with a single border can enter full screen, so calling this again while
        /// already full screen does nothing. The confirmation prompt appears only when the caller
        /// asks for it and the setting reads exactly "True"; answering anything but Yes leaves the
        /// window unchanged.
        /// </summary>
        private void SetFullScreenMainWindow(bool displayConfirmationMessage)
        {
            if (WindowStyle == WindowStyle.SingleBorderWindow)
            {
                if (displayConfirmationMessage)
                {
                    string isFullScreenWarningMsgEnabled = ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(ViewerComm.CMN.keyWords.KEY_CONFIRMATION_ON_SET_VIDEOWINDOW_FULLSCREEN);

                    if (isFullScreenWarningMsgEnabled == "True")
                    {
                        // Pop up confirmation message window.
                        if (NVR30MessageBox.ShowResourceString(this, "MsgSetViewerToFullScreenModeCofirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        {
                            return;
                        }
                    }
                }

                RememberWindowState();
                SetWindowToFullScreenState();
            }
        }

        /**
         * Sets the window title to show the current layout name.
         */        
        private void SetMainWindowTitle()
        {
            // When connected to SSLite, the backup path is the title and the product name follows
            // it directly. Otherwise the layout name is followed by the constructed title, then "
            // - " and the product name.
            string title = string.Empty;
            m_mainTitle = string.Empty;

            if ((SSC.SSC_SSLiteManager.HasInstance()) && (m_ssLiteMngr.IsConnectedWithSSLite))
            {
                title = m_ssLiteMngr.BackupPath;
            }
            else
            {
                title = m_lytUIMngr.GetCurLayoutName();

                m_mainTitle = ConstructMainWindowTitle() + " - ";
            }

            m_mainTitle = (m_mainTitle + ((string)Application.Current.FindResource("MsgProductName")));

            SetTitleMain(title);
        }

        /**
         * Changes the main window cursor based on the busy state
         */
        private void SetMainWindowCursor(bool busy)
        {
            // The cursor change is queued on the window dispatcher, so this can be called from any
            // thread, and changes are applied in call order.
            SetCursorDelegate setCursorHandler = new SetCursorDelegate(delegate
                    {
                        if (busy)
                        {
                            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                        }
                        else
                        {
                            Mouse.OverrideCursor = null;
                        }
                    });

            Dispatcher.BeginInvoke(setCursorHandler);
        }

        private void SetTitleMain(string currLyt)
        {
            Title = currLyt + " - " + m_mainTitle + " ";
        }

        private void SetWindowToFullScreenState()
        {
            // Set full screen mode
            WindowStyle = WindowStyle.None;
            // Setting Normal before Maximized forces a fresh maximize. A window that is already
            // maximized would otherwise keep the size it had with borders instead of filling the
            // screen once the border is gone.
            WindowState = WindowState.Normal;
            WindowState = WindowState.Maximized;

            // Hide menu bar
            controlRowDefinitionMenu.Height = new GridLength(0, GridUnitType.Pixel);
        }

        private void SetWindowToPreviousState()
        {
            // Restore to the original state/style.
            WindowState = m_prevState;
            // Restoring the state before the style is the reverse of the order used when entering
            // full screen.
            WindowStyle = m_prevStyle;

            // Show menu bar
            controlRowDefinitionMenu.Height = new GridLength(0, GridUnitType.Auto);
        }

        /**
         * Configures the enabled state of the zoom buttons via menu bar and
         * tool bar
         */
        private void SetZoomBtnEnableState(bool stateZoomIn, bool stateZoomOut)
        {
            // Update zoom buttons in tool bar
            controlButtonZoomIn.IsEnabled = stateZoomIn;
            // The actual-size item follows the zoom-out state: while zoom out is possible the view
            // is zoomed in, so it can also be reset.
            controlMenuItemZoomIn.IsEnabled = stateZoomIn;
            controlButtonZoomOut.IsEnabled = stateZoomOut;
            controlMenuItemZoomOut.IsEnabled = stateZoomOut;

            // Update reset zoom button in menu bar
            controlMenuItemActualSize.IsEnabled = stateZoomOut;
        }

        /**
         * Updates the toolbar back to button state based on the current
         * layout history state in the current tab.
         */
        private void UpdateLayoutsBackToButtonState(int tabIndex, LytHistory lytHistory)
        {
            // History[CurIndex] is the layout shown now; the back target is History[CurIndex - 1].
            // A CurIndex of 0 means there is nothing to go back to.
            int curIndex = lytHistory.CurIndex;
            if (lytHistory.CurIndex == 0) // There's no back link
            {
                controlButtonBackTo.ToolTip = (string)Application.Current.FindResource("BackTo");
                controlButtonBackTo.IsEnabled = false;
            }
            else // Got a history link
            {
                // When CurIndex is past the end of History, the button keeps its previous state
                // and tooltip.
                if (lytHistory.History.Count > curIndex)
                {
                    controlButtonBackTo.IsEnabled = true;

                    // The name is looked up again on each refresh. An empty result means the
                    // layout no longer exists, and the stored name is kept for the tooltip.
                    string updatedLayoutName = ((App)Application.Current).DirMngr.GetName(lytHistory.History[curIndex - 1].OpqId, lytHistory.History[curIndex - 1].SsgId);
                    
                    // If layout was not deleted, this will not be empty
                    if (!string.IsNullOrEmpty(updatedLayoutName))
                    {
                        // Update the name; the name in history could be stale
                        // (i.e. if layout was renamed from another Viewer)
                        UI_LayoutInfo tmpInfo = lytHistory.History[curIndex - 1];
                        // UI_LayoutInfo is copied out, changed and written back, and the history
                        // is stored back into LayoutHistory, so the new name stays in the tab
                        // history.
                        tmpInfo.Name = updatedLayoutName;
                        lytHistory.History[curIndex - 1] = tmpInfo;
                        m_lytUIMngr.LayoutHistory[tabIndex] = lytHistory;
                    }

                    controlButtonBackTo.ToolTip = (string)Application.Current.FindResource("BackTo") + lytHistory.History[curIndex - 1].Name;
                }
            }
        }

        /**
         * Updates the toolbar forward to button state based on the current
         * layout history state in the current tab.
         */
        private void UpdateLayoutsForwardToButtonState(int tabIndex, LytHistory lytHistory)
        {
            int curIndex = lytHistory.CurIndex;
            // There is no forward target when the history is empty or CurIndex is at or past the
            // last entry. With 3 entries, CurIndex 2 or 3 disables the button.
            if (lytHistory.CurIndex == lytHistory.History.Count - 1 || lytHistory.History.Count == 0 || lytHistory.CurIndex == lytHistory.History.Count) // There's no forward link
            {
                controlButtonForwardTo.ToolTip = (string)Application.Current.FindResource("ForwardTo");
                controlButtonForwardTo.IsEnabled = false;
            }
            else // Got a forward link
            {
                if (lytHistory.History.Count > curIndex + 1)
                {
                    controlButtonForwardTo.IsEnabled = true;

                    string updatedLayoutName = ((App)Application.Current).DirMngr.GetName(lytHistory.History[curIndex + 1].OpqId, lytHistory.History[curIndex + 1].SsgId);
                    
                    // If layout was not deleted, this will not be empty
                    if (!string.IsNullOrEmpty(updatedLayoutName))
                    {
                        // Update the name; the name in history could be stale
                        // (i.e. if layout was renamed from another Viewer)
                        UI_LayoutInfo tmpInfo = lytHistory.History[curIndex + 1];
                        tmpInfo.Name = updatedLayoutName;
                        lytHistory.History[curIndex + 1] = tmpInfo;
                        m_lytUIMngr.LayoutHistory[tabIndex] = lytHistory;
                    }
                        
                    // CurIndex here equals curIndex, so the tooltip names the same entry that was
                    // just renamed.
                    controlButtonForwardTo.ToolTip = (string)Application.Current.FindResource("ForwardTo") + lytHistory.History[lytHistory.CurIndex + 1].Name;
                }
            }
        }

        /**
         * Updates the back to and forward to buttons based on the current layout
         * history state in the current tab
         */
        public void UpdateLayoutsHistoryButtons()
        {
            int tabIndex = m_lytUIMngr.GetCurrentIndex();
            LytHistory lytHistory = m_lytUIMngr.LayoutHistory[tabIndex];
            UpdateLayoutsBackToButtonState(tabIndex, lytHistory);
            UpdateLayoutsForwardToButtonState(tabIndex, lytHistory);
        }
        
        /// <summary>
        /// Called whenever the total of available cameras from all connected
        /// SSG's exceeds the maximum number of live video streams or total
        /// number of buffers available.
        /// </summary>
        /// <param name="ssgId">The ssg ID where the number of available camera
        /// will decrease in total available cameras when disconnected
        /// or restarted.
        /// </param>
        /// <param name="shouldDisconnect">If true, will display the warning
        /// of disconnecting the SSG. Else, it will just display a message
        /// indicating of the total view streaming limit</param>
        private void TotalCamerasReachedMaximum(string ssgId, bool shouldDisconnect)
        {
            // Disconnect path: warn first, then start the disconnection, then close dialogs in the
            // current main window that belong to the disconnected SSG. The last argument of
            // StartDisconnectingToSSG is passed as true.
            if (shouldDisconnect)
            {
                // Display a Message Box About to Disconnect
                string ssgName = m_commMngr.GetSSGName(ssgId);

                MessageDisplayer.DisconnectWhenMaxCamerasReachedMsg(ssgName, Application.Current.MainWindow);
                
                m_connectionBridge.StartDisconnectingToSSG(ssgId, true);
                ViewerUIUtilities.GetCurMainWindow().CloseDialogsOnSSGDisconnection();
            }
            else
            {
                // Inform the user that the total number of connected cameras will be exceeded.
                MessageDisplayer.MaxCamerasReachedinViewerWarningMsg(Application.Current.MainWindow);
            }
        }

        /**
         * Retrieves the height of grid in pixels
         */
        public int GetViewerHeightWithoutBorder()
        {
            // Sums the actual heights of all grid rows, truncating each to an integer. Rows 20.6
            // and 30.6 give 20 + 30 = 50, not 51. A collapsed menu row in full screen adds 0.
            RowDefinition[] rowDefinitions =
            {
                controlRowDefinitionMenu, 
                controlRowDefinitionToolbar, 
                controlRowDefinition001, 
                controlRowDefinitionSplitter, 
                controlRowDefinitionTimeline, 
                controlRowDefinitionStatusBarGrid
            };

            int height = 0;

            foreach (RowDefinition rowDefinition in rowDefinitions)
            {
                height = height + (int)rowDefinition.ActualHeight;
            }

            return height;
        }

        /// <summary>
        /// Execute when there is an unexpected disconnection from SSG (i.e. not
        /// user initiated disconnection)
        /// </summary>
        /// <param name="ssgID"> Indicates the ssgID that was disconnected</param>
        public bool DisplayErrorMsgOnDisconnectedSSG(string ssgID)
        {
            // The name is taken from the connection history because the SSG is no longer
            // connected.
            return MessageDisplayer.UnexpectedDisconnectionMsg(m_commMngr.GetSSGNameInHistory(ssgID), Application.Current.MainWindow);
        }

        /// <summary>
        /// The static flag stops a second copy of the message while one is already showing,
        /// including when the message box re-enters through its own message loop. The flag is
        /// cleared when the box returns.
        /// </summary>
        public static void DisplayCameraNotFoundMessage()
        {
            // Do not open another message while one is already open.
            if ((!m_isCameraNameNotFoundMessageOpen))
            {
                m_isCameraNameNotFoundMessageOpen = true;
                MessageDisplayer.CameraNameNotFoundMsg(Application.Current.MainWindow);
                m_isCameraNameNotFoundMessageOpen = false;
            }
        }

        /**
         * Handles the command to update the main window based on permission change
         */
        public static void UpdateForPermissionChange(string ssgId, string groupId, Collection<string> keywords, string permissionType, VCM.VCM_UpdateType updateType)
        {
            string connectedGroupId = string.Empty;

            // Permission updates count only for the group this viewer is connected with on that
            // SSG. Updates for other groups, or with an empty SSG or group id, are ignored.
            connectedGroupId = VCM.VCM_ConfigMngr.GetInstance().GetConnectedGrpId(ssgId);

            if ((!string.IsNullOrEmpty(ssgId)) && (!string.IsNullOrEmpty(groupId)) && (connectedGroupId.Equals(groupId)))
            {
                // Warning message is to be displayed when permitted SSG is changed
                bool displayWarning = true;
				// Both camera and tags to be stored otherwise if only tags it available and stored then
				// permission change will not work when camera is not available.
                VCM.VCM_ConfigMngr.GetInstance().SavePreviousHasCamTagsPermission(ssgId);
                // All main windows are updated, and they share one displayWarning flag. If any
                // window clears it, the single message after the loop is suppressed.
                ReadOnlyCollection<MainWindow> windows = ViewerUIUtilities.GetAllMainWindows();
                for (int i = 0; i < windows.Count; i++)
                {
                    windows[i].UpdateMainWindowForPermissionChange(permissionType, ref displayWarning);
                }

                if (displayWarning == true)
                {
                    ViewerUIUtilities.DisplayPermissionChangedMessage(ViewerUIUtilities.GetCurMainWindow());
                }
            }
        }

        /// <summary>
        /// Closes dialogs whose permission has changed. Setting shouldDisplayWarning to false
        /// suppresses the shared message, either because an open dialog remains that the message
        /// would interrupt or because no dialog is closed for that permission type.
        /// </summary>
        private void UpdateMainWindowForPermissionChange(string permissionType, ref bool shouldDisplayWarning)
        {
            switch (permissionType)
            {
                case "ViewLiveVideo":
                    //Close Advanced Camera Control and Camera Control is Open
                    if (CameraControl.HasInstance())
                    {
                        CameraControl dlgCameraControl = CameraControl.GetInstance();

                        if ((dlgCameraControl != null) && (dlgCameraControl.IsVisible))
                        {
                            dlgCameraControl.Close();
                        }
                    }

                    if (AdvancedCameraControl.GetInstance() != null)
                    {
                        AdvancedCameraControl.GetInstance().Close();
                    }
                    if (Audio.IsAudioClosed != true)
                    {
                        Audio dlgAudio = Audio.GetInstance();
                        if (dlgAudio != null)
                        {
                            ViewerUIUtilities.CloseAllChildDialogs(dlgAudio);
                            dlgAudio.Close();
                        }
                    }
                    break;
                   
                case "ControlCameras":
                    //Close Advanced Camera Control and Camera Control if the user has no camera control permission
                    if (CameraControl.HasInstance())
                    {
                        CameraControl dlgCameraControl = CameraControl.GetInstance();

                        if ((dlgCameraControl != null) && (dlgCameraControl.IsVisible))
                        {
                            ViewerUIUtilities.CloseAllChildDialogs(dlgCameraControl);
                            dlgCameraControl.Close();
                        }
                    }
                    if (AdvancedCameraControl.GetInstance() != null)
                    {
                        AdvancedCameraControl.GetInstance().Close();
                    }
                    break;
                   
                case "PlaybackRecordedVideo":
                    //Close Extract Video and Audio is Open and update PlaybackControl
                    if (ExtractVideo.HasInstance())
                    {
                        ExtractVideo dlgExtractVideo = ExtractVideo.GetInstance();

                        if ((dlgExtractVideo != null) && (dlgExtractVideo.IsVisible))
                        {
                            dlgExtractVideo.Close();
                        }
                    }
                    if (Audio.IsAudioClosed != true)
                    {
                        Audio dlgAudio = Audio.GetInstance();
                        if (dlgAudio != null)
                        {
                            ViewerUIUtilities.CloseAllChildDialogs(dlgAudio);
                            dlgAudio.Close();
                        }
                    }
                    ViewerUIUtilities.UpdateExtractButtonState();              
                    break;
						
                case "SendAndReceiveAudio":
                    if (Audio.IsAudioClosed != true)
                    {
                        Audio dlgAudio = Audio.GetInstance();

                        if ((dlgAudio != null) && (dlgAudio.IsVisible))
                        {
                            ViewerUIUtilities.CloseAllChildDialogs(dlgAudio);
                            dlgAudio.Close();
                        }
                    }
                    break;
						
                case "PlayRecordedAudio":
                    if (Audio.IsAudioClosed != true)
                    {
                        Audio dlgAudio = Audio.GetInstance();

                        if ((dlgAudio != null) && (dlgAudio.IsVisible))
                        {
                            ViewerUIUtilities.CloseAllChildDialogs(dlgAudio);
                            dlgAudio.Close();
                        }
                    }
                    break;
						
                case "ExtractVideo":
                    //Close Extract Video and update Extract Menu / Button
                    if (ExtractVideo.HasInstance())
                    {
                        ExtractVideo dlgExtractVideo = ExtractVideo.GetInstance();

                        if ((dlgExtractVideo != null) && dlgExtractVideo.IsVisible)
                        {
                            dlgExtractVideo.Close();
                        }
                    }                    
                    ViewerUIUtilities.UpdateExtractButtonState();              
                    break;

                case "ViewViewerSettings":
                    //Close Viewer Settings, if user has no permission to view Viewer Settings
                    if ((m_viewerSettings != null) && (m_viewerSettings.IsVisible))
                    {
                        m_viewerSettings.Close();
                        m_viewerSettings = null;
                    }
                    break;

                case "EditViewerSettings":
                    //Close Viewer Settings, if user has no permission to edit Viewer Settings
                    if ((m_viewerSettings != null) && (m_viewerSettings.IsVisible))
                    {
                        m_viewerSettings.Close();
                        m_viewerSettings = null;
                    }
                    break;

                case "AddEditSharedLayouts":
                    //Close SaveCurrentLayout/ OrganiseLayouts / SequenceProperties, if user has no permission to add/edit Shared Layout
                    //If user has permission do not close SaveSequence and OrganiseSequence Dialogs
                    CloseLayoutProperties();

                    // While a save or organise dialog is still open, the generic warning is held
                    // back.
                    if ((SaveLayout.GetInstance() != null) || (OrganiseLayouts.GetInstance() != null) || (NewLayoutSequence.GetInstance() != null))
                    {
                        shouldDisplayWarning = false;
                    }
                    break;

                case "ViewSharedLayouts":
                    //If user has permission do not close SaveSequence and OrganiseSequence Dialogs
                    CloseLayoutProperties();

                    if ((SaveLayout.GetInstance() != null) || (OrganiseLayouts.GetInstance() != null) || (NewLayoutSequence.GetInstance() != null))
                    {
                        shouldDisplayWarning = false;
                    }                    
                    break;

                case "ViewRecordingSchedules":
                    //If user has permission do not close RecordingSchedule Dialog
                    shouldDisplayWarning = false;
                    break;

                case "EditRecordingSchedules":
                    //If user has permission do not close RecordingSchedule Dialog
                    shouldDisplayWarning = false;
                    break;

                case "ViewStorageServerGroupSettings":
                    //If user has permission do not close SGSSettings Dialog
                    shouldDisplayWarning = false;
                    break;

                case "EditStorageServerGroupSettings":
                    //If user has permission do not close SGSSettings Dialog
                    shouldDisplayWarning = false;
                    break;

                case "ViewEditBackupSchedules":
                    //If user has permission do not close BackupSchedule Dialog
                    shouldDisplayWarning = false;
                    break;
                
                case "ViewEditUsersAndGroups":
                    //If user has permission do not close UsersAndGroups Dialog
                    shouldDisplayWarning = false;
                    break;

                case "EditCameraProperties":
                    //If user has permission do not close CameraProperties Dialog
                    shouldDisplayWarning = false;
                    break;
            }
        }

        /// <summary>
        /// Close Properties dialog on Permission Change
        /// </summary>
        private void CloseLayoutProperties()
        {
            if (NewDynamicLayout.GetPropertiesInstance() != null)
            {
                NewDynamicLayout.GetPropertiesInstance().Close();
            }
            if (NewLayout.GetPropertiesInstance() != null)
            {
                NewLayout.GetPropertiesInstance().Close();
            }
            if (NewLayoutSequence.GetPropertiesInstance() != null)
            {
                NewLayoutSequence.GetPropertiesInstance().Close();
            }
        }

        private void HandleConfigUpdatesCallback(string ssgID, string camId, VCM.VCM_UpdateType type)
        {
            switch (type)
            {
                //GetConfigInfo could re-configure user permissions.
                //In such scenarios, update screen to reflect any changes in permissions.
                case VCM.VCM_UpdateType.GetConfigInfo:
                    SetMainWindowTitle();

                    // The Viewer Settings menu item depends only on the permission from the SSG
                    // that sent this update.
                    controlMenuItemViewerSettings.IsEnabled =
                        m_configMngr.HasPermission(ssgID, VCM.VCM_PermissionType.ViewViewerSettings);

                    //
                    // If one of the child windows (stream params, user/grp admin, storage server) is open, 
                    // refreshing will close that window, so if any child window is modal, do not refresh.
                    //
                    WindowCollection childWindows = this.OwnedWindows;
                    // Refreshing closes child windows, so the layout sequence is resumed only when
                    // no owned window is modal.
                    bool bIsChildWindowModal = false;
                    if ((childWindows != null) && (childWindows.Count > 0))
                    {
                        foreach (Window wd in childWindows)
                        {
                            if (ViewerUIUtilities.IsModal(wd))
                            {
                                bIsChildWindowModal = true;
                                break;
                            }
                        }
                    }

                    // Check to see if lyt seq is running; if so, resume timer.
                    // But do not do anything if child window is open (ie. Edit -> Advanced -> Storage Server Properties), because timer refreshes
                    // windows, in order to recreate seqeunce, and that would close child window.
                    if((m_lytUIMngr.GetCurItemType() == 2) && (! bIsChildWindowModal)){
                        m_lytUIMngr.ResumeCurrentLytSeq();
                    }

                    if ((m_viewerSettings != null) && (m_viewerSettings.IsVisible))
                    {
                        // The Viewer Settings dialog stays open while at least one SSG that is
                        // connected and not being disconnected still grants the view permission;
                        // otherwise it is closed and the field cleared.
                        Collection<string> connectedSsgIds = m_commMngr.GetConnectedSsgIdsWithoutOngoingDisconnection();

                        if (m_configMngr.HasPermissions(connectedSsgIds, VCM.VCM_PermissionType.ViewViewerSettings) == false)
                        {
                            m_viewerSettings.Close();
                            m_viewerSettings = null;
                        }
                        else
                        {
                            m_viewerSettings.EnableDisableTabs();
                        }
                    }
                    break;

                case VCM.VCM_UpdateType.StorageServerPermissionUpdate:
                        if ((m_viewerSettings != null) && (m_viewerSettings.IsVisible))
                    {
                        Collection<string> connectedSsgIds = m_commMngr.GetConnectedSsgIdsWithoutOngoingDisconnection();

                        if (m_configMngr.HasPermissions(connectedSsgIds, VCM.VCM_PermissionType.ViewViewerSettings) == false)
                        {
                            m_viewerSettings.Close();
                            m_viewerSettings = null;
                        }
                        else
                        {
                            m_viewerSettings.EnableDisableTabs();
                        }
                    }
                    break;

                case VCM.VCM_UpdateType.ServerName:
                    SetMainWindowTitle();
                    break;

                case VCM.VCM_UpdateType.CameraTagsOnlyPermissionUpdate:
                    Collection<VideoWindowFrameworkElement> selVideoWindowElements = m_lytUIMngr.GetSelectedVideoWindows();
                    if (selVideoWindowElements.Count == 1)
                    {
                        string selSsgId = selVideoWindowElements[0].SsgId;
                        string selCamId = selVideoWindowElements[0].CamId;

                        bool isCamSelectable = m_configMngr.CheckCamBasedOnStatusType(m_configMngr.GetCameraStatus(selSsgId, selCamId));
                        bool isStarted = m_configMngr.HasStartedManualRecording(selSsgId, selCamId);
                        // A recording already running that this viewer did not start disables the
                        // start-recording button.
                        bool isEndedAlreadyRecording = (!isStarted) && (m_configMngr.IsManuallyRecording(selSsgId, selCamId));

                        if (isCamSelectable)
                        {
                            controlButtonGetCameraControl.IsEnabled = m_configMngr.HasPermissionForCamera(selSsgId, selCamId, VCM.VCM_PermissionType.Control);
                            controlButtonStartRecording.IsEnabled = m_configMngr.HasPermissionForCamera(selSsgId, selCamId, VCM.VCM_PermissionType.RecordNow) && (!isEndedAlreadyRecording);
                        }
                    }
                    UpdateBasedOnCameraTags(ssgID, camId);
                    break;
            }
        }

        /// <summary>
        /// Update Extract buttons and timeline timeband based on Camera tag permission changes
        /// </summary>
        /// <param name="ssgId">Unique ssgId</param>
        private void UpdateBasedOnCameraTags(string ssgId, string camId)
        {
            if (!string.IsNullOrEmpty(ssgId))
            {
                // An empty permitted-tag list skips the change check and does not update the
                // stored previous permission.
                Collection<string> m_GrpPermittedTags = new Collection<string>();
                m_GrpPermittedTags = m_configMngr.GetPermittedTags(ssgId);

                ViewerUIUtilities.UpdateExtractButtonState();
                ViewerUIUtilities.UpdatePlaybackControls();

                int vwCount = LytUIMngr.GetVWCount();
                if (m_GrpPermittedTags.Count > 0)
                {
                    // Only If there is changes in Camera Permission, Warning Message should appear, Else Not
                    bool CamTagsPermissionChange = m_configMngr.HasPermittedTags(m_GrpPermittedTags, ssgId, camId) != m_configMngr.PrevCamHasTagsPermission[camId];
                    if (CamTagsPermissionChange)
                   {
                        // Close Camera Event/Extract Video/CameraControl dialog if open. Doing it without checking because it is only camera specific
                        CloseDialogRelatedToTags(camId);         
                        // With video windows open, the message is not shown here and the previous
                        // permission is not updated.
                        if(vwCount == 0)
                        {
                            ViewerUIUtilities.DisplayPermissionChangedMessage(this);
                        }
                    }
                    // Store the changed permission
                    if (vwCount == 0)
                    {
                        m_configMngr.PrevCamHasTagsPermission[camId] = m_configMngr.HasPermittedTags(m_GrpPermittedTags, ssgId, camId);
                    }
                }
            }
        }

        /// <summary>
        /// Close Audio / ExtractVideo / CameraControl Dialog if open 
        /// if the permission is changed for cameras with tags only 
        /// </summary>
        /// <param name="camId">Camera Unique Id</param>
        private void CloseDialogRelatedToTags(string camId)
        {
            // Close Camera Control Dialog if open. Doing it without checking because it is only camera specific
            if (CameraControl.HasInstance())
            {
                CameraControl dlgCameraControl = CameraControl.GetInstance();

                // HasInstance is checked first because GetInstance results here are used without a
                // null check.
                if (dlgCameraControl.IsVisible)
                {
                    dlgCameraControl.Close();
                }
            }
            // Close Advanced Camera Control dialog if open. Doing it without checking because it is only camera specific
            if (AdvancedCameraControl.HasInstance())
            {
                AdvancedCameraControl dlgAdvCameraControl = AdvancedCameraControl.GetInstance();
                if (dlgAdvCameraControl.IsVisible)
                {
                    dlgAdvCameraControl.Close();
                }
            }

            // Close Audio Dialog if open (only Live audio permission is applicable)
            if (Audio.HasInstance())
            {
                Audio dlgAudio = Audio.GetInstance();
                if (dlgAudio.IsVisible)
                {
                    ViewerUIUtilities.CloseAllChildDialogs(dlgAudio);
                    dlgAudio.Close();
                }
            }

            // Close Extract Video if open. Doing it without checking because it is only camera specific
            if (ExtractVideo.HasInstance())
            {
                ExtractVideo dlgExtractVideo = ExtractVideo.GetInstance();

                if (dlgExtractVideo.IsVisible)
                {
                    dlgExtractVideo.Close();
                }
            }

            // Close Properties dialog if open for the same camera.
            if (CameraProperties.HasInstance())
            {
                CameraProperties currCameraProperties = CameraProperties.GetInstance();
                // Properties are closed only when they show the camera whose tag permission
                // changed; the other dialogs close whichever camera they show.
                if (currCameraProperties.CamId == camId && currCameraProperties.IsVisible)
                {
                    ViewerUIUtilities.CloseAllChildDialogs(currCameraProperties);
                    currCameraProperties.Close();
                }
            }
        }
        
        public void NotifyCameraPropertiesChange()
        {
            m_timelineUI.RefreshTimelineCameraNames();
        }

        private void OnActivated(object sender, EventArgs e)
        {
            // Forwards activation to the handler held in m_eventHandler1, if one is attached.
            if (m_eventHandler1 != null)
            {
                m_eventHandler1(this, e);
            }
        }
        
        /// <summary>
        /// Execute when the main window is not active
        /// </summary>
        private void OnMainWindowDeactivated(object sender, EventArgs e)
        {
            // Delete Video Window Rubberband if MainWindow Deactivated
            ViewerUIUtilities.DeleteRubberbandForAllVWs();

            // Delete Callout Rubberband if MainWindow deactivated
            LytUIMngr.DeleteCalloutRubberbandForAllVWs();

            // If the camera control is ongoing, terminate it by sending PTZ stop command to camera.
            ViewerUIUtilities.CancelPTZControlOfSelectedVW(this);
        }

        #endregion
    }
}
