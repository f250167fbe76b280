// Replaces the missing common client library (namespace ViewerComm.CMN), settings part: the viewer settings
// store. Settings live in <LocalApplicationData>\Selnevel\WebView\NVR30\viewersettings.xml, grouped as the
// Viewer Settings dialog edits them (RecordingOption, VideoWindows, EventNotification, ...); a missing file or
// missing entries take the defaults below. Each keyWords value names a group, a single setting, or a view group
// (a set of single settings read together by a client).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;

namespace ViewerComm.CMN
{
    public enum keyWords
    {
        KEY_WORDS_NUL, kNo_Label,
        // stored groups
        RecordingOption, UserInterface, ScheduleItem, VideoWindows, EventNotification, LayoutWindow, EventDisplay,
        Synchronization, GlobalSettings, SILENCEDETECTIONSETTINGS,
        // view groups
        alerts, KEY_WORDS_ASA, KEY_WORDS_LIVELOG, KEY_WORDS_VIEWER_ALERT, KEY_WORDS_GENERAL_SETTINGS,
        kTimelineSettings, kLPR, kVideoLoss,
        // single settings
        CONFIG_DURATION, KEY_CONFIRMATION_ON_SET_VIDEOWINDOW_FULLSCREEN, CONFIG_VIDEO_FRAMERATE,
        CONFIG_AUTO_ADJUST_FRAMERATE_RESOLUTION, CONFIG_USE_LARGE_FONTS,
        AudioTimeout,
        KEY_WORDS_NOTIFY_OPERATOR, KEY_WORDS_NOTIFY_OPERATOR_MAX_EVENT_PRIORITY,
        FlashDuration, KEYWORD_ALARM_AUDIO, CONFIG_FLASHEVENT_INDICATOR,
        KEY_WORDS_SHOW_TALKBACK_LOG, KEY_WORDS_DONOTSHOW_IF_EQUAL_GREATER,
        KEY_WORDS_ENABLE_EVENT_ALERT, KEY_WORDS_MAX_EVENT_PRIORITY,
        SET_SAVE_LAYOUT_NOTIFICATION,
        KEY_WORDS_OPEN_VIDEO_PRIORITY, KEY_WORDS_OPEN_VIDEO_ON_EVENT,
        KEY_WORDS_MOTION_START_STOP, KEY_WORDS_SENSOR, KEY_WORDS_ASA_MOTION_SENSOR_EVENTS, KEY_WORDS_DISPLAY_ASA,
        KEY_WORDS_DISPLAY_AAD, KEY_WORDS_DISPLAY_SCREAM_PLUGIN, KEY_WORDS_DISPLAY_LINKEDEVENTS, VWEventShowInactiveData,
        KEY_WORDS_RECORDING_START_STOP, KEY_WORDS_REC_RATE_CHANGED, KEY_WORDS_LOW_DISK_WARNING,
        KEY_WORDS_CAMERA_FILES_DELETED, KEY_WORDS_LOW_DISK_ERROR_OLD_VIDEO_AUTO_DELETED,
        KEY_WORDS_LOW_DISK_ERROR_RECORDING_SUSPENDED, KEY_WORDS_DISPLAY_COMM_ERRORS, KEY_WORDS_STORAGE_SERVER_STATUS,
        KEY_WORDS_STORAGE_SERVER_COMM_ERROR, KEY_WORDS_OPERATOR_REC_LOGIN_LOGOUT,
        CheckTimeSync, TimeTolerance,
        CEKW_AppConfig_NTPSettings, CEKW_AppConfig_NTPHostEnabled,
        CFG_AUTO_SAVE, Duration, VC_MaximumMainWindow, VC_MaximumSSGsConnected, Viewer_AlertLostConnection,
        KEY_WORDS_AUDIO_STOPSOUND, KEY_WORDS_AUDIO_STOPSOUND_DURATION,
        INTERVAL_FOR_PERFORMANCE_MEASUREMENT, VIEWER_MEMORY_USAGE_THRESHOLD, DECODER_OPTIMAL_MEM_USED,
        VIDEO_BUFFER_USE_THRESHOLD, READ_REQUIRED_MEM_H264, READ_REQUIRED_MEM_MPEG4,
        VIEWERSETTINGS_AVSYNCGAP, VIEWERSETTINGS_AVSYNCINTERVAL
    }

