/*
 * Runs the search and filter behaviour of the recording schedule window for two parallel tabs,
 * normal and special. Each tab has its own camera collection, schedule collection, stored filter
 * handlers, search key and dispatcher timer. Key handlers set m_isSearching; a key-up either
 * searches at once on Enter or starts the tab's timer, and the timer tick then runs Search once
 * typing pauses. Search, the combo box handlers and the host-filter helpers all detach the tab's
 * stored FilterEventHandler and attach a new predicate that reads m_keyNormal or m_keySpecial.
 * Every predicate also requires HasPermission and rejects header rows, and special-tab predicates
 * also require the item's GroupId to equal m_ssgId. Refresh stores a camera context and selects
 * that camera's storage server group, and the recent-events and properties handlers read the
 * selected camera's XML to open other windows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for RecordingSchedules.xaml
    /// </summary>
    public sealed partial class RecordingSchedules : Window
    {
        /// <summary>
        /// Clears the status filter flags and updates the camera models of the special tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnCamModelClickSpecial(object sender, RoutedEventArgs e)
        {
            // Both status flags are cleared first, so UpdateCameraModelsSpecial runs with both of
            // them false and no status restriction from an earlier status choice is left in place.
            m_camStatusFilterNormal = false;
            m_camStatusFilterSpecial = false;
            UpdateCameraModelsSpecial();
        }

        /// <summary>
        /// Event handler for Recent Events of the corresponding camera or Storage Server of the corresponding cameras
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnRecentEventsClickNormal(object sender, RoutedEventArgs e)
        {
            // List items are camera XML elements. When nothing is selected, or the selection is
            // not an XmlElement, the click does nothing.
            XmlElement selectedItem = controlListBoxCamerasNormal.SelectedItem as XmlElement;
            if (selectedItem != null)
            {
                // The text of the camera's Host child becomes the event search key.
                // SelectSingleNode returns null when there is no Host child, so the camera XML
                // must carry one for this line to succeed.
                string hostNameOrIP = selectedItem.SelectSingleNode("Host").InnerText;

                // There are three paths. An existing visible window is reused: its description is
                // cleared, it is searched and brought to front. An existing hidden window is shown
                // again and then searched. With no instance, the window is obtained, owned by the
                // main window and given its icon before it is shown, so Owner and Icon are set
                // only on that last path.
                if (EventSearch.HasInstance())
                {
                    if (EventSearch.GetInstance().IsVisible)
                    {
                        // The description box is cleared before the new host search, so text left
                        // from the previous search does not stay in the window next to the new
                        // host.
                        EventSearch.GetInstance().controlTextBoxDescription.Clear();
                        EventSearch.GetInstance().SetAndSearchHostNameOrIP(hostNameOrIP);
                        // Activate brings the already-visible window to the front after it has
                        // been re-searched, because Show would not refocus a window that is
                        // already open.
                        EventSearch.GetInstance().Activate();
                    }
                    else
                    {
                        // On this path the window is shown before the search is set, which is the
                        // reverse of the visible path. No description clearing happens here.
                        EventSearch.GetInstance().Show();
                        EventSearch.GetInstance().SetAndSearchHostNameOrIP(hostNameOrIP);
                    }
                }
                else
                {
                    // HasInstance reported none, so the window returned here is configured as a
                    // new one. Setting Owner makes WPF keep it above the main window and minimise
                    // it together with the main window.
                    EventSearch eventSearch = EventSearch.GetInstance();
                    if (!eventSearch.IsVisible)
                    {
                        eventSearch.Owner = ViewerUIUtilities.GetCurMainWindow();
                        eventSearch.Icon = ViewerUIUtilities.GetCurMainWindow().Icon;

                        eventSearch.Show();

                        eventSearch.SetAndSearchHostNameOrIP(hostNameOrIP);
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for Recent Events of the corresponding camera or Storage Server of the corresponding cameras
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnRecentEventsClickSpecial(object sender, RoutedEventArgs e)
        {
            // Same three-way flow as OnRecentEventsClickNormal, but it reads the selected camera
            // from the special tab's list box. A missing selection, or one that is not an
            // XmlElement, leaves the event search window untouched.
            XmlElement selectedItem = controlListBoxCamerasSpecial.SelectedItem as XmlElement;
            if (selectedItem != null)
            {
                string hostNameOrIP = selectedItem.SelectSingleNode("Host").InnerText;

                if (EventSearch.HasInstance())
                {
                    if (EventSearch.GetInstance().IsVisible)
                    {
                        EventSearch.GetInstance().controlTextBoxDescription.Clear();
                        EventSearch.GetInstance().SetAndSearchHostNameOrIP(hostNameOrIP);
                        EventSearch.GetInstance().Activate();
                    }
                    else
                    {
                        EventSearch.GetInstance().Show();
                        EventSearch.GetInstance().SetAndSearchHostNameOrIP(hostNameOrIP);
                    }
                }
                else
                {
                    EventSearch eventSearch = EventSearch.GetInstance();
                    if (!eventSearch.IsVisible)
                    {
                        eventSearch.Owner = ViewerUIUtilities.GetCurMainWindow();
                        eventSearch.Icon = ViewerUIUtilities.GetCurMainWindow().Icon;

                        eventSearch.Show();

                        eventSearch.SetAndSearchHostNameOrIP(hostNameOrIP);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if model doesn't already exist in controlComboBoxCamModel list  
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        static bool NewModel(string model, System.Collections.ObjectModel.Collection<string> list)
        {
            // Linear scan using string.Compare, which is culture-sensitive and case-sensitive. For
            // the list {"A", "B"}, model "B" returns false and model "b" returns true. An empty
            // list always returns true, so the first model is always treated as new.
            foreach (string s in list)
            {
                if (string.Compare(s, model) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Event handler for search combo box - opens combo box context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSearchClickNormal(object sender, RoutedEventArgs e)
        {
            // A WPF ContextMenu normally opens on right click. Setting IsOpen here opens the
            // search category menu on an ordinary button click.
            controlButtonSearchNormal.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Event handler for search combo box - opens combo box context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSearchClickSpecial(object sender, RoutedEventArgs e)
        {
            controlButtonSearchSpecial.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Event handler when the text of controlTextBoxNameOrTagOrStatus001 changes, shows or hides the cancel button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnTextChangedNormal(object sender, TextChangedEventArgs e)
        {
            // Empty text always hides the cancel button. Non-empty text shows it only after
            // initialization and only while the foreground is Black, which SetSearchGUI sets for
            // real text. Any other foreground leaves the button's visibility as it was.
            if (string.IsNullOrEmpty(controlTextBoxNameOrTagOrStatus001.Text))
            {
                controlButtonCancel001.Visibility = Visibility.Collapsed;
            }
            else if (m_isInitialized && controlTextBoxNameOrTagOrStatus001.Foreground == Brushes.Black)
            {
                controlButtonCancel001.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Event handler when the text of controlTextBoxNameOrTagOrStatus002 changes, shows or hides the cancel button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnTextChangedSpecial(object sender, TextChangedEventArgs e)
        {
            // Mirror of OnTextChangedNormal for the special tab's box and cancel button, with the
            // same Black-foreground and m_isInitialized conditions.
            if (string.IsNullOrEmpty(controlTextBoxNameOrTagOrStatus002.Text))
            {
                controlButtonCancel002.Visibility = Visibility.Collapsed;
            }
            else if (m_isInitialized && controlTextBoxNameOrTagOrStatus002.Foreground == Brushes.Black)
            {
                controlButtonCancel002.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Event handler for search cancel button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSearchCancelClickNormal(object sender, RoutedEventArgs e)
        {
            // The timer is stopped first so that a tick already scheduled cannot run Search again
            // with the old text after the reset. Clearing m_isSearching turns any later tick into
            // a no-op as well.
            m_dispatcherTimerNormal.Stop();
            m_isSearching = false;
            RefreshNameTagGUI(0);
        }

        /// <summary>
        /// Event handler for search cancel button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSearchCancelClickSpecial(object sender, RoutedEventArgs e)
        {
            // After the GUI reset the special tab also calls RefreshFilterBySsg. This tab uses
            // that call wherever the normal tab falls back to FilterListByPermissionNormal.
            m_dispatcherTimerSpecial.Stop();
            m_isSearching = false;
            RefreshNameTagGUI(1);
            RefreshFilterBySsg();
        }

        /// <summary>
        /// Event handler for user typing text to trigger showing of cross sign and then search
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnKeyDownNormal(object sender, KeyEventArgs e)
        {
            // Any key press marks a search as pending. OnKeyUpNormal clears the flag again if the
            // box ends up empty, and the timer tick searches only while the flag is still set.
            m_isSearching = true;
        }

        /// <summary>
        /// Event handler for user typing text to trigger showing of cross sign and then search
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnKeyDownSpecial(object sender, KeyEventArgs e)
        {
            // Same pending-search flag as the normal tab. The two tabs share the single
            // m_isSearching field, so a key press on either tab arms the tick of both.
            m_isSearching = true;
        }

        /// <summary>
        /// Event handler that swallows the Escape key in the first textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPreviewKeyDownNormal(object sender, KeyEventArgs e)
        {
            // The flag is also set in the tunnelling phase, so it is raised even for keys whose
            // bubbling KeyDown is marked handled before it reaches OnKeyDownNormal.
            m_isSearching = true;
            // While an IME is composing, e.Key reports ImeProcessed and the real key is in
            // ImeProcessedKey. Reading that key lets Escape be recognized even with an IME active.
            Key key = (e.Key == Key.ImeProcessed) ? e.ImeProcessedKey : e.Key;

            if (key == Key.Escape)
            {
                // Marking Escape handled during PreviewKeyDown keeps KeyDown handlers that ignore
                // handled events from receiving that press. Every other key is explicitly left
                // unhandled so that typing still reaches the text box.
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Event handler that swallows the Escape key in the second textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPreviewKeyDownSpecial(object sender, KeyEventArgs e)
        {
            m_isSearching = true;
            // Same IME unwrapping and Escape swallowing as OnPreviewKeyDownNormal, applied to the
            // special tab's text box.
            Key key = (e.Key == Key.ImeProcessed) ? e.ImeProcessedKey : e.Key;

            if (key == Key.Escape)
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Event handler to do search and/or filter when entering text in search box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnKeyUpNormal(object sender, KeyEventArgs e)
        {
            // The text is trimmed, so a box holding only spaces counts as empty and clears
            // m_isSearching just like a truly empty box.
            string key = controlTextBoxNameOrTagOrStatus001.Text.Trim();
            if (string.IsNullOrEmpty(key))
            {
                m_isSearching = false;
            }
            // Enter applies the search at once without waiting for the timer. The trimmed text
            // becomes m_keyNormal; an empty key falls back to the permission-only filter, and any
            // other key runs Search(0) with the current category.
            if ((e != null) && (e.Key == Key.Return))
            {
                m_keyNormal = controlTextBoxNameOrTagOrStatus001.Text.Trim();
                if (string.IsNullOrEmpty(m_keyNormal))
                {
                    FilterListByPermissionNormal();
                }
                else
                {
                    Search(0);
                }
            }
            else
            {
                // For other keys, a cleared box resets the filter immediately. Alt and Apps
                // key-ups start the timer instead, but m_isSearching was already cleared above for
                // the empty box, so that tick does not search and the current filter stays as it
                // is.
                if (string.IsNullOrEmpty(controlTextBoxNameOrTagOrStatus001.Text.Trim()))
                {
                    if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt || e.Key == Key.Apps)
                        m_dispatcherTimerNormal.Start();
                    else
                        FilterListByPermissionNormal();
                }
                else
                {
                    // Non-empty text is not searched on every key. Search runs from the timer
                    // tick, which reads whatever text is in the box at the moment it fires.
                    m_dispatcherTimerNormal.Start();
                }
            }
        }

        /// <summary>
        /// Event handler to do search and/or filter when entering text in search box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnKeyUpSpecial(object sender, KeyEventArgs e)
        {
            // Special-tab mirror of OnKeyUpNormal; whitespace-only text clears m_isSearching here
            // too.
            string key = controlTextBoxNameOrTagOrStatus002.Text.Trim();
            if (string.IsNullOrEmpty(key))
            {
                m_isSearching = false;
            }
            // Enter searches immediately. An empty key restores the group filter through
            // RefreshFilterBySsg instead of a permission-only filter.
            if (e.Key == Key.Return)
            {
                m_keySpecial = controlTextBoxNameOrTagOrStatus002.Text.Trim();
                if (string.IsNullOrEmpty(m_keySpecial))
                {
                    RefreshFilterBySsg();
                }
                else
                {
                    Search(1);
                }
            }
            else
            {
                // Same empty-box rule as the normal tab: Alt and Apps start a tick that will not
                // search, and any other key re-applies the group filter at once.
                if (string.IsNullOrEmpty(controlTextBoxNameOrTagOrStatus002.Text.Trim()))
                {
                    if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt || e.Key == Key.Apps)
                        m_dispatcherTimerSpecial.Start();
                    else
                        RefreshFilterBySsg();
                }
                else
                {
                    m_dispatcherTimerSpecial.Start();
                }
            }
        }

        /// <summary>
        /// Event handler for dispatcher timer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnDispatcherTimerTickNormal(object sender, EventArgs e)
        {
            // The timer is stopped at once, so each Start produces a single tick. A search runs
            // only if the flag is still set, so cancelling or emptying the box turns the tick into
            // a no-op.
            m_dispatcherTimerNormal.Stop();
            if (m_isSearching)
            {
                m_keyNormal = controlTextBoxNameOrTagOrStatus001.Text.Trim();
                // When the box shows the category name in italics rather than typed text, the key
                // becomes empty. An empty key is a substring of every string, so the name
                // predicate, for example, then accepts every permitted non-header camera.
                if (m_keyNormal.Equals(m_categoryNormal) && controlTextBoxNameOrTagOrStatus001.FontStyle == FontStyles.Italic)
                {
                    m_keyNormal = string.Empty;
                }
                Search(0);
            }
        }

        /// <summary>
        /// Event handler for dispatcher timer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnDispatcherTimerTickSpecial(object sender, EventArgs e)
        {
            // Special-tab tick: it stops the special timer, then rebuilds m_keySpecial from the
            // second box when a search is pending.
            m_dispatcherTimerSpecial.Stop();
            if (m_isSearching)
            {
                m_keySpecial = controlTextBoxNameOrTagOrStatus002.Text.Trim();
                // The same italic category check as the normal tab, compared with
                // m_categorySpecial, so the special box's category text never becomes a search
                // key.
                if (m_keySpecial.Equals(m_categorySpecial) && controlTextBoxNameOrTagOrStatus002.FontStyle == FontStyles.Italic)
                {
                    m_keySpecial = string.Empty;
                }
                Search(1);
            }
        }

        /// <summary>
        /// Filters the camListCollection by permission for the first tab
        /// </summary>
        private void FilterListByPermissionNormal()
        {
            // The handler kept in the field is detached first, because -= removes only the same
            // delegate that was attached. Storing the new delegate in the field lets the next swap
            // remove it, and ManageScheduleAreaFilter then runs for the normal tab.
            m_camCollectionNormal.Filter -= m_filterHandlerNormal;
            m_filterHandlerNormal = new FilterEventHandler(FilterListByPermission);
            m_camCollectionNormal.Filter += m_filterHandlerNormal;
            ManageScheduleAreaFilter(RecordingScheduleTabEnum.NORMAL_TAB);
        }

        /// <summary>
        /// Checks and does search for a tab based on the flag in the parameter, then stops the searching process
        /// </summary>
        /// <param name="tab"></param>
        private void Search(int tab)
        {
            // The predicate is chosen by comparing the stored category with the headers of the
            // tab's menu items, using an exact culture-sensitive comparison. For example, if
            // m_categoryNormal equals controlMenuItemCameraName001's header, FilterListByName
            // replaces the current predicate and reads m_keyNormal. m_isSearching is cleared only
            // in a matching branch, so a category that matches no header leaves both the filter
            // and the flag unchanged.
            if (tab == (int)RecordingScheduleTabEnum.NORMAL_TAB)
            {
                if (string.Compare(m_categoryNormal, controlMenuItemNameOrTagOrStatus001.Header.ToString()) == 0)
                {
                    m_camCollectionNormal.Filter -= m_filterHandlerNormal;
                    m_filterHandlerNormal = new FilterEventHandler(FilterListByNameTagStatus);
                    m_camCollectionNormal.Filter += m_filterHandlerNormal;
                    ManageScheduleAreaFilter(RecordingScheduleTabEnum.NORMAL_TAB);
                    m_isSearching = false;
                }
                else if (string.Compare(m_categoryNormal, controlMenuItemCameraName001.Header.ToString()) == 0)
                {
                    m_camCollectionNormal.Filter -= m_filterHandlerNormal;
                    m_filterHandlerNormal = new FilterEventHandler(FilterListByName);
                    m_camCollectionNormal.Filter += m_filterHandlerNormal;
                    ManageScheduleAreaFilter(RecordingScheduleTabEnum.NORMAL_TAB);
                    m_isSearching = false;
                }
                else if (string.Compare(m_categoryNormal, controlMenuItemCameraHostNameOrIP001.Header.ToString()) == 0)
                {
                    m_camCollectionNormal.Filter -= m_filterHandlerNormal;
                    m_filterHandlerNormal = new FilterEventHandler(FilterListByHostNameOrIP);
                    m_camCollectionNormal.Filter += m_filterHandlerNormal;
                    ManageScheduleAreaFilter(RecordingScheduleTabEnum.NORMAL_TAB);
                    m_isSearching = false;
                }
                else if (string.Compare(m_categoryNormal, controlMenuItemStorageServerGroupName001.Header.ToString()) == 0)
                {
                    m_camCollectionNormal.Filter -= m_filterHandlerNormal;
                    m_filterHandlerNormal = new FilterEventHandler(FilterListBySsg);
                    m_camCollectionNormal.Filter += m_filterHandlerNormal;
                    ManageScheduleAreaFilter(RecordingScheduleTabEnum.NORMAL_TAB);
                    m_isSearching = false;
                }
            }
            else
            {
                // The special tab offers three categories. Each of its predicates also requires
                // GroupId to equal m_ssgId, so results stay within the selected storage server
                // group.
                if (string.Compare(m_categorySpecial, controlMenuItemNameOrTagOrStatus002.Header.ToString()) == 0)
                {
                    m_camCollectionSpecial.Filter -= m_filterHandlerSpecial;
                    m_filterHandlerSpecial = new FilterEventHandler(FilterListByNameTagStatusSpecial);
                    m_camCollectionSpecial.Filter += m_filterHandlerSpecial;
                    ManageScheduleAreaFilter(RecordingScheduleTabEnum.SPECIAL_TAB);
                    m_isSearching = false;
                }
                else if (string.Compare(m_categorySpecial, controlMenuItemCameraName002.Header.ToString()) == 0)
                {
                    m_camCollectionSpecial.Filter -= m_filterHandlerSpecial;
                    m_filterHandlerSpecial = new FilterEventHandler(FilterListByNameSpecial);
                    m_camCollectionSpecial.Filter += m_filterHandlerSpecial;
                    ManageScheduleAreaFilter(RecordingScheduleTabEnum.SPECIAL_TAB);
                    m_isSearching = false;
                }
                else if (string.Compare(m_categorySpecial, controlMenuItemCameraHostNameOrIP002.Header.ToString()) == 0)
                {
                    m_camCollectionSpecial.Filter -= m_filterHandlerSpecial;
                    m_filterHandlerSpecial = new FilterEventHandler(FilterListByHostNameOrIPSpecial);
                    m_camCollectionSpecial.Filter += m_filterHandlerSpecial;
                    ManageScheduleAreaFilter(RecordingScheduleTabEnum.SPECIAL_TAB);
                    m_isSearching = false;
                }
            }
        }

        /// <summary>
        /// Event handler for FilterListByName for the first tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterListByName(object sender, FilterEventArgs e)
        {
            try
            {
                // Matching is a case-insensitive substring test done with ToLower on both sides.
                // For example, key "LOB" against name "Front Lobby" becomes "lob" inside "front
                // lobby", so the camera is accepted if it is permitted and not a header. A missing
                // CameraName node throws, and the catch then leaves Accepted at the event's
                // default of true.
                XmlElement item = e.Item as XmlElement; ;
                if (item != null)
                {
                    string name = item.SelectSingleNode("CameraName").InnerText;
                    if (name != null)
                    {
                        if (name.ToLower().Contains(m_keyNormal.ToLower()) && HasPermission(item) && !IsCamItemHeader(item))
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
                // this handles the first time app loads and model hasn't been initialized
            }
        }

        /// <summary>
        /// Event handler for FilterListByName for the second tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterListByNameSpecial(object sender, FilterEventArgs e)
        {
            try
            {
                // Both GroupId and CameraName must be non-empty before the item is judged at all.
                // An item with either one empty skips the test and keeps the event's default
                // acceptance.
                XmlElement item = e.Item as XmlElement;
                if (item != null)
                {
                    string name = item.SelectSingleNode("CameraName").InnerText;
                    string ssgId = item.SelectSingleNode("GroupId").InnerText;

                    if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(name))
                    {
                        // The group test comes first in the chain, so cameras from other groups
                        // are rejected before the name, permission and header checks run.
                        if (string.Equals(ssgId, m_ssgId) && name.ToLower().Contains(m_keySpecial.ToLower()) && HasPermission(item) && !IsCamItemHeader(item))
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
                // this handles the first time app loads and model hasn't been initialized
            }
        }

        /// <summary>
        /// Event handler for FilterListByTag for the first tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterListByTag(object sender, FilterEventArgs e)
        {
            try
            {
                // This reads the combined InnerText of the Keywords element, which joins the text
                // of all its descendants, and tests the key as a substring of that single string.
                // ContainsTag, used by the name/tag/status filter, tests each Keyword node
                // separately instead.
                XmlElement item = e.Item as XmlElement; ;
                if (item != null)
                {
                    string tags = item.SelectSingleNode("Keywords").InnerText;
                    if (tags != null)
                    {
                        tags = tags.ToLower();
                        if (tags.Contains(m_keyNormal.ToLower()) && HasPermission(item) && !IsCamItemHeader(item))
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
                // this handles the first time app loads and model hasn't been initialized
            }
        }

        /// <summary>
        /// Event handler for FilterListByTag for the second tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterListByTagSpecial(object sender, FilterEventArgs e)
        {
            try
            {
                // The special tag filter needs a non-empty GroupId equal to m_ssgId in addition to
                // a substring match on the lowercased Keywords text.
                XmlElement item = e.Item as XmlElement;
                if (item != null)
                {
                    string ssgId = item.SelectSingleNode("GroupId").InnerText;
                    string tags = item.SelectSingleNode("Keywords").InnerText;
                    if (!string.IsNullOrEmpty(ssgId) && tags != null)
                    {
                        tags = tags.ToLower();
                        if (string.Equals(ssgId, m_ssgId) && tags.Contains(m_keySpecial.ToLower()) && HasPermission(item) && !IsCamItemHeader(item))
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
                // this handles the first time app loads and model hasn't been initialized
            }
        }

        /// <summary>
        /// Event handler for FilterListByCamera
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterListByCamera(object sender, FilterEventArgs e)
        {
            try
            {
                // Both GroupId and ID must exactly equal the camera context that Refresh stored in
                // m_camSsgId and m_camId. Only rows for that one camera in that one group can
                // pass.
                XmlElement item = e.Item as XmlElement;
                if (item != null)
                {
                    string serverId = item.SelectSingleNode("GroupId").InnerText;
                    string cameraId = item.SelectSingleNode("ID").InnerText;
                    if (string.Compare(serverId, m_camSsgId) == 0 && string.Compare(cameraId, m_camId) == 0 && HasPermission(item) && !IsCamItemHeader(item))
                    {
                        e.Accepted = true;
                    }
                    else
                    {
                        e.Accepted = false;
                    }
                }
            }
            catch
            {
                // this handles the first time app loads and model hasn't been initialized
            }
        }

        /// <summary>
        /// Filters camera, schedule area and schedule area cam overview list in the normal tab based on host name or IP
        /// </summary>
        private void FilterCamNormalByHostNameOrIP()
        {
            // The camera collection and the schedule collection have their handlers swapped
            // together. FilterListByHostNameOrIP reads m_keyNormal, so the key must already hold
            // the host text before this helper runs.
            m_camCollectionNormal.Filter -= m_filterHandlerNormal;
            m_camSchedCollectionNormal.Filter -= m_schedFilterHandlerNormal;

            m_filterHandlerNormal = new FilterEventHandler(FilterListByHostNameOrIP);
            m_camCollectionNormal.Filter += m_filterHandlerNormal;
            m_schedFilterHandlerNormal = new FilterEventHandler(FilterScheduleAreaNormal);
            m_camSchedCollectionNormal.Filter += m_schedFilterHandlerNormal;
        }

        /// <summary>
        /// Filters camera, schedule area and schedule area cam overview list in the special tab based on host name or IP
        /// </summary>
        private void FilterCamSpecialByHostNameOrIP()
        {
            // Special-tab version: it swaps both handlers and depends on m_keySpecial holding the
            // host text, while the host predicate also enforces the group match.
            m_camCollectionSpecial.Filter -= m_filterHandlerSpecial;
            m_camSchedCollectionSpecial.Filter -= m_schedFilterHandlerSpecial;

            m_filterHandlerSpecial = new FilterEventHandler(FilterListByHostNameOrIPSpecial);
            m_camCollectionSpecial.Filter += m_filterHandlerSpecial;
            m_schedFilterHandlerSpecial = new FilterEventHandler(FilterScheduleAreaSpecial);
            m_camSchedCollectionSpecial.Filter += m_schedFilterHandlerSpecial;
        }

        /// <summary>
        /// Selects the storage server group of the camera in the storage server combobox
        /// </summary>
        private void SetCamItemDisplay()
        {
            int count;

            // set the selected item on the storage server combobox
            // and that triggers filter on the Camera rows.
            int index = controlComboBoxSsgName.SelectedIndex;
            // Linear scan of the storage server group combo, comparing each item's ID child with
            // m_camSsgId, which must be non-null and is set by Refresh. The loop stops at the
            // first matching item.
            for (count = 0; count < controlComboBoxSsgName.Items.Count; count++)
            {
                XmlElement elem = controlComboBoxSsgName.Items[count] as XmlElement;
                if (elem != null)
                {
                    string ssgId = elem.SelectSingleNode("ID").InnerText;
                    if (m_camSsgId.Equals(ssgId))
                    {
                        controlComboBoxSsgName.SelectedIndex = count;
                        break;
                    }
                }
            }
            // Assigning the SelectedIndex that is already selected raises no SelectionChanged, so
            // in that case the handler is called directly with null arguments. For example, with
            // three groups, index 1 selected and the camera in group 1, count stops at 1 and
            // equals index. When no group matches, count ends at Items.Count, which never equals a
            // valid index, so nothing is refreshed.
            if (count == index)
                OnSsgSelectionChanged(null, null);
        }

        /// <summary>
        /// Repopulates the list when the window is shown
        /// </summary>
        public void Refresh(string ssgId, string camId, string camHost)
        {
            //set Camera Context
            m_camSsgId = ssgId;
            // Together with m_camSsgId just above, these context fields are stored before any
            // other step, because SetCamItemDisplay and FilterListByCamera read m_camSsgId and
            // m_camId when they run.
            m_camId = camId;
            m_camHost = camHost;
            m_isLoadedFromCamProperties = true;

            // keyboard focus
            this.Focus();

            // deselect all on all lists
            DeselectAll(RecordingScheduleTabEnum.NORMAL_TAB);
            // Both tabs are deselected and their selected-item lists cleared before SetButtons
            // runs for each tab, so the buttons are set with an empty selection.
            DeselectAll(RecordingScheduleTabEnum.SPECIAL_TAB);

            // clear selected items
            m_selectedItemsNormal.Clear();
            m_selectedItemsSpecial.Clear();

            // set buttons
            SetButtons(RecordingScheduleTabEnum.NORMAL_TAB);
            SetButtons(RecordingScheduleTabEnum.SPECIAL_TAB);

            // Selecting the group comes last, so the filtering it triggers runs with the camera
            // context and the cleared selections already in place.
            SetCamItemDisplay();
        }

        /// <summary>
        /// Sets filtering GUI
        /// </summary>
        private void SetSearchGUI(string camHost)
        {
            // set for first tab
            controlComboBoxCamTagsNormal.Visibility = Visibility.Hidden;
            // Both tabs switch from their combo box filters to text search. Hidden keeps the
            // combos' layout space, whereas Collapsed, used elsewhere for the cancel buttons,
            // gives it up.
            controlComboBoxCamModelNormal.Visibility = Visibility.Hidden;
            controlComboBoxCamStatusNormal.Visibility = Visibility.Hidden;

            controlButtonCancel001.Visibility = Visibility.Visible;
            controlTextBoxNameOrTagOrStatus001.Visibility = Visibility.Visible;
            // Font style and foreground are set before Text. The TextChanged handler then sees a
            // Black foreground and shows the cancel button, and the timer tick does not mistake a
            // host that equals the category name for the italic category text.
            controlTextBoxNameOrTagOrStatus001.FontStyle = FontStyles.Normal;
            controlTextBoxNameOrTagOrStatus001.Foreground = Brushes.Black;
            controlTextBoxNameOrTagOrStatus001.Text = camHost;

            // set for second tab
            controlComboBoxCamTagsSpecial.Visibility = Visibility.Hidden;
            controlComboBoxCamModelSpecial.Visibility = Visibility.Hidden;
            controlComboBoxCamStatusSpecial.Visibility = Visibility.Hidden;

            controlButtonCancel002.Visibility = Visibility.Visible;
            controlTextBoxNameOrTagOrStatus002.Visibility = Visibility.Visible;
            // The same ordering applies to the special tab: Normal style and Black foreground
            // first, then camHost as the text.
            controlTextBoxNameOrTagOrStatus002.FontStyle = FontStyles.Normal;
            controlTextBoxNameOrTagOrStatus002.Foreground = Brushes.Black;
            controlTextBoxNameOrTagOrStatus002.Text = camHost;
        }

        /// <summary>
        /// Returns true if any of the keywords matches the search key
        /// </summary>
        /// <param name="tags"></param>
        /// <param name="searchKey"></param>
        /// <returns></returns>
        bool ContainsTag(XmlNodeList tags, string searchKey)
        {
            if (tags != null)
            {
                // The key is lowercased once, and the loop returns at the first Keyword whose
                // lowercased text contains it. For tags "Parking" and "Gate" with key "GAT", "gat"
                // is found in "gate" at i = 1. A null list returns false; an empty key returns
                // true whenever at least one Keyword exists.
                string key = searchKey.ToLower();
                for (int i = 0; i < tags.Count; i++)
                {
                    if (tags[i].InnerText.ToLower().Contains(key))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Event handler for FilterListByNameTagStatus for the first tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterListByNameTagStatus(object sender, FilterEventArgs e)
        {
            try
            {
                XmlElement item = e.Item as XmlElement; ;
                if (item != null)
                {
                    // get camera name
                    string name = item.SelectSingleNode("CameraName").InnerText;

                    // get camera status
                    string status = ViewerUIUtilities.GetLocalizedCamStatus(item.SelectSingleNode("CameraStatus").InnerText);

                    // get camera tags
                    XmlNodeList tags = item.SelectNodes("descendant::Keyword");

                    // The status passes through ViewerUIUtilities.GetLocalizedCamStatus, so the
                    // key is compared with that function's result rather than with the raw
                    // CameraStatus. An item whose localized status is empty skips the test and
                    // keeps its default acceptance.
                    if ((name != null) && !string.IsNullOrEmpty(status))
                    {
                        string key = m_keyNormal.ToLower();

                        // A match on name, tag or status is enough. For example, key "Gate" with
                        // name "Lobby 1" and keyword "North Gate" fails on the name but passes
                        // through ContainsTag, so the camera is accepted if it is permitted and
                        // not a header.
                        if ((name.ToLower().Contains(key) || ContainsTag(tags, m_keyNormal) || status.ToLowerInvariant().Contains(key)) && HasPermission(item) && !IsCamItemHeader(item))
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
                // this handles the first time app loads and model hasn't been initialized
            }
        }

        /// <summary>
        /// Event handler for FilterListByNameTagStatus for the second tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterListByNameTagStatusSpecial(object sender, FilterEventArgs e)
        {
            try
            {
                XmlElement item = e.Item as XmlElement; ;
                if (item != null)
                {
                    // get storage server group id
                    string ssgId = item.SelectSingleNode("GroupId").InnerText;

                    // get camera name
                    string name = item.SelectSingleNode("CameraName").InnerText;

                    // get camera status
                    string status = ViewerUIUtilities.GetLocalizedCamStatus(item.SelectSingleNode("CameraStatus").InnerText);

                    // get camera tags
                    XmlNodeList tags = item.SelectNodes("descendant::Keyword");

                    // The special version requires GroupId, name and localized status all to be
                    // non-empty, and GroupId to equal m_ssgId, before the name, tag and status
                    // match is tried.
                    if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(status))
                    {
                        string key = m_keySpecial.ToLower();

                        if (string.Equals(ssgId, m_ssgId) && (name.ToLower().Contains(key) || ContainsTag(tags, m_keySpecial) || status.ToLowerInvariant().Contains(key)) && HasPermission(item) && !IsCamItemHeader(item))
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
                // this handles the first time app loads and model hasn't been initialized
            }
        }

        /// <summary>
        /// Event handler for filtering the camera status for the first tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStatusSelectionChangedNormal(object sender, SelectionChangedEventArgs e)
        {
            // The null check covers selection changes raised before the camera collection exists.
            // The selected item is then hard-cast, so it must be a ComboBoxItem whose Content is a
            // string.
            if (m_camCollectionNormal != null)
            {
                string key = (string)((ComboBoxItem)controlComboBoxCamStatusNormal.SelectedItem).Content;
                // The filter is first reset to permission only. If the entry chosen is the
                // all-statuses resource text, that reset is the whole result.
                FilterListByPermissionNormal();

                if (string.Compare(key, Application.Current.FindResource("stringConstantAllStatus").ToString()) != 0)
                {
                    // The chosen display text becomes m_keyNormal, and FilterListByStatus maps it
                    // back through GetTranslatedCamStatus before comparing it with CameraStatus.
                    m_keyNormal = key;
                    m_filterHandlerNormal = new FilterEventHandler(FilterListByStatus);
                    m_camCollectionNormal.Filter += m_filterHandlerNormal;
                    m_camSchedCollectionNormal.Filter -= m_schedFilterHandlerNormal;
                    m_schedFilterHandlerNormal = new FilterEventHandler(FilterScheduleAreaNormal);
                    m_camSchedCollectionNormal.Filter += m_schedFilterHandlerNormal;
                }
            }
        }

        /// <summary>
        /// Event handler for filtering the camera status for the second tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStatusSelectionChangedSpecial(object sender, SelectionChangedEventArgs e)
        {
            if (m_camCollectionSpecial != null)
            {
                // The special tab detaches both its camera and schedule handlers. Choosing all
                // statuses then restores group filtering through RefreshFilterBySsg instead of
                // leaving the list unfiltered.
                string key = (string)((ComboBoxItem)controlComboBoxCamStatusSpecial.SelectedItem).Content;
                m_camCollectionSpecial.Filter -= m_filterHandlerSpecial;
                m_camSchedCollectionSpecial.Filter -= m_schedFilterHandlerSpecial;

                if (string.Compare(key, Application.Current.FindResource("stringConstantAllStatus").ToString()) != 0)
                {
                    m_keySpecial = key;
                    m_filterHandlerSpecial = new FilterEventHandler(FilterListByStatusSpecial);
                    m_camCollectionSpecial.Filter += m_filterHandlerSpecial;
                    m_schedFilterHandlerSpecial = new FilterEventHandler(FilterScheduleAreaSpecial);
                    m_camSchedCollectionSpecial.Filter += m_schedFilterHandlerSpecial;
                }
                else
                {
                    RefreshFilterBySsg();
                }
            }
        }

        /// <summary>
        /// Event handler for FilterListByStatus for the first tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterListByStatus(object sender, FilterEventArgs e)
        {
            XmlElement item = e.Item as XmlElement;
            if (item != null)
            {
                string status = item.SelectSingleNode("CameraStatus").InnerText;
                // The raw CameraStatus is compared with the translated key, ignoring case. For
                // example, if the key equals controlComboBoxItemIdle001's content, it translates
                // to "Idle", and cameras whose status is "Idle" or "idle" pass.
                if (string.Compare(status, GetTranslatedCamStatus(m_keyNormal), true) == 0 && HasPermission(item) && !IsCamItemHeader(item))
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
        }

        /// <summary>
        /// Event handler for FilterListByStatus for the second tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterListByStatusSpecial(object sender, FilterEventArgs e)
        {
            XmlElement item = e.Item as XmlElement;
            if (item != null)
            {
                string ssgId = item.SelectSingleNode("GroupId").InnerText;
                string status = item.SelectSingleNode("CameraStatus").InnerText;

                // In this special version the comparison is exact and case-sensitive through
                // Equals, and it also requires GroupId to equal m_ssgId. An empty GroupId or
                // status keeps the default acceptance.
                if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(status))
                {
                    if (string.Equals(ssgId, m_ssgId) && status.Equals(GetTranslatedCamStatus(m_keySpecial)) && HasPermission(item) && !IsCamItemHeader(item))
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

        /// <summary>
        /// Returns a translated camera status
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        string GetTranslatedCamStatus(string status)
        {
            string correctStatus = status;
            // The displayed combo text is mapped to the status word that CameraStatus holds. Only
            // the 001 combo items are compared, even when the special tab calls this. For example,
            // a key equal to controlComboBoxItemError001's content returns "Error"; a key matching
            // none of the items is returned unchanged.
            if (string.Compare(correctStatus, controlComboBoxItemRecording001.Content.ToString()) == 0)
            {
                correctStatus = "Recording";
            }
            else if (string.Compare(correctStatus, controlComboBoxItemMonitoring001.Content.ToString()) == 0)
            {
                correctStatus = "Monitoring";
            }
            else if (string.Compare(correctStatus, controlComboBoxItemConnecting001.Content.ToString()) == 0)
            {
                correctStatus = "Connecting";
            }
            else if (string.Compare(correctStatus, controlComboBoxItemIdle001.Content.ToString()) == 0)
            {
                correctStatus = "Idle";
            }
            else if (string.Compare(correctStatus, controlComboBoxItemDisabled001.Content.ToString()) == 0)
            {
                correctStatus = "Disabled";
            }
            else if (string.Compare(correctStatus, controlComboBoxItemError001.Content.ToString()) == 0)
            {
                correctStatus = "Error";
            }
            else if (string.Compare(correctStatus, controlComboBoxItemUnlicensed001.Content.ToString()) == 0)
            {
                correctStatus = "Unlicensed";
            }
            return correctStatus;
        }

        /// <summary>
        /// Event handler for filtering for the camera models for the first tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnModelSelectionChangedNormal(object sender, SelectionChangedEventArgs e)
        {
            // Clearing or refilling the model combo raises SelectionChanged with nothing selected.
            // The IsEmpty check skips that case before Content is read from the selected item.
            if (m_camCollectionNormal != null && !controlComboBoxCamModelNormal.Items.IsEmpty)
            {
                string key = (string)((ComboBoxItem)controlComboBoxCamModelNormal.SelectedItem).Content;
                FilterListByPermissionNormal();

                // The all-camera-models entry, read from the MsgAllCameraModels resource, leaves
                // only the permission filter that was just applied. Any other model becomes
                // m_keyNormal for FilterListByModel.
                if (!key.Equals((string)Application.Current.FindResource("MsgAllCameraModels")))
                {
                    m_keyNormal = key;
                    m_filterHandlerNormal = new FilterEventHandler(FilterListByModel);
                    m_camCollectionNormal.Filter += m_filterHandlerNormal;
                    m_camSchedCollectionNormal.Filter -= m_schedFilterHandlerNormal;
                    m_schedFilterHandlerNormal = new FilterEventHandler(FilterScheduleAreaNormal);
                    m_camSchedCollectionNormal.Filter += m_schedFilterHandlerNormal;
                }
            }
        }

        /// <summary>
        /// Event handler for filtering for the camera models for the second tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnModelSelectionChangedSpecial(object sender, SelectionChangedEventArgs e)
        {
            if (m_camCollectionSpecial != null && !controlComboBoxCamModelSpecial.Items.IsEmpty)
            {
                string key = (string)((ComboBoxItem)controlComboBoxCamModelSpecial.SelectedItem).Content;
                // The special tab detaches both handlers here and re-applies the group filter for
                // the all-models entry, matching how it handles status.
                m_camCollectionSpecial.Filter -= m_filterHandlerSpecial;
                m_camSchedCollectionSpecial.Filter -= m_schedFilterHandlerSpecial;

                if (!key.Equals((string)Application.Current.FindResource("MsgAllCameraModels")))
                {
                    m_keySpecial = key;
                    m_filterHandlerSpecial = new FilterEventHandler(FilterListByModelSpecial);
                    m_camCollectionSpecial.Filter += m_filterHandlerSpecial;
                    m_schedFilterHandlerSpecial = new FilterEventHandler(FilterScheduleAreaSpecial);
                    m_camSchedCollectionSpecial.Filter += m_schedFilterHandlerSpecial;
                }
                else
                {
                    RefreshFilterBySsg();
                }
            }
        }

        /// <summary>
        /// Event handler FilterListByModel for the first tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterListByModel(object sender, FilterEventArgs e)
        {
            try
            {
                XmlElement item = e.Item as XmlElement; ;
                if (item != null)
                {
                    string model = item.SelectSingleNode("CameraServerType").InnerText;
                    if (!string.IsNullOrEmpty(model))
                    {

                        // The model is a whole-value match on CameraServerType, ignoring case with
                        // invariant culture, not a substring. Key "abc" matches "ABC" but not
                        // "ABC-2".
                        if (string.Equals(model, m_keyNormal, StringComparison.InvariantCultureIgnoreCase) && HasPermission(item) && !IsCamItemHeader(item))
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
                // this handles the first time app loads and model hasn't been initialized
            }
        }

        /// <summary>
        /// Event handler FilterListByModel for the second tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterListByModelSpecial(object sender, FilterEventArgs e)
        {
            try
            {
                XmlElement item = e.Item as XmlElement; ;
                if (item != null)
                {
                    string model = item.SelectSingleNode("CameraServerType").InnerText;
                    string groupId = item.SelectSingleNode("GroupId").InnerText;
                    if (!string.IsNullOrEmpty(model) && !string.IsNullOrEmpty(groupId))
                    {

                        // The special model filter also requires a non-empty GroupId equal to
                        // m_ssgId. A camera with an empty model or group keeps the default
                        // acceptance.
                        if (string.Equals(groupId, m_ssgId) && string.Equals(model, m_keySpecial, StringComparison.InvariantCultureIgnoreCase) && HasPermission(item) && !IsCamItemHeader(item))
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
                // this handles the first time app loads and model hasn't been initialized
            }
        }

        /// <summary>
        /// Event handler FilterListByHostNameOrIP for the first tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterListByHostNameOrIP(object sender, FilterEventArgs e)
        {
            XmlElement item = e.Item as XmlElement;
            if (item != null)
            {
                string hostName = item.SelectSingleNode("Host").InnerText;
                if (!string.IsNullOrEmpty(hostName))
                {
                    // The host match is a case-insensitive substring test, so a partial host name
                    // or a partial IP text both select cameras. An empty Host keeps the default
                    // acceptance.
                    if (hostName.ToLower().Contains(m_keyNormal.ToLower()) && HasPermission(item) && !IsCamItemHeader(item))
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

        /// <summary>
        /// Event handler FilterListByHostNameOrIP for the second tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterListByHostNameOrIPSpecial(object sender, FilterEventArgs e)
        {
            try
            {
                XmlElement item = e.Item as XmlElement;
                if (item != null)
                {
                    string groupId = item.SelectSingleNode("GroupId").InnerText;
                    string hostName = item.SelectSingleNode("Host").InnerText;
                    if (!string.IsNullOrEmpty(groupId) && !string.IsNullOrEmpty(hostName))
                    {
                        // Special host filter: both GroupId and Host must be non-empty, and
                        // GroupId must equal m_ssgId, before the substring test on the host.
                        if (string.Equals(groupId, m_ssgId) && hostName.ToLower().Contains(m_keySpecial.ToLower()) && HasPermission(item) && !IsCamItemHeader(item))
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
                // this handles the first time app loads and host hasn't been initialized
            }
        }

        /// <summary>
        /// Event handler for properties of camera for the first tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPropertiesClickNormal(object sender, RoutedEventArgs e)
        {
            XmlNode item = controlListBoxCamerasNormal.SelectedItem as XmlNode;
            if (item != null)
            {
                // The selected camera's GroupId and ID identify it for OpenCamPropertiesDlg, the
                // same pair that Refresh later receives as its camera context. With no selection
                // the click does nothing.
                string ssgId = item.SelectSingleNode("GroupId").InnerText;
                string camId = item.SelectSingleNode("ID").InnerText;
                OpenCamPropertiesDlg(ssgId, camId);
            }
        }

        /// <summary>
        /// Event handler for properties of camera for the second tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPropertiesClickSpecial(object sender, RoutedEventArgs e)
        {
            XmlNode item = controlListBoxCamerasSpecial.SelectedItem as XmlNode;
            if (item != null)
            {
                // The special tab passes the same pair from its own list box, so the properties
                // dialog opens for whichever tab's camera is selected.
                string ssgId = item.SelectSingleNode("GroupId").InnerText;
                string camId = item.SelectSingleNode("ID").InnerText;
                OpenCamPropertiesDlg(ssgId, camId);
            }
        }
    }
}
