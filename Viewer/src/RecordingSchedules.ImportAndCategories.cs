/*
 * Copies the items of one weekday from the normal weekly schedule into the special-day schedule of
 * the current storage server group, and drives the filter controls above both camera lists.
 * OnImportClick asks for a day and then clears the selected cameras' existing special items,
 * either through m_configMngr or, when no special type exists, in the m_tempCache XML.
 * ImportSchedules then uses GetSchedsToImport to gather the weekly items that overlap that day.
 * CopyScheduleItems rewrites each item's XML Normal element into a Special one and adds it back.
 * Items shorter than fifteen minutes are dropped, and their cameras are reported together in one
 * warning. The menu handlers store the chosen filter category, reset the shared status-filter
 * flags and refilter the normal list or the special list.
 */
#region Using Statements

using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Text;
using System.Xml;

using SSC;
using VCM;

using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using Encoder = System.Drawing.Imaging.Encoder;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Windows.Size;
using IViewerInterface;

#endregion

namespace Viewer
{
    /// <summary>
    /// Interaction logic for RecordingSchedules.xaml
    /// </summary>
    public sealed partial class RecordingSchedules : Window
    {
        # region Normal Schedule Controls


        /// <summary>
        /// This method imports the normal recording schedule for a storage server group into the
        /// special schedule that is currently being viewed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnImportClick(object sender, RoutedEventArgs e)
        {
            // The dialog only returns which day to import; all deleting and copying happens in
            // this handler afterwards. Owner keeps the dialog above this window and ties its
            // lifetime to it.
            ImportFromWeeklySchedule importFromWeeklySchedule = new ImportFromWeeklySchedule();
            importFromWeeklySchedule.Owner = this;
            importFromWeeklySchedule.Icon = Icon;

            // ShowDialog returns a nullable bool, so only an explicit OK (true) continues;
            // cancelling or closing the dialog leaves the schedules untouched.
            bool? result = importFromWeeklySchedule.ShowDialog();
            if (result == true)
            {
                // OverrideCursor is cleared first because an override cursor takes precedence over
                // anything passed to SetCursor, and the wait cursor would otherwise not appear.
                Mouse.OverrideCursor = null;
                Mouse.SetCursor(Cursors.Wait);

                // FindSsgSpecialSched gives -1 when the group has no special schedule entry. In
                // that case nothing is deleted and specialObj stays null, which later sends
                // CopyScheduleItems down its temporary-cache path.
                int index = FindSsgSpecialSched(m_ssgId);
                // Stays null unless a special type is listed; its value is passed on and decides
                // how every imported item is stored.
                SpecialObject specialObj = null;
                //Delete old items in special schedule
                if (index != -1 && controlListBoxCamerasSpecial.SelectedItems != null)
                {
                    //The scheduled items need to be removed from the SchedItemsList
                    //because the new item doesn't get added to that list.

                    Collection<string> camIds = GetSelectedCamIds();

                    //delete old items
                    if (controlListBoxSpecialTypes.Items.Count > 0)
                    {
                        // The index from FindSsgSpecialSched addresses m_ssgSpecialList. The
                        // selected row of controlListBoxSpecialTypes is used as a position into
                        // that entry's SpecialObjectList, so the two lists must be kept in the
                        // same order.
                        SsgSpecialSched ssgSpecialSched = (SsgSpecialSched)m_ssgSpecialList[index];
                        specialObj = GetSpecialObjectFromSsgList(
                            m_ssgId,
                            ((SpecialObject)ssgSpecialSched.SpecialObjectList[controlListBoxSpecialTypes.SelectedIndex]).SpecialId);

                        // When the special object has no item list, nothing is deleted, but the
                        // import below still runs with this specialObj.
                        if (specialObj != null && specialObj.SchedItemList != null)
                        {
                            // The non-null items are copied into a separate collection first. The
                            // removal loop below then walks a fixed list even if
                            // RemoveExistingSchedItem changes specialObj.SchedItemList.
                            Collection<RecordingScheduleItem> schedItemList
                            = new Collection<RecordingScheduleItem>();
                            RecordingScheduleItem schedItem = null;

                            for (int i = 0; i < specialObj.SchedItemList.Count; i++)
                            {
                                schedItem = specialObj.SchedItemList[i];
                                if (schedItem != null)
                                {
                                    schedItemList.Add(schedItem);
                                }
                            }

                            RecordingScheduleItem itemToRemove = null;

                            // Each old item is checked against every selected camera. Only items
                            // that belong to a selected camera are deleted, so special items of
                            // other cameras survive the import.
                            for (int i = 0; i < schedItemList.Count; i++)
                            {
                                itemToRemove = schedItemList[i];
                                if (itemToRemove != null)
                                {
                                    foreach (string id in camIds)
                                    {
                                        string str = id;
                                        // Because of the short-circuit &&, the on-screen item is
                                        // removed only after DeleteSchedule reports success; a
                                        // failed delete leaves the item both in the config and on
                                        // screen. The break stops at the first match because an
                                        // item has a single CamId.
                                        if (string.Equals(str, itemToRemove.CamId)
                                            && m_configMngr.DeleteSchedule(m_ssgId, itemToRemove.SchedId))
                                        {
                                            // Passes 1, the same value this file uses throughout
                                            // the special-schedule path (SetButtons, DeselectAll,
                                            // AddScheduleItem, ConvertDuration).
                                            RemoveExistingSchedItem(1, m_ssgId,
                                                itemToRemove.CamId, itemToRemove.SchedId, itemToRemove.SsgId);
                                            break;
                                        }
                                    }
                                }
                            }

                            // Runs once, after all the deletions, so the buttons reflect the final
                            // state of the special list.
                            SetButtons(1);
                        }
                    }
                    else
                    {
                        //No schedule type to delete,
                        //remove all the schedule items that are in the selected camera schedules.
                        //Mark the config as modified.

                        XmlNode cameraNode = null;
                        // This branch works on the temporary XML cache instead of the config
                        // manager, because no special type exists yet to hold items through
                        // m_configMngr.
                        XmlNodeList scheduleNode = null;

                        foreach (string id in camIds)
                        {
                            string str = id;
                            // The descendant axis finds the CameraObject at any depth whose ID
                            // child equals the selected camera ID; a camera missing from the cache
                            // is skipped.
                            cameraNode = m_tempCache.SelectSingleNode(
                                @"descendant::CameraObject[ID='" + str + @"']");

                            if (cameraNode != null)
                            {
                                scheduleNode = cameraNode.SelectNodes(
                                    @"descendant::ScheduleObject");


                                // Each ScheduleObject is detached from its own parent, so nested
                                // schedule nodes are removed as well as direct children.
                                foreach (XmlNode scheduleItem in scheduleNode)
                                {
                                    scheduleItem.ParentNode.RemoveChild(scheduleItem);
                                }
                            }

                            //Remove all the schedule items that are in the selected camera
                            //schedules.
                            foreach (CameraSchedule camSched in m_camSchedListSpecial)
                            {
                                // Only the first matching schedule row is cleared; the break
                                // assumes one row per camera in m_camSchedListSpecial.
                                if (string.Equals(str, camSched.camId))
                                {
                                    // Clearing the grid removes every drawn item of that camera,
                                    // not just special ones, since in this branch the whole row is
                                    // rebuilt by the import.
                                    camSched.controlGridSched.Children.Clear();
                                    break;
                                }
                            }
                        }

                        // Runs once after every selected camera has been cleared in the cache. The
                        // group's config is cloned and handed to UpdateTempCache together with the
                        // group ID.
                        CreateSsgConfigClone(m_ssgId);
                        m_tempMngr.UpdateTempCache(m_configClone, m_ssgId);
                    }
                }

                // The dialog returns the localized day name. If it matches none of the seven
                // resources, day is null and nothing is imported, although the deletions above
                // have already been made.
                string day = GetDayFromTranslatedString(importFromWeeklySchedule.Day);

                //called when day has been clicked
                if (!String.IsNullOrEmpty(day))
                {
                    // specialObj may be null here. CopyScheduleItems then writes to the temporary
                    // cache rather than through m_configMngr.
                    Collection<RecordingScheduleItem> schedulesArrayImportList = ImportSchedules(specialObj, day);
                    SelectImportedSchedules(schedulesArrayImportList);
                }

                // Runs whether or not anything was imported, as the last step of a confirmed
                // dialog.
                ActivateWindows();
            }
        }