    public class CMN_ViewerSettingsDataProvider
    {
        public delegate void NotifCallBack(Dictionary<keyWords, string> modifiedValues);

        // The default settings document: the groups and entries the Viewer Settings dialog binds to, then the rest.
        private const string DefaultXml =
            "<ViewerSettings>" +
            "<RecordingOption><ManualRecordingDuration>60</ManualRecordingDuration></RecordingOption>" +
            "<UserInterface><FullScreenMode>True</FullScreenMode></UserInterface>" +
            "<ScheduleItem/>" +
            "<VideoWindows><MaxLiveFrameRate>30</MaxLiveFrameRate><AutoAdjustFrameRate>True</AutoAdjustFrameRate>" +
            "<UseLargeFonts>False</UseLargeFonts><AudioTimer>5</AudioTimer>" +
            "<OperatorNotification><OperatorNotificationValue>True</OperatorNotificationValue>" +
            "<OperatorNotificationEventPriority>1</OperatorNotificationEventPriority><FlashEventIndicator>5</FlashEventIndicator>" +
            "<PlayAudioAlert>True</PlayAudioAlert><DisplayEventIndicator>True</DisplayEventIndicator></OperatorNotification></VideoWindows>" +
            "<EventNotification>" +
            "<ShowEventsInLiveEventsLog><ShowEventsInLiveEventsLogValue>True</ShowEventsInLiveEventsLogValue>" +
            "<ShowEventsInLiveEventsLogEventPriority>4</ShowEventsInLiveEventsLogEventPriority></ShowEventsInLiveEventsLog>" +
            "<ShowEventsInTimeline><ShowEventsInTimelineValue>True</ShowEventsInTimelineValue>" +
            "<ShowEventsInTimelineEventPriority>4</ShowEventsInTimelineEventPriority></ShowEventsInTimeline>" +
            "<EventAcknowledgement><EventAcknowledgementValue>True</EventAcknowledgementValue>" +
            "<AcknowledgementEventPriority>1</AcknowledgementEventPriority></EventAcknowledgement></EventNotification>" +
            "<LayoutWindow><PromptLayoutSaveChanges>True</PromptLayoutSaveChanges>" +
            "<ShowVideoWindow><ShowVideoWindowValue>False</ShowVideoWindowValue>" +
            "<ShowVideoWindowEventPriority>1</ShowVideoWindowEventPriority></ShowVideoWindow></LayoutWindow>" +
            "<EventDisplay><MotionDetection>True</MotionDetection><SensorEvent>True</SensorEvent>" +
            "<ExternallyTriggeredEvent>True</ExternallyTriggeredEvent><VideoAnalytic>True</VideoAnalytic>" +
            "<AudioDetection>True</AudioDetection><ScreamDetection>True</ScreamDetection><LinkedEvent>True</LinkedEvent>" +
            "<ShowOffEvents>False</ShowOffEvents><VideoRecording>True</VideoRecording>" +
            "<RecordingFrameRateReduced>True</RecordingFrameRateReduced><LowDiskSpaceWarning>True</LowDiskSpaceWarning>" +
            "<CameraFilesDeleted>True</CameraFilesDeleted><FilesDeletedLowDiskSpace>True</FilesDeletedLowDiskSpace>" +
            "<RecordingSuspended>True</RecordingSuspended><CameraCommunicationError>True</CameraCommunicationError>" +
            "<StorageServerStartStop>True</StorageServerStartStop>" +
            "<StorageServerCommunicationError>True</StorageServerCommunicationError>" +
            "<OperatorLoginLogout>True</OperatorLoginLogout></EventDisplay>" +
            "<Synchronization><TimeOutOfSynchDisplay>True</TimeOutOfSynchDisplay><TimeTolerance>5</TimeTolerance>" +
            "<NTPSettings>1</NTPSettings><NTPHostEnabled>True</NTPHostEnabled></Synchronization>" +
            "<GlobalSettings><SILENCEDETECTIONSETTINGS><DefaultSensitivitySettings>True</DefaultSensitivitySettings>" +
            "<ManualSensitivityValue>50</ManualSensitivityValue></SILENCEDETECTIONSETTINGS>" +
            "<UseMicrophoneState>False</UseMicrophoneState></GlobalSettings>" +
            "<General><CFG_AUTO_SAVE>False</CFG_AUTO_SAVE><Duration>30</Duration>" +
            "<VC_MaximumMainWindow>4</VC_MaximumMainWindow><VC_MaximumSSGsConnected>16</VC_MaximumSSGsConnected>" +
            "<Viewer_AlertLostConnection>True</Viewer_AlertLostConnection>" +
            "<KEY_WORDS_AUDIO_STOPSOUND>True</KEY_WORDS_AUDIO_STOPSOUND>" +
            "<KEY_WORDS_AUDIO_STOPSOUND_DURATION>10</KEY_WORDS_AUDIO_STOPSOUND_DURATION>" +
            "<INTERVAL_FOR_PERFORMANCE_MEASUREMENT>60</INTERVAL_FOR_PERFORMANCE_MEASUREMENT>" +
            "<VIEWER_MEMORY_USAGE_THRESHOLD>80</VIEWER_MEMORY_USAGE_THRESHOLD>" +
            "<DECODER_OPTIMAL_MEM_USED>True</DECODER_OPTIMAL_MEM_USED>" +
            "<VIDEO_BUFFER_USE_THRESHOLD>80</VIDEO_BUFFER_USE_THRESHOLD>" +
            "<READ_REQUIRED_MEM_H264>20</READ_REQUIRED_MEM_H264><READ_REQUIRED_MEM_MPEG4>10</READ_REQUIRED_MEM_MPEG4>" +
            "<VIEWERSETTINGS_AVSYNCGAP>200</VIEWERSETTINGS_AVSYNCGAP>" +
            "<VIEWERSETTINGS_AVSYNCINTERVAL>1000</VIEWERSETTINGS_AVSYNCINTERVAL></General>" +
            "</ViewerSettings>";

