// Stand-in for the missing video manager library (VVM): VVM_VideoMngr, the client side of the cameras of the stand-in
// storage server groups (StandIn/). This part: the instance, the limits the application sets, the camera objects
// (connection state, status callbacks) and what the cameras report about themselves. Live streams, playback, PTZ and
// audio are in the other VVM_VideoMngr.*.cs parts.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Xml;
using StandIn;

namespace VVM
{
    public partial class VVM_VideoMngr
    {
        private static readonly object s_lock = new object();
        private static VVM_VideoMngr s_instance;

        /// <summary>A camera of a group as this client holds it.</summary>
        private sealed class CamObj
        {
            public string SsgId, CamId;
            public StandInGroup Group;
            public StandInCamera Camera;
            public State State = State.Disconnected;
            public ErrorType Error = ErrorType.NONE;
            public readonly List<VVM_CameraCallback> Callbacks = new List<VVM_CameraCallback>();
            public readonly List<OnStatusCallback> Listeners = new List<OnStatusCallback>();
            public bool HasControl, Ssl, ZoomUpdate;
            public DateTime ControlActivityUtc;
        }

        private readonly Dictionary<string, CamObj> m_cams = new Dictionary<string, CamObj>();
        private double m_liveFrameRateLimit = 30;
        private bool m_autoAdjust;
        private const int FrameBufferSize = 10;
        private int m_memoryPercentThreshold = 95, m_bufferThreshold = 8, m_requiredMemH264Mb, m_requiredMemMpeg4Mb, m_logIntervalSec;
        private bool m_decoderMemoryLimit;
        private DispatcherTimer m_logTimer;

        private VVM_VideoMngr()
        {
            StandInServer.GroupDisconnected += OnGroupDisconnected;
            StandInServer.GroupConnected += OnGroupConnected;
            VCM.VCM_ConfigMngr.GetInstance().RegisterForCamStatus(OnCameraStatus);
        }

        public static VVM_VideoMngr GetInstance()
        {
            lock (s_lock) return s_instance ?? (s_instance = new VVM_VideoMngr());
        }

        public static bool HasInstance() { lock (s_lock) return s_instance != null; }

        /// <summary>Stops every stream and drops the instance (application exit).</summary>
        public static void ReleaseInstance()
        {
            VVM_VideoMngr m;
            lock (s_lock) { m = s_instance; s_instance = null; }
            if (m == null) return;
            m.DisconnectFromAllCameras();
            m.AbortOngoingExtractOperation();
            StandInServer.GroupDisconnected -= m.OnGroupDisconnected;
            StandInServer.GroupConnected -= m.OnGroupConnected;
            VCM.VCM_ConfigMngr.GetInstance().UnregisterForCamStatus(m.OnCameraStatus);
            m.m_logTimer?.Stop();
            m.m_controlTimer?.Dispose();
            m.m_audioTimer?.Dispose();
        }

        /// <summary>The application's dispatcher; callbacks that carry no dispatcher of their own run on it.</summary>
        public Dispatcher Dispatcher { get; set; }

        /// <summary>Milliseconds a window waits for camera control held by another client (0: give up at once).</summary>
        public int CameraControlWaitTime { get; set; }

        public bool IsRegisterOnCameraConnectionStatus { get; set; }

        #region Limits set by the application (values as the viewer settings hold them)

        /// <summary>Frames per second a live stream may have at most (0 or unreadable: no limit below 30).</summary>
        public void SetLiveFrameRate(string fps)
        {
            double v;
            m_liveFrameRateLimit = double.TryParse(fps, NumberStyles.Float, CultureInfo.InvariantCulture, out v) && v > 0 ? Math.Min(v, 30) : 30;
            ApplyLimitsToStreams();
        }

        /// <summary>With auto adjust on, a stream whose frames the window has not taken yet skips frames instead of queueing them.</summary>
        public void AutoAdjustEnabled(string enabled) { bool v; m_autoAdjust = bool.TryParse(enabled, out v) && v; }

        /// <summary>Physical memory load (percent) above which no more video is decoded.</summary>
        public void SetMemoryPercentThreshold(string percent) { int v; m_memoryPercentThreshold = int.TryParse(percent, out v) && v > 0 && v <= 100 ? v : 95; }

