/*
 * Serializable data holder describing one camera by ID, host, port and name, all kept as strings;
 * every property is a DataMember, so all four travel when the object is serialized.
 */
using System.Runtime.Serialization;

namespace ViewerAPI
{
    [DataContract]
    public class CameraInfo
    {
        /// <summary>
        /// Initializers give empty strings on construction, but DataContractSerializer skips them,
        /// so absent members deserialize as null.
        /// </summary>
        private string cameraId = string.Empty;
        private string cameraHost = string.Empty;
        private string cameraPort = string.Empty;
        private string cameraName = string.Empty;

        [DataMember]
        public string CameraId
        {
            get { return cameraId; }
            set { cameraId = value; }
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
        public string CameraName
        {
            get { return cameraName; }
            set { cameraName = value; }
        }
    }
}
