using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml;
using ST  = System.Threading;
using CMN = ViewerComm.CMN;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for CameraSelector.xaml
    /// </summary>
    public sealed partial class CameraSelector : Window, IDisposable
    {
        private const string __MODULE_NAME__ = "VR Main";
        private const int RefreshWait = 1000;

        /// <summary>
        /// Item type of a layout sequence.
        /// </summary>
        private const int FILE_LYTSEQ = 2;

        /// <summary>
        /// This field is used to get the info whether to close the main window or not.
        /// </summary>
        private bool m_closeType;

        /// <summary>
        /// The single instance of the camera selector.
        /// </summary>
        private static CameraSelector m_self;

        /// <summary>
        /// The current selected category
        /// </summary>
        private string m_category;

        /// <summary>
        /// This m_currentVideoWindowCount variable will be used to find the no of child elements belows to the Viewerwindow
        /// </summary>
        private static int m_currentVideoWindowCount;

        /// <summary>
        /// Jp Font Family
        /// </summary>
        private FontFamily m_jpFontFamily;

        /// <summary>
        ///  SearchItemList
        /// </summary>
        public ObservableCollection<SearchItem> SearchItemList
        {
            get { return m_searchItemList; }
        }

        /// <summary>
        /// SearchListItemsList
        /// </summary>
        private ObservableCollection<SearchItem> m_searchItemList;

        /// <summary>
        /// The favorite search group list.
        /// </summary>
        private ObservableCollection<SearchGroupItem> m_favoriteSearchGroupList;

        /// <summary>
        ///  The history search group list.
        /// </summary>
        private ObservableCollection<SearchGroupItem> m_historySearchGroupList;

        /// <summary>
        /// The favorite search group list.
        /// </summary>
        public ObservableCollection<SearchGroupItem> FavoriteSearchGroupList
        {
            get { return m_favoriteSearchGroupList; }
        }

        /// <summary>
        ///  The history search group list.
        /// </summary>
        public ObservableCollection<SearchGroupItem> HistorySearchGroupList
        {
            get { return m_historySearchGroupList; }
        }

        /// <summary>
        /// The number of video windows in the layout before cameras were added.
        /// </summary>
        public static int VideoWindowCount
        {
            get { return m_currentVideoWindowCount; }
            set { m_currentVideoWindowCount = value; }
        }

        /// <summary>
        /// True if the camera selector window was closed.
        /// </summary>
        public static bool IsCameraSelectorClosed
        {
            get { return m_isCamSelectorClosed; }
        }

        /// <summary>
        /// m_camCollection
        /// </summary>
        private CollectionViewSource m_camCollection;

        /// <summary>
        /// m_cameraObservableCollection
        /// </summary>
        private ObservableCollection<VCM.VCM_CameraData> m_cameraObservableCollection;

        /// <summary>
        /// m_parentPermissionsColl
        /// </summary>
        private Collection<VCM.VCM_PermissionType> m_parentPermissionsForCameras;

        /// <summary>
        /// Wait event for drag function of CameraItem in ListView
        /// </summary>
        private AutoResetEvent m_dragevent;
        private bool m_dragging;

        /// <summary>
        /// This field is used to get the info whether the initializiation process is finished.
        /// </summary>
        private bool m_isInitialized;

        /// <summary>
        /// This field is used to get the info whether this window close.
        /// </summary>
        private static bool m_isCamSelectorClosed;

        /// <summary>
        /// To make the selected video window while moving away
        /// </summary>
        private Collection<string> m_selectedItems_CamId;
        private Collection<string> m_selectedItems_GroupId;

        /// <summary>
        /// for deciding if its item or header
        /// </summary>
        private bool m_isCamItem;

        /// <summary>
        /// For search high highlighting
        /// </summary>
        private bool m_check = true;

        /// <summary>
        /// The VCM configuration manager.
        /// </summary>
        private VCM.VCM_ConfigMngr m_configMngr;

        /// <summary>
        /// The camera collection refresh timer.
        /// </summary>
        private ViewerComm.CMN.ViewerTimer m_RefreshTimer;

        /// <summary>
        /// Binding of the camera list box to the camera collection.
        /// </summary>
        private Binding m_bind;

        /// <summary>
        /// Is Multi Sel For Drag
        /// </summary>
        private bool m_isMultiSelForDrag;

        /// <summary>
        /// The camera item shift reference index.
        /// </summary>
        private int m_shiftRefIdx;

        /// <summary>
        /// Enter Ime.
        /// </summary>
        private bool m_enterIME;

        /// <summary>
        /// The local constructor of camera selector.
        /// </summary>
        public CameraSelector()
        {
            this.InitializeComponent();
            ViewerUIUtilities.InitializeSharedDialogInfo(this, ViewerWindows.CameraSelector);
            this.InitializeFunctionalComponents();
        }

        #region Server Opertaions
        /// <summary>
        /// Disposes of the resources (other than memory) used by the DialogBase.
        /// </summary>
        public void Dispose()
        {
            // close wait handle
            m_dragevent.Close();

            // stop and release timer
            m_RefreshTimer.Stop();
            m_RefreshTimer.Close();
            m_RefreshTimer.Dispose();
        }

        /// <summary>
        /// Constructs the CameraSelector with size, position and window state
        /// </summary>
        public CameraSelector(Size winSize, double iTop, double iLeft, WindowState winState)
        {
            this.InitializeComponent();
            WindowState = winState;
            if (winSize.Width >= this.MinWidth)
            {
                this.Width = winSize.Width;
            }
            if (winSize.Height >= this.MinHeight)
            {
                this.Height = winSize.Height;
            }
            this.Top  = iTop; 
            this.Left = iLeft;
            this.InitializeFunctionalComponents();
        }

        /// <summary>
        /// Initializes the functional components and variables of the VR camera selector.
        /// </summary>
        private void InitializeFunctionalComponents()
        {
            m_closeType = false;
            m_isCamSelectorClosed = false;

            // Initialization completed
            m_check = true;
            m_category = MenuItemCameraNameInCameraSelector.Header.ToString();
            ViewerUIUtilities.GetClosingTypeOfMW = this.CloseType;
            m_isInitialized = true;
            CreateParentPermissions();
            m_jpFontFamily = new FontFamily("meiryo, Yu Gothic UI");

            // Create and initialize observable collection for camera selector
            m_cameraObservableCollection = VCM.VCM_ConfigMngr.GetInstance().ObservableFilteredCameraCollection;
            m_camCollection = new CollectionViewSource();
            m_camCollection.Source = m_cameraObservableCollection;

            // The default view of the CollectionViewSource's view is sorted by camera name; Filter
            // handlers on the source still decide which cameras are kept.
            ListCollectionView camView = CollectionViewSource.GetDefaultView(m_camCollection.View) as ListCollectionView;
            if (camView != null)
            {
                camView.CustomSort = new CustomColumnSort("CameraName", ListSortDirection.Ascending);
            }

            // Filter camera item collection
            m_camCollection.Filter += FilterByTagPermission;
            m_camCollection.Filter += FilterBySearchList;

            // create binding source object
            m_bind = new Binding();
            m_bind.Source = m_camCollection;
            m_bind.NotifyOnTargetUpdated = true;

            // set fornt family, binding source, item template selector for control listBoxCameras
            controlListBoxCameras.FontFamily = m_jpFontFamily;
            controlListBoxCameras.SetBinding(ListBox.ItemsSourceProperty, m_bind);
            controlListBoxCameras.ItemTemplateSelector = new CamItemTemplateSelector();

            // Suppress the default opening of the context menus
            ButtonSearchInCameraSelector.ContextMenuOpening += this.OnContextMenuOpening;
            ButtonOpenInCameraSelector.ContextMenuOpening += this.OnContextMenuOpening;
            controlListBoxCameras.ContextMenuOpening += this.OnListContextMenuOpening;

            // Window closing events
            Closed += CameraSelectorClosed;
            Closing += MainWindowUtilities.OnChildWindowClosing;

            // get instance to VCM_ConfigManager singleton
            m_configMngr = VCM.VCM_ConfigMngr.GetInstance();

            // Get search data from Xml file
            m_searchItemList = new ObservableCollection<SearchItem>();
            m_favoriteSearchGroupList = new ObservableCollection<SearchGroupItem>();
            m_historySearchGroupList = new ObservableCollection<SearchGroupItem>();
            LoadSearchConditions(m_favoriteSearchGroupList, "Favorite");
            LoadSearchConditions(m_historySearchGroupList, "History");
            this.UpdateGroupItemList(m_favoriteSearchGroupList, m_searchItemList);
            // UpdateGroupItemList always leaves at least one entry, so index 0 is valid here; a
            // placeholder entry has a null SearchItemList and disables the menu.
            if (m_favoriteSearchGroupList[0].SearchItemList != null)
            {
                MenuItemFavoriteGroupInCameraSelector.IsEnabled = true;
            }
            else
            {
                MenuItemFavoriteGroupInCameraSelector.IsEnabled = false;
            }

            // The current search list is still empty at this point, so only the placeholder logic
            // applies and no history entry is added from it.
            this.UpdateGroupItemList(m_historySearchGroupList, m_searchItemList);
            if (m_historySearchGroupList[0].SearchItemList != null)
            {
                MenuItemHistoryGroupListInCameraSelector.IsEnabled = true;
            }
            else
            {
                MenuItemHistoryGroupListInCameraSelector.IsEnabled = false;
            }

            // Restore seach condtion when viewer is restarted
            LoadCurrentSearchConditions();
            // Set init status of save and clear button
            if (m_searchItemList.Count > 0)
            {
                ButtonSaveInCameraSelector.IsEnabled = true;
                ButtonClearInCameraSelector.IsEnabled = true;
            }
            else
            {
                ButtonSaveInCameraSelector.IsEnabled = false;
                ButtonClearInCameraSelector.IsEnabled = false;
            }

            // Set font family of control
            TextBoxSearchInCameraSelector.FontFamily = m_jpFontFamily;

            // Register callbacks
            m_configMngr.RegisterClient(ConfigUpdateCallback);
            m_configMngr.RegisterForCamStatusChange(CamStatusUpdateCallback);
            m_configMngr.RegisterForSpecificPermissions(UpdateForPermissionChange);
            m_configMngr.RegisterForStorageServerStatus(OnSsgStatusUpdate);


            // Generate container event
            controlListBoxCameras.ItemContainerGenerator.StatusChanged += this.OnItemContainersGeneratorStatusChanged;
            controlListBoxCameras.ItemContainerGenerator.ItemsChanged += OnCamListBoxItemsChanged;

            // Create wait event
            m_dragevent = new AutoResetEvent(false);
            m_dragging = false;
            // Status changes restart this timer, so a burst of updates within 1000 ms causes one
            // view refresh after the burst ends.
            m_RefreshTimer = new ViewerComm.CMN.ViewerTimer(RefreshWait);
            m_RefreshTimer.SetElapsedEventHandler(new System.Timers.ElapsedEventHandler(this.CameraCollectionRefreshCallback));

            SetTotalCameraCount();
        }

        /// <summary>
        /// Called when SSG status is updated, currently used to update tags after the SSG is reconnected.
        /// </summary>
        /// <param name="groupId">Id of ssg</param>
        /// <param name="serverId">Data from ssg</param>
        /// <param name="ssgStatus">Status of SSG to check out if request was successfull</param>
        private void OnSsgStatusUpdate(string groupId, string serverId, SSC.SSC_StorageServerStatusType ssgStatus)
        {
            if (ssgStatus == SSC.SSC_StorageServerStatusType.Connected)
            {
                this.UpdateTags();
                this.UpdateCamModels();
                this.UpdateSSGList();
            }
        }

        /// <summary>
        /// Called for getting the camera type header.
        /// </summary>
        private bool IsCamItemHeader(VCM.VCM_CameraData cameraData)
        {
            // Always false, so no camera is ever filtered out as a header.
            return false;
        }

        /// <summary>
        /// Set m_self windows state to Normal
        /// Set m_cameraObservableCollection to null
        /// Set m_self to null
        /// </summary>
        private void CameraSelectorClosed(object sender, EventArgs e)
        {
            // m_self is null once this has run, so a second Closed call does nothing.
            if (m_self != null)
            {
                if (this.WindowState == WindowState.Minimized)
                {
                    this.WindowState = WindowState.Normal;
                }

                // Unsubscribe the events
                ViewerUIUtilities.UnsetClosingTypeOfMW(this.CloseType);

                // record info of sharing
                ViewerUIUtilities.UpdateSharedDialogInfo(this, ViewerWindows.CameraSelector, m_closeType);

                // Clear the binding
                ClearBinding();
                m_self = null;
            }
        }


        /// <summary>
        /// Invoked when the dialog is closing.
        /// </summary>
        private void OnDialogClosing(object sender, EventArgs e)
        {
            VCM.VCM_ConfigMngr.GetInstance().UnregisterClient(this.ConfigUpdateCallback);
            VCM.VCM_ConfigMngr.GetInstance().UnregisterForCamStatusChange(this.CamStatusUpdateCallback);
            VCM.VCM_ConfigMngr.GetInstance().UnregisterForSpecificPermissions(this.UpdateForPermissionChange);
            VCM.VCM_ConfigMngr.GetInstance().UnregisterForStorageServerStatus(this.OnSsgStatusUpdate);

            m_isCamSelectorClosed = true;

            //Dispose Belows Commons data to make it as available for garbage collection
            this.Dispose();
        }
        /// <summary>
        /// Clear the binding on the camera selector GUI
        /// </summary>
        private void ClearBinding()
        {
            BindingOperations.ClearAllBindings(this.controlListBoxCameras);
            m_camCollection.Source = null;
            m_camCollection = null;
        }

        /// <summary>
        /// Gets an instance of a Camera Selector. If the instance does not exist, it will be created.
        /// Note: The object creation is not mutex protected for performance reason.
        /// </summary>
        /// <returns>An instanc of a <see cref="CameraSelector" />.</returns>
        public static CameraSelector GetInstance()
        {
            // Not thread safe; it must only be called on the UI thread.
            if (m_self == null)
            {
                m_self = new CameraSelector();
            }
            return m_self;
        }

        /// <summary>
        /// Gets an instance of a Camera Selector with the given size by the main window. If the instance does not exist, it will be created with the size.
        /// </summary>
        /// <param name="winSize">Last camera selector window size.</param>
        /// <param name="iTop">Last camera selector top position.</param>
        /// <param name="iLeft">Last camera selector left position.</param>
        /// <param name="winState">Last camera selector window state</param>
        /// <returns>An instance of a <see cref="CameraSelector" />.</returns>
        public static CameraSelector GetInstance(Size winSize, double iTop, double iLeft, WindowState winState)
        {
            if (m_self == null)
            {
                m_self = new CameraSelector(winSize, iTop, iLeft, winState);
            }
            return m_self;
        }

        /// <summary>
        /// True if there is an instance of the dialog.
        /// </summary>
        public static bool HasInstance()
        {
            if (m_self == null)
                return false;

            return true;
        }
        #endregion

        /// <summary>
        /// Cancel the contextmenu opening.
        /// </summary>
        private void OnContextMenuOpening(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Creates the parent permissions used to get the tags for cameras.
        /// </summary>
        private void CreateParentPermissions()
        {
            m_parentPermissionsForCameras = new Collection<VCM.VCM_PermissionType>();
            m_parentPermissionsForCameras.Add(VCM.VCM_PermissionType.LiveViewing);
            m_parentPermissionsForCameras.Add(VCM.VCM_PermissionType.PlaybackVideo);
        }

        /// <summary>
        /// Cancel the context menu of the camera list when the mouse is over the empty list area.
        /// </summary>
        private void OnListContextMenuOpening(object sender, RoutedEventArgs e)
        {
            // A right click on the empty list area lands directly on the ScrollViewer, so no menu
            // is shown for a camera that is not there.
            if (Mouse.DirectlyOver != null && Mouse.DirectlyOver.GetType() == typeof(ScrollViewer))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Camera name category clicked in the search menu.
        /// </summary>
        private void OnCamNameClick(object sender, RoutedEventArgs e)
        {
            m_category = MenuItemCameraNameInCameraSelector.Header.ToString();
            TextBoxSearchInCameraSelector.Focus();
        }

        #region Drag & Move to AddCamera in layout

        /// <summary>
        /// Create Videowindowinstance for drag and drop in contect menu
        /// </summary>
        /// <param name="item">camitem</param>
        /// <param name="delta">shift</param>
        /// <returns>returns video window</returns>
        private static LYT.LYT_VideoWindow SetUpVideoWindow(VCM.VCM_CameraData item, double delta)
        {
            try
            {
                LYT.LYT_VideoWindow retVw = new LYT.LYT_VideoWindow();
                // retVw is never null after new; item is null when the selection holds something
                // other than camera data.
                if (retVw != null && item != null)
                {
                    retVw.CameraID = item.CamId;
                    retVw.SsgID = item.GroupId;
                    CMN.Position position = new CMN.Position();
                    position.X = delta;
                    retVw.Position = position;
                    retVw.Mode = CMN.VWMode.Normal;
                    retVw.TimeCode = DateTime.Now;
                    retVw.VideoFormat = VVM.VideoFormatType.MainStream;
                    retVw.Resolution = VVM.VWResolutionType.Top;

                    string sHost = string.Empty;
                    // 80 is the default port kept when GetSSGHostAndPort does not change it.
                    int iPort = 80;
                    SSC.SSC_SSGCommMngr.GetInstance().GetSSGHostAndPort(retVw.SsgID, ref sHost, ref iPort);
                    // Get SSG name
                    retVw.SsgName = SSC.SSC_SSGCommMngr.GetInstance().GetSSGName(retVw.SsgID);
                    retVw.HostName = sHost;
                    retVw.Port = iPort;
                }
                return retVw;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Clears the selection when the empty area of the camera list is clicked.
        /// </summary>
        private void OnCamListAreaMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            controlListBoxCameras.SelectedItems.Clear();
        }

        /// <summary>
        /// Actions during drag and drop of cameraItem
        /// </summary>
        private void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ListBoxItem listboxItem = sender as ListBoxItem;
            if (listboxItem != null && e.LeftButton == MouseButtonState.Pressed)
            {
                // The drag call below blocks until the drop ends, so the flag keeps mouse moves
                // during the drag from starting a second drag.
                if (!m_dragging)
                {
                    m_dragevent.Reset();
                    m_dragging = true;

                    // Create and initialize data object for the dargged items
                    AddVideoWindows();

                    m_dragging = false; // Finished
                    // Releases CheckDragAction callers that wait for the drag to finish.
                    m_dragevent.Set();  // Signal
                }
            }
        }

        /// <summary>
        /// Check if there is a drag drop in progress, wait until it is done
        /// </summary>
        public void CheckDragAction()
        {
            if (m_dragging)
            {
                // Blocks the calling thread until OnMouseMove signals; calling this on the UI
                // thread during a drag would wait on itself.
                m_dragevent.WaitOne();
            }
        }

        /// <summary>
        /// This method sets all the attributes respective to a video window of the item which is 
        /// dragged and dropped on video window canvas.
        /// </summary>
        public void AddVideoWindows()
        {
            // Create container for collection of items that need drag-drop
            Collection<LYT.LYT_VideoWindow> dropedItems = new Collection<LYT.LYT_VideoWindow>();
            for (int i = 0; i < controlListBoxCameras.SelectedItems.Count; i++)
            {
                VCM.VCM_CameraData camitem = controlListBoxCameras.SelectedItems[i] as VCM.VCM_CameraData;
                if (camitem != null)
                {
                    // Every dragged window gets X = 20; the drop target sets the final position.
                    LYT.LYT_VideoWindow vw = SetUpVideoWindow(camitem, 20);
                    if (vw != null)
                    {
                        dropedItems.Add(vw);
                    }
                }
            }

            // Create and initialize data object for the dargged items
            DataObject dragdropObject = new DataObject(typeof(Collection<LYT.LYT_VideoWindow>), dropedItems);

            DragDropEffects dde = DragDropEffects.None;
            try
            {
                dde = DragDrop.DoDragDrop(this, dragdropObject, DragDropEffects.Copy);
            }
            catch
            {
                // Sometimes the drag-n-drop throws an unknown exception.
                // Just catch the exception and keep going.
            }

            // None means the drop was refused or cancelled, so the status bar and selection stay
            // as they were.
            if (dde == DragDropEffects.None)
            {
                // Couldn't do drag-n-drop or was cancelled
                return;
            }

            LayoutUIMngr layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            //Refresh the status bar for Total number of cameras in bottom
            layoutUIMngr.RefreshStatusBarCallback(CMN.StatusBarItem.VIDEO_WINDOW_COUNT);
            // Refresh number of selected in cameras bottom toolbar
            layoutUIMngr.RefreshStatusBarCallback(CMN.StatusBarItem.VWSelCount);

            // Select the newly added VWs
            SelectDroppedVWs();
        }
        #endregion

        #region Create new VW onClick of Context Menu
        /// <summary>
        /// Add camera to layout from camera selector context menu
        /// </summary>
        private void OnAddToLayoutClick(object sender, RoutedEventArgs e)
        {
            LayoutUIMngr layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            // Recorded before adding so that SelectAddedVWs knows how many windows existed before.
            m_currentVideoWindowCount = layoutUIMngr.GetVWCount();
            MenuItem item = sender as MenuItem;
            VCM.VCM_CameraData camitem = null;
            bool exceededMaxVWs = false;
            if (item != null)
            {
                for(int i = 0; i < controlListBoxCameras.SelectedItems.Count; i++)
                {
                // 32 is the upper limit on video windows; the check runs before every add, so the
                // loop stops as soon as the layout is full.
                if (layoutUIMngr.GetVWCount() >= 32)
                {
                    exceededMaxVWs = true;
                    break;
                }

                camitem = controlListBoxCameras.SelectedItems[i] as VCM.VCM_CameraData;
                if (camitem != null)
                {
                    AddSingleVW(camitem);
                }
                camitem = null;
                }

                // If all video windows are not shown, show error message for the same
                if (layoutUIMngr.GetVWCount() >= 32)
                {
                    if (exceededMaxVWs)
                    {
                        // if user tried to add more VWs than allowed to, warn him
                        MessageDisplayer.ExceededMaximumVideoWindows(this.Owner);

                        // log caught exception in log file
                        string msg = string.Format("Cannot display any more video windows because there are already {0} displayed.", 32);
                        VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.Error, __MODULE_NAME__, msg);
                    }
                    else
                    {
                        // log caught exception in log file
                        string msg = string.Format("There are already {0} video windows.", 32);

                        VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.Error, __MODULE_NAME__, msg);
                    }
                }
                SelectAddedVWs();
            }
        }

        /// <summary>
        /// Called when a camera item is right-clicked.  Focus is given to the list box
        /// so keyboard input can be used afterwards.
        /// </summary>
        private void OnCamItemRightClick(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item != null)
            {
                controlListBoxCameras.Focus();
                HighLightSelection();
            }
        }

        /// <summary>
        /// Content changed.
        /// </summary>
        private void OnContentChanged(object sender, DataTransferEventArgs e)
        {
            // Reset reference index for shift keyboad press content changed.
            m_shiftRefIdx = 0;
        }

        /// <summary>
        /// On prview cam item click.
        /// </summary>
        private void OnPreviewCamItemClick(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item != null)
            {
                VCM.VCM_CameraData camitem = item.Content as VCM.VCM_CameraData;
                if (camitem != null)
                {
                    // Get current camera item index.
                    int currIdx = this.controlListBoxCameras.Items.IndexOf(camitem);

                    // The shift anchor moves only on clicks without Shift, so Shift+click ranges
                    // always start from the last plain click.
                    if (!ViewerUIUtilities.IsShiftKeyPressed())
                    {
                        // Set current camera item index as reference.
                        m_shiftRefIdx = currIdx;

                        // Pressing on an item that is already part of a multi-selection keeps the
                        // selection so it can be dragged; OnMouseLeftButtonUp reduces it to one
                        // item if no drag follows.
                        if (this.controlListBoxCameras.SelectedItems.Count > 1
                            && !ViewerUIUtilities.IsCtrlKeyPressed()
                            && item.IsSelected)
                        {
                            // Drag and drop the multi camera select items if no modifier key was pressed.
                            m_isMultiSelForDrag = true;

                            // On Preview doesn't continue to seletc item.
                            e.Handled = true;

                            return;
                        }
                    }
                    else
                    {
                        if (!ViewerUIUtilities.IsCtrlKeyPressed())
                        {
                            // Remove selected items. No multi-selection done if Ctrl key is also pressed.
                            this.controlListBoxCameras.SelectedItems.Clear();

                            // Find the range of the shift key selection.
                            int begin = m_shiftRefIdx;
                            int end = currIdx;
                            // Example: anchor 7 and click 3 select indexes 3 to 7 inclusive.
                            if (m_shiftRefIdx > currIdx)
                            {
                                // Flip the direction of the shift key selection.
                                begin = currIdx;
                                end = m_shiftRefIdx;
                            }

                            // Populate all selected items to the multi items list.
                            for (int i = begin; i <= end; i++)
                            {
                                if (this.controlListBoxCameras.Items[i] != null)
                                {
                                    this.controlListBoxCameras.SelectedItems.Add(this.controlListBoxCameras.Items[i]);
                                }
                            }

                            // On Preview doesn't continue to seletc item.
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On mouse left button up.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item != null)
            {
                // Reached only when the press kept a multi-selection and no drag replaced it; the
                // click then selects just this item.
                if (m_isMultiSelForDrag)
                {
                    // Clear selected items.
                    this.controlListBoxCameras.SelectedItems.Clear();
                    // Select the original clicked cam item. Only single cam item
                    // can select if mouse left button was pressed without any
                    // modifer key.
                    item.IsSelected = true;

                    // Reset multi-selection from drag and drop flag.
                    m_isMultiSelForDrag = false;
                }
            }

            // Mark that a camera item was clicked.
            m_isCamItem = true;
        }
        #endregion

        #region Create new VW onDoubleclick of camItem
        /// <summary>
        /// Called when a camera item is double-clicked:
        /// A new videowindow with ostype selected camera is added to layout
        /// </summary>
        private void OnCameraItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // No camera to add.
            if (this.controlListBoxCameras.SelectedItems.Count <= 0)
                return;

            LayoutUIMngr layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            m_currentVideoWindowCount = layoutUIMngr.GetVWCount();

            ListBoxItem item = sender as ListBoxItem;
            if (item != null)
            {
                // adding to dynamic layout not allowed
                if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLayout() is LYT.LYT_DynamicLayout)
                {
                    string msg = Application.Current.FindResource("MsgCannotAddVWToDynamicLayout").ToString();
                    MessageDisplayer.WarningMessage(this, msg);
                    return;
                }

                // Check whether reached the max VW number
                if (layoutUIMngr.GetVWCount() >= 32)
                {
                    // if user tried to add more VWs than allowed to, warn him
                    MessageDisplayer.ExceededMaximumVideoWindows(this.Owner);

                    // log caught exception in log file
                    string log = string.Format("Cannot display any more video windows because there are already {0} displayed.", 32);
                    VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.Error, __MODULE_NAME__, log);
                }
                else
                {
                    // Only the primary selected item is added on double-click, even when several
                    // are selected.
                    AddSingleVW(this.controlListBoxCameras.SelectedItem);
                    if (layoutUIMngr.GetVWCount() >= 32)
                    {
                        // log caught exception in log file
                        string log = string.Format("There are already {0} video windows.", 32);
                        VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.Error, __MODULE_NAME__, log);

                        // Only select the added VW only when the max VW is reached
                        CameraSelector.SelectAddedVWs();
                    }
                    else
                    {
                        // Select the newly added VW
                        CameraSelector.SelectAddedVWs();
                    }
                }
            }
        }

        /// <summary>
        /// New video window with the object selected camera will be added to layout
        /// </summary>
        /// <param name="objSelectedItem">Object selectedItem</param>
        /// <returns></returns>
        private void AddSingleVW(object objSelectedItem)
        {
            var layoutUIMgr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            // Initialised to 60 and 40 so that VW should not be added on Veiwer Main window and Voice Buttons
            int x = 60;
            int y = 40;
            // A running layout sequence is paused before the current layout is changed.
            if (layoutUIMgr.GetCurItemType() == FILE_LYTSEQ)
            {
                layoutUIMgr.PauseCurrentLytSeq();
            }
            // shift the position while a videowindow exists in that x,y coordinates
            while (HasVideoWindowIn(x, y))
            {
                x = x + 20;
                y = y + 20;
            }
            //Create a videowindow from Context menu information in camselector
            LYT.LYT_VideoWindow lytvw = SetUpVideoWindow((objSelectedItem as VCM.VCM_CameraData), 0);

            // add video window to layout heirchy
            var tmpStaticLayout = layoutUIMgr.GetCurrentLayout() as LYT.LYT_StaticLayout; 
            // Only static layouts take new windows; for any other layout the camera is not added.
            if (tmpStaticLayout != null && lytvw != null)
            {
                // Ids come from the layout so that each window id stays unique within it.
                lytvw.Id = tmpStaticLayout.GetUniqueId(); // Keep the new layout consistence 
                CMN.Position pos = new CMN.Position();
                pos.X = x;
                pos.Y = y;
                lytvw.Position = pos;
                tmpStaticLayout.AddVW(lytvw);

                // Update current layout status to DIRTY if current layout is an USER layout
                layoutUIMgr.SetCurrentLytStatus(true, CMN.LayoutStatus.Default);

                // Create the video window element with the default width and height
                VideoWindowFrameworkElement videoWindowFrameworkElement =
                    new VideoWindowFrameworkElement(lytvw.SsgID, lytvw.CameraID, 320, 240, true, false, false);
                videoWindowFrameworkElement.Margin = new Thickness { Top = y, Left = x };
                videoWindowFrameworkElement.VideoWindowId = lytvw.Id;
                // no need to reload metadata here
                layoutUIMgr.SrcCurView.AddVideoWindow(videoWindowFrameworkElement, false);

                // refresh video windows and sources
                layoutUIMgr.AddToLayoutCamList(lytvw.SsgID + lytvw.CameraID);

                // Refresh the status bar for Total number of cameras in bottom
                layoutUIMgr.RefreshStatusBarCallback(CMN.StatusBarItem.VIDEO_WINDOW_COUNT);
                 
                // Refresh number of selected in cameras bottom toolbar
                layoutUIMgr.RefreshStatusBarCallback(CMN.StatusBarItem.VWSelCount);

                // Autoscroll if video window is added out of layout canvas
                layoutUIMgr.AutoAdjustLayoutGridSize();
            }
        }

        /// <summary>
        ///    Check if VW exists in coordinates
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private static bool HasVideoWindowIn(int x, int y)
        {
            Grid srcCurGrid = (Grid)ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SrcCurView.Content;
            for (int i = 0; i < srcCurGrid.Children.Count; i++)
            {
                if (srcCurGrid.Children[i] is VideoWindowFrameworkElement)
                {
                    VideoWindowFrameworkElement vw =
                        (VideoWindowFrameworkElement)srcCurGrid.Children[i];
                    Thickness thick = vw.Margin;
                    // Only an exact margin match counts as taken; overlapping windows at other
                    // positions do not move the new one.
                    if (thick.Top == y)
                    {
                        if (vw.Margin.Left == x)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion

        #region Searching
        /// <summary>
        /// Lost focus, putting in the group name "camera name"
        /// </summary>
        private void OnSearchLostFocus(object sender, EventArgs args)
        {
            //putting in the the group name if textbox text is empty
            if (string.IsNullOrEmpty(TextBoxSearchInCameraSelector.Text))
            {
                TextBoxSearchInCameraSelector.FontStyle = FontStyles.Italic;
                TextBoxSearchInCameraSelector.Foreground = Brushes.Gray;
                TextBoxSearchInCameraSelector.Text = m_category;
            }

            // Deselecting, to avoid highlight change
            m_selectedItems_CamId = new Collection<string>();
            m_selectedItems_GroupId = new Collection<string>();
            for (int i = 0; i < controlListBoxCameras.SelectedItems.Count; i++)
            {

                VCM.VCM_CameraData camitem = controlListBoxCameras.SelectedItems[i] as VCM.VCM_CameraData;
                // Any selected item that is not camera data would throw here.
                m_selectedItems_CamId.Add(camitem.CamId);
                m_selectedItems_GroupId.Add(camitem.GroupId);
            }

            controlListBoxCameras.SelectedItems.Clear();
        }

        /// <summary>
        /// Search button got focus, restore the highlight of the selection.
        /// </summary>
        private void OnSearchFocus(object sender, EventArgs args)
        {
            HighLightSelection();
        }

        /// <summary>
        /// GotFocus,getting out free of "camera name" letters, depending on the situation
        /// </summary>
        private void OnSearchGotFocus(object sender, RoutedEventArgs e)
        {
            HighLightSelection();

            FocusSearchTextbox();
        }

        /// <summary>
        /// GotKeyboardFocus,getting out free of "camera name" letters, depending on the situation
        /// </summary>
        private void OnSearchGotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            FocusSearchTextbox();
        }

        /// <summary>
        /// Focus Search textbox.
        /// </summary>
        private void FocusSearchTextbox()
        {
            //getting out free of "camera name" letters if the mouse click
            if (this.TextBoxSearchInCameraSelector.Foreground != Brushes.Black)
            {
                TextBoxSearchInCameraSelector.Text = string.Empty;
                TextBoxSearchInCameraSelector.FontStyle = FontStyles.Normal;
                TextBoxSearchInCameraSelector.Foreground = Brushes.Black;
            }
            else
            {
                TextBoxSearchInCameraSelector.SelectAll();
            }
        }

        /// <summary>
        /// HighLightSelection
        /// </summary>
        public void OnItemContainersGeneratorStatusChanged(object sender, EventArgs e)
        {
            if (controlListBoxCameras.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                m_check = true;
                HighLightSelection();
            }
        }

        /// <summary>
        /// When searching or dragging about,highlight selections will be back on automatically
        /// </summary>
        private void HighLightSelection()
        {
            // m_check is set again when containers are generated, so the brush swap runs once per
            // generation.
            if (m_check)
            {
                for (int iCount = 0; iCount < controlListBoxCameras.Items.Count; iCount++)
                {
                    // Get the item to get its container
                    ListBoxItem elems = (ListBoxItem)this.controlListBoxCameras.ItemContainerGenerator.ContainerFromIndex(iCount);

                    // Replace the brush resource at ControlBrushKey with highlighted selection color.
                    elems.Resources.Remove(SystemColors.ControlBrushKey);
                    elems.Resources.Add(SystemColors.ControlBrushKey, SystemColors.HighlightBrush);
                }

                m_check = false;
            }

        }

        /// <summary>
        /// New search list
        /// </summary>
        /// <param name="word">the result of split key word string</param>
        /// <param name="list">the key list in the search list</param>
        /// <returns></returns>
        private bool NewSearchItem(string word, Collection<string> list)
        {
            foreach (string str in list)
            {
                if (string.Equals(str, word))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// TextChanged,changing the ok button dipslay
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(TextBoxSearchInCameraSelector.Text))
            {
                ButtonOKInCameraSelector.Visibility = Visibility.Hidden;
                Thickness thick = new Thickness(0);
                TextBoxSearchInCameraSelector.Margin = thick;
            }
            else
            {
                if (m_isInitialized)
                {
                    // The OK button appears only for real typed text (black), not for the gray
                    // placeholder.
                    if (TextBoxSearchInCameraSelector.Foreground == Brushes.Black
                        && ButtonOKInCameraSelector.Visibility == Visibility.Hidden)
                    {
                        ButtonOKInCameraSelector.Visibility = Visibility.Visible;
                        Thickness thick = new Thickness(0, 0, ButtonOKInCameraSelector.ActualWidth, 0);
                        TextBoxSearchInCameraSelector.Margin = thick;
                    }
                }
            }
        }

        /// <summary>
        /// Search click
        /// </summary>
        private void OnSearchClick(object sender, RoutedEventArgs e)
        {
            // Show context menu here when button is clicked, instead of showing it when right clicked
            ButtonSearchInCameraSelector.ContextMenu.PlacementTarget = ButtonSearchInCameraSelector;
            ButtonSearchInCameraSelector.ContextMenu.Placement = PlacementMode.Bottom;
            ButtonSearchInCameraSelector.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Ok click
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            string textToAdd = TextBoxSearchInCameraSelector.Text.Trim();
            if (!string.IsNullOrEmpty(textToAdd))
            {
                AddSearchItemFromTextBox(textToAdd);
                this.RefreshNameHostGUI();
            }
        }
        
        /// <summary>
        /// clear
        /// </summary>
        private void OnClearClick(object sender, RoutedEventArgs e)
        {
            StoreSearchList();
            CheckExcessInHistoryList(m_historySearchGroupList);
        }

        /// <summary>
        /// When save button is clicked, move it to favorite list from search list 
        /// </summary>
        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            //Return the favorite list is full
            if (m_favoriteSearchGroupList.Count >= 5)
            {
                string warningmsg = Application.Current.FindResource("stringMsgMaxNumberSearchItemMessage").ToString();
                MessageDisplayer.WarningMessage(this, warningmsg);
                return;
            }


            //Add the latest search word into the fav list
            this.UpdateGroupItemList(m_favoriteSearchGroupList, m_searchItemList);
            if (m_favoriteSearchGroupList[0].SearchItemList != null)
            {
                MenuItemFavoriteGroupInCameraSelector.IsEnabled = true;
            }
            else
            {
                MenuItemFavoriteGroupInCameraSelector.IsEnabled = false;
            }
        }

        /// <summary>
        /// Open menu click
        /// </summary>
        private void OnOpenButtonClick(object sender, RoutedEventArgs e)
        {
            // Show context menu here when button is clicked, instead of showing it when right clicked
            ButtonOpenInCameraSelector.ContextMenu.PlacementTarget = ButtonOpenInCameraSelector;
            ButtonOpenInCameraSelector.ContextMenu.Placement = PlacementMode.Bottom;
            ButtonOpenInCameraSelector.ContextMenu.IsOpen = true;

        }

        /// <summary>
        /// Switching groups lists, checks for same group or does it need to create group
        /// Creating a new group
        /// </summary>
        /// <param name="groupList">Group list to be modified (favorite/history)</param>
        /// <param name="searchItemList">Search item to be checked to see if it is in the group already</param>
        public void UpdateGroupItemList(ObservableCollection<SearchGroupItem> groupList, ObservableCollection<SearchItem> searchItemList)
        {
            //When favortite group list is empty,add a new group it
            if (groupList.Count <= 0)
            {
                // An empty list gets one placeholder with a null SearchItemList; callers read
                // index 0 without a check and rely on this entry.
                SearchGroupItem searchGroupItem = new SearchGroupItem(null);
                groupList.Insert(0, searchGroupItem);
                return;
            }
            else if (groupList.Count == 1)
            {
                if (groupList.First().SearchItemList == null)
                {
                    // The placeholder is dropped only when a real group is about to replace it.
                    if (searchItemList.Count > 0)
                    {
                        groupList.RemoveAt(0);
                    }
                }
            }

            // Insert the latest search group at the top
            SearchGroupItem latestSearchGroupItem = new SearchGroupItem(searchItemList);
            // An empty or null search list gives an empty GroupStr, so no group is inserted.
            if (!string.IsNullOrEmpty(latestSearchGroupItem.GroupStr))
            {
                groupList.Insert(0, latestSearchGroupItem);
            }
        }

        /// <summary>
        /// Load the search condition from init setting Configuration.xml of the camera selector section
        /// </summary>
        /// <param name="list">the list to be updated </param>
        /// <param name="groupType">the type of search group list will be updated</param>
        private void LoadSearchConditions(ObservableCollection<SearchGroupItem> list, string groupType)
        {
            InitSettingsDataProvider dataProvider = InitSettingsDataProvider.GetInstance();
            XmlNode node = dataProvider.GetFirstWindow(ViewerWindows.CameraSelector);

            if (node != null)
            {
                int maxCount = 0;
                string xmlNodePath = string.Empty;
                if (string.Equals(groupType, "Favorite"))
                {
                    // Both lists hold at most 5 groups; the count is checked per search node, so a
                    // list that is already full gets no further groups.
                    maxCount = 5;
                    xmlNodePath = "SearchItemCondition/Favorite/SearchGroup";
                }
                else
                {
                    maxCount = 5;
                    xmlNodePath = "SearchItemCondition/History/SearchGroup";
                }

                XmlNodeList nodes = node.SelectNodes(xmlNodePath);
                if (nodes != null)
                {
                    foreach (XmlNode groupNode in nodes)
                    {
                        if (groupNode.HasChildNodes)
                        {
                            XmlNodeList searchNodes = groupNode.SelectNodes("SearchList");
                            ObservableCollection<SearchItem> searchItemList = new ObservableCollection<SearchItem>();

                            foreach (XmlNode subNode in searchNodes)
                            {
                                if (list.Count >= maxCount)
                                {
                                    break;
                                }

                                SearchItem searchItem = new SearchItem();
                                XmlNode tempNode = subNode.SelectSingleNode("CategoryId");
                                if (tempNode != null)
                                {
                                    int categoryId;
                                    int.TryParse(tempNode.InnerText, out categoryId);
                                    // Unparsable or non-positive ids are skipped, since TryParse
                                    // leaves 0 on failure.
                                    if (categoryId > 0)
                                    {
                                        searchItem.CategoryId = (SearchItem.SearchCategory)categoryId;
                                        tempNode = subNode.SelectSingleNode("Category");
                                        // Category and KeyList must be present once a valid id is
                                        // found, or this throws.
                                        searchItem.Category = tempNode.InnerText;
                                        XmlNode keyListNode = subNode.SelectSingleNode("KeyList");
                                        XmlNodeList keyNodes = keyListNode.SelectNodes("Key");
                                        Collection<string> tempList = new Collection<string>();
                                        foreach (XmlNode keyNode in keyNodes)
                                        {
                                            tempList.Add(keyNode.InnerText);
                                        }
                                        searchItem.KeyList.Clear();
                                        searchItem.AddKeyToList(tempList);
                                        searchItemList.Add(searchItem);
                                    }
                                }
                            }

                            if (searchItemList.Count > 0)
                            {
                                SearchGroupItem tempGroup = new SearchGroupItem(searchItemList);
                                list.Add(tempGroup);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Load latest search list
        /// </summary>
        private void LoadCurrentSearchConditions()
        {
            InitSettingsDataProvider dataProvider = InitSettingsDataProvider.GetInstance();
            XmlNode node = dataProvider.GetFirstWindow(ViewerWindows.CameraSelector);
            if (node != null)
            {
                XmlNode tempNode = node.SelectSingleNode("SearchItemCondition/Current/SearchGroup");
                if (tempNode != null)
                {
                    if (tempNode.HasChildNodes)
                    {
                        XmlNodeList searchNodes = tempNode.SelectNodes("SearchList");

                        foreach (XmlNode subNode in searchNodes)
                        {
                            // The current search list holds at most 10 conditions, the same limit
                            // RefreshNameHostGUI enforces.
                            if (m_searchItemList.Count >= 10)
                            {
                                break;
                            }
                            SearchItem searchItem = new SearchItem();
                            XmlNode xmlNode = subNode.SelectSingleNode("CategoryId");
                            if (xmlNode != null)
                            {
                                int categoryId;
                                int.TryParse(xmlNode.InnerText, out categoryId);
                                if (categoryId > 0)
                                {
                                    searchItem.CategoryId = (SearchItem.SearchCategory)categoryId;
                                    xmlNode = subNode.SelectSingleNode("Category");
                                    searchItem.Category = xmlNode.InnerText;
                                    XmlNode keyListNode = subNode.SelectSingleNode("KeyList");
                                    XmlNodeList keyNodes = keyListNode.SelectNodes("Key");
                                    Collection<string> tempList = new Collection<string>();
                                    foreach (XmlNode keyNode in keyNodes)
                                    {
                                        tempList.Add(keyNode.InnerText);
                                    }
                                    searchItem.KeyList.Clear();
                                    searchItem.AddKeyToList(tempList);
                                    m_searchItemList.Add(searchItem);
                                }
                            }
                        }
                    }

                    if (m_searchItemList.Count > 0)
                    {
                        this.ListBoxSearchItemListInCameraSelector.Visibility = Visibility.Visible;
                        this.ListBoxSearchItemListInCameraSelector.ScrollIntoView(this.m_searchItemList.Last());
                    }
                }
            }
        }

        /// <summary>
        /// Called when mouse left button up on an item in the favorite group list
        /// </summary>
        private void OnSearchGroupMouseLeftButtonUpFavorite(object sender, MouseButtonEventArgs e)
        {
            ListBox groupList = sender as ListBox;
            if (groupList != null)
            {
                SearchGroupItem selectedItem = groupList.SelectedItem as SearchGroupItem;
                if (selectedItem != null)
                {
                    // The current search goes to history first, then the favourite is loaded in
                    // its place.
                    OnClearClick(null, null);
                    this.UpdateSearchItemList(selectedItem, m_favoriteSearchGroupList);
                }
            }
        }

        /// <summary>
        /// Called when mouse left button up on an item in the history group list
        /// </summary>
        private void OnSearchGroupMouseLeftButtonUpHistory(object sender, MouseButtonEventArgs e)
        {
            ListBox groupList = sender as ListBox;
            if (groupList != null)
            {
                SearchGroupItem selectedItem = groupList.SelectedItem as SearchGroupItem;
                if (selectedItem != null)
                {
                    this.StoreSearchList(); ;
                    this.UpdateSearchItemList(selectedItem, m_historySearchGroupList);
                    this.CheckExcessInHistoryList(m_historySearchGroupList);
                }
            }        
        }

        /// <summary>
        /// Store search list to history list
        /// </summary>
        private void StoreSearchList()
        {
            if (m_searchItemList.Count > 0)
            {
                this.UpdateGroupItemList(m_historySearchGroupList, m_searchItemList);
                if (m_historySearchGroupList[0].SearchItemList != null)
                {
                    MenuItemHistoryGroupListInCameraSelector.IsEnabled = true;
                }
                   
                // Clearing after the group is built matters only if SearchGroupItem keeps a
                // reference to this list; the order must stay as it is.
                m_searchItemList.Clear();
                ListBoxSearchItemListInCameraSelector.Visibility = Visibility.Hidden;
                ButtonSaveInCameraSelector.IsEnabled = false;
                ButtonClearInCameraSelector.IsEnabled = false;

                // Refresh search input
                RefreshSearchInput();
            }
        }

        /// <summary>
        /// Check the excess in history list
        /// </summary>
        private void CheckExcessInHistoryList(ObservableCollection<SearchGroupItem> historySearchList)
        {
            if (historySearchList.Count > 5)
            {
                // Removes from the end, keeping the 5 newest groups at the top, e.g. 7 groups lose
                // indexes 6 and 5.
                for (int i = historySearchList.Count; i > 5; i--)
                {
                    historySearchList.RemoveAt(i - 1);
                }
            }
        }

        /// <summary>
        /// Update the search item list according to selected group item
        /// </summary>
        /// <param name="selectedItem">Selected group item</param>
        /// <param name="list">update from this group to the searchlist</param>
        private void UpdateSearchItemList(SearchGroupItem selectedItem, ObservableCollection<SearchGroupItem> list)
        {
            if (selectedItem != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (string.Equals(list[i].SearchGuid, selectedItem.SearchGuid))
                    {
                        m_searchItemList.Clear();
                        foreach (SearchItem item in list[i].SearchItemList)
                        {
                            m_searchItemList.Add(item);
                        }

                        // Refresh the collection
                        m_camCollection.View.Refresh();
                        m_category = MenuItemCameraNameInCameraSelector.Header.ToString();
                        this.RefreshNameHostGUI();

                        break;
                    }
                }
            }

            //update GUI display
            ListBoxSearchItemListInCameraSelector.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Called when clicking the delete icon in the favorite list
        /// </summary>
        private void OnFavoriteListDeleteIconClick(object sender, RoutedEventArgs e)
        {
            DeleteGroupItem(sender, m_favoriteSearchGroupList);
            // Deleting the last group brings back the placeholder, so index 0 below always exists.
            if (m_favoriteSearchGroupList.Count == 0)
            {
                this.UpdateGroupItemList(m_favoriteSearchGroupList, null);
            }

            if (m_favoriteSearchGroupList[0].SearchItemList != null)
            {
                MenuItemFavoriteGroupInCameraSelector.IsEnabled = true;
            }
            else
            {
                MenuItemFavoriteGroupInCameraSelector.IsEnabled = false;
            }
        }

        /// <summary>
        /// Called when clicking the delete icon in the history list
        /// </summary>
        private void OnHistoryDeleteIconClick(object sender, RoutedEventArgs e)
        {
            DeleteGroupItem(sender, m_historySearchGroupList);
            if (m_historySearchGroupList.Count == 0)
            {
                this.UpdateGroupItemList(m_historySearchGroupList, null);
            }

            if (m_historySearchGroupList[0].SearchItemList != null)
            {
                MenuItemHistoryGroupListInCameraSelector.IsEnabled = true;
            }
            else
            {
                MenuItemHistoryGroupListInCameraSelector.IsEnabled = false;
            }
        }

        /// <summary>
        /// Delete the specific item from a list
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="list">A collection of search group items</param>
        private void DeleteGroupItem(object sender, ObservableCollection<SearchGroupItem> list)
        {
            Button button = sender as Button;

            if (button != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (string.Equals(list[i].SearchGuid, button.Tag.ToString()))
                    {
                        list.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Called when clicking the OK button for different categories
        /// </summary>
        /// <param name="sender">Object sender</param>
        private void OnCheckOkClick(object sender, RoutedEventArgs e)
        {
            Button okBtn = sender as Button;
            if (okBtn != null)
            {
                SearchItem.SearchCategory category = SearchItem.SearchCategory.None;
                MenuItem selectedMenuItem = GetSelectedMenuItem(okBtn.Tag.ToString(), ref category);
                if (selectedMenuItem != null)
                {
                    this.AddSearchItemFromCheckedMenuItem(category, selectedMenuItem);
                    selectedMenuItem.IsSubmenuOpen = false;
                    RefreshSearchInput();
                }
            }
        }

        /// <summary>
        /// Called when clicking the Cancel button for different categories
        /// </summary>
        /// <param name="sender">Object sender</param>
        private void OnCheckCancelClick(object sender, RoutedEventArgs e)
        {
            Button cancelBtn = sender as Button;
            if (cancelBtn != null)
            {
                SearchItem.SearchCategory category = SearchItem.SearchCategory.None;
                MenuItem selectedMenuItem = this.GetSelectedMenuItem(cancelBtn.Tag.ToString(), ref category);
                if (selectedMenuItem != null)
                {
                    selectedMenuItem.IsSubmenuOpen = false;
                    RefreshSearchInput();
                }
            }
        }

        /// <summary>
        /// Add the selected items to search item list
        /// </summary>
        /// <param name="category">Category ID which represents a specific category</param>
        /// <param name="menuItem">A top MenuItem in the context menu represents a specific category</param>
        private void AddSearchItemFromCheckedMenuItem(SearchItem.SearchCategory category, MenuItem menuItem)
        {
            Collection<CheckBox> checkboxList = this.GetCheckBoxList(menuItem.Items, true);
            if (checkboxList.Count > 0)
            {
                bool isSpecialCharacter = category.Equals(SearchItem.SearchCategory.Tag)
                    || category.Equals(SearchItem.SearchCategory.SSGName);
                Collection<string> keyList = new Collection<string>();
                for (int i = 0; i < checkboxList.Count; i++)
                {
                    // The select-all box is not a filter value and is left out of the keys.
                    if (!string.Equals(checkboxList[i].Name, "SelectAll"))
                    {
                        string content = checkboxList[i].Content.ToString();
                        if (isSpecialCharacter)
                        {
                            // Remove extra underscore for special character
                            content = content.Replace("__", "_");
                        }
                        keyList.Add(content);
                    }
                }

                SearchItem searchItem = new SearchItem();
                searchItem.CategoryId = category;
                searchItem.Category = menuItem.Header.ToString();
                searchItem.KeyList.Clear();
                searchItem.AddKeyToList(keyList);
                m_searchItemList.Add(searchItem);

                this.ListBoxSearchItemListInCameraSelector.Visibility = Visibility.Visible;
                this.ListBoxSearchItemListInCameraSelector.ScrollIntoView(this.m_searchItemList.Last());
            }
        }

        /// <summary>
        /// Get the menu item that is selected
        /// </summary>
        /// <param name="name">Name of target MenuItem</param>
        /// <param name="category">Category ID which represents a specific category</param>
        private MenuItem GetSelectedMenuItem(string name, ref SearchItem.SearchCategory category)
        {
            MenuItem selectedMenuItem = null;
            if (name == MenuItemTagButtonInCameraSelector.Name)
            {
                selectedMenuItem = MenuItemTagInCameraSelector;
                category = SearchItem.SearchCategory.Tag;
            }
            else if (name == MenuItemStatusButtonInCameraSelector.Name)
            {
                selectedMenuItem = MenuItemCameraStatusInCameraSelector;
                category = SearchItem.SearchCategory.Status;
            }
            else if (name == MenuItemModelButtonInCameraSelector.Name)
            {
                selectedMenuItem = MenuItemCameraModelInCameraSelector;
                category = SearchItem.SearchCategory.Model;
            }
            else if (name == MenuItemServerButtonInCameraSelector.Name)
            {
                selectedMenuItem = MenuItemStorageServerGroupNameInCameraSelector;
                category = SearchItem.SearchCategory.SSGName;
            }

            return selectedMenuItem;
        }
        #endregion

        #region Menu actions
        /// <summary>
        /// Called when a category submenu is closed. Unchecks all check boxes and disables the OK button.
        /// </summary>
        private void OnSubmenuClosed(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                Button okBtn = GetButton(menuItem.Items, 0);
                if (okBtn != null)
                {
                    okBtn.IsEnabled = false;
                }

                for (int i = 0; i < menuItem.Items.Count; i++)
                {
                    MenuItem subItem = menuItem.Items[i] as MenuItem;
                    if (subItem != null)
                    {
                        CheckBox checkbox = this.GetChildCheckBox(subItem);
                        if (checkbox != null)
                        {
                            checkbox.IsChecked = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when "Select All" checkbox is clicked
        /// </summary>
        /// <param name="sender">Object sender.</param>
        private void OnCheckSelectAllClick(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                if (checkbox.IsChecked != null)
                {
                    MenuItem parentMenuItem = this.GetParentMenuItem(sender);
                    if (parentMenuItem != null && parentMenuItem.Items.Count > 0)
                    {
                        Collection<CheckBox> checkBoxList = this.GetCheckBoxList(parentMenuItem.Items, false);
                        bool isItemChecked = checkbox.IsChecked.Value;
                        foreach (CheckBox item in checkBoxList)
                        {
                            item.IsChecked = isItemChecked;
                        }

                        Button okBtn = GetButton(parentMenuItem.Items, 0);
                        if (okBtn != null)
                        {
                            okBtn.IsEnabled = isItemChecked;
                            Keyboard.Focus(checkbox);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the menu item in submenu is clicked
        /// </summary>
        /// <param name="sender">Object sender.</param>
        private void OnCheckMenuItemClick(object sender, RoutedEventArgs e)
        {
            CheckBox checkedItem = sender as CheckBox;
            if (checkedItem != null)
            {
                MenuItem parentMenuItem = this.GetParentMenuItem(sender);
                if (parentMenuItem != null && parentMenuItem.Items.Count > 0)
                {
                    Collection<CheckBox> checkboxList = this.GetCheckBoxList(parentMenuItem.Items, false);
                    if (checkboxList != null)
                    {
                        // The list is built in menu order, so index 0 is the select-all box; the
                        // others set it to checked, unchecked or mixed (null).
                        CheckBox allItemsCheck = checkboxList[0];
                        if (allItemsCheck != null)
                        {
                            int checkboxCount = 0;
                            for (int i = 1; i < checkboxList.Count; i++)
                            {
                                if (checkboxList[i].IsChecked != null
                                    && checkboxList[i].IsChecked == true)
                                {
                                    checkboxCount++;
                                }
                            }

                            if (checkboxCount == checkboxList.Count - 1)
                            {
                                allItemsCheck.IsChecked = true;
                            }
                            else if (checkboxCount == 0)
                            {
                                allItemsCheck.IsChecked = false;
                            }
                            else
                            {
                                allItemsCheck.IsChecked = null;
                            }

                            Button okBtn = this.GetButton(parentMenuItem.Items, 0);
                            if (okBtn != null)
                            {
                                if (checkboxCount > 0)
                                {
                                    okBtn.IsEnabled = true;
                                }
                                else
                                {
                                    okBtn.IsEnabled = false;
                                }
                                Keyboard.Focus(checkedItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the checkbox list from a collection of menu items
        /// </summary>
        /// <param name="items">A collection of menu items</param>
        /// <param name="isCheckedItem">True if the check box is checked</param>
        private Collection<CheckBox> GetCheckBoxList(ItemCollection items, bool isCheckedItem)
        {
            Collection<CheckBox> checkboxList = new Collection<CheckBox>();
            for (int i = 0; i < items.Count; i++)
            {
                MenuItem item = items[i] as MenuItem;
                if (item != null)
                {
                    CheckBox checkbox = this.GetChildCheckBox(item);
                    if (checkbox != null)
                    {
                        if (isCheckedItem)
                        {
                            // A mixed state (null) counts as unchecked.
                            if (checkbox.IsChecked == null 
                                 || checkbox.IsChecked == false)
                            {
                                continue;
                            }
                        }
                        checkboxList.Add(checkbox);
                    }
                }
            }

            return checkboxList;
        }

        /// <summary>
        /// Get the check box from a menu
        /// </summary>
        private CheckBox GetChildCheckBox(MenuItem menu)
        {
            if (menu != null && VisualTreeHelper.GetChildrenCount(menu) > 0)
            {
                // Relies on the MenuItemCheckBox and MenuItemSelectAll templates having the
                // CheckBox as their only root child.
                return VisualTreeHelper.GetChild(menu, 0) as CheckBox;
            }
            return null;
        }

        /// <summary>
        /// Get the button at the first or second place for one category
        /// </summary>
        private Button GetButton(ItemCollection items, int button)
        {
            // The OK/Cancel item is always the last child of a category submenu; index 0 is OK and
            // 1 is Cancel in its grid.
            MenuItem submenu = items.GetItemAt(items.Count - 1) as MenuItem;
            if (submenu != null)
            {
                Grid buttonPanel = VisualTreeHelper.GetChild(submenu, 0) as Grid;
                if (buttonPanel != null && buttonPanel.Children.Count > 0)
                {
                    return VisualTreeHelper.GetChild(buttonPanel, button) as Button;
                }
            }
            return null;
        }

        /// <summary>
        /// Called when preview key down in the search text box.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Use the real key when the key was processed by the IME
            Key key;
            if (e.Key == Key.ImeProcessed)
            {
                key = e.ImeProcessedKey;
            }
            else
            {
                key = e.Key;
            }

            // Escape is not passed on
            if (key == Key.Escape)
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }

            // Remember whether Return was used to commit the IME input
            if (e.ImeProcessedKey == Key.Return)
            {
                m_enterIME = true;
            }
            else
            {
                m_enterIME = false;
            }
        }

        /// <summary>
        /// Called when key up in the search text box. Return adds the text to the search list.
        /// </summary>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (m_enterIME)
                {
                    return;
                }

                string textToAdd = TextBoxSearchInCameraSelector.Text.Trim();
                if (!string.IsNullOrEmpty(textToAdd))
                {
                    AddSearchItemFromTextBox(textToAdd);
                }
            }
        }

        /// <summary>
        /// Called when preview key up on a menu item.
        /// </summary>
        private void OnPreviewKeyUpMenu(object sender, KeyEventArgs e)
        {
            MenuItem rootMenu = sender as MenuItem;
            object focusedElement = e.KeyboardDevice.FocusedElement;
            if (rootMenu != null && focusedElement != null)
            {
                if (focusedElement.GetType() == typeof(MenuItem))
                {
                    MenuItem keyUpSrcMenu = focusedElement as MenuItem;
                    if (keyUpSrcMenu != null)
                    {
                        string headerOfRootMenu = rootMenu.Header.ToString();
                        string tagString = MenuItemTagInCameraSelector.Header.ToString();
                        string statusString = MenuItemCameraStatusInCameraSelector.Header.ToString();
                        string modelString = MenuItemCameraModelInCameraSelector.Header.ToString();
                        string ssgString = MenuItemStorageServerGroupNameInCameraSelector.Header.ToString();
                        if (!string.IsNullOrEmpty(headerOfRootMenu)
                            && (string.Equals(headerOfRootMenu, tagString) || 
                                string.Equals(headerOfRootMenu, statusString) ||
                                string.Equals(headerOfRootMenu, modelString) ||
                                string.Equals(headerOfRootMenu, ssgString)))
                        {
                            string headerOfKeyDownMenu = keyUpSrcMenu.Header.ToString();
                            if (string.IsNullOrEmpty(headerOfKeyDownMenu))
                            { 
                                return; 
                            }
                            string ssgTextStr = MenuItemServerButtonInCameraSelector.Header.ToString();
                            if (string.Equals(headerOfKeyDownMenu, ssgTextStr))
                            {
                                Button okBtn = GetButton(rootMenu.Items, 0);
                                Button cancelBtn = GetButton(rootMenu.Items, 1);
                                if (okBtn != null && cancelBtn != null)
                                {
                                    if (okBtn.IsEnabled)
                                    {
                                        Keyboard.Focus(okBtn);
                                    }
                                    else
                                    {
                                        Keyboard.Focus(cancelBtn);
                                    }
                                }
                            }
                            else if (!string.Equals(headerOfKeyDownMenu, tagString) && !string.Equals(headerOfKeyDownMenu, statusString) &&
                                !string.Equals(headerOfKeyDownMenu, modelString) && !string.Equals(headerOfKeyDownMenu, ssgString))
                            {
                                Collection<CheckBox> checkboxList = this.GetCheckBoxList(rootMenu.Items, false);
                                for (int i = 0; i < checkboxList.Count; i++)
                                {
                                    if (Object.Equals(checkboxList[i].Content, headerOfKeyDownMenu))
                                    {
                                        Keyboard.Focus(checkboxList[i]);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (focusedElement.GetType() == typeof(CheckBox))
                {
                    CheckBox item = focusedElement as CheckBox;
                    if (item != null && e.Key == Key.Space)
                    {
                        item.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Called when key down on a sub menu item.
        /// </summary>
        private void OnKeyDownMenu(object sender, KeyEventArgs e)
        {
            if (e != null && e.Key == Key.Return)
            {
                CheckBox menuItem = sender as CheckBox;
                if (menuItem != null)
                {
                    MenuItem parentMenu = this.GetParentMenuItem(menuItem);
                    if (parentMenu != null)
                    {
                        Button okBtn = GetButton(parentMenu.Items, 0);
                        if (okBtn != null)
                        {
                            // Add items to search list
                            this.OnCheckOkClick(okBtn, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when preview key down on a sub menu item.
        /// </summary>
        private void OnPreviewKeyDownMenu(object sender, KeyEventArgs e)
        {
            if (e != null && e.Key == Key.Space)
            {
                CheckBox menuItem = sender as CheckBox;
                if (menuItem != null)
                {
                    // Ignore for repeat when key pressed down and hold,
                    // which will change the check box state in each repeat key press.
                    if (!e.IsRepeat)
                    {
                        if (menuItem.IsChecked != null)
                        {
                            // The box toggles here, so the handler marks the event handled to keep
                            // the default toggle from undoing it.
                            menuItem.IsChecked = !menuItem.IsChecked;
                        }
                        else
                        {
                            menuItem.IsChecked = false;
                        }

                        string header = menuItem.Content.ToString();
                        string allTagString = MenuItemAllTagInCameraSelector.Header.ToString();
                        string allStatusString = MenuItemAllStatusInCameraSelector.Header.ToString();
                        string allModelString = MenuItemAllModelsInCameraSelector.Header.ToString();
                        string allSSGString = MenuItemAllServersInCameraSelector.Header.ToString();
                        if (string.Equals(header, allTagString) || string.Equals(header, allStatusString)
                            ||string.Equals(header, allModelString) || string.Equals(header, allSSGString))
                        {
                            this.OnCheckSelectAllClick(menuItem, null);
                        }
                        else
                        {
                            this.OnCheckMenuItemClick(menuItem, null);
                        }
                    }

                    // On preview key down doesn't open parent menu.
                    e.Handled = true;
                }
            }
        }
        #endregion

        #region OnSearchListMouseUp
        /// <summary>
        /// Delete every search item after the selected one
        /// </summary>
        private void OnSearchListMouseUp(object sender, MouseButtonEventArgs e)
        {
            int selectedCount = this.ListBoxSearchItemListInCameraSelector.SelectedIndex;
            // Clicking a condition keeps it and drops all later ones; clicking the last one or
            // nothing does nothing.
            if (selectedCount < 0 || m_searchItemList.Count - 1 <= selectedCount)
            {
                return;
            }
            else
            {
                bool removed = false;
                while (selectedCount < m_searchItemList.Count - 1)
                {
                    int lastIdx = m_searchItemList.Count - 1;
                    m_searchItemList.RemoveAt(lastIdx);
                    removed = true;
                }

                if (removed)
                {
                    // Refresh the collection
                    m_camCollection.View.Refresh();
                    m_category = MenuItemCameraNameInCameraSelector.Header.ToString();
                    this.RefreshNameHostGUI();
                }
            }
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Refresh search input area and close popup context menu.
        /// </summary>
        private void RefreshSearchInput()
        {
            //refresh the collection
            m_camCollection.View.Refresh();
            m_category = MenuItemCameraNameInCameraSelector.Header.ToString();
            this.RefreshNameHostGUI();
            ButtonSearchInCameraSelector.ContextMenu.IsOpen = false;
            ButtonSearchInCameraSelector.Focus();         
        }

        /// <summary>
        /// Refresh the displayed words of search
        /// </summary>
        private void RefreshNameHostGUI()
        {
            //reset the GUI
            ButtonOKInCameraSelector.Visibility = Visibility.Hidden;
            TextBoxSearchInCameraSelector.Visibility = Visibility.Visible;
            TextBoxSearchInCameraSelector.FontStyle = FontStyles.Italic;
            TextBoxSearchInCameraSelector.Foreground = Brushes.Gray;
            TextBoxSearchInCameraSelector.Text = m_category;
            Thickness thick = new Thickness(0);
            TextBoxSearchInCameraSelector.Margin = thick;

            // At 10 conditions text input and the category menu are disabled.
            if (m_searchItemList != null && m_searchItemList.Count >= 10)
            {
                TextBoxSearchInCameraSelector.IsEnabled = false;
                ButtonSearchInCameraSelector.IsEnabled = false;
            }
            else
            {
                TextBoxSearchInCameraSelector.IsEnabled = true;
                ButtonSearchInCameraSelector.IsEnabled = true;
            }

            if (m_searchItemList.Count > 0)
            {
                ButtonClearInCameraSelector.IsEnabled = true;
                ButtonSaveInCameraSelector.IsEnabled = true;
            }
        }

        /// <summary>
        /// Add the text to search item list
        /// </summary>
        /// <param name="key">Content in search textbox</param>
        private void AddSearchItemFromTextBox(string key)
        {
            // Only name/host is typed; with another category shown, nothing is added.
            if (!string.IsNullOrEmpty(key) && string.Equals(m_category, MenuItemCameraNameInCameraSelector.Header.ToString()))
            {
                SearchItem searchItem = new SearchItem();
                //The first item moved into the searchItemList
                searchItem.CategoryId = SearchItem.SearchCategory.NameOrHost;
                searchItem.Category = m_category;
                //split the key string to the collection of the serachItem
                string[] separators = { " " };
                // Words are split on spaces; a camera matches when any word occurs in its name or
                // host.
                string[] results = key.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                Collection<string> keyList = new Collection<string>();
                if (results != null)
                {
                    foreach (string str in results)
                    {
                        keyList.Add(str);
                    }
                }
                searchItem.AddKeyToList(keyList);
                m_searchItemList.Add(searchItem);

                // Refresh search input.
                RefreshSearchInput();

                //update GUI display
                ListBoxSearchItemListInCameraSelector.Visibility = Visibility.Visible;
                this.ListBoxSearchItemListInCameraSelector.ScrollIntoView(this.m_searchItemList.Last());

            }
        }

        /// <summary>
        /// Search and filter in camera collection(ObservableCollection class) for searching
        /// </summary>
        private void FilterBySearchList(object sender, FilterEventArgs e)
        {
            VCM.VCM_CameraData vcmCameraData = e.Item as VCM.VCM_CameraData;
            if (vcmCameraData != null)
            {
                if (HasTagPermission(vcmCameraData) && !IsCamItemHeader(vcmCameraData))
                {
                    //When search item list is not empty, search according to the content in TextBos by AND.
                    if (m_searchItemList != null && m_searchItemList.Count > 0)
                    {
                        // Update the status of save and clear button
                        ButtonSaveInCameraSelector.IsEnabled = true;
                        ButtonClearInCameraSelector.IsEnabled = true;
                        string cameraName;
                        string cameraHost;
                        foreach (SearchItem item in m_searchItemList)
                        {
                            if (item.CategoryId == SearchItem.SearchCategory.NameOrHost)
                            {
                                cameraName = vcmCameraData.CameraName;
                                cameraHost = vcmCameraData.Host;
                                // Cameras with no name or host are not filtered by this condition.
                                if (!string.IsNullOrEmpty(cameraName) || !string.IsNullOrEmpty(cameraHost))
                                {
                                    if (
                                        (!string.IsNullOrEmpty(cameraName)
                                        && Search(cameraName, item.GetKeyList())) ||
                                        (!string.IsNullOrEmpty(cameraHost)
                                        && Search(cameraHost, item.GetKeyList()))
                                    )
                                    {
                                        // Check for next item
                                        continue;
                                    }
                                    else
                                    {
                                        e.Accepted = false;
                                        return;
                                    }
                                }
                            }

                            if (item.CategoryId == SearchItem.SearchCategory.Tag)
                            {
                                Collection<string> tagList = vcmCameraData.Keywords;
                                // A camera with no tag collection passes the tag condition.
                                if (tagList != null && !this.ContainsTag(tagList, item.GetKeyList()))
                                {
                                    e.Accepted = false;
                                    return;
                                }
                            }

                            if (item.CategoryId == SearchItem.SearchCategory.Status)
                            {
                                string camStatus = vcmCameraData.CamStatus;
                                // Empty status, model or group name lets the camera pass that
                                // condition.
                                if (!string.IsNullOrEmpty(camStatus))
                                {
                                    bool hasStatus = false;
                                    foreach (string status in item.GetKeyList())
                                    {
                                        string statusStr = GetTranslatedCamStatus(status);
                                        if (string.Equals(camStatus, statusStr))
                                        { 
                                            hasStatus = true;
                                            break;
                                        }
                                        else
                                        {
                                            string camModel = vcmCameraData.CameraServerType;
                                            // For a camera whose model contains "Axis", timeout
                                            // status counts as Error.
                                            if (!string.IsNullOrEmpty(camModel)
                                                && camModel.Contains("Axis")
                                                && string.Equals(statusStr, "Error")
                                                && string.Equals(camStatus,
                                                                 VCM.VCM_CameraStatusType.VCM_CAM_STATUS_TIMEOUT.ToString()))
                                            {
                                                hasStatus = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (!hasStatus)
                                    {
                                        e.Accepted = false;
                                        return;
                                    }
                                }
                            }

                            if (item.CategoryId == SearchItem.SearchCategory.Model)
                            {
                                string camModel = vcmCameraData.CameraServerType;
                                if (!string.IsNullOrEmpty(camModel))
                                {
                                    bool hasModel = false;
                                    foreach (string model in item.GetKeyList())
                                    {
                                        if (string.Equals(camModel, model, StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            hasModel = true;
                                            break;
                                        }
                                    }
                                    if (!hasModel)
                                    {
                                        e.Accepted = false;
                                        return;
                                    }
                                }
                            }

                            if (item.CategoryId == SearchItem.SearchCategory.SSGName)
                            {
                                string ssgName = vcmCameraData.GroupName;
                                if (!string.IsNullOrEmpty(ssgName))
                                {
                                        bool hasSsg = false;
                                        foreach (string ssg in item.GetKeyList())
                                        {
                                            if (string.Equals(ssgName, ssg, StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                hasSsg = true;
                                                break;
                                            }
                                        }
                                        if (!hasSsg)
                                        {
                                            e.Accepted = false;
                                            return;
                                        }
                                }
                            }
                        }
                    }
                    e.Accepted = true;
                }
            }
        }

        /// <summary>
        /// Check if any of the Tag item are present in the vr camera collection tags.
        /// </summary>
        /// <param name="tags">Total tags collection of vr camera.</param>
        /// <param name="keyList">Selected tag item for filter.</param>
        private bool ContainsTag(Collection<string> tags, Collection<string> keyList)
        {
            foreach (string key in keyList)
            {
                string noTag = Application.Current.FindResource("stringMsgNoTag").ToString();

                if (string.Equals(key, noTag))
                {
                    // The "no tag" key matches cameras that have no tags at all.
                    if (tags.Count == 0)
                    {
                        return true;
                    }
                }

                for (int i = 0; i < tags.Count; i++)
                {
                    if (tags[i].ToLower().Equals(key.ToLower()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Called to get the translated status for the specific status
        /// </summary>
        private string GetTranslatedCamStatus(string status)
        {
            string camStatus = status;
            if (string.Compare(camStatus, MenuItemRecordingInCameraSelector.Header.ToString()) == 0)
            {
                camStatus = "Recording";
            }
            else if (string.Compare(camStatus, MenuItemMonitoringInCameraSelector.Header.ToString()) == 0)
            {
                camStatus = "Monitoring";
            }
            else if (string.Compare(camStatus, MenuItemConnectingInCameraSelector.Header.ToString()) == 0)
            {
                camStatus = "Connecting";
            }
            else if (string.Compare(camStatus, MenuItemIdleInCameraSelector.Header.ToString()) == 0)
            {
                camStatus = "Idle";
            }
            else if (string.Compare(camStatus, MenuItemDisabledInCameraSelector.Header.ToString()) == 0)
            {
                camStatus = "Disabled";
            }
            else if (string.Compare(camStatus, MenuItemErrorInCameraSelector.Header.ToString()) == 0)
            {
                camStatus = "Error";
            }
            else if (string.Compare(camStatus, MenuItemUnlicensedInCameraSelector.Header.ToString()) == 0)
            {
                camStatus = "Unlicensed";
            }
            return camStatus;
        }
        #endregion

        #region Context Menu Properties

        /// <summary>
        /// Callback to open the camera properties dialog
        /// </summary>
        private void OnPropertiesClick(object sender, RoutedEventArgs e)
        {
            VCM.VCM_CameraData item = this.controlListBoxCameras.SelectedItem as VCM.VCM_CameraData;
            if (item != null)
            {
                string camID = item.CamId;
                string ssgID = item.GroupId;
                if (!string.IsNullOrEmpty(camID) && !string.IsNullOrEmpty(ssgID))
                {
                    CameraProperties cameraProperties = new CameraProperties(ssgID, camID);
                    cameraProperties.Owner = this;
                    cameraProperties.Icon = this.Icon;
                    cameraProperties.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Callback to open the recent events dialog with the current VR camera selected
        /// </summary>
        private void OnRecentEventsClick(object sender, RoutedEventArgs e)
        {
            VCM.VCM_CameraData item = this.controlListBoxCameras.SelectedItem as VCM.VCM_CameraData;
            if (item != null)
            {
                string cameraId = item.CamId;
                string ssgId = item.GroupId;
                string cameraServerId = VCM.VCM_ConfigMngr.GetInstance().GetCameraServerObjId(ssgId, cameraId);
                string camHostName = VCM.VCM_ConfigMngr.GetInstance().GetCameraHostNameOrIp(ssgId, cameraServerId);
                if (EventSearch.HasInstance())
                {
                    if (EventSearch.GetInstance().IsVisible)
                    {
                        EventSearch.GetInstance().controlTextBoxDescription.Clear();
                        EventSearch.GetInstance().SetAndSearchHostNameOrIP(camHostName);
                        EventSearch.GetInstance().Activate();
                    }
                    else
                    {
                        EventSearch p = EventSearch.GetInstance();
                        MainWindowUtilities.LaunchDialog(p, MainWindowUtilities.ShowDialogType.ShowActivate);
                        p.SetAndSearchHostNameOrIP(camHostName);
                    }
                }
                else
                {
                    EventSearch recentEvents = EventSearch.GetInstance();
                    if (!recentEvents.IsVisible)
                    {
                        recentEvents.Owner = ViewerUIUtilities.GetCurMainWindow();
                        recentEvents.Icon = ViewerUIUtilities.GetCurMainWindow().Icon;
                        recentEvents.Show();
                        recentEvents.SetAndSearchHostNameOrIP(camHostName);
                    }
                }
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// When camera item is right clicked, 
        /// then context menu for camItem context,
        /// is executed
        /// </summary>
        private void OnCamItemContextMenuOpened(object sender, RoutedEventArgs e)
        {
            int selectedItemsCount = controlListBoxCameras.SelectedItems.Count;

            LYT.LYT_DynamicLayout layout = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLayout() as LYT.LYT_DynamicLayout;
            controlMenuItemAddToLayout.IsEnabled = layout == null;

            // Enable/ disable Properties menu item
            if (selectedItemsCount == 1)
            {
                controlMenuItemProperties.IsEnabled = true;
            }
            else
            {
                controlMenuItemProperties.IsEnabled = false;
            }

            // Enable/ disable Recent Events menu item
            controlMenuItemRecentEvents001.IsEnabled = (selectedItemsCount == 1);
        }

        // Support mouse wheel scroll of the camera list.
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            controlScrollViewerCameraList.ScrollToVerticalOffset(
                controlScrollViewerCameraList.VerticalOffset - e.Delta);
        }

        /// <summary>
        /// Sets close type.
        /// </summary>
        /// <param name="close">Close type.</param>
        private void CloseType(bool close)
        {
            this.m_closeType = close;
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Check if vr camera has the VR permissions.
        /// </summary>
        /// <param name="item">VR camera data.</param>
        private bool HasPermission(VCM.VCM_CameraData item)
        {
            if (item != null)
            {
                string camId = item.CamId;
                string groupId = item.GroupId;
                if (camId != null && groupId != null
                    && VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(groupId,
                    camId, VCM.VCM_PermissionType.LiveViewing))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets Accepted flag to true if the Camera is not a type header
        /// and has not been filtered by GroupType.
        /// </summary>
        private void FilterByTagPermission(object sender, FilterEventArgs e)
        {
            VCM.VCM_CameraData vcmCameraData = e.Item as VCM.VCM_CameraData;
            if (vcmCameraData != null)
            {
                e.Accepted = this.HasTagPermission(vcmCameraData) && !this.IsCamItemHeader(vcmCameraData);
            }
        }

        /// <summary>
        /// Check if vr camera contains key.
        /// </summary>
        /// <param name="data">VR camera data.</param>
        /// <param name="keyList">key list.</param>
        private bool Search(string data, Collection<string> keyList)
        {
            foreach (string key in keyList)
            {
                if (data.ToLower().Contains(key.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check if vr camera has the tag permissions.
        /// </summary>
        /// <param name="item">An instance of a Video Recorder camera.</param>
        private bool HasTagPermission(VCM.VCM_CameraData item)
        {
            string camId = item.CamId;
            string ssgId = item.GroupId;
            string connectedGroupId = VCM.VCM_ConfigMngr.GetInstance().GetConnectedGrpId(ssgId);
            Collection<string> tagList = new Collection<string>();

            // Get all the keywords from the view group and its child groups for VR recorders
            foreach (VCM.VCM_PermissionType parentPermissionForCamera in m_parentPermissionsForCameras)
            {
                // The first permission that returns tags decides the restriction; with no tags
                // from any permission, every camera is shown.
                tagList = VCM.VCM_ConfigMngr.GetInstance().GetTagsOfPermission(ssgId, connectedGroupId, parentPermissionForCamera);
                if (tagList.Count != 0)
                {
                    break;
                }
            }

            // There is no restriction, so the VR cameras are shown even if no tag is defined.
            if (tagList.Count == 0)
            {
                return true;
            }
            else
            {
                Collection<string> tags = item.Keywords;
                if (tagList.Count > 0 && camId != null && ssgId != null)
                {
                    foreach (string tag in tagList)
                    {
                        if (tags.Contains(tag))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Refreshes the camera collection.
        /// </summary>
        private void RefreshView()
        {
            if (this.m_camCollection != null && this.m_camCollection.View != null)
            {
                // refresh the collection.
                m_camCollection.View.Refresh();
            }
            this.UpdateCamModels();
            this.UpdateTags();
            this.UpdateSSGList();
        }

        /// <summary>
        /// This method will be called when Config is updated
        /// </summary>
        /// <param name="ssgId">Id of the ssg</param>
        /// <param name="id">Object id</param>
        /// <param name="type">Type of update</param>
        public void ConfigUpdateCallback(string ssgId, string id, VCM.VCM_UpdateType type)
        {
            if (this.m_camCollection != null && this.m_camCollection.View != null)
            {
                if (   type == VCM.VCM_UpdateType.AddCamera
                    || type == VCM.VCM_UpdateType.DeleteCamera
                    || type == VCM.VCM_UpdateType.VCM_UPDATE_INIT_VR_CAMS
                    || type == VCM.VCM_UpdateType.VCM_UPDATE_VR_CAM
                    || type == VCM.VCM_UpdateType.VCM_UPDATE_VR_CAM_ENABLED
                    || type == VCM.VCM_UpdateType.VCM_UPDATE_VR_CAM_NOT_LICENSED
                    || type == VCM.VCM_UpdateType.CameraConfig)
                {
                    // Config callbacks can come from another thread, so the refresh is marshalled
                    // to the UI dispatcher.
                    this.Dispatcher.BeginInvoke(new RefreshViewDelegate(this.RefreshView));
                }
            }
        }

        /// <summary>
        /// This method will be called when Cam status is updated
        /// </summary>
        /// <param name="ssgId">Id of the ssg</param>
        /// <param name="camId">Camera object id.</param>
        /// <param name="camStatus">Camera status</param>
        public void CamStatusUpdateCallback(string ssgId, string camId, VCM.VCM_CameraStatusType camStatus)
        {
            if (this.m_camCollection != null && this.m_camCollection.View != null)
            {
                if (camStatus == VCM.VCM_CameraStatusType.Disabled
                    || camStatus == VCM.VCM_CameraStatusType.StatusRecording
                    || camStatus == VCM.VCM_CameraStatusType.StatusMonitoring
                    || camStatus == VCM.VCM_CameraStatusType.CAMERA_STARTING
                    || camStatus == VCM.VCM_CameraStatusType.StatusIdle
                    || camStatus == VCM.VCM_CameraStatusType.ERR_CAMERA_STATUS
                    || camStatus == VCM.VCM_CameraStatusType.ERR_UNLICENSED)
                {
                    this.CameraCollectionRefresh();
                }
            }
        }

        /// <summary>
        /// Camera collection refresh callback
        /// </summary>
        private void CameraCollectionRefreshCallback(object sender, ElapsedEventArgs e)
        {
            RefreshDelegate del = new RefreshDelegate(
                        delegate()
                        {
                            if (this.m_camCollection != null && this.m_camCollection.View != null)
                            {
                                // refresh the collection.
                                this.m_camCollection.View.Refresh();
                            }
                        });
            this.Dispatcher.BeginInvoke(del);
        }

        /// <summary>
        /// Method that invokes refresh delegate.
        /// </summary>
        private void CameraCollectionRefresh()
        {
            // Stop and Start restart the 1000 ms wait; the lock keeps callers on other threads
            // from running them interleaved.
            lock (m_RefreshTimer)
            {
                m_RefreshTimer.Stop();
                m_RefreshTimer.Start();
            }
        }

        /// <summary>
        /// Called when some changes occur to the permissions
        /// </summary>
        /// <param name="ssgId">Id of the ssg to be updated.</param>
        /// <param name="groupId">Group id for permissions</param>
        /// <param name="permissionRefNodes">Permission reference nodes to be updated</param>
        /// <param name="updateType">type of update</param>
        private void UpdateForPermissionChange(string ssgId, string groupId,
            XmlNodeList permissionRefNodes, VCM.VCM_UpdateType updateType)
        {
            string connectedGroupId = string.Empty;
            connectedGroupId = VCM.VCM_ConfigMngr.GetInstance().GetConnectedGrpId(ssgId);

            if (!string.IsNullOrEmpty(ssgId) && connectedGroupId.Equals(groupId))
            {
                switch (updateType)
                {
                    case VCM.VCM_UpdateType.VCM_UPDATE_VR_CAM_USE:
                    case VCM.VCM_UpdateType.VCM_UPDATE_VR_CAM_USE_TAG_SEARCH:
                        foreach (XmlNode permissionRef in permissionRefNodes)
                        {
                            if (string.Equals(permissionRef.InnerText, VCM.VCM_PermissionType.VCM_PERM_EDITCAMERA.ToString()))
                            {
                                this.EnableDisableContextMenuItems(VCM.VCM_PermissionType.VCM_PERM_EDITCAMERA);
                            }
                        }
                        break;
                }
                if (this.m_camCollection != null && this.m_camCollection.View != null)
                {
                    // refresh the collection. 
                    m_camCollection.View.Refresh();
                }
                CloseDialog(ssgId);
            }
        }

        /// <summary>
        /// Close the camera properties dialog
        /// </summary>
        /// <param name="ssgId">Id of the ssg</param>
        private void CloseDialog(string ssgId)
        {
            CameraProperties cameraPropertiesDialog = CameraProperties.GetInstance();
            if (!string.IsNullOrEmpty(ssgId) && cameraPropertiesDialog != null)
            {
                string connectedGroupId = VCM.VCM_ConfigMngr.GetInstance().GetConnectedGrpId(ssgId);

                Collection<string> tagList = new Collection<string>();
                // Get all the keywords from the view group and its child groups for VR recorders
                foreach (VCM.VCM_PermissionType parentPermissionForCamera in m_parentPermissionsForCameras)
                {
                    tagList = VCM.VCM_ConfigMngr.GetInstance().GetTagsOfPermission(ssgId, connectedGroupId, parentPermissionForCamera);
                    if (tagList.Count != 0)
                    {
                        break;
                    }
                }

                bool hasPermission = false;
                if (tagList.Count != 0)
                {
                    Collection<string> camIdList = new Collection<string>();
                    camIdList = m_configMngr.GetCameraIds(ssgId);
                    if (camIdList != null)
                    {
                        foreach (string camItem in camIdList)
                        {
                            hasPermission = false;
                            hasPermission = m_configMngr.HasPermittedTags(tagList, ssgId, camItem);
                            // Only the properties dialog of a camera that is no longer permitted
                            // is closed.
                            if (!hasPermission && cameraPropertiesDialog != null
                                && string.Equals(cameraPropertiesDialog.CamId, camItem))
                            {
                                ViewerUIUtilities.CloseAllChildDialogs(cameraPropertiesDialog);
                                cameraPropertiesDialog.Close();
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enables or Disables the context menu items
        /// </summary>
        /// <param name="permissionType">permission type</param>
        private void EnableDisableContextMenuItems(VCM.VCM_PermissionType permissionType)
        {
            int selectedItemsCount = controlListBoxCameras.SelectedItems.Count;

            // When context menu is opened and permission changed, the Properties
            // menu item is enabled only for a single selection.
            if (controlListBoxCameras.ContextMenu.IsOpen)
            {
                if (selectedItemsCount == 1)
                {
                    controlMenuItemProperties.IsEnabled = true;
                }
                else
                {
                    controlMenuItemProperties.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Select the dropped video windows
        /// </summary>
        public static void SelectDroppedVWs()
        {
            LayoutUIMngr layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            if (layoutUIMngr != null)
            {
                // select only last N video windows, where N = VWCount(after drag and drop) - m_currentVideoWindowCount
                int selectedVWCount = layoutUIMngr.GetVWCount() - CameraSelector.VideoWindowCount;
                CameraSelector.SelectLastNVideoWindows(selectedVWCount);
            }
        }

        /// <summary>
        /// Select the newly added VWs
        /// </summary>
        public static void SelectAddedVWs()
        {
            int selectedVWCount = 0;
            //Restrict the no of Videowindows to 32. 
            if (m_self.controlListBoxCameras.SelectedItems.Count + VideoWindowCount > 32)
            {
                selectedVWCount = 32 - VideoWindowCount;
            }
            else
            {
                selectedVWCount = m_self.controlListBoxCameras.SelectedItems.Count;
            }
            CameraSelector.SelectLastNVideoWindows(selectedVWCount);
        }

        /// <summary>
        /// Select last N Video windows
        /// </summary>
        /// <param name="selectedVWCount"></param>
        private static void SelectLastNVideoWindows(int selectedVWCount)
        {
            // Select the last N video windows of the last N VW
            if (selectedVWCount > 0)
            {
                // select the last N VW                
                int selectedVWMark = 0; // the number of selected VW

                LayoutUIMngr layoutUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
                Collection<VideoWindowFrameworkElement> selectedVideoWindows = layoutUIMngr.GetSelectedVideoWindows();

                // deselect previously selected VWs if any
                layoutUIMngr.DeselectAllVW(layoutUIMngr.SrcCurView);

                // select the last N added VWs
                Grid srcCurGrid = (Grid)ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SrcCurView.Content;
                // New windows are appended last in the grid, so walking back from the end finds
                // the newest ones.
                for (int i = srcCurGrid.Children.Count - 1; i >= 0; i--)
                {
                    if (srcCurGrid.Children[i] is VideoWindowFrameworkElement)
                    {
                        VideoWindowFrameworkElement vw = (VideoWindowFrameworkElement)srcCurGrid.Children[i];
                        vw.SelectVideoWindow();

                        selectedVWMark++;
                        if (selectedVWMark == selectedVWCount)
                        {
                            break;
                        }
                    }
                }

                // stop audio of previously selected VWs if any                
                layoutUIMngr.StopAudioOfNotSelectedVideoWindows(selectedVideoWindows);
            }
        }

        /// <summary>
        /// Get number selected VW in VR_Selctor
        /// </summary>
        /// <returns></returns>
        public static int GetCamSelectorSelVwCount()
        {
            if (m_self != null)
            {
                return m_self.controlListBoxCameras.SelectedItems.Count;
            }

            return 0;
        }

        /// <summary>
        /// When main key down event
        /// </summary>
        private void OnMainKeyDown(object sender, KeyEventArgs e)
        {
            // Ignore for repeat, it should be processed once when key pressed
            if (!e.IsRepeat)
            {
                var mainWindow = ViewerUIUtilities.GetCurMainWindow();
                if (mainWindow != null)
                {
                    mainWindow.KeyDownHandler(sender, e);
                }
            }
        }

        /// <summary>
        /// When main key up event
        /// </summary>
        private void OnMainKeyUp(object sender, KeyEventArgs e)
        {
            // Ignore for repeat, it should be processed once when key down
            if (!e.IsRepeat)
            {
                var mainWindow = ViewerUIUtilities.GetCurMainWindow();
                if (mainWindow != null)
                {
                    mainWindow.KeyUpHandler(sender, e);
                }
            }
        }

        /// <summary>
        /// Listens event of window activation of cs window.
        /// </summary>
        private void OnWindowActivated(object sender, EventArgs e)
        {
            m_isCamSelectorClosed = false;
            // m_self is null after Closed; activation is expected only while the instance exists.
            m_self.Focus();

            // To make the visual highlight for the selected vw
            if (m_selectedItems_CamId != null && m_selectedItems_GroupId != null)
            {
                for (int i = 0; i < m_selectedItems_CamId.Count; i++)
                {
                    for (int iCount = 0; iCount < controlListBoxCameras.Items.Count; iCount++)
                    {
                        VCM.VCM_CameraData item = controlListBoxCameras.Items[iCount] as VCM.VCM_CameraData;
                        if (m_selectedItems_CamId[i].Equals(item.CamId) && m_selectedItems_GroupId[i].Equals(item.GroupId))
                        {
                            controlListBoxCameras.SelectedItems.Add(item);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Listens event of window deactivation of cs window.
        /// </summary>
        /// <param name="sender">Object parameter.</param>
        /// <param name="e">Event arguments.</param>
        private void OnWindowDeactivated(object sender, EventArgs e)
        {
            OnSearchLostFocus(sender, e);
            ViewerUIUtilities.CancelPTZControlOfSelectedVW(ViewerUIUtilities.GetCurMainWindow());
        }

        /// <summary>
        /// Callback that called when Camera list box is going to be deactivated because
        /// of MouseLeftButtonUp event.
        /// Deselect all selected camera items if mouse is left up out of a camera item.
        /// </summary>
        private void OnListBoxCamerasMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clear selected items if ItemTemplate wasn't mouse-clicked (header mouse-clicked).  Not
            // using a check for item's selected index is -1 because that doesn't seem to update in this
            // method quickly enough when a header is clicked.
            if (!m_isCamItem)
            {
                controlListBoxCameras.SelectedItems.Clear();
            }
            else
            {
                // Reload isCamItem for new mouse selecetion action.
                m_isCamItem = false;
            }
        }

        #endregion

        #region Event Handlers (Updates of list with camera and at toolbar)

        /// <summary>
        /// Updates CamModels in Create new Group list filter context menu.
        /// </summary>
        private void UpdateCamModels()
        {
            List<string> camModelsList = new List<string>();
            //Remove all generated items except the select all, separator and button items
            int camModelsCount = this.MenuItemCameraModelInCameraSelector.Items.Count;
            // Keeps the select-all item at index 0 and the separator and buttons at the end;
            // removing index 1 again and again drops the generated items between them, e.g. 7
            // items lose 4.
            if (camModelsCount > 3)
            {
                for (int i = 1; i < camModelsCount - 2; i++)
                {
                    this.MenuItemCameraModelInCameraSelector.Items.Remove(this.MenuItemCameraModelInCameraSelector.Items[1]);
                }
            }
            //GenerateFilterItems method will remove all redundancy and generate filter items for group
            this.GenerateFilterItems("CameraServerType", camModelsList);
            //CreateFilterMenuItems method will dynamically create menu
            this.CreateFilterMenuItems(this.MenuItemCameraModelInCameraSelector, camModelsList, false);
        }

        /// <summary>
        /// Updates tags in Create new Group list filter context menu.
        /// </summary>
        private void UpdateTags()
        {
            List<string> tagsList = new List<string>();

            //Remove all generated items except the select all, separator and button items
            int tagsCount = this.MenuItemTagInCameraSelector.Items.Count;
            if (tagsCount > 3)
            {
                for (int i = 1; i < tagsCount - 2; i++)
                {
                    this.MenuItemTagInCameraSelector.Items.Remove(this.MenuItemTagInCameraSelector.Items[1]);
                }
            }
            //GenerateFilterItems method will remove all redundancy and generate filter items for group
            this.GenerateFilterItems("Keyword", tagsList);
            //CreateFilterMenuItems method will dynamically create menu
            this.CreateFilterMenuItems(this.MenuItemTagInCameraSelector, tagsList, true);
        }

        /// <summary>
        /// This method generates list collection for Camera selector tool.
        /// </summary>
        private void UpdateSSGList()
        {
            List<string> ssgCollection = new List<string>();

            //Remove all generated items except the select all, separator and button items
            int ssgCount = this.MenuItemStorageServerGroupNameInCameraSelector.Items.Count;
            if (ssgCount > 3)
            {
                for (int i = 1; i < ssgCount - 2; i++)
                {
                    this.MenuItemStorageServerGroupNameInCameraSelector.Items.Remove(this.MenuItemStorageServerGroupNameInCameraSelector.Items[1]);
                }
            }

            //GenerateFilterItems method will remove all redundancy and generate filter items for group
            this.GenerateFilterItems("Storage Server Group", ssgCollection);
            //CreateFilterMenuItems method will dynamically create menu
            this.CreateFilterMenuItems(this.MenuItemStorageServerGroupNameInCameraSelector, ssgCollection, false);
        }

        /// <summary>
        /// Generate Filter Items.
        /// </summary>
        /// <param name="menu">Menu string</param>
        /// <param name="menuItems">Menu items string array list</param>
        private void GenerateFilterItems(string menu, List<string> menuItems)
        {
            //Generate tags
            if (this.m_cameraObservableCollection != null)
            {
                foreach (VCM.VCM_CameraData camData in this.m_cameraObservableCollection)
                {
                    if (this.HasPermission(camData))
                    {
                        string[] tmpArr = new string[0];
                        // For "Storage Server Group" tmpArr stays empty, so names come only from
                        // the connected groups below.
                        if (string.Equals(menu, "Keyword"))
                        {
                            tmpArr = new string[camData.Keywords.Count];
                            camData.Keywords.CopyTo(tmpArr, 0);
                        }
                        else if (string.Equals(menu, "CameraServerType"))
                        {
                            tmpArr = new string[1] { camData.CameraServerType };
                        }
                        foreach (string str in tmpArr)
                        {
                            if (!string.IsNullOrEmpty(str)
                                && !menuItems.Contains(str.Trim()))
                            {
                                menuItems.Add(str.Trim());
                            }
                        }
                    }
                }

                //Generate server groups
                if (string.Equals(menu, "Storage Server Group"))
                {
                    Collection<string> ssgIdList = SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
                    foreach (string ssgId in ssgIdList)
                    {
                        string ssgName = this.m_configMngr.GetSsgName(ssgId);
                        if (!string.IsNullOrEmpty(ssgName)
                            && !menuItems.Contains(ssgName.Trim()))
                        {
                            menuItems.Add(ssgName.Trim());
                        }
                    }
                }

                // Sort menu items a-z.
                if (menuItems.Count > 0)
                {
                    CustomListSort aCompare = new CustomListSort();
                    menuItems.Sort(aCompare);
                }
            }
        }

        /// <summary>
        /// Handles the KeyDown event of an MenuItem.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs" /> instance containing the event data.</param>
        private void OnMenuItemPreviewKeyDown(object sender, KeyEventArgs e)
        {
            UIElement keyboardSender = (UIElement)e.OriginalSource;
            if (e.Key == Key.Down)
            {
                //set Focus next menu item
                keyboardSender.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                keyboardSender.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                //don't want to display sub-menu with keyboard
                e.Handled = true;
            }
        }

        /// <summary>
        /// Dynamically create filter menu items.
        /// </summary>
        /// <param name="filterMenuItem">Submenu items</param>
        /// <param name="strItemList">Menu items string array list</param>
        /// <param name="addNoTag">Add Notag item</param>
        private void CreateFilterMenuItems(System.Windows.Controls.MenuItem filterMenuItem, List<string> strItemList, bool addNoTag)
        {
            if (strItemList != null)
            {
                if (addNoTag)
                {
                    // Add no tag.
                    string noTag = Application.Current.FindResource("stringMsgNoTag").ToString();
                    System.Windows.Controls.MenuItem checkItem = new System.Windows.Controls.MenuItem();
                    // Tab does not move to the next checkbox on the context menu
                    checkItem.IsTabStop = false;
                    // To move up/down to checkboxes on the context menu
                    checkItem.PreviewKeyDown += new KeyEventHandler(OnMenuItemPreviewKeyDown);
                    checkItem.Template = this.TryFindResource("MenuItemCheckBox") as ControlTemplate;
                    checkItem.Header = noTag;
                    // A new MenuItem is never already in Items, so this check always passes.
                    if (!filterMenuItem.Items.Contains(checkItem))
                    {
                        filterMenuItem.Items.Insert(1, checkItem);
                    }
                }

                // Add items.
                bool isCameraModel = filterMenuItem.Equals(MenuItemCameraModelInCameraSelector);
                for (int i = 0; i < strItemList.Count; i++)
                {
                    System.Windows.Controls.MenuItem menu = new System.Windows.Controls.MenuItem();
                    menu.IsTabStop = false;
                    menu.PreviewKeyDown += new KeyEventHandler(OnMenuItemPreviewKeyDown);
                    menu.Template = this.TryFindResource("MenuItemCheckBox") as ControlTemplate;
                    string header = strItemList[i];
                    if (!isCameraModel)
                    {
                        // Double the underscores so that they are not taken as access keys.
                        // For example, SQL_2008 would otherwise show as SQL2008
                        header = header.Replace("_", "__");
                    }
                    menu.Header = header; 
                    if (!filterMenuItem.Items.Contains(menu))
                    {
                        if (addNoTag)
                        {
                            // Index 1 holds the no-tag item when one was added, so values start at
                            // 2; otherwise they start right after select-all.
                            filterMenuItem.Items.Insert(i + 2, menu);
                        }
                        else
                        {
                            filterMenuItem.Items.Insert(i + 1, menu);
                        }
                    }  
                }
            }
        }

        /// <summary>
        /// Hide MinMize and MaxMize button
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Hide Minimize and Maximize buttons only which containts in title bar
            var helper = new WindowInteropHelper(m_self);
            IntPtr handle = helper.Handle;
            NativeMethods.SetWindowLong(handle, UIConstants.GWL_STYLE, 382533632L);

            // Update tags
            this.UpdateTags();
            this.UpdateCamModels();
            this.UpdateSSGList();

            // Restore previous search list
            this.ListBoxSearchItemListInCameraSelector.DataContext = m_searchItemList;
            if (m_searchItemList.Count > 0)
            {
                this.ListBoxSearchItemListInCameraSelector.Visibility = Visibility.Visible;
            }
            this.MenuItemFavoriteGroupInCameraSelector.DataContext = m_favoriteSearchGroupList;
            this.MenuItemHistoryGroupListInCameraSelector.DataContext = m_historySearchGroupList;

            // Reset font family
            this.ListBoxSearchItemListInCameraSelector.FontFamily = m_jpFontFamily;
            this.MenuItemFavoriteGroupInCameraSelector.FontFamily = m_jpFontFamily;
            this.MenuItemHistoryGroupListInCameraSelector.FontFamily = m_jpFontFamily;

            // Fix binding member path operation fails problem in heavy environment
            this.RefreshSearchInput();
        }

        /// <summary>
        /// This method is called when camera list box container items are changed due to list changes / update.
        /// </summary>
        /// <param name="sender">Given as null when called.</param>
        /// <param name="e">Not used. Set to null.</param>
        private void OnCamListBoxItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            // Set the count to the count label of the VR camera listbox.
            this.SetTotalCameraCount();
        }

        /// <summary>
        /// Set the label of the total VR camera count.
        /// </summary>
        private void SetTotalCameraCount()
        {
            // Get amount of camera items displayed in the list box.
            int displayCount = controlListBoxCameras.Items.Count;

            // Get actual amount of camera items in the list.
            int actualCount = m_cameraObservableCollection.Count;

            // Get the localized resource string.
            string countMsg = Application.Current.FindResource("MsgCameraCount").ToString();
            // The format takes the shown count first and the total count second.
            this.controlLabelTotalCameraCount.Content = 
                string.Format(countMsg, displayCount.ToString(), actualCount.ToString());
        }

        // Returns the parent menu item of a control.
        private MenuItem GetParentMenuItem(object sender)
        {
            MenuItem item = (((FrameworkElement)sender).TemplatedParent) as MenuItem;
            if (item != null)
            {
                return item.Parent as MenuItem;
            }

            return null;
        }

        private delegate void RefreshDelegate();
        private delegate void RefreshViewDelegate();
        #endregion
    }
}
