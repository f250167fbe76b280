using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Threading;
using System.Windows.Input;
using VVM;
using SSC;
using VCM;
using ViewerComm.CMN;

namespace Viewer
{
    #region LayoutTabItem

    /// <summary>
    /// LayoutTabItem class is derived from TabItem class. LayoutTabItem is used by 
    /// Viewer to make it possible to drag and drop module (camera or layout) tabs.
    /// When created, LayoutTabItem supports flashing.
    /// LayoutTabitem owns LayoutScrollViewer. LayoutScrollViewer holds LayoutManager,
    /// an object to manage video panes within a Layout tab (See comments in LayoutManager.cs).
    /// LayoutTabItem is owned by LayoutTabControl.
    /// </summary>
    public sealed partial class LayoutTabItem : TabItem, IDisposable
    {
        #region Private Members

        private int                         m_index;
        // This 1000 msec timer is used to flash tab background color.
        private ViewerTimer                 m_timer;
        // This flag indicates whether flashing should be done or not.
        private bool                        m_isFlashing;
        private SetTabBackgroundColorDelegate m_SetTabBackgroundColorDelegate;
        private AutoResetEvent              m_dragevent;
        private bool                        m_dragging;
        private bool                        m_disposed;
        private readonly object             m_timerLock = new object();

        private delegate void SetTabBackgroundColorDelegate();
        #endregion


        #region Construction


        /// <summary>
        /// Constructor
        /// </summary>
        public LayoutTabItem()
        {
            InitializeComponent();

            #region MainWindow Of Viewer (Start)

            // In the designer there is no application main window and no resources, so this setup
            // is skipped.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Background = Application.Current.TryFindResource("TabItemBrush") as LinearGradientBrush;
                // -1 means no drop position has been chosen yet; ShowTabIndicator(-1) also hides
                // the indicator.
                m_index = -1;
                m_dragevent = new AutoResetEvent (false);                
                // The buttons start off and are enabled in OnTabClick once a single pane is
                // selected.
                ViewerUIUtilities.GetCurMainWindow().controlButtonCaptureStillFrame.IsEnabled = false;
                ViewerUIUtilities.GetCurMainWindow().controlButtonGetCameraControl.IsEnabled = false;
                ViewerUIUtilities.GetCurMainWindow().controlButtonStartRecording.IsEnabled = false;
            }
            #endregion
        }

        #endregion

        #region Properties

