// Element names of a storage server group's configuration as the advanced settings window reads and
// writes it (VCM XmlConfigDOM: /ConfigManager/Configuration/StorageServerGroupObject, see
// stubs/ViewerLibs/data/standin.xml), the XPath punctuation it builds queries with, and the resource
// keys of the backup status texts, under the names the window uses; UIConstants holds the shared ones.
namespace Viewer
{
    public sealed partial class AdvancedStorageServerGroupSettings
    {
        /// <summary>
        /// Nested, private and static, so these names are visible only inside
        /// AdvancedStorageServerGroupSettings; every member is a const string, and a const that
        /// aliases a UIConstants const is fixed when this class is compiled, so a changed
        /// UIConstants value reaches this window only after it is rebuilt.
        /// </summary>
        private static class Constants
        {
            /// <summary>
            /// Path and predicate punctuation: each of these is the shared UIConstants value under
            /// the name the window uses, except SINGLE_QUOTE, which is a literal defined only here.
            /// </summary>
            public const string SLASH = UIConstants.Slash;
            public const string LEFT_SQUARE_BKT = UIConstants.OpenBracket;
            public const string RIGHT_SQUARE_BKT = UIConstants.CloseBracket;
            public const string EQUAL = UIConstants.EqualsStr;
            public const string SINGLE_QUOTE = "'";

            /// <summary>
            /// The first three name the path from the document root down to the group object; the
            /// rest of this block are the group's own fields, all shared with UIConstants.
            /// </summary>
            public const string CONFIG_MANAGER = UIConstants.ConfigManager;
            public const string CONFIGURATION = UIConstants.Configuration;
            public const string SSG_OBJECT = UIConstants.StorageServerGroupObject;
            public const string ID = UIConstants.ID;
            public const string USER_OBJECT = UIConstants.UserObject;
            public const string USERNAME = UIConstants.UserNameNode;
            public const string PASSWORD = UIConstants.Password;
            public const string GROUP_NAME = UIConstants.GroupNameNode;
            public const string OPAQUE_DATA_NAME = UIConstants.OpaqueDataName;

            /// <summary>
            /// Disk management and performance names, each one an alias of a shared UIConstants
            /// value.
            /// </summary>
            public const string DISK_MANAGEMENT = UIConstants.DiskManagement;
            public const string MAX_FILE_SIZE = UIConstants.MaxFileSize;
            public const string MAX_FILE_DURATION = UIConstants.MaxFileDuration;
            public const string DEFAULT_MAX_LIMIT = UIConstants.DefaultMaxLimit;
            public const string RETAINED_HISTORY = UIConstants.RetainedHistory;
            public const string PERFORMANCE_SETTINGS = UIConstants.PerformanceSettings;
            public const string LOW_DISK_SPACE_THRESHOLD = UIConstants.LowDiskSpaceThreshold;
            public const string FRAME_RATE_REDUCTION = UIConstants.FrameRateReduction;

            /// <summary>
            /// Event settings names: the entries down to STORAGE_SERVER_STARTED alias shared
            /// UIConstants values, while the three backup events below are literals that exist only
            /// in this class.
            /// </summary>
            public const string EVENT_SETTINGS = UIConstants.EventSettings;
            public const string EMAIL_NOTIFICATION = UIConstants.EmailNotification;
            public const string EMAIL_ADDRESS = UIConstants.EmailAddress;
            public const string MIN_PRIORITY = UIConstants.MinPriority;
            public const string EVENT_PRIORITIES = UIConstants.EventPriorities;
            public const string REMOTE_TRIGGER = UIConstants.RemoteTrigger;
            public const string RECORDING = UIConstants.RecordingEventPriority;
            public const string CHANGE_RECORDING_FRAME_RATE = UIConstants.ChangeRecordingFrameRate;
            public const string LOW_DISK_SPACE_WARNING = UIConstants.LowDiskSpaceWarning;
            public const string LOW_DISK_SPACE_DELETE = UIConstants.LowDiskSpaceDelete;
            public const string RECORDING_SUSPENDED = UIConstants.RecordingSuspended;
            public const string CAMERA_SERVER_CONNECTION_ERROR = UIConstants.CameraServerConnectionError;
            public const string STORAGE_SERVER_STARTED = UIConstants.StorageServerStarted;
            public const string SCHEDULED_BACKUP = "ScheduledBackup";
            public const string BACKUP_FRAME_RATE_CHANGED = "BackupFrameRateChanged";
            public const string SCHEDULED_BACKUP_FAILED = "ScheduledBackupFailed";

            /// <summary>
            /// Backup settings names are literals local to this class, except DAYOFWEEK, START_TIME
            /// and NETWORK_PATH, which alias shared UIConstants values.
            /// </summary>
            public const string BACKUP_SETTINGS = "BackupSettings";
            public const string BACKUP_ENABLED = "BackupEnabled";
            public const string BACKUP_SCHEDULE = "BackupSchedule";
            public const string WEEKLY_BACKUP = "WeeklyBackup";
            public const string DAILY_BACKUP = "DailyBackup";
            public const string DAYOFWEEK = UIConstants.DayOfWeek;
            public const string START_TIME = UIConstants.StartTime;
            public const string NETWORK_PATH = UIConstants.NetworkPath;
            public const string RESOURCE_USAGE = "ResourceUsage";
            public const string LIMIT_FRAME_RATE = "LimitFrameRate";
            public const string MAX_BANDWIDTH = "MaxBandwidth";

            // Resource keys (Resources/Strings.xaml) of the backup status label.
            public const string WAITING_TO_START = "MsgBackupWaitingToStart";
            /// <summary>
            /// These three are lookup keys, not element names, so renaming one needs the same
            /// change in the resource dictionary rather than in the configuration.
            /// </summary>
            public const string BACKING_UP = "MsgBackupBackingUp";
            public const string BACKUP_COMPLETED = "MsgBackupCompleted";
        }
    }
}
