using System.Windows;


namespace Viewer
{
    /// <summary>
    /// Contains the properties of the viewer window being persisted across sessions
    /// </summary>
    public class WindowProperties
    {
        /// <summary>
        /// Plain holder with no validation; any size, position or state is stored as given.
        /// </summary>
        private Size m_WinSize;
        private double m_dTop;
        /// <summary>
        /// Top and left are kept in device-independent units as WPF reports them.
        /// </summary>
        private double m_dLeft;
        /// <summary>
        /// State is stored apart from size and position, so a maximised window can restore to its
        /// saved normal bounds.
        /// </summary>
        private WindowState m_WinState;
        /// <summary>
        /// Visibility and title bar are plain flags; false is the default for a new instance.
        /// </summary>
        private bool m_WinVisibility;
        private bool m_titleBar;

        /// <summary>
        /// Window Size
        /// </summary>
        public Size WindSize
        {
            get { return this.m_WinSize; }
            set { this.m_WinSize = value; }
        }

        /// <summary>
        /// Window Top 
        /// </summary>
        public double WindTopPos
        {
            get { return this.m_dTop; }
            set { this.m_dTop = value; }
        }

        /// <summary>
        /// Window Left
        /// </summary>
        public double WindLeftPos
        {
            get { return this.m_dLeft; }
            set { this.m_dLeft = value; }
        }

        /// <summary>
        /// Window State
        /// </summary>
        public WindowState WindState
        {
            get { return this.m_WinState; }
            set { this.m_WinState = value; }
        }

        /// <summary>
        /// Window Visibility
        /// </summary>
        public bool WindVisibility
        {
            get { return this.m_WinVisibility; }
            set { this.m_WinVisibility = value; }
        }

        /// <summary>
        /// Window titlebar visibility
        /// </summary>
        public bool TitleBar
        {
            get { return m_titleBar; }
            set { m_titleBar = value; }
        }
    }

    /// <summary>
    /// Contains the properties of the viewer window being persisted across sessions
    /// </summary>
    public class ViewerWindowProperties : WindowProperties
    {
        /// <summary>
        /// Adds viewer-only layout flags; all default to false and 0 until set.
        /// </summary>
        private bool m_timeline;
        /// <summary>
        /// Height is stored separately from the timeline flag, so it stays set while the timeline
        /// is hidden.
        /// </summary>
        private double m_timelineHeight;
        private bool m_toolBar;
        private bool m_statusBar;

        /// <summary>
        /// Enable/Disable Timeline
        /// </summary>
        public bool Timeline
        {
            get { return m_timeline; }
            set { m_timeline = value; }
        }

        /// <summary>
        /// Timeline Height
        /// </summary>
        public double TimelineHeight
        {
            get { return this.m_timelineHeight; }
            set { this.m_timelineHeight = value; }
        }

        /// <summary>
        /// Enable/Disable Toollbar
        /// </summary>
        public bool ToolBar
        {
            get { return m_toolBar; }
            set { m_toolBar = value; }
        }

        /// <summary>
        /// Enable/Disable Statusbar
        /// </summary>
        public bool StatusBar
        {
            get { return m_statusBar; }
            set { m_statusBar = value; }
        }
    }
}
