using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Interop;
using Microsoft.Win32;
using CMN = ViewerComm.CMN;

namespace Viewer
{
    //Logic implementation for context menu functionality
    public sealed partial class VideoWindowFrameworkElement
    {
        #region Handlers of Context Menu
        /// <summary>
        /// Handler for video format H264
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoFormatH264Clicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;

            if (null != menuItem)
            {
                int menuId = LayoutUtilities.GetMenuItemIndex(menuItem);
                // if the menu alrdy been selected, skip
                if (menuId == m_formatIndex)
                {
                    return;
                }
                // An index of -1 means the item was not found among its siblings. The stored index
                // and layout are then left alone, but the stream is still switched below.
                if (menuId > -1)
                {
                    m_formatIndex = menuId;
                    UpdateCurLayoutInfo(VVM.VideoFormatType.H264);
                }
            }
            // stop previous timer if any
            if (null != m_changeVideoFormatTimer)
            {
                m_changeVideoFormatTimer.Stop();
                m_changeVideoFormatTimer.Dispose();
                m_changeVideoFormatTimer = null;
            }
            // stop previous timer if any
            if (null != m_changeDigitalPTZVideoFormatTimer)
            {
                m_changeDigitalPTZVideoFormatTimer.Stop();
                m_changeDigitalPTZVideoFormatTimer.Dispose();
                m_changeDigitalPTZVideoFormatTimer = null;
            }
            // stop previous timer if any
            if (null != m_changeH264_2FormatTimer)
            {
                m_changeH264_2FormatTimer.Stop();
                m_changeH264_2FormatTimer.Dispose();
                m_changeH264_2FormatTimer = null;
            }

            // Only items enabled right now are locked and given a timer. An item disabled for
            // another reason stays disabled and gets no timer that would re-enable it.
            if (controlMenuItemMJPEG.IsEnabled)
            {
                // MJPEG is disabled temporarily
                controlMenuItemMJPEG.IsEnabled = false;
                // create timer waits for 3 seconds before restoring MJPEG video format menu item to be enabled
                m_changeVideoFormatTimer = new CMN.ViewerTimer(3000);
                // The elapsed handler is what re-enables MJPEG after 3000 ms. Without it the item
                // would stay disabled.
                m_changeVideoFormatTimer.SetElapsedEventHandler(OnEnableMJPEGTimerElapsed);
                m_changeVideoFormatTimer.Start();
            }
            if (MenuItemH264TwoInVideoWindow.IsEnabled)
            {

                // H264-2 is disabled temporarily
                MenuItemH264TwoInVideoWindow.IsEnabled = false;
                // create timer waits for 3 seconds before restoring H264-2 video format menu item to be enabled
                m_changeH264_2FormatTimer = new CMN.ViewerTimer(3000);
                m_changeH264_2FormatTimer.SetElapsedEventHandler(OnEnableH264TwoTimerElapsed);
                m_changeH264_2FormatTimer.Start();
            }

            if (MenuItemDigitalPTZInVideoWindow.IsEnabled)
            {
                // DigitalPTZ is disabled temporarily
                MenuItemDigitalPTZInVideoWindow.IsEnabled = false;
                // create timer waits for 3 seconds before restoring DigitalPTZ video format menu item to be enabled
                m_changeDigitalPTZVideoFormatTimer = new CMN.ViewerTimer(3000);
                m_changeDigitalPTZVideoFormatTimer.SetElapsedEventHandler(OnEnableDigitalPTZTimerElapsed);
                m_changeDigitalPTZVideoFormatTimer.Start();
            }

            // The frame rate is scaled by 1000 and truncated to an int; for example 2.5 becomes
            // 2500 and 0.0015 becomes 1. The same scaling is used by every frame rate and
            // resolution call in this file.
            m_videoMngr.SwitchVideoFormat(m_ssgId, m_camId, ViewerUIUtilities.GetCurMainWindow().MainWindowId, VVM.VideoFormatType.H264
                                , (int)(m_framerate * 1000), (int)m_resolution, m_callback);
            // Every window showing this camera is updated, not just this tile. They all share the
            // one stream whose format just changed.
            Collection<VideoWindowFrameworkElement> allWnds = ViewerUIUtilities.GetAllVideoWindows(m_ssgId, m_camId);
            // assuming all the video window would return as viable
            foreach (VideoWindowFrameworkElement wnd in allWnds)
            {
                // Only live windows are blanked and timed. Windows not in live mode keep their
                // current image.
                if (wnd.IsLive)
                {
                    // in live, video format switch needs to make the image to blank
                    wnd.SetBlankVideoImageToOpaque(true);
                    // in live video, switch video format, may fail during experiment, no frame is decoded, need timer to make sure that under this circumstance, status displays perfectly well
                    wnd.StartVideoDecodedTimer();
                }
            }
            // The zoom slider and the camera control or panorama panels are refreshed only after
            // the switch has been requested.
            UpdateUIForVideoFormatChange();
        }

        /// <summary>
        /// Handler for video format H264-2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoFormatH264TwoClicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;

            if (null != menuItem)
            {
                int menuId = LayoutUtilities.GetMenuItemIndex(menuItem);
                // if the menu alrdy been selected, skip
                if (menuId == m_formatIndex)
                {
                    return;
                }
                if (menuId > -1)
                {
                    m_formatIndex = menuId;
                    UpdateCurLayoutInfo(VVM.VideoFormatType.VF_H264_2);
                }
            }

