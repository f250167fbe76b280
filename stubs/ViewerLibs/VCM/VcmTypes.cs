// Stand-in for the Viewer's missing configuration-manager library (namespace VCM): the enums, callback
// delegates and data records its callers use. VCM_ConfigMngr (VcmConfigMngr*.cs) answers from the in-process
// stand-in storage server group (StandIn/, data/standin.xml).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;

namespace VCM
{
    // Values: the spellings chosen for the Viewer (one per meaning, see the renames issue).
    public enum VCM_PermissionType
    {
        None, LiveViewing, Control, RecordNow, SendReceiveAudio, VCM_PERM_EDITCAMERA, PlaybackVideo, ExtractVideo,
        PlayRecordedAudio, ViewSharedLayouts, AddEditSharedLayouts, ViewRecordingSchedule, VCM_PermissionScheduleItem,
        ViewViewerSettings, EditViewerSettings, EditViewerPlugins, ViewSSGSettings, EditSSGSettings, AddRemovePlugins,
        BackupSchedules, EditUsersAndGroups, Access, CAM_SERVER_ADD, Command, Directory, OPERATE_VIDEO_WINDOW,
        PERMISSION_PLUGIN_LIST, Properties, VCM_MANAGE_SSG, VCM_MULTI_CONTROL, ViewCustomization, ViewUsers
    }

    public enum VCM_UpdateType
    {
        AddCamera, DeleteCamera, CameraConfig, CAM_SERVER_REMOVED, ServerName, ADD_SSG, DISCONNECT, AddedToGroup,
        CAM_GROUP_CONTROL_PERMISSION_REMOVED, CameraKeywords, StatusChange, ACTIVELIST, ADDED, ADD_SG_ITEM, Added,
        CAM_SERVER_ADDED, CameraTagsOnlyPermissionUpdate, DataModelUpdated, EXTENDED_CAMERA_CAPABILITIES_SET, Enabled,
        GainAdminRight, GainSsgAdminRight, GetConfigInfo, LYT_Update, LiveStorageServerConfig, PermissionChanged, Removed,
        SENDPTZSTATUS, SSG_CONFIG, ScheduleAdded, ScheduleDeleted, ScheduleModified, SpecialDayAdded, SpecialDayDeleted,
        SpecialDayModified, StorageServerConfig, StorageServerPermissionUpdate, TYPE_CAMERA, TYPE_CAMERA_ON_OFF,
        TYPE_CAMERA_SERVER, TYPE_CAMERA_SERVER_CONNECTED, TYPE_CAMERA_SERVER_DISCONNECTED, TYPE_GROUP_TAG_MODIFIED,
        UPDATE_CONFIG_DELETED, UPDATE_CONFIG_NEW, UPDATE_CONFIG_RESET, UPDATE_CONFIG_SAVED, UPDATE_OPTIONS_CHANGED,
        UpdateType_ConfigCameraSettings, UpdateType_SSAdded, UpdateType_SSNameChanged, UpdateType_SSSettingsChanged,
        UpdateType_UserUpdated, VCM_UPDATE_INIT_VR_CAMS, VCM_UPDATE_TYPE_OPQ_DATA_ADDED, VCM_UPDATE_TYPE_OPQ_DATA_MODIFIED,
        VCM_UPDATE_VR_CAM, VCM_UPDATE_VR_CAM_ENABLED, VCM_UPDATE_VR_CAM_NOT_LICENSED, VCM_UPDATE_VR_CAM_USE,
        VCM_UPDATE_VR_CAM_USE_TAG_SEARCH, VCM_UPDTYPE_DISABLE_CAMERASERVER, VCM_UPDTYPE_ENABLE_CAMERASERVER,
        kCreated, kDeleted, kModified, kSsRemoved
    }

    public enum VCM_CameraStatusType
    {
        StatusIdle, StatusMonitoring, StatusRecording, CAMERA_STARTING, StatusConnecting, ERR_CAMERA_STATUS, Disabled,
        ERR_UNLICENSED, ErrorUnauthorized, VCM_CAM_DISCONNECTED, StatusUpgrading, UPDATING_IN_PROGRESS,
        DATABASE_SWITCHING_IN_PROGRESS, Discovered, NoPermission, LIVE_USER_REACH_MAXIMUM_CONNECTIONS, VCM_CAM_STATUS_TIMEOUT,
        ACCESS_DENY, NO_CAMERA, IN_UNUSE, InControl, NoControl, Exclusive, UnClaim, BusyForViewerStart, BusyForPriority,
        CAMERA_CONNECTION_DONE, CAMERA_PAUSED, CAMERA_RUNNING, CAMERA_STOPPED, CAMERA_STOPPING
    }

