/*
 * Draws incoming video frames into the window and reacts to permission, camera-status and
 * viewer-setting changes for the bound camera. A frame enters through UpdateVisual, which is gated
 * by m_isReadyToProcess. It then either passes cloned frames to the plugins asynchronously, or
 * stores the bitmap and calls RenderImageSource. RenderImageSource draws into m_visVideo or the
 * full-screen window, and after a render it sets the gate open again. Permission and status
 * handlers stop or start live or playback video, show resource messages and, only for a selected
 * window, update the toolbar buttons. A timer drives event-indicator flashing by posting
 * ReFlashIndicator to the dispatcher. SetRelativeProperties turns zoom-box coordinates into
 * image-relative crop and black-bar fractions whenever the image aspect ratio changes.
 */
namespace Viewer
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Windows.Markup;
    using CMN = ViewerComm.CMN;
    using IViewerInterface;

    public sealed partial class VideoWindowFrameworkElement : FrameworkElement, IDisposable, IPluginController, VVM.IAVSynchronizable
    {
        /// <summary>
        /// Event driven updating for permission changes
        /// </summary>
        /// <param name="ssgId">string SSGId associated with the Update</param>
        /// <param name="permissionType">string permission type received</param>
        /// <param name="updateType">VCM.VCM_UpdateType, type of update received</param>
        public void UpdateVideoWindowForPermissionChange(String ssgId, string permissionType, VCM.VCM_UpdateType updateType)
        {
            // Verify that this instance is the one to be updated
            if (ssgId == m_ssgId)
            {
                // Only four permission names are handled; any other string falls through the
                // switch and leaves the window unchanged. In every case a DataModelUpdated update
                // short-circuits the permission query and is treated as a withdrawal.
                switch (permissionType) // switch on the permission type
                {
                    // Live viewing changes matter only while the window is in live mode; a
                    // playback window ignores them here.
                    case "ViewLiveVideo":
                        // Only update if video window is in live mode
                        if (IsLive)
                        {
                            // If the view live video permission is no longer enabled, don't start live.
                            if (updateType == VCM.VCM_UpdateType.DataModelUpdated ||
							    VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(ssgId, CamId, VCM.VCM_PermissionType.LiveViewing) == false)
                            {
                                // Video is stopped and the blank image made opaque before the
                                // message is drawn, so the text sits on the blank image.
                                StopLiveVideo();
                                SetBlankVideoImageToOpaque(true);
                                DrawMessage((string)Application.Current.FindResource("VWViewLiveVideoNoPermission"));

                                // Disable the Record button 
                                // Disable Control Button 
                                if (m_isSelected)
                                {
                                    // Toolbar buttons belong to the main window, so only the
                                    // selected video window updates them; unselected windows just
                                    // stop video.
                                    ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), false, this.m_ssgId, m_camId);
                                    ViewerUIUtilities.UpdateControlButton(GetMainWindowIdx(), false, this.m_ssgId, m_camId);
                                }
                                // Live-only controls are torn down too: the zoom slider is hidden
                                // and camera control is released through the dispatched variant.
                                ShowZoomSlider(false);
                                ReleaseCameraControlDispatched();                               
                            }
                            else
                            {
                                // Enable buttons based on associated permissions for this camera
                                if (m_isSelected)
                                {
                                    // Buttons are re-enabled before live video restarts; the
                                    // record button may still be turned off again by the RecordNow
                                    // check below.
                                    ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), true, this.m_ssgId, m_camId);
                                    ViewerUIUtilities.UpdateControlButton(GetMainWindowIdx(), true, this.m_ssgId, m_camId);
								}
                                // Restarting live video here also happens when permission was
                                // never lost, so repeated ViewLiveVideo updates call
                                // StartLiveVideo each time.
                                StartLiveVideo();
                            }
                            // Null sender and args are passed to refresh the display-size submenu
                            // state after either branch.
                            OnVideoDisplaySizeSubMenuOpened(null, null);

                            // check StartOperatorRecordingVideo permission for an active operator manual recording to end
                            if (VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(ssgId, CamId, VCM.VCM_PermissionType.RecordNow) == false)
                            {
                                // This RecordNow check runs after both branches and overrides the
                                // record button state set above, so a window that regains live
                                // viewing without RecordNow still ends with its record button
                                // disabled.
                                if (m_isSelected) { ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), false, this.m_ssgId, m_camId); }
                            }
                            else
                            {
                                if (m_isSelected) { ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), true, this.m_ssgId, m_camId); }  
                            }
                        }
                        break;
                        
                    // The old permission flag is kept so that a false-to-true transition can be
                    // told apart from an unchanged grant below.
                    case "PlaybackRecordedVideo":
                        bool tempViewPlaybackPerm = m_hasPlaybackVideoPermission;
                        // The cached flag is refreshed even in live mode; UpdateVisual reads it
                        // before clearing the blank image in playback.
                        m_hasPlaybackVideoPermission = VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(SsgId, CamId, VCM.VCM_PermissionType.PlaybackVideo);

                        if (!IsLive)
                        {
                            // Playback controls live on the owning main window; if it cannot be
                            // found, no playback state is changed even though the flag was
                            // updated.
                            MainWindow currWnd = ViewerUIUtilities.GetMainWindow(GetMainWindowIdx());
                            if (currWnd != null)
                            {
                                if (updateType == VCM.VCM_UpdateType.DataModelUpdated ||
							        m_hasPlaybackVideoPermission == false)
                                {
                                    // m_curDateTime holds the last frame time (UpdateVisual
                                    // advances it whenever the rate is not zero), so saving it
                                    // before stopping records where playback halted.
                                    m_pauseTime = m_curDateTime;
                                    StopPlaybackVideo();
                                    SetBlankVideoImageToOpaque(true);
                                    DrawMessage((string)Application.Current.FindResource("VWCantPlaybackRecordedVideo"));
                                    currWnd.TimelineUI.DisablePlaybackControls();
                                }
                                else if (!tempViewPlaybackPerm && m_hasPlaybackVideoPermission)
                                {
                                    // The default DateTime is overwritten at once; playback
                                    // resumes at the last frame time at normal rate.
                                    DateTime tempStartTime = new DateTime();
                                    tempStartTime = m_curDateTime;
                                    StartPlaybackVideo(tempStartTime, VVM.PlaybackRate.Normal);
                                    // Timeline controls are refreshed only when the main window
                                    // has at least one selected video window.
                                    int numViewerWnd = currWnd.LytUIMngr.GetSelVWCount();
                                    if (numViewerWnd > 0)
                                    {
                                        ViewerUIUtilities.UpdatePlaybackControls();
                                    }
                                }
                            }
                        }
                        break;

                    // Operator recording affects only the record button, and only for the selected
                    // window; video keeps running either way.
                    case "StartOperatorRecording":
                        if (updateType == VCM.VCM_UpdateType.DataModelUpdated ||
						    VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(ssgId, CamId, VCM.VCM_PermissionType.RecordNow) == false)
                        {
                            if (m_isSelected)
                            {
                                ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), false, this.m_ssgId, m_camId);
                            }
                        }
                        else
                        {
                            if (m_isSelected)
                            {
                                ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), true, this.m_ssgId, m_camId);
                            }
                        }
                        break;

                    // Losing control releases camera control and hides the zoom slider even for
                    // unselected windows; only the button update depends on selection.
                    case "ControlCameras":
                        if (updateType == VCM.VCM_UpdateType.DataModelUpdated ||
						    VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(ssgId, CamId, VCM.VCM_PermissionType.Control) == false)
                        {
                            ReleaseCameraControlDispatched();
                            ShowZoomSlider(false);

                            if (m_isSelected)
                            {
                                ViewerUIUtilities.UpdateControlButton(GetMainWindowIdx(), false, this.m_ssgId, m_camId);
                            }
                        }
                        else
                        {
                            if (m_isSelected)
                            {
                                ViewerUIUtilities.UpdateControlButton(GetMainWindowIdx(), true, this.m_ssgId, m_camId);
                            }
                        }                        
                        break; 
                }
            }
        }

        // Camera Status updating
        private void UpdateCameraStatus(String ssgId, String camId, VCM.VCM_CameraStatusType camStatus)
        {
            // Check if we are receiving general message
            if (m_isViewerPTZ)
            {
                // Do nothing
                return;
            }
            else
            {
                // Status messages for other cameras are ignored; both the group id and the camera
                // id must match exactly.
                if (m_ssgId == ssgId && m_camId == camId)
                {
                    // Live video restarts only when the camera reports a non-disabled status while
                    // this window's state is Disabled.
                    if (camStatus != VCM.VCM_CameraStatusType.Disabled && m_cameraState == VVM.State.Disabled)
                    {
                        StartLiveVideo();
                    }
                    // if we were receiving live video, stop receiving it and notify user that camera is disabled
                    if (camStatus == VCM.VCM_CameraStatusType.Disabled)
                    {
                        // Only a live window reacts to a disable; a playback window keeps showing
                        // recorded video.
                        if (IsLive)
                        {
                            StopLiveVideo();
                            
                            // Display 
                            DrawManualRecordingMessage(string.Empty);
                            // The manual-recording text is cleared first, then the blank image
                            // covers the last frame and the disabled-camera message is drawn.
                            SetBlankVideoImageToOpaque(true);
                            DrawMessage((string)Application.Current.FindResource("VWDisabledCamera"));

                            if (m_drawInvoked > 0)
                                m_shouldNotBeDrawn = true;

                            // The window is marked DataConnectionError, not Disabled.
                            m_cameraState = VVM.State.DataConnectionError;

                            // Disbale zoom slider
                            ZoomSlider zoomSlider = null;
                            // The helper fills the reference or leaves it null; Hidden keeps the
                            // slider's layout space, unlike Collapsed.
                            GetVideoWindowZoomSlider(ref zoomSlider);
                            if (zoomSlider != null)
                            {
                                zoomSlider.Visibility = Visibility.Hidden;
                            }

                            #region Disable Advanced Lens settings
                            // The advanced lens dialog is a single instance; its settings are
                            // disabled only when it is bound to this same camera. The static
                            // string.Equals accepts null ids.
                            if (AdvancedCameraControl.HasInstance())
                            {
                                AdvancedCameraControl camCtrl = AdvancedCameraControl.GetInstance();
                                if (string.Equals(camCtrl.SsgId, ssgId) && string.Equals(camCtrl.CamId, camId))
                                {
                                    camCtrl.DisableCameraSettingsUI();
                                }
                            }
                            #endregion
                        }
                    }
                    // The toolbar is refreshed for the selected window after any matching status,
                    // including a re-enable.
                    if (IsSelected) ViewerUIUtilities.UpdateMainWindowToolbarButtons();
                }
            }
        }

		/// <summary>
		/// Only the duration key is read; if it is absent, the previous duration string is kept.
		/// </summary>
		private void UpdateManualRecordingDuration(Dictionary<CMN.keyWords, string> modifiedValues)
		{
			if (modifiedValues.ContainsKey(CMN.keyWords.CONFIG_DURATION))
			{
				m_manualRecordingDurationString = modifiedValues[CMN.keyWords.CONFIG_DURATION];
			}
		}

        /// <summary>
        /// m_isReadyToProcess acts as a one-frame gate: while a frame is being rendered or
        /// filtered, new frames are dropped, not queued.
        /// </summary>
        private void UpdateVisual(BitmapSource bmpSrc, IViewerInterface.VideoFrame vFrameOrig, IViewerInterface.VideoFrame vFrameDec, DateTime timestamp)
        {
            if (m_isReadyToProcess == false) // Skip out early if already drawing
            {
                return;
            }

            // A blank display is cleared only when video can really be shown: in live mode the
            // camera status must allow rendering, and in playback permission must be held and
            // frames must be arriving.
            if (m_isBlankVideoDisplay == true)
            {
                // and live mode check
                if (IsLive)
                {
                    // Verify camera is not disabled
                    bool canRender = m_configMngr.CheckCamBasedOnStatusType(
						m_configMngr.GetCameraStatus(m_ssgId, m_camId));

                    // If enabled it will start the Video display
                    if (canRender)
                    {
                        // m_startLiveVideo records that live frames are now visible after the
                        // blank image was removed.
                        SetBlankVideoImageToOpaque(false);
                        HideMessage();
                        m_startLiveVideo = true;
                    }
                }
                else
                {
                    // Check permissions before clearing
                    if (m_hasPlaybackVideoPermission == true)
                    {
                        // check to see if we are playing back 
                        if (m_receiveFrames)
                        {
                            // Without playback permission the blank image and its message stay,
                            // even though frames keep flowing through below.
                            SetBlankVideoImageToOpaque(false);
                            HideMessage();
                        }
                    }
                }
            }

            // At PlaybackRate_0 the timestamp is not taken, so m_curDateTime keeps the paused
            // position. ToLocalTime treats an Unspecified kind as UTC and returns a Local value
            // unchanged.
            if (m_playbackRate != VVM.PlaybackRate.PlaybackRate_0)
            {
                m_curDateTime = timestamp.ToLocalTime();
            }

            // The gate is closed before either path, so frames that arrive during the async plugin
            // call or the render are skipped.
            m_isReadyToProcess = false;

            // Plugins run only when at least one is enabled and an unexpired execution token
            // exists; otherwise the frame goes straight to the renderer.
            if (m_numOfPluginsEnabled > 0 && this.GetNotExpiredTokens().Count > 0)
            {
                // out parameters for callback
                byte[] data = new byte[0];
                // These locals only satisfy the ref parameters of BeginInvoke; values written by
                // the asynchronous call come back only through EndInvoke. The frames are cloned so
                // the worker owns its own copies, and the delegate itself is passed as the async
                // state.
                string dataDescriptor = string.Empty;

                // create an async callback
                AsyncCallback callBack = new AsyncCallback(ApplyingPluginsCompleted);

                // provide the callback to invoke
                m_applyPluginsCaller.BeginInvoke(vFrameOrig.Clone(), vFrameDec.Clone(), ref data, ref dataDescriptor, callBack, m_applyPluginsCaller);
            }
            else
            {
                // The bitmap is kept in m_imgSource because the parameterless RenderImageSource
                // reads it back, directly or through CropImage.
                m_imgSource = bmpSrc;
                // The zoom marker update is posted once per raised flag at Background priority,
                // carrying the current resolution, so it runs after the frame work.
                if (m_needUpdateZoomMarker)
                {
                    UpdateZoomMarkerDelegate upd = new UpdateZoomMarkerDelegate(UpdateZoomMarker);
                    this.Dispatcher.BeginInvoke(upd, DispatcherPriority.Background, m_resolution);
                    m_needUpdateZoomMarker = false;
                }
                // The forward delegate always receives the uncropped source, even when the window
                // itself shows a crop.
                if (m_forwardImageDelegate != null)
                {
                    // Since we have up-to-date frame, forward it on delegate.
                    m_forwardImageDelegate(m_imgSource);
                }

                // Cropping and the choice between the in-window visual and the full-screen window
                // happen inside this call.
                RenderImageSource();
            }
        }

        /// <summary>
        /// Update the Zoom marker slider bar position based on resolution
        /// </summary>
        /// <param name="resolutionType">the resolution</param>
        private void UpdateZoomMarker(VVM.VWResolutionType resolutionType)
        {
            // A main window index of -1 falls back to the current main window; in either branch a
            // missing window or layout manager leaves the selected count at 0.
            int numSelectedWindow = 0;
            MainWindow mainWnd = null;
            int mainWindowIndex = GetMainWindowIdx();
            if (mainWindowIndex == -1)
            {
                mainWnd = ViewerUIUtilities.GetCurMainWindow();
                if (mainWnd != null && mainWnd.LytUIMngr != null)
                {
                    numSelectedWindow = mainWnd.LytUIMngr.GetSelVWCount();
                }
            }
            else
            {
                mainWnd = ViewerUIUtilities.GetMainWindow(mainWindowIndex);
                if (mainWnd != null && mainWnd.LytUIMngr != null)
                {
                    numSelectedWindow = mainWnd.LytUIMngr.GetSelVWCount();
                }
            }

            // Prerform updates only for single link
            if (numSelectedWindow == 1)
            {
                // Update the parent zoom slider
                if (CameraControl.HasInstance())
                {
                    // Slider updates run only when exactly one video window is selected; with
                    // several or none, both sliders are left as they are.
                    CameraControl.GetInstance().UpdateZoomSlider(true);
                }

                // Update the LayoutScroll zoom slider
                if (Parent != null)
                {
                    // The direct cast throws if the parent is not a Grid, while the as-cast gives
                    // null when the grandparent is not a LayoutScrollViewer, which skips the
                    // update.
                    LayoutScrollViewer sv = ((Grid)Parent).Parent as LayoutScrollViewer;
                    if (sv != null)
                    {
                        sv.UpdateZoomSlider(m_ssgId, m_camId);
                    }
                }
            }
        }
        
        /// <summary>
        /// Copies the region of m_imgSource into m_writeBmp through a reusable byte buffer; any
        /// failure is logged and that frame is skipped.
        /// </summary>
        private void WriteImageToBitmap(Int32Rect imageRect)
        {
            string errMessage;

            try
            {
                int stride = 0;
                Int32Rect parentRect;

                // The bitmap is rebuilt when missing or flagged by the frame threshold or a size
                // change; a successful rebuild also nulls m_imageBuffer so it is reallocated
                // below.
                if (m_writeBmp == null || m_shouldReinstantiateBitmap == true)
                {
                    InitializeImageScalingBitmap(imageRect.Width, imageRect.Height);
                }

                // Bgr24 uses 3 bytes per pixel with rounding up to whole bytes: a width of 640
                // gives (640*24+7)/8 = 1920 bytes per row.
                stride = (imageRect.Width * System.Windows.Media.PixelFormats.Bgr24.BitsPerPixel + 7) / 8;

                if (m_imageBuffer == null)
                {
                    // The buffer is sized height times stride, for example 480*1920 = 921600
                    // bytes, and is reused until a bitmap rebuild nulls it.
                    m_imageBuffer = new byte[imageRect.Height * stride];
                }

                // A stride and offset of 0 pack the copied rows at the start of the buffer,
                // matching the write below.
                m_imgSource.CopyPixels(imageRect, m_imageBuffer, stride, 0);

                if (m_writeBmp != null && m_imageBuffer != null)
                {
                    parentRect = new Int32Rect(0, 0, imageRect.Width, imageRect.Height);
                    // Pixels are written from the bitmap origin, so the rectangle's own X and Y
                    // affect only what is copied, not where it lands.
                    m_writeBmp.WritePixels(parentRect, m_imageBuffer, stride, 0);

                    // After BitmapUseThreshold writes the bitmap is flagged, and the next call
                    // allocates a fresh one with the count reset to 0.
                    m_frameCount++;
                    if (m_frameCount == BitmapUseThreshold)
                    {
                        m_shouldReinstantiateBitmap = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Only the exception type is logged, together with the camera identity.
                errMessage = "Image Scaling failed(" + m_ssgId + ", " + m_camId + "). " + e.GetType().ToString();
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_MIN, errMessage);
            }
        }

        private void InitializeImageScalingBitmap(int width, int height)
        {
            string errMessage;

            // A zero or negative size leaves the old bitmap and the rebuild flag as they are, so
            // the rebuild is tried again on the next frame.
            if (width > 0 && height > 0)
            {
                // 96 DPI and Bgr24 match the stride computed in WriteImageToBitmap.
                m_writeBmp = new WriteableBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgr24, null);

                if (m_writeBmp != null)
                {
                    m_shouldReinstantiateBitmap = false;
                    m_frameCount = 0;
                    m_imageBuffer = null;

                    // Use NearestNeighbor mode to avoid pixel fusion for better speed
                    RenderOptions.SetBitmapScalingMode(m_writeBmp, BitmapScalingMode.NearestNeighbor);
                    CMN.CMN_MemUtility.AddMemoryPressure(m_writeBmp);
                }
                else
                {
                    errMessage = "Image Scaling Bitmap instantiation failed(" + m_ssgId + ", " + m_camId + ")";
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_MIN, errMessage);
                }
            }
        }

        /// <summary>
        /// Public entry for an already prepared bitmap: it skips the timestamp, plugin, crop,
        /// zoom-marker and forwarding steps.
        /// </summary>
        public void UpdateVisual(BitmapSource bitmap)
        {
            if (m_isReadyToProcess == false)
            {
                return;
            }
            if (bitmap == null)
            {
                // A null bitmap shows the blank image and returns without closing the gate, so the
                // next bitmap is still accepted.
                SetBlankVideoImageToOpaque(true);
                return;
            }
            if (m_isBlankVideoDisplay == true)
            {
                SetBlankVideoImageToOpaque(false);
            }

            // The gate is closed and then reopened by the render overload once drawing finishes.
            m_isReadyToProcess = false;
            RenderImageSource(bitmap);
        }

        /// <summary>
        /// Sends stream changes to the video manager and applies local display settings. Framerates
        /// go out in thousandths: 15 fps becomes 15000.
        /// </summary>
        private void ViewerSettingsNotifCallback(Dictionary<CMN.keyWords, string> modifiedValues)
        {
            if (modifiedValues.ContainsKey(CMN.keyWords.CONFIG_AUTO_ADJUST_FRAMERATE_RESOLUTION) == true)
            {
                // Send msg to server to adjust framerate, resolution
                if (modifiedValues.ContainsKey(CMN.keyWords.CONFIG_VIDEO_FRAMERATE))
                    double.TryParse(modifiedValues[CMN.keyWords.CONFIG_VIDEO_FRAMERATE], NumberStyles.Number, NumberFormatInfo.InvariantInfo, out m_framerate);

                // A failed TryParse of the framerate leaves m_framerate at 0. If the auto-adjust
                // flag fails to parse, no request is sent and m_autoAdjust becomes false.
                if (bool.TryParse(modifiedValues[CMN.keyWords.CONFIG_AUTO_ADJUST_FRAMERATE_RESOLUTION], out m_autoAdjust))
                    m_videoMngr.SetAutoAdjust(m_ssgId, m_camId, GetMainWindowId(),
                                            (int)(m_framerate * 1000),//framerate
                                            (int)m_resolution,//resolution
                                            m_autoAdjust);
            }

            // Stream Framerate only (should not be sent separately)
            if (modifiedValues.ContainsKey(CMN.keyWords.CONFIG_AUTO_ADJUST_FRAMERATE_RESOLUTION) == false && modifiedValues.ContainsKey(CMN.keyWords.CONFIG_VIDEO_FRAMERATE))
            {
                // A framerate change without the auto-adjust key goes through the live
                // framerate/resolution call instead. An unparsable value leaves m_framerate at 0,
                // and that value is then sent.
                double.TryParse(modifiedValues[CMN.keyWords.CONFIG_VIDEO_FRAMERATE], NumberStyles.Number, NumberFormatInfo.InvariantInfo, out m_framerate);
                m_videoMngr.ChangeLiveVideoFrameRateOrResolution(m_ssgId, m_camId, GetMainWindowId(),
                                        (int)(m_framerate * 1000),//framerate
                                        (int)m_resolution);//resolution
            }

            // Use Large Fonts 
            if (modifiedValues.ContainsKey(CMN.keyWords.CONFIG_USE_LARGE_FONTS))
            {
                // Unlike the other keys here, this uses bool.Parse, which throws on a value that
                // is not a boolean.
                m_isUseLargeFonts = bool.Parse(modifiedValues[CMN.keyWords.CONFIG_USE_LARGE_FONTS]);

                // update screen size based on FontSize
                SetTitlebarSizeInfo(m_isUseLargeFonts);

                // Each title text is resized to the height that SetTitlebarSizeInfo has just
                // computed; elements not yet created are skipped.
                if (m_textCamName != null)
                {
                    m_textCamName.SetFontSize(m_titlebarTextHeight);
                }

                if(m_textLiveMode != null)
                {
                    m_textLiveMode.SetFontSize(m_titlebarTextHeight);
                }

                if(m_textPlaybackMode != null)
                {
                    m_textPlaybackMode.SetFontSize(m_titlebarTextHeight);
                }

                if(m_textPlaybackModeShort != null)
                {
                    m_textPlaybackModeShort.SetFontSize(m_titlebarTextHeight);
                }

                // Update the titlebar lettering after the change
                DrawTitlebar();
            }

            // Flash Event Indicator on Playback Video
            if (modifiedValues.ContainsKey(CMN.keyWords.CONFIG_FLASHEVENT_INDICATOR))
            {
                // An unparsable value sets the flag to false, so playback flashing is turned off.
                bool.TryParse(modifiedValues[CMN.keyWords.CONFIG_FLASHEVENT_INDICATOR], out m_flashEventIndicatorOnPlayback);
            }
        }


        /// <summary>
        /// Chooses between the cropped and the full image. The gate is closed here as well, so
        /// callers other than UpdateVisual are also covered.
        /// </summary>
        private void RenderImageSource()
        {
            m_isReadyToProcess = false;
            BitmapSource imgSource = null;

            // If we are dealing with crop, we must adjust the origin/scale to cut out/adjust the image to insert
            if (m_shouldCropImage)
            {
                // A null crop result is still passed on; the overload treats null under cropping
                // as removing the image.
                imgSource = CropImage();
            }
            else
            {
                imgSource = m_imgSource;
            }

            RenderImageSource(imgSource);
        }

        /// <summary>
        /// Draws one image either into the full-screen window or into this element's visual, then
        /// reopens the frame gate. It also writes the layout-sequence and live FPS logs.
        /// </summary>
        private void RenderImageSource(ImageSource image)
        {
            Rect imageRect;

            if (image != null)
            {
                // Any non-null image hides the blank image and clears the blank flag that
                // UpdateVisual checks.
                m_visBlankVideoImage.Opacity = 0;
                m_isBlankVideoDisplay = false;

                // While full screen is open, frames go only to that window; the in-window visual
                // keeps its last drawing.
                if (m_wndFullScreen != null)
                {
                    // The cropping is done at the Zoom Box image before this and therefore simply set the picture

                    // If zoom box image, no need to update border as the zoomboxframeworkelement is already adjusted
                    if (m_shouldCropImage)
                    {
                        // A cropped image goes with the window's inverse aspect ratio and the
                        // black-bar fractions computed in SetRelativeProperties.
                        m_wndFullScreen.UpdateImage(image, m_vwInvAspectRatio, m_relativeBBDimension);
                    }
                    else
                    {
                        m_wndFullScreen.UpdateImage(image);
                    }
                }
                else
                {
                    // Update image in the OnPaint
                    using (DrawingContext drawingContext = m_visVideo.RenderOpen())
                    {
                        // RenderOpen replaces the visual's previous content, and disposing the
                        // context commits it. The image is fitted inside m_rect without
                        // stretching.
                        imageRect = new Rect(
                            0,
                            0,
                            image.Width,
                            image.Height);

                        Rect destinationRect = AdjustRectToMaintainAspectRatio(m_rect, imageRect);
                        drawingContext.DrawImage(image, destinationRect);
                    }
                }

                // The "Image loaded" line is written only while m_isFirstImage is still true.
                if (VLM.VLM_LogMngr.GetInstance().LayoutSequenceLoggingIsEnabled() == true &&
                    VLM.VLM_LogMngr.GetInstance().LayoutSequenceWriteLogIsEnabled() == true && m_isFirstImage == true)
                {
					VLM.VLM_LogMngr.GetInstance().Log(
						VLM.VLM_LogLevel.LOG_DETAIL,
						"(lytseqlog) Image loaded."
						+ " {"
						+ "SSG ID: " + m_ssgId + "<>"
						+ "Camera ID: " + m_camId + "<>"
						+ "Video Window ID: " + m_videoWndId
						+ "}");
                }
			}
            else
            {
                // A null image clears the display only when cropping; otherwise the last frame
                // stays visible.
                if (m_shouldCropImage)
                {
                    RemoveVideoImage();

                    // Remove image from FullScreen window
                    if (m_wndFullScreen != null)
                    {
                        m_wndFullScreen.UpdateImage(image);
                    }
                }
            }

            // enabling frame display
            m_isReadyToProcess = true;

            // The gate is reopened just above, even for a null image. m_isFirstImage is cleared
            // whether or not an image was drawn, so a null first render after enabling logging
            // produces no load line.
            if (VLM.VLM_LogMngr.GetInstance().LayoutSequenceLoggingIsEnabled() == true &&
                VLM.VLM_LogMngr.GetInstance().LayoutSequenceWriteLogIsEnabled() == true)
            {
                m_isFirstImage = false;
            }

            // Any failure in FPS logging is logged once; a later successful write resets
            // m_hasLiveFrameException so the next failure is reported again.
            try
            {
                if (image != null)
                {
                    if (m_isLive)
                    {
                        DateTime curTime = DateTime.Now;
                        //write live fps log
                        if (VLM.VLM_LogMngr.GetInstance().FpsLoggingIsEnabled())
                        {
                            // Ticks divided by 10,000,000 give seconds since the year 1, written
                            // both in the log line and in the file name.
                            double curTimeS = ((double)curTime.Ticks) / 10000000;
                            string fpsLog = String.Format(LineFormatFPSLog, curTime.ToString(DateTimeFormatFPSLog, CultureInfo.InvariantCulture), curTime.Ticks / (double)10000000);

                            // Check to see if Live image logger has been instantiated
                            if (m_liveImageLogger == null)
                            {
                                // The logger is created lazily on the first live frame and reused;
                                // its file name is built from those seconds, a dash and the camera
                                // id.
                                string strFileName = (curTimeS).ToString() + "-" + this.m_camId;
                                string strPerfLogFile = Path.Combine(m_logFilePathFPS, String.Format(LiveFPSLogFileName, strFileName));
                                m_liveImageLogger = new VLM.VLM_ViewerLogger(strPerfLogFile);
                            }

                            m_liveImageLogger.LogMessage(fpsLog);
                            m_hasLiveFrameException = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (!m_hasLiveFrameException)
                {
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_DETAIL, string.Format(LiveFPSExceptionLogMsg, e));
                    m_hasLiveFrameException = true;
                }
            }
        }

        /// <summary>
        /// Apply the plugin
        /// </summary>
        /// <param name="originalVideoFrame">original frame of video</param>
        /// <param name="decodedVideoFrame">video frame (Decoded)</param>
        /// <param name="filteredImageData">output video frame</param>
        /// <param name="filteredImageDataDescriptor">filteredImage Data Descriptor</param>
        /// <returns>true, if successful; otherwise false</returns>
        private bool ApplyPlugins(
            IViewerInterface.VideoFrame originalVideoFrame,
            IViewerInterface.VideoFrame decodedVideoFrame,
            ref byte[] filteredImageData, ref string filteredImageDataDescriptor)
        {
            // Runs each enabled plugin in turn over the frame. Each plugin's output replaces
            // decodedVideoFrame.Data, so later plugins can see earlier results.
            VPM.VPM_ViewerPluginMngr viewerPluginMngr = VPM.VPM_ViewerPluginMngr.GetInstance();
            Collection<int> pluginIDs = viewerPluginMngr.GetListOfViewerPluginIds();

            if (pluginIDs.Count <= 0)
            {
                // No plugin
                filteredImageData = (byte[])decodedVideoFrame.Data.Clone();
                filteredImageDataDescriptor = decodedVideoFrame.Format;
                return true;
            }

            bool result = false;
            for (int i = 0; i < pluginIDs.Count; i++)
            {
                // A plugin runs only if this window holds settings for it and those settings are
                // not in off mode.
                if (m_PluginSettings.ContainsKey(pluginIDs[i]) && IsPluginInOffMode(m_PluginSettings[pluginIDs[i]]) == false)
                {
                    filteredImageData = new byte[0];

					VPM.VPM_FilterPluginLoader filter = viewerPluginMngr.GetViewerPluginLoader(pluginIDs[i]);
                    if (filter != null)
                    {
						IViewerInterface.VideoFrame[] clonedFrames = null;
                        // PrepareDataForPlugin picks or clones the frames that the plugin's data
                        // requirements ask for and returns the filter type that is passed to
                        // RunFilter.
                        int filterType = PrepareDataForPlugin(filter.GetDataRequirements(), originalVideoFrame, decodedVideoFrame, ref clonedFrames);

                        // execute token associated with the plugin
						VPM.VPM_PluginExecuteToken pluginExecuteToken = null;
                        // Plugins without an execution token are skipped.
                        m_pluginTokens.TryGetValue(pluginIDs[i], out pluginExecuteToken);
                        if (pluginExecuteToken != null)
                        {
                            // TryEnter does not wait: if the token is busy, the whole call returns
                            // false at once with filteredImageData empty, and any changes from
                            // earlier plugins stay in decodedVideoFrame.
                            if (Monitor.TryEnter(pluginExecuteToken) == false) return false;
                            try
                            {
                                // Locking the loader keeps ApplySettings and RunFilter paired
                                // against other code locking the same loader.
                                lock (filter)
                                {
                                    filter.ApplySettings(m_PluginSettings[pluginIDs[i]].OuterXml);
                                    result = filter.RunFilter(clonedFrames, filterType, pluginExecuteToken, ref filteredImageData);
                                }
                            }
                            finally
                            {
                                // Monitor.Exit sits in a finally block, so an exception from the
                                // filter still releases the token.
                                Monitor.Exit(pluginExecuteToken);
                            }

                            // Empty output or a failed run leaves the frame data unchanged. The
                            // result flag is not used after the loop, and reaching the end always
                            // returns true.
                            if (filteredImageData.Length > 0 && result != false)
                            {
								// if data provided by the plugin - replace the filtered image buffer with it
								decodedVideoFrame.Data = null;
								decodedVideoFrame.Data = filteredImageData;
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                    }
                }
            }
			// The output is the frame's current data array itself, filtered or original, not a
			// copy.
			filteredImageData = decodedVideoFrame.Data;
			filteredImageDataDescriptor = decodedVideoFrame.Format;

            return true;
        }

        /// <summary>
        /// Queues the end-of-manual-recording message only when a message delegate exists and the
        /// events grid reports this camera as manually recording.
        /// </summary>
        private void DisplayEndingManual()
        {
            if (m_showMessageDelegate != null)
            {
                if (LiveEventsList.GetInstance().EventsGridInstance.IsCamRecManual(m_ssgId, m_camId))
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, m_showMessageDelegate, (string)Application.Current.FindResource("VWEndManualRec"));
                }
            }
        }

        /// <summary>
        /// Each call lowers the layout slider's opacity by FadeDecrement; once it reaches zero or
        /// below, the fade flags are reset.
        /// </summary>
        private void FadeZoomSlider()
        {
            if (Parent != null)
            {
                // As in UpdateZoomMarker, the parent must be a Grid, and no fade happens when the
                // grandparent is not a LayoutScrollViewer.
                LayoutScrollViewer sv = ((Grid)Parent).Parent as LayoutScrollViewer;
                if (sv != null)
                {
                    sv.controlZoomSlider.Opacity -= FadeDecrement;

                    if (sv.controlZoomSlider.Opacity <= 0)
                    {
                        ResetFadeFlags();
                    }
                }
            }
        }

		/// <summary>
		/// Timer callbacks run off the UI thread, so the rate reset is posted to the dispatcher at
		/// Send priority.
		/// </summary>
		private void OnAvSyncDurationElapsed(object param, ElapsedEventArgs e)
        {
            SyncElapsedDelegate syncElapsed = new SyncElapsedDelegate(() =>
            {
                // The reset applies only to playback at Normal rate that is not being stopped;
                // m_syncSpeed changes only if the manager accepts 1.0.
                if(IsLive == false && m_playbackRate == VVM.PlaybackRate.Normal && m_stopping == false)
				{
					VLM.VLM_LogMngr.GetInstance().DebugWriteLine(
						"[Log_AVSync] Restoring playback rate to 1x",
						VLM.VLM_LogMngr.GetInstance().AVSyncLoggingIsEnabled());

					if(m_videoMngr.SetPlaybackRate(SsgId, CamId, m_clientId, 1.0))
					{
						m_syncSpeed = 1.0;
					}
                }
            });
            this.Dispatcher.BeginInvoke(syncElapsed, DispatcherPriority.Send);
        }

        /// <summary>
        /// Moves indicator ticks from the timer thread onto the dispatcher.
        /// </summary>
        private void OnEventIndicatorTimeout(Object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ReflashDelegate(ReFlashIndicator));
        }

       // Playback Controls for PLAYBACK ON EXISTING STREAM PATTERN
        public void ResumePlaybackStream()
        {
            // Playback restarts only after a data-connection error was recorded through
            // PrepareForPlaybackRecovery. The stored start time and rate are used, and clearing
            // the flag makes further calls do nothing.
            if (m_resumeStreamInfo.isDataConErrorReceived == true)
            {
                StartPlaybackVideo(m_resumeStreamInfo.StartDate, m_resumeStreamInfo.PlaybackRate);

                // Playback audio restarts only for the selected window while the audio instance
                // exists and is visible.
                Audio currAudio = Audio.HasInstance() ? Audio.GetInstance() : null;
                if (currAudio != null && currAudio.IsVisible == true && m_isSelected == true)
                {
                    currAudio.StartListeningToPlaybackAudio();
                }
                m_resumeStreamInfo.isDataConErrorReceived = false;
            }
        }

        /// <summary>
        /// Records where and how fast playback was running, so that ResumePlaybackStream can
        /// restart from that point.
        /// </summary>
        private void PrepareForPlaybackRecovery(DateTime timestamp, VVM.PlaybackRate playbackRate, bool isDataConErroReceived)
        {
            m_resumeStreamInfo.PlaybackRate = playbackRate;
            m_resumeStreamInfo.StartDate = timestamp;
            m_resumeStreamInfo.SsgId = m_ssgId;
            m_resumeStreamInfo.isDataConErrorReceived = isDataConErroReceived;
        }

        /// <summary>
        /// H264 is checked first; both flags are kept mutually exclusive by UpdatePlaybackControls.
        /// </summary>
        public VVM.VideoFormatType GetPrevVideoFormat()
        {
            if (m_lastFrameIsH264 == true)
            {
                return VVM.VideoFormatType.H264;
            }
            else if (m_lastFrameIsMpeg4 == true)
            {
                return VVM.VideoFormatType.MPEG4;
            }

            return VVM.VideoFormatType.None;
        }

        /// <summary>
        /// MPEG4, H264 and None each set the flags; any other format leaves the previous flags in
        /// place before the controls are refreshed.
        /// </summary>
        private void UpdatePlaybackControls(VVM.StreamData streamData)
        {
            if (streamData.VideoFormat == VVM.VideoFormatType.MPEG4)
            {
                m_lastFrameIsMpeg4 = true;
                m_lastFrameIsH264 = false;
            }
            else if (streamData.VideoFormat == VVM.VideoFormatType.H264)
            {
                m_lastFrameIsH264 = true;
                m_lastFrameIsMpeg4 = false;
            }
            else if (streamData.VideoFormat == VVM.VideoFormatType.None)
            {
                m_lastFrameIsMpeg4 = false;
                m_lastFrameIsH264 = false;
            }

            ViewerUIUtilities.UpdatePlaybackControls();
        }

        /// <summary>
        /// Playback is stopped before live starts; only the selected window moves the main window's
        /// playhead to live.
        /// </summary>
        private void SetVideoWindowToLiveMode()
        {
            StopPlaybackVideo();
            StartLiveVideo();

            if (m_isSelected == true)
            {
                MainWindow currMainWindow = ViewerUIUtilities.GetMainWindow(GetMainWindowIdx());
                if (currMainWindow != null)
                {
                    currMainWindow.TimelineUI.SetPlayheadToLive();
                }
            }
        }

        /// <summary>
        /// Only the fast rates 2, 5 and 10 can catch up with live; for them, a stream time at or
        /// past live time means returning to live. Normal rate always gives false.
        /// </summary>
        private bool NeedsToReturnToLive(DateTime currStreamTime, DateTime liveTime)
        {
            bool isLive = false;

            if (m_playbackRate == VVM.PlaybackRate.PlaybackRate_2 || m_playbackRate == VVM.PlaybackRate.PlaybackRate_5 || m_playbackRate == VVM.PlaybackRate.PlaybackRate_10)
            {
                if (liveTime <= currStreamTime)
                {
                    isLive = true;
                }
            }

            return isLive;
        }
        
        /// <summary>
        /// Causes the event indicator to flash enough times to register 
        /// an event without causing visual strain to the user
        /// </summary>
        private void ReFlashIndicator()
        {
            // Posted ticks can arrive after disposal; in that case they do nothing and leave the
            // timer stopped.
            if (m_isDisposed)
            {
                return;
            }

            // The timer is stopped while the tick is handled and restarted at the end, so ticks do
            // not overlap.
            if (m_timerEventIndicator != null)
            {
                m_timerEventIndicator.Stop();
            }

            // Draw the indicator duration
            if (m_eventIndicatorDuration > 0)
            {
                // Each tick spends 0.5 and toggles the indicator: a duration of 3 gives six
                // toggles, or three flashes. In playback with flashing off, the indicator stays
                // hidden while the count still runs down.
                m_eventIndicatorDuration -= .5;
                // check if indicator can be displayed
                if (!m_isLive && !m_flashEventIndicatorOnPlayback)
                {
                    ShowEventIndicator(false);
                }
                else
                {
                    // Toggle the indicator 
                    if (!m_isEventIndicatorVisible)
                    {
                        m_visEventIndicator.Opacity = 1;
                        m_isEventIndicatorVisible = true;
                    }
                    else
                    {
                        m_visEventIndicator.Opacity = 0;
                        m_isEventIndicatorVisible = false;
                    }

					// The full-screen window is told the priority on every flashing tick.
					if(m_wndFullScreen != null)
					{
						m_wndFullScreen.FlashEventPriority(m_curFlashEventPriority);
					}
                }
            }
            else if (m_eventStaticIndicatorDuration > 0)
            {
                // flag static indicator display
                m_eventIndicatorDuration = -1;
                // Flashing is over: the duration is set to -1 and the priority cleared, so the
                // final branch can end ticking once the static count runs out.
                m_curFlashEventPriority = EVT.EventPriority.Invalid;

                // check if indicator can be displayed
                if (m_isLive == false && m_flashEventIndicatorOnPlayback == false)
                {
                    ShowEventIndicator(false);
                }
                else
                {
                    ShowEventIndicator(true);
                }

                // The callout is shown only on ticks where the remaining static count is still at
                // least FlashStaticDuration.
                if (m_eventStaticIndicatorDuration >= FlashStaticDuration)
                {
                    if (this.MenuItemCalloutModeInVideoWindow.IsChecked == true)
                    {
                        // Show notification annotation in video window
                        int mainWindowIndex = GetMainWindowIdx();
                        // An index of -1 means there is no owning main window, so no callout is
                        // shown.
                        if (mainWindowIndex != -1)
                        {
                            MainWindow currWnd = ViewerUIUtilities.GetMainWindow(mainWindowIndex);
                            LayoutUIMngr lytUIMngr = currWnd.LytUIMngr;
                            lytUIMngr.DisplayCallout(this, false);
                        }
                    }
                }

                // The static count drops by one per tick; when it reaches 0 and the duration is
                // -1, the next tick ends the cycle.
                m_eventStaticIndicatorDuration--;
                
                // reset static indicator duration
                if (m_timerEventIndicator != null)
                {
                    m_timerEventIndicator.RemoveElapsedEventHandler(OnEventIndicatorTimeout);
                    m_timerEventIndicator.Dispose();
                    m_timerEventIndicator = null;
                }
                // The old timer is unsubscribed and disposed before a new one is built with 1000,
                // so only one handler stays attached. It is started at the end of this tick.
                m_timerEventIndicator = new ViewerComm.CMN.ViewerTimer(1000);
                m_timerEventIndicator.SetElapsedEventHandler(OnEventIndicatorTimeout);
            }
            else if (m_eventIndicatorDuration == -1)
            {
                // Done. No event, no flash.
                m_curFlashEventPriority = EVT.EventPriority.Invalid;

                // The return skips the restart below, so the indicator stays hidden and ticking
                // stops.
                ShowEventIndicator(false);

                return;
            }

            // Restart timer
            if (m_timerEventIndicator != null)
            {
                // Reached by the flashing and static branches, and also when the flash duration is
                // neither positive nor -1.
                m_timerEventIndicator.Start();
            }
        }

        /// <summary>
        /// Shows or hides the event indicator
        /// </summary>
        /// <param name="show">true to show the indicator; otherwise false</param>
        private void ShowEventIndicator(bool show)
        {
            // The full-screen window mirrors the same visibility and current priority.
            m_isEventIndicatorVisible = show;

            if (m_isEventIndicatorVisible)
            {
                m_visEventIndicator.Opacity = 1;
            }
            else
            {
                m_visEventIndicator.Opacity = 0;
            }

            if (m_wndFullScreen != null)
            {
                m_wndFullScreen.UpdateEventPriority(m_curFlashEventPriority, m_isEventIndicatorVisible);
            }
        }

        /// <summary>
        /// Helper function to recalculate the difference between
        /// the viewing window's aspect ratio and the image's aspect ratio
        /// due to another changes
        /// </summary>
        /// <param name="imageInvAspectRatio">the inverse aspect ratio of the new image</param>
        private void SetRelativeBarDimension(double imageInvAspectRatio)
        {
            // Case where vwInvAspectRatio is greater than image inv, empty bar attaches to y dimension
            if (m_vwInvAspectRatio > imageInvAspectRatio)
            {
                // The window is relatively taller, so bars go top and bottom. A window ratio of
                // 0.75 with an image ratio of 0.5625 gives 0.5625/0.75 = 0.75 of the height for
                // the image.
                m_vwRelativeImageDimension = imageInvAspectRatio / m_vwInvAspectRatio;
            }
            // Case where image inv is greater than vwInv, empty bar attaches to x dimension
            else if (m_vwInvAspectRatio < imageInvAspectRatio)
            {
                // The image is relatively taller, so bars go left and right. A window ratio of
                // 0.5625 with an image ratio of 0.75 gives 0.75 of the width.
                m_vwRelativeImageDimension = m_vwInvAspectRatio / imageInvAspectRatio;
            }
            else
            {
                m_vwRelativeImageDimension = 1;
            }
            // Each bar takes half of the remaining space: (1-0.75)/2 = 0.125 per side.
            m_vwRelativeBlackBarDimension = (1 - m_vwRelativeImageDimension) / 2;

            //remove any double precision issues
            m_vwRelativeImageDimension = Math.Round(m_vwRelativeImageDimension, 5);
            m_vwRelativeBlackBarDimension = Math.Round(m_vwRelativeBlackBarDimension, 5);
        }

        /// <summary>
        /// Recalculate image source and relative crop image relative dimensions
        /// if necessary
        /// </summary>
        private void SetRelativeProperties(double imageHeight, double imageWidth)
        {
            // check for double precision issues
            if (!Double.IsNaN(imageHeight) && !Double.IsNaN(imageWidth))
            {
                // Rounding to 5 places keeps tiny aspect differences from triggering a
                // recomputation. Zoom-box changes alone do not recompute here unless the ratio
                // changes.
                double imageInvAspectRatio = Math.Round((imageHeight / imageWidth), 5);
                if (imageInvAspectRatio != m_lastImageInvAspectRatio)
                {
                    SetRelativeBarDimension(imageInvAspectRatio);

                    double left = m_zoomboxProperties.Left;
                    double top = m_zoomboxProperties.Top;
                    double width = m_zoomboxProperties.Width;
                    double height = m_zoomboxProperties.Height;

                    double topBar = 0;
                    double leftBar = 0;
                    double rightBar = 0;
                    double bottomBar = 0;

                    //bar extends vertically
                    if (m_vwInvAspectRatio > imageInvAspectRatio)
                    {
                        // The window-relative zoom box is mapped into image coordinates. With bars
                        // of 0.125 and an image fraction of 0.75, a top of 0.2 and height of 0.3
                        // become a top of 0.1 and height of 0.4.
                        top = (top - m_vwRelativeBlackBarDimension) / m_vwRelativeImageDimension;
                        height = height / m_vwRelativeImageDimension;
                        // The overflow past the bottom is measured before top clipping, and after
                        // clipping it is divided by the final height.
                        if (top + height > 1)
                        {
                            bottomBar = top + height - 1;
                            height = 1 - top;
                        }
                        if (top < 0)
                        {
                            // Example: a top of 0.05 maps to -0.1 with height 0.4. The height is
                            // clipped to 0.3, and the top bar becomes 0.1/0.3 ≈ 0.33333 of the
                            // crop, with top set to 0.
                            height = height + top;
                            topBar = Math.Abs(top / height);
                            top = 0;
                        }
                        bottomBar = bottomBar / height;
                    }
                    //bar extends horizontally
                    else if (m_vwInvAspectRatio < imageInvAspectRatio)
                    {
                        // The same mapping and clipping as the vertical case, applied to left and
                        // width; any overflow becomes the left and right bar fractions of the
                        // final width.
                        left = (left - m_vwRelativeBlackBarDimension) / m_vwRelativeImageDimension;
                        width = width / m_vwRelativeImageDimension;
                        if (left + width > 1)
                        {
                            rightBar = left + width - 1;
                            width = 1 - left;
                        }
                        if (left < 0)
                        {
                            width = width + left;
                            leftBar = Math.Abs(left / width);
                            left = 0;
                        }
                        rightBar = rightBar / width;
                    }

                    // When the ratios are equal, the zoom box is copied unchanged and all bars
                    // stay 0.
                    m_imageToScale.Left = left;
                    m_imageToScale.Top = top;
                    m_imageToScale.Width = width;
                    m_imageToScale.Height = height;

                    m_relativeBBDimension.Left = Math.Round(leftBar, 5);
                    m_relativeBBDimension.Top = Math.Round(topBar, 5);
                    m_relativeBBDimension.Right = Math.Round(rightBar, 5);
                    m_relativeBBDimension.Bottom = Math.Round(bottomBar, 5);

                    m_lastImageInvAspectRatio = imageInvAspectRatio;
                }

                //reset writeable bitmap if the image size is changed
                if (imageWidth != m_prevImageWidth || imageHeight != m_prevImageHeight)
                {
                    // A size change flags the writeable bitmap for a rebuild, which also
                    // reallocates the copy buffer in WriteImageToBitmap.
                    m_shouldReinstantiateBitmap = true;
                }

                // The sizes are stored truncated to int, so a fractional size will compare unequal
                // again on the next call.
                m_prevImageWidth = (int)imageWidth;
                m_prevImageHeight = (int)imageHeight;
            }
        }
    }
}
