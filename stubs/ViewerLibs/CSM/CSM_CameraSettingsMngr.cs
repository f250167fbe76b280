// Stand-in for the Viewer's missing camera settings library (CSM): reads and writes the settings of the cameras of the
// connected storage server groups (the stand-in cameras, StandIn/CsmPart.cs), moves them (pan, tilt, zoom, presets,
// tours), and keeps the settings of the recording modes being edited (RecordingModesCache). Settings documents hold one
// element per control (Exposure, WhiteBalance, Focus, ...); capabilities hold each control's Option/Min/Max.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Xml;
using StandIn;
using VCM;

namespace CSM
{
    public class ExposureSettings
    {
        public string ExposureValue { get; internal set; }
    }

    /// <summary>A pan/tilt/zoom position (NaN: not set).</summary>
    public class CSM_PTZ
    {
        public double Pan { get; set; } = double.NaN;
        public double Tilt { get; set; } = double.NaN;
        public double Zoom { get; set; } = double.NaN;
    }

    public class CSM_CameraSettingsMngr
    {
        private static CSM_CameraSettingsMngr s_instance;
        private static readonly object s_lock = new object();
        private string m_curSsgId, m_curCamId;
        private XmlDocument m_storedSettings;
        private CSM_PTZ m_storedPtz;

        public static CSM_CameraSettingsMngr GetInstance() { lock (s_lock) { return s_instance ?? (s_instance = new CSM_CameraSettingsMngr()); } }
        public static void ReleaseInstance() { lock (s_lock) { s_instance = null; } }

        /// <summary>The recording modes being edited: &lt;Continuous&gt;&lt;CameraSettingsInfo/&gt;, &lt;Mode&gt;&lt;ID/&gt;&lt;CameraSettingsInfo/&gt;...</summary>
        public XmlNode RecordingModesCache { get; set; }

        public bool IsEnglishCultureInfo() { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en"; }

        public string GetValueOfControl(XmlNode node, string control)
        {
            return node == null || string.IsNullOrEmpty(control) ? string.Empty : node.SelectSingleNode("descendant::" + control)?.InnerText ?? string.Empty;
        }

        public string GetDefaultPresetName(Collection<VVM.PresetInfo> presets, string presetId)
        {
            return presets?.FirstOrDefault(p => p.PresetID == presetId)?.EngName ?? string.Empty;
        }

        // ---- documents

        /// <summary>The camera's settings (its defaults for &lt;DefaultCameraSettings/&gt;) with the values of the given XML laid over.</summary>
        public XmlDocument TransformToCameraSettingsInfo(string ssgId, string camId, string settingsXml, string model = null)
        {
            StandInCamera cam = Cam(ssgId, camId);
            if (cam == null)
                return null;
            XmlElement given = Parse(settingsXml);
            XmlDocument doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("CameraSettingsInfo"));
            lock (cam)
            {
                XmlDocument source = given != null && given.LocalName == "DefaultCameraSettings" ? cam.DefaultSettings : cam.Settings;
                foreach (XmlNode n in source.DocumentElement.ChildNodes)
                    root.AppendChild(doc.ImportNode(n, true));
            }
            if (given != null)
                foreach (XmlElement e in Leaves(given))
                    Set(root, e.LocalName, e.InnerText);
            if (cam.CanPanTilt)
            {
                Set(root, "Pan", Text(cam.Pan));
                Set(root, "Tilt", Text(cam.Tilt));
            }
            if (cam.CanZoom)
                Set(root, "Zoom", Text(cam.Zoom));
            return doc;
        }

        /// <summary>The camera's capabilities (options and ranges of its controls), or null when it cannot be reached.</summary>
        public XmlDocument GetCameraSettingsForInit(string ssgId, string camId)
        {
            StandInCamera cam = Cam(ssgId, camId);
            return cam == null ? null : (XmlDocument)cam.Capabilities.Clone();
        }

