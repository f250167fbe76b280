/*
 * Static helpers for the viewer's layout screens, in two groups. The first group works on a live
 * WPF layout grid: it finds the extreme edge of its video windows, finds the selected window,
 * hides the camera-control grid, hides playback overlays and builds overlay text. The second group
 * builds and saves the default NVR layout for one SSG. CreateNVRLayout picks a square partition
 * with GetNVRLayoutPartition and sizes cells with SetNVRLayoutGrid, which calls the same partition
 * rule, so the cell size and the placement loop agree. It then fills cells in order with windows
 * made by SetUpVideoWindow.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using CMN = ViewerComm.CMN;

namespace Viewer
{
    /// <summary>
    /// Stateless; every method works only on its arguments and on application-wide singletons and
    /// resources.
    /// </summary>
    public static class LayoutUtilities
    {
	    /// <summary>
	    /// Chooses which edge GetVWExtremeMargin measures.
	    /// </summary>
	    public enum Side { Bottom, Left, Right, Top };

        /// <summary>
        /// Create the text used in video window overlay to indicate camera recording date time and playback
        /// </summary>
        public static void CreatePlaybackText(double titlebarTextHeight, System.DateTime dateTime, 
            ref FormattedText textPlaybackMode, ref FormattedText m_textPlaybackModeShort)
        {
            // The long variant is the long time followed by the short date; the short variant is
            // the time alone.
            string dt = dateTime.ToLongTimeString();
            string dtShort = dateTime.ToShortDateString();

            // Culture and brush come from application resources "CultureInfo" and
            // "VideoWindowTitleBarLiveVideo", so both must be defined before this is called.
            textPlaybackMode = new FormattedText(dt + " " + dtShort,
                CultureInfo.GetCultureInfo((string)Application.Current.FindResource("CultureInfo")),
                FlowDirection.LeftToRight,
                new Typeface(Application.Current.MainWindow.FontFamily.Source),
                titlebarTextHeight,
                (Brush)Application.Current.FindResource("VideoWindowTitleBarLiveVideo"));

            // One line only, so a narrow title bar never wraps the overlay text.
            textPlaybackMode.MaxLineCount = 1;

            // Both outputs are passed by ref, so the caller's fields are replaced with new objects
            // on every call.
            m_textPlaybackModeShort = new FormattedText(dt,
                CultureInfo.GetCultureInfo((string)Application.Current.FindResource("CultureInfo")),
                FlowDirection.LeftToRight,
                new Typeface(Application.Current.MainWindow.FontFamily.Source),
                titlebarTextHeight,
                (Brush)Application.Current.FindResource("VideoWindowTitleBarLiveVideo"));

            m_textPlaybackModeShort.MaxLineCount = 1;
        }

        /// <summary>
        /// Gets the extreme position on the given side of any VideoWindow in the LayoutGrid.
        /// </summary>
        /// <param name="lytGrid">The LayoutGrid to check for bottom positions.</param>
        /// <param name="side">The side to check, e.g., bottom (default), left, right, or top.</param>
        /// <param name="isSelectedOnly">To consider all VideoWindows or just the selected ones.</param>
        public static double GetVWExtremeMargin(Grid lytGrid, Side side, bool isSelectedOnly)
        {
            // -1 marks "nothing found yet" and is returned unchanged when the grid is null or has
            // no matching VideoWindowFrameworkElement.
            double bottomMost = -1;

            if (lytGrid != null)
            {
                for (int i = 0; i < lytGrid.Children.Count; i++)
                {
                    VideoWindowFrameworkElement elem = lytGrid.Children[i] as VideoWindowFrameworkElement;

                    // Children that are not video windows are skipped, and so are unselected ones
                    // when isSelectedOnly is true.
                    if (elem != null && (!isSelectedOnly || elem.IsSelected))
                    {
                        switch (side)
                        {
                            // Bottom and Right take the maximum far edge (margin plus size); Left
                            // and Top take the minimum margin. Example: windows at Top 0 with
                            // Height 100 and at Top 150 with Height 50 give Bottom 200 and Top 0.
                            case Side.Bottom:
                                if (elem.Margin.Top + elem.Height > bottomMost || bottomMost == -1)
                                {
                                    bottomMost = elem.Margin.Top + elem.Height;
                                }
                                break;
                            case Side.Left:
                                if (elem.Margin.Left < bottomMost || bottomMost == -1)
                                {
                                    bottomMost = elem.Margin.Left;
                                }
                                break;
                            case Side.Right:
                                if (elem.Margin.Left + elem.Width > bottomMost || bottomMost == -1)
                                {
                                    bottomMost = elem.Margin.Left + elem.Width;
                                }
                                break;
                            case Side.Top:
                                if (elem.Margin.Top < bottomMost || bottomMost == -1)
                                {
                                    bottomMost = elem.Margin.Top;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            return bottomMost;
        }

        public static int GetMenuItemIndex(MenuItem mnuItmChild)
        {
            // Returns -1 when the item is null, when its parent is not a MenuItem, or when IndexOf
            // does not find it.
            int index = -1;

            if (mnuItmChild != null)
            {
                MenuItem parent = mnuItmChild.Parent as MenuItem;

                if (parent != null)
                {
                    index = parent.Items.IndexOf(mnuItmChild);
                }
            }

            return index;
        }

        /// <summary>
        /// lytGrid is dereferenced without a null check, so the caller must pass a grid.
        /// </summary>
        public static VideoWindowFrameworkElement GetSelectedVideoWindow(Grid lytGrid)
        {
            VideoWindowFrameworkElement vwSelected = null;

            // Find any selected VideoWindow in this grid.
            for (int i = 0; i < lytGrid.Children.Count; i++)
            {
                vwSelected = lytGrid.Children[i] as VideoWindowFrameworkElement;

                // Stops at the first child that is a VideoWindowFrameworkElement with IsSelected
                // set.
                if (vwSelected != null && vwSelected.IsSelected)
                {
                    break;
                }
            }

            return vwSelected;
        }

        public static void HideCameraControl(Grid lytGrid)
        {
            if (lytGrid != null)
            {
                Grid gdCameraControl = null;

                // Find the first camera control grid in this grid.
                for (int i = 0; i < lytGrid.Children.Count; i++)
                {
                    // Only the first child that is a Grid is treated as the camera control; later
                    // Grid children are left visible.
                    gdCameraControl = lytGrid.Children[i] as Grid;

                    if (gdCameraControl != null)
                    {
                        break;
                    }
                }

                if (gdCameraControl != null)
                {
                    // Collapsed, not Hidden, so the control also gives up its layout space.
                    gdCameraControl.Visibility = System.Windows.Visibility.Collapsed;
                 }
            }
        }

        /// <summary>
        /// Opacity 0 hides the visuals but keeps them in the tree; the ref parameters are only
        /// read, never reassigned.
        /// </summary>
        public static void HidePlaybackIndicator(ref DrawingVisual playbackIcon, ref DrawingVisual playbackText)
        {
            if (playbackIcon != null)
            {
                playbackIcon.Opacity = 0.0;
            }
            
            if (playbackText != null)
            {
                playbackText.Opacity = 0.0;
            }
        }

        /// <summary>
        /// Determine mouse cursor depends on pan and tilt availability. 
        /// If pan and tilt both does not exist, use arrow cursor else use cross cursor.
        /// </summary>
        /// <param name="cameraSettingsNode">cameraSettingsNode</param>
        /// <returns>Cursor type</returns>
        public static Cursor UpdateCursorOnPanTilt(XmlDocument cameraSettingsNode)
        {
            XmlNode pan = null, tilt = null;
            if (cameraSettingsNode != null)
            {
                // The descendant axis searches the whole document, so Pan or Tilt nodes at any
                // depth count.
                pan = cameraSettingsNode.SelectSingleNode("descendant::Pan");
                tilt = cameraSettingsNode.SelectSingleNode("descendant::Tilt");
            }

            // IF no pan and tilt, cursor is arrow. Otherwise, cross.
            if ((pan == null) && (tilt == null))
            {
                return Cursors.Arrow;
            }
            return Cursors.Cross;
        }


        public static bool CreateNVRLayout(string ssgId, bool nvrMode = true)
        {
            // The layout is keyed by the fixed simple-layout name plus a logical path built from
            // the SSG id alone, so each SSG gets at most one such layout.
            LYT.LYT_LogicalPath logicalPath = new LYT.LYT_LogicalPath(new LYT.LYT_InvariantLogicalPathPart(ssgId));
            string layoutName = Application.Current.FindResource("stringConstantSimpleLayout").ToString();

            // Returns false without changing anything when the layout already exists.
            if ((Application.Current as App).LytMngr.IsLayoutAvailable(layoutName, logicalPath))
            {
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_DEBUG, "Already exist NVR Layout");
                return false;
            }

            VCM.VCM_ConfigMngr cmgr = VCM.VCM_ConfigMngr.GetInstance();
            SSC.SSC_SSGCommMngr ssgComm = SSC.SSC_SSGCommMngr.GetInstance();

            LYT.LYT_StaticLayout layout = InitializeNVRLayout(logicalPath, layoutName);
            Collection<string> cameraIds = cmgr.GetCameraIds(ssgId);
            // Sets the cell size on layout.Grid before the loop reads it.
            SetNVRLayoutGrid(cameraIds.Count, layout, nvrMode);

            int maxCameraCount = 0;
            int cntCameraX = 0;
            int cntCameraY = 0;

            GetNVRLayoutPartition(cameraIds.Count, ref cntCameraX, ref cntCameraY, nvrMode);
            maxCameraCount = cntCameraX * cntCameraY;
            // In nvrMode the partition never exceeds 4x4, so this cap only matters in the 6x6
            // case, where 36 cells become 32.
            if (maxCameraCount > 32)
                maxCameraCount = 32;

            int col = 0;
            int row = 0;
            string cameraId = string.Empty;

            for (int ii = 0; ii < cameraIds.Count; ii++)
            {
                if (ii >= maxCameraCount) break;

                // countX and countY are always equal, so col and row use the same divisor.
                // Example: in a 3x3 partition camera index 4 gets col 4 % 3 = 1 and row 4 / 3 = 1.
                col = ii % cntCameraX;
                row = ii / cntCameraY;

                cameraId = cameraIds[ii];
                LYT.LYT_Grid nvrGrid = layout.Grid;
                CMN.Position nvrPos;
                // Position is the cell size times the cell index, so windows tile edge to edge
                // from the origin.
                nvrPos.X = nvrGrid.Size.Width * col;
                nvrPos.Y = nvrGrid.Size.Height * row;
                CMN.VwrSize nvrSize;
                nvrSize.Width = nvrGrid.Size.Width;
                nvrSize.Height = nvrGrid.Size.Height; 
                string hostName = string.Empty;
                string ssgName = string.Empty;
                int port = 0;
                

                // Host, port and name depend only on ssgId, so every window in this layout gets
                // the same values.
                ssgComm.GetSSGHostAndPort(ssgId, ref hostName, ref port);
                //Using ssg name as label for video window.
                ssgName = ssgComm.GetSSGName(ssgId);

                LYT.LYT_VideoWindow vw = SetUpVideoWindow(ssgId, cameraId, nvrPos, nvrSize, ssgName, hostName, port);
                // The id is taken from the layout before AddVW, so each window gets its own id.
                vw.Id = layout.GetUniqueId();
                layout.AddVW(vw);
            }

            // Returns false and logs an error when saving fails; the built layout is then
            // discarded.
            if (!(Application.Current as App).LytMngr.SaveLayout(layout))
            {
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, "Failed in save NVR Layout");
                return false;
            }

            return true;
        }

        // get partition count from number of cameras
        public static void GetNVRLayoutPartition(int cameraCount, ref int countX, ref int countY, bool nvrMode = true)
        {
            // Squares are used: up to 4 cameras give 2x2, up to 9 give 3x3, up to 16 give 4x4.
            // Zero cameras also give 2x2.
            countX = countY = 0;

            if (cameraCount <= 4)
            {
                countX = 2; countY = 2;
                return;
            }

            if (cameraCount <= 9)
            {
                countX = 3; countY = 3;
                return;
            }

            if (cameraCount <= 16)
            {
                countX = 4; countY = 4;
                return;
            }

            // Above 16 cameras nvrMode stays at 4x4.
            countX = 4; countY = 4;

            if (!nvrMode)
            {
                // Outside nvrMode, up to 25 cameras give 5x5 and anything larger gives 6x6.
                if (cameraCount <= 25)
                {
                    countX = 5; countY = 5;
                    return;
                }

                if (cameraCount <= 36)
                {
                    countX = 6; countY = 6;
                    return;
                }

                countX = 6; countY = 6;
            }
            // full screen mode only 16 camera supported
        }

        public static LYT.LYT_StaticLayout InitializeNVRLayout(LYT.LYT_LogicalPath logicalPath, string layoutName)
        {
            LYT.LYT_StaticLayout layout = new LYT.LYT_StaticLayout();

            layout.LogicalPath = logicalPath;
            layout.Name = layoutName;

            // Starts with an empty, unsaved background.
            layout.Background.Name = string.Empty;
            layout.Background.PhysicalPath = string.Empty;
            layout.Background.IsSaved = false;

            layout.PlaybackOption = CMN.PlaybackType.ShowLive;
            // Playback start is midnight of the current day, in live mode.
            layout.StartTimeForVideoWindows = new DateTime(DateTime.Today.Year, DateTime.Today.Month,
                                                           DateTime.Today.Day, 0, 0, 0, 0);
            return layout;
        }
        public static void SetNVRLayoutGrid(int cameraCount, LYT.LYT_StaticLayout layout, bool nvrMode = true)
        {
            int cntCameraX = 0;
            int cntCameraY = 0;
            GetNVRLayoutPartition(cameraCount, ref cntCameraX, ref cntCameraY, nvrMode);

            double screenWidth;
            double screenHeight;
            {
                // nvrMode sizes cells for the full primary screen; otherwise the current main
                // window's view area is used.
                screenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                screenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            }
            if (!nvrMode)
            {
                screenWidth = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SrcCurView.ActualWidth;
                screenHeight = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SrcCurView.ActualHeight;
            }

            double minLength = 0;
            double ratio = screenWidth / screenHeight;
            CMN.AspectRatioType ratioType = CMN.AspectRatioType.AR16V9;
            int aspectRateX = 0;
            int aspectRateY = 0;

            // Ratios of 1.555 and above are treated as 16:9, anything narrower as 4:3.
            if (ratio >= 1.555)			// 16v9
            {
                minLength = 16.0 / 9.0;
                ratioType = CMN.AspectRatioType.AR16V9;
                aspectRateX = 16;
                aspectRateY = 9;
            }
            else						// 4v3
            {
                minLength = 4.0 / 3.0;
                ratioType = CMN.AspectRatioType.FourThree;
                aspectRateX = 4;
                aspectRateY = 3;
            }

            // Width is screen width over columns, rounded down to a multiple of the aspect
            // numerator, and height follows from the ratio. Example: 1920x1080 with 3x3 gives 640
            // wide and 360 high, and 3 rows of 360 fit exactly.
            int cellStdWidth = (int)(screenWidth / cntCameraX);
            cellStdWidth = (cellStdWidth / aspectRateX) * aspectRateX;
            int cellStdHeight = (int)(cellStdWidth / minLength);

            // check camera count partition 
            if ((cellStdHeight * cntCameraY) > screenHeight)
            {
                cellStdHeight = (int)(screenHeight / cntCameraY);
                cellStdHeight = (cellStdHeight / aspectRateY) * aspectRateY;
                cellStdWidth = (int)(cellStdHeight * minLength);
            }

            // Cells never go below 160x90 for 16:9 or 160x120 for 4:3. Example: an 800x600 view
            // with 6x6 gives width 132, so the cell becomes 160x120 and the grid overflows the
            // view.
            if (ratioType == CMN.AspectRatioType.AR16V9)
            {
                if ((cellStdWidth < 160) || (cellStdHeight < 90))
                {
                    cellStdWidth = 160; cellStdHeight = 90;
                }
            }
            else
            {
                if ((cellStdWidth < 160) || (cellStdHeight < 120))
                {
                    cellStdWidth = 160; cellStdHeight = 120;
                }
            }

            System.Drawing.Size cellSize = new System.Drawing.Size(cellStdWidth, cellStdHeight);
            layout.Grid.Size = cellSize;
            // The grid type is SIMPLE_4 regardless of the partition chosen.
            layout.Grid.Type = CMN.GridType.SIMPLE_4;
            layout.Grid.AspectRatio = ratioType;
        }

        public static LYT.LYT_VideoWindow SetUpVideoWindow(string ssgId, string camId, CMN.Position pos, CMN.VwrSize size, 
			string ssgName, string hostName, int port)
        {
            // Any exception while building the window returns null instead of propagating.
            try
            {
                LYT.LYT_VideoWindow vw = new LYT.LYT_VideoWindow();
                if (vw != null)
                {
                    vw.CameraID = camId;
                    vw.SsgID = ssgId;
                    vw.Position = pos;
                    vw.VideoSize = size;
                    // Windows start in live mode at high resolution, with no video format and the
                    // current time as timecode.
                    vw.Mode = CMN.VWMode.Live;
                    vw.TimeCode = DateTime.Now;
                    vw.VideoFormat = VVM.VideoFormatType.None;
                    vw.Resolution = VVM.VWResolutionType.HIGH;
                    vw.SsgName = ssgName;
                    vw.HostName = hostName;
                    vw.Port = port;
                }
                return vw;
            }
            catch
            {
                return null;
            }
        }
    }
}
