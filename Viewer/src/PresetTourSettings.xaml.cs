/*
 * Edits the ordered list of preset stops for one camera, can test-run that list on the live
 * camera, and checks the list against pan and tilt endurance limits. The list is bound to the
 * ListView once, in the constructor. Every add, move, edit or remove changes m_presetList directly
 * and then refreshes the view by hand. While a test tour runs, m_isTourOn freezes editing, and the
 * video manager calls StopPresetTour on each step and at the end. On close, an unconfirmed dialog
 * puts the list back to the copy taken at construction. OK runs the endurance estimate first and
 * shows a warning if the limits would be exceeded.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml;


namespace Viewer {
    /// <summary>
    /// Interaction logic for PresetTourSettings.xaml
    /// </summary>
    public sealed partial class PresetTourSettings : Window {
        #region Private Members
        /// <summary>
        /// Ceiling for the pan travel summed over the whole schedule; it is compared with the sum
        /// of the per-step pan widths times the number of cycles.
        /// </summary>
        private const double PanLimit = 186100.0;
        /// <summary>
        /// Ceiling for the summed tilt travel, checked the same way as PanLimit.
        /// </summary>
        private const double TiltLimit = 65700.0;

        private string m_ssgId;
        private string m_camId;
        /// <summary>
        /// The working list shown in the ListView and returned by PresetTour; it holds at most 20
        /// entries, a cap the Add, Remove and Stop paths all enforce.
        /// </summary>
        private Collection<VVM.PresetData> m_presetList;
        /// <summary>
        /// Entries copied at construction; on close they replace m_presetList unless the dialog
        /// ended with a true DialogResult.
        /// </summary>
        private Collection<VVM.PresetData> m_oldPresets;
        private Collection<string> m_presetNames;
        /// <summary>
        /// Wraps m_presetList for binding; Collection&lt;T&gt; raises no change notifications, so
        /// each mutation must call View.Refresh to update the ListView.
        /// </summary>
        private CollectionViewSource m_presetCollection;
        private VVM.VVM_VideoMngr m_videoMngr;
        private CSM.CSM_CameraSettingsMngr m_camSettingsMngr;
        private VCM.VCM_ConfigMngr m_configMngr;

        /// <summary>
        /// Stored positions of the camera's presets; the endurance check looks up each tour entry
        /// here by EngName or JapName.
        /// </summary>
        private Collection<VVM.PresetInfo> m_presetInfoList = null;
        /// <summary>
        /// True while a test tour runs; the selection handler and the edit paths do nothing while
        /// it is set.
        /// </summary>
        private bool m_isTourOn;
        /// <summary>
        /// The ListView's original background, restored after a test changes it to the system
        /// control brush.
        /// </summary>
        private Brush m_defaultBkgd;
        /// <summary>
        /// Row to highlight on the next step callback during a test; reset to 0 at start.
        /// </summary>
        private int m_curPresetIndex = 0;
        private bool m_presetWithFocus;
        private VCM.VCM_RecordingMode m_recMode;
        private XmlNode m_recordingNode;
        private string m_recModeId;
        /// <summary>
        /// Window handle whose system menu is stripped at test start and restored in
        /// StopPresetTour.
        /// </summary>
        private IntPtr m_wHnd;
        /// <summary>
        /// Total scheduled time; the endurance check divides it by the seconds one tour cycle takes
        /// to get the number of cycles.
        /// </summary>
        private int m_schedDuration;
        private bool m_isPanSupported;
        private bool m_isTiltSupported;
        /// <summary>
        /// Set once a test has been sent to the camera, so closing restores the default pan, tilt
        /// and zoom point speed.
        /// </summary>
        private bool m_isPresetExecuted = false;
        /// <summary>
        /// Set when the camera is found offline as a test stops; it keeps the selection handler
        /// from re-enabling the edit buttons afterwards.
        /// </summary>
        private bool m_isDialogDisabledDuringStop = false;

        // Zoom speed duration constants for zoom speeds 1 - 8, 'slower' to 'fastest':
        private static int[] fixedDurations = new int[] { 120, 330, 460, 540, 720, 870, 950, 670 };
        /// <summary>
        /// Per-speed milliseconds added per unit of zoom-equivalent difference, indexed like
        /// fixedDurations (ZoomSpeed minus 1).
        /// </summary>
        private static int[] zoomMultiplier = new int[] { 200, 170, 145, 124, 96, 73, 50, 29 };
        #endregion Private Members

        #region Properties

        /// <summary>
        /// Returns the current list. After a close that was not confirmed, this is the copy
        /// restored in the Closing handler.
        /// </summary>
        public Collection<VVM.PresetData> PresetTour {
            get {
                return m_presetList;
            }
        }

        /// <summary>
        /// Set by the caller before OK so the endurance check has a schedule length to scale by.
        /// </summary>
        public int SchedDuration {
            get {
                return m_schedDuration;
            }
            set {
                m_schedDuration = value;
            }
        }

        #endregion Properties

        #region Public Methods
        /// <summary>
        /// PresetTourSettings constructor.
        /// Receives the camera ids, preset names, Recording Mode, Scheduler Recording Mode Id,
        /// the preset list, the focus option and the Camera Recording Node
        /// </summary>
        public PresetTourSettings(string ssgId, string camId,
                                  Collection<string> presetNames,
                                  VCM.VCM_RecordingMode mode,
                                  string recModeId,
                                  Collection<VVM.PresetData> presetList,
                                  bool presetWithFocus,
                                  XmlNode recordingNode) {
            // Named controls must exist before their background and IsEnabled are read below.
            InitializeComponent();
            m_ssgId = ssgId;
            m_camId = camId;
            m_videoMngr = VVM.VVM_VideoMngr.GetInstance();
            m_camSettingsMngr = CSM.CSM_CameraSettingsMngr.GetInstance();
            m_configMngr = VCM.VCM_ConfigMngr.GetInstance();
            m_defaultBkgd = controlListViewPresetData.Background;
            // Preset positions are fetched once here for the endurance check; OK and
            // DisableControlsForPresets fetch them again to test whether any exist.
            m_presetInfoList = m_videoMngr.GetPresetInfo(ssgId, camId);
            m_oldPresets = new Collection<VVM.PresetData>();
            m_recMode = mode;
            m_recModeId = recModeId;
            m_recordingNode = recordingNode;
            m_isPanSupported = m_videoMngr.IsPanSupported(ssgId, camId);
            m_isTiltSupported = m_videoMngr.IsTiltSupported(ssgId, camId);
            // A non-empty incoming list is edited in place and copied for restoring later; an
            // empty one is replaced with a new collection, and OK stays disabled until something
            // is added.
            if (presetList.Count > 0) {
                this.m_presetList = presetList;
                CopyCurrentPresetList(presetList);
                controlButtonOk.IsEnabled = true;
            }
            else {
                this.m_presetList = new Collection<VVM.PresetData>();
                controlButtonOk.IsEnabled = false;
            }
            // A null presetNames leaves m_presetNames null; an empty one is replaced by a new
            // empty collection.
            if (presetNames != null) {
                if (presetNames.Count > 0) {
                    this.m_presetNames = presetNames;
                }
                else {
                    this.m_presetNames = new Collection<string>();
                }
            }

            // Any exception while setting up the binding is swallowed, which leaves the ListView
            // unbound.
            try {
                // bind preset list
                m_presetCollection = new CollectionViewSource();
                var dp = new ObjectDataProvider();
                // The provider's ObjectInstance is the live list object, so later RemoveAt, Insert
                // and indexer changes show up after View.Refresh without rebinding.
                dp.ObjectInstance = this.m_presetList;
                m_presetCollection.Source = dp;

                var binding = new Binding();
                binding.Source = m_presetCollection;

                controlListViewPresetData.SetBinding(ItemsControl.ItemsSourceProperty, binding);

                // Each column shows one PresetData property by name; renaming those properties
                // silently blanks the column.
                controlGridViewColumnPreset.DisplayMemberBinding = new Binding("PresetName");
                controlGridViewColumnSpeedPT.DisplayMemberBinding = new Binding("PanTiltSpeed");
                controlGridViewColumnSpeedZ.DisplayMemberBinding = new Binding("ZoomSpeed");
                controlGridViewColumnPause.DisplayMemberBinding = new Binding("PauseDuration");
            }
            catch {
            }

            // 20 is the tour length cap; a full list starts with Add disabled.
            if (m_presetList.Count == 20) {
                controlButtonAdd001.IsEnabled = false;
            }

            XmlNode cameraObject                           = null;
            XmlNode cameraServerObjectNode                 = null;
            XmlNode cameraServerTypeNode                   = null;
            string modelName;
            int loopCount                                  = 0;
            // The XPath finds the CameraObject whose ID child equals m_camId; its
            // CameraServerObject ancestor holds the server type.
            string cameraXPath                             = "descendant::CameraObject[ID='" + m_camId + "']";


            // Makes up to 100 attempts, stopping at the first one that finds both nodes; a
            // NullReferenceException is logged and the loop tries again.
            while (loopCount  < 100) {
                try {
                    loopCount++;
                    cameraObject                = m_configMngr.XmlConfigDOM.SelectSingleNode(cameraXPath);
                    if (cameraObject != null) {
                        cameraServerObjectNode  = cameraObject.SelectSingleNode("ancestor::CameraServerObject");
                        if (cameraServerObjectNode != null) {
                            // A clone of the server node is kept, so the type lookup below reads a
                            // detached copy rather than the shared config DOM.
                            cameraServerTypeNode = cameraServerObjectNode.Clone();
                            break;
                        }
                    }
                }
                catch (NullReferenceException nullEX) {
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, nullEX.Message);
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, nullEX.StackTrace);
                }
            }

            if (cameraServerTypeNode != null) {
                XmlNode nodeName = cameraServerTypeNode.SelectSingleNode("CameraServerType");
                if ((nodeName != null) && !(String.IsNullOrEmpty(nodeName.InnerText))) {
                    modelName = nodeName.InnerText;
                    // The focus-return option is offered only when the server type equals one of
                    // these exact names; with any other type, a missing node or empty text, the
                    // checkbox stays disabled as declared in XAML.
                    if (modelName.Equals("Selnevel VB-C300NA") || modelName.Equals("Selnevel VB-C300PA") || modelName.Equals("Selnevel VB-C60") || modelName.Equals("Selnevel VB-M40") || modelName.Equals("Selnevel VB-M600VE") || modelName.Equals("Selnevel VB-M600D") || modelName.Equals("Selnevel VB-M700F") || modelName.Equals("Selnevel VB-H41") || modelName.Equals("Selnevel VB-M400") || modelName.Equals("Selnevel VB-H410") || modelName.Equals("Selnevel VB-S300D") || modelName.Equals("Selnevel VB-S30D") || modelName.Equals("Selnevel VB-H43") || modelName.Equals("Selnevel VB-M42")) {
                        controlCheckBoxFocusReturned.IsEnabled = true;
                        controlCheckBoxFocusReturned.IsChecked = presetWithFocus;
                        m_presetWithFocus = presetWithFocus;
                    }
                    else {
                        controlCheckBoxFocusReturned.IsEnabled = false;
                    }
                }
            }
            // StopPresetTour is called back both per tour step and at tour end; this registration
            // is undone in the Closing handler.
            m_videoMngr.RegisterPresetTourEndsCallback(new VVM.OnPresetTourCommandCallback(this.StopPresetTour));

            // When the camera is offline at open, the dialog starts with everything but Cancel
            // disabled.
            if (!m_configMngr.IsCameraAlive(m_ssgId, m_camId)) {
                this.DisableControlsForPresets();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs on every close path (OK, Cancel, the system close box), so restoring the list,
        /// stopping a running test and unregistering the callback all happen here.
        /// </summary>
        private void OnPresetTourSettingsClosing(object sender, System.ComponentModel.CancelEventArgs e) {
            // A null or false result means cancelled, so callers reading PresetTour get the
            // entries as they were at open.
            if ((DialogResult == null) || (!DialogResult.Value)) {
                m_presetList = m_oldPresets;
            }
            // A test still running is stopped locally, and also on the camera if it is reachable.
            if (m_isTourOn) {
                StopPresetTour(true);
                if (m_configMngr.IsCameraAlive(m_ssgId, m_camId)) {
                    m_videoMngr.StopPresetTour(m_ssgId, m_camId);
                }
            }
            if (m_isPresetExecuted) {
                m_camSettingsMngr.SetPanTiltZoomDefaultPointSpeed();
            }
            // Without this the video manager would keep calling StopPresetTour on a closed window.
            m_videoMngr.UnregisterPresetTourEndsCallback();
        }

        /// <summary>
        /// Recomputes the state of Up, Down, Remove, Edit and Start Test from the selected row.
        /// Other methods call it with null arguments to refresh the buttons after they change the
        /// list.
        /// </summary>
        private void OnPresetSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (!m_isTourOn) {
                int index = controlListViewPresetData.SelectedIndex;
                // Example with three rows: index 0 disables Up, index 2 disables Down, index 1
                // enables both, unless the dialog was disabled during a stop.
                if (index != -1) {
                    if (index == 0) {
                        controlButtonMoveUp.IsEnabled = false;
                        if (controlListViewPresetData.Items.Count == 1) {
                            controlButtonMoveDown.IsEnabled = false;
                        }
                        else {
                            if (!m_isDialogDisabledDuringStop) {
                                controlButtonMoveDown.IsEnabled = true;
                            }
                        }
                    }
                    else if (index == (controlListViewPresetData.Items.Count - 1)) {
                        controlButtonMoveDown.IsEnabled = false;
                        if (!m_isDialogDisabledDuringStop) {
                            controlButtonMoveUp.IsEnabled = true;
                        }
                    }
                    else {
                        if (!m_isDialogDisabledDuringStop) {
                            controlButtonMoveUp.IsEnabled = true;
                            controlButtonMoveDown.IsEnabled = true;
                        }
                    }
                    if (!m_isDialogDisabledDuringStop) {
                        controlButtonRemove001.IsEnabled = true;
                        controlButtonEdit001.IsEnabled = true;
                    }
                    // Start Test also needs camera control rights, checked live on each selection
                    // change.
                    if (m_videoMngr.HasCameraControl(m_ssgId, m_camId) && !m_isDialogDisabledDuringStop) {
                        controlButtonStartTest.IsEnabled = true;
                    }
                }
                else {
                    // With no selection, every per-row action is disabled, including Start Test.
                    controlButtonMoveUp.IsEnabled = false;
                    controlButtonMoveDown.IsEnabled = false;
                    controlButtonRemove001.IsEnabled = false;
                    controlButtonEdit001.IsEnabled = false;
                    controlButtonStartTest.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Opens the preset picker as a modal dialog and, on a true result, appends a new entry
        /// built from its values, selects it and scrolls to it. Nothing happens once the list holds
        /// 20 entries.
        /// </summary>
        private void OnAddClick(object sender, RoutedEventArgs e) {
            if (m_presetList.Count < 20) {
                AddPresetTour popup = new AddPresetTour(m_ssgId, m_camId);
                popup.Owner = this;
                popup.Icon = this.Icon;
                // While the picker is open, it is registered so it can disable its own controls
                // when the connection drops; it is unregistered after it closes.
                AddScheduleItem.GetInstance().RegisterForDisableControlsOnNotConnected(
                    new AddScheduleItem.DisableControlsOnNotConnectedCallback(popup.DisableUIControls));
                popup.Title = Application.Current.FindResource("windowTitleEditPresetTour").ToString();
                Nullable<bool> dialogResult = popup.ShowDialog();
                if (dialogResult == true) {
                    VVM.PresetData data = new VVM.PresetData();

                    data.PresetIndex = popup.PresetIndex;
                    data.PresetId = popup.PresetId;
                    data.PresetName = popup.PresetName;
                    // A camera that supports neither pan nor tilt gets a pan/tilt speed of 0
                    // whatever the picker returned.
                    if (m_isPanSupported || m_isTiltSupported) {
                        data.PanTiltSpeed = popup.PanTiltSpeed;
                    }
                    else {
                        data.PanTiltSpeed = 0;
                    }
                    data.ZoomSpeed = popup.ZoomSpeed;
                    data.PauseDuration = popup.PauseDuration;
                    // The selection is set after the Add so the new last index exists; Refresh
                    // then makes the bound view show the row.
                    m_presetList.Add(data);
                    controlListViewPresetData.SelectedIndex = m_presetList.Count - 1;

                    if (null != m_presetCollection) {
                        if (null != m_presetCollection.View) {
                            m_presetCollection.View.Refresh();
                        }
                    }
                    controlListViewPresetData.ScrollIntoView(controlListViewPresetData.SelectedItem);

                    // Reaching 20 entries disables Add; OnRemoveClick re-enables it when the count
                    // drops to 19.
                    if (m_presetList.Count == 20) {
                        controlButtonAdd001.IsEnabled = false;
                    }
                    if (m_videoMngr.HasCameraControl(m_ssgId, m_camId)) {
                        controlButtonStartTest.IsEnabled = true;
                    }
                    controlButtonOk.IsEnabled = true;
                }
                // This builds a new delegate for the same method; whether unregistering matches it
                // is up to AddScheduleItem.
                AddScheduleItem.GetInstance().UnregisterForDisableControlsOnNotConnected(
                    new AddScheduleItem.DisableControlsOnNotConnectedCallback(popup.DisableUIControls));
                // Re-checks preset info and camera liveness after the modal dialog, since either
                // may have changed while it was open.
                DisableControlsForPresets();
            }
        }

        /// <summary>
        /// Swaps the selected entry with the one above it by removing it and inserting it one
        /// position earlier; index 0 is ignored.
        /// </summary>
        private void OnMoveUpClick(object sender, RoutedEventArgs e) {
            if ((null != controlListViewPresetData) &&
                (null != m_presetList)) {
                int index = controlListViewPresetData.SelectedIndex;
                if (index > 0) {
                    // Items reflects m_presetList through the binding, so the item at the selected
                    // index is the same entry that is removed from the list.
                    VVM.PresetData data = (VVM.PresetData)controlListViewPresetData.Items[index];
                    if (null != data) {
                        m_presetList.RemoveAt(index);
                        m_presetList.Insert(index - 1, data);
                        if (null != m_presetCollection) {
                            if (null != m_presetCollection.View) {
                                m_presetCollection.View.Refresh();
                            }
                        }

                        controlListViewPresetData.ScrollIntoView(controlListViewPresetData.SelectedItem);

                        // Button states depend on the selected position, so they are recomputed
                        // after the move.
                        OnPresetSelectionChanged(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of OnMoveUpClick; the bounds check ignores the last row and an empty selection.
        /// </summary>
        private void OnMoveDownClick(object sender, RoutedEventArgs e) {
            if ((null != controlListViewPresetData) &&
                (null != m_presetList)) {
                int index = controlListViewPresetData.SelectedIndex;
                if (index != -1 &&
                    (index + 1) < m_presetList.Count) {
                    VVM.PresetData data = (VVM.PresetData)controlListViewPresetData.Items[index];
                    if (null != data) {
                        m_presetList.RemoveAt(index);
                        m_presetList.Insert(index + 1, data);
                        if (null != m_presetCollection) {
                            if (null != m_presetCollection.View) {
                                m_presetCollection.View.Refresh();
                            }
                        }
                        controlListViewPresetData.ScrollIntoView(controlListViewPresetData.SelectedItem);

                        OnPresetSelectionChanged(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the selected entry, then reselects the row now at that index, or the new last
        /// row when the last one was removed. Example: removing index 4 of 5 leaves 4 rows, and
        /// index 3 is selected. Any exception is swallowed.
        /// </summary>
        private void OnRemoveClick(object sender, RoutedEventArgs e) {
            try {
                int index = controlListViewPresetData.SelectedIndex;
                if (index == -1) {
                    return;
                }
                m_presetList.RemoveAt(index);
                // A count of 19 means the list was full before this removal, so Add is enabled
                // again.
                if (m_presetList.Count == 19) {
                    controlButtonAdd001.IsEnabled = true;
                }
                if (null != m_presetCollection) {
                    if (null != m_presetCollection.View) {
                        m_presetCollection.View.Refresh();
                    }
                }
                if (controlListViewPresetData.Items.Count > 0) {
                    if (index == m_presetList.Count) {
                        controlListViewPresetData.SelectedIndex = m_presetList.Count - 1;
                    }
                    else {
                        controlListViewPresetData.SelectedIndex = index;
                    }
                    controlListViewPresetData.ScrollIntoView(controlListViewPresetData.SelectedItem);
                }
                else {
                    // An empty list can neither be tested nor confirmed.
                    controlButtonStartTest.IsEnabled = false;
                    controlButtonOk.IsEnabled = false;
                }
                // Called even when SelectedIndex was set above, so the button states also match
                // when the index did not change.
                OnPresetSelectionChanged(null, null);
            }
            catch {
            }
        }

        private void OnEditClick(object sender, RoutedEventArgs e) {
            OpenEditPresetTour();
        }

        /// <summary>
        /// Hooked to every ListViewItem through presetItemStyle, so a double-click always lands on
        /// a row that is already selected.
        /// </summary>
        private void OnPresetTourListMouseDoubleClick(object sender, RoutedEventArgs e) {
            if (!m_isTourOn) {
                OpenEditPresetTour();
            }
        }

        /// <summary>
        /// Opens the picker pre-filled with the selected entry and, on a true result, replaces that
        /// entry with a new PresetData in the same position. A row must be selected, because a
        /// SelectedIndex of -1 would make the Items lookup fail.
        /// </summary>
        private void OpenEditPresetTour() {
            if (!m_isTourOn) {
                VVM.PresetData oldData = (VVM.PresetData)controlListViewPresetData.Items[controlListViewPresetData.SelectedIndex];
                AddPresetTour popup = new AddPresetTour(m_ssgId, m_camId, oldData.PresetName, oldData.PanTiltSpeed, oldData.ZoomSpeed, oldData.PauseDuration);
                popup.Owner = this;
                popup.Icon = this.Icon;
                AddScheduleItem.GetInstance().RegisterForDisableControlsOnNotConnected(
                    new AddScheduleItem.DisableControlsOnNotConnectedCallback(popup.DisableUIControls));
                popup.Title = Application.Current.FindResource("windowTitleEditPresetTour").ToString();
                Nullable<bool> dialogResult = popup.ShowDialog();
                if (dialogResult == true) {
                    // A new object is assigned through the indexer rather than changing the old
                    // one, so the entry kept in m_oldPresets is left as it was.
                    oldData = new VVM.PresetData();
                    oldData.PresetIndex = popup.PresetIndex;
                    oldData.PresetName = popup.PresetName;
                    if (m_isPanSupported || m_isTiltSupported) {
                        oldData.PanTiltSpeed = popup.PanTiltSpeed;
                    } else {
                        oldData.PanTiltSpeed = 0;
                    }
                    oldData.ZoomSpeed = popup.ZoomSpeed;
                    oldData.PauseDuration = popup.PauseDuration;
                    oldData.PresetId = popup.PresetId;
                    int oldSelectedIdx = controlListViewPresetData.SelectedIndex;
                    m_presetList[oldSelectedIdx] = oldData;
                    if (null != m_presetCollection) {
                        if (null != m_presetCollection.View) {
                            m_presetCollection.View.Refresh();
                        }
                    }
                    // The selection is set again after Refresh so the edited row stays selected
                    // and the button states stay valid.
                    controlListViewPresetData.SelectedIndex = oldSelectedIdx;
                }
                // Start Test is re-enabled after any edit dialog, confirmed or not, if the camera
                // is still controllable.
                if (m_videoMngr.HasCameraControl(m_ssgId, m_camId)) {
                    controlButtonStartTest.IsEnabled = true;
                }
                AddScheduleItem.GetInstance().UnregisterForDisableControlsOnNotConnected(
                    new AddScheduleItem.DisableControlsOnNotConnectedCallback(popup.DisableUIControls));
                DisableControlsForPresets();
            }
        }

        //check if the preset tour contains 'trick values' to inevitably exceed
        //the running frequency related to endurance of the camera.
        private bool IsSettingsExceedEnduranceFrequency(ref uint maxRunTimeHour,
                                                ref uint maxRunTimeMinute) {
            // Estimates how many seconds one tour cycle takes and how much pan and tilt travel it
            // needs, scales both by the number of cycles that fit in m_schedDuration, and reports
            // whether either travel limit would be passed. If so, it also fills the hours and
            // minutes the schedule could run before reaching the limit.
            double scheduleDurationConsumed = 0; //in s
            int numPresets = m_presetList.Count;
            // Arrays are 1-based for the tour steps; slot 0 stands for the position before step 1
            // and is later set to the last step's position so the closing move back to the start
            // is counted.
            double[] pans = new double[numPresets + 1];
            double[] tilts = new double[numPresets + 1];
            double[] zooms = new double[numPresets + 1];
            int[] presetPanTiltSpeeds = new int[numPresets + 1];
            int[] presetZoomSpeeds = new int[numPresets + 1];

            // Entries with no matching preset keep position 0 and speed 0 until the fill-in passes
            // below.
            pans[0] = tilts[0] = zooms[0] = 0;

            for (int i = 1; i <= numPresets; ++i) {
                VVM.PresetData presetData = m_presetList[i - 1];
                int pause = presetData.PauseDuration;
                // Pause adds directly to the cycle time; a pause of 0 counts as 0.5 s.
                scheduleDurationConsumed += (pause == 0) ? 0.5 : pause;//0 means 0.5s pause when added to scheduler
                // Every match is applied, so if several stored presets share the name, the last
                // one in m_presetInfoList wins.
                foreach (VVM.PresetInfo presetInfo in m_presetInfoList) {
                    if (!string.IsNullOrEmpty(presetData.PresetName)
                        && (presetData.PresetName.Equals(presetInfo.EngName) || presetData.PresetName.Equals(presetInfo.JapName))) {
                        pans[i] = presetInfo.Pan;
                        tilts[i] = presetInfo.Tilt;
                        zooms[i] = presetInfo.Zoom;
                        //pantilt speed is actually a gear ratio scaled by 1..12
                        //so it should be multipled by base gear ratio to get the
                        //initial output rotation speed
                        presetPanTiltSpeeds[i] = 5 * presetData.PanTiltSpeed;
                        //for zoom speed, we should subtract it by 1
                        presetZoomSpeeds[i] = presetData.ZoomSpeed - 1;
                    }
                }
            }

            string name = String.Empty;
            //store old pan, tilt, and zoom settings
            //they are temporarily stored in pan[i],tilt[i],zoom[i]
            //the temporary value will be used to check the prev/after preset
            //where the current no-preset position is at
            for (int i = numPresets; i > 0; --i) {
                //retrieve any prev non-preset position
                //note that the index: ((i + (2 * numPresets - 2)) mod numPresets) + 1
                //corresponds to the step i-2 in the 1..numPresets range normalization
                //and then it is translated back to 1..numPresets notation
                int prev = ((i + (2 * numPresets - 2)) % numPresets) + 1;
                // The backward pass copies into each unnamed step the position of the step before
                // it, wrapping step 1 to the last step: with 4 steps, i=1 gives prev 4 and i=3
                // gives prev 2.
                name = m_presetList[i - 1].PresetName;
                //no preset is executed for camera position
                if (String.IsNullOrEmpty(name)) {
                    pans[i] = pans[prev];
                    tilts[i] = tilts[prev];
                    zooms[i] = zooms[prev];
                }
            }
            // The forward pass then copies from step i-1, so a run of unnamed steps takes on the
            // last named position before it; for step 1 that is slot 0, which still holds 0 here.
            for (int i = 1; i <= numPresets; ++i) {
                //take over the position of the preceding step
                int prevStep = i - 1;
                name = m_presetList[i - 1].PresetName;
                //no preset is executed for camera position
                if (String.IsNullOrEmpty(name)) {
                    pans[i] = pans[prevStep];
                    tilts[i] = tilts[prevStep];
                    zooms[i] = zooms[prevStep];
                }
            }
            //copy last settings to the first one so that
            //the pantilt/zoom range between last and first
            //preset moves will be included for calculation consistency
            pans[0] = pans[numPresets];
            tilts[0] = tilts[numPresets];
            zooms[0] = zooms[numPresets];

            // Ranges sum the raw position differences divided by 100 over all moves, including the
            // closing move from slot 0 (the last step) to step 1.
            double panRange = 0;
            double tiltRange = 0;
            for (int i = 0; i < numPresets; ++i) {
                // Both widths are in the same units as the limits, since they are summed into
                // panRange and tiltRange and compared directly with PanLimit and TiltLimit.
                double panWidth = Math.Abs((pans[i] - pans[i + 1]) / 100);
                double tiltWidth = Math.Abs((tilts[i] - tilts[i + 1]) / 100);
                panRange += panWidth;
                tiltRange += tiltWidth;

                //Get the maximum travel time of pan and tilt
                //from current preset pos to the next preset pos
                scheduleDurationConsumed += Math.Max((presetPanTiltSpeeds[i + 1] > 0) ? Math.Max(panWidth, tiltWidth) / presetPanTiltSpeeds[i + 1] : 0,
                                             GetZoomChangeDuration(zooms[i], zooms[i + 1], presetZoomSpeeds[i + 1]));
            }
            // multFactor is the number of tour cycles in the schedule; it stays 0 when the cycle
            // takes no time, so the check below never fires.
            double multFactor = 0;
            if (scheduleDurationConsumed > 0) {
                // Example: an 86400 s schedule over a 120 s cycle gives 720 cycles.
                multFactor = m_schedDuration / scheduleDurationConsumed;
            }
            // Continuing the example with panRange 1000 and tiltRange 100: 720 times 1000 exceeds
            // PanLimit, so the warning path runs.
            if (panRange * multFactor > PanLimit || tiltRange * multFactor > TiltLimit) {
                // Reused as the number of cycles allowed before the first limit is hit:
                // min(186100/1000, 65700/100) = 186.1.
                multFactor = Math.Min(PanLimit / panRange, TiltLimit / tiltRange);
                // 120 s times 186.1 = 22332 s, which is 372.2 min and floors to 372.
                double remainingSecondsBeforeLimitReached = 
                    Math.Floor(scheduleDurationConsumed * multFactor / 60); //in min
                // 372 min becomes 6 hours and 12 minutes (372 / 60 and 372 % 60).
                maxRunTimeHour = (uint)Math.Floor(remainingSecondsBeforeLimitReached / 60);
                maxRunTimeMinute = (uint)Math.Floor(remainingSecondsBeforeLimitReached % 60);
                return true;
            }
            return false;
        }

        //func defines the time in seconds to complete the zooming of curZp to nextZp
        //with the current zoom speed settings
        //curZp and nextZp are the 'zoom position value' defined by camera
        private double GetZoomChangeDuration(double currentZoom, double nextZoom, int zoomSpeedIndex) {
            // Time in seconds is (fixedDurations + zoomMultiplier × |equivalent difference|) /
            // 1000, capped at 8; equal zoom values take no time. Example: speed index 0 with a
            // difference of 10 gives (120 + 2000) / 1000 = 2.12 s. zoomSpeedIndex must be 0 to 7.
            if (currentZoom != nextZoom) {
                // Return minimum of measured duration and maximum allowable of 8 seconds:
                return (Math.Min((fixedDurations[zoomSpeedIndex] + zoomMultiplier[zoomSpeedIndex] * Math.Abs(GetZoomEquivalent(currentZoom) - GetZoomEquivalent(nextZoom))) / 1000.0,
                    8.0));
            } else {
                return 0;
            }
        }

        //get the associated equivalent zoom scaling factor
        private double GetZoomEquivalent(double zoom) {
            double zoomEq = zoom;
            // The raw position is first rescaled by a divisor that shrinks as zoom grows, before
            // the piecewise mapping.
            zoomEq = zoomEq / (1.4 - (zoomEq / 166000.0));

            // Below 3650 a log curve plus a small sine term is used. At 3650 and above the mapping
            // is linear, with 3650 mapping to 10 and falling by 0.021 per unit.
            if (zoomEq < 3650) {
                zoomEq = Math.Log((10000.0 / zoomEq - 2.0) * 2.25) * 26.9
                    + Math.Sin(Math.Sqrt(zoomEq) * Math.Sqrt(Math.Sqrt(zoomEq)) * 0.011) * 5.0;
            }
            else {
                zoomEq = 10.0 - 0.021 * (zoomEq - 3650);
            }

            return zoomEq;
        }

        /// <summary>
        /// Runs the endurance check first. On a warning, Cancel keeps the dialog open and OK
        /// continues. Setting DialogResult closes the dialog, and the Closing handler then keeps or
        /// reverts the list.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e) {
            uint maxRunTimeHour = 0;
            uint maxRunTimeMinute = 0;
            if (IsSettingsExceedEnduranceFrequency(ref maxRunTimeHour,ref maxRunTimeMinute)) {
                // Minutes are zero-padded to two digits for the localized warning text, which
                // takes hours and minutes as format arguments 0 and 1.
                string minute = maxRunTimeMinute.ToString("D2");
                string name = Application.Current.FindResource("MsgProductName").ToString();
                string msgContent = string.Format(Application.Current.FindResource("MsgPresetTourLimitExceedWarning").ToString(),
                    maxRunTimeHour.ToString(), minute);
                MessageBoxResult result = MessageBox.Show(msgContent, name, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Cancel) {
                    return;
                }
            }
            // Even after the user accepts, the result is false when the camera has no preset info
            // or is offline, so the Closing handler reverts the list.
            var zoomSettingList = m_videoMngr.GetPresetInfo(m_ssgId, m_camId);
            if (zoomSettingList == null || zoomSettingList.Count == 0 || !m_configMngr.IsCameraAlive(m_ssgId, m_camId)) {
                DialogResult = false;
            }
            else {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Toggles a test run. Starting locks the dialog, strips the system menu and sends the list
        /// to the camera. Stopping unlocks the dialog if the camera is alive, otherwise it leaves
        /// only Cancel enabled. The new tour state is reported to the video manager either way.
        /// </summary>
        private void OnStartTestClick(object sender, RoutedEventArgs e) {
            if (!m_isTourOn) {
                // The handle is kept so StopPresetTour can restore the system menu that
                // RemoveMenuItems strips.
                m_wHnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                RemoveMenuItems(m_wHnd);
                m_isTourOn = true;
                controlButtonStartTest.Content = Application.Current.FindResource("MsgStopTest").ToString();
                controlButtonAdd001.IsEnabled = false;
                controlButtonMoveUp.IsEnabled = false;
                controlButtonMoveDown.IsEnabled = false;
                controlButtonRemove001.IsEnabled = false;
                controlButtonEdit001.IsEnabled = false;
                controlCheckBoxFocusReturned.IsEnabled = false;
                controlButtonOk.IsEnabled = false;
                controlButtonCancel.IsEnabled = false;
                controlListViewPresetData.Focus();
                // A grey background marks the list as read-only while the test runs;
                // StopPresetTour restores m_defaultBkgd.
                controlListViewPresetData.Background = SystemColors.ControlBrush;
                m_curPresetIndex = 0;
                // The focus option is read at start, so toggling the checkbox later has no effect
                // on this run; the checkbox is disabled anyway.
                m_presetWithFocus = (bool)controlCheckBoxFocusReturned.IsChecked;

                if (null != m_presetList) {
                    // The whole current list, including unsaved edits, is what gets tested.
                    m_camSettingsMngr.SetStartTest(m_ssgId, m_camId, m_recMode, m_recModeId, m_presetList, m_presetWithFocus);
                    m_isPresetExecuted = true;
                }
                // Clears the zoom-update flag at start; StopPresetTour checks it at the end to
                // decide whether to queue SetPanTiltSpeed.
                m_videoMngr.SetZoomUpdateStatus(m_ssgId, m_camId, false);
            }
            else {
                // With the camera offline, no stop command is sent and m_isTourOn stays true; the
                // dialog is left with only Cancel enabled.
                if (m_configMngr.IsCameraAlive(m_ssgId, m_camId)) {
                    StopPresetTour(true);
                    m_videoMngr.StopPresetTour(m_ssgId, m_camId);
                }
                else {
                    DisableUIControls();
                    controlButtonCancel.IsEnabled = true;
                }
            }
            m_videoMngr.SetPresetTourStatus(m_ssgId, m_camId, m_isTourOn);
        }

        /// <summary>
        /// Removes every system menu entry except the one at position 1, working from the last
        /// position down so the positions still to be removed do not shift. Example: with 7 items
        /// it removes positions 6, 5, 4, 3, 2 and 0.
        /// </summary>
        private void RemoveMenuItems(IntPtr window) {
            IntPtr sysMenu = NativeMethods.GetSystemMenu(window, false);
            IntPtr menuItemCount = NativeMethods.GetMenuItemCount(sysMenu);

            int itemCount = menuItemCount.ToInt32();
            for (int i = 1; i <= itemCount; ++i) {
                if (itemCount - i == 1) {
                } // don't remove the about menu
                else {
                    NativeMethods.RemoveMenu(sysMenu, itemCount - i, NativeMethods.MF_BYPOSITION);
                }
            }
            // The title bar is redrawn so the menu change takes effect at once.
            NativeMethods.DrawMenuBar(window);
        }

        /// <summary>
        /// Callback from the video manager and local stop path. Without Command permission it
        /// always does a full stop and disables Start Test. With permission, isCommandEnd true ends
        /// the test and a false value only highlights the next row of the running tour.
        /// </summary>
        private void StopPresetTour(bool isCommandEnd) {
            // Branches on whether this user group holds Command permission.
            bool hasIssuedStop = m_configMngr.HasPermission(m_ssgId, VCM.VCM_PermissionType.Command);
            if (!hasIssuedStop) {
                // Without Command permission the tour is stopped here and the video manager is
                // told to stop, so Start Test stays disabled until the selection changes.
                m_isTourOn = false;
                controlButtonStartTest.Content = Application.Current.FindResource("MsgStartTest").ToString();
                OnPresetSelectionChanged(null, null);
                if (!m_isDialogDisabledDuringStop) {
                    controlButtonAdd001.IsEnabled = true;
                    controlButtonOk.IsEnabled = true;
                    controlButtonCancel.IsEnabled = true;
                    controlListViewPresetData.IsEnabled = true;
                }
                controlCheckBoxFocusReturned.IsEnabled = this.IsFocusReturnedToDefaultNodeSupported();
                controlListViewPresetData.Background = m_defaultBkgd;
                if (m_presetList.Count == 20) {
                    controlButtonAdd001.IsEnabled = false;
                }
                if (!m_configMngr.IsCameraAlive(m_ssgId, m_camId)) {
                    DisableUIControls();
                    controlButtonCancel.IsEnabled = true;
                    m_isDialogDisabledDuringStop = true;
                }
                // Passing true to GetSystemMenu resets the window's system menu to its default,
                // undoing RemoveMenuItems.
                NativeMethods.GetSystemMenu(m_wHnd, true);
                NativeMethods.DrawMenuBar(m_wHnd);
                m_videoMngr.StopPresetTour(m_ssgId, m_camId);
                controlButtonStartTest.IsEnabled = false;
            }
            else {
                // isCommandEnd true comes from an explicit stop or the end of the tour; false
                // comes from a per-step callback.
                if (isCommandEnd) {
                    m_isTourOn = false;
                    controlButtonStartTest.Content = Application.Current.FindResource("MsgStartTest").ToString();
                    OnPresetSelectionChanged(null, null);
                    if (!m_isDialogDisabledDuringStop) {
                        controlButtonAdd001.IsEnabled = true;
                        controlButtonOk.IsEnabled = true;
                        controlButtonCancel.IsEnabled = true;
                        controlListViewPresetData.IsEnabled = true;
                        controlCheckBoxFocusReturned.IsEnabled = this.IsFocusReturnedToDefaultNodeSupported();
                    }
                    controlListViewPresetData.Background = m_defaultBkgd;
                    if (m_presetList.Count == 20) {
                        controlButtonAdd001.IsEnabled = false;
                    }
                    if (!m_configMngr.IsCameraAlive(m_ssgId, m_camId)) {
                        DisableUIControls();
                        controlButtonCancel.IsEnabled = true;
                        m_isDialogDisabledDuringStop = true;
                    }
                    NativeMethods.GetSystemMenu(m_wHnd, true);
                    NativeMethods.DrawMenuBar(m_wHnd);
                    if (m_videoMngr.GetZoomUpdateStatus(m_ssgId, m_camId)) {
                        // Pan/tilt speed is reset on a thread-pool thread with an empty argument,
                        // so the UI thread is not blocked; the flag is cleared so it is queued
                        // only once.
                        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.SetPanTiltSpeed), string.Empty);
                        m_videoMngr.SetZoomUpdateStatus(m_ssgId, m_camId, false);
                    }
                }
                else {
                    // Each step callback selects the next row until the last one, which the
                    // selection handler ignores while the tour is on.
                    if (m_curPresetIndex <= (m_presetList.Count - 1)) {
                        controlListViewPresetData.SelectedIndex = m_curPresetIndex;
                        m_curPresetIndex++;
                    }
                }
                // The video manager's tour state is updated on both branches that have Command
                // permission.
                m_videoMngr.SetPresetTourStatus(m_ssgId, m_camId, m_isTourOn);
            }
        }

        /// <summary>
        /// Thread-pool entry point; args must be a string, since it is cast directly.
        /// </summary>
        private void SetPanTiltSpeed(object args) {
            m_camSettingsMngr.SetPanTiltSpeed((string)args, m_ssgId, m_camId);
        }

        /// <summary>
        /// Setting DialogResult closes the window; the Closing handler then restores the original
        /// list.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }

        /// <summary>
        /// Copies entries one by one into m_oldPresets so it is a separate collection from the one
        /// being edited.
        /// </summary>
        private void CopyCurrentPresetList(Collection<VVM.PresetData> presetList) {
            for (int i = 0; i < presetList.Count; i++) {
                m_oldPresets.Add(presetList[i]);
            }
        }

        /// <summary>
        /// True only when the camera's settings node has a PresetTour node with children and a
        /// PresetTourWithFocus descendant; used to re-enable the focus checkbox after a test.
        /// </summary>
        public bool IsFocusReturnedToDefaultNodeSupported() {
            XmlNode cameraSettings = m_camSettingsMngr.GetCameraSettingsNode(m_ssgId, m_camId, m_recMode, m_recModeId);
            XmlNode presetTourNode = cameraSettings.SelectSingleNode("descendant::PresetTour");
            if ((presetTourNode != null) && presetTourNode.HasChildNodes) {
                XmlNode presetTourWithFocusNode = presetTourNode.SelectSingleNode("descendant::PresetTourWithFocus");
                if (presetTourWithFocusNode != null) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stops the test as a command end, sends the stop to the given camera, and leaves Start
        /// Test disabled.
        /// </summary>
        public void StopPresetTourTest(string ssgId, string camId) {
            StopPresetTour(true);
            m_videoMngr.StopPresetTour(ssgId, camId);
            controlButtonStartTest.IsEnabled = false;
        }

        /// <summary>
        /// Disables everything but Cancel when the camera has no preset info or is offline;
        /// otherwise it changes nothing.
        /// </summary>
        private void DisableControlsForPresets() {
            var zoomSettingList = VVM.VVM_VideoMngr.GetInstance().GetPresetInfo(m_ssgId, m_camId);
            if (zoomSettingList == null || zoomSettingList.Count == 0 || !m_configMngr.IsCameraAlive(m_ssgId, m_camId)) {
                DisableUIControls();
            }
        }

        /// <summary>
        /// Turns off every editing and test control, including the list itself, but always leaves
        /// Cancel on so the dialog can still be closed.
        /// </summary>
        public void DisableUIControls() {
            controlButtonAdd001.IsEnabled = false;
            controlButtonOk.IsEnabled = false;
            controlButtonEdit001.IsEnabled = false;
            controlButtonRemove001.IsEnabled = false;
            controlButtonStartTest.IsEnabled = false;
            controlButtonMoveDown.IsEnabled = false;
            controlButtonMoveUp.IsEnabled = false;
            controlCheckBoxFocusReturned.IsEnabled = false;
            controlListViewPresetData.IsEnabled = false;
            controlButtonCancel.IsEnabled = true;
        }
        #endregion Private Methods

    }


}