        /// <summary>Whether a decoder is started only when the memory it needs (SetRequiredMemory*) is free.</summary>
        public void SetDecoderWithMemoryLimit(string enabled) { bool v; m_decoderMemoryLimit = bool.TryParse(enabled, out v) && v; }

        /// <summary>How full (percent) a window's frame buffer (FrameBufferSize frames) may get before frames are dropped.</summary>
        public void SetVideoBufferUseThreshold(string percent)
        {
            int v;
            m_bufferThreshold = Math.Max(1, FrameBufferSize * (int.TryParse(percent, out v) && v > 0 && v <= 100 ? v : 80) / 100);
        }

        public void SetRequiredMemoryH264(string megabytes) { int v; m_requiredMemH264Mb = int.TryParse(megabytes, out v) && v > 0 ? v : 0; }

        public void SetRequiredMemoryMPEG4(string megabytes) { int v; m_requiredMemMpeg4Mb = int.TryParse(megabytes, out v) && v > 0 ? v : 0; }

        /// <summary>Seconds between the frame rate reports written to the log (0: none).</summary>
        public void SetLogTimeInterval(string seconds)
        {
            int v;
            m_logIntervalSec = int.TryParse(seconds, out v) && v > 0 ? v : 0;
            Dispatcher d = Dispatcher ?? Dispatcher.CurrentDispatcher;
            d.BeginInvoke(new Action(() =>
            {
                m_logTimer?.Stop();
                m_logTimer = null;
                if (m_logIntervalSec <= 0) return;
                m_logTimer = new DispatcherTimer(TimeSpan.FromSeconds(m_logIntervalSec), DispatcherPriority.Background, (s, e) => LogFrameRates(), d);
                m_logTimer.Start();
            }));
        }

        [StructLayout(LayoutKind.Sequential)]
        private class MEMORYSTATUSEX
        {
            public uint dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
            public uint dwMemoryLoad;
            public ulong ullTotalPhys, ullAvailPhys, ullTotalPageFile, ullAvailPageFile, ullTotalVirtual, ullAvailVirtual, ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX buffer);

        /// <summary>Whether a decoder for the format may run now: the memory load is below the threshold and, with the
        /// decoder memory limit on, the memory the format needs is free.</summary>
        private bool HasMemoryFor(VideoFormatType format)
        {
            MEMORYSTATUSEX m = new MEMORYSTATUSEX();
            try { if (!GlobalMemoryStatusEx(m)) return true; }
            catch (Exception) { return true; }
            if (m.dwMemoryLoad >= m_memoryPercentThreshold) return false;
            int needMb = format == VideoFormatType.MPEG4 ? m_requiredMemMpeg4Mb : format == VideoFormatType.H264 || format == VideoFormatType.VF_H264_2 ? m_requiredMemH264Mb : 0;
            return !m_decoderMemoryLimit || m.ullAvailPhys / (1024 * 1024) >= (ulong)needMb;
        }

        #endregion

        #region Camera objects

        private static string Key(string ssgId, string camId) { return ssgId + "\n" + camId; }

        private CamObj Obj(string ssgId, string camId, bool create)
        {
            lock (m_cams)
            {
                CamObj o;
                if (!m_cams.TryGetValue(Key(ssgId, camId), out o) && create)
                    m_cams[Key(ssgId, camId)] = o = new CamObj { SsgId = ssgId, CamId = camId };
                return o;
            }
        }

        private CamObj[] AllObjs() { lock (m_cams) return m_cams.Values.ToArray(); }

        /// <summary>The stand-in camera, or null when the group or camera is unknown.</summary>
        private static StandInCamera Cam(string ssgId, string camId)
        {
            return StandInServer.FindById(ssgId)?.GetCamera(camId);
        }

        private static bool Connected(CamObj o) { return o != null && (o.State == State.CONNECTED || o.State == State.Live); }

