/*
 * Drives the schedule-editing window: it connects to one or several cameras, waits for the camera
 * status callbacks, and only then fills the continuous-recording and plugin controls from the
 * cached camera settings. Each entry in the recording-type list box and each plugin user control
 * carries an object[] Tag, and the selection handler reads those Tags to decide which plugin panel
 * to show and which plugin id is current. Status and permission changes flow through OnStatus and
 * CameraStatusUpdate, which refresh m_isCamNotErrorUnlicensedDisabled and then enable or disable
 * the controls. Live frames arrive in OnReceivedFrame, are copied into m_oldestFrame under a lock
 * and are forwarded to the plugins. m_ssgId and m_camId must be set by AddScheduleItemToOneCamera
 * before the settings, permission and video calls that read them.
 */
using System;
using System.Collections.ObjectModel;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interop;
using System.Xml;
using VCM;
using VLM;
using VVM;
using IViewerInterface;
using Viewer.Interfaces;
using ViewerHostView;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for AddScheduleItem.xaml
    /// </summary>
    public sealed partial class AddScheduleItem : Window, IDisposable, IXmlDataInitializable<System.Xml.XmlNode>, IRecModeDataCollector<VCM_RecordingModes>, IModalProperty
    {
        #region Event Handler

        /// <summary>
        /// Handles the event when the continuous checkbox has changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnContinuousCheckBoxChanged(object sender, RoutedEventArgs e)
        {
            // Both controls are tested because this handler can fire during XAML loading, before
            // the named fields exist.
            if (controlCheckBoxContinuous != null && controlTabControlContinuous != null)
            {
                // IsChecked is a bool?, so this cast throws when the checkbox is indeterminate;
                // the controls here use only true and false.
                if ((bool)controlCheckBoxContinuous.IsChecked)
                {
                    // When streaming recording is already on, checking Continuous writes
                    // Streaming=True for the continuous mode into the settings cache, so the two
                    // settings stay consistent.
                    if (controlCheckBoxStreamingRec != null && controlCheckBoxStreamingRec.IsChecked == true)
                    {
                        m_camSettingsMngr.SetRecordingModeValueInCache(m_ssgId, m_camId, VCM_RecordingMode.Continuous, string.Empty, "Streaming", Boolean.TrueString);
                    }

                    // If the motion-detection SS mode is active, the check is undone and the
                    // method returns early, so the tab stays disabled and the two follow-up
                    // updates below are skipped.
                    if (CheckIfMotionDetectSSOn(0))
                    {
                        controlCheckBoxContinuous.IsChecked = false;
                        return;
                    }

                    // The continuous tab control is usable only while the checkbox is checked; the
                    // else branch keeps it disabled.
                    controlTabControlContinuous.IsEnabled = true;
                }
                else
                {
                    controlTabControlContinuous.IsEnabled = false;
                }

                //Enable/Disable Motion Detection Recording Check Box
                EnableDisableMotionDetectionRecording();

                //Check if Continuous and MotionDetectionSS Check Box both checked
                CheckIfContinuousAndSSMotionDetectionChecked();
            }
        }

        /// <summary>
        /// Changes the visibility of the plugin's record once control base on the value 
        /// selected on the recording time schedule listbox 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Only update UI when viewing one camera
            if (m_cameraList == null)
            {
                //Do nothing here
            }
            else if (m_cameraList.Count == 1)
            {
                //Get list box selection index
                int currLBItemIdx = controlListBoxRecordingTypes.SelectedIndex;

                //When previously selected item is unchecked, then set selection focus back to that item
                if (currLBItemIdx < 0)
                {
                    // A negative index means the previous selection was lost, for example when its
                    // item was unchecked, so the removed item is looked up again and reselected.
                    controlListBoxRecordingTypes.SelectedIndex = controlListBoxRecordingTypes.Items.IndexOf(e.RemovedItems[0]);
                }
                //Selected Continuous Recording Mode
                else if (currLBItemIdx == 0)
                {
                    //Collapse all plugin controls
                    CollapseOtherPluginControls(-1);

                    // Index 0 is the continuous mode: its tab is shown, the motion grid is hidden,
                    // and live video streaming to the plugin stops if it was running.
                    SetUIforRecording();
                    controlGridMotionRecMode.Visibility = Visibility.Hidden;
                    controlGridMotionRecMode.IsEnabled = false;

                    //Show adjustment plugin mode
                    controlGridPluginTargetPlacement.Visibility = Visibility.Visible;

                    // Stop Live Video when unchecked
                    if (m_isMotionDetectionSSVideoStarted)
                    {
                        // The send flag is cleared before the video is stopped, so no more frames
                        // are marked for sending while the stream shuts down.
                        m_isSendStream = false;
                        StopLiveVideo();
                    }
                }
                //Selected Motion Detection/Audio Detection/OtherPlugin => Stream Sender SS Motion Detection
                else 
                {
                    //Highlight plugin UI based on the current seleced listbox item
                    ListBoxItem checkedListBoxItem = controlListBoxRecordingTypes.Items[currLBItemIdx] as ListBoxItem;
                    // The motion sensor node decides below whether the camera-server entry stays
                    // visible in the detect-using combo box.
                    XmlNode motionSensorsNode = m_configMngr.GetMotionSensorsNode(m_ssgId, m_camId);

                    //Show adjustment plugin mode
                    controlGridPluginTargetPlacement.Visibility = Visibility.Visible;

                    //Hide Continuous Recording Modes settings
                    HideCollapseRecordingControls();

                    // Stays -1 when the dictionary has no entry for the current plugin id, because
                    // TryGetValue then writes the default 0 instead; see the lookup below.
                    double analysisFramerate = -1;

                    //Get parentUserControl and ceratendUserControl ids
                    int parentUserControlId = GetTagOfListBox(currLBItemIdx, 1);
                    // Tag slot 1 holds the camera-server plugin id and slot 2 holds the
                    // stream-sender plugin id; GetTagOfListBox returns -1 for a missing item or
                    // Tag.
                    int childUserControlId = GetTagOfListBox(currLBItemIdx, 2);

                    //We take the idx of the userControl according to the userControl idx
                    int displayedPluginPlacementIdx = GetDisplayedPluginType(currLBItemIdx, childUserControlId, parentUserControlId);

                    //Send permission command
                    SendCommandForPluginTabControl(IsListBoxItemChecked(checkedListBoxItem), parentUserControlId, childUserControlId);

                    //Enable or disable controls according to state of camera, license and permission for selected profile
                    EnableDisableControls(m_isCamNotErrorUnlicensedDisabled);

                    //Check if the current listbox item is enabled
                    if (parentUserControlId != -1 && childUserControlId != -1)
                    {
                        //Displays UI for Detecting Motion using selection.
                        controlGridMotionRecMode.Visibility = Visibility.Visible;
                        // The motion grid is shown only when both ids were found, that is when the
                        // item carries a valid Tag.
                        controlGridMotionRecMode.IsEnabled = true;

                        // With no motion sensor children, the camera-server option is hidden and
                        // the displayed placement is forced to OtherPlugin, whatever the Tag said.
                        if (motionSensorsNode.ChildNodes.Count > 0)
                        {
                            controlComboBoxItemCameraServer.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            controlComboBoxItemCameraServer.Visibility = Visibility.Collapsed;
                            // For example, a Tag with placement CSUIPlugin on a camera with zero
                            // motion sensors ends up showing the OtherPlugin placement.
                            displayedPluginPlacementIdx = (int)DisplayedPluginPlacement.OtherPlugin;
                        }

                        //Indicate the value change is caused by current function
                        m_isRecTypeSelectionChanged = true;

                        //Select the value for the Detect Motion Using comboBox according to current selection in listBox
                        controlComboBoxDetectUsing.SelectedIndex = displayedPluginPlacementIdx;

                        //Reset flag indicating the value change is caused by current function
                        m_isRecTypeSelectionChanged = false;

                        //Disable select targeting plugin if the checkbox is unchecked
                        if (IsListBoxItemChecked(checkedListBoxItem))
                        {
                            // Enable the controls again when check is available
                            controlComboBoxDetectUsing.IsEnabled = true;
                            // The label follows the combo box, so an unchecked plugin item leaves
                            // both greyed out while the item stays selected.
                            controlLabelDetectMotionUsing.IsEnabled = true;
                        }
                        else
                        {
                            // Disabled rather than hidden, so the user still sees which detection
                            // source belongs to the unchecked item.
                            controlComboBoxDetectUsing.IsEnabled = false;
                            controlLabelDetectMotionUsing.IsEnabled = false;
                        }
                    }

                    //Get placement idx of current plugin user control based on the selection in listbox
                    int currentPluginPlacementIdx = GetPlacementIdx(currLBItemIdx, displayedPluginPlacementIdx);

                    //Store the placement idx of the currently shown plugin
                    m_currentPluginShown = currentPluginPlacementIdx;

                    // If current listbox item is plugin type, force collapse the other controls except that plugin.
                    if (currLBItemIdx == 2 && currentPluginPlacementIdx == -1)
                    {
                        // For list index 2 with no placement found, placement 2 is used, so
                        // CollapseOtherPluginControls hides every panel except that one.
                        currentPluginPlacementIdx = 2;
                    }

                    //Show plugin control and hides other plugin controls
                    CollapseOtherPluginControls(currentPluginPlacementIdx);

                    //Get the current plugin id based in the plugin that the user selected
                    if (displayedPluginPlacementIdx == (int)DisplayedPluginPlacement.CSUIPlugin)
                    {
                        // A camera-server placement uses the id from Tag slot 1; any other
                        // placement uses the id from slot 2.
                        m_currentPluginId = parentUserControlId;
                    }
                    //Check plugin is other plugin type
                    else
                    {
                        // This id is the key into m_pluginSettingsAnalysisFramerates and is
                        // checked against -1 below.
                        m_currentPluginId = childUserControlId;
                    }

                    //Set the frame rate to current selected plugin.
                    m_pluginSettingsAnalysisFramerates.TryGetValue(m_currentPluginId, out analysisFramerate);
                    //Set plugin visibility
                    if (currentPluginPlacementIdx >= 0 && controlGridPluginTargetPlacement.Children.Count > currentPluginPlacementIdx)
                    {
                        // The bounds check keeps a placement index from outside the grid, such as
                        // -1, from indexing Children.
                        controlGridPluginTargetPlacement.Children[currentPluginPlacementIdx].Visibility = Visibility.Visible;
                    }

                    //Reset plugin filter label
                    SetPluginLabel(currLBItemIdx);

                    //Select item is not in the tab size if equals -1
                    if (m_currentPluginId == -1)
                    {
                        // A -1 plugin id means the item has no plugin, so frame rate and streaming
                        // are left unchanged.
                        return;
                    }

                    //Call SetFrameRate to set the frame rate and enable/disable the slider bar for Other Plugin list box.
                    if (displayedPluginPlacementIdx == (int)DisplayedPluginPlacement.OtherPlugin)
                    {
                        // Only OtherPlugin placements get live frames from here: the slider is set
                        // to the stored analysis rate and streaming starts before m_isSendStream
                        // is raised.
                        SetFrameRate(analysisFramerate);
                        StartStopVideoForMotionDetectionUsingSS();
                        // Set after the start call, so frames are flagged for sending only once
                        // the video path has been set up.
                        m_isSendStream = true;
                    }
                    else
                    {
                        //Stop Live Video when unchecked
                        if (m_isMotionDetectionSSVideoStarted)
                        {
                            // A camera-server placement needs no frames from this window, so a
                            // running stream is stopped.
                            m_isSendStream = false;
                            StopLiveVideo();
                        }
                    }
                }
            }
            else
            {
                // With several cameras selected, only the continuous recording UI is shown and no
                // plugin panel is touched.
                SetUIforRecording();
            }
        }

        #endregion Event Handler

        #region Support methods
        /// <summary>
        /// Add a custom tag to our listBox item to access when the callback method is triggered.
        /// </summary>
        /// <param name="targetlstBoxItem">Listbox item to update</param>
        private void AddListBoxItemTag(ListBoxItem targetlstBoxItem, int lstBoxItemIdx, int csId, int ssId, RecModeType pType)
        {
            // A null item is skipped silently, so callers need not check before tagging.
            if (targetlstBoxItem != null)
            {
                // Tag layout: [0] list index, [1] camera-server plugin id, [2] stream-sender
                // plugin id, [3] DisplayedPluginPlacement, [4] RecModeType; GetTagOfListBox and
                // SetListBoxItemTag rely on these slots.
                object[] lstItemData = new object[5];

                // Slots 0 to 2 are boxed ints; GetTagOfListBox unboxes them with an (int) cast, so
                // they must stay int.
                lstItemData[0] = lstBoxItemIdx;
                lstItemData[1] = csId;
                lstItemData[2] = ssId;

                //Check the camera server supports plugin and should have some runtime dlls and return.
                XmlNode motionSensorsNode = m_configMngr.GetMotionSensorsNode(m_ssgId, m_camId);

                //Check if camera server plugin is supported
                if (motionSensorsNode.ChildNodes.Count > 0 && csId != -1)
                {
                    // Example: with motion sensors present and csId 3, the placement is
                    // CSUIPlugin; with no sensors and ssId 5 it is OtherPlugin.
                    lstItemData[3] = (int)DisplayedPluginPlacement.CSUIPlugin;
                }
                //Check if plugin type is supported
                else if (ssId != -1)
                {
                    // Reached when there are no motion sensors or csId is -1, but a stream-sender
                    // id exists.
                    lstItemData[3] = (int)DisplayedPluginPlacement.OtherPlugin;
                }
                //There is no plugin type selected
                else
                {
                    // When both ids are -1, the placement falls back to CSUIPlugin.
                    lstItemData[3] = (int)DisplayedPluginPlacement.CSUIPlugin;
                }

                //Add plugin type property
                lstItemData[4] = pType;

                //Assign the value to the tag of the listbox item
                targetlstBoxItem.Tag = lstItemData;
            }
        }

        /// <summary>
        /// Add a custom tag to our userControl to access when the callback method is triggered.
        /// </summary>
        /// <param name="targetUserControl">UserControl to update item</param>
        private void AddUserControlTag(UserControl targetUserControl, int itemId, int lstBoxItemIdx, int parentChildIdx, int pluginId)
        {
            // Tag layout for plugin user controls: [0] item id, [1] list index, [2] parent/child
            // index, [3] plugin id; GetTagOfUserControl reads these slots by position.
            object[] userControlData = new object[4];
            // All four values are boxed ints, so the (int) cast in GetTagOfUserControl works for
            // any slot.
            userControlData[0] = itemId;
            userControlData[1] = lstBoxItemIdx;
            userControlData[2] = parentChildIdx;
            userControlData[3] = pluginId;

            // Assign the parent plugin userControl with its corresponding unique id.
            targetUserControl.Tag = userControlData;
        }

        /// <summary>
        /// Helper function, creates a ListBoxItem that displays a checkbox and textblock.
        /// </summary>
        /// <param name="name">The name of the listbox item</param>
        /// <returns>A ListBoxItem that displays a checkbox and textblock</returns>
        private ListBoxItem CreateListBoxItem( string name )
        {
            // Builds a plain checkbox-plus-label item with no event handlers, so checking it has
            // no side effect in this window.
            ListBoxItem item = new ListBoxItem();
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;

            // Form checkbox.
            CheckBox cb = new CheckBox();
            cb.VerticalAlignment = VerticalAlignment.Center;
            // Items always start unchecked; the checked state is applied later from the loaded
            // settings.
            cb.IsChecked = false;

            // Form label.
            TextBlock tb = new TextBlock();
            // The 4-pixel left margin separates the label text from the checkbox.
            tb.Margin = new Thickness( 4, 0, 0, 0 );
            // Added checkbox name cleanup
            tb.Text = ViewerUIUtilities.GetCheckboxPluginName( name );

            // Put checkbox and textblock in a listboxitem.
            panel.Children.Add( cb );
            // The checkbox must be child 0 and the TextBlock child 1, because
            // ShowHidePluginRecordingListModes reads Children[1] as the label.
            panel.Children.Add( tb );
            // Content is the StackPanel, which the label lookup casts back from item.Content.
            item.Content = panel;

            // The caller decides where to insert the item and tags it with AddListBoxItemTag.
            return item;
        }

        /// <summary>
        /// Helper function, creates a ListBoxItem that displays a checkbox and textblock.
        /// Attaches the checkbox to the tabcontrol's isEnabled event.
        /// </summary>
        /// <param name="name">The name of the listbox item</param>
        /// <param name="tabControl">Control to change when listbox item checked</param>
        /// <returns>A ListBoxItem that displays a checkbox and textblock</returns>
        private ListBoxItem CreateListBoxItem(string name, TabControl tabControl)
        {
            // The pieces are created by InitializeListBoxValues and assembled by SetListBoxItems,
            // so the binding can be attached to the checkbox before it is placed.
            ListBoxItem item;
            StackPanel panel;
            CheckBox checkBox;

            // Initialize values of the listboxitem
            InitializeListBoxValues(out item, out panel, out checkBox);

            // Set tabControl to check event
            Binding b = new Binding();
            // Binding the tab control's IsEnabled to the checkbox's IsChecked keeps the plugin tab
            // usable only while its item is checked, without extra code.
            b.Source = checkBox;
            b.Path = new PropertyPath("IsChecked");
            // The binding is one-way in effect: IsEnabled follows the checkbox, and nothing
            // changes the checkbox from the tab side.
            tabControl.SetBinding(TabControl.IsEnabledProperty, b);

            // Set event handler
            checkBox.Checked += new RoutedEventHandler(OnPluginChecked);
            // Checked and Unchecked share OnPluginChecked, so that handler must read the checkbox
            // state itself to tell the two apart.
            checkBox.Unchecked += new RoutedEventHandler(OnPluginChecked);

            // SetListBoxItems adds the label and puts the checkbox at child 0 and the label at
            // child 1.
            return SetListBoxItems(name, item, panel, checkBox);
        }

        /// <summary>
        /// Helper function, creates a ListBoxItem that displays a checkbox and textblock.
        /// Attaches the checkbox to the usercontrol's Visibility event.
        /// </summary>
        /// <param name="name">The name of the listbox item</param>
        /// <param name="userControl">Control to change when listbox item checked</param>
        /// <returns>A ListBoxItem that displays a checkbox and textblock</returns>
        private ListBoxItem CreateListBoxItem(string name, UserControl userControl)
        {
            // Same layout as the name-only overload, with OnPluginChecked wired to both checkbox
            // events.
            ListBoxItem item = new ListBoxItem();
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Horizontal;

            // Form checkbox.
            CheckBox cb = new CheckBox();
            cb.VerticalAlignment = VerticalAlignment.Center;
            // Starts unchecked, so OnPluginChecked is not raised until the state is first set to
            // true.
            cb.IsChecked = false;

            // Form label.
            TextBlock tb = new TextBlock();
            // Same margin and name cleanup as the other overloads, so all list items look alike.
            tb.Margin = new Thickness(4, 0, 0, 0);
            // Added checkbox name cleanup
            tb.Text = ViewerUIUtilities.GetCheckboxPluginName(name);

            // Set event handler
            cb.Checked += new RoutedEventHandler(OnPluginChecked);
            // Unchecked goes to the same handler as Checked, as in the TabControl overload.
            cb.Unchecked += new RoutedEventHandler(OnPluginChecked);

            // Put checkbox and textblock in a listboxitem.
            panel.Children.Add(cb);
            // Checkbox at child 0 and label at child 1, matching the other builders.
            panel.Children.Add(tb);
            item.Content = panel;

            // The item has no Tag yet; it needs AddListBoxItemTag before GetTagOfListBox can
            // return ids.
            return item;
        }

        /// <summary>
        /// Gets the tag value of the listbox item.
        /// </summary>
        /// <param name="lstBoxIdx">The listbox item index</param>
        /// <param name="tagIndex">The index within the tagged array to get value from</param>
        /// <returns>the value of the tag index</returns>
        private int GetTagOfListBox( int lstBoxIdx, int tagIndex )
        {
            // -1 is the "not found" result for a negative index, a non-ListBoxItem entry or a
            // missing or empty Tag array.
            int value = -1;

            // Only -1 is screened; other indexes are passed straight to Items, so callers must
            // stay in range.
            if (lstBoxIdx != -1)
            {
                // Items added directly as ListBoxItem objects are found here; any other item type
                // gives null and so -1.
                ListBoxItem listBoxItem = controlListBoxRecordingTypes.Items[lstBoxIdx] as ListBoxItem;

                if( listBoxItem != null )
                {
                    // The Tag is expected to be the object[] built by AddListBoxItemTag.
                    object[] value1 = listBoxItem.Tag as object[];

                    if( value1 != null )
                    {
                        if (value1.Length > 0)
                        {
                            // Unboxes the slot as int; slot 4 holds a RecModeType and is not read
                            // through this method.
                            value = (int)value1[tagIndex];
                        }
                    }
                }
            }
            // Example: for an item tagged with csId 3 and ssId -1, tagIndex 1 returns 3 and
            // tagIndex 2 returns -1.
            return value;
        }

        /// <summary>
        /// Gets the tag value of the grid plugin item.
        /// </summary>
        /// <param name="userControlIdx">The listbox item index</param>
        /// <param name="tagIndex">The index within the tagged array to get value from</param>
        /// <returns>the value of the tag index</returns>
        private int GetTagOfUserControl(int userControlIdx, int tagIndex)
        {
            // Same -1 convention as GetTagOfListBox, applied to the plugin placement grid.
            int value = -1;

            // The index refers to controlGridPluginTargetPlacement.Children, not to the list box.
            if (userControlIdx != -1)
            {
                // Children that are not UserControls, such as the TabControls used for
                // stream-sender plugins, yield -1.
                UserControl userControl = controlGridPluginTargetPlacement.Children[userControlIdx] as UserControl;

                if( userControl != null )
                {
                    // The Tag is expected to be the four-slot array built by AddUserControlTag.
                    object[] userControlValue = userControl.Tag as object[];

                    // A null array means the control was never tagged, and the -1 default is
                    // returned.
                    if (userControlValue != null)
                    {
                        if (userControlValue.Length > 0)
                        {
                            // Example: for a control tagged (7, 2, 0, 12), tagIndex 3 returns the
                            // plugin id 12.
                            value = (int)userControlValue[tagIndex];
                        }
                    }
                }
            }
            // Callers must treat -1 as "no such control or tag", as the list-box lookup does.
            return value;
        }

        /// <summary>
        /// Initializes a listbox item, content panel, and checkbox.
        /// </summary>
        /// <param name="rcdTypesItem">the resulting listbox item</param>
        /// <param name="contentPanel">the resulting content panel within the listbox item</param>
        /// <param name="chkBox">the resulting checkbox inside the content panel</param>
        private void InitializeListBoxValues( out ListBoxItem rcdTypesItem, out StackPanel contentPanel,
            out CheckBox chkBox)
        {
            // Out parameters let the TabControl overload attach its binding to the new checkbox
            // before assembly.
            rcdTypesItem = new ListBoxItem();
            // Horizontal orientation puts the checkbox and its label on one row.
            contentPanel = new StackPanel();
            // Set to horizontal alignment
            contentPanel.Orientation = Orientation.Horizontal;
            // Form checkbox.
            chkBox = new CheckBox();
            // Center checkbox
            chkBox.VerticalAlignment = VerticalAlignment.Center;
            // Put in unchecked state
            chkBox.IsChecked = false;
        }

        /// <summary>
        /// Sets the listbox item into position in a listbox
        /// </summary>
        /// <param name="name">the name of the plugin</param>
        /// <param name="rcdTypesItem">temporary listbox item</param>
        /// <param name="contentPanel">temp contentpanel</param>
        /// <param name="chkBox">temp checkbox</param>
        /// <returns>fully initialized, customized, listboxitem</returns>
        private ListBoxItem SetListBoxItems(string name, ListBoxItem rcdTypesItem, StackPanel contentPanel,
            CheckBox chkBox)
        {
            // Form label.
            TextBlock tb = new TextBlock();
            // The margin and name cleanup match the stand-alone CreateListBoxItem overloads.
            tb.Margin = new Thickness(4, 0, 0, 0);
            // GetCheckboxPluginName turns the raw plugin name into the text shown next to the
            // checkbox.
            tb.Text = ViewerUIUtilities.GetCheckboxPluginName(name);
            // Put checkbox and textblock in a listboxitem.

            // Place checkbox within content panel
            contentPanel.Children.Add(chkBox);
            // Place label within content panel
            contentPanel.Children.Add(tb);
            // Place content panel within listboxitem
            rcdTypesItem.Content = contentPanel;

            // Order of children is checkbox then label, which the label lookup by Children[1]
            // depends on.
            return rcdTypesItem;
        }

        /// <summary>
        /// Sets the listbox item tag to a new Value
        /// </summary>
        /// <param name="lbIndex">listbox index</param>
        /// <param name="tagIndexToSet">tag index</param>
        /// <param name="value">tag value</param>
        private void SetListBoxItemTag( int lbIndex, int tagIndexToSet, int value )
        {
            // The -1 guard mirrors GetTagOfListBox; an untagged item is left unchanged.
            if (lbIndex != -1)
            {
                // Looks up the item in controlListBoxRecordingTypes, the same list box
                // GetTagOfListBox reads.
                ListBoxItem lbItem = controlListBoxRecordingTypes.Items[lbIndex] as ListBoxItem;
                // Items that are not ListBoxItem objects are skipped silently.
                if (lbItem != null)
                {
                    // Only items that already have a Tag array are updated.
                    object[] tags = lbItem.Tag as object[];
                    if (tags != null)
                    {
                        // The array is changed in place, so the new value is visible through every
                        // reference to the same Tag.
                        tags[tagIndexToSet] = value;
                        // Reassigning the same array reference keeps the Tag pointing at the
                        // updated slots.
                        lbItem.Tag = tags;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the continuous tab and resets its description text from the application resource;
        /// used both for the continuous list item and for multi-camera editing.
        /// </summary>
        private void SetUIforRecording()
        {
            // Visibility is set here, while IsEnabled is handled by the continuous checkbox
            // handler.
            controlTabControlContinuous.Visibility = Visibility.Visible;
            // The text comes from the MsgContinuousRecording resource, so it follows the
            // application's resource dictionaries.
            controlTextBlockContinuousRecording002.Text = (string)Application.Current.FindResource("MsgContinuousRecording");
        }

        /// <summary>
        /// Shows or Hides listbox item if the camera Model is valid for that plugin
        /// </summary>
        private void ShowHidePluginRecordingListModes()
        {
            // Both capability checks are done once before the loop, then applied to every dynamic
            // list item.
            bool isVideoDetectSupported = IsPluginSupported("<vbc:CameraInfo xmlns:vbc=\"http://www.selnevel.com/ns/networkcamera/VBC\"><vbc:VideoAnalyticInfo/></vbc:CameraInfo>", "VideoAnalyticInfo");
            bool isAudioDetectSupported = IsPluginSupported("<vbc:CameraInfo xmlns:vbc=\"http://www.selnevel.com/ns/networkcamera/VBC\"><vbc:AudioDetectInfo/></vbc:CameraInfo>", "AudioDetect");

            // Static recording modes occupy the first list positions and are never hidden here.
            for (int index = m_numStaticRecModes + 1; index < controlListBoxRecordingTypes.Items.Count; index++)
            {
                // Each entry is read as a ListBoxItem; other item types are skipped.
                ListBoxItem listBoxItem = controlListBoxRecordingTypes.Items[index] as ListBoxItem;
                if (listBoxItem != null)
                {
                    // The label is found through the checkbox-plus-label StackPanel built by the
                    // CreateListBoxItem helpers.
                    StackPanel stackPanel = listBoxItem.Content as StackPanel;
                    if (stackPanel != null)
                    {
                        // Children[1] is the label TextBlock placed there by the item builders.
                        TextBlock textBlock = stackPanel.Children[1] as TextBlock;
                        // Only items whose label is one of the m_recModeIdx values are affected;
                        // other plugin items stay as they are.
                        if (m_recModeIdx.ContainsValue(textBlock.Text))
                        {
                            // Such an item is collapsed unless the camera supports both the video
                            // and the audio detection capability.
                            if (!isVideoDetectSupported || !isAudioDetectSupported)
                            {
                                // Collapsed, rather than Hidden, frees the row so the list closes
                                // up around the removed item.
                                listBoxItem.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the axis related plugin options and shows the other plugins
        /// </summary>
        /// <param name="pListItem"></param>
        private void ShowHideListBoxItem(ref ListBoxItem pListItem)
        {
            // A null reference is ignored; the item is passed by ref but never replaced.
            if (pListItem != null)
            {
                //Always show the other list item
                pListItem.Visibility = Visibility.Visible;

                //Check if the camera model is an axis camera, then just hide the listboxitem!
                if (m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId))
                {
                    // Hidden keeps the item's row in the list, unlike Collapsed.
                    pListItem.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Adds a CSUI Plugin user control to our avail list of UI modes.
        /// </summary>
        /// <param name="addInToAdd">mentaxstream component</param>
        /// <param name="cameraNode">camera node from configuration to retrieve the camera id</param>
        /// <param name="targetPlacementIdx">plugin target placement index</param>
        /// <param name="pUserControl">user control instance</param>
        private void AddCameraServerPluginUI(CSUIAddInHost addInToAdd, XmlNode cameraNode, ref int targetPlacementIdx, ref UserControl pUserControl)
        {
            // Both handlers hang off the host's settingsHandler event; CameraServerPlugin with
            // RemovePluginHandler unsubscribes the same pair.
            addInToAdd.settingsHandler += new EventHandler<DataChangedEventArgs>(OnAdvancedPluginUISettingsClick);

            // start to handle self-admin data change event
            addInToAdd.settingsHandler += new EventHandler<DataChangedEventArgs>(OnEnableDisableMotionDetectSS);

            //Add usercontrol hidden if it is not null.
            if (pUserControl != null)
            {
                // Panel.Children.Add returns the new child's index, which becomes the plugin's
                // placement index; when the control is null, targetPlacementIdx keeps the caller's
                // value.
                targetPlacementIdx = controlGridPluginTargetPlacement.Children.Add(pUserControl);
                // Every plugin control starts hidden; CollapseOtherPluginControls and the
                // selection handler show one at a time.
                pUserControl.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Zero cameras leaves everything unconnected; one camera takes the single-camera path that
        /// also sets m_ssgId and m_camId.
        /// </summary>
        private void AddScheduleItemToListOfCameras()
        {
            // Several cameras are connected through the per-camera callbacks in
            // m_multiCamCallback.
            if (m_cameraList.Count > 1)
            {
                // The multi-camera path does not set m_ssgId or m_camId.
                ConnectMultipleCameras(m_cameraList);
            }
            else if (m_cameraList.Count == 1)
            {
                // One camera uses the shared m_cameraCallback and fills in the ids the rest of the
                // window depends on.
                AddScheduleItemToOneCamera(m_cameraList[0]);
            }
        }

        /// <summary>
        /// Connects each selected camera and collects its settings, then works out whether any of
        /// them supports audio.
        /// </summary>
        private void ConnectMultipleCameras(Collection<XmlNode> cameraList)
        {
            // The ids are reassigned on every pass, so they hold only the last camera's values
            // after the loop.
            string ssgId = string.Empty;
            string camId = string.Empty;
            // Failures are collected and logged once after the loop rather than per camera.
            StringBuilder connectionFailedErrors = new StringBuilder();

            // Iterates m_cameraList and indexes m_multiCamCallback with the same i, so that array
            // needs at least one entry per camera.
            for (int i = 0; i < m_cameraList.Count; i++)
            {
                // An empty string comes back when the camera node lacks the expected ancestor or
                // ID elements.
                ssgId = GetSSGIdForCam(m_cameraList[i]);
                camId = GetCamId(m_cameraList[i]);

                // Connect to camera and save off the callbacks
                if (!m_videoMngr.ConnectToCamera(ssgId, camId, m_multiCamCallback[i]))
                {
                    // Each failure adds a " (ssgId, camId) " line to the error message.
                    connectionFailedErrors.AppendLine(" (" + ssgId + ", " + camId + ") ");
                }
                // Settings are fetched even when the connection attempt failed.
                GetMultiCamSettings(ssgId, camId);
            }

            // Log the camera connection errors if any
            VLM_LogMngr.GetInstance().LogIf(connectionFailedErrors.Length > 0, VLM_LogLevel.Error, "Failed to connect multiple cameras: " + connectionFailedErrors);

            // Figure out if any of the cameras support audio
            m_isAudioSupported = IsAudioSupportedForMulti();
        }

        /// <summary>
        /// Stores the camera's ids in m_camId and m_ssgId, which the permission, audio, settings
        /// and status methods all read afterwards.
        /// </summary>
        private void AddScheduleItemToOneCamera(XmlNode camera)
        {
            // Get cam Id
            m_camId = GetCamId(camera);

            // Detect server Id
            m_ssgId = GetSSGIdForCam(camera);

            // Determine if controls permissions is allowed
            m_isControlCamerasPermitted = VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_ssgId, m_camId, VCM_PermissionType.Control);

            //Determine the camera audio is supported
            // enable the audio checkbox only if the camera audio is supported
            m_isAudioSupported = IsAudioSupported(m_ssgId, m_camId);

            // Connect camera, ensure connection was issued succesfully
            bool result = m_videoMngr.ConnectToCamera(m_ssgId, m_camId, m_cameraCallback);
            // A failed connection is only logged; the window stays open and waits for status
            // callbacks that may then report the problem.
            VLM_LogMngr.GetInstance().LogIf(!result, VLM_LogLevel.Error, "Failed to connect to camera (" + m_ssgId + ", " + m_camId + ")");
        }

        // Gets the Server Id for the camera
        private string GetSSGIdForCam(XmlNode camera)
        {
            // Returns an empty string whenever any node on the path is missing or the ID text is
            // empty.
            string ssgId = string.Empty;

            if (camera != null)
            {
                // The XPath ancestor axis finds the nearest enclosing Configuration element, whose
                // StorageServerGroupObject/ID gives the server group id.
                XmlNode storageServerGroupNode = camera.SelectSingleNode("ancestor::Configuration");
                if (storageServerGroupNode != null)
                {
                    // The StorageServerGroupObject child is read from the Configuration element,
                    // not from the camera node.
                    XmlNode storageServerGroupObjectNode = storageServerGroupNode.SelectSingleNode("StorageServerGroupObject");
                    if (storageServerGroupObjectNode != null)
                    {
                        // Empty ID text is treated like a missing node and keeps the empty
                        // default.
                        XmlNode ssgIdNode = storageServerGroupObjectNode.SelectSingleNode("ID");
                        if (ssgIdNode != null && !string.IsNullOrEmpty(ssgIdNode.InnerText))
                        {
                            // The text is used as stored, with no trimming.
                            ssgId = ssgIdNode.InnerText;
                        }
                    }
                }
            }

            // Callers such as InitializeDataForInit treat an empty id as "do not load settings".
            return ssgId;
        }

        // Gets the Id of the camera
        private string GetCamId(XmlNode camera)
        {
            // Same empty-string convention as GetSSGIdForCam.
            string camId = string.Empty;

            if (camera != null)
            {
                // The ID child is read directly under the camera node.
                XmlNode camIdNode = camera.SelectSingleNode("ID");
                // Empty ID text also yields the empty default.
                if (camIdNode != null && !string.IsNullOrEmpty(camIdNode.InnerText))
                {
                    // The ID text is kept as stored.
                    camId = camIdNode.InnerText;
                }
            }

            // An empty camera id makes GetCameraSettings skip its polling loop.
            return camId;
        }

        // Gets the camera status
        private string GetCamStatus(XmlNode camera)
        {
            // Returns an empty string when the node path is missing or the status text is empty.
            string camStatus = string.Empty;

            // A null camera node skips straight to the empty result.
            if (camera != null)
            {
                // The status text sits at CameraStatusObject/CameraStatus under the camera node.
                XmlNode camStatusObjectNode = camera.SelectSingleNode("CameraStatusObject");
                if (camStatusObjectNode != null)
                {
                    // CameraStatus is read from inside CameraStatusObject.
                    XmlNode camStatusNode = camStatusObjectNode.SelectSingleNode("CameraStatus");
                    // Empty status text keeps the empty default.
                    if (camStatusNode != null && !string.IsNullOrEmpty(camStatusNode.InnerText))
                    {
                        // The status is returned as raw text and not parsed into
                        // VCM_CameraStatusType.
                        camStatus = camStatusNode.InnerText;
                    }
                }
            }

            // Callers get either the stored status text or an empty string.
            return camStatus;
        }

        /// <summary>
        /// Status updates for other cameras are ignored; only the camera this window edits is
        /// handled.
        /// </summary>
        private void CameraStatusUpdate(string ssgId, string camId, VCM_CameraStatusType camStatus)
        {
            // Compares against the ids set by AddScheduleItemToOneCamera, so in multi-camera mode,
            // where they are not set, updates for the listed cameras do not match.
            if (m_ssgId == ssgId && m_camId == camId)
            {
                // The status-based flag is set first and then forced to false when Video
                // permission is missing, so both checks must pass to keep the controls enabled.
                m_isCamNotErrorUnlicensedDisabled = m_configMngr.CheckCamBasedOnStatusType(camStatus);
                //Check if permission settings is valid
                if (!m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM_PermissionType.LiveViewing))
                {
                    // A camera without Video permission is treated like one in a disabled status.
                    m_isCamNotErrorUnlicensedDisabled = false;
                }
                //Check if the Camera Flag for EditSchedule is enabled
                if (VCM_ConfigMngr.GetInstance().GetCameraFlagStatus)
                {
                    //Setup video and hook event for plugins
                    SetupVideoForPlugins();

                    //Start sending stream of image to motion detection SS plugin
                    StartStopVideoForMotionDetectionUsingSS();
                }

                //Check if camera is available to disable the Streaming Recording controls
                bool isAlive = m_configMngr.IsCameraAlive(m_ssgId, m_camId);
                // Only a dead camera triggers the disabling here; a live one leaves the controls
                // as the other paths set them.
                if (!isAlive)
                {
                    // This also sets m_DisabledBasedOnCameraStatus, which makes later
                    // CameraTypeStatus events disable the UI again instead of re-enabling it.
                    DisableContinuousAndPluginUI(isAlive);
                }
            }
        }

        /// <summary>
        /// Disables Continuous and Plugin UI Controls base on the camera status change
        /// </summary>
        /// <param name="isAlive">false: Disables Continuous UI Controls, true: enables Continuous UI controls base on ?</param>
        private void DisableContinuousAndPluginUI(bool isAlive)
        {
            // Set before the controls are disabled; OnStatus reads it to keep the UI disabled on
            // later camera-type events.
            m_DisabledBasedOnCameraStatus = true;

            //Disable continuous recording controls
            DisableContinuousControls(isAlive);

            // Disables Steam Sender SS plugin control, when the camera is off or sleeping
            EnableDisablePluginControls("<DisablePluginControls/>");

            // The recording-type list and the continuous controls are disabled one by one in
            // addition to DisableContinuousControls.
            controlListBoxRecordingTypes.IsEnabled = false;
            controlCheckBoxStreamingRec.IsEnabled = false;
            // The audio checkbox is disabled together with streaming recording, even for cameras
            // that support audio.
            controlCheckBoxAudioContinuous.IsEnabled = false;
            // The detect-using combo box and the Advanced button also stop working until the
            // window is reopened or the controls are re-enabled.
            controlComboBoxDetectUsing.IsEnabled = false;
            controlButtonAdvanced.IsEnabled = false;

            // The continuous tab control is disabled separately from the checkbox that normally
            // drives it.
            controlTabControlContinuous.IsEnabled = false;
           
            //Disable Motion Detection With Stream Sender SS
            if (m_motionSSTab != null)
            {
                // Every tab of the motion SS tab control has its inner grid disabled, not only the
                // first one.
                for (int i = 0; i < m_motionSSTab.Items.Count; i++)
                {
                    // Tabs that are not RecordingSettingsTabItem are left untouched.
                    RecordingSettingsTabItem tabItem = m_motionSSTab.Items[i] as RecordingSettingsTabItem;
                    if (tabItem != null)
                    {
                        // Disabling controlGrid001 disables all the recording settings inside that
                        // tab.
                        tabItem.controlGrid001.IsEnabled = false;
                    }
                }
            }

            // The optional callback runs last, after all local controls are disabled.
            if (m_disableControlsNotConnectedCallback != null)
            {
                // Whoever set m_disableControlsNotConnectedCallback gets to react once the local
                // controls are already off.
                m_disableControlsNotConnectedCallback();
            }
        }
        /// <summary>
        /// Changes the frame rate of the live video for every plugin.
        /// </summary>
        /// <param name="frameRate">the new analysis frame rate</param>
        private void ChangeFrameRate(double frameRate)
        {
            // Zero and negative rates are ignored, leaving both m_frameRate and the live stream
            // unchanged.
            if (frameRate > 0)
            {
                // The rate is stored before the video call, so m_frameRate holds the requested
                // rate even if the change fails.
                m_frameRate = frameRate;

                // Default
                int colorMode = -1;
                // The model string decides the color mode argument: for the two model strings
                // compared here it stays -1, for every other model it is 0.
                string camModel = m_videoMngr.GetCamModel(m_ssgId, m_camId);
                if ((String.Compare(camModel, "Selnevel VB-C300NA") != 0)
                    && (String.Compare(camModel, "Selnevel VB-C300PA") != 0))
                {
                    // Every other model gets color mode 0.
                    colorMode = 0;
                }

                // The rate is passed in thousandths, for example 2.5 frames per second becomes
                // 2500 and 0.5 becomes 500.
                m_videoMngr.ChangeLiveVideoFrameRateOrResolution(m_ssgId, m_camId, "-1", (int)(m_frameRate * 1000), colorMode);
            }
        }
        /// <summary>
        /// Processes the AddInHost instance by the specified PluginAction:
        /// PluginAction.DisableEnablePluginControl -> sends command to the add-in
        /// PluginAction.RemovePluginHandler -> removes add-in listener
        /// </summary>
        /// <param name="addInHost">mentaxstream component or an internal plugin component</param>
        /// <param name="cmd">the input command</param>
        /// <param name="flag">the action</param>
        private void CameraServerPlugin(AddInHost addInHost, string cmd, PluginAction flag)
        {
            // The host is cast to CSUIAddInHost before either action is applied.
            CSUIAddInHost csHost = (CSUIAddInHost)addInHost;
            if (csHost != null)
            {
                // DisableEnablePluginControl forwards the command string, such as
                // "<DisablePluginControls/>", to the plugin.
                if (flag == PluginAction.DisableEnablePluginControl)
                {
                    // The command text is passed to the plugin unchanged.
                    csHost.SendCommand(cmd);
                }
                else if (flag == PluginAction.RemovePluginHandler)
                {
                    // Removal with new delegate instances works because C# delegates compare equal
                    // by target and method; both handlers added in AddCameraServerPluginUI are
                    // removed.
                    csHost.settingsHandler -= new EventHandler<ViewerHostView.DataChangedEventArgs>(OnAdvancedPluginUISettingsClick);
                    csHost.settingsHandler -= new EventHandler<ViewerHostView.DataChangedEventArgs>(OnEnableDisableMotionDetectSS);
                    // The host is destroyed only after its handlers are removed, so no settings
                    // event reaches this window afterwards.
                    csHost.Destroy();
                }
            }
        }

        private XmlDocument GetCameraSettings( string ssgId, string camId )
        {
            // Stays null when either id is empty or no settings arrive within the wait limit.
            XmlDocument camSettDoc = null;

            // Get cam settings from cache manager
            int cnt = 0;
            // max time to wait till recording profile received
            int timeToWait = 100;
            // 10 seconds
            int maxTimeToWait = 10000;
            // Empty ids skip the wait entirely, which happens in multi-camera mode where m_ssgId
            // and m_camId are not set.
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId))
            {
                // Polls the settings cache every 100 ms on the calling thread, blocking it up to
                // 10 s.
                while (camSettDoc == null)
                {
                    // Each pass asks the cache again, since the recording profile may arrive after
                    // the camera connects.
                    camSettDoc = m_camSettingsMngr.GetCameraSettingsForInit(ssgId, camId);
                    if (camSettDoc == null)
                    {
                        // Each failed attempt sleeps 100 ms and adds 100 to cnt.
                        Thread.Sleep(timeToWait);
                        cnt = cnt + timeToWait;
                        // cnt reaches exactly 10000 after 100 failed attempts, so the equality
                        // test ends the loop and null is returned.
                        if (cnt == maxTimeToWait) break;
                    }
                    else break;
                }
            }
            // Callers must handle null, as InitData does by disabling the controls.
            return camSettDoc;
        }
        /// <summary>
        /// Gets the default camera settings for a specific camera id and server id
        /// </summary>
        /// <returns>Camera Settings as string</returns>
        private string GetDefaultCamSettings()
        {
            // Asks the settings manager for the default settings of the current camera as an
            // XmlDocument.
            XmlDocument camSettDoc = null;
            // The "<DefaultCameraSettings/>" request is turned into a settings document for
            // m_ssgId and m_camId.
            camSettDoc = m_camSettingsMngr.TransformToCameraSettingsInfo(m_ssgId, m_camId, "<DefaultCameraSettings/>");
            // A null document gives a null result, not an empty string.
            if (camSettDoc != null)
            {
                // Only the inner XML of the root element is kept and rewrapped in a CameraSettings
                // element.
                return string.Format("<CameraSettings>{0}</CameraSettings>", camSettDoc.DocumentElement.InnerXml);
            }

            // Callers must check for null before using the result.
            return null;
        }

        /// <summary>
        /// Order matters: the settings document is loaded first, because the compare, continuous
        /// and plugin initialisers all read m_camSettDocForInit.
        /// </summary>
        private void InitData()
        {
            // May block up to 10 s while waiting for the settings cache.
            m_camSettDocForInit = GetCameraSettings(m_ssgId, m_camId);

            //Compare the cameras settings if multiple cameras are shown
            if (m_cameraList.Count > 1 && m_camSettDocForInit != null)
            {
                // Values that differ between the selected cameras are removed from the settings
                // document, so only values they share are shown.
                CompareAndRemoveUniqueValues();
            }

            // The model check result is stored so the plugin setup below can be skipped for that
            // model.
            if (HasAxisCameraModel())
            {
                // m_hasAxisCameraModel is only ever set to true here.
                m_hasAxisCameraModel = true;
            }

            // Continuous controls are initialised in every case, including multi-camera editing.
            InitContinuousControls();

            if (m_cameraList.Count == 1 && m_hasAxisCameraModel == false)
            {
                // Plugin controls apply only to a single camera whose model check passed.
                InitPluginControlsSingleCamera();
            }

            // Without a settings document, everything that depends on it is disabled instead of
            // being left empty.
            if (m_camSettDocForInit == null)
            {
                // The camera's liveness is passed so DisableContinuousControls can decide how far
                // to disable.
                DisableContinuousControls(m_configMngr.IsCameraAlive(m_ssgId, m_camId));
                if (m_cameraList.Count == 1)
                {
                    // Plugin controls exist only in single-camera mode, so only then are they
                    // disabled and notified.
                    DisablePluginControls();

                    // Disables Steam Sender SS plugin control, when the camera is off or sleeping
                    EnableDisablePluginControls("<DisablePluginControls/>");
                }
            }
            // Applied after the controls are filled, whichever branch ran above.
            InputValidator.SetIsInputMethodEnabled(controlComboBoxFrameRateContinuous);
        }

        /// <summary>
        /// Gets Camera and Plugin Data for View Current Status
        /// </summary>
        private void InitializeDataForInit()
        {
            // Loads data when a single camera's ids are both known, or whenever several cameras
            // are selected, since multi-camera mode leaves the ids empty.
            if ((!String.IsNullOrEmpty(m_ssgId) && !String.IsNullOrEmpty(m_camId)) || m_cameraList.Count > 1)
            {
                // InitData may block while waiting for the settings cache.
                InitData();
            }
        }
        /// <summary>
        /// Fills the recording settings tab of a stream-sender plugin panel from
        /// m_camSettDocForInit: video format, aspect ratio, frame rate and priority.
        /// </summary>
        private void InitPluginControlsSingleCamera()
        {
            // Both references stay null until a TabControl child whose first item is a TabItem is
            // found.
            RecordingSettingsTabItem settingsTabItem = null;
            TabItem tabItem = null;
            // Scanning starts at m_numStaticRecModes, since the lower grid children belong to the
            // static recording modes.
            for (int i = m_numStaticRecModes; i < controlGridPluginTargetPlacement.Children.Count; i++)
            {
                // Grid children that are not TabControls, such as camera-server user controls, are
                // skipped.
                TabControl tabControl = controlGridPluginTargetPlacement.Children[i] as TabControl;
                if (tabControl == null) continue;

                // Only the first tab of each plugin TabControl holds the recording settings.
                tabItem = tabControl.Items[0] as TabItem;
                // TabControls whose first item is not a TabItem are skipped.
                if (tabItem == null) continue;

                // The settings tab is the same object viewed as RecordingSettingsTabItem.
                settingsTabItem = tabItem as RecordingSettingsTabItem;

                // Clearing before setting defaults keeps entries from an earlier initialisation
                // from piling up.
                ClearRecSettingsTabControl(settingsTabItem);

                //Set default values for Aspect Ratio (V/H), Resolution (V/H) and Video Format
                SetDefaultValueForRecSettingsTabControl(settingsTabItem);

                // Without a settings document, the tab keeps only the defaults just set.
                if (m_camSettDocForInit != null)
                {
                    // The tab gets the same document so its own handlers can look up the options
                    // for later selections.
                    settingsTabItem.CamSettDocForInit = m_camSettDocForInit;

                    // The first VideoFormat element anywhere in the document supplies the aspect
                    // ratio and frame rate options.
                    XmlNode videoFormatNode = m_camSettDocForInit.SelectSingleNode("descendant::VideoFormat");

                    // Every AspectRatio element under that VideoFormat is collected for the aspect
                    // ratio combo box.
                    XmlNodeList aspectRatioNodeList = videoFormatNode.SelectNodes("descendant::AspectRatio");

                    if (settingsTabItem != null)
                    {
                        // Cleared again before the video format list is filled from the document,
                        // so the "5" frame-rate default does not remain.
                        ClearRecSettingsTabControl(settingsTabItem);

                        //Initializes the video format combobox of the selected plugin
                        InitVideoFormatInMotionComboBox(settingsTabItem);
                    }

                    // The named combo boxes are found through the tab's name scope, by the names
                    // in its XAML.
                    ComboBox currAspectRatioMotionComboBox = tabItem.FindName("controlComboBoxAspectRatioMotion") as ComboBox;

                    //Check for null parameters
                    if (currAspectRatioMotionComboBox != null && aspectRatioNodeList != null && aspectRatioNodeList.Count > 0)
                    {
                        //Initializes aspect ratio combobox of the selected plugin
                        InitValuesInAspectRatioMotionComboBox(currAspectRatioMotionComboBox, aspectRatioNodeList, settingsTabItem);
                    }
                    else
                    {
                        //if one of these parameters are null, then return.
                        VLM_LogMngr.GetInstance().Log(VLM_LogLevel.Error,"The Edit Schedule dialog was closed while populating the aspect ratio or resolution controls. Ssg ID: " + m_ssgId + " Camera ID: " + m_camId);
                        // Missing aspect ratio data is treated as fatal: the error is logged with
                        // both ids and the window is closed.
                        Close();
                        // Returns at once, so none of the remaining controls are filled for a
                        // window that is closing.
                        return;
                    }


                    // The frame-rate combo box is filled only if the tab defines it.
                    ComboBox currFrameRateMotionComboBox = tabItem.FindName("controlComboBoxFrameRateMotion") as ComboBox;

                    //Initializes frame rate of the selected plugin
                    if (currFrameRateMotionComboBox != null)
                    {
                        // Frame rates come from the FrameRate element's "Option" children under
                        // the same VideoFormat.
                        XmlNode frameRateNode = videoFormatNode.SelectSingleNode("descendant::FrameRate");
                        if (frameRateNode != null)
                        {
                            // Nothing is added when the FrameRate element is missing, leaving the
                            // list empty after the clear above.
                            InitValuesInMotionComboBox(currFrameRateMotionComboBox, frameRateNode, "Option", settingsTabItem);
                        }
                    }

                    // Priority has fixed entries and does not depend on the camera settings.
                    ComboBox currPriorityMotionComboBox = tabItem.FindName("controlComboBoxPriorityMotion") as ComboBox;

                    if (currPriorityMotionComboBox != null)
                    {
                        // Cleared first so repeated initialisation does not duplicate the five
                        // priority levels.
                        currPriorityMotionComboBox.Items.Clear();
                        
                        // Five levels are added from highest to lowest, so index 0 is Highest and
                        // index 4 is Lowest.
                        currPriorityMotionComboBox.Items.Add(Application.Current.FindResource("controlComboBoxHighest"));
                        
                        currPriorityMotionComboBox.Items.Add(Application.Current.FindResource("controlComboBoxHigh"));

                        currPriorityMotionComboBox.Items.Add(Application.Current.FindResource("controlComboBoxMedium"));

                        currPriorityMotionComboBox.Items.Add(Application.Current.FindResource("controlComboBoxLow"));

                        // Items are the resource values themselves, so selection below compares
                        // against the same resource.
                        currPriorityMotionComboBox.Items.Add(Application.Current.FindResource("controlComboBoxLowest"));

                        //Set the default selection to medium
                        currPriorityMotionComboBox.SelectedItem =
                            Application.Current.FindResource("controlComboBoxMedium").ToString();
                    }
                }
                // The method returns after initialising the first TabControl it reaches.
                return;
            }
        }
        /// <summary>
        /// Resets the tab's combo boxes: every aspect-ratio item except "not specified" is
        /// collapsed, and video format and frame rate are emptied.
        /// </summary>
        private void ClearRecSettingsTabControl(RecordingSettingsTabItem tabItem)
        {
            // Every entry must be a ComboBoxItem; the foreach cast throws for any other item type.
            foreach (ComboBoxItem cbix in tabItem.controlComboBoxAspectRatioMotion.Items)
            {
                // The "not specified" entry stays visible so the combo box always has one
                // selectable option.
                if (cbix.Content.ToString().Equals(Application.Current.FindResource("controlComboBoxNotSpecified")) == false)
                {
                    // Items are collapsed, not removed, so the aspect ratio initialiser can show
                    // them again.
                    cbix.Visibility = Visibility.Collapsed;
                }
            }
            // The video format and frame rate lists are rebuilt from scratch by their
            // initialisers.
            tabItem.controlComboBoxVideoFormat.Items.Clear();
            tabItem.controlComboBoxFrameRateMotion.Items.Clear();
        }

        /// <summary>
        /// Gives the tab usable values before the camera settings arrive: first aspect ratio and
        /// resolution, MJPEG format and a frame rate of 5.
        /// </summary>
        private void SetDefaultValueForRecSettingsTabControl(RecordingSettingsTabItem tabItem)
        {
            // The MJPEG label comes from application resources, so it matches the text used
            // elsewhere in the UI.
            string mjpegValue = Application.Current.FindResource("controlComboBoxMjpeg").ToString();
            // Index 0 assumes the aspect ratio and resolution combo boxes already contain items
            // from their XAML.
            tabItem.controlComboBoxAspectRatioMotion.SelectedIndex = 0;
            tabItem.controlComboBoxResolutionMotion.SelectedIndex = 0;
            tabItem.controlComboBoxVideoFormat.Items.Add(mjpegValue);
            // Selects the MJPEG entry just added, since the list was cleared before.
            tabItem.controlComboBoxVideoFormat.SelectedIndex = 0;
            // The frame rate entry "5" is added but not selected.
            tabItem.controlComboBoxFrameRateMotion.Items.Add("5");
        }
        /// <summary>
        /// Runs for every live frame of the plugin stream; each frame is copied into m_oldestFrame
        /// and then handed on to the plugins.
        /// </summary>
        private void OnReceivedFrame(System.Windows.Media.Imaging.BitmapSource bmpSrc, VideoFrame vFrameOrig,
                                     VideoFrame vFrameDec, DateTime timestamp)
        {
            // The lock covers the two assignments, so a reader holding the same lock sees the
            // original and decoded images of the same frame.
            lock (m_oldestFrame)
            {
                // Frames are cloned, so m_oldestFrame keeps its own copies of the data.
                m_oldestFrame.OriginalImage = vFrameOrig.Clone();
                m_oldestFrame.DecodedImage = vFrameDec.Clone();
            }

            // Sending happens outside the lock, so the frame copy does not wait for the plugin
            // call.
            SendFrameToPlugin();
        }
        /// <summary>
        /// Re-reads the Control permission each call and updates both Advanced buttons, then
        /// notifies every plugin recording mode.
        /// </summary>
        private void EnableDisableAdvancedButtonBasedonPermission()
        {
            // The cached m_isControlCamerasPermitted is refreshed here, so later checks see the
            // current permission.
            m_isControlCamerasPermitted = m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM_PermissionType.Control);
            //Enable or disables Advanced button base on the controls camera permission
            controlButtonAdvanced.IsEnabled = m_isCamNotErrorUnlicensedDisabled
                && !m_videoMngr.IsAxisCameraModel(m_ssgId, m_camId)
                && m_isControlCamerasPermitted;

            //Enable or disables Advanced button inside Motion Detect SS plugin controls
            if (m_motionSSTab != null)
            {
                // Only the first tab of the motion SS tab control has its Advanced button updated.
                RecordingSettingsTabItem tabItem = m_motionSSTab.Items[0] as RecordingSettingsTabItem;
                if (tabItem != null)
                {
                    // The inner button needs a usable camera and Control permission but skips the
                    // model check used for the main button.
                    tabItem.controlButtonAdvanced.IsEnabled = m_isCamNotErrorUnlicensedDisabled
                        && m_isControlCamerasPermitted;
                }
            }
            // Plugins are told about the Control permission after the local buttons are set.
            SendPermissionCommandToAllPluginRecModes(VCM_PermissionType.Control);
        }
        /// <summary>
        /// Central status callback: it refreshes the camera usability flag on every event, then
        /// handles video start, camera type and lost connection events.
        /// </summary>
        private void OnStatus(StatusData data)
        {
            // Events arriving after disposal are ignored, so no disposed control is touched.
            if (m_isDisposed)
            {
                //Do nothing here
                return;
            }

            // The status is read again from the configuration manager, not taken from the event
            // data.
            VCM_CameraStatusType camStatus = m_configMngr.GetCameraStatus(m_ssgId, m_camId);
            // The flag is refreshed before any branch, so every enable/disable decision below uses
            // the current status.
            m_isCamNotErrorUnlicensedDisabled = m_configMngr.CheckCamBasedOnStatusType(camStatus);

            if (data.Type == StatusType.VideoStarted)
            {
                // m_state records the latest video state for the other methods of this window.
                m_state = data.State;

                //Check if the control is loaded
                if (data.State == State.Started)
                {
                    //Check if it's not loaded
                    if (!m_isLoaded)
                    {
                        // On the first start the whole initialisation chain runs once; the order
                        // matters because later steps read the settings document loaded by the
                        // first.
                        InitializeDataForInit();
                        InitializePluginValues();
                        InitializeAdvancedRecordingSettings();
                        LoadValueForStreamingRecording();
                        LoadValuesInControls();
                        SetValuesInPluginControls();
                        // The continuous controls are enabled or disabled only on this first-load
                        // path.
                        EnableDisableContinuousControls(m_isCamNotErrorUnlicensedDisabled);
                    }

                    //Setup video and hook event for plugins
                    SetupVideoForPlugins();
                }
                else if (data.State == State.Connecting)
                {
                    //Do nothing here when camera connecting
                }
                else
                {
                    // Any other state, for example a failed start, still loads all data so the
                    // dialog shows the saved settings without live video.
                    InitializeDataForInit();
                    InitializePluginValues();
                    InitializeAdvancedRecordingSettings();
                    LoadValueForStreamingRecording();
                    LoadValuesInControls();
                    // This path skips SetupVideoForPlugins and the continuous enable step.
                    SetValuesInPluginControls();
                }

                //Start sending stream of image to motion detection SS plugin
                StartStopVideoForMotionDetectionUsingSS();

            }
            else if (data.Type == StatusType.CameraTypeStatus)
            {
                // Each extra info entry is checked on its own, so several entries can trigger the
                // enable/disable step more than once.
                for (int index = 0; index < data.Extra.Count; index++)
                {
                    ExtraInfo extraInfo = data.Extra[index];
                    // Reset for every entry, so one limiting entry does not carry over to the
                    // next.
                    bool hasDisabledAndLimitedControls = false;

                    if (extraInfo.Type == ExtraInfoType.ModelKnown)
                    {
                        // A model reported as unknown limits the available controls.
                        if (extraInfo.State == false)
                        {
                            //Unknown Camera Model has limited controls
                            hasDisabledAndLimitedControls = true;
                        }
                    }
                    else if (extraInfo.Type == ExtraInfoType.Permission)
                    {
                        // Any permission info entry triggers the recheck, whatever its state.
                        hasDisabledAndLimitedControls = true;
                    }

                    //Check if controls need to be disabled
                    if (hasDisabledAndLimitedControls)
                    {
                        // Once the UI was disabled because of camera status, it stays disabled
                        // instead of being re-enabled by mode checks.
                        if (!m_DisabledBasedOnCameraStatus)
                        {
                            //Enable disable controls
                            EnableDisableModeControls();
                        }
                        else
                        {
                            // Rerunning the full disable path uses the current liveness of the
                            // camera.
                            DisableContinuousAndPluginUI(m_configMngr.IsCameraAlive(m_ssgId, m_camId));
                        }
                    }
                }
            }
            else if (data.Type == StatusType.LostConnection)
            {
                // A lost connection disables all controls through the same path as an unusable
                // camera status.
                EnableDisableControls(false);
            }
        }
        #endregion Support methods
    }
}
