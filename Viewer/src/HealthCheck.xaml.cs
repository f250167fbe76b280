/*
 * Runs a single health-check window whose three list views are bound, through CollectionViewSource
 * objects, to XmlDataProvider instances over the camera, storage server and user XML documents
 * held by the config manager. Status and config callbacks only set per-tab dirty flags, and a
 * one-second timer then refreshes the dirty views on the dispatcher and shows or hides the users
 * tab by permission. Sorting goes from header clicks or menu items into per-tab Sort methods.
 * Filtering attaches Filter handlers that chain through e.Accepted, with chosen values kept in
 * dictionaries keyed by XPath and bullets kept in dictionaries keyed by menu name or by tab name
 * plus column index. Closing stops the timer, unregisters callbacks and clears every binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Xml;
using ViewerComm.CMN;

namespace Viewer
{
    using SSC;
    using VCM;

    public sealed partial class HealthCheck : Window, IDisposable, IComponentConnector
    {
        /// <summary>
        /// The one live window. GetInstance sets it and HealthCheckClosed clears it;
        /// OnContentRendered also uses it as an open check, and the activation and load handlers
        /// use it for focus and the window handle.
        /// </summary>
        private static HealthCheck m_self;
        /// <summary>
        /// One view source per tab wraps the matching XML provider. FilterItems tells the tabs
        /// apart by comparing its sender with these references, so they must stay the same objects
        /// while filters are attached.
        /// </summary>
        private CollectionViewSource m_srcViewCameraServers;
        private CollectionViewSource m_srcViewStorageServers;
        private CollectionViewSource m_srcViewLoggedInUsers;
        /// <summary>
        /// The providers are static and created only once, so a window opened after an earlier one
        /// closed reuses them. ClearBinding empties their Document and XPath, and
        /// InitializeFunctionalComponents sets them again.
        /// </summary>
        private static XmlDataProvider m_xmlDataProvCamTab;
        private static XmlDataProvider m_xmlDataProvSSTab;
        private static XmlDataProvider m_xmlDataProvUserTab;
        /// <summary>
        /// Works together with m_lastSelectedHeader across all tabs. OnSort flips the direction
        /// only when the same header is clicked twice, and SortToLastDirection applies this pair
        /// again after a filter is removed.
        /// </summary>
        private ListSortDirection m_lastSortDirection = ListSortDirection.Ascending;
        private ViewerTimer m_refreshTimer;
        /// <summary>
        /// Dirty flags set by the status callbacks and consumed by RefreshTimerTicked, so any
        /// number of status events within one tick cause at most one view refresh per tab.
        /// </summary>
        private bool m_isCamerasTabForRefresh;
        private bool m_isSSTabForRefresh;
        private bool m_isUsersTabForRefresh;
        /// <summary>
        /// Each key is the tab item name followed by the zero-based column index, the same form
        /// built at run time as Name plus index. The keys must match the x:Name of the tab items
        /// and the column order in the markup.
        /// </summary>
        private const string CameraNameColumnFilterKey = "controlTabItemCameraServers0";
        private const string CameraTagsColumnFilterKey = "controlTabItemCameraServers1";
        private const string SSStorageServerNameColumnFilterKey = "controlTabItemStorageServers0";
        private const string SSGroupNameColumnFilterKey = "controlTabItemStorageServers1";
        private const string UsersUserNameColumnFilterKey = "controlTabItemUsers0";
        private const string UsersGroupNameColumnFilterKey = "controlTabItemUsers1";
        private const string UsersHostColumnFilterKey = "controlTabItemUsers2";
        private const string UsersVersionColumnFilterKey = "controlTabItemUsers3";
        private const string UsersSSNameColumnFilterKey = "controlTabItemUsers4";
        private const string UsersSSGNameColumnFilterKey = "controlTabItemUsers5";
        private const string UsersStatusNameColumnFilterKey = "controlTabItemUsers6";
        /// <summary>
        /// Index and value passed to SetWindowLong when the window has loaded.
        /// </summary>
        private const int GwlStyle = -16;
        private const long WindowStyleWithoutMinimizeBox = 0x16CD0000;
        /// <summary>
        /// Header of the column sorted last. It is set by header clicks, by the sort menu items and
        /// by the default sort the first time a tab is shown.
        /// </summary>
        private GridViewColumnHeader m_lastSelectedHeader;
        /// <summary>
        /// Holds OnFilterItemClick so that the same delegate can be attached through AddHandler to
        /// every generated popup filter item.
        /// </summary>
        private event RoutedEventHandler FilterMenuItemClickHandler;
        /// <summary>
        /// Filter button clicked most recently. Most helpers find the current column from it, so
        /// OnShowFilter must set it before any menu item handler runs.
        /// </summary>
        private Button m_btnCurrentFilterButton;
        /// <summary>
        /// Bullet for the active sort entry; m_bulletFilterIcon marks the active filter value.
        /// </summary>
        private Ellipse m_bulletIcon;
        private Ellipse m_bulletFilterIcon;
        /// <summary>
        /// Maps a context menu name, or tab name plus column index for popup-driven columns, to the
        /// header text of the chosen filter entry. The localized All text means the column is not
        /// filtered.
        /// </summary>
        private Dictionary<string, string> m_dicBulletItems;
        /// <summary>
        /// Per-tab sort state. SetValuesInDictionary clears a dictionary before adding to it, so
        /// each holds at most one key (tab name plus column index) with the ascending or descending
        /// text.
        /// </summary>
        private Dictionary<string, string> m_dicSortCamTab;
        private Dictionary<string, string> m_dicSortSSTab;
        private Dictionary<string, string> m_dicSortUserTab;
        /// <summary>
        /// Active text filters per tab, keyed by the XPath of the filtered column and read by
        /// FilterItems. A row must match every entry to stay visible.
        /// </summary>
        private Dictionary<string, string> m_dicCameraFilterString;
        private Dictionary<string, string> m_dicSSFilterString;
        private Dictionary<string, string> m_dicUserFilterString;
        /// <summary>
        /// Tags chosen in the keywords popup. A camera is shown when any of its Keyword values
        /// equals one of these after trimming.
        /// </summary>
        private List<string> m_lstKeywordsFilterString;
        private string m_strFilterString;
        /// <summary>
        /// XPath of the column whose filter menu was opened last. It becomes the key in the filter
        /// dictionaries when a value is picked or removed.
        /// </summary>
        private string m_strFilterBy;
        /// <summary>
        /// Thresholds read by the numeric filter handlers. The matching menu handlers set them from
        /// the clicked item's position or header before attaching the filter.
        /// </summary>
        private double m_desFrameRate;
        private double m_actFrameRate;
        private double m_rcvSpeedData;
        private double m_wrtSpeedData;
        private double m_recSpeedData;
        private double m_plySpeedData;
        private double m_cpuUsage;
        /// <summary>
        /// Comparison mode for the actual-FPS and CPU filters: greater-than when the greater flag
        /// is set, otherwise less-than, or less-than-or-equal when the FPS equal flag is set.
        /// </summary>
        private bool m_IsActualFPSUseGreaterThanSymbol;
        private bool m_IsActualFPSUseEqualSymbol;
        private bool m_IsCPUUseGreaterThanSymbol;
        /// <summary>
        /// Carried from one filter call to the next, so the decision for a row can depend on the
        /// row filtered just before it.
        /// </summary>
        private bool m_isAxisChild;
        private bool m_isKeywordAxisChild;
        /// <summary>
        /// Close type reported through CloseType and passed to UpdateSharedDialogInfo on close.
        /// </summary>
        private bool m_closeType;
        /// <summary>
        /// Keywords popup created by CreatePopupMenu. It is kept so that its sort items can get
        /// bullets.
        /// </summary>
        private KeywordsFilterPopupMenu m_keywordsPopupMenu;
        /// <summary>
        /// Localized menu texts, loaded once. Dictionary values are compared with them to tell sort
        /// entries from filter entries.
        /// </summary>
        private string m_stringAll;
        private string m_stringAscending;
        private string m_stringDescending;
        /// <summary>
        /// Static so callers can query IsHealthCheckClosed without an instance. It is set on close
        /// and cleared on construction and on activation.
        /// </summary>
        private static bool m_isHealthCheckClosed;
        /// <summary>
        /// Set after the first render. OnTabControlSelectionChanged does nothing until it is true.
        /// </summary>
        private bool m_contentsLoaded;
        /// <summary>
        /// Set by Dispose. RefreshTimerTicked checks it, so a tick that arrives after close does no
        /// work.
        /// </summary>
        private bool m_isDisposed;

        public static bool IsHealthCheckClosed
        {
            get
            {
                return m_isHealthCheckClosed;
            }
        }

        /// <summary>
        /// Opens the window with the layout handled by InitializeSharedDialogInfo. The functional
        /// setup must run after InitializeComponent because it uses the named controls.
        /// </summary>
        public HealthCheck()
        {
            InitializeComponent();
            ViewerUIUtilities.InitializeSharedDialogInfo(this, ViewerWindows.HealthCheck);
            InitializeFunctionalComponents();
            InitializeColumnWidths();
        }

        /// <summary>
        /// Restores a saved size, position and state. A stored size below MinWidth or MinHeight is
        /// ignored: a width of 500 keeps the 900 from the markup, while a width of 1000 is applied.
        /// Unlike the parameterless constructor, it does not call InitializeSharedDialogInfo.
        /// </summary>
        public HealthCheck(Size winSize, double iTop, double iLeft, WindowState winState)
        {
            InitializeComponent();
            WindowState = winState;
            if (winSize.Width >= MinWidth)
            {
                Width = winSize.Width;
            }

            if (winSize.Height >= MinHeight)
            {
                Height = winSize.Height;
            }

            Top = iTop;
            Left = iLeft;
            InitializeFunctionalComponents();
            InitializeColumnWidths();
        }

        /// <summary>
        /// Reads this window's settings nodes once, then passes them to SetColumnWidth with one
        /// setting name for each of the twenty columns across the three tabs.
        /// </summary>
        private void InitializeColumnWidths()
        {
            XmlNodeList windowSettingsNodeList = InitSettingsDataProvider.GetInstance().GetAllWindowNodes(ViewerWindows.HealthCheck);
            /** Camera Servers View Columns. **/
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn001, windowSettingsNodeList, "CameraNameWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn002, windowSettingsNodeList, "TagsWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn003, windowSettingsNodeList, "CameraStatusWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn004, windowSettingsNodeList, "DesiredFpsWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn005, windowSettingsNodeList, "ActualFpsWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn006, windowSettingsNodeList, "ReceivingKbpsWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn007, windowSettingsNodeList, "WritingKbpsWidth");
            /** Storage Servers View Columns. **/
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn008, windowSettingsNodeList, "StorageServerWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn009, windowSettingsNodeList, "StorageServerGroupWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn010, windowSettingsNodeList, "StorageServerStatusWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn011, windowSettingsNodeList, "CpuUsageWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn012, windowSettingsNodeList, "RecordingFpsWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn013, windowSettingsNodeList, "PlaybackFpsWidth");
            /** Logged-in Users View Columns **/
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn014, windowSettingsNodeList, "UserNameWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn015, windowSettingsNodeList, "UserGroupWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn016, windowSettingsNodeList, "ViewerHostNameWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn017, windowSettingsNodeList, "ViewerVersionWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn018, windowSettingsNodeList, "SsHostNameWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn019, windowSettingsNodeList, "UserStorageServerGroupWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn020, windowSettingsNodeList, "UserStatusWidth");
        }

        /// <summary>
        /// Wires everything the markup does not: the close hooks, the binding chain from each XML
        /// provider through a view source to its list view, the filter and sort dictionaries,
        /// localized strings, the refresh timer, config callbacks and the header double-click
        /// handlers.
        /// </summary>
        private void InitializeFunctionalComponents()
        {
            // Reset so that IsHealthCheckClosed reports the new window as open.
            m_isHealthCheckClosed = false;
            m_closeType = false;
            // Hands CloseType to ViewerUIUtilities so the close type can be reported to this
            // window; HealthCheckClosed unsets it again.
            ViewerUIUtilities.GetClosingTypeOfMW = CloseType;
            Closing += MainWindowUtilities.OnChildWindowClosing;
            var cameraBinding = new Binding();
            var storageServerBinding = new Binding();
            m_srcViewCameraServers = new CollectionViewSource();
            m_srcViewStorageServers = new CollectionViewSource();
            // Static providers outlive earlier windows, so they are created only the first time.
            if (m_xmlDataProvCamTab == null)
            {
                m_xmlDataProvCamTab = new XmlDataProvider();
            }

            if (m_xmlDataProvSSTab == null)
            {
                m_xmlDataProvSSTab = new XmlDataProvider();
            }

            // With IsAsynchronous false, the providers build their data on the calling thread when
            // Document is set.
            m_xmlDataProvCamTab.IsAsynchronous = false;
            m_xmlDataProvSSTab.IsAsynchronous = false;
            m_srcViewCameraServers.Source = m_xmlDataProvCamTab;
            m_srcViewStorageServers.Source = m_xmlDataProvSSTab;
            m_xmlDataProvCamTab.Document = ViewerUIUtilities.VcmConfigMngr.XmlCameras;
            m_xmlDataProvSSTab.Document = ViewerUIUtilities.VcmConfigMngr.XmlStorageServers;
            // The XPath picks the repeated element of each document. Every list row is then one
            // Camera or StorageServer element, and the column XPath bindings are relative to it.
            m_xmlDataProvCamTab.XPath = "/Cameras/Camera";
            m_xmlDataProvSSTab.XPath = "/StorageServers/StorageServer";
            cameraBinding.Source = m_srcViewCameraServers;
            storageServerBinding.Source = m_srcViewStorageServers;
            cameraBinding.Mode = BindingMode.OneWay;
            storageServerBinding.Mode = BindingMode.OneWay;
            // One-way bindings: the lists only display the XML and never write back to it.
            controlListViewCamera.SetBinding(ItemsControl.ItemsSourceProperty, cameraBinding);
            controlListViewSS.SetBinding(ItemsControl.ItemsSourceProperty, storageServerBinding);
            FilterMenuItemClickHandler = OnFilterItemClick;
            m_dicCameraFilterString = new Dictionary<string, string>();
            m_dicSSFilterString = new Dictionary<string, string>();
            m_dicSortCamTab = new Dictionary<string, string>();
            m_dicSortSSTab = new Dictionary<string, string>();
            m_dicBulletItems = new Dictionary<string, string>();
            /** Users functional components initialization. **/
            InitializeUsersTab();
            m_lstKeywordsFilterString = new List<string>();
            // FindResource throws when a key is missing, so these application resources must exist
            // before the window is built.
            m_bulletIcon = (Ellipse)Application.Current.FindResource("bullet");
            m_bulletFilterIcon = (Ellipse)Application.Current.FindResource("bullet2");
            m_stringAll = (string)Application.Current.FindResource("MenuItemAll");
            m_stringAscending = (string)Application.Current.FindResource("MenuItemAscending");
            m_stringDescending = (string)Application.Current.FindResource("MenuItemDescending");
            /** 
             * Use the timer with constant intervals to update tabs contents. 
             * This is done to make some improvement for UI component. 
             **/
            m_refreshTimer = new ViewerTimer(1000);
            m_refreshTimer.SetElapsedEventHandler(RefreshTimerTicked);
            // RefreshTimerTicked calls Start again at the end of each tick, so the refresh keeps
            // running until Dispose stops the timer.
            m_refreshTimer.Start();
            /** Register Camera, SS and SSG status callback. **/
            ViewerUIUtilities.VcmConfigMngr.RegisterForCamStatus(CameraStatusUpdate);
            ViewerUIUtilities.VcmConfigMngr.RegisterForSsgStatus(SsgStatusUpdate);
            ViewerUIUtilities.VcmConfigMngr.RegisterForStorageServerStatus(StorageServerStatusUpdate);
            // Config changes such as added or deleted cameras go to OnConfigUpdate, which
            // refreshes the views directly instead of waiting for the timer.
            ViewerUIUtilities.VcmConfigMngr.RegisterClient(OnConfigUpdate);
            /** Set tags to the headers, and collapse a column when its header gripper is double-clicked. **/
            GridViewColumn column;
            GridViewColumnHeader columnHeader;
            // The Tag lets OnPreviewMouseDoubleClick reach the column from the header that raised
            // the event. Headers that are not GridViewColumnHeader objects are skipped.
            foreach (var columnItem in controlGridView001.Columns)
            {
                column = columnItem;
                columnHeader = column.Header as GridViewColumnHeader;
                if (columnHeader != null)
                {
                    columnHeader.Tag = column;
                    columnHeader.PreviewMouseDoubleClick += OnPreviewMouseDoubleClick;
                }
            }

            foreach (var columnItem in controlGridView002.Columns)
            {
                column = columnItem;
                columnHeader = column.Header as GridViewColumnHeader;
                if (columnHeader != null)
                {
                    columnHeader.Tag = column;
                    columnHeader.PreviewMouseDoubleClick += OnPreviewMouseDoubleClick;
                }
            }

            foreach (var columnItem in controlGridView003.Columns)
            {
                column = columnItem;
                columnHeader = column.Header as GridViewColumnHeader;
                if (columnHeader != null)
                {
                    columnHeader.Tag = column;
                    columnHeader.PreviewMouseDoubleClick += OnPreviewMouseDoubleClick;
                }
            }
        }

        /// <summary>
        /// Hides a column when its resize gripper is double-clicked. The original source is a
        /// Border or Rectangle inside the gripper template, and the width is set to 0 only when
        /// that element's templated parent is a Thumb. Double-clicks on the header text or on the
        /// filter button leave the column unchanged.
        /// </summary>
        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            GridViewColumnHeader curColumnHeader = sender as GridViewColumnHeader;
            GridViewColumn curColumn = curColumnHeader.Tag as GridViewColumn;
            Border border = e.OriginalSource as Border;
            Rectangle gripper = e.OriginalSource as Rectangle;
            Thumb thumb;
            if (border != null)
            {
                thumb = border.TemplatedParent as Thumb;
                if (thumb != null)
                {
                    curColumn.Width = 0;
                }
            }

            if (gripper != null)
            {
                thumb = gripper.TemplatedParent as Thumb;
                if (thumb != null)
                {
                    curColumn.Width = 0;
                }
            }
        }

        /// <summary>
        /// Builds the users tab chain the same way as the camera and storage server tabs: a static
        /// provider created once, document and XPath set, and a view source bound one-way to the
        /// list. The tab also gets its own filter and sort dictionaries.
        /// </summary>
        private void InitializeUsersTab()
        {
            var userNameBinding = new Binding();
            m_srcViewLoggedInUsers = new CollectionViewSource();
            if (m_xmlDataProvUserTab == null)
            {
                m_xmlDataProvUserTab = new XmlDataProvider();
            }

            m_xmlDataProvUserTab.IsAsynchronous = false;
            m_srcViewLoggedInUsers.Source = m_xmlDataProvUserTab;
            m_xmlDataProvUserTab.Document = ViewerUIUtilities.VcmConfigMngr.XmlUsers;
            m_xmlDataProvUserTab.XPath = "Users/User";
            userNameBinding.Source = m_srcViewLoggedInUsers;
            userNameBinding.Mode = BindingMode.OneWay;
            controlListViewUsers.SetBinding(ItemsControl.ItemsSourceProperty, userNameBinding);
            m_dicUserFilterString = new Dictionary<string, string>();
            m_dicSortUserTab = new Dictionary<string, string>();
        }

        /// <summary>
        /// Tears down in an order that matters. Dispose stops the timer first, so no tick touches
        /// views that are being cleared. Callbacks are removed so config events stop reaching this
        /// instance. Size and state are handed on while m_self still marks this as the live window,
        /// and bindings are cleared last.
        /// </summary>
        private void HealthCheckClosed(object sender, EventArgs e)
        {
            m_isHealthCheckClosed = true;
            m_contentsLoaded = false;
            Dispose();
            /** Unregister Camera/SS/SSG/Config status callback. **/
            ViewerUIUtilities.VcmConfigMngr.UnregisterForCamStatus(CameraStatusUpdate);
            ViewerUIUtilities.VcmConfigMngr.UnregisterForSsgStatus(SsgStatusUpdate);
            ViewerUIUtilities.VcmConfigMngr.UnregisterForStorageServerStatus(StorageServerStatusUpdate);
            ViewerUIUtilities.VcmConfigMngr.UnregisterClient(OnConfigUpdate);
            if (m_self != null)
            {
                // A minimized window is restored first, so the state passed to
                // UpdateSharedDialogInfo is Normal rather than Minimized.
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                }

                ViewerUIUtilities.UpdateSharedDialogInfo(this, ViewerWindows.HealthCheck, m_closeType);
                // Clearing the field lets the next GetInstance call build a new window.
                m_self = null;
            }

            ViewerUIUtilities.UnsetClosingTypeOfMW(CloseType);
            ClearBinding();
        }

        /// <summary>
        /// Breaks the links between lists, view sources and providers. The providers are static and
        /// outlive the window, so their Document and XPath are emptied here. The view sources are
        /// dropped, so OnConfigUpdate and RefreshView, which check them for null, do nothing
        /// afterwards.
        /// </summary>
        private void ClearBinding()
        {
            BindingOperations.ClearAllBindings(controlListViewCamera);
            BindingOperations.ClearAllBindings(controlListViewSS);
            BindingOperations.ClearAllBindings(controlListViewUsers);
            m_xmlDataProvCamTab.Document = null;
            m_xmlDataProvCamTab.XPath = null;
            m_xmlDataProvSSTab.Document = null;
            m_xmlDataProvSSTab.XPath = null;
            m_xmlDataProvUserTab.Document = null;
            m_xmlDataProvUserTab.XPath = null;
            m_srcViewCameraServers.Source = null;
            m_srcViewCameraServers = null;
            m_srcViewStorageServers.Source = null;
            m_srcViewStorageServers = null;
            m_srcViewLoggedInUsers.Source = null;
            m_srcViewLoggedInUsers = null;
        }

        /// <summary>
        /// Returns the live window or creates one, so callers get the same instance until the
        /// window closes.
        /// </summary>
        public static HealthCheck GetInstance()
        {
            if (m_self == null)
            {
                return m_self = new HealthCheck();
            }

            return m_self;
        }

        /// <summary>
        /// The size, position and state are used only when a new window is created; an existing
        /// instance is returned unchanged.
        /// </summary>
        public static HealthCheck GetInstance(Size winSize, double iTop, double iLeft, WindowState winState)
        {
            if (m_self == null)
            {
                m_self = new HealthCheck(winSize, iTop, iLeft, winState);
            }

            return m_self;
        }

        /// <summary>
        /// True from creation until close, when m_self is cleared.
        /// </summary>
        public static bool HasInstance()
        {
            if (m_self == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This callback is called to notify that config has been updated.
        /// </summary>
        /// <param name="ssgId">SSGroup id</param>
        /// <param name="camId">Camera id</param>       
        /// <param name="updateType">Config udpate type</param>
        private void OnConfigUpdate(string ssgId, string camId, VCM_UpdateType updateType)
        {
            // Camera list changes and admin-right gains refresh the camera view at once. The
            // active filters are checked for values that no longer exist only when the refreshed
            // view is empty, because a filter on a vanished value is what leaves every row hidden.
            if (updateType == VCM_UpdateType.AddCamera ||
                updateType == VCM_UpdateType.DeleteCamera ||
                updateType == VCM_UpdateType.CameraKeywords ||
                updateType == VCM_UpdateType.GainAdminRight)
            {
                if ((m_srcViewCameraServers != null) && (m_srcViewCameraServers.View != null))
                {
                    m_srcViewCameraServers.View.Refresh();
                    if (m_srcViewCameraServers.View.IsEmpty)
                    {
                        // A stale camera-name filter is removed from the dictionary. Detaching and
                        // attaching FilterItems makes the view source run the remaining filters
                        // again.
                        if (TryClearFilters(CameraNameColumnFilterKey, "CameraName"))
                        {
                            /** Update filter according to the new checked items. **/
                            m_srcViewCameraServers.Filter -= FilterItems;
                            m_srcViewCameraServers.Filter += FilterItems;
                        }

                        // For tags, TryClearFilters empties the keyword list when none of the
                        // chosen tags exists any more, and the keyword filter is then detached.
                        if (TryClearFilters(CameraTagsColumnFilterKey, "Keywords/Keyword"))
                        {
                            /** Update filter according to the new checked items. **/
                            m_srcViewCameraServers.Filter -= FilterItemsByKeywords;
                        }
                    }
                }
            }

            // Storage server changes refresh the storage view. Both text filter columns are
            // checked, and the |= operator still evaluates the second check when the first one
            // already cleared a filter.
            if (updateType == VCM_UpdateType.GainAdminRight ||
                updateType == VCM_UpdateType.StorageServerConfig ||
                updateType == VCM_UpdateType.StatusChange ||
                updateType == VCM_UpdateType.CameraConfig)
            {
                if ((m_srcViewStorageServers != null) && (m_srcViewStorageServers.View != null))
                {
                    m_srcViewStorageServers.View.Refresh();
                    if (m_srcViewStorageServers.View.IsEmpty)
                    {
                        bool isHasFilter = false;
                        isHasFilter |= TryClearFilters(SSStorageServerNameColumnFilterKey, "Host");
                        isHasFilter |= TryClearFilters(SSGroupNameColumnFilterKey, "Group");
                        if (isHasFilter)
                        {
                            /** Update filter according to the new checked items. **/
                            m_srcViewStorageServers.Filter -= FilterItems;
                            m_srcViewStorageServers.Filter += FilterItems;
                        }
                    }
                }
            }

            // The users view is refreshed on more update types, including live storage server
            // config and SSG admin-right gains; SsgStatusUpdate also raises the latter when a user
            // is removed. All seven text columns are checked, and the filter is run again once if
            // any was cleared.
            if (updateType == VCM_UpdateType.LiveStorageServerConfig ||
                updateType == VCM_UpdateType.GainSsgAdminRight ||
                updateType == VCM_UpdateType.GainAdminRight ||
                updateType == VCM_UpdateType.StatusChange ||
                updateType == VCM_UpdateType.StorageServerConfig ||
                updateType == VCM_UpdateType.CameraConfig)
            {
                if ((m_srcViewLoggedInUsers != null) && (m_srcViewLoggedInUsers.View != null))
                {
                    m_srcViewLoggedInUsers.View.Refresh();
                    if (m_srcViewLoggedInUsers.View.IsEmpty)
                    {
                        bool isHasFilter = false;
                        isHasFilter |= TryClearFilters(UsersUserNameColumnFilterKey, "UserName");
                        isHasFilter |= TryClearFilters(UsersGroupNameColumnFilterKey, "GroupName");
                        isHasFilter |= TryClearFilters(UsersHostColumnFilterKey, "Host");
                        isHasFilter |= TryClearFilters(UsersVersionColumnFilterKey, "ClientVersion");
                        isHasFilter |= TryClearFilters(UsersSSNameColumnFilterKey, "SSName");
                        isHasFilter |= TryClearFilters(UsersSSGNameColumnFilterKey, "SSGName");
                        isHasFilter |= TryClearFilters(UsersStatusNameColumnFilterKey, "UserStatus");
                        if (isHasFilter)
                        {
                            /** Update filter according to the new checked items. **/
                            m_srcViewLoggedInUsers.Filter -= FilterItems;
                            m_srcViewLoggedInUsers.Filter += FilterItems;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true after resetting a column's filter when its value is missing from the
        /// current data. Example: Host filtered to a server that was deleted is not among the
        /// generated Host values, so the Host entry leaves the filter dictionary, the bullet
        /// returns to All and the button image switches off. A column still on All, or whose value
        /// still exists, returns false.
        /// </summary>
        private bool TryClearFilters(string columnKey, string filterXPath)
        {
            /* CamTags */
            if (string.Compare(columnKey, CameraTagsColumnFilterKey) == 0 && m_lstKeywordsFilterString.Count > 0)
            {
                // Tags differ from the other columns because their filter is a list. It is cleared
                // only when none of its entries is among the current tags; with tags north and
                // gate chosen, the filter stays while either is still on some camera.
                List<string> strItemList = new List<string>();
                GenerateFilterItems(filterXPath, strItemList);
                bool isTagExistedInFilter = false;
                foreach (string item in m_lstKeywordsFilterString)
                {
                    if (strItemList.Contains(item))
                    {
                        isTagExistedInFilter = true;
                        break;
                    }
                }

                if (!isTagExistedInFilter)
                {
                    m_lstKeywordsFilterString.Clear();
                    // The tags image is set directly because m_btnCurrentFilterButton may belong
                    // to another column at this point.
                    SetFilterButtonImage(controlImage021, false);
                    return true;
                }
            }
            else
            {
                string bulletItem;
                if (m_dicBulletItems.ContainsKey(columnKey))
                {
                    bulletItem = m_dicBulletItems[columnKey];
                    // All means the column is not filtered, so there is nothing to clear.
                    if (string.Equals(bulletItem, m_stringAll) == false)
                    {
                        List<string> strItemList = new List<string>();
                        GenerateFilterItems(filterXPath, strItemList);
                        // The bullet holds the popup header text, so it is turned back into the
                        // raw value before looking it up among the generated values.
                        string rawItem = bulletItem.Replace("__", "_");
                        if (string.Equals(filterXPath, "UserStatus"))
                        {
                            rawItem = GetTranslatedUserStatus(rawItem);
                        }

                        if (strItemList.Contains(rawItem) == false)
                        {
                            // The filter dictionary is keyed by XPath and the bullet dictionary by
                            // column key, which is why two different keys are used here.
                            GetFilterDictionary(columnKey).Remove(filterXPath);
                            m_dicBulletItems[columnKey] = m_stringAll;
                            Image tabFilterImage = (GetFilterButton(columnKey).Content) as Image;
                            SetFilterButtonImage(tabFilterImage, false);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Maps a column key to its tab's filter dictionary. Keys without a case here, such as the
        /// tags key, give null.
        /// </summary>
        private Dictionary<string, string> GetFilterDictionary(string columnKey)
        {
            Dictionary<string, string> resultDictionary = null;
            switch (columnKey)
            {
                case CameraNameColumnFilterKey:
                    resultDictionary = m_dicCameraFilterString;
                    break;

                case SSStorageServerNameColumnFilterKey:
                case SSGroupNameColumnFilterKey:
                    resultDictionary = m_dicSSFilterString;
                    break;

                case UsersUserNameColumnFilterKey:
                case UsersGroupNameColumnFilterKey:
                case UsersHostColumnFilterKey:
                case UsersVersionColumnFilterKey:
                case UsersSSNameColumnFilterKey:
                case UsersSSGNameColumnFilterKey:
                case UsersStatusNameColumnFilterKey:
                    resultDictionary = m_dicUserFilterString;
                    break;
            }

            return resultDictionary;
        }

        /// <summary>
        /// Maps a column key to the header button that opens its filter, so that button's image can
        /// be switched off when the filter is cleared. Unknown keys give null.
        /// </summary>
        private Button GetFilterButton(string columnKey)
        {
            Button curButton = null;
            switch (columnKey)
            {
                case CameraNameColumnFilterKey:
                    curButton = controlButton014;
                    break;
                case SSStorageServerNameColumnFilterKey:
                    curButton = controlButton001;
                    break;
                case SSGroupNameColumnFilterKey:
                    curButton = controlButton002;
                    break;
                case UsersUserNameColumnFilterKey:
                    curButton = controlButton007;
                    break;
                case UsersGroupNameColumnFilterKey:
                    curButton = controlButton008;
                    break;
                case UsersHostColumnFilterKey:
                    curButton = controlButton009;
                    break;
                case UsersVersionColumnFilterKey:
                    curButton = controlButton010;
                    break;
                case UsersSSNameColumnFilterKey:
                    curButton = controlButton011;
                    break;
                case UsersSSGNameColumnFilterKey:
                    curButton = controlButton012;
                    break;
                case UsersStatusNameColumnFilterKey:
                    curButton = controlButton013;
                    break;
            }

            return curButton;
        }

        /// <summary>
        /// Status callbacks only mark tabs dirty, and RefreshTimerTicked does the refresh. Camera
        /// events arriving many times a second therefore cost at most one refresh per second.
        /// </summary>
        private void CameraStatusUpdate(string ssgId, string camId, VCM_CameraStatusType camStatus)
        {
            m_isCamerasTabForRefresh = true;
        }

        private void StorageServerStatusUpdate(string ssgId, string ssId, SSC_StorageServerStatusType ssStatusType)
        {
            m_isSSTabForRefresh = true;
        }

        /// <summary>
        /// SSG status affects both the storage servers and the logged-in users. When the config
        /// manager flags a removed user, the users filters are checked at once through the
        /// GainSsgAdminRight path, and the flag is reset so this check runs once per removal.
        /// </summary>
        private void SsgStatusUpdate(string ssgId, VCM_SsgStatusType ssStatusType)
        {
            m_isUsersTabForRefresh = true;
            m_isSSTabForRefresh = true;
            if (VCM_ConfigMngr.GetInstance().IsRemovedUser)
            {
                OnConfigUpdate(string.Empty, string.Empty, VCM_UpdateType.GainSsgAdminRight);
                VCM_ConfigMngr.GetInstance().IsRemovedUser = false;
            }
        }

        /// <summary>
        /// Runs every timer interval. Each dirty flag for cameras and storage servers is cleared
        /// before its refresh, so an event that arrives during the refresh marks the tab again for
        /// the next tick. Work on views and on the tab goes through Dispatcher.Invoke, which runs
        /// it synchronously on the window's dispatcher thread.
        /// </summary>
        private void RefreshTimerTicked(object sender, ElapsedEventArgs e)
        {
            if (!m_isDisposed)
            {
                RefreshViewDelegate refreshViewCallback = new RefreshViewDelegate(RefreshView);
                if (m_isCamerasTabForRefresh)
                {
                    /** Refresh health check camera severs information. **/
                    m_isCamerasTabForRefresh = false;
                    Dispatcher.Invoke(refreshViewCallback, m_srcViewCameraServers);
                }

                if (m_isSSTabForRefresh)
                {
                    /** Refresh health check storage severs information. **/
                    m_isSSTabForRefresh = false;
                    Dispatcher.Invoke(refreshViewCallback, m_srcViewStorageServers);
                }

                /** Show logged-in users tab only when connect to SSG and have permission. **/
                Collection<string> connectedSsgIds = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
                ShowHideUsersTabDelegate showHideUsersTab = new ShowHideUsersTabDelegate(ShowHideUsersTab);
                // Permission is checked on every tick. Without it, the tab is hidden each time,
                // which does nothing once the tab is collapsed. The users flag is cleared only
                // inside the permitted branch, so it stays set while permission is missing, and
                // the list refreshes and the tab appears on the first tick after permission is
                // gained.
                if (VCM_ConfigMngr.GetInstance().HasPermission(connectedSsgIds, VCM_PermissionType.ViewUsers))
                {
                    if (m_isUsersTabForRefresh)
                    {
                        Dispatcher.Invoke(refreshViewCallback, m_srcViewLoggedInUsers);
                        Dispatcher.Invoke(showHideUsersTab, true);
                        m_isUsersTabForRefresh = false;
                    }
                }
                else
                {
                    Dispatcher.Invoke(showHideUsersTab, false);
                }

                // Started again after each tick; once Dispose has run, the m_isDisposed check
                // skips this.
                ViewerTimer refreshTimer = m_refreshTimer;
                if (!m_isDisposed && refreshTimer != null)
                {
                    refreshTimer.Start();
                }
            }
        }

        /// <summary>
        /// Showing is unconditional. Hiding happens only when the tab is visible, and if the users
        /// tab was selected, the selection moves to the tab before it.
        /// </summary>
        private void ShowHideUsersTab(bool show)
        {
            if (show)
            {
                controlTabItemUsers.Visibility = Visibility.Visible;
            }
            else
            {
                if (controlTabItemUsers.Visibility == Visibility.Visible)
                {
                    /** set Users tab isn't visible. **/
                    controlTabItemUsers.Visibility = Visibility.Collapsed;
                    int curSelectedIndex = controlTabControl001.Items.IndexOf(controlTabItemUsers);
                    // In the markup order the users tab is index 2, so a selected users tab gives
                    // way to index 1, the storage servers tab.
                    if (controlTabControl001.SelectedIndex == curSelectedIndex)
                    {
                        /** set default to the previous tab. **/
                        controlTabControl001.SelectedIndex = curSelectedIndex - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the filters and sort again on the current XML. A null source, as after
        /// ClearBinding, is ignored.
        /// </summary>
        private void RefreshView(CollectionViewSource viewSource)
        {
            if (viewSource != null && viewSource.View != null)
            {
                viewSource.View.Refresh();
            }
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handles header clicks that bubble up from a list view. Clicks on the filter button
        /// inside a header arrive with the Button as original source and are skipped by the null
        /// check. A new header starts ascending, and clicking the same header again flips the
        /// direction: Camera gives ascending, Camera again gives descending, then Status gives
        /// ascending.
        /// </summary>
        private void OnSort(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader sortHeader = e.OriginalSource as GridViewColumnHeader;
            ListSortDirection sortDirection;
            /** Sets the sort direction. **/
            string strSortDirection = null;
            if (sortHeader != null)
            {
                // The padding header that fills the space after the last column has no column to
                // sort.
                if (sortHeader.Role != GridViewColumnHeaderRole.Padding)
                {
                    if (sortHeader != m_lastSelectedHeader)
                    {
                        sortDirection = ListSortDirection.Ascending;
                        strSortDirection = m_stringAscending;
                    }
                    else
                    {
                        if (m_lastSortDirection == ListSortDirection.Ascending)
                        {
                            sortDirection = ListSortDirection.Descending;
                            strSortDirection = m_stringDescending;
                        }
                        else
                        {
                            sortDirection = ListSortDirection.Ascending;
                            strSortDirection = m_stringAscending;
                        }
                    }

                    // The column index comes from the header row presenter; if the header's parent
                    // is not a presenter, nothing is sorted or recorded. The index chooses the
                    // XPath in the tab's Sort method and forms the sort dictionary key.
                    GridViewHeaderRowPresenter headerRowPresenter = sortHeader.Parent as GridViewHeaderRowPresenter;
                    if (headerRowPresenter != null)
                    {
                        int columnIndex = headerRowPresenter.Columns.IndexOf(sortHeader.Column);
                        // The selected tab decides which view is sorted; anything other than the
                        // first two tabs is treated as the users tab.
                        if (controlTabItemCameraServers.IsSelected)
                        {
                            SortCameraServerTab(columnIndex, sortDirection);
                            SetValuesInDictionary(controlTabItemCameraServers.Name + columnIndex.ToString(), strSortDirection);
                        }
                        else if (controlTabItemStorageServers.IsSelected)
                        {
                            SortStorageServerTab(columnIndex, sortDirection);
                            SetValuesInDictionary(controlTabItemStorageServers.Name + columnIndex.ToString(), strSortDirection);
                        }
                        else
                        {
                            SortLoggedInUsers(columnIndex, sortDirection);
                            SetValuesInDictionary(controlTabItemUsers.Name + columnIndex.ToString(), strSortDirection);
                        }

                        // Stored after sorting so the next click on this same header flips the
                        // direction.
                        m_lastSelectedHeader = sortHeader;
                        m_lastSortDirection = sortDirection;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the content as loaded and applies the default sort to the tab shown first. A null
        /// m_self means the window has already closed.
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e)
        {
            if (m_self != null)
            {
                m_contentsLoaded = true;
                OnTabControlSelectionChanged(null, null);
            }
        }

        /// <summary>
        /// Gives each tab an ascending sort on its first column the first time it is shown, while
        /// its sort dictionary is still empty; later visits keep the user's sort. SelectionChanged
        /// also bubbles up from row selection in the list views, and the empty-dictionary checks
        /// keep those calls from sorting again.
        /// </summary>
        private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int columnIndex = 0;
            TabControl curTabControl = null;
            if (m_contentsLoaded == true)
            {

                // Recording the default sort puts the bullet on Ascending for the first column.
                // Because m_lastSelectedHeader is that header, the next click on it sorts
                // descending.
                if (controlTabItemCameraServers.IsSelected && m_dicSortCamTab.Count == 0)
                {
                    curTabControl = controlTabItemCameraServers.Parent as TabControl;
                    if (curTabControl != null)
                    {
                        SortCameraServerTab(0, System.ComponentModel.ListSortDirection.Ascending);
                    }

                    columnIndex = controlGridView001.Columns.IndexOf(controlGridViewColumn001);
                    SetValuesInDictionary(controlTabItemCameraServers.Name + columnIndex.ToString(), m_stringAscending);
                    m_lastSelectedHeader = controlGridViewColumn001.Header as GridViewColumnHeader;
                }
                else if (controlTabItemStorageServers.IsSelected && m_dicSortSSTab.Count == 0)
                {
                    curTabControl = controlTabItemStorageServers.Parent as TabControl;
                    if (curTabControl != null)
                    {
                        SortStorageServerTab(0, System.ComponentModel.ListSortDirection.Ascending);
                    }

                    columnIndex = controlGridView002.Columns.IndexOf(controlGridViewColumn008);
                    SetValuesInDictionary(controlTabItemStorageServers.Name + columnIndex.ToString(), m_stringAscending);
                    m_lastSelectedHeader = controlGridViewColumn008.Header as GridViewColumnHeader;
                }
                else if (controlTabItemUsers.IsSelected && m_dicSortUserTab.Count == 0)
                {
                    curTabControl = controlTabItemUsers.Parent as TabControl;
                    if (curTabControl != null)
                    {
                        SortLoggedInUsers(0, System.ComponentModel.ListSortDirection.Ascending);
                    }

                    columnIndex = controlGridView003.Columns.IndexOf(controlGridViewColumn014);
                    SetValuesInDictionary(controlTabItemUsers.Name + columnIndex.ToString(), m_stringAscending);
                    m_lastSelectedHeader = controlGridViewColumn014.Header as GridViewColumnHeader;
                }

                if (curTabControl != null)
                {
                    m_lastSortDirection = System.ComponentModel.ListSortDirection.Ascending;
                }
            }
        }

        /// <summary>
        /// Maps a camera column index to the XPath of its bound value, in the column order of the
        /// markup. An index outside 0 to 6, such as the -1 from GetParentGridViewColumnIndex, sorts
        /// nothing.
        /// </summary>
        private void SortCameraServerTab(int index, ListSortDirection direction)
        {
            string header = string.Empty;
            switch (index)
            {
                case 0:
                    header = "CameraName";
                    break;

                case 1:
                    header = "Keywords/Keyword";
                    break;

                case 2:
                    header = "CameraStatus";
                    break;

                case 3:
                    header = "DesiredFps";
                    break;

                case 4:
                    header = "ActualFps";
                    break;

                case 5:
                    header = "Receive";
                    break;

                case 6:
                    header = "Write";
                    break;

                default:
                    return;
            }

            SortItem(direction, header);
        }

        /// <summary>
        /// Tags are sorted with a SortDescription on the Keywords/Keyword path. Every other camera
        /// column sets CustomColumnSort on the underlying ListCollectionView, replacing the
        /// previous custom sort.
        /// </summary>
        private void SortItem(ListSortDirection direction, string header)
        {
            if (m_srcViewCameraServers != null)
            {
                if (header == "Keywords/Keyword")
                {
                    if (m_srcViewCameraServers.SortDescriptions != null)
                    {
                        SortDescription sortDesc = new SortDescription(header, direction);
                        // Cleared first so that only one sort key applies.
                        m_srcViewCameraServers.SortDescriptions.Clear();
                        m_srcViewCameraServers.SortDescriptions.Add(sortDesc);
                    }
                }
                else
                {
                    var defaultView = (ListCollectionView)(CollectionViewSource.GetDefaultView(m_srcViewCameraServers.View));
                    if (defaultView != null)
                    {
                        defaultView.CustomSort = new CustomColumnSort(header, direction);
                    }
                }
            }
        }

        /// <summary>
        /// Every storage server column sorts through CustomColumnSort. Indexes outside 0 to 5
        /// return without changing the sort.
        /// </summary>
        private void SortStorageServerTab(int index, ListSortDirection direction)
        {
            string header = string.Empty;
            switch (index)
            {
                case 0:
                    header = "Host";
                    break;

                case 1:
                    header = "Group";
                    break;

                case 2:
                    header = "Status";
                    break;

                case 3:
                    header = "CPUUsage";
                    break;

                case 4:
                    header = "TotalRecordingRate";
                    break;

                case 5:
                    header = "TotalPlaybackRate";
                    break;

                default:
                    return;
            }

            if (m_srcViewStorageServers != null)
            {
                var defaultView = (ListCollectionView)(CollectionViewSource.GetDefaultView(m_srcViewStorageServers.View));
                if (defaultView != null)
                {
                    defaultView.CustomSort = new CustomColumnSort(header, direction);
                }
            }
        }

        /// <summary>
        /// Also wired as the keywords popup's ascending callback. The column comes from the last
        /// clicked filter button, and the clicked item's header text is stored as the tab's sort
        /// entry so the bullet follows it.
        /// </summary>
        private void OnSortAscending(object sender, RoutedEventArgs e)
        {
            MenuItem curMenuItem = sender as MenuItem;
            int index = GetParentGridViewColumnIndex();
            if (controlTabItemCameraServers.IsSelected)
            {
                SortCameraServerTab(index, ListSortDirection.Ascending);
                SetValuesInDictionary(controlTabItemCameraServers.Name + index.ToString(), curMenuItem.Header.ToString());
            }
            else if (controlTabItemStorageServers.IsSelected)
            {
                SortStorageServerTab(index, ListSortDirection.Ascending);
                SetValuesInDictionary(controlTabItemStorageServers.Name + index.ToString(), curMenuItem.Header.ToString());
            }
            else
            {
                SortLoggedInUsers(index, ListSortDirection.Ascending);
                SetValuesInDictionary(controlTabItemUsers.Name + index.ToString(), curMenuItem.Header.ToString());
            }

            m_lastSortDirection = ListSortDirection.Ascending;
            // Keeps header-click toggling in step: the next click on this header sorts descending.
            m_lastSelectedHeader = GetParentGridViewColumnHeader();
            controlPopupFilter.IsOpen = false;
        }

        /// <summary>
        /// Counterpart of OnSortAscending for the descending direction, also wired as the keywords
        /// popup's descending callback.
        /// </summary>
        private void OnSortDescending(object sender, RoutedEventArgs e)
        {
            MenuItem curMenuItem = sender as MenuItem;
            int index = GetParentGridViewColumnIndex();
            if (controlTabItemCameraServers.IsSelected)
            {
                SortCameraServerTab(index, ListSortDirection.Descending);
                SetValuesInDictionary(controlTabItemCameraServers.Name + index.ToString(), curMenuItem.Header.ToString());
            }
            else if (controlTabItemStorageServers.IsSelected)
            {
                SortStorageServerTab(index, ListSortDirection.Descending);
                SetValuesInDictionary(controlTabItemStorageServers.Name + index.ToString(), curMenuItem.Header.ToString());
            }
            else
            {
                SortLoggedInUsers(index, ListSortDirection.Descending);
                SetValuesInDictionary(controlTabItemUsers.Name + index.ToString(), curMenuItem.Header.ToString());
            }

            m_lastSortDirection = ListSortDirection.Descending;
            m_lastSelectedHeader = GetParentGridViewColumnHeader();
            controlPopupFilter.IsOpen = false;
        }

        /// <summary>
        /// Walks from the current filter button to its Grid, then to the GridViewColumnHeader and
        /// the header row presenter, and returns the column's index there; the Status button on the
        /// cameras tab gives 2. Any broken link, including a null button, ends in the catch and
        /// returns -1, which the Sort methods ignore.
        /// </summary>
        private int GetParentGridViewColumnIndex()
        {
            try
            {
                Grid parentPanel = (Grid)m_btnCurrentFilterButton.Parent;
                GridViewColumnHeader gridViewColumnHeader = null;
                if (parentPanel.Parent != null)
                {
                    gridViewColumnHeader = (GridViewColumnHeader)parentPanel.Parent;
                }

                GridViewHeaderRowPresenter parentGridViewHeaderRowPresenter = (GridViewHeaderRowPresenter)gridViewColumnHeader.Parent;
                return parentGridViewHeaderRowPresenter.Columns.IndexOf(gridViewColumnHeader.Column);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Same walk as GetParentGridViewColumnIndex, stopping at the header. It returns null when
        /// the button does not sit inside a header.
        /// </summary>
        private GridViewColumnHeader GetParentGridViewColumnHeader()
        {
            try
            {
                Grid parentPanel = (Grid)m_btnCurrentFilterButton.Parent;
                GridViewColumnHeader gridViewColumnHeader = null;
                if (parentPanel.Parent != null)
                {
                    gridViewColumnHeader = (GridViewColumnHeader)parentPanel.Parent;
                }

                return gridViewColumnHeader;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Shows filtering menu.
        /// </summary>
        private void OnShowFilter(object sender, RoutedEventArgs e)
        {
            // Header buttons open three kinds of menus. Columns with a fixed ContextMenu in the
            // markup (the statuses and the numeric columns) open that menu. Text columns fill the
            // shared popup from the values in the data, and tags open a separate keywords popup.
            // Exceptions end the handler silently.
            try
            {
                m_btnCurrentFilterButton = sender as Button;
                if (m_btnCurrentFilterButton.IsEnabled)
                {
                    ContextMenu curContextMenu = m_btnCurrentFilterButton.ContextMenu;
                    List<string> strItemsList = new List<string>();
                    controlPopupFilter.PlacementTarget = m_btnCurrentFilterButton;
                    // Only the status menus send their values through OnFilterItemClick, so only
                    // they need m_strFilterBy. The numeric menus have their own handlers, which
                    // keep their own thresholds.
                    if (curContextMenu != null)
                    {
                        if (m_btnCurrentFilterButton.IsDescendantOf(controlGridViewColumnHeaderCameraStatus) == true)
                        {
                            m_strFilterBy = "CameraStatus";
                        }
                        else if (m_btnCurrentFilterButton.IsDescendantOf(controlGridViewColumnHeaderSSStatus) == true)
                        {
                            m_strFilterBy = "Status";
                        }

                        SetBulletsInMenuItems(curContextMenu);
                        SetBulletsInSortItems(curContextMenu);
                        curContextMenu.PlacementTarget = m_btnCurrentFilterButton;
                        curContextMenu.IsOpen = true;
                        // Aligns the menu's right edge with the button: with a button 16 wide and
                        // a menu 120 wide, the offset is -104.
                        curContextMenu.HorizontalOffset = m_btnCurrentFilterButton.Width - curContextMenu.ActualWidth;
                    }
                    else
                    {
                        // Tags use their own multi-select popup and return early, so the shared
                        // popup stays closed.
                        if (m_btnCurrentFilterButton.IsDescendantOf(controlGridViewColumnHeaderKeywords) == true)
                        {
                            CreatePopupMenu(strItemsList);
                            return;
                        }
                        else if (m_btnCurrentFilterButton.IsDescendantOf(controlGridViewColumnHeaderCameraName) == true)
                        {
                            m_strFilterBy = "CameraName";
                        }
                        else if (m_btnCurrentFilterButton.IsDescendantOf(controlGridViewColumnHeaderSSName) == true)
                        {
                            m_strFilterBy = "Host";
                        }
                        else if (m_btnCurrentFilterButton.IsDescendantOf(controlGridViewColumnHeaderSSGroup) == true)
                        {
                            m_strFilterBy = "Group";
                        }
                        else if (m_btnCurrentFilterButton.IsDescendantOf(controlGridViewColumnHeaderUserName) == true)
                        {
                            m_strFilterBy = "UserName";
                        }
                        else if (m_btnCurrentFilterButton.IsDescendantOf(controlGridViewColumnHeaderUserGroup) == true)
                        {
                            m_strFilterBy = "GroupName";
                        }
                        else if (m_btnCurrentFilterButton.IsDescendantOf(controlGridViewColumnHeaderViewerHostName) == true)
                        {
                            m_strFilterBy = "Host";
                        }
                        else if (m_btnCurrentFilterButton.IsDescendantOf(controlGridViewColumnHeaderViewerVersion) == true)
                        {
                            m_strFilterBy = "ClientVersion";
                        }
                        else if (m_btnCurrentFilterButton.IsDescendantOf(controlGridViewColumnHeaderUserSSName) == true)
                        {
                            m_strFilterBy = "SSName";
                        }
                        else if (m_btnCurrentFilterButton.IsDescendantOf(controlGridViewColumnHeaderUserSSGName) == true)
                        {
                            m_strFilterBy = "SSGName";
                        }
                        else
                        {
                            // The only popup column left at this point is the users Status column.
                            m_strFilterBy = "UserStatus";
                        }

                        // Values come from the unfiltered source collection, so the list offers
                        // every value in the data, not only the rows currently shown.
                        GenerateFilterItems(m_strFilterBy, strItemsList);
                        AddFilterItems(strItemsList);
                        controlPopupFilter.IsOpen = true;
                        controlBorder001.Focus();
                        /** The minimum width follows the content so that the menu width stays stable when a header is selected again. **/
                        controlPopupFilter.HorizontalOffset = m_btnCurrentFilterButton.Width - controlPopupFilter.Child.DesiredSize.Width;
                        controlPopupFilter.MinWidth = controlPopupFilter.Child.DesiredSize.Width;
                        // Each opening starts scrolled to the top left, even if the previous list
                        // was scrolled.
                        controlScrollViewerFilterMenu.ScrollToLeftEnd();
                        controlScrollViewerFilterMenu.ScrollToTop();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds filter items into Filter Popup menu.
        /// </summary>
        /// <param name="strItemList">Items list</param>
        private void AddFilterItems(List<string> strItemList)
        {
            /** Checks for any "_"(under-scrore) item and replace it by "__" **/
            for (int index = 0; index < strItemList.Count; index++)
            {
                // WPF menu headers treat a single underscore as an access-key marker, so doubling
                // keeps it visible. OnFilterItemClick turns each pair back into one: cam_1 becomes
                // the header cam__1, displays as cam_1 and filters on cam_1, and a__b round-trips
                // through a____b.
                strItemList[index] = strItemList[index].Replace("_", "__");
            }

            /** Sets the bullet in the sorting items. **/
            SetBulletsInSortsAllItems();

            /** Clear the older items in the Filter Popup menu and then add new items **/
            controlStackPanelFilter.Children.Clear();
            // Each value becomes a new PopupMenuItem with the shared click handler. A users
            // Connected value is shown as its localized text, and GetTranslatedUserStatus maps it
            // back when filtering.
            for (int index = 0; index < strItemList.Count; index++)
            {
                var popupMenuItem = new PopupMenuItem();
                popupMenuItem.Header = DisplayTranslatedUserStatus(strItemList[index]);
                SetBulletsInStackPanelItems(popupMenuItem);
                controlStackPanelFilter.Children.Add(popupMenuItem);
                popupMenuItem.AddHandler(MenuItem.ClickEvent, FilterMenuItemClickHandler);
            }

            /** Sets the height of the Filter Popup window using ScrollViewer. **/
            if (controlStackPanelFilter.Children.Count > 10)
            {
                controlScrollViewerFilterMenu.Height = controlScrollViewerFilterMenu.MaxHeight;
            }
            else
            {
                controlScrollViewerFilterMenu.Height = double.NaN;
            }
        }

        /// <summary>
        /// Callback to remove data filtering when selecting (All) option in the context menu item.
        /// </summary>
        /// <param name="sender">MenuItem object</param>
        /// <param name="e">Information about event</param>
        private void OnRemoveFilter(object sender, RoutedEventArgs e)
        {
            // Removes a column's text filter through the All entry of a status context menu or of
            // the shared popup. The filter is attached again only if other columns on the same tab
            // still filter, and the previous sort is then applied again.
            try
            {
                m_strFilterString = "(All)";
                MenuItem selectedMenuItem = sender as MenuItem;
                ContextMenu menuItemParent = null;
                if (selectedMenuItem != null)
                {
                    menuItemParent = selectedMenuItem.Parent as ContextMenu;
                    if (menuItemParent != null)
                    {
                        SetValuesInDictionary(menuItemParent.Name, selectedMenuItem.Header.ToString());
                    }
                }

                int index = GetParentGridViewColumnIndex();
                if (controlTabItemCameraServers.IsSelected)
                {
                    // Popup items have no ContextMenu parent, so the All choice is recorded under
                    // the tab name plus column index instead of a menu name.
                    if (menuItemParent == null)
                    {
                        SetValuesInDictionary(controlTabItemCameraServers.Name + index.ToString(), selectedMenuItem.Header.ToString());
                    }

                    // Remove returns false when this column had no filter, and nothing is run
                    // again in that case.
                    if (m_dicCameraFilterString.Remove(m_strFilterBy))
                    {
                        // Detaching the handler makes the view source filter again; attaching it
                        // back runs the remaining column filters.
                        m_srcViewCameraServers.Filter -= FilterItems;
                        if (m_dicCameraFilterString.Count > 0)
                        {
                            m_srcViewCameraServers.Filter += FilterItems;
                        }

                        /** Sort to old style **/
                        SortToLastDirection();
                    }
                }
                else if (controlTabItemStorageServers.IsSelected)
                {
                    if (menuItemParent == null)
                    {
                        SetValuesInDictionary(controlTabItemStorageServers.Name + index.ToString(), selectedMenuItem.Header.ToString());
                    }

                    if (m_dicSSFilterString.Remove(m_strFilterBy))
                    {
                        m_srcViewStorageServers.Filter -= FilterItems;
                        if (m_dicSSFilterString.Count > 0)
                        {
                            m_srcViewStorageServers.Filter += FilterItems;
                        }

                        /** Sort to old style **/
                        SortToLastDirection();
                    }
                }
                else
                {
                    if (menuItemParent == null)
                    {
                        SetValuesInDictionary(controlTabItemUsers.Name + index.ToString(), selectedMenuItem.Header.ToString());
                    }

                    if (m_dicUserFilterString.Remove(m_strFilterBy))
                    {
                        m_srcViewLoggedInUsers.Filter -= FilterItems;
                        if (m_dicUserFilterString.Count > 0)
                        {
                            m_srcViewLoggedInUsers.Filter += FilterItems;
                        }

                        /** Sort to old style **/
                        SortToLastDirection();
                    }
                }

                // The image switched off is the one on m_btnCurrentFilterButton, the button that
                // opened this menu.
                SetFilterButtonImage(false);
                controlPopupFilter.IsOpen = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sorts items with the last direction before clicking to the sorting in the Popup menu.
        /// </summary>
        private void SortToLastDirection()
        {
            // Applies m_lastSortDirection again to the column of m_lastSelectedHeader on the
            // selected tab. It relies on m_lastSelectedHeader already being set, which the default
            // sort does on first render.
            int columnIndex = 0;
            GridViewHeaderRowPresenter headerRowPresenter = m_lastSelectedHeader.Parent as GridViewHeaderRowPresenter;
            if (headerRowPresenter != null)
            {
                columnIndex = headerRowPresenter.Columns.IndexOf(m_lastSelectedHeader.Column);
                if (controlTabItemCameraServers.IsSelected)
                {
                    SortCameraServerTab(columnIndex, m_lastSortDirection);
                }
                else if (controlTabItemStorageServers.IsSelected)
                {
                    SortStorageServerTab(columnIndex, m_lastSortDirection);
                }
                else
                {
                    SortLoggedInUsers(columnIndex, m_lastSortDirection);
                }
            }
        }

        /// <summary>
        /// Callback for every Filter menu item click.
        /// </summary>
        /// <param name="sender">Filter item object</param>
        /// <param name="e">Information about event</param>
        private void OnFilterItemClick(object sender, RoutedEventArgs e)
        {
            // Applies a text filter value from a status context menu or from the shared popup. The
            // header text, with doubled underscores collapsed, is stored under m_strFilterBy in
            // the tab's filter dictionary, replacing any earlier value for that column, and
            // FilterItems is attached once.
            try
            {
                /** Get the current PopupMenu item. **/
                MenuItem item = e.Source as MenuItem;
                if (item != null)
                {
                    /** Get the current popup menu parent. This is for checking the filter is called from Popup menu or Tags ContextMenu **/
                    ContextMenu popupParent = item.Parent as ContextMenu;
                    // Context menu choices are recorded under the menu name; popup choices are
                    // recorded further down under tab name plus column index.
                    if (popupParent != null)
                    {
                        SetValuesInDictionary(popupParent.Name.ToString(), item.Header.ToString());
                        popupParent.IsOpen = false;
                    }

                    /** Sets filter string according to the Popup menu items. **/
                    m_strFilterString = item.Header as string;
                    /** Checks for any "_"(under-scrore) items. If so then replace it by "_"(single under-scrore) again. **/
                    m_strFilterString = m_strFilterString.Replace("__", "_");
                    // Read before any dictionary update; for popup items it gives the index used
                    // in the bullet key.
                    int columnIndex = GetParentGridViewColumnIndex();
                    if (controlTabItemCameraServers.IsSelected)
                    {
                        /** Adds the filter string for filtering. **/
                        if (m_dicCameraFilterString.ContainsKey(m_strFilterBy))
                        {
                            m_dicCameraFilterString[m_strFilterBy] = m_strFilterString;
                        }
                        else
                        {
                            m_dicCameraFilterString.Add(m_strFilterBy, m_strFilterString);
                        }

                        if (popupParent == null)
                        {
                            SetValuesInDictionary(controlTabItemCameraServers.Name + columnIndex.ToString(), item.Header.ToString());
                        }

                        // Detaching and then attaching keeps a single subscription and makes the
                        // view filter again. The camera view is then also sorted by CameraName in
                        // the last direction.
                        m_srcViewCameraServers.Filter -= FilterItems;
                        m_srcViewCameraServers.Filter += FilterItems;
                        var defaultView = (ListCollectionView)(CollectionViewSource.GetDefaultView(m_srcViewCameraServers.View));
                        defaultView.CustomSort = new CustomColumnSort("CameraName", m_lastSortDirection);
                    }
                    else if (controlTabItemStorageServers.IsSelected)
                    {
                        /** Adds the filter string for filtering. **/
                        if (m_dicSSFilterString.ContainsKey(m_strFilterBy))
                        {
                            m_dicSSFilterString[m_strFilterBy] = m_strFilterString;
                        }
                        else
                        {
                            m_dicSSFilterString.Add(m_strFilterBy, m_strFilterString);
                        }

                        if (popupParent == null)
                        {
                            SetValuesInDictionary(controlTabItemStorageServers.Name + columnIndex.ToString(), item.Header.ToString());
                        }

                        m_srcViewStorageServers.Filter -= FilterItems;
                        m_srcViewStorageServers.Filter += FilterItems;
                    }
                    else
                    {
                        /** Adds the filter string for filtering. **/
                        if (m_dicUserFilterString.ContainsKey(m_strFilterBy))
                        {
                            m_dicUserFilterString[m_strFilterBy] = m_strFilterString;
                        }
                        else
                        {
                            m_dicUserFilterString.Add(m_strFilterBy, m_strFilterString);
                        }

                        if (popupParent == null)
                        {
                            SetValuesInDictionary(controlTabItemUsers.Name + columnIndex.ToString(), item.Header.ToString());
                        }

                        m_srcViewLoggedInUsers.Filter -= FilterItems;
                        m_srcViewLoggedInUsers.Filter += FilterItems;
                    }

                    // Sets the image on the button that opened this menu, so the header shows that
                    // its column is filtered.
                    SetFilterButtonImage(true);
                    controlPopupFilter.IsOpen = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Filtering contents items.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Filtering event</param>
        private void FilterItems(object sender, FilterEventArgs e)
        {
            // Applies every text filter of the sender's tab. Handlers on one view source share
            // e.Accepted, and each does its work only if earlier ones accepted the row, so all
            // filters must pass. For each entry, the row's descendant nodes at that XPath are
            // compared with the filter value: the last node decides, a row without such nodes is
            // rejected, and the loop stops at the first rejection.
            try
            {
                if (e.Accepted == true)
                {
                    var curXmlElement = e.Item as XmlElement;
                    if (curXmlElement != null)
                    {
                        /** Gets the filter item enumerator. **/
                        Dictionary<string, string>.Enumerator filterStringDictEnum;
                        // The sender is the CollectionViewSource that raises the filter, and it
                        // picks the dictionary; the users dictionary is the fallback.
                        if (sender == m_srcViewCameraServers)
                        {
                            filterStringDictEnum = m_dicCameraFilterString.GetEnumerator();
                        }
                        else if (sender == m_srcViewStorageServers)
                        {
                            filterStringDictEnum = m_dicSSFilterString.GetEnumerator();
                        }
                        else
                        {
                            filterStringDictEnum = m_dicUserFilterString.GetEnumerator();
                        }

                        /** Goes the based on count in the dictionary. **/
                        string filterString = string.Empty;
                        while (filterStringDictEnum.MoveNext())
                        {
                            KeyValuePair<string, string> keyValues = filterStringDictEnum.Current;
                            XmlNodeList elementsList = curXmlElement.SelectNodes("descendant::" + keyValues.Key);
                            if (elementsList != null)
                            {
                                foreach (XmlNode item in elementsList)
                                {
                                    /** Sets to the dictionary items. **/
                                    filterString = keyValues.Value;
                                    /** Checks the camera name for an Axis camera server. **/
                                    if (keyValues.Key == "CameraName")
                                    {
                                        // A CameraName filter containing Axis hands the decision
                                        // to FilterAllCamerasConnectedToAxis and stops checking
                                        // this entry's nodes.
                                        if (filterString.Contains("Axis"))
                                        {
                                            FilterAllCamerasConnectedToAxis(sender, e);
                                            break;
                                        }
                                    }

                                    /** Filter camera status and convert the corresponding value to XML camera status value. **/
                                    if (keyValues.Key == "CameraStatus")
                                    {
                                        // Menu texts are translated back to the raw XML values
                                        // before comparing; the storage status menu's Started
                                        // text, for instance, becomes Started.
                                        filterString = GetTranslatedCamStatus(keyValues.Value);
                                    }

                                    /** Filter SS status and convert the corresponding value to XML SS status value. **/
                                    if (keyValues.Key.Equals("Status"))
                                    {
                                        filterString = GetTranslatedSSGStatus(keyValues.Value);
                                    }

                                    /** Filter Users status and convert the corresponding value to XML Users status value. **/
                                    if (keyValues.Key.Equals("UserStatus"))
                                    {
                                        filterString = GetTranslatedUserStatus(keyValues.Value);
                                    }

                                    // Exact, case-sensitive comparison with the whole node text.
                                    e.Accepted = item.InnerText.Equals(filterString);
                                }

                                if (elementsList.Count == 0)
                                {
                                    e.Accepted = false;
                                }
                            }

                            if (e.Accepted == false)
                            {
                                break;
                            }
                        }

                        // Records whether an accepted row is an Axis child row, meaning its server
                        // type contains Axis and its Header is false. The flag carries over to the
                        // next row filtered, so a header row right after such a child is kept even
                        // though it failed the filters.
                        if (e.Accepted)
                        {
                            XmlNode cameraServerNode = curXmlElement.SelectSingleNode("descendant::CameraServerType");
                            XmlNode headerNode = curXmlElement.SelectSingleNode("descendant::Header");
                            m_isAxisChild = cameraServerNode.InnerText.Contains("Axis") && string.Equals(headerNode.InnerText, "false");
                        }

                        if (m_isAxisChild && IsHeaderElement(curXmlElement) && e.Accepted == false)
                        {
                            m_isAxisChild = false;
                            e.Accepted = true;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// True only for an element with a direct Header child whose text is exactly true.
        /// </summary>
        private bool IsHeaderElement(XmlNode inputElement)
        {
            if (inputElement != null)
            {
                return inputElement.SelectSingleNode("Header") != null && string.Equals(inputElement.SelectSingleNode("Header").InnerText, "true");
            }

            return false;
        }

        /// <summary>
        /// Filter all the Axis camera servers when clicking any Axis camera.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Filtering event</param>
        private void FilterAllCamerasConnectedToAxis(object sender, FilterEventArgs e)
        {
            // Sets e.Accepted from whether the row's CameraServerType text contains Axis, so
            // cameras of an Axis camera server stay visible. The node list built from the
            // CamServerID only decides how many times that same test runs; when the list is empty
            // the test does not run and e.Accepted stays as it was.
            XmlElement curXmlElement = e.Item as XmlElement;
            if (curXmlElement != null)
            {
                XmlNode cameraServerTypeNode = curXmlElement.SelectSingleNode("descendant::CameraServerType");
                XmlNode camServerIDNode = curXmlElement.SelectSingleNode("descendant::CamServerID");
                // The CamServerID text goes into the XPath predicate without quotes, so the
                // comparison with each Camera's CamServerID is numeric.
                XmlNodeList camNodeList = curXmlElement.OwnerDocument.SelectNodes("descendant::Camera[CamServerID=" + camServerIDNode.InnerText + "]");

                /** Checks the camera tree is created by the Axis Cam or not. If yes then don't hide it. **/
                for (int index = 0; index < camNodeList.Count; index++)
                {
                    e.Accepted = cameraServerTypeNode.InnerText.Contains("Axis");
                }
            }
        }

        /// <summary>
        /// Maps the localized Started and Stopped menu texts back to the raw status values in the
        /// XML; any other text passes through unchanged.
        /// </summary>
        private string GetTranslatedSSGStatus(string status)
        {
            string result = status;
            /** Translate started status to the XML available values. **/
            if (string.Compare(result, Application.Current.FindResource("stringConstantSSGStarted").ToString()) == 0)
            {
                result = "Started";
            }

            /** Translate stopped status to the XML available values. **/
            if (string.Compare(result, Application.Current.FindResource("stringConstantSSGSttopped").ToString()) == 0)
            {
                result = "Stopped";
            }

            return result;
        }

        /// <summary>
        /// Reverse of DisplayTranslatedUserStatus: the localized connected text becomes Connected
        /// for comparison with the XML.
        /// </summary>
        private string GetTranslatedUserStatus(string status)
        {
            string result = status;
            /** Translate connected user status to the XML available value. **/
            if (string.Compare(result, Application.Current.FindResource("stringConstantUserConnected").ToString()) == 0)
            {
                result = "Connected";
            }

            return result;
        }

        /// <summary>
        /// Only Connected is localized for display; other user status values are shown as they
        /// appear in the XML.
        /// </summary>
        private string DisplayTranslatedUserStatus(string status)
        {
            string result = status;
            /** Translate user XML available value to the connected user status. **/
            if (string.Compare(result, "Connected") == 0)
            {
                result = Application.Current.FindResource("stringConstantUserConnected").ToString();
            }

            return result;
        }

        /// <summary>
        /// Translates the strings those were set for filtering to the XML available values.
        /// For instance the Recording menu item becomes "Recording" in XML.
        /// </summary>
        private string GetTranslatedCamStatus(string status)
        {
            // Compares with the current headers of the status menu items, so the mapping follows
            // whatever text they show; unmatched text passes through.
            string result = status;
            if (string.Compare(result, controlMenuItemRecording.Header.ToString()) == 0)
            {
                result = "Recording";
            }
            else if (string.Compare(result, controlMenuItemMonitoring.Header.ToString()) == 0)
            {
                result = "Monitoring";
            }
            else if (string.Compare(result, controlMenuItemConnecting.Header.ToString()) == 0)
            {
                result = "Connecting";
            }
            else if (string.Compare(result, controlMenuItemIdle.Header.ToString()) == 0)
            {
                result = "Idle";
            }
            else if (string.Compare(result, controlMenuItemDisabled.Header.ToString()) == 0)
            {
                result = "Disabled";
            }
            else if (string.Compare(result, controlMenuItemError.Header.ToString()) == 0)
            {
                result = "Error";
            }
            else if (string.Compare(result, controlMenuItemUnlicensed.Header.ToString()) == 0)
            {
                result = "Unlicensed";
            }

            return result;
        }

        /// <summary>
        /// Desired FPS is an exact-match filter on the number in the clicked header, parsed with
        /// invariant culture, so choosing 8 keeps only cameras whose DesiredFps parses to 8. The
        /// handler is detached first, so choosing again does not attach it twice.
        /// </summary>
        private void OnFilterDesiredFps(object sender, RoutedEventArgs e)
        {
            m_srcViewCameraServers.Filter -= FilterDesiredFrameRate;
            MenuItem CurMenuItem = sender as MenuItem;
            if (CurMenuItem != null)
            {
                SetValuesInDictionary(((ContextMenu)CurMenuItem.Parent).Name.ToString(), CurMenuItem.Header.ToString());
                // TryParse writes 0 into m_desFrameRate when the header is not a number.
                double.TryParse(CurMenuItem.Header.ToString(), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out m_desFrameRate);
                m_srcViewCameraServers.Filter += FilterDesiredFrameRate;
                SetFilterButtonImage(true);
            }
        }

        /// <summary>
        /// Removes the desired FPS filter, switches the button image off, applies the last sort
        /// again and records All as the menu's bullet.
        /// </summary>
        private void OnRemoveDesiredFpsFilter(object sender, RoutedEventArgs e)
        {
            m_srcViewCameraServers.Filter -= FilterDesiredFrameRate;
            SetFilterButtonImage(false);
            SortToLastDirection();
            MenuItem CurMenuItem = sender as MenuItem;
            if (CurMenuItem != null)
            {
                SetValuesInDictionary(((ContextMenu)CurMenuItem.Parent).Name.ToString(), CurMenuItem.Header.ToString());
            }
        }

        /// <summary>
        /// Filters Desired Frame Rate Items in Cams
        /// </summary>
        private void FilterDesiredFrameRate(object sender, FilterEventArgs e)
        {
            // Compares the row's DesiredFps with m_desFrameRate. Rows with empty text are
            // rejected, rows without a DesiredFps element keep their current Accepted value, and
            // unparsable text counts as 0.
            try
            {
                if (e.Accepted == true)
                {
                    var curXmlElement = e.Item as XmlElement;
                    if (curXmlElement != null)
                    {
                        /** Gets the DesiredFps items from cameras whose data need to be filtered **/
                        XmlNode itemNode = curXmlElement.SelectSingleNode("DesiredFps");
                        if (itemNode != null)
                        {
                            string strItemValue = itemNode.InnerText;
                            if (!string.IsNullOrEmpty(strItemValue))
                            {
                                double outValue = 0;
                                /** Converts the XML string number into double type. **/
                                double.TryParse(strItemValue, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out outValue);
                                // Double equality after parsing, so XML text 8 and 8.0 both match
                                // a header of 8.
                                if (outValue == m_desFrameRate)
                                {
                                    e.Accepted = true;
                                }
                                else
                                {
                                    e.Accepted = false;
                                }
                            }
                            else
                            {
                                e.Accepted = false;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Takes the threshold from the clicked item's position in the context menu. Positions 0
        /// and 1 are the sort items, 2 is the separator and 3 is All, so 4 to 10 map to &lt; 1,
        /// &lt; 5, &lt; 10, &lt;= 15, &gt; 15, &gt; 20 and &gt; 25. Reordering this menu in the
        /// markup changes these thresholds.
        /// </summary>
        private void OnFilterActualFps(object sender, RoutedEventArgs e)
        {
            m_srcViewCameraServers.Filter -= FilterActualFrameRate;
            MenuItem CurMenuItem = sender as MenuItem;
            if (CurMenuItem != null)
            {
                ContextMenu parent = CurMenuItem.Parent as ContextMenu;
                SetValuesInDictionary(parent.Name.ToString(), CurMenuItem.Header.ToString());
                if (parent != null)
                {
                    int index = parent.Items.IndexOf(CurMenuItem);
                    // Both flags are reset before the switch, so an earlier greater-than or equal
                    // choice does not carry into the new one.
                    m_IsActualFPSUseGreaterThanSymbol = false;
                    m_IsActualFPSUseEqualSymbol = false;
                    switch (index)
                    {
                        case 4:
                            m_actFrameRate = 1;
                            break;

                        case 5:
                            m_actFrameRate = 5;
                            break;

                        case 6:
                            m_actFrameRate = 10;
                            break;

                        case 7:
                            m_actFrameRate = 15;
                            // Example: with <= 15, a camera at 15 is kept because the equal flag
                            // adds the equality test, while with > 15 at position 8 the same
                            // camera is dropped.
                            m_IsActualFPSUseEqualSymbol = true;
                            break;

                        case 8:
                            m_actFrameRate = 15;
                            m_IsActualFPSUseGreaterThanSymbol = true;
                            break;

                        case 9:
                            m_actFrameRate = 20;
                            m_IsActualFPSUseGreaterThanSymbol = true;
                            break;

                        case 10:
                            m_actFrameRate = 25;
                            m_IsActualFPSUseGreaterThanSymbol = true;
                            break;
                    }

                    m_srcViewCameraServers.Filter += FilterActualFrameRate;
                    SetFilterButtonImage(true);
                }
            }
        }

        private void OnRemoveActualFrameRateFilter(object sender, RoutedEventArgs e)
        {
            m_srcViewCameraServers.Filter -= FilterActualFrameRate;
            SetFilterButtonImage(false);
            SortToLastDirection();
            MenuItem CurMenuItem = sender as MenuItem;
            if (CurMenuItem != null)
            {
                SetValuesInDictionary(((ContextMenu)CurMenuItem.Parent).Name.ToString(), CurMenuItem.Header.ToString());
            }
        }

        /// <summary>
        /// Filters Actual Frame Rate Items in Cameras
        /// </summary>
        private void FilterActualFrameRate(object sender, FilterEventArgs e)
        {
            // Keeps rows whose ActualFps is below, at most, or above m_actFrameRate, as the two
            // flags choose. Empty text rejects the row, and unparsable text counts as 0.
            try
            {
                if (e.Accepted == true)
                {
                    var curXmlElement = e.Item as XmlElement;
                    if (curXmlElement != null)
                    {
                        /** Gets the ActualFps items from cameras whose data need to be filtered **/
                        XmlNode itemNode = curXmlElement.SelectSingleNode("ActualFps");
                        if (itemNode != null)
                        {
                            string strItemValue = itemNode.InnerText;
                            if (!string.IsNullOrEmpty(strItemValue))
                            {
                                double outValue = 0;
                                /** Converts the XML string number into double type. **/
                                double.TryParse(strItemValue, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out outValue);
                                if (m_IsActualFPSUseGreaterThanSymbol == false)
                                {
                                    if (m_IsActualFPSUseEqualSymbol)
                                    {
                                        if (outValue < m_actFrameRate || outValue == m_actFrameRate)
                                        {
                                            e.Accepted = true;
                                        }
                                        else
                                        {
                                            e.Accepted = false;
                                        }
                                    }
                                    else if (outValue < m_actFrameRate)
                                    {
                                        e.Accepted = true;
                                    }
                                    else
                                    {
                                        e.Accepted = false;
                                    }
                                }
                                else
                                {
                                    if (outValue > m_actFrameRate)
                                    {
                                        e.Accepted = true;
                                    }
                                    else
                                    {
                                        e.Accepted = false;
                                    }
                                }
                            }
                            else
                            {
                                e.Accepted = false;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Positions 4 and 5 give thresholds of 1024 and 2048, which are compared with the Receive
        /// value; a camera receiving 1500 passes &lt; 2 Mbps but not &lt; 1 Mbps. After filtering,
        /// the view is sorted by Receive in the last direction.
        /// </summary>
        private void OnFilterReceive(object sender, RoutedEventArgs e)
        {
            m_srcViewCameraServers.Filter -= FilterReceive;
            MenuItem CurMenuItem = sender as MenuItem;
            if (CurMenuItem != null)
            {
                ContextMenu parent = CurMenuItem.Parent as ContextMenu;
                SetValuesInDictionary(parent.Name.ToString(), CurMenuItem.Header.ToString());
                if (parent != null)
                {
                    int index = parent.Items.IndexOf(CurMenuItem);
                    switch (index)
                    {
                        /** Sets the Receiving Kbps Rate value for filtering. **/
                        case 4:
                            // 1 * 1024 = 1024, compared with the raw Receive value of each row.
                            m_rcvSpeedData = 1 * 1024;
                            break;

                        case 5:
                            m_rcvSpeedData = 2 * 1024;
                            break;
                    }

                    m_srcViewCameraServers.Filter += FilterReceive;
                    var defaultView = (ListCollectionView)(CollectionViewSource.GetDefaultView(m_srcViewCameraServers.View));
                    defaultView.CustomSort = new CustomColumnSort("Receive", m_lastSortDirection);
                    SetFilterButtonImage(true);
                }
            }
        }

        private void OnRemoveReceiveFilter(object sender, RoutedEventArgs e)
        {
            m_srcViewCameraServers.Filter -= FilterReceive;
            SetFilterButtonImage(false);
            SortToLastDirection();
            MenuItem CurMenuItem = sender as MenuItem;
            if (CurMenuItem != null)
            {
                SetValuesInDictionary(((ContextMenu)CurMenuItem.Parent).Name.ToString(), CurMenuItem.Header.ToString());
            }
        }

        /// <summary>
        /// Filters Receiving Kbps Items in Cams
        /// </summary>
        private void FilterReceive(object sender, FilterEventArgs e)
        {
            // Strict less-than against m_rcvSpeedData, so a Receive value equal to the threshold
            // is dropped. Empty text is rejected.
            try
            {
                if (e.Accepted == true)
                {
                    var curXmlElement = e.Item as XmlElement;
                    if (curXmlElement != null)
                    {
                        /** Gets the Receive item from cameras whose data need to be filtered **/
                        XmlNode itemNode = curXmlElement.SelectSingleNode("Receive");
                        if (itemNode != null)
                        {
                            string strItemValue = itemNode.InnerText;
                            if (!string.IsNullOrEmpty(strItemValue))
                            {
                                double outValue = 0;
                                /** Converts the XML string number into double type. **/
                                double.TryParse(strItemValue, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out outValue);
                                if (outValue < m_rcvSpeedData)
                                {
                                    e.Accepted = true;
                                }
                                else
                                {
                                    e.Accepted = false;
                                }
                            }
                            else
                            {
                                e.Accepted = false;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same scheme as OnFilterReceive, applied to the Write value: position 4 gives 1024,
        /// position 5 gives 2048, and the view is then sorted by Write.
        /// </summary>
        private void OnFilterWrite(object sender, RoutedEventArgs e)
        {
            m_srcViewCameraServers.Filter -= FilterWrite;
            MenuItem CurMenuItem = sender as MenuItem;
            if (CurMenuItem != null)
            {
                ContextMenu parent = CurMenuItem.Parent as ContextMenu;
                SetValuesInDictionary(parent.Name.ToString(), CurMenuItem.Header.ToString());
                if (parent != null)
                {
                    int index = parent.Items.IndexOf(CurMenuItem);
                    switch (index)
                    {
                        /** Sets the Writing Kbps Rate value for filtering. **/
                        case 4:
                            m_wrtSpeedData = 1 * 1024;
                            break;

                        case 5:
                            m_wrtSpeedData = 2 * 1024;
                            break;
                    }

                    m_srcViewCameraServers.Filter += FilterWrite;
                    var defaultView = (ListCollectionView)(CollectionViewSource.GetDefaultView(m_srcViewCameraServers.View));
                    defaultView.CustomSort = new CustomColumnSort("Write", m_lastSortDirection);
                    SetFilterButtonImage(true);
                }
            }
        }

        private void OnRemoveWriteFilter(object sender, RoutedEventArgs e)
        {
            m_srcViewCameraServers.Filter -= FilterWrite;
            SetFilterButtonImage(false);
            SortToLastDirection();
            MenuItem CurMenuItem = sender as MenuItem;
            if (CurMenuItem != null)
            {
                SetValuesInDictionary(((ContextMenu)CurMenuItem.Parent).Name.ToString(), CurMenuItem.Header.ToString());
            }
        }

        /// <summary>
        /// Filters Writing Kbps Items in Cams
        /// </summary>
        private void FilterWrite(object sender, FilterEventArgs e)
        {
            // Strict less-than against m_wrtSpeedData; empty text is rejected and unparsable text
            // counts as 0.
            try
            {
                if (e.Accepted == true)
                {
                    var curXmlElement = e.Item as XmlElement;
                    if (curXmlElement != null)
                    {
                        /** Gets the Write item from cameras whose data need to be filtered **/
                        XmlNode itemNode = curXmlElement.SelectSingleNode("Write");
                        if (itemNode != null)
                        {
                            string strItemValue = itemNode.InnerText;
                            if (!string.IsNullOrEmpty(strItemValue))
                            {
                                double outValue = 0;
                                /** Converts the XML string number into double type. **/
                                double.TryParse(strItemValue, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out outValue);
                                if (outValue < m_wrtSpeedData)
                                {
                                    e.Accepted = true;
                                }
                                else
                                {
                                    e.Accepted = false;
                                }
                            }
                            else
                            {
                                e.Accepted = false;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recording thresholds come from the menu position: position 4 gives 10 * 8 * 1024 = 81920
        /// and position 5 gives 5 * 8 * 1024 = 40960. A server whose TotalRecordingRate is 50000
        /// passes the second choice but not the first.
        /// </summary>
        private void OnFilterRecording(object sender, RoutedEventArgs e)
        {
            m_srcViewStorageServers.Filter -= FilterRecording;
            MenuItem CurMenuItem = sender as MenuItem;
            if (CurMenuItem != null)
            {
                ContextMenu parent = CurMenuItem.Parent as ContextMenu;
                SetValuesInDictionary(parent.Name.ToString(), CurMenuItem.Header.ToString());
                if (parent != null)
                {
                    int index = parent.Items.IndexOf(CurMenuItem);
                    switch (index)
                    {
                        /** Sets the Recording Kbps Rate value for filtering. **/
                        case 4:
                            m_recSpeedData = 10 * 8 * 1024;
                            break;

                        case 5:
                            m_recSpeedData = 5 * 8 * 1024;
                            break;
                    }

                    m_srcViewStorageServers.Filter += FilterRecording;
                    SetFilterButtonImage(true);
                }
            }
        }

        private void OnRemoveRecordingFilter(object sender, RoutedEventArgs e)
        {
            m_srcViewStorageServers.Filter -= FilterRecording;
            SetFilterButtonImage(false);
            SortToLastDirection();
            MenuItem CurMenuItem = sender as MenuItem;
            if (CurMenuItem != null)
            {
                SetValuesInDictionary(((ContextMenu)CurMenuItem.Parent).Name.ToString(), CurMenuItem.Header.ToString());
            }
        }

        /// <summary>
        /// Filters Recording Rate Items in Storage Server
        /// </summary>
        private void FilterRecording(object sender, FilterEventArgs e)
        {
            // TotalRecordingRate is searched among all descendants, unlike the direct-child
            // lookups of the camera filters. The value must be strictly greater than
            // m_recSpeedData.
            try
            {
                if (e.Accepted == true)
                {
                    var curXmlElement = e.Item as XmlElement;
                    if (curXmlElement != null)
                    {
                        /** Gets the TotalRecordingRate item from storage servers whose data need to be filtered **/
                        XmlNode itemNode = curXmlElement.SelectSingleNode("descendant::TotalRecordingRate");
                        if (itemNode != null)
                        {
                            string strItemValue = itemNode.InnerText;
                            if (!string.IsNullOrEmpty(strItemValue))
                            {
                                double outValue = 0;
                                /** Converts the XML string number into double type. **/
                                double.TryParse(strItemValue, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out outValue);
                                if (outValue > m_recSpeedData)
                                {
                                    e.Accepted = true;
                                }
                                else
                                {
                                    e.Accepted = false;
                                }
                            }
                            else
                            {
                                e.Accepted = false;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same thresholds as OnFilterRecording, applied to TotalPlaybackRate; unlike the other
        /// menu handlers, this one swallows exceptions.
        /// </summary>
        private void OnFilterPlayback(object sender, RoutedEventArgs e)
        {
            try
            {
                m_srcViewStorageServers.Filter -= FilterPlayback;
                MenuItem CurMenuItem = sender as MenuItem;
                if (CurMenuItem != null)
                {
                    ContextMenu parent = CurMenuItem.Parent as ContextMenu;
                    SetValuesInDictionary(parent.Name.ToString(), CurMenuItem.Header.ToString());
                    if (parent != null)
                    {
                        int index = parent.Items.IndexOf(CurMenuItem);
                        switch (index)
                        {
                            /** Sets the Playback Kbps Rate value for filtering. **/
                            case 4:
                                m_plySpeedData = 10 * 8 * 1024;
                                break;

                            case 5:
                                m_plySpeedData = 5 * 8 * 1024;
                                break;
                        }

                        m_srcViewStorageServers.Filter += FilterPlayback;
                        SetFilterButtonImage(true);
                    }
                }
            }
            catch
            {
            }
        }

        private void OnRemovePlaybackFilter(object sender, RoutedEventArgs e)
        {
            m_srcViewStorageServers.Filter -= FilterPlayback;
            SetFilterButtonImage(false);
            SortToLastDirection();
            MenuItem CurMenuItem = sender as MenuItem;
            if (CurMenuItem != null)
            {
                SetValuesInDictionary(((ContextMenu)CurMenuItem.Parent).Name.ToString(), CurMenuItem.Header.ToString());
            }
        }

        /// <summary>
        /// Filters Playback Rate Items in Storage Server
        /// </summary>
        private void FilterPlayback(object sender, FilterEventArgs e)
        {
            // Strict greater-than against m_plySpeedData on the descendant TotalPlaybackRate;
            // empty text is rejected.
            try
            {
                if (e.Accepted == true)
                {
                    var curXmlElement = e.Item as XmlElement;
                    if (curXmlElement != null)
                    {
                        /** Gets the TotalPlaybackRate item from storage servers whose data need to be filtered **/
                        XmlNode itemNode = curXmlElement.SelectSingleNode("descendant::TotalPlaybackRate");
                        if (itemNode != null)
                        {
                            string strItemValue = itemNode.InnerText;
                            if (!string.IsNullOrEmpty(strItemValue))
                            {
                                double outValue = 0;
                                /** Converts the XML string number into double type. **/
                                double.TryParse(strItemValue, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out outValue);
                                if (outValue > m_plySpeedData)
                                {
                                    e.Accepted = true;
                                }
                                else
                                {
                                    e.Accepted = false;
                                }
                            }
                            else
                            {
                                e.Accepted = false;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Filtering keywords items.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Filtering event</param>
        private void FilterItemsByKeywords(object sender, FilterEventArgs e)
        {
            // A camera passes when any of its Keyword values, trimmed, equals any trimmed entry of
            // m_lstKeywordsFilterString. A camera without keywords gets an empty node list and is
            // rejected. As in FilterItems, m_isKeywordAxisChild carries over to the next row, so a
            // header row that follows an accepted Axis child row is kept.
            try
            {
                if (e.Accepted == true)
                {
                    XmlElement curXmlElement = e.Item as XmlElement;
                    if (curXmlElement != null)
                    {
                        /** Gets the keywords element list. **/
                        XmlNodeList elementList = curXmlElement.SelectNodes("Keywords/Keyword");
                        if (elementList != null)
                        {
                            /** Sets the default value is false. **/
                            e.Accepted = false;
                            /** Get keywords in Xml element. **/
                            string checkKeyword = string.Empty;
                            foreach (XmlNode node in elementList)
                            {
                                checkKeyword = string.Empty;
                                // A Keyword's grandparent is the camera element itself, so the
                                // server type and header read here belong to the current row.
                                XmlNode cameraServerNode = node.ParentNode.ParentNode.SelectSingleNode("descendant::CameraServerType");
                                XmlNode headerNode = node.ParentNode.ParentNode.SelectSingleNode("descendant::Header");
                                bool isEqual = false;
                                for (int i = 0; i < m_lstKeywordsFilterString.Count; i++)
                                {
                                    checkKeyword = m_lstKeywordsFilterString[i].Trim();

                                    if (node.InnerText.Trim().Equals(checkKeyword))
                                    {
                                        /** Sets the keyword was founded. **/
                                        isEqual = true;
                                        break;
                                    }
                                }

                                if (isEqual)
                                {
                                    m_isKeywordAxisChild = cameraServerNode.InnerText.Contains("Axis") && string.Equals(headerNode.InnerText, "false");
                                    /** Sets the keyword was founded. **/
                                    e.Accepted = true;
                                }
                            }

                            if (m_isKeywordAxisChild && IsHeaderElement(curXmlElement))
                            {
                                m_isKeywordAxisChild = false;
                                e.Accepted = true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Generates all items that will be added in the Filter menu.
        /// </summary>
        /// <param name="XPath">XPath string</param>
        /// <param name="strItemList">Items list</param>        
        private void GenerateFilterItems(string XPath, List<string> strItemList)
        {
            // Collects the distinct text values at an XPath across all rows of the selected tab,
            // sorted with the default string comparer. Values are trimmed only when one row has
            // several matching nodes: tags " north " and "gate" on one camera give "north" and
            // "gate", while a single-valued name keeps its spaces. An exception leaves the list
            // with whatever had been added.
            try
            {
                /* Gets the view source and enumberator order according to the selected tab. */
                CollectionViewSource PopupFilterMenuSrcView;
                if (controlTabItemCameraServers.IsSelected)
                {
                    PopupFilterMenuSrcView = m_srcViewCameraServers;
                }
                else if (controlTabItemStorageServers.IsSelected)
                {
                    PopupFilterMenuSrcView = m_srcViewStorageServers;
                }
                else
                {
                    PopupFilterMenuSrcView = m_srcViewLoggedInUsers;
                }

                // SourceCollection ignores the view's filters, so values hidden by other filters
                // still appear.
                var srcViewSourceCollectionEnum = PopupFilterMenuSrcView.View.SourceCollection.GetEnumerator();
                /* Gets the filtering items according to the XPath and status. */
                while (srcViewSourceCollectionEnum.MoveNext())
                {
                    var curXmlElement = (XmlElement)(srcViewSourceCollectionEnum.Current);
                    XmlNodeList itemNodeList = curXmlElement.SelectNodes(XPath);
                    for (int index = 0; index < itemNodeList.Count; index++)
                    {
                        string itemValue = itemNodeList[index].InnerText;
                        /** Removes all white spaces with multiple keywords only. 
                         * Keeps only one space with space between two words. e.g. " ba doo " so trim it to "ba doo". **/
                        if (itemNodeList.Count > 1)
                        {
                            itemValue = itemValue.Trim();
                        }

                        if (strItemList.Contains(itemValue) == false)
                        {
                            strItemList.Add(itemValue);
                        }
                    }
                }

                /* Sorts the items in the Popup Menu items before adding in it */
                strItemList.Sort();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates Popup menu items here.
        /// </summary>
        /// <param name="popupFilterMenu">Keywords menu</param>
        /// <param name="strItemList">Item list.</param>
        private void CreateFilterPopupMenuItems(KeywordsFilterPopupMenu popupFilterMenu, List<string> strItemList)
        {
            // Builds one check item per tag and wires it to the popup's check and uncheck
            // callbacks. Tags already in the active filter start checked, and any such tag
            // unchecks the popup's All item.
            if (strItemList != null)
            {
                FilterItemControl filterItemControl;
                foreach (string item in strItemList)
                {
                    filterItemControl = new FilterItemControl();
                    filterItemControl.controlTextBlockItem.Text = item;
                    filterItemControl.SetCheckItemCallback(popupFilterMenu.CheckItemDelegateProperty);
                    filterItemControl.SetUnCheckItemCallback(popupFilterMenu.UnCheckItemDelegateProperty);
                    foreach (string strItem in m_lstKeywordsFilterString)
                    {
                        if (strItem == filterItemControl.controlTextBlockItem.Text)
                        {
                            filterItemControl.controlCheckBoxItem.IsChecked = true;
                            popupFilterMenu.controlLocalFilterItemControlAll.controlCheckBoxItem.IsChecked = false;
                            break;
                        }
                    }

                    popupFilterMenu.controlStackPanelFilterKeywords.Children.Add(filterItemControl);
                }
            }
        }

        /// <summary>
        /// Callback to get filter keywords list and list on healthcheck tags column.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Filtering event</param>
        private void OnFilterKeywordsOkClick(object sender, RoutedEventArgs e)
        {
            // The popup passes the checked tags as the event source, and that list replaces
            // m_lstKeywordsFilterString. An empty list removes the keywords filter; otherwise the
            // filter is attached once. The last sort is applied again either way.
            m_lstKeywordsFilterString = (List<string>)e.Source;
            if (m_lstKeywordsFilterString.Count == 0)
            {
                /** Filtering no keywords. **/
                m_srcViewCameraServers.Filter -= FilterItemsByKeywords;
                m_lstKeywordsFilterString.Clear();
                SetFilterButtonImage(false);
            }
            else
            {
                m_srcViewCameraServers.Filter -= FilterItemsByKeywords;
                m_srcViewCameraServers.Filter += FilterItemsByKeywords;
                SetFilterButtonImage(true);
            }

            SortToLastDirection();
        }

        /// <summary>
        /// Switches the current filter button's image between the FilterOnArrow and FilterOffArrow
        /// resources. The button's content must be an Image, as it is in every header of the
        /// markup.
        /// </summary>
        private void SetFilterButtonImage(bool IsFilterOn)
        {
            Image buttonContentImage = (Image)m_btnCurrentFilterButton.Content;
            if (IsFilterOn) buttonContentImage.Source = ((Image)Application.Current.FindResource("FilterOnArrow")).Source;
            else buttonContentImage.Source = ((Image)Application.Current.FindResource("FilterOffArrow")).Source;
        }

        /// <summary>
        /// Overload for a known image, used when the filter being changed may not belong to the
        /// button clicked last.
        /// </summary>
        private void SetFilterButtonImage(Image curButton, bool IsFilterOn)
        {
            Image buttonContentImage = curButton;
            if (IsFilterOn) buttonContentImage.Source = ((Image)Application.Current.FindResource("FilterOnArrow")).Source;
            else buttonContentImage.Source = ((Image)Application.Current.FindResource("FilterOffArrow")).Source;
        }

        /// <summary>
        /// Stops right-clicks from opening the header menus, so they open only through
        /// OnShowFilter, which first sets the bullets and the current column.
        /// </summary>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            Button curFilterMenuButton = sender as Button;
            if (curFilterMenuButton != null)
            {
                ContextMenu curContexMenu = curFilterMenuButton.ContextMenu;
                if (curContexMenu != null)
                {
                    curContexMenu.IsOpen = false;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Callback handed to ViewerUIUtilities; the value is kept for UpdateSharedDialogInfo on
        /// close.
        /// </summary>
        private void CloseType(bool close)
        {
            m_closeType = close;
        }

        /// <summary>
        /// Marks the filter entry stored for this menu, adding All as its value the first time the
        /// menu opens. The scan starts at position 2, where the separator is not a MenuItem and is
        /// skipped. The first entry whose header equals the stored value gets the filter bullet,
        /// and that ends the scan.
        /// </summary>
        private void SetBulletsInMenuItems(ContextMenu ctxMenu)
        {
            if (!m_dicBulletItems.ContainsKey(ctxMenu.Name))
            {
                m_dicBulletItems.Add(ctxMenu.Name, m_stringAll);
            }

            if (ctxMenu != null && m_dicBulletItems != null)
            {
                for (int index = 2; index < ctxMenu.Items.Count; index++)
                {
                    bool isBulletFilter = false;
                    MenuItem item = ctxMenu.Items[index] as MenuItem;
                    if (item != null)
                    {
                        item.Icon = null;
                        foreach (var bulletFilter in m_dicBulletItems)
                        {
                            if (string.Compare(((ContextMenu)item.Parent).Name.ToString(), bulletFilter.Key) == 0 && string.Compare(item.Header.ToString(), bulletFilter.Value) == 0)
                            {
                                item.Icon = m_bulletFilterIcon;
                                isBulletFilter = true;
                                break;
                            }
                        }

                        if (isBulletFilter)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts the sort bullet on Ascending or Descending when the tab's sort entry names this
        /// column. Column context menus exist only on the camera and storage server tabs, so the
        /// else branch serves the storage server tab.
        /// </summary>
        private void SetBulletsInSortItems(ContextMenu ctxMenu)
        {
            if (controlTabItemCameraServers.IsSelected)
            {
                if (ctxMenu != null && m_dicSortCamTab != null)
                {
                    for (int index = 0; index < 2; index++)
                    {
                        bool isBulletFilter = false;
                        MenuItem item = ctxMenu.Items[index] as MenuItem;
                        if (item != null)
                        {
                            item.Icon = null;
                            foreach (var bulletFilter in m_dicSortCamTab)
                            {
                                // The key is rebuilt from the current filter button, so only a
                                // sort on this very column marks the item.
                                int parentGridViewColumnIndex = GetParentGridViewColumnIndex();
                                if (string.Compare(controlTabItemCameraServers.Name + parentGridViewColumnIndex.ToString(), bulletFilter.Key) == 0 && string.Compare(item.Header.ToString(), bulletFilter.Value) == 0)
                                {
                                    item.Icon = m_bulletIcon;
                                    isBulletFilter = true;
                                    break;
                                }
                            }

                            if (isBulletFilter)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                if (ctxMenu != null && m_dicSortSSTab != null)
                {
                    for (int index = 0; index < 2; index++)
                    {
                        bool isBulletFilter = false;
                        MenuItem item = ctxMenu.Items[index] as MenuItem;
                        if (item != null)
                        {
                            item.Icon = null;
                            foreach (var bulletFilter in m_dicSortSSTab)
                            {
                                int parentGridViewColumnIndex = GetParentGridViewColumnIndex();
                                if (string.Compare(controlTabItemStorageServers.Name + parentGridViewColumnIndex.ToString(), bulletFilter.Key) == 0 && string.Compare(item.Header.ToString(), bulletFilter.Value) == 0)
                                {
                                    item.Icon = m_bulletIcon;
                                    isBulletFilter = true;
                                    break;
                                }
                            }

                            if (isBulletFilter)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends a menu choice to the right dictionary by its text. The ascending and descending
        /// texts replace the selected tab's single sort entry; any other text replaces the bullet
        /// entry under mnuName. Choosing Descending on camera column 2 leaves m_dicSortCamTab
        /// holding only controlTabItemCameraServers2 with the descending text.
        /// </summary>
        private void SetValuesInDictionary(string mnuName, string val)
        {
            try
            {
                if (!string.IsNullOrEmpty(mnuName) && val != null)
                {
                    if (string.Compare(val, m_stringAscending) == 0 || string.Compare(val, m_stringDescending) == 0)
                    {
                        if (controlTabItemCameraServers.IsSelected)
                        {
                            m_dicSortCamTab.Clear();
                            m_dicSortCamTab.Add(mnuName, val);
                        }
                        else if (controlTabItemStorageServers.IsSelected)
                        {
                            m_dicSortSSTab.Clear();
                            m_dicSortSSTab.Add(mnuName, val);
                        }
                        else
                        {
                            m_dicSortUserTab.Clear();
                            m_dicSortUserTab.Add(mnuName, val);
                        }
                    }
                    else
                    {
                        // Remove then Add replaces an existing value without the duplicate-key
                        // exception Add would throw.
                        m_dicBulletItems.Remove(mnuName);
                        m_dicBulletItems.Add(mnuName, val);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets the bullet on one generated popup value. A sort entry for this column that equals
        /// the header gets the sort bullet; then a stored filter value equal to the header gets the
        /// filter bullet. The stored value is the raw header text with doubled underscores, so it
        /// matches the generated header.
        /// </summary>
        private void SetBulletsInStackPanelItems(MenuItem item)
        {
            if (item != null)
            {
                item.Icon = null;
                int parentGridViewColumnIndex = GetParentGridViewColumnIndex();
                Dictionary<string, string>.Enumerator dicSortEnumerator;
                string name;
                if (controlTabItemCameraServers.IsSelected)
                {
                    dicSortEnumerator = m_dicSortCamTab.GetEnumerator();
                    name = controlTabItemCameraServers.Name;
                }
                else if (controlTabItemStorageServers.IsSelected)
                {
                    dicSortEnumerator = m_dicSortSSTab.GetEnumerator();
                    name = controlTabItemStorageServers.Name;
                }
                else
                {
                    dicSortEnumerator = m_dicSortUserTab.GetEnumerator();
                    name = controlTabItemUsers.Name;
                }

                while (dicSortEnumerator.MoveNext())
                {
                    var curDictItem = dicSortEnumerator.Current;
                    // Sort dictionaries only ever hold sort texts, so any other value ends the
                    // scan.
                    if (string.Compare(curDictItem.Value, m_stringAscending) != 0 && string.Compare(curDictItem.Value, m_stringDescending) != 0)
                    {
                        break;
                    }

                    if (string.Compare(curDictItem.Key, name + parentGridViewColumnIndex.ToString()) == 0)
                    {
                        if (string.Compare(curDictItem.Value, item.Header.ToString()) == 0)
                        {
                            item.Icon = m_bulletIcon;
                            break;
                        }
                    }
                }

                dicSortEnumerator = m_dicBulletItems.GetEnumerator();
                while (dicSortEnumerator.MoveNext())
                {
                    var curDictItem = dicSortEnumerator.Current;
                    // Sort texts are skipped so that only filter values are matched.
                    if (string.Compare(curDictItem.Value, m_stringAscending) == 0 || string.Compare(curDictItem.Value, m_stringDescending) == 0)
                    {
                        continue;
                    }

                    if (string.Compare(curDictItem.Key, name + parentGridViewColumnIndex.ToString()) == 0)
                    {
                        if (string.Compare(curDictItem.Value, item.Header.ToString()) == 0)
                        {
                            item.Icon = m_bulletFilterIcon;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the fixed Ascending, Descending and All items of a popup. Their icons are
        /// cleared, then each tab gets an All entry for this column index if it has none, so an
        /// unfiltered column shows the bullet on All. The camera tags column, index 1, is left out
        /// because its filter lives in the keywords list.
        /// </summary>
        private void SetBulletsInSortsAllItems()
        {
            controlMenuItemAll010.Icon = null;
            controlMenuItemSortAscending010.Icon = null;
            controlMenuItemSortDescending010.Icon = null;
            int parentGridViewColumnIndex = GetParentGridViewColumnIndex();
            if (!m_dicBulletItems.ContainsKey(controlTabItemCameraServers.Name + parentGridViewColumnIndex.ToString()) && parentGridViewColumnIndex != 1)
            {
                m_dicBulletItems.Add(controlTabItemCameraServers.Name + parentGridViewColumnIndex.ToString(), m_stringAll);
            }

            if (!m_dicBulletItems.ContainsKey(controlTabItemStorageServers.Name + parentGridViewColumnIndex.ToString()))
            {
                SetValuesInDictionary(controlTabItemStorageServers.Name + parentGridViewColumnIndex.ToString(), m_stringAll);
            }

            if (!m_dicBulletItems.ContainsKey(controlTabItemUsers.Name + parentGridViewColumnIndex.ToString()))
            {
                SetValuesInDictionary(controlTabItemUsers.Name + parentGridViewColumnIndex.ToString(), m_stringAll);
            }

            SetBulletsInSelectedTab(parentGridViewColumnIndex);
        }

        /// <summary>
        /// First marks the sort item when the tab's sort entry is for this column, using the
        /// keywords popup for camera tags. Then it marks All when the stored filter value for the
        /// column is All.
        /// </summary>
        private void SetBulletsInSelectedTab(int index)
        {
            Dictionary<string, string>.Enumerator dicSortEnumerator;
            string name;
            if (controlTabItemCameraServers.IsSelected)
            {
                dicSortEnumerator = m_dicSortCamTab.GetEnumerator();
                name = controlTabItemCameraServers.Name;
            }
            else if (controlTabItemStorageServers.IsSelected)
            {
                dicSortEnumerator = m_dicSortSSTab.GetEnumerator();
                name = controlTabItemStorageServers.Name;
            }
            else
            {
                dicSortEnumerator = m_dicSortUserTab.GetEnumerator();
                name = controlTabItemUsers.Name;
            }

            while (dicSortEnumerator.MoveNext())
            {
                var curDictItem = dicSortEnumerator.Current;
                if (string.Compare(curDictItem.Value, m_stringAscending) != 0 && string.Compare(curDictItem.Value, m_stringDescending) != 0)
                {
                    break;
                }

                if (string.Compare(curDictItem.Key, name + index.ToString()) == 0)
                {
                    // For camera tags the sort bullet belongs in the keywords popup; if that popup
                    // takes it, the fixed items are left alone.
                    if (index == 1 && controlTabItemCameraServers.IsSelected && SetBulletsInSortsInKeywordsMenu(curDictItem.Value))
                    {
                        break;
                    }

                    if (SetBulletsCamSsUserFilterMenu(curDictItem.Value))
                    {
                        break;
                    }
                }
            }

            dicSortEnumerator = m_dicBulletItems.GetEnumerator();
            while (dicSortEnumerator.MoveNext())
            {
                var curDictItem = dicSortEnumerator.Current;
                if (string.Compare(curDictItem.Value, m_stringAscending) == 0 || string.Compare(curDictItem.Value, m_stringDescending) == 0)
                {
                    continue;
                }

                if (string.Compare(curDictItem.Key, name + index.ToString()) == 0)
                {
                    if (SetBulletsCamSsUserFilterMenu(curDictItem.Value))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Matches a stored value against the fixed popup items: All gets the filter bullet and the
        /// sort texts get the sort bullet. Returns whether one of them matched.
        /// </summary>
        private bool SetBulletsCamSsUserFilterMenu(string value)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(value))
            {
                if (string.Compare(value, controlMenuItemAll010.Header.ToString()) == 0)
                {
                    controlMenuItemAll010.Icon = m_bulletFilterIcon;
                    result = true;
                }
                else if (string.Compare(value, controlMenuItemSortAscending010.Header.ToString()) == 0)
                {
                    controlMenuItemSortAscending010.Icon = m_bulletIcon;
                    result = true;
                }
                else if (string.Compare(value, controlMenuItemSortDescending010.Header.ToString()) == 0)
                {
                    controlMenuItemSortDescending010.Icon = m_bulletIcon;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Same for the keywords popup's own sort items, clearing both first. Returns false when no
        /// keywords popup has been created.
        /// </summary>
        private bool SetBulletsInSortsInKeywordsMenu(string value)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(value))
            {
                if (m_keywordsPopupMenu != null)
                {
                    m_keywordsPopupMenu.controlMenuItemSortAscending.Icon = null;
                    m_keywordsPopupMenu.controlMenuItemSortDescending.Icon = null;
                    if (string.Compare(value, m_keywordsPopupMenu.controlMenuItemSortAscending.Header.ToString()) == 0)
                    {
                        m_keywordsPopupMenu.controlMenuItemSortAscending.Icon = m_bulletIcon;
                        result = true;
                    }
                    else if (string.Compare(value, m_keywordsPopupMenu.controlMenuItemSortDescending.Header.ToString()) == 0)
                    {
                        m_keywordsPopupMenu.controlMenuItemSortDescending.Icon = m_bulletIcon;
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// CPU thresholds come from the menu position: 4 to 6 give &lt; 10, &lt; 25 and &lt; 50,
        /// and 7 to 9 give &gt; 50, &gt; 75 and &gt; 90 with the greater-than flag. Both
        /// comparisons are strict, so a server at exactly 50 passes neither &lt; 50% nor &gt; 50%.
        /// </summary>
        private void OnFilterCPUUsage(object sender, RoutedEventArgs e)
        {
            m_srcViewStorageServers.Filter -= FilterCpuUsage;
            MenuItem curMenuItem = sender as MenuItem;
            if (curMenuItem != null)
            {
                ContextMenu parent = curMenuItem.Parent as ContextMenu;
                SetValuesInDictionary(parent.Name.ToString(), curMenuItem.Header.ToString());
                if (parent != null)
                {
                    int index = parent.Items.IndexOf(curMenuItem);
                    m_IsCPUUseGreaterThanSymbol = false;
                    switch (index)
                    {
                        case 4:
                            m_cpuUsage = 10;
                            break;

                        case 5:
                            m_cpuUsage = 25;
                            break;

                        case 6:
                            m_cpuUsage = 50;
                            break;

                        case 7:
                            m_cpuUsage = 50;
                            m_IsCPUUseGreaterThanSymbol = true;
                            break;

                        case 8:
                            m_cpuUsage = 75;
                            m_IsCPUUseGreaterThanSymbol = true;
                            break;

                        case 9:
                            m_cpuUsage = 90;
                            m_IsCPUUseGreaterThanSymbol = true;
                            break;
                    }

                    m_srcViewStorageServers.Filter += FilterCpuUsage;
                    SetFilterButtonImage(true);
                }
            }
        }

        /// <summary>
        /// Filters CPU Usage Items in Storage Servers
        /// </summary>
        private void FilterCpuUsage(object sender, FilterEventArgs e)
        {
            // Reads the direct CPUUsage child and compares it with m_cpuUsage in the chosen
            // direction. Empty text rejects the row, and unparsable text counts as 0.
            try
            {
                if (e.Accepted)
                {
                    var curXmlElement = e.Item as XmlElement;

                    if (curXmlElement != null)
                    {
                        /** Gets the CPUUsage items from SS whose data need to be filtered **/
                        XmlNode itemNode = curXmlElement.SelectSingleNode("CPUUsage");
                        if (itemNode != null)
                        {
                            string strItemValue = itemNode.InnerText;
                            if (!string.IsNullOrEmpty(strItemValue))
                            {
                                double outValue = 0;
                                /** Converts the XML string number into double type. **/
                                double.TryParse(strItemValue, NumberStyles.Number, NumberFormatInfo.InvariantInfo, out outValue);
                                if (m_IsCPUUseGreaterThanSymbol == false)
                                {
                                    if (outValue < m_cpuUsage)
                                    {
                                        e.Accepted = true;
                                    }
                                    else
                                    {
                                        e.Accepted = false;
                                    }
                                }
                                else
                                {
                                    if (outValue > m_cpuUsage)
                                    {
                                        e.Accepted = true;
                                    }
                                    else
                                    {
                                        e.Accepted = false;
                                    }
                                }
                            }
                            else
                            {
                                e.Accepted = false;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes the CPU filter, resets the button image, applies the last sort again and records
        /// All for the menu.
        /// </summary>
        private void OnRemoveCPUUsageFilter(object sender, RoutedEventArgs e)
        {
            m_srcViewStorageServers.Filter -= FilterCpuUsage;
            SetFilterButtonImage(false);
            SortToLastDirection();
            MenuItem CurMenuItem = sender as MenuItem;
            if (CurMenuItem != null)
            {
                SetValuesInDictionary(((ContextMenu)CurMenuItem.Parent).Name.ToString(), CurMenuItem.Header.ToString());
            }
        }

        /// <summary>
        /// Builds a new keywords popup on every opening. It is stored in m_keywordsPopupMenu before
        /// SetBulletsInSortsAllItems runs, so the tags sort bullets can be set on it. Its sort and
        /// OK callbacks lead back into OnSortAscending, OnSortDescending and
        /// OnFilterKeywordsOkClick.
        /// </summary>
        private void CreatePopupMenu(List<string> strItemsList)
        {
            /** Declare and initialize keywords popup menu object here. **/
            m_keywordsPopupMenu = null;
            KeywordsFilterPopupMenu popupFilterMenu = new KeywordsFilterPopupMenu(false);
            popupFilterMenu.SetSortAscendingCallback(OnSortAscending);
            popupFilterMenu.SetSortDescendingCallback(OnSortDescending);
            popupFilterMenu.SetOkClickCallback(OnFilterKeywordsOkClick);
            m_keywordsPopupMenu = popupFilterMenu;
            SetBulletsInSortsAllItems();
            /*Tags case is pretty much different, since different Tags can be assigned to differnt cameras with a unique FilterBy: Keywords/Keyword */
            /*So FilterBy tag changed to "Keywords/Keyword" */
            m_strFilterBy = "Keywords/Keyword";
            GenerateFilterItems(m_strFilterBy, strItemsList);
            CreateFilterPopupMenuItems(popupFilterMenu, strItemsList);
            popupFilterMenu.PlacementTarget = m_btnCurrentFilterButton;
            popupFilterMenu.IsOpen = true;
            /** The minimum width follows the content so that the menu shrinks when its tags are removed. **/
            popupFilterMenu.HorizontalOffset = m_btnCurrentFilterButton.Width - popupFilterMenu.Child.DesiredSize.Width;
            popupFilterMenu.MinWidth = popupFilterMenu.Child.DesiredSize.Width;
        }

        /// <summary>
        /// Users columns sort by a SortDescription on the XPath of the bound value, replacing any
        /// earlier description. Indexes outside 0 to 6 return without a change.
        /// </summary>
        private void SortLoggedInUsers(int index, ListSortDirection listSortDirection)
        {
            string header = string.Empty;
            switch (index)
            {
                case 0:
                    header = "UserName";
                    break;

                case 1:
                    header = "GroupName";
                    break;

                case 2:
                    header = "Host";
                    break;

                case 3:
                    header = "ClientVersion";
                    break;

                case 4:
                    header = "SSName";
                    break;

                case 5:
                    header = "SSGName";
                    break;

                case 6:
                    header = "UserStatus";
                    break;

                default:
                    return;
            }

            if (m_srcViewLoggedInUsers != null && m_srcViewLoggedInUsers.SortDescriptions != null)
            {
                var sortDesc = new SortDescription(header, listSortDirection);
                m_srcViewLoggedInUsers.SortDescriptions.Clear();
                m_srcViewLoggedInUsers.SortDescriptions.Add(sortDesc);
            }
        }

        /// <summary>
        /// Activation marks the window as open again and moves focus to it.
        /// </summary>
        private void OnWindowActivated(object sender, EventArgs e)
        {
            m_isHealthCheckClosed = false;
            m_self.Focus();
        }

        /// <summary>
        /// Changes the native window style once the handle exists, writing GwlStyle with the fixed
        /// style value through SetWindowLong.
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            IntPtr hWnd = new WindowInteropHelper(m_self).Handle;
            NativeMethods.SetWindowLong(hWnd, GwlStyle, WindowStyleWithoutMinimizeBox);
        }

        /// <summary>
        /// Escape closes the shared filter popup when it is open.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Escape))
            {
                if (controlPopupFilter.IsOpen)
                {
                    controlPopupFilter.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Dispose pattern whose only released resource is the refresh timer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only once: m_isDisposed is set before the timer is stopped, closed and dropped, and
        /// the same flag makes any pending tick return early.
        /// </summary>
        void Dispose(bool isDisposing)
        {
            if (!this.m_isDisposed)
            {
                this.m_isDisposed = true;

                if (isDisposing)
                {
                    if (null != m_refreshTimer)
                    {
                        m_refreshTimer.Stop();
                        m_refreshTimer.Close();
                        m_refreshTimer.Dispose();
                        m_refreshTimer = null;
                    }
                }
            }
        }

        /// <summary>
        /// Delegate types for the Dispatcher.Invoke calls in RefreshTimerTicked.
        /// </summary>
        private delegate void RefreshViewDelegate(CollectionViewSource viewSource);

        private delegate void ShowHideUsersTabDelegate(bool show);
    }
}
