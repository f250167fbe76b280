// Stand-in for the Viewer's missing configuration manager (VCM_ConfigMngr, see VcmConfigMngr.cs), cameras:
// camera and camera-server reads, the camera lists the Viewer binds to, changes to camera
// servers and the camera search, all against the group configuration (Configuration/CameraServerObject/Cameras/CameraObject).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using StandIn;

namespace VCM
{
    public partial class VCM_ConfigMngr
    {
        private readonly Dictionary<string, VCM_CameraData> m_camData = new Dictionary<string, VCM_CameraData>();
        private readonly HashSet<string> m_manualStarted = new HashSet<string>();
        private readonly HashSet<string> m_manualRecording = new HashSet<string>();
        private volatile bool m_findCameras;

        public List<VCM_CameraData> ObservableCameraCollection { get; } = new List<VCM_CameraData>();
        public ObservableCollection<VCM_CameraData> ObservableFilteredCameraCollection { get; } = new ObservableCollection<VCM_CameraData>();
        /// <summary>Cameras of the connected groups: /Cameras/Camera (ID, GroupId, CamServerID, CameraName, Host, Port, ...).</summary>
        public XmlDocument XmlCameras { get; private set; }
        public XmlDocument XmlStorageServers { get; private set; }
        public XmlDocument XmlUsers { get; private set; }
        /// <summary>Hosts of the cameras the add-camera dialogs are adding.</summary>
        public List<string> CamerasAdded { get; } = new List<string>();
        public Dictionary<string, bool> PrevCamHasTagsPermission { get; } = new Dictionary<string, bool>();
        /// <summary>The camera whose server was last removed.</summary>
        public string getCamIdForDelete { get; private set; }
        public bool IsRemoveCameraSender { get; set; }
        public bool IsRemovedUser { get; set; }

        internal XmlNode CameraNode(string ssgId, string camId)
        {
            return ConfigOf(ssgId)?.SelectSingleNode("CameraServerObject/Cameras/CameraObject[ID='" + (camId ?? "").Replace("'", "") + "']");
        }

        private static XmlNode ServerOf(XmlNode cam) { return cam?.ParentNode?.ParentNode; }

        public Collection<string> GetCameraIds(string ssgId)
        {
            XmlElement cfg = ConfigOf(ssgId);
            return cfg == null ? new Collection<string>() : IdsOf(cfg.SelectNodes("CameraServerObject/Cameras/CameraObject"));
        }

        public Collection<string> GetCameraIdsFromConfig(string ssgId) { return GetCameraIds(ssgId); }
        public int GetCameraCount(string ssgId) { return GetCameraIds(ssgId).Count; }
        public bool IsCamInSsg(string ssgId, string camId) { return CameraNode(ssgId, camId) != null; }
        public string GetCameraName(string ssgId, string camId) { return Text(CameraNode(ssgId, camId), "CameraName"); }
        public string GetSsgName(string ssgId) { return Text(ConfigOf(ssgId), "StorageServerGroupObject/StorageServerGroupName"); }
        public string GetCameraServerObjId(string ssgId, string camId) { return Text(ServerOf(CameraNode(ssgId, camId)), "ID"); }
        public string GetCameraHostNameOrIp(string ssgId, string csId) { return Text(ConfigOf(ssgId), "CameraServerObject[ID='" + csId + "']/Host"); }
        public bool CheckCameraServerSSL(string ssgId, string camId) { return Text(ServerOf(CameraNode(ssgId, camId)), "SSL") == "true"; }
        public bool IsCamServerEnabled(string ssgId, string camId) { return Text(ServerOf(CameraNode(ssgId, camId)), "Enabled") != "false"; }
        public XmlNode GetMotionSensorsNode(string ssgId, string camId) { return CameraNode(ssgId, camId)?.SelectSingleNode("MotionSensors"); }

        public VCM_CameraData GetCameraData(string ssgId, string camId)
        {
            VCM_CameraData data;
            lock (m_camData) { return m_camData.TryGetValue(ssgId + "/" + camId, out data) ? data : null; }
        }

