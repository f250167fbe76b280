// ViewerUIUtilities: conversions, input checks, control helpers, plug-in and event
// texts (see ViewerUIUtilities.cs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using CMN = ViewerComm.CMN;

namespace Viewer
{
    public static partial class ViewerUIUtilities
    {
        #region Conversions

        public static int CompareItems(string left, string right, ListSortDirection direction)
        {
            int result = string.Compare(left ?? string.Empty, right ?? string.Empty, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase);
            return direction == ListSortDirection.Descending ? -result : result;
        }

        /// <summary>Parses in the user's culture, then in the invariant one; value is left as is on failure.</summary>
        public static bool ConvertToDouble(string text, ref double value)
        {
            double parsed;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out parsed) ||
                double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
            {
                value = parsed;
                return true;
            }

            return false;
        }

        public static bool ConvertToInt(string text, ref int value)
        {
            int parsed;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
            {
                value = parsed;
                return true;
            }

            return false;
        }

        /// <summary>The xs:duration text the configuration stores (read back with XmlConvert.ToTimeSpan).</summary>
        public static string ConvertTimeSpanToStringPattern(TimeSpan span)
        {
            return XmlConvert.ToString(span);
        }

        /// <summary>Reads a date and time written in the user's format (or the invariant one).</summary>
        public static DateTime GetCurrentDateTimeFormat(string text)
        {
            DateTime result;
            if (!DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
            {
                DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out result);
            }

            return result;
        }

        public static string LocalizeDecimalSeparator(string number)
        {
            return (number ?? string.Empty).Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
        }

        public static object StringToEnumObj(string text, Type enumType)
        {
            try
            {
                return Enum.Parse(enumType, text, true);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public static string GenerateValidFilename(string name, string replacement)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            return string.Join(replacement ?? string.Empty, (name ?? string.Empty).Split(invalid));
        }

        /// <summary>The address of a host name (an address is returned in its normal form); the text itself if it does not resolve.</summary>
        public static string ConvertToIPAddress(string host)
        {
            string text = (host ?? string.Empty).Trim();
            IPAddress address;
            if (IPAddress.TryParse(text, out address))
            {
                return address.ToString();
            }

            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(text);
                address = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.FirstOrDefault();
                return address != null ? address.ToString() : text;
            }
            catch (Exception e) when (e is SocketException || e is ArgumentException)
            {
                return text;
            }
        }

        public static string GetLocalizedCamStatus(string status)
        {
            return (string)new CameraStatusConverter().Convert(status, typeof(string), null, CultureInfo.CurrentCulture);
        }

        #endregion

        #region Input checks

        public static bool IsNumber(string text)
        {
            return !string.IsNullOrEmpty(text) && text.All(c => c >= '0' && c <= '9');
        }

        /// <summary>
        /// Letters and digits only; the flags in allowed add the underscore (1) and the hyphen (2).
        /// An empty text holds no wrong character.
        /// </summary>
        public static bool IsAlphaNumeric(string text, int allowed)
        {
            return (text ?? string.Empty).All(c => char.IsLetterOrDigit(c) || (c == '_' && (allowed & 1) != 0) || (c == '-' && (allowed & 2) != 0));
        }

        /// <summary>A dotted IPv4 address of four parts, or an IPv6 address.</summary>
        public static bool IsValidIpAddress(string text)
        {
            IPAddress address;
            string value = (text ?? string.Empty).Trim();
            return IPAddress.TryParse(value, out address) &&
                   (address.AddressFamily == AddressFamily.InterNetworkV6 || value.Split('.').Length == 4);
        }

        public static bool IsValidCameraIpOrHostName(string text)
        {
            string value = (text ?? string.Empty).Trim();
            return IsValidIpAddress(value) || (Uri.CheckHostName(value) == UriHostNameType.Dns && IsLabelInRange(value));
        }

