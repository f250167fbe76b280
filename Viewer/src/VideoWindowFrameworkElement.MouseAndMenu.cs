/*
 * Handles mouse input and the right-click context menu of a video window element in a layout. A
 * left click updates selection, front order and audio, and records the start points used by
 * drag-to-move and area-zoom control. The wheel is forwarded to the zoom slider of the single
 * selected window that holds camera control. Each time the context menu opens, its handlers
 * rebuild its state from camera status, permissions, control ownership and grid type; the Loaded
 * and Closing handlers keep m_isContextMenuLoaded and the cached preset availability in step with
 * each opening. The format handlers switch the stream format through the video manager and disable
 * the other format items for a while with timers, and UpdateVideoFormatSubMenu reads whether those
 * timers are running.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using CSM;
using CMN = ViewerComm.CMN;


namespace Viewer
{
    public sealed partial class VideoWindowFrameworkElement : FrameworkElement, IDisposable, IPluginController, VVM.IAVSynchronizable
    {
        #region Event handlers

        #region OnMouseLeftButtonDown
        /// <summary>
        /// Runs for elements that are video windows and for ones that are not. PTZ start points can
        /// be taken for both, but the selection, cursor and front-order work below only happens
        /// when m_isVideoWindow is set.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Digital PTZ
            m_isMouseDown = true;
            // The press position relative to this element is kept in m_prevVWPoint. The same press
            // is stored again, relative to the parent grid, further down in m_prevGridPoint.
            m_prevVWPoint = e.GetPosition(this);
            // Hit testing at the press point decides whether the press landed on this element's
            // visuals. A null result skips the PTZ setup below.
            HitTestResult hitResult = VisualTreeHelper.HitTest(this, m_prevVWPoint);
            m_isKeyUp = false;
            LayoutUIMngr lytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;

            if (hitResult != null)
            {
                // PTZ start points are recorded only for a video window that is already selected,
                // or for any element that is not a video window. The first click on an unselected
                // video window therefore only selects it.
                if ((m_isVideoWindow && m_isSelected) || !m_isVideoWindow)
                {
                    // Drag-to-move and area zoom both start from the same press point, which is
                    // kept in two separate fields.
                    m_startDragToMovePoint = e.GetPosition(this);
                    m_startAreaZoomPoint = e.GetPosition(this);

                    // CheckVideoWindowSettings decides from the hit result whether PTZ control
                    // state is prepared. Only then is m_isPTControlCenter set and the per-mode
                    // state reset.
                    if (CheckVideoWindowSettings(hitResult))
                    {
                        m_isPTControlCenter = true;

                        // The per-mode reset only happens while the cross cursor is shown on this
                        // element and a layout manager exists.
                        if (lytUIMngr != null && this.Cursor == Cursors.Cross)
                        {
                            VVM.VideoFormatType videoFormatType = m_videoMngr.GetCameraVideoFormatType(m_ssgId, m_camId, m_mainWindowId);
                            // Drag-to-move needs a known video format; with VideoFormatType.None
                            // the arrow and speed state are left as they were. Resetting them to
                            // None and Stop means the first movement of the new drag is compared
                            // against no direction and a stopped speed.
                            if (lytUIMngr.ControlMode == LayoutUIMngr.PTZControlMode.DragtoMove && videoFormatType != VVM.VideoFormatType.None)
                            {
                                m_prevArrowDirection = ArrowDirection.None;
                                m_previousPTSpeedDragToMove = PTSpeedType.Stop;
                            }
                            else if (lytUIMngr.ControlMode == LayoutUIMngr.PTZControlMode.AreaZoom)
                            {
                                // The area-zoom rectangle is collapsed to a zero rectangle at the
                                // origin and m_isAreaZoomIn is cleared, so a new rubber band
                                // starts empty from this press.
                                m_rectAreaZoom.X = 0;
                                m_rectAreaZoom.Y = 0;
                                m_rectAreaZoom.Width = 0;
                                m_rectAreaZoom.Height = 0;
                                m_isAreaZoomIn = false;
                            }
                        }
                    }
                }
            }

            if (m_isVideoWindow) // Video Window
            {
                // A second quick click arrives with ClickCount 2. The double-click handler runs,
                // and the selection logic below still runs for the same event.
                if (e.ClickCount == 2)
                {
                    UpdateVwMouseLeftButtonDownDoubleClick();
                }

                UpdateCursorIcon();
                // The press position relative to the parent Grid is kept in m_prevGridPoint,
                // separate from the element-relative m_prevVWPoint.
                Point vwPoint = e.GetPosition((Grid)this.Parent);
                m_prevGridPoint = vwPoint;
                // Any click on a video window pauses the running layout sequence and clears the
                // context-menu-open flag.
                lytUIMngr.PauseCurrentLytSeq();
                m_isContextMenuOpened = false;

                // A press on the menu icon is marked handled so it does not bubble further. It
                // takes precedence over the Ctrl and plain-click selection paths.
                if (hitResult.VisualHit == m_visMenuIcon)
                {
                    e.Handled = true;
                    UpdateVwMouseLeftButtonDownIcon();
                }
                else if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    // Ctrl+click goes to the multi-select handler. Once more than one window is
                    // selected, the camera control panel in the parent grid is hidden.
                    UpdateVwMouseLeftButtonDownCtrl();
                    if (lytUIMngr.GetSelVWCount() > 1)
                    {
                        Grid parentGrid = this.Parent as Grid;
                        LayoutUtilities.HideCameraControl(parentGrid);
                    }
                }
                else
                {
                    // On a plain click, the scroll viewer of the current layout is used for
                    // deselection and front ordering.
                    LayoutScrollViewer pNewSrcView = lytUIMngr.SrcCurView;
                    if (this.IsSelected == false)
                    {
                        // not selected
                        Collection<VideoWindowFrameworkElement> videoWindows = new Collection<VideoWindowFrameworkElement>();
                        // videoWindows starts empty and is only filled when the parent is a Grid,
                        // so without a Grid parent an empty collection is passed to
                        // StopAudioOfNotSelectedVideoWindows below.
                        Grid parentGrid = this.Parent as Grid;
                        if (parentGrid != null)
                        {
                            // The previously selected windows are captured before DeselectAllVW
                            // clears the selection, so they can be handed to
                            // StopAudioOfNotSelectedVideoWindows after this window is selected.
                            videoWindows = lytUIMngr.GetSelectedVideoWindows();
                            if (MenuItemCalloutModeInVideoWindow.IsChecked == true)
                            {
                                lytUIMngr.BringCalloutToFront(this, true);
                            }
                            lytUIMngr.DeselectAllVW(pNewSrcView);
                            pNewSrcView.BringVWToFront(this);
                        }

                        // Selection happens after the others are deselected, leaving this window
                        // as the only selection.
                        this.SelectVideoWindow();
                        lytUIMngr.StopAudioOfNotSelectedVideoWindows(videoWindows);
                    }
                    else
                    {
                        // selected
                        if (MenuItemCalloutModeInVideoWindow.IsChecked == true)
                        {
                            lytUIMngr.BringCalloutToFront(this, true);
                        }
                        // An already selected window keeps the current selection. It is brought to
                        // front and moved to the front of the selection order kept by the layout
                        // manager.
                        pNewSrcView.BringVWToFront(this);
                        lytUIMngr.InsertSelectedVWInFront(this.VideoWindowId);
                    }
                }
            }

            // Audio.HasInstance guards the call, so the panel's UI is refreshed only when an
            // instance exists.
            if (Audio.HasInstance())
            {
                Audio.GetInstance().UpdateAudioUI();
            }
        }
        #endregion

        #region OnMouseRightButtonDown
        /// <summary>
        /// A right press cancels PTZ control. The context menu itself is prepared by
        /// OnContextMenuOpening.
        /// </summary>
        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // check if it is in digital PTZ
            CancelPTZControl();
        }
        #endregion

        #region OnMouseWheelScroll
        /// <summary>
        /// The wheel drives the zoom slider only when exactly one window is selected, it is this
        /// video window, and this client has control of its camera. Otherwise the event is left for
        /// other handlers.
        /// </summary>
        private void OnMouseWheelScroll(object sender, MouseWheelEventArgs e)
        {
            //If the selected video window has control, it should be zoomed.
            if (m_isVideoWindow == true &&
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1 &&
                m_isSelected == true &&
                m_videoMngr.HasCameraControl(m_ssgId, m_camId) == true)
            {
                ZoomSlider zoomSlider = null;
                // GetVideoWindowZoomSlider fills the slider through the ref parameter.
                GetVideoWindowZoomSlider(ref zoomSlider);

                // A hidden slider does not take the wheel. Marking the event handled keeps it from
                // bubbling to parent elements.
                if (zoomSlider.Visibility == Visibility.Visible)
                {
                    zoomSlider.OnMouseWheel(zoomSlider, e);
                    e.Handled = true;
                }
            }
        }
        #endregion

        #endregion

        #region ContextMenu Event Handlers

        #region OnAudioPanelClicked
        /// <summary>
        /// Audio panel clicked event handler
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void OnAudioPanelClicked(object sender, RoutedEventArgs e)
        {
            // Toggles the shared audio panel: it is closed when visible, and otherwise shown and
            // owned by the current main window.
            Audio audioPanel = Audio.GetInstance();
            MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();

            if (audioPanel.IsVisible == true)
            {
                audioPanel.Close();
            }
            else
            {
                // Owner and Icon are set before Show, so the panel opens as an owned window
                // carrying the main window's icon. Activate then focuses it, and UpdateAudioUI
                // refreshes its contents.
                audioPanel.Owner = mainWindow;
                audioPanel.Icon = mainWindow.Icon;
                audioPanel.Show();
                audioPanel.Activate();
                audioPanel.UpdateAudioUI();
            }
        }
        #endregion


        #region OnPresetItemClicked
        /// <summary>
        /// Preset item clicked event handler
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void OnPresetItemClicked(object sender, RoutedEventArgs e)
        {
            // The clicked preset item carries its preset key in Tag and its displayed name in
            // Header; both are read with ToString.
            MenuItem menuItem = sender as MenuItem;

            if (menuItem != null)
            {
                // When the camera reports no support for VideoFormatType.None, PT and zoom speeds
                // are set to fast with two command strings before the preset command is sent.
                if (CSM_CameraSettingsMngr.GetInstance().HasVideoFormatSupport(m_ssgId, m_camId, VVM.VideoFormatType.None) == false)
                {
                    CSM_CameraSettingsMngr.GetInstance().SetCommandString(
                        m_ssgId,
                        m_camId,
                        VCM.VCM_RecordingMode.Live,
                        string.Empty,
                        "AdjustPTSpeedFast",
                        true);
                    CSM_CameraSettingsMngr.GetInstance().SetCommandString(
                        m_ssgId,
                        m_camId,
                        VCM.VCM_RecordingMode.Live,
                        string.Empty,
                        "AdjustZoomSpeedFast",
                        true);
                }

                // Skip to convert the substituted to the original using a dictionary list.
                if (CSM_CameraSettingsMngr.GetInstance().IsEnglishCultureInfo() == true)
                {
                    // With an English culture, the displayed header is passed directly as the
                    // preset name.
                    CameraSettingsTabs.SetCameraSettingsValue(
                        m_ssgId,
                        m_camId,
                        VCM.VCM_RecordingMode.Live,
                        string.Empty,
                        "SetPreset",
                        menuItem.Tag.ToString(),
                        menuItem.Header.ToString());
                }
                else 
                {
                    // For other cultures, GetDefaultPresetName looks up the default name for this
                    // Tag in m_presetList. A null or empty result sends no preset command at all.
                    string origPresetName = CSM_CameraSettingsMngr.GetInstance().GetDefaultPresetName(this.m_presetList, menuItem.Tag.ToString());
                    if (!String.IsNullOrEmpty(origPresetName))
                    {
                        CameraSettingsTabs.SetCameraSettingsValue(
                            m_ssgId,
                            m_camId,
                            VCM.VCM_RecordingMode.Live,
                            string.Empty,
                            "SetPreset",
                            menuItem.Tag.ToString(),
                            origPresetName);
                    }
                }
            }
        }

        #endregion

        #region OnGetCamControlClicked
        /// <summary>
        /// Get Camera Control clicked event handler
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void OnGetCamControlClicked(object sender, RoutedEventArgs e)
        {
            // When the model check returns true for this camera, the click does nothing.
            if (!m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId))
            {
                // The getting-control notice is shown before the request is sent to the video
                // manager.
                DisplayGettingCamCtrl();
                m_videoMngr.GetCameraControl(m_ssgId, m_camId);
                CameraControl camControl = CameraControl.GetInstance();

                // The camera control window is a shared instance; if it is already visible nothing
                // more is done. Otherwise it is owned by the main window, shown, has its zoom
                // slider updated and is filled for m_camId and m_ssgId before activation.
                if (camControl.IsVisible == false)
                {
                    camControl.Owner = ViewerUIUtilities.GetCurMainWindow();
                    camControl.Icon = ViewerUIUtilities.GetCurMainWindow().Icon;
                    camControl.Show();
                    camControl.UpdateZoomSlider(true);

                    CameraControl.UpdateCamControlUI(m_camId, m_ssgId);
                    camControl.Activate();
                }
            }
        }

        #endregion

        #region OnReleaseCamControlClicked
        /// <summary>
        /// Release Camera Control clicked event handler
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void OnReleaseCamControlClicked(object sender, RoutedEventArgs e)
        {
            // The UI is refreshed and the fade flags reset only when the video manager confirms
            // the release. A failed release leaves everything unchanged.
            if (m_videoMngr.ReleaseCameraControl(m_ssgId, m_camId) == true)
            {
                ShowHideCameraControl();
                this.ResetFadeFlags();
            }
        }

        #endregion

        #region OnCloseVideoWindowClicked
        /// <summary>
        /// Close Video Window clicked event handler
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void OnCloseVideoWindowClicked(object sender, RoutedEventArgs e)
        {
            // The layout is flagged MODIFIED only when the deletion call reports success.
            if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.DeleteSelVWInCurrentLayout())
            {
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SetCurrentLytStatus(true, CMN.LayoutStatus.MODIFIED);
            }
        }

        #endregion

        #region OnContextMenuClosing
        private void OnContextMenuClosing(object sender, RoutedEventArgs e)
        {
            // Both flags are cleared on close. With m_isContextMenuLoaded false, the next
            // OnContextMenuOpening skips its preset refresh until the Loaded handler sets the flag
            // again.
            m_isContextMenuOpened = false;
            m_isContextMenuLoaded = false;
        }
        #endregion

        #region OnContextMenuOpening
        /// <summary>
        /// Show context menu event handler
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void OnContextMenuOpening(object sender, RoutedEventArgs e)
        {
            // Elements that are not video windows get no menu work: the event is marked handled
            // and the method returns. A null e skips this check and runs the full handler.
            if (m_isVideoWindow == false && e != null)
            {
                e.Handled = true;
                return;
            }

            // Rubber bands and callout rubber bands on all windows are removed before the menu
            // opens.
            ViewerUIUtilities.DeleteRubberbandForAllVWs();
            m_isContextMenuOpened = true;

            LayoutUIMngr lytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            lytUIMngr.DeleteCalloutRubberbandForAllVWs();

            LayoutScrollViewer pNewSrcView = lytUIMngr.SrcCurView;

            // Right-clicking an unselected window makes it the only selection, as a plain left
            // click does. The previous selection is captured first so its audio can be stopped
            // afterwards.
            if (this.IsSelected == false)
            {
                // Deselect currently selected video windows.
                Collection<VideoWindowFrameworkElement> videoWindows = lytUIMngr.GetSelectedVideoWindows();
                lytUIMngr.DeselectAllVW(pNewSrcView);

                SelectVideoWindow();
                lytUIMngr.StopAudioOfNotSelectedVideoWindows(videoWindows);
            }
            else
            {
                // For an already selected window, every other selected window is deselected and
                // has its audio stopped, so the menu acts on this window alone.
                Collection<VideoWindowFrameworkElement> selectedVideoWindows = lytUIMngr.GetSelectedVideoWindows();
                selectedVideoWindows.Remove(this);
                lytUIMngr.DeselectVideoWindows(pNewSrcView, selectedVideoWindows);
                lytUIMngr.StopAudioOfNotSelectedVideoWindows(selectedVideoWindows);
                // The camera control UI is refreshed only for live windows.
                if (m_isLive == true)
                {
                    ShowHideCameraControl();
                }
            }

            if (Audio.HasInstance())
            {
                Audio.GetInstance().UpdateAudioUI();
            }
            // The first two menu items form a pair: item 0 is shown when this client holds camera
            // control and item 1 otherwise, so exactly one of them is visible.
            if (m_videoMngr.HasCameraControl(m_ssgId, m_camId))
            {
                ((MenuItem)((ContextMenu)controlContextMenuVW).Items[0]).Visibility = Visibility.Visible;
                ((MenuItem)((ContextMenu)controlContextMenuVW).Items[1]).Visibility = Visibility.Collapsed;
            }
            else
            {
                ((MenuItem)((ContextMenu)controlContextMenuVW).Items[0]).Visibility = Visibility.Collapsed;
                ((MenuItem)((ContextMenu)controlContextMenuVW).Items[1]).Visibility = Visibility.Visible;
            }

            CMN.GridType gridType = lytUIMngr.GetCurrentLayout().Grid.Type;

            // Callout mode can be chosen only on Grid1Fixed and Grid1Flex grids.
            if (gridType == CMN.GridType.Grid1Fixed || gridType == CMN.GridType.Grid1Flex)
            {
                MenuItemCalloutModeInVideoWindow.IsEnabled = true;
            }
            else
            {
                MenuItemCalloutModeInVideoWindow.IsEnabled = false;
            }

            pNewSrcView.BringVWToFront(this);

            // Opening the menu pauses the layout sequence, as a left click on a video window does.
            lytUIMngr.PauseCurrentLytSeq();

            //add plugins to context menu
            AddPluginsToContextMenu();

            // Plugin entries are added first, then settings tied to expired tokens are reset to
            // defaults. With no expired tokens nothing is reset.
            Collection<int> expiredTokenIds = GetExpiredTokens();

            if (expiredTokenIds.Count > 0)
            {       
                ResetPluginSettingsToDefault(expiredTokenIds);             
            }

            // Properties is enabled on every opening. The get-control button state is then derived
            // from the camera status.
            controlMenuItemProperties.IsEnabled = true;
            // CheckCamBasedOnStatusType gives the status verdict, and NoPermission is forced to
            // false whatever it returns.
            VCM.VCM_CameraStatusType camStatus = m_configMngr.GetCameraStatus(m_ssgId, m_camId);
            bool bStatusType = m_configMngr.CheckCamBasedOnStatusType(camStatus);
            if (camStatus == VCM.VCM_CameraStatusType.NoPermission)
                bStatusType = false;

            MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();
            // The main window's get-control button needs all four conditions: a usable status, the
            // model check returning false, control permission on the camera, and live video
            // already started.
            mainWindow.controlButtonGetCameraControl.IsEnabled = bStatusType &&
                (m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId) == false) &&
                m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.Control) &&
                this.IsLiveVideoStarted;

            // m_isContextMenuLoaded is set by OnVideoWindowContextMenuLoaded and cleared on
            // closing. Only when it is already set does this reuse the cached
            // m_isContextMenuPresetAvailable; otherwise the Loaded handler toggles the preset
            // items itself.
            if (m_isContextMenuLoaded == true)
            {
                TogglePresetItemOnCameraStatus(m_isContextMenuPresetAvailable);
            }
        }
        #endregion

        #region OnVideoDisplaySizeSubMenuOpened
        /// <summary>
        /// Show context sub menu event handler
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void OnVideoDisplaySizeSubMenuOpened(object sender, RoutedEventArgs e)
        {
            // Enables the six display-size items from the grid type and, for other grids, by
            // comparing the grid's window size with three reference image sizes. A null layout
            // leaves the items as they were.
            LYT.LYT_Layout layout = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLayout();
            if (layout != null)
            {
                int videoWindowWidth;
                int videoWindowHeight;
                int sourceImagePauseStopWidth;
                int sourceImagePauseStopHeight;
                int sourceImagePlayWidth;
                int sourceImagePlayHeight;
                int aspectRatio4x3ImageWidth;
                int aspectRatio4x3ImageHeight;

                // Grids other than Grid1Flex and Grid1Fixed compare against reference sizes. These
                // default to 4:3 values (160x120 and 640x480 among them) and are replaced by 16:9
                // ones (160x90 and 640x360) when the grid uses AR16V9. Grid types outside Grid2-4
                // and the PIP types end up with all six items disabled.
                if (layout.Grid.Type != CMN.GridType.Grid1Flex && layout.Grid.Type != CMN.GridType.Grid1Fixed)
                {
                    videoWindowWidth = layout.Grid.Size.Width;
                    videoWindowHeight = layout.Grid.Size.Height;

                    sourceImagePauseStopWidth = 160;
                    sourceImagePauseStopHeight = 120;
                    sourceImagePlayWidth = 320;
                    sourceImagePlayHeight = ImageHeight240;
                    aspectRatio4x3ImageWidth = 640;
                    aspectRatio4x3ImageHeight = 480;
                    if(layout.Grid.AspectRatio == CMN.AspectRatioType.AR16V9)
                    {
                        sourceImagePauseStopWidth = 160;
                        sourceImagePauseStopHeight = 90;
                        sourceImagePlayWidth = ImageWidth320;
                        sourceImagePlayHeight = ImageHeight180;
                        aspectRatio4x3ImageWidth = 640;
                        aspectRatio4x3ImageHeight = 360;
                    }

                    // Grid2, Grid3 and Grid4 use items 0 to 2 and disable items 3 to 5. Item 0
                    // needs an exact match with the small size, while items 1 and 2 only need the
                    // window to fit inside the reference size. Example: a 640x360 window on a 16:9
                    // grid fails item 0 (it is not 160x90) and passes item 2 (640>=640 and
                    // 360>=360).
                    if (layout.Grid.Type == CMN.GridType.Grid2 || layout.Grid.Type == CMN.GridType.Grid3 || layout.Grid.Type == CMN.GridType.Grid4)
                    {
                        if (sourceImagePauseStopWidth == videoWindowWidth && sourceImagePauseStopHeight == videoWindowHeight && layout.Grid.Type != CMN.GridType.Free)
                        {
                            ((MenuItem)(controlMenuItemVideoDisplaySize.Items[0])).IsEnabled = true;
                        }
                        else
                        {
                            ((MenuItem)(controlMenuItemVideoDisplaySize.Items[0])).IsEnabled = false;
                        }

                        if (sourceImagePlayWidth >= videoWindowWidth && sourceImagePlayHeight >= videoWindowHeight && layout.Grid.Type != CMN.GridType.Free)
                        {
                            ((MenuItem)(controlMenuItemVideoDisplaySize.Items[1])).IsEnabled = true;
                        }
                        else
                        {
                            ((MenuItem)(controlMenuItemVideoDisplaySize.Items[1])).IsEnabled = false;
                        }

                        if (aspectRatio4x3ImageWidth >= videoWindowWidth && aspectRatio4x3ImageHeight >= videoWindowHeight && layout.Grid.Type != CMN.GridType.Free)
                        {
                            ((MenuItem)(controlMenuItemVideoDisplaySize.Items[2])).IsEnabled = true;
                        }
                        else
                        {
                            ((MenuItem)(controlMenuItemVideoDisplaySize.Items[2])).IsEnabled = false;
                        }

                        ((MenuItem)(controlMenuItemVideoDisplaySize.Items[3])).IsEnabled = false;
                        ((MenuItem)(controlMenuItemVideoDisplaySize.Items[4])).IsEnabled = false;
                        ((MenuItem)(controlMenuItemVideoDisplaySize.Items[5])).IsEnabled = false;
                    }
                    else if (layout.Grid.Type == CMN.GridType.PIPFlex || layout.Grid.Type == CMN.GridType.PIP1 || layout.Grid.Type == CMN.GridType.PIP2)
                    {
                        ((MenuItem)(controlMenuItemVideoDisplaySize.Items[0])).IsEnabled = false;
                        ((MenuItem)(controlMenuItemVideoDisplaySize.Items[1])).IsEnabled = false;
                        ((MenuItem)(controlMenuItemVideoDisplaySize.Items[2])).IsEnabled = false;

                        // PIP grid types use the other half: items 0 to 2 are disabled, and items
                        // 3 to 5 are enabled when the window fits within the small, play and large
                        // sizes. Item 3 uses a fit test rather than the exact match used for item
                        // 0. Example: a 160x120 window on a 4:3 grid enables items 3 and 5.
                        if (sourceImagePauseStopWidth >= videoWindowWidth && sourceImagePauseStopHeight >= videoWindowHeight && layout.Grid.Type != CMN.GridType.Free)
                        {
                            ((MenuItem)(controlMenuItemVideoDisplaySize.Items[3])).IsEnabled = true;
                        }
                        else
                        {
                            ((MenuItem)(controlMenuItemVideoDisplaySize.Items[3])).IsEnabled = false;
                        }

                        if (sourceImagePlayWidth >= videoWindowWidth && sourceImagePlayHeight >= videoWindowHeight && layout.Grid.Type != CMN.GridType.Free)
                        {
                            ((MenuItem)(controlMenuItemVideoDisplaySize.Items[4])).IsEnabled = true;
                        }
                        else
                        {
                            ((MenuItem)(controlMenuItemVideoDisplaySize.Items[4])).IsEnabled = false;
                        }

                        if (aspectRatio4x3ImageWidth >= videoWindowWidth && aspectRatio4x3ImageHeight >= videoWindowHeight && layout.Grid.Type != CMN.GridType.Free)
                        {
                            ((MenuItem)(controlMenuItemVideoDisplaySize.Items[5])).IsEnabled = true;
                        }
                        else
                        {
                            ((MenuItem)(controlMenuItemVideoDisplaySize.Items[5])).IsEnabled = false;
                        }
                    }
                    else
                    {
                        ((MenuItem)(controlMenuItemVideoDisplaySize.Items[0])).IsEnabled = false;
                        ((MenuItem)(controlMenuItemVideoDisplaySize.Items[1])).IsEnabled = false;
                        ((MenuItem)(controlMenuItemVideoDisplaySize.Items[2])).IsEnabled = false;
                        ((MenuItem)(controlMenuItemVideoDisplaySize.Items[3])).IsEnabled = false;
                        ((MenuItem)(controlMenuItemVideoDisplaySize.Items[4])).IsEnabled = false;
                        ((MenuItem)(controlMenuItemVideoDisplaySize.Items[5])).IsEnabled = false;
                    }
                }

                // Grid1Flex and Grid1Fixed skip the size checks above and enable all six items.
                if (layout.Grid.Type == CMN.GridType.Grid1Flex || layout.Grid.Type == CMN.GridType.Grid1Fixed)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        ((MenuItem)(controlMenuItemVideoDisplaySize.Items[i])).IsEnabled = true;
                    }
                }

                // The raw native item needs an image source, a Grid1Flex or Grid1Fixed grid and an
                // uncropped image. Any other case disables it.
                if (m_imgSource != null && ((layout.Grid.Type == CMN.GridType.Grid1Flex || layout.Grid.Type == CMN.GridType.Grid1Fixed) && m_shouldCropImage == false))
                {
                    controlMenuItemRawNative.IsEnabled = true;
                }
                else
                {
                    controlMenuItemRawNative.IsEnabled = false;
                }
            }
        }

        #endregion

        #region OnVideoFormatSubMenuOpened
        /// <summary>
        /// Show context sub menu event handler
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void OnVideoFormatSubMenuOpened(object sender, RoutedEventArgs e)
        {
            // Maps the camera's current format to its submenu position so AddIconToMenuItem marks
            // that item. An enum value not listed in the switch leaves m_formatIndex at its
            // previous value.
            VVM.VideoFormatType videoFormatType = m_videoMngr.GetCameraVideoFormatType(m_ssgId, m_camId, ViewerUIUtilities.GetCurMainWindow().MainWindowId);

            switch (videoFormatType)
            {
                case VVM.VideoFormatType.MJPEG:
                    m_formatIndex = 0;
                    break;
                case VVM.VideoFormatType.MPEG4:
                    m_formatIndex = 1;
                    break;
                case VVM.VideoFormatType.H264:
                    m_formatIndex = 2;
                    break;
                case VVM.VideoFormatType.VF_H264_2:
                    m_formatIndex = 3;
                    break;
                case VVM.VideoFormatType.None:                  
                     m_formatIndex = 4;
                     break;               
            }

            this.AddIconToMenuItem(controlMenuItemVideoFormat, m_formatIndex);
        }
        #endregion

        /// <summary>
        /// Enables each format item the camera supports. This relies on the enum values running
        /// 0..n-1 in the same order as the submenu items; formats past the submenu's items are not read.
        /// </summary>
        private void UpdateVideoFormatSubMenu()
        {
            // count tracks how many formats in the checked range the camera supports. The whole
            // submenu is disabled when none is supported.
            int count = 0;
            int enumLength = Math.Min(Enum.GetValues(typeof(VVM.VideoFormatType)).Length, controlMenuItemVideoFormat.Items.Count);

            for (int i = 0; i < enumLength; i++)
            {
                VVM.VideoFormatType format = (VVM.VideoFormatType)Enum.ToObject(typeof(VVM.VideoFormatType), i);
                MenuItem item = (MenuItem)controlMenuItemVideoFormat.Items[i];

                if (CSM_CameraSettingsMngr.GetInstance().HasVideoFormatSupport(m_ssgId, m_camId, format) == false)
                {
                    item.IsEnabled = false;
                }
                else
                {
                    // A supported item stays enabled if it is the current format, or if none of
                    // m_changeVideoFormatTimer, m_changeH264FormatTimer and
                    // m_changeH264_2FormatTimer is running. While one of them runs after a switch,
                    // every supported item except the current one is disabled. For example, with
                    // m_changeVideoFormatTimer running and m_formatIndex 0, only item 0 stays
                    // enabled.
                    if (m_formatIndex == (int)format ||
                        ((m_changeVideoFormatTimer == null || m_changeVideoFormatTimer.Enabled == false) &&
                        (m_changeH264FormatTimer == null || m_changeH264FormatTimer.Enabled == false) &&
                        (m_changeH264_2FormatTimer == null || m_changeH264_2FormatTimer.Enabled == false)))
                    {
                        item.IsEnabled = true;
                    }
                    else
                    {
                        item.IsEnabled = false;
                    }
                    count++;
                }
            }

            if (count == 0)
            {
                controlMenuItemVideoFormat.IsEnabled = false;
            }
            else
            {
                controlMenuItemVideoFormat.IsEnabled = true;
            }
        }

        #region OnVideoReceiveSizeSubMenuOpened
        /// <summary>
        /// Show context sub menu event handler
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void OnVideoReceiveSizeSubMenuOpened(object sender, RoutedEventArgs e)
        {
            // Only marks the current receive-size item; this handler does not change
            // m_receiveSizeIndex.
            this.AddIconToMenuItem(controlMenuItemVideoReceiveSize, m_receiveSizeIndex);
        }
        #endregion

        #region OnVideoWindowContextMenuLoaded
        /// <summary>
        /// Sets m_isContextMenuLoaded, then builds the control and preset items, plugin entries,
        /// permission-based items and callout state. bisPresetActive stays true when this client
        /// has no camera control, so the preset toggle below receives true in that case even though
        /// the presets submenu itself is disabled.
        /// </summary>
        private void OnVideoWindowContextMenuLoaded(object sender, RoutedEventArgs e)
        {
            bool bisPresetActive = true;
            m_isContextMenuLoaded = true;

            // Same status verdict as in OnContextMenuOpening, with NoPermission forced to false.
            VCM.VCM_CameraStatusType camStatus = m_configMngr.GetCameraStatus(m_ssgId, m_camId);
            bool bStatusType = m_configMngr.CheckCamBasedOnStatusType(camStatus);
            if (camStatus == VCM.VCM_CameraStatusType.NoPermission)
                bStatusType = false;

            if (m_videoMngr.HasCameraControl(m_ssgId, m_camId))
            {
                ((MenuItem)(((ContextMenu)controlContextMenuVW).Items[0])).Visibility = Visibility.Visible;
                // The get-control item is disabled when the model check is true, control
                // permission is missing or the status is unusable. The same rule is applied in
                // both branches.
                controlMenuItemGetCameraControl.IsEnabled = ((m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId) == true) ||
                                                            !m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.Control) ||
                                                            !bStatusType) ?
                                                            false : true;

                ((MenuItem)(((ContextMenu)controlContextMenuVW).Items[1])).Visibility = Visibility.Collapsed;

                // Preset items are cleared and rebuilt on each load while this client holds
                // control.
                controlMenuItemPresetCameraAngles.Items.Clear();

                // To get Japanese text bolding and size wise proper
                // changed the font family to Meiryo, we are getting bolding and size issue with Yu Gothic UI for few languages
                // as Meiryo is supporting all the languages of Preset Name, so we are settled with Meiryo.
                
                m_jpFontFamily = new FontFamily("meiryo, Yu Gothic UI");

                // CreateMenuPresetItem reports whether presets are usable. The result is cached in
                // m_isContextMenuPresetAvailable for OnContextMenuOpening and also enables or
                // disables the presets submenu.
                bool isPresetActive = CreateMenuPresetItem();
                bisPresetActive = isPresetActive;
                m_isContextMenuPresetAvailable = isPresetActive;
                controlMenuItemPresetCameraAngles.IsEnabled = isPresetActive;
            }
            else
            {
                ((MenuItem)(((ContextMenu)controlContextMenuVW).Items[0])).Visibility = Visibility.Collapsed;
                ((MenuItem)(((ContextMenu)controlContextMenuVW).Items[1])).Visibility = Visibility.Visible;
                controlMenuItemGetCameraControl.IsEnabled = ((m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId) == true) ||
                                                            !m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.Control) ||
                                                            !bStatusType) ?
                                                            false : true;

                // Without camera control the presets submenu is disabled, and
                // m_isContextMenuPresetAvailable keeps its earlier value.
                controlMenuItemPresetCameraAngles.IsEnabled = false;
            }

            // The audio panel check mark follows whether the audio panel is open.
            controlMenuItemAudioPanel.IsChecked = !Audio.IsAudioClosed;

            //add plugins to context menu
            AddPluginsToContextMenu();

            // Permission-based toggling runs after plugins are added and before the preset toggle.
            ToggleMenuItemsOnPermission();
            TogglePresetItemOnCameraStatus(bisPresetActive);

            // Item 1 is also disabled for a window that is not live or whose live video has not
            // started, in addition to the visibility set above.
            if (m_isLive.Equals(false) || !this.IsLiveVideoStarted)
            {
                ((MenuItem)((ContextMenu)controlContextMenuVW).Items[1]).IsEnabled = false;
            }

            LayoutUIMngr lytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            CMN.GridType gridType = lytUIMngr.GetCurrentLayout().Grid.Type;

            if (gridType == CMN.GridType.Grid1Fixed || gridType == CMN.GridType.Grid1Flex)
            {
                MenuItemCalloutModeInVideoWindow.IsEnabled = true;
            }
            else
            {
                MenuItemCalloutModeInVideoWindow.IsEnabled = false;
            }
        }
        #endregion

        #region OnVideoFormatMjpegClicked
        /// <summary>
        /// Set MJPEG video format event handler
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void OnVideoFormatMjpegClicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                // GetMenuItemIndex returns the clicked item's position, and clicking the current
                // format returns early with no timers or switch. A result of -1 leaves the stored
                // index and layout info as they are, but the format switch below still runs.
                int index = LayoutUtilities.GetMenuItemIndex(menuItem);
                if (index == m_formatIndex)
                {
                    return;
                }

                if (index > -1)
                {
                    m_formatIndex = index;
                    this.UpdateCurLayoutInfo(VVM.VideoFormatType.MJPEG);
                }
            }

            // All four re-enable timers are stopped, disposed and cleared before new ones are
            // started, so an earlier timer no longer fires for its item.
            if (m_changeVideoFormatTimer != null)
            {
                m_changeVideoFormatTimer.Stop();
                m_changeVideoFormatTimer.Dispose();
                m_changeVideoFormatTimer = null;
            }

            if (m_changeDigitalPTZVideoFormatTimer != null)
            {
                m_changeDigitalPTZVideoFormatTimer.Stop();
                m_changeDigitalPTZVideoFormatTimer.Dispose();
                m_changeDigitalPTZVideoFormatTimer = null;
            }

            if (m_changeH264FormatTimer != null)
            {
                m_changeH264FormatTimer.Stop();
                m_changeH264FormatTimer.Dispose();
                m_changeH264FormatTimer = null;
            }

            if (m_changeH264_2FormatTimer != null)
            {
                m_changeH264_2FormatTimer.Stop();
                m_changeH264_2FormatTimer.Dispose();
                m_changeH264_2FormatTimer = null;
            }

            // To avoid loop back issue, we eill wait for 3 seconds interval and execute it

            if (this.controlMenuItemMPEG4.IsEnabled == true)
            {
                // Each other format item that is currently enabled is disabled and gets its own
                // timer with interval 3000, whose elapsed handler re-enables it. MPEG4 uses
                // m_changeVideoFormatTimer, which the MPEG4 handler uses for MJPEG in turn. Items
                // that are already disabled get no timer.
                this.controlMenuItemMPEG4.IsEnabled = false;
                m_changeVideoFormatTimer = new CMN.ViewerTimer(3000);
                m_changeVideoFormatTimer.SetElapsedEventHandler(OnEnableMPEG4TimerElapsed);
                m_changeVideoFormatTimer.Start();
            }

            if (this.controlMenuItemH264.IsEnabled == true)
            {
                this.controlMenuItemH264.IsEnabled = false;
                m_changeH264FormatTimer = new CMN.ViewerTimer(3000);
                m_changeH264FormatTimer.SetElapsedEventHandler(OnEnableH264TimerElapsed);
                m_changeH264FormatTimer.Start();
            }

            if (this.MenuItemH264TwoInVideoWindow.IsEnabled == true)
            {
                this.MenuItemH264TwoInVideoWindow.IsEnabled = false;
                m_changeH264_2FormatTimer = new CMN.ViewerTimer(3000);
                m_changeH264_2FormatTimer.SetElapsedEventHandler(OnEnableH264TwoTimerElapsed);
                m_changeH264_2FormatTimer.Start();
            }

            if (this.MenuItemDigitalPTZInVideoWindow.IsEnabled == true)
            {
                this.MenuItemDigitalPTZInVideoWindow.IsEnabled = false;
                m_changeDigitalPTZVideoFormatTimer = new CMN.ViewerTimer(3000);
                m_changeDigitalPTZVideoFormatTimer.SetElapsedEventHandler(OnEnableDigitalPTZTimerElapsed);
                m_changeDigitalPTZVideoFormatTimer.Start();
            }

            // The frame rate is passed scaled by 1000 and truncated to int, so 7.5 becomes 7500.
            // m_resolution is cast to int, and m_callback is passed along with the request.
            m_videoMngr.SwitchVideoFormat(m_ssgId, m_camId,
                ViewerUIUtilities.GetCurMainWindow().MainWindowId,
                VVM.VideoFormatType.MJPEG, (int)(m_framerate * 1000), (int)m_resolution, m_callback);

            // Every live window showing the same camera and server id gets its blank image made
            // opaque and its decoded timer started.
            Collection<VideoWindowFrameworkElement> videoWindows = ViewerUIUtilities.GetAllVideoWindows(m_ssgId, m_camId);
            foreach (VideoWindowFrameworkElement videoWindow in videoWindows)
            {
                if (videoWindow.IsLive == true)
                {
                    videoWindow.SetBlankVideoImageToOpaque(true);
                    videoWindow.StartVideoDecodedTimer();
                }
            }
            // The UI is updated for the change only after all live windows have been prepared.
            this.UpdateUIForVideoFormatChange();
        }

        #endregion

        #region OnVideoFormatMpeg4Clicked
        /// <summary>
        /// Set MPEG4CIF video format event handler
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void OnVideoFormatMpeg4Clicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                // Same early return and index handling as in the MJPEG handler.
                int index = LayoutUtilities.GetMenuItemIndex(menuItem);
                if (index == m_formatIndex)
                {
                    return;
                }

                if (index > -1)
                {
                    m_formatIndex = index;
                    this.UpdateCurLayoutInfo(VVM.VideoFormatType.MPEG4);
                }
            }

            // Only the switch timer and the digital PTZ timer are stopped here. This handler
            // leaves the H264 timers and items alone.
            if (m_changeVideoFormatTimer != null)
            {
                m_changeVideoFormatTimer.Stop();
                m_changeVideoFormatTimer.Dispose();
                m_changeVideoFormatTimer = null;
            }

            if (m_changeDigitalPTZVideoFormatTimer != null)
            {
                m_changeDigitalPTZVideoFormatTimer.Stop();
                m_changeDigitalPTZVideoFormatTimer.Dispose();
                m_changeDigitalPTZVideoFormatTimer = null;
            }

            // To avoid loop back issue, we eill wait for 3 seconds interval and execute it

            if (this.controlMenuItemMJPEG.IsEnabled == true)
            {
                // MJPEG is disabled and re-enabled through m_changeVideoFormatTimer after the 3000
                // interval. Digital PTZ gets its own timer as in the MJPEG handler.
                this.controlMenuItemMJPEG.IsEnabled = false;
                m_changeVideoFormatTimer = new CMN.ViewerTimer(3000);
                m_changeVideoFormatTimer.SetElapsedEventHandler(OnEnableMJPEGTimerElapsed);
                m_changeVideoFormatTimer.Start();
            }

            if (this.MenuItemDigitalPTZInVideoWindow.IsEnabled == true)
            {
                this.MenuItemDigitalPTZInVideoWindow.IsEnabled = false;
                m_changeDigitalPTZVideoFormatTimer = new CMN.ViewerTimer(3000);
                m_changeDigitalPTZVideoFormatTimer.SetElapsedEventHandler(OnEnableDigitalPTZTimerElapsed);
                m_changeDigitalPTZVideoFormatTimer.Start();            
            }

            // Same request as in the MJPEG handler, with VideoFormatType.MPEG4 and the same frame
            // rate scaling.
            m_videoMngr.SwitchVideoFormat(m_ssgId, m_camId,
                ViewerUIUtilities.GetCurMainWindow().MainWindowId,
                VVM.VideoFormatType.MPEG4, (int)(m_framerate * 1000), (int)m_resolution, m_callback);

            Collection<VideoWindowFrameworkElement> videoWindows = ViewerUIUtilities.GetAllVideoWindows(m_ssgId, m_camId);
            foreach (VideoWindowFrameworkElement videoWindow in videoWindows)
            {
                if (videoWindow.IsLive == true)
                {
                    videoWindow.SetBlankVideoImageToOpaque(true);
                    videoWindow.StartVideoDecodedTimer();
                }
            }

            this.UpdateUIForVideoFormatChange();
        }

        #endregion

        #endregion
    }
}