        /// <summary>What connecting to the camera gives now.</summary>
        private static State Probe(CamObj o)
        {
            StandInGroup g = o.Group = StandInServer.FindById(o.SsgId);
            if (g == null || !g.IsOnline) return State.FAILED_TO_CONNECT_TO_CAMERA;
            if (!g.IsConnected) return State.DataConnectionError;
            XmlElement conf = g.CameraConfig(o.CamId);
            o.Camera = g.GetCamera(o.CamId);
            if (o.Camera == null || conf == null) return State.FAILED_TO_CONNECT_TO_CAMERA;
            if (string.Equals(conf.ParentNode?.ParentNode?.SelectSingleNode("Enabled")?.InnerText, "false", StringComparison.OrdinalIgnoreCase))
                return State.CAMERA_SERVER_DISABLED;
            return StateOf(conf.SelectSingleNode("CameraStatusObject/CameraStatus")?.InnerText);
        }

        /// <summary>The state a camera with a status (a VCM_CameraStatusType name) can be connected in.</summary>
        private static State StateOf(string status)
        {
            if (status == "Disabled") return State.Disabled;
            if (status == "ERR_UNLICENSED") return State.UNLICENSED;
            if (status == "ERR_CAMERA_STATUS" || status == "ErrorUnauthorized" || status == "VCM_CAM_DISCONNECTED") return State.FAILED_TO_CONNECT_TO_CAMERA;
            return State.CONNECTED;
        }

        /// <summary>Reports a status to every client of the camera and to the registered listeners.</summary>
        private void Notify(CamObj o, StatusData data)
        {
            VVM_CameraCallback[] cbs;
            OnStatusCallback[] ls;
            lock (o) { cbs = o.Callbacks.ToArray(); ls = o.Listeners.ToArray(); }
            foreach (VVM_CameraCallback cb in cbs) cb.PostStatus(data);
            foreach (OnStatusCallback l in ls) RunOnDispatcher(() => l(data));
        }

        private void RunOnDispatcher(Action a)
        {
            Dispatcher d = Dispatcher;
            if (d == null || d.CheckAccess()) a(); else d.BeginInvoke(DispatcherPriority.Normal, a);
        }

        private void SetState(CamObj o, State s)
        {
            bool changed;
            lock (o) { changed = o.State != s; o.State = s; o.Error = s == State.CONNECTED || s == State.Live ? ErrorType.NONE : ErrorType.ERROR_TYPE_OTHER; }
            if (changed) Notify(o, new StatusData(o.SsgId, o.CamId, StatusType.Connection, s == State.Live ? State.CONNECTED : s));
        }

        /// <summary>Connects the camera object (once per camera) and adds the callback to its clients; true when connected.</summary>
        public bool ConnectToCamera(string ssgId, string camId, VVM_CameraCallback callback)
        {
            CamObj o = Obj(ssgId, camId, true);
            bool added;
            lock (o) { added = callback != null && !o.Callbacks.Contains(callback); if (added) o.Callbacks.Add(callback); }
            if (!Connected(o))
                SetState(o, Probe(o));
            else if (added)
                callback.PostStatus(new StatusData(ssgId, camId, StatusType.Connection, State.CONNECTED));
            if (!Connected(o)) return false;
            if (added)
            {
                string configured = o.Group.CameraConfig(camId)?.SelectSingleNode("Model")?.InnerText;
                if (!string.IsNullOrEmpty(configured) && !string.Equals(configured, o.Camera.Model, StringComparison.OrdinalIgnoreCase))
                    callback.PostStatus(new StatusData(ssgId, camId, StatusType.MODEL_MISMATCH, State.CONNECTED));
                StatusData type = new StatusData(ssgId, camId, StatusType.CameraTypeStatus, State.CONNECTED);
                type.Extra.Add(new ExtraInfo(ExtraInfoType.ModelKnown, !string.IsNullOrEmpty(o.Camera.Model)));
                callback.PostStatus(type);
                if (o.Camera.CanPanTilt || o.Camera.CanZoom)
                    callback.PostStatus(new StatusData(ssgId, camId, StatusType.CAM_STATE, State.CONTROL));
            }
            return true;
        }

        /// <summary>The camera's state: CONNECTED, or Live while it streams live and this client controls it; otherwise
        /// why it is not connected.</summary>
        public State GetCameraState(string ssgId, string camId)
        {
            CamObj o = Obj(ssgId, camId, false);
            if (o == null) return State.Disconnected;
            return Connected(o) && o.HasControl && HasLiveStream(ssgId, camId) ? State.Live : o.State;
        }

        public ErrorType GetErrorType(string ssgId, string camId)
        {
            CamObj o = Obj(ssgId, camId, false);
            return o == null ? ErrorType.ERROR_TYPE_OTHER : o.Error;
        }