        public static bool IsValidEmailFormat(string text)
        {
            try
            {
                return !string.IsNullOrWhiteSpace(text) && new System.Net.Mail.MailAddress(text.Trim()).Address == text.Trim();
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>Host name lengths as DNS allows them: labels of 1 to 63 characters, 255 in all.</summary>
        public static bool IsLabelInRange(string host)
        {
            const int MaxLabelLength = 63;
            const int MaxNameLength = 255;
            string name = (host ?? string.Empty).Trim().TrimEnd('.');
            return name.Length > 0 && name.Length <= MaxNameLength && name.Split('.').All(l => l.Length > 0 && l.Length <= MaxLabelLength);
        }

        /// <summary>Whether the path lies in a folder of the operating system or of installed programs.</summary>
        public static bool IsRestrictedPath(string path)
        {
            string fullPath;
            try
            {
                fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is PathTooLongException || e is SecurityException)
            {
                return true;
            }

            Environment.SpecialFolder[] systemFolders =
            {
                Environment.SpecialFolder.Windows, Environment.SpecialFolder.System, Environment.SpecialFolder.SystemX86,
                Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.ProgramFilesX86,
                Environment.SpecialFolder.CommonProgramFiles, Environment.SpecialFolder.CommonProgramFilesX86
            };
            return systemFolders.Select(Environment.GetFolderPath).Where(f => !string.IsNullOrEmpty(f))
                .Any(f => fullPath.StartsWith(f.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsCtrlKeyPressed()
        {
            return (Keyboard.Modifiers & ModifierKeys.Control) != 0;
        }

        public static bool IsShiftKeyPressed()
        {
            return (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
        }

        #endregion

        #region Control helpers

        /// <summary>Widens the combo box so its longest item shows without being cut.</summary>
        public static void AdjustComboBoxSizeBasedOnLongestContent(ComboBox comboBox)
        {
            Typeface typeface = new Typeface(comboBox.FontFamily, comboBox.FontStyle, comboBox.FontWeight, comboBox.FontStretch);
            double pixelsPerDip = VisualTreeHelper.GetDpi(comboBox).PixelsPerDip;
            double longest = 0;
            foreach (object item in comboBox.Items)
            {
                string text = ((item as ContentControl)?.Content ?? item)?.ToString() ?? string.Empty;
                FormattedText formatted = new FormattedText(text, CultureInfo.CurrentUICulture, comboBox.FlowDirection, typeface, comboBox.FontSize, Brushes.Black, pixelsPerDip);
                longest = Math.Max(longest, formatted.WidthIncludingTrailingWhitespace);
            }

            comboBox.Width = longest + comboBox.Padding.Left + comboBox.Padding.Right + comboBox.BorderThickness.Left +
                             comboBox.BorderThickness.Right + SystemParameters.VerticalScrollBarWidth;
        }

        /// <summary>The slider value one wheel step (a small change per notch) further, kept in range.</summary>
        public static double AdjustZoomLevel(Slider slider, MouseWheelEventArgs e)
        {
            double value = slider.Value + slider.SmallChange * e.Delta / Mouse.MouseWheelDeltaForOneLine;
            return Math.Max(slider.Minimum, Math.Min(slider.Maximum, value));
        }

        /// <summary>Puts count ticks evenly from the slider's minimum to its maximum.</summary>
        public static void InitializeSliderTicks(Slider slider, int count)
        {
            DoubleCollection ticks = new DoubleCollection();
            double step = count > 1 ? (slider.Maximum - slider.Minimum) / (count - 1) : 0;
            for (int i = 0; i < count; i++)
            {
                ticks.Add(slider.Minimum + i * step);
            }

            slider.Ticks = ticks;
        }

        /// <summary>The first element with the name that the list view's templates generated.</summary>
        public static FrameworkElement FindDataTemplateGeneratedElementFromListView(ListView listView, string name)
        {
            return FindNamedDescendant(listView, name);
        }

        private static FrameworkElement FindNamedDescendant(DependencyObject parent, string name)
        {
            for (int i = 0; parent != null && i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                FrameworkElement element = child as FrameworkElement;
                if (element != null && element.Name == name)
                {
                    return element;
                }

                element = FindNamedDescendant(child, name);
                if (element != null)
                {
                    return element;
                }
            }

            return null;
        }

        #endregion

        #region Plug-ins

        /// <summary>The root element name of a plug-in's settings document.</summary>
        public static string GetRootNodeString(XmlDocument document)
        {
            return document?.DocumentElement?.Name ?? string.Empty;
        }

        /// <summary>
        /// The settings message template of a plug-in: its root element around the setting
        /// template, the group (if the template has one) named after the root, and one open slot
        /// {0} left for the chosen option.
        /// </summary>
        public static string BuildPluginTemplate(string rootText, string settingTemplate)
        {
            string inner = settingTemplate.Contains("{1}")
                ? string.Format(settingTemplate, SecurityElement.Escape(rootText), "{0}")
                : settingTemplate;
            return "<" + rootText + ">" + inner + "</" + rootText + ">";
        }

        /// <summary>A plug-in name as a check box label: runs of white space made one space.</summary>
        public static string GetCheckboxPluginName(string name)
        {
            return Regex.Replace(name ?? string.Empty, @"\s+", " ").Trim();
        }

        public static bool PluginSchedRefExists(XmlNode recordingModes, string pluginRef)
        {
            XmlNodeList refs = recordingModes?.SelectNodes("descendant::PluginRef");
            return refs != null && refs.Cast<XmlNode>().Any(n => n.InnerText.Trim() == pluginRef);
        }

        /// <summary>The plug-in name part of an event filter text or of a plug-in event's data ("name&amp;details").</summary>
        public static string GetPluginCriteria(string text)
        {
            return (text ?? string.Empty).Split('&')[0].Trim();
        }

        /// <summary>Names of the storage-server plug-ins installed in the connected groups, built-in ones left out.</summary>
        public static Collection<string> GetAllNonBuiltinSSPluginsInConnectedSsgs()
        {
            Collection<string> names = new Collection<string>();
            VPM.VPM_PluginMngr pluginMngr = VPM.VPM_PluginMngr.GetInstance();
            foreach (string ssgId in SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds())
            {
                foreach (int unifiedId in pluginMngr.GetListOfUnifiedIds(ssgId))
                {
                    XmlNode infoNode;
                    if (pluginMngr.GetSsUiPluginInfoNode(ssgId, unifiedId, out infoNode) && !pluginMngr.IsPluginBuiltin(infoNode))
                    {
                        string name = pluginMngr.GetPluginName(ssgId, unifiedId, VPM.SupportedUiPluginTypes.StorageServer);
                        if (!string.IsNullOrEmpty(name) && !names.Contains(name))
                        {
                            names.Add(name);
                        }
                    }
                }
            }

            return names;
        }

        #endregion

        #region Events

        /// <summary>Event types whose texts are about the group, not a camera; their texts end with " : " and the group name.</summary>
        private static readonly EVT.EventType[] GroupEventTypes =
        {
            EVT.EventType.StorageServerStartingStopping, EVT.EventType.StorageServerError, EVT.EventType.RecordingSuspendedDiskLimit,
            EVT.EventType.LowDiskWarning, EVT.EventType.RecordingResumedDiskLimit, EVT.EventType.DeletionDueToLowDiskSpace
        };

        /// <summary>The plug-ins whose events have their own display setting: name resource and setting.</summary>
        private static readonly Tuple<string, CMN.keyWords>[] PluginDisplaySettings =
        {
            Tuple.Create("stringMsgIntelligentFunctionPlugin", CMN.keyWords.KEY_WORDS_DISPLAY_ASA),
            Tuple.Create("stringMsgVolumeDetectionPlugin", CMN.keyWords.KEY_WORDS_DISPLAY_AAD),
            Tuple.Create("stringConstantScreamDetectionPlugin", CMN.keyWords.KEY_WORDS_DISPLAY_SCREAM_PLUGIN),
            Tuple.Create("stringConstantLinkedEventPlugin", CMN.keyWords.KEY_WORDS_DISPLAY_LINKEDEVENTS)
        };

        /// <summary>The event type's filter text (the resource the event filters compare with; a detection type's name).</summary>
        public static string GetEventFilterDescription(EVT.EventType type, int state, string specificData)
        {
            string key;
            switch (type)
            {
                case EVT.EventType.EVT_ET_PLUGIN:
                    string plugin = GetPluginCriteria(specificData);
                    return plugin.Length > 0 ? plugin : Res("EventTypeDescriptionNone");
                case EVT.EventType.Motion: key = "EventTypeFilterMotion"; break;
                case EVT.EventType.Sensor: key = "EventTypeFilterSensor"; break;
                case EVT.EventType.EVT_ET_OPERATION: key = "EventTypeFilterOperator"; break;
                case EVT.EventType.Recording: key = state != 0 ? "EventTypeFilterRecordStarted" : "EventTypeFilterRecordStopped"; break;
                case EVT.EventType.RecordingRateReduced: key = "EventTypeFilterRecordingRateReduced"; break;
                case EVT.EventType.LowDiskWarning: key = "EventTypeFilterLowDiskWarning"; break;
                case EVT.EventType.DeletionDueToLowDiskSpace: key = "EventTypeFilterLowDiskDelete"; break;
                case EVT.EventType.CameraFilesDeleted:
                case EVT.EventType.EventListCleaned: key = "EventTypeFilterCameraFilesDeleted"; break;
                case EVT.EventType.RecordingSuspendedDiskLimit:
                case EVT.EventType.RecordingResumedDiskLimit: key = "EventTypeFilterRecordingSuspendedDiskLimit"; break;
                case EVT.EventType.CameraError: key = "EventTypeFilterCameraError"; break;
                case EVT.EventType.StorageServerStartingStopping: key = "EventTypeFilterStorageServerStartingStopping"; break;
                case EVT.EventType.StorageServerError: key = "EventTypeFilterStorageServerCommunicationError"; break;
                case EVT.EventType.Intrusion:
                case EVT.EventType.Loitering:
                case EVT.EventType.AbandonedObject:
                case EVT.EventType.LineCrossing:
                case EVT.EventType.ObjectRemoved: return type.ToString();
                default: key = "EventTypeDescriptionNone"; break;
            }

            return Res(key);
        }

        /// <summary>
        /// The text of an event in the lists: recording on/off for recording events, otherwise the
        /// text of its type (the plug-in's name for plug-in events).
        /// </summary>
        public static string GetEventDescription(EVT.EventInfo eventInfo, string ssgId, string camId)
        {
            if (eventInfo.Type == EVT.EventType.Recording)
            {
                return Res(eventInfo.State != 0 ? "EventTypeDescriptionRecordOn" : "EventTypeDescriptionRecordOff");
            }

            return GetEventFilterDescription(eventInfo.Type, eventInfo.State, eventInfo.EventSpecificData);
        }

        /// <summary>Group events get " : " and the group's current name added.</summary>
        public static string FormatEventDescriptionForDlgDisplay(string description, EVT.EventType type, string ssgId)
        {
            string ssgName = GroupEventTypes.Contains(type) ? ConfigMngr.GetSsgName(ssgId) : null;
            return string.IsNullOrEmpty(ssgName) ? description : description + " : " + ssgName;
        }

        /// <summary>The dialog text, followed for plug-in events by the details the plug-in sent.</summary>
        public static string FormatEventDescriptionForTooltip(string description, EVT.EventType type, string ssgId, string specificData)
        {
            string text = FormatEventDescriptionForDlgDisplay(description, type, ssgId);
            string[] details = (specificData ?? string.Empty).Split('&').Skip(1).Select(d => d.Trim()).Where(d => d.Length > 0).ToArray();
            return type == EVT.EventType.EVT_ET_PLUGIN && details.Length > 0 ? text + " : " + string.Join(", ", details) : text;
        }

        /// <summary>For an event of no camera, the host of the storage server it came from (else the name given).</summary>
        public static string SetToSSName(EVT.EventInfo eventInfo, string name)
        {
            XmlDocument config = ConfigMngr.XmlConfigDOM;
            XmlNode host = string.IsNullOrEmpty(eventInfo.SsId) || config == null ? null :
                config.SelectSingleNode("descendant::StorageServerObject[ID='" + eventInfo.SsId + "']/descendant::Host");
            return host != null && !string.IsNullOrEmpty(host.InnerText) ? host.InnerText : name;
        }

        public static bool CollectionContainsItem(ObservableCollection<EventItem> collection, EventItem item)
        {
            return collection.Any(e => e.CompareToWithoutAcknowledgement(item));
        }

        private static bool IsSettingOn(Dictionary<CMN.keyWords, string> settings, CMN.keyWords key, bool whenMissing)
        {
            string value;
            return settings.TryGetValue(key, out value) ? string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase) : whenMissing;
        }

        /// <summary>
        /// The viewer settings' per-type display rules: an event type with a switched-off setting
        /// is hidden, detection types (no setting) are shown, unknown types are hidden, and stop
        /// events of motion, sensor, operator and plug-in types are hidden when the motion/sensor
        /// event option is off.
        /// </summary>
        private static bool IsEventTypeShown(Dictionary<CMN.keyWords, string> settings, EVT.EventType type, int state, string description)
        {
            if (settings == null)
            {
                return false;
            }

            CMN.keyWords? key = null;
            bool hasStartStop = false;
            switch (type)
            {
                case EVT.EventType.CameraError: key = CMN.keyWords.KEY_WORDS_DISPLAY_COMM_ERRORS; break;
                case EVT.EventType.RecordingResumedDiskLimit:
                case EVT.EventType.RecordingSuspendedDiskLimit: key = CMN.keyWords.KEY_WORDS_LOW_DISK_ERROR_RECORDING_SUSPENDED; break;
                case EVT.EventType.LowDiskWarning: key = CMN.keyWords.KEY_WORDS_LOW_DISK_WARNING; break;
                case EVT.EventType.DeletionDueToLowDiskSpace: key = CMN.keyWords.KEY_WORDS_LOW_DISK_ERROR_OLD_VIDEO_AUTO_DELETED; break;
                case EVT.EventType.CameraFilesDeleted:
                case EVT.EventType.EventListCleaned: key = CMN.keyWords.KEY_WORDS_CAMERA_FILES_DELETED; break;
                case EVT.EventType.Motion: key = CMN.keyWords.KEY_WORDS_MOTION_START_STOP; hasStartStop = true; break;
                case EVT.EventType.Sensor: key = CMN.keyWords.KEY_WORDS_SENSOR; hasStartStop = true; break;
                case EVT.EventType.EVT_ET_OPERATION: key = CMN.keyWords.KEY_WORDS_OPERATOR_REC_LOGIN_LOGOUT; hasStartStop = true; break;
                case EVT.EventType.RecordingRateReduced: key = CMN.keyWords.KEY_WORDS_REC_RATE_CHANGED; break;
                case EVT.EventType.Recording: key = CMN.keyWords.KEY_WORDS_RECORDING_START_STOP; break;
                case EVT.EventType.StorageServerStartingStopping: key = CMN.keyWords.KEY_WORDS_STORAGE_SERVER_STATUS; break;
                case EVT.EventType.StorageServerError: key = CMN.keyWords.KEY_WORDS_STORAGE_SERVER_COMM_ERROR; break;
                case EVT.EventType.Intrusion:
                case EVT.EventType.Loitering:
                case EVT.EventType.AbandonedObject:
                case EVT.EventType.LineCrossing:
                case EVT.EventType.ObjectRemoved: break;
                case EVT.EventType.EVT_ET_PLUGIN:
                    foreach (Tuple<string, CMN.keyWords> plugin in PluginDisplaySettings)
                    {
                        string pluginName = Application.Current.TryFindResource(plugin.Item1) as string;
                        if (settings.ContainsKey(plugin.Item2) && !string.IsNullOrEmpty(pluginName) && (description ?? string.Empty).Contains(pluginName))
                        {
                            key = plugin.Item2;
                            hasStartStop = true;
                            break;
                        }
                    }

                    break;
                default:
                    return false;
            }

            if (key.HasValue && !IsSettingOn(settings, key.Value, true))
            {
                return false;
            }

            return !(hasStartStop && key.HasValue && settings.ContainsKey(key.Value) &&
                     !IsSettingOn(settings, CMN.keyWords.KEY_WORDS_ASA_MOTION_SENSOR_EVENTS, true) && state == 0);
        }

        /// <summary>Video events (recorded spans) always go on, to the recorded-video strip; TimelineUI keeps them off the event rows.</summary>
        public static bool ShouldDisplayEventInTimeline(Dictionary<CMN.keyWords, string> settings, EVT.EventPriority priority, EVT.EventType type, int state, string description)
        {
            return type == EVT.EventType.Video || IsEventTypeShown(settings, type, state, description);
        }

        /// <summary>The timeline's rules, and the live log's own: off when it is switched off, and
        /// events less urgent than its priority limit (first digit of the setting) left out.</summary>
        public static bool ShouldDisplayEventInLiveEventsLog(Dictionary<CMN.keyWords, string> settings, EVT.EventPriority priority, EVT.EventType type, int state, string description)
        {
            string limit;
            int maxPriority;
            if (settings != null && settings.ContainsKey(CMN.keyWords.KEY_WORDS_SHOW_TALKBACK_LOG) &&
                (!IsSettingOn(settings, CMN.keyWords.KEY_WORDS_SHOW_TALKBACK_LOG, false) ||
                 (settings.TryGetValue(CMN.keyWords.KEY_WORDS_DONOTSHOW_IF_EQUAL_GREATER, out limit) && limit.Length > 0 &&
                  int.TryParse(limit.Substring(0, 1), out maxPriority) && (int)priority > maxPriority)))
            {
                return false;
            }

            return IsEventTypeShown(settings, type, state, description);
        }

        /// <summary>Whether the viewer was started by the recorder (NVR) and so initializes from it.</summary>
        public static bool ShouldNVRInitialize()
        {
            return CMN.CMN_NVRInfo.NVRFlag() == CMN.CMN_NVRInfo.NVRFlagValue.True;
        }

        #endregion
    }
}
