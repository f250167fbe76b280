/*
 * Handles joystick pan/tilt/zoom commands, timed status messages, frame and size queries, title
 * bar visibility, aspect-ratio layout of the video image, camera-control status changes and cursor
 * choice for one video window. ProcessPTZOperationViaJoy is the entry point for joystick input: it
 * calls the pan/tilt and zoom processors, which compare the new axis values with those stored in
 * ViewerUIUtilities by the previous call. A new direction is sent at once, while a speed change in
 * the same direction is parked in m_panSpeedValue, m_tiltSpeedValue and m_direction for the
 * joystick timer, whose elapsed handler sends it. m_PTZMovingStateValue is set whenever a movement
 * command is issued and cleared when a stop is sent. m_timerMsgDisplay is shared by the message
 * paths; those that start it first stop, unhook and dispose any earlier instance.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using System.Timers;
using ViewerComm.CMN;
using VVM;
using CSM;
using VCM;

using Matrix = System.Windows.Media.Matrix;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using System.Windows.Threading;

namespace Viewer
{
    public sealed partial class VideoWindowFrameworkElement : FrameworkElement, IDisposable, IPluginController, IAVSynchronizable
    {

        /// <summary>
        /// Does nothing when the timer was never created or is already stopped, so it can be called
        /// on every idle joystick report.
        /// </summary>
        public void StopTimerForPTSpeedJoystick()
        {
            if (m_panTiltSpeedCmdTimerJoystick != null &&
                m_panTiltSpeedCmdTimerJoystick.Enabled)
                m_panTiltSpeedCmdTimerJoystick.Stop();
        }

        /// <summary>
        /// Sends only when the joystick or drag path has asked for it and the pan or tilt speed
        /// string differs from the last one sent; zoom speed is fixed at "2" and m_direction is
        /// reused as it stands.
        /// </summary>
        private void OnPTSpeedJoystickAndDragToMoveTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (m_shouldSendPTSpeedCmdJoy || m_shouldSendPTSpeedCmdDrag)
            {
                // string.Equals accepts nulls, so the first tick after start-up (both old values
                // null) sends whenever the new values are set.
                if (!(string.Equals(m_oldPanSpeedValue, m_panSpeedValue)) ||
                    !(string.Equals(m_oldTiltSpeedValue, m_tiltSpeedValue)))
                {
                    m_camSettingsMngr.SetDirectionAndSpeed(
                        m_ssgId, m_camId, 
                        m_panSpeedValue, m_tiltSpeedValue, "2", m_direction,m_isOldCameraSeries);
                    // Recording the sent values makes later ticks with unchanged speeds send
                    // nothing.
                    m_oldPanSpeedValue = m_panSpeedValue;
                    m_oldTiltSpeedValue = m_tiltSpeedValue;
                }
            }
        }

        // PTZ Operation
        public void ProcessPTZOperationViaJoy(int xAxis, int yAxis, int zAxis)
        {
            // Both results start at None, so a camera lacking pan or tilt support, or a zoom axis
            // inside the dead zone, counts as no movement for that part.
            TypeOfCamMovementPT camMovementTypePT = TypeOfCamMovementPT.None;
            TypeOfCamMovementZ camMovementTypeZ = TypeOfCamMovementZ.None;

            // Pan/tilt is processed only when both are supported; otherwise the stored axis values
            // are not updated either.
            if (m_videoMngr.IsPanSupported(m_ssgId, m_camId) &&
                m_videoMngr.IsTiltSupported(m_ssgId, m_camId))
                camMovementTypePT = ProcessPanTiltOperationViaJoy(xAxis, yAxis);
            // Zoom dead zone: the magnitude must exceed 10, so zAxis of 10 or -10 is ignored while
            // 11 starts zooming.
            if ((System.Math.Abs(zAxis) > 10))
            {
                if (m_videoMngr.IsZoomSupported(m_ssgId, m_camId))
                    camMovementTypeZ = ProcessZoomOperationViaJoy(zAxis);
            }

            // Only when neither part moves is everything stopped; a zoom still active keeps
            // pan/tilt state untouched even if the stick is centred.
            if (camMovementTypePT == TypeOfCamMovementPT.None &&
                camMovementTypeZ == TypeOfCamMovementZ.None)
            {
                // Clearing the zoom memo here makes the next zoom push resend its command even if
                // it has the same speed and direction as before.
                m_prevZoomSpeedValue = string.Empty;
                m_shouldSendPTSpeedCmdJoy = false;
                this.StopTimerForPTSpeedJoystick();

                // The stop command is sent once per movement; repeated idle reports find the flag
                // already false and send nothing.
                if (m_PTZMovingStateValue)
                {
                    m_camSettingsMngr.StopPTZOperation(m_ssgId , m_camId);
                    m_PTZMovingStateValue = false;
                }
            }
        }

        private TypeOfCamMovementPT ProcessPanTiltOperationViaJoy(int xAxis, int yAxis)
        {
            //Pan Tilt speed
            PTSpeedType newPTSpeedJoystickToSend = PTSpeedType.Stop;
            // Configured speed class for this camera; any value other than "Slow" or "Normal" is
            // treated as Fast.
            string camPTSpeed = m_configMngr.GetPTSpeed(m_ssgId, m_camId, false);
            // A speed class is chosen at magnitude 10 or more, while the direction checks below
            // need more than 10, so xAxis = 10 with yAxis = 0 yields a speed class but no
            // direction.
            if (System.Math.Abs(xAxis) >= 10 ||
                System.Math.Abs(yAxis) >= 10)
            {
                if (string.Equals(camPTSpeed, "Slow"))
                    newPTSpeedJoystickToSend = PTSpeedType.Slow;
                else if (string.Equals(camPTSpeed, "Normal"))
                    newPTSpeedJoystickToSend = PTSpeedType.Normal;
                else // fast
                    newPTSpeedJoystickToSend = PTSpeedType.Fast;
            }

            bool shouldSendPTSpeedCmd = false;
            // A speed command is requested when the class changes or when either axis differs from
            // the values saved by the previous call.
            if (newPTSpeedJoystickToSend != PTSpeedType.Stop)
            {
                // the pan/tilt speed is changed
                if ((newPTSpeedJoystickToSend != m_previousPTSpeedJoystick) ||
                    // the pan/tilt direction is changed
                    xAxis != ViewerUIUtilities.RetrieveXAxisVal() ||
                    yAxis != ViewerUIUtilities.RetrieveYAxisVal())
                {
                    shouldSendPTSpeedCmd = true;
                }
            }
            // Stop is stored too, so moving again after releasing the stick counts as a class
            // change.
            m_previousPTSpeedJoystick = newPTSpeedJoystickToSend;

            TypeOfCamMovementPT camMovementTypePT = TypeOfCamMovementPT.None;
            PanTiltDirection panTiltDirection = PanTiltDirection.None;

            // Axes are combined as flags; for example xAxis 50 and yAxis -30 give Pan|Tilt with
            // Right|Down.
            if (xAxis > 10) // pan right
            {
                camMovementTypePT |= TypeOfCamMovementPT.Pan;
                panTiltDirection |= PanTiltDirection.Right;
            }
            else if (xAxis < -10) // pan left
            {
                camMovementTypePT |= TypeOfCamMovementPT.Pan;
                panTiltDirection |= PanTiltDirection.Left;
            }

            if (yAxis > 10) // tilt up
            {
                camMovementTypePT |= TypeOfCamMovementPT.Tilt;
                panTiltDirection |= PanTiltDirection.Up;
            }
            else if (yAxis < -10) // tilt down
            {
                camMovementTypePT |= TypeOfCamMovementPT.Tilt;
                panTiltDirection |= PanTiltDirection.Down;
            }

            // Repeated reports with identical axis values issue no command; the speed strings are
            // axis magnitudes, so xAxis -40 becomes "40".
            if (xAxis != ViewerUIUtilities.RetrieveXAxisVal() ||
                yAxis != ViewerUIUtilities.RetrieveYAxisVal())
            {
                this.PerformPanTiltOperation(camMovementTypePT, panTiltDirection, 
                    // Pan Tilt speed magnitude
                    camPTSpeed, 
                    // Pan speed value
                    System.Math.Abs(xAxis).ToString(), 
                    // Tilt speed value
                    System.Math.Abs(yAxis).ToString(),
                    shouldSendPTSpeedCmd);
            }

            // Saved after the comparisons above, so these become the previous values for the next
            // call.
            ViewerUIUtilities.SaveXAxisVal(xAxis);
            ViewerUIUtilities.SaveYAxisVal(yAxis);
            // Saved after PerformPanTiltOperation has run, so that method compares against the
            // direction of the previous call.
            ViewerUIUtilities.SavePanTiltDirection((int)panTiltDirection);

            return camMovementTypePT;

        }

        /// <summary>
        /// Issues a zoom command only when the zoom speed class or direction differs from the
        /// previous call; the caller invokes it only for magnitudes above 10.
        /// </summary>
        private TypeOfCamMovementZ ProcessZoomOperationViaJoy(int zAxis)
        {
            TypeOfCamMovementZ camMovementTypeZ = TypeOfCamMovementZ.None;

            string directionValue = string.Empty;
            // The speed class is worked out before the direction so it can be part of the memo
            // key.
            string zoomSpeedValue = GetZoomSpeedValueBasedFromZAxis(zAxis);

            if (zAxis > 10)
            {
                // The memo key joins the speed string and the enum name, for example "1Tele";
                // moving to "1Wide" or "2Tele" resends, staying at "1Tele" does not.
                camMovementTypeZ = TypeOfCamMovementZ.Tele;

                // Zoom is resent only when the speed class or the direction changes.
                if (!string.Equals(m_prevZoomSpeedValue, zoomSpeedValue + camMovementTypeZ))
                {
                    directionValue = "tele";
                    m_PTZMovingStateValue = true;
                }
            }
            else if (zAxis < -10)
            {
                camMovementTypeZ = TypeOfCamMovementZ.Wide;

                if (!string.Equals(m_prevZoomSpeedValue, zoomSpeedValue + camMovementTypeZ))
                {
                    directionValue = "wide";
                    m_PTZMovingStateValue = true;
                }
            }

            // Pan and tilt speeds are sent as "100" with the zoom command; nothing is sent when
            // neither branch set a direction.
            if (!(string.IsNullOrEmpty(directionValue)))
            {
                m_camSettingsMngr.SetDirectionAndSpeed(m_ssgId, m_camId, "100", "100", zoomSpeedValue, directionValue,m_isOldCameraSeries);
            }

            // Updated on every call so that an unchanged push is suppressed next time.
            m_prevZoomSpeedValue = zoomSpeedValue + camMovementTypeZ;

            return camMovementTypeZ;
        }

        /// <summary>
        /// Maps the axis magnitude to a speed string: 11–55 gives "0", 56–255 gives "1" when the
        /// configured zoom speed is "Slow" and "2" otherwise, and any other magnitude gives "2".
        /// For example zAxis -30 gives "0" and zAxis 120 with a "Normal" setting gives "2".
        /// </summary>
        private string GetZoomSpeedValueBasedFromZAxis(int zAxis)
        {
            if (System.Math.Abs(zAxis) >= 11 &&
                System.Math.Abs(zAxis) <= 55)
            {
                return "0"; //extremely slow
            }
            else if (System.Math.Abs(zAxis) >= 56 &&
                     System.Math.Abs(zAxis) <= 255)
            {
                string zoomSpeed = m_configMngr.GetZoomSpeed(m_ssgId, m_camId, false);

                if (string.Equals(zoomSpeed, "Slow"))
                {
                    return "1"; //slow
                }
            }
            return "2"; //normal
        }

        //Method to perform PT 
        private void PerformPanTiltOperation(TypeOfCamMovementPT camMovementTypePT,
            PanTiltDirection panTiltDirection, 
            string camPTSpeed, string panSpeedValue, string tiltSpeedValue,
            bool shouldSendPTSpeedCmd)
        {
            // Pan Tilt direction
            string directionValue = string.Empty;

            // Tilt
            if ((camMovementTypePT & TypeOfCamMovementPT.Tilt) != 0)
            {
                // Tilt is written first, so the combined direction reads like "up_right" or
                // "down_left"; pan alone gives just "right" or "left".
                if ((panTiltDirection & PanTiltDirection.Up) != 0)
                {
                    directionValue = "up";
                }
                else if ((panTiltDirection & PanTiltDirection.Down) != 0)
                {
                    directionValue = "down";
                }
            }

            // Pan
            if ((camMovementTypePT & TypeOfCamMovementPT.Pan) != 0)
            {
                // The underscore is added only when a tilt part already exists.
                if (!string.IsNullOrEmpty(directionValue))
                {
                    directionValue += "_";
                }

                if ((panTiltDirection & PanTiltDirection.Right) != 0)
                {
                    directionValue += "right";
                }
                else if ((panTiltDirection & PanTiltDirection.Left) != 0)
                {
                    directionValue += "left";
                }
            }

            // If the pan/tilt direction changes,
            // stop the PT speed timer and send the new direction and speed
            if (ViewerUIUtilities.RetrievePanTiltDirection() != (int)panTiltDirection)
            {
                // The timer handler sends m_direction, which still holds the earlier direction, so
                // it is stopped before the new direction goes out.
                StopTimerForPTSpeedJoystick();

                // When the stick returns to centre the direction is empty and nothing is sent
                // here; the caller sends the stop.
                if (!(string.IsNullOrEmpty(directionValue)))
                {
                    m_camSettingsMngr.SetDirectionAndSpeed(
                        m_ssgId, m_camId,
                        panSpeedValue, tiltSpeedValue, 
                        "2", directionValue,m_isOldCameraSeries);
                    // Recording these keeps the timer handler from resending the same speeds
                    // later.
                    m_oldPanSpeedValue = panSpeedValue;
                    m_oldTiltSpeedValue = tiltSpeedValue;
                }
                
            }
            // If the pan/tilt direction doesn't change and the PT speed changes,
            // let the PT speed timer send the new speed
            else if (shouldSendPTSpeedCmd)
            {
                m_panTiltSpeedCommand = "AdjustPTSpeedForJoystick" + camPTSpeed;
                // These fields are read by the joystick timer handler, which sends them on its
                // next tick if they differ from the last speeds sent.
                m_panSpeedValue = panSpeedValue;
                m_tiltSpeedValue = tiltSpeedValue;
                m_direction = directionValue;

                // Cleared again by ProcessPTZOperationViaJoy once all movement ends.
                m_shouldSendPTSpeedCmdJoy = shouldSendPTSpeedCmd;

                StartTimerForPTSpeedJoystick();
            }
            if (!(string.IsNullOrEmpty(directionValue)))
            {
                // Marks the camera as moving so a later idle report triggers a single stop
                // command.
                m_PTZMovingStateValue = true;
            }
        }

        public void DisplayGettingCamCtrl()
        {
            // No timer is started here, so the message stays until something else hides it.
            DrawMessage((string)Application.Current.FindResource("VWGettingCameraControl"));
        }

        public void DisplayCouldNotConnectToReceiveAudio()
        {
            // Any earlier message timer is unhooked and disposed before a new 3000-interval timer
            // is created, so only one hide handler is ever pending from this path.
            DrawMessage((string)Application.Current.FindResource("VWCantConnectToReceiveAudio"));
            if (m_timerMsgDisplay != null)
            {
                m_timerMsgDisplay.Stop();
                m_timerMsgDisplay.RemoveElapsedEventHandler(OnNotifyVideoWindows);
                m_timerMsgDisplay.Dispose();
                m_timerMsgDisplay = null;
            }
            m_timerMsgDisplay = new ViewerTimer(3000);
            m_timerMsgDisplay.SetElapsedEventHandler(OnNotifyVideoWindows);
            m_timerMsgDisplay.Start();
        }
        /// <summary>
        /// Hides the message through the element's dispatcher and stops the timer so the hide is
        /// not repeated on later ticks.
        /// </summary>
        private void OnNotifyVideoWindows(object sender, ElapsedEventArgs e)
        {
            HideMessageDelegate delHideMessageDelegate = new HideMessageDelegate(HideMessage);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, delHideMessageDelegate);
            if (m_timerMsgDisplay != null)
                m_timerMsgDisplay.Stop();
        }

        public void DisplayCouldNotConnectToSendAudio()
        {
            // Same sequence as the receive-audio message, with a different text resource.
            DrawMessage((string)Application.Current.FindResource("VWCantConnectToSendAudio"));
            if (m_timerMsgDisplay != null)
            {
                m_timerMsgDisplay.Stop();
                m_timerMsgDisplay.RemoveElapsedEventHandler(OnNotifyVideoWindows);
                m_timerMsgDisplay.Dispose();
                m_timerMsgDisplay = null;
            }
            m_timerMsgDisplay = new ViewerTimer(3000);
            m_timerMsgDisplay.SetElapsedEventHandler(OnNotifyVideoWindows);
            m_timerMsgDisplay.Start();
        }

        /// <summary>
        /// Retrieves the displayed image.
        /// Used for remote monitoring 
        /// </summary>
        /// <param name="image">Image currently being displayed in the widget</param>
        public void GetDisplayedImage(ref BitmapSource image, ref DateTime captureTime)
        {
            // With no current image the ref arguments are left as the caller passed them.
            if (m_imgSource != null)
            {
                // Clone the bitmap to be passed to plugins to avoid out of sync when other 
                // threads modifies the bitmap
                image = m_imgSource.Clone();
                // Live video is stamped with the current UTC time; for recorded video
                // m_curDateTime is converted to UTC.
                if (m_isLive)
                {
                    captureTime = DateTime.UtcNow;
                }
                else
                {
                    captureTime = m_curDateTime.ToUniversalTime();
                }
            }
        }

        /// <summary>
        /// BitmapSource Width and Height are device-independent sizes, truncated here; for example
        /// 639.9 becomes 639. Both are 0 when no image exists.
        /// </summary>
        public void GetImageWidthAndHeight(ref int width, ref int height)
        {
            if (m_imgSource != null)
            {
                width = (int)m_imgSource.Width;
                height = (int)m_imgSource.Height;
            }
            else
            {
                width = 0;
                height = 0;
            }
        }

        public void HideTitlebar()
        {
            // Hidden by opacity as well as removed from the visual tree, logical tree and
            // m_visualList, which ShowTitlebar reverses.
            m_visTitlebar.Opacity = 0.0;
            m_isTitleBarVisible = false;
            RemoveVisual(m_visTitlebar);
            m_visualList.Remove(m_visTitlebar);
        }

        public void ShowTitlebar()
        {
            m_visTitlebar.Opacity = 1;
            m_isTitleBarVisible = true;
            // The title bar goes directly after the blank video image in the list; if that image
            // is absent, IndexOf gives -1 and the title bar is inserted at position 0.
            int index = m_visualList.IndexOf(m_visBlankVideoImage) + 1;
            m_visualList.Insert(index, m_visTitlebar);
            AddVisual(m_visTitlebar);
        }

        /// <summary>
        /// Maintain image aspect, black bar
        /// </summary>
        /// <param name="vwRect">Video window rectangle</param>
        /// <param name="imgRect">Image rectangle</param>
        /// <returns>new rectangle</returns>
        private Rect AdjustRectToMaintainAspectRatio(Rect vwRect, Rect imgRect)
        {
            // All ratios here are height divided by width; when the two ratios are equal, or NaN
            // from a zero width, neither comparison holds and the window rectangle is returned
            // unchanged.
            Rect resRect = vwRect;
            double imgRatio = imgRect.Height / imgRect.Width; // (img height - 0) / (img width - 0)
            double windowsRatio = vwRect.Height / vwRect.Width; // (windows height - 0) / (windows width - 0)
            // Stores the source image size in fields as a side effect of every layout pass.
            m_imageHeight = imgRect.Height;
            m_imageWidth = imgRect.Width;

            double curWidth, curHeight, curOffset;

            if (m_shouldCropImage)
            {
                // In crop mode the effective ratio scales the scaled image's ratio by
                // m_lastImageInvAspectRatio, and the branch choice compares the window against
                // m_lastImageInvAspectRatio itself.
                imgRatio = m_imageToScale.Height / m_imageToScale.Width * m_lastImageInvAspectRatio;

                if (windowsRatio < m_lastImageInvAspectRatio)
                {
                    curHeight = vwRect.Height;
                    curWidth = curHeight / imgRatio;
                    // The image is shifted toward one side only when it is narrower than the
                    // window and at least one of the Left or Right values is non-zero; otherwise
                    // it fills the window width.
                    if (curWidth < vwRect.Width &&
                        !(m_relativeBBDimension.Left == 0 && m_relativeBBDimension.Right == 0))
                    {
                        if (m_relativeBBDimension.Left == 0)
                        {
                            curOffset = 0;
                        }
                        else if (m_relativeBBDimension.Right == 0)
                        {
                            curOffset = vwRect.Width - curWidth;
                        }
                        else
                        {
                            // Leftover width is split in proportion to the two sides; for example
                            // window 800, image 600, Left 0.1 and Right 0.3 give a ratio of 0.25
                            // and an offset of 50.
                            double leftRightRatio = m_relativeBBDimension.Left / (m_relativeBBDimension.Left + m_relativeBBDimension.Right);
                            curOffset = (vwRect.Width - curWidth) * leftRightRatio;
                        }
                    }
                    else
                    {
                        curWidth = vwRect.Width;
                        curOffset = 0;
                    }
                    resRect = new Rect(curOffset, vwRect.Y, curWidth, curHeight);
                }
                else if (windowsRatio > m_lastImageInvAspectRatio)
                {
                    curWidth = vwRect.Width;
                    curHeight = curWidth * imgRatio;
                    // Vertical counterpart of the case above, using Top and Bottom to place the
                    // image.
                    if (curHeight < vwRect.Height &&
                        !(m_relativeBBDimension.Top == 0 && m_relativeBBDimension.Bottom == 0))
                    {
                        if (m_relativeBBDimension.Top == 0)
                        {
                            curOffset = 0;
                        }
                        else if (m_relativeBBDimension.Bottom == 0)
                        {
                            curOffset = vwRect.Height - curHeight;
                        }
                        else
                        {
                            // For example window height 600, image height 450, Top 0.2 and Bottom
                            // 0.2 give a ratio of 0.5 and an offset of 75.
                            double topBottomRatio = m_relativeBBDimension.Top / (m_relativeBBDimension.Top + m_relativeBBDimension.Bottom);
                            curOffset = (vwRect.Height - curHeight) * topBottomRatio;
                        }
                    }
                    else
                    {
                        curHeight = vwRect.Height;
                        curOffset = 0;
                    }

                    resRect = new Rect(vwRect.X, curOffset, curWidth, curHeight);
                }

            }
            else
            {
                // The window is relatively wider than the image, so height fills and the width
                // shrinks. With an 800x400 window, a 640x480 image and X = 0: height 400, width
                // 533.33 and offset 133.33, centring the image.
                if (windowsRatio < imgRatio) // (img height / img width) < (windows height / windows width)
                {
                    curHeight = vwRect.Height;
                    curWidth = curHeight / imgRatio;
                    curOffset = (vwRect.Width - curWidth + vwRect.X) / 2;
                    resRect = new Rect(curOffset, vwRect.Y, curWidth, curHeight);
                }
                else if (windowsRatio > imgRatio)
                {
                    // The window is relatively taller, so width fills and the image is centred
                    // vertically.
                    curWidth = vwRect.Width;
                    curHeight = curWidth * imgRatio;
                    curOffset = (vwRect.Height - curHeight + vwRect.Y) / 2;
                    resRect = new Rect(vwRect.X, curOffset, curWidth, curHeight);
                }
            }
            return resRect;
        }

        private void ArrangeUiOnDisconnectedCameraState(StatusData data)
        {
            //Disable Control item
            DisableMenuItems();
            // Refreshes the camera control panel after the menu items above are disabled.
            ShowHideCameraControl();
            MainWindow MainWnd = ViewerUIUtilities.GetMainWindow(GetMainWindowIdx());
            if (MainWnd != null)
            {
                // The record and get-control buttons are touched only when this window is the
                // single selected one in its main window.
                bool isSelectedState = MainWnd.LytUIMngr.GetSelVWCount() == 1 && IsSelected;
                if (isSelectedState)
                {
                    ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), false, m_ssgId, m_camId);
                    MainWnd.controlButtonGetCameraControl.IsEnabled = false;
                }
            }
            
        }

        private void ArrangeUiOnGetCameraControl(StatusData data, int selVwCount, string selCamId, string selSsgId)
        {
            // Each extra entry is handled separately; entries of other types are ignored.
            for (int i = 0; i < data.Extra.Count; i++)
            {
                ExtraInfo info = data.Extra[i];
                if (info.Type == ExtraInfoType.CAM_CONTROL)
                {
                    if (info.State)
                    {
                        // Camera settings are rebuilt from the current state and model each time
                        // control is granted.
                        string state = VVM_VideoMngr.GetInstance().GetCurrentState(m_ssgId, m_camId);
                        string modelName = VVM_VideoMngr.GetInstance().GetCamModel(m_ssgId, m_camId);
                        m_cameraSettingsNode = CSM_CameraSettingsMngr.GetInstance().TransformToCameraSettingsInfo(m_ssgId, m_camId, state, modelName);
                        HideMessage();
                        // Panel and slider updates apply only when this window is the single
                        // selected window and shows the selected camera.
                        if (selVwCount == 1 && selCamId == m_camId && selSsgId == m_ssgId)
                        {
                            ShowHideCameraControl();
                            // The zoom slider is refreshed only outside the viewer PTZ window, and
                            // the cast assumes Parent is a Grid.
                            if (Parent != null && m_viewerPTZId == -1)
                            {
                                LayoutScrollViewer MainViewerPtr = ((Grid)Parent).Parent as LayoutScrollViewer;
                                if (MainViewerPtr != null)
                                {
                                    MainViewerPtr.UpdateZoomSlider(m_ssgId, m_camId);
                                }
                            }
                        }
                        UpdateCursorIcon();
                    }
                    else
                    {
                        // A non-zero wait time means control may still arrive; the waiting message
                        // is shown and a timer of that length runs
                        // OnWaitingForCameraControlElapsed.
                        int waitingTimeForGettingControl = VVM_VideoMngr.GetInstance().CameraControlWaitTime;
                        if (waitingTimeForGettingControl != 0)
                        {
                            DrawMessage(Application.Current.FindResource("VWWaitingForControl").ToString());
                            Grid gridTemp = Parent as Grid;
                            LayoutUtilities.HideCameraControl(gridTemp);

                            if (m_timerMsgDisplay != null)
                            {
                                m_timerMsgDisplay.Stop();
                                m_timerMsgDisplay.RemoveElapsedEventHandler(OnWaitingForCameraControlElapsed);
                                m_timerMsgDisplay.Dispose();
                                m_timerMsgDisplay = null;
                            }
                            m_timerMsgDisplay = new ViewerTimer(waitingTimeForGettingControl);
                            m_timerMsgDisplay.SetElapsedEventHandler(OnWaitingForCameraControlElapsed);
                            m_timerMsgDisplay.Start();
                        }
                        else
                        {
                            // With no wait time, control counts as lost, and the lost message and
                            // PTZ cancellation happen only when the user may view this camera
                            // live.
                            if (m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM_PermissionType.LiveViewing))
                            {
                                CancelPTZControl();
                                DrawMessage((string)Application.Current.FindResource("VWCameraControlLost"));
                                if (selVwCount == 1 && m_ssgId == selSsgId && m_camId == selCamId)
                                {
                                    Grid gridTemp = Parent as Grid;
                                    LayoutUtilities.HideCameraControl(gridTemp);
                                }
                                if (m_timerMsgDisplay != null)
                                {
                                    m_timerMsgDisplay.Stop();
                                    m_timerMsgDisplay.RemoveElapsedEventHandler(OnLostCameraControlElapsed);
                                    m_timerMsgDisplay.Dispose();
                                    m_timerMsgDisplay = null;
                                }
                                // Without IsSetMessageTimer no timer is started, so the
                                // lost-control message stays on screen.
                                if (IsSetMessageTimer)
                                {
                                    m_timerMsgDisplay = new ViewerTimer(3000);
                                    m_timerMsgDisplay.SetElapsedEventHandler(OnLostCameraControlElapsed);
                                    m_timerMsgDisplay.Start();
                                }
                            }
                        }
                        // The advanced settings UI is disabled only when the basic camera control
                        // dialog is not open.
                        if (!CameraControl.HasInstance() && AdvancedCameraControl.HasInstance())
                        {
                            AdvancedCameraControl.GetInstance(m_ssgId, m_camId).DisableCameraSettingsUI();
                        }
                        ViewerUIUtilities.GetCurMainWindow().LytUIMngr.RefreshCamCollection();

                        // Only the cross cursor is reverted; other cursor shapes are left as they
                        // are.
                        if (Cursor == Cursors.Cross)
                            Cursor = Cursors.Arrow;

                    }

                    // if it is selected video window, update camera control dialog and pan control window
                    if (selVwCount == 1 && selCamId == m_camId && selSsgId == m_ssgId)
                    {
                        CameraControl camCtrl = null;
                        if (CameraControl.HasInstance())
                        {
                            camCtrl = CameraControl.GetInstance();
                            // The preset selection is reset to its first entry whenever control
                            // changes for the selected window.
                            camCtrl.controlComboBoxPreset.SelectedIndex = 0;
                            CameraControl.UpdateCamControlUI(m_camId, m_ssgId);
                            camCtrl.UpdateZoomSlider(true);
                        }

                        Panorama.UpdatePanoramaUI();
                    }

                }
                else if (info.Type == ExtraInfoType.WaitingCameraControl)
                {
                    // Shown for 3000 timer units, then handled by OnLostCameraControlElapsed.
                    DrawMessage((string)Application.Current.FindResource("VWCantGetCameraControl"));
                    if (m_timerMsgDisplay != null)
                    {
                        m_timerMsgDisplay.Stop();
                        m_timerMsgDisplay.RemoveElapsedEventHandler(OnLostCameraControlElapsed);
                        m_timerMsgDisplay.Dispose();
                        m_timerMsgDisplay = null;
                    }
                    m_timerMsgDisplay = new ViewerTimer(3000);
                    m_timerMsgDisplay.SetElapsedEventHandler(OnLostCameraControlElapsed);
                    m_timerMsgDisplay.Start();
                }
   
            }
        }

        private void DisableMenuItems()
        {
            // Disables the get-control item, every preset, video format and receive size entry,
            // and their parent menus.
            controlMenuItemGetCameraControl.IsEnabled = false;

            for (int i = 0; i < controlMenuItemPresetCameraAngles.Items.Count; i++)
            {
                MenuItem presetItemPresetCameraAngles = controlMenuItemPresetCameraAngles.Items[i] as MenuItem;
                presetItemPresetCameraAngles.IsEnabled = false;
            }

            controlMenuItemPresetCameraAngles.IsEnabled = false;

            for (int i = 0; i < controlMenuItemVideoFormat.Items.Count; i++)
            {
                MenuItem itemFormat = controlMenuItemVideoFormat.Items[i] as MenuItem;
                itemFormat.IsEnabled = false;
            }
            controlMenuItemVideoFormat.IsEnabled = false;

            for (int i = 0; i < controlMenuItemVideoReceiveSize.Items.Count; i++)
            {
                MenuItem resolutionItem = controlMenuItemVideoReceiveSize.Items[i] as MenuItem;
                resolutionItem.IsEnabled = false;
            }

            controlMenuItemVideoReceiveSize.IsEnabled = false;

            // The message timer is only stopped, not disposed, so the instance remains for the
            // next message path to dispose.
            if (m_timerMsgDisplay != null)
            {
                m_timerMsgDisplay.Stop();
            }

        }

        /// <summary>
        /// add snap
        /// </summary>
        private void GetCorrectSizeMargin(System.Drawing.Size size, double ratioWindow, ref Thickness thick, ref double widthTemp, ref double heightTemp)
        {

            // Left, Top and width are snapped to the nearest multiple of the grid size.
            thick.Left = GetCorrectValue(thick.Left, size.Width);
            thick.Top = GetCorrectValue(thick.Top, size.Height);
            // When the width is the larger value the height is first derived from it through the
            // window ratio.
            if (widthTemp > heightTemp)
                heightTemp = widthTemp * ratioWindow;
            widthTemp = GetCorrectValue(widthTemp, size.Width);
            double ratioSize = (double)size.Height / (double)size.Width;
            // If the window ratio matches the grid ratio within a relative tolerance of 0.00001,
            // the height is snapped independently; for a 16x9 grid with ratio 0.5625 it becomes a
            // multiple of 9. Otherwise it follows the snapped width.
            if (Math.Abs(ratioWindow - ratioSize) <= (ratioSize * 0.00001))
                heightTemp = GetCorrectValue(heightTemp, size.Height);
            else
                heightTemp = widthTemp * ratioWindow;
        }

        private double GetCorrectValue(double initPos, int length)
        {
            // Rounds to the nearest multiple of length, with ties going down: 37 with length 16
            // gives 32, 40 gives 32 and 41 gives 48. The int cast truncates toward zero, so -5
            // gives 0.
            int targetPos = (int)(initPos / length) * length;
            int nextPos = targetPos + length;
            if ((initPos - targetPos) <= (nextPos - initPos))
                return targetPos;
            else
                return nextPos;
        }

        private int GetMainWindowIdx()
        {
            // Stays -1 unless the parent is a Grid and the lookup sets an index.
            int mainWindowIdx = -1;
            Grid parent = Parent as Grid;
            if (parent != null)
            {
                int tabIdx = -1;
                ViewerUIUtilities.GetGridMWIdxTabIdx(parent, ref mainWindowIdx, ref tabIdx);
            }

            return mainWindowIdx;
        }

        public string GetMainWindowId()
        {
            // Returns an empty string when the index is -1 or no main window exists at that index.
            string MainWindowId = string.Empty;
            int mainWindowIdx = GetMainWindowIdx();
            if (mainWindowIdx != -1)
            {
                MainWindow currMainWindow = ViewerUIUtilities.GetMainWindow(mainWindowIdx);
                if (currMainWindow != null)
                {
                    MainWindowId = currMainWindow.MainWindowId;
                }
            }
            return MainWindowId;
        }

        private void GetVideoWindowZoomSlider(ref ZoomSlider vwZoomSlider)
        {
            Grid vwGrid = null;
            // For video and viewer PTZ windows the slider sits in the first Grid among the
            // parent's children; otherwise the parent Grid itself holds it.
            if (m_isVideoWindow || m_isViewerPTZ)
            {
                for (int i = 0; i < ((Grid)Parent).Children.Count; i++)
                {
                    vwGrid = ((Grid)Parent).Children[i] as Grid;
                    if (vwGrid != null)
                    {
                        break;
                    }
                }
            }
            else
            {
                vwGrid = (Grid)Parent;
            }

            // The slider is expected at child index 0; the as-cast yields null when that child is
            // not a ZoomSlider.
            vwZoomSlider = vwGrid.Children[0] as ZoomSlider;
        }

        private void RemoveVisual(Visual visual)
        {
            // Removes the element from both the visual and the logical tree.
            RemoveVisualChild(visual);
            RemoveLogicalChild(visual);
        }

        public void SetBlankVideoImageToOpaque(bool isOpaque)
        {
            m_isBlankVideoDisplay = isOpaque;
            if (m_isBlankVideoDisplay)
            {
                // The video image is cleared before the blank overlay is shown, and m_imgSource is
                // then forwarded to the delegate as it stands after that clear.
                ClearVideoImage();
                m_visBlankVideoImage.Opacity = 1;
                if (m_forwardImageDelegate != null)
                {
                    m_forwardImageDelegate(m_imgSource);
                }
            }
            else
            {
                m_visBlankVideoImage.Opacity = 0;
            }
        }

        public void ServerIsBusySetting()
        {
            string MsgServerInHighLoad = (string)Application.Current.FindResource("MsgServerIsInHighLoad");
            ShowMessageDelegate delDrawMessage = new ShowMessageDelegate(DrawMessage);
            // Both calls are queued at Normal priority, which the dispatcher runs in order, so the
            // message is drawn before the blank image is made opaque; this lets callers on any
            // thread use the method.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, delDrawMessage, MsgServerInHighLoad);
            SetBlankImageToOpaqueDelegate delSetImageToOpaqueIfInRightSize = new SetBlankImageToOpaqueDelegate(SetBlankVideoImageToOpaque);
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, delSetImageToOpaqueIfInRightSize, true);
        }

        private void SetTitlebarSizeInfo(bool isUseLargeFont)
        {
            // Picks the Large or Normal set of title bar metrics from resources; each cast must
            // match the resource type, with the resize offset stored as an int.
            if (isUseLargeFont)
            {
                m_titlebarHeight = (double)FindResource("TitlebarHeightLarge");
                m_titlebarTextHeight = (double)FindResource("TitlebarTextHeightLarge");

                m_menuIconWidth = (double)FindResource("MenuIconWidthLarge");
                m_menuIconHeight = (double)FindResource("MenuIconHeightLarge");

                m_cameraNameOffset = (double)FindResource("CameraNameOffsetLarge");

                
                m_viewModeIconOffset = (double)FindResource("ViewModeIconOffsetLarge");
                m_viewModeIconWidth = (double)FindResource("ViewModeIconWidthLarge");
                m_viewModeIconHeight = (double)FindResource("ViewModeIconHeightLarge");

                m_resizeOffset = (int)FindResource("ResizeOffsetLarge");
            }
            else
            {
                m_titlebarHeight = (double)FindResource("TitlebarHeightNormal");
                m_titlebarTextHeight = (double)FindResource("TitlebarTextHeightNormal");

                m_menuIconWidth = (double)FindResource("MenuIconWidth");
                m_menuIconHeight = (double)FindResource("MenuIconHeight");

                m_cameraNameOffset = (double)FindResource("CameraNameOffset");

                m_viewModeIconOffset = (double)FindResource("ViewModeIconOffset");
                m_viewModeIconWidth = (double)FindResource("ViewModeIconWidth");
                m_viewModeIconHeight = (double)FindResource("ViewModeIconHeight");

                m_resizeOffset = (int)FindResource("ResizeOffset");
            }
        }

        private void UpdateCursorIcon()
        {
            // Uses the current mouse position in this element's coordinates; when nothing is hit
            // the cursor is left unchanged.
            System.Windows.Point vwPos = Mouse.GetPosition(this);

            // perform hit test
            HitTestResult hitTestRes = VisualTreeHelper.HitTest(this, vwPos);
            if (hitTestRes != null)
            {
                // hit test on memu icon
                int mainWindowIdx = GetMainWindowIdx();
                MainWindow currMainWindow = ViewerUIUtilities.GetMainWindow(mainWindowIdx);
                MainWindow activeMainWindow = ViewerUIUtilities.GetCurMainWindow();
                // Detailed cursor choices apply only to a video window in the currently active
                // main window.
                if (m_isVideoWindow && activeMainWindow == currMainWindow)
                {
                    if (hitTestRes.VisualHit == m_visMenuIcon)
                    {
                        Cursor = Cursors.Arrow;
                        return;
                    }

                    // hit test on resize
                    if ((vwPos.X <= m_resizeOffset &&
                        vwPos.Y <= m_resizeOffset) ||
                        (vwPos.X >= Width - m_resizeOffset &&
                        vwPos.Y >= Height - m_resizeOffset))
                    {
                        Cursor = Cursors.SizeNWSE;
                    }
                    else if ((vwPos.X >= Width - m_resizeOffset &&
                            vwPos.Y <= m_resizeOffset) ||
                            (vwPos.Y >= Height - m_resizeOffset &&
                            vwPos.X <= m_resizeOffset))
                    {
                        Cursor = Cursors.SizeNESW;
                    }
                    // hit test on other components
                    else if (hitTestRes.VisualHit == m_visTitlebar ||
                        hitTestRes.VisualHit == m_visCameraName ||
                        hitTestRes.VisualHit == m_visViewMode ||
                        hitTestRes.VisualHit == m_visViewModeIcon ||
                        hitTestRes.VisualHit == m_visBorder)
                    {
                        Cursor = m_handCursor;
                    }
                    else
                    {
                        // hit test on other areas
                        if (activeMainWindow.LytUIMngr.GetSelVWCount() == 1 && m_isSelected)
                        {
                            // Inside the viewer PTZ window pan/tilt is not offered on the video,
                            // so the No cursor is shown.
                            if (m_viewerPTZId != -1)
                            {
                                Cursor = Cursors.No;
                            }
                            else if (m_videoMngr.HasCameraControl(m_ssgId, m_camId) && m_isLive)
                            {
                                VideoFormatType curFormatType = m_videoMngr.GetCameraVideoFormatType(m_ssgId, m_camId, m_mainWindowId);
                                // When panoramic format is supported but not active, a plain arrow
                                // is shown; otherwise the pan/tilt cursor comes from the camera
                                // settings node.
                                if (curFormatType != VideoFormatType.Panoramic &&
                                    CSM_CameraSettingsMngr.GetInstance().HasVideoFormatSupport(m_ssgId, m_camId, VideoFormatType.Panoramic))
                                {
                                    Cursor = Cursors.Arrow;
                                }
                                else
                                {
                                    Cursor = LayoutUtilities.UpdateCursorOnPanTilt(m_cameraSettingsNode);
                                }
                            }
                            else
                            {
                                Cursor = m_handCursor;
                            }
                        }
                        else
                        {
                            Cursor = m_handCursor;
                        }
                    }
                }
                else if (m_isVideoWindow)
                {
                    Cursor = m_handCursor;
                }
                else if (!m_isViewerPTZ && m_videoMngr.HasCameraControl(m_ssgId, m_camId))
                {
                    VideoFormatType curFormatType = m_videoMngr.GetCameraVideoFormatType(m_ssgId, m_camId, m_mainWindowId);
                    if (curFormatType != VideoFormatType.Panoramic &&
                        CSM_CameraSettingsMngr.GetInstance().HasVideoFormatSupport(m_ssgId, m_camId, VideoFormatType.Panoramic))
                    {
                        Cursor = Cursors.Arrow;
                    }
                    else
                    {
                        Cursor = LayoutUtilities.UpdateCursorOnPanTilt(m_cameraSettingsNode);
                    }
                }
                else
                {
                    Cursor = Cursors.Arrow;
                }
            }
        }
    }
}