        // Where each single setting is stored (path below the root); keys not listed are General/<name>.
        private static readonly Dictionary<keyWords, string> s_paths = new Dictionary<keyWords, string>
        {
            { keyWords.CONFIG_DURATION, "RecordingOption/ManualRecordingDuration" },
            { keyWords.KEY_CONFIRMATION_ON_SET_VIDEOWINDOW_FULLSCREEN, "UserInterface/FullScreenMode" },
            { keyWords.CONFIG_VIDEO_FRAMERATE, "VideoWindows/MaxLiveFrameRate" },
            { keyWords.CONFIG_AUTO_ADJUST_FRAMERATE_RESOLUTION, "VideoWindows/AutoAdjustFrameRate" },
            { keyWords.CONFIG_USE_LARGE_FONTS, "VideoWindows/UseLargeFonts" },
            { keyWords.AudioTimeout, "VideoWindows/AudioTimer" },
            { keyWords.KEY_WORDS_NOTIFY_OPERATOR, "VideoWindows/OperatorNotification/OperatorNotificationValue" },
            { keyWords.KEY_WORDS_NOTIFY_OPERATOR_MAX_EVENT_PRIORITY, "VideoWindows/OperatorNotification/OperatorNotificationEventPriority" },
            { keyWords.FlashDuration, "VideoWindows/OperatorNotification/FlashEventIndicator" },
            { keyWords.KEYWORD_ALARM_AUDIO, "VideoWindows/OperatorNotification/PlayAudioAlert" },
            { keyWords.CONFIG_FLASHEVENT_INDICATOR, "VideoWindows/OperatorNotification/DisplayEventIndicator" },
            { keyWords.KEY_WORDS_SHOW_TALKBACK_LOG, "EventNotification/ShowEventsInLiveEventsLog/ShowEventsInLiveEventsLogValue" },
            { keyWords.KEY_WORDS_DONOTSHOW_IF_EQUAL_GREATER, "EventNotification/ShowEventsInLiveEventsLog/ShowEventsInLiveEventsLogEventPriority" },
            { keyWords.KEY_WORDS_ENABLE_EVENT_ALERT, "EventNotification/EventAcknowledgement/EventAcknowledgementValue" },
            { keyWords.KEY_WORDS_MAX_EVENT_PRIORITY, "EventNotification/EventAcknowledgement/AcknowledgementEventPriority" },
            { keyWords.SET_SAVE_LAYOUT_NOTIFICATION, "LayoutWindow/PromptLayoutSaveChanges" },
            { keyWords.KEY_WORDS_OPEN_VIDEO_PRIORITY, "LayoutWindow/ShowVideoWindow/ShowVideoWindowValue" },
            { keyWords.KEY_WORDS_OPEN_VIDEO_ON_EVENT, "LayoutWindow/ShowVideoWindow/ShowVideoWindowEventPriority" },
            { keyWords.KEY_WORDS_MOTION_START_STOP, "EventDisplay/MotionDetection" },
            { keyWords.KEY_WORDS_SENSOR, "EventDisplay/SensorEvent" },
            { keyWords.KEY_WORDS_ASA_MOTION_SENSOR_EVENTS, "EventDisplay/ExternallyTriggeredEvent" },
            { keyWords.KEY_WORDS_DISPLAY_ASA, "EventDisplay/VideoAnalytic" },
            { keyWords.KEY_WORDS_DISPLAY_AAD, "EventDisplay/AudioDetection" },
            { keyWords.KEY_WORDS_DISPLAY_SCREAM_PLUGIN, "EventDisplay/ScreamDetection" },
            { keyWords.KEY_WORDS_DISPLAY_LINKEDEVENTS, "EventDisplay/LinkedEvent" },
            { keyWords.VWEventShowInactiveData, "EventDisplay/ShowOffEvents" },
            { keyWords.KEY_WORDS_RECORDING_START_STOP, "EventDisplay/VideoRecording" },
            { keyWords.KEY_WORDS_REC_RATE_CHANGED, "EventDisplay/RecordingFrameRateReduced" },
            { keyWords.KEY_WORDS_LOW_DISK_WARNING, "EventDisplay/LowDiskSpaceWarning" },
            { keyWords.KEY_WORDS_CAMERA_FILES_DELETED, "EventDisplay/CameraFilesDeleted" },
            { keyWords.KEY_WORDS_LOW_DISK_ERROR_OLD_VIDEO_AUTO_DELETED, "EventDisplay/FilesDeletedLowDiskSpace" },
            { keyWords.KEY_WORDS_LOW_DISK_ERROR_RECORDING_SUSPENDED, "EventDisplay/RecordingSuspended" },
            { keyWords.KEY_WORDS_DISPLAY_COMM_ERRORS, "EventDisplay/CameraCommunicationError" },
            { keyWords.KEY_WORDS_STORAGE_SERVER_STATUS, "EventDisplay/StorageServerStartStop" },
            { keyWords.KEY_WORDS_STORAGE_SERVER_COMM_ERROR, "EventDisplay/StorageServerCommunicationError" },
            { keyWords.KEY_WORDS_OPERATOR_REC_LOGIN_LOGOUT, "EventDisplay/OperatorLoginLogout" },
            { keyWords.CheckTimeSync, "Synchronization/TimeOutOfSynchDisplay" },
            { keyWords.TimeTolerance, "Synchronization/TimeTolerance" },
            { keyWords.CEKW_AppConfig_NTPSettings, "Synchronization/NTPSettings" },
            { keyWords.CEKW_AppConfig_NTPHostEnabled, "Synchronization/NTPHostEnabled" },
            { keyWords.SILENCEDETECTIONSETTINGS, "GlobalSettings/SILENCEDETECTIONSETTINGS" },
        };

