// Stand-in for the missing video manager library (VVM), part of VVM_VideoMngr: camera control, pan/tilt/zoom,
// presets and preset tours, white balance. They act on the stand-in camera (StandIn/CsmPart.cs StandInCamera); pan
// and tilt are in 1/100 degree, zoom in the camera's zoom units (tele: larger). Camera control is held by this client
// until released or until it stays unused for ControlHoldSeconds (the last seconds are counted down to the windows).
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml;
using StandIn;

namespace VVM
{
    public partial class VVM_VideoMngr
    {
        private const int ControlHoldSeconds = 300, ControlCountdownSeconds = 10;
        private Timer m_controlTimer;
        private OnPresetTourCommandCallback m_tourEnds;
        private readonly System.Collections.Generic.List<OnCameraOperatedByAnotherClientCallback> m_operatedByOther = new System.Collections.Generic.List<OnCameraOperatedByAnotherClientCallback>();

        #region Camera control

        public bool HasCameraControl(string ssgId, string camId) { CamObj o = Obj(ssgId, camId, false); return o != null && o.HasControl; }

        /// <summary>Takes control of a connected camera; the windows get a CAM_CONTROL status with the outcome.</summary>
        public bool GetCameraControl(string ssgId, string camId)
        {
            CamObj o = Obj(ssgId, camId, false);
            bool granted = Connected(o) && !IsAxisCameraModel(ssgId, camId) && (o.Camera.CanPanTilt || o.Camera.CanZoom || IsPresetWithoutPTZSupported(ssgId, camId));
            if (o == null) return false;
            lock (o) { o.HasControl = granted; o.ControlActivityUtc = DateTime.UtcNow; }
            StatusData d = new StatusData(ssgId, camId, StatusType.CAM_CONTROL, o.State);
            d.Extra.Add(new ExtraInfo(granted ? ExtraInfoType.CAM_CONTROL : ExtraInfoType.CAM_CONTROL_FAILED, granted));
            if (!granted) d.Extra.Add(new ExtraInfo(ExtraInfoType.CAM_CONTROL, false));
            Notify(o, d);
            if (granted) lock (s_lock) if (m_controlTimer == null) m_controlTimer = new Timer(_ => CheckControlHold(), null, 1000, 1000);
            return granted;
        }

        public void GetCameraControl25(string ssgId, string camId) { GetCameraControl(ssgId, camId); }

        /// <summary>Gives up control (any move stops); true when this client held it.</summary>
        public bool ReleaseCameraControl(string ssgId, string camId)
        {
            CamObj o = Obj(ssgId, camId, false);
            if (o == null || !o.HasControl) return false;
            lock (o) o.HasControl = false;
            o.Camera?.StopMove();
            return true;
        }

        /// <summary>Counts down and ends control that stayed unused (every second).</summary>
        private void CheckControlHold()
        {
            foreach (CamObj o in AllObjs().Where(x => x.HasControl))
            {
                int left = ControlHoldSeconds - (int)(DateTime.UtcNow - o.ControlActivityUtc).TotalSeconds;
                if (o.Camera != null && o.Camera.IsMoving) { Touch(o); continue; }
                if (left > ControlCountdownSeconds) continue;
                if (left <= 0) lock (o) o.HasControl = false;
                foreach (VVM_CameraCallback cb in o.Callbacks.ToArray())
                    cb.Post(() => cb.OnNotifyVideoWindowCallback?.Invoke(left > 0 ? left : -1));
                if (left <= 0)
                {
                    StatusData d = new StatusData(o.SsgId, o.CamId, StatusType.CAM_CONTROL, o.State);
                    d.Extra.Add(new ExtraInfo(ExtraInfoType.CAM_CONTROL, false));
                    Notify(o, d);
                }
            }
        }