        /// <summary>The camera's status from its CameraStatusObject; a disabled camera server makes it Disabled.</summary>
        public VCM_CameraStatusType GetCameraStatus(string ssgId, string camId)
        {
            XmlNode cam = CameraNode(ssgId, camId);
            if (cam == null) return VCM_CameraStatusType.NO_CAMERA;
            if (Text(ServerOf(cam), "Enabled") == "false") return VCM_CameraStatusType.Disabled;
            VCM_CameraStatusType status;
            return Enum.TryParse(Text(cam, "CameraStatusObject/CameraStatus"), out status) ? status : VCM_CameraStatusType.VCM_CAM_DISCONNECTED;
        }

        /// <summary>False for a camera in error, unlicensed or disabled.</summary>
        public bool CheckCamBasedOnStatusType(VCM_CameraStatusType status)
        {
            return status != VCM_CameraStatusType.ERR_CAMERA_STATUS && status != VCM_CameraStatusType.ERR_UNLICENSED && status != VCM_CameraStatusType.Disabled;
        }

        public bool IsCameraAlive(string ssgId, string camId)
        {
            VCM_CameraStatusType s = GetCameraStatus(ssgId, camId);
            return s == VCM_CameraStatusType.StatusIdle || s == VCM_CameraStatusType.StatusMonitoring || s == VCM_CameraStatusType.StatusRecording;
        }

        public bool IsCamStatusDisabled(string ssgId, string camId) { return GetCameraStatus(ssgId, camId) == VCM_CameraStatusType.Disabled; }
        public bool IsCamStatusUnlicensed(string ssgId, string camId) { return GetCameraStatus(ssgId, camId) == VCM_CameraStatusType.ERR_UNLICENSED; }

        // ---- tags (StorageServerGroupObject/Keywords/Keyword{ID,Name}; a camera holds Keywords/KeywordRef) ----

        public string TransformKeywordRefToName(string ssgId, string keywordRef)
        {
            return Text(ConfigOf(ssgId), "StorageServerGroupObject/Keywords/Keyword[ID='" + keywordRef + "']/Name");
        }

        /// <summary>The ID of the named tag; a new tag gets a new ID in the group's tag list.</summary>
        public string TransformKeywordNameToRef(string ssgId, string keywordName)
        {
            string name = (keywordName ?? "").Trim();
            XmlElement cfg0 = ConfigOf(ssgId);
            if (cfg0 == null) return string.Empty;
            foreach (XmlNode k in cfg0.SelectNodes("StorageServerGroupObject/Keywords/Keyword"))
                if (string.Equals(Text(k, "Name").Trim(), name, StringComparison.OrdinalIgnoreCase)) return Text(k, "ID");
            string id = "K" + NextId(ConfigOf(ssgId), "StorageServerGroupObject/Keywords/Keyword");
            Change(ssgId, cfg =>
            {
                XmlNode list = cfg.SelectSingleNode("StorageServerGroupObject/Keywords") ?? cfg.SelectSingleNode("StorageServerGroupObject").AppendChild(cfg.OwnerDocument.CreateElement("Keywords"));
                XmlNode k = list.AppendChild(cfg.OwnerDocument.CreateElement("Keyword"));
                Add(k, "ID", id); Add(k, "Name", name);
                return true;
            });
            Fire("ConfigNotify", ssgId, ssgId, VCM_UpdateType.TYPE_GROUP_TAG_MODIFIED);
            return id;
        }

        public Collection<string> GetCameraTags(string ssgId, string camId)
        {
            Collection<string> tags = new Collection<string>();
            XmlNode cam = CameraNode(ssgId, camId);
            if (cam != null)
                foreach (XmlNode r in cam.SelectNodes("Keywords/KeywordRef"))
                {
                    string name = TransformKeywordRefToName(ssgId, r.InnerText.Trim());
                    if (name.Length > 0) tags.Add(name);
                }
            return tags;
        }