        /// <summary>The current settings of the camera last worked with.</summary>
        public XmlDocument GetCurrentCamSettingsDoc() { return TransformToCameraSettingsInfo(m_curSsgId, m_curCamId, null); }

        /// <summary>The camera settings document (with its XML declaration) for the settings given as inner XML, to be
        /// kept with a recording mode; null when the camera cannot be reached or a value is not one of its options.</summary>
        public XmlDocument SaveAll(string ssgId, string camId, string settingsInnerXml)
        {
            StandInCamera cam = Cam(ssgId, camId);
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            try { doc.AppendChild(doc.CreateElement("CameraSettings")).InnerXml = settingsInnerXml ?? string.Empty; }
            catch (XmlException) { return null; }
            if (cam == null)
                return null;
            foreach (XmlElement e in Leaves(doc.DocumentElement))
            {
                XmlNodeList options = cam.Capabilities.SelectNodes("/*/" + e.LocalName + "/Option");
                if (options.Count > 0 && e.InnerText != "Not specified" && !options.Cast<XmlNode>().Any(o => o.InnerText == e.InnerText))
                    return null;
            }
            return doc;
        }

        /// <summary>The settings of a recording mode being edited (of the camera itself for live modes).</summary>
        public XmlNode GetCameraSettingsNode(string ssgId, string camId, VCM_RecordingMode mode, string modeId)
        {
            return IsLive(mode) ? TransformToCameraSettingsInfo(ssgId, camId, null)?.DocumentElement : CacheNode(mode, modeId, false);
        }

        /// <summary>The camera's native document for the command of &lt;CameraSettings&gt;&lt;Command&gt;, or null.</summary>
        public XmlDocument TransformToCameraSettingsDoc(string ssgId, string camId, string commandXml)
        {
            string command = Parse(commandXml)?.SelectSingleNode("descendant-or-self::Command")?.InnerText;
            return string.IsNullOrEmpty(command) ? null : Cam(ssgId, camId)?.NativeDocument(command);
        }

        /// <summary>Answers a CameraInfo query: the parts of the camera's information the query names, without namespace.</summary>
        public XmlDocument CheckIfCameraSupportedFeature(string ssgId, string camId, string query)
        {
            XmlDocument reply = new XmlDocument();
            XmlElement root = (XmlElement)reply.AppendChild(reply.CreateElement("CameraInfo"));
            StandInCamera cam = Cam(ssgId, camId);
            XmlElement q = Parse(query);
            if (cam != null && q != null)
                lock (cam) Answer(q, cam.Info.DocumentElement, root);
            return reply;
        }

        private static void Answer(XmlElement query, XmlElement info, XmlElement reply)
        {
            foreach (XmlElement q in query.ChildNodes.OfType<XmlElement>())
            {
                XmlElement found = info.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == q.LocalName);
                if (found == null)
                    continue;
                if (!q.ChildNodes.OfType<XmlElement>().Any())
                    reply.AppendChild(reply.OwnerDocument.ImportNode(found, true));
                else
                {
                    XmlElement part = reply.OwnerDocument.CreateElement(q.LocalName);
                    Answer(q, found, part);
                    if (part.HasChildNodes)
                        reply.AppendChild(part);
                }
            }
        }

        // ---- capabilities of the camera

        public bool HasVideoFormatSupport(string ssgId, string camId, VVM.VideoFormatType format)
        {
            return Cam(ssgId, camId)?.Capabilities.SelectSingleNode("descendant::VideoFormat[Value='" + format + "']") != null;
        }

        /// <summary>The video formats the camera records in (only those it can stream when streaming).</summary>
        public void GetVideoFormatValuesForStreamingRec(string ssgId, string camId, bool streaming, ref Collection<string> formats)
        {
            formats = new Collection<string>();
            StandInCamera cam = Cam(ssgId, camId);
            if (cam != null)
                foreach (XmlNode f in cam.Capabilities.SelectNodes("descendant::VideoFormat" + (streaming ? "[Streaming='true']" : "")))
                    formats.Add(f.SelectSingleNode("Value")?.InnerText);
        }

