/*
 * A single shared WPF window hosts the one EventsGrid instance and keeps static flags that record
 * whether the window counts as closed or hidden. Closing the window is cancelled, and a 100 ms
 * DispatcherTimer then collapses it. SetVisibility is the usual way to show or hide it: it resets
 * the grid's sort and filter, attaches or detaches an owner through an outside delegate, and, if a
 * modal window is open, keeps that modal window on top and turns off hit testing here until every
 * modal window has closed. ReleaseInstance tears the window down so that a later GetInstance
 * builds a fresh one.
 */
namespace Viewer
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using System.Xml;

    public sealed partial class LiveEventsList : Window, IDisposable
    {
        private const string __MODULE_NAME__ = "VR Main";

        /// <summary>
        /// Set to true by the hide paths only while at most one main window exists, and to false
        /// whenever the window is shown.
        /// </summary>
        private static bool m_isLiveEventsListClosed;
        /// <summary>
        /// True after init and after every close or hide path, and false only while the window is
        /// shown.
        /// </summary>
        private static bool m_isLiveEventsListHidden;
        /// <summary>
        /// Created lazily by GetInstance and cleared by ReleaseInstance, so at most one window is
        /// live through these accessors.
        /// </summary>
        private static LiveEventsList m_liveEventsList;

        /// <summary>
        /// Holds the object returned by EventsGrid.GetInstance, placed inside this window by
        /// InitializeFunctionalComponents and dropped in ReleaseInstance.
        /// </summary>
        private static EventsGrid m_eventsGrid;

        //timer is used for hide the window
        private DispatcherTimer m_timer;
        /// <summary>
        /// The handlers are cached in fields so that the same delegate instance is later passed to
        /// -=, which only removes a matching delegate.
        /// </summary>
        private EventHandler m_onModalWindowActivatedHandler;
        private EventHandler m_onModalWindowClosedHandler;
        /// <summary>
        /// Called with true when the window is shown and has no Owner, and with false when it is
        /// hidden and has one.
        /// </summary>
        private static SetWindowOwnerDelegate m_setWindowOwnerDelegate = null;

        public delegate void SetWindowOwnerDelegate(Window window, bool isOwnedByMainWindow);

        public static bool IsLiveEventsListClosed
        {
            get
            {
                return m_isLiveEventsListClosed;
            }
        }

        public static bool IsLiveEventsListHidden
        {
            get
            {
                return m_isLiveEventsListHidden;
            }
        }

        public EventsGrid EventsGridInstance
        {
            get
            {
                return m_eventsGrid;
            }
        }

        #region PublicMethods
        //this is the implementation for the singleton pattern

        public static LiveEventsList GetInstance()
        {
            if (null == m_liveEventsList)
            {
                m_liveEventsList = new LiveEventsList();
            }

            return m_liveEventsList;
        }

        /// <summary>
        /// The size, position and state are used only when no instance exists yet; an existing
        /// window is returned with its current bounds unchanged.
        /// </summary>
        public static LiveEventsList GetInstance(Size winSize, double iTop, double iLeft, WindowState winState)
        {
            if (null == m_liveEventsList)
            {
                m_liveEventsList = new LiveEventsList(winSize, iTop, iLeft, winState);
            }

            return m_liveEventsList;
        }

        public static void AddSetWindowOwnerDelegate(SetWindowOwnerDelegate setWindowOwnerDelegate)
        {
            m_setWindowOwnerDelegate = setWindowOwnerDelegate;
        }

        public static void RemoveSetWindowOwnerDelegate()
        {
            m_setWindowOwnerDelegate = null;
        }

        //check whether the Live Events List dialog is visible
        public static bool IsDialogVisible()
        {
            if (m_liveEventsList != null && Visibility.Visible == m_liveEventsList.Visibility)
            {
                return true;
            }

            return false;
        }

        //release the liveEventsList before it's relaunched
        public static void ReleaseInstance()
        {
            if (m_liveEventsList != null)
            {
                // The grid is flagged before teardown; InitializeFunctionalComponents sets the
                // flag back to false for the next instance.
                m_eventsGrid.IsShuttingDown = true;

                //If window is in minimized state, first set its state to normal, else RestoreBounds will have a default bound value i.e. Height=100px, Width=100px, Left=Top=0.
                if (WindowState.Minimized == m_liveEventsList.WindowState)
                {
                    m_liveEventsList.WindowState = WindowState.Normal;
                }

                // The last argument records whether the window was showing (not hidden) at release
                // time.
                if (!m_isLiveEventsListHidden)
                {
                    ViewerUIUtilities.UpdateSharedDialogInfo(m_liveEventsList.windowTitleLiveEventsLog,
                        ViewerWindows.LiveEventsLog, true);
                }
                else
                {
                    ViewerUIUtilities.UpdateSharedDialogInfo(m_liveEventsList.windowTitleLiveEventsLog,
                        ViewerWindows.LiveEventsLog, false);
                }

                m_liveEventsList.Visibility = Visibility.Hidden;

                //this needs to be done if the Window.Close() method post a message and is called asynchronously
                //this needs to be done before set the m_liveEventsList = null
                m_liveEventsList.CleanUp();
                // The shared grid reference is cleared, so the next window takes it again from
                // EventsGrid.GetInstance.
                m_eventsGrid.CleanUp();
                m_eventsGrid = null;

                // CleanUp has already removed OnLiveEventsListClosing, so this Close is not
                // cancelled, while MainWindowUtilities.OnChildWindowClosing is still subscribed.
                m_liveEventsList.Close();
                m_liveEventsList = null;
            }
        }
        #endregion

        #region CustomConstructors
        /// <summary>
        /// Unlike the sized constructor, this one registers shared dialog info and leaves the XAML
        /// bounds and column widths as they are.
        /// </summary>
        private LiveEventsList()
        {
            InitializeComponent();

            ViewerUIUtilities.InitializeSharedDialogInfo(this, ViewerWindows.LiveEventsLog);

            InitializeFunctionalComponents();
        }

        private LiveEventsList(Size winSize, double iTop, double iLeft, WindowState winState)
        {
            InitializeComponent();

            // The saved state is applied first, then size and position.
            WindowState = winState;
            // A saved size smaller than the minimum is ignored and the XAML default is kept; for
            // example, with MinWidth 300 a saved width of 250 leaves Width unchanged.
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
        #endregion

        #region InitializeComponents
        //init the column width
        private void InitializeColumnWidths()
        {
            // Each column width is looked up by its key among the settings nodes stored for this
            // window.
            XmlNodeList columnNodeList = InitSettingsDataProvider.GetInstance().
                GetAllWindowNodes(ViewerWindows.LiveEventsLog);
            ViewerUIUtilities.SetColumnWidth(EventsGridInstance.controlGridViewColumn001,
                columnNodeList, "IconWidth");
            ViewerUIUtilities.SetColumnWidth(EventsGridInstance.controlGridViewColumn002,
                columnNodeList, "EventWidth");
            ViewerUIUtilities.SetColumnWidth(EventsGridInstance.controlGridViewColumn003,
                columnNodeList, "CameraWidth");
            ViewerUIUtilities.SetColumnWidth(EventsGridInstance.controlGridViewColumn004,
                columnNodeList, "PriorityWidth");
            ViewerUIUtilities.SetColumnWidth(EventsGridInstance.controlGridViewColumn005,
                columnNodeList, "DateAndTimeWidth");
            ViewerUIUtilities.SetColumnWidth(EventsGridInstance.controlGridViewColumn006,
                columnNodeList, "TagsWidth");
        }

        //"this" should be initialized before calling this method
        //simulate Dialog functionality such as Activate, Close, ShowDialog through Visibility
        private void InitializeFunctionalComponents()
        {
            // OnLiveEventsListClosing cancels the close; the second handler runs as well.
            Closing += OnLiveEventsListClosing;
            Closing += MainWindowUtilities.OnChildWindowClosing;

            //init the timer
            m_timer = new DispatcherTimer();
            // 100 ms is the delay between a cancelled close and the actual collapse in
            // OnTimerTick.
            m_timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            m_timer.Tick += OnTimerTick;

            // The grid is shared across window instances, so the shutdown flag set by
            // ReleaseInstance has to be reset here.
            m_eventsGrid = EventsGrid.GetInstance();
            m_eventsGrid.IsShuttingDown = false;

            // Set the global window state variables as hidden.
            m_isLiveEventsListClosed = true;
            // A new window counts as closed and hidden until SetVisibility or OnChangeVisibility
            // shows it.
            m_isLiveEventsListHidden = true;

            // Clear any children from this Grid.
            if (controlGridEventsGridInLiveEventsListWindow.Children.Count > 0)
            {
                // The container is emptied so that the EventsGrid is its only child.
                controlGridEventsGridInLiveEventsListWindow.Children.Clear();
            }

            // Add the EventsGrid element to this.
            controlGridEventsGridInLiveEventsListWindow.Children.Add(m_eventsGrid);

            controlGridEventsGridInLiveEventsListWindow.Visibility = Visibility.Visible;
        }

        //cancel the closing and hide the window instead
        private void OnLiveEventsListClosing(object sender, CancelEventArgs e)
        {
            // With several main windows open, the closed flag keeps its current value; only the
            // hidden flag is forced.
            if (ViewerUIUtilities.GetAllMainWindows.Invoke().Count <= 1)
            {
                m_isLiveEventsListClosed = true;
            }

            if (m_setWindowOwnerDelegate != null && Owner != null)
            {
                m_setWindowOwnerDelegate(this, false);
            }

            // Cancelling keeps the window object alive. The actual hiding is left to the timer
            // tick, so it happens after the Closing event has returned.
            e.Cancel = true;
            m_isLiveEventsListHidden = true;

            m_timer.Start();
        }

        //"this" window will be hidden in this method, if the Topevents_EventSearch window is visible, make some change
        //to Topevents_EventSearch window
        private void OnTimerTick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped first, so each close produces a single tick.
                m_timer.Stop();

                m_liveEventsList.Visibility = Visibility.Collapsed;

                if (ViewerUIUtilities.GetAllMainWindows.Invoke().Count <= 1)
                {
                    m_isLiveEventsListClosed = true;
                }

                // If EventSearch is visible, its item-click handler is rerun with null arguments;
                // otherwise the grid resets the main window's acknowledge state.
                EventSearch eventSearch = EventSearch.GetInstance();
                if (eventSearch != null)
                {
                    if (Visibility.Visible == eventSearch.Visibility)
                    {
                        // Make the Topevents_EventSearch window to navigate to Current state.
                        eventSearch.OnItemMouseClick(null, null);
                    }
                    else
                    {
                        m_eventsGrid.SetMainWindowAcknowledgeEventState(null);
                    }
                }
            }
            catch
            {
            }
        }

        public void OnWindowActivated(object sender, EventArgs e)
        {
            // Set the focus to this LiveEventsList window,
            // because it doesn't automatically get keyboard input.
            if (m_liveEventsList != null)
            {
                // The singleton is focused so that it receives keyboard input.
                m_liveEventsList.Focus();
            }

            // Call OnLiveEventsListWindowActivated so that the TopEvents grid can
            // Get and Save focus states.
            // It needs two states, one for this LiveEventsList window, the other for MainWindow.
            m_eventsGrid.OnLiveEventsListWindowActivated();
        }

        // clear the focus flag and cancel PTZ control when window deactivated
        private void OnWindowDeactivated(object sender, EventArgs e)
        {
            m_eventsGrid.FocusFlag = false;
            // Deactivation also cancels PTZ control of the selected view on the current main
            // window.
            ViewerUIUtilities.CancelPTZControlOfSelectedVW(ViewerUIUtilities.GetCurMainWindow());
        }

        //method for set the visibility of this window
        public void SetVisibility(Visibility visibility)
        {
            if (m_liveEventsList != null)
            {
                // Both values are read before the window is shown, because showing it changes
                // which window is active.
                bool bIsEnabled = ComponentDispatcher.IsThreadModal;
                Window window = GetActiveModalWindow();

                // Sort and filter are reset on both show and hide.
                m_eventsGrid.ResetSortAndFilter();

                if (Visibility.Visible != visibility)
                {
                    if (ViewerUIUtilities.GetAllMainWindows.Invoke().Count <= 1)
                    {
                        m_isLiveEventsListClosed = true;
                    }

                    if (m_setWindowOwnerDelegate != null && Owner != null)
                    {
                        m_setWindowOwnerDelegate(this, false);
                    }

                    m_isLiveEventsListHidden = true;
                    m_liveEventsList.Visibility = visibility;
                }
                else
                {
                    // When the window is already open and there is only one main window, nothing
                    // beyond the sort and filter reset happens.
                    if (m_isLiveEventsListClosed || m_isLiveEventsListHidden || ViewerUIUtilities.GetAllMainWindows.Invoke().Count > 1)
                    {
                        if (m_setWindowOwnerDelegate != null && Owner == null)
                        {
                            m_setWindowOwnerDelegate(this, true);
                        }

                        m_isLiveEventsListClosed = false;
                        m_isLiveEventsListHidden = false;

                        MainWindow curMainWindow = ViewerUIUtilities.GetCurMainWindow();

                        // A minimized main window is restored and activated before the dialog is
                        // launched.
                        if (WindowState.Minimized == curMainWindow.WindowState)
                        {
                            curMainWindow.WindowState = System.Windows.WindowState.Normal;
                            curMainWindow.Activate();
                        }

                        MainWindowUtilities.LaunchDialog(this, MainWindowUtilities.ShowDialogType.ShowActivate);

                        // If window is in minimized state, first set its state to normal, else RestoreBounds will have a default bound value i.e. Height=100px, Width=100px, Left=Top=0.
                        if (WindowState.Minimized == WindowState)
                        {
                            WindowState = System.Windows.WindowState.Normal;
                        }

                        // If there is active model window, bring
                        // LiveEventsList window on the top and activate the modal window
                        if (bIsEnabled)
                        {
                            if (window == null)
                            {
                                window = GetModalWindow();

                                if (window != null)
                                {
                                    // Removing before adding keeps repeated SetVisibility calls
                                    // from stacking the same handler on one window.
                                    window.Activated -= m_onModalWindowActivatedHandler;
                                    window.Activate();
                                    if (m_onModalWindowActivatedHandler == null)
                                    {
                                        m_onModalWindowActivatedHandler = new EventHandler(OnModalWindowActivated);
                                    }
                                    window.Activated += m_onModalWindowActivatedHandler;
                                }
                            }
                            else
                            {
                                window.Activate();
                            }

                            if (window != null)
                            {
                                // Hit testing stays off while any modal window is open;
                                // OnModalWindowClosed turns it back on.
                                IsHitTestVisible = false;
                                if (m_onModalWindowClosedHandler == null)
                                {
                                    m_onModalWindowClosedHandler = new EventHandler(OnModalWindowClosed);
                                }
                                window.Closed += m_onModalWindowClosedHandler;
                            }
                        }
                    }
                }
            }
        }

        private void OnModalWindowClosed(object sender, EventArgs e)
        {
            Window window = sender as Window;

            if (window != null)
            {
                // The handler moves to any other open window that is not one of the listed viewer
                // window types and returns, so hit testing stays off. Only when no such window
                // remains is it turned back on.
                window.Closed -= m_onModalWindowClosedHandler;

                foreach (Window window2 in Application.Current.Windows)
                {
                    if (!(window2 is MainWindow) && !(window2 is CameraControl) && !(window2 is CameraSelector) &&
                        !(window2 is LiveEventsList) && !(window2 is EventSearch) && !(window2 is Panorama) &&
                        !(window2 is Audio) && !(window2 is ViewerPTZ) && !(window2 is AdvancedCameraControl))
                    {
                        if (sender != window2)
                        {
                            window2.Closed += m_onModalWindowClosedHandler;
                            return;
                        }
                    }
                }
                IsHitTestVisible = true;
            }
        }

        private void OnModalWindowActivated(object sender, EventArgs e)
        {
            Window window = sender as Window;

            if (window != null)
            {
                // One-shot handler: it unsubscribes itself on its first call.
                window.Activated -= OnModalWindowActivated;
            }

            // While the list is not closed and a modal window is still running, this window is
            // shown and activated, then the modal window is reactivated so it stays above it.
            if (!m_isLiveEventsListClosed)
            {
                bool bIsEnabled = ComponentDispatcher.IsThreadModal;
                if (bIsEnabled)
                {
                    Show();
                    Activate();

                    Window modalWindow = GetModalWindow();

                    if (modalWindow != null)
                    {
                        modalWindow.Activate();
                    }
                }
            }
        }

        private static Window GetModalWindow()
        {
            Window modalWindow = null;
            foreach (Window window in Application.Current.Windows)
            {
                if (window != null)
                {
                    // The first modal window in Application.Current.Windows order wins; null means
                    // there is none.
                    if (ViewerUIUtilities.IsModal(window))
                    {
                        modalWindow = window;
                        break;
                    }
                }
            }

            return modalWindow;
        }

        private static Window GetActiveModalWindow()
        {
            Window activeModalWindow = GetModalWindow();

            if (activeModalWindow != null)
            {
                // If a modal window exists but is not active, null is returned.
                if (!activeModalWindow.IsActive)
                {
                    activeModalWindow = null;
                }
            }

            return activeModalWindow;
        }

        private void OnChangeVisibility(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any visibility change, in either direction, refreshes the last hour of events and
            // the camera filter button image.
            m_eventsGrid.GetLastHourEvents();
            m_eventsGrid.SetCameraButtonFilterImage();

            // Only a visible window whose grid has an AckTimer is marked open and starts
            // acknowledgement timing.
            if (m_eventsGrid.AckTimer != null && m_liveEventsList != null && Visibility.Visible == m_liveEventsList.Visibility)
            {
                if (m_setWindowOwnerDelegate != null && Owner == null)
                {
                    m_setWindowOwnerDelegate(this, true);
                }

                //the dialog is not closed
                m_isLiveEventsListClosed = false;
                m_isLiveEventsListHidden = false;

                m_eventsGrid.AckTimer.Start();
            }
        }
        #endregion

        #region Dispose
        //release resources
        private void CleanUp()
        {
            // Stopping the timer keeps a pending tick from touching a released window. Removing
            // the cancel handler lets the next Close really close the window.
            m_timer.Stop();
            Closing -= OnLiveEventsListClosing;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Events
        void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Key repeats are ignored; other key presses go to the current main window's handler,
            // if there is one.
            if (!e.IsRepeat)
            {
                MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();
                if (mainWindow != null)
                {
                    mainWindow.KeyDownHandler(sender, e);
                }
            }
        }

        void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (!e.IsRepeat)
            {
                MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();
                if (mainWindow != null)
                {
                    mainWindow.KeyUpHandler(sender, e);
                }
            }
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded, once the native handle exists, and overwrites the window's GWL_STYLE
            // bits with a fixed value.
            IntPtr hWnd = new WindowInteropHelper(m_liveEventsList).Handle;
            NativeMethods.SetWindowLong(hWnd, UIConstants.GWL_STYLE, 382533632L);
        }
        #endregion
    }
}