        public bool IsConnected(string ssgId, string camId) { return Connected(Obj(ssgId, camId, false)); }

        public bool IsCamObjectDisconnected(string ssgId, string camId) { return !IsConnected(ssgId, camId); }

        /// <summary>Drops the camera object (giving up its control) once no window streams the camera any more.</summary>
        public void DisconnectCameraObject(string ssgId, string camId)
        {
            CamObj o = Obj(ssgId, camId, false);
            if (o == null || Streams(s => s.SsgId == ssgId && s.CamId == camId).Length > 0) return;
            ReleaseCameraControl(ssgId, camId);
            SetState(o, State.Disconnected);
            lock (m_cams) m_cams.Remove(Key(ssgId, camId));
        }

        /// <summary>The camera's connection is gone: its streams stop and the camera object is dropped.</summary>
        public void DisconnectFromCamera(string ssgId, string camId) { StopStreamsOf(ssgId, camId); DisconnectCameraObject(ssgId, camId); }

        /// <summary>Stops every stream and drops every camera object (the application closes).</summary>
        public void DisconnectFromAllCameras()
        {
            foreach (CamObj o in AllObjs()) { StopStreamsOf(o.SsgId, o.CamId); DisconnectCameraObject(o.SsgId, o.CamId); }
        }

        public void RemoveStatusCallback(string ssgId, string camId, VVM_CameraCallback callback)
        {
            CamObj o = Obj(ssgId, camId, false);
            if (o != null) lock (o) o.Callbacks.Remove(callback);
        }

        public void RegisterForCameraStatus(string ssgId, string camId, OnStatusCallback callback)
        {
            CamObj o = Obj(ssgId, camId, true);
            lock (o) if (callback != null && !o.Listeners.Contains(callback)) o.Listeners.Add(callback);
        }

        public void UnRegisterForCameraStatus(string ssgId, string camId, OnStatusCallback callback)
        {
            CamObj o = Obj(ssgId, camId, false);
            if (o != null) lock (o) o.Listeners.Remove(callback);
        }

        /// <summary>The camera object of a connected camera, or null.</summary>
        public CMR_CLI.Camera GetCameraObject(string ssgId, string camId)
        {
            CamObj o = Obj(ssgId, camId, false);
            return Connected(o) ? new CMR_CLI.Camera(o.Camera) : null;
        }

        /// <summary>For VCM's camera server updates: cameras of a removed or disabled camera server are disconnected.</summary>
        public VCM.CamServerUpdateCallback CameraServerUpdateCallback { get { return OnCameraServerUpdate; } }

        private void OnCameraServerUpdate(string ssgId, string csId, Collection<string> camIds, VCM.VCM_UpdateType type)
        {
            if (camIds == null || (type != VCM.VCM_UpdateType.CAM_SERVER_REMOVED && type != VCM.VCM_UpdateType.VCM_UPDTYPE_DISABLE_CAMERASERVER))
                return;
            foreach (string camId in camIds)
            {
                CamObj o = Obj(ssgId, camId, false);
                if (o == null) continue;
                StopStreamsOf(ssgId, camId);
                SetState(o, type == VCM.VCM_UpdateType.CAM_SERVER_REMOVED ? State.Disconnected : State.CAMERA_SERVER_DISABLED);
            }
        }

        private void OnGroupDisconnected(StandInGroup g)
        {
            foreach (CamObj o in AllObjs().Where(x => string.Equals(x.SsgId, g.Id, StringComparison.OrdinalIgnoreCase)))
            {
                FailStreamsOf(o.SsgId, o.CamId);
                lock (o) o.HasControl = false;
                SetState(o, State.Disconnected);
                Notify(o, new StatusData(o.SsgId, o.CamId, StatusType.LostConnection, State.Disconnected));
            }
        }

        /// <summary>The camera's status in the group's database changed (VCM): its clients are told (DATABASE); a camera
        /// that can no longer stream stops, one that can again is connected anew.</summary>
        private void OnCameraStatus(string ssgId, string camId, VCM.VCM_CameraStatusType status)
        {
            CamObj o = Obj(ssgId, camId, false);
            if (o == null) return;
            Notify(o, new StatusData(ssgId, camId, StatusType.DATABASE, o.State));
            State s = Probe(o);
            if (s == State.CONNECTED) s = StateOf(status.ToString());
            if (s == State.CONNECTED) { if (!Connected(o)) SetState(o, s); return; }
            StopStreamsOf(ssgId, camId);
            SetState(o, s);
        }

