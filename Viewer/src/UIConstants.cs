/*
 * Collects the viewer's shared fixed values: XML element names and XPath fragments for the
 * configuration document, UI sizes and limits, numeric codes for recording modes and plugins, file
 * names, regex patterns and Win32 style bits. Nearly every member is a public const, so its value
 * is copied into each compiled caller, and changing one means rebuilding those callers. The only
 * state is two cached directory paths and three DateTime bounds. The paths are built on first read
 * from a special folder plus three segment constants. The bounds sit in private static fields
 * behind read-only properties. Many entries are fragments meant to be concatenated, such as an
 * XPath predicate opener and its closing quote and bracket, so such pairs must be changed
 * together.
 */
using System;
using System.IO;

namespace Viewer
{
    /// <summary>
    /// Uses as interface to global constants.
    /// 
    /// Design pattern:
    /// 1) Singleton; this is not a creatable model.
    /// </summary>
    public static class UIConstants
    {
        // === Data & Dialog
        public const string ActivityLogsFilename = "Activity_log";
        /// <summary>
        /// The header is one CSV line with four column titles, each wrapped in double quotes
        /// (written as \" inside the C# literal) and separated by commas with no spaces. It has no
        /// trailing newline, so one must follow it before any data row that is meant to start on
        /// its own line.
        /// </summary>
        public const string ActivityLogHeaders = "\"Time Stamp\",\"SSG Name\",\"Activity Type\",\"Activity\"";

        #region Live_Events
        public const string PastHourEvents = "PastHourEvents";
        public const string LiveEvents = "LiveEvents";
        #endregion

        public const string PercentIndicator = "%";
        /// <summary>
        /// Separator and EventSeparator hold the same ampersand, one as a string and one as a char.
        /// Text joined with one splits back correctly with the other only while both keep the same
        /// character.
        /// </summary>
        public const string Separator = "&";
        public const char EventSeparator = '&';
        /// <summary>
        /// The same hyphen also appears as the string Dash further down. An area or event name that
        /// itself contains a hyphen splits into extra pieces when this char is used to divide it.
        /// </summary>
        public const char EventAreaNameSeparator = '-';
        public const string Viewer = "Viewer";

        /// <summary>
        /// Backing fields for the two lazily built paths. They start null and are filled by the
        /// matching getter, which treats null and empty alike as not yet built.
        /// </summary>
        private static string m_CurrentUserAppDirPath;
        private static string m_AllUserAppDirPath;

        /// <summary>
        /// Built on the first read and cached after that. The path is LocalApplicationData, then
        /// Selnevel, then WebView, then NVR30, giving
        /// &lt;LocalApplicationData&gt;\Selnevel\WebView\NVR30. This is the per-user tree;
        /// AllUserAppDirPath builds the same layout under a machine-wide root.
        /// </summary>
        public static string CurrentUserAppDirPath
        {
            get
            {
                // On the first read the field is null, so the check fails and the path is built.
                // Later reads return the cached string without calling Environment again.
                if (!string.IsNullOrEmpty(m_CurrentUserAppDirPath))
                {
                    return m_CurrentUserAppDirPath;
                }
                // Path.Combine adds a separator only when the left part lacks one, and a rooted
                // right part would replace everything before it. The three segment constants carry
                // no slashes, so each call just appends one folder level.
                m_CurrentUserAppDirPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Selnevel);
                m_CurrentUserAppDirPath = System.IO.Path.Combine(m_CurrentUserAppDirPath, ProductLine);
                m_CurrentUserAppDirPath = System.IO.Path.Combine(m_CurrentUserAppDirPath, ProductCode);
                // The getter only builds the text and never creates the folder, so code that
                // writes files under this path must make sure the directory exists.
                return m_CurrentUserAppDirPath;
            }
        }

