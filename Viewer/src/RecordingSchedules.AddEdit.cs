/*
 * Edits recording schedules for the cameras picked in this window, on the weekly tab (index 0) or
 * the special-day tab (index 1). The selected cameras are passed to an AddScheduleItem dialog, and
 * a confirmed dialog is written through m_configMngr, or into the temporary cache through
 * m_tempMngr for special-day items when no special types are listed. After a successful edit, the
 * old RecordingScheduleItem leaves the camera's timeline grid, is rebuilt from its schedule node
 * and selected, and the group's configuration is copied again into m_configClone. Selection and
 * filter handlers keep camera rows and schedule rows highlighted together, limit both lists to the
 * group in m_ssgId, and turn timeline pixel offsets into days and times.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Windows.Data;
using Viewer.Interfaces;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Forms = System.Windows.Forms;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for RecordingSchedules.xaml
    /// </summary>
    public sealed partial class RecordingSchedules : Window, IDisposable
    {
        /// <summary>
        /// Context-menu entry for adding; it takes the same path as the Add button, so both act on
        /// whichever tab is showing.
        /// </summary>
        private void AddSchedFromContextMenu()
        {
            AddScheduleItemFromSelectedCameras();
        }

        /// <summary>
        /// Reports a failed continuous-recording request. A false status alone is enough to show
        /// the error, even when the protocol code is VCM_ERR_OK.
        /// </summary>
        private void CheckContinuousRecordingStatus(bool status, VCM.VCM_ProtocolError error)
        {
            if (status == false || error != VCM.VCM_ProtocolError.VCM_NO_ERROR)
            {
                ViewerUIUtilities.DisplayError(error);
            }
        }

        /// <summary>
        /// Add button handler; it only hands off to the shared add path.
        /// </summary>
        private void OnAddScheduleItemClick(object sender, RoutedEventArgs e)
        {
            AddScheduleItemFromSelectedCameras();
        }

        /// <summary>
        /// Builds one add dialog for every camera selected on the active tab. A new item is saved
        /// through AddSchedItemFromDlg only when the dialog returns a true Result. Any exception is
        /// swallowed, and the finally block still tears down the dialog and reactivates windows.
        /// </summary>
        private void AddScheduleItemFromSelectedCameras()
        {
            // Stays -1 until read from the tab control; any index other than 0 is treated as the
            // special-day tab below.
            int tab = -1;
            Collection<XmlNode> camObjList = new Collection<XmlNode>();
            AddScheduleItem dlg = null;

            try
            {
                ListBox camList = null;

                // Tab 0 reads the weekly camera list, and every other index reads the special-day
                // list.
                tab = controlTabControlRecordingSchedules.SelectedIndex;

                if (tab == 0)
                {
                    camList = controlListBoxCamerasNormal;
                }
                else
                {
                    camList = controlListBoxCamerasSpecial;
                }

                // Each selected entry is a camera XmlNode carrying GroupId and ID children. These
                // are used to look up the full camera object node that the dialog works on.
                for (int i = 0; i < camList.SelectedItems.Count; i++)
                {
                    XmlNode camera = camList.SelectedItems[i] as XmlNode;
                    if (camera != null)
                    {
                        XmlNode prop = camera.SelectSingleNode("GroupId");
                        string ssgId = prop.InnerText;

                        prop = camera.SelectSingleNode("ID");
                        string camId = prop.InnerText;

                        // A camera is skipped when either id is empty, so it never reaches the
                        // dialog.
                        if (!String.IsNullOrEmpty(ssgId) && !String.IsNullOrEmpty(camId))
                        {
                            XmlNode camObj = GetCameraObjectNode(ssgId, camId);

                            if (camObj != null)
                            {
                                // The order set here is the order the dialog receives. Cameras
                                // that pass the video manager's model check are appended, so the
                                // others end up at the front.
                                if (VVM.VVM_VideoMngr.GetInstance().IsAxisCameraModel(ssgId, camId))
                                {
                                    camObjList.Add(camObj);
                                }
                                else  //if its not Axis, place in the beginning
                                {
                                    camObjList.Insert(0, camObj);
                                }
                            }
                        }
                    }
                }

                // With nothing usable selected, no dialog opens, but the finally block still runs
                // ActivateWindows.
                if (camObjList.Count == 0)
                    return;

                // An empty schedule id and a null group configuration make this a new item rather
                // than an edit of a stored one.
                dlg = new AddScheduleItem(camObjList, tab, string.Empty, this.Icon, null);
                // The dialog calls back into CheckForOverlap so that it can test the proposed
                // times against existing items before closing.
                dlg.SetCheckForOverlapHandler(new AddScheduleItem.CheckForOverlapHandler(CheckForOverlap));
                dlg.Owner = this;

                // With one camera the title ends in that camera's name, or keeps the dialog's own
                // title when the name is missing or empty. With several cameras it ends in the
                // multiple-cameras resource text.
                if (camObjList.Count == 1)
                {
                    XmlNode prop = camObjList[0].SelectSingleNode("descendant::CameraName");
                    if (prop != null)
                    {
                        string camName = prop.InnerText;
                        if (!String.IsNullOrEmpty(camName))
                        {
                            dlg.Title = (string)Application.Current.FindResource("MsgEditScheduleItem") + camName;
                        }
                    }
                }
                else
                {
                    dlg.Title = (string)Application.Current.FindResource("MsgEditScheduleItem") +
                        (string)Application.Current.FindResource("MsgMultipleCameras");
                }

                // A new weekly item starts with Monday ticked. Special-day items start with no day
                // preset.
                if (controlTabControlRecordingSchedules.SelectedIndex == 0)
                {
                    dlg.controlCheckBoxMondayShortForm.IsChecked = true;
                }

                // A new item defaults to a full 24-hour duration.
                dlg.controlTextBoxDurationHour.Text = "24";

                dlg.ShowDialog();

                if (dlg.Result == true)
                {
                    AddSchedItemFromDlg(dlg);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Clearing the UI and removing the overlap handler after every run keeps a closed
                // dialog from calling back into this window.
                if (dlg != null)
                {
                    dlg.ResetUI();
                    dlg.DeleteCheckForOverlapHandler(new AddScheduleItem.CheckForOverlapHandler(CheckForOverlap));
                    dlg = null;
                }

                ActivateWindows();
            }
        }

        /// <summary>
        /// Callback a RecordingScheduleItem fires from its context menu; RemoveExistingSchedItem
        /// unregisters it. The camera always comes from the first entry of the selected-item list
        /// for the active tab. A non-null ssgCfg is passed only for a temporary special-day item.
        /// Any exception ends the edit silently.
        /// </summary>
        private void EditSchedFromContextMenu(string ssgId, string camId, string schedId)
        {
            try
            {
                int tab = -1;
                XmlNode camObj = null;
                XmlNode ssgCfg = null;
                Collection<XmlNode> camList = new Collection<XmlNode>();

                if (controlTabControlRecordingSchedules.SelectedIndex == 0)
                {
                    tab = 0;
                    camObj = GetCameraObjectNode(m_selectedItemsNormal[0].SsgId, m_selectedItemsNormal[0].CamId);

                    if (camObj != null)
                    {
                        camList.Add(camObj);
                    }
                }
                else if (controlTabControlRecordingSchedules.SelectedIndex == 1)
                {
                    tab = 1;
                    camObj = GetCameraObjectNode(m_selectedItemsSpecial[0].SsgId, m_selectedItemsSpecial[0].CamId);

                    if (camObj != null)
                    {
                        camList.Add(camObj);
                    }

                    // if the list is greater than 0, then there's an existing temporary ssg yet.
                    // if the list is 0, then get the configuration from m_temp file.
                    if (controlListBoxSpecialTypes.Items.Count == 0)
                    {
                        // With no special types listed, the item lives only in the temporary
                        // cache, so the dialog needs that cache's copy of the group configuration.
                        ssgCfg = m_tempMngr.GetSsgConfigNode(m_tempCache, ssgId);
                    }
                }
                else
                {
                    return;
                }

                if (camList.Count == 0)
                    return;

                // Passing the existing schedId puts the dialog in edit mode for that item;
                // SetEditSchedDlgValues then fills in its stored values.
                AddScheduleItem dlg = new AddScheduleItem(camList, tab, schedId, this.Icon, ssgCfg);

                dlg.SetCheckForOverlapHandler(new AddScheduleItem.CheckForOverlapHandler(CheckForOverlap));
                dlg.Owner = this;

                XmlNode prop = camObj.SelectSingleNode("descendant::CameraName");
                if (prop != null)
                {
                    string camName = prop.InnerText;
                    dlg.Title = (string)Application.Current.FindResource("MsgEditScheduleItem") + camName;
                }

                SetEditSchedDlgValues(dlg, ssgId, schedId, tab);

                dlg.ShowDialog();

                if (dlg.Result == true)
                {
                    DateTime newStartTime = dlg.StartTime;
                    DateTime newEndTime = dlg.EndTime;

                    // Gets the item's length from the dialog times. Equal times mean a full day.
                    // An end earlier than the start is taken to run past midnight: 22:00 to 02:00
                    // gives -20 h, the end moves one day later, and the duration becomes 4 h.
                    TimeSpan duration = newEndTime - newStartTime;
                    if (duration.TotalSeconds == 0)
                    {
                        duration = new TimeSpan(24, 0, 0);
                    }
                    else if (duration.TotalSeconds < 0)
                    {
                        newEndTime = newEndTime.AddDays(1);
                        duration = newEndTime - newStartTime;
                    }

                    bool success = false;

                    // Weekly items are changed in the live configuration. Special-day items go
                    // either to the temporary cache or to the live configuration, depending on
                    // whether any special types are listed.
                    if (tab == 0)
                    {
                        VCM.VCM_NormalSchedule cfgSched = CreateNormalConfigDataFromDlg(dlg, duration, newStartTime, camObj);

                        if (m_configMngr.ModifyNormalSchedule(ssgId, schedId, cfgSched))
                        {
                            success = true;
                        }
                    }
                    else if (tab == 1)
                    {
                        VCM.VCM_SpecialDaySchedule cfgSched = CreateSpecialConfigDataFromDlg(dlg, duration, newStartTime, camObj);

                        //if temp sched.
                        if (controlListBoxSpecialTypes.Items.Count == 0)
                        {
                            // For a temporary item, the new data is built as a cache node and
                            // swapped into m_tempCache. Nothing there can fail in a reported way,
                            // so success is set directly.
                            XmlNode temp = m_tempMngr.CreateTempSchedItem(cfgSched, ssgId, schedId, m_tempCache);

                            m_tempMngr.ModifyScheduleInTempCache(temp, ssgId, camId, schedId, m_tempCache);
                            success = true;
                        }
                        else //real update.
                        {
                            if (m_configMngr.ModifySpecialDaySchedule(m_ssgId, schedId, cfgSched.SpecialDayRef, cfgSched))
                            {
                                success = true;
                            }
                        }
                    }

                    if (success)
                    {
                        // The old visual is removed before the item is rebuilt from its schedule
                        // node, which keeps the timeline from showing two copies. SetButtons runs
                        // between the two steps because the removal changes the selected-item
                        // list.
                        RemoveExistingSchedItem(tab, ssgId, camId, schedId, ssgId);

                        SetButtons(tab);
                        AddSchedItemFromSchedObjNode(ssgId, camId, schedId);
                        SelectNewSchedules(ssgId, camId, schedId, tab);

                        // Refreshes the group's copy in m_configClone so it matches the
                        // configuration that was just changed.
                        CreateSsgConfigClone(ssgId);
                    }
                }

                // Runs only when no exception was thrown; any exception skips this teardown.
                dlg.ResetUI();
                dlg.DeleteCheckForOverlapHandler(new AddScheduleItem.CheckForOverlapHandler(CheckForOverlap));
                dlg = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces the group's configuration in m_configClone with a fresh copy taken from m_doc.
        /// Any existing copy is removed first, so repeated calls leave only one. If the group is
        /// not found in m_doc, the old copy is still removed and nothing is added.
        /// </summary>
        private void CreateSsgConfigClone(string ssgId)
        {
            // clone it into the configClone object.
            XmlNode ssgNodeClone = m_configClone.SelectSingleNode("descendant::StorageServerGroupObject[ID=\"" + ssgId + "\"]");

            if (ssgNodeClone != null)
            {
                m_tempMngr.RemoveSsgFromTemp(ssgId, m_configClone);
            }

            XmlNode node = m_tempMngr.GetSsgConfigNode(m_doc, ssgId);

            if (node != null)
            {
                // The new element is named Configuration and gets only the inner XML of the source
                // node, so the source node's own element and attributes are not carried over.
                XmlNode nodeClone = m_configClone.CreateElement("Configuration");

                nodeClone.InnerXml = node.Clone().InnerXml;

                m_configClone.DocumentElement.AppendChild(nodeClone);
            }
        }

        /// <summary>
        /// Edit button handler; it follows the same steps as EditSchedFromContextMenu. Here all
        /// three ids come from the first selected item, and the duration comes from GetDuration
        /// instead of being worked out inline.
        /// </summary>
        private void OnEditScheduleItemClick(object sender, RoutedEventArgs e)
        {
            int tab = -1;

            Collection<XmlNode> camList = new Collection<XmlNode>();

            string schedId = string.Empty;
            string camId = string.Empty;
            string ssgId = string.Empty;
            XmlNode ssgCfg = null;

            try
            {
                if (controlTabControlRecordingSchedules.SelectedIndex == 0)
                {
                    tab = 0;

                    // Only the first selected item is edited, even when more items are selected.
                    schedId = m_selectedItemsNormal[0].SchedId;
                    camId = m_selectedItemsNormal[0].CamId;
                    ssgId = m_selectedItemsNormal[0].SsgId;

                    XmlNode camObj = GetCameraObjectNode(m_selectedItemsNormal[0].SsgId, m_selectedItemsNormal[0].CamId);

                    if (camObj != null)
                    {
                        camList.Add(camObj);
                    }
                }
                else if (controlTabControlRecordingSchedules.SelectedIndex == 1)
                {
                    tab = 1;

                    schedId = m_selectedItemsSpecial[0].SchedId;
                    camId = m_selectedItemsSpecial[0].CamId;
                    ssgId = m_selectedItemsSpecial[0].SsgId;

                    //pass a camera node!
                    XmlNode camObj = GetCameraObjectNode(m_selectedItemsSpecial[0].SsgId, m_selectedItemsSpecial[0].CamId);

                    if (camObj != null)
                    {
                        camList.Add(camObj);
                    }

                    // if the list is greater than 0, then there's an existing temporary ssg yet.
                    // if the list is 0, then get the configuration from m_temp file.
                    if (controlListBoxSpecialTypes.Items.Count == 0)
                    {
                        ssgCfg = m_tempMngr.GetSsgConfigNode(m_tempCache, ssgId);
                    }
                }
                else
                {
                    return;
                }

                if (camList.Count == 0)
                    return;

                AddScheduleItem dlg = new AddScheduleItem(camList, tab, schedId, this.Icon, ssgCfg);

                dlg.SetCheckForOverlapHandler(new AddScheduleItem.CheckForOverlapHandler(CheckForOverlap));
                dlg.Owner = this;

                XmlNode prop = camList[0].SelectSingleNode("descendant::CameraName");
                if (prop != null)
                {
                    string camName = prop.InnerText;
                    dlg.Title = (string)Application.Current.FindResource("MsgEditScheduleItem") + camName;
                }

                SetEditSchedDlgValues(dlg, ssgId, schedId, tab);

                dlg.ShowDialog();

                if (dlg.Result == true)
                {
                    DateTime newStartTime = dlg.StartTime;
                    DateTime newEndTime = dlg.EndTime;

                    // Starts at zero and is filled in by GetDuration from the dialog's start and
                    // end times.
                    TimeSpan duration = new TimeSpan();

                    GetDuration(newStartTime, newEndTime, ref duration);

                    bool success = false;

                    if (tab == 0)
                    {
                        VCM.VCM_NormalSchedule cfgSched = CreateNormalConfigDataFromDlg(dlg, duration, newStartTime, camList[0]);

                        if (m_configMngr.ModifyNormalSchedule(ssgId, schedId, cfgSched))
                        {
                            success = true;
                        }
                    }
                    else if (tab == 1)
                    {
                        VCM.VCM_SpecialDaySchedule cfgSched = CreateSpecialConfigDataFromDlg(dlg, duration, newStartTime, camList[0]);

                        //if sched item is temp.
                        if (controlListBoxSpecialTypes.Items.Count == 0 && controlTabControlRecordingSchedules.SelectedIndex == 1)
                        {
                            XmlNode temp = m_tempMngr.CreateTempSchedItem(cfgSched, ssgId, schedId, m_tempCache);

                            m_tempMngr.ModifyScheduleInTempCache(temp, ssgId, camId, schedId, m_tempCache);
                            success = true;
                        }
                        else //edit non-temp item
                        {
                            if (m_configMngr.ModifySpecialDaySchedule(m_ssgId, schedId, cfgSched.SpecialDayRef, cfgSched))
                            {
                                success = true;
                            }
                        }
                    }

                    // Rebuild sequence after a successful save: remove the old visual, refresh the
                    // buttons, re-add the item from its node, select it, and re-clone the group
                    // configuration.
                    if (success)
                    {
                        RemoveExistingSchedItem(tab, ssgId, camId, schedId, ssgId);

                        SetButtons(tab);

                        AddSchedItemFromSchedObjNode(ssgId, camId, schedId);

                        SelectNewSchedules(ssgId, camId, schedId, tab);

                        CreateSsgConfigClone(ssgId);
                    }
                }

                dlg.ResetUI();
                dlg.DeleteCheckForOverlapHandler(new AddScheduleItem.CheckForOverlapHandler(CheckForOverlap));
                dlg = null;
            }

            catch
            {
            }
        }

        /// <summary>
        /// Fills an edit dialog from the stored schedule object. Start time and duration are loaded
        /// first, then UpdateEndTime works out the end from them, and on the weekly tab every
        /// stored weekday is ticked. If the schedule is not found, the dialog keeps its defaults.
        /// Any parse error is swallowed and leaves the dialog partly filled.
        /// </summary>
        private void SetEditSchedDlgValues(AddScheduleItem dlg, string ssgId, string schedId, int tab)
        {
            try
            {
                XmlNode schedObj = GetScheduleObject(ssgId, schedId, false);

                if (schedObj != null)
                {
                    XmlNode prop = null;
                    DateTime dTime = new DateTime();
                    TimeSpan tsTime = new TimeSpan();
                    XmlNodeList weeklyTimeRangeNodeList;

                    if (tab == 0)
                    {
                        // For the start time and duration, only the first WeeklyTimeRange is read;
                        // the days come from all ranges further down.
                        prop = schedObj.SelectSingleNode("Normal" + "/" + "WeeklyTimeRange" + "/" + "StartDayOfWeekTime" + "/" + "StartTime");
                        if (prop != null)
                        {
                            dTime = XmlConvert.ToDateTime(prop.InnerXml, XmlDateTimeSerializationMode.Unspecified);
                            // Only the time of day is kept. The date is reset to 1/1/1 so the
                            // dialog compares times only.
                            dTime = new DateTime(1, 1, 1, dTime.Hour, dTime.Minute, dTime.Second);
                            dlg.StartTime = dTime;
                        }

                        prop = schedObj.SelectSingleNode("Normal" + "/" + "WeeklyTimeRange" + "/" + "Duration");
                        if (prop != null)
                        {
                            tsTime = XmlConvert.ToTimeSpan(prop.InnerXml);

                            // Both zero and exactly one day have zero hours and zero minutes,
                            // because TimeSpan keeps whole days in Days. Either one shows as
                            // 24:00.
                            if (tsTime.Hours == 0 && tsTime.Minutes == 0)
                            {
                                dlg.SetDuration("24", "00");
                            }
                            else
                            {
                                dlg.SetDuration(DisplayStringFormatters.FormatTimeToString(tsTime.Hours),
                                    DisplayStringFormatters.FormatTimeToString(tsTime.Minutes));
                            }

                        }

                        // Must come after StartTime and SetDuration, because the end time is
                        // worked out from them.
                        dlg.UpdateEndTime();

                        weeklyTimeRangeNodeList = schedObj.SelectNodes("Normal" + "/" + "WeeklyTimeRange");
                        if (weeklyTimeRangeNodeList != null)
                        {
                            // Clears the Monday default before ticking the stored days, so only
                            // the days found in the schedule end up checked.
                            dlg.controlCheckBoxMondayShortForm.IsChecked = false;

                            foreach (XmlNode node in weeklyTimeRangeNodeList)
                            {
                                prop = node.SelectSingleNode("StartDayOfWeekTime" + "/" + "DayOfWeek");
                                if (prop != null)
                                {
                                    dlg.SetScheduleDay(ScheduleValueConverters.GetDayOfWeek(prop.InnerXml));
                                }
                            }
                        }
                    }
                    else if (tab == 1)
                    {
                        prop = schedObj.SelectSingleNode("Special" + "/" + "SpecialTimeRange" + "/" + "StartTime");

                        if (prop != null)
                        {
                            dTime = XmlConvert.ToDateTime(prop.InnerXml, XmlDateTimeSerializationMode.Unspecified);
                            dTime = new DateTime(1, 1, 1, dTime.Hour, dTime.Minute, dTime.Second);
                            dlg.StartTime = dTime;
                        }

                        prop = schedObj.SelectSingleNode("Special" + "/" + "SpecialTimeRange" + "/" + "Duration");

                        if (prop != null)
                        {
                            tsTime = XmlConvert.ToTimeSpan(prop.InnerXml);

                            // Unlike the weekly branch, only a duration of exactly one day maps to
                            // 24:00. A zero duration falls through and is formatted from its zero
                            // hours and minutes.
                            if (tsTime.Days == 1 && tsTime.Hours == 0 && tsTime.Minutes == 0)
                            {
                                dlg.SetDuration("24", "00");
                            }
                            else
                            {
                                dlg.SetDuration(DisplayStringFormatters.FormatTimeToString(tsTime.Hours),
                                    DisplayStringFormatters.FormatTimeToString(tsTime.Minutes));
                            }
                        }

                        dlg.UpdateEndTime();
                    }

                    // Once the times are set, the dialog receives the whole schedule node through
                    // its IXmlDataInitializable interface.
                    IXmlDataInitializable<XmlNode> initializable = dlg;
                    initializable.Initialize(schedObj);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Finds the camera's schedule row on the given tab and removes every RecordingScheduleItem
        /// in its grid whose schedule id and group id match. If several rows match the camera, the
        /// last one in the list is used. Returns true only if something was removed. Returns false
        /// when no row matches, and on any exception.
        /// </summary>
        private bool RemoveExistingSchedItem(int tab, string camSsgId, string camId,
            string schedId, string schedSsgId)
        {
            try
            {
                CameraSchedule matchedCamSched = null;

                if (tab == 0)
                {
                    foreach (CameraSchedule camSched in m_camSchedListNormal)
                    {
                        CameraSchedule cs = camSched as CameraSchedule;

                        if (String.Compare(cs.ssgId, camSsgId) == 0 &&
                            String.Compare(cs.camId, camId) == 0)
                        {
                            matchedCamSched = cs;
                        }
                    }
                }
                else if (tab == 1)
                {
                    foreach (CameraSchedule camSched in m_camSchedListSpecial)
                    {
                        CameraSchedule cs = camSched as CameraSchedule;

                        if (String.Compare(cs.ssgId, camSsgId) == 0 &&
                            String.Compare(cs.camId, camId) == 0)
                        {
                            matchedCamSched = cs;
                        }
                    }
                }

                // Walks the grid children by index because items are removed during the walk.
                if (matchedCamSched != null)
                {
                    Grid schedArea = matchedCamSched.controlGridSched;
                    bool found = false;

                    for (int i = 0; i < schedArea.Children.Count; i++)
                    {
                        RecordingScheduleItem rs = schedArea.Children[i] as RecordingScheduleItem;
                        if (rs != null)
                        {
                            if (rs.SchedId.Equals(schedId) && rs.SsgId.Equals(schedSsgId))
                            {
                                found = true;

                                schedArea.Children.Remove(rs);
                                // Steps back one place so the child that moves into the removed
                                // slot is still checked.
                                i--;

                                // Dummy items are never in the selected list, so only real items
                                // are taken out of it.
                                if (!rs.IsDummy)
                                {
                                    RemoveFromSelectedListNoSetButton(tab, rs);
                                }

                                // Unregisters the context-menu callbacks and event handlers so the
                                // removed item no longer calls into this window.
                                rs.UnregisterForEditSched(new ViewerUIUtilities.EditScheduleCallback(EditSchedFromContextMenu));
                                rs.UnregisterForDeleteSched(new ViewerUIUtilities.DeleteScheduleCallback(DeleteSchedFromContextMenu));
                                rs.DeleteEventHandlers();

                                // Special-day items are also listed in the SpecialObject of the
                                // current group, so they are removed from there as well.
                                if (tab == 1)
                                {
                                    SpecialObject specObj = GetSpecialObjectFromSsgList();

                                    if (specObj != null)
                                    {
                                        specObj.DeleteScheduleItemFromList(rs);
                                    }
                                }
                            }
                        }
                    }

                    // Warns only when nothing matched in a grid that still has children; an empty
                    // grid is not logged.
                    VLM.VLM_LogMngr.GetInstance().LogIf(!found && schedArea.Children.Count > 0,
                        VLM.VLM_LogLevel.WARNING,
                        "Failed to remove schedule (" + schedId + ") SSG ID: " + schedSsgId);

                    return found;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Highlights the schedule row and the camera row at each selected index, and resets every
        /// other row. It relies on the two lists holding their entries in the same order. Rows
        /// whose container has not been generated are skipped, because ContainerFromIndex returns
        /// null for them.
        /// </summary>
        private void SetCamSchedBG(ListBox controlListBoxSched, ListBox controlListBoxCameras, Collection<int> selectedIndices)
        {
            CameraSchedule camSchedObj;

            for (int i = 0; i < controlListBoxSched.Items.Count; i++)
            {
                camSchedObj = controlListBoxSched.Items[i] as CameraSchedule;

                ListBoxItem matchedCamItem = controlListBoxCameras.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;

                if (camSchedObj != null && matchedCamItem != null)
                {
                    if (selectedIndices.Contains(i))
                    {
                        camSchedObj.Background = SystemColors.HighlightBrush;
                        matchedCamItem.Background = SystemColors.HighlightBrush;
                    }
                    else
                    {
                        RemoveCamSchedBackground(matchedCamItem, i, camSchedObj);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the weekly or special-day pair of lists and applies the selection highlight to
        /// it.
        /// </summary>
        private void SetSelectedCamSchedBG(int tab)
        {
            Collection<int> selectedIndices = GetSelectedCameraIndices(tab);

            if (tab == 0)
            {
                SetCamSchedBG(controlListBoxSchedNormal, controlListBoxCamerasNormal, selectedIndices);
            }
            else
            {
                SetCamSchedBG(controlListBoxSchedSpecial, controlListBoxCamerasSpecial, selectedIndices);
            }
        }

        /// <summary>
        /// Turns the selected camera nodes of a tab into their positions in that tab's list; nodes
        /// not found in Items are dropped. Tab 0 reads the weekly list and any other value reads
        /// the special-day list.
        /// </summary>
        private Collection<int> GetSelectedCameraIndices(int tab)
        {
            Collection<int> selectedIndices = new Collection<int>();
            XmlNode camera;
            int index;

            if (tab == 0)
            {
                for (int i = 0; i < controlListBoxCamerasNormal.SelectedItems.Count; i++)
                {
                    camera = controlListBoxCamerasNormal.SelectedItems[i] as XmlNode;

                    if (camera != null)
                    {
                        index = controlListBoxCamerasNormal.Items.IndexOf(camera);

                        if (index != -1)
                        {
                            selectedIndices.Add(index);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < controlListBoxCamerasSpecial.SelectedItems.Count; i++)
                {
                    camera = controlListBoxCamerasSpecial.SelectedItems[i] as XmlNode;

                    if (camera != null)
                    {
                        index = controlListBoxCamerasSpecial.Items.IndexOf(camera);

                        if (index != -1)
                        {
                            selectedIndices.Add(index);
                        }
                    }
                }
            }

            return selectedIndices;
        }

        /// <summary>
        /// Collects the ID text of each camera selected in the special-day list. Cameras without an
        /// ID child are skipped.
        /// </summary>
        private Collection<string> GetSelectedCamIds()
        {
            XmlNode cam = null;
            XmlNode camProperty = null;
            Collection<string> selectedSpecialCamIds = new Collection<string>();

            for (int i = 0; i < controlListBoxCamerasSpecial.SelectedItems.Count; i++)
            {
                cam = controlListBoxCamerasSpecial.SelectedItems[i] as XmlNode;

                if (cam != null)
                {
                    camProperty = cam.SelectSingleNode("ID");

                    if (camProperty != null)
                    {
                        selectedSpecialCamIds.Add(camProperty.InnerText);
                    }
                }
            }

            return selectedSpecialCamIds;
        }

        /// <summary>
        /// A left click on the list area clears the camera selection.
        /// </summary>
        private void OnCamListAreaMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UnselectCamListItems();
        }

        /// <summary>
        /// Updates highlights and buttons when the camera selection changes. A sender other than
        /// the weekly list is treated as the special-day list.
        /// </summary>
        private void OnCamListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender != null)
            {
                if (sender.Equals(controlListBoxCamerasNormal))
                {
                    // The highlight is updated before the selected-index check, so clearing the
                    // selection also clears the highlight.
                    SetSelectedCamSchedBG(0);

                    if (controlListBoxCamerasNormal.SelectedIndex != -1)
                    {
                        // Selecting a camera clears any schedule items already selected on this
                        // tab.
                        DeselectAll(0);

                        XmlNode selObj = controlListBoxCamerasNormal.SelectedItem as XmlNode;
                        if (selObj != null)
                        {
                            XmlNode nodeSsgId = selObj.SelectSingleNode("GroupId");
                            XmlNode nodeCamId = selObj.SelectSingleNode("ID");

                            if (nodeSsgId != null && nodeCamId != null)
                            {
                                string ssgId = nodeSsgId.InnerText;
                                string camId = nodeCamId.InnerText;

                                if (!string.IsNullOrEmpty(camId) && !string.IsNullOrEmpty(ssgId))
                                {
                                    // Only the primary SelectedItem is checked. The Add button
                                    // follows that one camera's edit-schedule permission, whatever
                                    // the other selected cameras allow.
                                    if (m_configMngr.HasPermissionForCamera(ssgId, camId, VCM.VCM_PermissionType.VCM_PermissionScheduleItem))
                                    {
                                        controlButtonAddScheduleItem.IsEnabled = true;
                                    }
                                    else
                                    {
                                        controlButtonAddScheduleItem.IsEnabled = false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no camera selected, add, edit and delete are all disabled on the
                        // weekly tab.
                        controlButtonAddScheduleItem.IsEnabled = false;
                        controlButtonEdit001.IsEnabled = false;
                        controlButtonDelete001.IsEnabled = false;
                    }
                }
                else
                {
                    SetSelectedCamSchedBG(1);
                    if (controlListBoxCamerasSpecial.SelectedIndex != -1)
                    {
                        DeselectAll(1);
                        // On the special-day tab, the button states are left to
                        // EnableDisableSpecialDayScheduleButtons.
                        EnableDisableSpecialDayScheduleButtons();
                    }
                    else
                    {
                        controlButtonAdd003.IsEnabled = false;
                        controlButtonUseWeeklySchedule.IsEnabled = false;
                        controlButtonImport.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Use-weekly is enabled only when the selected cameras agree. Either none or all of them
        /// are counted by CountUseWeeklyChecked: with 3 selected, a count of 0 or 3 enables it and
        /// 1 or 2 disables it. With nothing selected it stays disabled.
        /// </summary>
        private bool IsUseWeeklyEnabled()
        {
            bool isUseWeeklyEnabled = false;

            if (controlListBoxCamerasSpecial.SelectedItems != null && controlListBoxCamerasSpecial.SelectedItems.Count > 0)
            {
                int useWeeklyCountChecked = 0;
                CountUseWeeklyChecked(ref useWeeklyCountChecked);

                if ((useWeeklyCountChecked == 0) ||
                    (useWeeklyCountChecked == controlListBoxCamerasSpecial.SelectedItems.Count))
                {
                    isUseWeeklyEnabled = true;
                }
            }

            return isUseWeeklyEnabled;
        }

        /// <summary>
        /// Adds one to the counter for each selected special-day camera for which
        /// HasSpecialSchedItem is false for the currently selected special type. When no special
        /// type is selected, nothing is counted.
        /// </summary>
        private void CountUseWeeklyChecked(ref int useWeeklyCountChecked)
        {
            int index = -1;
            string specialId = GetSpecialIdOfSelectedType();
            CameraSchedule matchedCamSchedObj = null;

            for (int i = 0; i < controlListBoxCamerasSpecial.SelectedItems.Count; i++)
            {
                index = controlListBoxCamerasSpecial.Items.IndexOf((XmlNode)controlListBoxCamerasSpecial.SelectedItems[i]);

                if (index != -1)
                {
                    // Uses the camera's position in the list to find its schedule row, which
                    // relies on the two lists having the same order.
                    matchedCamSchedObj = GetCamSchedInList(1, index);

                    if (matchedCamSchedObj != null && !String.IsNullOrEmpty(specialId))
                    {
                        if (!m_configMngr.HasSpecialSchedItem(matchedCamSchedObj.ssgId, matchedCamSchedObj.camId, specialId, true))
                        {
                            ++useWeeklyCountChecked;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a new storage server group choice. It stores the group id in m_ssgId, re-applies
        /// the group filters, sets the add and special-day buttons by permission, reloads the
        /// special types, and then filters either by host or by the name/tag/status category.
        /// Ignored until m_isInitialized is set. Any exception is swallowed, which can leave
        /// m_ssgId updated while the later steps are skipped.
        /// </summary>
        private void OnSsgSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_isInitialized && controlComboBoxSsgName.SelectedIndex != -1)
            {
                XmlElement selectedObj = controlComboBoxSsgName.Items[controlComboBoxSsgName.SelectedIndex] as XmlElement;

                if (selectedObj != null)
                {
                    try
                    {
                        XmlNode ssgProperty = selectedObj.SelectSingleNode("ID");
                        m_ssgId = ssgProperty.InnerText;

                        // Filters are re-applied only once the special-day camera view exists and
                        // the combo box holds groups.
                        if (m_camCollectionSpecial != null && !controlComboBoxSsgName.Items.IsEmpty)
                        {
                            RefreshFilterBySsg();
                        }

                        // Without edit-schedule permission for the group, or with no cameras in
                        // the special-day list, every add, edit, delete, import and use-weekly
                        // button is disabled.
                        if (!m_configMngr.HasPermission(m_ssgId, VCM.VCM_PermissionType.VCM_PermissionScheduleItem) ||
                            controlListBoxCamerasSpecial.Items.Count == 0)
                        {
                            controlButtonAdd003.IsEnabled = false;
                            controlButtonEdit003.IsEnabled = false;
                            controlButtonDelete004.IsEnabled = false;
                            controlButtonImport.IsEnabled = false;
                            controlButtonUseWeeklySchedule.IsEnabled = false;
                            controlButtonAdd001.IsEnabled = false;
                        }
                        else
                        {
                            controlButtonAdd001.IsEnabled = true;
                        }
                        
                        // An empty selection id makes SetUpScheduleTypesList select the first
                        // special type.
                        SetUpScheduleTypesList(m_ssgId, string.Empty);

                        // The host filter is applied only once, right after the window was opened
                        // from a camera's properties; the flag is then cleared.
                        if (m_isLoadedFromCamProperties) 
                        {
                            m_isLoadedFromCamProperties = false;
                            FilterCamerasByHostNameOrIP();
                        }
                        else 
                        {
                            m_categorySpecial = controlMenuItemNameOrTagOrStatus002.Header.ToString();
                            RefreshNameTagGUI(1);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Removes the stored filter delegates before adding new ones, so the views never run a
        /// filter twice. Removing a delegate that was never added changes nothing.
        /// </summary>
        private void RefreshFilterBySsg()
        {
            m_camCollectionSpecial.Filter -= m_filterHandlerSpecial;
            m_camSchedCollectionSpecial.Filter -= m_schedFilterHandlerSpecial;

            m_filterHandlerSpecial = new FilterEventHandler(FilterListBySsgSpecial);
            m_camCollectionSpecial.Filter += m_filterHandlerSpecial;

            m_schedFilterHandlerSpecial = new FilterEventHandler(FilterScheduleAreaSpecial);
            m_camSchedCollectionSpecial.Filter += m_schedFilterHandlerSpecial;
        }

        /// <summary>
        /// Rebuilds the special-type list for the given group, and only when it is the current
        /// group. Both lists are cleared even without recording-schedule-management permission, so
        /// without it they stay empty. The type whose id is selId is selected; with an empty selId
        /// the first type is selected.
        /// </summary>
        private void SetUpScheduleTypesList(string ssgId, string selId)
        {
            if (String.Equals(ssgId, m_ssgId))
            {
                controlListBoxSpecialTypes.Items.Clear();
                controlListBoxSpecialDates.Items.Clear();

                int index = FindSsgSpecialSched(ssgId);

                if (index != -1 && m_configMngr.HasPermission(m_ssgId, VCM.VCM_PermissionType.VCM_PermissionScheduleItem))
                {
                    SsgSpecialSched ssgSpecialSched = (SsgSpecialSched)m_ssgSpecialList[index];
                    SpecialObject item = null;

                    for (int i = 0; i < ssgSpecialSched.SpecialObjectList.Count; i++)
                    {
                        item = ssgSpecialSched.SpecialObjectList[i] as SpecialObject;

                        if (item != null)
                        {
                            controlListBoxSpecialTypes.Items.Add(item.SpecialName);

                            if (!String.IsNullOrEmpty(selId) && (item.SpecialId.Equals(selId)))
                            {
                                controlListBoxSpecialTypes.SelectedIndex = i;
                            }
                        }
                    }

                    if (controlListBoxSpecialTypes.Items.Count > 0 && String.IsNullOrEmpty(selId))
                    {
                        controlListBoxSpecialTypes.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Linear search of m_ssgSpecialList that returns the position of the group's entry, or -1
        /// when the group has none.
        /// </summary>
        private int FindSsgSpecialSched(string ssgId)
        {
            int i = 0;
            foreach (SsgSpecialSched specialSchedForSsg in m_ssgSpecialList)
            {
                if (specialSchedForSsg.SsgId.Equals(ssgId))
                    return i;

                ++i;
            }

            return -1;
        }

        /// <summary>
        /// Accepts a camera only when its GroupId matches m_ssgId and it is not a header entry.
        /// When GroupId is empty, Accepted keeps the value it came in with.
        /// </summary>
        private void FilterListBySsg(object sender, FilterEventArgs e)
        {
            try
            {
                XmlElement dictItem = e.Item as XmlElement;

                if (dictItem != null)
                {
                    XmlNode ssgProperty = dictItem.SelectSingleNode("GroupId");
                    string ssgItemId = ssgProperty.InnerText;

                    if (!string.IsNullOrEmpty(ssgItemId))
                    {
                        if (string.Equals(ssgItemId, m_ssgId) && !IsCamItemHeader(dictItem))
                        {
                            e.Accepted = true;
                        }
                        else
                        {
                            e.Accepted = false;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets both tabs to the host-name-or-IP category with m_camHost as the key, shows that key
        /// in the search box, and then filters each tab's cameras.
        /// </summary>
        private void FilterCamerasByHostNameOrIP()
        {
            m_categoryNormal = controlMenuItemCameraHostNameOrIP001.Header.ToString();
            m_categorySpecial = controlMenuItemCameraHostNameOrIP001.Header.ToString();

            m_keyNormal = m_camHost;
            m_keySpecial = m_camHost;

            SetSearchGUI(m_camHost);

            FilterCamNormalByHostNameOrIP();
            FilterCamSpecialByHostNameOrIP();
        }

        /// <summary>
        /// Same test as FilterListBySsg, with one more condition: the camera must also pass
        /// HasPermission. An empty GroupId leaves Accepted unchanged.
        /// </summary>
        private void FilterListBySsgSpecial(object sender, FilterEventArgs e)
        {
            try
            {
                XmlElement dictItem = e.Item as XmlElement;

                if (dictItem != null)
                {
                    XmlNode ssgProperty = dictItem.SelectSingleNode("GroupId");
                    string ssgItemId = ssgProperty.InnerText;

                    if (!string.IsNullOrEmpty(ssgItemId))
                    {
                        if (String.Equals(ssgItemId, m_ssgId) && !IsCamItemHeader(dictItem) && HasPermission(dictItem))
                        {
                            e.Accepted = true;
                        }
                        else
                        {
                            e.Accepted = false;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns a horizontal timeline offset into a weekday string and an hh:mm:ss time using the
        /// tab's pixel scale. For example, with 240 px per day and 10 px per hour, 1005 px gives
        /// day 4 with 45 px left, then hour 4 with 5 px left, then 5*60/10 = 30 minutes, so the
        /// time is 04:30:00.
        /// </summary>
        private void ConvertPixelsToTime(double pixels, ref string day, ref string time, int tab)
        {
            // pixelsPerDay
            double pixelsPerDay = 0;
            double pixelsPerHour = 0;

            // normal tab
            if (tab == 0)
            {
                pixelsPerDay = m_NormalPixelsPerDay;
                pixelsPerHour = m_NormalPixelsPerHr;
            }
            else
            {
                pixelsPerDay = m_SpecialPixelsPerDay;
                pixelsPerHour = m_SpecialPixelsPerHr;
            }

            // check desired precision to avoid checking unnecessary values
            pixels = Math.Round(pixels, 4);

            // Whole days come first, then whole hours from what is left. The remaining pixels are
            // rounded to the nearest minute.
            int dayIndex = (int)(pixels / pixelsPerDay);
            double leftoverPixels = pixels - (dayIndex * pixelsPerDay);
            int hour = (int)(leftoverPixels / pixelsPerHour);
            double leftoverPixels2 = leftoverPixels - (hour * pixelsPerHour);
            int min = (int)(Math.Round(leftoverPixels2 * 60 / pixelsPerHour));

            // Rounding can reach 60. With 10 px per hour, 9.99 px is 59.94 minutes, which rounds
            // to 60, so the time carries over to the next hour, and from 24 hours to the next day.
            if (min == 60)
            {
                min = 0;
                ++hour;
            }

            if (hour == 24)
            {
                hour = 0;
                ++dayIndex;
            }

            // Offsets past the last day wrap back to the start of the week.
            dayIndex = dayIndex % 7;
            day = ScheduleValueConverters.GetStrDayOfWeek(dayIndex);

            DateTime dtTime = new DateTime(1, 1, 1, hour, min, 0);
            // The Unspecified XML form ends in HH:mm:ss, with no fraction and no zone because the
            // seconds are zero, so the last 8 characters are the time.
            string xmlTime = XmlConvert.ToString(dtTime, XmlDateTimeSerializationMode.Unspecified);
            time = xmlTime.Substring(xmlTime.Length - 8);
        }

        /// <summary>
        /// Time-only form of the conversion that returns an empty string for negative offsets. The
        /// day is dropped: when rounding carries the time to 24:00, the time becomes 00:00:00 and
        /// m_shouldAdjustSchedDay is set so the caller can move the day itself.
        /// </summary>
        private string ConvertPixelsToTime(double pixels, int tab)
        {
            if (pixels >= 0)
            {
                double pixelsPerDay = 0;
                double pixelsPerHour = 0;

                // normal tab
                if (tab == 0)
                {
                    pixelsPerDay = m_NormalPixelsPerDay;
                    pixelsPerHour = m_NormalPixelsPerHr;
                }
                else
                {
                    pixelsPerDay = m_SpecialPixelsPerDay;
                    pixelsPerHour = m_SpecialPixelsPerHr;
                }

                // check desired precision to avoid checking unnecessary values
                pixels = Math.Round(pixels, 4);

                // Same day, hour and minute split as the overload above; the day index is only
                // used to take whole days off the offset.
                int dayIndex = (int)(pixels / pixelsPerDay);
                double leftoverPixels = pixels - (dayIndex * pixelsPerDay);
                int hour = (int)(leftoverPixels / pixelsPerHour);
                double leftoverPixels2 = leftoverPixels - (hour * pixelsPerHour);
                int min = (int)(Math.Round(leftoverPixels2 * 60 / pixelsPerHour));

                if (min == 60)
                {
                    min = 0;
                    ++hour;
                }

                if (hour == 24)
                {
                    hour = 0;
                    m_shouldAdjustSchedDay = true;
                }

                DateTime dtTime = new DateTime(1, 1, 1, hour, min, 0);
                string xmlTime = XmlConvert.ToString(dtTime, XmlDateTimeSerializationMode.Unspecified);

                return xmlTime.Substring(xmlTime.Length - 8);
            }

            return string.Empty;
        }
    }
}
