// Stand-in for the missing video manager library (VVM): CMR_CLI.Camera, the video manager's object for a connected
// camera, as VVM_VideoMngr.GetCameraObject returns it.
namespace CMR_CLI
{
    /// <summary>The video manager's object for a connected camera (what it knows the camera supports).</summary>
    public class Camera
    {
        private readonly StandIn.StandInCamera m_camera;

        internal Camera(StandIn.StandInCamera camera) { m_camera = camera; }

        /// <summary>True when the camera lists its exposure modes (an ExposureModeList among its capabilities).</summary>
        public bool isGetExposureModeListSupported()
        {
            lock (m_camera) return m_camera.Capabilities.DocumentElement?.SelectSingleNode("ExposureModeList") != null;
        }
    }
}
