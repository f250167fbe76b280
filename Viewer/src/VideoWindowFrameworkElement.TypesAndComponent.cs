/*
 * Holds the video window's private enums and delegate types, and handles its title bar text,
 * resize adjustment, context menu state, client ID and zoom slider. AdjustOutlineWidthHeight
 * corrects drag offsets against the rubber band so the outline keeps the window's aspect ratio.
 * AdjustVideoWindowHeightWidth then applies the clamped size and removes the rubber bands. The
 * zoom slider methods reach the slider through Parent, taken as a Grid, and that Grid's
 * LayoutScrollViewer parent. InitializeComponent builds the context menu in code, so the menu item
 * fields stay null until it has run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ViewerComm.CMN;
using CSM;
using VCM;
using VLM;
using VVM;
using CMN = ViewerComm.CMN;

namespace Viewer
{
    public sealed partial class VideoWindowFrameworkElement : FrameworkElement, IDisposable, IPluginController, VVM.IAVSynchronizable
    {
        /// <summary>
        /// Icon kinds drawn on the window; each value selects which icon a caller means.
        /// </summary>
        enum IconType { Menu, ViewMode };

        /// <summary>
        /// Delegate types that match the method signatures the window hands to the dispatcher or to
        /// callbacks.
        /// </summary>
        private delegate void ReflashDelegate();
        private delegate void UpdateZoomMarkerDelegate(VVM.VWResolutionType resolutionType);
        private delegate void RenderToUi();
        public delegate void RemoveSelfDelegate(VideoWindowFrameworkElement vw);
        private delegate void SetZoomSliderDelegate();
        private delegate void HideMessageDelegate();
        private delegate void PlaybackPostProcessDelegate(bool result);
        private delegate void SyncStartDelegate(int avTimeDiff);
        private delegate void SyncElapsedDelegate();
        private delegate void ShowMessageDelegate(string message);
        private delegate void ShowManualRecordingMessageDelegate(string msg);
        private delegate bool ReleaseCameraControlDelegate(string ssgId, string camId);
        private delegate void SetBlankImageToOpaqueDelegate(bool isOpaque);
        /// <summary>
        /// Reports success as a bool and passes the filtered image bytes and their descriptor back
        /// through the ref parameters.
        /// </summary>
        private delegate bool ApplyPluginsDelegate(IViewerInterface.VideoFrame vFrameOriginal, IViewerInterface.VideoFrame vFrameDecoded, ref Byte[] filteredImageData, ref string filteredImageDescriptor);
        public delegate void ForwardImageDelegate(BitmapSource bitmap);
        private delegate void OnDisplayMessageToVWDelegate(string message);
        private delegate void EnableVFSubmenuOption(VVM.VideoFormatType videoFormat);        

        /// <summary>
        /// Built once per process: the Log folder under the common application data directory.
        /// </summary>
        private static string m_logFilePathFPS = System.IO.Path.Combine(VLM.VLM_Constants.CommonAppDirPath, "Log");

        /// <summary>
        /// Zoom direction of a camera move, kept apart from the pan/tilt axis below so the two can
        /// be tracked separately.
        /// </summary>
        enum TypeOfCamMovementZ { None, Wide, Tele }
        enum TypeOfCamMovementPT { None, Pan, Tilt }

        /// <summary>
        /// Eight compass directions plus None, for the PTZ arrow under the pointer.
        /// </summary>
        enum ArrowDirection { None, TiltUp, UpRight, PanRight, DownRight, TiltDown, DownLeft, PanLeft, UpLeft }
        enum PTSpeedType { Stop, Fast, Normal, Slow }
        /// <summary>
        /// Values are powers of two, so directions can be combined as flags; for example Up | Left
        /// gives 5 for a diagonal move.
        /// </summary>
        enum PanTiltDirection { None = 0, Left = 1, Right = 2, Up = 4, Down = 8 }
        enum Playback { FastForward, Rewind }
        enum VideoDisplaySize { Small, Medium, Large, Small16x9, Medium16x9, Large16x9 }
        
        /// <summary>
        /// Rebuilds the cached title text from the new name and then redraws the title bar, so the
        /// name shows at once.
        /// </summary>
        public void UpdateCameraName(String cameraName)
        {
            // The brush depends on m_isLive: LightGreyText when true, VideoWindowTitleBarLiveVideo
            // otherwise (the same choice SetCameraNameBrush makes).
            Brush labelColor;
            if (true == m_isLive)
            {
                labelColor = (Brush)Application.Current.FindResource("LightGreyText");
            }
            else
            {
                labelColor = (Brush)Application.Current.FindResource("VideoWindowTitleBarLiveVideo");
            }

            // creates the formatted text for cam name 
            m_textCamName = new FormattedText(cameraName,
              CultureInfo.GetCultureInfo((string)Application.Current.FindResource("CultureInfo")),
              FlowDirection.LeftToRight,
              new Typeface(Application.Current.MainWindow.FontFamily, FontStyles.Normal, FontWeights.Bold, FontStretches.Normal),
              m_titlebarTextHeight,
              labelColor);
            // Long names end in an ellipsis on a single line instead of wrapping into the video
            // area.
            m_textCamName.Trimming = TextTrimming.CharacterEllipsis;
            m_textCamName.MaxLineCount = 1;

            DrawTitlebar(); //draw top space
        }

        /// <summary>
        /// Rewrites one of the two drag offsets so the outline keeps the window's height/width
        /// ratio; it also sets this element's MinHeight by that ratio.
        /// </summary>
        private void AdjustOutlineWidthHeight(VideoWindowFrameworkElement objVW, ref double xadjust, ref double yadjust)
        {
            double dMarginX = 0;
            double dMarginY = 0;
            double dVideoRatio = 0;

            double dWidth = objVW.Width;
            double dHeight = objVW.Height;
            // need to make sure the video window keeps its aspect ratio
            if (dWidth != 0 && dHeight != 0)
            {
                // Left at 0 when either side is 0; the later divisions by this ratio then give
                // infinity.
                dVideoRatio = dHeight / dWidth;
            }

            // Relative tolerance check for 16:9: a 320x180 window gives 0.5625 and takes MinHeight
            // 54, while 320x240 gives 0.75 and takes 72.
            if (Math.Abs((double)(9.00/ 16.00) - dVideoRatio) <= ((dVideoRatio) * 0.00001)) //Aspect is 16:9
            {
                MinHeight = 54;
            }
            else
            {
                MinHeight = 72;
            }
			            
            System.Windows.Shapes.Rectangle rubberBand = ViewerUIUtilities.GetRubberband((System.Windows.Controls.Grid)ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SrcCurView.Content, objVW.VideoWindowId);
            if (rubberBand != null)
            {
                // Gap between the rubber band's current size and the requested offset on each
                // axis; the axis with the larger gap keeps its own offset in most cases.
                dMarginX = Math.Abs(rubberBand.ActualWidth - (Math.Abs(xadjust)));
                dMarginY = Math.Abs(rubberBand.ActualHeight - (Math.Abs(yadjust)));
            }	

			// Example: rubber band 320x240, xadjust -400, yadjust 250 gives margins 80 and 10. The
			// else branch runs; 400 is more than 320, so yadjust becomes 400 × 0.75 = 300. Each
			// branch copies the sign of the offset it rewrites.
			if (dMarginY > dMarginX)
            {
                if (rubberBand != null && Math.Abs((double)yadjust) > rubberBand.ActualHeight)
                {
                    xadjust = Math.Abs((double)yadjust) * (1 / dVideoRatio) * ((xadjust < 0) ? -1 : 1);
                }
                else
                { 
                    yadjust = Math.Abs((double)xadjust) * dVideoRatio * ((yadjust < 0) ? -1 : 1);
                }
            }
            else
            {
                if (rubberBand != null && Math.Abs((double)xadjust) > rubberBand.ActualWidth)
                {
                    yadjust = Math.Abs((double)xadjust) * dVideoRatio * ((yadjust < 0) ? -1 : 1);
                }
                else
                {
                    xadjust = Math.Abs((double)yadjust) * (1 / dVideoRatio) * ((xadjust < 0) ? -1 : 1);
                }
            }
		}

        /// <summary>
        /// This helper function adjusts the video window prior to setting the new margin, width, and height.
        /// </summary>
        private void AdjustVideoWindowHeightWidth(Thickness thick, double width, double height, ref VideoWindowFrameworkElement objVW)
        {
            // Applies a new margin and size clamped to this element's minimums, flags the layout
            // as modified when anything changed, and clears both rubber bands.
            Viewer.LayoutUIMngr objLayout = (ViewerUIUtilities.GetCurMainWindow()).LytUIMngr;
            
            double dWidth = width;
            double dHeight = height;
            if (dWidth < MinWidth)
            {
                dWidth = MinWidth;
            }
            if (dHeight < MinHeight)
            {
                dHeight = MinHeight;
            }

            // Compares the clamped values before assigning them, so a no-op resize does not mark
            // the layout MODIFIED.
            if (objVW.Width != dWidth || objVW.Height != dHeight || objVW.Margin.Top != thick.Top || objVW.Margin.Left != thick.Left)
            {
                objLayout.SetCurrentLytStatus(true, CMN.LayoutStatus.MODIFIED);
            }            
            
            //Set the margin regardless of the min width or height
            objVW.Margin = thick;
            objVW.Width = dWidth;            
            objVW.Height = dHeight;

            // The rubber band and the callout rubber band only serve the drag, so both are removed
            // once the final size is set.
            ViewerUIUtilities.DeleteRubberband((System.Windows.Controls.Grid)objLayout.SrcCurView.Content, objVW.VideoWindowId);
            objLayout.DeleteCalloutRubberband(objVW);
        }

        private void EnableMenuItems()
        {
            // Get Camera Control needs both Control permission for this camera and started live
            // video; the other three items are always enabled.
            if (VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.Control) && IsLiveVideoStarted == true)
            {
                controlMenuItemGetCameraControl.IsEnabled = true;
            }
            else
            {
                controlMenuItemGetCameraControl.IsEnabled = false;
            }

            controlMenuItemPresetCameraAngles.IsEnabled = true;
            controlMenuItemVideoReceiveSize.IsEnabled = true;
            controlMenuItemVideoFormat.IsEnabled = true;

            // Refreshes the format and receive-size submenus so their checks match the camera's
            // current state.
            UpdateVideoFormatSubMenu();
            ToggleVideoReceiveSizeSelected();
        }

        /// <summary>
        /// Bottom edge of the lowest video window in the parent grid; a null parent passes null to
        /// LayoutUtilities. The three siblings below do the same for the other sides.
        /// </summary>
        private double GetBottommostVideoWindow()
        {
            Grid scrollViewerContent = Parent as Grid;
            return LayoutUtilities.GetVWExtremeMargin(scrollViewerContent, LayoutUtilities.Side.Bottom, true);
        }
        
        /// <summary>
        /// Builds "mainWindowId&amp;tabIndex&amp;videoWindowId", for example "MW1&amp;0&amp;3".
        /// Returns an empty string when the parent is not a Grid, when the grid maps to no main
        /// window or tab (-1), or when the main window ID is empty.
        /// </summary>
        string GetClientId()
        {
            String clientId = String.Empty;

            System.Windows.Controls.Grid parent = Parent as System.Windows.Controls.Grid;
            if (parent != null)
            {
                //mainWindowId&tabIndex&videoWindowId
                String mainWindowId = String.Empty;
                int tabIdx = -1, mWndIdx = -1;
                ViewerUIUtilities.GetGridMWIdxTabIdx.Invoke(parent, ref mWndIdx, ref tabIdx);
                if (mWndIdx != -1)
                {
                    mainWindowId = ViewerUIUtilities.GetMainWindow.Invoke(mWndIdx).MainWindowId;
                }

                if (!String.IsNullOrEmpty(mainWindowId) && tabIdx != -1)
                    clientId = mainWindowId + "&" + tabIdx.ToString() + "&" + m_videoWndId.ToString();
            }

            return clientId;
        }

        /// <summary>
        /// Caches the ID in m_clientId; GetVWClientID returns this cached value, so it goes stale
        /// if the window moves and this is not called again.
        /// </summary>
        public void SetClientId()
        {
            m_clientId = GetClientId();
        }

        public string GetVWClientID()
        {
            return m_clientId;
        }

        private double GetLeftmostVideoWindow()
        {
            Grid scrollViewerContent = Parent as Grid;
            return LayoutUtilities.GetVWExtremeMargin(scrollViewerContent, LayoutUtilities.Side.Left, true);
        }

        private double GetRightmostVideoWindow()
        {
            Grid scrollViewerContent = Parent as Grid;
            return LayoutUtilities.GetVWExtremeMargin(scrollViewerContent, LayoutUtilities.Side.Right, true);
        }

        private double GetTopmostVideoWindow()
        {
            Grid scrollViewerContent = Parent as Grid;
            return LayoutUtilities.GetVWExtremeMargin(scrollViewerContent, LayoutUtilities.Side.Top, true);
        }

        private void ResetFadeFlags()
        {
            // Acts only when a fade timer exists; the fade counters are reset only on that path.
            if (null != m_zoomTimer)
            {
                m_fadeCount = 0;
                m_fadeFlag = false;
                m_zoomTimer.Stop();
                m_zoomTimer.Dispose();
                m_zoomTimer = null;
            }
        }

        private void SetCameraNameBrush()
        {
            if(null!=m_textCamName)
                {
                    //Set the right brush
                    if (true == m_isLive)
                    {
                        m_textCamName.SetForegroundBrush((Brush)Application.Current.FindResource("LightGreyText"));
                    }
                    else
                    {
                        m_textCamName.SetForegroundBrush((Brush)Application.Current.FindResource("VideoWindowTitleBarLiveVideo"));
                    }
                }
        }
        /// <summary>
        /// Lays the PTZ placeholder grid over the video area of the selected window, just below its
        /// title bar, and only when multi-select is off.
        /// </summary>
        private void SetSelectedVideoWindow(VideoWindowFrameworkElement selVw, ref System.Windows.Controls.Grid grid, ref System.Windows.Controls.Grid lytGrid)
        {
            //Place the ptz controll usercontrol below the selected video window.
            if (selVw != null && selVw.IsSelected == true && !(ViewerUIUtilities.GetCurMainWindow().LytUIMngr.IsSelectMultipleVW))
            {
                grid.Width = selVw.Width;
                // Subtracts the rendered title bar height so the title bar stays uncovered.
                grid.Height = selVw.Height - ((Rect)m_visTitlebar.ContentBounds).Height;
                grid.Margin = selVw.Margin;                
                grid.Visibility = Visibility.Visible;

                // Removed before the index is taken; otherwise, if the grid sat before selVw,
                // IndexOf would be off by one after the insert.
                lytGrid.Children.Remove(grid);

                //insert PTZ placeholder after the selVw
                lytGrid.Children.Insert(lytGrid.Children.IndexOf(selVw) + 1, grid);
                bool zoomEnabled = false;
                // Zoom is enabled only when no viewer PTZ ID is assigned (-1).
                if (selVw.ViewerPTZId == -1)
                {
                    zoomEnabled = true;
                }
                SetZoomSliderStateAndVisibility(zoomEnabled, true);
            }
        }

        private void ShowZoomSlider(Boolean show)
        {
            if (Parent != null && !(ViewerUIUtilities.GetCurMainWindow().LytUIMngr.IsSelectMultipleVW))
            {
                // lytScrollViewer is the parent of the parent
                LayoutScrollViewer lytScrollViewer = ((System.Windows.Controls.Grid)Parent).Parent as LayoutScrollViewer;
                if (lytScrollViewer != null)
                {
                    // Showing only raises Opacity; hiding sets Opacity to 0 without collapsing,
                    // and also stops any fade timer.
                    if (true == show && m_viewerPTZId == -1)
                    {
                        lytScrollViewer.controlZoomSlider.IsEnabled = true;
                        lytScrollViewer.controlZoomSlider.Opacity = 1.0;
                    }
                    else
                    {
                        lytScrollViewer.controlZoomSlider.Opacity = 0;
                        ResetFadeFlags();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the zoom slider's enabled state, its visibility from the camera's zoom range and
        /// video format, and its opacity from show.
        /// </summary>
        private void SetZoomSliderStateAndVisibility(Boolean enable, Boolean show)
        {
            Grid gridMain = (Grid)Parent;

            if (null != gridMain)
            {
                LayoutScrollViewer layoutScrollViewer = gridMain.Parent as LayoutScrollViewer;

                if (null != layoutScrollViewer)
                {
                    ZoomSlider zoomSliderInst = layoutScrollViewer.controlZoomSlider;

                    if (null != zoomSliderInst)
                    {
                        zoomSliderInst.IsEnabled = enable;

                        if (enable)
                        {
                            ZoomSettings zs = VVM.VVM_VideoMngr.GetInstance().GetZoomSettings(m_ssgId, m_camId);
                            // Equal rest limits mean the camera has no zoom range, so the slider
                            // is collapsed.
                            if (zs.ZoomRestMin == zs.ZoomRestMax)
                            {
                                zoomSliderInst.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                VideoFormatType vfType = m_videoMngr.GetCameraVideoFormatType(m_ssgId, m_camId, ViewerUIUtilities.GetCurMainWindow().MainWindowId);
                                 
                                // Collapsed when the current stream is not H.264 but the camera
                                // supports H.264.
                                if (vfType != VideoFormatType.H264 && CSM_CameraSettingsMngr.GetInstance().HasVideoFormatSupport(m_ssgId, m_camId, VideoFormatType.H264))
                                {
                                    zoomSliderInst.Visibility = Visibility.Collapsed;
                                }
                                else
                                {

                                    zoomSliderInst.Visibility = Visibility.Visible;
                                    if (vfType == VideoFormatType.H264)
                                    {
                                        // For an H.264 stream the slider shows without zoom
                                        // buttons; other formats show the buttons.
                                        zoomSliderInst.ShowZoomButtons(false, false);
                                    }
                                    else
                                    {
                                        zoomSliderInst.ShowZoomButtons(true, false);
                                    }
                                }
                            }
                            // show only affects Opacity; Visibility was already decided above.
                            if (show)
                            {
                                zoomSliderInst.Opacity = 1.0;
                            }
                            else
                            {
                                zoomSliderInst.Opacity = 0;
                            }
                        }
                        else
                        {
                            // A disabled slider is collapsed and its fade timer is released.
                            zoomSliderInst.Visibility = Visibility.Collapsed;
                            ResetFadeFlags();
                        }
                    }
                }
            }
        }

        // Named elements of the context menu that InitializeComponent builds (no XAML declares them).
        internal VideoWindowFrameworkElement controlFrameworkElementVideoWindow;
        internal ContextMenu controlContextMenuVW;
        internal MenuItem controlMenuItemReleaseCameraControl, controlMenuItemGetCameraControl, controlMenuItemPresetCameraAngles, controlMenuItemAudioPanel;
        internal MenuItem controlMenuItemVideoDisplaySize, controlMenuItemSmall001, controlMenuItemMedium001, controlMenuItemLarge001;
        internal MenuItem MenuItemSmall16x9InVideoWindow, MenuItemMedium16x9InVideoWindow, MenuItemLarge16x9InVideoWindow, controlMenuItemRawNative, controlMenuItemFullScreen;
        internal MenuItem controlMenuItemVideoFormat, controlMenuItemMJPEG, controlMenuItemMPEG4, controlMenuItemH264, MenuItemH264TwoInVideoWindow, MenuItemDigitalPTZInVideoWindow;
        internal MenuItem controlMenuItemVideoReceiveSize, SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement001, SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement002;
        internal MenuItem SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement003, SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement004, controlMenuItemDefault;
        internal MenuItem controlMenuItemProperties, MenuItemCalloutModeInVideoWindow, controlMenuItemCloseWindow;
        internal Separator controlSeparator001, controlSeparator002, controlSeparator003, controlSeparator004, controlSeparator005;
        /// <summary>
        /// Set on the first InitializeComponent call so any later call returns early and does not
        /// attach the event handlers or build the menu twice.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// Builds the context menu of the video window and hooks up its event handlers.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;

            controlFrameworkElementVideoWindow = this;
            controlFrameworkElementVideoWindow.Name = "controlFrameworkElementVideoWindow";
            controlFrameworkElementVideoWindow.MouseMove += new MouseEventHandler(OnMouseMove);
            controlFrameworkElementVideoWindow.MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseLeftButtonUp);
            controlFrameworkElementVideoWindow.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
            controlFrameworkElementVideoWindow.ContextMenuOpening += new ContextMenuEventHandler(OnContextMenuOpening);
            controlFrameworkElementVideoWindow.Loaded += new RoutedEventHandler(OnVideoWindowLoaded);
            controlFrameworkElementVideoWindow.Unloaded += new RoutedEventHandler(OnVideoWindowUnloaded);

            controlContextMenuVW = new ContextMenu();
            controlContextMenuVW.Name = "controlContextMenuVW";

            controlMenuItemReleaseCameraControl = CreateMenuItem("controlMenuItemReleaseCameraControl", "Release Camera Control");
            controlMenuItemGetCameraControl = CreateMenuItem("controlMenuItemGetCameraControl", "Get Camera Control");
            controlMenuItemPresetCameraAngles = CreateMenuItem("controlMenuItemPresetCameraAngles", "Preset Camera Angles");
            controlSeparator001 = CreateSeparator("controlSeparator001");
            controlMenuItemAudioPanel = CreateMenuItem("controlMenuItemAudioPanel", "Audio Panel");
            controlSeparator002 = CreateSeparator("controlSeparator002");
            controlSeparator005 = CreateSeparator("controlSeparator005");

            // video display size
            controlMenuItemVideoDisplaySize = CreateMenuItem("controlMenuItemVideoDisplaySize", "Video Display Size");
            controlMenuItemSmall001 = CreateMenuItem("controlMenuItemSmall001", "Small");
            controlMenuItemMedium001 = CreateMenuItem("controlMenuItemMedium001", "Medium");
            controlMenuItemLarge001 = CreateMenuItem("controlMenuItemLarge001", "Large");
            MenuItemSmall16x9InVideoWindow = CreateMenuItem("MenuItemSmall16x9InVideoWindow", "Small 16:9");
            MenuItemMedium16x9InVideoWindow = CreateMenuItem("MenuItemMedium16x9InVideoWindow", "Medium 16:9");
            MenuItemLarge16x9InVideoWindow = CreateMenuItem("MenuItemLarge16x9InVideoWindow", "Large 16:9");
            controlMenuItemRawNative = CreateMenuItem("controlMenuItemRawNative", "Raw (Native)");
            controlMenuItemFullScreen = CreateMenuItem("controlMenuItemFullScreen", "Full Screen");
            controlMenuItemVideoDisplaySize.Items.Add(controlMenuItemSmall001);
            controlMenuItemVideoDisplaySize.Items.Add(controlMenuItemMedium001);
            controlMenuItemVideoDisplaySize.Items.Add(controlMenuItemLarge001);
            controlMenuItemVideoDisplaySize.Items.Add(MenuItemSmall16x9InVideoWindow);
            controlMenuItemVideoDisplaySize.Items.Add(MenuItemMedium16x9InVideoWindow);
            controlMenuItemVideoDisplaySize.Items.Add(MenuItemLarge16x9InVideoWindow);
            controlMenuItemVideoDisplaySize.Items.Add(controlMenuItemRawNative);
            controlMenuItemVideoDisplaySize.Items.Add(controlMenuItemFullScreen);

            // video format
            controlMenuItemVideoFormat = CreateMenuItem("controlMenuItemVideoFormat", "Video Format");
            controlMenuItemMJPEG = CreateMenuItem("controlMenuItemMJPEG", "MJPEG");
            controlMenuItemMPEG4 = CreateMenuItem("controlMenuItemMPEG4", "MPEG-4");
            controlMenuItemH264 = CreateMenuItem("controlMenuItemH264", "H.264");
            MenuItemH264TwoInVideoWindow = CreateMenuItem("MenuItemH264TwoInVideoWindow", "H.264 (2)");
            MenuItemDigitalPTZInVideoWindow = CreateMenuItem("MenuItemDigitalPTZInVideoWindow", "Digital PTZ");
            controlMenuItemVideoFormat.Items.Add(controlMenuItemMJPEG);
            controlMenuItemVideoFormat.Items.Add(controlMenuItemMPEG4);
            controlMenuItemVideoFormat.Items.Add(controlMenuItemH264);
            controlMenuItemVideoFormat.Items.Add(MenuItemH264TwoInVideoWindow);
            controlMenuItemVideoFormat.Items.Add(MenuItemDigitalPTZInVideoWindow);

            // video receive size
            controlMenuItemVideoReceiveSize = CreateMenuItem("controlMenuItemVideoReceiveSize", "Video Receive Size");
            SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement001 = CreateMenuItem("SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement001");
            SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement002 = CreateMenuItem("SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement002");
            SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement003 = CreateMenuItem("SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement003");
            SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement004 = CreateMenuItem("SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement004");
            controlMenuItemDefault = CreateMenuItem("controlMenuItemDefault", "Default");
            // The size items stay hidden until the MJPEG size list of the camera fills them (ToggleVideoReceiveSizeSelected).
            foreach (MenuItem sizeItem in new[] { SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement001, SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement002, SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement003, SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement004 }) sizeItem.Visibility = Visibility.Collapsed;
            controlMenuItemVideoReceiveSize.Items.Add(SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement001);
            controlMenuItemVideoReceiveSize.Items.Add(SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement002);
            controlMenuItemVideoReceiveSize.Items.Add(SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement003);
            controlMenuItemVideoReceiveSize.Items.Add(SubMenuItemVideoReceiveSizeInVideoWindowFrameworkElement004);
            controlMenuItemVideoReceiveSize.Items.Add(controlMenuItemDefault);

            controlSeparator003 = CreateSeparator("controlSeparator003");
            controlMenuItemProperties = CreateMenuItem("controlMenuItemProperties", "Properties...");
            MenuItemCalloutModeInVideoWindow = CreateMenuItem("MenuItemCalloutModeInVideoWindow", "Callout Mode");
            controlSeparator004 = CreateSeparator("controlSeparator004");
            controlMenuItemCloseWindow = CreateMenuItem("controlMenuItemCloseWindow", "Close");

            controlContextMenuVW.Items.Add(controlMenuItemReleaseCameraControl);
            controlContextMenuVW.Items.Add(controlMenuItemGetCameraControl);
            controlContextMenuVW.Items.Add(controlMenuItemPresetCameraAngles);
            controlContextMenuVW.Items.Add(controlSeparator001);
            controlContextMenuVW.Items.Add(controlMenuItemAudioPanel);
            controlContextMenuVW.Items.Add(controlSeparator002);
            controlContextMenuVW.Items.Add(controlSeparator005);
            controlContextMenuVW.Items.Add(controlMenuItemVideoDisplaySize);
            controlContextMenuVW.Items.Add(controlMenuItemVideoFormat);
            controlContextMenuVW.Items.Add(controlMenuItemVideoReceiveSize);
            controlContextMenuVW.Items.Add(controlSeparator003);
            controlContextMenuVW.Items.Add(controlMenuItemProperties);
            controlContextMenuVW.Items.Add(MenuItemCalloutModeInVideoWindow);
            controlContextMenuVW.Items.Add(controlSeparator004);
            controlContextMenuVW.Items.Add(controlMenuItemCloseWindow);

            ContextMenu = controlContextMenuVW;
        }

        /// <summary>
        /// When header is omitted it stays null; the four receive-size items are created this way
        /// and get their text from the camera's size list.
        /// </summary>
        private static MenuItem CreateMenuItem(string name, string header = null)
        {
            MenuItem menuItem = new MenuItem();
            menuItem.Name = name;
            menuItem.Header = header;
            return menuItem;
        }

        private static Separator CreateSeparator(string name)
        {
            Separator separator = new Separator();
            separator.Name = name;
            return separator;
        }
    }
}