        public Collection<VCM_TagData> GetTagList(string ssgId)
        {
            Collection<VCM_TagData> tags = new Collection<VCM_TagData>();
            XmlElement cfg = ConfigOf(ssgId);
            if (cfg != null)
                foreach (XmlNode k in cfg.SelectNodes("StorageServerGroupObject/Keywords/Keyword"))
                {
                    string id = Text(k, "ID");
                    tags.Add(new VCM_TagData { TagId = id, TagName = Text(k, "Name"), TagUsageCount = cfg.SelectNodes("CameraServerObject/Cameras/CameraObject[Keywords/KeywordRef='" + id + "']").Count });
                }
            return tags;
        }

        // ---- pan/tilt and zoom speed kept per camera (CameraObject/PTSpeed, ZoomSpeed) ----

        public string GetPTSpeed(string ssgId, string camId, bool isAdvancedSettings) { return Text(CameraNode(ssgId, camId), "PTSpeed"); }
        public string GetZoomSpeed(string ssgId, string camId, bool isAdvancedSettings) { return Text(CameraNode(ssgId, camId), "ZoomSpeed"); }
        public void SetPTSpeed(string ssgId, string camId, string speed) { SetCameraValue(ssgId, camId, "PTSpeed", speed); }
        public void SetZoomSpeed(string ssgId, string camId, string speed) { SetCameraValue(ssgId, camId, "ZoomSpeed", speed); }

        private void SetCameraValue(string ssgId, string camId, string name, string value)
        {
            if (Change(ssgId, cfg => Set(cfg.SelectSingleNode("CameraServerObject/Cameras/CameraObject[ID='" + camId + "']"), name, value)))
                Fire("Config", ssgId, camId, VCM_UpdateType.SENDPTZSTATUS);
        }

        // ---- operator-triggered (manual) recording ----

        /// <summary>Asks the group to record the camera for the given number of seconds (none: the viewer setting); the
        /// camera shows Recording meanwhile, and the group keeps what it recorded unless the camera was recording already.</summary>
        public bool StartOperatorTriggeredRecording(string ssgId, string camId, string duration)
        {
            if (!HasPermissionForCamera(ssgId, camId, VCM_PermissionType.RecordNow) || !IsCameraAlive(ssgId, camId)) return false;
            double seconds;
            if (!double.TryParse(duration, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds) || seconds <= 0)
                double.TryParse(ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(ViewerComm.CMN.keyWords.CONFIG_DURATION),
                    System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds);
            TimeSpan span = TimeSpan.FromSeconds(seconds > 0 ? seconds : 60);
            string key = ssgId + "/" + camId;
            VCM_CameraStatusType before = GetCameraStatus(ssgId, camId);
            StandInGroup group = StandInServer.FindById(ssgId);
            DateTime startUtc = group.UtcNow;
            lock (m_manualRecording) m_manualRecording.Add(key);
            SetCameraStatus(ssgId, camId, VCM_CameraStatusType.StatusRecording);
            Fire("ManualStarted", ssgId, camId, false, false);
            System.Threading.Timer timer = null;
            timer = new System.Threading.Timer(_ =>
            {
                lock (m_manualRecording) { m_manualRecording.Remove(key); m_manualStarted.Remove(key); }
                SetCameraStatus(ssgId, camId, before);
                if (before != VCM_CameraStatusType.StatusRecording) group.AddRecording(camId, startUtc, group.UtcNow);
                Fire("Ending" + key);
                Fire("ManualStarted", ssgId, camId, false, true);
                timer.Dispose();
            }, null, span, System.Threading.Timeout.InfiniteTimeSpan);
            return true;
        }

        /// <summary>Records every camera the user may record, for the given seconds or the viewer's manual-recording duration
        /// (thread-pool entry).</summary>
        public void StartOperatorTriggeredRecordingForAll(object state)
        {
            foreach (VCM_CameraData cam in ObservableCameraCollection.ToArray())
            {
                bool ok = StartOperatorTriggeredRecording(cam.GroupId, cam.CamId, state as string);
                Fire("ManualStarting", cam.GroupId, cam.CamId, !ok);
            }
        }

