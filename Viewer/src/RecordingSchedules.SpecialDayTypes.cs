/*
 * Manages the special-day schedule types of the storage server group shown in the window, together
 * with the dates assigned to each type. Each button handler first changes the configuration
 * through m_configMngr. Only when that call succeeds does AddSpecialDay, ModifySpecialDay or
 * DeleteSpecialDay update the in-memory SsgSpecialSched entry in m_ssgSpecialList and rebuild the
 * list boxes, so the configuration, the SpecialObjectList and the list box order stay in step. The
 * XML temp cache m_tempCache holds special schedules while a group has no schedule type. When the
 * first type is created, those schedules and any dates kept only in the date list box are moved
 * into it. When the last type is deleted, the schedules are copied back to the cache from
 * m_configClone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using VCM;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for RecordingSchedules.xaml
    /// </summary>
    public sealed partial class RecordingSchedules : Window
    {
        /// <summary>
        /// Adds the special day to the listbox and calls the add special day in the config mngr
        /// </summary>
        /// <param name="ssgId">The ssg id</param>
        /// <param name="specialId">The special day id</param>
        private void AddSpecialDay(string ssgId, string specialId)
        {
            // Both ids are required; with either one null or empty nothing changes, not even the
            // list boxes.
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(specialId))
            {
                int index = FindSsgSpecialSched(ssgId);
                if (index != -1)
                {
                    // The index comes from FindSsgSpecialSched and has been checked against -1, so
                    // the entry exists; the cast relies on m_ssgSpecialList holding only
                    // SsgSpecialSched entries.
                    SsgSpecialSched ssgSpecialObj = (SsgSpecialSched)m_ssgSpecialList[index];
                    SpecialObject specialObj = new SpecialObject();
                    specialObj.SpecialId = specialId;
                    // specialStr stays empty if the config lookup below fails or throws, and only
                    // non-empty names are ever added here, so FindScheduleType later finds no
                    // match and the UI refresh is skipped.
                    string specialStr = string.Empty;
                    try
                    {
                        XmlNode node = m_configMngr.GetSsgConfigNode(ssgId);
                        if (node != null)
                        {
                            // The configuration manager has already stored the new
                            // SpecialDayObject, so its name is read back from config rather than
                            // passed in; the search covers any depth below the group node.
                            XmlNode specialDayNode = node.SelectSingleNode("descendant::SpecialDayObject[ID='" + specialId + "']");
                            if (specialDayNode != null)
                            {
                                XmlNode specialDayNameNode = specialDayNode.SelectSingleNode("SpecialDayName");
                                specialStr = specialDayNameNode.InnerText;
                                if (specialDayNameNode != null && !string.IsNullOrEmpty(specialStr))
                                {
                                    specialObj.SpecialName = specialStr;
                                    ssgSpecialObj.SpecialObjectList.Add(specialObj);
                                    // The list is sorted again after every insert so that its
                                    // order matches the list box, whose SelectedIndex is used
                                    // elsewhere as a direct index into SpecialObjectList.
                                    ssgSpecialObj.SpecialObjectList.Sort(m_comparer);
                                }
                            }
                        }
                        
                    }
                    catch { }

                    // Only the group currently shown (m_ssgId) gets a UI refresh; other groups
                    // only have their in-memory list updated.
                    if (string.Equals(ssgId, m_ssgId))
                    {
                        // Searches after the sort, so selectIndex is the new type's position in
                        // sorted order; for example, adding "B" to ["A","C"] gives index 1.
                        int selectIndex = FindScheduleType(specialStr, ssgSpecialObj.SpecialObjectList);
                        if (selectIndex != -1)
                        {
                            // The list box is rebuilt from the sorted list rather than inserted
                            // into, so item positions line up one to one with SpecialObjectList.
                            controlListBoxSpecialTypes.Items.Clear();
                            SpecialObject specialObject = null;
                            for (int x = 0; x < ssgSpecialObj.SpecialObjectList.Count; x++)
                            {
                                specialObject = ssgSpecialObj.SpecialObjectList[x] as SpecialObject;
                                if (specialObject != null)
                                {
                                    controlListBoxSpecialTypes.Items.Add(specialObject.SpecialName);
                                }
                            }
                            controlListBoxSpecialTypes.SelectedIndex = selectIndex;

                            // A WPF label treats a single underscore as an access-key marker, so
                            // each one is doubled to show the name literally.
                            string specialStr1 = specialStr.Replace("_", "__");
                            if (!string.IsNullOrEmpty(specialStr1))
                            {
                                controlLabel3Schedule.Content = (string)Application.Current.FindResource("MsgScheduleFor") + specialStr1;
                            }
                            // A count of one means the group has just gained its first schedule
                            // type. Clearing the schedule area first lets
                            // AddSchedItemFromSchedObjNode rebuild it from the moved schedules.
                            ClearSpecialScheduleArea(ssgId);
                            // Without m_isSchedTypeUpdate, the special schedules held in the temp
                            // cache are attached to the new type; with it set, the group's cache
                            // entry is simply dropped.
                            if (controlListBoxSpecialTypes.Items.Count == 1)
                            {
                                if (!m_isSchedTypeUpdate)
                                {
                                    AddTempSchedulesToSchedType(ssgId, specialId);
                                }
                                else
                                {
                                    m_tempMngr.RemoveSsgFromTemp(ssgId, m_tempCache);
                                }
                            }
                            // Runs after the temporary schedules have been attached, so it works
                            // on the group configuration with them already in place.
                            CreateSsgConfigClone(ssgId);
                            if (controlListBoxSpecialTypes.Items.Count == 1)
                            {
                                // Dates entered while the group had no type exist only in the date
                                // list box. AddDateToConfig reads the type from
                                // controlListBoxSpecialTypes.SelectedIndex, which was set to the
                                // new type above, so the dates land in it.
                                AddDatesFromUIToConfig(ssgId);
                            }
                            // The flag is cleared here, so it affects only a single add.
                            m_isSchedTypeUpdate = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the special day in the listbox, this is used only in add special schedule
        /// if there are other schedules being added while the user is busy adding
        /// </summary>
        /// <param name="ssgId">The ssg id</param>
        private void AddDatesFromUIToConfig(string ssgId)
        {
            // The index is handed unchanged to AddDateToConfig, which uses it to pick the group's
            // entry in m_ssgSpecialList.
            int index = FindSsgSpecialSched(ssgId);
            // All dates are copied out before any is written, so the writes that follow do not
            // depend on the list box contents staying fixed while config updates run.
            DateTime[] dateArray = new DateTime[controlListBoxSpecialDates.Items.Count];
            int x = 0;
            foreach (TextBlock item in controlListBoxSpecialDates.Items)
            {
                // Item text holds the ToLongDateString form set in OnAddDateClick or
                // RefreshTempDateList; Convert.ToDateTime parses it back using the current
                // culture.
                dateArray[x] = Convert.ToDateTime(item.Text);
                x++;
            }

            for (x = 0; x < dateArray.Length; x++)
            {
                AddDateToConfig(dateArray[x], index);
            }
        }
       
        /// <summary>
        /// Adds the temporary schedules to the schedule type, this is to be called when there are 
        /// schedules added to the schedule type but the schedule type has not yet been saved
        /// </summary>
        /// <param name="ssgId">The ssg id</param>
        /// <param name="schedTypeId">The schedule type id</param>
        private void AddTempSchedulesToSchedType(string ssgId, string schedTypeId)
        {
            //retrieve cache schedule for storageServerGroup
            XmlNode node = m_tempMngr.GetSsgConfigNode(m_tempCache, ssgId);
            // If the group has no temp cache entry, nothing is moved, but the removal at the end
            // still runs.
            if (node != null)
            {
                XmlNodeList camNodeList = node.SelectNodes("descendant::CameraObject");
                if (camNodeList != null && camNodeList.Count > 0)
                {                    
                    for (int x = 0; x < camNodeList.Count; x++)
                    {
                        // The camera id is the text of the first ID element below the camera node.
                        string camId = camNodeList[x].SelectSingleNode("descendant::ID").InnerText;
                        XmlNodeList schedNodeList = camNodeList[x].SelectNodes("descendant::ScheduleObject");
                        if (camId != null && schedNodeList != null)
                        {
                            string schedId = string.Empty;
                            XmlNode specialNode = null;
                            for (int y = 0; y < schedNodeList.Count; y++)
                            {
                                // Only schedule objects with a Special child are moved into the
                                // type; any others are discarded with the group's cache entry at
                                // the end.
                                specialNode = schedNodeList[y].SelectSingleNode("Special");
                                if (specialNode != null)
                                {
                                    // Builds a config-ready XML document from the cached schedule,
                                    // bound to this camera and schedule type; null skips that
                                    // schedule.
                                    XmlDocument xmlDoc = m_tempMngr.CreateSpecialSchedForConfig(schedNodeList[y], camId, schedTypeId);
                                    if (xmlDoc != null)
                                    {
                                        // schedId receives the id the configuration manager
                                        // assigned. The camera grid item is created only when the
                                        // add succeeds, so the UI never shows a schedule that
                                        // config rejected.
                                        if (m_configMngr.AddTempScheduleToSpecialType(xmlDoc, ssgId, camId, schedTypeId, ref schedId))
                                        {
                                            AddSchedItemFromSchedObjNode(ssgId, camId, schedId);
                                        }
                                    }
                                }
                            }
                        }    
                    }
                }
            }
            // Runs unconditionally. After this call the group has no temp cache entry, whether or
            // not every schedule was moved.
            m_tempMngr.RemoveSsgFromTemp(ssgId, m_tempCache);
        }

        /// <summary>
        /// Deleted the specialDayObject from the listbox and calls the delete special schedule in
        /// the config manager
        /// </summary>
        private void DeleteSpecialDay(string ssgId, string specialId, bool isCallback)
        {
            // Both ids are required; otherwise nothing happens.
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(specialId))
            {
                int index = FindSsgSpecialSched(ssgId);
                if (index != -1)
                {
                    SsgSpecialSched ssgSpecialObj = (SsgSpecialSched)m_ssgSpecialList[index];
                    // A null result, meaning the type is not in the in-memory list, leaves both
                    // the list and the UI untouched.
                    SpecialObject specialObj = GetSpecialObjectFromSsgList(ssgId, specialId);
                    if (specialObj != null)
                    {
                        //delete schedule items in this specialdaytype
                        if (specialObj.SchedItemList != null && specialObj.SchedItemList.Count > 0)
                        {
                            // The type's schedule item controls are taken off the camera grids and
                            // their callbacks unhooked before the object leaves the list, since
                            // afterwards nothing else refers to those items.
                            DeleteSpecialScheduleItems(specialObj.SchedItemList);
                        }

                        // The object leaves SpecialObjectList before the list box changes, so both
                        // hold the same remaining types in the same order.
                        ssgSpecialObj.SpecialObjectList.Remove(specialObj);
                        //make changes in ui only if current ssg is the one being handled
                        if (string.Equals(ssgId, m_ssgId))
                        {
                            // The selection and count are captured before the removal. Example:
                            // with 3 items and index 2 (the last) selected, the selection moves to
                            // 1; with index 0 selected it stays at 0, which now shows the item
                            // that followed.
                            int selectIndex = controlListBoxSpecialTypes.SelectedIndex;
                            int indexCount = controlListBoxSpecialTypes.Items.Count;
                            // The list box holds the display names, so the item is found by name;
                            // the uniqueness check on add and rename makes this match a single
                            // item.
                            int specialObjIndex = controlListBoxSpecialTypes.Items.IndexOf(specialObj.SpecialName);
                            controlListBoxSpecialTypes.Items.RemoveAt(specialObjIndex);
                            if (selectIndex != indexCount - 1)
                            { 
                                controlListBoxSpecialTypes.SelectedIndex = selectIndex; 
                            }
                            else
                            {
                                controlListBoxSpecialTypes.SelectedIndex = selectIndex - 1;                                    
                            }
                            //only one item was left before deleting and now there should be none
                            if (controlListBoxSpecialTypes.Items.Count == 0)
                            {
                                if (!m_isSchedTypeUpdate)
                                {
                                    AddSpecialSchedulesToTempCache();
                                }
                                else
                                {
                                    XmlNode node = m_tempCache.SelectSingleNode("descendant::StorageServerGroupObject[ID=\"" + m_ssgId + "\"]");
                                    if (node != null)
                                    {
                                        m_tempMngr.RemoveSsgFromTemp(m_ssgId, m_tempCache);
                                    }
                                    m_tempMngr.AddSsgToTemp(ssgId, m_tempCache, m_configClone);
                                }
                            }
                            // Runs only after the cache is filled, because both branches above
                            // read m_configClone as it was before this delete.
                            CreateSsgConfigClone(ssgId);
                            // The flag is cleared here, so it affects only a single delete.
                            m_isSchedTypeUpdate = false;
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// Adds the special schedules from config to the cache
        /// </summary>
        private void AddSpecialSchedulesToTempCache()
        {                            
            m_tempMngr.UpdateTempCache(m_tempCache, m_ssgId); //delete pdscheds from temp in this ssg if any            
            // The id counter restarts so that the ids CreateTempSchedId hands out for the rebuilt
            // cache begin fresh.
            m_tempMngr.ResetIdCounter();
            //retrieve schedules defined in config's clone for selected storageServerGroup
            XmlNode node = m_tempMngr.GetSsgConfigNode(m_configClone, m_ssgId);
            if (node != null)
            {
                XmlNodeList camNodeList = node.SelectNodes("descendant::CameraObject");
                if (camNodeList != null && camNodeList.Count > 0)
                {
                    foreach (XmlNode camNode in camNodeList)
                    {
                        // The camera id is the text of the first ID element below the camera node.
                        string camId = camNode.SelectSingleNode("descendant::ID").InnerText;
                        XmlNodeList schedNodeList = camNode.SelectNodes("descendant::ScheduleObject");
                        if (schedNodeList != null && schedNodeList.Count > 0)
                        {
                            foreach (XmlNode schedNode in schedNodeList)
                            {
                                XmlNode specialNode = schedNode.SelectSingleNode("descendant::Special");
                                string mode = schedNode.SelectSingleNode("descendant::RecordingModes").InnerText;
                                // A schedule is copied only when it has a Special element and a
                                // non-empty RecordingModes value; all others are skipped.
                                if (specialNode == null || string.IsNullOrEmpty(mode))
                                {
                                    continue;
                                }
                                

                                //for each item add temporary schedule item to temp cache
                                string schedId = m_tempMngr.CreateTempSchedId(camId);
                                // Builds a temp schedule item from the config node under the new
                                // temp id; a null result skips both the cache add and the grid
                                // item.
                                XmlNode schedItem = m_tempMngr.CreateTempSchedItemFromConfig(schedNode, m_ssgId, schedId, m_tempCache);
                                if (schedItem != null)
                                {
                                    m_tempMngr.AddScheduleToTempCache(schedItem, m_ssgId, camId, m_tempCache);
                                    // Each copied schedule also gets a grid item, so the camera
                                    // grids keep showing the schedules after their type is gone.
                                    AddSchedItemFromSchedObjNode(m_ssgId, camId, schedId);
                                }    
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Modifies the special day
        /// </summary>
        private void ModifySpecialDay(string ssgId, string specialId)
        {
            // Both ids are required; otherwise nothing happens.
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(specialId))
            {
                try
                {
                    XmlNode node = m_configMngr.GetSsgConfigNode(ssgId);
                    if (node != null)
                    {
                        // Only direct SpecialDayObject children of the group node are searched
                        // here, unlike the descendant search in AddSpecialDay.
                        XmlNode specialDayNode = node.SelectSingleNode("SpecialDayObject[ID='" + specialId + "']");
                        if (specialDayNode != null)
                        {
                            // The in-memory type is refreshed only if the config node, the group
                            // entry and the SpecialObject all exist.
                            int index = FindSsgSpecialSched(ssgId);
                            if (index != -1)
                            {
                                SsgSpecialSched ssgSpecialObj = (SsgSpecialSched)m_ssgSpecialList[index];
                                SpecialObject specialObj = GetSpecialObjectFromSsgList(ssgId, specialId);
                                if (specialObj != null)
                                {
                                    //modify name only if not empty
                                    XmlNode specialDayNameNode = specialDayNode.SelectSingleNode("SpecialDayName");
                                    if (specialDayNameNode != null && !string.IsNullOrEmpty(specialDayNameNode.InnerText))
                                    {
                                        specialObj.SpecialName = specialDayNameNode.InnerText;
                                        // A rename can change the alphabetical position, so the
                                        // list is sorted again to keep it aligned with the list
                                        // box.
                                        ssgSpecialObj.SpecialObjectList.Sort(m_comparer);
                                    }
    
                                    // The date list is replaced as a whole by the Date elements
                                    // now in config. A type with no Date elements ends up with an
                                    // empty list, which is how a deleted date disappears.
                                    XmlNodeList dateNodeList = specialDayNode.SelectNodes("Date");
                                    if (dateNodeList != null)
                                    {
                                        if (specialObj.DateList != null && specialObj.DateList.Count > 0)
                                        {
                                            specialObj.DateList.Clear();
                                        }

                                        if (dateNodeList.Count > 0)
                                        {
                                            XmlNode node1 = null;
                                            // A default DateTime marks a failed conversion from
                                            // ConvertStringDateToDateTime; such dates are skipped
                                            // rather than added.
                                            DateTime nullDate = new DateTime();
                                            DateTime specialDate = nullDate;
                                            for (int x = 0; x < dateNodeList.Count; x++)
                                            {
                                                node1 = dateNodeList[x];
                                                if (node1 != null)
                                                {
                                                    specialDate = ConvertStringDateToDateTime(node1.InnerText);
                                                    if (specialDate != nullDate)
                                                    {
                                                        specialObj.AddDateToList(specialDate);
                                                    }
                                                }
                                            }
                                        }
                                    } 

                                    // The type list is rebuilt with this type selected, after its
                                    // name and dates have been updated.
                                    SetUpScheduleTypesList(ssgId, specialId);
                                }
                            }
                        }
                    }
                }
                catch { }
            }            
        }

        /// <summary>
        /// Remove Focus
        /// </summary>
        private void RemoveFocus()
        {
            // Clears the selections in the special schedule list and the special camera list, so
            // no item stays highlighted after an edit dialog closes.
            controlListBoxSchedSpecial.SelectedIndex = -1;
            controlListBoxCamerasSpecial.SelectedIndex = -1;
        }
       
        /// <summary>
        /// Opens the add scheduletype user control
        /// </summary>
        private void OnAddScheduleTypeClick(object sender, RoutedEventArgs e)
        {
            // The same dialog serves both add and rename; here its text box starts empty.
            AddScheduleType dialog = new AddScheduleType();
            dialog.Title = (string)Application.Current.FindResource("MsgEditScheduleType");
            dialog.Owner = this;
            dialog.Icon = Icon;
            if (dialog.ShowDialog() == true)
            {            
                // The wait cursor covers the config calls and is reset only inside this OK branch.
                Mouse.OverrideCursor = Cursors.Wait;

                m_tempMngr.ResetIdCounter();

                // The name is trimmed and checked for uniqueness in the group before anything is
                // written, so two types never share a name.
                string specialTypeStr = dialog.controlTextBoxSpecialType.Text.Trim();
                if (m_configMngr.IsSchedTypeUnique(m_ssgId, specialTypeStr))
                {
                    // The new type starts with no dates; dates are added later through
                    // AddDateToConfig.
                    Collection<string> dates = new Collection<string>(); //empty collection for special day object
                    string specialDayObjId = string.Empty;
                    // specialDayObjId receives the new id. The in-memory list and the UI change
                    // only when the config add succeeds and the id is non-empty.
                    if (m_configMngr.AddSpecialDay(m_ssgId, specialTypeStr, dates, ref specialDayObjId))
                    {
                        if (!string.IsNullOrEmpty(specialDayObjId))
                        {
                            AddSpecialDay(m_ssgId, specialDayObjId);
                        }
                    }
                }
                else
                {
                    string errorStr = (string)Application.Current.FindResource("MsgDuplicateScheduleTypeNameError");
                    MessageBox.Show(errorStr, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                Mouse.OverrideCursor = null;
            }
            // Runs whether the dialog was accepted or cancelled.
            RemoveFocus();
            ActivateWindows();
        }

        /// <summary>
        /// Find ScheduleType
        /// </summary>
        private int FindScheduleType(string name, ArrayList list)
        {
            // A linear search by exact, case-sensitive name. It returns the position in list or
            // -1; entries that are not SpecialObject never match.
            SpecialObject specialObject = null;
            for (int x = 0; x < list.Count; x++)
            {
                specialObject = list[x] as SpecialObject;
                if (specialObject != null && specialObject.SpecialName.Equals(name))
                {
                    return x;
                }
            }
            return -1;
        }

        /// <summary>
        /// Edits the schedule type name
        /// </summary>
        private void OnEditScheduleTypeClick(object sender, RoutedEventArgs e)
        {
            AddScheduleType dialog = new AddScheduleType();
            dialog.Title = (string)Application.Current.FindResource("MsgEditScheduleType");
            // Items in the type list box are plain strings holding the names.
            string oldName = (string)controlListBoxSpecialTypes.SelectedItem;
            dialog.controlTextBoxSpecialType.Text = oldName;
            dialog.Owner = this;
            if (dialog.ShowDialog() == true)
            {
                string newSchedType = dialog.controlTextBoxSpecialType.Text.Trim();
                // The trimmed new name is compared with the old one; when nothing changed, the
                // method returns early and RemoveFocus is skipped.
                if (newSchedType == oldName)
                {
                    //do nothing if no change in name
                    return;
                }
                // The uniqueness check runs before any config change, so a rename to an existing
                // name only shows a warning.
                if (m_configMngr.IsSchedTypeUnique(m_ssgId, newSchedType))
                {
                    //this should always return non-negative value, as the selected item would always be in the list
                    int index = FindSsgSpecialSched(m_ssgId);
                    int selectedIndex = controlListBoxSpecialTypes.SelectedIndex; //should not return -1                    
                    if (index != -1 && selectedIndex != -1)
                    {
                        SsgSpecialSched ssgSpecialObj = (SsgSpecialSched)m_ssgSpecialList[index];
                        // The list box SelectedIndex is used directly as an index into
                        // SpecialObjectList, which works because both are kept in the same sorted
                        // order.
                        string specialId = ((SpecialObject)ssgSpecialObj.SpecialObjectList[selectedIndex]).SpecialId;                   

                        XmlNode StorageServerGroupConfig = m_configMngr.GetSpecialDayObject(m_ssgId, specialId);
                        if (StorageServerGroupConfig != null)
                        {
                            // Only a copy is edited and handed to ModifyConfig; the in-memory type
                            // is refreshed through ModifySpecialDay only after the config manager
                            // reports success.
                            XmlNode clonedNode = StorageServerGroupConfig.Clone();
                            if (clonedNode != null)
                            {
                                XmlNode specialDayName = clonedNode.SelectSingleNode("SpecialDayName");
                                if (specialDayName != null)
                                {
                                    specialDayName.InnerText = newSchedType;                                    
                                    bool isSuccess = m_configMngr.ModifyConfig(m_ssgId, clonedNode);
                                    if (isSuccess)
                                    {
                                        ModifySpecialDay(m_ssgId, specialId);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    string errorStr = (string)Application.Current.FindResource("MsgDuplicateScheduleTypeNameError");
                    MessageBox.Show(errorStr, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            RemoveFocus();
        }

        /// <summary>
        /// Gets clone of the special day node
        /// </summary>
        private XmlNode GetSpecialObjectClone(string ssgId, string specialId)
        {
            // Returns a detached copy of the group's direct SpecialDayObject child with this id,
            // or null when either id is empty or no such node exists.
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(specialId))
            {
                XmlNode node = m_configMngr.GetSsgConfigNode(ssgId);
                if (node != null)
                {
                    XmlNode specialDayNode = node.SelectSingleNode("SpecialDayObject[ID='" + specialId + "']");
                    if (specialDayNode != null)
                    {
                        return specialDayNode.Clone();                        
                    }
                }
            }
            return null;
        }        

        /// <summary>
        /// Deletes a special day in the listbox
        /// </summary>
        private void OnDeleteScheduleTypeClick(object sender, RoutedEventArgs e)
        {
            // A type can only be deleted once all its dates are gone; otherwise a warning is shown
            // and nothing changes.
            if (controlListBoxSpecialDates.Items.Count != 0)
            {
                string deleteWarning = string.Format((string)Application.Current.FindResource("MsgCannotDeleteScheduleTypeWarning"));
                MessageBox.Show(deleteWarning, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                // Any existing cache entry for the group is removed first, so the copy appended
                // below is the only one.
                XmlNode node = m_tempCache.SelectSingleNode("descendant::StorageServerGroupObject[ID=\"" + m_ssgId + "\"]");
                if (node != null)
                {
                    m_tempMngr.RemoveSsgFromTemp(m_ssgId, m_tempCache); //delete schedules from temp cache
                }
                node = m_tempMngr.GetSsgConfigNode(m_configClone, m_ssgId);
                // The group's config from m_configClone is copied into a new Configuration element
                // under the cache's document element, which keeps its schedules in the temp cache.
                XmlNode ssgNode = m_tempCache.CreateElement("Configuration");
                ssgNode.InnerXml = node.Clone().InnerXml;
                m_tempCache.DocumentElement.AppendChild(ssgNode);

                // this should always return non-negative value, as the selected item would always be in the list
                int index = FindSsgSpecialSched(m_ssgId);
                // SelectedIndex is used as a direct index into SpecialObjectList, relying on the
                // two sharing the same sorted order.
                int selectedIndex = controlListBoxSpecialTypes.SelectedIndex; //should not return -1
                if (index != -1 && selectedIndex != -1)
                {
                    SsgSpecialSched ssgSpecialObj = (SsgSpecialSched)m_ssgSpecialList[index];
                    string specialId = ((SpecialObject)ssgSpecialObj.SpecialObjectList[selectedIndex]).SpecialId;
                    if (!string.IsNullOrEmpty(specialId))
                    {
                        //send request to cms to delete the selected special schedule
                        if (m_configMngr.DeleteSpecialDay(m_ssgId, specialId))
                        {
                            // The in-memory list and UI change only after the configuration delete
                            // succeeds.
                            DeleteSpecialDay(m_ssgId, specialId, false);
                        }
                    }
                }
                // Runs only on the delete path; the warning path leaves the selection as it was.
                RemoveFocus();
            }
        }
               
        /// <summary>
        /// Deletes special schedule items
        /// </summary>
        private void DeleteSpecialScheduleItems(Collection<RecordingScheduleItem> schedItemList)
        {
            RecordingScheduleItem schedItem;
            int index;
            CameraSchedule camSched = null;
            for (int x = 0; x < schedItemList.Count; x++)
            {
                schedItem = schedItemList[x];
                // The grid is looked up in m_camSchedListSpecial by the item's group and camera
                // ids; an item whose camera is not found is skipped.
                index = FindCamInList(schedItem.SsgId, schedItem.CamId, 1);
                if (index != -1)
                {
                    camSched = m_camSchedListSpecial[index];
                    camSched.controlGridSched.Children.Remove(schedItem);
                    // New delegate instances are passed to unregister. Delegates compare equal by
                    // target and method, so this removes the handlers registered the same way.
                    schedItem.UnregisterForEditSched(new ViewerUIUtilities.EditScheduleCallback(EditSchedFromContextMenu));
                    schedItem.UnregisterForDeleteSched(new ViewerUIUtilities.DeleteScheduleCallback(DeleteSchedFromContextMenu));
                    schedItem.DeleteEventHandlers();
                }
            }
            // Only the grid of the last camera handled in the loop is checked; when it has no
            // children left, the special selection is cleared.
            if (camSched != null && camSched.controlGridSched.Children.Count == 0)
            {
                m_selectedItemsSpecial.Clear();
            }
        }

        /// <summary>
        /// Deletes normal schedule items
        /// </summary>
        private void DeleteNormalScheduleItems(Collection<RecordingScheduleItem> schedItemList, int index)
        {
            // Every item is removed from the same grid, m_camSchedListNormal[index]; with an index
            // of -1 nothing is removed.
            RecordingScheduleItem schedItem;
            CameraSchedule camSched = null;
            for (int x = 0; x < schedItemList.Count; x++)
            {
                schedItem = schedItemList[x];
                if (index != -1)
                {
                    camSched = m_camSchedListNormal[index];
                    camSched.controlGridSched.Children.Remove(schedItem);
                    schedItem.UnregisterForEditSched(new ViewerUIUtilities.EditScheduleCallback(EditSchedFromContextMenu));
                    schedItem.UnregisterForDeleteSched(new ViewerUIUtilities.DeleteScheduleCallback(DeleteSchedFromContextMenu));
                    schedItem.DeleteEventHandlers();
                }
            }
        }

        /// <summary>
        /// Adds a specialday to config
        /// </summary>
        /// <param name="date">The DateTime to be added</param>
        /// <param name="ssgIndex">The index of ssgSpecialObject</param>
        private void AddDateToConfig(DateTime date, int ssgIndex)
        {
            SsgSpecialSched ssgSpecialObj = (SsgSpecialSched)m_ssgSpecialList[ssgIndex];
            // The target type is whichever type is selected in the list box, so a selection must
            // exist when this runs.
            SpecialObject specialDayObj = GetSpecialObjectFromSsgList(m_ssgId, ((SpecialObject)ssgSpecialObj.SpecialObjectList[controlListBoxSpecialTypes.SelectedIndex]).SpecialId);
            // XmlConvert with Unspecified mode gives text beginning with the date as yyyy-MM-dd
            // followed by the time; the first 10 characters keep only the date, which is the form
            // stored in Date elements and matched by DeleteDateNode.
            string dateStr = XmlConvert.ToString(date, XmlDateTimeSerializationMode.Unspecified).Substring(0, 10);
            if (!string.IsNullOrEmpty(dateStr))
            {
                //if date not in specialschedule, add new specialday object. else, show a warning
                if (!specialDayObj.IsDateInSpecialSched(date))
                {
                    //if nothing has been selected check for duplicates
                    SpecialObject otherSpecialObj = null;
                    // This scans every type in the group; since the selected type was ruled out
                    // above, any match is another type, returned in otherSpecialObj.
                    if (!IsDateInOtherSpecialScheds(ssgSpecialObj, date, ref otherSpecialObj))
                    {
                        //add new specialday object to target cms
                        string specialObjId = ((SpecialObject)ssgSpecialObj.SpecialObjectList[controlListBoxSpecialTypes.SelectedIndex]).SpecialId;
                        XmlNode node = m_configMngr.GetSpecialDayObject(m_ssgId, specialObjId);
                        if (node != null)
                        {
                            XmlNode clonedNode = node.Clone();
                            // The Date element is appended as text to a copy of the type node, and
                            // the whole node is sent to ModifyConfig; ModifySpecialDay then
                            // reloads the date list from config.
                            clonedNode.InnerXml = clonedNode.InnerXml + "<Date>" + dateStr + "</Date>";
                            if (m_configMngr.ModifyConfig(m_ssgId, clonedNode))
                            {
                                ModifySpecialDay(m_ssgId, specialObjId);
                            }
                        }
                    }
                    else
                    {
                        //date is already in another schedule type, notify user. if yes, then remove from other schedule type
                        string daysStr = string.Format((string)Application.Current.FindResource("MsgTooManyDaysAssignedToASpecialDayScheduleWarning"), otherSpecialObj.SpecialName);
                        MessageBoxResult result = MessageBox.Show(daysStr, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                        // Yes moves the date: it is removed from the other type first, then added
                        // to the selected one, so no date is left in two types.
                        if (result == MessageBoxResult.Yes)
                        {
                            //add new specialday object to target cms
                            string specialObjId = ((SpecialObject)ssgSpecialObj.SpecialObjectList[controlListBoxSpecialTypes.SelectedIndex]).SpecialId;                           
                            //delete date in other cms if any
                            XmlNode node = m_configMngr.GetSpecialDayObject(m_ssgId, otherSpecialObj.SpecialId);
                            if (node != null)
                            {
                                XmlNode clonedNode = node.Clone();
                                // If the date is not found in the other type's copy, that type's
                                // config is not updated, but the add to the selected type below
                                // still runs.
                                if (DeleteDateNode(clonedNode, dateStr))
                                {
                                    if (m_configMngr.ModifyConfig(m_ssgId, clonedNode))
                                    {
                                        ModifySpecialDay(m_ssgId, otherSpecialObj.SpecialId);
                                    }
                                }
                            }

                            node = m_configMngr.GetSpecialDayObject(m_ssgId, specialObjId);
                            if (node != null)
                            {
                                XmlNode clonedNode = node.Clone();
                                clonedNode.InnerXml = clonedNode.InnerXml + "<Date>" + dateStr + "</Date>";
                                if (m_configMngr.ModifyConfig(m_ssgId, clonedNode))
                                {
                                    ModifySpecialDay(m_ssgId, specialObjId);
                                }
                            }
                        }
                    }
                }
                else
                {
                    //duplicate error
                    string errorStr = (string)Application.Current.FindResource("MsgDuplicateDayError");
                    MessageBox.Show(errorStr, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }
        }

        /// <summary>
        /// Adds a date to the list
        /// </summary>
        private void OnAddDateClick(object sender, RoutedEventArgs e)
        {
            SelectDate dialog = new SelectDate();
            dialog.Icon = Icon;
            dialog.Owner = this;
            if (dialog.ShowDialog() == true)
            {
                // The time part is dropped, so dates are compared and displayed by day alone.
                DateTime selectDate = dialog.controlFormsMonthCalendar.SelectionStart;
                selectDate = new DateTime(selectDate.Year, selectDate.Month, selectDate.Day);
                // A date outside the range set by UIConstants is ignored with no message.
                if ((selectDate < UIConstants.SelDateMinimumDateTime) || (selectDate > UIConstants.SelDateMaximumDateTime))
                {
                    return;
                }
                int index = FindSsgSpecialSched(m_ssgId);
                if (index != -1)
                {
                    // With no type selected, the date is kept only in the list box and is not
                    // written to config; AddDatesFromUIToConfig pushes these dates into the first
                    // type when it is created.
                    if (controlListBoxSpecialTypes.SelectedIndex == -1)
                    {
                        //default schedule type, existing special dates are not checked for duplication
                        DateTime nowDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                        bool isDuplicate = false;

                        TimeSpan t_span = selectDate - nowDateTime;
                        TextBlock textBlock = new TextBlock();
                        textBlock.Text = selectDate.ToLongDateString();
                        textBlock.Tag = selectDate; //assign datetime tag to textbox;
                        if (t_span.CompareTo(TimeSpan.Zero) < 0)
                        {
                            textBlock.FontStyle = FontStyles.Italic;
                            textBlock.Foreground = Brushes.Gray;
                        }

                        foreach (TextBlock tBlock in controlListBoxSpecialDates.Items)
                        {
                            // Duplicates are detected by comparing the displayed long-date text,
                            // which is the same for the same day.
                            if (tBlock.Text == textBlock.Text)
                            {
                                string errorStr = Application.Current.FindResource("MsgDuplicateDayError").ToString();
                                MessageBox.Show(errorStr, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Stop);
                                isDuplicate = true;
                                break;
                            }
                        }

                        if (!isDuplicate)
                        {
                            controlListBoxSpecialDates.Items.Add(textBlock);
                            controlButtonDelete003.IsEnabled = true;

                            //sort and read dates to new index
                            RefreshTempDateList();
                        }
                    }
                    else
                    {
                        // With a type selected, the date goes straight to config, where duplicate
                        // and conflict checks run.
                        AddDateToConfig(selectDate, index);
                    }
                }
            }
        }


        /// <summary>
        /// Re-sort and read datelist to new index
        /// </summary>
        private void RefreshTempDateList()
        {
            ArrayList dateList = new ArrayList();
            foreach (TextBlock tb in controlListBoxSpecialDates.Items)
            {
                // The list is rebuilt from the displayed text parsed back with Convert.ToDateTime,
                // so the Tag values are recreated from that text.
                dateList.Add(Convert.ToDateTime(tb.Text));
            }
            // The ArrayList holds only DateTime values, so Sort orders them chronologically.
            dateList.Sort();
            controlListBoxSpecialDates.Items.Clear();

            DateTime now;
            TimeSpan t_span;
            TextBlock textBlock;
            foreach (DateTime d in dateList)
            {
                now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                t_span = d - now;
                textBlock = new TextBlock();
                textBlock.Text = d.ToLongDateString();
                textBlock.Tag = d; //assign datetime tag to textbox
                // Dates before midnight today are styled gray and italic, matching OnAddDateClick.
                if (t_span.CompareTo(TimeSpan.Zero) < 0)
                {
                    textBlock.FontStyle = FontStyles.Italic;
                    textBlock.Foreground = Brushes.Gray;
                }
                controlListBoxSpecialDates.Items.Add(textBlock);
                // The selection is reset to the first item on each pass, so the color check below
                // always looks at the first date, and the first date ends up selected.
                controlListBoxSpecialDates.SelectedIndex = 0;

                if (((TextBlock)controlListBoxSpecialDates.SelectedItem).Foreground != Brushes.Gray)
                {
                    ((TextBlock)controlListBoxSpecialDates.SelectedItem).Foreground = new SolidColorBrush(Colors.Black);
                }
            }
        }       

        /// <summary>
        /// Determines if item is header
        /// </summary>
        private bool IsCamItemHeader(XmlElement cameraItemElem)
        {
            // True only when the first Header element below the element has the exact text "true"
            // (case-sensitive); a null element or a missing Header gives false.
            bool result = false;
            if (cameraItemElem != null)
            {
                XmlNode headerNode = cameraItemElem.SelectSingleNode("descendant::Header");
                if (headerNode != null)
                {
                    result = string.Equals(headerNode.InnerText, "true");
                }
            }
            return result;
        }        

        /// <summary>
        /// Checks the list of schedule type if it contains the specified date
        /// </summary>
        /// <param name="ssgSpecialObj">The SsgSpecialSched object</param>
        /// <param name="date">The date</param>
        /// <param name="otherSpecialObj">specialday containing the date</param>
        private bool IsDateInOtherSpecialScheds(SsgSpecialSched ssgSpecialObj, DateTime date, ref SpecialObject otherSpecialObj)
        {
            // Returns on the first type in sorted order that holds the date. otherSpecialObj is
            // set only on a match and left untouched otherwise.
            SpecialObject specialObj = null;
            for (int x = 0; x < ssgSpecialObj.SpecialObjectList.Count; x++)
            {
                specialObj = ssgSpecialObj.SpecialObjectList[x] as SpecialObject;
                if (specialObj != null)
                {
                    if (specialObj.IsDateInSpecialSched(date))
                    {
                        //this enables us to inform user on date duplication
                        otherSpecialObj = specialObj;
                        return true;
                    }
                }                
            }
            return false;
        }

        /// <summary>
        /// Deletes the selected date in the listbox
        /// </summary>
        private void OnDeleteDateClick(object sender, RoutedEventArgs e)
        {
            m_isStringInvertedToWhite = true;
            // With a type selected, the date is removed from config; with none selected, the date
            // lives only in the list box and is removed there.
            if (controlListBoxSpecialTypes.SelectedIndex != -1)
            {
                //this should always return non-negative value, as the selected item would always be in the list
                int index = FindSsgSpecialSched(m_ssgId);
                TextBlock tb = controlListBoxSpecialDates.SelectedItem as TextBlock ;
                if (index != -1 && tb != null)
                {
                    SsgSpecialSched ssgSpecialObj = (SsgSpecialSched)m_ssgSpecialList[index];
                    // The Tag holds the DateTime set when the text block was created, so no
                    // parsing of the display text is needed here.
                    DateTime d = (DateTime)tb.Tag;
                    // Builds the same yyyy-MM-dd key that AddDateToConfig writes, so
                    // DeleteDateNode can find the matching Date element.
                    string selItem = XmlConvert.ToString(d, XmlDateTimeSerializationMode.Unspecified).Substring(0, 10);
                    if (!string.IsNullOrEmpty(selItem))
                    {
                        //delete from config
                        string specialSchedId = ((SpecialObject)ssgSpecialObj.SpecialObjectList[controlListBoxSpecialTypes.SelectedIndex]).SpecialId;
                        XmlNode node = m_configMngr.GetSpecialDayObject(m_ssgId, specialSchedId);
                        if (node != null)
                        {
                            XmlNode clonedNode = node.Clone();
                            // Works on a copy; config changes only if the date was found and
                            // ModifyConfig accepts the node.
                            bool isSuccess = DeleteDateNode(clonedNode, selItem);
                            if (isSuccess)
                            {
                                if (m_configMngr.ModifyConfig(m_ssgId, clonedNode))
                                {
                                    ModifySpecialDay(m_ssgId, specialSchedId);                                
                                }
                                // An empty date list box at this point means the type has no dates
                                // left, so the cameras' weekly-schedule state is reset.
                                if (controlListBoxSpecialDates.Items.Count == 0)
                                {
                                    RemoveUseWeeklySchedule();
                                }
                            }
                        }                        
                    }
                }
            }
            else
            {
                // Removing the list box item is the whole delete, since the date was never written
                // to config.
                controlListBoxSpecialDates.Items.RemoveAt(controlListBoxSpecialDates.SelectedIndex);
                //refresh text color and italize
                if (controlListBoxSpecialDates.Items.Count > 0)
                {
                    // Rebuilding restyles the remaining dates and selects the first one.
                    RefreshTempDateList();
                }
            }
            RemoveFocus();
        }

        /// <summary>
        /// Clears visible items in the camera with weeklyschedule is checked
        /// </summary>
        private void RemoveUseWeeklySchedule()
        {
            // Acts on the selected type; with no id, nothing happens.
            string specialId = GetSpecialIdOfSelectedType();
            if (!string.IsNullOrEmpty(specialId))
            {
                // A single do-not-record item node is built once and reused for every camera
                // handled below.
                XmlNode xmlNode = m_configMngr.CreateDoNotRecordSchedItem(specialId);
                string schedId = string.Empty;
                foreach (CameraSchedule camSched in m_camSchedListSpecial)
                {
                    // Only cameras of the group currently shown are affected.
                    if (camSched.ssgId.Equals(m_ssgId))
                    {
                        if (!m_configMngr.HasSpecialSchedItem(camSched.ssgId, camSched.camId, specialId, true))
                        {
                            // For a camera with no special schedule item of this type, the weekly
                            // toggle is unchecked and its grid cleared before a do-not-record item
                            // is added to config.
                            camSched.IsUseWeeklySchedChecked = false;
                            controlButtonUseWeeklySchedule.IsChecked = false;                           
                            camSched.controlGridSched.Children.Clear();
                            if (m_configMngr.AddSchedule(camSched.ssgId, camSched.camId, xmlNode, ref schedId))
                            {
                                // The button caption is reset only when the configuration manager
                                // returned a schedule id for the new item.
                                if (!string.IsNullOrEmpty(schedId))
                                {
                                    controlButtonUseWeeklySchedule.Content = (string)Application.Current.FindResource("MsgUseWeeklySchedule");
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
