// Element names of a storage server group's configuration as the advanced settings window reads and
// writes it (VCM XmlConfigDOM: /ConfigManager/Configuration/StorageServerGroupObject, see
// stubs/ViewerLibs/data/standin.xml), the XPath punctuation it builds queries with, and the resource
// keys of the backup status texts.
namespace Viewer
{
    public sealed partial class AdvancedStorageServerGroupSettings
    {
        private static class Constants
        {
            public const string SLASH = "/";
            public const string LEFT_SQUARE_BKT = "[";
            public const string RIGHT_SQUARE_BKT = "]";
            public const string EQUAL = "=";
            public const string SINGLE_QUOTE = "'";

            public const string CONFIG_MANAGER = "ConfigManager";
            public const string CONFIGURATION = "Configuration";
            public const string SSG_OBJECT = "StorageServerGroupObject";
            public const string ID = "ID";
            public const string USER_OBJECT = "UserObject";
            public const string USERNAME = "UserName";
            public const string PASSWORD = "Password";
            public const string GROUP_NAME = "GroupName";
            public const string OPAQUE_DATA_NAME = "OpaqueDataName";

            public const string DISK_MANAGEMENT = "DiskManagement";
            public const string MAX_FILE_SIZE = "MaxFileSize";
            public const string MAX_FILE_DURATION = "MaxFileDuration";
            public const string DEFAULT_MAX_LIMIT = "DefaultMaxLimit";
            public const string RETAINED_HISTORY = "RetainedHistory";
            public const string PERFORMANCE_SETTINGS = "PerformanceSettings";
            public const string LOW_DISK_SPACE_THRESHOLD = "LowDiskSpaceThreshold";
            public const string FRAME_RATE_REDUCTION = "FrameRateReduction";

            public const string EVENT_SETTINGS = "EventSettings";
            public const string EMAIL_NOTIFICATION = "EmailNotification";
            public const string EMAIL_ADDRESS = "EmailAddress";
            public const string MIN_PRIORITY = "MinPriority";
            public const string EVENT_PRIORITIES = "EventPriorities";
            public const string REMOTE_TRIGGER = "RemoteTrigger";
            public const string RECORDING = "Recording";
            public const string CHANGE_RECORDING_FRAME_RATE = "ChangeRecordingFrameRate";
            public const string LOW_DISK_SPACE_WARNING = "LowDiskSpaceWarning";
            public const string LOW_DISK_SPACE_DELETE = "LowDiskSpaceDelete";
            public const string RECORDING_SUSPENDED = "RecordingSuspended";
            public const string CAMERA_SERVER_CONNECTION_ERROR = "CameraServerConnectionError";
            public const string STORAGE_SERVER_STARTED = "StorageServerStarted";
            public const string SCHEDULED_BACKUP = "ScheduledBackup";
            public const string BACKUP_FRAME_RATE_CHANGED = "BackupFrameRateChanged";
            public const string SCHEDULED_BACKUP_FAILED = "ScheduledBackupFailed";

            public const string BACKUP_SETTINGS = "BackupSettings";
            public const string BACKUP_ENABLED = "BackupEnabled";
            public const string BACKUP_SCHEDULE = "BackupSchedule";
            public const string WEEKLY_BACKUP = "WeeklyBackup";
            public const string DAILY_BACKUP = "DailyBackup";
            public const string DAYOFWEEK = "DayOfWeek";
            public const string START_TIME = "StartTime";
            public const string NETWORK_PATH = "NetworkPath";
            public const string RESOURCE_USAGE = "ResourceUsage";
            public const string LIMIT_FRAME_RATE = "LimitFrameRate";
            public const string MAX_BANDWIDTH = "MaxBandwidth";

            // Resource keys (Resources/Strings.xaml) of the backup status label.
            public const string WAITING_TO_START = "MsgBackupWaitingToStart";
            public const string BACKING_UP = "MsgBackupBackingUp";
            public const string BACKUP_COMPLETED = "MsgBackupCompleted";
        }
    }
}