        /// <summary>Control was used: the hold time starts again (and a countdown shown is hidden).</summary>
        private void Touch(CamObj o)
        {
            bool counting = (DateTime.UtcNow - o.ControlActivityUtc).TotalSeconds >= ControlHoldSeconds - ControlCountdownSeconds;
            o.ControlActivityUtc = DateTime.UtcNow;
            if (counting)
                foreach (VVM_CameraCallback cb in o.Callbacks.ToArray()) cb.Post(() => cb.OnNotifyVideoWindowCallback?.Invoke(-1));
        }

        /// <summary>The controlled camera, after noting the use; null without control.</summary>
        private StandInCamera Controlled(string ssgId, string camId)
        {
            CamObj o = Obj(ssgId, camId, false);
            if (o == null || !o.HasControl || o.Camera == null) return null;
            Touch(o);
            return o.Camera;
        }

        /// <summary>Reports the camera's pan, tilt and zoom to its windows (as changed camera paths).</summary>
        private void NotifyPtz(string ssgId, string camId)
        {
            CamObj o = Obj(ssgId, camId, false);
            if (o == null || o.Camera == null) return;
            StatusData d = new StatusData(ssgId, camId, StatusType.CAM_CONTROL, o.State);
            if (o.Camera.CanPanTilt) { d.pathList.Add(new Path("/CCM/Control/Pan", VWResolutionType.Unknown)); d.pathList.Add(new Path("/CCM/Control/Tilt", VWResolutionType.Unknown)); }
            if (o.Camera.CanZoom) { d.pathList.Add(new Path("/CCM/Control/Zoom", VWResolutionType.Unknown)); lock (o) o.ZoomUpdate = true; }
            if (d.pathList.Count > 0) Notify(o, d);
        }

        /// <summary>A move of the camera made through CSM reports its position to the windows as VVM's own moves do.</summary>
        internal static void ReportPtz(string ssgId, string camId)
        {
            VVM_VideoMngr m;
            lock (s_lock) m = s_instance;
            m?.NotifyPtz(ssgId, camId);
        }

        public void RegisterForCameraOperatedByAnotherClient(OnCameraOperatedByAnotherClientCallback callback) { lock (m_operatedByOther) if (callback != null) m_operatedByOther.Add(callback); }

        public void UnRegisterForCameraOperatedByAnotherClient(OnCameraOperatedByAnotherClientCallback callback) { lock (m_operatedByOther) m_operatedByOther.Remove(callback); }

        #endregion

        #region Pan, tilt, zoom

        public bool IsPanSupported(string ssgId, string camId) { return Cam(ssgId, camId)?.CanPanTilt ?? false; }
        public bool IsTiltSupported(string ssgId, string camId) { return Cam(ssgId, camId)?.CanPanTilt ?? false; }
        public bool IsZoomSupported(string ssgId, string camId) { return Cam(ssgId, camId)?.CanZoom ?? false; }

        public double GetCurrentPanValue(string ssgId, string camId) { return Cam(ssgId, camId)?.Pan ?? 0; }
        public double GetCurrentTiltValue(string ssgId, string camId) { return Cam(ssgId, camId)?.Tilt ?? 0; }

        /// <summary>A Ptz value of the camera (NaN-free: 0 when the camera lacks it).</summary>
        private static double Ptz(string ssgId, string camId, string name, string fallback = null)
        {
            StandInGroup g = StandInServer.FindById(ssgId);
            double v = g == null ? double.NaN : g.PtzLimit(camId, name);
            if (double.IsNaN(v) && fallback != null && g != null) v = g.PtzLimit(camId, fallback);
            return double.IsNaN(v) ? 0 : v;
        }