        /// <summary>
        /// Returns the newly created special items, in the same order as the weekly items they came
        /// from. Items that are too short or could not be added are left out, and the cameras of
        /// too-short items are shown in a single warning box before returning.
        /// </summary>
        private Collection<RecordingScheduleItem> ImportSchedules(SpecialObject specialObj, string dayToImport)
        {

            // Besides the items, GetSchedsToImport rebuilds m_isAdjustWidthList with one flag per
            // returned item. The loop below reads both by the same index, so the two collections
            // must stay the same length and order.
            Collection<RecordingScheduleItem> schedulesToImport = GetSchedsToImport(m_ssgId, dayToImport);

            Collection<RecordingScheduleItem> importedSchedules = new Collection<RecordingScheduleItem>();

            RecordingScheduleItem schedule1 = null;
            RecordingScheduleItem schedule2 = null;
            // Clears the special-side selection first, so afterwards only the imported items are
            // selected by SelectImportedSchedules.
            DeselectAll(1);

            // A fresh list is made for each import. ConvertNormalSchedNodeToSpecial adds a camera
            // node to it only when the list is non-null, so this line is what enables collecting
            // short items.
            m_invalidDurationCameraList = new Collection<XmlNode>();
            if (schedulesToImport.Count > 0)
            {
                string invalidDurationCameraList = string.Empty;
                
                for (int i = 0; i < schedulesToImport.Count; i++)
                {
                    schedule1 = schedulesToImport[i];
                    if (schedule1 != null)
                    {
                        // The flag at index i belongs to item i. Because GetSchedsToImport adds
                        // both together and never adds null, the pairing holds for every item.
                        schedule2 = this.CopyScheduleItems(schedule1, specialObj, this.m_isAdjustWidthList[i]);
                        // A null result means the item was too short, its node could not be found,
                        // or the add failed; such an item simply does not appear in the returned
                        // list.
                        if (schedule2 != null)
                        {
                            importedSchedules.Add(schedule2);
                        }
                    }
                }
                // Builds one newline-separated list of camera names. For example, two short items
                // on cameras named Lobby and Gate give "Lobby\nGate".
                if (m_invalidDurationCameraList != null && m_invalidDurationCameraList.Count > 0)
                {
                    for (int i = 0; i < m_invalidDurationCameraList.Count; i++)
                    {
                        // Entries without a CameraName child, or with an empty one, add no line,
                        // but they are still counted in the number passed to the message box.
                        XmlNode cameraNameNode = m_invalidDurationCameraList[i].SelectSingleNode("CameraName");

                        if (cameraNameNode != null)
                        {
                            string cameraName = cameraNameNode.InnerText;
                            if (!string.IsNullOrEmpty(cameraName))
                            {
                                if (string.IsNullOrEmpty(invalidDurationCameraList))
                                {
                                    invalidDurationCameraList = cameraName;
                                }
                                else
                                {
                                    invalidDurationCameraList = invalidDurationCameraList +"\n"+ cameraName;
                                }
                            }
                        }
                    }
                }

                // The warning appears only when at least one name was collected; items dropped for
                // other reasons are not reported.
                if (!string.IsNullOrEmpty(invalidDurationCameraList))
                {
                    string errorMessage = Application.Current.FindResource
                    ("MsgInvalidSpecialScheduleDurationError").ToString();

                    ErrorMessageBox messageBox = new ErrorMessageBox(MessageBoxImage.Warning, errorMessage, MessageBoxButton.OK,
                       invalidDurationCameraList, m_invalidDurationCameraList.Count);

                    // The count has already been passed to the box, so the list can be emptied
                    // before showing it; the next call to CopyScheduleItems then starts from an
                    // empty list.
                    m_invalidDurationCameraList.Clear();
                    messageBox.Owner = this;
                    messageBox.ShowDialog();
                }
            }
            return importedSchedules;
        }