            // stop previous timer if any
            if (null != m_changeVideoFormatTimer)
            {
                m_changeVideoFormatTimer.Stop();
                m_changeVideoFormatTimer.Dispose();
                m_changeVideoFormatTimer = null;
            }
            // stop previous timer if any
            if (null != m_changeDigitalPTZVideoFormatTimer)
            {
                m_changeDigitalPTZVideoFormatTimer.Stop();
                m_changeDigitalPTZVideoFormatTimer.Dispose();
                m_changeDigitalPTZVideoFormatTimer = null;
            }
            // stop previous timer if any
            if (null != m_changeH264FormatTimer)
            {
                m_changeH264FormatTimer.Stop();
                m_changeH264FormatTimer.Dispose();
                m_changeH264FormatTimer = null;
            }

            // Here MJPEG, H264 and DigitalPTZ are locked while H264-2 is chosen. The chosen format
            // itself stays enabled.
            if (controlMenuItemMJPEG.IsEnabled)
            {
                // MJPEG is disabled temporarily
                controlMenuItemMJPEG.IsEnabled = false;
                // create timer waits for 3 seconds before restoring MJPEG video format menu item to be enabled
                m_changeVideoFormatTimer = new CMN.ViewerTimer(3000);
                m_changeVideoFormatTimer.SetElapsedEventHandler(OnEnableMJPEGTimerElapsed);
                m_changeVideoFormatTimer.Start();
            }
            if (controlMenuItemH264.IsEnabled)
            {

                // H264 is disabled temporarily
                controlMenuItemH264.IsEnabled = false;
                // create timer waits for 3 seconds before restoring H264 video format menu item to be enabled
                m_changeH264FormatTimer = new CMN.ViewerTimer(3000);
                m_changeH264FormatTimer.SetElapsedEventHandler(OnEnableH264TimerElapsed);
                m_changeH264FormatTimer.Start();
            }

            if (MenuItemDigitalPTZInVideoWindow.IsEnabled)
            {
                // DigitalPTZ is disabled temporarily
                MenuItemDigitalPTZInVideoWindow.IsEnabled = false;
                // create timer waits for 3 seconds before restoring DigitalPTZ video format menu item to be enabled
                m_changeDigitalPTZVideoFormatTimer = new CMN.ViewerTimer(3000);
                m_changeDigitalPTZVideoFormatTimer.SetElapsedEventHandler(OnEnableDigitalPTZTimerElapsed);
                m_changeDigitalPTZVideoFormatTimer.Start();
            }

            m_videoMngr.SwitchVideoFormat(m_ssgId, m_camId, ViewerUIUtilities.GetCurMainWindow().MainWindowId, VVM.VideoFormatType.VF_H264_2
                                , (int)(m_framerate * 1000), (int)m_resolution, m_callback);
            Collection<VideoWindowFrameworkElement> allWnds = ViewerUIUtilities.GetAllVideoWindows(m_ssgId, m_camId);
            // assuming all the video window would return as viable
            foreach (VideoWindowFrameworkElement wnd in allWnds)
            {
                if (wnd.IsLive)
                {
                    // in live, video format switch needs to make the image to blank
                    wnd.SetBlankVideoImageToOpaque(true);
                    // in live video, switch video format, may fail during experiment, no frame is decoded, need timer to make sure that under this circumstance, status displays perfectly well
                    wnd.StartVideoDecodedTimer();
                }
            }

