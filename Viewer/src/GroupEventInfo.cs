using System.Collections.Generic;

namespace Viewer
{
    /// <summary>
    /// Holds the events of a group, listed per camera.
    /// </summary>
    public struct GroupEventInfo
    {
        /// <summary>
        /// This is a struct, so a copy taken before first access gets its own dictionary, and a
        /// list added through that copy does not show in the original.
        /// </summary>
        private Dictionary<string, List<EventItem>> m_cameraList;

        /// <summary>
        /// Accessor for the events per camera. The dictionary is created on first access.
        /// </summary>
        public Dictionary<string, List<EventItem>> CameraList
        {
            get
            {
                if (m_cameraList == null)
                {
                    m_cameraList = new Dictionary<string, List<EventItem>>();
                }
                return m_cameraList;
            }
        }
    }
}