        public double GetMaxPanLeft(string ssgId, string camId) { return Ptz(ssgId, camId, "panMin"); }
        public double GetMaxPanRight(string ssgId, string camId) { return Ptz(ssgId, camId, "panMax"); }
        public double GetMaxTiltUp(string ssgId, string camId) { return Ptz(ssgId, camId, "tiltMax"); }
        public double GetMaxTiltDown(string ssgId, string camId) { return Ptz(ssgId, camId, "tiltMin"); }
        /// <summary>The range the camera may be moved in (restricted ranges panRestMin.. when the camera has them).</summary>
        public double GetMaxPanLeftBounds(string ssgId, string camId) { return Ptz(ssgId, camId, "panRestMin", "panMin"); }
        public double GetMaxPanRightBounds(string ssgId, string camId) { return Ptz(ssgId, camId, "panRestMax", "panMax"); }
        public double GetMaxTiltUpBounds(string ssgId, string camId) { return Ptz(ssgId, camId, "tiltRestMax", "tiltMax"); }
        public double GetMaxTiltDownBounds(string ssgId, string camId) { return Ptz(ssgId, camId, "tiltRestMin", "tiltMin"); }
        public double GetMaxZoomValue(string ssgId, string camId) { return Ptz(ssgId, camId, "zoomMax"); }
        public double GetMinZoomValue(string ssgId, string camId) { return Ptz(ssgId, camId, "zoomMin"); }

        /// <summary>The camera's zoom: now, its range, the restricted range, and where digital zoom begins (digitalZoomMax
        /// beyond zoomMax when the camera has digital zoom).</summary>
        public ZoomSettings GetZoomSettings(string ssgId, string camId)
        {
            StandInCamera c = Cam(ssgId, camId);
            double digital = Ptz(ssgId, camId, "digitalZoomMax"), max = Ptz(ssgId, camId, "zoomMax");
            return new ZoomSettings
            {
                CurrentZoom = c?.Zoom ?? 0, ZoomLimitMin = Ptz(ssgId, camId, "zoomMin"), ZoomLimitMax = Math.Max(max, digital),
                ZoomRestMin = Ptz(ssgId, camId, "zoomRestMin", "zoomMin"), ZoomRestMax = Math.Max(Ptz(ssgId, camId, "zoomRestMax", "zoomMax"), digital),
                DigitalZoom = digital > max, DigitalZoomBoundary = max, SmartDigitalZoom = false, SmartDigitalZoomBoundary = max
            };
        }

        /// <summary>Zoom for a format and resolution: the digital zoom is only there for the digital PTZ format.</summary>
        public ZoomSettings GetZoomSettingsWithVideoFormatAndResolution(string ssgId, string camId, VideoFormatType format, VWResolutionType resolution)
        {
            ZoomSettings z = GetZoomSettings(ssgId, camId);
            if (format != VideoFormatType.DigitalPTZ && z.DigitalZoom)
            {
                z.ZoomLimitMax = z.ZoomRestMax = z.DigitalZoomBoundary;
                z.DigitalZoom = false;
            }
            return z;
        }

        public ZoomSettings GetZoomSettingsWithVideoFormatAndResolution(string ssgId, string camId, VideoFormatType format, int width, int height)
        {
            return GetZoomSettingsWithVideoFormatAndResolution(ssgId, camId, format, VWResolutionType.CustomResolution);
        }

        public void Wide(string ssgId, string camId) { Controlled(ssgId, camId)?.StartMove(0, 0, -1); }
        public void Tele(string ssgId, string camId) { Controlled(ssgId, camId)?.StartMove(0, 0, 1); }

        public void Stop(string ssgId, string camId)
        {
            StandInCamera c = Controlled(ssgId, camId);
            if (c == null) return;
            c.StopMove();
            NotifyPtz(ssgId, camId);
        }

        /// <summary>Moves the camera in a direction ("up", "down", "left", "right", "upleft", ... ) until "stop".</summary>
        public void SetCurrentPTZDirection(string ssgId, string camId, string direction)
        {
            CamObj o = Obj(ssgId, camId, false);
            if (o == null) return;
            string d = (direction ?? "stop").ToLowerInvariant();
            StandInCamera c = Controlled(ssgId, camId);
            if (c == null) return;
            if (d == "stop") { c.StopMove(); NotifyPtz(ssgId, camId); return; }
            double pan = d.Contains("left") ? -1 : d.Contains("right") ? 1 : 0, tilt = d.Contains("up") ? 1 : d.Contains("down") ? -1 : 0;
            c.StartMove(pan, tilt, 0);
        }