        /// <summary>Marks that this viewer is starting a manual recording (hasFailed false, before it starts) or has failed
        /// to start it (true).</summary>
        public void StartingManualRecording(string ssgId, string camId, bool hasFailed)
        {
            lock (m_manualRecording) { if (!hasFailed) m_manualStarted.Add(ssgId + "/" + camId); else m_manualStarted.Remove(ssgId + "/" + camId); }
            Fire("ManualStarting", ssgId, camId, hasFailed);
        }

        public bool HasStartedManualRecording(string ssgId, string camId) { lock (m_manualRecording) return m_manualStarted.Contains(ssgId + "/" + camId); }
        public bool IsManuallyRecording(string ssgId, string camId) { lock (m_manualRecording) return m_manualRecording.Contains(ssgId + "/" + camId); }
        public bool GetIsEndingManual(string ssgId, string camId) { return !IsManuallyRecording(ssgId, camId) && HasStartedManualRecording(ssgId, camId); }

        internal void SetCameraStatus(string ssgId, string camId, VCM_CameraStatusType status)
        {
            if (Change(ssgId, cfg =>
            {
                XmlNode cam = cfg.SelectSingleNode("CameraServerObject/Cameras/CameraObject[ID='" + camId + "']");
                XmlNode so = cam?.SelectSingleNode("CameraStatusObject") ?? cam?.AppendChild(cfg.OwnerDocument.CreateElement("CameraStatusObject"));
                return Set(so, "CameraStatus", status.ToString());
            }))
            {
                Fire("CamStatus", ssgId, camId, status);
                Fire("CamStatusChange", ssgId, camId, status);
                Fire("Config", ssgId, camId, VCM_UpdateType.StatusChange);
                Fire("Camera", ssgId, new Collection<string> { camId }, VCM_UpdateType.StatusChange, false);
            }
        }

        // ---- adding and removing camera servers ----

        /// <summary>Adds a camera server with its camera when the group's network answers at its host (the stand-in group's
        /// Discoverable list) with those credentials; reports the outcome through the add-camera callbacks.</summary>
        public void AddCameraServer(string ssgId, VCM_CameraServer server, VCM_Camera camera)
        {
            VCM_ProtocolError error = VCM_ProtocolError.VCM_NO_ERROR;
            XmlNode found = FindDiscoverable(ssgId, server.Host, server.Port);
            XmlElement cfg = ConfigOf(ssgId);
            if (cfg == null || found == null) error = VCM_ProtocolError.PROTOCOL_COULD_NOT_CONNECT;
            else if (!HasPermission(ssgId, VCM_PermissionType.CAM_SERVER_ADD)) error = VCM_ProtocolError.PROTOCOL_CONFIGURATION_CANNOT_ADD_SERVER;
            else if (ServerAt(cfg, server.Host, server.Port) != null) error = VCM_ProtocolError.PROTOCOL_CONFIGURATION_DUPLICATE_SERVER;
            else if (((XmlElement)found).GetAttribute("user") != server.User || ((XmlElement)found).GetAttribute("password") != server.Password)
                error = VCM_ProtocolError.HttpAuthenticationFailure;
            if (error != VCM_ProtocolError.VCM_NO_ERROR)
            {
                Fire("AddCamStatus", ssgId, string.Empty, false, error);
                return;
            }
            XmlElement f = (XmlElement)found;
            string csId = NextId(cfg, "CameraServerObject").ToString();
            string camId = csId + ".1";
            Collection<string> refs = new Collection<string>();
            foreach (string tag in camera.Keywords) refs.Add(TransformKeywordNameToRef(ssgId, tag));
            Change(ssgId, c =>
            {
                XmlNode cs = c.AppendChild(c.OwnerDocument.CreateElement("CameraServerObject"));
                Add(cs, "ID", csId); Add(cs, "Host", server.Host); Add(cs, "Port", server.Port); Add(cs, "User", server.User);
                Add(cs, "Password", EncodePassword(server.Password)); Add(cs, "SSL", server.SSL ?? "false"); Add(cs, "Enabled", "true");
                Add(cs, "CameraServerType", f.GetAttribute("model"));
                XmlNode cam = cs.AppendChild(c.OwnerDocument.CreateElement("Cameras")).AppendChild(c.OwnerDocument.CreateElement("CameraObject"));
                Add(cam, "ID", camId);
                Add(cam, "CameraName", string.IsNullOrEmpty(camera.Name) ? f.GetAttribute("name") : camera.Name);
                XmlNode kw = cam.AppendChild(c.OwnerDocument.CreateElement("Keywords"));
                foreach (string r in refs) Add(kw, "KeywordRef", r);
                Add(cam.AppendChild(c.OwnerDocument.CreateElement("CameraStatusObject")), "CameraStatus", VCM_CameraStatusType.StatusMonitoring.ToString());
                cam.AppendChild(c.OwnerDocument.CreateElement("Schedules"));
                return true;
            });
            Collection<string> camIds = new Collection<string> { camId };
            Fire("AddCamStatus", ssgId, csId, true, VCM_ProtocolError.VCM_NO_ERROR);
            Fire("AddCamSuccess", ssgId, server.Host);
            NotifyCameras(ssgId, csId, camIds, true);
            int max = int.Parse(Text(cfg, "StorageServerGroupObject/MaxCamerasForClient") is string m && m.Length > 0 ? m : "0");
            if (max > 0 && GetCameraCount(ssgId) >= max) Fire("MaxCams", ssgId, GetCameraCount(ssgId) > max);
        }