        private static readonly keyWords[] s_eventDisplay =
        {
            keyWords.KEY_WORDS_MOTION_START_STOP, keyWords.KEY_WORDS_SENSOR, keyWords.KEY_WORDS_ASA_MOTION_SENSOR_EVENTS,
            keyWords.KEY_WORDS_DISPLAY_ASA, keyWords.KEY_WORDS_DISPLAY_AAD, keyWords.KEY_WORDS_DISPLAY_SCREAM_PLUGIN,
            keyWords.KEY_WORDS_DISPLAY_LINKEDEVENTS, keyWords.KEY_WORDS_RECORDING_START_STOP, keyWords.KEY_WORDS_REC_RATE_CHANGED,
            keyWords.KEY_WORDS_LOW_DISK_WARNING, keyWords.KEY_WORDS_CAMERA_FILES_DELETED,
            keyWords.KEY_WORDS_LOW_DISK_ERROR_OLD_VIDEO_AUTO_DELETED, keyWords.KEY_WORDS_LOW_DISK_ERROR_RECORDING_SUSPENDED,
            keyWords.KEY_WORDS_DISPLAY_COMM_ERRORS, keyWords.KEY_WORDS_STORAGE_SERVER_STATUS,
            keyWords.KEY_WORDS_STORAGE_SERVER_COMM_ERROR, keyWords.KEY_WORDS_OPERATOR_REC_LOGIN_LOGOUT
        };

