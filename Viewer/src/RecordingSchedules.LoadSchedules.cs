/*
 * Lists cameras the user may view and shows their weekly (tab 0) and special-day (tab 1) recording
 * schedules next to the camera lists, keeping the two panes of each tab in step. Schedule items
 * are built from the XML configuration under m_root. Weekly items go straight onto the timeline,
 * while special-day items are stored per storage server group in m_ssgSpecialList until a special
 * day is shown. A search box in each tab narrows the camera list, and the schedule rows are
 * filtered to match it. Scrolling and zoom set the visible start time and redraw the grid lines.
 * Deactivating the window cancels a drag in progress and saves a moved item.
 */
#region
using System;
using System.Collections;
using System.Collections.Generic;
using System.Media;
using System.Collections.ObjectModel;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Media = System.Windows.Media;
using Windows = System.Windows;
#endregion

namespace Viewer
{
    public sealed partial class RecordingSchedules : Window, IDisposable
    {
        #region - Code for Camera Properties related -

        #region Open Cam Properties

        /// <summary>
        /// Opens the camera properties dialog modally, owned by this window so it stays on top and
        /// shares its icon. Nothing opens when either id is null or empty.
        /// </summary>
        private void OpenCamPropertiesDlg(string ssgId, string camId)
        {
            if (!String.IsNullOrEmpty(camId) && !String.IsNullOrEmpty(ssgId))
            {
                CameraProperties dialogSingle = new CameraProperties(ssgId, camId);
                dialogSingle.Owner = this;
                dialogSingle.Icon = Icon;
                dialogSingle.ShowDialog();
            }
        }

        /// <summary>
        /// Only shows the localized "not supported" message from application resources; nothing is
        /// disconnected.
        /// </summary>
        private void OnDisconnectClick(object sender, RoutedEventArgs e)
        {
            // Show NOT supported dialog
            MessageBox.Show((string)Application.Current.FindResource("MsgFeatureNotSupported"));
        }

        #endregion

        #region Update Thumbnail

        /// <summary>
        /// Opens the thumbnail update dialog for the one camera selected in the list of the active
        /// tab. The camera's group and id are read from the child nodes GroupId and ID of the
        /// selected XmlNode.
        /// </summary>
        private void OnUpdateThumbnailClick(object sender, RoutedEventArgs e)
        {
            XmlNode camNode = null;
            int selCamCount = 0;
            // Tab 0 is the weekly (normal) tab and tab 1 the special-day tab; any other index
            // leaves camNode null and the count at zero, so nothing opens.
            if (controlTabControlRecordingSchedules.SelectedIndex == 0)
            {
                camNode = controlListBoxCamerasNormal.SelectedItem as XmlNode;
                selCamCount = controlListBoxCamerasNormal.SelectedItems.Count;
            }
            else if (controlTabControlRecordingSchedules.SelectedIndex == 1)
            {
                camNode = controlListBoxCamerasSpecial.SelectedItem as XmlNode;
                selCamCount = controlListBoxCamerasSpecial.SelectedItems.Count;
            }

            // With zero or several cameras selected the click does nothing. SelectedItem alone
            // would return the first of many, so the count is checked as well.
            if (selCamCount == 1)
            {
                if (camNode != null)
                {
                    string ssgId = camNode.SelectSingleNode("GroupId").InnerText;
                    string camId = camNode.SelectSingleNode("ID").InnerText;
                    if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId))
                    {
                        UpdateThumbnail ut = UpdateThumbnail.GetInstance(ssgId, camId);
                        // The shared flag is set before the dialog is shown, so the dialog can
                        // tell it was opened from this window and not from camera properties.
                        ViewerUIUtilities.IsUpdateDialogNotFromCamProperties = true;
                        ut.Owner = this;
                        ut.Icon = Icon;
                        ut.ShowDialog();

                        // ShowDialog blocks until the dialog closes. The active tab's camera view
                        // is then refreshed so its items are shown again with the updated
                        // thumbnail.
                        if (controlTabControlRecordingSchedules.SelectedIndex == 0)
                        {
                            if ((m_camCollectionNormal != null) && (m_camCollectionNormal.View != null)) m_camCollectionNormal.View.Refresh();
                        }
                        else if (controlTabControlRecordingSchedules.SelectedIndex == 1)
                        {
                            if ((m_camCollectionSpecial != null) && (m_camCollectionSpecial.View != null)) m_camCollectionSpecial.View.Refresh();
                        }
                    }
                }
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// When the weekly search box loses focus and is empty, the search timer is stopped and the
        /// gray italic placeholder is put back with the m_categoryNormal text. Otherwise the timer
        /// is started to act on the typed text.
        /// </summary>
        private void OnSearchLostFocusNormal(object sender, EventArgs e)
        {
            string text = controlTextBoxNameOrTagOrStatus001.Text.Trim();
            // The untrimmed text is tested here, so a box holding only spaces counts as not empty
            // and starts the timer, while the trimmed copy is used only for m_isSearching.
            if (String.IsNullOrEmpty(controlTextBoxNameOrTagOrStatus001.Text))
            {
                if (m_dispatcherTimerNormal.IsEnabled)
                {
                    m_dispatcherTimerNormal.Stop();
                }
                controlTextBoxNameOrTagOrStatus001.FontStyle = FontStyles.Italic;
                controlTextBoxNameOrTagOrStatus001.Foreground = Brushes.Gray;
                // The gray brush marks the text as a placeholder. FocusSearchTextbox relies on
                // this to clear it when focus returns, instead of selecting it.
                controlTextBoxNameOrTagOrStatus001.Text = m_categoryNormal;
            }
            else
            {
                // Starting a running DispatcherTimer again restarts its interval, so each focus
                // loss delays the tick from this moment.
                m_dispatcherTimerNormal.Start();
            }

            // A search counts as finished only when the trimmed text is empty. For example, "  "
            // keeps the timer running but clears m_isSearching.
            if (m_isSearching && string.IsNullOrEmpty(text)) m_isSearching = false;
        }