        public void SetZoomUpdateStatus(string ssgId, string camId, bool updated) { CamObj o = Obj(ssgId, camId, false); if (o != null) lock (o) o.ZoomUpdate = updated; }

        /// <summary>Whether the camera's zoom was reported changed since the flag was last cleared.</summary>
        public bool GetZoomUpdateStatus(string ssgId, string camId) { CamObj o = Obj(ssgId, camId, false); return o != null && o.ZoomUpdate; }

        /// <summary>White balance: the indexes of the mode and night mode among the camera's options, and the R and B gains
        /// (-1 when the camera has none).</summary>
        public void GetWB(string ssgId, string camId, ref int wbMode, ref int nightMode, ref int rGain, ref int bGain)
        {
            StandInCamera c = Cam(ssgId, camId);
            if (c == null) return;
            Func<string, int> index = control =>
            {
                string v = c.GetSetting(control);
                lock (c) return c.Capabilities.SelectNodes("//" + control + "/Option").Cast<XmlNode>().Select(n => n.InnerText).ToList().IndexOf(v);
            };
            Func<string, int> gain = control => { int g; return int.TryParse(c.GetSetting(control), out g) ? g : -1; };
            wbMode = index("WhiteBalance");
            nightMode = index("NightMode");
            rGain = gain("RGain");
            bGain = gain("BGain");
        }

        #endregion

        #region Presets and preset tours

        /// <summary>The camera's presets (empty when it has none or is unknown).</summary>
        public Collection<PresetInfo> GetPresetInfo(string ssgId, string camId)
        {
            Collection<PresetInfo> list = new Collection<PresetInfo>();
            StandInCamera c = Cam(ssgId, camId);
            if (c == null) return list;
            Func<XmlNode, string, double> num = (n, name) => { double v; return double.TryParse(n.SelectSingleNode(name)?.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0; };
            lock (c)
                foreach (XmlNode p in c.Capabilities.SelectNodes("//Preset"))
                    list.Add(new PresetInfo
                    {
                        PresetID = p.SelectSingleNode("PresetId")?.InnerText ?? string.Empty, EngName = p.SelectSingleNode("PresetName")?.InnerText ?? string.Empty,
                        JapName = p.SelectSingleNode("PresetNameJpn")?.InnerText ?? string.Empty, Pan = num(p, "Pan"), Tilt = num(p, "Tilt"), Zoom = num(p, "Zoom")
                    });
            return list;
        }

        /// <summary>The one receiver told (with true) when a running preset tour of a camera ends.</summary>
        public void RegisterPresetTourEndsCallback(OnPresetTourCommandCallback callback) { m_tourEnds = callback; }

        public void UnregisterPresetTourEndsCallback() { m_tourEnds = null; }

        /// <summary>Notes whether the camera's preset tour runs; while it runs, its end is reported.</summary>
        public void SetPresetTourStatus(string ssgId, string camId, bool isOn)
        {
            StandInCamera c = Cam(ssgId, camId);
            if (c == null) return;
            c.TourEnded -= OnTourEnded;
            if (isOn) c.TourEnded += OnTourEnded;
        }

        private void OnTourEnded(StandInCamera c)
        {
            c.TourEnded -= OnTourEnded;
            NotifyPtz(c.Group.Id, c.Id);
            OnPresetTourCommandCallback cb = m_tourEnds;
            if (cb != null) RunOnDispatcher(() => cb(true));
        }

        public void StopPresetTour(string ssgId, string camId)
        {
            StandInCamera c = Cam(ssgId, camId);
            if (c == null) return;
            c.TourEnded -= OnTourEnded;
            c.StopMove();
            SetPresetTourStatus(ssgId, camId, false);
        }

        #endregion
    }
}