        /// <summary>Fills the list with the frame rates the camera records at (up to StreamingMaxFrameRate when streaming).</summary>
        public void SetFramerateValuesForStreamingRec(string ssgId, string camId, ComboBox frameRates, bool streaming)
        {
            StandInCamera cam = Cam(ssgId, camId);
            if (cam == null)
                return;
            double max = Number(cam.Capabilities.DocumentElement, "StreamingMaxFrameRate");
            string selected = frameRates.Text;
            frameRates.Items.Clear();
            foreach (XmlNode o in cam.Capabilities.SelectNodes("descendant::FrameRate/Option"))
            {
                double rate;
                if (!streaming || double.IsNaN(max) || (double.TryParse(o.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out rate) && rate <= max))
                    frameRates.Items.Add(o.InnerText);
            }
            frameRates.SelectedIndex = frameRates.Items.IndexOf(selected);
        }

        public bool CheckIfStreamingIsSupported(VCM_RecordingMode mode)
        {
            return !IsLive(mode) && Current?.Capabilities.SelectSingleNode("descendant::VideoFormat[Streaming='true']") != null;
        }

        /// <summary>True when the camera records at most limit frames per second, less than frameRate.</summary>
        public bool CheckIfFramerateLimitedInRecording(double frameRate, out double limit)
        {
            limit = Current == null ? double.NaN : Number(Current.Capabilities.DocumentElement, "RecordingFrameRateLimit");
            return !double.IsNaN(limit) && frameRate > limit;
        }

        public bool IsAudioTransmissionEnabled(string ssgId, string camId) { return Feature(ssgId, camId, "AudioSend"); }
        public bool IsAudioReceptionEnabled(string ssgId, string camId) { return Feature(ssgId, camId, "AudioReceive"); }

        private bool Feature(string ssgId, string camId, string name)
        {
            StandInCamera cam = Cam(ssgId, camId);
            XmlNode n = cam?.Info.SelectSingleNode("descendant::" + name);
            return n != null && n.InnerText != "Disabled";
        }

        // ---- current values of the camera last worked with

        public void GetExposureSetting(ref ExposureSettings exposure, ref string compensation, ref string meteringMode)
        {
            exposure = new ExposureSettings { ExposureValue = Current?.GetSetting("Exposure") ?? string.Empty };
            compensation = Current?.GetSetting("Compensation") ?? string.Empty;
            meteringMode = Current?.GetSetting("MeteringMode") ?? string.Empty;
        }

        public void GetFocusSetting(ref string focusType, ref string manualFocus)
        {
            focusType = Current?.GetSetting("Focus") ?? string.Empty;
            manualFocus = Current?.GetSetting("ManualFocus") ?? string.Empty;
        }

        public bool GetNightMode(ref string nightMode)
        {
            nightMode = Current?.GetSetting("NightMode") ?? string.Empty;
            return nightMode.Length > 0;
        }

        public bool HasManualFocusValue() { return !string.IsNullOrEmpty(Current?.GetSetting("ManualFocus")); }

        // ---- setting values (to the camera for live modes, to the edited recording mode otherwise)

        /// <summary>Sets a control ("Set&lt;Control&gt;"; SetPreset moves to the preset); false when the camera cannot be reached.</summary>
        public bool SetValue(string ssgId, string camId, VCM_RecordingMode mode, string modeId, string command, string value, string name, bool isSkipCameraCommand = false)
        {
            string control = command != null && command.StartsWith("Set", StringComparison.Ordinal) ? command.Substring(3) : command;
            if (control == "NotSpecified")
                control = "SettingOption";
            if (control == "Preset")
            {
                SetPreset(ssgId, camId, mode, modeId, value, name);
                return IsLive(mode) && !isSkipCameraCommand ? Cam(ssgId, camId) != null : true;
            }
            return Write(ssgId, camId, mode, modeId, isSkipCameraCommand, control, value);
        }

