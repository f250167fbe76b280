/*
 * Bundles what one playback request carries: the active layout, the kind of request, an optional
 * collection of video windows, a main-window reference and a playing flag. Layout, request type,
 * main window and flag can be changed through setters after construction. The window collection
 * has a getter only, so it is set solely by the three-argument constructor and stays null when the
 * two-argument constructor is used.
 */
using CMN = ViewerComm.CMN;
using System.Collections.ObjectModel;

namespace Viewer
{
    public class RequestKey
    {
        private CMN.ActiveLayout m_activeLayout;
        private MainWindow m_mainWindow;
        private RequestType m_requestType;
        /// <summary>
        /// Starts false; within this class only the IsPlaying setter changes it.
        /// </summary>
        private bool m_isPlaying = false;
        private Collection<VideoWindowFrameworkElement> m_vwsForPlayback;

        public Collection<VideoWindowFrameworkElement> VideoWindows
        {
            get
            {
                return this.m_vwsForPlayback;
            }
        }

        public CMN.ActiveLayout Layout
        {
            get
            {
                return this.m_activeLayout;
            }
            set
            {
                this.m_activeLayout = value;
            }
        }
        public MainWindow MW
        {
            get
            {
                return this.m_mainWindow;
            }
            set
            {
                this.m_mainWindow = value;
            }
        }
        public RequestType Request
        {
            get
            {
                return this.m_requestType;
            }
            set
            {
                this.m_requestType = value;
            }
        }
        public bool IsPlaying
        {
            get
            {
                return this.m_isPlaying;
            }
            set
            {
                this.m_isPlaying = value;
            }
        }

        public RequestKey(CMN.ActiveLayout layout, RequestType requestType)
        {
            m_activeLayout = layout;
            m_requestType = requestType;
        }

        /// <summary>
        /// Chains to the two-argument constructor first, so layout and request type are stored
        /// before the window collection.
        /// </summary>
        public RequestKey(CMN.ActiveLayout layout, RequestType requestType, Collection<VideoWindowFrameworkElement> vwsForPlayback):this(layout, requestType)
        {    
            m_vwsForPlayback = vwsForPlayback;
        }

        public enum RequestType
        {
            StartPlaybackVideo = 0,
            GetNextFrame = 1,
            GetPreviousFrame = 2,
            PausePlaybackVideo = 3,  
            /// <summary>
            /// Has no explicit value, so it takes 4, one more than PausePlaybackVideo.
            /// </summary>
            PausePlaybackAudio         
        }

    }
}