        /// <summary>Tells the clients about cameras added to or removed from a camera server.</summary>
        private void NotifyCameras(string ssgId, string csId, Collection<string> camIds, bool added)
        {
            Fire("Config", ssgId, csId, added ? VCM_UpdateType.CAM_SERVER_ADDED : VCM_UpdateType.CAM_SERVER_REMOVED);
            if (added) Fire("Config", ssgId, csId, VCM_UpdateType.UPDATE_CONFIG_NEW);
            foreach (string camId in camIds)
            {
                Fire("Config", ssgId, camId, added ? VCM_UpdateType.AddCamera : VCM_UpdateType.DeleteCamera);
                if (!added) Fire("Config", ssgId, camId, VCM_UpdateType.kModified);
                Fire("ConfigNotify", ssgId, camId, VCM_UpdateType.TYPE_CAMERA);
            }
            Fire("CamServer", ssgId, csId, camIds, added ? VCM_UpdateType.ADDED : VCM_UpdateType.CAM_SERVER_REMOVED);
            Fire("Camera", ssgId, camIds, added ? VCM_UpdateType.AddCamera : VCM_UpdateType.DeleteCamera, added);
            Fire("ConfigNotify", ssgId, ssgId, VCM_UpdateType.TYPE_GROUP_TAG_MODIFIED);
        }

        // ---- finding cameras on the group's network ----

        private static XmlNode ServerAt(XmlNode cfg, string host, string port)
        {
            return cfg?.SelectNodes("CameraServerObject").Cast<XmlNode>().FirstOrDefault(cs =>
                string.Equals(Text(cs, "Host"), host, StringComparison.OrdinalIgnoreCase) && (string.IsNullOrEmpty(port) || Text(cs, "Port") == port));
        }

        private XmlNode FindDiscoverable(string ssgId, string host, string port)
        {
            StandInGroup g = StandInServer.FindById(ssgId);
            if (g == null) return null;
            foreach (XmlElement c in g.DiscoverableCameras)
                if (string.Equals(c.GetAttribute("host"), host, StringComparison.OrdinalIgnoreCase) && (string.IsNullOrEmpty(port) || c.GetAttribute("port") == port))
                    return c;
            return null;
        }