        public void SetRecordingModeValueInCache(string ssgId, string camId, VCM_RecordingMode mode, string modeId, string control, string value)
        {
            Write(ssgId, camId, mode, modeId, false, control, value);
        }

        /// <summary>Sends a camera command: AdjustPTSpeed&lt;speed&gt;, AdjustZoomSpeed&lt;speed&gt;, AdjustFocusManually&lt;Far|Near|OneShotAF&gt;,
        /// SetOneShotImageProcessWB; sendToCamera false only notes it in the recording mode.</summary>
        public void SetCommandString(string ssgId, string camId, VCM_RecordingMode mode, string modeId, string command, bool sendToCamera = true)
        {
            if (string.IsNullOrEmpty(command))
                return;
            if (command.StartsWith("AdjustPTSpeed", StringComparison.Ordinal))
                Write(ssgId, camId, mode, modeId, !sendToCamera, "PTSpeed", command.Substring("AdjustPTSpeed".Length));
            else if (command.StartsWith("AdjustZoomSpeed", StringComparison.Ordinal))
                Write(ssgId, camId, mode, modeId, !sendToCamera, "ZoomSpeed", command.Substring("AdjustZoomSpeed".Length));
            else if (command == "AdjustFocusManuallyOneShotAF")
                Write(ssgId, camId, mode, modeId, !sendToCamera, "Focus", "OneShotAF");
            else if (command.StartsWith("AdjustFocusManually", StringComparison.Ordinal))
            {
                StandInCamera cam = Cam(ssgId, camId);
                int focus;
                int.TryParse(cam?.GetSetting("ManualFocus"), out focus);
                Write(ssgId, camId, mode, modeId, !sendToCamera, "ManualFocus", (focus + (command.EndsWith("Far", StringComparison.Ordinal) ? 1 : -1)).ToString(CultureInfo.InvariantCulture));
            }
            else if (command == "SetOneShotImageProcessWB")
                Write(ssgId, camId, mode, modeId, !sendToCamera, "WhiteBalance", "OneShot");
            else
                Write(ssgId, camId, mode, modeId, !sendToCamera, "LastCommand", command);
        }

        public void SetManualExposure(string ssgId, string camId, VCM_RecordingMode mode, string modeId, string aperture, string shutter, string gain)
        {
            Write(ssgId, camId, mode, modeId, false, "Exposure", "Manual", "Aperture", aperture, "Shutter", shutter, "Gain", gain);
        }

        public void SetAVExposure(string ssgId, string camId, VCM_RecordingMode mode, string modeId, string aperture, bool isUpdatingExposure)
        {
            if (isUpdatingExposure)
                Write(ssgId, camId, mode, modeId, false, "Exposure", "AV");
            Write(ssgId, camId, mode, modeId, false, "Aperture", aperture);
        }

        public void SetTVExposure(string ssgId, string camId, VCM_RecordingMode mode, string modeId, string shutter, bool isUpdatingExposure)
        {
            if (isUpdatingExposure)
                Write(ssgId, camId, mode, modeId, false, "Exposure", "TV");
            Write(ssgId, camId, mode, modeId, false, "Shutter", shutter);
        }

        public void SetManualFocus(string ssgId, string camId, VCM_RecordingMode mode, string modeId, string manualFocus)
        {
            Write(ssgId, camId, mode, modeId, false, "Focus", "Manual", "ManualFocus", manualFocus);
        }

        public void SetManualWB(string ssgId, string camId, VCM_RecordingMode mode, string modeId, string rGain, string bGain)
        {
            SetValueManualWB(ssgId, camId, mode, modeId, rGain, bGain);
        }

        public bool SetValueManualWB(string ssgId, string camId, VCM_RecordingMode mode, string modeId, string rGain, string bGain)
        {
            return Write(ssgId, camId, mode, modeId, false, "WhiteBalance", "Manual", "RGain", rGain, "BGain", bGain);
        }

        // ---- pan, tilt, zoom, presets

