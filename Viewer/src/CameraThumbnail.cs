using System; 
using System.Windows;

namespace Viewer
{
    /// <summary>
    /// One cached thumbnail, tied to its camera, server, opaque record id and record version.
    /// </summary>
    class CameraThumbnail
    {
        //camera id of the camera
        private string m_cameraId;

        //server id of the camera
        private string m_serverId;

        //id of the thumbnail opaque data
        private int m_opaqueId;

        //version of the thumbnail
        private int m_version;

        //the thumbnail image
        private System.Windows.Media.ImageSource m_thumbnailImage;

        /// <summary>
        /// Version is copied from the server record and sent back on modify, so it should track the
        /// latest server version.
        /// </summary>
        public CameraThumbnail(string cameraId, string serverId, int opaqueId, int version, System.Windows.Media.ImageSource thumbnailImage)
        {
            m_cameraId = cameraId;
            m_serverId = serverId;
            m_opaqueId = opaqueId;
            m_version = version;
            m_thumbnailImage = thumbnailImage;
        }

        #region Public Properties
        public string CameraId
        {
            get { return m_cameraId; }
            set { m_cameraId = value; }
        }

        public string ServerId
        {
            get { return m_serverId; }
            set { m_serverId = value; }
        }

        public int OpaqueId
        {
            get { return m_opaqueId; }
            set { m_opaqueId = value; }
        }

        public int Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        /// <summary>
        /// Bitmap Image of the thumbnail.
        /// </summary>
        public System.Windows.Media.ImageSource ThumbnailImage
        {
            get { return m_thumbnailImage; }
            set { m_thumbnailImage = value; }
        }
        #endregion
    }
}