        /// <summary>Reports, one by one, the cameras the connected groups' networks answer for (Discoverable/Camera), marking
        /// those already registered.</summary>
        public void StartFindCamera()
        {
            m_findCameras = true;
            List<string> ssgIds;
            ssgIds = XmlConfigDOM.DocumentElement.SelectNodes("Configuration/StorageServerGroupObject/ID").Cast<XmlNode>().Select(n => n.InnerText).ToList();
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                foreach (string ssgId in ssgIds)
                {
                    StandInGroup g = StandInServer.FindById(ssgId);
                    if (g == null) continue;
                    foreach (XmlElement c in g.DiscoverableCameras)
                    {
                        if (!m_findCameras) return;
                        Fire("FindCamera", new VCM_FoundCameraInfo
                        {
                            Host = c.GetAttribute("host"), Port = c.GetAttribute("port"), Model = c.GetAttribute("model"),
                            CameraNameEng = c.GetAttribute("name"), CameraNameJpn = c.GetAttribute("nameJpn"),
                            Registered = ServerAt(ConfigOf(ssgId), c.GetAttribute("host"), c.GetAttribute("port")) != null
                        });
                    }
                }
            });
        }

        public void StopFindCamera() { m_findCameras = false; }

        /// <summary>Shows the camera-not-found message through the registered callback.</summary>
        public void DisplayCameraNameNotFoundMessage() { Fire("CamNotFound"); }

        public void SavePreviousHasCamTagsPermission(string ssgId)
        {
            Collection<string> tags = GetPermittedTags(ssgId);
            foreach (string camId in GetCameraIds(ssgId)) PrevCamHasTagsPermission[camId] = HasPermittedTags(tags, ssgId, camId);
        }

        // ---- lists derived from the configuration ----

        private static readonly Dictionary<string, string> s_statusWords = new Dictionary<string, string>
        {
            { "StatusRecording", "Recording" }, { "StatusMonitoring", "Monitoring" }, { "StatusConnecting", "Connecting" },
            { "CAMERA_STARTING", "Connecting" }, { "StatusIdle", "Idle" }, { "Disabled", "Disabled" },
            { "ERR_CAMERA_STATUS", "Error" }, { "ERR_UNLICENSED", "Unlicensed" }
        };

        /// <summary>Rebuilds the camera, storage-server and user lists from the client copy (on the Viewer's dispatcher).</summary>
        private void RebuildLists()
        {
            System.Windows.Threading.Dispatcher disp = Dispatcher;
            if (disp != null && !disp.CheckAccess()) { disp.BeginInvoke(new Action(RebuildLists)); return; }
            {
                XmlElement cams = XmlCameras.DocumentElement, sss = XmlStorageServers.DocumentElement, users = XmlUsers.DocumentElement;
                cams.RemoveAll(); sss.RemoveAll(); users.RemoveAll();
                HashSet<string> seen = new HashSet<string>();
                foreach (XmlNode cfg in XmlConfigDOM.DocumentElement.SelectNodes("Configuration"))
                {
                    string ssgId = Text(cfg, "StorageServerGroupObject/ID"), ssgName = Text(cfg, "StorageServerGroupObject/StorageServerGroupName");
                    foreach (XmlNode cam in cfg.SelectNodes("CameraServerObject/Cameras/CameraObject"))
                    {
                        XmlNode cs = ServerOf(cam);
                        string camId = Text(cam, "ID"), status = GetCameraStatus(ssgId, camId).ToString(), word;
                        word = s_statusWords.TryGetValue(status, out word) ? word : status;
                        Collection<string> tags = GetCameraTags(ssgId, camId);
                        XmlNode row = cams.AppendChild(XmlCameras.CreateElement("Camera"));
                        Add(row, "ID", camId); Add(row, "GroupId", ssgId); Add(row, "GroupName", ssgName); Add(row, "CamServerID", Text(cs, "ID"));
                        Add(row, "CameraName", Text(cam, "CameraName")); Add(row, "CameraServerType", Text(cs, "CameraServerType"));
                        Add(row, "Host", Text(cs, "Host")); Add(row, "Port", Text(cs, "Port")); Add(row, "CameraStatus", word);
                        XmlNode kw = row.AppendChild(XmlCameras.CreateElement("Keywords"));
                        foreach (string t in tags) Add(kw, "Keyword", t);
                        foreach (string n in new[] { "DesiredFps", "ActualFps", "Receive", "Write" }) Add(row, n, Text(cam, "Statistics/" + n));
                        Add(row, "Header", "false");

                        string key = ssgId + "/" + camId;
                        seen.Add(key);
                        VCM_CameraData d;
                        lock (m_camData) if (!m_camData.TryGetValue(key, out d)) m_camData[key] = d = new VCM_CameraData { CamId = camId, GroupId = ssgId };
                        d.GroupName = ssgName; d.CameraName = Text(cam, "CameraName"); d.CamStatus = word; d.Keywords = tags;
                        d.Host = Text(cs, "Host"); d.Port = Text(cs, "Port"); d.CameraServerType = Text(cs, "CameraServerType");
                        d.DesiredFps = Text(cam, "Statistics/DesiredFps"); d.ActualFps = Text(cam, "Statistics/ActualFps");
                        d.ReceiveKbps = Text(cam, "Statistics/Receive"); d.WriteKbps = Text(cam, "Statistics/Write");
                        d.Changed(null);
                        if (!ObservableCameraCollection.Contains(d)) ObservableCameraCollection.Add(d);
                        bool visible = HasPermissionForCamera(ssgId, camId, VCM_PermissionType.LiveViewing);
                        if (visible && !ObservableFilteredCameraCollection.Contains(d))
                        {
                            ObservableFilteredCameraCollection.Add(d);
                            Fire("CollectionUpdated", VCM_CameraCollectionPropertyType.FilteredList_AddCamera, d);
                        }
                        else if (!visible && ObservableFilteredCameraCollection.Remove(d))
                            Fire("CollectionUpdated", VCM_CameraCollectionPropertyType.FilteredList_RemoveCamera, d);
                    }
                    foreach (XmlNode ss in cfg.SelectNodes("StorageServerGroupObject/StorageServers/StorageServerObject"))
                    {
                        XmlNode row = sss.AppendChild(XmlStorageServers.CreateElement("StorageServer"));
                        Add(row, "ID", Text(ss, "ID")); Add(row, "GroupId", ssgId); Add(row, "Host", Text(ss, "Host")); Add(row, "Group", ssgName);
                        foreach (string n in new[] { "Status", "CPUUsage", "TotalRecordingRate", "TotalPlaybackRate" }) Add(row, n, Text(ss, "StorageServerStatusObject/" + n));
                        foreach (XmlNode u in ss.SelectNodes("StorageServerStatusObject/LoggedInUsers/UserDetails"))
                        {
                            XmlNode urow = users.AppendChild(XmlUsers.CreateElement("User"));
                            foreach (string n in new[] { "UserName", "GroupName", "Host", "ClientType", "ClientVersion", "UserStatus" }) Add(urow, n, Text(u, n));
                            Add(urow, "SSName", Text(ss, "Host")); Add(urow, "SSGName", ssgName);
                        }
                    }
                }
                foreach (VCM_CameraData d in ObservableCameraCollection.ToArray())
                {
                    if (seen.Contains(d.GroupId + "/" + d.CamId)) continue;
                    ObservableCameraCollection.Remove(d);
                    lock (m_camData) m_camData.Remove(d.GroupId + "/" + d.CamId);
                    if (ObservableFilteredCameraCollection.Remove(d))
                        Fire("CollectionUpdated", VCM_CameraCollectionPropertyType.FilteredList_RemoveCamera, d);
                }
            }
        }

        // ---- small XML helpers ----

        internal static XmlNode Add(XmlNode parent, string name, string text)
        {
            XmlNode n = parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            n.InnerText = text ?? string.Empty;
            return n;
        }

        internal static bool Set(XmlNode parent, string name, string text)
        {
            if (parent == null) return false;
            XmlNode n = parent.SelectSingleNode(name) ?? parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            n.InnerText = text ?? string.Empty;
            return true;
        }

        /// <summary>One more than the largest number among the IDs (their last run of digits) of the nodes found.</summary>
        internal static int NextId(XmlNode root, string xpath)
        {
            int max = 0;
            if (root != null)
                foreach (XmlNode n in root.SelectNodes(xpath))
                {
                    string id = new string(Text(n, "ID").Reverse().SkipWhile(ch => !char.IsDigit(ch)).TakeWhile(char.IsDigit).Reverse().ToArray());
                    int v;
                    if (int.TryParse(id, out v) && v > max) max = v;
                }
            return max + 1;
        }
    }
}