        /// <summary>Starts a continuous move (up, down, left, right, up_left..., tele, wide; centre goes home); speeds are
        /// percentages for pan/tilt and 0..2 for zoom; old camera series move at one speed only.</summary>
        public void SetDirectionAndSpeed(string ssgId, string camId, string panSpeed, string tiltSpeed, string zoomSpeed, string direction, bool isOldCameraSeries)
        {
            StandInCamera cam = Cam(ssgId, camId);
            if (cam == null || string.IsNullOrEmpty(direction))
                return;
            if (direction == "centre")
            {
                cam.MoveTo(0, 0, double.NaN);
                VVM.VVM_VideoMngr.ReportPtz(ssgId, camId);
                return;
            }
            double pan = isOldCameraSeries ? 1 : Percent(panSpeed), tilt = isOldCameraSeries ? 1 : Percent(tiltSpeed);
            double zoom = isOldCameraSeries ? 1 : (Math.Max(0, Math.Min(2, Number(zoomSpeed, 2))) + 1) / 3;
            cam.StartMove(direction.Contains("left") ? -pan : direction.Contains("right") ? pan : 0,
                          direction.Contains("up") ? tilt : direction.Contains("down") ? -tilt : 0,
                          direction == "tele" ? zoom : direction == "wide" ? -zoom : 0);
        }

        public void StopPTZOperation(string ssgId, string camId) { Cam(ssgId, camId)?.StopMove(); VVM.VVM_VideoMngr.ReportPtz(ssgId, camId); }
        public void SetZoom(string ssgId, string camId, double zoom) { Cam(ssgId, camId)?.MoveTo(double.NaN, double.NaN, zoom); VVM.VVM_VideoMngr.ReportPtz(ssgId, camId); }
        public void SetPanTilt(string ssgId, string camId, int pan, int tilt) { Cam(ssgId, camId)?.MoveTo(pan, tilt, double.NaN); VVM.VVM_VideoMngr.ReportPtz(ssgId, camId); }
        public void SetPanTiltZoom(string ssgId, string camId, double pan, double tilt, double zoom) { Cam(ssgId, camId)?.MoveTo(pan, tilt, zoom); VVM.VVM_VideoMngr.ReportPtz(ssgId, camId); }
        public void SetPanTiltSpeed(string speed, string ssgId, string camId) { Cam(ssgId, camId)?.SetSetting("PTSpeed", speed); }

        /// <summary>Gives the camera last worked with its default pan/tilt speed back.</summary>
        public void SetPanTiltZoomDefaultPointSpeed()
        {
            StandInCamera cam = Current;
            cam?.SetSetting("PTSpeed", cam.DefaultSettings.DocumentElement.SelectSingleNode("PTSpeed")?.InnerText);
        }

        public void SetPreset(string ssgId, string camId, VCM_RecordingMode mode, string modeId, string presetId, string presetName)
        {
            Write(ssgId, camId, mode, modeId, false, "PresetType", "Preset", "Preset", presetId, "PresetName", presetName);
            XmlElement p = Preset(Cam(ssgId, camId), presetId, null);
            if (IsLive(mode) && p != null)
            {
                Cam(ssgId, camId).MoveTo(Number(p, "Pan"), Number(p, "Tilt"), Number(p, "Zoom"));
                VVM.VVM_VideoMngr.ReportPtz(ssgId, camId);
            }
        }

        public void SetCustomPreset(string ssgId, string camId, VCM_RecordingMode mode, string modeId, CSM_PTZ ptz)
        {
            Write(ssgId, camId, mode, modeId, false, "PresetType", "Custom", "Pan", Text(ptz.Pan), "Tilt", Text(ptz.Tilt), "Zoom", Text(ptz.Zoom));
            if (IsLive(mode))
                Cam(ssgId, camId)?.MoveTo(ptz.Pan, ptz.Tilt, ptz.Zoom);
        }

        public void SetCustomZoom(string ssgId, string camId, VCM_RecordingMode mode, string modeId, double zoom)
        {
            SetCustomPreset(ssgId, camId, mode, modeId, new CSM_PTZ { Zoom = zoom });
        }