        // View groups: the single settings a client reads together.
        private static readonly Dictionary<keyWords, keyWords[]> s_views = new Dictionary<keyWords, keyWords[]>
        {
            { keyWords.alerts, s_eventDisplay },
            { keyWords.KEY_WORDS_ASA, s_eventDisplay },
            { keyWords.KEY_WORDS_LIVELOG, new[] { keyWords.KEY_WORDS_SHOW_TALKBACK_LOG, keyWords.KEY_WORDS_DONOTSHOW_IF_EQUAL_GREATER } },
            { keyWords.KEY_WORDS_VIEWER_ALERT, new[] { keyWords.KEY_WORDS_ENABLE_EVENT_ALERT, keyWords.KEY_WORDS_MAX_EVENT_PRIORITY,
                                                      keyWords.KEY_WORDS_NOTIFY_OPERATOR, keyWords.KEY_WORDS_NOTIFY_OPERATOR_MAX_EVENT_PRIORITY } },
            { keyWords.KEY_WORDS_GENERAL_SETTINGS, new[] { keyWords.KEY_WORDS_OPEN_VIDEO_PRIORITY, keyWords.KEY_WORDS_OPEN_VIDEO_ON_EVENT } },
            { keyWords.kTimelineSettings, new[] { keyWords.VWEventShowInactiveData } },
            { keyWords.kLPR, new keyWords[0] },
            { keyWords.kVideoLoss, new keyWords[0] },
        };

        private class Client
        {
            public Collection<keyWords> Keys;
            public NotifCallBack Callback;
        }

        private static CMN_ViewerSettingsDataProvider s_instance;
        private readonly object m_lock = new object();
        private readonly XmlDocument m_doc = new XmlDocument();
        private readonly string m_path;
        private readonly List<Client> m_clients = new List<Client>();
        private readonly Dictionary<string, string> m_notified = new Dictionary<string, string>();  // path -> value last reported

