/*
 * Shows one camera's pan and tilt range in a single-instance WPF window, with a zoom box marking
 * the area the camera currently shows. The user drags the box to pan and tilt, drags its corner
 * thumbs to zoom, or draws a 4:3 rectangle to set pan, tilt and zoom together; each gesture ends
 * by sending the values through the camera settings manager. Camera-unit limits are read into
 * fields by UpdatePanoramPTZLimits, and pixel sizes are derived from them once an image arrives
 * (OnSingleImage) or a blank area is sized for digital PTZ (ImageForDigitalPTZ). Status,
 * configuration, permission and disconnect callbacks all re-run InitializeFunctionalComponents.
 * The static UpdatePanoramaUI moves the box to the camera's reported position, and PanoramaClosed
 * undoes every registration and clears the shared instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;


namespace Viewer
{
    /// <summary>
    /// Class Definition for Panorama
    /// </summary>
    public sealed partial class Panorama : Window, IDisposable
    {
        #region Class members

        /// <summary>
        /// Pixel width given to the image area when no panorama picture is shown;
        /// UpdateDialogDimensions derives the height from it so both axes keep the same scale.
        /// </summary>
        private const double PanoramaWidth = 480.0;
        private const double MarginWidth = 0.5;
        /// <summary>
        /// Height-to-width ratio used when turning zoom values into zoom box heights. The resize
        /// and rectangle code uses the literal 3/4 instead, so the two must be changed together to
        /// keep the box shape consistent.
        /// </summary>
        private const double AspectRatio = 0.75;
        /// <summary>
        /// The single shared window. GetInstance sets it and PanoramaClosed clears it, and every
        /// static member reads through it, so they either check it for null or need it set.
        /// </summary>
        private static Panorama m_self = null;
        /// <summary>
        /// Set only by UpdatePanoramaUI when the viewer holds control of the camera; every drag,
        /// resize and rectangle handler does nothing while it is false.
        /// </summary>
        private bool m_hasControl = false;
        private VVM.VVM_CameraCallback m_callback;
        /// <summary>
        /// Pointer position at the previous drag step; OnDragDelta moves the box by the difference
        /// from this point.
        /// </summary>
        private System.Windows.Point m_prevPanoramaPoint;
        /// <summary>
        /// Pointer position relative to the zoom box when the drag started, so the box keeps the
        /// same offset under the pointer.
        /// </summary>
        private System.Windows.Point m_prevBorderPoint;
        private String m_ssgId;
        private String m_camId;
        /// <summary>
        /// The four Rest values are the allowed pan and tilt bounds; converted to pixels they
        /// become the clear area of the gray mask.
        /// </summary>
        private double m_leftRest;
        private double m_rightRest;
        private double m_topRest;
        private double m_bottomRest;
        /// <summary>
        /// Zoom limits: in the non-digital branch wide is ZoomLimitMax and tele is ZoomLimitMin, in
        /// the digital branch the maximum and minimum zoom values.
        /// </summary>
        private double m_wide;
        private double m_tele;
        private double m_curPan;
        private double m_curTilt;
        private double m_curZoom;
        private bool m_closeType;
        /// <summary>
        /// The four pano bounds are the whole range the image covers in camera units: the pan/tilt
        /// maximum widened by half of a zoom width so the box fits at the extremes.
        /// </summary>
        private double m_panoLeftBounds;
        private double m_panoRightBounds;
        private double m_panoTopBounds;
        private double m_panoBottomBounds;
        /// <summary>
        /// Pan and tilt maximums; their spans set the pan and tilt units per canvas pixel in
        /// PixelToActualPan and PixelToActualTilt.
        /// </summary>
        private double m_left;
        private double m_right;
        private double m_top;
        private double m_bottom;
        /// <summary>
        /// Canvas pixel where pan and tilt are both zero; positions right of or above it give
        /// positive pan or tilt.
        /// </summary>
        private System.Windows.Point m_center;
        /// <summary>
        /// Max sizes come from the wide zoom value, min sizes from tele; which pair sizes the
        /// canvas depends on m_isDigitalPTZ.
        /// </summary>
        private double m_zoomBoxMaxWidth;
        private double m_zoomBoxMaxHeight;
        private double m_zoomBoxMinWidth;
        private double m_zoomBoxMinHeight;
        /// <summary>
        /// Allowed range for the zoom box centre in image pixels; OnDragDelta keeps the box centre
        /// inside it.
        /// </summary>
        private double m_leftLimit;
        private double m_rightLimit;
        private double m_topLimit;
        private double m_bottomLimit;
        /// <summary>
        /// Box centre captured when a resize starts, so resizing keeps the box centred on the same
        /// spot.
        /// </summary>
        private System.Windows.Point m_zoomBoxCenterPoint;
        /// <summary>
        /// Window size captured during initialization; SetDefaultProperties returns the window to
        /// it.
        /// </summary>
        private double m_origWindowHeight;
        private double m_origWindowWidth;

        /// <summary>
        /// Zoom value most recently sent from the rectangle gesture in OnMouseLeftButtonUp.
        /// </summary>
        private double m_zoomValue = 0.0;
        /// <summary>
        /// Pixel edges of the clear (non-gray) area, computed from the Rest bounds by
        /// UpdateGrayBorderBounds.
        /// </summary>
        private double m_leftBounds;
        private double m_rightBounds;
        private double m_topBounds;
        private double m_bottomBounds;
        /// <summary>
        /// Canvas-relative point where the left button went down; the rectangle is drawn from this
        /// anchor.
        /// </summary>
        private System.Windows.Point m_point;
        /// <summary>
        /// True from a left button press while holding control until release, a drag, a resize or
        /// deactivation; only then can OnMouseMove draw the rectangle.
        /// </summary>
        private bool m_canDrawRec = false;
        /// <summary>
        /// Holds the result of the last control request made by double click; while true the next
        /// left button release is ignored and rectangle drawing is blocked.
        /// </summary>
        private bool m_isDoubleClicked = false;
        private bool m_isResizing = false;
        private bool m_isMoving = false;
        /// <summary>
        /// The last panorama picture received; null for digital PTZ or when none arrived. It
        /// decides which element drag positions are read from and whether the gray mask is drawn
        /// over a picture.
        /// </summary>
        ImageSource m_imageSource = null;
        /// <summary>
        /// Static so callers can ask about it without an instance; set when closing begins and
        /// cleared on creation and on activation.
        /// </summary>
        private static bool m_isPanoramaClosed = false;

        public static bool IsPanoramaClosed
        {
            // Read-only view of the closing flag for other windows.
            get { return m_isPanoramaClosed; }
        }

        /*
         *  True: When the camera is digitalPTZ CH
         *  False:The camera is normal CH
         */
        private bool m_isDigitalPTZ = false;
        /// <summary>
        /// Last camera status seen, compared in OnStatus so repeated notifications of the same
        /// status cause no re-initialization.
        /// </summary>
        VCM.VCM_CameraStatusType m_camStatus;

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for the Panorama class.
        /// </summary>
        private Panorama(String ssgId, String camId)
        {
            // Any exception during setup is caught and dropped here, so GetInstance still stores
            // and returns the object even if only part of the setup ran.
            try
            {
                InitializeComponent();
                ViewerUIUtilities.InitializeSharedDialogInfo(this, ViewerWindows.Panorama);
                m_ssgId = ssgId;
                m_camId = camId;
                InitializePanorama();

                InitializeFunctionalComponents(ssgId, camId);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Constructor for the Panorama class.
        /// </summary>
        private Panorama(String ssgId, String camId, Size winSize, double iTop, double iLeft, WindowState winState)
        {
            // Unlike the other constructor this one does not call InitializeSharedDialogInfo; it
            // applies the given state, size and position itself.
            InitializeComponent();
            WindowState = winState;
            // A saved size is applied only when it is not below the window minimum; for example a
            // width of 200 with a MinWidth of 300 keeps the size from the markup.
            if (winSize.Width >= MinWidth)
            {
                Width = winSize.Width;
            }

            if (winSize.Height >= MinHeight)
            {
                Height = winSize.Height;
            }
            Top = iTop;
            Left = iLeft;
            m_ssgId = ssgId;
            m_camId = camId;
            // Runs after the size is applied, so the size it records for SetDefaultProperties is
            // the restored one.
            InitializePanorama();
            InitializeFunctionalComponents(ssgId, camId);
        }

        private void InitializePanorama()
        {
            // Captures the current size as the size to return to on reset and on close.
            m_origWindowHeight = Height;
            m_origWindowWidth = Width;
            m_isPanoramaClosed = false;
            m_closeType = false;
            // Caches the status so OnStatus can tell a real change from a repeat.
            m_camStatus = VCM.VCM_ConfigMngr.GetInstance().GetCameraStatus(m_ssgId, m_camId);
            // Lets the main window report how it is closing; the value reaches
            // UpdateSharedDialogInfo when this window closes.
            ViewerUIUtilities.GetClosingTypeOfMW = CloseType; 
            // Each registration here is undone in PanoramaClosed; leaving one out there would keep
            // this window reachable from the managers after close.
            VCM.VCM_ConfigMngr.GetInstance().RegisterForCamStatus(OnStatus);
            VCM.VCM_ConfigMngr.GetInstance().RegisterClient(OnConfigUpdate);
            VCM.VCM_ConfigMngr.GetInstance().RegisterForSpecificPermissions(OnPermissionChanged);
            SSC.SSC_SSGCommMngr.GetInstance().RegisterForSSGDisconnectionEvents(OnSsgDisconnect);
        }

        /// <summary>
        /// Common code for Panorama constructors
        /// </summary>
        private void InitializeFunctionalComponents(String ssgId, String camId)
        {
            // Re-run on construction and by the status, configuration, permission and disconnect
            // callbacks, so every step must be safe to repeat; exceptions are swallowed.
            try
            {
                m_ssgId = ssgId;
                m_camId = camId;
                VCM.VCM_CameraStatusType camStatus = VCM.VCM_ConfigMngr.GetInstance().GetCameraStatus(m_ssgId, m_camId);
                bool isCamStatus = VCM.VCM_ConfigMngr.GetInstance().CheckCamBasedOnStatusType(camStatus);
                // Removing before adding keeps exactly one closing handler even though this method
                // runs many times.
                Closing -= new System.ComponentModel.CancelEventHandler(MainWindowUtilities.OnChildWindowClosing);
                Closing += new System.ComponentModel.CancelEventHandler(MainWindowUtilities.OnChildWindowClosing);
                // Setting the enviroment for the panorama
                controlLabelMessage.Foreground = (System.Windows.Media.Brush)System.Windows.Application.Current.FindResource("VWMessageBrush");
                // Hides the message label; HasPermissionToViewControlCameras may show it again
                // below.
                controlLabelMessage.Opacity = 0;

                m_isDigitalPTZ = false;
                // Exactly one video window must be selected. Because of short-circuit evaluation
                // the permission check, which also sets the label text, runs only when the first
                // two conditions pass.
                if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1 && isCamStatus!=false&& HasPermissionToViewControlCameras())
                {
                    // Cameras with digital PTZ support get a blank area instead of a panorama
                    // picture, and the box is sized from tele.
                    if (CSM.CSM_CameraSettingsMngr.GetInstance().HasVideoFormatSupport(m_ssgId, m_camId, VVM.VideoFormatType.DigitalPTZ))
                    {
                        m_isDigitalPTZ = true;
                        VVM.VideoFormatType vfType = VVM.VVM_VideoMngr.GetInstance().GetCameraVideoFormatType(m_ssgId, m_camId, ViewerUIUtilities.GetCurMainWindow().MainWindowId);
                        if (vfType == VVM.VideoFormatType.DigitalPTZ) //Only if vide format is of type digital ptz
                        {
                            // During the first construction m_self is still null, because
                            // GetInstance assigns it only after the constructor returns, so this
                            // setup runs only on later re-initialization.
                            if (m_self != null)
                            {
                                controlImagePanorama.Source = null;
                                UpdatePanoramPTZLimits();
                                ImageForDigitalPTZ(m_ssgId, m_camId);
                            }
                        }
                        else
                        {
                            // Digital PTZ is supported but the current format is not digital PTZ,
                            // so the window is reset to its original size without an image.
                            controlImagePanorama.Source = null;
                            SetDefaultProperties();
                        }
                        UpdatePanoramaUI();
                    }
                    else
                    {
                        // A new callback is created on every pass; the panorama image arrives
                        // later through OnSingleImage, which builds the pixel geometry.
                        m_callback = new VVM.VVM_CameraCallback(Dispatcher);
                        m_callback.OnSingleJPEGCallback = OnSingleImage;
                        VVM.VVM_VideoMngr.GetInstance().GetPanoramaImage(ssgId, camId, m_callback);
                    }
                }
                else
                {
                    // Without a single selection, usable status or permissions, the box is drawn
                    // black, control is dropped and any rectangle is removed; as above, this is
                    // skipped during the first construction.
                    if (m_self != null)
                    {
                        controlImagePanorama.Source = null;
                        SetDefaultProperties();
                        m_self.controlBorder.BorderBrush = Brushes.Black;
                        m_self.controlPathCross.Stroke = Brushes.Black;
                        m_self.m_hasControl = false;
                        m_self.Cursor = Cursors.Arrow;
                        m_self.RemoveRect();
                    }
                }

                // Limits are refreshed after the branch above; when all four pan/tilt maximums are
                // zero there is no range, so rectangle drawing is turned off.
                UpdatePanoramPTZLimits();
                if (m_left == 0 && m_right == 0 && m_top == 0 && m_bottom == 0)
                    m_canDrawRec = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Check whether the instance is exists or not.
        /// </summary>
        public static bool HasInstance()
        {
            // True while a window exists, that is between GetInstance and PanoramaClosed.
            if (m_self == null)
                return false;
            else
                return true;
        }

        private bool HasPermissionToViewControlCameras()
        {
            // Returns true only when both LiveViewing and Control are granted. The label shows a
            // message only when LiveViewing is missing; with LiveViewing but no Control it is
            // cleared and false is returned.
            bool retValStatus = false;
            string strMessage = string.Empty;
            double opacity = 0;
            if (VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.LiveViewing))
            {   
                if (VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.Control))
                {
                    retValStatus = true;
                }
            }
            else
            {
                opacity = 1.0;
                strMessage = Application.Current.FindResource("VWViewLiveVideoNoPermission").ToString();
            }
            SetLabelMessage(opacity, strMessage);
            return retValStatus;
        }

        /// <summary>
        /// Set the window opacity and its label message.
        /// </summary>
        private void SetLabelMessage(double opacity, string message)
        {
            // Opacity 0 hides the label, 1 shows it.
            controlLabelMessage.Opacity = opacity;
            controlLabelMessage.Content = message;            
        }

        /// <summary>
        /// Whether the dialog is visible or not
        /// </summary>
        /// <returns></returns>
        public static bool IsDialogVisible()
        {
            // False when no instance exists or the instance is hidden or collapsed.
            if (m_self != null && m_self.Visibility == Visibility.Visible)
                return true;

            return false;
        }

        /// <summary>
        /// Whether the dialog is focused or not
        /// </summary>
        /// <returns></returns>
        public static bool IsDialogFocused()
        {
            // Reports keyboard focus on the window element itself, not on its children.
            return m_self != null && m_self.IsFocused;
        }

        private void CloseType(bool close)
        {
            // Stored until close and passed to UpdateSharedDialogInfo.
            m_closeType = close;
        }

        /// <summary>
        /// Before closing the window, unregister for disconnect events and revert the dialog properties to original size.
        /// </summary>
        private void PanoramaClosed(object sender, EventArgs e)
        {            
            // The null check makes a second call do nothing, because m_self is cleared at the end.
            if (m_self != null)
            {
                VCM.VCM_ConfigMngr configMngr = VCM.VCM_ConfigMngr.GetInstance();
                configMngr.UnregisterForCamStatus(OnStatus);
                configMngr.UnregisterClient(OnConfigUpdate);
                configMngr.UnregisterForSpecificPermissions(OnPermissionChanged);
                SSC.SSC_SSGCommMngr.GetInstance().UnregisterForSSGDisconnectionEvents(OnSsgDisconnect);
                // The window goes back to its recorded size before UpdateSharedDialogInfo runs.
                SetDefaultProperties();
                ViewerUIUtilities.UpdateSharedDialogInfo(this, ViewerWindows.Panorama, m_closeType);
                ViewerUIUtilities.UnsetClosingTypeOfMW(CloseType); // UnRegister event

                // The callback is detached from the video manager before it is disposed, so no
                // image is delivered to a disposed callback.
                VVM.VVM_VideoMngr.GetInstance().RemoveSingleJpegCallback(m_ssgId, m_camId);
                if (m_callback != null)
                {
                    m_callback.OnSingleJPEGCallback = null;
                    m_callback.Dispose();
                    m_callback = null;
                }

                // Cleared last; afterwards the static members see no instance and the next
                // GetInstance builds a new window.
                m_self = null;
            }

        }

        private void OnDialogClosing(object sender, EventArgs e)
        {
            // Marks closing as begun; OnWindowActivated clears it again.
            m_isPanoramaClosed = true;
        }

        /// <summary>
        /// Get an instance of the Panorama class.
        /// </summary>
        public static Panorama GetInstance(String ssgId, String camId)
        {
            // Lazy single instance: when a window already exists the given ids are ignored and the
            // existing window with its own camera is returned, so a camera switch goes through
            // UpdatePanoramaUI(ssgId, camId).
            if (m_self == null)
            {
                m_self = new Panorama(ssgId, camId);
            }

            return m_self;
        }

        /// <summary>
        /// Get an instance of the Panorama class.
        /// </summary>
        public static Panorama GetInstance(String ssgId, String camId, Size winSize, double iTop, double iLeft, WindowState winState)
        {
            // As above, size, position and state apply only when the window is first created.
            if (m_self == null)
            {
                m_self = new Panorama(ssgId, camId, winSize, iTop, iLeft, winState);
            }

            return m_self;
        }

        /// <summary>
        /// Convert a pixel value to an actual pan value.
        /// </summary>
        private double PixelToActualPan(double value)
        {
            double panValue = 0;
            // Scales canvas pixels by the pan span over the canvas width. Example: m_left -170,
            // m_right 170, canvas 340 px gives 1 unit per pixel, so 50 px becomes 50. The result
            // is always positive; callers add the sign.
            panValue = Math.Abs(value) * (Math.Abs(m_left) + m_right) / controlGridPanoramaCanvas.Width;
            return panValue;
        }

        /// <summary>
        /// Convert a pixel value to an actual tilt value.
        /// </summary>
        private double PixelToActualTilt(double value)
        {
            double tiltValue = 0;
            // Same scaling for tilt over the canvas height; callers add the sign.
            tiltValue = Math.Abs(value) * (Math.Abs(m_bottom) + m_top) / controlGridPanoramaCanvas.Height;
            return tiltValue;
        }

        /// <summary>
        /// Convert a pixel value to an actual zoom value.
        /// </summary>
        private double PixelToActualZoom(double value)
        {
            double zoomValue = 0;
            // Digital PTZ scales by tele over the minimum box width, otherwise by wide over the
            // maximum box width. Example: wide 60 and a maximum width of 80 px turn a 40 px box
            // into zoom 30. A zero box width returns 0.
            if (m_isDigitalPTZ)
            {
                if (m_zoomBoxMinWidth != 0)
                    zoomValue = value * m_tele / m_zoomBoxMinWidth;
            }
            else
            {
                if (m_zoomBoxMaxWidth != 0)
                    zoomValue = value * m_wide / m_zoomBoxMaxWidth;
            }
            return zoomValue;
        }
        /// <summary>
        /// Get the center point for the panorama image.
        /// </summary>
        private Point GetPanoramaImageCenterPoint()
        {
            Point pt = new Point();
            // The zero point sits at the left span's share of the width. Example: m_left -100,
            // m_right 300, canvas 400 px gives X = 100; Y is worked out the same way from the top
            // span.
            pt.X = Math.Abs(m_left) * controlGridPanoramaCanvas.Width / (Math.Abs(m_left) + m_right);
            pt.Y = m_top * controlGridPanoramaCanvas.Height / (m_top + Math.Abs(m_bottom));
            return pt;
        }

        /// <summary>
        /// Set default properties for the Panorama dialog
        /// </summary>
        private void SetDefaultProperties()
        {
            // Only the window size is restored; the image and box sizes are left as they are.
            Height = m_origWindowHeight;
            Width = m_origWindowWidth;
        }

        /// <summary>
        /// Event handler for drag delta begun when the zoom box is moved.
        /// </summary>
        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Without control the box does not move.
            if (m_hasControl)
            {
                double left = 0;
                double top = 0;

                System.Windows.Point curPanoramaPoint;
                // With no picture the pointer is read relative to the grid, otherwise relative to
                // the image element.
                if (m_imageSource == null)
                {
                    curPanoramaPoint = Mouse.GetPosition(controlGridPanorama);
                }
                else
                {
                    curPanoramaPoint = Mouse.GetPosition(controlImagePanorama);
                }

                // Movement since the previous drag step, added to the box margin below.
                double deltaLeft = curPanoramaPoint.X - m_prevPanoramaPoint.X;
                double deltaTop = curPanoramaPoint.Y - m_prevPanoramaPoint.Y;

                // Subtracting the grab offset gives where the box's left edge would be; past the
                // left edge it is pinned at 0.
                if (curPanoramaPoint.X - m_prevBorderPoint.X < 0)
                {
                    left = 0;
                }
                else if ((curPanoramaPoint.X - m_prevBorderPoint.X + controlBorder.Width) > controlImagePanorama.Width)
                {
                    left = controlImagePanorama.Width - controlBorder.Width;
                }
                else
                {
                    // When the previous pointer position was outside the image, the distance it
                    // went past the edge plus the gap between grab offset and box edge is added,
                    // so the box catches up with the pointer.
                    if (m_prevPanoramaPoint.X > controlImagePanorama.Width)
                        deltaLeft += Math.Abs(m_prevPanoramaPoint.X - controlImagePanorama.Width) + Math.Abs(controlBorder.Width - m_prevBorderPoint.X);
                    else if (m_prevPanoramaPoint.X < controlImagePanorama.Margin.Left)
                        deltaLeft -= Math.Abs(m_prevPanoramaPoint.X - controlImagePanorama.Margin.Left) + Math.Abs(m_prevBorderPoint.X - controlBorder.Margin.Left);

                    left = controlBorder.Margin.Left + deltaLeft;
                }

                // The vertical axis follows the same three cases as the horizontal one.
                if (curPanoramaPoint.Y - m_prevBorderPoint.Y < 0)
                {
                    top = 0;
                }
                else if ((curPanoramaPoint.Y - m_prevBorderPoint.Y + controlBorder.Height) > controlImagePanorama.Height)
                {
                    top = controlImagePanorama.Height - controlBorder.Height;
                }
                else
                {
                    if (m_prevPanoramaPoint.Y > controlImagePanorama.Height)
                        deltaTop += Math.Abs(m_prevPanoramaPoint.Y - controlImagePanorama.Height) + Math.Abs(controlBorder.Height - m_prevBorderPoint.Y);
                    else if (m_prevPanoramaPoint.Y < controlImagePanorama.Margin.Top)
                        deltaTop -= Math.Abs(m_prevPanoramaPoint.Y - controlImagePanorama.Margin.Top) + Math.Abs(m_prevBorderPoint.Y - controlBorder.Margin.Top);
                    top = controlBorder.Margin.Top + deltaTop;
                }
                // The box centre is then held inside the limits. Example: box 40 px wide,
                // m_leftLimit 20.5, computed left -5 gives centre 15, so left becomes 0.5.
                double centralX = left + controlBorder.Width / 2;
                double centralY = top + controlBorder.Height / 2;
                if (centralX < m_leftLimit)
                {
                    left = m_leftLimit - controlBorder.Width / 2;
                }
                else if (centralX > m_rightLimit)
                {
                    left = m_rightLimit - controlBorder.Width / 2;
                }

                if (centralY < m_topLimit)
                {
                    top = m_topLimit - controlBorder.Height / 2;
                }
                else if (centralY > m_bottomLimit)
                {
                    top = m_bottomLimit - controlBorder.Height / 2;
                }

                controlBorder.Margin = new Thickness(left, top, 0, 0);

                // Saved as the base for the next delta.
                m_prevPanoramaPoint = curPanoramaPoint;
                if (Cursor != Cursors.ScrollAll)
                {
                    Cursor = Cursors.ScrollAll;
                }
                // While moving, rectangle drawing is off and UpdatePanoramaUI stops repositioning
                // the box, so camera position updates do not fight the drag.
                m_canDrawRec = false;
                m_isMoving = true;
                m_isDoubleClicked = false;
            }
        }

        /// <summary>
        /// Event handler for when the drag begins on the current zoom box position within panorama.
        /// </summary>
        private void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            // Both points are taken before the control check so OnDragDelta always has a base,
            // even if control arrives during the drag.
            m_prevPanoramaPoint = Mouse.GetPosition(controlGridPanorama);
            m_prevBorderPoint = Mouse.GetPosition(controlBorder);
            if (m_hasControl)
            {
                Cursor = Cursors.ScrollAll;
                m_canDrawRec = false;
                m_isMoving = true;
                m_isDoubleClicked = false;
            }
        }

        /// <summary>
        /// Event handler for when the drag is completed on the current zoom box position within panorama.
        /// </summary>
        private void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Commits a move only when a move actually took place while holding control.
            if (m_hasControl && m_isMoving)
            {
                Point centerPoint = new Point();
                centerPoint.X = controlBorder.Margin.Left + controlBorder.Width / 2;
                centerPoint.Y = controlBorder.Margin.Top + controlBorder.Height / 2;

                double left = 0;
                double top = 0;
                if (m_isDigitalPTZ)
                {
                    // Subtracting half the zoom box size turns the box centre into canvas
                    // coordinates, because the canvas is inset by about half a box.
                    left = centerPoint.X - m_zoomBoxMinWidth / 2;
                    top = centerPoint.Y - m_zoomBoxMinHeight / 2;
                }
                else
                {
                    left = centerPoint.X - m_zoomBoxMaxWidth / 2;
                    top = centerPoint.Y - m_zoomBoxMaxHeight / 2;
                }
                double panValue = 0;
                // Right of the zero point gives positive pan, left gives negative.
                if (left > m_center.X)
                {
                    panValue = PixelToActualPan(left - m_center.X);
                }
                else if (left < m_center.X)
                {
                    panValue = PixelToActualPan(m_center.X - left) * (-1);
                }
                else
                {
                    panValue = 0;
                }

                double tiltValue = 0;
                // Screen Y grows downward, so below the zero point gives negative tilt. Example:
                // m_center.Y 50 and top 70 give -PixelToActualTilt(20).
                if (top > m_center.Y)
                {
                    tiltValue = PixelToActualTilt(top - m_center.Y) * -1;
                }
                else if (top < m_center.Y)
                {
                    tiltValue = PixelToActualTilt(m_center.Y - top);
                }
                else
                {
                    tiltValue = 0;
                }
                // Only pan and tilt change; zoom is resent at its current value.
                CSM.CSM_CameraSettingsMngr.GetInstance().SetPanTiltZoom(m_ssgId, m_camId, panValue, tiltValue, m_curZoom);

                Cursor = Cursors.Cross;

                // Keeps the box inside the clear area of the gray mask. The right and bottom
                // checks run last, so if the box is larger than the clear area they win.
                double tempLeft = controlBorder.Margin.Left < m_leftBounds ? m_leftBounds : controlBorder.Margin.Left;
                double tempTop = controlBorder.Margin.Top < m_topBounds ? m_topBounds : controlBorder.Margin.Top;

                tempLeft = controlBorder.Margin.Left + controlBorder.Width > m_rightBounds ? m_rightBounds - controlBorder.Width : tempLeft;
                tempTop = controlBorder.Margin.Top + controlBorder.Height > m_bottomBounds ? m_bottomBounds - controlBorder.Height : tempTop;

                controlBorder.Margin = new Thickness(tempLeft, tempTop, 0, 0);

                m_isMoving = false;
            }
        }

        private void UpdateGrayBorderBounds()
        {
            // Converts the allowed pan/tilt bounds to pixel edges for the gray mask; tilt up maps
            // to the top edge.
            m_leftBounds = PanToPixel(m_leftRest);
            m_topBounds = TiltToPixel(m_topRest);
            m_rightBounds = PanToPixel(m_rightRest);
            m_bottomBounds = TiltToPixel(m_bottomRest);
        }

        /// <summary>
        /// To crop a region in the panorama image.
        /// </summary>
        private void CreateGrayBorder(ImageSource source, double left, double top, double right, double bottom)
        {
            // Each edge that is exactly zero is replaced by 0.001 before the clear rectangle is
            // built.
            left = left == 0 ? 0.001 : left;
            top = top == 0 ? 0.001 : top;
            right = right == 0 ? 0.001 : right;
            bottom = bottom == 0 ? 0.001 : bottom;



            if (source != null)
            {
                // The full image rectangle minus the allowed rectangle gives the region outside
                // the allowed range, which is filled dark gray.
                RectangleGeometry rgFull = new RectangleGeometry(new Rect(0, 0, controlImagePanorama.Width, controlImagePanorama.Height));
                // Width is right minus the absolute left edge and height is the absolute bottom
                // minus top, so the edges are used as pixel positions.
                RectangleGeometry rgEmpty = new RectangleGeometry(new Rect(left, top, right - Math.Abs(left), Math.Abs(bottom) - top));

                PathGeometry pg = Geometry.Combine(rgFull, rgEmpty, GeometryCombineMode.Exclude, null);

                DrawingGroup dg = new DrawingGroup();

                // The picture is drawn at its own size and the gray region over it, since later
                // drawing children are painted on top.
                ImageDrawing id = new ImageDrawing(source, new Rect(0, 0, source.Width, source.Height));
                dg.Children.Add(id);

                GeometryDrawing gd = new GeometryDrawing(Brushes.DarkGray, null, pg);
                dg.Children.Add(gd);

                DrawingImage di = new DrawingImage(dg);
                controlImagePanorama.Source = di;
            }
            else
            {
                // Without a picture only the gray region is shown.
                controlImagePanorama.Source = null;
                RectangleGeometry rgFull = new RectangleGeometry(new Rect(0, 0, controlImagePanorama.Width, controlImagePanorama.Height));
                RectangleGeometry rgEmpty = new RectangleGeometry(new Rect(left, top, right - Math.Abs(left), Math.Abs(bottom) - top));

                PathGeometry pg = Geometry.Combine(rgFull, rgEmpty, GeometryCombineMode.Exclude, null);

                DrawingGroup dg = new DrawingGroup();

                GeometryDrawing gd = new GeometryDrawing(Brushes.DarkGray, null, pg);
                dg.Children.Add(gd);

                DrawingImage di = new DrawingImage(dg);
                controlImagePanorama.Source = di;
            }
        }

        /// <summary>
        /// Convert an actual pan value to a pixel value.
        /// </summary>
        private double PanToPixel(double panValue)
        {
            // Scales by pixels per pan unit and offsets from the zero pan pixel. Example: pano
            // bounds -200 and 200 on a 400 px image give 1 px per unit and midpoint 200; pan -50
            // maps to 150 and pan 50 to 250.
            double size = Math.Abs(panValue) * controlImagePanorama.Width / (Math.Abs(m_panoLeftBounds) + m_panoRightBounds);
            double midValue = Math.Abs(m_panoLeftBounds) * controlImagePanorama.Width / (Math.Abs(m_panoLeftBounds) + m_panoRightBounds);

            if (panValue < 0)
            {
                size = midValue - size;
            }
            else
            {
                size = midValue + size;
            }

            return size;
        }

        /// <summary>
        /// Convert an actual tilt value to a pixel value.
        /// </summary>
        private double TiltToPixel(double tiltValue)
        {
            double size = Math.Abs(tiltValue) * controlImagePanorama.Height / (m_panoTopBounds + Math.Abs(m_panoBottomBounds));
            // Positive tilt moves up the screen. Example: pano top 100, bottom -100, height 200
            // give midpoint 100; tilt 30 maps to 70 and tilt -30 to 130.
            double midValue = m_panoTopBounds * controlImagePanorama.Height / (m_panoTopBounds + Math.Abs(m_panoBottomBounds));

            if (tiltValue > 0)
            {
                size = midValue - size;
            }
            else
            {
                size = midValue + size;
            }
            return size;
        }

        /// <summary>
        /// Callback method to receive a panorama image or live image in case of digital ptz camera.
        /// </summary>
        private void OnSingleImage(String ssgId, String camId, ImageSource source, DateTime captureTime)
        {
            // Runs only with exactly one selected video window and Control permission; otherwise
            // the picture is cleared.
            if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1 && VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(ssgId, camId, VCM.VCM_PermissionType.Control))
            {
                bool hasPTZ = false;
                // Pan and tilt both supported is required before box sizes and the centre are
                // computed.
                if (VVM.VVM_VideoMngr.GetInstance().IsPanSupported(m_self.m_ssgId, m_self.m_camId) && 
                    VVM.VVM_VideoMngr.GetInstance().IsTiltSupported(m_self.m_ssgId, m_self.m_camId))
                {
                    hasPTZ = true;
                }
                if (source != null)
                {
                    // The image element takes the picture's size, and the window content is
                    // widened by both side frames and heightened by both frames plus the caption.
                    m_imageSource = source;
                    controlImagePanorama.Source = source;
                    controlImagePanorama.Width = (double)source.Width;
                    controlImagePanorama.Height = (double)source.Height;
                    windowTitlePanorama.Width = (double)(source.Width + 2 * SystemParameters.FixedFrameVerticalBorderWidth);
                    windowTitlePanorama.Height = (double)(source.Height + 2 * SystemParameters.FixedFrameHorizontalBorderHeight + SystemParameters.WindowCaptionHeight);
                }
                else
                {
                    // Without a picture the area is sized from the pan/tilt spans by
                    // UpdateDialogDimensions.
                    m_imageSource = null;
                    controlImagePanorama.Source = null;
                    UpdateDialogDimensions();
                }

                if (hasPTZ)
                {
                    // The box covers one wide zoom width in pixels; without pan and tilt support
                    // the previous sizes remain.
                    m_zoomBoxMaxWidth = m_wide * controlImagePanorama.Width / (Math.Abs(m_panoLeftBounds) + m_panoRightBounds);
                    m_zoomBoxMaxHeight = m_wide * AspectRatio * controlImagePanorama.Height / (Math.Abs(m_panoBottomBounds) + m_panoTopBounds);
                }
                // The canvas is the image minus one box, so its area is exactly where the box
                // centre can travel.
                controlGridPanoramaCanvas.Width = controlImagePanorama.Width - m_zoomBoxMaxWidth;
                controlGridPanoramaCanvas.Height = controlImagePanorama.Height - m_zoomBoxMaxHeight;

                // Example: a 480 px image with a 60 px box gives m_leftLimit 30.5, m_rightLimit
                // 450.5 and a 420 px canvas.
                m_leftLimit = m_zoomBoxMaxWidth / 2 + 0.5;
                m_topLimit = m_zoomBoxMaxHeight / 2 + 0.5;

                m_rightLimit = controlImagePanorama.Width - m_zoomBoxMaxWidth / 2 + 0.5;
                m_bottomLimit = controlImagePanorama.Height - m_zoomBoxMaxHeight / 2 + 0.5;

                // The canvas is offset by the limits, so canvas coordinates equal box-centre
                // coordinates minus about half a box.
                controlGridPanoramaCanvas.Margin = new Thickness(m_leftLimit, m_topLimit, 0, 0);

                if (hasPTZ)
                {
                    m_center = GetPanoramaImageCenterPoint();
                    UpdatePanoramaUI();
                }
                // The gray mask is rebuilt after the sizes change, because its pixel edges depend
                // on them.
                UpdateGrayBorderBounds();
                CreateGrayBorder(m_imageSource, m_leftBounds, m_topBounds, m_rightBounds, m_bottomBounds);
            }
            else
            {
                controlImagePanorama.Source = null;
            }

        }

        /// <summary>
        /// Update the digital camera image in the panorama dialog.
        /// </summary>
        private void ImageForDigitalPTZ(String ssgId, String camId)
        {
            // Digital PTZ counterpart of OnSingleImage: no picture, with the canvas sized from the
            // smaller tele box.
            if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1 && VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(ssgId, camId, VCM.VCM_PermissionType.Control))
            {
                bool hasPTZ = false;
                if (VVM.VVM_VideoMngr.GetInstance().IsPanSupported(m_self.m_ssgId, m_self.m_camId) && VVM.VVM_VideoMngr.GetInstance().IsTiltSupported(m_self.m_ssgId, m_self.m_camId))
                {
                    hasPTZ = true;
                }

                // There is never a picture here; the area is sized from the pan/tilt spans.
                m_imageSource = null;
                controlImagePanorama.Source = null;
                UpdateDialogDimensions();

                if (hasPTZ)
                {
                    m_zoomBoxMaxWidth = m_wide * controlImagePanorama.Width / (Math.Abs(m_panoLeftBounds) + m_panoRightBounds);
                    m_zoomBoxMaxHeight = m_wide * AspectRatio * controlImagePanorama.Height / (Math.Abs(m_panoBottomBounds) + m_panoTopBounds);
                    // The minimum box uses tele; the maximum box is still computed because the
                    // resize cap and PixelToActualZoom read it.
                    m_zoomBoxMinWidth = m_tele * controlImagePanorama.Width / (Math.Abs(m_panoLeftBounds) + m_panoRightBounds);
                    m_zoomBoxMinHeight = m_tele * AspectRatio * controlImagePanorama.Height / (Math.Abs(m_panoBottomBounds) + m_panoTopBounds);
                }
                // The canvas uses the tele box here, so canvas coordinates in digital mode are
                // offset by half the minimum box.
                controlGridPanoramaCanvas.Width = controlImagePanorama.Width - m_zoomBoxMinWidth;
                controlGridPanoramaCanvas.Height = controlImagePanorama.Height - m_zoomBoxMinHeight;

                m_leftLimit = m_zoomBoxMinWidth / 2 + 0.5;
                m_topLimit = m_zoomBoxMinHeight / 2 + 0.5;
                m_rightLimit = controlImagePanorama.Width - m_zoomBoxMinWidth / 2 + 0.5;
                m_bottomLimit = controlImagePanorama.Height - m_zoomBoxMinHeight / 2 + 0.5;

                controlGridPanoramaCanvas.Margin = new Thickness(m_leftLimit, m_topLimit, 0, 0);

                if (hasPTZ)
                {
                    m_center = GetPanoramaImageCenterPoint();
                    UpdatePanoramaUI();
                }
                UpdateGrayBorderBounds();
                CreateGrayBorder(m_imageSource, m_leftBounds, m_topBounds, m_rightBounds, m_bottomBounds);

            }
            else
            {
                controlImagePanorama.Source = null;
            }
        }

        /// <summary>
        /// Callback method provided to the ConfigMngr class to receive camera status updates.
        /// </summary>
        private void OnStatus(String ssgId, String camId, VCM.VCM_CameraStatusType camStatus)
        {
            // Reacts only to this camera and only when the status differs from the cached one.
            if (ssgId == m_ssgId && camId == m_camId && m_camStatus != camStatus)
            {
                // Disabled and disconnected statuses are ignored without updating the cache, so a
                // later return to the cached status is treated as no change.
                if (camStatus != VCM.VCM_CameraStatusType.Disabled && 
                    camStatus != VCM.VCM_CameraStatusType.VCM_CAM_DISCONNECTED)
                {
                    InitializeFunctionalComponents(ssgId, camId);
                    m_camStatus = camStatus;
                }
            }
        }

        /// <summary>
        /// Callback method provided to the ConfigMngr class to receive configuration changes.
        /// </summary>
        private void OnConfigUpdate(String ssgId, String camId, VCM.VCM_UpdateType type)
        {
            // Only the extended capabilities update re-initializes; other update types are
            // ignored.
            if (ssgId == m_ssgId && camId == m_camId)
            {
                switch (type)
                {
                    case VCM.VCM_UpdateType.EXTENDED_CAMERA_CAPABILITIES_SET:
                        {
                            InitializeFunctionalComponents(ssgId, camId);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Callback method provided to the ConfigMngr class to receive permission changes.
        /// </summary>
        private void OnPermissionChanged(string ssgId, string groupId, XmlNodeList permissionRefNodes, VCM.VCM_UpdateType updateType)
        {
            string sConnectedGrpId = string.Empty;
            // Permission changes count only for the group this viewer is connected to on the
            // window's server.
            sConnectedGrpId = VCM.VCM_ConfigMngr.GetInstance().GetConnectedGrpId(ssgId);

            if (ssgId == m_ssgId && sConnectedGrpId.Equals(groupId))
            {
                switch (updateType)
                {
                    case VCM.VCM_UpdateType.AddedToGroup:
                    case VCM.VCM_UpdateType.CAM_GROUP_CONTROL_PERMISSION_REMOVED:
                        {
                            // One re-initialization is enough, so the loop stops at the first node
                            // whose text names the Control or LiveViewing permission.
                            foreach (XmlNode node in permissionRefNodes)
                            {
                                if (string.Equals(node.InnerText, VCM.VCM_PermissionType.Control.ToString())
                                    || string.Equals(node.InnerText, VCM.VCM_PermissionType.LiveViewing.ToString()))
                                {
                                    InitializeFunctionalComponents(ssgId, m_camId);
                                    break;
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Callback method invoked when connection to server is lost and grouped into that server.
        /// </summary>
        private void OnSsgDisconnect()
        {
            // Re-initializes on every disconnection event without checking which server dropped;
            // the checks inside then reset the window.
            InitializeFunctionalComponents(m_ssgId, m_camId);
        }

        /// <summary>
        /// Event handler for mouse double click event.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click requests control only when it is not held already and both ids are
            // set.
            if (!string.IsNullOrEmpty(m_ssgId) && !string.IsNullOrEmpty(m_camId) && e.LeftButton == MouseButtonState.Pressed && !m_hasControl)
            {
                MainWindow curObj = ViewerUIUtilities.GetCurMainWindow();
                if (curObj.LytUIMngr.GetSelVWCount() > 0)
                {
                    // Uses the first selected video window; control is requested only if its live
                    // video is running.
                    VideoWindowFrameworkElement oTempWin = curObj.LytUIMngr.GetSelectedVideoWindows()[0];
                    if (VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.Control) && oTempWin.IsLiveVideoStarted)
                    {
                        // The stored result makes the following left button release be ignored
                        // instead of being taken as a recentre click.
                        m_isDoubleClicked = VVM.VVM_VideoMngr.GetInstance().GetCameraControl(m_ssgId, m_camId);
                    }
                }
            }
        }


        /// <summary>
        /// Update the UI components for the Panorama.
        /// </summary>
        public void UpdatePanoramaUI(String ssgId, String camId)
        {
            // Runs only while the window is shown; exceptions are swallowed.
            if (m_self != null && m_self.IsVisible)
            {
                try
                {
                    InitializeFunctionalComponents(ssgId, camId);
                }
                catch
                {
                }
            }
            
        }

        public static bool IsPTZLimitSet()
        {
            // Dereferences m_self without checking it, so callers must make sure an instance
            // exists. True when any bound or maximum is non-zero.
            return m_self.m_leftRest != 0 ||
                                 m_self.m_rightRest != 0 ||
                                 m_self.m_topRest != 0 ||
                                 m_self.m_bottomRest != 0 ||
                                 m_self.m_left != 0 ||
                                 m_self.m_right != 0 ||
                                 m_self.m_top != 0 ||
                                 m_self.m_bottom != 0;
        }
        /// <summary>
        /// Update the user interface of the Panorama.
        /// </summary>
        public static void UpdatePanoramaUI()
        {
            // The static refresh that moves the box to the camera's reported pan, tilt and zoom
            // and colours it by control state.
            if (m_self != null)
            {
                if (VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_self.m_ssgId, m_self.m_camId, VCM.VCM_PermissionType.Control)
                    && IsPTZLimitSet()) //To handle the case of control of dialog open, the window focus is lost before resync 
                {
                    // Current values are read fresh on each call and kept in fields that the drag
                    // and resize commits use.
                    VVM.ZoomSettings zoomSettings = VVM.VVM_VideoMngr.GetInstance().GetZoomSettings(m_self.m_ssgId, m_self.m_camId);

                    m_self.m_curPan = VVM.VVM_VideoMngr.GetInstance().GetCurrentPanValue(m_self.m_ssgId, m_self.m_camId);
                    m_self.m_curTilt = VVM.VVM_VideoMngr.GetInstance().GetCurrentTiltValue(m_self.m_ssgId, m_self.m_camId);
                    m_self.m_curZoom = zoomSettings.CurrentZoom;
                    // Old bounds are kept so the gray mask is rebuilt only when the allowed range
                    // actually changed.
                    double tmpLeftRest = m_self.m_leftRest;
                    double tmpRightRest = m_self.m_rightRest;
                    double tmpTopRest = m_self.m_topRest;
                    double tmpBottomRest = m_self.m_bottomRest;

                    m_self.m_leftRest = VVM.VVM_VideoMngr.GetInstance().GetMaxPanLeftBounds(m_self.m_ssgId, m_self.m_camId);
                    m_self.m_rightRest = VVM.VVM_VideoMngr.GetInstance().GetMaxPanRightBounds(m_self.m_ssgId, m_self.m_camId);
                    m_self.m_topRest = VVM.VVM_VideoMngr.GetInstance().GetMaxTiltUpBounds(m_self.m_ssgId, m_self.m_camId);
                    m_self.m_bottomRest = VVM.VVM_VideoMngr.GetInstance().GetMaxTiltDownBounds(m_self.m_ssgId, m_self.m_camId);

                    if (tmpLeftRest != m_self.m_leftRest || tmpRightRest != m_self.m_rightRest || tmpTopRest != m_self.m_topRest || tmpBottomRest != m_self.m_bottomRest)
                    {
                        m_self.UpdateGrayBorderBounds();
                        m_self.CreateGrayBorder(m_self.m_imageSource, m_self.m_leftBounds, m_self.m_topBounds, m_self.m_rightBounds, m_self.m_bottomBounds);
                    }
                    
                    //Add limit check to avoid zoom box width to be NaN.
                    //zoom box width needs to be always > 0 to calculate actual 
                    //pan value in panorama.xaml mouse down
                    if (0 != m_self.m_wide && 0 != m_self.m_panoLeftBounds && 0 != m_self.m_panoRightBounds)
                    {
                        // Box width is the current zoom in pixels. Example: zoom 40 on a 480 px
                        // image covering 480 pan units gives 40 px.
                        m_self.controlBorder.Width = m_self.m_curZoom * m_self.controlImagePanorama.Width / (Math.Abs(m_self.m_panoLeftBounds) + m_self.m_panoRightBounds);
                    }
                    else
                    {
                        m_self.controlBorder.Width = 0;
                    }
                    
                    if (0 != m_self.m_panoBottomBounds && 0 != m_self.m_panoTopBounds)
                    {
                        // With a zero tilt bound the height keeps its previous value.
                        m_self.controlBorder.Height = m_self.m_curZoom * AspectRatio * m_self.controlImagePanorama.Height / (Math.Abs(m_self.m_panoBottomBounds) + m_self.m_panoTopBounds);
                    }

                    bool enablePTZ = true;
                    VVM.VideoFormatType vfType = VVM.VVM_VideoMngr.GetInstance().GetCameraVideoFormatType(m_self.m_ssgId, m_self.m_camId, ViewerUIUtilities.GetCurMainWindow().MainWindowId);
                    bool hasVfType = CSM.CSM_CameraSettingsMngr.GetInstance().HasVideoFormatSupport(m_self.m_ssgId, m_self.m_camId, VVM.VideoFormatType.DigitalPTZ);
                    // The camera supports digital PTZ but is not streaming in that format, so the
                    // box is shown black and control is dropped.
                    if (vfType != VVM.VideoFormatType.DigitalPTZ && hasVfType != false)
                    {
                        enablePTZ = false;                        
                        m_self.controlBorder.BorderBrush = Brushes.Black;
                        m_self.controlPathCross.Stroke = Brushes.Black;
                        m_self.Cursor = Cursors.Arrow;
                        m_self.m_hasControl = false;
                        m_self.RemoveRect();
                    }
                    else if (!VVM.VVM_VideoMngr.GetInstance().IsPanSupported(m_self.m_ssgId, m_self.m_camId)
                       && !VVM.VVM_VideoMngr.GetInstance().IsTiltSupported(m_self.m_ssgId, m_self.m_camId))
                    {
                        enablePTZ = false;
                    }
                    else if (VVM.VVM_VideoMngr.GetInstance().HasCameraControl(m_self.m_ssgId, m_self.m_camId))
                    {
                        m_self.controlBorder.BorderBrush = Brushes.Yellow;
                        m_self.controlPathCross.Stroke = Brushes.Yellow;
                        m_self.m_hasControl = true;
                    }
                    else
                    {
                        m_self.controlBorder.BorderBrush = Brushes.Blue;
                        m_self.controlPathCross.Stroke = Brushes.Blue;
                        m_self.m_hasControl = false;
                        m_self.Cursor = Cursors.Arrow;
                    }

                    // While the user is dragging with control, the box is not moved from the
                    // camera's position.
                    if (!m_self.m_isMoving || !m_self.m_hasControl)
                    {
                        double left = 0;
                        double top = 0;
                        // The camera position is converted to pixels and clamped at zero, then
                        // half the box is subtracted to turn the centre into a top-left margin.
                        left = m_self.PanToPixel(m_self.m_curPan);
                        top = m_self.TiltToPixel(m_self.m_curTilt);

                        if (left < 0)
                        {
                            left = 0;
                        }
                        if (top < 0)
                        {
                            top = 0;
                        }
                        left -= m_self.controlBorder.Width / 2;
                        top -= m_self.controlBorder.Height / 2;

                        // In digital mode the box is also held inside the gray mask's clear area.
                        if (vfType == VVM.VideoFormatType.DigitalPTZ)
                        {
                            if (left < 0)
                            {
                                left = 0;
                            }
                            if (top < 0)
                            {
                                top = 0;
                            }

                            left = left > m_self.m_rightBounds - m_self.controlBorder.Width ? m_self.m_rightBounds - m_self.controlBorder.Width : left;
                            top = top > m_self.m_bottomBounds - m_self.controlBorder.Height ? m_self.m_bottomBounds - m_self.controlBorder.Height : top;
                        }

                        m_self.controlBorder.Margin = new Thickness(left, top, 0, 0);
                        if (enablePTZ)
                        {
                            m_self.Cursor = Cursors.Cross;
                        }
                    }

                    // Any rectangle left from an unfinished gesture is removed.
                    if (!m_self.m_canDrawRec)
                    {
                        m_self.RemoveRect();
                    }

                }

            }
        }

        /// <summary>
        /// Update the dimensions of the Panorama dialog.
        /// </summary>
        private void UpdateDialogDimensions()
        {
            // Height is chosen so a pixel stands for the same number of units on both axes.
            // Example: a pan span of 960 gives 2 units per pixel, so a tilt span of 240 gives a
            // height of 120.
            double panoXDist = Math.Abs(m_panoRightBounds - m_panoLeftBounds);
            double panoYDist = Math.Abs(m_panoBottomBounds - m_panoTopBounds);
            double panoRatioValue = panoXDist / PanoramaWidth;

            double panoramaHeight = 0.0;
            if (panoRatioValue > 0)
            {
                panoramaHeight = panoYDist / (panoRatioValue);
            }
            else
            {
                // With a zero pan span the height falls back to the original window height minus
                // the frames and caption.
                panoramaHeight = (m_origWindowHeight - (2 * SystemParameters.FixedFrameHorizontalBorderHeight + SystemParameters.WindowCaptionHeight));
            }

            controlImagePanorama.Width = PanoramaWidth;
            controlImagePanorama.Height = panoramaHeight;
            windowTitlePanorama.Width = PanoramaWidth + 2 * SystemParameters.FixedFrameVerticalBorderWidth;
            windowTitlePanorama.Height = panoramaHeight + 2 * SystemParameters.FixedFrameHorizontalBorderHeight + SystemParameters.WindowCaptionHeight;
        }

        /// <summary>
        /// Update the pan / tilt / zoom limits for the panorama.
        /// </summary>
        private void UpdatePanoramPTZLimits()
        {
            // Rest bounds limit where the camera may point; the plain maximums below give the
            // travel range used for scaling.
            m_leftRest = VVM.VVM_VideoMngr.GetInstance().GetMaxPanLeftBounds(m_ssgId, m_camId);
            m_rightRest = VVM.VVM_VideoMngr.GetInstance().GetMaxPanRightBounds(m_ssgId, m_camId);
            m_topRest = VVM.VVM_VideoMngr.GetInstance().GetMaxTiltUpBounds(m_ssgId, m_camId);
            m_bottomRest = VVM.VVM_VideoMngr.GetInstance().GetMaxTiltDownBounds(m_ssgId, m_camId);

            m_left = VVM.VVM_VideoMngr.GetInstance().GetMaxPanLeft(m_ssgId, m_camId);
            m_right = VVM.VVM_VideoMngr.GetInstance().GetMaxPanRight(m_ssgId, m_camId);
            m_top = VVM.VVM_VideoMngr.GetInstance().GetMaxTiltUp(m_ssgId, m_camId);
            m_bottom = VVM.VVM_VideoMngr.GetInstance().GetMaxTiltDown(m_ssgId, m_camId);
            //if camera has only zoom in/out control then collapse the panorama ptz frame and pan/tilt bars
            if (m_leftRest == 0 && m_rightRest == 0 && m_topRest == 0 && m_bottomRest == 0)
            {
                controlBorder.Visibility = System.Windows.Visibility.Collapsed;
                controlPathCross.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                controlBorder.Visibility = System.Windows.Visibility.Visible;
                controlPathCross.Visibility = System.Windows.Visibility.Visible;
            }

            if (CSM.CSM_CameraSettingsMngr.GetInstance().HasVideoFormatSupport(m_ssgId, m_camId, VVM.VideoFormatType.DigitalPTZ))
            {
                // In digital PTZ mode the box edges are measured from the tele value, so the
                // bounds widen by half of tele.
                m_wide = VVM.VVM_VideoMngr.GetInstance().GetMaxZoomValue(m_ssgId, m_camId);
                m_tele = VVM.VVM_VideoMngr.GetInstance().GetMinZoomValue(m_ssgId, m_camId);
                m_panoLeftBounds = m_left - (double)m_tele / 2;
                m_panoRightBounds = m_right + (double)m_tele / 2;
                // Math.Round rounds halves to even by default. Example: a zoom value of 60 adds
                // round(22.5) = 22 to the top bound, not 23.
                m_panoTopBounds = m_top + System.Math.Round((double)(m_tele / 2 * AspectRatio));
                m_panoBottomBounds = m_bottom - System.Math.Round((double)(m_tele / 2 * AspectRatio));
            }
            else
            {
                VVM.ZoomSettings zoomSettings = VVM.VVM_VideoMngr.GetInstance().GetZoomSettings(m_ssgId, m_camId);
                m_wide = zoomSettings.ZoomLimitMax;
                m_tele = zoomSettings.ZoomLimitMin;
                // Otherwise the bounds widen by half the wide zoom, so a wide box centred at the
                // maximum pan fits in the image. Example: m_left -100 and wide 60 give -130.
                m_panoLeftBounds = m_left - (double)m_wide / 2;
                m_panoRightBounds = m_right + (double)m_wide / 2;
                m_panoTopBounds = m_top + System.Math.Round((double)(m_wide / 2 * AspectRatio));
                m_panoBottomBounds = m_bottom - System.Math.Round((double)(m_wide / 2 * AspectRatio));
            }
        }

        /// <summary>
        /// Event handler for resizing the border.
        /// </summary>
        private void OnBorderResize(object sender, DragDeltaEventArgs e)
        {
            // Only diagonal drags in a corner's own direction resize; for each thumb one diagonal
            // grows the box and the opposite one shrinks it, and other directions are ignored.
            if (m_hasControl)
            {
                Thumb thumb = sender as Thumb;

                if (thumb != null)
                {
                    double dX = e.HorizontalChange;
                    double dY = e.VerticalChange;
                    double dXDist = Math.Abs(e.HorizontalChange);
                    double dYDist = Math.Abs(e.VerticalChange);
                    double dDist = 0.0;

                    Thickness tmpThickness = controlBorder.Margin;

                    // The step size is the horizontal change, or the vertical one when there is no
                    // horizontal change.
                    if (dXDist != 0)
                        dDist = dXDist;
                    else
                        dDist = dYDist;

                    if (thumb == controlThumbTopleft)
                    {
                        if (dX > 0 && dY > 0)
                        {
                            // Shrinking is skipped when it would make the width zero or negative.
                            if ((controlBorder.Width - dDist) > 0)
                                controlBorder.Width = controlBorder.Width - dDist;
                        }
                        else if (dX < 0 && dY < 0)
                        {
                            controlBorder.Width = controlBorder.Width + dDist;
                        }
                    }
                    else if (thumb == controlThumbBottomRight)
                    {
                        if (dX > 0 && dY > 0)
                        {
                            controlBorder.Width = controlBorder.Width + dDist;
                        }
                        else if (dX < 0 && dY < 0)
                        {
                            if ((controlBorder.Width - dDist) > 0)
                                controlBorder.Width = controlBorder.Width - dDist;
                        }
                    }
                    else if (thumb == controlThumbTopRight)
                    {
                        if (dX < 0 && dY > 0)
                        {
                            if ((controlBorder.Width - dDist) > 0)
                                controlBorder.Width = controlBorder.Width - dDist;
                        }
                        else if (dX > 0 && dY < 0)
                        {
                            controlBorder.Width = controlBorder.Width + dDist;
                        }
                    }
                    else if (thumb == controlThumbBottomleft)
                    {
                        if (dX < 0 && dY > 0)
                        {
                            controlBorder.Width = controlBorder.Width + dDist;
                        }
                        else if (dX > 0 && dY < 0)
                        {
                            if ((controlBorder.Width - dDist) > 0)
                                controlBorder.Width = controlBorder.Width - dDist;
                        }
                    }

                    // The height follows from the width at 4:3, rounded to whole pixels.
                    controlBorder.Height = Math.Round(controlBorder.Width * 3 / 4);

                    // Width is capped at the wide-zoom box size.
                    if (controlBorder.Width > m_zoomBoxMaxWidth)
                    {
                        controlBorder.Width = m_zoomBoxMaxWidth;
                        controlBorder.Height = Math.Round(controlBorder.Width * 3 / 4);
                    }

                    // Centring on the point captured at OnResizeStarted makes the box grow and
                    // shrink about its centre rather than about the dragged corner.
                    tmpThickness.Left = m_zoomBoxCenterPoint.X - controlBorder.Width / 2;
                    tmpThickness.Top = m_zoomBoxCenterPoint.Y - controlBorder.Height / 2;

                    controlBorder.Margin = tmpThickness;
                }
                m_isResizing = true;
                m_canDrawRec = false;
            }
        }

        /// <summary>
        /// Event handler for resize when the resize is completed.
        /// </summary>
        private void OnResizeCompleted(object sender, DragCompletedEventArgs e)
        {
            if (m_hasControl && m_isResizing)
            {
                // Enforces the smallest box, tele scaled into pixels. Example: tele 10, wide 60
                // and a maximum width of 80 px give about 13.3 px.
                if (controlBorder.Width < m_tele * m_zoomBoxMaxWidth / m_wide)
                {
                    Thickness tmpThickness = controlBorder.Margin;
                    controlBorder.Width = m_tele * m_zoomBoxMaxWidth / m_wide;
                    controlBorder.Height = Math.Round(controlBorder.Width * 3 / 4);
                    tmpThickness.Left = m_zoomBoxCenterPoint.X - controlBorder.Width / 2;
                    tmpThickness.Top = m_zoomBoxCenterPoint.Y - controlBorder.Height / 2;
                    controlBorder.Margin = tmpThickness;
                }

                // Zoom is sent only when it differs from the camera's current zoom.
                double zoomVal = PixelToActualZoom(controlBorder.Width);
                if (zoomVal != m_curZoom)
                {
                    CSM.CSM_CameraSettingsMngr.GetInstance().SetZoom(m_ssgId, m_camId, zoomVal);
                }                
                m_isResizing = false;
            }
        }

        /// <summary>
        /// Event handler for resize when the resize is started.
        /// </summary>
        private void OnResizeStarted(object sender, DragStartedEventArgs e)
        {
            // Must run before OnBorderResize so the centre comes from the box before resizing.
            m_zoomBoxCenterPoint.X = controlBorder.Margin.Left + controlBorder.Width / 2;
            m_zoomBoxCenterPoint.Y = controlBorder.Margin.Top + controlBorder.Height / 2;
        }

        /// <summary>
        /// Event handler for when the mouse moves when drawing the rectangle inside the panorama for zooming.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Drawing is allowed only with control, after a press on the canvas, and while no
            // move, resize or double click is active.
            if (m_hasControl && m_canDrawRec && !m_isResizing && !m_isMoving && !m_isDoubleClicked)
            {
                if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
                {
                    Point pt = e.GetPosition(controlGridPanoramaCanvas);
                    double width = Math.Abs(m_point.X - pt.X);
                    double height = Math.Abs(m_point.Y - pt.Y);
                    double tempWidth = 0;
                    double tempHeight = 0;
                    // Movements under 0.00001 px in both directions are ignored.
                    if (width < 0.00001 && height < 0.00001)
                    {
                        return;
                    }
                    // The larger extent fixes the 4:3 rectangle. Example: a drag of 80 by 30 px
                    // gives 80 by 60.
                    if (width > height)
                    {
                        tempWidth = width;
                        tempHeight = tempWidth * 3 / 4;
                    }
                    else
                    {
                        tempHeight = height;
                        tempWidth = tempHeight * 4 / 3;
                    }
                    // Capped at the wide-zoom box width.
                    if (tempWidth > m_zoomBoxMaxWidth)
                    {
                        tempWidth = m_zoomBoxMaxWidth;
                        tempHeight = tempWidth * 3 / 4;
                    }
                    Thickness tempThickness = new Thickness();

                    // The anchor stays at the press point and the rectangle extends toward the
                    // quadrant the pointer is in.
                    if (pt.X >= m_point.X && pt.Y >= m_point.Y)
                    {
                        tempThickness.Top = m_point.Y;
                        tempThickness.Left = m_point.X;
                    }
                    else if (pt.X <= m_point.X && pt.Y <= m_point.Y)
                    {
                        tempThickness.Top = m_point.Y - tempHeight;
                        tempThickness.Left = m_point.X - tempWidth;
                    }
                    else if (pt.X <= m_point.X && pt.Y >= m_point.Y)
                    {
                        tempThickness.Top = m_point.Y;
                        tempThickness.Left = m_point.X - tempWidth;
                    }
                    else if (pt.X >= m_point.X && pt.Y <= m_point.Y)
                    {
                        tempThickness.Top = m_point.Y - tempHeight;
                        tempThickness.Left = m_point.X;
                    }
                    Rectangle myRect = GetRect();
                    // Adding half the zoom box size converts from canvas coordinates to the grid
                    // the rectangle is placed in.
                    if (m_isDigitalPTZ)
                    {
                        tempThickness.Left += m_zoomBoxMinWidth / 2;
                        tempThickness.Top += m_zoomBoxMinHeight / 2;
                    }
                    else
                    {
                        tempThickness.Left += m_zoomBoxMaxWidth / 2;
                        tempThickness.Top += m_zoomBoxMaxHeight / 2;
                    }
                    if (myRect == null)
                    {
                        myRect = new Rectangle();
                        myRect.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        myRect.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        myRect.SnapsToDevicePixels = true;
                        myRect.Stroke = Brushes.Blue;
                        // The tag built from both ids is how GetRect and RemoveRect find this
                        // camera's rectangle.
                        myRect.Tag = m_ssgId + m_camId;
                        myRect.Width = tempWidth;
                        myRect.Height = tempHeight;
                        myRect.Margin = tempThickness;
                        controlGridPanorama.Children.Add(myRect);
                    }
                    else
                    {
                        myRect.Width = tempWidth;
                        myRect.Height = tempHeight;
                        myRect.Margin = tempThickness;
                    }
                }
            }
        }

        /// <summary>
        /// Removing the rectangle inside the panorama for zooming.
        /// </summary>
        private void RemoveRect()
        {
            // Only the first Rectangle among the grid's children is examined; it is removed if its
            // tag matches, otherwise nothing is removed.
            Rectangle resRect = null;

            try
            {
                foreach (var child in controlGridPanorama.Children)
                {
                    if (child is Rectangle)
                    {
                        resRect = child as Rectangle;
                        if (Object.Equals(resRect.Tag, m_ssgId + m_camId))
                        {
                            break;
                        }

                        resRect = null;
                        break;
                    }
                }

                if (resRect != null)
                {
                    controlGridPanorama.Children.Remove(resRect);
                }
            }
            catch
            {
                //To handle the case where ctrl+alt+del causes disconnect and reconnect
                //which UI thread tries to iterate a empty child while method is invoked
                //from UI thread and background thread. 
            }
        }

        /// <summary>
        /// Get the rectangle inside the panorama for zooming.
        /// </summary>
        private Rectangle GetRect()
        {
            Rectangle ret = null;
            try
            {
                // Unlike RemoveRect, every child is searched for a rectangle with the matching
                // tag; null when none is found.
                foreach (var child in controlGridPanorama.Children)
                {
                    if (child is Rectangle && ((Rectangle)child).Tag != null && (string)((Rectangle)child).Tag == m_ssgId + m_camId)
                    {
                        ret = (Rectangle)child;
                        break;
                    }
                }
            }
            catch
            {
                //To handle the case where ctrl+alt+del causes disconnect and reconnect
                //which UI thread tries to iterate a empty child while method is invoked
                //from UI thread and background thread. 
            }
            return ret;
        }

        /// <summary>
        /// Event handler invoked when the left mouse button is released.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The release that follows a double click is consumed so it is not taken as a click
            // gesture.
            if (m_isDoubleClicked)
            {
                m_isDoubleClicked = false;
                return;
            }

            if (m_canDrawRec)
            {
                m_canDrawRec = false;
                if (m_hasControl)
                {
                    Point pt = new Point(); ;
                    double zoomValue = 0;
                    // With no rectangle drawn, a click recentres on the pointer at the current
                    // zoom.
                    if (GetRect() == null)
                    {
                        pt = Mouse.GetPosition(controlGridPanoramaCanvas);
                        zoomValue = m_curZoom;//if zoom is not select (read only)
                    }
                    else
                    {
                        Rectangle rec = GetRect();
                        if (rec != null)
                        {
                            if (m_isDigitalPTZ)
                            {
                                // The rectangle centre is converted back to canvas coordinates and
                                // the zoom comes from its width.
                                pt.X = rec.Margin.Left - m_zoomBoxMinWidth / 2 + rec.Width / 2;
                                pt.Y = rec.Margin.Top - m_zoomBoxMinHeight / 2 + rec.Height / 2;
                                zoomValue = PixelToActualZoom(rec.Width);
                            }
                            else
                            {
                                pt.X = rec.Margin.Left - m_zoomBoxMaxWidth / 2 + rec.Width / 2;
                                pt.Y = rec.Margin.Top - m_zoomBoxMaxHeight / 2 + rec.Height / 2;
                                zoomValue = PixelToActualZoom(rec.Width);
                            }
                        }
                    }

                    double panValue = 0;
                    // The sign rules match OnDragCompleted: right of the zero point is positive
                    // pan, below it negative tilt.
                    if (pt.X > m_center.X)
                    {
                        panValue = PixelToActualPan(pt.X - m_center.X);
                    }
                    else if (pt.X < m_center.X)
                    {
                        panValue = PixelToActualPan(m_center.X - pt.X) * (-1);
                    }
                    else
                    {
                        panValue = 0;
                    }

                    double tiltValue = 0;
                    if (pt.Y > m_center.Y)
                    {
                        tiltValue = PixelToActualTilt(pt.Y - m_center.Y) * (-1);
                    }
                    else if (pt.Y < m_center.Y)
                    {
                        tiltValue = PixelToActualTilt(m_center.Y - pt.Y);
                    }
                    else
                    {
                        tiltValue = 0;
                    }

                    m_zoomValue = zoomValue;
                    CSM.CSM_CameraSettingsMngr.GetInstance().SetPanTiltZoom(m_ssgId, m_camId, panValue, tiltValue, zoomValue);

                    // Releases the capture taken on button down and removes the rectangle once the
                    // command has been sent.
                    Mouse.Capture(null);
                    RemoveRect();
                }
            }
        }

        /// <summary>
        /// Event handler invoked when the left mouse button is pressed.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press point is stored even without control; drawing starts only with control.
            Point pt = Mouse.GetPosition(controlGridPanoramaCanvas);
            m_point = pt;

            if (m_hasControl)
            {
                // Capturing the grid keeps move and release events coming when the pointer leaves
                // it during the drag.
                Mouse.Capture(controlGridPanorama);
                m_canDrawRec = true;
                m_isDoubleClicked = false;
            }
        }

        /// <summary>
        /// IDispose method implementation.
        /// </summary>
        public void Dispose()
        {
            // Disposes the callback without clearing the field; PanoramaClosed handles the full
            // teardown.
            if (m_callback != null)
            {
                m_callback.Dispose();
            }
        }

        /// <summary>
        /// OnWindowActivated method
        /// </summary>
        private void OnWindowActivated(object sender, EventArgs e)
        {
            // Reopening or focusing the window clears the closing flag.
            m_isPanoramaClosed = false;
        }

        private void OnWindowDeactivated(object sender, EventArgs e)
        {
            // Losing focus ends any rectangle gesture and cancels PTZ control of the selected
            // video window.
            RemoveRect();
            m_canDrawRec = false;
            ViewerUIUtilities.CancelPTZControlOfSelectedVW(ViewerUIUtilities.GetCurMainWindow());            
        }

        void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The difference between grid and window heights is negative, so the check accepts
            // only points above the grid's top edge, within that distance and within the window
            // width.
            double height = m_self.controlGridPanorama.ActualHeight - m_self.ActualHeight;
            Point pt = Mouse.GetPosition(m_self.controlGridPanorama);
            if (pt.Y >= height && pt.Y < 0 && pt.X >= 0 && pt.X <= m_self.ActualWidth)
            {
                // A pending move or resize is committed instead of being lost; the event arguments
                // are not read, so null is passed.
                if (m_isMoving)
                {
                    OnDragCompleted(null, null);
                    return;
                }
                if (m_isResizing)
                {
                    OnResizeCompleted(null, null);
                    return;
                }
                RemoveRect();
                m_canDrawRec = false;
            }
        }

        /// <summary>
        /// KeyDownHandler method will call the MainWindow KeyDownHandler method
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Key repeats are dropped; other key events go to the main window's handler so
            // shortcuts keep working while this window has focus.
            if (!e.IsRepeat)
            {
                MainWindow mWin = ViewerUIUtilities.GetCurMainWindow();
                if (mWin != null)
                {
                    mWin.KeyDownHandler(sender, e);
                }
            }
        }

        /// <summary>
        /// KeyUpHandler method will call the MainWindow KeyUpHandler method
        /// </summary>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // Mirrors OnKeyDown for key release.
            if (!e.IsRepeat)
            {
                MainWindow mWin = ViewerUIUtilities.GetCurMainWindow();
                if (mWin != null)
                {
                    mWin.KeyUpHandler(sender, e);
                }
            }
        }

        #endregion
    }

}