        private void OnSearchLostFocusSpecial(object sender, EventArgs e)
        {
            string text = controlTextBoxNameOrTagOrStatus002.Text.Trim();
            if (String.IsNullOrEmpty(controlTextBoxNameOrTagOrStatus002.Text))
            {
                if (m_dispatcherTimerSpecial.IsEnabled)
                {
                    m_dispatcherTimerSpecial.Stop();
                }
                controlTextBoxNameOrTagOrStatus002.FontStyle = FontStyles.Italic;
                controlTextBoxNameOrTagOrStatus002.Foreground = Brushes.Gray;
                controlTextBoxNameOrTagOrStatus002.Text = m_categorySpecial;
            }
            else
            {
                m_dispatcherTimerSpecial.Start();
            }

            if (m_isSearching && string.IsNullOrEmpty(text)) m_isSearching = false;
        }

        private void OnSearchGotFocus(object sender, RoutedEventArgs e)
        {
            FocusSearchTextbox(sender);
        }

        private void OnSearchGotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            FocusSearchTextbox(sender);
        }

        /// <summary>
        /// Both the GotFocus and GotKeyboardFocus handlers come here. Black text is the user's own
        /// and gets selected for retyping; any other colour means the placeholder is shown, so it
        /// is cleared and the style is set to normal black for typing.
        /// </summary>
        private void FocusSearchTextbox(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox != null)
            {
                if (textBox.Foreground == Brushes.Black)
                    textBox.SelectAll();
                else
                {
                    // Clearing the placeholder here keeps the category label from being taken as
                    // search text.
                    textBox.Text = String.Empty;
                    textBox.FontStyle = FontStyles.Normal;
                    textBox.Foreground = Brushes.Black;
                }
            }
        }

        #endregion

        #region ScrollChanged

        /// <summary>
        /// Handles every scroll change of the weekly schedule area. A viewport resize redraws the
        /// grid and adjusts margins, vertical scrolling is mirrored onto the camera list, and
        /// horizontal scrolling moves the start of the visible time band.
        /// </summary>
        private void OnScrollChangedNormal(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // Resize handling waits for m_isLoaded, because the slider, grids and pixel scales
                // it reads are not ready before the window has loaded.
                if (m_isLoaded && (e.ViewportHeightChange != 0 || e.ViewportWidthChange != 0))
                {
                    // Clear grid lines
                    int zoomLevel = GetZoomLevel(controlSliderNormal.Value);
                    double normalPixelsPerTick = GetPixelPerTick(controlSliderNormal.Value, zoomLevel);
                    int normalMinutePerTick = GetMinutesPerTick(zoomLevel);

                    // Height increased, redraw GRID lines
                    if (e.ViewportHeightChange != 0)
                    {
                        // The grid is emptied of all drawn lines, then only the schedule list box
                        // and the rectangle are added back. This order keeps them underneath
                        // before DrawSchedAreaGrid adds the new lines for the current zoom.
                        controlGridSchedAreaNormal.Children.Clear();
                        controlGridSchedAreaNormal.Children.Add(controlListBoxSchedNormal);
                        controlGridSchedAreaNormal.Children.Add(controlRectangleNormal);

                        // The final argument selects the weekly tab (0). The grid starts at the
                        // current band start using the pixels per tick and minutes per tick from
                        // the slider's zoom level.
                        DrawSchedAreaGrid(m_TimebandNormalStart, normalPixelsPerTick, normalMinutePerTick, zoomLevel, 0);
                    }

                    // Horizontal Scrollbar visibility
                    // Set ScrollViewer Margin so that Scrollbar will not cause overlap
                    if (controlScrollViewerSchedAreaNormal.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                    {
                        // A zero value means no space should be reserved. Otherwise the camera
                        // list is given a bottom margin of that height, so both panes keep the
                        // same visible height when the horizontal scrollbar shows.
                        if (m_horizontalScrollbarEnabledNormal != 0)
                        {
                            Thickness margin = new Thickness(0);
                            // NOTE: Use Bottom instead of Right because this is the way
                            // it works for Vertical Scrollbar in ScrollViewerListNormal and now
                            // we are using it in reverse for this ScrollViewer
                            margin.Bottom = m_horizontalScrollbarEnabledNormal;
                            controlScrollViewerListNormal.Margin = margin;
                        }
                    }
                }
                // Mirroring the offset keeps camera names level with their schedule rows.
                // OnNormalCamlistScrollChange mirrors back, and since the offset is already equal
                // the second change is zero, so the two handlers do not loop.
                if (e.VerticalChange != 0)
                {
                    controlScrollViewerListNormal.ScrollToVerticalOffset(e.VerticalOffset);
                    RefreshNormalScheduleUI();
                }
                // The start of the visible time band is rebuilt from the horizontal offset, so the
                // day-and-time labels follow the scrolled position.
                if (e.HorizontalChange != 0) // Changing timeband
                {
                    // Set timeband to be in view
                    m_TimebandNormalStart = new DateTime(1, 1, 1, 0, 0, 0);
                    // The band starts at midnight of the first day of the week. For example, an
                    // offset of 600 px at 2 px per minute adds 300 minutes, giving 05:00 on that
                    // first day.
                    m_TimebandNormalStart = m_TimebandNormalStart.AddMinutes(e.HorizontalOffset / m_NormalPixelsPerMin);

                    RefreshNormalScheduleUI();
                }
            }
            catch
            {
                // Do nothing; this is to avoid App Crash
            }

        }

        /// <summary>
        /// Mirrors vertical scrolling of the weekly camera list onto the schedule area. Horizontal
        /// changes are ignored because the list does not scroll in time.
        /// </summary>
        private void OnNormalCamlistScrollChange(object sender, ScrollChangedEventArgs e)
        {
            if (e.VerticalChange != 0)
            {
                controlScrollViewerSchedAreaNormal.ScrollToVerticalOffset(e.VerticalOffset);
            }
        }

        /// <summary>
        /// The special-day counterpart of OnScrollChangedNormal, using tab 1 and the special
        /// fields. It has no try/catch, so an exception in the resize path is not swallowed here.
        /// </summary>
        private void OnScrollChangedSpecial(object sender, ScrollChangedEventArgs e)
        {
            if (m_isLoaded && (e.ViewportHeightChange != 0 || e.ViewportWidthChange != 0))
            {
                // Clear grid lines
                int zoomLevel = GetZoomLevel(controlSliderSpecial.Value);
                double specialPixelsPerTick = GetPixelPerTick(controlSliderSpecial.Value, zoomLevel);
                int specialMinutePerTick = GetMinutesPerTick(zoomLevel);

                // Height increased, redraw GRID lines
                if (e.ViewportHeightChange != 0)
                {
                    controlGridSchedAreaSpecial.Children.Clear();
                    controlGridSchedAreaSpecial.Children.Add(controlListBoxSchedSpecial);
                    controlGridSchedAreaSpecial.Children.Add(controlRectangleSpecial);

                    DrawSchedAreaGrid(m_TimebandSpecialStart, specialPixelsPerTick, specialMinutePerTick, zoomLevel, 1);
                }
                // Horizontal Scrollbar visibility
                // Set ScrollViewer Margin so that Scrollbar will not cause overlap
                if (controlScrollViewerSchedAreaSpecial.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                {
                    if (m_horizontalScrollbarEnabledSpecial != 0)
                    {
                        Thickness margin = new Thickness(0);
                        // NOTE: Use Bottom instead of Right because this is the way
                        // it works for Vertical Scrollbar in ScrollViewerListSpecial and now
                        // we are using it in reverse for this ScrollViewer
                        margin.Bottom = m_horizontalScrollbarEnabledSpecial;
                        controlScrollViewerListSpecial.Margin = margin;
                    }
                }
            }

            // Keeps the special-day camera list level with the schedule rows.
            // OnSpecialCamlistScrollChanged mirrors the other way, and a zero change there ends
            // the exchange.
            if (e.VerticalChange != 0)
            {
                controlScrollViewerListSpecial.ScrollToVerticalOffset(e.VerticalOffset);
                RefreshSpecialScheduleUI();
            }
            if (e.HorizontalChange != 0) // Changing timeband
            {
                // Set timeband to be in view
                m_TimebandSpecialStart = new DateTime(1, 1, 1, 0, 0, 0);
                m_TimebandSpecialStart = m_TimebandSpecialStart.AddMinutes(e.HorizontalOffset / m_SpecialPixelsPerMin);

                RefreshSpecialScheduleUI();
            }
        }

        /// <summary>
        /// Mirrors the special-day camera list's vertical scrolling onto its schedule area.
        /// </summary>
        private void OnSpecialCamlistScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.VerticalChange != 0)
            {
                controlScrollViewerSchedAreaSpecial.ScrollToVerticalOffset(e.VerticalOffset);
            }
        }

        /// <summary>
        /// Scrolls the active tab's camera list by the wheel delta. A forward notch gives a
        /// positive delta, such as 120, which is subtracted so the view moves up 120 pixels. Any
        /// tab other than 0 is treated as the special tab.
        /// </summary>
        private void OnCamlistMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (controlTabControlRecordingSchedules.SelectedIndex == 0)
                controlScrollViewerListNormal.ScrollToVerticalOffset(controlScrollViewerListNormal.VerticalOffset - e.Delta);
            else
                controlScrollViewerListSpecial.ScrollToVerticalOffset(controlScrollViewerListSpecial.VerticalOffset - e.Delta);
        }

        /// <summary>
        /// Same wheel handling as OnCamlistMouseWheel, applied to the schedule area of the active
        /// tab.
        /// </summary>
        private void OnCamSchedMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (controlTabControlRecordingSchedules.SelectedIndex == 0)
                controlScrollViewerSchedAreaNormal.ScrollToVerticalOffset(controlScrollViewerSchedAreaNormal.VerticalOffset - e.Delta);
            else
                controlScrollViewerSchedAreaSpecial.ScrollToVerticalOffset(controlScrollViewerSchedAreaSpecial.VerticalOffset - e.Delta);
        }
        #endregion

        #region Mouse Related

        /// <summary>
        /// Marking the tunnelling preview event handled keeps a right-button press from reaching
        /// the schedule elements beneath.
        /// </summary>
        private void OnSchedPreviewMouseRightButtonDown(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }

        #endregion

        #region Buttons

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
        #endregion

        #region CreateCollectionList
        /// <summary>
        /// Builds one CameraSchedule row per camera the user may view, for the weekly list
        /// (isSpecial false) or the special-day list. Any exception is swallowed, and the rows
        /// built so far are returned, possibly none.
        /// </summary>
        private Collection<CameraSchedule> CreateCameraScheduleList(bool isSpecial)
        {
            XmlNodeList ssgList = null;
            XmlNodeList camList = null;
            String tempSsgId = null;
            String tempCamId = null;
            CameraSchedule camSched = null;
            Collection<CameraSchedule> collectionList = null;

            try
            {
                collectionList = new Collection<CameraSchedule>();
                // Cameras are found under each group node's parent, not under the group node
                // itself, so the group and its cameras are treated as siblings in the
                // configuration tree.
                ssgList = m_root.SelectNodes("descendant::StorageServerGroupObject");
                // Get SSGs

                if (ssgList != null)
                {
                    for (int i = 0; i < ssgList.Count; i++)
                    {
                        // The group id is read once per group and paired with each camera id for
                        // the permission checks below.
                        tempSsgId = ssgList[i].SelectSingleNode("ID").InnerText;
                        // Get CAMs
                        camList = ssgList[i].ParentNode.SelectNodes("descendant::CameraObject");
                        if (camList != null)
                        {
                            for (int j = 0; j < camList.Count; j++)
                            {
                                // Get CAM
                                tempCamId = camList[j].SelectSingleNode("ID").InnerText;

                                // Cameras without the CamView permission get no row at all, so
                                // they are missing from the schedule area as well as from the
                                // filter results.
                                if (m_configMngr.HasPermissionForCamera(tempSsgId, tempCamId, VCM.VCM_PermissionType.LiveViewing))
                                {
                                    camSched = new CameraSchedule();
                                    camSched.RegisterForAddSched(new ViewerUIUtilities.AddScheduleCallback(AddSchedFromContextMenu));
                                    camSched.camId = tempCamId;
                                    camSched.IsUseWeeklySchedChecked = false;
                                    camSched.camName = camList[j].SelectSingleNode("CameraName").InnerText;
                                    camSched.IsSpecial = isSpecial;
                                    camSched.ssgId = tempSsgId;

                                    // A camera the user may view but whose schedule may not be
                                    // changed is kept and marked as a dummy through SetAsDummy.
                                    if (!m_configMngr.HasPermissionForCamera(camSched.ssgId, camSched.camId, VCM.VCM_PermissionType.VCM_PermissionScheduleItem))
                                    {

                                        camSched.SetAsDummy();

                                        // Replace the drag handlers of the camera schedule style
                                        // with ones that skip dummy rows, so that a camera without
                                        // schedule change permission cannot be dragged on
                                        Style sStyle = TryFindResource("CameraSchedStyleRecSched") as Style;
                                        // The style resource may be absent, in which case the row
                                        // keeps its default handlers.
                                        if (sStyle != null)
                                        {
                                            // WPF seals a style once it is first applied, and its
                                            // setters cannot be changed after that. This branch
                                            // therefore only takes effect while the style is still
                                            // unsealed.
                                            if (!sStyle.IsSealed)
                                            {
                                                SetterBaseCollection setterCollection = sStyle.Setters;
                                                if (setterCollection != null)
                                                {
                                                    EventSetter evSetter = null;
                                                    for (int x = 0; x < setterCollection.Count; x++)
                                                    {
                                                        evSetter = setterCollection[x] as EventSetter;
                                                        if (evSetter != null)
                                                        {

                                                            // The press and release handlers, and below the move
                                                            // handler, are swapped for ones that do nothing on a
                                                            // dummy row and pass other rows on to the usual
                                                            // handlers. Because the style is a shared resource,
                                                            // the swap reaches every element that uses it.
                                                            if (evSetter.Event == Windows.UIElement.PreviewMouseLeftButtonDownEvent || evSetter.Event == Windows.UIElement.MouseLeftButtonUpEvent)
                                                            {
                                                                evSetter.Handler = new MouseButtonEventHandler(this.DummyMouseButtonEventHandler);
                                                            }

                                                            else if (evSetter.Event == Windows.UIElement.MouseMoveEvent)
                                                            {
                                                                evSetter.Handler = new MouseEventHandler(this.DummyMouseEventHandler);
                                                            }
                                                        }
                                                    } // for loop
                                                }// count is not 0
                                            }// style is not sealed
                                        }// find resource is not null
                                    }// has no camera edit permission
                                    // Every camera row the user may view is added, whether or not
                                    // it is a dummy.
                                    collectionList.Add(camSched);
                                }// view has permission
                            }// cam for
                        }// cam list not null
                    }// ssg for
                }
            }
            catch
            {
                // Do nothing; this is to avoid App Crash
            }

            // The collection is never null, because it is created first inside the try and nothing
            // before it can throw.
            return collectionList;
        }

        // Dummy event handler to avoid dragging, and Right mouse button on dragging camera sched;
        // rows that are not dummies keep the usual press and release handlers
        private void DummyMouseButtonEventHandler(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            CameraSchedule camSched = (item != null) ? item.Content as CameraSchedule : null;
            if (camSched != null && !camSched.IsDummy)
            {
                if (e.RoutedEvent == Windows.UIElement.PreviewMouseLeftButtonDownEvent)
                {
                    OnCamSchedLeftButtonDown(sender, e);
                }
                else
                {
                    OnCamSchedLeftButtonUp(sender, e);
                }
            }
        }

        /// <summary>
        /// A handler with the mouse move signature, used to replace the style's move setter so
        /// moving over a dummy row does nothing, while other rows keep the usual move handler.
        /// </summary>
        private void DummyMouseEventHandler(object sender, MouseEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            CameraSchedule camSched = (item != null) ? item.Content as CameraSchedule : null;
            if (camSched != null && !camSched.IsDummy)
            {
                OnCamSchedMouseMove(sender, e);
            }
        }
        #endregion

        #region Filters
        /// <summary>
        /// Filter callback for the weekly schedule rows. A row is kept only if its camera is still
        /// among the items of the weekly camera list box, which reflects the current search.
        /// </summary>
        private void FilterScheduleAreaNormal(object sender, FilterEventArgs e)
        {
            CameraSchedule camSched = e.Item as CameraSchedule;
            if (camSched != null)
            {
                if (IsInFilteredCamList(camSched.ssgId, camSched.camId, controlListBoxCamerasNormal))
                    e.Accepted = true;
                else
                {
                    e.Accepted = false;
                    // Clearing the background of a hidden row keeps it from showing a stale hover
                    // or selection colour when it is accepted again later.
                    camSched.Background = null;
                }
            }
        }

        private void FilterScheduleAreaSpecial(object sender, FilterEventArgs e)
        {
            CameraSchedule camSched = e.Item as CameraSchedule;
            if (camSched != null)
            {
                if (IsInFilteredCamList(camSched.ssgId, camSched.camId, controlListBoxCamerasSpecial))
                    e.Accepted = true;
                else
                {
                    e.Accepted = false;
                    camSched.Background = null;
                }
            }
        }

        /// <summary>
        /// Scans every item of the list box for one whose GroupId and ID both equal the given pair.
        /// Each call is linear in the number of cameras, so filtering all rows costs the row count
        /// times the list size.
        /// </summary>
        private bool IsInFilteredCamList(string ssgId, string camId, ListBox listbox)
        {
            XmlElement xmle = null;
            if (listbox != null)
            {
                String ssg = null, cam = null;
                for (int i = 0; i < listbox.Items.Count; i++)
                {
                    xmle = listbox.Items[i] as XmlElement;
                    if (xmle != null)
                    {
                        // Items that are not XmlElements, or that have an empty group or id, never
                        // match.
                        ssg = xmle.SelectSingleNode("GroupId").InnerText;
                        cam = xmle.SelectSingleNode("ID").InnerText;

                        if (!string.IsNullOrEmpty(cam) && !string.IsNullOrEmpty(ssg))
                        {
                            if (string.Equals(ssgId, ssg) && string.Equals(camId, cam))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Attaches the filter handler for the given tab: 0 is weekly and any other value is
        /// special.
        /// </summary>
        private void ManageScheduleAreaFilter(int tab)
        {
            if (tab == 0)
            {
                // The old handler is removed before the new one is added, so exactly one filter is
                // attached however often this runs.
                m_camSchedCollectionNormal.Filter -= m_schedFilterHandlerNormal;
                m_schedFilterHandlerNormal = new FilterEventHandler(FilterScheduleAreaNormal);
                m_camSchedCollectionNormal.Filter += m_schedFilterHandlerNormal;
            }
            else
            {
                m_camSchedCollectionSpecial.Filter -= m_schedFilterHandlerSpecial;
                m_schedFilterHandlerSpecial = new FilterEventHandler(FilterScheduleAreaSpecial);
                m_camSchedCollectionSpecial.Filter += m_schedFilterHandlerSpecial;
            }
        }
        #endregion

        #region WindowDeactivated Event

        /// <summary>
        /// On deactivation the placeholders are restored, the selected camera ids of both tabs are
        /// saved and the lists are cleared of selection. A drag that began on the grid is then
        /// cancelled, and a moved schedule item is saved.
        /// </summary>
        private void OnWindowDeactivated(object sender, EventArgs e)
        {
            // When the flag is set, deactivation is ignored entirely, so none of the steps below
            // run.
            if (m_isIgnoreEventHandler)
                return;
            if (string.IsNullOrEmpty(controlTextBoxNameOrTagOrStatus001.Text))
            {
                controlTextBoxNameOrTagOrStatus001.FontStyle = FontStyles.Italic;
                controlTextBoxNameOrTagOrStatus001.Foreground = Brushes.Gray;
                controlTextBoxNameOrTagOrStatus001.Text = m_categoryNormal;
            }

            if (string.IsNullOrEmpty(controlTextBoxNameOrTagOrStatus002.Text))
            {
                controlTextBoxNameOrTagOrStatus002.FontStyle = FontStyles.Italic;
                controlTextBoxNameOrTagOrStatus002.Foreground = Brushes.Gray;
                controlTextBoxNameOrTagOrStatus002.Text = m_categorySpecial;
            }

            // RECORD Selection for CAM List
            // Save the currently selected item for checking listboxitem.isselected
            m_selectedItemsNormalTab = new Collection<string>();
            // Only the ID text of each selected camera is saved, not its GroupId, so two cameras
            // that share an id in different groups cannot be told apart when the selection is
            // restored.
            for (int i = 0; i < controlListBoxCamerasNormal.SelectedItems.Count; i++)
            {
                XmlElement xEl = controlListBoxCamerasNormal.SelectedItems[i] as XmlElement;
                m_selectedItemsNormalTab.Add(xEl.SelectSingleNode("ID").InnerText);
            }

            m_selectedItemsSpecialTab = new Collection<string>();
            for (int i = 0; i < controlListBoxCamerasSpecial.SelectedItems.Count; i++)
            {
                XmlElement xEl = controlListBoxCamerasSpecial.SelectedItems[i] as XmlElement;
                m_selectedItemsSpecialTab.Add(xEl.SelectSingleNode("ID").InnerText);
            }

            // Unselect Items In List
            UnselectCamListItems();

            // Code related to Adding Recording Schedule upon
            // MouseEnter. The conditional guard is to prevent
            // the Activate action if Context Menu is running
            // in DEACTIVATE EVENT
            if ((OwnedWindows.Count == 0) && (!m_isPerformingLeftButtonUp) && m_isClickedOnGrid)
            {
                // The drag covers the camera rows from m_dragCurStartCamIndex to
                // m_dragCurEndCamIndex inclusive. Each row's temporary drag items are removed so
                // that no half-drawn schedule is left behind.
                for (int i = m_dragCurStartCamIndex; i <= m_dragCurEndCamIndex; i++)
                {
                    CameraSchedule camSched = GetCamSchedInList(controlTabControlRecordingSchedules.SelectedIndex, i);
                    if (camSched != null)
                    {
                        RemoveDragSchedule(camSched); // Remove all Drag Schedule Items
                    }
                }

                // Resetting the drag state and releasing mouse capture stop later mouse events
                // from continuing a drag that has been cancelled.
                m_schedItemForDragging = null;
                m_isClickedOnGrid = false;
                // Capture must be released here, otherwise this window would keep receiving mouse
                // input after losing activation.
                Mouse.Capture(null);
                SetMouseOverCamSchedBG(null, controlTabControlRecordingSchedules.SelectedIndex); // Remove Background
            }

            // An item dragged to a new position is saved and deselected, so a move is not lost
            // when the user switches to another window.
            if (m_isSchedItemMoved && (m_currentScheduleItem != null))
            {
                SaveChanges(m_currentScheduleItem);
                m_currentScheduleItem.DeselectScheduleItem();
            }
        }
        #endregion

        #region LoadSchedule
        /// <summary>
        /// Reads every ScheduleObject of each viewable camera. Weekly ranges are added to tab 0 at
        /// once, and special-day ranges are attached to their SpecialObject in a SsgSpecialSched
        /// per group. Any exception stops loading silently, keeping what was loaded so far.
        /// </summary>
        private void LoadScheduleItems()
        {
            try
            {
                string camId;
                // m_ssgSpecialList is replaced on every call, so earlier special-day data does not
                // carry over into a reload.
                XmlNodeList ssgList = m_root.SelectNodes("descendant::StorageServerGroupObject");
                m_ssgSpecialList = new ArrayList();
                if (ssgList != null)
                {
                    SsgSpecialSched ssgSpecialSched;

                    string schedId;
                    XmlNodeList schedItemList;
                    XmlNodeList weeklyList;
                    XmlNode modeNode;
                    SpecialObject specialObject;
                    XmlNode durationNode;
                    double durationInPx;
                    XmlNode specialStartNode;
                    double position;
                    Brush color;
                    string modes;
                    RecordingScheduleItem schedItem;
                    XmlNode specialNode;
                    string ssgId;
                    foreach (XmlNode ssg in ssgList)
                    {
                        ssgId = ssg.SelectSingleNode("ID").InnerText;

                        // Add SSG for SpecialObj
                        ssgSpecialSched = new SsgSpecialSched();
                        // Each group gets its own list of special days, read from that group's
                        // configuration node.
                        ssgSpecialSched.SsgId = ssgId;
                        ssgSpecialSched.SpecialObjectList = GetSpecialObjectList(ssgId) ?? new ArrayList();

                        XmlNodeList camList = ssg.ParentNode.SelectNodes("descendant::CameraObject");
                        if (camList != null)
                        {
                            foreach (XmlNode cam in camList)
                            {
                                camId = cam.SelectSingleNode("ID").InnerText;
                                if (m_configMngr.HasPermissionForCamera(ssgId, camId, VCM.VCM_PermissionType.LiveViewing))
                                {
                                    schedItemList = cam.SelectNodes("descendant::ScheduleObject");
                                    if (schedItemList != null)
                                    {
                                        foreach (XmlNode schedItemNode in schedItemList)
                                        {
                                            // Get Schedule ID
                                            schedId = schedItemNode.SelectSingleNode("ID").InnerText;
                                            modeNode = schedItemNode.SelectSingleNode("RecordingModes");
                                            // Both the colour and the label come from the
                                            // RecordingModes node, and a schedule with no colour
                                            // or an empty label is skipped entirely.
                                            color = GetColor(modeNode);
                                            modes = GetSchedItemLabel(modeNode, ssgId);
                                            // This test gates both kinds of schedule, so a
                                            // special-day schedule with no colour or label is not
                                            // stored either.
                                            if (color != null && !String.IsNullOrEmpty(modes))
                                            {
                                                // Normal Schedule
                                                if (schedItemNode.SelectSingleNode("Normal") != null)
                                                {
                                                    weeklyList = schedItemNode.SelectNodes("descendant::WeeklyTimeRange");
                                                    LoadNormalSchedule(weeklyList, ssgId, camId, schedId, color, modes);
                                                }
                                                // Special Schedule
                                                else
                                                {
                                                    specialNode = schedItemNode.SelectSingleNode("Special");
                                                    if (specialNode != null)
                                                    {
                                                        string specialDayRef = specialNode.SelectSingleNode("SpecialDayRef").InnerText;

                                                        // The SpecialDayRef text picks the special day
                                                        // within this group's list only.
                                                        specialObject = GetSpecialObject(specialDayRef, ssgSpecialSched.SpecialObjectList);

                                                        durationNode = specialNode.SelectSingleNode("descendant::Duration");
                                                        if (durationNode != null)
                                                        {
                                                            // The final argument 1 selects the special-day
                                                            // scale. A length of -1 is treated as not drawable,
                                                            // and the range is left out.
                                                            durationInPx = ComputeSchedItemLength(durationNode.InnerText, 1);
                                                            if (durationInPx != -1)
                                                            {
                                                                specialStartNode = specialNode.SelectSingleNode("descendant::StartTime");
                                                                // The special item is positioned from its start time
                                                                // alone, with day index 0, on the special tab's
                                                                // scale.
                                                                position = ComputeSchedItemPosition(0, XmlConvert.ToDateTime(specialStartNode.InnerText, XmlDateTimeSerializationMode.Unspecified), 1);
                                                                schedItem = CreateSchedItem(ssgId, camId, schedId, durationInPx, position, color, modes, 1);
                                                                if (specialObject != null) specialObject.AddScheduleItemToList(schedItem);
                                                            }
                                                        }
                                                    }
                                                } // else Special Schedule
                                            } // modeNode isNotNull
                                        }//for each schedItem in cam
                                    }//schedItemList isNotNullOrNoObjectExist
                                }//HasPermissionForCamera
                            } // for CAM
                        }// camList isNotNull
                        // Special days are sorted with m_comparer once all of a group's items are
                        // attached, then the group is appended to m_ssgSpecialList, where
                        // FindSsgSpecialSched looks it up.
                        ssgSpecialSched.SpecialObjectList.Sort(m_comparer);
                        m_ssgSpecialList.Add(ssgSpecialSched);
                    }// ssgList isNotNull
                }
            }
            catch
            {
                // Do nothing; this is to avoid App Crash
            }
        }

        /// <summary>
        /// Builds one SpecialObject for each SpecialDayObject in the group's configuration, each
        /// with its id, name and sorted date list. It returns null when the configuration manager
        /// has no node for the group.
        /// </summary>
        private ArrayList GetSpecialObjectList(string ssgId)
        {
            XmlNode sgsNode = m_configMngr.GetSsgConfigNode(ssgId);
            if (sgsNode != null)
            {
                XmlNodeList specialDayList = sgsNode.SelectNodes("SpecialDayObject");

                ArrayList specialObjectList = new ArrayList();
                SpecialObject specialObject;
                ArrayList dateList;
                XmlNodeList dateNodeList;
                foreach (XmlNode specialDayNode in specialDayList)
                {
                    specialObject = new SpecialObject();
                    specialObject.SpecialId = specialDayNode.SelectSingleNode("ID").InnerText;
                    specialObject.SpecialName = specialDayNode.SelectSingleNode("SpecialDayName").InnerText;
                    dateList = new ArrayList();
                    dateNodeList = specialDayNode.SelectNodes("Date");
                    foreach (XmlNode dateNode in dateNodeList)
                    {
                        dateList.Add(XmlConvert.ToDateTime(dateNode.InnerText, XmlDateTimeSerializationMode.Unspecified));
                    }

                    // The dates are sorted in ascending order before SetDateList receives them, so
                    // the list is in date order.
                    dateList.Sort();
                    specialObject.SetDateList(dateList);

                    specialObjectList.Add(specialObject);
                }

                return specialObjectList;
            }

            return null;
        }

        /// <summary>
        /// Creates the items for one weekly schedule, one per WeeklyTimeRange, along with the extra
        /// dummy items needed where the week wraps around. It returns the items it created, and
        /// each is also added to tab 0 as it is made.
        /// </summary>
        private Collection<RecordingScheduleItem> LoadNormalSchedule(XmlNodeList weeklyList, string ssgId, string camId, string schedId, Brush color, string modes)
        {
            Collection<RecordingScheduleItem> normalList = new Collection<RecordingScheduleItem>();

            try
            {
                // The duration is read from the first range only and used for all ranges of this
                // schedule. An empty weeklyList throws here, which is caught, and an empty list is
                // returned.
                XmlNode weeklyDurationNode = weeklyList[0].SelectSingleNode("Duration");
                if (weeklyDurationNode != null)
                {
                    double length = ComputeSchedItemLength(weeklyDurationNode.InnerText, 0);
                    // When ComputeSchedItemLength returns -1, none of the schedule's ranges are
                    // drawn.
                    if (length != -1) // if not infinite
                    {
                        XmlNode dayOfWeekNode;
                        XmlNode startTimeNode;
                        double position;
                        RecordingScheduleItem schedItem;
                        DateTime startTime;
                        // The dummy brush comes from the application resources and colours the
                        // wrap-around copies.
                        Brush dummyBrush = Application.Current.TryFindResource("ScheduleItemDummy") as Brush;

                        foreach (XmlNode weekly in weeklyList)
                        {
                            dayOfWeekNode = weekly.SelectSingleNode("descendant::DayOfWeek");
                            startTimeNode = weekly.SelectSingleNode("descendant::StartTime");

                            if (dayOfWeekNode != null && startTimeNode != null)
                            {
                                startTime = XmlConvert.ToDateTime(startTimeNode.InnerText, XmlDateTimeSerializationMode.Unspecified);
                                // Only the time of day is kept, placed on 0001-01-01. This gives
                                // ComputeSundayToMondayDummy a fixed reference date, and the day
                                // of the week is supplied separately.
                                startTime = new DateTime(1, 1, 1, startTime.Hour, startTime.Minute, startTime.Second);
                                // The position combines the day index from
                                // ScheduleValueConverters.GetDayOfWeek with the time of day, on
                                // the weekly scale.
                                position = ComputeSchedItemPosition(ScheduleValueConverters.GetDayOfWeek(dayOfWeekNode.InnerText), startTime, 0);
                                schedItem = CreateSchedItem(ssgId, camId, schedId, length, position, color, modes, 0);
                                AddScheduleItem(schedItem, 0);
                                normalList.Add(schedItem);

                                // The week runs from Monday to Sunday. A Monday range is copied
                                // 168 hours (one week) to the right, past the end of Sunday, so
                                // the timeline continues without a gap when scrolled beyond the
                                // week.
                                if (dayOfWeekNode.InnerText.Equals("Monday")) // Sunday is the last day of the week
                                {
                                    // The copy has the same length and label but the dummy brush,
                                    // and it is marked as a dummy.
                                    schedItem = CreateSchedItem(ssgId, camId, schedId, length, position + m_NormalPixelsPerHr * 168, dummyBrush, modes, 0);
                                    schedItem.SetAsDummy();
                                    AddScheduleItem(schedItem, 0);
                                    normalList.Add(schedItem);
                                }
                                // A Sunday range that runs past midnight also gets a dummy at
                                // position 0, the start of Monday, covering the part that spills
                                // into the next week.
                                if (dayOfWeekNode.InnerText.Equals("Sunday"))
                                {
                                    // Only a positive remainder is drawn, so a Sunday range that
                                    // ends by midnight adds nothing.
                                    double dummy = ComputeSundayToMondayDummy(startTime, length);
                                    if (dummy > 0)
                                    {
                                        schedItem = CreateSchedItem(ssgId, camId, schedId, dummy, 0, dummyBrush, modes, 0);
                                        schedItem.SetAsDummy();
                                        AddScheduleItem(schedItem, 0);
                                        normalList.Add(schedItem);
                                    }
                                }
                            } // dayOfWeekNode isNotNull
                        } // foreach WeeklyTimeRange
                    } // not DUMMY IN TICKS
                }// WeeklyDurationNode isNotNull
            }
            catch
            {
                // Do nothing; this is to avoid App Crash
            }

            return normalList;
        }

        /// <summary>
        /// Adds the stored items of one special day to tab 1 for cameras the user may view, and
        /// collects those already marked selected into m_selectedItemsSpecial.
        /// </summary>
        private void LoadSpecialSchedule(string ssgId, string id)
        {
            SpecialObject specialObject = GetSpecialObjectFromSsgList(ssgId, id);
            if (specialObject.SchedItemList != null)
            {
                foreach (RecordingScheduleItem schedItem in specialObject.SchedItemList)
                {
                    if (m_configMngr.HasPermissionForCamera(schedItem.SsgId, schedItem.CamId, VCM.VCM_PermissionType.LiveViewing))
                    {
                        AddScheduleItem(schedItem, 1);
                        // Adding items that were selected before to m_selectedItemsSpecial keeps
                        // the selection in step when a special day is shown again.
                        if (schedItem.IsSelected) m_selectedItemsSpecial.Add(schedItem);
                    }
                }
            }
        }

        /// <summary>
        /// To get the Special Object based on Special Object List associated with an SSG.
        /// </summary>
        private SpecialObject GetSpecialObjectFromSsgList(string ssgId,string specialId)
        {
            // FindSsgSpecialSched returns -1 when the group has no entry, and then null is
            // returned.
            int ssgSchedIndex = FindSsgSpecialSched(ssgId);
            if (ssgSchedIndex != -1)
            {
                SsgSpecialSched ssgSched = (SsgSpecialSched)m_ssgSpecialList[ssgSchedIndex];
                SpecialObject specialObject = GetSpecialObject(specialId, ssgSched.SpecialObjectList);
                return specialObject;
            }
            return null;
        }

        /// <summary>
        /// To get the special object that is associated with the id
        /// </summary>
        /// <param name="id">id that associated with the special object</param>
        /// <param name="list">list o various special object</param>
        /// <returns>spec obj associated with the id</returns>
        private SpecialObject GetSpecialObject(string id, ArrayList list)
        {
            // A linear search with ordinal Equals on SpecialId. The first match is returned, and
            // null is returned when there is none.
            foreach (SpecialObject specObj in list)
            {
                if (specObj.SpecialId.Equals(id))
                {
                    return specObj;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns how many pixels of a Sunday range fall after midnight. For example, at 10 px per
        /// hour, a start of 22:00 with a length of 40 px (4 h) leaves 2 h, or 20 px, before Monday,
        /// so 20 px spill over.
        /// </summary>
        private double ComputeSundayToMondayDummy(DateTime startTime, double duration)
        {
            // This is midnight at the end of the time stored on 0001-01-01, which stands for the
            // end of Sunday here. It works because startTime was placed on 0001-01-01 in
            // LoadNormalSchedule.
            DateTime mondayStart = new DateTime(1, 1, 2, 0, 0, 0);
            TimeSpan untilMonday = mondayStart - startTime;
            double pxUntilMonday = untilMonday.TotalHours * m_NormalPixelsPerHr;
            // A zero or negative result means the range ends by midnight, and the caller then
            // skips the dummy.
            return duration - pxUntilMonday;
        }

        /// <summary>
        /// Builds a schedule item scaled for the given tab (0 weekly, otherwise special). It
        /// connects the item's selection, drag, resize and edit events, and its context menu
        /// actions, to this window's handlers.
        /// </summary>
        private RecordingScheduleItem CreateSchedItem(string ssgId, string camId, string schedId, double length, double position, Brush color, string modes, int tab)
        {
            RecordingScheduleItem schedItem = new RecordingScheduleItem(ssgId, camId, schedId, length, position, color, modes);
            double maxWidth = 0;
            double minWidth = 0;
            double maxRightMargin = 0;
            if (tab == 0)
            {
                maxWidth = m_NormalMaxSchedItemWidth;
                minWidth = m_NormalMinSchedItemWidth;
                maxRightMargin = m_NormalMaxRightMargin;
            }
            else
            {
                maxWidth = m_SpecialMaxSchedItemWidth;
                minWidth = m_SpecialMinSchedItemWidth;
                maxRightMargin = m_SpecialMaxSchedItemWidth;
            }
            // The width limits bound how far resizing can take the item on this tab's scale.
            schedItem.SetMaxMinSchedWidth(maxWidth, minWidth);
            schedItem.MaxRightMargin = maxRightMargin;
            // Each handler is a new delegate bound to this window, so the item reports selection,
            // dragging and editing back here.
            schedItem.SetSchedItemSelectHandler(new RoutedEventHandler(OnSchedItemSelect));
            schedItem.SetSchedItemDeselectHandler(new RoutedEventHandler(OnSchedItemDeselect));
            schedItem.SetSchedItemDeselectOnMouseUpHandler(new RoutedEventHandler(OnSchedItemDeselectOnMouseUp));
            schedItem.SetSchedItemDragDeltaHandler(new RoutedEventHandler(OnSchedItemDragDelta));
            schedItem.SetSchedItemDragAndResizeHandler(new RoutedEventHandler(OnSchedItemResize));
            schedItem.SetEditSchedDialogHandler(new RoutedEventHandler(OnEditScheduleItemClick));
            schedItem.SetSchedItemMoveDragDeltaHandler(new RoutedEventHandler(OnSchedItemMoveDragDelta));
            schedItem.RegisterForEditSched(new ViewerUIUtilities.EditScheduleCallback(EditSchedFromContextMenu));
            schedItem.RegisterForDeleteSched(new ViewerUIUtilities.DeleteScheduleCallback(DeleteSchedFromContextMenu));

            // Items of cameras without schedule change permission are marked as dummies, like
            // their rows in CreateCameraScheduleList.
            if (!m_configMngr.HasPermissionForCamera(ssgId, camId, VCM.VCM_PermissionType.VCM_PermissionScheduleItem))
            {
                schedItem.SetAsDummy();
            }

            return schedItem;
        }

        /// <summary>
        /// After a mouse-up deselect, the button states of the active tab are recomputed.
        /// </summary>
        private void OnSchedItemDeselectOnMouseUp(object sender, RoutedEventArgs e)
        {
            RecordingScheduleItem schedItem = sender as RecordingScheduleItem;
            if (schedItem != null)
            {
                SetButtons(controlTabControlRecordingSchedules.SelectedIndex);
            }
        }

        /// <summary>
        /// Clears m_currentScheduleItem and takes the item out of the selected list. On the weekly
        /// tab, all other selected items of the same schedule in the same camera row are also
        /// deselected, so the ranges of one schedule behave as one.
        /// </summary>
        private void OnSchedItemDeselect(object sender, RoutedEventArgs e)
        {
            RecordingScheduleItem schedItem = sender as RecordingScheduleItem;
            if (schedItem != null)
            {
                // The current item is cleared first, so OnWindowDeactivated no longer saves it.
                m_currentScheduleItem = null;
                if (controlTabControlRecordingSchedules.SelectedIndex == 0)
                {
                    // The button states are not updated here, since they are left to the mouse-up
                    // handler.
                    RemoveFromSelectedListNoSetButton(controlTabControlRecordingSchedules.SelectedIndex, schedItem);
                    Grid parentGrid = schedItem.Parent as Grid;
                    if (parentGrid != null)
                    {
                        CameraSchedule camSched = parentGrid.Parent as CameraSchedule;
                        if (camSched != null)
                        {
                            // Deselect the repeated items of the same schedule
                            Collection<RecordingScheduleItem> repeatedItems = GetScheduleItems(schedItem.SsgId, schedItem.SchedId, camSched, false);
                            // The siblings are found by group and schedule id within the
                            // CameraSchedule that contains the item's parent Grid. An item placed
                            // anywhere else has no siblings found.
                            foreach (RecordingScheduleItem repeatedItem in repeatedItems)
                            {
                                if (repeatedItem.IsSelected)
                                {
                                    repeatedItem.DeselectRepeatedScheduleItem();
                                    RemoveFromSelectedListNoSetButton(controlTabControlRecordingSchedules.SelectedIndex, repeatedItem);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // On the special tab each schedule has a single item, so only the item itself
                    // is removed.
                    RemoveFromSelectedListNoSetButton(controlTabControlRecordingSchedules.SelectedIndex, schedItem);
                }
            }
        }
        #endregion
    }
}