        public static CMN_ViewerSettingsDataProvider GetInstance()
        {
            lock (typeof(CMN_ViewerSettingsDataProvider))
                return s_instance ?? (s_instance = new CMN_ViewerSettingsDataProvider(
                    Path.Combine(VLM.VLM_Constants.CurrentUserAppDirPath, "viewersettings.xml")));
        }

        /// <summary>A provider on the given settings file (the Viewer uses the one of GetInstance).</summary>
        public CMN_ViewerSettingsDataProvider(string path)
        {
            m_path = path;
            m_doc.LoadXml(DefaultXml);
            try
            {
                if (File.Exists(path))
                {
                    XmlDocument saved = new XmlDocument { XmlResolver = null };
                    saved.Load(path);
                    if (saved.DocumentElement != null && saved.DocumentElement.Name == m_doc.DocumentElement.Name)
                    {
                        AddMissing(m_doc.DocumentElement, saved.DocumentElement);
                        m_doc.LoadXml(saved.OuterXml);
                    }
                }
            }
            catch (Exception e)
            {
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.WARNING, "Viewer settings file unreadable, defaults used: " + e.Message);
            }
            foreach (string p in StoredPaths())
                m_notified[p] = ValueAt(p);
        }

        // Copies into 'target' every element of 'defaults' that it lacks (new settings of an older file).
        private static void AddMissing(XmlElement defaults, XmlElement target)
        {
            foreach (XmlElement d in defaults.ChildNodes.OfType<XmlElement>())
            {
                XmlElement t = target[d.Name];
                if (t == null)
                    target.AppendChild(target.OwnerDocument.ImportNode(d, true));
                else if (d.HasChildNodes && d.FirstChild is XmlElement)
                    AddMissing(d, t);
            }
        }

        private static string PathOf(keyWords key)
        {
            string p;
            if (s_paths.TryGetValue(key, out p))
                return p;
            if (key <= keyWords.kNo_Label || s_views.ContainsKey(key))
                return null;
            return key <= keyWords.SILENCEDETECTIONSETTINGS ? key.ToString() : "General/" + key;
        }

        private static IEnumerable<string> StoredPaths()
        {
            return Enum.GetValues(typeof(keyWords)).Cast<keyWords>().Where(k => k > keyWords.SILENCEDETECTIONSETTINGS)
                       .Select(PathOf).Where(p => p != null).Distinct();
        }

        private string ValueAt(string path)
        {
            XmlNode node = m_doc.DocumentElement.SelectSingleNode(path);
            return node == null ? null : node.InnerText;
        }

        public string GetIndividualSetting(keyWords key)
        {
            string path = PathOf(key);
            lock (m_lock)
                return path == null ? null : ValueAt(path);
        }

        /// <summary>
        /// The settings node of a group, the live node that SetGroupSetting stores back; for a view group, a new
        /// element whose children are its single settings named by their keyWords.
        /// </summary>
        public XmlNode GetGroupSetting(keyWords key)
        {
            lock (m_lock)
            {
                keyWords[] members;
                if (s_views.TryGetValue(key, out members))
                {
                    XmlElement view = m_doc.CreateElement(key.ToString());
                    foreach (keyWords m in members)
                        view.AppendChild(m_doc.CreateElement(m.ToString())).InnerText = ValueAt(PathOf(m)) ?? string.Empty;
                    return view;
                }
                string path = PathOf(key);
                return path == null ? null : m_doc.DocumentElement.SelectSingleNode(path);
            }
        }

        /// <summary>Stores a group's node and tells the registered clients which of their settings changed.</summary>
        public void SetGroupSetting(keyWords key, XmlNode node)
        {
            string path = PathOf(key);
            if (path == null || node == null)
                return;
            lock (m_lock)
            {
                XmlNode current = m_doc.DocumentElement.SelectSingleNode(path);
                if (current != null && !ReferenceEquals(current, node))
                    current.ParentNode.ReplaceChild(m_doc.ImportNode(node, true), current);
            }
            NotifyChanges();
        }