        /// <summary>
        /// This method maps a translated day name to its untranslated day of week name
        /// </summary>
        /// <param name="day"></param>
        /// <returns></returns>
        private String GetDayFromTranslatedString(String day)
        {
            // Returns the English weekday name used by the weekly-schedule lookups. String.Compare
            // here is case-sensitive, and text that matches no resource returns null; a null day
            // also compares unequal and yields null.
            String result = null;
            if (String.Compare(day, Application.Current.FindResource
                               ("stringConstantMonday").ToString()) == 0)
            {
                // Monday clicked
                result = "Monday";
            }
            else if (String.Compare(day, Application.Current.FindResource
                               ("stringConstantTuesday").ToString()) == 0)
            {
                // Tuesday clicked
                result = "Tuesday";
            }
            else if (String.Compare(day, Application.Current.FindResource
                               ("stringConstantWednesday").ToString()) == 0)
            {
                // Wednesday clicked
                result = "Wednesday";
            }
            else if (String.Compare(day, Application.Current.FindResource
                               ("stringConstantThursday").ToString()) == 0)
            {
                // Thursday clicked
                result = "Thursday";
            }
            else if (String.Compare(day, Application.Current.FindResource
                               ("stringConstantFriday").ToString()) == 0)
            {
                // Friday clicked
                result = "Friday";
            }
            else if (String.Compare(day, Application.Current.FindResource
                               ("stringConstantSaturday").ToString()) == 0)
            {
                // Saturday clicked
                result = "Saturday";
            }
            else if (String.Compare(day, Application.Current.FindResource
                               ("stringConstantSunday").ToString()) == 0)
            {
                // Sunday clicked
                result = "Sunday";
            }

            return result;
        }

