/*
 * Arranges, counts, selects and looks up video windows in the current layout view, m_srcCurView.
 * That view's Content is a Grid whose VideoWindowFrameworkElement children are placed by their
 * Margin. ArrangeVideoWindows first records the grid cell origins that windows already cover. It
 * then asks GetFirstAvailablePoint for free cells one at a time, and that method adds each cell it
 * returns to the same collection, so successive calls hand out distinct cells. Other methods share
 * manager state: the active layout list, the dynamic layout players, the camera-key list, the tab
 * control with its minimized-selection indexes, and the zoom index into m_zoomLevels. Each zoom
 * step ends by refreshing button state and grid size.
 */
namespace Viewer
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using CMN = ViewerComm.CMN;

    public sealed partial class LayoutUIMngr : DependencyObject, IDisposable
    {
        /// <summary>
        /// Fills controlRectangle001 with a tiled brush in which each tile is one width-by-height
        /// cell outlined with the "LineGridPen" resource. Zero width or height throws
        /// DivideByZeroException at the MaxHeight/MaxWidth lines.
        /// </summary>
        public void DisplayCustomGrid(int width, int height)
        {
            // One horizontal and one vertical drawing are each shared by two DrawingGroups, and
            // each group moves its copy with its own TranslateTransform.
            GeometryDrawing horizontalLine = new GeometryDrawing(null, (Pen) Application.Current.FindResource("LineGridPen"), new LineGeometry(new Point(0.0, 0.0), new Point((double) width, 0.0)));
            GeometryDrawing verticalLine = new GeometryDrawing(null, (Pen) Application.Current.FindResource("LineGridPen"), new LineGeometry(new Point(0.0, 0.0), new Point(0.0, (double) height)));
            DrawingGroup leftLine = new DrawingGroup();
            leftLine.Children.Add(verticalLine);
            leftLine.Transform = new TranslateTransform(0.0, 0.0);
            DrawingGroup rightLine = new DrawingGroup();
            rightLine.Children.Add(verticalLine);
            // The right and bottom edges sit at exactly width and height, so neighbouring tiles
            // draw their shared edges on the same line.
            rightLine.Transform = new TranslateTransform((double) width, 0.0);
            DrawingGroup topLine = new DrawingGroup();
            topLine.Children.Add(horizontalLine);
            topLine.Transform = new TranslateTransform(0.0, 0.0);
            DrawingGroup bottomLine = new DrawingGroup();
            bottomLine.Children.Add(horizontalLine);
            bottomLine.Transform = new TranslateTransform(0.0, (double) height);
            DrawingGroup gridCell = new DrawingGroup();
            gridCell.Children.Add(leftLine);
            gridCell.Children.Add(rightLine);
            gridCell.Children.Add(topLine);
            gridCell.Children.Add(bottomLine);
            DrawingBrush brush = new DrawingBrush();
            brush.Drawing = gridCell;
            // Absolute viewport units make each tile exactly one cell in layout units, whatever
            // size the rectangle has.
            brush.Viewport = new Rect(0.0, 0.0, (double) width, (double) height);
            brush.ViewportUnits = BrushMappingMode.Absolute;
            brush.TileMode = TileMode.Tile;
            Rectangle rectangle = this.m_srcCurView.controlRectangle001;
            // Integer division rounds the cap down to a whole number of cells, e.g. height 300
            // gives 2000 / 300 = 6 and MaxHeight 1800, so the rectangle ends on a cell boundary.
            rectangle.MaxHeight = height * (2000 / height);
            rectangle.MaxWidth = width * (2600 / width);
            rectangle.Fill = brush;
        }

        /// <summary>
        /// Keeps SelVwIDs free of duplicates: adding an id already present, or removing one that is
        /// absent, does nothing.
        /// </summary>
        public void AddRemoveSelectedVW(int vwID, bool addVwId)
        {
            if (addVwId && !this.m_srcCurView.SelVwIDs.Contains(vwID))
            {
                this.m_srcCurView.SelVwIDs.Add(vwID);
                return;
            }
            if (!addVwId && this.m_srcCurView.SelVwIDs.Contains(vwID))
            {
                this.m_srcCurView.SelVwIDs.Remove(vwID);
            }
        }

        /// <summary>
        /// Keys in m_camOnLayoutList are the SsgId and CamId strings joined with nothing between
        /// them (see GetCamerasInLayout), and the list never gets a duplicate.
        /// </summary>
        public void AddToLayoutCamList(string camKey)
        {
            if (!this.m_camOnLayoutList.Contains(camKey))
            {
                this.m_camOnLayoutList.Add(camKey);
            }
        }

        /// <summary>
        /// Every window showing the camera gets the call, not just the first, because the loop does
        /// not stop on a match.
        /// </summary>
        public void NotifyVWDisplayMessage(string ssgId, string camId)
        {
            Grid content = (Grid) this.m_srcCurView.Content;
            foreach (UIElement element in content.Children)
            {
                if (element is VideoWindowFrameworkElement)
                {
                    VideoWindowFrameworkElement element2 = element as VideoWindowFrameworkElement;
                    if ((ssgId == element2.SsgId) && (camId == element2.CamId))
                    {
                        element2.DisplayGettingCamCtrl();
                    }
                }
            }
        }

        /// <summary>
        /// Snaps the current layout's windows to grid cells of the layout's grid size and moves any
        /// that don't fit the rule into the first free cells. The rule depends on isDynamic, and
        /// any exception silently ends the pass, leaving the windows already moved where they are.
        /// </summary>
        public void ArrangeVideoWindows(bool isDynamic)
        {
            try
            {
                LYT.LYT_Layout layout;
                layout = this.GetCurrentLayout();
                if (layout != null)
                {
                    DynamicLayoutPlayer dynamicLayoutPlayer;
                    if (isDynamic)
                    {
                        // For a dynamic layout, the player's stored positions are cleared before
                        // windows are moved.
                        dynamicLayoutPlayer = this.GetDynamicLayoutPlayer(layout.Name, layout.LogicalPath);
                        if (dynamicLayoutPlayer != null)
                        {
                            dynamicLayoutPlayer.ClearVWPositions();
                        }
                    }

                    int width = layout.Grid.Size.Width;
                    int height = layout.Grid.Size.Height;
                    // collection holds origins of cells already taken, and collection2 holds the
                    // windows still to be placed, with their child index and old origin.
                    Collection<Point> collection = new Collection<Point>();
                    Collection<ArrangeVWPoint> collection2 = new Collection<ArrangeVWPoint>();
                    ArrangeVWPoint item = new ArrangeVWPoint();
                    Grid content = (Grid)this.m_srcCurView.Content;
                    for (int i = 0; i < content.Children.Count; i++)
                    {
                        VideoWindowFrameworkElement element = content.Children[i] as VideoWindowFrameworkElement;
                        if (element != null)
                        {
                            Point vwPoint = new Point();
                            vwPoint.X = element.Margin.Left;
                            vwPoint.Y = element.Margin.Top;
                            item.VWPoint = vwPoint;
                            item.Index = i;
                            // Static mode keeps an aligned window whose size is a whole number of
                            // cells and marks every cell it spans. Example: cells of 320x240 and a
                            // window at (320,0) of 640x480 mark (320,0), (640,0), (320,240) and
                            // (640,240).
                            if (!isDynamic && ((element.Margin.Left % ((double) width)) == 0.0) && ((element.Margin.Top % ((double) height)) == 0.0)
                                && ((element.Width % ((double) width)) == 0.0) && ((element.Height % ((double) height)) == 0.0))
                            {
                                for (int j = 0; j < element.Height; j += height)
                                {
                                    for (int k = 0; k < element.Width; k += width)
                                    {
                                        vwPoint.X = element.Margin.Left + k;
                                        vwPoint.Y = element.Margin.Top + j;
                                        collection.Add(vwPoint);
                                    }
                                }
                                continue;
                            }
                            // Dynamic mode keeps only aligned windows of exactly one cell; larger
                            // aligned windows are still moved and shrunk below.
                            if (isDynamic && ((element.Margin.Left % ((double) width)) == 0.0) && ((element.Margin.Top % ((double) height)) == 0.0)
                                && (element.Width == width) && (element.Height == height))
                            {
                                collection.Add(vwPoint);
                                continue;
                            }
                            collection2.Add(item);
                        }
                    }
                    // Each pass removes one pending window, so the loop runs once per window in
                    // collection2 and then ends.
                    while (collection2.Count != 0)
                    {
                        double y;
                        Point point2 = new Point();
                        int index = 0;
                        // This call also adds the returned cell to collection, so the next pass
                        // gets a different cell.
                        point2 = this.GetFirstAvailablePoint(this.m_srcCurView, layout.Grid.Size, collection);
                        Vector vector = new Vector(0.0, 0.0);
                        double num5 = collection2[0].VWPoint.Y;
                        vector = Point.Subtract(point2, collection2[collection2.Count - 1].VWPoint);
                        double num4 = Math.Sqrt((vector.X * vector.X) + (vector.Y * vector.Y));
                        // Scanning from last to first, a window replaces the current choice only
                        // if it is no farther from the free cell and no lower (Y not greater). The
                        // running bounds start from the last window's distance and the first
                        // window's Y. If no window passes, index stays 0 and the first pending
                        // window is placed.
                        for (int j = collection2.Count - 1; j >= 0; j--)
                        {
                            vector = Point.Subtract(point2, collection2[j].VWPoint);
                            y = Math.Sqrt((vector.X * vector.X) + (vector.Y * vector.Y));
                            if ((y <= num4) && (collection2[j].VWPoint.Y <= num5))
                            {
                                num5 = collection2[j].VWPoint.Y;
                                num4 = y;
                                index = j;
                            }
                        }
                        // The stored child index is read before RemoveAt, since removing shifts
                        // collection2 and index would then point at another entry.
                        int num6 = collection2[index].Index;
                        collection2.RemoveAt(index);
                        index = num6;
                        VideoWindowFrameworkElement element2 = content.Children[index] as VideoWindowFrameworkElement;
                        if (element2 != null)
                        {
                            Thickness thickness2 = new Thickness();
                            thickness2.Top = point2.Y;
                            thickness2.Left = point2.X;
                            element2.Margin = thickness2;
                            // Every relocated window is resized to exactly one cell, whatever its
                            // earlier size.
                            element2.Width = width;
                            element2.Height = height;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marks active layouts in the given group, matched by opaque-data id and root of the
        /// logical path, as stale or deleted after a change notice. Layouts whose root is
        /// "Personal" are never marked.
        /// </summary>
        public void CheckForStaleDeletedLayout(int opqdataId, string ssgId, int version, CMN.LayoutStatus updateType)
        {
            for (int i = 0; i < this.m_activeLytList.Count; i++)
            {
                CMN.ActiveLayout local = this.m_activeLytList[i];
                int num2 = -1;
                string rootName = local.LogicalPath.GetRootName();
                if (((local.OpqDataId == opqdataId) && (string.Compare(rootName, ssgId) == 0)) && (string.Compare(rootName, "Personal") != 0))
                {
                    if (updateType == CMN.LayoutStatus.MODIFIED)
                    {
                        ((App) Application.Current).DirMngr.GetLatestLayoutVersion(local.Name, local.LogicalPath, ref num2);
                        if (version != num2)
                        {
                            local.IsStale = true;
                        }
                    }
                    else if (updateType == CMN.LayoutStatus.DELETED)
                    {
                        local.IsDeleted = true;
                    }
                    // The modified copy is stored back into the list; when ActiveLayout is a value
                    // type, this write is what keeps the flags.
                    this.m_activeLytList[i] = local;
                }
            }
        }

        /// <summary>
        /// Collects every window in mainWindow that shows the given camera, across all of its tabs.
        /// Any null argument gives an empty collection.
        /// </summary>
        public Collection<VideoWindowFrameworkElement> GetAllVideoWindowsInMainWindow(string ssgId, string camId, MainWindow mainWindow)
        {
            Collection<VideoWindowFrameworkElement> collection = new Collection<VideoWindowFrameworkElement>();
            if (((ssgId != null) && (camId != null)) && (mainWindow != null))
            {
                LayoutUIMngr lytUIMngr = mainWindow.LytUIMngr;
                // The tab control comes from mainWindow's manager, but when that is null the
                // fallback reads this manager's own current view.
                TabControl tabControl = lytUIMngr.TabControl;
                if (tabControl != null)
                {
                    int count = tabControl.Items.Count;
                    for (int i = 0; i < count; i++)
                    {
                        int num2;
                        LayoutScrollViewer viewer = null;
                        Grid content = (Grid) ((LayoutTabItem) tabControl.Items[i]).Content;
                        // Only the first LayoutScrollViewer child of each tab's Grid is used, and
                        // a tab with none adds nothing.
                        for (num2 = 0; num2 < content.Children.Count; num2++)
                        {
                            viewer = content.Children[num2] as LayoutScrollViewer;
                            if (viewer != null)
                            {
                                break;
                            }
                        }
                        if (viewer != null)
                        {
                            foreach (VideoWindowFrameworkElement element3 in viewer.VideoWindows)
                            {
                                collection.Add(element3);
                            }
                        }
                    }
                }
                else
                {
                    Grid grid2 = (Grid) this.m_srcCurView.Content;
                    foreach (UIElement element4 in grid2.Children)
                    {
                        if (element4 is VideoWindowFrameworkElement)
                        {
                            collection.Add(element4 as VideoWindowFrameworkElement);
                        }
                    }
                }
                // Filters in place: j is stepped back after each removal so the element that
                // slides into slot j is still checked.
                for (int j = 0; j < collection.Count; j++)
                {
                    VideoWindowFrameworkElement item = collection[j];
                    if (!string.Equals(item.SsgId, ssgId) || !string.Equals(item.CamId, camId))
                    {
                        collection.Remove(item);
                        j--;
                    }
                }
            }
            return collection;
        }

        /// <summary>
        /// A dynamicId of zero or less is matched against each player's DynamicId. Any positive id
        /// is not compared at all; the player is then found by layout name and logical path, like
        /// the two-argument overload.
        /// </summary>
        public DynamicLayoutPlayer GetDynamicLayoutPlayer(string name, LYT.LYT_LogicalPath logicalPath, int dynamicId)
        {
            for (int i = 0; i < this.m_DynamicLayoutPlayerList.Count; i++)
            {
                if (dynamicId <= 0)
                {
                    if (dynamicId == this.m_DynamicLayoutPlayerList[i].DynamicId)
                    {
                        return this.m_DynamicLayoutPlayerList[i];
                    }
                }
                else if ((string.Compare(this.m_DynamicLayoutPlayerList[i].Layout.Name, name) == 0) && (this.m_DynamicLayoutPlayerList[i].Layout.LogicalPath == logicalPath))
                {
                    return this.m_DynamicLayoutPlayerList[i];
                }
            }
            return null;
        }

        public DynamicLayoutPlayer GetDynamicLayoutPlayer(string name, LYT.LYT_LogicalPath logicalPath)
        {
            for (int i = 0; i < this.m_DynamicLayoutPlayerList.Count; i++)
            {
                // Names are compared with string.Compare and paths with ==, and the first match in
                // list order wins.
                if ((string.Compare(this.m_DynamicLayoutPlayerList[i].Layout.Name, name) == 0) && (this.m_DynamicLayoutPlayerList[i].Layout.LogicalPath == logicalPath))
                {
                    return this.m_DynamicLayoutPlayerList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Type 2 maps to the sequence icon, type 1 to the dynamic icon, and any other value to the
        /// plain layout icon.
        /// </summary>
        private ImageSource GetImageSourceForTabIcon(int type)
        {
            ImageSource source = ((Image) Application.Current.FindResource("LayoutIcon")).Source;
            if (type == 2)
            {
                return ((Image) Application.Current.FindResource("LayoutSequenceIcon")).Source;
            }
            if (type == 1)
            {
                source = ((Image) Application.Current.FindResource("DynamicLayoutIcon")).Source;
            }
            return source;
        }

        /// <summary>
        /// Walks grid cells row by row from (0,0) and returns the first origin not in
        /// snappedPoints, adding it there before returning. Matching is exact on double
        /// coordinates, so only margins that equal the cell origins count as taken.
        /// </summary>
        public Point GetFirstAvailablePoint(LayoutScrollViewer layout, System.Drawing.Size gridSize, Collection<Point> snappedPoints)
        {
            double x = 0.0;
            double y = 0.0;
            double actualWidth = layout.LayoutGrid.ActualWidth;
            // Before the grid has been laid out its ActualWidth is 0, so the main window width
            // from the callback is used as the row limit instead.
            if (((int) actualWidth) == 0)
            {
                actualWidth = this.GetMainWindowWidthCallback();
            }
            int width = gridSize.Width;
            int height = gridSize.Height;
            Point item = new Point();
            while (true)
            {
                item.X = x;
                item.Y = y;
                if (!snappedPoints.Contains(item))
                {
                    snappedPoints.Add(item);
                    break;
                }
                x += width;
                // The row wraps when the next cell would pass the edge. With width 320 and an edge
                // of 1000, columns 0, 320 and 640 are tried; at 960 the sum 1280 exceeds 1000, so
                // the walk goes to x 0 on the next row.
                if ((x + width) > actualWidth)
                {
                    y += height;
                    x = 0.0;
                }
            }
            item.X = x;
            item.Y = y;
            return item;
        }

        /// <summary>
        /// Replaces m_camOnLayoutList with a fresh list of distinct keys, each SsgId followed by
        /// CamId, for the windows in the current view.
        /// </summary>
        public void GetCamerasInLayout()
        {
            Collection<string> source = new Collection<string>();
            Grid content = (Grid) this.m_srcCurView.Content;
            foreach (UIElement element in content.Children)
            {
                if (element is VideoWindowFrameworkElement)
                {
                    VideoWindowFrameworkElement element2 = element as VideoWindowFrameworkElement;
                    if (!source.Contains(element2.SsgId + element2.CamId))
                    {
                        source.Add(element2.SsgId + element2.CamId);
                    }
                }
            }
            this.m_camOnLayoutList = source;
        }

        /// <summary>
        /// Counts selected windows in the current view's Grid. If the view or its Content is null,
        /// the NullReferenceException is caught and 0 is returned.
        /// </summary>
        public int GetSelVWCount()
        {
            int num = 0;
            try
            {
                Grid content = (Grid) this.m_srcCurView.Content;
                foreach (UIElement element in content.Children)
                {
                    if (element is VideoWindowFrameworkElement)
                    {
                        VideoWindowFrameworkElement element2 = (VideoWindowFrameworkElement) element;
                        if (element2.IsSelected)
                        {
                            num++;
                        }
                    }
                }
            }
            catch (NullReferenceException)
            {
                num = 0;
            }
            return num;
        }

        /// <summary>
        /// Reads the view's VideoWindows collection rather than Grid children, and returns an empty
        /// collection when there is no current view.
        /// </summary>
        public Collection<VideoWindowFrameworkElement> GetSelectedVideoWindows()
        {
            Collection<VideoWindowFrameworkElement> collection = new Collection<VideoWindowFrameworkElement>();
            if (this.m_srcCurView != null)
            {
                foreach (VideoWindowFrameworkElement element in this.m_srcCurView.VideoWindows)
                {
                    if (element.IsSelected)
                    {
                        collection.Add(element);
                    }
                }
            }
            return collection;
        }

        /// <summary>
        /// Builds a fresh layout-model window for each selected window whose VideoWindowId matches
        /// an entry in the current layout's window list. Size and position come from the live
        /// element's Width, Height and Margin; every other field is copied from the stored entry.
        /// </summary>
        public Collection<LYT.LYT_VideoWindow> GetSelectedVWObjects()
        {
            Collection<LYT.LYT_VideoWindow> collection = new Collection<LYT.LYT_VideoWindow>();
            try
            {
                Grid content = (Grid) this.m_srcCurView.Content;
                Collection<LYT.LYT_VideoWindow> collection2 = new Collection<LYT.LYT_VideoWindow>();
                LYT.LYT_Layout layout = this.GetCurrentLayout();
                if (layout != null)
                {
                    LYT.LYT_StaticLayout layout2 = layout as LYT.LYT_StaticLayout;
                    if (layout2 != null)
                    {
                        // Only static and dynamic layouts supply a list. For any other layout type
                        // collection2 stays empty and no windows are returned.
                        collection2 = ((LYT.LYT_Layout) layout2).VideoWindowList;
                    }
                    LYT.LYT_DynamicLayout layout3 = layout as LYT.LYT_DynamicLayout;
                    if (layout3 != null)
                    {
                        collection2 = ((LYT.LYT_Layout) layout3).VideoWindowList;
                    }
                    for (int i = 0; i < content.Children.Count; i++)
                    {
                        if (content.Children[i] is VideoWindowFrameworkElement)
                        {
                            VideoWindowFrameworkElement element2 = (VideoWindowFrameworkElement) content.Children[i];
                            if (element2.IsSelected)
                            {
                                // A selected window with no matching id is left out, and the break
                                // stops at the first match.
                                for (int j = 0; j < collection2.Count; j++)
                                {
                                    LYT.LYT_VideoWindow window2 = collection2[j];
                                    if (element2.VideoWindowId == window2.Id)
                                    {
                                        LYT.LYT_VideoWindow item = new LYT.LYT_VideoWindow();
                                        CMN.VwrSize size = new CMN.VwrSize();
                                        size.Height = element2.Height;
                                        size.Width = element2.Width;
                                        item.VideoSize = size;
                                        CMN.Position position = new CMN.Position();
                                        position.X = element2.Margin.Left;
                                        position.Y = element2.Margin.Top;
                                        item.Position = position;
                                        item.MainWindowId = element2.MainWindowId;
                                        item.CameraID = window2.CameraID;
                                        item.Id = window2.Id;
                                        item.Mode = window2.Mode;
                                        item.Resolution = window2.Resolution;
                                        item.SsgID = window2.SsgID;
                                        item.StartTime = window2.StartTime;
                                        item.TimeCode = window2.TimeCode;
                                        item.VideoFormat = window2.VideoFormat;
                                        item.HostName = window2.HostName;
                                        item.Port = window2.Port;
                                        item.SsgName = window2.SsgName;
                                        collection.Add(item);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return collection;
        }

        /// <summary>
        /// Counts windows for one camera in tab tabIdx. With no tab control the current view is
        /// counted instead and tabIdx is ignored. An index outside the tab range is not caught
        /// here.
        /// </summary>
        public int GetVideoWindowCountInTab(string ssgId, string camId, int tabIdx)
        {
            int num = 0;
            LayoutScrollViewer viewer = null;
            if (this.m_tabControl == null)
            {
                viewer = this.m_srcCurView;
            }
            else
            {
                // The first ScrollViewer child of the tab's Grid is taken and cast to
                // LayoutScrollViewer.
                foreach (UIElement element in ((Grid) ((TabItem) this.m_tabControl.Items[tabIdx]).Content).Children)
                {
                    if (element is ScrollViewer)
                    {
                        viewer = (LayoutScrollViewer) element;
                        break;
                    }
                }
            }
            if (viewer != null)
            {
                Grid content = (Grid) viewer.Content;
                if (content != null)
                {
                    foreach (UIElement element2 in content.Children)
                    {
                        if (element2 is VideoWindowFrameworkElement)
                        {
                            VideoWindowFrameworkElement element3 = element2 as VideoWindowFrameworkElement;
                            if ((string.Compare(element3.CamId, camId) == 0) && (string.Compare(element3.SsgId, ssgId) == 0))
                            {
                                num++;
                            }
                        }
                    }
                }
            }
            return num;
        }

        public int GetVWCount()
        {
            return this.m_srcCurView.VideoWindows.Count;
        }

        /// <summary>
        /// Counts all windows in one tab, found the same way as in GetVideoWindowCountInTab. Any
        /// exception is swallowed and the count reached so far, usually 0, is returned.
        /// </summary>
        public int GetVWCountInTab(int tabIdx)
        {
            int num = 0;
            try
            {
                LayoutScrollViewer viewer = null;
                if (this.m_tabControl == null)
                {
                    viewer = this.m_srcCurView;
                }
                else
                {
                    foreach (UIElement element in ((Grid) ((TabItem) this.m_tabControl.Items[tabIdx]).Content).Children)
                    {
                        if (element is ScrollViewer)
                        {
                            viewer = (LayoutScrollViewer) element;
                            break;
                        }
                    }
                }
                if (viewer != null)
                {
                    Grid content = (Grid) viewer.Content;
                    if (content != null)
                    {
                        foreach (UIElement element2 in content.Children)
                        {
                            if (element2 is VideoWindowFrameworkElement)
                            {
                                num++;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return num;
        }

        /// <summary>
        /// Returns the index of the first active layout with this name and logical path, or -1 when
        /// none matches.
        /// </summary>
        public int FindInActiveList(string name, LYT.LYT_LogicalPath logicalPath)
        {
            for (int i = 0; i < this.m_activeLytList.Count; i++)
            {
                CMN.ActiveLayout layout = this.m_activeLytList[i];
                if ((string.Compare(name, layout.Name) == 0) && (logicalPath == layout.LogicalPath))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns how many active entries refer to the layout, not a bool. Types 0 and 1 are
        /// matched on the entry's own name and path. Other types are matched on their embedded
        /// Layout, and entries whose Layout is null are skipped.
        /// </summary>
        public int IsOpenEditMoreThanOnce(string name, LYT.LYT_LogicalPath logicalPath)
        {
            int num = 0;
            foreach (CMN.ActiveLayout layout in this.m_activeLytList)
            {
                if ((layout.Type == 0) || (layout.Type == 1))
                {
                    if ((string.Compare(name, layout.Name) == 0) && (logicalPath == layout.LogicalPath))
                    {
                        num++;
                    }
                }
                else if ((layout.Layout != null) && (string.Compare(name, layout.Layout.Name) == 0))
                {
                    if (logicalPath == layout.Layout.LogicalPath)
                    {
                        num++;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Flows windows left to right in child order from (0,0), wrapping to the next row at the
        /// main window width. Window sizes are left unchanged, and any exception ends the pass
        /// silently.
        /// </summary>
        public void ReArrangeVideoWindows(LYT.LYT_DynamicLayout objDynamic)
        {
            try
            {
                if (objDynamic != null)
                {
                    System.Drawing.Size size = ((LYT.LYT_Layout) objDynamic).Grid.Size;
                    int width = size.Width;
                    int height = ((LYT.LYT_Layout) objDynamic).Grid.Size.Height;
                    int num3 = 0;
                    int num4 = 0;
                    Grid content = (Grid) this.m_srcCurView.Content;
                    for (int i = 0; i < content.Children.Count; i++)
                    {
                        VideoWindowFrameworkElement element = content.Children[i] as VideoWindowFrameworkElement;
                        if (element != null)
                        {
                            // The wrap test uses the window's own width, but x advances by the
                            // cell width. With cells of 320 and a limit of 1000, windows land at x
                            // 0, 320 and 640, and the fourth wraps because 960 + 320 exceeds 1000.
                            if ((num3 + ((int) element.Width)) > this.GetMainWindowWidthCallback())
                            {
                                num4 += height;
                                num3 = 0;
                            }
                            Thickness thickness = new Thickness();
                            thickness.Top = num4;
                            thickness.Left = num3;
                            element.Margin = thickness;
                            num3 += width;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Cleans up every window in the given view and may disconnect cameras. It then clears the
        /// camera list, refreshes the status bar, deletes events for the cameras that were removed
        /// and readjusts the grid size.
        /// </summary>
        public void RemoveAllVW(LayoutScrollViewer layout, bool shouldDisconnectCamera)
        {
            int hashCode = this.GetHashCode();
            // The hash code tags both log lines so start and end entries from one manager can be
            // paired.
            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_DEBUG, "RemoveAllVW(" + hashCode + ") {Remove all Video window started.}");
            Collection<EVT.GroupCameraIds> collection = new Collection<EVT.GroupCameraIds>();
            for (int i = 0; i < layout.VideoWindows.Count; i++)
            {
                string camId;
                VideoWindowFrameworkElement win = layout.VideoWindows[i];
                if (win != null)
                {
                    string ssgId = win.SsgId;
                    camId = win.CamId;
                    CleanUpVideoWindow(layout, win, true);
                    // Stepping i back means the loop re-reads the same index, so it moves forward
                    // only as windows leave layout.VideoWindows; a null entry is stepped over.
                    i--;
                    EVT.GroupCameraIds camIds = new EVT.GroupCameraIds(ssgId, camId);
                    // Each camera pair is gathered once, so DeleteCameraEvents gets a list without
                    // duplicates, as judged by GroupCameraIds equality.
                    if (!collection.Contains(camIds))
                    {
                        collection.Add(camIds);
                    }
                    // A camera is disconnected only when asked for, and only if no window left in
                    // the current view, m_srcCurView, still shows it; that view may differ from
                    // the layout argument.
                    if (!this.IsCameraStillOnLayout(this.m_srcCurView, ssgId, camId))
                    {
                        if (shouldDisconnectCamera)
                        {
                            VVM.VVM_VideoMngr.GetInstance().DisconnectCameraObject(ssgId, camId);
                        }
                    }
                }
            }
            this.m_camOnLayoutList.Clear();
            this.RefreshStatusBar(CMN.StatusBarItem.VIDEO_WINDOW_COUNT);
            this.DeleteCameraEvents(collection);
            this.RefreshStatusBar(CMN.StatusBarItem.DisplayedEvents);
            this.AutoAdjustLayoutGridSize();
            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_DEBUG, "RemoveAllVW(" + hashCode + ") {Remove all Video window ended.}");
        }

        /// <summary>
        /// Empties the player's window list and camera filter before dropping it from the manager's
        /// list; a null player is ignored.
        /// </summary>
        public void RemoveDynamicPlayerInList(DynamicLayoutPlayer dlPlayer)
        {
            if (dlPlayer != null)
            {
                dlPlayer.DynVWList.Clear();
                dlPlayer.RemoveFilterCameraCollection();
                this.m_DynamicLayoutPlayerList.Remove(dlPlayer);
            }
        }

        /// <summary>
        /// The icon is picked from the current item's type; the temporary Image only carries the
        /// Source, and nothing changes when there is no current tab item.
        /// </summary>
        public void SetLayoutTabIcon()
        {
            int curItemType = this.GetCurItemType();
            Image image = new Image();
            image.Source = this.GetImageSourceForTabIcon(curItemType);
            if (this.m_tabCurTabItem != null)
            {
                this.m_tabCurTabItem.controlImageTabIcon.Source = image.Source;
            }
        }

        public void SetPropertiesInfo(string csId, string ssgId, CMN.Position pos)
        {
            ViewerUIUtilities.GetCurMainWindow().SelId = csId;
            ViewerUIUtilities.GetCurMainWindow().SelSsgId = ssgId;
            ViewerUIUtilities.GetCurMainWindow().Pos = pos;
        }

        public void SetRefreshStatusBarCallBack(RefreshStatusBarHandler refresh)
        {
            // The stored delegate wraps the handler's Invoke, so it calls whatever that delegate
            // instance called when this was set.
            this.RefreshStatusBar = new RefreshStatusBarHandler(refresh.Invoke);
        }

        public void SetGetMainWindowWidthCallBack(GetMainWindowWidthHandler handler)
        {
            this.GetMainWindowWidth = new GetMainWindowWidthHandler(handler.Invoke);
        }

        /// <summary>
        /// Selects the tab at index in every case. The two index fields are updated only when a tab
        /// item has focus and the main window is minimized; any other case resets both to -1.
        /// </summary>
        public void SetSelectedTab(int index)
        {
            if (this.m_tabControl != null)
            {
                bool flag = false;
                foreach (LayoutTabItem item in this.m_tabControl.Items)
                {
                    if (item.IsFocused)
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag)
                {
                    MainWindow curMainWindow = ViewerUIUtilities.GetCurMainWindow();
                    if (curMainWindow.WindowState == WindowState.Minimized)
                    {
                        // m_tabControlIndex keeps the selection requested while minimized, and
                        // m_tabControlIndexOfMin keeps the tab that was selected before the first
                        // change.
                        this.m_tabControlIndex = index;
                        if (this.m_tabControl.SelectedIndex == index)
                        {
                            if (this.m_tabControlIndexOfMin == -1)
                            {
                                this.m_tabControlIndex = -1;
                            }
                        }
                        else if (this.m_tabControlIndexOfMin == -1)
                        {
                            // Example: with tab 1 selected, a call with 3 stores pending 3 and
                            // original 1. A later call with 1 finds the original again and clears
                            // both fields.
                            this.m_tabControlIndexOfMin = this.m_tabControl.SelectedIndex;
                        }
                        else if (this.m_tabControlIndexOfMin == index)
                        {
                            this.m_tabControlIndex = -1;
                            this.m_tabControlIndexOfMin = -1;
                        }
                    }
                    else
                    {
                        this.m_tabControlIndex = -1;
                        this.m_tabControlIndexOfMin = -1;
                    }
                }
                else
                {
                    this.m_tabControlIndex = -1;
                    this.m_tabControlIndexOfMin = -1;
                }
                this.m_tabControl.SelectedIndex = index;
            }
        }

        public void StopAllLiveVideo()
        {
            Grid content = (Grid) this.m_srcCurView.Content;
            for (int i = 0; i < content.Children.Count; i++)
            {
                VideoWindowFrameworkElement element = content.Children[i] as VideoWindowFrameworkElement;
                if (element != null)
                {
                    element.StopLiveVideo();
                    element.StopPlaybackVideo();
                }
            }
        }

        public void StoreCurrentVideoWindowFormat()
        {
            Grid grid = (Grid) this.m_srcCurView.Content;
            VVM.VVM_VideoMngr instance = VVM.VVM_VideoMngr.GetInstance();
            foreach (UIElement element2 in grid.Children)
            {
                if (element2 is VideoWindowFrameworkElement)
                {
                    VideoWindowFrameworkElement element3 = element2 as VideoWindowFrameworkElement;
                    if (element3 != null)
                    {
                        instance.StorePrevVideoFormat(element3.SsgId + element3.CamId, element3.GetMainWindowId());
                    }
                }
            }
        }

        /// <summary>
        /// Moves one step up m_zoomLevels, stopping at the last entry. The scale is set as a
        /// LayoutTransform so the grid is measured again at the new size. Button state and grid
        /// size are refreshed even when the level did not change.
        /// </summary>
        public void ZoomInCurrentScrollViewer()
        {
            if (this.m_srcCurView.CurrentIdxZoomLevel < (this.m_zoomLevels.Length - 1))
            {
                this.m_srcCurView.CurrentIdxZoomLevel++;
                this.m_srcCurView.controlGridTabLayout.LayoutTransform = new ScaleTransform(this.m_zoomLevels[this.m_srcCurView.CurrentIdxZoomLevel], this.m_zoomLevels[this.m_srcCurView.CurrentIdxZoomLevel]);
            }
            this.SetZoomBtnEnableState(this.m_srcCurView.CurrentIdxZoomLevel);
            this.AutoAdjustLayoutGridSize();
        }

        /// <summary>
        /// Moves one step down, stopping at index 0, then refreshes button state and grid size just
        /// as zooming in does.
        /// </summary>
        public void ZoomOutCurrentScrollViewer()
        {
            if (this.m_srcCurView.CurrentIdxZoomLevel > 0)
            {
                this.m_srcCurView.CurrentIdxZoomLevel--;
                this.m_srcCurView.controlGridTabLayout.LayoutTransform = new ScaleTransform(this.m_zoomLevels[this.m_srcCurView.CurrentIdxZoomLevel], this.m_zoomLevels[this.m_srcCurView.CurrentIdxZoomLevel]);
            }
            this.SetZoomBtnEnableState(this.m_srcCurView.CurrentIdxZoomLevel);
            this.AutoAdjustLayoutGridSize();
        }

        /// <summary>
        /// Resets to the first entry of m_zoomLevels whatever the current level is, then refreshes
        /// button state and grid size.
        /// </summary>
        public void ZoomToActualSizeCurrentScrollViewer()
        {
            this.m_srcCurView.CurrentIdxZoomLevel = 0;
            this.m_srcCurView.controlGridTabLayout.LayoutTransform = new ScaleTransform(this.m_zoomLevels[this.m_srcCurView.CurrentIdxZoomLevel], this.m_zoomLevels[this.m_srcCurView.CurrentIdxZoomLevel]);
            this.SetZoomBtnEnableState(this.m_srcCurView.CurrentIdxZoomLevel);
            this.AutoAdjustLayoutGridSize();
        }

        /// <summary>
        /// The first flag is false only at the last level and the second false only at level 0;
        /// both are true between. A single-entry level array takes the first branch, because index
        /// 0 is then the last index.
        /// </summary>
        private void SetZoomBtnEnableState(int zoomLevelIndex)
        {
            if (zoomLevelIndex >= (this.m_zoomLevels.Length - 1))
            {
                this.SetZoomBtnState(false, true);
                this.m_srcCurView.SetCtmZoomEnableState(false, true);
            }
            else if (zoomLevelIndex <= 0)
            {
                this.SetZoomBtnState(true, false);
                this.m_srcCurView.SetCtmZoomEnableState(true, false);
            }
            else
            {
                this.SetZoomBtnState(true, true);
                this.m_srcCurView.SetCtmZoomEnableState(true, true);
            }
        }
    }
}
