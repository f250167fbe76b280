/*
 * Draws the area-zoom rectangle while the mouse is dragged, steps the display size up, down or
 * into and out of full screen, selects and deselects the window, flashes event-priority indicators
 * and shows the camera-control panel. Area zoom keeps its state in fields such as
 * m_startAreaZoomPoint, m_rectAreaZoom and m_isAreaZoom, and in the DrawingVisuals it inserts into
 * m_visualList ahead of m_visBorder. A size change goes from SetVideoDisplaySize through a rule
 * set for the grid type and the small, medium or large setters to a context-menu item, which the
 * menu-item overload then applies. Selection and deselection read the layout manager's
 * selected-window count, update the main window's buttons and the shared tool windows, and
 * register or unregister the window last.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Timers;

using TIMER = ViewerComm.CMN.ViewerTimer;
using CMN = ViewerComm.CMN;
using CMNSetDP = ViewerComm.CMN.CMN_ViewerSettingsDataProvider;

namespace Viewer
{
    public sealed partial class VideoWindowFrameworkElement : FrameworkElement, IDisposable, IPluginController, VVM.IAVSynchronizable
    {
        #region * Private Methods *

        /// <summary>
        /// Rebuilds the area-zoom overlay from the drag start m_startAreaZoomPoint to the current
        /// mouse position. It sizes a box with the video's ratio inside the drag and clamps it to
        /// the room left toward the drag direction. Rightward drags choose zoom-in and leftward
        /// drags choose zoom-out. It then redraws the icons, an optional preview image and the
        /// rectangle. The visuals are created on the first call of a drag, and a drag that is too
        /// small ends the mode through StopAreaZoomControl.
        /// </summary>
        private void ProcessAreaZoomMode()
        {
            Point pointEnd = Mouse.GetPosition(this);
            double vwWidth = Math.Abs(pointEnd.X - m_startAreaZoomPoint.X);
            double vwHeight = Math.Abs(pointEnd.Y - m_startAreaZoomPoint.Y);

            // If it is too small to draw
            if (vwWidth <= 5 || vwHeight <= 5)
            {
                StopAreaZoomControl();
                return;
            }

            // When either extent is under m_areaZoomThreshold, both axes are snapped to exactly
            // the threshold in the drag's direction. For example, threshold 40, start (100,100)
            // and mouse (130,160) give an end of (140,140) and extents of 40 by 40.
            if (vwWidth < m_areaZoomThreshold
                || vwHeight < m_areaZoomThreshold)
            {
                if (pointEnd.X > m_startAreaZoomPoint.X)
                {
                    pointEnd.X = m_startAreaZoomPoint.X + m_areaZoomThreshold;
                }
                else
                {
                    pointEnd.X = m_startAreaZoomPoint.X - m_areaZoomThreshold;
                }
                if (pointEnd.Y > m_startAreaZoomPoint.Y)
                {
                    pointEnd.Y = m_startAreaZoomPoint.Y + m_areaZoomThreshold;
                }
                else
                {
                    pointEnd.Y = m_startAreaZoomPoint.Y - m_areaZoomThreshold;
                }
                vwWidth = m_areaZoomThreshold;
                vwHeight = m_areaZoomThreshold;
            }

            // These flags mark axes whose rectangle origin is pinned to the start point, which are
            // drags going right or down. On the other axes the origin is derived later as start
            // minus size.
            bool horizontalSetZero = false;
            bool verticalSetZero = false;

            double orgWidth = 0.0;
            double orgHeight = 0.0;
            double orgPointX = 0.0;
            double orgPointY = 0.0;
            // calcWidth and calcHeight start as the element size and become the room between the
            // start point and the element edge in the drag direction.
            double calcWidth = Width;
            double calcHeight = Height;

            // The quadrant labels use screen coordinates, where Y grows downward: 1st is right and
            // down, 2nd is right and up, 3rd is left and up, and 4th is left and down. The
            // rightward quadrants (1st and 2nd) zoom in and the leftward ones (3rd and 4th) zoom
            // out.
            if (pointEnd.X >= m_startAreaZoomPoint.X && pointEnd.Y >= m_startAreaZoomPoint.Y) // 1st Q
            {
                calcWidth = calcWidth - m_startAreaZoomPoint.X;
                calcHeight = calcHeight - m_startAreaZoomPoint.Y;
                orgPointX = m_startAreaZoomPoint.X;
                orgPointY = m_startAreaZoomPoint.Y;
                verticalSetZero = true;
                horizontalSetZero = true;
                m_isAreaZoomIn = true;
            }
            else if (pointEnd.X <= m_startAreaZoomPoint.X && pointEnd.Y <= m_startAreaZoomPoint.Y) // 3rd Q
            {
                calcWidth = m_startAreaZoomPoint.X;
                calcHeight = m_startAreaZoomPoint.Y;
                m_isAreaZoomIn = false;
            }
            else if (pointEnd.X <= m_startAreaZoomPoint.X && pointEnd.Y >= m_startAreaZoomPoint.Y) // 4th Q
            {
                calcWidth = m_startAreaZoomPoint.X;
                calcHeight = calcHeight - m_startAreaZoomPoint.Y;
                orgPointY = m_startAreaZoomPoint.Y;
                verticalSetZero = true;
                m_isAreaZoomIn = false;
            }
            else if (pointEnd.X >= m_startAreaZoomPoint.X && pointEnd.Y <= m_startAreaZoomPoint.Y) // 2nd Q
            {
                calcWidth = calcWidth - m_startAreaZoomPoint.X;
                calcHeight = m_startAreaZoomPoint.Y;
                orgPointX = m_startAreaZoomPoint.X;
                horizontalSetZero = true;
                m_isAreaZoomIn = true;
            }

            // m_vwInvAspectRatio is height over width, and this class treats 0.75 as 4:3. This
            // step shrinks the available room to the largest box of that ratio that fits. For
            // example, 400 by 240 at 0.75 gives 320 by 240, because 240 / 0.75 = 320 is not more
            // than 400.
            if (calcWidth < calcHeight / m_vwInvAspectRatio)
            {
                calcHeight = calcWidth * m_vwInvAspectRatio;
            }
            else
            {
                calcWidth = calcHeight / m_vwInvAspectRatio;
            }

            // The same fit is applied to the dragged extents so the drawn rectangle keeps the
            // video's ratio. For example, a 200 by 90 drag at 0.75 becomes 120 by 90.
            if (vwWidth < (vwHeight / m_vwInvAspectRatio))
            {
                orgWidth = vwWidth;
                orgHeight = vwWidth * m_vwInvAspectRatio;
            }
            else
            {
                orgWidth = vwHeight / m_vwInvAspectRatio;
                orgHeight = vwHeight;
            }

            // If the drag overruns the available room on both axes, the rectangle is clamped to
            // that room. If the clamped width is then no more than the threshold, the mode ends
            // instead.
            if (vwWidth > calcWidth && vwHeight > calcHeight)
            {
                orgWidth = calcWidth;
                orgHeight = calcHeight;
                if (orgWidth <= m_areaZoomThreshold)
                {
                    StopAreaZoomControl();
                    return;
                }
            }
            
            // On axes not pinned to the start, the rectangle ends at the start point and extends
            // back by its size. If that would reach zero or go past the element edge, the origin
            // stays at 0.
            if (!horizontalSetZero && m_startAreaZoomPoint.X - orgWidth > 0)
            {
                orgPointX = m_startAreaZoomPoint.X - orgWidth;
            }
            if (!verticalSetZero && m_startAreaZoomPoint.Y - orgHeight > 0)
            {
                orgPointY = m_startAreaZoomPoint.Y - orgHeight;
            }

            // The stored rectangle is also the box the zoom-out preview below is fitted into.
            m_rectAreaZoom.X = orgPointX;
            m_rectAreaZoom.Y = orgPointY;
            m_rectAreaZoom.Width = orgWidth;
            m_rectAreaZoom.Height = orgHeight;

            // On the first call of a drag, the rectangle and icon visuals are created. Each is
            // inserted at the current index of m_visBorder, and the index is looked up again after
            // the first insert, so the list order becomes rectangle, icons, border.
            if (m_isAreaZoom == false)
            {
                m_visAreaZoomRect = new DrawingVisual();
                int index = m_visualList.IndexOf(m_visBorder);
                m_visualList.Insert(index, m_visAreaZoomRect);
                AddVisual(m_visAreaZoomRect);
                m_isAreaZoom = true;

                index = m_visualList.IndexOf(m_visBorder);
                m_visIcons = new DrawingVisual();
                m_visualList.Insert(index, m_visIcons);
                AddVisual(m_visIcons);
            }
            // The start icon is a 16 by 16 image centred on the start point. The zoom-in or
            // zoom-out icon sits 3 units from the start toward the drag's quadrant, shifted by its
            // own width or height when it must lie left of or above the start.
            if (m_visIcons != null)
            {
                // The icons are looked up by resource key each call, and FindResource throws if a
                // key is not found.
                ImageSource imgStartPointIcon = ((Image)Application.Current.FindResource("ImageStartPointIconInVideoWindow")).Source;
                Point startPointIconLoc = new Point(m_startAreaZoomPoint.X - 8, m_startAreaZoomPoint.Y - 8);
                ImageSource imgZoomIcon = null;
                Point zoomIconLoc;
                if (m_isAreaZoomIn)
                {
                    imgZoomIcon = ((Image)Application.Current.FindResource("ImageZoomInIconInAreaZoom")).Source;
                    if (m_startAreaZoomPoint.Y > pointEnd.Y) // 2nd Q
                    {
                        zoomIconLoc = new Point(m_startAreaZoomPoint.X + 3, m_startAreaZoomPoint.Y - 3 - imgZoomIcon.Height);
                    }
                    else // 1st Q
                    {
                        zoomIconLoc = new Point(m_startAreaZoomPoint.X + 3, m_startAreaZoomPoint.Y + 3);
                    }
                }
                else
                {
                    imgZoomIcon = ((Image)Application.Current.FindResource("ImageZoomOutIconInAreaZoom")).Source;
                    if (m_startAreaZoomPoint.Y > pointEnd.Y) // 3rd Q
                    {
                        zoomIconLoc = new Point(m_startAreaZoomPoint.X - 3 - imgZoomIcon.Width, m_startAreaZoomPoint.Y - 3 - imgZoomIcon.Height);
                    }
                    else // 4th Q
                    {
                        zoomIconLoc = new Point(m_startAreaZoomPoint.X - 3 - imgZoomIcon.Width, m_startAreaZoomPoint.Y + 3);
                    }
                }

                // RenderOpen replaces whatever the icon visual drew on the previous mouse move.
                using (DrawingContext dc = m_visIcons.RenderOpen())
                {
                    dc.DrawImage(imgStartPointIcon, new Rect(startPointIconLoc, new Size(16, 16)));
                    dc.DrawImage(imgZoomIcon, new Rect(zoomIconLoc, new Size(imgZoomIcon.Width, imgZoomIcon.Height)));
                }
            }

            // A zoom-out drag gets a preview visual inserted just before the rectangle visual. If
            // the drag swings back to a zoom-in direction, the preview is cleared, hidden, removed
            // and set to null, so it exists only while the mode is zoom-out.
            if (!m_isAreaZoomIn && m_visAreaZoomImg == null)
            {
                m_visAreaZoomImg = new DrawingVisual();
                int index = m_visualList.IndexOf(m_visAreaZoomRect);
                m_visualList.Insert(index, m_visAreaZoomImg);
                AddVisual(m_visAreaZoomImg);
            }
            else if (m_isAreaZoomIn && m_visAreaZoomImg != null)
            {
                using (DrawingContext dc = m_visAreaZoomImg.RenderOpen())
                {
                    dc.DrawImage(null, m_rectAreaZoom);
                }
                m_visAreaZoomImg.Opacity = 0;
                RemoveVisual(m_visAreaZoomImg);
                m_visualList.Remove(m_visAreaZoomImg);
                m_visAreaZoomImg = null;
            }

            // The preview draws m_imgSource fitted to the rectangle by
            // AdjustRectToMaintainAspectRatio and centres it by adding half of any leftover width
            // or height to the origin. For example, a 120 by 90 rectangle holding a 120 by 68 fit
            // gets 11 added to its top.
            if (m_visAreaZoomImg != null && !m_isAreaZoomIn)
            {
                using (DrawingContext dc = m_visAreaZoomImg.RenderOpen())
                {
                    if (m_imgSource != null)
                    {
                        Rect rectOriginalRatio = new Rect(0, 0, m_imgSource.PixelWidth, m_imgSource.PixelHeight);
                        Rect rectResultRatio = AdjustRectToMaintainAspectRatio(m_rectAreaZoom, rectOriginalRatio);

                        double adjCalcPointX = orgPointX;
                        double adjCalcPointY = orgPointY;
                        if ((orgWidth - rectResultRatio.Width) > 0)
                        {
                            adjCalcPointX += ((orgWidth - rectResultRatio.Width) / 2);
                        }
                        if ((orgHeight - rectResultRatio.Height) > 0)
                        {
                            adjCalcPointY += ((orgHeight - rectResultRatio.Height) / 2);
                        }

                        // When the image and rectangle ratios differ, a black panel inset 1 unit
                        // inside the rectangle fills the margins around the centred image.
                        if (m_imgSource.Width / m_imgSource.Height != m_rectAreaZoom.Width / m_rectAreaZoom.Height)
                        {
                            Rect rectBlackPnl = new Rect(orgPointX + 1, orgPointY + 1, orgWidth - 2, orgHeight - 2);
                            dc.DrawRectangle(Brushes.Black, null, rectBlackPnl);
                        }

                        Rect rectImage = new Rect(adjCalcPointX, adjCalcPointY, rectResultRatio.Width, rectResultRatio.Height);
                        dc.DrawImage(m_imgSource, rectImage);
                    }
                }
            }

            // The outline is drawn last, from the same origin and size stored in m_rectAreaZoom.
            DrawAreaZoomRect(orgPointX, orgPointY, orgWidth, orgHeight);
        }

        /// <summary>
        /// Steps the window one size toward desiredSize, where "Smaller" and "Larger" are matched
        /// case-sensitively, for the current main window's layout. Nothing is resized when there is
        /// no layout, when the step only opens or closes full screen, or when the width falls in no
        /// size band.
        /// </summary>
        public void SetVideoDisplaySize(string desiredSize)
        {
            MainWindow vmw = ViewerUIUtilities.GetCurMainWindow();
            LayoutUIMngr lytUIMngr = vmw.LytUIMngr;
            LYT.LYT_Layout curLayout = lytUIMngr.GetCurrentLayout();
            if (curLayout != null)
            {
                VideoDisplaySize vwSize = VideoDisplaySize.Medium;
                MenuItem selectedMenuItem = null;
                bool isVWSizeModified = false;

                GetVideoDisplaySizeValue(desiredSize, curLayout.Grid.Type,
                                            ref vwSize, ref selectedMenuItem,
                                            curLayout.Grid.AspectRatio, ref isVWSizeModified);

                // The menu-item overload is called only for a real change; otherwise this method
                // leaves the size alone.
                if (isVWSizeModified)
                {
                    SetVideoDisplaySize(selectedMenuItem, vwSize);
                }
            }
        }

        /// <summary>
        /// Resets its three ref outputs, then picks the rule set for the grid type. Grid types not
        /// listed leave isModified false and menuItem null.
        /// </summary>
        private void GetVideoDisplaySizeValue(string desiredSize, CMN.GridType gridType,
                                                ref VideoDisplaySize videoDisplaySize, ref MenuItem menuItem,
                                                CMN.AspectRatioType layoutAspectRatio, ref bool isModified)
        {
            videoDisplaySize = VideoDisplaySize.Medium;
            menuItem = null;
            isModified = false;

            switch (gridType)
            {
                case CMN.GridType.GridType_None:
                case CMN.GridType.GRID_SMALL:
                    // Unpaged none and small grids ignore the layout's ratio and use this window's
                    // own. An inverse ratio of exactly 0.75 maps to 4:3 and any other value maps
                    // to 16:9. The paged variants below keep the layout's ratio.
                    if (m_vwInvAspectRatio == 0.75)
                    {
                        layoutAspectRatio = CMN.AspectRatioType.FourThree;
                    }
                    else
                    {
                        layoutAspectRatio = CMN.AspectRatioType.AR16V9;
                    }
                    isModified = IsSizeModForNoneAlignSmallGT(desiredSize, layoutAspectRatio, ref videoDisplaySize);
                    break;
                case CMN.GridType.NONE_PAGED:
                case CMN.GridType.SMALL_PAGED:
                    isModified = IsSizeModForNoneAlignSmallGT(desiredSize, layoutAspectRatio, ref videoDisplaySize);
                    break;
                case CMN.GridType.GRID_MEDIUM:
                case CMN.GridType.MEDIUM_PAGED:
                    isModified = IsSizeModForMediumGT(desiredSize, layoutAspectRatio, ref videoDisplaySize);
                    break;
                case CMN.GridType.GRID_LARGE:
                case CMN.GridType.LARGE_PAGED:
                    isModified = IsSizeModForLargeGT(desiredSize, layoutAspectRatio, ref videoDisplaySize);
                    break;
                default:
                    break;
            }

            // The menu item is looked up with the same ratio that chose the size, so the size and
            // the item always belong to the same ratio family.
            if (isModified)
            {
                menuItem = GetVWSizeBasedFromAR(layoutAspectRatio, videoDisplaySize);
            }
        }

        /// <summary>
        /// Closes the full screen layout window
        /// </summary>
        public bool CloseFullScreenVideoWindow()
        {
            // Returns true only when a full-screen window existed and was closed. The field is
            // then cleared, so a second call returns false.
            if (m_wndFullScreen != null)
            {
                m_wndFullScreen.Close();
                m_wndFullScreen = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rules for none and small grids, keyed on Width. For "Smaller": [160,320] gives Small,
        /// (320,640] gives Medium, above 640 gives Large, and below 160 gives nothing. For
        /// "Larger": below 160 gives Small, [160,320) gives Medium, [320,640) gives Large, and 640
        /// or more opens full screen. For example, Width 320 gives Small for "Smaller" and Large
        /// for "Larger".
        /// </summary>
        private bool IsSizeModForNoneAlignSmallGT(string desiredSize, CMN.AspectRatioType layoutAspectRatio, ref VideoDisplaySize videoDisplaySize)
        {
            bool isModified = false;
            if (string.Equals(desiredSize, "Smaller"))
            {
                // If the video window is on full screen
                if (CloseFullScreenVideoWindow() == true)
                {
                    // Leaving full screen is the whole "Smaller" step, so no size is chosen.
                    return false;
                }

                if (Width >= 160 && Width <= 320)
                {
                    isModified = SetSmallVideoDisplaySize(layoutAspectRatio, ref videoDisplaySize);
                }
                else if (Width > 320 && Width <= 640)
                {
                    isModified = SetMediumVideoDisplaySize(layoutAspectRatio, ref videoDisplaySize);
                }
                else if (Width > 640)
                {
                    isModified = SetLargeVideoDisplaySize(layoutAspectRatio, ref videoDisplaySize);
                }
            }
            else if (string.Equals(desiredSize, "Larger"))
            {
                if (Width < 160)
                {
                    isModified = SetSmallVideoDisplaySize(layoutAspectRatio, ref videoDisplaySize);
                }
                else if (Width >= 160 && Width < 320)
                {
                    isModified = SetMediumVideoDisplaySize(layoutAspectRatio, ref videoDisplaySize);
                }
                else if (Width >= 320 && Width < 640)
                {
                    isModified = SetLargeVideoDisplaySize(layoutAspectRatio, ref videoDisplaySize);
                }
                else if (Width >= 640)
                {
                    // Full screen is shown instead of a size, so isModified stays false and no
                    // size menu item is applied.
                    ShowFullScreenVideoWindow(false);
                }
            }

            return isModified;
        }

        /// <summary>
        /// Medium grids have no Small step. For "Smaller": [320,640] gives Medium, above 640 gives
        /// Large, and below 320 gives nothing. For "Larger": below 320 gives Medium, [320,640)
        /// gives Large, and 640 or more opens full screen.
        /// </summary>
        private bool IsSizeModForMediumGT(string desiredSize, CMN.AspectRatioType layoutAspectRatio, ref VideoDisplaySize videoDisplaySize)
        {
            bool isModified = false;
            if (string.Equals(desiredSize, "Smaller"))
            {
                // If the video window is on full screen
                if (CloseFullScreenVideoWindow() == true)
                {
                    return false;
                }

                if (Width >= 320 && Width <= 640)
                {
                    isModified = SetMediumVideoDisplaySize(layoutAspectRatio, ref videoDisplaySize);
                }
                else if (Width > 640)
                {
                    isModified = SetLargeVideoDisplaySize(layoutAspectRatio, ref videoDisplaySize);
                }
            }
            else if (string.Equals(desiredSize, "Larger"))
            {
                if (Width < 320)
                {
                    isModified = SetMediumVideoDisplaySize(layoutAspectRatio, ref videoDisplaySize);
                }
                else if (Width >= 320 && Width < 640)
                {
                    isModified = SetLargeVideoDisplaySize(layoutAspectRatio, ref videoDisplaySize);
                }
                else if (Width >= 640)
                {
                    ShowFullScreenVideoWindow(false);
                }
            }

            return isModified;
        }

        /// <summary>
        /// Large grids only ever choose Large. "Smaller" does so at Width 640 or more, and "Larger"
        /// does so below 640. "Larger" at 640 or more opens full screen instead.
        /// </summary>
        private bool IsSizeModForLargeGT(string desiredSize, CMN.AspectRatioType layoutAspectRatio, ref VideoDisplaySize videoDisplaySize)
        {
            bool isModified = false;
            if (string.Equals(desiredSize, "Smaller"))
            {
                // If the video window is on full screen
                if (CloseFullScreenVideoWindow() == true)
                {
                    return false;
                }
                if (Width >= 640)
                {
                    isModified = SetLargeVideoDisplaySize(layoutAspectRatio, ref videoDisplaySize);
                }
            }
            else if (string.Equals(desiredSize, "Larger"))
            {
                if (Width < 640)
                {
                    isModified = SetLargeVideoDisplaySize(layoutAspectRatio, ref videoDisplaySize);
                }
                else if (Width >= 640)
                {
                    ShowFullScreenVideoWindow(false);
                }
            }

            return isModified;
        }

        /// <summary>
        /// This setter and the two below pick the 4:3 member for FourThree and the 16:9 member for
        /// any other ratio, and they always report a change.
        /// </summary>
        private bool SetSmallVideoDisplaySize(CMN.AspectRatioType layoutAspectRatio, ref VideoDisplaySize videoDisplaySize)
        {
            if (layoutAspectRatio == CMN.AspectRatioType.FourThree)
            {
                videoDisplaySize = VideoDisplaySize.Small;
            }
            else
            {
                videoDisplaySize = VideoDisplaySize.Small16x9;
            }

            return true;
        }

        private bool SetMediumVideoDisplaySize(CMN.AspectRatioType layoutAspectRatio, ref VideoDisplaySize videoDisplaySize)
        {
            if (layoutAspectRatio == CMN.AspectRatioType.FourThree)
            {
                videoDisplaySize = VideoDisplaySize.Medium;
            }
            else
            {
                videoDisplaySize = VideoDisplaySize.Medium16x9;
            }

            return true;
        }

        private bool SetLargeVideoDisplaySize(CMN.AspectRatioType layoutAspectRatio, ref VideoDisplaySize videoDisplaySize)
        {
            if (layoutAspectRatio == CMN.AspectRatioType.FourThree)
            {
                videoDisplaySize = VideoDisplaySize.Large;
            }
            else
            {
                videoDisplaySize = VideoDisplaySize.Large16x9;
            }

            return true;
        }

        /// <summary>
        /// Maps a ratio and size to its context-menu item. A 4:3 ratio with a 16:9 size, or the
        /// reverse, finds no match and returns null.
        /// </summary>
        private MenuItem GetVWSizeBasedFromAR(CMN.AspectRatioType layoutAspectRatio, VideoDisplaySize videoDisplaySize)
        {
            MenuItem menuItem = null;

            if (layoutAspectRatio == CMN.AspectRatioType.FourThree)
            {
                if (videoDisplaySize == VideoDisplaySize.Small)
                {
                    menuItem = controlMenuItemSmall001;
                }
                else if (videoDisplaySize == VideoDisplaySize.Medium)
                {
                    menuItem = controlMenuItemMedium001;
                }
                else if (videoDisplaySize == VideoDisplaySize.Large)
                {
                    menuItem = controlMenuItemLarge001;
                }
            }
            else
            {
                if (videoDisplaySize == VideoDisplaySize.Small16x9)
                {
                    menuItem = MenuItemSmall16x9InVideoWindow;
                }
                else if (videoDisplaySize == VideoDisplaySize.Medium16x9)
                {
                    menuItem = MenuItemMedium16x9InVideoWindow;
                }
                else if (videoDisplaySize == VideoDisplaySize.Large16x9)
                {
                    menuItem = MenuItemLarge16x9InVideoWindow;
                }
            }

            return menuItem;
        }

        /// <summary>
        /// Removes this window from the selection. It redraws the border, deletes this window's
        /// rubberband and callout rubberband, and cancels PTZ control. It then sets the capture,
        /// record and camera-control buttons and the shared tool windows from the selected-window
        /// list, unregisters the window and refreshes the playback buttons. The shared tool windows
        /// are updated only when the main window found by GetMainWindowIdx is the current one.
        /// </summary>
        public void DeselectVideoWindow()
        {
            DrawBorderUnselected();

            string currentMainWindowId = ViewerUIUtilities.GetCurMainWindow().MainWindowId;
            MainWindow vmw = ViewerUIUtilities.GetMainWindow(GetMainWindowIdx());
            LayoutUIMngr lytUIMngr = vmw.LytUIMngr;

            CameraControl camCtrl = null;
            ViewerPTZ vPTZ = null;

            // In callout mode, the callout is unfocused in the layout manager of this window's own
            // main window, which may not be the current one.
            if (MenuItemCalloutModeInVideoWindow.IsChecked == true)
            {
                lytUIMngr.UnfocusCallout(this);
            }

            // The count and the list are read before AddRemoveSelectedVW removes this window near
            // the end.
            int selVWcount = lytUIMngr.GetSelVWCount();
            LayoutScrollViewer layoutScrollViewer = null;
            ViewerUIUtilities.DeleteRubberband((Grid)lytUIMngr.SrcCurView.Content, m_videoWndId);
            lytUIMngr.DeleteCalloutRubberband(this);
            Cursor = Cursors.Arrow;
            CancelPTZControl();

            if (CameraControl.HasInstance())
            {
                camCtrl = CameraControl.GetInstance();
            }

            // Any image-forwarding delegate is cleared whenever a PTZ instance exists. The PTZ
            // panel is blanked only when the owning main window is current and not closing.
            if (ViewerPTZ.HasInstance())
            {
                if (m_forwardImageDelegate != null)
                {
                    SetForwardImageDelegate(null);
                }

                if (lytUIMngr.IsMWClosing == false &&
                    string.Equals(currentMainWindowId, vmw.MainWindowId) == true)
                {
                    vPTZ = ViewerPTZ.GetInstance();
                    vPTZ.UpdateViewerPTZUI(null, null);
                }
            }

            Collection<LYT.LYT_VideoWindow> selVWObjects = lytUIMngr.GetSelectedVWObjects();
            // With a single selected entry, the properties, tool windows and button states come
            // from that entry. Otherwise the three buttons are disabled.
            if (selVWcount == 1 && selVWObjects.Count == 1)
            {
                LYT.LYT_VideoWindow vwObj = selVWObjects[0];
                if (selVWObjects.Count == 1)
                {
                    lytUIMngr.SetPropertiesInfo(vwObj.CameraID, vwObj.SsgID, vwObj.Position);
                    
                    // The LayoutScrollViewer is reached through the parent Grid. It is assigned
                    // only in this branch, so SetFirstSelectedVideoWindow below can run only after
                    // a single-selection deselect.
                    if (Parent != null)
                    {
                        layoutScrollViewer = ((Grid)Parent).Parent as LayoutScrollViewer;
                        if (layoutScrollViewer != null)
                        {
                            layoutScrollViewer.SetVWInfo();
                        }
                    }

                    if (string.Equals(currentMainWindowId, vmw.MainWindowId) == true)
                    {
                        if (camCtrl != null)
                        {
                            CameraControl.UpdateCamControlUI(vwObj.CameraID, vwObj.SsgID);
                            camCtrl.UpdateZoomSlider(true);
                        }
                        lytUIMngr.SrcCurView.UpdateZoomSlider(vwObj.SsgID, vwObj.CameraID);

                        if (Panorama.IsDialogVisible())
                        {
                            Panorama pan = Panorama.GetInstance(vwObj.SsgID, vwObj.CameraID);
                            pan.UpdatePanoramaUI(vwObj.SsgID, vwObj.CameraID);
                        }

                        if (vPTZ != null)
                        {
                            vPTZ.UpdateViewerPTZUI(vwObj.SsgID, vwObj.CameraID);
                        }
                    }
                }

                // Camera status comes from this window's own ids. An ErrorUnauthorized status
                // fails the check even if CheckCamBasedOnStatusType accepts it, and the two
                // buttons are then forced off only while IsSelected is still true.
                VCM.VCM_CameraStatusType camStatus = m_configMngr.GetCameraStatus(m_ssgId, m_camId);
                bool isCamBasedOnCamStatus = m_configMngr.CheckCamBasedOnStatusType(camStatus);
                if (camStatus == VCM.VCM_CameraStatusType.ErrorUnauthorized)
                {
                    isCamBasedOnCamStatus = false;
                }

                vmw.controlButtonCaptureStillFrame.IsEnabled = true;

                if (isCamBasedOnCamStatus)
                {
                    vmw.controlButtonStartRecording.IsEnabled = m_configMngr.HasPermissionForCamera(
                                                                vwObj.SsgID, vwObj.CameraID, VCM.VCM_PermissionType.RecordNow);
                    // Camera control needs IsAxisCameraModel to report false and Control
                    // permission, while the record button depends only on RecordNow permission.
                    vmw.controlButtonGetCameraControl.IsEnabled = !m_videoMngr.IsAxisCameraModel(vwObj.SsgID, vwObj.CameraID) &&
                                                                m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.Control);
                }
                else if (IsSelected)
                {
                    vmw.controlButtonStartRecording.IsEnabled = false;
                    vmw.controlButtonGetCameraControl.IsEnabled = false;
                }
            }
            else
            {
                // Without a single selection, the tool windows are refreshed for this window's
                // camera with the zoom slider off. The camera-control panel in the parent grid is
                // hidden, and the panorama and advanced settings are cleared.
                vmw.controlButtonCaptureStillFrame.IsEnabled = false;
                vmw.controlButtonStartRecording.IsEnabled = false;
                vmw.controlButtonGetCameraControl.IsEnabled = false;

                if (string.Equals(currentMainWindowId, vmw.MainWindowId) == true)
                {
                    if (camCtrl != null)
                    {
                        CameraControl.UpdateCamControlUI(m_camId, m_ssgId);
                        camCtrl.UpdateZoomSlider(false);
                    }

                    Grid gridInWndPanel = Parent as Grid;
                    LayoutUtilities.HideCameraControl(gridInWndPanel);

                    if (Panorama.IsDialogVisible())
                    {
                        Panorama pan = Panorama.GetInstance(m_ssgId, m_camId);
                        pan.UpdatePanoramaUI(null, null);
                    }
					
					if (AdvancedCameraControl.HasInstance())
                    {
                        AdvancedCameraControl advCamCtrl = AdvancedCameraControl.GetInstance(m_ssgId, m_camId);
                        advCamCtrl.DisableCameraSettingsUI();
                    }
                }
            }

            m_isFirstSelected = false;
            lytUIMngr.AddRemoveSelectedVW(m_videoWndId, false);
            lytUIMngr.NotifyVWSelectedState(m_ssgId, m_camId, false);

            // SetFirstSelectedVideoWindow runs only when the earlier count was positive and the
            // scroll viewer was found in the single-selection branch.
            if (selVWcount > 0)
            {
                if (layoutScrollViewer != null)
                {
                    layoutScrollViewer.SetFirstSelectedVideoWindow();
                }
            }

            vmw.TimelineUI.UpdatePlaybackControlsButtons();

            ResetFadeFlags();
        }

        /// <summary>
        /// Selects this window once; a call on a window that is already selected does nothing. With
        /// one selected window it fills the properties, capture, record and camera-control state
        /// and the shared tool windows from this window's camera, and with any other count it
        /// disables them. It then registers the window as selected. For playback video it also
        /// publishes the date-time and disables camera control and recording.
        /// </summary>
        public void SelectVideoWindow()
        {
            // No need to reselect the same video
            if (IsSelected != true)
            {
                // Outside callout mode the selected border is drawn. In callout mode the callout
                // and the window are brought to the front instead, and no border is drawn.
                if (MenuItemCalloutModeInVideoWindow.IsChecked == false)
                {
                    DrawBorderSelected();
                }
                else
                {
                    LayoutUIMngr lytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
                    lytUIMngr.BringCalloutToFront(this, true);
                    LayoutScrollViewer layoutScrollViewer = lytUIMngr.SrcCurView;
                    layoutScrollViewer.BringVWToFront(this);
                }

                // The count is read after m_isSelected is set but before this window is registered
                // with AddRemoveSelectedVW below.
                m_isSelected = true;

                MainWindow vmw = ViewerUIUtilities.GetCurMainWindow();
                m_mainWindowId = GetMainWindowId();
                int selVWcount = vmw.LytUIMngr.GetSelVWCount();

                CameraControl camCtrl = null;
                if (CameraControl.HasInstance())
                {
                    camCtrl = CameraControl.GetInstance();
                }

                ViewerPTZ viewerPTZ = null;
                if (ViewerPTZ.HasInstance() == true)
                {
                    viewerPTZ = ViewerPTZ.GetInstance();
                }

                if (selVWcount == 1)
                {
                    // The position given to the properties panel is the left and top of the
                    // element's Margin.
                    CMN.Position pos = new CMN.Position();
                    pos.X = ((Thickness)Margin).Left;
                    pos.Y = ((Thickness)Margin).Top;
                    vmw.LytUIMngr.SetPropertiesInfo(m_camId, m_ssgId, pos);
                    
                    // As in DeselectVideoWindow, ErrorUnauthorized forces the status check to
                    // false.
                    VCM.VCM_CameraStatusType camStatus = m_configMngr.GetCameraStatus(m_ssgId, m_camId);
                    bool isCamBasedOnCamStatus = m_configMngr.CheckCamBasedOnStatusType(camStatus);
                    if (camStatus == VCM.VCM_CameraStatusType.ErrorUnauthorized)
                    {
                        isCamBasedOnCamStatus = false;
                    }

                    vmw.controlButtonCaptureStillFrame.IsEnabled = true;

                    // The record button is reported false when the camera is manually recording
                    // but HasStartedManualRecording is false, or when the stream is not connected.
                    if ((!m_configMngr.HasStartedManualRecording(m_ssgId, m_camId) && m_configMngr.IsManuallyRecording(m_ssgId, m_camId)) ||
                        !m_videoMngr.IsConnected(m_ssgId, m_camId))
                    {
                        ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), false, m_ssgId, m_camId);
                    }
                    else
                    {
                        ViewerUIUtilities.UpdateRecordButton(GetMainWindowIdx(), true, m_ssgId, m_camId);
                    }

                    if (camCtrl != null)
                    {
                        CameraControl.UpdateCamControlUI(m_camId, m_ssgId);
                        camCtrl.UpdateZoomSlider(true);
                    }

                    // The camera-control panel is re-evaluated only for live video.
                    if ( m_isLive == true )
                    {
                        ShowHideCameraControl();
                    }

                    vmw.LytUIMngr.SrcCurView.UpdateZoomSlider(m_ssgId, m_camId);

                    if (Parent != null)
                    {
                        LayoutScrollViewer layoutScrollViewer = ((Grid)Parent).Parent as LayoutScrollViewer;
                        if (layoutScrollViewer != null)
                        {
                            layoutScrollViewer.SetSelectedVWInfo(m_isLive, m_curDateTime, m_isPlaying, m_playbackRate);
                        }
                    }

                    bool isVideoWindowManuallyRecording = !m_configMngr.HasStartedManualRecording(m_ssgId, m_camId) &&
                                                            m_configMngr.IsManuallyRecording(m_ssgId, m_camId);

                    // Camera control here also requires live video to have started, which
                    // DeselectVideoWindow does not check.
                    vmw.controlButtonGetCameraControl.IsEnabled = isCamBasedOnCamStatus &&
                                                                    !m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId) &&
                                                                    m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.Control) &&
                                                                    IsLiveVideoStarted;

                    if (Panorama.IsDialogVisible() == true && IsLiveVideoStarted)
                    {
                        Panorama pan = Panorama.GetInstance(m_ssgId, m_camId);
                        pan.UpdatePanoramaUI(m_ssgId, m_camId);
                    }

                    if (viewerPTZ != null)
                    {
                        viewerPTZ.UpdateViewerPTZUI(m_ssgId, m_camId);
                    }

                    if (AdvancedCameraControl.HasInstance() == true)
                    {
                        AdvancedCameraControl advCamCtrl = AdvancedCameraControl.GetInstance(m_ssgId, m_camId);
                        advCamCtrl.UpdateCameraSettingsUI(IsLive);
                        advCamCtrl.SetPluginController(this);
                        // Expired plugin tokens are reset to defaults before the plugin option
                        // selection is refreshed.
                        Collection<int> expiredTokens = GetExpiredTokens();
                        if (expiredTokens.Count > 0)
                        {
                            ResetPluginSettingsToDefault(expiredTokens);
                        }
                        advCamCtrl.UpdatePluginOptionsSelection();
                    }

                    // Cameras without camera control get their advanced settings disabled right
                    // after those settings were updated above.
                    if (m_videoMngr.HasCameraControl(m_ssgId, m_camId) == true)
                    {
                        ShowZoomSlider(true);
                    }
                    else
                    {
                        if (AdvancedCameraControl.HasInstance() == true)
                        {
                            AdvancedCameraControl advCamCtrl = AdvancedCameraControl.GetInstance(m_ssgId, m_camId);
                            advCamCtrl.DisableCameraSettingsUI();
                        }
                    }

                    // Recording needs RecordNow permission, an accepted status that is not
                    // ErrorUnauthorized, no manual recording as counted by
                    // isVideoWindowManuallyRecording, and started live video. The playback block
                    // after this branch can still turn it off.
                    vmw.controlButtonStartRecording.IsEnabled = m_configMngr.HasPermissionForCamera(
                                                                m_ssgId, m_camId, VCM.VCM_PermissionType.RecordNow) &&
                                                                m_configMngr.CheckCamBasedOnStatusType(camStatus) &&
                                                                camStatus != VCM.VCM_CameraStatusType.ErrorUnauthorized &&
                                                                !isVideoWindowManuallyRecording && IsLiveVideoStarted;

                }
                else
                {
                    // With any count other than one, capture, record and camera control are
                    // disabled and the shared tool windows are cleared. The zoom slider is hidden
                    // only when a camera-control instance exists.
                    vmw.controlButtonCaptureStillFrame.IsEnabled = false;
                    vmw.controlButtonStartRecording.IsEnabled = false;

                    if (camCtrl != null)
                    {
                        CameraControl.UpdateCamControlUI(m_camId, m_ssgId);
                        camCtrl.UpdateZoomSlider(false);
                        ShowZoomSlider(false);
                    }
                    vmw.controlButtonGetCameraControl.IsEnabled = false;

                    if (Panorama.IsDialogVisible())
                    {
                        Panorama pan = Panorama.GetInstance(m_ssgId, m_camId);
                        pan.UpdatePanoramaUI(null, null);
                    }

                    if (viewerPTZ != null)
                    {
                        viewerPTZ.UpdateViewerPTZUI(null, null);
                    }

					if (AdvancedCameraControl.HasInstance())
                    {
                        AdvancedCameraControl advCamCtrl = AdvancedCameraControl.GetInstance(m_ssgId, m_camId);
                        advCamCtrl.DisableCameraSettingsUI();
                    }
                }

                // Registration and the selected-state notification come after all the button and
                // tool-window updates above.
                vmw.LytUIMngr.AddRemoveSelectedVW(m_videoWndId, true);
                vmw.LytUIMngr.NotifyVWSelectedState(m_ssgId, m_camId, true);

                // Playback video publishes m_curDateTime to the layout manager and disables the
                // current main window's record button, whatever the branch above set.
                if (m_isLive == false)
                {
                    vmw.LytUIMngr.NotifyVWDataTime(m_curDateTime);
                    if (camCtrl != null)
                    {
                        camCtrl.DisableCameraCtrl();
                    }

                    ViewerUIUtilities.GetCurMainWindow().controlButtonStartRecording.IsEnabled = false;
                }

                ViewerUIUtilities.UpdatePlaybackControls();
            }
        }

        /// <summary>
        /// Shows the zoom slider and resets the fade flags only when this window is selected, its
        /// camera has camera control and exactly one window is selected.
        /// </summary>
        public void SetupZoomSliderToOpaque()
        {
            if (m_isSelected)
            {
                if (m_videoMngr.HasCameraControl(m_ssgId, m_camId))
                {
                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1)
                    {
                        ShowZoomSlider(true);
                        ResetFadeFlags();
                    }
                }
            }
        }

        /// <summary>
        /// Starts or restarts the event flash. A new priority is accepted when none is showing
        /// (Invalid) or when its enum value is less than or equal to the current one; otherwise the
        /// call does nothing. For example, an equal priority restarts the running flash.
        /// </summary>
        public void ShowEventPriorityIndicator(EVT.EventPriority priority)
        {
            if (m_curFlashEventPriority == EVT.EventPriority.Invalid ||
                priority <= m_curFlashEventPriority)
            {
                // The previous timer is stopped, its handler is detached and it is disposed before
                // a new one is created, so an older timer cannot call OnEventIndicatorTimeout
                // after the restart.
                if (m_timerEventIndicator != null)
                {
                    m_timerEventIndicator.Stop();
                    m_timerEventIndicator.RemoveElapsedEventHandler(OnEventIndicatorTimeout);
                    m_timerEventIndicator.Dispose();
                    m_timerEventIndicator = null;
                }

                // In callout mode the callout is displayed on the owning main window, and an index
                // of -1 skips this.
                if (MenuItemCalloutModeInVideoWindow.IsChecked == true)
                {
                    int mainWndIdx = GetMainWindowIdx();
                    if (mainWndIdx != -1)
                    {
                        MainWindow mainWindow = ViewerUIUtilities.GetMainWindow(mainWndIdx);
                        LayoutUIMngr lytUIMngr = mainWindow.LytUIMngr;

                        lytUIMngr.DisplayCallout(this, true);
                    }
                }

                m_curFlashEventPriority = priority;
                DrawEventPriorityIndicator(priority);

                // The flash duration setting is read on every accepted call, and int.Parse throws
                // if the stored text is not an integer.
                string sDuration = CMNSetDP.GetInstance().GetIndividualSetting(CMN.keyWords.FlashDuration);
                m_eventIndicatorDuration = int.Parse(sDuration);
                m_eventStaticIndicatorDuration = FlashStaticDuration;

                // A fresh timer is created for each accepted flash, and it is the one the next
                // accepted call stops and disposes.
                m_timerEventIndicator = new TIMER(FlashDuration);
                m_timerEventIndicator.SetElapsedEventHandler(OnEventIndicatorTimeout);
                m_timerEventIndicator.Start();

            }
        }

        /// <summary>
        /// Shows or hides the camera-control panel beside this element. The first child Grid of the
        /// parent Grid is taken as that panel, and it is collapsed when the camera has no camera
        /// control.
        /// </summary>
        public void ShowHideCameraControl()
        {
            Grid gd = null;

            if (Parent != null)
            {
                //The Grid panel in the VideoWindow is the first visual grid panel in the Grid element
                for (int i=0; i < ((Grid)Parent).Children.Count; i++)
                {
                    gd = ((Grid)Parent).Children[i] as Grid;
                    if (gd != null)
                    {
                        break;
                    }
                }
            }

            if (gd != null)
            {
                if (m_videoMngr.HasCameraControl(m_ssgId, m_camId) != true)
                {
                    gd.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // For cameras with control the timer is stopped first. The panel is then set
                    // up only when exactly one window is selected and the selected window in this
                    // parent grid has the same CamId; the ssg id is not compared.
                    // SetSelectedVideoWindow receives both grids by ref.
                    StopTimer();

                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1)
                    {
                        Grid gridInWndPanel = Parent as Grid;
                        if (gridInWndPanel != null)
                        {
                            VideoWindowFrameworkElement vwf = null;
                            vwf = LayoutUtilities.GetSelectedVideoWindow(gridInWndPanel);
                            if (vwf.CamId == m_camId)
                            {
                                SetSelectedVideoWindow(vwf, ref gd, ref gridInWndPanel);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