        /// <summary>Sets the first entry of that name (made under General when absent) without telling the clients.</summary>
        public void SetSettingsWithoutNotifying(string name, string value)
        {
            lock (m_lock)
            {
                XmlNode node = m_doc.DocumentElement.SelectSingleNode("descendant::" + name);
                if (node == null)
                    node = m_doc.DocumentElement["General"].AppendChild(m_doc.CreateElement(name));
                node.InnerText = value ?? string.Empty;
                foreach (string p in m_notified.Keys.ToList())
                    if (ReferenceEquals(m_doc.DocumentElement.SelectSingleNode(p), node))
                        m_notified[p] = node.InnerText;
            }
        }

        /// <summary>Maps an entry name to its keyWords value.</summary>
        public bool EnumKeyWordsEquivalent(string name, ref keyWords key)
        {
            keyWords parsed;
            if (string.IsNullOrEmpty(name) || !Enum.TryParse(name, false, out parsed) || !Enum.IsDefined(typeof(keyWords), name))
                return false;
            key = parsed;
            return true;
        }

        public void SaveSettings()
        {
            lock (m_lock)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(m_path));
                    using (XmlWriter w = XmlWriter.Create(m_path, new XmlWriterSettings { Indent = true }))
                        m_doc.Save(w);
                }
                catch (Exception e)
                {
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, "Viewer settings not saved: " + e.Message);
                }
            }
        }

        /// <summary>The callback gets the changed values of the given settings, or of the single settings of given groups.</summary>
        public void RegisterClient(Collection<keyWords> keys, NotifCallBack callback)
        {
            if (callback == null)
                return;
            lock (m_lock)
                m_clients.Add(new Client { Keys = new Collection<keyWords>(keys.ToList()), Callback = callback });
        }

        /// <summary>Removes every registration of the callback.</summary>
        public void UnregisterClient(Collection<keyWords> keys, NotifCallBack callback)
        {
            lock (m_lock)
                m_clients.RemoveAll(c => c.Callback.Equals(callback));
        }

        private void NotifyChanges()
        {
            List<KeyValuePair<NotifCallBack, Dictionary<keyWords, string>>> calls = new List<KeyValuePair<NotifCallBack, Dictionary<keyWords, string>>>();
            lock (m_lock)
            {
                HashSet<string> changed = new HashSet<string>();
                foreach (string p in m_notified.Keys.ToList())
                {
                    string v = ValueAt(p);
                    if (v != m_notified[p])
                        changed.Add(p);
                    m_notified[p] = v;
                }
                if (changed.Count == 0)
                    return;
                foreach (Client c in m_clients)
                {
                    Dictionary<keyWords, string> values = new Dictionary<keyWords, string>();
                    foreach (keyWords k in c.Keys)
                    {
                        keyWords[] members;
                        string path = PathOf(k);
                        if (s_views.TryGetValue(k, out members))
                            AddChanged(values, members, changed);
                        else if (path != null && changed.Contains(path))
                            values[k] = ValueAt(path);
                        else if (path != null && k <= keyWords.SILENCEDETECTIONSETTINGS)
                            AddChanged(values, Enum.GetValues(typeof(keyWords)).Cast<keyWords>()
                                .Where(m => m > keyWords.SILENCEDETECTIONSETTINGS && (PathOf(m) ?? "").StartsWith(path + "/")), changed);
                    }
                    if (values.Count > 0)
                        calls.Add(new KeyValuePair<NotifCallBack, Dictionary<keyWords, string>>(c.Callback, values));
                }
            }
            foreach (KeyValuePair<NotifCallBack, Dictionary<keyWords, string>> call in calls)
                call.Key(call.Value);
        }

        private void AddChanged(Dictionary<keyWords, string> values, IEnumerable<keyWords> members, HashSet<string> changed)
        {
            foreach (keyWords m in members)
                if (changed.Contains(PathOf(m)))
                    values[m] = ValueAt(PathOf(m));
        }
    }
}