        /// <summary>Whether the camera's connection is encrypted (reported with its current state).</summary>
        public void SetSSLSupport(string ssgId, string camId, bool isSsl) { CamObj o = Obj(ssgId, camId, true); lock (o) o.Ssl = isSsl; }

        #endregion

        #region What the camera reports

        public string GetCamModel(string ssgId, string camId) { return Cam(ssgId, camId)?.Model ?? string.Empty; }

        /// <summary>Whether the model name has the series token (e.g. "C300" in "XX-C300").</summary>
        private bool ModelHas(string ssgId, string camId, string token)
        {
            return GetCamModel(ssgId, camId).IndexOf(token, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>Cameras of another maker (model names AXIS ...), which this client cannot control.</summary>
        public bool IsAxisCameraModel(string ssgId, string camId) { return GetCamModel(ssgId, camId).StartsWith("AXIS", StringComparison.OrdinalIgnoreCase); }
        public bool Is50iSeries(string ssgId, string camId) { return ModelHas(ssgId, camId, "50i"); }
        public bool IsC300Series(string ssgId, string camId) { return ModelHas(ssgId, camId, "C300"); }
        public bool IsM40Series(string ssgId, string camId) { return ModelHas(ssgId, camId, "M40"); }
        public bool IsOldCameraSeries(string ssgId, string camId) { return Is50iSeries(ssgId, camId) || IsC300Series(ssgId, camId); }

        private static string Setting(string ssgId, string camId, string control)
        {
            StandInCamera c = Cam(ssgId, camId);
            return c == null ? string.Empty : c.GetSetting(control);
        }

        public bool IsBacklightOn(string ssgId, string camId)
        {
            string v = Setting(ssgId, camId, "Backlight");
            return v == "On" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The camera's image stabilizer setting as PT-on-screen wants it: "on1", "on2" or "off".</summary>
        public string GetIsString(string ssgId, string camId)
        {
            string v = Setting(ssgId, camId, "ImageStabilizer").ToLowerInvariant();
            return v == "on1" || v == "on2" ? v : "off";
        }

        /// <summary>Whether the camera has presets though it cannot pan, tilt or zoom.</summary>
        public bool IsPresetWithoutPTZSupported(string ssgId, string camId)
        {
            StandInCamera c = Cam(ssgId, camId);
            if (c == null || c.CanPanTilt || c.CanZoom) return false;
            lock (c) return c.Capabilities.SelectSingleNode("//Preset") != null;
        }

        /// <summary>The camera's current state as a document of values (pan, tilt, zoom, stream, control); CSM's
        /// TransformToCameraSettingsInfo lays them over the camera's settings. Empty when the camera is not connected.</summary>
        public string GetCurrentState(string ssgId, string camId)
        {
            CamObj o = Obj(ssgId, camId, false);
            if (!Connected(o)) return string.Empty;
            StandInCamera c = o.Camera;
            XmlDocument d = new XmlDocument();
            XmlElement root = (XmlElement)d.AppendChild(d.CreateElement("CurrentState"));
            Action<string, string> add = (n, v) => root.AppendChild(d.CreateElement(n)).InnerText = v;
            if (c.CanPanTilt) { add("Pan", Num(c.Pan)); add("Tilt", Num(c.Tilt)); }
            if (c.CanZoom) add("Zoom", Num(c.Zoom));
            add("CameraControl", o.HasControl ? "true" : "false");
            add("SSL", o.Ssl ? "On" : "Off");
            StreamInfo live = LiveStreams(ssgId, camId).FirstOrDefault();
            add("Streaming", live != null ? "true" : "false");
            if (live != null)
            {
                add("VideoFormat", live.Info.Format.ToString());
                System.Drawing.Size size = FrameRenderer.SizeOf(live.Info.Resolution);
                add("Resolution", size.Width + "x" + size.Height);
                add("FrameRate", Num(live.Fps));
            }
            return d.OuterXml;
        }

        private static string Num(double v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }

        #endregion
    }
}