    public enum VCM_ProtocolError
    {
        VCM_NO_ERROR, HttpAuthenticationFailure, Error_BusyServer, PROTOCOL_ALREADY_CONNECTED,
        PROTOCOL_CONFIGURATION_CANNOT_ADD_SERVER, PROTOCOL_CONFIGURATION_CANNOT_CONNECT_SERVER,
        PROTOCOL_CONFIGURATION_CANNOT_DELETE_SERVER, PROTOCOL_CONFIGURATION_DUPLICATE_SERVER,
        PROTOCOL_CONFIGURATION_OPERATION_CANCELLED, PROTOCOL_CONFIGURATION_USED_DIFFERENT_PROFILE,
        PROTOCOL_CONNECTION_REFUSED, PROTOCOL_COULD_NOT_CONNECT, PROTOCOL_DEVICE_COUNT_EXCEEDED
    }

    public enum VCM_RecordingMode
    {
        VCMRecordingMode_None, Continuous, RecMode_Plugin1, Live, Motion, MotionDetection, SCHEDULE_EVENT, STANDBY,
        VCM_CONT_ALL_EVENTS, VCM_MOTIONINDEPENDENT, VCM_SENSOR_RECORDING_MODE
    }

    public enum VCM_CameraCollectionPropertyType { FilteredList_AddCamera, FilteredList_RemoveCamera }
    public enum VCM_SsgStatusType { Connected, Disconnected, UsersChanged }
    public enum ViewerError { FirstError, ConfigUpdateFailed }

    public delegate void ConfigUpdateCallback(string ssgId, string id, VCM_UpdateType type);
    public delegate void ConfigUpdateWithNotifyCallback(string ssgId, string id, VCM_UpdateType type);
    public delegate void PermissionUpdateCallback(string ssgId, string groupId, Collection<string> keywords, string permissionType, VCM_UpdateType type);
    public delegate void PermissionSpecificUpdateCallback(string ssgId, string groupId, XmlNodeList permissionRefNodes, VCM_UpdateType type);
    public delegate void CameraStatusUpdateCallback(string ssgId, string camId, VCM_CameraStatusType status);
    public delegate void InitialConfigLoadedCallback(string ssgId);
    public delegate void NotifyConfigUpdateFromExternal(string ssgId, string csId, string updateName);
    public delegate void UpdateTagNameCallback(string oldName, string newName, string ssgId);
    public delegate void AddCameraStatusUpdateCallback(string ssgId, string csId, bool status, VCM_ProtocolError error);
    public delegate void CamServerUpdateCallback(string ssgId, string csId, Collection<string> camIds, VCM_UpdateType type);
    public delegate void EmailNotificationUpdateCallback();
    public delegate void EndingManualNotifyCallback();
    public delegate void ManualRecordingStartedCallback(string ssgId, string camId, bool hasAudio, bool hasEnded);
    public delegate void ManualRecordingStartingCallback(string ssgId, string camId, bool hasError);
    public delegate void OpaqueDataUpdateCallback(string ssgId, XmlNode opqNode, VCM_UpdateType type);
    public delegate void StorageServerGroupListUpdateCallback(string ssgId);
    public delegate void UpdateAdvSSGSettingsCallback(string ssgId, bool status);
    public delegate void UpdateBackupStatusCallback(string ssgId, bool status);
    public delegate void UpdateUserGroupCallback(string ssgId, VCM_UpdateType type);
    public delegate void CameraUpdateCallback(string ssgId, Collection<string> camIds, VCM_UpdateType type, bool isCameraAdded);
    public delegate void MaxCamerasForClientReachedCallback(string ssgId, bool shouldDisconnect);
    // Callbacks the Viewer registers with method groups only (named here).
    public delegate void StorageServerStatusUpdateCallback(string ssgId, string ssId, SSC.SSC_StorageServerStatusType status);
    public delegate void SsgStatusUpdateCallback(string ssgId, VCM_SsgStatusType status);
    public delegate void FindCameraUpdateCallback(VCM_FoundCameraInfo foundCamera);
    public delegate void AddCameraSuccessCallback(string ssgId, string host);
    public delegate void NetworkDriveUpdateCallback(string ssgId, string ssId, string networkPath);
    public delegate void NetworkDriveRemovalCallback(string networkPath);
    public delegate void CameraCollectionUpdatedCallback(VCM_CameraCollectionPropertyType propertyType, object objectData);
    public delegate void RemoveSchedUpdateCallback(string ssgId, string camId, string schedId, int tab);
    public delegate void SchedTypesUpdateCallback(string ssgId, string specialId, VCM_UpdateType type);
    public delegate void SchedulesUpdateCallback(string ssgId, string camId, string schedId, int tab, VCM_UpdateType type);
    public delegate void ContinuousRecordingStatusCallback(bool status, VCM_ProtocolError error);
    public delegate void DisplayCameraNotFoundCallback();

