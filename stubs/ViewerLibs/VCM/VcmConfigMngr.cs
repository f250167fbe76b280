// Stand-in for the Viewer's missing configuration manager (VCM_ConfigMngr). It keeps the client copy of each
// connected group's configuration (XmlConfigDOM: /ConfigManager/Configuration per group) taken from the in-process
// stand-in storage server group (StandIn/VcmPart.cs, data/standin.xml), writes changes to both, and calls the
// registered callbacks on the Dispatcher the Viewer hands in.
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
        private static VCM_ConfigMngr s_instance;
        private static readonly object s_instLock = new object();
        private readonly object m_lock = new object();
        private readonly Dictionary<string, List<Delegate>> m_callbacks = new Dictionary<string, List<Delegate>>();
        private readonly HashSet<string> m_pending = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private VCM_ConfigMngr()
        {
            XmlConfigDOM = new XmlDocument();
            XmlConfigDOM.AppendChild(XmlConfigDOM.CreateElement("ConfigManager"));
            NsMngr = new XmlNamespaceManager(XmlConfigDOM.NameTable);
            XmlCameras = NewListDocument("Cameras");
            XmlStorageServers = NewListDocument("StorageServers");
            XmlUsers = NewListDocument("Users");
            NsMngr.AddNamespace("nvr", "http://www.vendor.example/ns/networkcamera/WebviewNVR");
            StandInServer.GroupConnected += OnGroupConnected;
            StandInServer.GroupDisconnected += g => RemoveSsgConfig(g.Id);
            StandInServer.OpaqueDataChanged += (ssgId, item, change) => Fire("Opaque", ssgId, item, change == "Added"
                ? VCM_UpdateType.VCM_UPDATE_TYPE_OPQ_DATA_ADDED : change == "Removed" ? VCM_UpdateType.Removed : VCM_UpdateType.VCM_UPDATE_TYPE_OPQ_DATA_MODIFIED);
        }

        public static VCM_ConfigMngr GetInstance()
        {
            lock (s_instLock) { return s_instance ?? (s_instance = new VCM_ConfigMngr()); }
        }

        public static void ReleaseInstance()
        {
            lock (s_instLock)
            {
                if (s_instance != null) StandInServer.GroupConnected -= s_instance.OnGroupConnected;
                s_instance = null;
            }
        }

        /// <summary>The Viewer's UI dispatcher; every callback runs on it.</summary>
        public System.Windows.Threading.Dispatcher Dispatcher { get; set; }

        /// <summary>Client copy of the connected groups' configuration: /ConfigManager/Configuration/StorageServerGroupObject.</summary>
        public XmlDocument XmlConfigDOM { get; private set; }
        public XmlNamespaceManager NsMngr { get; private set; }

        /// <summary>Held while a connection applies its buffered configuration updates.</summary>
        public object LockConfigUpdateBuffer { get; } = new object();

        // ---- callbacks -------------------------------------------------------------------------------------------

        private void AddCb(string kind, Delegate cb)
        {
            if (cb == null) return;
            lock (m_callbacks)
            {
                List<Delegate> list;
                if (!m_callbacks.TryGetValue(kind, out list)) m_callbacks[kind] = list = new List<Delegate>();
                if (!list.Contains(cb)) list.Add(cb);
            }
        }

        private void RemoveCb(string kind, Delegate cb)
        {
            lock (m_callbacks)
            {
                List<Delegate> list;
                if (m_callbacks.TryGetValue(kind, out list))
                {
                    if (cb == null) list.Clear(); else list.Remove(cb);
                }
            }
        }

        /// <summary>Calls every callback of a kind with the arguments, on the Viewer's dispatcher when it has one.</summary>
        private void Fire(string kind, params object[] args)
        {
            Delegate[] targets;
            lock (m_callbacks)
            {
                List<Delegate> list;
                if (!m_callbacks.TryGetValue(kind, out list) || list.Count == 0) return;
                targets = list.ToArray();
            }
            foreach (Delegate d in targets)
            {
                System.Windows.Threading.Dispatcher disp = Dispatcher;
                if (disp != null)
                    disp.BeginInvoke(d, args);
                else
                    d.DynamicInvoke(args);
            }
        }

        public void RegisterClient(ConfigUpdateCallback cb) { AddCb("Config", cb); }
        public void UnregisterClient(ConfigUpdateCallback cb) { RemoveCb("Config", cb); }
        public void RegisterForConfigUpdateWithNotify(ConfigUpdateWithNotifyCallback cb) { AddCb("ConfigNotify", cb); }
        public void UnregisterForConfigUpdateWithNotify(ConfigUpdateWithNotifyCallback cb) { RemoveCb("ConfigNotify", cb); }
        public void RegisterForNotifyConfigUpdate(NotifyConfigUpdateFromExternal cb) { AddCb("External", cb); }
        public void UnregisterForNotifyConfigUpdate(NotifyConfigUpdateFromExternal cb) { RemoveCb("External", cb); }
        public void RegisterForInitialConfig(InitialConfigLoadedCallback cb) { AddCb("Initial", cb); }
        public void UnregisterForInitialConfig(InitialConfigLoadedCallback cb) { RemoveCb("Initial", cb); }
        public void RegisterForPermissions(PermissionUpdateCallback cb) { AddCb("Perm", cb); }
        public void UnregisterForPermissions(PermissionUpdateCallback cb) { RemoveCb("Perm", cb); }
        public void RegisterForSpecificPermissions(PermissionSpecificUpdateCallback cb) { AddCb("PermSpecific", cb); }
        public void UnregisterForSpecificPermissions(PermissionSpecificUpdateCallback cb) { RemoveCb("PermSpecific", cb); }
        public void RegisterForCamStatus(CameraStatusUpdateCallback cb) { AddCb("CamStatus", cb); }
        public void UnregisterForCamStatus(CameraStatusUpdateCallback cb) { RemoveCb("CamStatus", cb); }
        public void RegisterForCamStatusChange(CameraStatusUpdateCallback cb) { AddCb("CamStatusChange", cb); }
        public void UnregisterForCamStatusChange(CameraStatusUpdateCallback cb) { RemoveCb("CamStatusChange", cb); }
        public void RegisterForCamServer(CamServerUpdateCallback cb) { AddCb("CamServer", cb); }
        public void UnregisterForCamServer(CamServerUpdateCallback cb) { RemoveCb("CamServer", cb); }
        public void RegisterForCamera(CameraUpdateCallback cb) { AddCb("Camera", cb); }
        public void RegisterForOpaqueData(OpaqueDataUpdateCallback cb) { AddCb("Opaque", cb); }
        public void UnregisterForOpaqueData(OpaqueDataUpdateCallback cb) { RemoveCb("Opaque", cb); }
        public void RegisterForUpdateTagName(UpdateTagNameCallback cb) { AddCb("TagName", cb); }
        public void UnregisterForUpdateTagName(UpdateTagNameCallback cb) { RemoveCb("TagName", cb); }
        public void RegisterForAddCameraStatus(AddCameraStatusUpdateCallback cb) { AddCb("AddCamStatus", cb); }
        public void UnregisterForAddCameraStatus(AddCameraStatusUpdateCallback cb) { RemoveCb("AddCamStatus", cb); }
        public void RegisterForAddCameraSuccess(AddCameraSuccessCallback cb) { AddCb("AddCamSuccess", cb); }
        public void UnregisterForAddCameraSuccess() { RemoveCb("AddCamSuccess", null); }
        public void RegisterForUserGroupUpdate(UpdateUserGroupCallback cb) { AddCb("UserGroup", cb); }
        public void UnregisterForUserGroupUpdate(UpdateUserGroupCallback cb) { RemoveCb("UserGroup", cb); }
        public void RegisterForSsgStatus(SsgStatusUpdateCallback cb) { AddCb("SsgStatus", cb); }
        public void UnregisterForSsgStatus(SsgStatusUpdateCallback cb) { RemoveCb("SsgStatus", cb); }
        public void RegisterForFindCamera(FindCameraUpdateCallback cb) { AddCb("FindCamera", cb); }
        public void UnregisterForFindCamera(FindCameraUpdateCallback cb) { RemoveCb("FindCamera", cb); }
        public void RegisterForNetworkDrive(NetworkDriveUpdateCallback cb) { AddCb("NetDrive", cb); }
        public void UnregisterForNetworkDrive(NetworkDriveUpdateCallback cb) { RemoveCb("NetDrive", cb); }
        public void RegisterForNetworkDriveRemoval(NetworkDriveRemovalCallback cb) { AddCb("NetDriveRemoval", cb); }
        public void UnregisterForNetworkDriveRemoval(NetworkDriveRemovalCallback cb) { RemoveCb("NetDriveRemoval", cb); }
        public void RegisterForObservableCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventHandler cb) { ObservableFilteredCameraCollection.CollectionChanged += cb; }
        public void UnregisterForObservableCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventHandler cb) { ObservableFilteredCameraCollection.CollectionChanged -= cb; }
        public void RegisterForObservableCollectionUpdated(CameraCollectionUpdatedCallback cb) { AddCb("CollectionUpdated", cb); }
        public void UnregisterForObservableCollectionUpdated(CameraCollectionUpdatedCallback cb) { RemoveCb("CollectionUpdated", cb); }
        public void RegisterForRemoveSchedUpdate(RemoveSchedUpdateCallback cb) { AddCb("RemoveSched", cb); }
        public void UnregisterForRemoveSchedUpdate(RemoveSchedUpdateCallback cb) { RemoveCb("RemoveSched", cb); }
        public void RegisterForSchedTypes(SchedTypesUpdateCallback cb) { AddCb("SchedTypes", cb); }
        public void UnregisterForSchedTypes(SchedTypesUpdateCallback cb) { RemoveCb("SchedTypes", cb); }
        public void RegisterForSchedules(SchedulesUpdateCallback cb) { AddCb("Schedules", cb); }
        public void UnregisterForSchedules(SchedulesUpdateCallback cb) { RemoveCb("Schedules", cb); }
        public void RegisterForContinuousRecordingStatus(ContinuousRecordingStatusCallback cb) { AddCb("ContRec", cb); }
        public void UnregisterForContinuousRecordingStatus(ContinuousRecordingStatusCallback cb) { RemoveCb("ContRec", cb); }
        public void RegisterForDisplayCameraNotFoundMessage(DisplayCameraNotFoundCallback cb) { AddCb("CamNotFound", cb); }
        public void UnRegisterForDisplayCameraNotFoundMessage(DisplayCameraNotFoundCallback cb) { RemoveCb("CamNotFound", cb); }
        public void RegisterForMaxCamerasReached(MaxCamerasForClientReachedCallback cb) { AddCb("MaxCams", cb); }
        public void UnregisterForMaxCamerasReached(MaxCamerasForClientReachedCallback cb) { RemoveCb("MaxCams", cb); }
        public void RegisterForEmailNotificationUpdate(EmailNotificationUpdateCallback cb) { AddCb("Email", cb); }
        public void UnregisterForEmailNotificationUpdate(EmailNotificationUpdateCallback cb) { RemoveCb("Email", cb); }
        public void RegisterForBackupUpdateStatus(UpdateBackupStatusCallback cb) { AddCb("Backup", cb); }
        public void UnregisterForBackupUpdateStatus(UpdateBackupStatusCallback cb) { RemoveCb("Backup", cb); }
        public void RegisterForAdvSSGSettingsUpdateStatus(UpdateAdvSSGSettingsCallback cb) { AddCb("AdvSsg", cb); }
        public void UnregisterForAdvSSGSettingsUpdateStatus(UpdateAdvSSGSettingsCallback cb) { RemoveCb("AdvSsg", cb); }
        public void RegisterForStorageServerGroupListUpdate(StorageServerGroupListUpdateCallback cb) { AddCb("SsgList", cb); }
        public void UnregisterForStorageServerGroupListUpdate(StorageServerGroupListUpdateCallback cb) { RemoveCb("SsgList", cb); }
        public void RegisterForManualRecordingStarted(ManualRecordingStartedCallback cb) { AddCb("ManualStarted", cb); }
        public void UnregisterForManualRecordingStarted(ManualRecordingStartedCallback cb) { RemoveCb("ManualStarted", cb); }
        public void RegisterForManualRecordingStarting(ManualRecordingStartingCallback cb) { AddCb("ManualStarting", cb); }
        public void UnregisterForManualRecordingStarting(ManualRecordingStartingCallback cb) { RemoveCb("ManualStarting", cb); }
        public void RegisterEndingManualNotifyCallback(string ssgId, string camId, EndingManualNotifyCallback cb) { AddCb("Ending" + ssgId + "/" + camId, cb); }
        public void UnregisterEndingManualNotifyCallback(string ssgId, string camId, EndingManualNotifyCallback cb) { RemoveCb("Ending" + ssgId + "/" + camId, cb); }

        // ---- the groups' configuration ---------------------------------------------------------------------------

        /// <summary>Runs a change of the client copy on the Viewer's UI thread (its lists and views are bound to it): at once
        /// when already there or without a dispatcher, else through Invoke (or BeginInvoke when asked not to wait).</summary>
        private void OnUi(Action action, bool wait = true)
        {
            System.Windows.Threading.Dispatcher disp = Dispatcher;
            if (disp == null || disp.CheckAccess()) action();
            else if (wait) disp.Invoke(action, new object[0]);
            else disp.BeginInvoke(action, new object[0]);
        }

        private XmlElement Loaded(string ssgId)
        {
            return (XmlElement)XmlConfigDOM.DocumentElement.SelectSingleNode("Configuration[StorageServerGroupObject/ID='" + (ssgId ?? "").Replace("'", "") + "']");
        }

        /// <summary>The group's Configuration element in the client copy, loading it from the stand-in group when the
        /// Viewer first asks for a group it is connected to (null for a group not connected).</summary>
        internal XmlElement ConfigOf(string ssgId)
        {
            if (string.IsNullOrEmpty(ssgId)) return null;
            XmlElement cfg = Loaded(ssgId);
            StandInGroup group = cfg == null ? StandInServer.FindById(ssgId) : null;
            if (cfg != null || group == null || !group.IsConnected || group.Configuration == null) return cfg;
            OnUi(() =>
            {
                if (Loaded(ssgId) != null) return;
                lock (m_lock) XmlConfigDOM.DocumentElement.AppendChild(XmlConfigDOM.ImportNode(group.Configuration, true));
                RebuildLists();
            });
            return Loaded(ssgId);
        }

        /// <summary>The group's Configuration element (StorageServerGroupObject, CameraServerObject, GroupObject,
        /// UserObject, SpecialDayObject children) in the client copy, or null.</summary>
        public XmlNode GetSsgConfigNode(string ssgId)
        {
            return ConfigOf(ssgId);
        }

        /// <summary>Applies one change to the stand-in group's Configuration and to the client copy (on the UI thread), then
        /// refreshes the derived lists; false when the group is unknown or not loaded.</summary>
        private bool Change(string ssgId, Func<XmlElement, bool> change)
        {
            XmlElement server = StandInServer.FindById(ssgId)?.Configuration;
            if (ConfigOf(ssgId) == null || server == null) return false;
            bool ok;
            lock (m_lock) ok = change(server);
            if (ok) OnUi(() => { XmlElement client = Loaded(ssgId); if (client != null) change(client); RebuildLists(); });
            return ok;
        }

        /// <summary>Drops a disconnected group's configuration from the client copy and tells the clients.</summary>
        public void RemoveSsgConfig(string ssgId)
        {
            lock (m_lock) m_pending.Remove(ssgId);
            XmlElement cfg = Loaded(ssgId);
            if (cfg == null) return;
            Collection<string> ssIds = IdsOf(cfg.SelectNodes("StorageServerGroupObject/StorageServers/StorageServerObject"));
            OnUi(() => { if (cfg.ParentNode != null) cfg.ParentNode.RemoveChild(cfg); RebuildLists(); }, false);
            Fire("Config", ssgId, ssgId, VCM_UpdateType.DISCONNECT);
            Fire("Config", ssgId, ssgId, VCM_UpdateType.kDeleted);
            Fire("Config", ssgId, ssgId, VCM_UpdateType.UPDATE_CONFIG_DELETED);
            Fire("SsgStatus", ssgId, VCM_SsgStatusType.Disconnected);
            foreach (string ssId in ssIds) Fire("SsStatus", ssgId, ssId, SSC.SSC_StorageServerStatusType.SSC_SST_DOWN);
        }

        /// <summary>A group SSC has just connected sends its configuration; while the Viewer is still connecting it keeps the
        /// notifications until ApplyBufferredConfigUpdates, else they go out from the UI thread.</summary>
        private void OnGroupConnected(StandInGroup g)
        {
            lock (m_lock) m_pending.Add(g.Id);
            if (!SSC.SSC_SSGCommMngr.GetInstance().OngoingConnection) OnUi(() => ApplyBufferredConfigUpdates(g.Id), false);
        }

        /// <summary>Loads the configuration of a group that has just been connected and tells the registered clients.</summary>
        public void ApplyBufferredConfigUpdates(string ssgId)
        {
            lock (m_lock) if (!m_pending.Remove(ssgId ?? string.Empty)) return;
            XmlElement cfg = ConfigOf(ssgId);
            if (cfg == null) return;
            Fire("Config", ssgId, ssgId, VCM_UpdateType.ADD_SSG);
            Fire("Config", ssgId, ssgId, VCM_UpdateType.kCreated);
            Fire("Config", ssgId, ssgId, VCM_UpdateType.GetConfigInfo);
            Fire("Config", ssgId, ssgId, VCM_UpdateType.VCM_UPDATE_INIT_VR_CAMS);
            Fire("Config", ssgId, ssgId, VCM_UpdateType.UPDATE_CONFIG_NEW);
            Fire("ConfigNotify", ssgId, ssgId, VCM_UpdateType.SSG_CONFIG);
            Fire("ConfigNotify", ssgId, ssgId, VCM_UpdateType.TYPE_CAMERA_SERVER);
            Fire("SsgStatus", ssgId, VCM_SsgStatusType.Connected);
            foreach (string ssId in IdsOf(cfg.SelectNodes("StorageServerGroupObject/StorageServers/StorageServerObject")))
                Fire("SsStatus", ssgId, ssId, SSC.SSC_StorageServerStatusType.Connected);
            foreach (XmlNode cs in cfg.SelectNodes("CameraServerObject"))
                Fire("CamServer", ssgId, Text(cs, "ID"), IdsOf(cs.SelectNodes("Cameras/CameraObject")), VCM_UpdateType.ADDED);
            Fire("Camera", ssgId, GetCameraIds(ssgId), VCM_UpdateType.AddCamera, true);
            Fire("Initial", ssgId);
        }

        internal static string Text(XmlNode node, string xpath)
        {
            XmlNode n = node?.SelectSingleNode(xpath);
            return n == null ? string.Empty : n.InnerText;
        }

        internal static Collection<string> IdsOf(XmlNodeList nodes)
        {
            Collection<string> ids = new Collection<string>();
            foreach (XmlNode n in nodes) { string id = Text(n, "ID"); if (id.Length > 0) ids.Add(id); }
            return ids;
        }

        private static XmlDocument NewListDocument(string root)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement(root));
            return doc;
        }
    }
}
