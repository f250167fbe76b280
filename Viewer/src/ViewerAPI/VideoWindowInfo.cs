/*
 * Serializable state of one video window. It holds the viewer and tab that own the window, its
 * numeric ID, and the camera and storage server group it shows. It also holds its position and
 * size as integer X, Y, Width and Height, and whether it is normal or minimized. Every property is
 * a DataMember, so the whole window state travels as one contract.
 */
using System.Runtime.Serialization;

namespace ViewerAPI
{
    [DataContract]
    public class VideoWindowInfo
    {
        #region Properties

        private string mainWindowId = string.Empty;
        /// <summary>
        /// -1 marks a window created by the main window rather than a preview tab;
        /// DataContractSerializer skips this initializer, so an omitted TabId deserializes as 0,
        /// not -1.
        /// </summary>
        private int tabId = -1;
        private int videoWindowId;
        private string cameraHost = string.Empty;
        private string cameraPort = string.Empty;
        private string cameraId = string.Empty;
        private string storageServerGroupName = string.Empty;

        #region IPC로 넘기는 정보
        // 부모 뷰어의 ID
        [DataMember]
        public string MainWindowId
        {
            get { return mainWindowId; }
            set { mainWindowId = value; }
        }

        // 프리뷰 윈도우의 경우 커맨드를 받는 뷰어(메인, 프리뷰)를 결정하기 위해 ID를 가진다.
        // 메인 윈도우에서 생성되는 비정상일 경우 ID는 -1이다.
        [DataMember]
        public int TabId
        {
            get { return tabId; }
            set { tabId = value; }
        }

        [DataMember]
        public int VideoWindowId
        {
            get { return videoWindowId; }
            set { videoWindowId = value; }
        }

        [DataMember]
        public string CameraHost
        {
            get { return cameraHost; }
            set { cameraHost = value; }
        }

        [DataMember]
        public string CameraPort
        {
            get { return cameraPort; }
            set { cameraPort = value; }
        }

        [DataMember]
        public string CameraId
        {
            get { return cameraId; }
            set { cameraId = value; }
        }

        [DataMember]
        public string StorageServerGroupName
        {
            get { return storageServerGroupName; }
            set { storageServerGroupName = value; }
        }

        /// <summary>
        /// Geometry fields default to 0, so an unset window has zero size at the origin.
        /// </summary>
        private int x;
        private int y;
        private int width;
        private int height;
        [DataMember]
        public int X
        {
            get { return x; }
            set { x = value; }
        }

        [DataMember]
        public int Y
        {
            get { return y; }
            set { y = value; }
        }

        [DataMember]
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        [DataMember]
        public int Height
        {
            get { return height; }
            set { height = value; }
        }
        #endregion

        #region VideoWindow Local Variable
        // 비디오 윈도우의 상태, Normal, Minimized
        private VideoWindowState videoWindowState;
        /// <summary>
        /// The backing field has no initializer, so the state starts at VideoWindowState's zero
        /// value until set.
        /// </summary>
        [DataMember]
        public VideoWindowState VideoWindowState
        {
            get { return videoWindowState; }
            set { videoWindowState = value; }
        }
        #endregion
        #endregion
    }
}