    /// <summary>One camera of a connected group, as the camera selector lists it.</summary>
    public class VCM_CameraData : System.ComponentModel.INotifyPropertyChanged
    {
        private object m_thumbnail;   // an ImageSource; kept as object so the type loads without WPF (tests under Mono)
        public string CamId { get; internal set; }
        public string GroupId { get; internal set; }
        public string GroupName { get; internal set; }
        public string CameraName { get; internal set; }
        public string CamStatus { get; internal set; }
        public Collection<string> Keywords { get; internal set; } = new Collection<string>();
        public string KeywordsAsString { get { return string.Join(", ", Keywords); } }
        public string Host { get; internal set; }
        public string Port { get; internal set; }
        public string CameraServerType { get; internal set; }
        public string ActualFps { get; internal set; }
        public string DesiredFps { get; internal set; }
        public string ReceiveKbps { get; internal set; }
        public string WriteKbps { get; internal set; }
        public System.Windows.Media.ImageSource CameraThumbnail
        {
            get { return (System.Windows.Media.ImageSource)m_thumbnail; }
            set { m_thumbnail = value; Changed("CameraThumbnail"); }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        internal void Changed(string name) { PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name)); }
    }

    public struct VCM_SsgCamIdPair { public string SsgId; public string CamId; }
    public class VCM_TagData { public string TagId { get; internal set; } public string TagName { get; internal set; } public int TagUsageCount { get; internal set; } }

    public class VCM_FoundCameraInfo
    {
        public string Host { get; internal set; }
        public string Port { get; internal set; }
        public string CameraNameEng { get; internal set; }
        public string CameraNameJpn { get; internal set; }
        public string Model { get; internal set; }
        public bool Registered { get; set; }
        public bool Selected { get; set; }
    }

    public class VCM_FoundSSInfo
    {
        public string CurrentHost { get; internal set; }
        public string SsgName { get; internal set; }
        public string SsgLicenseKey { get; internal set; }
        public string ConnectionState { get; internal set; }
    }

    public class VCM_StorageServerData
    {
        public string Host { get; internal set; }
        public string HostAndPort { get; internal set; }
        public string GroupName { get; internal set; }
        public string Role { get; internal set; }
        public string Status { get; internal set; }
        public string AvailableDiskSpace { get; internal set; }
        public string CamerasAllocated { get; internal set; }
        public string CpuUsage { get; internal set; }
        public string MemUsage { get; internal set; }
        public string TotalEventCount { get; internal set; }
        public string TotalPlaybackBitRate { get; internal set; }
        public string TotalRecordingBitRate { get; internal set; }
    }

    public class VCM_UserData
    {
        public string UserName { get; internal set; }
        public string GroupName { get; internal set; }
        public string SSGName { get; internal set; }
        public string SSName { get; internal set; }
        public string UserStatus { get; internal set; }
        public string ClientHost { get; internal set; }
        public string ClientType { get; internal set; }
        public string ClientVersion { get; internal set; }
    }

    public class VCM_UsersListData { public string UserName { get; internal set; } public string UserGroup { get; internal set; } }
    public class VCM_SSData { public string Host { get; internal set; } public int TotalDiskSpaceLimit { get; internal set; } }
    public class VCM_EmailData { public string EmailTo { get; internal set; } public string MinPriority { get; internal set; } }

    // Records the Viewer fills in and hands to VCM_ConfigMngr to add or change configuration.
    public class VCM_CameraServer { public string Host { get; set; } public string Port { get; set; } public string User { get; set; } public string Password { get; set; } public string SSL { get; set; } }
    public class VCM_Camera { public string Name { get; set; } public Collection<string> Keywords { get; } = new Collection<string>(); }
    public class VCM_StorageServer { public string Host { get; set; } public string User { get; set; } public string Password { get; set; } }
    public class VCM_User { public string UserName { get; set; } public string Password { get; set; } public string GroupRef { get; set; } }
    public class VCM_Group { public string GroupName { get; set; } }

    public class VCM_ContinuousRecMode { public string VideoFormat { get; set; } public string CameraSettings { get; set; } }

    public class VCM_PluginRecMode
    {
        public string PluginRef { get; set; }
        public string PluginSettings { get; set; }
        public string Priority { get; set; }
        public string PreRecord { get; set; }
        public string PostRecord { get; set; }
        public string VideoFormat { get; set; }
        public string CameraSettings { get; set; }
        public string AnalysisFrameRate { get; set; }
        public string AnalysisSettings { get; set; }
        public string AreaNumber { get; set; }
        public string Invert { get; set; }
    }

    public class VCM_RecordingModes
    {
        public List<VCM_ContinuousRecMode> Continuous { get; } = new List<VCM_ContinuousRecMode>();
        public List<VCM_PluginRecMode> Plugin { get; } = new List<VCM_PluginRecMode>();
    }

    public class VCM_StartDayOfWeekTime { public string DayOfWeek { get; set; } public string StartTime { get; set; } }
    public class VCM_WeeklyTimeRange { public VCM_StartDayOfWeekTime StartDayOfWeekTime { get; set; } public string Duration { get; set; } }
    public class VCM_NormalSchedule { public List<VCM_WeeklyTimeRange> WeeklyTimeRangeList { get; } = new List<VCM_WeeklyTimeRange>(); public VCM_RecordingModes RecMode { get; set; } }
    public class VCM_SpecialTimeRange { public string StartTime { get; set; } public string Duration { get; set; } }
    public class VCM_SpecialDaySchedule { public string SpecialDayRef { get; set; } public VCM_SpecialTimeRange SpecialTimeRange { get; set; } public VCM_RecordingModes RecMode { get; set; } }
}