            UpdateUIForVideoFormatChange();
        }

        /// <summary>
        /// Handler for video format PTZ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoFormatDigitalPTZClicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;

            if (null != menuItem)
            {
                int menuId = LayoutUtilities.GetMenuItemIndex(menuItem);
                // if the menu alrdy been selected, skip
                if (menuId == m_formatIndex)
                {
                    return;
                }
                if (menuId > -1)
                {
                    m_formatIndex = menuId;
                    UpdateCurLayoutInfo(VVM.VideoFormatType.DigitalPTZ);
                }
            }
            // stop previous timer if any
            if (null != m_changeVideoFormatTimer)
            {
                m_changeVideoFormatTimer.Stop();
                m_changeVideoFormatTimer.Dispose();
                m_changeVideoFormatTimer = null;
            }
            // stop previous timer if any
            if (null != m_changeH264FormatTimer)
            {
                m_changeH264FormatTimer.Stop();
                m_changeH264FormatTimer.Dispose();
                m_changeH264FormatTimer = null;
            }
            // stop previous timer if any
            if (null != m_changeH264_2FormatTimer)
            {
                m_changeH264_2FormatTimer.Stop();
                m_changeH264_2FormatTimer.Dispose();
                m_changeH264_2FormatTimer = null;
            }


            // Here MJPEG, MPEG4, H264 and H264-2 are locked while DigitalPTZ is chosen.
            if (controlMenuItemMJPEG.IsEnabled)
            {
                // MJPEG is disabled temporarily
                controlMenuItemMJPEG.IsEnabled = false;
                // create timer waits for 3 seconds before restoring MJPEG video format menu item to be enabled
                m_changeVideoFormatTimer = new CMN.ViewerTimer(3000);
                m_changeVideoFormatTimer.SetElapsedEventHandler(OnEnableMJPEGTimerElapsed);
                m_changeVideoFormatTimer.Start();
            }
            if (controlMenuItemMPEG4.IsEnabled)
            {
                // MPEG4 is disabled temporarily
                controlMenuItemMPEG4.IsEnabled = false;
                // create timer waits for 3 seconds before restoring MPEG4 video format menu item to be enabled
                m_changeVideoFormatTimer = new CMN.ViewerTimer(3000);
                m_changeVideoFormatTimer.SetElapsedEventHandler(OnEnableMPEG4TimerElapsed);
                m_changeVideoFormatTimer.Start();
            }

            if (controlMenuItemH264.IsEnabled)
            {
                // H264 is disabled temporarily
                controlMenuItemH264.IsEnabled = false;
                // create timer waits for 3 seconds before restoring H264 video format menu item to be enabled
                m_changeH264FormatTimer = new CMN.ViewerTimer(3000);
                m_changeH264FormatTimer.SetElapsedEventHandler(OnEnableH264TimerElapsed);
                m_changeH264FormatTimer.Start();
            }
            if (MenuItemH264TwoInVideoWindow.IsEnabled)
            {
                // H264TWO is disabled temporarily
                MenuItemH264TwoInVideoWindow.IsEnabled = false;
                // create timer waits for 3 seconds before restoring H264TWO video format menu item to be enabled
                m_changeH264_2FormatTimer = new CMN.ViewerTimer(3000);
                m_changeH264_2FormatTimer.SetElapsedEventHandler(OnEnableH264TwoTimerElapsed);
                m_changeH264_2FormatTimer.Start();
            }


            m_videoMngr.SwitchVideoFormat(m_ssgId, m_camId, ViewerUIUtilities.GetCurMainWindow().MainWindowId, VVM.VideoFormatType.DigitalPTZ
                                , (int)(m_framerate * 1000), (int)m_resolution, m_callback);
            Collection<VideoWindowFrameworkElement> allWnds = ViewerUIUtilities.GetAllVideoWindows(m_ssgId, m_camId);
            // assuming all the video window would return as viable
            foreach (VideoWindowFrameworkElement wnd in allWnds)
            {
                if (wnd.IsLive)
                {
                    // in live, video format switch needs to make the image to blank
                    wnd.SetBlankVideoImageToOpaque(true);
                    // in live video, switch video format, may fail during experiment, no frame is decoded, need timer to make sure that under this circumstance, status displays perfectly well
                    wnd.StartVideoDecodedTimer();
                }
            }

            UpdateUIForVideoFormatChange();
        }


        /// <summary>
        /// Update UI for video format changes
        /// </summary>
        private void UpdateUIForVideoFormatChange()
        {
            SetZoomSliderStateAndVisibility(true, false);
            // if Panorama is instantiated, call UpdatePanoramaUI to update UI
            if (CameraControl.HasInstance())
            {
                CameraControl.UpdateCamControlUI(m_camId, m_ssgId);
                CameraControl.GetInstance().UpdateZoomSlider(true);
            }
            else if (Panorama.HasInstance())
            {
                Panorama.GetInstance(this.m_ssgId, this.m_camId).UpdatePanoramaUI(this.m_ssgId, this.m_camId);
            }
        }


        /// <summary>
        /// Update current layout info
        /// </summary>
        /// <param name="vFormatType"></param>
        private void UpdateCurLayoutInfo(VVM.VideoFormatType vFormatType)
        {
            LayoutUIMngr uiMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            LYT.LYT_Layout srcLayout = uiMngr.GetCurrentLayout();
            // mark the current layout is dirty
            uiMngr.SetCurrentLytStatus(true, CMN.LayoutStatus.MODIFIED);
            // The format is keyed by ssgId and camId combined. UpdateReceiveSizeInfo builds the
            // same key for resolutions.
            srcLayout.AddToFormatList(m_ssgId + m_camId, vFormatType);
        }


        /// <summary>
        /// Video Display Size FullScreen handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoDisplaySizeFullScreenClicked(object sender, RoutedEventArgs e)
        {
            ShowFullScreenVideoWindow(true);
        }

        //show the video window in full screen, optionally asking for confirmation
        private void ShowFullScreenVideoWindow(bool shouldShowConfirmation)
        {
            MainWindow parentWindow = ViewerUIUtilities.GetMainWindow(GetMainWindowIdx());
            if (shouldShowConfirmation)
            {
                // The setting is compared as the exact string "True". Any other value, including
                // different casing, skips the confirmation.
                if (CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(CMN.keyWords.KEY_CONFIRMATION_ON_SET_VIDEOWINDOW_FULLSCREEN) == "True")
                {
                    string msg = Application.Current.FindResource("MsgSetVideoWindowToFullScreenModeCofirmation").ToString();
                    // A negative answer returns before any full screen window is created.
                    if (!MessageDisplayer.QuestionMessage(parentWindow, msg))
                    {
                        return;
                    }
                }   
            }
            // A new full screen window is created on every call. It gets the current event
            // indicator state before it is shown.
            m_wndFullScreen = new FullScreenVideoWindow(this);
            m_wndFullScreen.UpdateEventPriority(m_curFlashEventPriority, m_isEventIndicatorVisible);
            m_wndFullScreen.Owner = parentWindow;
            // Processing is paused before the first image is rendered into the full screen window.
            m_isReadyToProcess = false;
            // when the image is cropped (e.g. 16:9 screen), render the cropped bitmap so the full screen image shows correctly
            if (m_shouldCropImage)
            {
                RenderImageSource(m_writeBmp);
            }
            else
            {
                RenderImageSource(m_imgSource);
            }
            m_wndFullScreen.Show();
        }


        /// <summary>
        /// Video Display Size Large16x9 Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoDisplaySizeLarge16x9Clicked(object sender, RoutedEventArgs e)
        {
            MenuItem tempMenuItem = sender as MenuItem;

            SetVideoDisplaySize(tempMenuItem, VideoDisplaySize.Large16x9);
        }

        /// <summary>
        /// Video Display Size Medium16x9 Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoDisplaySizeMedium16x9Clicked(object sender, RoutedEventArgs e)
        {
            MenuItem tempMenuItem = sender as MenuItem;

            SetVideoDisplaySize(tempMenuItem, VideoDisplaySize.Medium16x9);
        }

        /// <summary>
        /// Video Display Size Small16x9 Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoDisplaySizeSmall16x9Clicked(object sender, RoutedEventArgs e)
        {
            MenuItem tempMenuItem = sender as MenuItem;

            SetVideoDisplaySize(tempMenuItem, VideoDisplaySize.Small16x9);
        }

        /// <summary>
        /// Video Display Size Large Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoDisplaySizeLargeClicked(object sender, RoutedEventArgs e)
        {
            MenuItem tempMenuItem = sender as MenuItem;

            SetVideoDisplaySize(tempMenuItem, VideoDisplaySize.Large);
        }


        /// <summary>
        /// Video Display Size Medium Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoDisplaySizeMediumClicked(object sender, RoutedEventArgs e)
        {
            MenuItem tempMenuItem = sender as MenuItem;

            SetVideoDisplaySize(tempMenuItem, VideoDisplaySize.Medium);
        }

        /// <summary>
        /// Video Display Size Small Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoDisplaySizeSmallClicked(object sender, RoutedEventArgs e)
        {
            MenuItem tempMenuItem = sender as MenuItem;

            SetVideoDisplaySize(tempMenuItem, VideoDisplaySize.Small);
        }

        /// <summary>
        /// Video Display Size Raw Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoDisplaySizeRawClicked(object sender, RoutedEventArgs e)
        {
            // Raw size applies only when the image is not cropped. With cropping on, the size,
            // stored index and dirty flag are all left unchanged.
            if (false == m_shouldCropImage)
            {
                // With no image yet, the tile keeps its size, but the menu index is still stored.
                if (null != m_imgSource)
                {
                    // Raw size is the decoded image's own pixel size, so a 1280x720 source makes a
                    // 1280x720 tile.
                    this.Width = m_imgSource.PixelWidth;
                    this.Height = m_imgSource.PixelHeight;
                }
                MenuItem tempMenuItem = sender as MenuItem;
                if (null != tempMenuItem)
                {
                    int tempIndex = LayoutUtilities.GetMenuItemIndex(tempMenuItem);
                    if (tempIndex > -1)
                    {
                        m_displaySizeIndex = tempIndex;
                    }
                }
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SetCurrentLytStatus(true, CMN.LayoutStatus.MODIFIED);
            }
            // if under L-shape layout, the videowindow size change may cause the layout size changed.
            ViewerUIUtilities.GetCurMainWindow().LytUIMngr.AutoAdjustLayoutGridSize();
        }
        /// <summary>
        /// set Video Receive Size
        /// </summary>
        /// <param name="sender"></param>
        private void SetVideoReceiveSize(object sender)
        {
            // m_resolution is sent as it stands. Callers must set it first if a different size is
            // wanted.
            bool isSucceeded = m_videoMngr.ChangeLiveVideoFrameRateOrResolution(m_ssgId, m_camId, GetMainWindowId(), (int)(m_framerate * 1000), (int)m_resolution);
            // A failed change is only logged. The menu index and layout are still updated below.
            VLM.VLM_LogMngr.GetInstance().LogIf(!isSucceeded, VLM.VLM_LogLevel.Error, "Failed to change camera(" + m_camId + ") live video frame rate: " + m_framerate + " resolution: " + m_resolution);

            MenuItem tempMenuItem = sender as MenuItem;
            if (null != tempMenuItem)
            {
                int tempIndex = LayoutUtilities.GetMenuItemIndex(tempMenuItem);
                if (tempIndex > -1)
                {
                    m_receiveSizeIndex = tempIndex;
                    UpdateReceiveSizeInfo(m_ssgId + m_camId);
                }
            }
        }

        /// <summary>
        /// OnVideoReceiveSizeDefaultClicked Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoReceiveSizeDefaultClicked(object sender, RoutedEventArgs e)
        {
            // Resolution is set to Default before the request, so the request and the layout both
            // record Default.
            m_resolution = VVM.VWResolutionType.USE_DEFAULT;
            bool isSucceeded = m_videoMngr.ChangeLiveVideoFrameRateOrResolution(m_ssgId, m_camId, GetMainWindowId(), (int)(m_framerate * 1000), (int)m_resolution);
            VLM.VLM_LogMngr.GetInstance().LogIf(!isSucceeded, VLM.VLM_LogLevel.Error, "Failed to change camera(" + m_camId + ") live video frame rate: " + m_framerate + " resolution: " + m_resolution);

            MenuItem tempMenuItem = sender as MenuItem;
            if (null != tempMenuItem)
            {
                int tempIndex = LayoutUtilities.GetMenuItemIndex(tempMenuItem);
                if (tempIndex > -1)
                {
                    m_receiveSizeIndex = tempIndex;
                    UpdateReceiveSizeInfo(m_ssgId + m_camId);
                }
            }
        }
        /// <summary>
        /// OnVideoReceiveSizeClicked Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVideoReceiveSizeClicked(object sender, RoutedEventArgs e)
        {
            // different resolution
            MenuItem outValue = sender as MenuItem;
            if (null != outValue)
            {
                // The chosen resolution comes from the item's header text. That text must match a
                // string that GetVWResolutionType recognizes.
                string tempString = outValue.Header.ToString();
                // Header text here is written by ToggleVideoReceiveSizeSelected using
                // GetVWResolutionString. The two conversions must stay inverse to each other.
                m_resolution = ConfigUtilities.GetVWResolutionType(tempString);
                bool isSucceeded = m_videoMngr.ChangeLiveVideoFrameRateOrResolution(m_ssgId, m_camId, GetMainWindowId(), (int)(m_framerate * 1000), (int)m_resolution);
                VLM.VLM_LogMngr.GetInstance().LogIf(!isSucceeded, VLM.VLM_LogLevel.Error, "Failed to change camera(" + m_camId + ") live video frame rate: " + m_framerate + " resolution: " + m_resolution);

                int tempIndex = LayoutUtilities.GetMenuItemIndex(outValue);
                if (tempIndex > -1)
                {
                    m_receiveSizeIndex = tempIndex;
                    UpdateReceiveSizeInfo(m_ssgId + m_camId);
                }
            }
        }


        /// <summary>
        /// Update ReceiveSize Info
        /// </summary>
        /// <param name="key"></param>
        private void UpdateReceiveSizeInfo(string key)
        {
            LYT.LYT_Layout srcLayout = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLayout();
            // The resolution is stored under the same combined key that UpdateCurLayoutInfo uses
            // for formats.
            srcLayout.AddToResolutionList(key, m_resolution);
            ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SetCurrentLytStatus(true, CMN.LayoutStatus.MODIFIED);
        }


        /// <summary>
        /// Change camera properties
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPropertiesClicked(object sender, RoutedEventArgs e)
        {
            CameraProperties tempDlg = new CameraProperties(m_ssgId, m_camId);
            tempDlg.Owner = ViewerUIUtilities.GetCurMainWindow();
            tempDlg.Icon = ViewerUIUtilities.GetCurMainWindow().Icon;
            // The properties dialog is modal. The viewer window stays blocked until it closes.
            tempDlg.ShowDialog();
        }

        private void OnCalloutModeClicked(object sender, RoutedEventArgs e)
        {
            LayoutUIMngr layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            // This toggles callout mode. When it is checked, the callout entry is removed first
            // and the check is cleared afterwards.
            if (MenuItemCalloutModeInVideoWindow.IsChecked)
            {
                layoutUIMngr.DeleteCalloutInfo(this, layoutUIMngr.SrcCurView, true);
                MenuItemCalloutModeInVideoWindow.IsChecked = false;
            }
            else
            {
                MenuItemCalloutModeInVideoWindow.IsChecked = true;
                // The tile is deselected and shrunk to the small size before callout mode starts.
                // Callout mode then receives the ratio of the tile as it was before shrinking.
                DeselectVideoWindow();
                // Despite the name, this is height divided by width. A 640x360 tile gives 0.5625.
                // The same ratio is handed to StartCalloutMode, so both must use one orientation.
                double srcWidthHeightRatio = this.ActualHeight / this.ActualWidth;
                VideoDisplaySize flagSize = VideoDisplaySize.Small;
                MenuItem menuItem = controlMenuItemSmall001;
                // 0.5625 is 9 divided by 16, so this detects a 16:9 tile. The tolerance scales
                // with the ratio, so 360/640 = 0.5625 matches, while 480/640 = 0.75 falls through
                // and keeps the 4:3 Small size.
                if (Math.Abs(0.5625 - srcWidthHeightRatio) <= (srcWidthHeightRatio * 0.00001))
                {
                    flagSize = VideoDisplaySize.Small16x9;
                    menuItem = MenuItemSmall16x9InVideoWindow;
                }
                SetVideoDisplaySize(menuItem, flagSize);
                //start the callout mode for this video window
                layoutUIMngr.StartCalloutMode(this, srcWidthHeightRatio);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Add the icon to the menu item.
        /// </summary>
        /// <param name="itemParent"></param>
        /// <param name="iItemIndex"></param>
        private void AddIconToMenuItem(MenuItem itemParent, int iItemIndex)
        {
            // The call returns for an empty parent or an index outside 0 to Count-1. In that case
            // existing icons stay as they are.
            if (!itemParent.HasItems || iItemIndex >= itemParent.Items.Count || iItemIndex < 0)
            {
                return;
            }
            for (int index = 0; index < itemParent.Items.Count; index++)
            {
                if (itemParent.Items[index] is MenuItem)
                {
                    (itemParent.Items[index] as MenuItem).Icon = null;
                    if (index == iItemIndex)
                    {
                        (itemParent.Items[index] as MenuItem).Icon = (Ellipse)Application.Current.FindResource("bullet");
                    }
                }
            }
        }

        /// <summary>
        /// Create Preset Item.
        /// </summary>
        /// <returns></returns>
        private bool CreateMenuPresetItem()
        {
            RoutedEventHandler menuClicked = OnPresetItemClicked;
            bool bPresetInfoExist = false;

            // The preset list is re-read from the video manager on each call. Names and IDs
            // therefore reflect the camera's current presets.
            m_presetList = VVM.VVM_VideoMngr.GetInstance().GetPresetInfo(this.m_ssgId, this.m_camId);

            bool bIsEnglishInfo = CSM.CSM_CameraSettingsMngr.GetInstance().IsEnglishCultureInfo();

            // Add camera preset information to the menu
            if (m_presetList.Count > 0)
            {
                //get new preset info when we pop up rightcilck menu can solve problem dynamic data change.

                VVM.PresetInfo[] presetInfoArray = new VVM.PresetInfo[m_presetList.Count];
                // A copy of the list is iterated, so changes to m_presetList during the loop
                // cannot disturb it.
                m_presetList.CopyTo(presetInfoArray, 0);

                foreach (VVM.PresetInfo presetObj in presetInfoArray)
                {
                    MenuItem item = new MenuItem();
                    String itemText = string.Empty;
                    // The English name is used for an English culture. For other cultures the
                    // Japanese name is used, with the Japanese font, unless it is empty, in which
                    // case the English name is the fallback.
                    if (bIsEnglishInfo)
                    {
                        itemText = presetObj.EngName;
                    }
                    else if (string.Compare(presetObj.JapName, string.Empty) == 0)
                    {
                        itemText = presetObj.EngName;
                    }
                    else
                    {
                        itemText = presetObj.JapName;
                        item.FontFamily = m_jpFontFamily;
                    }
                    item.Header = itemText;
                    // The preset ID is kept in the Tag, where the click handler can find it.
                    item.Tag = presetObj.PresetID;
                    item.AddHandler(MenuItem.ClickEvent, menuClicked);
                    // Items are appended to the existing children. Nothing in this method clears
                    // earlier entries.
                    controlMenuItemPresetCameraAngles.Items.Add(item);
                    bPresetInfoExist = true;
                }
            }
            // The return value is true only if at least one preset item was added. An empty list
            // returns false.
            return bPresetInfoExist;
        }

        /// <summary>
        /// Enable or Disable Context MenuItems
        /// </summary>
        /// <param name="isEnabled"></param>
        /// <param name="isPresetAvailable"></param>
        private void EnableDisableContextMenuItems(bool isEnabled, bool isPresetAvailable)
        {
            // 03-6 Get Camera Control
            controlMenuItemGetCameraControl.IsEnabled = isEnabled && !m_videoMngr.IsAxisCameraModel(this.m_ssgId, this.m_camId) && m_configMngr.HasPermissionForCamera(this.m_ssgId, this.m_camId, VCM.VCM_PermissionType.Control) && this.IsLiveVideoStarted;

            //For some camera models: PTZ not enable if there is no PTZ profile. And Digital PTZ requires that the corresponding Preset is registered.
            //So, when Digital PTZ is currently shown, disable only if the PTZ profile has not been set at all(No matter whether it is registered or not).
            bool isPresetWithoutPTZSupported = m_videoMngr.IsPresetWithoutPTZSupported(this.m_ssgId, this.m_camId);
            bool isDigitalPTZSupported = CSM.CSM_CameraSettingsMngr.GetInstance().HasVideoFormatSupport(this.m_ssgId, this.m_camId, VVM.VideoFormatType.DigitalPTZ);
            VVM.VideoFormatType vFormatType = m_videoMngr.GetCameraVideoFormatType(m_ssgId,m_camId,ViewerUIUtilities.GetCurMainWindow().MainWindowId);
            // Preset angles are forced off only when all three hold: the current format is not
            // DigitalPTZ, presets are not usable without PTZ, and the camera does support
            // DigitalPTZ. In every other case the normal permission and control checks below
            // decide.
            if ((vFormatType !=VVM.VideoFormatType.DigitalPTZ) && (!isPresetWithoutPTZSupported) && (isDigitalPTZSupported != false))
            {
                controlMenuItemPresetCameraAngles.IsEnabled = false;
            }
            else
            {
                // 03-7 Preset Camera Angles
                controlMenuItemPresetCameraAngles.IsEnabled = isEnabled && (isPresetAvailable != false) && VVM.VVM_VideoMngr.GetInstance().HasCameraControl(this.m_ssgId, this.m_camId);

                if (controlMenuItemPresetCameraAngles.IsEnabled)
                {
                    // Every child is assumed to be a MenuItem. CreateMenuPresetItem only adds
                    // MenuItem objects here.
                    for (int i = 0; i < controlMenuItemPresetCameraAngles.Items.Count; i++)
                    {
                        MenuItem outItem = controlMenuItemPresetCameraAngles.Items[i] as MenuItem;
                        outItem.IsEnabled = true;
                    }
                }
            }

            // 03-8  Audio panel
            controlMenuItemAudioPanel.IsEnabled = isEnabled;

            // Video formats, Video Receive Size, Record Images For Alarm
            VCM.VCM_CameraStatusType cameraStatus = m_configMngr.GetCameraStatus(this.m_ssgId, this.m_camId);

            // disable when the video permission is lacking, or camera is IN_UNUSE/NO_CAMERA/ACCESS_DENY/LIVE_USER_REACH_MAXIMUM_CONNECTIONS
            if (!m_configMngr.HasPermissionForCamera(this.m_ssgId, this.m_camId, VCM.VCM_PermissionType.LiveViewing)
                    || cameraStatus == VCM.VCM_CameraStatusType.IN_UNUSE
                    || cameraStatus == VCM.VCM_CameraStatusType.NO_CAMERA
                    || cameraStatus == VCM.VCM_CameraStatusType.ACCESS_DENY
                    || cameraStatus == VCM.VCM_CameraStatusType.LIVE_USER_REACH_MAXIMUM_CONNECTIONS)
            {
                controlMenuItemVideoReceiveSize.IsEnabled = false;
                controlMenuItemVideoFormat.IsEnabled = false;
            }
            else
            {
                // A window that is not live cannot change format or receive size.
                if (IsLive == false)
                {
                    controlMenuItemVideoReceiveSize.IsEnabled = false;
                    controlMenuItemVideoFormat.IsEnabled = false;
                }
                else
                {
                    // When isEnabled is false on a live window, these submenus keep their previous
                    // state.
                    if (isEnabled)
                    {
                        // The format submenu is rebuilt before receive size. The receive size
                        // choices depend on the current format.
                        UpdateVideoFormatSubMenu();
                        ToggleVideoReceiveSizeSelected();
                    }
                }
            }

            MenuItem menuItem = null;
            // Only items from index 6 through m_lastBuiltInPluginIndex are touched, and only those
            // with a Tag set. Items without a Tag keep their own enabled state.
            for (int index = 6; index <= m_lastBuiltInPluginIndex; index++)
            {
                menuItem = controlContextMenuVW.Items[index] as MenuItem;

                if (null != menuItem)
                {
                    String tag = (String)menuItem.Tag;
                    if (tag != null)
                        menuItem.IsEnabled = isEnabled;
                }
            }

            // The four items just after m_lastBuiltInPluginIndex are skipped. The range then
            // resumes at +5 and runs up to m_lastPluginIndex inclusive. If items are inserted or
            // removed, both bounds must be kept in step.
            for (int index = m_lastBuiltInPluginIndex + 5; index <= m_lastPluginIndex; index++)
            {
                menuItem = controlContextMenuVW.Items[index] as MenuItem;
                if (null != menuItem)
                {
                    String tag = (String)menuItem.Tag;
                    if (tag != null)
                        menuItem.IsEnabled = isEnabled;
                }
            }
        }

        /// <summary>
        /// Sets the width height.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        private void SetWidthHeight(int width, int height)
        {
            this.Width = width;
            this.Height = height;
        }

        private void SetVideoDisplaySize(MenuItem tempMenuItem, VideoDisplaySize flagSize)
        {
            CMN.AspectRatioType gridType = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLayout().Grid.AspectRatio;
            // Fixed pixel sizes are applied only on a 4:3 or unknown grid. On other grids the tile
            // keeps its current size until the margin fitting below.
            if ((gridType == CMN.AspectRatioType.FourThree) || (gridType == CMN.AspectRatioType.AspectRatio_UnKnown))
            {
                switch (flagSize)
                {
                    case VideoDisplaySize.Small:
                        // All sizes share 4:3 or 16:9 proportions, for example 160x120 and 160x90.
                        SetWidthHeight(160, 120);
                        break;
                    case VideoDisplaySize.Medium:
                        SetWidthHeight(ImageWidth320, ImageHeight240);
                        break;
                    case VideoDisplaySize.Large:
                        SetWidthHeight(640, 480);
                        break;
                    case VideoDisplaySize.Small16x9:
                        SetWidthHeight(160, 90);
                        break;
                    case VideoDisplaySize.Medium16x9:
                        SetWidthHeight(ImageWidth320, ImageHeight180);
                        break;
                    case VideoDisplaySize.Large16x9:
                        SetWidthHeight(640, 360);
                        break;
                }
            }
            // On a user-defined grid, the size set above is kept as it is, with no margin fitting.
            if (CMN.GridType.Custom == ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLayout().Grid.Type)
            {
                this.Width = Width;
                this.Height = Height;
            }
            else
            {
                //update the image margin in case the image size changed.
                Thickness srcMargin = Margin;
                // The margin fitting uses the current height-to-width ratio, so a 640x480 tile
                // passes 0.75. It may reduce the size and sets a new margin.
                double maxWidth = Width;
                double maxHeight = Height;
                GetCorrectSizeMargin(ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLayout().Grid.Size, maxHeight / maxWidth, ref srcMargin, ref maxWidth, ref maxHeight);
                this.Width = maxWidth;
                this.Height = maxHeight;
                this.Margin = srcMargin;
            }

            if (null != tempMenuItem)
            {
                int tempIndex = LayoutUtilities.GetMenuItemIndex(tempMenuItem);
                if (tempIndex > -1)
                {
                    m_displaySizeIndex = tempIndex;
                }
            }
            // Any size change marks the layout dirty, so the new size is stored with it.
            ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SetCurrentLytStatus(true, CMN.LayoutStatus.MODIFIED);
            // if under L-shape layout, the videowindow size change may cause the layout size changed.
            ViewerUIUtilities.GetCurMainWindow().LytUIMngr.AutoAdjustLayoutGridSize();
        }

        /// <summary>
        /// Toggle MenuItems on permission
        /// </summary>
        private void ToggleMenuItemsOnPermission()
        {
            // Without audio permission the panel is always disabled. With permission it is still
            // disabled for Axis cameras.
            if (m_configMngr.HasPermissionForCamera(this.m_ssgId, this.m_camId, VCM.VCM_PermissionType.SendReceiveAudio))
            {
                //disable audio panel menu item for Axis cameras
                controlMenuItemAudioPanel.IsEnabled = !m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId);
            }
            else
            {
                controlMenuItemAudioPanel.IsEnabled = false;
            }

            // Properties stay enabled regardless of permission.
            controlMenuItemProperties.IsEnabled = true;
        }

        /// <summary>
        /// Toggle Preset item on camera status
        /// </summary>
        /// <param name="isPresetAvailable"></param>
        private void TogglePresetItemOnCameraStatus(bool isPresetAvailable)
        {
            // Check the camera status first.
            VCM.VCM_CameraStatusType currentStatusType = VCM.VCM_ConfigMngr.GetInstance().GetCameraStatus(this.m_ssgId, this.m_camId);
            // A status that passes the check is still treated as unavailable when the live user
            // limit has been reached.
            if (VCM.VCM_ConfigMngr.GetInstance().CheckCamBasedOnStatusType(currentStatusType) && currentStatusType != VCM.VCM_CameraStatusType.LIVE_USER_REACH_MAXIMUM_CONNECTIONS)
            {
                EnableDisableContextMenuItems(true, isPresetAvailable);
            }
            else
            {
                // The preset availability flag is passed on unchanged.
                // EnableDisableContextMenuItems still decides on it when isEnabled is false.
                EnableDisableContextMenuItems(false, isPresetAvailable);
            }
        }

        /// <summary>
        /// Toggle Video Receive Size Selected
        /// </summary>
        private void ToggleVideoReceiveSizeSelected()
        {
            VVM.VideoFormatType vFormatType = m_videoMngr.GetCameraVideoFormatType(m_ssgId,m_camId,ViewerUIUtilities.GetCurMainWindow().MainWindowId);
            // For Axis and C300-series cameras, the submenu is disabled before the format is even
            // considered.
            if (m_videoMngr.IsAxisCameraModel(this.m_ssgId, this.m_camId) || m_videoMngr.IsC300Series(m_ssgId, m_camId))
            {
                // Video Receive Size cannot be changed for these cameras, so the submenu is always disabled.
                controlMenuItemVideoReceiveSize.IsEnabled = false;
            }
            else
            {
                switch (vFormatType)
                {
                    case VVM.VideoFormatType.MJPEG:
                        {
                            Collection<VVM.VideoSize> videoSizeList = m_videoMngr.GetVideoSizeList(this.m_ssgId, this.m_camId);
                            // The submenu is disabled if any of these fails: video permission,
                            // live mode, live video started, or a non-null size list. An empty
                            // list still enables the submenu but leaves the items unchanged.
                            if (false == m_configMngr.HasPermissionForCamera(this.m_ssgId, this.m_camId, VCM.VCM_PermissionType.LiveViewing) || false == m_isLive || false == IsLiveVideoStarted || null == videoSizeList)
                            {
                                controlMenuItemVideoReceiveSize.IsEnabled = false;
                            }
                            else
                            {
                                controlMenuItemVideoReceiveSize.IsEnabled = true;
                                if (videoSizeList.Count > 0)
                                {
                                    VVM.VWResolutionType curResolution = m_videoMngr.GetResolution(this.m_ssgId, this.m_camId, this.m_mainWindowId);
                                    // This falls back to the Default item's index. The loop below
                                    // then overrides it only if a listed size equals the
                                    // resolution now in use.
                                    m_receiveSizeIndex = LayoutUtilities.GetMenuItemIndex(controlMenuItemDefault);

                                    // Submenu children are addressed by the same position as
                                    // videoSizeList. So the submenu must hold at least as many
                                    // prebuilt items as the list has sizes, plus the trailing
                                    // Default item.
                                    for (int i = 0; i < videoSizeList.Count; i++)
                                    {
                                        MenuItem outValue = controlMenuItemVideoReceiveSize.Items[i] as MenuItem;
                                        outValue.Header = ConfigUtilities.GetVWResolutionString(videoSizeList[i].VideoSizeID);
                                        outValue.Visibility = Visibility.Visible;
                                        outValue.IsEnabled = true;

                                        // If several sizes share the current resolution ID, the
                                        // last one wins.
                                        if (curResolution == videoSizeList[i].VideoSizeID)
                                        {
                                            m_receiveSizeIndex = i;
                                        }
                                    }
                                    // The Default entry is taken to be the last child of the
                                    // receive-size submenu. It is re-enabled whichever resolution
                                    // matched.
                                    MenuItem defualtMenu = controlMenuItemVideoReceiveSize.Items[controlMenuItemVideoReceiveSize.Items.Count - 1] as MenuItem;
                                    defualtMenu.IsEnabled = true;
                                    AddIconToMenuItem(controlMenuItemVideoReceiveSize, m_receiveSizeIndex);
                                }
                            }
                        }
                        break;
                    // For every stream format other than MJPEG, the receive-size submenu is off.
                    // Formats not listed leave it as it was.
                    case VVM.VideoFormatType.MPEG4:
                    case VVM.VideoFormatType.H264:
                    case VVM.VideoFormatType.VF_H264_2:
                    case VVM.VideoFormatType.DigitalPTZ:
                        {
                            controlMenuItemVideoReceiveSize.IsEnabled = false;
                        }
                        break;
                    default:
                        break;

                }
            }
        }
        #endregion
    }
}
