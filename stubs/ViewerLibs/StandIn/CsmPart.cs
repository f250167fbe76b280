// Stand-in storage server group (see StandInServer.cs): its cameras' settings, capabilities and pan/tilt/zoom, for
// CSM (and VVM). Data: data/camerasettings.xml, <CameraSettings><Default model=>...</Default><Model name=>...</Model>
// <Camera group= id= model=>...</Camera></CameraSettings>; each holds <Capabilities> (options, ranges, video formats, presets),
// <Settings> (current values, one element per control), <Info> (what the camera reports it supports), <Ptz panMin=
// panMax= tiltMin= tiltMax= zoomMin= zoomMax= panRate= tiltRate= zoomRate=/> (rates: units per second at full speed)
// and <Native command=> documents. The elements of a camera's Camera entry (else of the Model entry of its model, the
// CameraServerType of its camera server) replace those of <Default>. A camera exists when the group's configuration
// lists it (CameraObject ID) or the data file names it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml;

namespace StandIn
{
    public static partial class StandInServer
    {
        private static XmlDocument s_cameraDoc;
        private static string s_cameraFolder;

        internal static XmlDocument CameraSettingsDoc
        {
            get
            {
                lock (s_lock)
                {
                    if (s_cameraDoc == null || s_cameraFolder != DataFolder)
                    {
                        s_cameraFolder = DataFolder;
                        s_cameraDoc = LoadDataFile("camerasettings.xml") ?? new XmlDocument();
                    }
                    return s_cameraDoc;
                }
            }
        }
    }