        public void SetPresetTour(string ssgId, string camId, VCM_RecordingMode mode, string modeId, Collection<VVM.PresetData> tour, bool withFocus)
        {
            string stops = string.Concat(tour.Select(p => string.Format(CultureInfo.InvariantCulture,
                "<Stop><PresetId>{0}</PresetId><PresetName>{1}</PresetName><PauseDuration>{2}</PauseDuration><PanTiltSpeed>{3}</PanTiltSpeed><ZoomSpeed>{4}</ZoomSpeed></Stop>",
                Escape(p.PresetId), Escape(p.PresetName), p.PauseDuration, p.PanTiltSpeed, p.ZoomSpeed)));
            Write(ssgId, camId, mode, modeId, false, "PresetType", "PresetTour", "PresetTourWithFocus", withFocus.ToString());
            if (!IsLive(mode))
                lock (s_lock) Child(CacheNode(mode, modeId, true), "PresetTour").InnerXml = stops;
        }

        /// <summary>Runs the tour on the camera (each preset, then its pause); the camera tells when it has ended.</summary>
        public void SetStartTest(string ssgId, string camId, VCM_RecordingMode mode, string modeId, Collection<VVM.PresetData> tour, bool withFocus)
        {
            StandInCamera cam = Cam(ssgId, camId);
            if (cam == null)
                return;
            List<Tuple<double, double, double, int>> stops = new List<Tuple<double, double, double, int>>();
            foreach (VVM.PresetData p in tour)
            {
                XmlElement preset = Preset(cam, p.PresetId, p.PresetName);
                if (preset != null)
                    stops.Add(Tuple.Create(Number(preset, "Pan"), Number(preset, "Tilt"), Number(preset, "Zoom"), p.PauseDuration));
            }
            cam.RunTour(stops);
        }

        public void StoreCurrentCameraSettingsAdvanced(string ssgId, string camId)
        {
            StandInCamera cam = Cam(ssgId, camId);
            if (cam == null)
                return;
            lock (cam) m_storedSettings = (XmlDocument)cam.Settings.Clone();
            m_storedPtz = new CSM_PTZ { Pan = cam.Pan, Tilt = cam.Tilt, Zoom = cam.Zoom };
        }

        /// <summary>Gives the camera the settings and position stored before the recording modes were edited.</summary>
        public void RestorePreviousCameraSettingsAdvanced(VCM_RecordingMode mode, string modeId, string ssgId, string camId)
        {
            StandInCamera cam = Cam(ssgId, camId);
            if (cam == null || m_storedSettings == null)
                return;
            foreach (XmlElement e in m_storedSettings.DocumentElement.ChildNodes.OfType<XmlElement>())
                cam.SetSetting(e.LocalName, e.InnerText);
            cam.MoveTo(m_storedPtz.Pan, m_storedPtz.Tilt, m_storedPtz.Zoom);
        }

        // ---- helpers

        private StandInCamera Current { get { return Cam(m_curSsgId, m_curCamId); } }

        /// <summary>The camera of a connected group that answers (and remembers it as the one worked with), or null.</summary>
        private StandInCamera Cam(string ssgId, string camId)
        {
            StandInGroup g = ssgId == null ? null : StandInServer.FindById(ssgId);
            if (g == null || !g.IsConnected || !g.IsOnline)
                return null;
            StandInCamera cam = g.GetCamera(camId);
            if (cam != null)
            {
                m_curSsgId = ssgId;
                m_curCamId = camId;
            }
            return cam;
        }

        private static bool IsLive(VCM_RecordingMode mode)
        {
            return mode == VCM_RecordingMode.Live || mode == VCM_RecordingMode.STANDBY || mode == VCM_RecordingMode.VCMRecordingMode_None;
        }