        /// <summary>
        /// There are two storage paths. When specialObj exists, the converted node is added through
        /// m_configMngr and the item is attached to that special object. When it is null, the node
        /// is stored in the temporary cache under the group's temporary special ID. In both paths
        /// the result is null if the source node is missing, the duration is under fifteen minutes,
        /// or the add fails.
        /// </summary>
        private RecordingScheduleItem CopyScheduleItems(RecordingScheduleItem schedItem, SpecialObject specialObj, bool isAdjustWidth)
        {
            RecordingScheduleItem result = null;
            XmlNode node;

            if (specialObj != null && (schedItem != null))
            {
                // The schedule node is looked up by group and schedule ID of the weekly item. The
                // conversion below rewrites this node in place before it is added.
                node = GetScheduleObject(schedItem.SsgId, schedItem.SchedId, true);
                if (node != null)
                {
                    //Convert node, copied from clicked item, 
                    //to a special node with the provided special ID 
                    if (ConvertNormalSchedNodeToSpecial(node, specialObj.SpecialId, schedItem, true, isAdjustWidth) == false)
                    {
                        // Items under fifteen minutes end here without being added; their camera
                        // has already been recorded in m_invalidDurationCameraList.
                        return null;
                    }

                    string schedId = string.Empty;

                    //Add the schedule node to the config
                    //marks that the config is changed.
                    if (controlListBoxSpecialTypes.Items.Count > 0)
                    {
                        // AddSchedule returns the new schedule ID through the ref parameter. Both
                        // a true result and a non-empty ID are needed before the item is treated
                        // as added.
                        if (m_configMngr.AddSchedule(m_ssgId, schedItem.CamId, node, ref schedId)
                                && !string.IsNullOrEmpty(schedId))
                        {
                            // The item that was passed in is reused: it is given the new special
                            // SchedId and becomes the returned special item, rather than a new
                            // object being built.
                            result = schedItem;
                            result.SchedId = schedId;

                            specialObj.AddScheduleItemToList(result);
                            AddScheduleItem(result, 1);
                            // The group's config clone is refreshed after each successful add,
                            // using the group ID carried by the item.
                            CreateSsgConfigClone(result.SsgId);
                        }
                    }
                }
            }
            else
            {
                // The special ID is taken from the temporary cache, because no special object
                // exists to supply one.
                string specialId = m_tempMngr.GetSpecialIdForTempSchedules(m_tempCache, m_ssgId);

                if (schedItem != null)
                {
                    // The node is read from m_doc's root element instead of the config manager, so
                    // it must already be present in that document.
                    node = GetScheduleObjectFromRoot(m_doc.DocumentElement, schedItem.SsgId, schedItem.SchedId, true);
                    if (node != null)
                    {
                        //Convert node, copied from clicked item, 
                        //to a special node with the provided special ID 
                        if (ConvertNormalSchedNodeToSpecial(node, specialId, schedItem, true, isAdjustWidth) == false)
                        {
                            return null;
                        }

                        // A temporary schedule ID is generated per camera. The same ID is used to
                        // create the cache node and, afterwards, to read the drawn item back.
                        string schedId = m_tempMngr.CreateTempSchedId(schedItem.CamId);

                        XmlNode scheduleObjNode = m_tempMngr.CreateTempSchedItemFromConfig(
                            node, m_ssgId, schedId, m_tempCache);

                        m_tempMngr.AddScheduleToTempCache(scheduleObjNode, m_ssgId, schedItem.CamId, m_tempCache);

                        // The visual item is built from the cache node just added; only the first
                        // item created is returned.
                        Collection<RecordingScheduleItem> schedItemList = AddSchedItemFromSchedObjNode(m_ssgId, schedItem.CamId, schedId);
                        if (schedItemList.Count > 0)
                        {
                            result = schedItemList[0];
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Linear search over the special rows. The first row with a matching camera ID decides the
        /// result, and a camera with no row gives false.
        /// </summary>
        private bool IsUseWeeklyIsChecked(string camId)
        {
            CameraSchedule camSched;
            bool result = false;

            for (int j = 0; j < this.m_camSchedListSpecial.Count; j++)
            {
                camSched = m_camSchedListSpecial[j];

                if (camSched.camId.Equals(camId))
                {
                    if (camSched.IsUseWeeklySchedChecked)
                        result = true;

                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Walks the selected cameras and finds each one's row in the normal weekly schedule. For
        /// rows in the current group, it collects every drawn item that overlaps the day, as
        /// extracted by ExtractScheduleFromWeeklySched. m_isAdjustWidthList is rebuilt alongside,
        /// one flag per collected item.
        /// </summary>
        private Collection<RecordingScheduleItem> GetSchedsToImport(
            string ssgId, string dayToImport)
        {
            Collection<RecordingScheduleItem> schedsToImport
                    = new Collection<RecordingScheduleItem>();
            this.m_isAdjustWidthList = new Collection<bool>();
            Collection<string> camIds = GetSelectedCamIds();
            CameraSchedule camSched = null;

            for (int i = 0; i < camIds.Count; i++)
            {
                // Finds the normal schedule row of the selected camera by ID, stopping at the
                // first match.
                for (int j = 0; j < this.m_camSchedListNormal.Count; j++)
                {
                    if (string.Equals(m_camSchedListNormal[j].camId, camIds[i]))
                    {
                        camSched = m_camSchedListNormal[j];
                        break;
                    }
                }



                // Cameras of other storage server groups are not imported, so a selection mixing
                // groups imports only the current group's cameras.
                if (camSched != null && (camSched.ssgId.Equals(ssgId)))
                {
                    RecordingScheduleItem schedItem = null;
                    RecordingScheduleItem schedItemToExtract = null;
                    double left = double.NaN;
                    double right = double.NaN;

                    //Get 24 hr boundaries
                    this.GetLeftRightLimitOfDay(dayToImport, ref left, ref right);

                    if (left != double.NaN && right != double.NaN)
                    {
                        // Gather the scheduled items that fall on the desired day
                        for (int k = 0; k < camSched.controlGridSched.Children.Count; k++)
                        {
                            // The grid may hold other element types; the as-cast skips anything
                            // that is not a schedule item.
                            schedItem = camSched.controlGridSched.Children[k] as RecordingScheduleItem;
                            if (schedItem != null)
                            {
                                
                                // Overlap is tested against the day's pixel bounds, so an item
                                // that starts on the previous day and runs into this one is still
                                // included.
                                if (DoesSchedFallOnDay( schedItem, dayToImport))
                                {
                                    // The day's left and right pixel limits are passed so that the
                                    // extracted item relates to the chosen day only.
                                    schedItemToExtract = this.ExtractScheduleFromWeeklySched(schedItem, left, right, false);
                                    if (schedItemToExtract != null)
                                    {
                                        schedsToImport.Add(schedItemToExtract);
                                        // Stores the current value of m_isAdjustWidth at the same
                                        // position as the item just added, which is how
                                        // ImportSchedules knows per item whether the duration
                                        // should follow the drawn width.
                                        this.m_isAdjustWidthList.Add(m_isAdjustWidth);
                                    }
                                    
                                }
                            }
                        }
                    }

                }
            }
            return schedsToImport;
        }

        /// <summary>
        /// Replaces the Normal child of a schedule node with a Special element holding
        /// SpecialDayRef and a SpecialTimeRange of StartTime and Duration. Times come from the
        /// item's pixel position and width when isAdjustWidth is set, and otherwise from the
        /// original node. It returns false only when the adjusted duration is under fifteen
        /// minutes, and then the node is left unchanged. Missing inputs also leave the node
        /// unchanged but return true.
        /// </summary>
        public bool ConvertNormalSchedNodeToSpecial(XmlNode normalSchedNode, string specialId, RecordingScheduleItem schedItem, bool isImport, bool isAdjustWidth)
        {
            bool returnMsg = true;
            if (normalSchedNode != null && !string.IsNullOrEmpty(specialId) && schedItem != null)
            {

                // The new elements are created by m_doc. normalSchedNode must belong to the same
                // document, since ReplaceChild and AppendChild reject nodes created by another
                // XmlDocument.
                XmlNode newNode = m_doc.CreateElement("Special");
                if (newNode != null)
                {
                    //	<Special>
                    //	    <SpecialDayRef>1024</SpecialDayRef>
                    XmlElement specialDayRefNode = m_doc.CreateElement("SpecialDayRef");
                    specialDayRefNode.InnerText = specialId;

                    //	    <SpecialTimeRange>
                    //	    	<StartTime>03:08:00</StartTime>
                    //	    	<Duration>03:51:00</Duration>
                    //	    </SpecialTimeRange>
                    XmlElement specialTimeRange = m_doc.CreateElement("SpecialTimeRange");
                    // The duration is derived from the item's pixel width (passing 1, as on the
                    // special path elsewhere). Whether it is actually used depends on isImport and
                    // isAdjustWidth below.
                    string newDuration = ConvertDuration(schedItem.Width, 1);

                    // Copy duration and start time nodes into new node
                    XmlNode durationNode = normalSchedNode.SelectSingleNode("descendant::Duration");
                    XmlNode startTimeNode = normalSchedNode.SelectSingleNode("descendant::StartTime");
                    if (startTimeNode != null && !string.IsNullOrEmpty(startTimeNode.InnerText))
                    {

                        // The pixel left margin of the item is converted to a start time. Only the
                        // value "00:00:00" is tested later, to tell a piece that begins at
                        // midnight apart from one that keeps its original start.
                        string newStartTime = ConvertPixelsToTime(schedItem.Margin.Left, 1);

                        if (!string.IsNullOrEmpty(newStartTime))
                        {


                            XmlNode startTimeNodeNew = m_doc.CreateElement("StartTime");

                            if (isAdjustWidth)
                            {

                                // The piece does not begin at midnight, so it keeps the original
                                // start time. If start plus the pixel duration does not end
                                // exactly at midnight, the duration is replaced with what
                                // GetDuration gives between the start and 00:00:00. For example, a
                                // 22:00 start with a 2-hour width ends at midnight and keeps its
                                // width.
                                if (!newStartTime.Equals("00:00:00"))
                                {
                                    startTimeNodeNew.InnerText = startTimeNode.InnerText;
                                    if (!string.IsNullOrEmpty(newDuration))
                                    {
                                        DateTime schedEndTime = GetSchedEndtime(startTimeNodeNew.InnerText, newDuration);
                                        // GetSchedEndtime returns a default DateTime, whose time
                                        // of day is also 00:00:00, when either string is empty, so
                                        // that case leaves the duration unchanged as well.
                                        if (!schedEndTime.TimeOfDay.ToString().Equals("00:00:00"))
                                        {
                                            //get the duration in dateTime format i.e 23:xx:yy
                                            TimeSpan timeSpanDuration = new TimeSpan();
                                            DateTime dateTimeEndTime = System.Xml.XmlConvert.ToDateTime(startTimeNodeNew.InnerText, XmlDateTimeSerializationMode.Unspecified);
                                            GetDuration(dateTimeEndTime
                                                , System.Xml.XmlConvert.ToDateTime("00:00:00", XmlDateTimeSerializationMode.Unspecified)
                                                       , ref timeSpanDuration);
                                            newDuration = ViewerUIUtilities.ConvertTimeSpanToStringPattern(timeSpanDuration);
                                        }
                                    }

                                }
                                else
                                {
                                    // The piece begins at midnight, meaning it is the part of an
                                    // item that started on an earlier day. Its start becomes
                                    // 00:00:00, and the duration is compared against where the
                                    // original schedule ended.
                                    startTimeNodeNew.InnerText = newStartTime;
                                    if (durationNode != null && !string.IsNullOrEmpty(durationNode.InnerText))
                                    {
                                        if (!string.IsNullOrEmpty(newDuration))
                                        {
                                            DateTime schedEndtimeOld = GetSchedEndtime(startTimeNode.InnerText, durationNode.InnerText);
                                            DateTime schedEndTimeNew = GetSchedEndtime(startTimeNodeNew.InnerText, newDuration);
                                            // The duration is recomputed only when the original
                                            // end and the new end fall at different times of day;
                                            // when they agree, the pixel-derived duration is kept.
                                            if (!schedEndtimeOld.TimeOfDay.Equals(schedEndTimeNew.TimeOfDay))
                                            {

                                                //get the duration in dateTime format i.e 23:xx:yy
                                                TimeSpan timeSpanDuration = new TimeSpan();
                                                DateTime dateTimeEndTime = System.Xml.XmlConvert.ToDateTime(startTimeNodeNew.InnerText, XmlDateTimeSerializationMode.Unspecified);
                                                GetDuration(dateTimeEndTime
                                                    , schedEndtimeOld, ref timeSpanDuration);
                                                // A span of exactly one day and some hours or
                                                // minutes has one day taken off; for example 1 day
                                                // 02:30 becomes 02:30. A span of exactly 1 day 00:00
                                                // is kept as a full day.
                                                if (timeSpanDuration.Days == 1 && (timeSpanDuration.Hours > 0 || timeSpanDuration.Minutes > 0))
                                                {
                                                    TimeSpan timeSpanToSubtract = new TimeSpan(1, 00, 00, 00);
                                                    timeSpanDuration = timeSpanDuration.Subtract(timeSpanToSubtract);
                                                }


                                                newDuration = ViewerUIUtilities.ConvertTimeSpanToStringPattern(timeSpanDuration);

                                            }
                                        }
                                    }
                                }

                                TimeSpan durationInTimeSpanFormat = System.Xml.XmlConvert.ToTimeSpan(newDuration);
                                //Restrict from drawing special schedule if duration is less than 15 mins

                                if (durationInTimeSpanFormat.Days == 0 && durationInTimeSpanFormat.Hours == 0 && durationInTimeSpanFormat.Minutes < 15)
                                {
                                    XmlNode cameraNode = this.GetCameraObjectNodeFromConfigDOM(schedItem.SsgId, schedItem.CamId);
                                    // Contains compares node references, so a camera with several
                                    // short items is listed once. Nothing is recorded when the
                                    // list is null.
                                    if (cameraNode != null && m_invalidDurationCameraList != null && !m_invalidDurationCameraList.Contains(cameraNode))
                                    {
                                        m_invalidDurationCameraList.Add(cameraNode);
                                    }
                                    // Returning here skips the ReplaceChild below, so the node
                                    // still holds its Normal element.
                                    return false;
                                }
                            }
                            else
                            {
                                // Without width adjustment the original start time is kept
                                // unchanged, even though a pixel start time was computed.
                                startTimeNodeNew.InnerText = startTimeNode.InnerText;
                            }

                            // StartTime is added only when the original node had a non-empty
                            // StartTime and the pixel start converted successfully; otherwise the
                            // range has no StartTime.
                            specialTimeRange.AppendChild(startTimeNodeNew);
                        }
                    }
                    if (durationNode != null && !string.IsNullOrEmpty(durationNode.InnerText))
                    {
                        if (!isImport)
                        {
                            // AppendChild moves this existing Duration node out of its current
                            // place in normalSchedNode and into the new range, rather than copying
                            // it.
                            XmlNode cloneDurationNode = durationNode;
                            specialTimeRange.AppendChild(cloneDurationNode);
                        }
                        else
                        {
                            // On import, a Duration element is written only when a pixel duration
                            // could be computed. Its text is the adjusted value when isAdjustWidth
                            // is set, and the original text otherwise.
                            if (!string.IsNullOrEmpty(newDuration))
                            {
                                XmlNode cloneDurationNode = m_doc.CreateElement("Duration");
                                if (isAdjustWidth)
                                {
                                    cloneDurationNode.InnerText = newDuration;
                                }
                                else
                                {
                                    cloneDurationNode.InnerText = durationNode.InnerText;
                                }

                                specialTimeRange.AppendChild(cloneDurationNode);
                            }
                        }
                    }

                    //	</SpecialTimeRange>
                    //</Special>

                    newNode.AppendChild(specialDayRefNode);
                    // SpecialDayRef is appended before SpecialTimeRange, matching the element
                    // order shown in the sample above.
                    newNode.AppendChild(specialTimeRange);

                    //Get child element that contains Normal node from recording schedule node
                    XmlNode replaceNode = normalSchedNode.SelectSingleNode("Normal");

                    //Replace old node with new node
                    if (replaceNode != null && newNode != null)
                    {
                        // Only a direct Normal child is replaced. If there is none, the built
                        // element is discarded and the method still returns true.
                        normalSchedNode.ReplaceChild(newNode, replaceNode);
                    }
                }
            }
            return returnMsg;
        }

        /// <summary>
        /// The end time of schedule node for computing minute scale.
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        private DateTime GetSchedEndtime(string startTime, string duration)
        {
            // Without both strings, the default DateTime is returned, and callers read its time of
            // day as 00:00:00.
            DateTime newSchedEndTime = new DateTime();
            if ((!string.IsNullOrEmpty(startTime))
                && (!string.IsNullOrEmpty(duration)))
            {
                // The date part the parser fills in does not matter, because callers only compare
                // TimeOfDay. For example, 23:00 plus 2 hours gives a time of day of 01:00.
                DateTime dateTimeStart = System.Xml.XmlConvert.ToDateTime(startTime, XmlDateTimeSerializationMode.Unspecified);
                TimeSpan timeSpanDuration = System.Xml.XmlConvert.ToTimeSpan(duration);
                newSchedEndTime = dateTimeStart.Add(timeSpanDuration);
            }
            return newSchedEndTime;
        }

        /// <summary>
        /// Checks whether a schedule item overlaps the given day of the weekly schedule
        /// </summary>
        /// <param name="item"></param>
        /// <param name="dayToImport"></param>
        /// <returns></returns>
        private bool DoesSchedFallOnDay(RecordingScheduleItem item, string dayToImport)
        {
            if (item != null && !string.IsNullOrEmpty(dayToImport))
            {
                double left = double.NaN;
                double right = double.NaN;

                //Get 24 hr boundaries
                GetLeftRightLimitOfDay(dayToImport, ref left, ref right);

                // Strict overlap test in pixels: an item that merely touches an edge does not
                // count. With bounds 100 to 200, an item at 60 with width 40 ends at 100 and is
                // excluded, while an item at 199 is included.
                if (item.Margin.Left + item.Width > left && item.Margin.Left < right)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Normal Schedule Context Menu

        /// <summary>
        /// This method handles what happens when the context menu is loaded for the camera 
        /// item for the normal schedules
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNormalCamItemContextMenuLoaded(object sender, RoutedEventArgs e)
        {
            // Only allow the context menu to be accessed when only one item has
            // been selected
            bool itemSelected = controlListBoxCamerasNormal.SelectedItems.Count == 1;

            // Properties and thumbnail update require the manage-group permission across all
            // connected groups. Without it they stay disabled whatever is selected; with it they
            // follow the single-selection rule.
            controlMenuItemProperties001.IsEnabled = (!VCM_ConfigMngr.GetInstance().HasPermission(SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds(),VCM_PermissionType.VCM_MANAGE_SSG))? false :itemSelected;
            controlMenuItemUpdateThumbnail001.IsEnabled = (!VCM_ConfigMngr.GetInstance().HasPermission(SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds(), VCM_PermissionType.VCM_MANAGE_SSG)) ? false : itemSelected;
            // Recent events needs no permission, only exactly one selected camera.
            controlMenuItemRecentEvents001.IsEnabled = itemSelected;
        }

        /// <summary>
        /// This method handles what happens when the context menu is loaded for the camera
        /// item for the special schedules
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSpecialCamItemContextMenuLoaded(object sender, RoutedEventArgs e)
        {
            bool itemSelected = controlListBoxCamerasSpecial.SelectedItems.Count == 1; // Only allow context menu to be accessed when only one item has been selected
            // Same rules as the normal list, applied to the special list's own menu items and
            // selection.
            controlMenuItemProperties002.IsEnabled = (!VCM_ConfigMngr.GetInstance().HasPermission(SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds(), VCM_PermissionType.VCM_MANAGE_SSG)) ? false : itemSelected;
            controlMenuItemUpdateThumbnail002.IsEnabled = (!VCM_ConfigMngr.GetInstance().HasPermission(SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds(), VCM_PermissionType.VCM_MANAGE_SSG)) ? false : itemSelected;
            controlMenuItemRecentEvents002.IsEnabled = itemSelected;
        }

        /// <summary>
        /// This method handles what happens when the "Name/Tag/Status" radio button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNameTagStatusClickNormal(object sender, RoutedEventArgs e)
        {
            // The menu header text becomes the category, which RefreshNameTagGUI then shows as the
            // gray italic prompt in the search box.
            m_categoryNormal = controlMenuItemNameOrTagOrStatus001.Header.ToString();
            // The status-filter flags are shared, so choosing any non-status category on one tab
            // also switches status filtering off on the other tab.
            m_camStatusFilterNormal = false;
            m_camStatusFilterSpecial = false;
            RefreshNameTagGUI(0);
            FilterListByPermissionNormal();
        }

        private void OnNameTagStatusClickSpecial(object sender, RoutedEventArgs e)
        {
            // The special tab refilters through RefreshFilterBySsg, which keeps its list limited
            // to the current group instead of using the permission filter of the normal tab.
            m_categorySpecial = controlMenuItemNameOrTagOrStatus002.Header.ToString();
            m_camStatusFilterNormal = false;
            m_camStatusFilterSpecial = false;
            RefreshNameTagGUI(1);
            RefreshFilterBySsg();
        }

        /// <summary>
        /// This method handles what happens when the "Camera Name" radio button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCamNameClickNormal(object sender, RoutedEventArgs e)
        {
            // Same reset as the other text categories: the header text becomes the prompt, both
            // status flags are cleared, and the list is refiltered.
            m_categoryNormal = controlMenuItemCameraName001.Header.ToString();
            m_camStatusFilterNormal = false;
            m_camStatusFilterSpecial = false;
            RefreshNameTagGUI(0);
            FilterListByPermissionNormal();
        }

        private void OnCamNameClickSpecial(object sender, RoutedEventArgs e)
        {
            m_categorySpecial = controlMenuItemCameraName002.Header.ToString();
            m_camStatusFilterNormal = false;
            m_camStatusFilterSpecial = false;
            RefreshNameTagGUI(1);
            RefreshFilterBySsg();
        }

        /// <summary>
        /// This method handles what happens when the "Camera Host Name or IP"
        /// radio button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCamHostNameOrIPClickNormal(object sender, RoutedEventArgs e)
        {
            // Host name or IP is another text category, handled exactly like camera name.
            m_categoryNormal = controlMenuItemCameraHostNameOrIP001.Header.ToString();
            m_camStatusFilterNormal = false;
            m_camStatusFilterSpecial = false;
            RefreshNameTagGUI(0);
            FilterListByPermissionNormal();
        }

        private void OnCamHostNameOrIPClickSpecial(object sender, RoutedEventArgs e)
        {
            m_categorySpecial = controlMenuItemCameraHostNameOrIP002.Header.ToString();
            m_camStatusFilterNormal = false;
            m_camStatusFilterSpecial = false;
            RefreshNameTagGUI(1);
            RefreshFilterBySsg();
        }

        /// <summary>
        /// This method handles what happens when the "Tag"
        /// radio button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTagClickNormal(object sender, RoutedEventArgs e)
        {
            // The tag category uses a combo box instead of the text box, so the tag list is
            // rebuilt instead of refreshing the text GUI.
            m_categoryNormal = controlMenuItemTag001.Header.ToString();
            m_camStatusFilterNormal = false;
            m_camStatusFilterSpecial = false;

            CreateTagItemsInNormal();
            FilterListByPermissionNormal();
        }

        private void OnTagClickSpecial(object sender, RoutedEventArgs e)
        {
            m_categorySpecial = controlMenuItemTag002.Header.ToString();
            m_camStatusFilterNormal = false;
            m_camStatusFilterSpecial = false;

            // Only the tag combo is rebuilt here; refiltering by group happens inside
            // CreateTagItemsInSpecial.
            CreateTagItemsInSpecial();
        }

        /// <summary>
        /// This method handles what happens when the "Storage Server Group Name"
        /// radio button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStorageServerGroupNameClickNormal(object sender, RoutedEventArgs e)
        {
            // The group list is filled before selecting index 0, so the selection applies to the
            // fresh items. Index 0 is the entry every reset path returns to, and it does not apply
            // the group filter.
            m_categoryNormal = controlMenuItemStorageServerGroupName001.Header.ToString();
            m_camStatusFilterNormal = false;
            m_camStatusFilterSpecial = false;

            UpdateStorageServerGroupNameNormal();
            controlComboBoxSSGNameNormal.SelectedIndex = 0;
            FilterListByPermissionNormal();
        }

        /// <summary>
        /// This method handles what happens when the storage server group is changed in the
        /// combo box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSSGNameSelectionChangedNormal(object sender, SelectionChangedEventArgs e)
        {
            // Does nothing until the camera view exists and the combo has items, which protects
            // against selection events raised while the combo is being filled.
            if (m_camCollectionNormal != null && (!controlComboBoxSSGNameNormal.Items.IsEmpty))
            {
                FilterListByPermissionNormal();
                // Any entry other than index 0 adds the group-name filter on top of the permission
                // filter applied just before.
                if (controlComboBoxSSGNameNormal.SelectedIndex != 0)
                {
                    // The previous handler is removed before the new one is attached, so only one
                    // group filter runs on the camera list; removing a delegate that is not
                    // attached has no effect.
                    m_camCollectionNormal.Filter -= m_filterHandlerNormal;
                    m_filterHandlerNormal = new FilterEventHandler(FilterListBySSGNameNormal);
                    m_camCollectionNormal.Filter += m_filterHandlerNormal;
                    // The schedule area gets its own filter so that its rows follow the filtered
                    // camera list.
                    m_camSchedCollectionNormal.Filter -= m_schedFilterHandlerNormal;
                    m_schedFilterHandlerNormal = new FilterEventHandler(FilterScheduleAreaNormal);
                    m_camSchedCollectionNormal.Filter += m_schedFilterHandlerNormal;
                }
            }
        }
        private void FilterListBySSGNameNormal(object sender, FilterEventArgs e)
        {
            // Only XmlElement items are judged. Anything else keeps the default Accepted value of
            // the event arguments, which is true.
            XmlElement camNodes = e.Item as XmlElement;
            if (camNodes != null)
            {
                string ssg = camNodes.SelectSingleNode("GroupId").InnerText;

                if (!string.IsNullOrEmpty(ssg))
                {
                    ComboBoxItem selectedSsgName =
                        controlComboBoxSSGNameNormal.SelectedItem as ComboBoxItem;

                    if (selectedSsgName != null)
                    {
                        // The combo item's Tag holds the group ID that is compared with the
                        // camera's GroupId. String.Compare here is case-sensitive, and an empty
                        // GroupId leaves Accepted unchanged.
                        string ssgName = selectedSsgName.Tag.ToString();

                        // A camera passes only when it is in the chosen group, the user has
                        // permission for it, and it is not a header row.
                        if (String.Compare(ssg, ssgName) == 0
                            && HasPermission(camNodes)
                            && !(IsCamItemHeader(camNodes)))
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
        }


        /// <summary>
        /// This method refreshes the GUI after a radio button has been clicked
        /// </summary>
        /// <param name="tab">0 for normal and 1 for special</param>
        private void RefreshNameTagGUI(int tab)
        {
            // Tab 0 is the normal list and any other value the special list. Both hide the tag,
            // model and status combos and show the text box with the category as a gray italic
            // prompt; only the normal side also resets the group combo and refilters.
            if (tab == 0)
            {
                controlComboBoxCamTagsNormal.SelectedIndex = 0;
                controlComboBoxCamTagsNormal.Visibility = Visibility.Hidden;
                controlButtonCancel001.Visibility = Visibility.Collapsed;
                controlComboBoxCamModelNormal.SelectedIndex = 0;
                controlComboBoxCamModelNormal.Visibility = Visibility.Hidden;
                controlComboBoxCamStatusNormal.Visibility = Visibility.Hidden;
                controlComboBoxSSGNameNormal.SelectedIndex = 0;
                controlComboBoxSSGNameNormal.Visibility = Visibility.Hidden;
                controlTextBoxNameOrTagOrStatus001.Visibility = Visibility.Visible;
                controlTextBoxNameOrTagOrStatus001.FontStyle = FontStyles.Italic;
                controlTextBoxNameOrTagOrStatus001.Foreground = Brushes.Gray;
                controlTextBoxNameOrTagOrStatus001.Text = m_categoryNormal;

                FilterListByPermissionNormal();
            }
            else
            {
                controlComboBoxCamTagsSpecial.SelectedIndex = 0;
                controlComboBoxCamTagsSpecial.Visibility = Visibility.Hidden;
                controlButtonCancel002.Visibility = Visibility.Collapsed;
                controlComboBoxCamModelSpecial.SelectedIndex = 0;
                controlComboBoxCamModelSpecial.Visibility = Visibility.Hidden;
                controlComboBoxCamStatusSpecial.Visibility = Visibility.Hidden;
                controlTextBoxNameOrTagOrStatus002.Visibility = Visibility.Visible;
                controlTextBoxNameOrTagOrStatus002.FontStyle = FontStyles.Italic;
                controlTextBoxNameOrTagOrStatus002.Foreground = Brushes.Gray;
                controlTextBoxNameOrTagOrStatus002.Text = m_categorySpecial;
            }
        }

        private void CreateTagItemsInNormal()
        {
            controlComboBoxCamTagsNormal.Visibility = Visibility.Visible;
            controlButtonCancel001.Visibility = Visibility.Collapsed;
            controlComboBoxCamModelNormal.SelectedIndex = 0;
            controlComboBoxCamModelNormal.Visibility = Visibility.Hidden;
            controlComboBoxCamStatusNormal.Visibility = Visibility.Hidden;
            controlTextBoxNameOrTagOrStatus001.Visibility = Visibility.Hidden;
            controlComboBoxSSGNameNormal.SelectedIndex = 0;
            controlComboBoxSSGNameNormal.Visibility = Visibility.Hidden;

            // The group-name filters are detached first, so the tag view starts from the
            // permission filter alone.
            m_camCollectionNormal.Filter -= m_filterHandlerNormal;
            m_camSchedCollectionNormal.Filter -= m_schedFilterHandlerNormal;
            controlComboBoxCamTagsNormal.SelectedIndex = 0; // Clearing the combo box

            // Get the nodes with permission
            ArrayList keywordNodes = GetNodesWithPermission("Keyword", string.Empty);
            ArrayList items = new ArrayList();

            // Go through the tag nodes
            foreach (string node in keywordNodes)
            {
                // Removes duplicates while keeping first occurrences; for example Door, Lobby,
                // Door becomes Door, Lobby. The list is then sorted, and the all-tags entry is
                // inserted at index 0 so that it always comes first.
                bool found = false;
                foreach (string element in items)
                {
                    if (element == node)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    items.Add(node);
                }
            }

            // Save the selected item
            string oldSelectedItem = controlComboBoxCamTagsNormal.Text;

            // Sort the tags and add an all tags option
            items.Sort();
            controlComboBoxCamTagsNormal.Items.Clear();
            items.Insert(0, Application.Current.FindResource("stringConstantAllTags").ToString());
            controlComboBoxCamTagsNormal.SelectedIndex = 0;

            // Store the items into the combo box
            ComboBoxItem tagBoxItem = new ComboBoxItem();
            // itemToSelect starts as a detached placeholder and is only used when a new item's
            // text matches the previously shown tag.
            ComboBoxItem itemToSelect = tagBoxItem;
            foreach (string tagValue in items)
            {
                tagBoxItem = new ComboBoxItem();
                tagBoxItem.Content = tagValue;
                controlComboBoxCamTagsNormal.Items.Add(tagBoxItem);

                // Restores the earlier selection when the same tag text is still present. If
                // several items match, the last one wins.
                if (String.Compare(tagValue, oldSelectedItem) == 0)
                {
                    itemToSelect = tagBoxItem;
                    controlComboBoxCamTagsNormal.SelectedItem = itemToSelect;
                }
            }
        }

        private void CreateTagItemsInSpecial()
        {
            try
            {
                controlComboBoxCamTagsSpecial.Visibility = Visibility.Visible;
                controlComboBoxCamModelSpecial.SelectedIndex = 0;
                controlComboBoxCamModelSpecial.Visibility = Visibility.Hidden;
                controlTextBoxNameOrTagOrStatus002.Visibility = Visibility.Hidden;
                controlComboBoxCamStatusSpecial.Visibility = Visibility.Hidden;
                controlButtonCancel002.Visibility = Visibility.Collapsed;
                RefreshFilterBySsg();

                // The tag list is rebuilt only when the current group has a config node; otherwise
                // the combo keeps its previous items.
                XmlNode ssgConfigNode = m_configMngr.GetSsgConfigNode(m_ssgId);
                if (ssgConfigNode != null)
                {
                    // Get the nodes with permission
                    ArrayList keywordNodes = GetNodesWithPermission("Keyword", m_ssgId);
                    ArrayList items = new ArrayList();

                    // Go through the tag nodes
                    foreach (string node in keywordNodes)
                    {
                        bool found = false;
                        foreach (string element in items)
                        {
                            if (element == node)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            items.Add(node);
                        }
                    }

                    // Sort the tags and add an all tags option
                    items.Sort();

                    // Save the selected item
                    string oldSelectedItem = controlComboBoxCamTagsSpecial.Text;

                    controlComboBoxCamTagsSpecial.Items.Clear();
                    items.Insert(0, Application.Current.FindResource("stringConstantAllTags").ToString());
                    controlComboBoxCamTagsSpecial.SelectedIndex = 0;

                    // Store the items into the combo box

                    ComboBoxItem tagBoxItem = new ComboBoxItem();
                    ComboBoxItem itemToSelect = tagBoxItem;
                    foreach (string tagValue in items)
                    {
                        tagBoxItem = new ComboBoxItem();
                        tagBoxItem.Content = tagValue;
                        controlComboBoxCamTagsSpecial.Items.Add(tagBoxItem);

                        // Same reselection rule as on the normal tab: the earlier text is matched
                        // exactly against each new entry.
                        if (String.Compare(tagValue, oldSelectedItem) == 0)
                        {
                            itemToSelect = tagBoxItem;
                            controlComboBoxCamTagsSpecial.SelectedItem = itemToSelect;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This method handles what happens when the "Camera Status" menu item
        /// is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCamStatusClickNormal(object sender, RoutedEventArgs e)
        {
            // Every other filter control is reset and hidden so that only the status combo is
            // active, starting at its first entry.
            controlComboBoxSSGNameNormal.SelectedIndex = 0;
            controlComboBoxSSGNameNormal.Visibility = Visibility.Hidden;
            controlComboBoxCamTagsNormal.SelectedIndex = 0;
            controlComboBoxCamTagsNormal.Visibility = Visibility.Hidden;
            controlComboBoxCamModelNormal.SelectedIndex = 0;
            controlComboBoxCamModelNormal.Visibility = Visibility.Hidden;
            controlTextBoxNameOrTagOrStatus001.Visibility = Visibility.Hidden;
            controlComboBoxCamStatusNormal.Visibility = Visibility.Visible;
            controlButtonCancel001.Visibility = Visibility.Collapsed;
            controlComboBoxCamStatusNormal.SelectedIndex = 0;
            m_categoryNormal = controlMenuItemCameraStatus001.Header.ToString();
            // Both flags are set, so switching to status filtering on the normal tab also turns it
            // on for the special tab.
            m_camStatusFilterNormal = true;
            m_camStatusFilterSpecial = true;
            FilterListByPermissionNormal();
        }

        /// <summary>
        /// This method handles what happens when the "Camera Status" menu item
        /// is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCamStatusClickSpecial(object sender, RoutedEventArgs e)
        {
            controlComboBoxCamTagsSpecial.SelectedIndex = 0;
            controlComboBoxCamTagsSpecial.Visibility = Visibility.Hidden;
            controlComboBoxCamModelSpecial.SelectedIndex = 0;
            controlComboBoxCamModelSpecial.Visibility = Visibility.Hidden;
            controlTextBoxNameOrTagOrStatus002.Visibility = Visibility.Hidden;
            controlComboBoxCamStatusSpecial.Visibility = Visibility.Visible;
            controlButtonCancel002.Visibility = Visibility.Collapsed;
            controlComboBoxCamStatusSpecial.SelectedIndex = 0;
            // The special tab mirrors the normal one, but refilters through RefreshFilterBySsg so
            // that it stays within the current group.
            m_categorySpecial = controlMenuItemCameraStatus002.Header.ToString();
            m_camStatusFilterNormal = true;
            m_camStatusFilterSpecial = true;
            RefreshFilterBySsg();
        }

        /// <summary>
        /// This method handles what happens when the user selects a camera model
        /// by which to sort the camera list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCamModelClickNormal(object sender, RoutedEventArgs e)
        {
            m_camStatusFilterNormal = false;
            m_camStatusFilterSpecial = false;
            // The model list is refreshed before refiltering, so the filter runs against the
            // current set of models.
            UpdateCameraModelsNormal();

            FilterListByPermissionNormal();
        }

        #endregion
    }
}