        /// <summary>
        /// Uses the same lazy build as CurrentUserAppDirPath, but rooted at CommonApplicationData,
        /// a machine-wide folder. The two caches are independent, so reading one never fills the
        /// other.
        /// </summary>
        public static string AllUserAppDirPath
        {
            get
            {
                if (!string.IsNullOrEmpty(m_AllUserAppDirPath))
                {
                    return m_AllUserAppDirPath;
                }
                // Only the root differs from the per-user build. Because both getters share the
                // segment constants, the two trees always have the same three levels beneath their
                // roots.
                m_AllUserAppDirPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Selnevel);
                m_AllUserAppDirPath = System.IO.Path.Combine(m_AllUserAppDirPath, ProductLine);
                m_AllUserAppDirPath = System.IO.Path.Combine(m_AllUserAppDirPath, ProductCode);
                return m_AllUserAppDirPath;
            }
        }

        public const string IdsPersonal = "Personal";
        /// <summary>
        /// FileLyt, FileDynamicLyt and FileLytSeq are the distinct codes 0, 1 and 2. A new kind of
        /// layout file needs a value not already taken by these.
        /// </summary>
        public const int FileLyt = 0;
        public const int FileDynamicLyt = 1;
        public const int FileLytSeq = 2;
        /// <summary>
        /// The first path segment is public, while ProductLine and ProductCode are private. Outside
        /// code can reuse the first segment, but it reaches the full three-level path only through
        /// the two path properties.
        /// </summary>
        public const string Selnevel = "Selnevel";
        /// <summary>
        /// These two segments differ in letter case and spacing from the matching parts of the
        /// registry path in HKNVR30Path. The folder layout and the registry key therefore cannot be
        /// built from the same strings.
        /// </summary>
        private const string ProductLine = "WebView";
        private const string ProductCode = "NVR30";


        /// <summary>
        /// Holds two font family names separated by a comma. If given to a WPF FontFamily, the
        /// names are tried in order, and the second is used only when the first is not available.
        /// </summary>
        public const string JP_FontFamilyName = "meiryo, Yu Gothic UI";
        #region Constraint_Values
        public const int MaxViewerClientCountWarn = 12; /* 12(warn) - 16(limit)*/
        public const int ViewerClientCountWarnThreshold = 7;
        public const int MaxCharValue = 255;
        public const int DefaultSSPortValue = 80;
        /// <summary>
        /// The gain ceiling differs by model: 23 for one model and 256 for the other. A gain
        /// control must pick the limit that matches the connected model rather than one shared
        /// maximum.
        /// </summary>
        public const int MaxGainValueCamC60 = 23; // Staement 2.4.6.2.1.ix
        public const int MaxGainValueCamC300 = 256; // Staement 2.4.6.2.1.ix
        public const int MaxLayoutNameLength = 50;
        #endregion

        #region UI_Icon
        public const int MenuItemByPosition = 0x0400;
        #endregion

        #region English
        public const string Comma = ",";
        public const string AtSign = "@";
        /// <summary>
        /// NullIndex matches the -1 that List.IndexOf and Array.IndexOf return when nothing is
        /// found, so comparing their result with it tests for a miss. StartingIndex 0 is the first
        /// valid position.
        /// </summary>
        public const int StartingIndex = 0;
        public const int NumberOne = 1;
        public const int NullIndex = -1;
        #endregion

        #region SimpleSearch
        public const int MinimumSimpleSearchIdx = 1;


        /// <summary>
        /// The seven input-filter kinds are the consecutive codes 0 through 6. A new kind should
        /// take 7 so that the existing codes keep their meaning.
        /// </summary>
        public const int AlphaNumeric = 0;
        public const int AlphaNumericPlus = 1;
        public const int AlphaNumericPlusPeriod = 2;
        public const int AlphaNumericPlusDash = 3;
        public const int AlphaNumericPlusDashPeriod = 4;
        public const int AlphaNumericPlusDashPeriodAtMinusSpecialCharacter = 5;
        public const int AlphaNumericPlusDashPeriodAtColonPercent = 6;
        #endregion

        #region Text_Box
        /// <summary>
        /// EditSpinBoxWidth is a double, like WPF sizes, while EditSpinBoxMaxLength is a character
        /// count. Four digits allow values up to 9999, the same as MaxDurationValue further down.
        /// </summary>
        public const double EditSpinBoxWidth = 35;
        public const int EditSpinBoxMaxLength = 4;
        /// <summary>
        /// These strings match WPF Key enum member names. They cover the minus and period keys both
        /// on the main keyboard (OemMinus, OemPeriod) and on the numeric pad (Subtract, Decimal).
        /// EqualsStr is instead the plain "=" character.
        /// </summary>
        public const string OemMinus = "OemMinus";
        public const string Subtract = "Subtract";
        public const string OemPeriod = "OemPeriod";
        public const string Decimal = "Decimal";
        public const string OemSemicolon = "OemSemicolon";
        public const string D5 = "D5";
        public const string EqualsStr = "=";

        #endregion

        #region Label
        public const int LabelMargin = 5;
        #endregion

        #region License
        public const int LicenseTypeMaxLength = 6;
        public const int LicenseKeyMaxLength = 7;
        /// <summary>
        /// MaxHour 24 and MaxMinute 60 hold the same numbers as HoursPerDay and MinutesPerHour
        /// below, but they are separate literals, so nothing keeps them equal if one is edited.
        /// </summary>
        public const int MaxHour = 24;
        public const int MaxMinute = 60;
        #endregion

        #region Recording_Schedule_Control_Panel
        /// <summary>
        /// Recording-mode codes run from 0 (ContinuousRecording) to 6 (LinkedEventRecording).
        /// Plugin ids reuse small numbers: 1 and 2 for the two motion-detection sources and 3 for
        /// sensors. So MotionRecording 2 and CSMotionDetectionPluginId 2 share a number but mean
        /// different things, and the two sets must not be mixed.
        /// </summary>
        public const int ContinuousRecording = 0;
        public const int SensorRecordMode = 1;
        public const int SensorPluginId = 3;
        public const int CSMotionDetectionPluginId = 2;
        public const int SSMotionDetectionPluginId = 1;
        public const int MotionRecording = 2;
        /// <summary>
        /// MotionDetectRecordMode is the text of MotionRecording, so int.Parse on it gives 2.
        /// Changing one number means changing its string twin as well.
        /// </summary>
        public const string MotionDetectRecordMode = "2";
        public const int VideoAnalyticDetectionRecording = 3;
        public const int AudioDetectionRecording = 4;
        public const int ScreamDetectionRecording = 5;
        public const int LinkedEventRecording = 6;
        /// <summary>
        /// The four detector plugin ids follow the same order as their recording modes 3 to 6, each
        /// id being its mode plus 254 (3 + 254 = 257 for video analytic). Nothing enforces this
        /// offset, so it holds only while both sets are edited together.
        /// </summary>
        public const int ScreamDetectionPluginId = 259;
        public const int LinkedEventPluginId = 260;
        public const int AudioDetectionPluginId = 258;
        public const int VideoAnalyticPluginId = 257;
        public const int RecSchedItemHeightOffset = 4;
        /// <summary>
        /// VideoAnalyticRecordMode is the text of VideoAnalyticPluginId 257, not of the mode code
        /// VideoAnalyticDetectionRecording 3, so parsing it gives the plugin id.
        /// </summary>
        public const string VideoAnalyticRecordMode = "257";
        /// <summary>
        /// These four values repeat the text of VideoAnalyticInfo, AudioDetect, ScreamDetect and
        /// LinkedEventInfo declared further down. They are separate literals, so a comparison
        /// between them matches only while both copies agree.
        /// </summary>
        public const string VideoAnalyticNoSpace = "VideoAnalyticInfo";
        public const string AudioDetectNoSpace = "AudioDetect";
        public const string ScreamDetectNoSpace = "ScreamDetect";
        public const string LinkedEventNoSpace = "LinkedEventInfo";
        /// <summary>
        /// VolumeDetectionPluginName matches IntelligentAudioPlugin further down.
        /// LinkedEventPluginName does not match IntelligentLinkedPlugin, which carries extra
        /// leading words, so an ordinal comparison between the two linked-event names fails.
        /// </summary>
        public const string VolumeDetectionPluginName = "Volume Detection Plugin";
        public const string IntelligentFunctionPluginName = "Intelligent Function Plugin";
        public const string ScreamDetectionPluginName = "Scream Detection Plugin";
        public const string LinkedEventPluginName = "Linked Event Plugin";
        /// <summary>
        /// Backslash is a normal literal, so "\\" holds one character, the same text as SingleSlash
        /// and FolderSeparator. DoubleSlash is the only one of these holding two.
        /// </summary>
        public const string Slash = "/";
        public const string Backslash = "\\";
        public const string SecUnit = " sec";
        public const string Normal = "Normal";
        public const string StartDayOfWeekTime = "StartDayOfWeekTime";
        public const string DayOfWeek = "DayOfWeek";
        public const string Special = "Special";
        public const string SpecialDayObject = "SpecialDayObject";
        public const string SpecialDayName = "SpecialDayName";
        public const string SpecialDayRef = "SpecialDayRef";
        public const string Date = "Date";
        /// <summary>
        /// The tags wrap the Date element name in angle brackets as literal text. Whatever is
        /// placed between them is not escaped, so a value containing &lt; or &amp; must be escaped
        /// first to keep the XML well formed.
        /// </summary>
        public const string OpeningDateTag = "<Date>";
        public const string ClosingDateTag = "</Date>";
        public const string Dash = "-";
        public const string ScheduleItemMotion = "ScheduleItemMotion";
        public const string ScheduleItemSensor = "ScheduleItemSensor";
        public const string ScheduleItemContinuous = "ScheduleItemContinuous";
        public const string Space = " ";
        public const string CameraNameEng = "CameraNameEng";
        public const string CameraNameJpn = "CameraNameJpn";
        public const string Model = "Model";
        public const string Registered = "Registered";
        /// <summary>
        /// The day names are spelled like the System.DayOfWeek members, so
        /// Enum.Parse(typeof(DayOfWeek), Monday) succeeds. DayOfWeek numbers Sunday as 0, whereas
        /// MondayRealIndex makes Monday 0 here, so the two numberings differ by one position.
        /// </summary>
        public const string Monday = "Monday";
        public const string Tuesday = "Tuesday";
        public const string Wednesday = "Wednesday";
        public const string Thursday = "Thursday";
        public const string Friday = "Friday";
        public const string Saturday = "Saturday";
        public const string Sunday = "Sunday";
        public const int SecondsPerMinute = 60;
        public const int MinutesPerHour = 60;
        /// <summary>
        /// Worked through: SecondsPerHour = 60 * 60 = 3600 and SecondsPerDay = 3600 * 24 = 86400.
        /// Both are constant expressions computed by the compiler, and both fit easily in an int.
        /// </summary>
        public const int SecondsPerHour = (SecondsPerMinute * MinutesPerHour);
        public const int SecondsPerDay = (SecondsPerHour * 24);
        /// <summary>
        /// HoursPerWeek is 24 * 7 = 168. It uses its own literal 24 rather than HoursPerDay, so the
        /// two agree only by value.
        /// </summary>
        public const int HoursPerWeek = (24 * 7);
        public const int HoursPerDay = 24;
        public const int NegativeOne = -1;
        public const int DateTimeInit = 1;
        public const int DateTimeEnd = 2;
        public const int MaxDayVal = 7;
        public const int TimeFormatLength = 8;
        /// <summary>
        /// A 500 ms interval gives two updates per second, so a seconds display refreshed on this
        /// timer lags the clock by at most about half a second.
        /// </summary>
        public const int TimeUpdateIntervalMs = 500;
        public const int MinScheduleItemWidth = 4;
        public const int MaxScheduleItemWidth = 24;
        public const int OneWeek = 7;
        #endregion

        #region Persistency
        /// <summary>
        /// The persistency names below are element and attribute names in the configuration XML.
        /// ConfigManager and Configuration form the root of every absolute path built further down.
        /// </summary>
        public const string ConfigManager = "ConfigManager";
        public const string Configuration = "Configuration";
        public const string StorageServerGroupObject = "StorageServerGroupObject";
        public const string StorageServerGroupName = "StorageServerGroupName";
        public const string StorageServerGroupLicenseKey = "StorageServerGroupLicenseKey";
        /// <summary>
        /// The constant's name lacks the word Group, but its text has it. Code finds the element by
        /// the text "StorageServerGroupConnectionState", not by the constant's name.
        /// </summary>
        public const string StorageServerConnectionState = "StorageServerGroupConnectionState";
        public const string StorageServerObject = "StorageServerObject";
        /// <summary>
        /// CamName and CamIdPropertyForSortingCamSched start with a lowercase letter, unlike
        /// CamIdPropertyForSortingCameraData "CamId". Property-name lookups are case sensitive, so
        /// each must match its own type's property exactly.
        /// </summary>
        public const string CamName = "camName";
        public const string CamIdPropertyForSortingCamSched = "camId";
        public const string Keywords = "Keywords";
        public const string Keyword = "Keyword";
        public const string KeywordRef = "KeywordRef";
        public const string KeywordList = "KeywordList";
        /// <summary>
        /// KeywordsHeader is a relative XPath that selects Keyword children of a Keywords child of
        /// the context node. CameraXmlKeywordPath holds the same text as a separate literal.
        /// </summary>
        public const string KeywordsHeader = "Keywords/Keyword";
        public const string CameraServerType = "CameraServerType";
        public const string Disabled = "Disabled";
        public const string Enabled = "Enabled";
        public const string ID = "ID";
        public const string GroupId = "GroupId";
        public const string CameraServerObject = "CameraServerObject";
        public const string CameraObject = "CameraObject";
        /// <summary>
        /// Worked through: CameraServerObjectID + "5" + BackslashCloseBracket gives
        /// CameraServerObject[ID="5"]. The predicate opens with a double quote, so it must close
        /// with BackslashCloseBracket rather than Apostrophe plus CloseBracket. The value itself
        /// must not contain a double quote.
        /// </summary>
        public const string CameraServerObjectID = "CameraServerObject[ID=\"";
        public const string BackslashCloseBracket = "\"]";
        /// <summary>
        /// EqualQuote opens a double-quoted value, and Quote supplies the matching closing quote.
        /// </summary>
        public const string EqualQuote = "=\"";
        public const string ScheduleObject = "ScheduleObject";
        public const string RecordingModes = "RecordingModes";
        public const string Duration = "Duration";
        public const string ScheduleItemDummy = "ScheduleItemDummy";
        public const string SpecialTimeRange = "SpecialTimeRange";
        public const string StartTime = "StartTime";
        public const string Plugin = "Plugin";
        public const string PluginSettings = "PluginSettings";
        public const string AnalysisSettings = "AnalysisSettings";
        public const string ScheduleItemPlugin = "ScheduleItemPlugin";
        public const string Sensor = "Sensor";
        public const string MotionDetection = "Motion Detection";
        public const string VideoAnalytic = "Intelligent Function";
        public const string AudioDetection = "Volume Detection";
        public const string ScreamDetection = "Scream Detection";
        public const string LinkedEvent = "Linked Event";
        public const string MotionSensor = "MotionSensor";
        public const string Continuous = "Continuous";
        public const string PluginRef = "PluginRef";
        /// <summary>
        /// Both axis prefixes end in ::, so a node name follows directly. For example, Descendant +
        /// CameraObject gives descendant::CameraObject, which searches every level below the
        /// context node, while the ancestor axis searches upward.
        /// </summary>
        public const string Descendant = "descendant::";
        public const string Ancestor = "ancestor::";
        /// <summary>
        /// These openers end in a single quote. A full predicate is opener + value + Apostrophe +
        /// CloseBracket; for example, IDQuery + "3" + Apostrophe + CloseBracket gives [ID='3']. A
        /// value containing an apostrophe would end the XPath literal early.
        /// </summary>
        public const string OptionQuery = "[Option='";
        public const string IDQuery = "[ID='";
        public const string MotionSensorRefQuery = "[MotionSensorRef='";
        public const string PluginRefQuery = "[PluginRef='";
        public const string OpenBracket = "[";
        public const string Quote = "\"";
        public const string CloseBracket = "]";
        public const string OpenParenthesis = "(";
        public const string CloseParenthesis = ")";
        public const string FrameRate = "FrameRate";
        /// <summary>
        /// FrameRateValue and AudioInfo are joined by the compiler, giving FrameRateValue and
        /// AudioInfo. Renaming FrameRate or Audio changes these as well.
        /// </summary>
        public const string FrameRateValue = FrameRate + "Value";
        public const string Size = "Size";
        public const string Audio = "Audio";
        public const string AudioInfo = Audio + "Info";
        public const string Streaming = "Streaming";
        public const string Priority = "Priority";
        public const string AreaNumber = "AreaNumber";
        public const string NotSpecified = "Not specified";
        public const string NotSupported = "Not supported";
        public const string AutoForDomes = "Auto (for domes)";
        public const string InfinityFocus = "Fixed at infinity";
        /// <summary>
        /// The leading digit in each label makes an ordinal string sort put the labels in priority
        /// order, with "1. Highest" first. PriorityOne to PriorityFive and DefaultPriority "4" use
        /// the same numbers, so the default pairs with "4. Low".
        /// </summary>
        public const string Highest = "1. Highest";
        public const string High = "2. High";
        public const string Medium = "3. Medium";
        public const string Low = "4. Low";
        public const string Lowest = "5. Lowest";
        public const string Record = "Record";
        public const string WeeklyTimeRange = "WeeklyTimeRange";
        public const string Colon = ":";
        /// <summary>
        /// For example, an hour "07" + ColonDoubleZero gives "07:00".
        /// </summary>
        public const string ColonDoubleZero = Colon + "00";
        public const string Content = "Content";
        public const string Apostrophe = @"'";
        public const string DiskManagement = "DiskManagement";
        public const string MirrorRecordingMode = "MirrorRecordingMode";
        /// <summary>
        /// True and False are lowercase, as XML Schema booleans are written, while StrTrue and
        /// StrFalse match the capitalised text of bool.ToString(). An ordinal comparison succeeds
        /// only against the set with matching case, although bool.Parse accepts either.
        /// </summary>
        public const string True = "true";
        public const string False = "false";
        public const string DefaultMaxLimit = "DefaultMaxLimit";
        public const string MaxFileSize = "MaxFileSize";
        public const string MaxFileDuration = "MaxFileDuration";
        public const string PerformanceSettings = "PerformanceSettings";
        public const string LowDiskSpaceThreshold = "LowDiskSpaceThreshold";
        public const string FrameRateReduction = "FrameRateReduction";
        public const string RetainedHistory = "RetainedHistory";
        public const string HighWaterMark = "HighWaterMark";
        public const string LowWaterMark = "LowWaterMark";
        /// <summary>
        /// Twelve weeks are 84 days, so MaxWeekLimit ends six days short of MaxDayLimit 90.
        /// </summary>
        public const int MaxDayLimit = 90;
        public const int MaxWeekLimit = 12;
        public const string RetainedDurationUnit = "RetainedDurationUnit";
        public const string RetainedDurationQuantity = "RetainedDurationQuantity";
        public const string EventSettings = "EventSettings";
        public const string EventPriorities = "EventPriorities";
        public const string StorageServerStarted = "StorageServerStarted";
        public const string StorageServerStartupFailure = "StorageServerStartupFailure";
        public const string RemoteTrigger = "RemoteTrigger";
        public const string RecordingEventPriority = "Recording";
        public const string LowDiskSpaceDelete = "LowDiskSpaceDelete";
        public const string LowDiskSpaceWarning = "LowDiskSpaceWarning";
        public const string CameraServerConnectionError = "CameraServerConnectionError";
        public const string ChangeRecordingFrameRate = "ChangeRecordingFrameRate";
        public const string NetworkPath = "NetworkPath";
        public const string Subject = "Subject";
        public const string EmailNotification = "EmailNotification";
        public const string EmailAddress = "EmailAddress";
        public const string EmailAddressTo = "EmailAddressTo";
        /// <summary>
        /// EmailAddressSlashTo is EmailAddress and EmailAddressTo joined by a slash, a relative
        /// XPath to the recipient element.
        /// </summary>
        public const string EmailAddressSlashTo = "EmailAddress/EmailAddressTo";
        public const string EmailAddressFrom = "EmailAddressFrom";
        public const string MinPriority = "MinPriority";
        public const string EmailServerSettings = "EmailServerSettings";
        public const string SMTPServerNode = "SMTPServer";
        public const string AuthenticationNone = "AuthenticationNone";
        public const string POPBeforeSMTP = "POPBeforeSMTP";
        public const string POPServerNode = "POPServer";
        public const string SMTPAuth = "SMTPAuth";
        /// <summary>
        /// Both descendant queries open the Host predicate with a double quote. They need the host
        /// value and then BackslashCloseBracket to close, giving for example
        /// descendant::CameraServerObject[Host="name"].
        /// </summary>
        public const string DescendantCameraServerHost = "descendant::CameraServerObject[Host=\"";
        public const string DescendantStorageServerHost = "descendant::StorageServerObject[Host=\"";
        public const string Host = "Host";
        public const string Port = "Port";
        public const string User = "User";
        public const string Password = "Password";
        public const string SSL = "SSL";
        public const string MotionSensorObject = "MotionSensorObject";
        public const string Invert = "Invert";
        public const string UserName = "user name";
        public const string GroupName = "group name";
        public const string SSGObjectID = "StorageServerGroupObject/ID";
        /// <summary>
        /// These are the strings "1" to "4". TwoStr is named differently because the int constant
        /// Two appears further down.
        /// </summary>
        public const string One = "1";
        public const string TwoStr = "2";
        public const string Three = "3";
        public const string Four = "4";
        /// <summary>
        /// This opener uses a single quote, so it closes with Apostrophe plus CloseBracket.
        /// </summary>
        public const string DescendantStorageServerGroupID = "descendant::StorageServerGroupObject[ID='";
        public const string UserObject = "UserObject";
        public const string UserObjectID = UserObject +"[ID='";
        /// <summary>
        /// Expands to /ConfigManager/Configuration/GroupObject/GroupName. It reads GroupObject,
        /// which is declared on the next line; C# constants may refer to later constants as long as
        /// there is no cycle.
        /// </summary>
        public const string ConfigGroupName = "/" + ConfigManager + "/" + Configuration + "/" + GroupObject + "/GroupName";
        public const string GroupObject = "GroupObject";
        public const string GroupObjectID = GroupObject +"[ID='"; 
        public const string GroupNameNode = "GroupName";
        /// <summary>
        /// Qualifying GroupObject with the class name refers to the same constant as the bare name
        /// used on the line above.
        /// </summary>
        public const string ConfigGroupObject = "/" + ConfigManager + "/" + Configuration + "/" + UIConstants.GroupObject;
        /// <summary>
        /// The leading slash makes these paths absolute, so they select from the document root
        /// whatever the context node is. This one expands to
        /// /ConfigManager/Configuration/StorageServerGroupObject/StorageServers/StorageServerObject,
        /// and ConfigLoggedInUser extends the same path with
        /// /StorageServerStatusObject/LoggedInUsers/UserDetails.
        /// </summary>
        public const string ConfigStorageServerObject = "/" + ConfigManager + "/" + Configuration + "/" + StorageServerGroupObject + "/StorageServers/" + StorageServerObject;
        /// <summary>
        /// This path also starts with a slash, so it is absolute. Evaluated in a document whose
        /// root element is not StorageServers, it selects nothing. ConfigUserXmlUserPath below has
        /// no leading slash and is resolved from the context node.
        /// </summary>
        public const string ConfigStorageServerXmlSsPath = "/StorageServers/StorageServer";
        public const string ConfigLoggedInUser = "/" + ConfigManager + "/" + Configuration + "/" + StorageServerGroupObject + 
                                                 "/StorageServers/" + StorageServerObject + "/StorageServerStatusObject" + 
                                                 "/LoggedInUsers/UserDetails"; 
        public const string ConfigUserXmlUserPath = "Users/User";
        public const string ConfigUserObject = "/" + ConfigManager + "/" + Configuration + "/UserObject";
        /// <summary>
        /// Expands to /ConfigManager/Configuration/StorageServerGroupObject/KeywordList/Keyword.
        /// </summary>
        public const string ConfigKeywordList =
          "/" + ConfigManager + "/" + Configuration + "/"
          + StorageServerGroupObject + "/KeywordList/Keyword";
        /// <summary>
        /// CameraServerXPath further down holds identical text as a plain literal. One copy is
        /// built from constants and the other is not, so they stay equal only while both are edited
        /// together.
        /// </summary>
        public const string ConfigCameraServerObject =
          "/" + ConfigManager + "/" + Configuration + "/" + CameraServerObject;
        public const string DiskSettingsDiskSpaceLimit = "DiskSettings/LocalDisks/DiskDrive/DiskSpaceLimit";
        public const string DiskDrive = "DiskDrive";
        public const string DiskAllocation = "DiskAllocation";
        public const string DiskRef = "DiskRef";
        public const string DiskFreeSpace = "DiskFreeSpace";
        public const string DiskQueue = "DiskQueue";
        public const string NetworkDisks = "NetworkDisks";
        public const string NetworkDrive = "NetworkDrive";
        public const string RootFolder = "rootFolder";
        public const int MyNetworkPlaces = 0x0012;
        public const string DiskInUse = "DiskInUse";
        public const string DiskSpaceLimit = "DiskSpaceLimit";
        public const string TotalDiskSpace = "TotalDiskSpace";
        public const string Letter = "Letter";
        public const string VolumeLabel = "VolumeLabel";
        public const string DriveDisplay = "DriveDisplay";
        public const string SortData = "SortData";
        /// <summary>
        /// The network path goes between the opening single quote and Apostrophe plus CloseBracket.
        /// A path containing an apostrophe would end the XPath literal early.
        /// </summary>
        public const string NetworkDrivePath = "NetworkDrive[NetworkPath='";
        public const string BelongsToGroupID = "BelongsTo/GroupObject/ID";
        public const string BelongsToGroupName = "BelongsTo/GroupObject/GroupName";
        /// <summary>
        /// Expands to UserObject/BelongsTo/GroupObject/ID, a relative path from the context node.
        /// </summary>
        public const string UserBelongsToGroupID = UserObject + "/" + BelongsToGroupID;
        public const string UserNameNode = "UserName";
        public const string MailServerUserNameNode = "MailServerUserName";
        #endregion

        #region XML_Warning
        /// <summary>
        /// Both prefixes start with a newline, so each message appended to accumulated text begins
        /// on its own line. These are normal literals, so \n and \t here are real newline and tab
        /// characters, not backslash text.
        /// </summary>
        public const string XMLWarning = "\nWARNING: ";
        public const string XMLError = "\nERROR: ";
        public const string NewLine = "\n";
        public const string TwoNewLine = "\n\n";
        public const string IndentChars = "\n\t";
        #endregion

        #region Menu_View
        public const string MaxLiveFrameRate = "MaxLiveFrameRate";
        public const string ManualRecordingDuration = "ManualRecordingDuration";
        public const string AutoAdjustFrameRate = "AutoAdjustFrameRate";
        public const string UseLargeFonts = "UseLargeFonts";
        public const string FullScreenMode = "FullScreenMode";
        public const string PromptLayoutSaveChanges = "PromptLayoutSaveChanges";
        public const string PromptSetupRecordingSchedules = "PromptSetupRecordingSchedules";
        public const string ShowRecordingSchedules = "ShowRecordingSchedules";
        public const string AudioTimer = "AudioTimer";
        public const string StrTrue = "True";
        public const string StrFalse = "False";
        /// <summary>
        /// Each of these lines holds three related constants: a setting name, its Value node and
        /// its EventPriority node. The pattern repeats for the timeline, video window, notification
        /// and acknowledgement settings. The last trio uses AcknowledgementEventPriority, which
        /// does not start with the setting's full name.
        /// </summary>
        public const string ShowEventsInLiveEventsLog = "ShowEventsInLiveEventsLog";             public const string ShowEventsInLiveEventsLogValue = "ShowEventsInLiveEventsLogValue";            public const string ShowEventsInLiveEventsLogEventPriority = "ShowEventsInLiveEventsLogEventPriority";
        public const string ShowEventsInTimeline = "ShowEventsInTimeline";                       public const string ShowEventsInTimelineValue = "ShowEventsInTimelineValue";                      public const string ShowEventsInTimelineEventPriority = "ShowEventsInTimelineEventPriority";
        public const string ShowVideoWindow = "ShowVideoWindow";                                 public const string ShowVideoWindowValue = "ShowVideoWindowValue";                               public const string ShowVideoWindowEventPriority = "ShowVideoWindowEventPriority";
        public const string OperatorNotification = "OperatorNotification";                       public const string OperatorNotificationValue = "OperatorNotificationValue";                      public const string OperatorNotificationEventPriority = "OperatorNotificationEventPriority";
        public const string FlashEventIndicator = "FlashEventIndicator";
        public const string PlayAudioAlert = "PlayAudioAlert";
        public const string DisplayEventIndicator = "DisplayEventIndicator";
        public const string EventAcknowledgement = "EventAcknowledgement";                       public const string EventAcknowledgementValue = "EventAcknowledgementValue";                     public const string AcknowledgementEventPriority = "AcknowledgementEventPriority";
        public const string MotionDetectionNode = "MotionDetection";
        public const string SensorEvent = "SensorEvent";
        public const string ExternallyTriggeredEvent = "ExternallyTriggeredEvent";
        public const string VideoAnalyticNode = "VideoAnalytic";
        public const string VideoAnalyticInfo = "VideoAnalyticInfo";
        public const string LinkedEventInfo = "LinkedEventInfo";
        public const string AudioDetect = "AudioDetect";
        public const string ScreamDetect = "ScreamDetect";
        public const string AudioDetectionNode = "AudioDetection";
        public const string ScreamDetectionNode = "ScreamDetection";
        public const string LinkedEventNode = "LinkedEvent";
        public const string VideoRecording = "VideoRecording";
        /// <summary>
        /// IntelligentVideo and IntelligentAudio repeat the text of VideoAnalytic and
        /// AudioDetection, and IntelligentAudioPlugin repeats VolumeDetectionPluginName. They are
        /// separate literals with equal values.
        /// </summary>
        public const string IntelligentVideo = "Intelligent Function";
        public const string IntelligentAudio = "Volume Detection";
        public const string IntelligentAudioPlugin = "Volume Detection Plugin";
        public const string IntelligentScreamPlugin = "Scream Detection Plugin";
        public const string IntelligentLinkedPlugin = "Camera Server Linked Event Plugin";
        public const string IntelligentFunctionPlugin = "Intelligent Function Plugin";
        public const string ShowOffEvents = "ShowOffEvents";
        public const string StorageServerStartStop = "StorageServerStartStop";
        public const string StorageServerCommunicationError = "StorageServerCommunicationError";
        public const string CameraFilesDeleted = "CameraFilesDeleted";
        public const string FilesDeletedLowDiskSpace = "FilesDeletedLowDiskSpace";
        public const string RecordingFrameRateReduced = "RecordingFrameRateReduced";
        public const string RecordingSuspended = "RecordingSuspended";
        public const string CameraCommunicationError = "CameraCommunicationError";
        public const string Save = "Save";
        #endregion

        #region Slider
        /// <summary>
        /// The factor is 1024 rather than 1000, so 2 megabits convert to 2048 kilobits. It is a
        /// double, so dividing by it keeps any fraction.
        /// </summary>
        public const double KiloBitsPerMegaBit = 1024;

        /// <summary>
        /// NumSliderStepsNormal is 9 and NumSliderStepsSpecial is 8. NumSliderSteps holds the same
        /// number as the special count.
        /// </summary>
        public const int NumSliderSteps = 8;
        public const int NumSliderStepsNormal = 9;
        public const int NumSliderStepsSpecial = 8;
        public const int SliderPrecision = 4;
        /// <summary>
        /// The slider bounds pair up as minimum and maximum: flash 1 to 99, recording duration 30
        /// to 300, and audio timer 0 to 60, with 1 as the lowest default for the audio timer.
        /// </summary>
        public const int MinValueFlashEvent = 1;
        public const int MaxValueFlashEvent = 99;
        public const int MinValueRecordingDuration = 30;
        public const int MaxValueRecordingDuration = 300;
        public const int MinValueAudioTimer = 0;
        public const int MinDefaultValueAudioTimer = 1;
        public const int MinMaximumRetHistory = 1;
        public const int MaxValueAudioTimer = 60;
        public const int ZoomSliderDelay = 400;
        #endregion

        #region File_Dialog
        public const string DriveC =  @"c:\";
        /// <summary>
        /// Filters use the dialog format of description|pattern pairs separated by |, and
        /// FilterCsvTxtFiles holds two pairs. If FilterIndex 2 is assigned to
        /// FileDialog.FilterIndex, which counts from 1, the csv pair is preselected.
        /// </summary>
        public const string FilterDllFiles =  @"dll files (*.dll)|*.dll";
        public const string FilterXmlFiles =  @"xml files (*.xml)|*.xml";
        public const string FilterCsvTxtFiles =  @"txt files (*.txt)|*.txt|csv files (*.csv)|*.csv";
        public const int FilterIndex = 0x00000002;
        public const int MaxNumFilterItems = 10;
        public const string CameraXmlKeywordPath =  @"Keywords/Keyword";
        #endregion

        #region Frame_Rate
        public const string DesiredFps=  @"DesiredFps";
        public const string ActualFps=  @"ActualFps";
        public const string Fps=  @"fps";
        #endregion

        #region Server_Discovery
        public const string Receive =  @"Receive";
        public const string Write =  @"Write";
        public const string Group =  @"Group";
        public const string Server =  @"Server";
        public const string ServerRole =  @"Role";
        public const string AcceptRecording =  @"AcceptRecording";
        public const string MSRole =  @"Master";
        public const string SecSRole =  @"Secondary";
        public const string DSRole =  @"Data";
        public const string Unregistered =  @"Unregistered";
        public const string Discover =  @"Discover";
        public const string Has_PS =  @"Has_PS";
        public const string SSGNameNode =  @"SSGName";
        public const string StorageServerNode =  @"StorageServer";
        #endregion

        #region Health_Check
        public const string TotalRecordingBitRate =  @"TotalRecordingBitRate";
        public const string TotalPlaybackBitRate =  @"TotalPlaybackBitRate";
        public const string CamerasAllocated =  @"CamerasAllocated";
        public const string MemUsage =  @"MemUsage";
        public const string AvailableDiskSpace =  @"AvailableDiskSpace";
        public const string TotalEventCount = "TotalEventCount";
        // Camera Filter - Camers Tab
        public const string FilterOnArrow = "FilterOnArrow";
        public const string FilterOffArrow = "FilterOffArrow";


        public const int HealthCheckStatusRefreshRate = 5000;

        /// <summary>
        /// The icon paths are relative and use forward slashes. They resolve against the location
        /// of whatever refers to them, going up one folder before Graphics.
        /// </summary>
        public const string CameraNameIcon = @"../Graphics/CameraSelector/cameraFilter_name.png";
        public const string CameraTagIcon = @"../Graphics/CameraSelector/cameraFilter_tag.png";
        public const string CameraStatusIcon = @"../Graphics/CameraSelector/cameraFilter_status.png";
        public const string CameraModelIcon = @"../Graphics/CameraSelector/cameraFilter_model.png";
        public const string CameraSSGIcon = @"../Graphics/CameraSelector/cameraFilter_server.png";
        #endregion

        #region PTZ_for_Video
        public const string PTZControlMode = "PTZControlMode";
        public const string DragToMoveString = "Drag to Move";
        public const string AreaZoomString = "Area Zoom";
        public const string VideoControlOptions = "VideoControlOptions";
        /// <summary>
        /// Expands to VideoControlOptions/PTZControlMode, a relative path to the mode node under
        /// the options element.
        /// </summary>
        public const string VideoPTZControl = VideoControlOptions + "/" + PTZControlMode;
        public const double AreaZoomRectBorderThickness = 3;
        public const double AreaZoomDrawThresholdValue = 5;
        /// <summary>
        /// This is 4/3 scaled by 100 and truncated: 400 / 3 = 133.33, stored as 133. A check
        /// against it is therefore exact only to two decimal places of the ratio.
        /// </summary>
        public const int AspectRatio4By3 = 133;
        public const double DragToMoveLineThreshold = 5;
        public const double DragToMoveMaxArrowPercentValue = 100;
        public const string DragToMoveImagePath = @"../Graphics/CameraControl/dragtomove.png";
        public const string AreaZoomImagePath = @"../Graphics/CameraControl/areazoom.png";
        #endregion

        #region Tree_View
        public const string RootTreeItemTag = "RootItemLayoutTree";
        #endregion

        #region Image_File
        /// <summary>
        /// Patterns inside one pair are separated by "; ". Joining ImageFileFilterAllFormats,
        /// FileFilterBMP and FileFilterJPEG with FileFilterSeparator yields three selectable
        /// entries, the first covering all six extensions.
        /// </summary>
        public const string ImageFileFilterAllFormats = "All Formats|*.bmp; *.rle; *.dib; *.jpg; *.jpeg; *.jpe";
        public const string FileFilterBMP = "BMP (*.bmp, *.rle, *.dib)|*.bmp; *.rle; *.dib";
        public const string FileFilterJPEG = "JPEG (*.jpg, *.jpeg, *.jpe)|*.jpg; *.jpeg; *.jpe";
        #endregion

        #region Text_File
        public const string FileFilterSeparator = "|";
        #endregion

        #region Layout
        public const int MaxBkdgItems = 5;
        public const string FolderSeparator = "\\";
        public const int Folder2 = 3;
        #endregion

        #region Extension
        /// <summary>
        /// XMLExtension and CSVExtension include the leading dot, the form Path.GetExtension
        /// returns, for example ".xml". CsvTxtExtension holds two extensions with a bar and spaces,
        /// so it is not a single extension.
        /// </summary>
        public const string XMLExtension = ".xml";
        public const string CSVExtension = ".csv";
        public const string CsvTxtExtension = ".csv | .txt";
        #endregion

        public const string CamIdPropertyForSortingCameraData = "CamId";

        public const string CameraName = "CameraName";

        public const string SsgName = "SsgName";

        #region Screen_Resolution
        /// <summary>
        /// The small, medium and large widths 160, 320 and 640 are shared by both shapes. The 4:3
        /// heights are width × 0.75 (640 → 480), and the 16:9 heights are width × 0.5625 (640 →
        /// 360), the InverseAspectRatio values further down.
        /// </summary>
        public const int S413Width = 160;
        public const int S413Height = 120;
        public const int S169Width = 160;
        public const int S169Height = 90;
        public const int M413Width = 320;
        public const int M413Height = 240;
        public const int M169Width = 320;
        public const int M169Height = 180;
        public const int L413Width = 640;
        public const int L413Height = 480;
        public const int L169Width = 640;
        public const int L169Height = 360;
        #endregion

        #region Sm_Thumbnail
        public const int PointerWidth = 24;
        public const int PointerHeight = 38;
        public const int PointerRubberbandHeight = 34;
        public const int PointerCircleRadius = 10;
        public const int PointerCircleTriangleGap = 2;
        public const int PointerTriangleBaseHalfLength = 4;
        public const int InitPointerPos = 50;
        #endregion

        #region MaxVideoWindow
        public const int MaximumVW = 32;
        public const int MaxDynLytVW = 25;
        #endregion

        #region Active_OpState
        public const int OperationStartOne = 0;
        public const int OperationEndOne = 1;
        public const int OperationStartTwo = 2;
        public const int OperationEndTwo = 4;
        #endregion

        #region Duration
        /// <summary>
        /// DurationMinValue 15 equals MinSchedDuration. MinDurationValue 5 to MaxDurationValue 9999
        /// is a separate, wider range; its top is the largest four-digit number, matching
        /// MaxDurationDigits 4.
        /// </summary>
        public const int DurationMaxValue = 60;
        public const int DurationMinValue = 15;
        public const int MinDurationValue = 5;
        public const int MaxDurationValue = 9999;
        public const int MaxDurationDigits = 4;
        #endregion

        #region Other_Events_Filter
        /// <summary>
        /// The filter position ranges sit back to back: status 0 to 6, event priority 7 to 11,
        /// event type 12 to 19, and tags from 20 with no end given. Each end is one below the next
        /// start, which gives sizes of 7, 5 and 8.
        /// </summary>
        public const int TagStart = 20;
        public const int StatusStart = 0;
        public const int StatusEnd = 6;
        public const int EvTypeStart = 12;
        public const int EvTypeEnd = 19;
        public const int EvtPrtyStart = 7;
        public const int EvtPrtyEnd = 11;
        public const int MaximumRuleCount = 5;
        #endregion

        #region Camera_Xpath
        /// <summary>
        /// CameraServerXPath matches ConfigCameraServerObject text. CameraObjectPath equals
        /// CameraServerXPath followed by /Cameras/CameraObject, while CameraPath is relative and
        /// reaches the CameraName child from a camera server node.
        /// </summary>
        public const string CameraServerXPath = "/ConfigManager/Configuration/CameraServerObject";
        public const string StorageServerXPath = "/ConfigManager/Configuration/StorageServerGroupObject";
        public const string CameraPath = "Cameras/CameraObject/CameraName";
        public const string CameraObjectPath = "/ConfigManager/Configuration/CameraServerObject/Cameras/CameraObject";
        public const string CameraStatusObject = "CameraStatusObject";
        public const string CameraStatus = "CameraStatus";
        #endregion

        public const string RectangleDigitalZoomMarkInZoomSlider = "RectangleDigitalZoomMarkInZoomSlider";

        #region Resize_Per_Scenario
        /// <summary>
        /// ObjectVWWidth and ObjectVWHeight give 320 by 240, the same 4:3 size as
        /// DefaultVideoWindowWidth and DefaultVideoWindowHeight.
        /// </summary>
        public const int ObjectVWHeight = 240;
        public const int ObjectVWWidth = 320;

        public const int NextPositionBy20 = 20;
        #endregion

        #region Spinner
        /// <summary>
        /// SpinUp is -1 and SpinDown is 1, the opposite signs of DurationUp 1 and DurationDown -1
        /// further down. The two sets cannot be swapped for each other.
        /// </summary>
        public const int SpinUp = -1;
        public const int SpinDown = 1;
        public const int SpinReset = 0;
        #endregion
        #region Resolution
        /// <summary>
        /// MaxGridWidth 2560 pairs with 1920 for 4:3 (2560 × 0.75) and 1440 for 16:9 (2560 ×
        /// 0.5625). The minimums follow the same rule from 160, giving 120 and 90, and the default
        /// width 640 gives 480 and 360. MaxDisplayWidth and MaxDisplayHeight are both larger than
        /// the largest grid.
        /// </summary>
        public const int MaxDisplayWidth = 2600;
        public const int MaxDisplayHeight = 2000;
        public const int DefaultGridWidth = 640;
        public const int DefaultGridHeightFourByThree = 480;
        public const int DefaultGridHeightSixteenByNine = 360;
        public const int MaxGridHeightFourByThree = 1920;
        public const int MinGridHeightFourByThree = 120;
        public const int MaxGridHeightSixteenByNine = 1440;
        public const int MinGridHeightSixteenByNine = 90;
        public const int MaxGridWidth = 2560;
        public const int MinGridWidth = 160;
        #endregion

        public const int MaxLen = 4;
        public const string Shared = "shared";
        public const int NumUntitled = 1;
        /// <summary>
        /// All four strings are two characters long, matching TimeStringLength 2. A single-digit
        /// value such as 7 needs a leading ZeroChar to be shown or compared in the same form.
        /// </summary>
        public const string MaximumHour = "24";
        public const string MinimumHourMinute = "00";
        public const string MaximumSpinHour = "23";
        public const string MaximumSpinMinuteSecond = "59";
        /// <summary>
        /// NormalTab and SpecialTab are tab positions 0 and 1. Their order matches
        /// SliderPositionNormal and SliderPositionSpecial further down.
        /// </summary>
        public const int NormalTab = 0;
        public const int SpecialTab = 1;
        public const int MinSchedDuration = 15;
        public const int DurationUp = 1;
        public const int DurationDown = -1;
        public const int DurationReset = 0;
        public const int Zero = 0;
        public const double ZeroDouble = 0;
        public const int OneInt = 1;
        /// <summary>
        /// MinDifferenceThreshold is a tolerance for comparing doubles instead of testing them with
        /// ==. For example, 0.1 + 0.2 differs from 0.3 by about 5.5e-17, far below 0.001, so the
        /// two count as equal.
        /// </summary>
        public const double MinFrameRate = 0.1;
        public const double MinDifferenceThreshold = 0.001;
        public const char ZeroChar = '0';
        public const string ZeroStr = "0";
        public const int TimeStringLength = 2;
        /// <summary>
        /// With Monday at 0, the real days run 0 to 6. Index 7, equal to OneWeek and MaxDayVal,
        /// lies one past the last real day, and MondayDummyIndex takes that slot.
        /// </summary>
        public const int MondayRealIndex = 0;
        public const int MondayDummyIndex = 7;
        public const int MaxWaitTime = 10000; // ms
        /// <summary>
        /// The event-search columns run 1 to 6 and include a storage server group column. The
        /// EventsGridColumn set further down has no such column, so Camera is 3 here but 2 there,
        /// and mixing the sets shifts every column after the first.
        /// </summary>
        public const int EventSearchColumnEvent = 1;
        public const int EventSearchColumnSsg = 2;
        public const int EventSearchColumnCamera = 3;
        public const int EventSearchColumnPriority = 4;
        public const int EventSearchColumnDateTime = 5;
        public const int EventSearchColumnTags = 6;
        /// <summary>
        /// The offsets are negative minutes, so adding one to a time with AddMinutes moves it back.
        /// For example, now plus EventsDateTimeLast30Minutes is thirty minutes ago, and the
        /// last-hour option is written as -60 minutes.
        /// </summary>
        public const int EventsDateTimeLast5Minutes = -5;
        public const int EventsDateTimeLast10Minutes = -10;
        public const int EventsDateTimeLast30Minutes = -30;
        public const int EventsDateTimeLastHour = -60;
        public const double SelectedSchedItemBorderThickness = 2;
        public const int MaxResizeThreshold = 5;
        public const int MinHandCursor = 5;
        public const string SelectedSchedItemBorderBrush = "SelectedSchedItemBorderBrush";
        public const int Two = 2;
        public const int Five = 5;
        public const string FiveStr = "5";
        public const int Six = 6;
        public const int Ten = 10;
        public const double MaxFpsForStreamingRec = 10;
        public const int MaxDefaultTagID = 6;
        /// <summary>
        /// Left and Right are single chars 'l' and 'r', unlike the string LeftStr "Left" used as a
        /// node name.
        /// </summary>
        public const char Left = 'l';
        public const char Right = 'r';
        public const string CBRecSchedFormat = "ViewerRecordingSchedule";
        public const string ViewerVideoWindowFormat = "ViewerVideoWindow";
        /// <summary>
        /// Expands to a WeeklyTimeRange element holding StartDayOfWeekTime, which contains empty
        /// DayOfWeek and StartTime elements, followed by an empty Duration element. Being a
        /// constant expression, the template follows any renamed element constant after a rebuild.
        /// </summary>
        public const string WeeklyTimeRangeTemplate = "<" + UIConstants.WeeklyTimeRange + ">" +
                                "<" + UIConstants.StartDayOfWeekTime + ">" +
                                "<" + UIConstants.DayOfWeek + ">" +
                                "</" + UIConstants.DayOfWeek + ">" +
                                "<" + UIConstants.StartTime + ">" +
                                "</" + UIConstants.StartTime + ">" +
                                "</" + UIConstants.StartDayOfWeekTime + ">" +
                                "<" + UIConstants.Duration + ">" +
                                "</" + UIConstants.Duration + ">" +
                          "</" + UIConstants.WeeklyTimeRange + ">"; 

        /// <summary>
        /// AdministratorGroup and AdministratorUser differ only in the case of their first letter.
        /// An ordinal comparison keeps them distinct, while a case-insensitive one treats them as
        /// equal.
        /// </summary>
        public const string AdministratorGroup = "Administrator";
        public const string AdministratorUser = "administrator";
        public const string AdministratorGroupId = "1";
        public const string Operator = "Operator";

        /// <summary>
        /// Both are verbatim literals, so DoubleSlash holds two backslash characters and
        /// SingleSlash holds one.
        /// </summary>
        public const string DoubleSlash = @"\\";
        public const string SingleSlash = @"\";

        /// <summary>
        /// The value begins with a backslash and ends with a period, so it is appended to a base
        /// path and followed by more text after the dot.
        /// </summary>
        public const string BackupFolder = @"\NVR30.";

        /// <summary>
        /// These paths begin with a backslash, which suits string concatenation: Path.Combine
        /// treats a second part starting with a separator as rooted and drops the first part. Each
        /// equals "\" + the folder constant + "\" + the file name constant below, for example
        /// \Config\storage_server.cfg. As separate literals they must be edited together.
        /// PluginPath has no folder or file name twin.
        /// </summary>
        public const string ConfigPath = @"\Config\storage_server.cfg";
        public const string OpaquePath = @"\Opaque\opaque.bak";
        public const string ApachePath = @"\Apache\NVR_users.txt";
        public const string PluginPath = @"\Plugin\plugin.bak";

        public const string ConfigFilename = "storage_server.cfg";
        public const string OpaqueFilename = "opaque.bak";
        public const string ApacheFilename = "NVR_users.txt";

        /// <summary>
        /// The parameter names are the lowercase forms of ConfigFolder, OpaqueFolder and
        /// ApacheFolder. They are held as separate literals.
        /// </summary>
        public const string ConfigParam = "config";
        public const string OpaqueParam = "opaque";
        public const string ApacheParam = "apache";

        public const string ConfigFolder = "Config";
        public const string OpaqueFolder = "Opaque";
        public const string ApacheFolder = "Apache";

        /// <summary>
        /// In a custom format string T is not a specifier, so it is copied as is, and fff gives
        /// milliseconds. The time part uses hyphens, so the formatted text contains no colon, a
        /// character that Windows does not allow in file names.
        /// </summary>
        public const string DateFormat = @"yyyy-MM-ddTHH-mm-ss.fff";

        /// <summary>
        /// StateNone, StateOff and StateOn give a three-way state of -1, 0 and 1, so zero means off
        /// rather than unset.
        /// </summary>
        public const int StateNone = -1;
        public const int StateOff = 0;
        public const int StateOn = 1;
        public const int MenuRowHeightZero = 0;
        public const int BitmapResourceId = 101;
        public const int BitmapResourceIdLite = 103;
        public const string SplashScreenClassName = "SplashScreen";
        public const int SysMetricsXScreen = 0;
        public const int SysMetricsYScreen = 1;
        public const int NoReDraw = 0;
        /// <summary>
        /// These style bits are uint because WindowStylePopup, 2147483648 (0x80000000), is above
        /// int.MaxValue. WindowStyleToolWindow is 0x80 and WindowStyleVisible is 0x10000000, so
        /// OR-ing popup with visible gives 0x90000000.
        /// </summary>
        public const uint WindowStyleToolWindow = 128;
        public const uint WindowStylePopup = 2147483648;
        public const uint WindowStyleVisible = 268435456;
        public const int CursorValue = 32512;
        /// <summary>
        /// The opacity values range from 0 (Transparent) to 1 (Opaque). TimelineOpacityGray 0.2
        /// leaves a greyed timeline at one fifth of full opacity.
        /// </summary>
        public const double TimelineOpacityGray = 0.2;
        public const double Opaque = 1;
        public const double Transparent = 0;
        public const double TimelineOpacityNormal = 1;
        public const string Manual = "Manual";
        public const string Play = "Play";
        public const string Pause = "Pause";
        public const string Rewind = "Rewind";
        public const string FastForward = "Fast Forward";
        public const string PrevFrame = "Previous Frame";
        public const string NextFrame = "Next Frame";
        public const string PrevEvent = "Previous Event";
        public const string NextEvent = "Next Event";
        public const string Far = "Far";
        public const string Near = "Near";
        public const string Stop = "Stop";
        /// <summary>
        /// Both speed defaults hold "Fast", the same text as JK_Fast further down, as separate
        /// literals.
        /// </summary>
        public const string PanTiltSpeedDefault = "Fast";
        public const string ZoomSpeedDefault = "Fast";
        public const string OneShotAF = "OneShotAF";
        public const string AdjustFocusManually = "AdjustFocusManually";
        public const string SetFocusManualMode = "SetFocusManualMode";
        public const string AdjustPTSpeed = "AdjustPTSpeed";
        public const string AdjustPTSpeedForJoystick = "AdjustPTSpeedForJoystick";
        public const string AdjustZoomSpeed = "AdjustZoomSpeed";
        /// <summary>
        /// Same text as SelnevelVBC300NA and SelnevelVBC300PA, so model matching stays consistent
        /// only if both are changed together.
        /// </summary>
        public const string C300NACamModel = "Selnevel VB-C300NA";
        public const string C300PACamModel = "Selnevel VB-C300PA";
        public const string InitSettings = "viewerinitsettings";
        /// <summary>
        /// A root element with an empty body split by a real newline. Loading it gives a document
        /// whose root has no child elements yet.
        /// </summary>
        public const string InitSettingsHeader = "<InitialSettings>\n</InitialSettings>";
        public const string MainWindow = "MainWindow";
        public const string Tab = "Tab";
        public const string LayoutName = "LayoutName";
        public const string LayoutSsgId = "LayoutSsgId";
        public const string LayoutOpaqueId = "LayoutOpaqueId";
        public const string LayoutSequenceElementOrder = "Order";
        public const string LayoutMenuInMenubar = "LayoutMenuInMenubar";
        public const string LayoutMenuInToolbar = "LayoutMenuInToolbar";
        public const string DurationPerLytComboBox = "EditableComboBoxDurationPerLayoutInNewLayoutSequence";
        public const string SharedDialog = "SharedDialog";
        public const string CameraSelector = "CameraSelector";
        public const string CameraControl = "CameraControl";
        public const string LiveEventsLog = "LiveEventsLog";
        public const string LiveEventsList = "LiveEventsList";
        public const string EventSearch = "EventSearch";
        public const string Panorama = "Panorama";
        public const string HealthCheck = "HealthCheck";
        public const string RecordingSched = "RecordingSched";
        public const string RecordingSchedules = "RecordingSchedules";
        public const string AdvancedCameraControl = "AdvancedCameraControl";
        public const string ViewerPTZ = "ViewerPTZ";
        public const string WindowProperties = "WindowProperties";
        public const string DialogInitialized = "DialogInitialized";
        public const string Visibility = "Visibility";
        public const string State = "State";
        public const string Minimized = "Minimized";
        public const string Maximized = "Maximized";
        public const string AudioPanel = "AudioPanel";
        public const string AudioPanelOptions = "AudioPanelOptions";
        public const string ListenWhilstUsingMic = "ListenWhilstUsingMic";
        public const string UseSilenceDetection = "UseSilenceDetection";
        public const string WidthNode = "Width";
        public const string HeightNode = "Height";
        public const string Position = "Position";
        public const string LeftStr = "Left";
        public const string Top = "Top";
        public const string MenuView = "MenuView";
        public const string VideoWindowTitleBars = "VideoWindowTitleBars";
        public const string ToolBar = "ToolBar";
        public const string Timeline = "Timeline";
        public const string TimelineHeight = "TimelineHeight";
        public const string TimelineSliderPosition = "TimelineSliderPosition";
        public const string StatusBar = "StatusBar";
        public const string StorageServerGroups = "StorageServerGroups";
        public const string StorageServerGroupId = "StorageServerGroupId";

        public const int PersonalLytPathInfoCount = 2;
        public const int MaxNumTabs = 5;
        public const string ShutterPrefix = @"1/";
        public const string DefaultMJPEGFrameRate = @"5";
        public const string UserXmlGroupNamePath = @"GroupName";
        public const string ClientVersion = @"ClientVersion";
        public const string ClientType = @"ClientType";
        public const string SSName = @"SSName";
        public const string UserStatus = @"UserStatus";
        public const string UserXmlNamePath = @"UserName";
        /// <summary>
        /// The {0} is a string.Format placeholder: string.Format(SSObjectQuery, "7") gives
        /// StorageServerObject[ID='7']. Any literal brace added to this text would have to be
        /// doubled.
        /// </summary>
        public const string SSObjectQuery = @"StorageServerObject[ID='{0}']";

        #region Camera_Resolution
        /// <summary>
        /// Each Res name is strRes followed by the matching VideoSize text, so "Res" + "640x480"
        /// gives Res640x480. The same ten sizes appear in both groups.
        /// </summary>
        public const string Res480x270 = "Res480x270";
        public const string Res960x540 = "Res960x540";
        public const string Res1920x1080 = "Res1920x1080";
        public const string Res320x180 = "Res320x180";
        public const string Res640x360 = "Res640x360";
        public const string Res1280x720 = "Res1280x720";
        public const string Res160x120 = "Res160x120";
        public const string Res320x240 = "Res320x240";
        public const string Res640x480 = "Res640x480";
        public const string Res1280x960 = "Res1280x960";
        #endregion

        #region Video_Window_Resolution
        /// <summary>
        /// The aspect strings have spaces around the colon, so "4:3" without spaces does not match
        /// them in a string comparison.
        /// </summary>
        public const string Aspect_4_3 = "4 : 3";
        public const string Aspect_16_9 = "16 : 9";
        public const string VideoSize160x120 = "160x120";
        public const string VideoSize320x240 = "320x240";
        public const string VideoSize640x480 = "640x480";
        public const string VideoSize1280x960 = "1280x960";
        public const string VideoSize320x180 = "320x180";
        public const string VideoSize640x360 = "640x360";
        public const string VideoSize1280x720 = "1280x720";
        public const string VideoSize480x270 = "480x270";
        public const string VideoSize960x540 = "960x540";
        public const string VideoSize1920x1080 = "1920x1080";
        #endregion

        public const bool IsReadOnly = true;
        public const string DefaultMaxBandwidthValue = "20";        public const string Underscore = "_";
        /// <summary>
        /// Joined by the compiler from Underscore, giving two underscores. Underscore itself is
        /// declared at the end of the previous line.
        /// </summary>
        public const string DoubleUnderscore = Underscore + Underscore;
        public const string PositiveSign = "+";
        /// <summary>
        /// This is the part name the standard WPF ComboBox template gives its editable text box.
        /// Template.FindName with it returns that box when the applied template defines it.
        /// </summary>
        public const string PartEditableTextBox = "PART_EditableTextBox";
        public const string PeriodString = ".";
        public const char PeriodChar = '.';
        public const char OpenBrace = '{';

        // Viewer English Japanese Language Selection
        public const string EnglishTwoLetterISOLanguageName = "en";
        /// <summary>
        /// These match CultureInfo.TwoLetterISOLanguageName values, so "ja" covers any Japanese
        /// culture whatever the region. EnglishCultureInfo is a full culture name that can be
        /// passed to the CultureInfo constructor.
        /// </summary>
        public const string JapaneseTwoLetterISOLanguageName = "ja";
        public const string EnglishCultureInfo = "en-US";

        // External Output's Japanese Name Node
        public const string ExtOutputNameJapNode = @"ExtOutputNameJap";
        // External Output's LanguageNeutral Name Node
        public const string ExtOutputNameLangNode = @"ExtOutputNameLang";

        /// <summary>
        /// The text begins with a space, so appending it to a folder name such as Program Files
        /// gives Program Files (x86).
        /// </summary>
        public const string x86FilePath = @" (x86)";

        /// <summary>
        /// ProgramData and SystemPathFolder hold single backslashes. ApplicationData is also
        /// verbatim but holds two backslashes at each separator.
        /// </summary>
        public const string ProgramData = @"\programdata";
        public const string ApplicationData = @"\\Documents and Settings\\All Users\\Application Data";
        public const string SystemPathFolder = @"\system";

        #region Webrowser Handler
        /// <summary>
        /// Each command is a self-closing XML element. SetVisibility and MotionDetectSSPriority
        /// carry a {0} for string.Format, and Format does not XML-escape the inserted text.
        /// </summary>
        public const string EnablePluginTabControl = @"<EnablePluginTabControl/>";
        public const string DisplayBlankImage = @"<DisplayBlankImage/>";
        public const string DisablePluginTabControl = @"<DisablePluginTabControl/>";

        public const string EnablePluginControls = @"<EnablePluginControls/>";
        public const string DisablePluginControls = @"<DisablePluginControls/>";

        public const string EnableAudio = @"<EnableAudio/>";
        public const string DisableAudio = @"<DisableAudio/>";

        /// <summary>
        /// DefaultPluginPermission and H264TwoStream are written as empty start and end tags rather
        /// than self-closing tags. An XML parser treats both forms as the same empty element.
        /// </summary>
        public const string DefaultPluginPermission = @"<SetPermissions></SetPermissions>";

        public const string SetVisibility = @"<SetVisibility>{0}</SetVisibility>";

        public const string StreamingForRecordingOn = @"<StreamingForRecordingOn/>";
        public const string StreamingForRecordingOff = @"<StreamingForRecordingOff/>";

        public const string H264TwoStream = @"<H264TwoStream></H264TwoStream>";
        public const string SetH264 = @"<SetH264/>";

        public const string CloseDialog = @"<CloseDialog/>";

        public const string MotionDetectSSOn = @"<MotionDetectSSOn/>";
        public const string MotionDetectSSOff = @"<MotionDetectSSOff/>";
        public const string MotionDetectSSPriority = @"<MotionPriorityValue>{0}</MotionPriorityValue>";

        public const string ControlCameras = @"ControlCameras";
        public const string ViewLiveVideo = @"ViewLiveVideo";
        #endregion

        public const string CmdAdvancedClick = @"AdvancedClick";

        public const string CmdEnableDisableMotionDetectSS = @"EnableDisableMotionDetectSS";
        public const string CmdStreamingForRecordingCheck = @"StreamingForRecordingCheck";
        public const string CmdStreamingForRecordingUncheck = @"StreamingForRecordingUncheck";

        /// <summary>
        /// The list-box tag positions and the user-control tag positions are two different
        /// orderings of 0 to 3. Position 1 holds a camera server id in the first and a list box
        /// index in the second.
        /// </summary>
        public const int ListBoxTagIndex = 0;
        public const int ListBoxTagCsId = 1;
        public const int ListBoxTagSsId = 2;
        public const int ListBoxTagDisplay = 3;

        public const int UserControlTagId = 0;
        public const int UserControlTagListBoxIdx = 1;
        public const int UserControlTagPlacementIdx = 2;
        public const int UserControlTagPluginId = 3;

        public const int DetectUsingCameraIndex = 0;
        public const int DetectUsingStorageServerIndex = 1;
        public const string Header = "Header";
        public const string CamServerID = "CamServerID";
        public const string PresetTourSupport = "PresetTourSupport";
        /// <summary>
        /// CameraServerIDNode ends with = and no quote, so the caller supplies the value, any
        /// quoting and the closing bracket. ManifestQuery likewise ends with an open bracket.
        /// </summary>
        public const string CameraServerIDNode = "Camera[" + CamServerID + @"=";
        public const string ManifestQuery = "manifest[";

        #region SpecialCamera
        //#Please update near here when the model is added.
        public const string SelnevelVBC300NA = "Selnevel VB-C300NA";
        public const string SelnevelVBC300PA = "Selnevel VB-C300PA";
        public const string SelnevelVBC60 = "Selnevel VB-C60";
        public const string SelnevelVBC50i = "Selnevel VB-C50i";
        public const string SelnevelVBC50Fi = "Selnevel VB-C50Fi";
        public const string SelnevelVBC50FSi = "Selnevel VB-C50FSi";
        public const string SelnevelVBC50iR = "Selnevel VB-C50iR";
        public const string SelnevelVBM40 = "Selnevel VB-M40";
        public const string SelnevelVBM600VE = "Selnevel VB-M600VE";
        public const string SelnevelVBM600D = "Selnevel VB-M600D";
        public const string SelnevelVBM700F = "Selnevel VB-M700F";
        public const string SelnevelVBH41 = "Selnevel VB-H41";
        public const string SelnevelVBH610VE = "Selnevel VB-H610VE";
        public const string SelnevelVBH610D = "Selnevel VB-H610D";
        public const string SelnevelVBH710F = "Selnevel VB-H710F";
        public const string SelnevelVBM400 = "Selnevel VB-M400";
        public const string SelnevelVBH410 = "Selnevel VB-H410";
        public const string SelnevelVBS30D = "Selnevel VB-S30D";
        public const string SelnevelVBS31D = "Selnevel VB-S31D";
        public const string SelnevelVBS800D = "Selnevel VB-S800D";
        public const string SelnevelVBS900F = "Selnevel VB-S900F";
        public const string SelnevelVBS300D = "Selnevel VB-S300D";
        public const string SelnevelVBS310D = "Selnevel VB-S310D";
        public const string SelnevelVBS8000D = "Selnevel VB-S8000D";
        public const string SelnevelVBS9000F = "Selnevel VB-S9000F";
        public const string SelnevelVBS805D = "Selnevel VB-S805D";
        public const string SelnevelVBS905F = "Selnevel VB-S905F";
        public const string SelnevelVBH43 = "Selnevel VB-H43";
        public const string SelnevelH630VE = "Selnevel VB-H630VE";
        public const string SelnevelH630D = "Selnevel VB-H630D";
        public const string SelnevelH730F = "Selnevel VB-H730F";
        public const string SelnevelVBM42 = "Selnevel VB-M42";
        public const string SelnevelM620VE = "Selnevel VB-M620VE";
        public const string SelnevelM620D = "Selnevel VB-M620D";
        public const string SelnevelM720F = "Selnevel VB-M720F";
        public const string SelnevelVBM50B = "Selnevel VB-M50B";
        public const string SelnevelVBR12VE = "Selnevel VB-R12VE";
        public const string SelnevelVBR13 = "Selnevel VB-R13";
        public const string SelnevelVBR13VE = "Selnevel VB-R13VE";
        public const string SelnevelVBH761LVE = "Selnevel VB-H761LVE";
        public const string SelnevelVBH760VE = "Selnevel VB-H760VE";
        public const string SelnevelVBH45 = "Selnevel VB-H45";
        public const string SelnevelVBM44 = "Selnevel VB-M44";

        public const string LowerCaseVBC = "vbc";
        /// <summary>
        /// VbcFrameRate uses the vbc prefix. XPath resolves that prefix only through an
        /// XmlNamespaceManager that maps LowerCaseVBC to VbcNamespace; without one, SelectNodes
        /// throws an XPathException because the prefix is undefined.
        /// </summary>
        public const string VbcFrameRate = "vbc:FrameRate";
        public const string VbcNamespace = "http://www.selnevel.com/ns/networkcamera/VBC";
        //#Please update near here when the model is added.

        //Recording Streaming Options Avanced Controls
        public const string Exposure = "Exposure";
        public const string ExposureModeList = "ExposureModeList";
        public const string WhiteBalance = "WhiteBalance";
        public const string CameraPosition = "CameraPosition";
        /// <summary>
        /// CameraPositionOpenCloseNode is an empty CameraPosition element.
        /// CameraPositionNotSpecified has no space, unlike NotSpecified "Not specified", so the two
        /// values never compare equal.
        /// </summary>
        public const string CameraPositionOpenCloseNode = "<CameraPosition></CameraPosition>";
        public const string CameraPositionNotSpecified = "NotSpecified";
        public const string Preset = "Preset";
        public const string FixedModelPreset = "FixedModelPreset";
        public const string PresetName = "PresetName";
        public const string PresetID = "PresetID";
        public const string CustomPreset = "CustomPreset";
        public const string MoveZoom = "MoveZoom";
        public const string Pan = "Pan";
        public const string Tilt = "Tilt";


        public const string Zoom = "Zoom";
        public const string PresetTour = "PresetTour";
        public const string FixedModelPresetTour = "FixedModelPresetTour";
        public const string TourSchedule = "TourSchedule";
        public const string PTSpeed = "PTSpeed";
        public const string ZoomSpeed = "ZoomSpeed";
        public const string PauseDuration = "PauseDuration";
        public const string Focus = "Focus";
        public const string ManualFocus = "ManualFocus";
        public const string Off = "Off";
        public const string On = "On";
        public const string ExternalOutput = "ExternalOutput";

        public const string CameraSettings = "CameraSettings";

        #endregion SpecialCamera

        #region Video Format
        /// <summary>
        /// These are the video format names as text. H264TwoWithPeriod adds _2 to the H.264 name to
        /// mark the second stream.
        /// </summary>
        public const string MJPEG = "MJPEG";
        public const string MPEG4WithDash = "MPEG-4";
        public const string H264WithPeriod = "H.264";
        public const string H264TwoWithPeriod = "H.264_2";

        #endregion

        #region Display Mode
        public const string DigitalPTZ = "DigitalPTZ";
        #endregion

        public const string PreRecord = "PreRecord";
        public const string PostRecord = "PostRecord";

        public const string PresetTourWithFocus = "PresetTourWithFocus";

        #region UIResolutionConstants
        /// <summary>
        /// The initial main window size, 1024 by 768, is 4:3. The other initial sizes are
        /// independent pairs for each tool window.
        /// </summary>
        public const int InitMWWidth = 1024;
        public const int InitMWHeight = 768;
        public const int InitCamSelWidth = 200;
        public const int InitCamSelHeight = 500;
        public const int InitCamCtrlWidth = 175;
        public const int InitCamCtrlHeight = 236;
        public const int InitViewerPTZWidth = 326;
        public const int InitViewerPTZHeight = 268;
        public const int InitLiveEventsLogWidth = 660;
        public const int InitLiveEventsLogHeight = 480;
        public const int InitEventsSearchWidth = 645;
        public const int InitEventsSearchHeight = 400;
        public const int InitRecordSchedWidth = 1400;
        public const int InitRecordSchedHeight = 606;
        public const double HorizontalScrollbarHeight = 14;
        public const double VerticalScrollbarWidth = 14;
        public const int ScrollbarOffset = 10;
        public const int InitPanoramaWidth = 486;
        public const int InitPanoramaHeight = 200;
        public const int InitHealthCheckWidth = 684;
        public const int InitHealthCheckHeight = 606;
        public const int TimelineEventAreaMinimumHeight = 93;
        public const int TimelineEventSplitterBarHeight = 7;
        public const double TimelineDefaultHeight = 113;
        public const int TimelineDefaultSliderPosition = 0;
        #endregion

        public const string MultipleMenuItem = "(Multiple)";

        public const string HKNVR30Path =
                        @"SOFTWARE\Selnevel\Webview\NVR 3.0"; // HKEY_LOCAL_MACHINE
        public const string HKViewerLicense = @"ViewerLicense"; // HKEY_LOCAL_MACHINE

        //.NET installed Registry Key
        public const string HKMicrosoftPath =
        @"SOFTWARE\Microsoft"; // HKEY_LOCAL_MACHINE
        /// <summary>
        /// These registry segments carry no backslashes, so callers must join them into a key path
        /// under HKMicrosoftPath. HKV30 and HKV40 are alternatives at the same level.
        /// </summary>
        public const string HKNetFrameworkSetup = @"NET Framework Setup"; // HKEY_LOCAL_MACHINE
        public const string HKNDP = @"NDP";
        public const string HKV30 = @"v3.0";
        public const string HKV40 = @"v4.0";
        public const string HKSetup = @"Setup";
        public const string HKClient = @"Client";
        public const string HKInstallSuccess = @"InstallSuccess";
        public const string HKInstall = @"Install";

        // IPv4 Address
        public const string IPv4Pattern = "((25[0-5]|2[0-4][0-9]|[01]?[0-9]?[0-9])\\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9]?[0-9])";
        // IPv6 Address
        public const string IPv6Pattern = "[A-Fa-f0-9]{4}(:[A-Fa-f0-9]{4}){7}";
        // Host Name
        public const string HostNamePattern = "(([A-Za-z0-9]){1,2}|([A-Za-z0-9]([A-Za-z0-9\\-]){0,61}[A-Za-z0-9]))" +
                                              "(\\.(([A-Za-z0-9]){1,2}|([A-Za-z0-9]([A-Za-z0-9\\-]){0,61}[A-Za-z0-9]))){0,100}";

        #region Recording_Schedule_Specs_Only

        /// <summary>
        /// The constant's name differs from its text "ZoomSliderValue". SliderPositionNormal and
        /// SliderPositionSpecial are the two node names for weekly and special-day slider
        /// positions, with "0" as the default.
        /// </summary>
        public const string RecordingSchedValueStr = "ZoomSliderValue";
        public const string SliderPositionNormal = "Weekly";
        public const string SliderPositionSpecial = "SpecialDay";
        public const string SliderPositionDefaultValue = "0";

        #endregion
        #region Audio_Panel
        public const string ControlGridLayout = "controlGridLayout";
        public const int InitAudioPanelWidth = 236;
        public const int InitAudioPanelHeight = 0;


        #endregion
        #region Advanced_Camera_Controls_Specs_Only
        public const string Option = "Option";
        public const string Compensation = "Compensation";
        public const string Aperture = "Aperture";
        public const string AVAperture = "AVAperture";
        public const string Min = "Min";
        public const string Max = "Max";
        public const string Shutter = "Shutter";
        public const string TVShutter = "TVShutter";
        public const string Gain = "Gain";
        public const string ShadeControl = "ShadeControl";
        /// <summary>
        /// Joined by the compiler, giving ShadeControlParam here and DefogControlParam and
        /// InfraredParam below. Renaming a base constant renames its Param form too.
        /// </summary>
        public const string ShadeControlParam = ShadeControl + "Param";
        public const string DefogControl = "DefogControl";
        public const string DefogControlParam = DefogControl + "Param";
        public const string ClearIrMode = "ClearIrMode";
        public const string NightMode = "NightMode";
        public const string Infrared = "Infrared";
        public const string InfraredParam = Infrared + "Param";
        public const string RGain = "RGain";
        public const string BGain = "BGain";
        public const string MeteringMode = "MeteringMode";
        public const string ExtOutputName = "ExtOutputName";
        public const string ExtOutputValue = "ExtOutputValue";
        public const string Set = "Set";
        public const string SetFocus = "SetFocus";
        public const string AdjustFocusManuallyStop = "AdjustFocusManuallyStop";

        public const string DefaultCameraSettingsNode = "<DefaultCameraSettings/>";
        /// <summary>
        /// Expands to AdvancedRecordingSettings containing Continuous, which contains an empty
        /// CameraSettingsInfo element.
        /// </summary>
        public const string AdvancedRecordingSettingsCacheTemplate = "<AdvancedRecordingSettings>" +
            "<Continuous>" +
                "<CameraSettingsInfo/>" +
            "</Continuous>" +
        "</AdvancedRecordingSettings>";

        public const string PluginSettingsTemplate = "<PluginSettings></PluginSettings>";
        public const string PluginTemplate = "<Plugin></Plugin>";
        public const string VideoFormat = "VideoFormat";
        public const string Resolution = "Resolution";
        public const string strRes = "Res";
        public const string VideoList = "VideoList";
        public const string AspectRatio = "AspectRatio";
        public const string Value = "Value";
        public const string ExternalOutput1 = "ExternalOutput1";
        public const string ExternalOutput2 = "ExternalOutput2";
        public const string ExternalOutput3 = "ExternalOutput3";
        public const string CameraSettingsInfo = "CameraSettingsInfo";
        public const string DefaultPriority = "4";
        /// <summary>
        /// The {0} is filled by string.Format and lands between the CameraSettings tags without
        /// escaping. AnalysisSettingsTemplate is a complete CameraSettings element with a Command
        /// child.
        /// </summary>
        public const string CameraSettingsNode = "<CameraSettings>{0}</CameraSettings>";
        public const string TotalDiskSpaceLimit = "TotalDiskSpaceLimit";
        public const string DefaultSensitivitySettings = "DefaultSensitivitySettings";
        public const string ManualSensitivityValue = "ManualSensitivityValue";
        public const int DefaultManualSensitivityValue = 50;
        public const string CPUUsage = "CPUUsage";
        public const string UseMicrophoneState = "UseMicrophoneState";
        public const string Video = "Video";
        public const string AnalysisSettingsTemplate = "<CameraSettings><Command>SetAnalysisSettings</Command></CameraSettings>";
        public const int MaxLayoutFolderHierarchy = 5;
        #endregion

        /// <summary>
        /// NoLayoutOpened, NoSelectedVW and NoSSGConnected treat zero as none. LayoutNotInList uses
        /// -1 like NullIndex, the value IndexOf returns on a miss.
        /// </summary>
        public const int NoLayoutOpened = 0;
        public const int HideTabIndicator = -1;
        public const int BufferFivePixel = 5;
        public const int NoHistory = 0;

        /// <summary>
        /// MaxTabItems repeats MaxNumTabs 5, and MinTabItems keeps at least one tab.
        /// </summary>
        public const int MaxTabItems = 5;
        public const int MinTabItems = 1;
        public const int MenuItemLayouts = 13;
        public const int NoSelectedVW = 0;

        public const int NoSSGConnected = 0;
        public const int LayoutNotInList = -1;
        public const int GridHeight = 20;
        public const int MinGridHeight = 0;
        public const int TimeDelayOneSec = 1;

        #region vcPanoServer
        public const int NoMainWindow = 0;
        public const int OneMainWindow = 1;
        /// <summary>
        /// SpecialMainWindowId is the string "-1", while InactiveMainWindowTab is the int -1.
        /// Comparing an id string with the int needs a conversion.
        /// </summary>
        public const string SpecialMainWindowId = "-1";
        public const int InactiveMainWindowTab = -1;
        public const int NetFrameworkInstalled = 1;
        #endregion vcPanoServer
        public const int OneSSG = 1;

        // ===== Tool Window Node
        public const string ColumnWidths = "ColumnWidths"; // common
        /// <summary>
        /// Each width node names the saved width of one tool-window column. Node names must stay
        /// unchanged for widths saved earlier to be read back.
        /// </summary>
        public const string IconWidthNode = "IconWidth";
        public const string EventWidthNode = "EventWidth";
        public const string CameraWidthNode = "CameraWidth";  // common
        public const string PriorityWidthNode = "PriorityWidth";
        public const string DateTimeWidthNode = "DateAndTimeWidth";
        public const string TagsWidthNode = "TagsWidth";
        public const string CamHostNameWidthNode = "CamHostNameWidth";
        public const string CamPortWidthNode = "CamPortWidth";
        public const string CamDSNameWidthNode = "CamDSNameWidth";
        public const string CameraNameWidthNode = "CameraNameWidth";
        public const string CameraStatusWidthNode = "CameraStatusWidth";
        public const string StorageServerStatusWidthNode = "StorageServerStatusWidth";
        public const string UserStatusWidthNode = "UserStatusWidth";
        public const string UserClientTypeWidthNode = "UserClientTypeWidth";
        public const string DesiredFpsWidthNode = "DesiredFpsWidth";
        public const string ActualFpsWidthNode = "ActualFpsWidth";
        public const string ReceivingKbpsWidthNode = "ReceivingKbpsWidth";
        public const string WritingKbpsWidthNode = "WritingKbpsWidth";
        public const string CamSSGWidthNode = "CamSSGWidth";
        public const string StorageServerWidthNode = "StorageServerWidth";
        public const string StorageServerGroupWidthNode = "StorageServerGroupWidth";
        public const string UserStorageServerGroupWidthNode = "UserStorageServerGroupWidth";
        public const string CpuUsageWidthNode = "CpuUsageWidth";
        public const string RecordingFpsWidthNode = "RecordingFpsWidth";
        public const string PlaybackFpsWidthNode = "PlaybackFpsWidth";
        public const string ServerRoleWidthNode = "ServerRoleWidth";
        public const string CamAllocWidthNode = "CamAllocWidth";
        public const string MemUsageWidthNode = "MemUsageWidth";
        public const string AvailDiskSpaceWidthNode = "AvailDiskSpaceWidth";
        public const string TotEventsWidthNode = "TotEventsWidth";
        public const string UserNameWidthNode = "UserNameWidth";
        public const string UserGroupWidthNode = "UserGroupWidth";
        public const string ClientHostNameWidthNode = "ClientHostNameWidth";
        public const string ClientVersionWidthNode = "ClientVersionWidth";
        public const string SsHostNameWidthNode = "SsHostNameWidth";
        // ====== Tool Window Node End

        public const string DurationUnitDays = "Days";
        public const string OpaqueDataName = "OpaqueDataName";

        public const string PluginsListFilename = "PluginsList.xml";
        public const string Axis = "Axis";
        public const string Auto = "Auto"; //Shutter & Aperture
        public const string AutoFlickerless = "Auto (Flickerless)";
        public const string AutoFlickerless2 = "Auto (Flickerless2)";
        public const string AutoShutterPriority = "Auto (Shutter Priority)";
        /// <summary>
        /// These are shutter denominators: ShutterPrefix + AutoShutterValue gives "1/60", +
        /// FlickerlessShutterValue gives "1/100", and + ShutterPriorityValue gives "1/8".
        /// </summary>
        public const string AutoShutterValue = "60";
        public const string FlickerlessShutterValue = "100";
        public const string ShutterPriorityValue = "8";
        public const string AutoAperturePriority = "Auto (Aperture Priority)";
        public const string Tags = "Tags";
        public const string EventType = "Event Type";
        public const string Status = "Status";
        public const string EventPriority = "Event Priority";
        public const string StorageServerGroup = "Storage Server Group";
        public const string OperatorIs = "is";
        public const string OperatorIsnt = "isn't";
        public const string OperatorIsHigherOrEqual = "is equal or higher than";
        public const string OperatorIsLowerOrEqual = "is equal or lower than";
        public const string Monitoring = "Monitoring";
        public const string Recording = "Recording";
        public const string Connecting = "Connecting";
        public const string Idle = "Idle";
        public const string Error = "Error";
        public const string NoVideoSource = "NoVideoSource";
        public const string Unlicensed = "Unlicensed";
        public const string AllEvents = "All events";
        public const string Motion = "Motion";
        public const string OperatorTriggeredEvent = "Operator triggered event";
        public const string HighestPriority = "Highest";
        public const string HighPriority = "High";
        public const string MediumPriority = "Medium";
        public const string LowPriority = "Low";
        public const string LowestPriority = "Lowest";
        public const string Fluorescent = "Fluorescent";
        public const string FluorescentH = "Fluorescent H";
        public const string DaylightFluorescent = "Daylight Fluorescent";
        public const string WhiteFluorescent = "White Fluorescent";
        public const string WarmFluorescent = "Warm Fluorescent";
        public const string MercuryLamp = "Mercury Lamp";
        public const string SodiumLamp = "Sodium Lamp";
        public const string HalogenLamp = "Halogen Lamp";
        /// <summary>
        /// CompensationLow, CompensationMedium and CompensationHigh repeat the text of LowPriority,
        /// MediumPriority and HighPriority, so string comparison alone cannot tell which list a
        /// value came from.
        /// </summary>
        public const string CompensationLow = "Low";
        public const string CompensationMedium = "Medium";
        public const string CompensationHigh = "High";
        public const string PriorityOne = "1";
        public const string PriorityTwo = "2";
        public const string PriorityThree = "3";
        public const string PriorityFour = "4";
        public const string PriorityFive = "5";
        public const string SSGStarted = "Started";
        public const string SSGSttopped = "Stopped";
        public const string UserConnected = "Connected";

        /// <summary>
        /// These are ASCII codes: 65–90 for 'A'–'Z', 97–122 for 'a'–'z' and 48–57 for '0'–'9', all
        /// inclusive, so each letter range holds 90 − 65 + 1 = 26 codes. UNDERSCORE 95 lies between
        /// the two letter ranges, so a single test from 65 to 122 would also pass the symbols 91 to
        /// 96.
        /// </summary>
        public const int FIRST_CAP_LETTER = 65;
        public const int LAST_CAP_LETTER = 90;
        public const int FIRST_SML_LETTER = 97;
        public const int LAST_SML_LETTER = 122;
        public const int FIRST_NUMBER = 48;
        public const int LAST_NUMBER = 57;
        public const int UNDERSCORE = 95;
        #region Window_Style
        public const int GWL_STYLE = -16;
        /// <summary>
        /// WS_CUSTOM is a long, while the style bits above are uint. Combining them in one
        /// expression widens the result to long.
        /// </summary>
        public const long WS_CUSTOM = 0x16CD0000;
        #endregion Window_Style
        #region SSG_Dialog
        public const int ComboBoxArrowWidth = 50;
        #endregion
        /// <summary>
        /// If each clipboard retry waits ClipboardRetryTimeout, ClipboardMaxRetry 10 × 100 ms
        /// allows about one second before giving up.
        /// </summary>
        public const int MaxRetry = 100;
        public const int ClipboardMaxRetry = 10;
        public const int ClipboardRetryTimeout = 100; // ms
        public const int RefreshTreeViewTimerInterval = 100;
        public const int AudioReconnectInterval = 100; // ms
        public const string TimeOutOfSynchDisplay = "TimeOutOfSynchDisplay";

        public const string StartRecordingAtCameraRegist = "StartRecordingAtCameraRegist";


        #region VW_Size
        /// <summary>
        /// The default window, 320 by 240, is 4:3, and WideVideoWindowHeight 180 is 320 × 0.5625.
        /// Both minimum heights correspond to a width of 96: 96 × 0.5625 = 54 and 96 × 0.75 = 72.
        /// </summary>
        public const double DefaultVideoWindowWidth = 320;
        public const double DefaultVideoWindowHeight = 240;
        public const double MinimumVideoWindow16x9Height = 54;
        public const double MinimumVideoWindow4x3Height = 72;
        public const double WideVideoWindowHeight = 180;
        #endregion VW_Size

        /// <summary>
        /// 96 matches WPF's 96 device-independent units per inch. A bitmap rendered at this DPI
        /// therefore has pixel dimensions equal to its size in WPF units.
        /// </summary>
        public const double BitmapDPI = 96;

        public const double MinRelativeValue = 0.0;
        public const double MaxRelativeValue = 1.0;
        public const double InverseAspectRatioWide = 0.5625; // 9 / 16
        public const double InverseAspectRatioNormal = 0.75; // 3 / 4
        public const int PixelDecimalPrecision = 5;

        public const string DisconnectedItem = "{DisconnectedItem}";

        public const int SSMotionRecordingSettingsIndex = 1;

        public const int MaxLytForLytSeq = 1000;

        /// <summary>
        /// Both thresholds are tolerances for double comparisons. A movement or ratio difference
        /// below 0.00001 is treated as no change.
        /// </summary>
        public const double MouseMovementThreshold = 0.00001;
        public const double AspectRatioThreshold = 0.00001;
        public const string ScheduleList = "ScheduleList";
        public const int CheckVideoStartedTimerDuration = 5000;
        public const string DefaultPortValue = "80";

        public const long HealthCheckLogMaxFileSize = 50;
        public const int HealthCheckLogMaxFileNum = 99;
        public const string LogFileNumbers = "LogFileNumbers";
        public const string CamerasTabFileNum = "CamerasTabFileNum";
        public const string SsTabFileNum = "SsTabFileNum";
        public const string UsersTabFileNum = "UsersTabFileNum";

        #region Initial Configuration Wizard
        public const string IntroPageHelp = "SSG Manager Help";
        public const string MasterPageHelp = "Master Server Help";
        public const string SecondaryPageHelp = "Secondary Server Help";
        public const string DataServerPageHelp = "Data Server Help";
        public const string CameraPageHelp = "Cameras Help";
        public const string SummaryPageHelp = "Summary Help";

        /// <summary>
        /// The message ends with an open parenthesis, so the text appended after it must supply the
        /// closing one, for example CloseParenthesis.
        /// </summary>
        public const string FailedToAddSsInSsg = "Failed to add the following servers in SSG (";
        #endregion ConfigWizard

        /// <summary>
        /// The sort words match the names of System.ComponentModel.ListSortDirection, so Enum.Parse
        /// can turn them into that enum.
        /// </summary>
        public const string Ascending = "Ascending";
        public const string Descending = "Descending";
        public const string IsAcknowledged = "IsAcknowledged";
        public const string EventDescription = "EventDescription";
        public const string EventPriorityRank = "EventPriorityRank";
        public const string TimeStamp = "TimeStamp";

        public const string Tag = "Tag";
        public const string UsageCount = "UsageCount";
        public const string SettingOption = "SettingOption";
        public const string IndividualSetting = "Individual setting";
        public const string InputInfo = "InputInfo";
        public const string Input = "Input";
        public const string MotionInfo = "MotionInfo";

        /// <summary>
        /// SystemInfoMinHeight 128 and SystemInfoMaxHeight 512 bound the same height. The maximum
        /// is four times the minimum.
        /// </summary>
        public const double SystemInfoMaxHeight = 512;

        public const double SystemInfoMinHeight = 128;

        public const string LoopbackAddr = "127.0.0.1";

        public const string DummyId = "0.0";

        public const string CameraModel = "CameraModel";

        public const int ActivityLogMaxLineNumber = 10000;

        public const int MaxTagsPerCamera = 10;
        /// <summary>
        /// With polls every 100 ms and a 10000 ms timeout, a settings request can be polled up to
        /// 100 times before it times out.
        /// </summary>
        public const int GetCamSettingsInterval = 100; // ms
        public const int GetCamSettingsTimeout = 10000; // ms

        public const string SelectAll = "SelectAll";

        #region Search_Event
        /// <summary>
        /// Both strings include a leading space. Concatenating them around a category name gives,
        /// for example, " &gt; Camera :".
        /// </summary>
        public const string SearchStrPreFix = " > ";
        public const string SearchStrBound = " :";

        public const string SearchItemCondition = "SearchItemCondition";

        public const string FavoriteSearchGroupList = "Favorite";
        public const string HistorySearchGroupList = "History";
        public const string CurrentSearchGroupList = "Current";

        /// <summary>
        /// Expands to SearchItemCondition/Favorite/SearchGroup. It reads SearchGroup, declared a
        /// few lines below, which is allowed for constants.
        /// </summary>
        public const string RelativeFavoriteSearchGroupPath = SearchItemCondition + "/" + FavoriteSearchGroupList + "/" + SearchGroup;
        public const string RelativeHistorySearchGroupPath = SearchItemCondition + "/" + HistorySearchGroupList+ "/" + SearchGroup;
        public const string RelativeCurrentSearchGroupPath = SearchItemCondition + "/" + CurrentSearchGroupList+ "/" + SearchGroup;

        public const string SearchGroup = "SearchGroup";
        public const string SearchList = "SearchList";
        public const string CategoryId = "CategoryId";
        public const string Category = "Category";
        public const string KeyList = "KeyList";
        public const string Key = "Key";

        /// <summary>
        /// History and favorite limits of 5 each add up to MaxSearchItemCount 10.
        /// </summary>
        public const int MaxHistorySearchItemCount = 5;
        public const int MaxFavoriteSearchItemCount = 5;
        public const int MaxSearchItemCount = 10;
        public const int MinControlSearchValue = 3;
        #endregion Search_Event
        public const int MinThreadThresholdValue = 500;
        public const int DefaultMenuItemCount = 3;
        public const int MenuGridIndex = 2;


        #region Event_Search_Grid
        /// <summary>
        /// The default thumbnail, 160 by 120, is the small 4:3 size, the same as S413Width and
        /// S413Height.
        /// </summary>
        public const double DefaultThumbnailWidth = 160;
        public const double DefaultThumbnailHeight = 120;
        public const int EventsGridColumnEvent = 1;
        public const int EventsGridColumnCamera = 2;
        public const int EventsGridColumnPriority = 3;
        public const int EventsGridColumnDateTime = 4;
        public const int EventsGridColumnTags = 5;
        #endregion Event_Search_Grid

        public const double ZoomSliderHeight = 42;
        /// <summary>
        /// If one batch is added per timeout, 100 cameras take 10 batches of AddCameraBatchLimit,
        /// about 5 seconds at 500 ms each.
        /// </summary>
        public const int AddNextBatchOfCameraTimeout = 500; // ms
        public const int AddCameraBatchLimit = 10;

        public const string JK_PTTele = @"tele";
        public const string JK_PTWide = @"wide";
        public const string JK_PTStop = @"stop";
        public const string JK_DefaultPTSpeedValue = "100";
        public const string JK_Fast7ZoomSpeedValue = "2";
        public const string JK_Fast3ZoomSpeedValue = "1";
        public const string JK_SlowZoomSpeedValue = "0";
        public const string NotAssigned = "Not Assigned";
        /// <summary>
        /// The slow range 11–55 and the fast range 56–100 sit back to back. Slow starts one above
        /// JK_MinPosValue 10, and fast ends at JK_DefaultPTSpeedValue "100".
        /// </summary>
        public const int JK_RangeSlowMinValue = 11;
        public const int JK_RangeSlowMaxValue = 55;
        public const int JK_RangeFastMinValue = 56;
        public const int JK_RangeFastMaxValue = 100;
        public const string DayNightOperation = "Day/Night Operation";
        /// <summary>
        /// These are custom numeric formats. With "0.0", 3.14159 gives "3.1", and with "0.00" it
        /// gives "3.14". A zero placeholder always prints a digit, so 0.5 shows as "0.5" rather
        /// than ".5".
        /// </summary>
        public const string FloatFormatOneDigit = "0.0";
        public const string FloatFormatTwoDigit = "0.00";


        #region Simple_Camera_PTZ
        public const string Generic = "GENERIC";
        public const string DefaultUserName = "root";
        public const string DefaultPassword = "camera";
        public const string SimpleCameraSettingsXML = "rmmsimplecamerasettings.xml";
        public const string SimpleCameraSettingsUser = "User";
        public const string SimpleCameraSettingsPassword = "Password";
        public const string TextBoxContextMenuResource = "EditBoxContextMenu";
        #endregion Simple_Camera_PTZ

        #region Initializing_and_Closing_WebRowser
        public const string ProductNameMsgKey = "MsgProductName";
        #endregion Initializing_and_Closing_WebRowser

        #region ViewerSDK
        /// <summary>
        /// Joining URIBaseAddress, a port such as DefaultViewerAPIPort and URILastAddress gives the
        /// service address. The base ends with a colon and the last part starts and ends with a
        /// slash, so the port fits between them with nothing added.
        /// </summary>
        public const string URIBaseAddress = @"http://localhost:";
        public const string DefaultViewerAPIPort = "8731";
        public const string URILastAddress = @"/ViewerService/";
        public const string ViewerAPISettingsXML = "ViewerApiSettings.xml";
        /// <summary>
        /// The message is joined from pieces by the compiler. Each piece ends with a space, so the
        /// words do not run together at the joins.
        /// </summary>
        public const string ViewerAPIPortNotAvailable = "The Viewer API service cannot be started. Another process is currently using the desired port number. Please " +
            "specify different port number and restart the Viewer application if you wish to use this service. You can still connect to Storage Server Group without "
            + "this service.";
        public const string ViewerAPIServiceError = "The Viewer API service cannot be started. Please check the settings and restart the Viewer application if you "
            + "wish to use this service. You can still connect to Storage Server Group without this service.";
        #endregion ViewerSDK
        #region Custom_Authentication
        public const string Authentication = "Authentication"; // XML nodes
        public const string CustomUsers = "CustomUsers";
        /// <summary>
        /// MaxCustomUser caps the number of entries kept under the CustomUsers node at 5.
        /// </summary>
        public const int MaxCustomUser = 5;
        #endregion Custom_Authentication

        #region JogKnob
        public const string JK_Upward = @"Upward";
        public const string JK_Downward = @"Downward";
        public const string JK_Left = @"Left";
        public const string JK_Right = @"Right";
        /// <summary>
        /// The format has no separators other than the underscore, so it yields 15 characters, or
        /// 19 with JK_BMPFormat appended. JK_CaptureImagesFolder begins with a backslash, suited to
        /// concatenation onto a base folder.
        /// </summary>
        public const string JK_DateTimeFormat = @"yyyyMMdd_HHmmss";
        public const string JK_BMPFormat = @".bmp";
        public const string JK_CaptureImagesFolder = @"\CapturedImages";
        public const string JK_Smaller = @"Smaller";
        public const string JK_Larger = @"Larger";
        public const string JK_Fast = @"Fast";
        public const string JK_Normal = @"Normal";
        public const string JK_Slow = @"Slow";
        /// <summary>
        /// The two limits are symmetric about zero, at +10 and -10.
        /// </summary>
        public const int JK_MinPosValue = 10;
        public const int JK_MinNegValue = -10;
        /// <summary>
        /// Pan-tilt direction words are lowercase, and the diagonal directions join their two parts
        /// with an underscore.
        /// </summary>
        public const string JK_PTUpRight = @"up_right";
        public const string JK_PTUpLeft = @"up_left";
        public const string JK_PTDownRight = @"down_right";
        public const string JK_PTDownLeft = @"down_left";
        public const string JK_PTRight = @"right";
        public const string JK_PTLeft = @"left";
        public const string JK_PTUp = @"up";
        public const string JK_PTDown = @"down";
        public const string JK_PTCentre = @"centre";
        #endregion JogKnob
        public const int MinDragDuration = 300; // Minimal drag duration to not treat the drag as a click or a double click
        public const int PixelThreshold = 2; // It defines how many pixels in distance should be between the mouse up event and where the mouse was down so it is considered to be a drag and not a click

        #region PTZ for Video
        /// <summary>
        /// The colour parts are bytes, so each stays within 0 to 255, the range Color.FromRgb
        /// takes.
        /// </summary>
        public const byte CalloutBrushRed = 75;
        public const byte CalloutBrushGreen = 190;
        public const byte CalloutBrushBlue = 200;
        /// <summary>
        /// AreaZoomMode 0 and DragToMoveMode 1 are the int forms of the two PTZ modes, whose
        /// display text is AreaZoomString and DragToMoveString. The ints and strings are separate
        /// constants and must stay paired.
        /// </summary>
        public const int AreaZoomMode = 0;
        public const int DragToMoveMode = 1;
        public const byte PTZControlModeBrushRed = 0;
        public const byte PTZControlModeBrushGreen = 204;
        public const byte PTZControlModeBrushBlue = 255;
        #endregion

        public const int MaximumMovIdHistory = 10;

        /// <summary>
        /// The three properties have no setter and return DateTime values, which are structs, so
        /// callers receive copies and cannot change the stored bounds.
        /// </summary>
        public static DateTime MinimumDateTime
        {
            get { return m_minDateTime; }
        }

        /// <summary>
        /// The selectable range starts earlier than MinimumDateTime. A date accepted by the
        /// selector may still fall below MinimumDateTime.
        /// </summary>
        public static DateTime SelDateMinimumDateTime
        {
            get { return m_selDateMinDateTime; }
        }

        public static DateTime SelDateMaximumDateTime
        {
            get { return m_selDateMaxDateTime; }
        }

        /// <summary>
        /// These static fields are initialised before first use of the class's statics, all with
        /// DateTimeKind.Local. DateTime comparisons look only at ticks and ignore Kind, so a UTC
        /// value compared with them is not converted first.
        /// </summary>
        private static DateTime m_minDateTime = new DateTime(2000, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
        private static DateTime m_selDateMinDateTime = new DateTime(1972, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
        /// <summary>
        /// The maximum ends at 999 milliseconds, the last whole millisecond of its day. A value
        /// with extra ticks after that millisecond still compares as greater.
        /// </summary>
        private static DateTime m_selDateMaxDateTime = new DateTime(2099, 12, 31, 23, 59, 59, 999, DateTimeKind.Local);

    } // END UIConstants
} // End Viewer