        /// <summary>
        /// IsFlashing is a readonly property that tells whether flashing is being done or not.
        /// </summary>
        public bool IsFlashing
        {
            get
            {
                return m_isFlashing;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// This method sets the name of tab.
        /// </summary>
        /// <param name="tabItem">TabItem object</param>
        /// <param name="strName">name of tab</param>
        public void SetTabName (TabItem tabItem, string strName)
        {
            // A null tab or an empty name leaves the current name unchanged.
            if (tabItem != null && !string.IsNullOrEmpty (strName))
            {
                // The header is the DockPanel from the XAML; child 1 is the name TextBlock,
                // between the icon and the close button.
                DockPanel dockPanel = (DockPanel) tabItem.Header;
                TextBlock textBlock = (TextBlock) dockPanel.Children [1];
                textBlock.Text = strName;
            }
        }


        /// <summary>
        /// This method gets the name of Tab.
        /// </summary>
        /// <param name="tabItem">TabItem object</param>
        /// <returns>string which contains name of Tab.</returns>
        public string GetTabName (TabItem tabItem)
        {
            if (tabItem != null)
            {
                DockPanel dockPanel = (DockPanel) tabItem.Header;
                TextBlock textBlock = (TextBlock) dockPanel.Children [1];

                return textBlock.Text;
            }

            // Returns null when no tab is given.
            return null;
        }

        /// <summary>
        /// This method must be called before Simulate command is sent out. This method waits 
        /// until mouse-down eveht(OnMouseMove) handler is fully finished.
        /// </summary>
        public void CheckDragAction()
        {
            // Waits only while a drag is running, because m_dragevent is reset when the drag
            // starts.
            if (m_dragging)
                m_dragevent.WaitOne();
        }

        #endregion

        #region Private Members

        // Create the OnMouseMove method to handle the MouseMove event.
        private void OnMouseMove (object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The layout sequence is paused so it cannot switch tabs while a tab is being
                // dragged; OnTabDrop resumes it.
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.PauseCurrentLytSeq();

                DataObject dataObject = new DataObject (typeof (LayoutTabItem), this);

                // The event is reset before the drag and set after it, so CheckDragAction blocks
                // only while DoDragDrop has not returned.
                m_dragevent.Reset();
                m_dragging = true;
                DragDropEffects dropResult = DragDropEffects.None;
                try
                {
                    // DoDragDrop does not return until the drop ends, so OnTabDrop and ArrangeTab
                    // run before the flag is cleared.
                    dropResult = DragDrop.DoDragDrop (this, dataObject, DragDropEffects.Copy);
                }
                catch { }
                // When nothing was dropped, OnTabDrop did not run, so the sequence is resumed here.
                if (dropResult == DragDropEffects.None)
                {
                    LayoutSequencePlayer curLytSeqPlayer = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLytSeqPlayer();
                    if (curLytSeqPlayer != null && !curLytSeqPlayer.WasPaused)
                    {
                        ViewerUIUtilities.GetCurMainWindow().LytUIMngr.ResumeCurrentLytSeq();
                    }
                }
                // Any exception from the drag is swallowed above, so the flag is always cleared
                // and waiters are always released.
                m_dragging = false;
                m_dragevent.Set();
            }
        }
        // Create the OnTabDrop method to handle the Drop event. This event
        // occurs after the user releases the mouse button over a drop target.
        // In this method, refresh drop target indicator and call method to arrange orders of tabs.
        private void OnTabDrop (object sender, DragEventArgs e)
        {
            if (e.Effects == DragDropEffects.Copy)
            {
                ViewerUIUtilities.GetCurMainWindow().ShowTabIndicator(-1);

                ArrangeTab (sender, e);
            }
            LayoutSequencePlayer curLytSeqPlayer = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLytSeqPlayer();
            // Resume only when the player was not paused before the drag, so a sequence the user
            // paused stays paused.
            if (curLytSeqPlayer != null && !curLytSeqPlayer.WasPaused)
            {
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.ResumeCurrentLytSeq();
            }
        }
        // Create the OnTabDragOver method to handle the DragOver event. This event occurs while an object is being
        // dragged over this item. If the dragged item is LayoutTabItem then show drop target indicator.
        private void OnTabDragOver (object sender, DragEventArgs e)
        {
            LayoutTabItem srcTab = (LayoutTabItem) e.Data.GetData (typeof (LayoutTabItem));
            LayoutTabItem dropTab = sender as LayoutTabItem;

            if (srcTab != null && dropTab != null)
            {
                LayoutTabControl parent = dropTab.Parent as LayoutTabControl;
                LayoutTabControl srcParent = srcTab.Parent as LayoutTabControl;

                // Tabs may only be dropped within the same tab control; anywhere else the drop is
                // refused.
                if (parent != srcParent)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                if (dropTab != null)
                {
                    // get the index of drop target.
                    int dropTabIndex = parent.Items.IndexOf (dropTab);

                    // determine the mouse location on the drop target.
                    if (e.GetPosition(dropTab).X <= dropTab.ActualWidth / 2)
                        m_index = dropTabIndex;
                    else
                        m_index = dropTabIndex + 1;

                    // refresh the drop target indicator.
                    ViewerUIUtilities.GetCurMainWindow().ShowTabIndicator(m_index);
                }
            }
        }
        // Create the OnTabDragLeave method to handle the DragLeave event. 
        // This event occurs when the mouse is moved away from the item during a drag/drop action.
        // When event occurs, reset the drop target indicator.
        private void OnTabDragLeave(object sender, DragEventArgs e)
        {
            ViewerUIUtilities.GetCurMainWindow().ShowTabIndicator(-1);
        }

        // Create the ArrangeTab method to reorder tabs.
        private void ArrangeTab (object sender, DragEventArgs e)
        {
            try
            {
                LayoutTabItem srcTab = (LayoutTabItem) e.Data.GetData (typeof (LayoutTabItem));
                LayoutTabItem dropTab = sender as LayoutTabItem;

                if (srcTab != null && dropTab != null && srcTab != dropTab)
                {
                    LayoutTabControl parent = dropTab.Parent as LayoutTabControl;
                    LayoutTabControl srcParent = srcTab.Parent as LayoutTabControl;

                    if (parent != null && srcParent != null)
                    {
                        int dropTabIndex = parent.Items.IndexOf (dropTab);
                        int srcTabIndex = srcParent.Items.IndexOf (srcTab);

                        // m_index is the gap chosen by the last DragOver, from 0 to Items.Count;
                        // the gap left of the source tab means no move.
                        if (m_index == srcTabIndex)
                            return;

                        // Dropping just right of the source tab puts it where it already is, so
                        // nothing is moved.
                        if ((m_index - srcTabIndex) == 1)
                            return;

                        Collection <ActiveLayout> activeLayoutList = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.ActiveLytList;
                        // The active layout list is kept in the same order as the tabs, so the
                        // layout at the source index is taken out and put back beside its tab.
                        ActiveLayout srcActiveLayout = activeLayoutList [srcTabIndex];

                        int numberOfSrcItems = srcParent.Items.Count;

                        // Remove the tab from it origin
                        if (srcTabIndex <= activeLayoutList.Count - 1)
                            activeLayoutList.RemoveAt (srcTabIndex);
                        if (srcTabIndex <= srcParent.Items.Count - 1)
                        {
                            // Removing the tab from Items changes the selection, so resuming the
                            // layout sequence is marked invalid before the removal.
                            ViewerUIUtilities.GetCurMainWindow().LytUIMngr.IsResumeLytSeqValid = false;
                            srcParent.Items.RemoveAt(srcTabIndex);
                        }
  
                        // m_index equals the old item count only when dropping past the last tab;
                        // after removal that gap is the end of the list, so the tab is appended.
                        if (m_index == numberOfSrcItems)
                        {
                            parent.Items.Add (srcTab);
                            activeLayoutList.Add (srcActiveLayout);                            
                        }
                        else
                        {
                            // When the source sat left of the drop target, removing it shifted
                            // every later tab down by one, so the gap index found before removal
                            // is one too high.
                            if (srcTabIndex < dropTabIndex)
                            {
                                // Insert the tab at its new position
                                parent.Items.Insert (m_index - 1, srcTab);
                                activeLayoutList.Insert (m_index - 1, srcActiveLayout);
                            }
                            else
                            {
                                // Insert the tab at its new position
                                parent.Items.Insert (m_index, srcTab);
                                activeLayoutList.Insert (m_index, srcActiveLayout);
                            }
                        }
   
                        // Select the dropped tab
                        parent.SelectedItem = srcTab;

                        // Update key value of Dictionary m_VideoStreamsLayoutContainers
                        VVM_VideoMngr.GetInstance().UpdateKeysOfStreams (parent.SelectedIndex, srcTabIndex);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// This method makes tab flashing. This is called from LayoutTabControl.cs.
        /// </summary>
        public void StartFlashing()
        {
            // A new timer is made only when no timer is running, so calling this while the tab
            // already flashes changes nothing.
            lock (m_timerLock)
            {
                if (m_timer == null || !m_isFlashing)
                {
                    m_SetTabBackgroundColorDelegate = new SetTabBackgroundColorDelegate(SetTabBackgroundColor);
                    m_timer = new ViewerTimer (1000);
                    m_timer.SetElapsedEventHandler(OnTimerElapsed);
                    m_timer.Start();
                    m_isFlashing = true;
                }
            }
        }


        /// <summary>
        /// This method stops flashing. This is called from LayoutTabControl.cs.
        /// </summary>
        public void StopFlashing()
        {
            lock (m_timerLock)
            {
                if (m_timer != null)
                {
                    m_timer.Stop();
                    m_timer.RemoveElapsedEventHandler(OnTimerElapsed);
                    m_timer.Dispose();
                    m_timer = null;
                    m_isFlashing = false;
                }
            }
            // The normal brush is restored even when no timer was running, so a tab left in the
            // flash colour goes back to normal.
            controlDockPanel001.Background = this.TryFindResource("TabItemBrush") as LinearGradientBrush;
        }
        #endregion

        #region Private Members
        /// <summary>
        ///  Fires when 1000 msec timer elapses.
        /// </summary>
        private void OnTimerElapsed (object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer is stopped while the colour change is queued so ticks cannot pile up, then
            // restarted for the next one.
            lock (m_timerLock)
            {
                if (m_timer == null || !m_isFlashing)
                    return;
                m_timer.Stop();
                // Elapsed fires on a timer thread, so the brush is changed through the Dispatcher on
                // the UI thread.
                this.Dispatcher.BeginInvoke (System.Windows.Threading.DispatcherPriority.ApplicationIdle, m_SetTabBackgroundColorDelegate);
                m_timer.Start();
            }
        }

        /// <summary>
        /// This method sets TabItem Backgroud Color.
        /// </summary>
        private void SetTabBackgroundColor ()
        {
            // The background switches between the normal brush and the flash brush, so each tick
            // turns it to the other one.
            if (controlDockPanel001.Background == (this.TryFindResource ("TabItemBrush") as LinearGradientBrush))
            {
                controlDockPanel001.Background = Application.Current.TryFindResource ("TabItemFlashBrush") as LinearGradientBrush;
            }
            else
            {
                controlDockPanel001.Background = Application.Current.TryFindResource ("TabItemBrush") as LinearGradientBrush;
            }
        }

        /// <summary>
        /// Fires when this LayoutTabItem gets focus.
        /// Enables or disables camera control, recording and still frame buttons
        /// depending on the selected video panes and camera permissions.
        /// </summary>
        public void OnTabClick(object sender, RoutedEventArgs e)
        {
            MainWindow curMainWindow = ViewerUIUtilities.GetCurMainWindow();

            int nNumberSelected = curMainWindow.LytUIMngr.GetSelVWCount();
            Collection <VideoWindowFrameworkElement> vwSet = curMainWindow.LytUIMngr.GetSelectedVideoWindows();

            // Camera control, recording and still frame capture work on exactly one pane; with
            // zero or several panes selected, all three are turned off.
            if (nNumberSelected == 1)
            {
                string selSsgId = ViewerUIUtilities.GetCurMainWindow().SelSsgId;
                string selId       = ViewerUIUtilities.GetCurMainWindow().SelId;

                // Camera control also needs a camera that is not an Axis model, remote operation
                // permission and live video in the selected pane.
                curMainWindow.controlButtonGetCameraControl.IsEnabled = !(VVM_VideoMngr.GetInstance().IsAxisCameraModel(selSsgId, selId)) &&
                                                                  VCM_ConfigMngr.GetInstance().HasPermissionForCamera(vwSet[0].SsgId, vwSet[0].CamId, VCM_PermissionType.Control) && vwSet[0].IsLiveVideoStarted;
                curMainWindow.controlButtonStartRecording.IsEnabled    = VCM_ConfigMngr.GetInstance().HasPermissionForCamera(vwSet[0].SsgId, vwSet[0].CamId, VCM_PermissionType.RecordNow) && vwSet[0].IsLiveVideoStarted;
                curMainWindow.controlButtonCaptureStillFrame.IsEnabled = true;
                // It should prevent sending command her for ss lite.
                if (SSC_Utilities.IsConnectedWithSSLite())
                {
                    curMainWindow.controlButtonGetCameraControl.IsEnabled = false;
                    curMainWindow.controlButtonStartRecording.IsEnabled = false;
                }
            }
            else
            {
                curMainWindow.controlButtonGetCameraControl.IsEnabled = false;
                curMainWindow.controlButtonStartRecording.IsEnabled = false;
                curMainWindow.controlButtonCaptureStillFrame.IsEnabled = false;

            }
        }
        #endregion
        #region dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #region member
        private void Dispose(bool bDisposing)
        {
            // Dispose only runs once; later calls do nothing.
            if (!m_disposed)
            {
                if (bDisposing)
                {
                    if (m_timer != null)
                        m_timer.Close();
                    m_dragevent.Close();
                }

                m_disposed = true;
            }
        }
        #endregion
    }
    #endregion
}