        /// <summary>Writes control/value pairs to the camera (live modes; false when unreachable) or to the edited mode.</summary>
        private bool Write(string ssgId, string camId, VCM_RecordingMode mode, string modeId, bool cacheOnly, params string[] pairs)
        {
            if (IsLive(mode) && !cacheOnly)
            {
                StandInCamera cam = Cam(ssgId, camId);
                if (cam == null)
                    return false;
                for (int i = 0; i + 1 < pairs.Length; i += 2)
                    cam.SetSetting(pairs[i], pairs[i + 1]);
                return true;
            }
            XmlNode node = CacheNode(mode, modeId, true);
            lock (node.OwnerDocument ?? (object)node)
                for (int i = 0; i + 1 < pairs.Length; i += 2)
                    Set(node, pairs[i], pairs[i + 1]);
            return true;
        }

        /// <summary>The CameraSettingsInfo of a mode in RecordingModesCache (Continuous, or &lt;Mode&gt;&lt;ID&gt;), created on demand.</summary>
        private XmlNode CacheNode(VCM_RecordingMode mode, string modeId, bool create)
        {
            lock (s_lock)
            {
                if (RecordingModesCache == null)
                {
                    if (!create)
                        return null;
                    XmlDocument d = new XmlDocument();
                    RecordingModesCache = d.AppendChild(d.CreateElement("RecordingModes"));
                }
                string name = mode == VCM_RecordingMode.RecMode_Plugin1 ? "Plugin" : mode.ToString();
                bool continuous = mode == VCM_RecordingMode.Continuous;
                string id = (modeId ?? string.Empty).Replace("'", "");
                XmlNode modeNode = RecordingModesCache.SelectSingleNode(continuous ? "descendant-or-self::Continuous" : "descendant-or-self::" + name + "[ID='" + id + "']");
                if (modeNode == null && create)
                {
                    XmlNode parent = RecordingModesCache is XmlDocument ? ((XmlDocument)RecordingModesCache).DocumentElement : RecordingModesCache;
                    modeNode = parent.AppendChild(parent.OwnerDocument.CreateElement(name));
                    if (!continuous)
                        Set(modeNode, "ID", modeId);
                }
                return modeNode == null ? null : create ? Child(modeNode, "CameraSettingsInfo") : modeNode.SelectSingleNode("CameraSettingsInfo");
            }
        }

        private static XmlElement Preset(StandInCamera cam, string presetId, string presetName)
        {
            return cam?.Capabilities.SelectNodes("descendant::Preset").OfType<XmlElement>()
                .FirstOrDefault(p => p.SelectSingleNode("PresetId")?.InnerText == presetId || (presetName != null && p.SelectSingleNode("PresetName")?.InnerText == presetName));
        }

        private static XmlNode Child(XmlNode parent, string name)
        {
            return parent.SelectSingleNode(name) ?? parent.AppendChild((parent.OwnerDocument ?? (XmlDocument)parent).CreateElement(name));
        }

        private static void Set(XmlNode parent, string name, string value) { Child(parent, name).InnerText = value ?? string.Empty; }

        private static IEnumerable<XmlElement> Leaves(XmlElement root)
        {
            return root.SelectNodes("descendant::*").OfType<XmlElement>().Where(e => !e.ChildNodes.OfType<XmlElement>().Any());
        }

        private static XmlElement Parse(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return null;
            XmlDocument d = new XmlDocument();
            try { d.LoadXml(xml); }
            catch (XmlException)
            {
                try { d.LoadXml("<Settings>" + xml + "</Settings>"); }
                catch (XmlException) { return null; }
            }
            return d.DocumentElement;
        }

        private static double Number(XmlNode parent, string name) { return Number(parent?.SelectSingleNode("descendant::" + name)?.InnerText, double.NaN); }

        private static double Number(string text, double fallback)
        {
            double v;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : fallback;
        }

        private static double Percent(string speed) { return Math.Max(0, Math.Min(100, Number(speed, 100))) / 100; }
        private static string Text(double v) { return double.IsNaN(v) ? string.Empty : v.ToString(CultureInfo.InvariantCulture); }
        private static string Escape(string s) { return System.Security.SecurityElement.Escape(s ?? string.Empty); }
    }
}
