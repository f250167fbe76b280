/*
 * Hosts the layout grid of video windows inside a scroll viewer and handles the user's work on it:
 * dropping cameras to create windows, rubber-band selection, the grid-type and layout context
 * menus, and a zoom slider that drives camera zoom for a single selected window. Most actions are
 * passed to the layout UI manager of the current main window, which the handlers look up again on
 * each call. The class keeps its own list of windows, a per-camera count of selected windows, a
 * lock-guarded list of camera id pairs and a cached snapshot of one selected window's playback
 * state. Adding or removing a window updates the grid children, the window list and the id-pair
 * list together. Rubber-band selection needs the order button down, move, button up: down records
 * the start point, move draws the rectangle while the mouse is captured, and up selects the
 * windows it encloses and releases the capture.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;


using CMN               = ViewerComm.CMN;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for LayoutScrollViewer.xaml
    /// </summary>
    public sealed partial class LayoutScrollViewer : ScrollViewer
    {
        #region Data

        private const int FILE_LYT          = 0;
        private const int FILE_DYNLYT       = 1;
        private const int FILE_LYTSEQ       = 2;

        /// <summary>
        /// Module name passed to the log manager with the messages written in OnGridDrop.
        /// </summary>
        private const string __MODULE_NAME__    = "VR Main";

        /// <summary>
        /// Set by a left-button press on empty grid space and cleared on button release;
        /// OnMouseMove draws the rubber band only while it is true.
        /// </summary>
        private bool m_isMouseInsideGrid = false;
        
        /// <summary>
        /// Start and current corners of the rubber band, both taken relative to the current view's
        /// grid.
        /// </summary>
        private Point m_pointDragStart = new Point();
        private Point m_pointDragEnd = new Point();

        /// <summary>
        /// Only stored and returned through CurrentIdxZoomLevel; no logic in this class reads it.
        /// </summary>
        private int                             m_currentIdxZoomLevel;

        /// <summary>
        /// One entry per video window added, so the same group/camera pair appears once for each
        /// window that shows it; GetIdPairs removes the repeats when it builds its copy.
        /// </summary>
        private System.Collections.ObjectModel.Collection<EVT.GroupCameraIds> m_idPairs;
        /// <summary>
        /// Guards every read and write of m_idPairs.
        /// </summary>
        private object                                  m_idPairsLock;

        /// <summary>
        /// One entry per group/camera pair with the number of selected windows showing that camera;
        /// UpdateSelectedVWList keeps the counts, and ResetSelectedVW replaces the whole list.
        /// </summary>
        private List<CMN.GroupCamCount>         m_selectedVideoWindows;
        private Collection<int>                 m_selectedVideoWindowIDs;
        /// <summary>
        /// Mirrors the video windows in controlGridTabLayout; AddVideoWindow and RemoveVideoWindow
        /// change both together.
        /// </summary>
        private Collection<VideoWindowFrameworkElement> m_videoWindows;

        /// <summary>
        /// Snapshot of the selected window's live/playback state; its IsSet flag tells whether the
        /// other values were filled in since the last reset.
        /// </summary>
        private VWInfo              m_selectedVW;

        #endregion Data

        #region Public Interface
        /// <summary>
        /// Wraps the live list rather than copying it, so later adds and removes show through;
        /// callers can read it but not change it.
        /// </summary>
        public ReadOnlyCollection<VideoWindowFrameworkElement> VideoWindows
        {
            get
            {
                return new ReadOnlyCollection<VideoWindowFrameworkElement>(m_videoWindows);
            }
        }

        /// <summary>
        /// Returns the mutable collection itself, so callers that change it change this viewer's
        /// state; SetFirstSelectedVideoWindow reads its first entry.
        /// </summary>
        public Collection<int> SelVwIDs
        {
            get
            {
                return m_selectedVideoWindowIDs;
            }
        }

        public Brush LayoutBackground
        {
            get
            {
                return controlGridTabLayout.Background;
            }

            set
            {
                controlGridTabLayout.Background = value;
            }
        }

        public Grid LayoutGrid
        {
            get
            {
                return controlGridTabLayout;
            }
        }

        public int CurrentIdxZoomLevel
        {
            get
            {
                return m_currentIdxZoomLevel;
            }

            set
            {
                m_currentIdxZoomLevel = value;
            }

        }
        
        public List<CMN.GroupCamCount> SelVWList
        {
            get
            {
                return m_selectedVideoWindows;
            }
        }
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Constructor of LayoutScrollViewer class.
        /// </summary>
        public LayoutScrollViewer()
        {
            // The designer check below skips every runtime set-up, so in design mode the
            // collections stay null and the menu tags, context menu and slider handlers are never
            // set.
            InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Gives each grid menu item its grid type as Tag, which OnGridSelectionClick later
                // unboxes.
                InitializeLayoutGridRelatedItems();

                controlScrollViewerLayout.ContextMenu = controlContextMenu001;

                m_selectedVideoWindows = new List<CMN.GroupCamCount>();

                InitializeZoomSliderEventHandlers();

                m_videoWindows = new Collection<VideoWindowFrameworkElement>();
                m_selectedVideoWindowIDs = new Collection<int>();
                m_idPairs = new Collection<EVT.GroupCameraIds>();
                m_idPairsLock = new object();
            }
        }
        #endregion Constructor(s)

        #region Initialization
        /// <summary>
        /// Hooks the zoom slider's callbacks to this class: value change, wheel, zoom-in and
        /// zoom-out presses, and stop. Each is set by assignment, so any handler set earlier is
        /// replaced.
        /// </summary>
        private void InitializeZoomSliderEventHandlers()
        {
            controlZoomSlider.ValueChanged = new RoutedEventHandler(OnValueChanged);
            controlZoomSlider.MouseWheelScroll = new MouseWheelEventHandler(OnMouseWheelScroll);
            controlZoomSlider.ZoomInPressed = new RoutedEventHandler(OnZoomInPressed);
            controlZoomSlider.ZoomOutPressed = new RoutedEventHandler(OnZoomOutPressed);
            controlZoomSlider.ZoomStop = new RoutedEventHandler(OnStopCommand);
        }

        /// <summary>
        /// Each Tag carries the grid type that OnGridSelectionClick switches on; a menu item routed
        /// there without a Tag would fail the unboxing cast.
        /// </summary>
        private void InitializeLayoutGridRelatedItems()
        {
            MenuItemNoneInLayoutScrollViewer.Tag = CMN.GridType.GridType_None;
            MenuItemAlignmentInLayoutScrollViewer.Tag = CMN.GridType.GridType_Alignment;
            MenuItemSmallInLayoutScrollViewer.Tag = CMN.GridType.GRID_SMALL;
            MenuItemMediumInLayoutScrollViewer.Tag = CMN.GridType.GRID_MEDIUM;
            MenuItemLargeInLayoutScrollViewer.Tag = CMN.GridType.GRID_LARGE;
            MenuItemSmall16x9InLayoutScrollViewer.Tag = CMN.GridType.GRID_16X9_SMALL;
            MenuItemMedium16x9InLayoutScrollViewer.Tag = CMN.GridType.GRID_16X9_MEDIUM;
            MenuItemLarge16x9InLayoutScrollViewer.Tag = CMN.GridType.GRID_16X9_LARGE;
            MenuItemCustomInLayoutScrollViewer.Tag = CMN.GridType.Custom;
        }
        #endregion Initialization

        #region Event Handling
        /// <summary>
        /// When a scroll bar is not shown there is nothing to scroll along that axis, so the offset
        /// is reset to the left or top edge and content cannot stay shifted out of view.
        /// </summary>
        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (ComputedHorizontalScrollBarVisibility != Visibility.Visible)
            {
                ScrollToLeftEnd();
            }

            if (ComputedVerticalScrollBarVisibility != Visibility.Visible)
            {
                ScrollToTop();
            }
        }

        /// <summary>
        /// Turns the wheel into camera zoom only when exactly one window is selected, its camera
        /// allows control and the slider is visible; otherwise the event stays unhandled and
        /// scrolls the viewer as usual.
        /// </summary>
        private void OnMouseWheelScroll(object sender, MouseWheelEventArgs e)
        {
            if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1)
            {
                string currentSsgId = ViewerUIUtilities.GetCurMainWindow().SelSsgId;
                string currentCamId = ViewerUIUtilities.GetCurMainWindow().SelId;
                if (VVM.VVM_VideoMngr.GetInstance().HasCameraControl(currentSsgId, currentCamId) == true)
                {
                    if (controlZoomSlider.Visibility == Visibility.Visible)
                    {
                        // The helper computes the new value from the slider and the wheel delta;
                        // setting the slider raises its value change, which sends the zoom through
                        // OnValueChanged.
                        controlZoomSlider.SliderControl.Value = ViewerUIUtilities.AdjustZoomLevel(controlZoomSlider.SliderControl, e);
                        // Marked handled so the same wheel turn does not also scroll the layout.
                        e.Handled = true;
                    }
                }
            }
        }
        #endregion Event Handling

        #region Update VW and VW List
        /// <summary>
        /// Keeps a count of selected windows per group/camera pair, so a camera shown in two
        /// windows stays listed until both are deselected. Example: selecting two windows of one
        /// camera brings its count to two; deselecting one leaves one and keeps the entry;
        /// deselecting the other reaches zero and drops it.
        /// </summary>
        public void UpdateSelectedVWList(string ssgId, string camId, bool isSelected)
        {
            CMN.GroupCamCount newSelVW = new CMN.GroupCamCount(ssgId, camId);

            // Finds an existing entry for the same pair through the comparer's Match, or -1 when
            // there is none.
            int index = m_selectedVideoWindows.FindIndex(new CMN.VWListComparer(newSelVW).Match);

            // Despite its name this flag becomes true when the list already held entries before
            // the update; SetFirstSelectedVideoWindow below runs only when it is false, that is
            // when the list was empty.
            bool noneSelectedVWsBeforeUpdate = false;

            if (m_selectedVideoWindows.Count > 0)
            {
                noneSelectedVWsBeforeUpdate = true;
            }

            if (isSelected == true)
            {
                if (index == -1)
                {
                    newSelVW.Count = newSelVW.Count + 1;
                    m_selectedVideoWindows.Add(newSelVW);
                }
                else
                {
                    // The entry is taken out, its count raised, and written back at the same
                    // index, so the list keeps its order.
                    newSelVW = m_selectedVideoWindows[index];
                    newSelVW.Count = newSelVW.Count + 1;
                    m_selectedVideoWindows.RemoveAt(index);
                    m_selectedVideoWindows.Insert(index, newSelVW);
                }

                // Only the change from no selected cameras to one selected camera marks a
                // first-selected window.
                if (noneSelectedVWsBeforeUpdate == false)
                {
                    SetFirstSelectedVideoWindow();
                }
            }
            else
            {
                // Deselecting a pair that is not in the list does nothing.
                if (index != -1)
                {
                    newSelVW = m_selectedVideoWindows[index];
                    newSelVW.Count = newSelVW.Count - 1;
                    m_selectedVideoWindows.RemoveAt(index);
                    // An entry whose count reaches zero is not put back, which removes the camera
                    // from the list.
                    if (newSelVW.Count > 0)
                    {
                        m_selectedVideoWindows.Insert(index, newSelVW);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the window whose id matches the first entry of SelVwIDs; with an empty SelVwIDs or
        /// no matching window nothing changes, and windows already marked are not cleared here.
        /// </summary>
        public void SetFirstSelectedVideoWindow()
        {
            if (SelVwIDs.Count > 0)
            {
                foreach (VideoWindowFrameworkElement vw in VideoWindows)
                {
                    if (vw.VideoWindowId == SelVwIDs[0])
                    {
                        vw.IsFirstSelected = true;
                        break;
                    }
                }
            }
        }
        #endregion

        #region Drag and Drop
        /// <summary>
        /// Public entry point that forwards to the private drop handler, so code elsewhere can
        /// route drop events into this viewer.
        /// </summary>
        public void GridDropEventInLytScrollViewer(object sender, DragEventArgs e)
        {
            OnGridDrop(sender, e);
        }

        /// <summary>
        /// Turns dropped video window descriptions into windows on the current static layout,
        /// placing them as a cascade and stopping at 32 windows in total. Dynamic layouts refuse
        /// the drop with a warning.
        /// </summary>
        private void OnGridDrop(object sender, DragEventArgs e)
        {
            LYT.LYT_StaticLayout curStaticLyt = null;
            LayoutUIMngr curLytUIMngr = null;

            ReadOnlyCollection<MainWindow> allMainWindows = ViewerUIUtilities.GetAllMainWindows();

            // Drops that carry no collection of video window descriptions are ignored and left
            // unhandled.
            Collection<LYT.LYT_VideoWindow> dataContext = e.Data.GetData(typeof(Collection<LYT.LYT_VideoWindow>)) as Collection<LYT.LYT_VideoWindow>;
            if (dataContext != null)
            {
                for (int i = 0; i < allMainWindows.Count; i++)
                {
                    // Uses the main window that contains this viewer, not the current one, and
                    // brings it to the front so the drop works on that window's layout.
                    if (allMainWindows[i].IsAncestorOf(this))
                    {
                        curLytUIMngr = allMainWindows[i].LytUIMngr;
                        allMainWindows[i].Activate();
                        break;
                    }
                }

                if (curLytUIMngr != null)
                {
                    // A running layout sequence is paused first so it does not switch layouts
                    // while windows are added.
                    curLytUIMngr.PauseCurrentLytSeq();
                    curStaticLyt = curLytUIMngr.GetCurrentLayout() as LYT.LYT_StaticLayout;

                    if (curStaticLyt != null)
                    {
                        int prevVWCount = VideoWindows.Count;
                        bool isExceedingMaximum = false;

                        // Existing windows plus dropped ones; after the loop this total decides
                        // whether the user is shown the limit message or it is only logged.
                        prevVWCount = VideoWindows.Count + dataContext.Count;
                        double offset = 0.0;
                        
                        // The drop point is relative to the layout grid; CheckBounds shifts it up
                        // and left so it ends up near the middle of the new window.
                        double x = e.GetPosition(controlGridTabLayout).X + offset;
                        double y = e.GetPosition(controlGridTabLayout).Y + offset;

                        Thickness thick = new Thickness();
                        thick.Left = x;
                        thick.Top = y;
                        CheckBounds(ref thick, 0.0);

                        x = thick.Left;
                        y = thick.Top;

                        // Tells the camera selector, when it exists, how many windows there were
                        // before the drop.
                        if (CameraSelector.HasInstance()) CameraSelector.VideoWindowCount = VideoWindows.Count;

                        foreach (LYT.LYT_VideoWindow videoWindow in dataContext)
                        {
                            // The limit is checked before each add, so a drop that would pass 32
                            // windows adds only up to 32 and skips the rest.
                            if (VideoWindows.Count >= 32)
                            {
                                ViewerUIUtilities.DeleteRubberband((Grid)this.Content, -1);
                                break;
                            }

                            // Update Layout Core object
                            videoWindow.Id = curStaticLyt.GetUniqueId();

                            // Each window lands 20 units further right and down than the one
                            // before. Example: bounds-checked point (340, 0) places the first
                            // window at (340, 0), the second at (360, 20), the third at (380, 40).
                            CMN.Position newPos = new CMN.Position();
                            newPos.X = x + offset;
                            newPos.Y = y + offset;

                            videoWindow.Position = newPos;
                            
                            // The layout model and its modified status are updated before the
                            // on-screen window is made, so the model holds the window under the
                            // same new id that the element gets below.
                            curStaticLyt.AddVW(videoWindow);
                            curLytUIMngr.SetCurrentLytStatus(true, CMN.LayoutStatus.MODIFIED);

                            // New windows start at 320 by 240, the same size the rubber band is
                            // drawn at during drag-over.
                            VideoWindowFrameworkElement vw = new VideoWindowFrameworkElement(videoWindow.SsgID, videoWindow.CameraID, 320.0, 240.0, true, false, false);

                            // Assign a Identifier for Automation/UI Testing Reference
                            vw.VideoWindowId = videoWindow.Id;
                            vw.Resolution = videoWindow.Resolution;

                            Thickness thickNew = new Thickness();
                            thickNew.Top = y + offset;
                            thickNew.Left = x + offset;
                            vw.Margin = thickNew;

                            // Passing false marks this as a user add rather than a layout load, so
                            // AddVideoWindow may request the camera's events.
                            AddVideoWindow(vw, false);
                            curLytUIMngr.AddToLayoutCamList(videoWindow.SsgID + videoWindow.CameraID);
                            // Removes the drag-preview rectangle once the windows are placed.
                            ViewerUIUtilities.DeleteRubberband((Grid)this.Content, -1);

                            offset += 20.0;
                        }

                        // Example: with 30 windows and 3 dropped, the total is 33, only 2 are
                        // added, and the user sees the limit message. With 30 and 2 dropped, the
                        // total is exactly 32, all are added, and the limit is only logged.
                        isExceedingMaximum = (VideoWindows.Count >= 32);
                        if (isExceedingMaximum == true)
                        {
                            if (prevVWCount > 32)
                            {
                                MessageDisplayer.ExceededMaximumVideoWindows(ViewerUIUtilities.GetCurMainWindow());

                                var message = string.Format("Cannot display any more video windows because there are already {0} displayed.", 32);
                                VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.LOG_INFO, __MODULE_NAME__, message);
                            }
                            else
                            {
                                var message = string.Format("There are already {0} video windows.", 32);
                                VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.LOG_INFO, __MODULE_NAME__, message);
                            }
                        }

                        // Resizes the grid so the new windows fit, also when some were skipped at
                        // the limit.
                        curLytUIMngr.AutoAdjustLayoutGridSize();
                    }
                    else
                    {
                        // Dropping on a non-static layout clears the preview and shows the
                        // warning; nothing is added.
                        ViewerUIUtilities.DeleteRubberband((Grid)this.Content, -1);
                        System.Windows.Forms.MessageBox.Show(App.Current.FindResource("MsgCannotAddVWToDynamicLayout").ToString(), App.Current.FindResource("MsgProductName").ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    }

                    // Set for any drop that reached a layout manager, whether windows were added
                    // or refused.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Adds the element to the window list, the grid and the id-pair list, then sets its
        /// automation id from its Uid and client id. When the camera is new to the layout and the
        /// call is not part of loading a layout, it also asks the timeline for the camera's events.
        /// </summary>
        public void AddVideoWindow(VideoWindowFrameworkElement videoWindow, bool isLoadingLayout)
        {
            string vwClientId = string.Empty;
            string originalUid = string.Empty;
            string newUid = string.Empty;
            int lastVwDelimiter = 0;

            // Queried before the window is added below, so the answer comes from the layout as it
            // was before this window.
            bool hasCameraStillOnLayout = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.IsCameraStillOnLayout(this, videoWindow.SsgId, videoWindow.CamId);
                        
            m_videoWindows.Add(videoWindow);
            controlGridTabLayout.Children.Add(videoWindow);
            AddVideoWindowIdPair(videoWindow.SsgId, videoWindow.CamId);

            // The Uid is read only after SetClientId runs, so it holds the value that call
            // produced.
            videoWindow.SetClientId();
            vwClientId = videoWindow.GetValue(UIElement.UidProperty).ToString();

            // If contains underscore, then strip the ClientId.  Else it's not a composite UID.
            if (vwClientId.Contains("_"))
            {
                // Only the text after the last underscore is dropped. Example: "Cam_A_old" becomes
                // "Cam_A", and with client id "7" the automation id becomes "Cam_A_7". A Uid
                // without an underscore is kept whole and gets the suffix added.
                lastVwDelimiter = vwClientId.LastIndexOf("_");
                originalUid = vwClientId.Substring(0, lastVwDelimiter);
            }
            else
            {
                originalUid = vwClientId;
            }

            string currentClientID = videoWindow.GetVWClientID();
            newUid = originalUid + "_" + currentClientID;

            AutomationProperties.SetAutomationId(videoWindow, newUid);

            if (!hasCameraStillOnLayout && !isLoadingLayout)
            {
                // Get the Log for the camera
                ViewerUIUtilities.GetCurMainWindow().TimelineUI.GetTimelineMngr().RequestCameraEvents(videoWindow.SsgId, videoWindow.CamId);
            }
        }

        /// <summary>
        /// Does nothing for an element that is not a child of the layout grid, so the window list
        /// and id pairs are changed only for windows actually shown.
        /// </summary>
        public void RemoveVideoWindow(VideoWindowFrameworkElement videoWindow)
        {
            if (controlGridTabLayout.Children.Contains(videoWindow))
            {
                m_videoWindows.Remove(videoWindow);
                controlGridTabLayout.Children.Remove(videoWindow);
                RemoveVideoWindowIdPair(videoWindow.SsgId, videoWindow.CamId);
            }
        }

        /// <summary>
        /// Takes both the callout and its pointer image off the grid; removing an element that is
        /// not a child leaves the grid unchanged.
        /// </summary>
        public void RemoveCallout(Image pointer, Callout callout)
        {
            controlGridTabLayout.Children.Remove(pointer);
            controlGridTabLayout.Children.Remove(callout);
        }

        /// <summary>
        /// Removing the window and adding it again puts it last among the grid's children, which
        /// draws it over the others when their z-index is the same.
        /// </summary>
        public void BringVWToFront(VideoWindowFrameworkElement videoWindow)
        {
            if (controlGridTabLayout.Children.Contains(videoWindow))
            {
                controlGridTabLayout.Children.Remove(videoWindow);
                controlGridTabLayout.Children.Add(videoWindow);
            }
        }

        public void GridDragOverEventInLytScrollViewer(object sender, DragEventArgs e)
        {
            OnGridDragOver(sender, e);
        }

        /// <summary>
        /// Refuses drags that carry neither video windows nor a layout tab, and a layout tab
        /// dragged over any grid other than the main layout grid. For a copy drag of video windows
        /// it draws the 320 by 240 preview where the window would land.
        /// </summary>
        private void OnGridDragOver(object sender, DragEventArgs e)
        {
            Collection<LYT.LYT_VideoWindow> dataContext = e.Data.GetData(typeof(Collection<LYT.LYT_VideoWindow>)) as Collection<LYT.LYT_VideoWindow>;
            Grid grid = sender as Grid;

            LayoutTabItem layoutTabItem = (LayoutTabItem)e.Data.GetData(typeof(LayoutTabItem));
            // && binds tighter than ||, so this is (no windows and no tab) or (a grid sender whose
            // Uid is not "controlGridLayout" while a tab is dragged).
            if ((dataContext == null || dataContext.Count == 0)
                && layoutTabItem == null
                ||((grid != null) && (!grid.Uid.Equals("controlGridLayout")) && layoutTabItem != null))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            if (e.Effects == DragDropEffects.Copy && layoutTabItem == null)
            {
                Grid thisGrid = (Grid)this.Content;
                Thickness thick = new Thickness();
                thick.Top = e.GetPosition(thisGrid).Y;
                thick.Left = e.GetPosition(thisGrid).X;
                // Same offset rule as the drop, so the preview matches where OnGridDrop will place
                // the first window.
                CheckBounds(ref thick, 0.0);
                ViewerUIUtilities.DrawRubberband(thisGrid, thick, 320.0, 240.0, -1);
            }
        }

        public void GridDragEnterEventInLytScrollViewer(object sender, DragEventArgs e)
        {
            OnGridDragEnter(sender, e);
        }
        
        /// <summary>
        /// Refuses drags without video window data and shows the preview rectangle again if an
        /// earlier drag-over created it.
        /// </summary>
        private void OnGridDragEnter(object sender, DragEventArgs e)
        {
            Collection<LYT.LYT_VideoWindow> dataContext = e.Data.GetData(typeof(Collection<LYT.LYT_VideoWindow>)) as Collection<LYT.LYT_VideoWindow>;

            if (dataContext == null || dataContext.Count == 0)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            Rectangle rubberband = ViewerUIUtilities.GetRubberband((Grid)this.Content, -1);

            if (rubberband != null)
            {
                rubberband.Visibility = Visibility.Visible;
            }
        }
        
        public void GridDragLeaveEventInLytScrollViewer(object sender, DragEventArgs e)
        {
            OnGridDragLeave(sender, e);
        }

        /// <summary>
        /// Hides the preview without deleting it, so re-entering the grid can show it again.
        /// </summary>
        private void OnGridDragLeave(object sender, DragEventArgs e)
        {
            Rectangle rubberband = ViewerUIUtilities.GetRubberband((Grid)this.Content, -1);

            if (rubberband != null)
            {
                rubberband.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Moves the point up by 120 and left by 160, half of the 240 by 240 window's height and
        /// half its width at 320, and uses delta for any side that would go below zero. Example:
        /// point (500, 100) becomes left 340 and top delta, since 100 - 120 is negative.
        /// </summary>
        private static void CheckBounds(ref Thickness thick, double delta)
        {
            if (thick.Top - 120.0 >= 0.0) { thick.Top -= 120.0; }
            else { thick.Top = delta; }

            if (thick.Left - 160.0 >= 0.0) { thick.Left -= 160.0; }
            else { thick.Left = delta; }
        }
        #endregion Drag and Drop

        #region Rubberband
        /// <summary>
        /// While the button is held after a press on empty grid space, redraws the rubber band from
        /// the start point to the mouse, normalised so its top-left corner and positive size fit
        /// any drag direction.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (m_isMouseInsideGrid == true &&
                e.LeftButton == MouseButtonState.Pressed)
            {
                if (Mouse.Captured != null)
                {
                    // A window being dragged holds the capture, so the rubber band is not drawn
                    // over that drag.
                    if (Mouse.Captured.GetType() == typeof(VideoWindowFrameworkElement))
                    {
                        return;
                    }
                }

                // Capturing the grid keeps mouse events coming here while the pointer is outside
                // the viewer, so the band can still be finished.
                Mouse.Capture((Grid)ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SrcCurView.Content);
                m_pointDragEnd = e.GetPosition((Grid)ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SrcCurView.Content);

                // Example: start (100, 100), end (40, 150) gives delX -60 and delY 50; the branch
                // below for that sign pair puts the corner at left 40, top 100, and the band is 60
                // by 50.
                double delX = m_pointDragEnd.X - m_pointDragStart.X;
                double delY = m_pointDragEnd.Y - m_pointDragStart.Y;
                Thickness thick = new Thickness();

                // 3rd Quadrant
                if (delX >= 0.0 && delY >= 0.0)
                {
                    thick.Top = m_pointDragStart.Y;
                    thick.Left = m_pointDragStart.X;
                }
                // 1st Quadrant
                else if (delX < 0.0 && delY < 0.0)
                {
                    thick.Top = m_pointDragEnd.Y;
                    thick.Left = m_pointDragEnd.X;
                }
                // 2nd Quadrant
                else if (delX < 0.0 && delY > 0.0)
                {
                    thick.Top = m_pointDragStart.Y;
                    thick.Left = m_pointDragEnd.X;
                }
                // 4th Quadrant
                else if (delX > 0.0 && delY < 0.0)
                {
                    thick.Top = m_pointDragEnd.Y;
                    thick.Left = m_pointDragStart.X;
                }

                ViewerUIUtilities.DrawRubberband((Grid)ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SrcCurView.Content, thick, Math.Abs(delX), Math.Abs(delY), -1);
            }
        }

        public void MouseLeftButtonDownEventInLytScrollViewer(object sender, MouseButtonEventArgs e)
        {
            OnLeftMouseButtonDown(sender, e);
        }

        /// <summary>
        /// Starts a rubber-band selection when the press is not on a video window or the zoom
        /// slider's digital zoom mark. It clears the current selection, stops audio of the
        /// previously selected windows, refreshes the audio panel and pauses the layout sequence.
        /// </summary>
        private void OnLeftMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            object item = Mouse.DirectlyOver;
            if (item != null)
            {
                Rectangle rect = item as Rectangle;
                bool isRectangleDigitalZoomMarkInZoomSlider = false;
                if (rect != null && rect.Name.Equals("RectangleDigitalZoomMarkInZoomSlider"))
                {
                    isRectangleDigitalZoomMarkInZoomSlider = true;
                }

                if (!isRectangleDigitalZoomMarkInZoomSlider && item.GetType() != typeof(VideoWindowFrameworkElement))
                {
                    LayoutUIMngr curLytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
                    m_isMouseInsideGrid = true;
                    m_pointDragStart = e.GetPosition((Grid)curLytUIMngr.SrcCurView.Content);

                    // The selection is read before DeselectAllVW so the audio of those windows can
                    // be stopped afterwards.
                    Collection<VideoWindowFrameworkElement> previouslySelectedVideoWindows = curLytUIMngr.GetSelectedVideoWindows();

                    curLytUIMngr.DeselectAllVW(curLytUIMngr.SrcCurView);

                    curLytUIMngr.StopAudioOfNotSelectedVideoWindows(previouslySelectedVideoWindows);

                    if (Audio.HasInstance())
                    {
                        Audio.GetInstance().UpdateAudioUI();
                    }

                    curLytUIMngr.PauseCurrentLytSeq();
                }
            }
        }

        /// <summary>
        /// Releases the capture and selects the windows under the rubber band before deleting it;
        /// the order matters because MultiSelectVW reads the band's rectangle.
        /// </summary>
        private void OnLeftMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_isMouseInsideGrid = false;
            Mouse.Capture(null);

            LayoutUIMngr curLytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            curLytUIMngr.MultiSelectVW((Grid)curLytUIMngr.SrcCurView.Content, ViewerUIUtilities.GetRubberband((Grid)curLytUIMngr.SrcCurView.Content, -1));
            ViewerUIUtilities.DeleteRubberband((Grid)curLytUIMngr.SrcCurView.Content, -1);
        }
#endregion Rubberband

        #region Grid Selection
        private void OnLayoutGridsLoaded(object sender, RoutedEventArgs e)
        {
            // Passes the grid submenu's items to a shared helper when the submenu loads.
            ViewerUIUtilities.LayoutGridsMenuLoaded(((MenuItem)sender).Items);
        }

        public void GridSelectionClickHandler(object sender, RoutedEventArgs e)
        {
            OnGridSelectionClick(sender, e);
        }
        
        /// <summary>
        /// Acts on the grid type stored in the clicked item's Tag: None and Alignment go straight
        /// to the manager, Custom opens the custom grid dialog, and the fixed sizes go through
        /// AdjustGridSize. The grid size is adjusted afterwards in every case.
        /// </summary>
        private void OnGridSelectionClick(object sender, RoutedEventArgs e)
        {
            MenuItem selItem = sender as MenuItem;

            if (selItem != null)
            {
                CMN.GridType gridType = (CMN.GridType)selItem.Tag;
                LayoutUIMngr curLytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;

                switch (gridType)
                {
                    case CMN.GridType.GridType_None: // None
                    case CMN.GridType.GridType_Alignment: // Alignment
                        {
                            curLytUIMngr.OnGridTypeSelection(gridType);
                        }
                        break;
                    case CMN.GridType.Custom: // Custom
                        {
                            ProcessGridTypeCustom();
                        }
                        break;
                    case CMN.GridType.GRID_SMALL: // Small
                    case CMN.GridType.GRID_MEDIUM: // Medium
                    case CMN.GridType.GRID_LARGE: // Large
                    case CMN.GridType.GRID_16X9_SMALL: // Small 16:9
                    case CMN.GridType.GRID_16X9_MEDIUM: // Medium 16:9
                    case CMN.GridType.GRID_16X9_LARGE: // Large 16:9
                        {
                            AdjustGridSize(gridType);
                        }
                        break;
                }

                curLytUIMngr.AutoAdjustLayoutGridSize();
            }
        }

        /// <summary>
        /// Opens the custom grid dialog owned by the current main window for its current layout;
        /// the layout is passed by reference so the dialog helper can replace it.
        /// </summary>
        private void ProcessGridTypeCustom()
        {
            MainWindow curMainWindow = ViewerUIUtilities.GetCurMainWindow();
            CustomGrid newCustomGrid = new CustomGrid();

            newCustomGrid.Owner = curMainWindow;
            newCustomGrid.Icon = curMainWindow.Icon;

            LayoutUIMngr curLytUIMngr = curMainWindow.LytUIMngr;

            LYT.LYT_Layout curLayout = curLytUIMngr.GetCurrentLayout();

            MainWindowUtilities.ShowCustomGridDialog(curLytUIMngr, newCustomGrid, ref curLayout);
        }

        /// <summary>
        /// Applies a fixed grid size, rearranges windows when the layout is dynamic, and drops the
        /// callout info that the new grid type calls for.
        /// </summary>
        private void AdjustGridSize(CMN.GridType gridType)
        {
            LayoutUIMngr curLytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;

            curLytUIMngr.OnGridTypeSelection(gridType);

            if (curLytUIMngr.GetCurrentLayout() is LYT.LYT_DynamicLayout)
            {
                curLytUIMngr.ArrangeVideoWindows(true);
            }

            curLytUIMngr.DeleteAllCalloutInfo(gridType);
        }
        #endregion Grid Selection

        #region Context Menu

        private void OnResumeLytSeq(object sender, RoutedEventArgs e)
        {
            ViewerUIUtilities.GetCurMainWindow().LytUIMngr.ResumeCurrentLytSeq();
        }

        /// <summary>
        /// Opens the properties dialog that fits the layout type. For a static layout an accepted
        /// dialog reloads the layout UI. For any other layout the result is saved only when the
        /// dialog was accepted, the layout is in the active layout sequence and its logical path is
        /// not empty.
        /// </summary>
        private void OnPropertiesClick(object sender, RoutedEventArgs e)
        {
            LYT.LYT_Layout currentLayout = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLayout();

            if (currentLayout != null)
            {
                string strTitle = App.Current.FindResource("windowTitleLayoutProperties").ToString();

                if (currentLayout is LYT.LYT_StaticLayout)
                {
                    NewLayout newLayout = new NewLayout(currentLayout.Name, currentLayout.LogicalPath, false);
                    newLayout.Owner = ViewerUIUtilities.GetCurMainWindow();
                    newLayout.Icon = ViewerUIUtilities.GetCurMainWindow().Icon;
                    newLayout.Title = strTitle;

                    newLayout.ShowDialog();

                    if (newLayout.DialogResult == true)
                    {
                        ViewerUIUtilities.GetCurMainWindow().LytUIMngr.LoadLayoutUI(newLayout, null);
                    }
                }
                else
                {
                    NewDynamicLayout dynLyt = new NewDynamicLayout(currentLayout.Name, currentLayout.LogicalPath);
                    dynLyt.Owner = ViewerUIUtilities.GetCurMainWindow();
                    dynLyt.Icon = ViewerUIUtilities.GetCurMainWindow().Icon;
                    dynLyt.Title = strTitle;
                    dynLyt.ShowDialog();

                    // The sequence index is read even when the dialog was cancelled; the condition
                    // below then ignores it.
                    int idxInLytSeq = ((App)App.Current).LytMngr.IsInActiveLytSeq(dynLyt.DynamicLayout.Name, dynLyt.DynamicLayout.LogicalPath);
                    
                    if (dynLyt.DialogResult == true && idxInLytSeq != -1
                        && false == LYT.LYT_LogicalPath.IsNullOrEmpty(dynLyt.DynamicLayout.LogicalPath))
                    {
                        ((App)App.Current).LytMngr.SaveLayout(dynLyt.DynamicLayout.Name, dynLyt.DynamicLayout.LogicalPath, dynLyt.DynamicLayout);
                    }
                }
            }
        }
        #endregion

        #region Context Menu - Rectangle or Image
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            object item = Mouse.DirectlyOver;
            if (item != null)
            {
                Rectangle rect = item as Rectangle;
                // A right-click on the zoom-slider mark or on an image shows the first selected
                // window's menu instead of the layout menu. With no window selected, the layout
                // menu is left to open as usual.
                if ((rect != null && rect.Name.Equals("RectangleDigitalZoomMarkInZoomSlider"))
                    || item.GetType() == typeof(Image))
                {
                    Collection<VideoWindowFrameworkElement> selVws = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelectedVideoWindows();
                    if (selVws == null || selVws.Count == 0)
                    {
                        return;
                    }

                    e.Handled = true;

                    VideoWindowFrameworkElement vw = selVws[0];

                    FrameworkElement source = e.Source as FrameworkElement;
                    // The menu is put on the element that raised the event and opened directly,
                    // since this event was marked handled.
                    source.ContextMenu = vw.ContextMenu;
                    source.ContextMenu.IsOpen = true;
                }
            }
        }
        #endregion Context Menu - Rectangle or Image

        #region Context Menu of Layout
        /// <summary>
        /// Runs when the layout context menu loads: it clears the selection as a left click does
        /// and pauses the sequence. It then hides the sequence items for dynamic layout item types,
        /// and offers Arrange only for fixed grid sizes on a non-dynamic layout that has windows.
        /// </summary>
        private void OnContextMenuLoaded(object sender, RoutedEventArgs e)
        {
            LayoutUIMngr curLytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;

            if (curLytUIMngr != null)
            {
                Collection<VideoWindowFrameworkElement> previouslySelectedVideoWindows = curLytUIMngr.GetSelectedVideoWindows();

                curLytUIMngr.DeselectAllVW(curLytUIMngr.SrcCurView);

                curLytUIMngr.StopAudioOfNotSelectedVideoWindows(previouslySelectedVideoWindows);

                if (Audio.HasInstance())
                {
                    Audio.GetInstance().UpdateAudioUI();
                }

                curLytUIMngr.PauseCurrentLytSeq();

                if ((curLytUIMngr.GetCurItemType() == LYT.LYT_ItemType.LayoutItemType_DynLa) || (curLytUIMngr.GetCurItemType() == LYT.LYT_ItemType.LayoutItemType_DynSVLa))
                {
                    controlMenuItemLayoutSequenceProperties.Visibility = Visibility.Collapsed;
                    controlMenuItemResumeLayoutSequence.Visibility = Visibility.Collapsed;
                }
                else
                {
                    controlMenuItemLayoutSequenceProperties.Visibility = Visibility.Visible;
                    controlMenuItemResumeLayoutSequence.Visibility = Visibility.Visible;

                    // Sequence properties are shown but disabled while connected to the lite
                    // server.
                    if (SSC.SSC_Utilities.IsConnectedWithSSLite())
                    {
                        controlMenuItemLayoutSequenceProperties.IsEnabled = false;
                    }
                    else
                    {
                        controlMenuItemLayoutSequenceProperties.IsEnabled = true;
                    }
                }

                LYT.LYT_Layout currentLayout = curLytUIMngr.GetCurrentLayout();

                if (currentLayout != null)
                {
                    // Arrange is hidden when there is no fixed grid to snap to, and for dynamic
                    // layouts.
                    if ((currentLayout.Grid.Type == CMN.GridType.GridType_Alignment) ||
                        (currentLayout.Grid.Type == CMN.GridType.GridType_None) ||
                        (currentLayout is LYT.LYT_DynamicLayout))
                    {
                        controlMenuItemArrangeVideoWindows.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetVWCount() != 0)
                        {
                            controlMenuItemArrangeVideoWindows.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            controlMenuItemArrangeVideoWindows.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        private void OnLayoutSequencePropertiesClick(object sender, RoutedEventArgs e)
        {
            LayoutUIMngr curLytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            NewLayoutSequence newLytSeq = new NewLayoutSequence(curLytUIMngr.GetCurLayoutName(), curLytUIMngr.GetCurLayoutPath());
            newLytSeq.Owner = ViewerUIUtilities.GetCurMainWindow();
            newLytSeq.Icon = ViewerUIUtilities.GetCurMainWindow().Icon;
            newLytSeq.ShowDialog();
        }

        /// <summary>
        /// Arranges the windows on the grid, marks the layout as modified and resizes the grid to
        /// fit.
        /// </summary>
        private void OnArrangeVideoWindowsClick(object sender, RoutedEventArgs e)
        {
            LayoutUIMngr curLytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            if (curLytUIMngr != null)
            {
                curLytUIMngr.ArrangeVideoWindows(false);
                curLytUIMngr.SetCurrentLytStatus(true, CMN.LayoutStatus.MODIFIED);
                curLytUIMngr.AutoAdjustLayoutGridSize();
            }
        }
        #endregion Context Menu of Layout

        #region Digital Zoom
        private void OnZoomInClick(object sender, RoutedEventArgs e)
        {
            LayoutUIMngr curLytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            if (curLytUIMngr != null)
            {
                curLytUIMngr.ZoomInCurrentScrollViewer();
            }
        }

        private void OnZoomOutClick(object sender, RoutedEventArgs e)
        {
            LayoutUIMngr curLytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            if (curLytUIMngr != null)
            {
                curLytUIMngr.ZoomOutCurrentScrollViewer();
            }
        }

        private void OnActualSizeClick(object sender, RoutedEventArgs e)
        {
            LayoutUIMngr curLytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            if (curLytUIMngr != null)
            {
                curLytUIMngr.ZoomToActualSizeCurrentScrollViewer();
            }
        }

        /// <summary>
        /// Actual Size takes the zoom-out state, so both are enabled or disabled together.
        /// </summary>
        public void SetCtmZoomEnableState(bool stateZoomIn,  bool stateZoomOut)
        {
             controlMenuItemZoomIn.IsEnabled = stateZoomIn;
             controlMenuItemActualSize.IsEnabled = stateZoomOut;
             controlMenuItemZoomOut.IsEnabled = stateZoomOut;
        }

        /// <summary>
        /// Starts a continuous zoom toward tele at the camera's configured speed; the slider's stop
        /// callback ends it through OnStopCommand.
        /// </summary>
        private void OnZoomInPressed(object sender, RoutedEventArgs e)
        {
            SetZoomAndSpeedCommands("tele");
            // Reset camera preset since this may be a bookmark camera preset
            CameraControl.ResetCameraPreset();
        }

        private void OnZoomOutPressed(object sender, RoutedEventArgs e)
        {
            SetZoomAndSpeedCommands("wide");
            // Reset camera preset since this may be a bookmark camera preset
            CameraControl.ResetCameraPreset();
        }

        /// <summary>
        /// Reads the configured zoom speed for the selected camera and sends the given direction to
        /// the camera settings manager. Any speed value other than exactly "Slow" uses the highest
        /// speed id.
        /// </summary>
        private void SetZoomAndSpeedCommands(string direction)
        {
            string ssgId = ViewerUIUtilities.GetCurMainWindow().SelSsgId;
            string camId = ViewerUIUtilities.GetCurMainWindow().SelId;

            string speed = VCM.VCM_ConfigMngr.GetInstance().GetZoomSpeed(ssgId, camId, false);

            string speedId = "2";   // MAX_SPEED_ID

            if (string.Equals(speed, "Slow"))
            {
                speedId = "0";  // SPEED_ONE_ID
            }

            CSM.CSM_CameraSettingsMngr.GetInstance().SetDirectionAndSpeed(ssgId, camId, "100", "100", speedId, direction, false);
        }

        /// <summary>
        /// Sends the slider's zoom to the selected camera only when it differs from the zoom the
        /// video manager reports, so a slider set from the camera's own value does not send it
        /// back.
        /// </summary>
        private void OnValueChanged(object sender, RoutedEventArgs e)
        {
            string ssgId = ViewerUIUtilities.GetCurMainWindow().SelSsgId;
            string camId = ViewerUIUtilities.GetCurMainWindow().SelId;

            double valueZoom = controlZoomSlider.ZoomValue;
            VVM.ZoomSettings zm = VVM.VVM_VideoMngr.GetInstance().GetZoomSettings(ssgId, camId);
            if (valueZoom != zm.CurrentZoom)
            {
                // Call CameraSettings Manager to set zoom
                CSM.CSM_CameraSettingsMngr.GetInstance().SetZoom(ssgId, camId, valueZoom);
            }

            // Reset camera preset since this may be a bookmark camera preset
            CameraControl.ResetCameraPreset();
        }

        /// <summary>
        /// Sets the slider from the camera's current zoom; the zoom is not sent back because
        /// OnValueChanged compares against the same value.
        /// </summary>
        public void UpdateZoomValue(string ssgId, string camId)
        {
            VVM.ZoomSettings zm = VVM.VVM_VideoMngr.GetInstance().GetZoomSettings(ssgId, camId);
            controlZoomSlider.ZoomValue = (zm.CurrentZoom);
        }


        /// <summary>
        /// Sets up the zoom slider for one selected window. It runs only with exactly one selected
        /// window and multi-select off. Its limits come from the camera's video format and the
        /// window's resolution, and it is then hidden, shown or left as it is.
        /// </summary>
        public void UpdateZoomSlider(string ssgId, string camId)
        {
            if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1 && !ViewerUIUtilities.GetCurMainWindow().LytUIMngr.IsSelectMultipleVW)
            {
                string lwsId = string.Empty;

                ReadOnlyCollection<MainWindow> allMainWindows = ViewerUIUtilities.GetAllMainWindows();
                MainWindow mainWindow = null;

                for (int i = 0; i < allMainWindows.Count; i++)
                {
                    // Looks for the main window that contains this viewer, since that window's id
                    // selects the video format.
                    if (allMainWindows[i].IsAncestorOf(this))
                    {
                        mainWindow = allMainWindows[i];
                        break;
                    }
                }

                VVM.ZoomSettings zoomSettings = new VVM.ZoomSettings();
                if (mainWindow != null)
                {
                    lwsId = mainWindow.MainWindowId;
                    if (!String.IsNullOrEmpty(lwsId))
                    {
                        VideoWindowFrameworkElement selectedVideoWindow = null;
                        MainWindow curMainWindow = mainWindow;
                        if (curMainWindow != null)
                        {
                            Collection<VideoWindowFrameworkElement> selVideWindows = curMainWindow.LytUIMngr.GetSelectedVideoWindows();
                            if (selVideWindows != null)
                            {
                                // Uses the first selected window of the containing main window.
                                selectedVideoWindow = selVideWindows[0];
                            }
                        }

                        if (selectedVideoWindow != null)
                        {
                            VVM.VideoFormatType vidFmtType = VVM.VVM_VideoMngr.GetInstance().GetCameraVideoFormatType(ssgId, camId, lwsId);

                            switch(selectedVideoWindow.Resolution)
                            {
                                default:
                                    zoomSettings = VVM.VVM_VideoMngr.GetInstance().GetZoomSettingsWithVideoFormatAndResolution(ssgId, camId, vidFmtType, selectedVideoWindow.Resolution);
                                    break;

                                // Custom resolutions use the image size; while either side is zero
                                // the method returns before touching the slider.
                                case VVM.VWResolutionType.CustomResolution:
                                    
                                    int width  = 0;
                                    int height = 0;
                                    selectedVideoWindow.GetImageWidthAndHeight(ref width, ref height);
                                    if (width == 0 || height == 0)
                                    {
                                        return;
                                    }
                                    zoomSettings = VVM.VVM_VideoMngr.GetInstance().GetZoomSettingsWithVideoFormatAndResolution(ssgId, camId, vidFmtType, width, height);
                                    break;
                            }
                        }
                    }
                }

                // When no main window or selected window was found, the slider is set from a new
                // settings object.
                controlZoomSlider.SetZoomSliderProperties(zoomSettings.ZoomRestMin, zoomSettings.ZoomRestMax, zoomSettings.ZoomLimitMin, zoomSettings.ZoomLimitMax, zoomSettings.CurrentZoom, zoomSettings.DigitalZoomBoundary, zoomSettings.DigitalZoom, zoomSettings.SmartDigitalZoomBoundary, zoomSettings.SmartDigitalZoom);

                // Equal rest bounds leave no zoom range, so the slider is hidden.
                if (zoomSettings.ZoomRestMin == zoomSettings.ZoomRestMax)
                {
                    controlZoomSlider.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Visibility is decided only for a live camera under control; in any other
                    // state it is left as it was.
                    if ((VVM.VVM_VideoMngr.GetInstance().GetCameraState(ssgId, camId) == VVM.State.Live)
                        && (VVM.VVM_VideoMngr.GetInstance().HasCameraControl(ssgId, camId))
                        )
                    {
                        VVM.VideoFormatType vidFmtType = VVM.VVM_VideoMngr.GetInstance().GetCameraVideoFormatType(ssgId, camId, ViewerUIUtilities.GetCurMainWindow().MainWindowId);
                        // A camera that can stream H.264 but is not currently doing so gets no
                        // slider.
                        if ((vidFmtType != VVM.VideoFormatType.H264 && CSM.CSM_CameraSettingsMngr.GetInstance().HasVideoFormatSupport(ssgId, camId, VVM.VideoFormatType.H264))
                            )
                        {
                            controlZoomSlider.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            controlZoomSlider.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops any running pan, tilt or zoom movement of the selected camera, ending a zoom
        /// started by the press handlers.
        /// </summary>
        private void OnStopCommand(object sender, RoutedEventArgs e)
        {
            string ssgId = ViewerUIUtilities.GetCurMainWindow().SelSsgId;
            string camId = ViewerUIUtilities.GetCurMainWindow().SelId;

            // Call CameraSettings Manager to Stop PTZ Operation.
            CSM.CSM_CameraSettingsMngr.GetInstance().StopPTZOperation(ssgId, camId);
        }
        #endregion Digital Zoom

        #region VW Info
        /// <summary>
        /// Copies the state of the selected windows in the grid into the snapshot; each one
        /// overwrites the last, so with several selected the last in child order wins. With none
        /// selected the snapshot is left unchanged.
        /// </summary>
        public void SetVWInfo()
        {
            Grid gridLytScrollViewer = (Grid)this.Content;
            for (int i = 0; i < gridLytScrollViewer.Children.Count; i++)
            {
                VideoWindowFrameworkElement vw = gridLytScrollViewer.Children[i] as VideoWindowFrameworkElement;
                if (vw != null && vw.IsSelected)
                {
                    SetSelectedVWInfo(vw.IsLive, vw.CurrentDateTime, vw.IsPlaying, vw.PlayBackRate);
                }
            }
        }

        /// <summary>
        /// m_selectedVW is a struct field, so these assignments change the stored value in place,
        /// and IsSet becomes true.
        /// </summary>
        public void SetSelectedVWInfo(bool isLive, DateTime dt, bool isPlaying, VVM.PlaybackRate playbackRate)
        {
            m_selectedVW.IsSet = true;
            m_selectedVW.IsLive = isLive;
            m_selectedVW.DateTime = dt;
            m_selectedVW.IsPlaying = isPlaying;
            m_selectedVW.PlaybackRate = playbackRate;
        }

        /// <summary>
        /// True from a SetSelectedVWInfo call until ResetSelectedVW.
        /// </summary>
        public bool HasSelectedVW()
        {
            return m_selectedVW.IsSet;
        }

        /// <summary>
        /// Hands back the stored values even when IsSet is false, in which case they are the struct
        /// defaults or the values from before the last reset; callers check HasSelectedVW first.
        /// </summary>
        public void GetSelectedVWInfo(ref bool isLive, ref DateTime dt, ref bool isPlaying, ref VVM.PlaybackRate playbackRate)
        {
            isLive = m_selectedVW.IsLive;
            dt = m_selectedVW.DateTime;
            isPlaying = m_selectedVW.IsPlaying;
            playbackRate = m_selectedVW.PlaybackRate;
        }

        /// <summary>
        /// Besides clearing the snapshot flag, this starts a new empty per-camera selection list,
        /// dropping all selection counts.
        /// </summary>
        public void ResetSelectedVW()
        {
            m_selectedVW.IsSet = false;
            m_selectedVideoWindows = new List<CMN.GroupCamCount>();
        }
        #endregion VW Info

        #region Video Window Ids
        /// <summary>
        /// Adds without checking for duplicates, so each window showing the camera adds its own
        /// entry.
        /// </summary>
        public void AddVideoWindowIdPair(string ssgId, string camId)
        {
            lock (m_idPairsLock)
            {
                EVT.GroupCameraIds gid = new EVT.GroupCameraIds(ssgId, camId);

                m_idPairs.Add(gid);
            }
        }

        /// <summary>
        /// Collection.Remove drops only the first equal entry, so a camera shown in two windows
        /// keeps one pair after one window is removed.
        /// </summary>
        public void RemoveVideoWindowIdPair(string ssgId, string camId)
        {
            lock (m_idPairsLock)
            {
                EVT.GroupCameraIds gid = new EVT.GroupCameraIds(ssgId, camId);

                if (m_idPairs.Contains(gid))
                {
                    m_idPairs.Remove(gid);
                }
            }
        }

        /// <summary>
        /// Builds a copy under the lock with repeats removed, so callers can enumerate it without
        /// holding the lock while windows are added or removed.
        /// </summary>
        public Collection<EVT.GroupCameraIds> GetIdPairs()
        {
            Collection<EVT.GroupCameraIds> newGids = new Collection<EVT.GroupCameraIds>();

            lock (m_idPairsLock)
            {
                foreach (EVT.GroupCameraIds gid in m_idPairs)
                {
                    if (!newGids.Contains(gid))
                    {
                        newGids.Add(gid);
                    }
                }
            }

            return newGids;
        }
        #endregion Video Window Ids

        #region Zoom Slider Mouse Enter
        /// <summary>
        /// With exactly one selected window, makes that window's zoom slider opaque when the mouse
        /// enters the slider.
        /// </summary>
        private void OnZoomSliderMouseEnter(object sender, MouseEventArgs e)
        {
            LayoutUIMngr curLytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            Collection <VideoWindowFrameworkElement> selVw = curLytUIMngr.GetSelectedVideoWindows();
            if (selVw.Count == 1)
            {
                 selVw[0].SetupZoomSliderToOpaque();
            }
        }
        #endregion Zoom Slider Mouse Enter

        #region Size Changed
        /// <summary>
        /// Resizes the layout grid whenever the viewer's size changes, except in the designer where
        /// no main window exists.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                LayoutUIMngr curLytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
                curLytUIMngr.AutoAdjustLayoutGridSize();
            }
        }
        #endregion Size Changed

        #region VWInfo struct
        /// <summary>
        /// Plain value holder for the selected window's live flag, time, playing flag and rate,
        /// plus IsSet marking whether those were filled; a default instance has IsSet false.
        /// </summary>
        private struct VWInfo
        {
            private bool m_isSet; // Indicates if the data in this object is set
            private bool m_isLive;
            private DateTime m_dateTime;
            private bool m_isPlaying;
            private VVM.PlaybackRate m_playbackRate;

            public bool IsSet
            {
                get
                {
                    return m_isSet;
                }
                set
                {
                    m_isSet = value;
                }
            }

            public bool IsLive
            {
                get
                {
                    return m_isLive;
                }
                set
                {
                    m_isLive = value;
                }
            }

            public DateTime DateTime
            {
                get
                {
                    return m_dateTime;
                }
                set
                {
                    m_dateTime = value;
                }
            }

            public bool IsPlaying
            {
                get
                {
                    return m_isPlaying;
                }
                set
                {
                    m_isPlaying = value;
                }
            }

            public VVM.PlaybackRate PlaybackRate
            {
                get
                {
                    return m_playbackRate;
                }
                set
                {
                    m_playbackRate = value;
                }
            }
        }
        #endregion
    }
}