    public partial class StandInGroup
    {
        private readonly Dictionary<string, StandInCamera> m_cameras = new Dictionary<string, StandInCamera>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The camera's own Camera entry of camerasettings.xml, or null.</summary>
        internal XmlElement CameraSettingsEntry(string camId)
        {
            return StandInServer.CameraSettingsDoc.SelectNodes("/CameraSettings/Camera").Cast<XmlElement>()
                .FirstOrDefault(e => string.Equals(e.GetAttribute("group"), Id, StringComparison.OrdinalIgnoreCase) && string.Equals(e.GetAttribute("id"), camId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The group's camera, or null when the group has no such camera.</summary>
        public StandInCamera GetCamera(string camId)
        {
            lock (m_cameras)
            {
                StandInCamera cam = null;
                if (camId == null || m_cameras.TryGetValue(camId, out cam))
                    return cam;
                XmlDocument doc = StandInServer.CameraSettingsDoc;
                XmlElement own = CameraSettingsEntry(camId);
                XmlElement conf = CameraConfig(camId);
                XmlElement def = doc.SelectSingleNode("/CameraSettings/Default") as XmlElement;
                if (own == null && conf == null)
                    return null;
                string model = own?.GetAttribute("model");
                if (string.IsNullOrEmpty(model))
                    model = conf?.SelectSingleNode("../../CameraServerType")?.InnerText;
                if (string.IsNullOrEmpty(model))
                    model = def?.GetAttribute("model") ?? string.Empty;
                own = own ?? doc.SelectNodes("/CameraSettings/Model").Cast<XmlElement>().FirstOrDefault(e => e.GetAttribute("name") == model);
                if (own == null && def == null)
                    return null;
                return m_cameras[camId] = new StandInCamera(this, camId, model, own, def);
            }
        }

        /// <summary>Ids of the group's storage servers (configuration StorageServerObject ID).</summary>
        public IEnumerable<string> StorageServerIds()
        {
            return Configuration == null ? Enumerable.Empty<string>()
                : Configuration.SelectNodes("StorageServerGroupObject/StorageServers/StorageServerObject/ID").Cast<XmlNode>().Select(n => n.InnerText);
        }
    }

    /// <summary>A camera of a stand-in group: its settings document and its pan, tilt and zoom, which a continuous move
    /// changes over time until it is stopped.</summary>
    public class StandInCamera
    {
        private readonly XmlElement m_own, m_default;
        private double m_pan, m_tilt, m_zoom, m_panRate, m_tiltRate, m_zoomRate;
        private DateTime m_moveStart;
        private int m_tourRun;

        internal StandInCamera(StandInGroup group, string id, string model, XmlElement own, XmlElement def)
        {
            Group = group; Id = id; Model = model; m_own = own; m_default = def;
            Capabilities = Load("Capabilities");
            Settings = Load("Settings");
            DefaultSettings = Load("Settings");
            Info = Load("Info");
            m_zoom = Limit("zoomMin", 1);
        }

        public StandInGroup Group { get; private set; }
        public string Id { get; private set; }
        public string Model { get; private set; }
        /// <summary>What can be set: the options and ranges of each control, video formats, presets.</summary>
        public XmlDocument Capabilities { get; private set; }
        /// <summary>The current value of each control (lock the camera while using it).</summary>
        public XmlDocument Settings { get; private set; }
        /// <summary>The settings the camera starts with (its factory defaults).</summary>
        public XmlDocument DefaultSettings { get; private set; }
        /// <summary>The features the camera reports (audio, SSL, motion detection, ...).</summary>
        public XmlDocument Info { get; private set; }
        /// <summary>Raised when a preset tour run by RunTour has visited its last preset.</summary>
        public event Action<StandInCamera> TourEnded;

        public double Pan { get { lock (this) return Clamp(m_pan + m_panRate * Elapsed, "panMin", "panMax"); } }
        public double Tilt { get { lock (this) return Clamp(m_tilt + m_tiltRate * Elapsed, "tiltMin", "tiltMax"); } }
        public double Zoom { get { lock (this) return Clamp(m_zoom + m_zoomRate * Elapsed, "zoomMin", "zoomMax"); } }
        public bool CanPanTilt { get { return !double.IsNaN(Limit("panMax", double.NaN)); } }
        public bool CanZoom { get { return !double.IsNaN(Limit("zoomMax", double.NaN)); } }
        public bool IsMoving { get { lock (this) return m_panRate != 0 || m_tiltRate != 0 || m_zoomRate != 0; } }

        /// <summary>The value of a control in the current settings ("" when not set).</summary>
        public string GetSetting(string control)
        {
            lock (this) return Settings.DocumentElement?.SelectSingleNode(control)?.InnerText ?? string.Empty;
        }

        public void SetSetting(string control, string value)
        {
            lock (this)
            {
                XmlElement root = Settings.DocumentElement ?? (XmlElement)Settings.AppendChild(Settings.CreateElement("Settings"));
                XmlNode n = root.SelectSingleNode(control) ?? root.AppendChild(Settings.CreateElement(control));
                n.InnerText = value ?? string.Empty;
            }
        }

        /// <summary>Moves to a position at once (NaN keeps that axis), ending any continuous move.</summary>
        public void MoveTo(double pan, double tilt, double zoom)
        {
            lock (this)
            {
                Freeze();
                if (!double.IsNaN(pan) && CanPanTilt) m_pan = Clamp(pan, "panMin", "panMax");
                if (!double.IsNaN(tilt) && CanPanTilt) m_tilt = Clamp(tilt, "tiltMin", "tiltMax");
                if (!double.IsNaN(zoom) && CanZoom) m_zoom = Clamp(zoom, "zoomMin", "zoomMax");
            }
        }

        /// <summary>Starts a continuous move: pan/tilt in -1..1 of full speed each, zoom likewise (tele &gt; 0). Axes the camera
        /// lacks (no panMax / zoomMax in its Ptz) do not move.</summary>
        public void StartMove(double panFactor, double tiltFactor, double zoomFactor)
        {
            lock (this)
            {
                Freeze();
                m_panRate = CanPanTilt ? panFactor * Limit("panRate", 9000) : 0;
                m_tiltRate = CanPanTilt ? tiltFactor * Limit("tiltRate", 4500) : 0;
                m_zoomRate = CanZoom ? zoomFactor * Limit("zoomRate", 10) : 0;
                m_moveStart = DateTime.UtcNow;
            }
        }

        public void StopMove() { lock (this) { Freeze(); m_tourRun++; } }

        /// <summary>Visits the positions in turn, pausing the given seconds at each, then raises TourEnded; a new move
        /// or tour ends it.</summary>
        public void RunTour(IList<Tuple<double, double, double, int>> stops)
        {
            int run;
            lock (this) run = ++m_tourRun;
            new Thread(() =>
            {
                foreach (Tuple<double, double, double, int> s in stops)
                {
                    lock (this) { if (run != m_tourRun) return; }
                    MoveTo(s.Item1, s.Item2, s.Item3);
                    Thread.Sleep(Math.Max(0, s.Item4) * 1000);
                }
                lock (this) { if (run != m_tourRun) return; }
                TourEnded?.Invoke(this);
            }) { IsBackground = true }.Start();
        }

        /// <summary>The camera's native document for a command (Native command=), or null.</summary>
        public XmlDocument NativeDocument(string command)
        {
            XmlElement n = Part("Native[@command='" + command.Replace("'", "") + "']");
            if (n == null)
                return null;
            XmlDocument d = new XmlDocument();
            d.AppendChild(d.CreateXmlDeclaration("1.0", "utf-8", null));
            foreach (XmlNode c in n.ChildNodes)
                if (c is XmlElement) d.AppendChild(d.ImportNode(c, true));
            return d;
        }

        private double Elapsed { get { return m_panRate == 0 && m_tiltRate == 0 && m_zoomRate == 0 ? 0 : (DateTime.UtcNow - m_moveStart).TotalSeconds; } }

        private void Freeze()
        {
            m_pan = Pan; m_tilt = Tilt; m_zoom = Zoom;
            m_panRate = m_tiltRate = m_zoomRate = 0;
        }

        private double Clamp(double v, string min, string max) { return Math.Min(Limit(max, double.MaxValue), Math.Max(Limit(min, double.MinValue), v)); }

        private double Limit(string name, double fallback)
        {
            double v;
            XmlElement ptz = Part("Ptz");
            return ptz != null && double.TryParse(ptz.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : fallback;
        }

        private XmlElement Part(string xpath)
        {
            return (m_own?.SelectSingleNode(xpath) ?? m_default?.SelectSingleNode(xpath)) as XmlElement;
        }

        /// <summary>The default part with the camera's own elements of that part in place of (or beside) the default ones.</summary>
        private XmlDocument Load(string part)
        {
            XmlDocument d = new XmlDocument();
            XmlElement def = m_default?.SelectSingleNode(part) as XmlElement, own = m_own?.SelectSingleNode(part) as XmlElement;
            XmlElement root = (XmlElement)d.AppendChild(def != null ? d.ImportNode(def, true) : d.CreateElement(part));
            if (own != null)
                foreach (XmlElement e in own.ChildNodes.OfType<XmlElement>())
                {
                    XmlNode old = root.SelectSingleNode(e.Name);
                    if (old != null)
                        root.ReplaceChild(d.ImportNode(e, true), old);
                    else
                        root.AppendChild(d.ImportNode(e, true));
                }
            return d;
        }
    }
}
