/*
 * Hosts a single WPF tool window that copies the frames of the one selected video window into a
 * preview 320 pixels wide and lets the user mark a zoom box on it. The box's position and width
 * are sent to the selected window as fractions of the preview, through SetZoomBoxProperties. While
 * the user drags with the left button, the mouse handlers draw a blue rubber-band rectangle and
 * commit it to a yellow rectangle on release. After that, the thumbs of controlBorder move or
 * resize the yellow box, keeping the height-to-width ratio of the selected window.
 * UpdateVideoWindowZoombox is the one method in this class that turns box geometry into relative
 * values; it also keeps a static count and ordering of zoomed video windows and resets the oldest
 * when more than m_maxScalingVW are zoomed. InitializeFunctionalComponents rebuilds everything for
 * a camera, tearing down the previous preview and frame forwarding first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using VLM;
using ViewerComm.CMN;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for ViewerPTZ.xaml
    /// </summary>
    public sealed partial class ViewerPTZ : Window, IDisposable
    {
        /// <summary>
        /// Passed to ViewerTimer in InitializeFunctionalComponents as the interval after which
        /// OnTooltipTimerElapsed hides the hint tooltip.
        /// </summary>
        const int m_tooltipTimerInterval = 5000;
        const double MarginWidth = 2;
        /// <summary>
        /// Fraction of the maximum zoom box size below which a box is grown back; with a 320x240
        /// preview the minimum is 16x12.
        /// </summary>
        const double MinimumDimension = 0.05;
        /// <summary>
        /// Fraction of the maximum size used for a box created by a single click; a 320x240 preview
        /// gives an 80x60 box.
        /// </summary>
        const double DefaultRelativeDimension = 0.25;
        /// <summary>
        /// The single live window. GetInstance creates it on demand, and OnClosed clears it so the
        /// next call builds a new window.
        /// </summary>
        static ViewerPTZ m_self;
        /// <summary>
        /// Set true in OnClosing, and back to false on activation or when the preview is sized;
        /// read through IsViewerPTZClosed.
        /// </summary>
        static bool m_isViewerPTZClosed;
        /// <summary>
        /// Highest ordering number handed to a zoomed video window, with -1 meaning none yet. Each
        /// new or changed zoom takes the next value, so lower numbers are older zooms.
        /// </summary>
        static int m_lastVideoWindowId = -1;
        /// <summary>
        /// Number of video windows that may be zoomed at once before ResetOldestVideoWindow runs;
        /// SetMaxScalingVW replaces it only with positive values.
        /// </summary>
        static int m_maxScalingVW = 5;
        private string m_ssgID;
        private string m_camID;
        /// <summary>
        /// Preview element that receives the forwarded frames. It is recreated in
        /// InitializeFunctionalComponents, and most mouse handlers do nothing while it is null.
        /// </summary>
        private VideoWindowFrameworkElement m_vw = null;
        /// <summary>
        /// The video window whose frame forwarding points at m_vw. It is kept so the delegate can
        /// be detached even after the selection has changed.
        /// </summary>
        private VideoWindowFrameworkElement m_forwardingVW = null;
        /// <summary>
        /// Set by a left press on the canvas; cleared on release, on double click, on entering the
        /// box and by the reset paths. OnMouseMove draws the blue rubber band only while it is set.
        /// </summary>
        private bool m_canDrawRec = false;
        /// <summary>
        /// Press point of a rubber band and, during a box move, the last pointer position; both are
        /// in canvas coordinates.
        /// </summary>
        private Point m_point;
        /// <summary>
        /// Pointer position relative to controlBorder when a move starts, which is the grab offset
        /// inside the box. It is used to keep the moved box inside the canvas.
        /// </summary>
        private Point m_prevBorderPoint;
        private ToolTip m_tooltip = null;
        private bool m_canShowTooltip;
        /// <summary>
        /// True while a zoom box is shown. It chooses the hint text in ShowTooltip and lets
        /// OnMouseLeftButtonUp detect that a box has just appeared.
        /// </summary>
        private bool m_isZoomboxVisible;
        private ViewerTimer m_tooltipTimer = null;
        private HideTooltipDelegate m_HideTooltipDelegate = null;
        /// <summary>
        /// Largest zoom box, equal to the preview size; the minimum sizes below are these values
        /// times MinimumDimension.
        /// </summary>
        private double m_zoomBoxMaxWidth;
        private double m_zoomBoxMaxHeight;
        private double m_zoomBoxMinWidth;
        private double m_zoomBoxMinHeight;
        /// <summary>
        /// Canvas edges the zoom box is clamped to; set in InitializeViewerPTZ.
        /// </summary>
        private double m_leftLimit;
        private double m_rightLimit;
        private double m_topLimit;
        private double m_bottomLimit;
        /// <summary>
        /// Fixed centre for symmetric resizing. It is captured in OnResizeStarted and also used by
        /// NormalizeResizedZoomBox when growing a box to the minimum.
        /// </summary>
        private Point m_zoomBoxCenterPoint;
        /// <summary>
        /// Number of video windows currently marked as zoomed, meaning their ViewerPTZId is not -1.
        /// It is static, so it is shared by every instance.
        /// </summary>
        private static int m_scaledVWCount;
        /// <summary>
        /// Set by a double click, so that the following button-up only shows the tooltip and
        /// OnMouseMove draws nothing.
        /// </summary>
        private bool m_isDoubleClicked;
        /// <summary>
        /// Height divided by width of the selected video window, either 0.75 or 0.5625. It ties the
        /// zoom box height to its width in drawing and resizing.
        /// </summary>
        private double m_invAspectRatio;
        /// <summary>
        /// Value handed in through the CloseType callback and passed to UpdateSharedDialogInfo on
        /// close.
        /// </summary>
        private bool m_closeType;
        /// <summary>
        /// Marks an edit in progress: a press on the canvas or a thumb resize. While it is set,
        /// RevertZoomboxUpdates reapplies the committed box and OnRightClick keeps the menu closed.
        /// </summary>
        private bool m_borderChanges;
        /// <summary>
        /// True from OnDragStarted until OnDragCompleted, while the box is being moved.
        /// </summary>
        private bool m_dragBorder;

        public static bool IsViewerPTZClosed { get { return m_isViewerPTZClosed; } }

        public string SsgID { get { return m_ssgID; } }
        public string CamID { get { return m_camID; } }

        /// <summary>
        /// Used by GetInstance without arguments; unlike the positioned constructor, it registers
        /// shared dialog info. Both constructors start with no camera, which disables the box and
        /// shows the explanatory message.
        /// </summary>
        public ViewerPTZ()
        {
            InitializeComponent();
            ViewerUIUtilities.InitializeSharedDialogInfo(this, ViewerWindows.ViewerPTZ);
            // Lets the main window report its closing type into m_closeType; OnClosed unregisters
            // this callback.
            ViewerUIUtilities.GetClosingTypeOfMW = new ViewerUIUtilities.GetClosingType(CloseType);
            InitializeMessageDisplay();
            InitializeFunctionalComponents(null, null);
        }

        /// <summary>
        /// True only when the single window exists and is currently visible.
        /// </summary>
        public static bool IsDialogVisible()
        {
            if (m_self != null && m_self.Visibility == Visibility.Visible)
            {
                return true;
            }
            return false;
        }

        ///<summary>
        /// Constructer for Instantiate this instance with given position
        /// </summary>
        /// <param name="iTop">window top</param>
        /// <param name="iLeft">window left</param>
        public ViewerPTZ(double iTop, double iLeft, WindowState winState)
        {
            // Window state and position are set right after loading the markup. This constructor
            // does not call InitializeSharedDialogInfo.
            InitializeComponent();
            this.WindowState = winState;
            this.Top = iTop;
            this.Left = iLeft;
            ViewerUIUtilities.GetClosingTypeOfMW = new ViewerUIUtilities.GetClosingType(CloseType);
            InitializeMessageDisplay();
            InitializeFunctionalComponents(null, null);
        }

        /// <summary>
        /// Picks the message shown in place of a preview: no window selected, several selected, or
        /// a single selection whose ratio is neither 0.75 (4:3) nor 0.5625 (16:9). Any other case
        /// gives an empty string, which hides the text. The ratio is compared here without the
        /// rounding done in SetDialogHeight.
        /// </summary>
        private void AddMessageForBlackDisplay()
        {
            string message = string.Empty;
            Collection<VideoWindowFrameworkElement> selVWs = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelectedVideoWindows();
            if (selVWs.Count == 0)
            {
                message = (string)Application.Current.FindResource("stringViewerPTZNoVWSelected");
            }
            else if (selVWs.Count > 1)
            {
                message = (string)Application.Current.FindResource("stringViewerPTZMultipleVWSelected");
            }
            else if (selVWs.Count == 1)
            {
                VideoWindowFrameworkElement vw = selVWs[0];
                double aspectRatio = vw.Height / vw.Width;
                if (aspectRatio != 0.75 && aspectRatio != 0.5625)
                {
                    message = (string)Application.Current.FindResource("stringViewerPTZAspectRatioNotSupported");
                }
            }
            DrawMessage(message);
        }

        /// <summary>
        /// Target of the GetClosingTypeOfMW callback; it only stores the value for OnClosed.
        /// </summary>
        private void CloseType(bool close)
        {
            m_closeType = close;
        }

        /// <summary>
        /// Rebuilds the on-screen box from the zoom already stored in VidWindow.Zoombox, whose
        /// Left, Top and Width are fractions of the image. The same width fraction scales both
        /// axes. Example: Width 0.5, Left 0.25 and Top 0.1 on a 320x240 canvas give a 160x120 box
        /// at (80, 24).
        /// </summary>
        private void CreateZoomBoxBasedOnCurrentValues(VideoWindowFrameworkElement VidWindow)
        {
            if (VidWindow == null || m_vw == null) return;

            // 320 is the fixed preview width used throughout this class; only the height follows
            // the canvas.
            double top = VidWindow.Zoombox.Top * controlGridViewerPTZCanvas.Height;
            double left = VidWindow.Zoombox.Left * 320;
            // Despite its name, this holds the relative zoom width; 1 means the whole image, so no
            // box is shown.
            double aspectRatio = VidWindow.Zoombox.Width;
            double width = aspectRatio * 320;
            double height = aspectRatio * controlGridViewerPTZCanvas.Height;

            if (aspectRatio == 1)
            {
                RemoveRectangles();
                controlBorder.Width = 0;
                controlBorder.Height = 0;
            }
            else
            {
                Rectangle yellowRect = GetRectangle(false);
                Rectangle blueRect = GetRectangle(true);

                // Existing rectangles are kept as they are, and only missing ones are created from
                // the stored values. controlBorder then takes the yellow rectangle's geometry.
                if (blueRect == null)
                {
                    blueRect = DisplayRectangle(Brushes.Blue, width, height, left, top);
                }
                if (yellowRect == null)
                {
                    yellowRect = DisplayRectangle(Brushes.Yellow, width, height, left, top);
                }
                controlBorder.Height = yellowRect.Height;
                controlBorder.Width = yellowRect.Width;
                controlBorder.Margin = yellowRect.Margin;
                m_isZoomboxVisible = true;
            }
        }

        /// <summary>
        /// Creates a box of DefaultRelativeDimension size centred on the click and clamped inside
        /// the preview. Example on 320x240: the box is 80x60, and a click at (10, 100) gives left
        /// -30, clamped to 0, and top 70.
        /// </summary>
        private void CreateZoomBoxBySingleClick(Point center)
        {
            double width = m_zoomBoxMaxWidth * DefaultRelativeDimension;
            double height = m_zoomBoxMaxHeight * DefaultRelativeDimension;
            double left = center.X - width / 2;
            double top = center.Y - height / 2;
            if (left < 0)
            {
                left = 0;
            }
            else if (left + width > m_zoomBoxMaxWidth)
            {
                left = m_zoomBoxMaxWidth - width;
            }
            if (top < 0)
            {
                top = 0;
            }
            else if (top + height > m_zoomBoxMaxHeight)
            {
                top = m_zoomBoxMaxHeight - height;
            }

            // The temporary blue rectangle and the committed yellow rectangle start with the same
            // geometry.
            Rectangle blueRect = DisplayRectangle(Brushes.Blue, width, height, left, top);
            Rectangle rect = DisplayRectangle(Brushes.Yellow, width, height, left, top);

            Point endPoint = new Point(left + width, top + height);
            // The bottom-right corner is passed as the end point. With isMoved and isResized
            // false, NormalizeZoomBox syncs controlBorder before the relative zoom is pushed.
            UpdateVideoWindowZoombox(ref rect, endPoint, false, false);
        }
        
        /// <summary>
        /// Adds an outlined, top-left aligned rectangle to the canvas, positioned by its margin.
        /// The stroke brush is what GetRectangle later uses to find it.
        /// </summary>
        private Rectangle DisplayRectangle(Brush stroke, double width, double height, double left, double top)
        {
            Rectangle rect = new Rectangle();
            rect.HorizontalAlignment = HorizontalAlignment.Left;
            rect.VerticalAlignment = VerticalAlignment.Top;
            rect.StrokeThickness = 2;
            rect.SnapsToDevicePixels = true;
            rect.Stroke = stroke;
            rect.Height = height;
            rect.Width = width;
            rect.Margin = new Thickness(left, top, 0, 0);
            controlGridViewerPTZCanvas.Children.Add(rect);
            return rect;
        }
                
        /// <summary>
        /// Empty or null text hides the block by setting its opacity to zero rather than collapsing
        /// it.
        /// </summary>
        private void DrawMessage(string message)
        {
            controlTextBlockErrorMessage.Text = message;
            if (!String.IsNullOrEmpty(message))
            {
                controlTextBlockErrorMessage.Opacity = 1;
            }
            else
            {
                controlTextBlockErrorMessage.Opacity = 0;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Detaches frame forwarding from both the current selection and the remembered source,
        /// then releases m_vw, the tooltip and the tooltip timer. m_vw is disposed here but not set
        /// to null.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                VideoWindowFrameworkElement vw = ViewerUIUtilities.GetOneSelectedVideoWindowInCurrLyt();
                if (vw != null)
                {
                    vw.SetForwardImageDelegate(null);
                }
                if (m_forwardingVW != null)
                {
                    m_forwardingVW.SetForwardImageDelegate(null);
                    m_forwardingVW = null;
                }
                if (m_vw != null)
                {
                    m_vw.UnregisterCallbacks();
                    m_vw.Dispose();
                }
                if (m_tooltip != null)
                {
                    m_tooltip.IsOpen = false;
                    m_tooltip = null;
                    controlGridViewerPTZCanvas.ToolTip = null;
                }
                if (m_tooltipTimer != null)
                {
                    m_tooltipTimer.Stop();
                    m_tooltipTimer.RemoveElapsedEventHandler(OnTooltipTimerElapsed);
                    m_tooltipTimer.Dispose();
                    m_tooltipTimer = null;
                }
                m_HideTooltipDelegate = null;
            }
        }
              
        ///<summary>
        /// Instantiate Self(singleton method)
        /// </summary>
        public static ViewerPTZ GetInstance()
        {
            // Returns the existing window whenever there is one; a new window is made only after
            // OnClosed has cleared m_self.
            if (m_self == null)
                m_self = new ViewerPTZ();

            return m_self;
        }

        ///<summary>
        /// Instantiate Self(singleton method) with given top and left
        /// </summary>
        /// <param name="iTop">dialog top</param>
        /// <param name="iLeft">dialog left</param>
        public static ViewerPTZ GetInstance(double iTop, double iLeft, WindowState winState)
        {
            // Position and state apply only when a new window is created; an existing instance
            // keeps its own.
            if (m_self == null)
                m_self = new ViewerPTZ(iTop, iLeft, winState);
            return m_self;
        }
                        
        /// <summary>
        /// Returns the first canvas Rectangle whose stroke is Blue (isTempRect true, the rubber
        /// band) or Yellow (the committed box), or null if there is none. Rectangles are told apart
        /// only by their stroke, so the brushes assigned elsewhere must stay in step with this
        /// lookup.
        /// </summary>
        private Rectangle GetRectangle(bool isTempRect)
        {
            Brush rectColor = Brushes.Yellow;
            if (isTempRect)
            {
                rectColor = Brushes.Blue;
            }
            
            Rectangle rect = null;
            foreach (UIElement elem in controlGridViewerPTZCanvas.Children)
            {
                rect = elem as Rectangle;
                if (rect != null)
                {
                    if (rect.Stroke == rectColor)
                    {
                        break;
                    }
                    else
                    {
                        // Resetting here makes the method return null when the loop ends without a
                        // match.
                        rect = null;
                    }
                }
            }
            return rect;
        }
                
        /// <summary>
        /// Get status wether it has instance or not
        /// </summary>
        /// <returns>has instance or not</returns>
        public static bool HasInstance()
        {
            // True from the moment GetInstance creates the window until OnClosed clears it.
            bool bHasInstance = false;

            if (m_self != null)
                bHasInstance = true;

            return bHasInstance;
        }

        private void InitializeMessageDisplay()
        {
            // Uses the shared VWMessageBrush resource; the message starts hidden.
            controlTextBlockErrorMessage.Foreground = (Brush)Application.Current.FindResource("VWMessageBrush");
            controlTextBlockErrorMessage.Opacity = 0;
        }

        /// <summary>
        /// Sizes the window to the preview plus its frame borders and caption, and sets the
        /// clamping limits to the canvas. A zero or negative size leaves everything unchanged.
        /// Example: 320x180 gives a 320x180 canvas with right and bottom limits of 320 and 180.
        /// </summary>
        private void InitializeViewerPTZ(double width, double height)
        {
            if (width > 0 && height > 0)
            {
                windowTitleViewerPTZ.Width = width + 2 * SystemParameters.FixedFrameVerticalBorderWidth;
                windowTitleViewerPTZ.Height = height + 2 * SystemParameters.FixedFrameHorizontalBorderHeight + SystemParameters.WindowCaptionHeight;
                controlGridViewerPTZ.Width = width;
                controlGridViewerPTZ.Height = height;
                controlGridViewerPTZCanvas.Width = width;
                controlGridViewerPTZCanvas.Height = height;
                m_leftLimit = 0;
                m_topLimit = 0;
                m_rightLimit = controlGridViewerPTZCanvas.Width;
                m_bottomLimit = controlGridViewerPTZCanvas.Height;
                m_isViewerPTZClosed = false;
            }
        }
        
        /// <summary>
        /// Stores the rounded height-to-width ratio of the video window and sets the preview height
        /// for a width of 320. A ratio of 0.75 gives 240, 0.5625 gives 180, and any other ratio
        /// gives 0 to mark it unsupported. Rounding to five places lets ratios that differ only by
        /// floating-point noise still match.
        /// </summary>
        private void SetDialogHeight(VideoWindowFrameworkElement vw, ref double height)
        {
            if (vw != null)
            {
                m_invAspectRatio = Math.Round((vw.Height / vw.Width), 5);
                if (m_invAspectRatio == 0.75 || m_invAspectRatio == 0.5625)
                {
                    height = 320 * m_invAspectRatio;
                }
                else
                {
                    height = 0;
                }
            }
        }

        /// <summary>
        /// Rebuilds the window for a camera, always removing the old preview, frame forwarding and
        /// rectangles first. If both IDs are given and the selected window has a supported ratio,
        /// it creates m_vw, forwards that window's frames to it, installs the tooltip and timer,
        /// and restores any stored zoom. Otherwise the box and the reset menu are disabled and
        /// AddMessageForBlackDisplay explains why.
        /// </summary>
        private void InitializeFunctionalComponents(string ssgID, string camID)
        {
           m_ssgID = ssgID;
           m_camID = camID;
           
           double width = 320;
           double height = 240;
           // Defaults for the 4:3 case; SetDialogHeight overwrites the height and ratio when a
           // window is selected.
           m_invAspectRatio = 0.75;

           // Runs before the new preview is built, so the previous source stops forwarding and the
           // old element leaves the canvas.
           RemoveVideoWindow();

           RemoveRectangles();

           VideoWindowFrameworkElement vw = null;
           
           if (!String.IsNullOrEmpty(ssgID) && !String.IsNullOrEmpty(camID))
           {    
               controlBorder.IsEnabled = true;

               vw = ViewerUIUtilities.GetOneSelectedVideoWindowInCurrLyt();    
               if (vw != null)
               {
                    SetDialogHeight(vw, ref height);
               }
               // With no selected window the height stays 240, so m_vw is created. Because vw is
               // null, it is not added to the canvas, and the message path below runs.
               if (height > 0)
               {
                   m_zoomBoxMaxWidth = width;
                   m_zoomBoxMaxHeight = height;
                   m_zoomBoxMinWidth = width * MinimumDimension;
                   m_zoomBoxMinHeight = height * MinimumDimension;
                   m_vw = new VideoWindowFrameworkElement(ssgID, camID, width, height, false, true, false);
                   m_vw.VerticalAlignment = VerticalAlignment.Stretch;
                   m_vw.HorizontalAlignment = HorizontalAlignment.Stretch;
                   if (vw != null)
                   {
                       controlMenuItemReset.IsEnabled = true;
                       // Frames from the selected video window are forwarded to the preview.
                       // RemoveVideoWindow, Dispose and the unsupported-ratio branch clear it.
                       vw.SetForwardImageDelegate(m_vw.UpdateVisual);
                       m_forwardingVW = vw;
                   }
               }
               else
               {
                   // Restores a 4:3 frame so the message area keeps a normal size.
                   height = 240;
                   if (vw != null)
                   {
                       vw.SetForwardImageDelegate(null);
                   }
                   controlBorder.IsEnabled = false;
                   controlMenuItemReset.IsEnabled = false;
               }
           }
           else 
           {
               controlBorder.IsEnabled = false;
               controlMenuItemReset.IsEnabled = false;
           }

           InitializeViewerPTZ(width, height);
           // Only this branch shows the preview; a selected window is also required, because it is
           // the frame source.
           if (m_vw != null && vw != null)
           {
               controlGridViewerPTZCanvas.Children.Add(m_vw);
               try
               {
                   m_tooltip = new ToolTip();
                   controlGridViewerPTZCanvas.ToolTip = m_tooltip;
                   // An existing timer is stopped, detached and disposed before it is replaced, so
                   // only one timer can fire OnTooltipTimerElapsed.
                   if (m_tooltipTimer != null)
                   {
                       m_tooltipTimer.Stop();
                       m_tooltipTimer.RemoveElapsedEventHandler(OnTooltipTimerElapsed);
                       m_tooltipTimer.Dispose();
                   }
                   m_tooltipTimer = new ViewerTimer(m_tooltipTimerInterval);
                   m_tooltipTimer.SetElapsedEventHandler(OnTooltipTimerElapsed);
                   m_HideTooltipDelegate = new HideTooltipDelegate(HideTooltip);
               }
               catch (Exception ex)
               {
                   VLM_LogMngr.GetInstance().Log(VLM_LogLevel.Error, "Failed to initialize tooltip or tooltip timer " + ex.Message);
               }
               // Starts with no box and the hint armed; CreateZoomBoxBasedOnCurrentValues sets the
               // visible flag when a stored zoom exists.
               m_isZoomboxVisible = false;
               m_canShowTooltip = true;
               CreateZoomBoxBasedOnCurrentValues(vw);
               // Clear the message in ViewerPTZ
               DrawMessage(string.Empty);
           }
           else
           {
               AddMessageForBlackDisplay();
           }
        }
        /// <summary>
        /// True when either side is below the minimum; a null rectangle counts as not too small.
        /// </summary>
        private bool IsRectSmallerThanMinimum(Rectangle rect)
        {
            bool res = false;
            if (rect != null)
            {
                if (rect.Width < m_zoomBoxMinWidth || rect.Height < m_zoomBoxMinHeight)
                {
                    res = true;
                }
            }
            return res;
        }
        /// <summary>
        /// Applied to a freshly drawn box. A box below the minimum becomes exactly the minimum
        /// size, anchored at the press point m_point, reaching left or up when the drag went that
        /// way, and is then clamped into the limits. controlBorder is then matched to the
        /// rectangle. Example with a 16x12 minimum: press at (310, 5) and release at (312, 7) give
        /// left 310, moved to 304 because 326 exceeds 320, and top 5.
        /// </summary>
        private void NormalizeZoomBox(ref Rectangle rect, Point end)
        {
            double left = m_point.X;
            double top = m_point.Y;
            if (m_vw != null && rect != null)
            {
                bool isSmaller = IsRectSmallerThanMinimum(rect);
                if (isSmaller)
                {
                    rect.Height = m_zoomBoxMinHeight;
                    rect.Width = m_zoomBoxMinWidth;

                    if (end.X - m_point.X < 0)
                    {
                        left = m_point.X - m_zoomBoxMinWidth;
                    }
                    if (end.Y < m_point.Y)
                    {
                        top = m_point.Y - m_zoomBoxMinHeight;
                    }
                    if (left + m_zoomBoxMinWidth > m_rightLimit)
                    {
                        left = m_rightLimit - m_zoomBoxMinWidth;
                    }
                    else if (left < m_leftLimit)
                    {
                        left = m_leftLimit;
                    }
                    if (top + m_zoomBoxMinHeight > m_bottomLimit)
                    {
                        top = m_bottomLimit - m_zoomBoxMinHeight;
                    }
                    else if (top < m_topLimit)
                    {
                        top = m_topLimit;
                    }
                    rect.Margin = new Thickness(left, top, 0, 0);
                }
                controlBorder.Width = rect.Width;
                controlBorder.Height = rect.Height;
                controlBorder.Margin = rect.Margin;
            }
        }
        /// <summary>
        /// Grows a resized box that is below the minimum to the minimum size around
        /// m_zoomBoxCenterPoint, without clamping to the edges. controlBorder is then matched to
        /// the rectangle.
        /// </summary>
        private void NormalizeResizedZoomBox(ref Rectangle rect)
        {
            if (rect != null)
            {
                bool isSmaller = IsRectSmallerThanMinimum(rect);
                if (isSmaller)
                {
                    double left = m_zoomBoxCenterPoint.X - m_zoomBoxMinWidth / 2;
                    double top = m_zoomBoxCenterPoint.Y - m_zoomBoxMinHeight / 2;
                    Thickness margin = new Thickness(left, top, 0, 0);

                    rect.Margin = margin;
                    rect.Width = m_zoomBoxMinWidth;
                    rect.Height = m_zoomBoxMinHeight;
                }
                controlBorder.Width = rect.Width;
                controlBorder.Height = rect.Height;
                controlBorder.Margin = rect.Margin;
            }
        }

        /// <summary>
        /// Thumb drag handler that resizes the box symmetrically around the centre captured in
        /// OnResizeStarted, keeping height equal to width times m_invAspectRatio. Pointer positions
        /// outside the canvas are ignored. Only controlBorder and the blue rectangle change here;
        /// the yellow rectangle and the video window are updated in OnResizeCompleted.
        /// </summary>
        private void OnBorderResize(object sender, DragDeltaEventArgs e)
        {
            if (m_vw != null)
            {
                Thumb curThumb = sender as Thumb;
                if (curThumb != null)
                {
                    // Marks an edit in progress, so deactivation or a right click reapplies the
                    // committed box.
                    m_borderChanges = true;
                    Point curPosition = Mouse.GetPosition(controlGridViewerPTZCanvas);
                    if (curPosition.X < 0 || curPosition.X > controlGridViewerPTZCanvas.Width ||
                        curPosition.Y < 0 || curPosition.Y > controlGridViewerPTZCanvas.Height)
                    {
                        return;
                    }
                    // Calculate boundaries
                    double left = 0, top = 0;
                    double deltaX = Math.Abs(curPosition.X - m_zoomBoxCenterPoint.X);
                    double deltaY = Math.Abs(curPosition.Y - m_zoomBoxCenterPoint.Y);
                    double width = deltaX * 2;
                    double height = deltaY * 2;

                    // The axis the pointer moved further along, measured in aspect-corrected
                    // terms, decides the size. Example with centre (160, 120), pointer (220, 150)
                    // and ratio 0.75: a width of 120 beats 60 / 0.75 = 80, so left is 100, height
                    // is 90 and top is 75.
                    if (width > height / m_invAspectRatio)
                    {
                        left = m_zoomBoxCenterPoint.X - deltaX;
                        if (left < m_leftLimit)
                        {
                            // Here left is negative, so adding it shrinks the width to the part
                            // inside the canvas before left is clamped.
                            width += left;
                            left = m_leftLimit;
                        }
                        if (left + width > m_zoomBoxMaxWidth)
                        {
                            width = m_zoomBoxMaxWidth - left;
                        }
                        // Height follows width, is capped at the maximum and recentred vertically,
                        // then shifted inside the top and bottom limits.
                        height = width * m_invAspectRatio;
                        if (height > m_zoomBoxMaxHeight)
                        {
                            height = m_zoomBoxMaxHeight;
                        }
                        deltaY = height / 2;
                        top = m_zoomBoxCenterPoint.Y - deltaY;
                        if (top < m_topLimit)
                        {
                            top = m_topLimit;
                        }
                        else if (top + height > m_bottomLimit)
                        {
                            top = m_bottomLimit - height;
                        }
                    }
                    else
                    {
                        // Height-driven case: the same clamping as above with the axes swapped,
                        // and width derived as height divided by the ratio.
                        top = m_zoomBoxCenterPoint.Y - deltaY;
                        if (top < m_topLimit)
                        {
                            height += top;
                            top = m_topLimit;
                        }
                        if (top + height > m_zoomBoxMaxHeight)
                        {
                            height = m_zoomBoxMaxHeight - top;
                        }
                        width = height / m_invAspectRatio;
                        if (width > m_zoomBoxMaxWidth)
                        {
                            width = m_zoomBoxMaxWidth;
                        }
                        deltaX = width / 2;
                        left = m_zoomBoxCenterPoint.X - deltaX;
                        if (left < m_leftLimit)
                        {
                            left = m_leftLimit;
                        }
                        else if (left + width > m_rightLimit)
                        {
                            left = m_rightLimit - width;
                        }
                    }
                    
                    Thickness margin = controlBorder.Margin;
                    margin.Left = left;
                    margin.Top = top;
                    controlBorder.Width = width;
                    controlBorder.Height = height;
                    controlBorder.Margin = margin;
                    // The blue rectangle mirrors the border while resizing, and UpdateCursor keeps
                    // the resize cursor matching the edge under the pointer.
                    Rectangle blueRect = GetRectangle(true);
                    if (blueRect != null)
                    {
                        blueRect.Width = controlBorder.Width;
                        blueRect.Height = controlBorder.Height;
                        blueRect.Margin = controlBorder.Margin;
                        UpdateCursor(blueRect);
                    }
                }
            }
        }

        private void OnClosing(object sender, EventArgs e)
        {
            // Only raises the closed flag; the teardown happens in OnClosed.
            m_isViewerPTZClosed = true;
        }
                
        /// <summary>
        /// Guarded by m_self, so teardown runs once per instance. The closing-type callback is
        /// removed, shared dialog info records the window with m_closeType, the single-instance
        /// reference is cleared, and resources are released.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            if (m_self != null)
            {
                ViewerUIUtilities.UnsetClosingTypeOfMW(CloseType);
                ViewerUIUtilities.UpdateSharedDialogInfo(this, ViewerWindows.ViewerPTZ, m_closeType);
                m_self = null;
                Dispose();
            }
        }
                
        /// <summary>
        /// Moves the box by the pointer travel since m_point, keeping it inside the canvas.
        /// currPoint minus m_prevBorderPoint is where the box's top-left corner would sit for the
        /// grab offset; if that lies past an edge, the box is pinned to that edge. The yellow
        /// rectangle follows the border, and m_point is advanced so each call adds only the new
        /// travel.
        /// </summary>
        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (m_vw != null)
            {
                double left = 0;
                double top = 0;

                Point currPoint = Mouse.GetPosition(controlGridViewerPTZCanvas);

                double horizontalDifference = currPoint.X - m_point.X;
                double verticalDifference = currPoint.Y - m_point.Y;
                if (currPoint.X - m_prevBorderPoint.X < 0)
                {
                    left = 0;
                }
                else if (currPoint.X - m_prevBorderPoint.X + controlBorder.Width > controlGridViewerPTZCanvas.Width)
                {
                    left = controlGridViewerPTZCanvas.Width - controlBorder.Width;
                }
                else
                {
                    Thickness margin = controlBorder.Margin;
                    left = margin.Left + horizontalDifference;
                }

                if (currPoint.Y - m_prevBorderPoint.Y < 0)
                {
                    top = 0;
                }
                else if (currPoint.Y - m_prevBorderPoint.Y + controlBorder.Height > controlGridViewerPTZCanvas.Height)
                {
                    top = controlGridViewerPTZCanvas.Height - controlBorder.Height;
                }
                else
                {
                    top = controlBorder.Margin.Top + verticalDifference;
                }
                controlBorder.Margin = new Thickness(left, top, 0, 0);
                
                Rectangle rect = GetRectangle(false);
                if (rect != null)
                {
                    rect.Width = controlBorder.Width;
                    rect.Height = controlBorder.Height;
                    rect.Margin = controlBorder.Margin;
                }
                m_point = currPoint;
            }
        }

        /// <summary>
        /// Applies the last pointer position by calling OnDragDelta directly, whose arguments are
        /// unused. It then pushes the moved yellow box with isMoved true, so no size normalization
        /// runs. The blue rectangle hidden during the move is restored onto the yellow one.
        /// </summary>
        private void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (m_vw != null)
            {
                this.Cursor = Cursors.SizeAll;
                OnDragDelta(null, null);
                Rectangle yellowRect = GetRectangle(false);
                UpdateVideoWindowZoombox(ref yellowRect, m_point, true, false);
                Rectangle blueRect = GetRectangle(true);
                m_dragBorder = false;
                if (blueRect != null)
                {
                    blueRect.Width = yellowRect.Width;
                    blueRect.Height = yellowRect.Height;
                    blueRect.Margin = yellowRect.Margin;
                    blueRect.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Hides the blue rectangle during the move and records the start point on the canvas and
        /// the grab offset inside the border. It also blocks the hint tooltip.
        /// </summary>
        private void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            if (m_vw != null)
            {
                Rectangle blueRect = GetRectangle(true);
                if (blueRect != null)
                {
                    blueRect.Visibility = Visibility.Collapsed;
                }
                m_point = Mouse.GetPosition(controlGridViewerPTZCanvas);
                m_prevBorderPoint = Mouse.GetPosition(controlBorder);
                this.Cursor = Cursors.ScrollAll;
                m_canShowTooltip = false;
                m_dragBorder = true;
            }
        }

        /// <summary>
        /// A left double click restores the selected window's default zoom and clears the local
        /// box. m_isDoubleClicked makes the following button-up show the tooltip instead of
        /// drawing, and the mouse capture taken on the press is released.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (m_vw != null && e.ChangedButton == MouseButton.Left)
            {
                m_canDrawRec = false;
                m_isDoubleClicked = true;
                VideoWindowFrameworkElement vw = ViewerUIUtilities.GetOneSelectedVideoWindowInCurrLyt();
                if (vw != null)
                {
                    vw.SetZoomBoxPropertiesToDefault(true);
                    SetZoomBoxSizeToDefault();
                }
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// Starts a possible rubber band: the press point is recorded, and controlGridViewerPTZ
        /// captures the mouse, so moves and the release are still received outside it.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_vw != null)
            {
                Point point = Mouse.GetPosition(this.controlGridViewerPTZCanvas);
                m_point = point;
                Mouse.Capture(controlGridViewerPTZ);
                m_canDrawRec = true;
                m_borderChanges = true;
            }
        }

        /// <summary>
        /// Finishes a press on the canvas; right after a double click it only shows the hint.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_vw != null)
            {
                m_borderChanges = false;
                if (m_isDoubleClicked)
                {
                    m_isDoubleClicked = false;
                    ShowTooltip();
                    return;
                }
                else if (m_canDrawRec)
                {
                    // The blue rubber band is first copied into the yellow rectangle, which is
                    // created if it does not exist yet.
                    m_canDrawRec = false;
                    bool wasVisible = m_isZoomboxVisible;
                    Rectangle blueRect = GetRectangle(true);
                    Rectangle yellowRect = GetRectangle(false);

                    if (blueRect != null)
                    {
                        if (yellowRect == null)
                        {
                            yellowRect = DisplayRectangle(Brushes.Yellow, blueRect.Width, blueRect.Height,
                                blueRect.Margin.Left, blueRect.Margin.Top);
                        }
                        else
                        {
                            yellowRect.Width = blueRect.Width;
                            yellowRect.Height = blueRect.Height;
                            yellowRect.Margin = blueRect.Margin;
                        }
                    }

                    // A release at least 5 pixels away from the press on either axis commits a
                    // drawn box. A shorter movement counts as a click: an existing box keeps its
                    // size and is recentred on the press point, otherwise a default box is
                    // created.
                    Point endPoint = Mouse.GetPosition(this.controlGridViewerPTZCanvas);
                    // Enough offset to draw a new border?
                    if (Math.Abs(m_point.X - endPoint.X) >= 5 || Math.Abs(m_point.Y - endPoint.Y) >= 5)
                    {
                        UpdateVideoWindowZoombox(ref yellowRect, endPoint, false, false);
                    }
                    else
                    {
                        // Draw fixed size zoombox for single click
                        if (yellowRect != null)
                        {
                            // Sizes are raised to the minimum before centring, so the clamps below
                            // use the final size. Example on 320x240: a 40x30 box clicked at (310,
                            // 20) gives left 290, moved to 280 because 330 exceeds 320, and top 5.
                            if (yellowRect.Width < m_zoomBoxMinWidth)
                            {
                                yellowRect.Width = m_zoomBoxMinWidth;
                            }
                            if (yellowRect.Height < m_zoomBoxMinHeight)
                            {
                                yellowRect.Height = m_zoomBoxMinHeight;
                            }
                            double left = m_point.X - yellowRect.Width / 2;
                            if (left < 0)
                            {
                                left = 0;
                            }
                            else if (left + yellowRect.Width > m_zoomBoxMaxWidth)
                            {
                                left = m_zoomBoxMaxWidth - yellowRect.Width;
                            }

                            double top = m_point.Y - yellowRect.Height / 2;
                            if (top < 0)
                            {
                                top = 0;
                            }
                            else if (top + yellowRect.Height > m_zoomBoxMaxHeight)
                            {
                                top = m_zoomBoxMaxHeight - yellowRect.Height;
                            }
                            Thickness margin = new Thickness(left, top, 0, 0);
                            yellowRect.Margin = margin;
                            // The press point becomes the centre. isResized true routes the call
                            // through NormalizeResizedZoomBox, which uses this centre.
                            m_zoomBoxCenterPoint = m_point;
                            UpdateVideoWindowZoombox(ref yellowRect, endPoint, false, true);
                        }
                        else
                        {
                            // Create a rectangle for single click
                            CreateZoomBoxBySingleClick(endPoint);
                        }
                    }
                    // UpdateVideoWindowZoombox clears m_canShowTooltip when a box appears.
                    // Re-arming it here lets the next move show the double-click hint for the new
                    // box.
                    if (wasVisible == false && m_isZoomboxVisible == true)
                    {
                        m_canShowTooltip = true;
                    }
                }
                // The double-click return above skips this line; capture on that path was already
                // released in OnMouseDoubleClick.
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// Closes and discards the tooltip, detaching it from the canvas so ShowTooltip creates a
        /// new one, and stops the auto-hide timer.
        /// </summary>
        private void HideTooltip()
        {
            if (m_tooltip != null)
            {
                m_tooltip.IsOpen = false;
                m_tooltip = null;
                controlGridViewerPTZCanvas.ToolTip = null;
            }
            if (m_tooltipTimer != null)
            {
                m_tooltipTimer.Stop();
            }
        }

        /// <summary>
        /// m_canShowTooltip is cleared first, so the hint appears again only after something
        /// re-arms it. The text depends on whether a box is visible, and the timer, when present,
        /// hides the tooltip again after its interval.
        /// </summary>
        private void ShowTooltip()
        {
            m_canShowTooltip = false;
            if (m_tooltip == null)
            {
                try
                {
                    m_tooltip = new ToolTip();
                    controlGridViewerPTZCanvas.ToolTip = m_tooltip;
                }
                catch (Exception ex)
                {
                    VLM_LogMngr.GetInstance().Log(VLM_LogLevel.Error, "Failed to initialize tooltip " + ex.Message);
                }
            }
            
            if (m_isZoomboxVisible)
            {
                m_tooltip.Content = Application.Current.FindResource("stringMsgDoubleClickImage").ToString();
            }
            else
            {
                m_tooltip.Content = Application.Current.FindResource("stringMsgClickImage").ToString();
            }
            m_tooltip.IsOpen = true;
            if (m_tooltipTimer != null)
            {
                m_tooltipTimer.Start();
            }
        }

        /// <summary>
        /// Timer callback. The hide is queued on the window's Dispatcher at ApplicationIdle
        /// priority, so the tooltip is touched only on the UI thread. Failures are logged, not
        /// rethrown.
        /// </summary>
        private void OnTooltipTimerElapsed(object sender, EventArgs e)
        {
            try
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
                    m_HideTooltipDelegate);
            }
            catch (Exception ex)
            {
                VLM_LogMngr.GetInstance().Log(VLM_LogLevel.Error, "Failed to dispatch delegate to UI thread " + ex.Message);
            }
        }

        /// <summary>
        /// Hides the hint while a button is held, and otherwise shows it when it is armed. During a
        /// left-button drag started on the canvas, it sizes the blue rubber band from the press
        /// point m_point, keeping m_invAspectRatio. Moves of 5 pixels or less on both axes are
        /// ignored.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (m_vw == null)
            {
                HideTooltip();
                return;
            }
            if (e.MouseDevice.LeftButton == MouseButtonState.Pressed ||
                e.MouseDevice.RightButton == MouseButtonState.Pressed)
            {
                HideTooltip();
            }
            else
            {
                if (m_canShowTooltip)
                {
                    ShowTooltip();
                }
            }
            if (m_canDrawRec && !m_isDoubleClicked && e.MouseDevice.LeftButton == MouseButtonState.Pressed)
            {
                Point currPoint = e.GetPosition(this.controlGridViewerPTZCanvas);

                double horizontalDifference = Math.Abs(m_point.X - currPoint.X);
                double verticalDifference = Math.Abs(m_point.Y - currPoint.Y);
                if (horizontalDifference <= 5 && verticalDifference <= 5)
                {
                    return;
                }

                /* horizontalBorder and verticalBorder are the space available
                 * between m_point and the canvas edges in the drag direction.
                 */
                bool fixedLeft = false;
                bool fixedTop = false;
                double correctedHorizontal = 0;
                double correctedVertical = 0;
                Thickness margin = new Thickness();
                double horizontalBorder = controlGridViewerPTZCanvas.Width;
                double verticalBorder = controlGridViewerPTZCanvas.Height;

                // The drag quadrant decides which corner stays at m_point. Down-right: the box
                // grows from m_point, so left and top are fixed, and the available room is the
                // distance to the right and bottom edges.
                if (currPoint.X >= m_point.X && currPoint.Y >= m_point.Y)
                {
                    horizontalBorder -= m_point.X;
                    verticalBorder -= m_point.Y;
                    margin.Left = m_point.X;
                    margin.Top = m_point.Y;
                    fixedLeft = true;
                    fixedTop = true;
                }
                else if (currPoint.X <= m_point.X && currPoint.Y <= m_point.Y)
                {
                    // Up-left: no side is fixed, and the room is the distance to the left and top
                    // edges.
                    horizontalBorder = m_point.X;
                    verticalBorder = m_point.Y;
                }
                else if (currPoint.X <= m_point.X && currPoint.Y >= m_point.Y)
                {
                    horizontalBorder = m_point.X;
                    verticalBorder -= m_point.Y;
                    margin.Top = m_point.Y;
                    fixedTop = true;
                }
                else if (currPoint.X >= m_point.X && currPoint.Y <= m_point.Y)
                {
                    horizontalBorder -= m_point.X;
                    verticalBorder = m_point.Y;
                    margin.Left = m_point.X;
                    fixedLeft = true;
                }

                // The room is cut to the largest box of the required ratio that fits. Example with
                // a press at (100, 100), a down-right drag, a 320x240 canvas and ratio 0.75: a
                // room of 220x140 becomes 186.67x140.
                if (horizontalBorder < verticalBorder / m_invAspectRatio)
                {
                    verticalBorder = horizontalBorder * m_invAspectRatio;
                }
                else
                {
                    horizontalBorder = verticalBorder / m_invAspectRatio;
                }

                // The smaller of the two travels, compared in aspect-corrected terms, decides the
                // size. Continuing the example with the pointer at (180, 130): the travel is
                // 80x30, and 80 is not below 30 / 0.75 = 40, so the box is 40x30 at (100, 100).
                if (horizontalDifference < verticalDifference / m_invAspectRatio)
                {
                    correctedHorizontal = horizontalDifference;
                    correctedVertical = horizontalDifference * m_invAspectRatio;
                }
                else
                {
                    correctedHorizontal = verticalDifference / m_invAspectRatio;
                    correctedVertical = verticalDifference;
                }

                // In case of horizontal <> width and vertical <> height , maximum scale
                if (horizontalDifference > horizontalBorder && verticalDifference > verticalBorder)
                {
                    // When the pointer is past the room on both axes, the box takes the whole
                    // fitted room.
                    correctedHorizontal = horizontalBorder;
                    correctedVertical = verticalBorder;
                }

                // On a side that is not fixed, the box extends back from m_point. When that would
                // pass the canvas edge, the margin keeps its initial value of 0.
                if (fixedLeft == false)
                {
                    if (m_point.X - correctedHorizontal > 0)
                    {
                        margin.Left = m_point.X - correctedHorizontal;
                    }
                }
                if (fixedTop == false)
                {
                    if (m_point.Y - correctedVertical > 0)
                    {
                        margin.Top = m_point.Y - correctedVertical;
                    }
                }

                if (correctedHorizontal >= 0 && correctedVertical >= 0)
                {
                    // The blue rectangle is reused when present; otherwise it is created with the
                    // same settings DisplayRectangle uses.
                    Rectangle rect = GetRectangle(true);
                    if (rect == null)
                    {
                        rect = new Rectangle();
                        rect.HorizontalAlignment = HorizontalAlignment.Left;
                        rect.VerticalAlignment = VerticalAlignment.Top;
                        rect.StrokeThickness = 2;
                        rect.SnapsToDevicePixels = true;
                        rect.Stroke = Brushes.Blue;
                        rect.Width = correctedHorizontal;
                        rect.Height = correctedVertical;
                        rect.Margin = margin;
                        controlGridViewerPTZCanvas.Children.Add(rect);
                    }
                    else
                    {
                        rect.Width = correctedHorizontal;
                        rect.Height = correctedVertical;
                        rect.Margin = margin;
                    }
                    rect.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Resets the zoom of every video window and clears the local box when a window is
        /// selected. It also restarts the zoomed-window count and ordering from scratch.
        /// </summary>
        private void OnResetAllVideoWindowsClick(object sender, RoutedEventArgs e)
        {
            // Invoked by context menu
            Collection<VideoWindowFrameworkElement> allVWs = ViewerUIUtilities.GetAllVideoWindows();
            foreach (VideoWindowFrameworkElement vw in allVWs)
            {
                vw.SetZoomBoxPropertiesToDefault(true);
            }
            VideoWindowFrameworkElement selVW = ViewerUIUtilities.GetOneSelectedVideoWindowInCurrLyt();
            if (selVW != null)
            {
                SetZoomBoxSizeToDefault();
            }
            m_scaledVWCount = 0;
            m_lastVideoWindowId = -1;
        }

        /// <summary>
        /// Resets only the selected window. If it was counted as zoomed, it is unmarked and the
        /// count lowered before its zoom is set to the default.
        /// </summary>
        private void OnResetVideoWindowClick(object sender, RoutedEventArgs e)
        {
            // Invoked by context menu
            VideoWindowFrameworkElement vw = ViewerUIUtilities.GetOneSelectedVideoWindowInCurrLyt();
            if (vw != null)
            {
                if (vw.ViewerPTZId != -1)
                {
                    vw.ViewerPTZId = -1;
                    m_scaledVWCount--;
                }
                vw.SetZoomBoxPropertiesToDefault(true);
                SetZoomBoxSizeToDefault();
            }
        }
                
        /// <summary>
        /// The menu opens only when no move or edit is in progress; any pending edit is then
        /// replaced by the committed box.
        /// </summary>
        private void OnRightClick(object sender, RoutedEventArgs e)
        {
            if (!m_dragBorder && !m_borderChanges)
            {
                controlPTZContextMenu.IsOpen = true;
            }
            RevertZoomboxUpdates();
        }

        /// <summary>
        /// Thumb resize end; the override cursor set by UpdateCursor is cleared first. Unless the
        /// resize was cancelled or is part of a double click, the border size left by
        /// OnBorderResize is copied into both rectangles. It is then pushed with isResized true, so
        /// NormalizeResizedZoomBox still enforces the minimum.
        /// </summary>
        private void OnResizeCompleted(object sender, DragCompletedEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = null;
            if ((m_vw != null) && !m_isDoubleClicked && !e.Canceled)
            {
                Rectangle yellowRect = GetRectangle(false);
                Rectangle blueRect = GetRectangle(true);
                if (blueRect != null)
                {
                    blueRect.Width = controlBorder.Width;
                    blueRect.Height = controlBorder.Height;
                    blueRect.Margin = controlBorder.Margin;
                }
                if (yellowRect != null)
                {
                    yellowRect.Width = controlBorder.Width;
                    yellowRect.Height = controlBorder.Height;
                    yellowRect.Margin = controlBorder.Margin;
                }
                Point curPosition = Mouse.GetPosition(controlGridViewerPTZCanvas);
                if (IsRectSmallerThanMinimum(yellowRect))
                {
                    // The centre is taken from the resized box, so a box that is too small grows
                    // around its own middle.
                    m_zoomBoxCenterPoint.X = yellowRect.Margin.Left + yellowRect.Width / 2;
                    m_zoomBoxCenterPoint.Y = yellowRect.Margin.Top + yellowRect.Height / 2;
                    m_point.X = m_zoomBoxCenterPoint.X - m_zoomBoxMinWidth / 2;
                    m_point.X = m_zoomBoxCenterPoint.X - m_zoomBoxMinHeight / 2;
                }
                UpdateVideoWindowZoombox(ref yellowRect, curPosition, false, true);
            }
        }

        private void OnResizeStarted(object sender, DragStartedEventArgs e)
        {
            // Records the box centre that OnBorderResize resizes around, and blocks the hint.
            if (m_vw != null)
            {
                m_zoomBoxCenterPoint.X = controlBorder.Margin.Left + controlBorder.Width / 2;
                m_zoomBoxCenterPoint.Y = controlBorder.Margin.Top + controlBorder.Height / 2;
                m_canShowTooltip = false;
            }
        }
                        
        private void OnWindowActivated(object sender, EventArgs e)
        {
            // Clears the closed flag whenever the window gains focus.
            m_isViewerPTZClosed = false;
        }

        private void OnWindowDeactivated(object sender, EventArgs e)
        {
            // Losing focus replaces any half-finished edit with the committed box. It also asks
            // the main window to cancel PTZ control of the selected window.
            RevertZoomboxUpdates();
            ViewerUIUtilities.CancelPTZControlOfSelectedVW(ViewerUIUtilities.GetCurMainWindow());
        }

        private void RevertZoomboxUpdates()
        {
            // Acts only while m_borderChanges is set. It pushes the yellow rectangle again with
            // isResized true; UpdateVideoWindowZoombox copies it onto the blue rectangle, and
            // NormalizeResizedZoomBox onto controlBorder, discarding unfinished changes to both.
            // With no yellow rectangle, the defaults in UpdateVideoWindowZoombox apply and the
            // selected window gets the full view.
            if (m_borderChanges)
            {
                Rectangle yellowRect = GetRectangle(false);
                Point endPoint = Mouse.GetPosition(this.controlGridViewerPTZCanvas);
                UpdateVideoWindowZoombox(ref yellowRect, endPoint, false, true);
                m_canDrawRec = false;
                m_borderChanges = false;
            }
        }

        // Invoked by Zoombox only
        private void OnZoomBoxMouseEnter(object sender, MouseEventArgs e)
        {
            if (m_vw != null)
            {
                // Over the box the cursor shows it can be moved. m_canDrawRec is cleared, so
                // OnMouseMove stops drawing and OnMouseLeftButtonUp does not commit a rubber band.
                this.Cursor = Cursors.SizeAll;
                m_canDrawRec = false;
            }
        }

        // Invoked by Zoombox only
        private void OnZoomBoxMouseLeave(object sender, MouseEventArgs e)
        {
            if (m_vw != null)
            {
                this.Cursor = Cursors.Arrow;
            }
            // A tooltip that is already closed is dropped, so the next ShowTooltip builds a new
            // one.
            if (m_tooltip != null)
            {
                if (m_tooltip.IsOpen == false)
                {
                    m_tooltip = null;
                    controlGridViewerPTZCanvas.ToolTip = null;
                }
            }
        }
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Route key events of viewerptz to main window.

            if(!e.IsRepeat)
            {
                // Auto-repeat events are not forwarded, so a held key reaches the main window
                // once. Nothing is forwarded when there is no current main window.
                MainWindow VolMW = ViewerUIUtilities.GetCurMainWindow();

                if(VolMW != null)
                {
                    VolMW.KeyDownHandler.Invoke(sender, e);
                }
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // Route key events of viewerptz to main window.

            if (!e.IsRepeat)
            {
                // Mirrors OnKeyDown, so the main window receives the matching release for each
                // forwarded press.
                MainWindow VolMW = ViewerUIUtilities.GetCurMainWindow();

                if (VolMW != null)
                {
                    VolMW.KeyUpHandler.Invoke(sender, e);
                }
            }
        }

        /// <summary>
        /// Removes at most two rectangles, the blue and the yellow boxes, scanning from the start.
        /// i is stepped back after each removal so the element that moves into that slot is not
        /// skipped. The box-visible flag is cleared and the hint re-armed only when two rectangles
        /// were removed.
        /// </summary>
        private void RemoveRectangles()
        {
            int removedRect = 2;
            Rectangle rect = null;
            for (int i = 0; i < controlGridViewerPTZCanvas.Children.Count; i++)
            {
                rect = controlGridViewerPTZCanvas.Children[i] as Rectangle;
                if (rect != null)
                {
                    controlGridViewerPTZCanvas.Children.RemoveAt(i);
                    i--;
                    removedRect--;
                    if (removedRect == 0)
                    {
                        m_isZoomboxVisible = false;
                        m_canShowTooltip = true;
                        break;
                    }
                }
            }
        }

        private void RemoveVideoWindow()
        {
            // Stops frame forwarding from the remembered source, then removes, unregisters and
            // disposes the preview and ends any rubber band. Each step is skipped when its field
            // is already null, so repeated calls do nothing further.
            if (m_forwardingVW != null)
            {
                m_forwardingVW.SetForwardImageDelegate(null);
                m_forwardingVW = null;
            }
            if (m_vw != null)
            {
                controlGridViewerPTZCanvas.Children.Remove(m_vw);
                m_vw.UnregisterCallbacks();
                m_vw.Dispose();
                m_vw = null;
                m_canDrawRec = false;
            }
        }

        /// <summary>
        /// Sets the global override cursor from the pointer's position within rect, using 5-pixel
        /// bands along the edges. Corners get diagonal cursors, left and right edges get SizeWE,
        /// and top and bottom edges get SizeNS. Inside the box the current override is left as it
        /// is; OnResizeCompleted clears it.
        /// </summary>
        private void UpdateCursor(Rectangle rect)
        {
            if (rect != null)
            {
                Point curPosition = System.Windows.Input.Mouse.GetPosition(rect);
                double distanceOffset = 5.0;
                if (curPosition.X <= distanceOffset)
                {
                    if (curPosition.Y <= distanceOffset)
                    {
                        System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeNWSE;
                    }
                    else if (curPosition.Y >= (rect.Height - distanceOffset))
                    {
                        System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeNESW;
                    }
                    else
                    {
                        System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeWE;
                    }
                }
                else if (curPosition.X >= (rect.Width - distanceOffset))
                {
                    if (curPosition.Y <= distanceOffset)
                    {
                        System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeNESW;
                    }
                    else if (curPosition.Y >= (rect.Height - distanceOffset))
                    {
                        System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeNWSE;
                    }
                    else
                    {
                        System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeWE;
                    }
                }
                else
                {
                    if (curPosition.Y <= distanceOffset || curPosition.Y >= (rect.Height - distanceOffset))
                    {
                        System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeNS;
                    }
                }
            }
        }
        // Called by SetZoomBoxPropertiesToDefault only
        public static void DecrementScaledVWCount()
        {
            // Lowers the static count that UpdateVideoWindowZoombox compares with m_maxScalingVW.
            m_scaledVWCount--;
        }

        private void SetZoomBoxSizeToDefault()
        {
            // Clears the local box and releases mouse capture. The video window's stored zoom is
            // not touched here; callers reset it separately.
            RemoveRectangles();
            controlBorder.Width = 0;
            controlBorder.Height = 0;
            Mouse.Capture(null);
        }

        public static void SetMaxScalingVW(int maxCount)
        {
            // Zero or negative values are ignored, so the previous limit stays.
            if (maxCount > 0)
            {
                m_maxScalingVW = maxCount;
            }
        }
                
        ///<summary>
        /// Update the data of VideoWindow
        /// </summary>
        /// <param name="ssgID">SSG ID</param>
        /// <param name="camID">Cam ID</param>
        public void UpdateViewerPTZUI(string ssgID, string camID)
        {
            // Check that the instance exists
            if (m_self != null)
            {
                // Rebuilds the preview for the given IDs; nothing happens while no instance
                // exists.
                InitializeFunctionalComponents(ssgID, camID);
            }
        }

        /// <summary>
        /// Converts rect into fractions of the preview and applies them to the currently selected
        /// video window. With isMoved and isResized both false the box is normalized as freshly
        /// drawn, with isResized as resized, and with only isMoved not at all. Example: an 80x60
        /// box at (40, 30) on 320x240 gives relX 0.125, relY 0.125 and relWidth 0.25. A null rect
        /// or missing preview keeps the defaults 0, 0 and 1, which is the full view.
        /// </summary>
        private void UpdateVideoWindowZoombox(ref Rectangle rect, Point endPoint, bool isMoved, bool isResized)
        {
            double relX = 0;
            double relY = 0;
            double relWidth = 1;
            Rectangle blueRect = null;

            if (rect != null && m_vw != null)
            {
                if (!isMoved && !isResized)
                {
                    NormalizeZoomBox(ref rect, endPoint);
                }
                else if (isResized)
                {
                    NormalizeResizedZoomBox(ref rect);
                }
                relX = rect.Margin.Left / m_vw.Width;
                relY = rect.Margin.Top / m_vw.Height;
                // Only a width fraction is passed on; no height fraction is computed.
                relWidth = rect.Width / m_vw.Width;

                // The blue rectangle is matched to the normalized box, so both rectangles show the
                // same geometry afterwards.
                blueRect = GetRectangle(true);
                if (blueRect != null)
                {
                    blueRect.Width = rect.Width;
                    blueRect.Height = rect.Height;
                    blueRect.Margin = rect.Margin;
                }
            }
            VideoWindowFrameworkElement selVW = ViewerUIUtilities.GetOneSelectedVideoWindowInCurrLyt();
            // Values outside 0 to 1, or a zero width, are not applied at all.
            if (selVW != null && (relX >= 0 && relX <= 1) && (relY >= 0 && relY <= 1) && (relWidth > 0 && relWidth <= 1))
            {
                // Full width means no zoom: the local box is cleared, and the window is unmarked
                // if it was counted.
                if (relWidth == 1)
                {
                    RemoveRectangles();
                    controlBorder.Width = 0;
                    controlBorder.Height = 0;
                    if (selVW.ViewerPTZId != -1)
                    {
                        selVW.ViewerPTZId = -1;
                        m_scaledVWCount--;
                    }
                }
                else
                {
                    // A window zoomed for the first time gets the next ordering number and raises
                    // the count. An already zoomed window whose zoom changed gets a new highest
                    // number, so it is no longer the oldest.
                    if (selVW.ViewerPTZId == -1)
                    {
                        m_lastVideoWindowId++;
                        selVW.ViewerPTZId = m_lastVideoWindowId;
                        m_scaledVWCount++;
                    }
                    else if (selVW.Zoombox.Left != relX ||
                        selVW.Zoombox.Top != relY ||
                        selVW.Zoombox.Width != relWidth)
                    {
                        // Mark as the most recently scaled video window
                        m_lastVideoWindowId++;
                        selVW.ViewerPTZId = m_lastVideoWindowId;
                    }
                    m_isZoomboxVisible = true;
                    m_canShowTooltip = false;
                }
                selVW.SetZoomBoxProperties(relX, relY, relWidth);
                
                // With more zoomed windows than allowed, the one holding the lowest number, the
                // least recently zoomed, is reset.
                if (m_scaledVWCount > m_maxScalingVW)
                {
                    ResetOldestVideoWindow();
                }
            }
        }

        /// <summary>
        /// Collects every video window whose ViewerPTZId is not -1, resets the one holding the
        /// smallest id, and renumbers the rest by rank. Example: ids 2, 5 and 7 sort to [2, 5, 7].
        /// The window with 2 is reset, 5 becomes 0, 7 becomes 1, and m_lastVideoWindowId is set to
        /// 3 - 1 = 2.
        /// </summary>
        private void ResetOldestVideoWindow()
        {
            // Invoked only when m_scaledVWCount is exceeded.

            // All video windows
            Collection<VideoWindowFrameworkElement> allVWs = ViewerUIUtilities.GetAllVideoWindows();
            
            // Scaled VidWindows
            Collection<VideoWindowFrameworkElement> scaledVWs = new Collection<VideoWindowFrameworkElement>();
            
            // ViewerPTZIds of VideoWindow
            List<int> scaledVWIds = new List<int>();

            if ((allVWs != null) && (allVWs.Count > 0))
            {
                int curId = -1;
                foreach (VideoWindowFrameworkElement vw in allVWs)
                {
                    curId = vw.ViewerPTZId;
                    if (curId != -1)
                    {
                        scaledVWs.Add(vw);
                        scaledVWIds.Add(curId);
                    }
                }
            }

            // Sorting puts the oldest id first, and the rank of each remaining id becomes its new
            // number.
            scaledVWIds.Sort();

            if ((scaledVWs.Count == scaledVWIds.Count) && (scaledVWs.Count > 0))
            {
                VideoWindowFrameworkElement vw = null;
                // Reset VideoWindows that have a low viewerPTZId (scalingVWId)
                for (int i = 0; i < scaledVWs.Count; i++)
                {
                    vw = scaledVWs[i];
                    if (vw.ViewerPTZId == scaledVWIds[0])
                    {
                        // Decrement count
                        vw.SetZoomBoxPropertiesToDefault(true);
                    }
                    else
                    {
                        vw.ViewerPTZId = scaledVWIds.IndexOf(vw.ViewerPTZId) - 1;
                    }
                }

                m_lastVideoWindowId = scaledVWIds.Count - 1;
            }
        }

        private void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Entering the window re-arms the hint tooltip for the next mouse move.
            m_canShowTooltip = true;
        }

        private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving the window hides the hint and stops its timer.
            HideTooltip();
        }
        /// <summary>
        /// Parameterless delegate type, so that HideTooltip can be queued through
        /// Dispatcher.BeginInvoke.
        /// </summary>
        delegate void HideTooltipDelegate();
    }
}
