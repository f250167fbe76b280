/*
 * Lists cameras that the config manager finds on the network, marks those already held by the
 * server group, and lets the user select unregistered ones and pass them to an add manager.
 * Discovery results arrive through FindCameraUpdate and go into a plain collection that a
 * CollectionViewSource shows. After each change the code calls View.Refresh and recounts the
 * selection to set the Select All and Add buttons. The add manager's completion callbacks mark the
 * window busy, recount on the UI thread and post the button updates back to the dispatcher.
 * The busy state also blocks closing, and closing stops discovery and removes the callbacks the
 * constructor registered.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.Net;
using System.Threading;
using System.ComponentModel;
using VCM;
using Viewer.Interfaces;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for FindCamera.xaml
    /// </summary>
    public sealed partial class FindCamera : Window, IConfigChildWindow, IConfigUpdatingClient
    {
        #region Fields

        XmlDocument m_docConfig;

        /// <summary>
        /// The ListView binds to this view over m_foundCameraList. Sorting sets CustomSort on it,
        /// and every change to the list ends with a Refresh of its View.
        /// </summary>
        CollectionViewSource m_srcViewCameras;

        /// <summary>
        /// Server group id used for permission checks, for looking up registered camera hosts and
        /// for the add manager.
        /// </summary>
        String m_ssgId;

        /// <summary>
        /// Together with m_lastSelectedHeader, this decides whether a header click flips the
        /// direction or starts again at ascending.
        /// </summary>
        ListSortDirection m_lastSortDirection = ListSortDirection.Ascending;

        /// <summary>
        /// The header that currently shows the arrow template; its template is cleared when a
        /// different header is clicked.
        /// </summary>
        GridViewColumnHeader m_lastSelectedHeader;

        /// <summary>
        /// Counts cameras known to be registered. It goes up once for each discovered camera
        /// already in the group and once for each add-success callback. UpdateSelectAllButtonState
        /// disables Select All once it reaches the number of found cameras.
        /// </summary>
        int m_countAdded;

        /// <summary>
        /// True from an Add click until the add manager reports completion with isRegistering
        /// false. While it is set, Add stays disabled whatever the selection or permission.
        /// </summary>
        private bool m_isAddCameraOpened;

        /// <summary>
        /// Mirrors the Select All toggle. OnSelectAllClick flips it, UpdateSelectAllButtonState
        /// resets it from the selection counts, and it also picks the button text.
        /// </summary>
        private bool m_isSelectAll;

        /// <summary>
        /// Starts false, so the window cannot close until the constructor calls
        /// IsFindCameraUIBusy(false). It is set false again whenever the UI is marked busy.
        /// </summary>
        private bool m_isClosingAllowed;

        /// <summary>
        /// Rebuilt on every Add click from the current view and passed to the add manager.
        /// </summary>
        private Collection<VCM_FoundCameraInfo> m_selectedCameras;

        private VCM_ConfigMngr m_configMngr;

        private IConfigUpdateController m_configUpdateController;

        private IConfigRootParentWindow m_rootParentWindow;

        /// <summary>
        /// Holds every discovered camera, at most one per host string. Registered cameras stay in
        /// it and are only flagged. It raises no change notifications, which is why the view is
        /// refreshed by hand.
        /// </summary>
        private Collection<VCM_FoundCameraInfo> m_foundCameraList;

        /// <summary>
        /// Wraps m_foundCameraList as the source of m_srcViewCameras.
        /// </summary>
        private ObjectDataProvider m_objDp;

        #endregion Fields

        #region Methods

        /// <summary>  
        /// This method updates the UI of cameras if any camera is added
        /// </summary>
        private void UpdateUIOnCamerasAdded()
        {
            // Loop through the list of cameras
            int index;
            // OnAddMultipleCameraCompleted calls this method on the UI thread. It only counts
            // here, and all control access is posted to the dispatcher below.
            int countNotRegistered = 0;
            int countSelected = 0;

            VCM_FoundCameraInfo foundCamera;
            for (index = 0; index < m_foundCameraList.Count; index++)
            {
                foundCamera = m_foundCameraList[index];

                // If the camera is registered then update its state otherwise increment the
                // count of cameras not registered
                if (IsCameraRegistered(foundCamera.Host))
                {
                    // A camera that became registered is deselected before the selected count
                    // below is taken, so it never counts toward Add. Example: three selected
                    // cameras are all added, all three are flagged registered and deselected,
                    // countSelected stays 0, and Add is disabled.
                    foundCamera.Registered = true;
                    foundCamera.Selected = false;
                }
                else
                {
                    countNotRegistered++;
                }

                // Update the selected count
                if (m_foundCameraList[index].Selected)
                {
                    countSelected++;
                }
            }

            // Invoke the action on the UI thread to update the UI
            StartUpdatingFindCamera callbackOnUiThread = () =>
            {
                // Update the Select All and Add buttons states
                UpdateSelectAllButtonState(countSelected, countNotRegistered);

                // Update the states of the Add button
                UpdateAddButtonState(countSelected);

                // Refresh the collection view to fake the databinding getting updated
                // on the collection change since we are not using ObservableCollections in the data
                // source for binding to the ListView items.
                if (m_srcViewCameras != null && m_srcViewCameras.View != null)
                {
                    m_srcViewCameras.View.Refresh();
                }

                // Update UI to indicate the cameras were found successfully
                IsFindCameraUIBusy(false); 
            };

            // Background priority queues the button updates and the busy reset behind input and
            // rendering work already pending on the UI thread. Until this runs, the window stays
            // in the busy state the completion callback set.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, callbackOnUiThread);
        }

        /// <summary>
        /// This method toggles the UI to be enabled and disabled
        /// </summary>
        private void IsFindCameraUIBusy(bool isBusy)
        {
            // Busy turns off hit testing for the whole window, shows the wait cursor across the
            // application and blocks closing; not busy restores all three. Despite its name, the
            // method only sets state and returns nothing.
            if (isBusy)
            {
                IsHitTestVisible = false;

                // Do not close the window after adding is started otherwise the add process will stop
                m_isClosingAllowed = false;
                Mouse.OverrideCursor = Cursors.Wait;
            }
            else
            {
                IsHitTestVisible = true;
                m_isClosingAllowed = true;
                Mouse.OverrideCursor = null;
            }
            return;
        }

        /// <summary>
        /// Invoked to update the number of cameras added on the SSG
        /// </summary>
        private void CameraSuccessUpdate(string ssgId, string host)
        {
            // The constructor registers this as the add-success callback. Both parameters are
            // ignored; each call only raises the count that decides whether Select All stays
            // enabled.
            m_countAdded++;
        }

        /// <summary>
        /// Invoked when the Add button is clicked
        /// </summary>
        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            if (m_srcViewCameras != null && m_srcViewCameras.View != null)
            {
                // First get the list of selected cameras to be added
                m_selectedCameras = new Collection<VCM_FoundCameraInfo>();

                // Get the selected cameras list
                var enumerator = m_srcViewCameras.View.GetEnumerator();
                // Enumerating the view instead of m_foundCameraList yields the cameras in the
                // current sort order.
                while (enumerator.MoveNext())
                {
                    VCM_FoundCameraInfo foundCam = enumerator.Current as VCM_FoundCameraInfo;
                    // Registered cameras are skipped even if they are still marked selected.
                    if (!foundCam.Registered && foundCam.Selected)
                    {
                        m_selectedCameras.Add(foundCam);
                    }
                }

                if (m_selectedCameras.Count > 0)
                {
                    IsFindCameraUIBusy(true);

                    // Disable the Add button until we are done with adding cameras
                    controlButtonAdd001.IsEnabled = false;
                }

                // Set before the add starts, so UpdateAddButtonState and OnSelectAllClick keep Add
                // disabled until OnAddMultipleCameraCompleted clears the flag.
                m_isAddCameraOpened = true;

                // Now add all these cameras to the camera group
                AddMultipleCameraMngr addMngr = new AddMultipleCameraMngr(
                                                           m_selectedCameras,
                                                           this,
                                                           m_ssgId
                                                       );

                // Set the parent windows
                addMngr.SetRootParentWindow(m_rootParentWindow);
                // The root parent window is passed both as the root window and as the
                // config-updating controller.
                addMngr.SetConfigUpdatingClientController(m_rootParentWindow);

                // The first callback is handed over for completion of the whole batch and the
                // second for each single camera.
                addMngr.AddCamServer(OnAddMultipleCameraCompleted, OnAddSingleCameraCompleted);
            }
        }

        /// <summary>
        /// Called when adding a single camera completes
        /// </summary>
        private void OnAddSingleCameraCompleted()
        {
            // Marks the window busy after each camera, which also blocks closing while the batch
            // continues.
            IsFindCameraUIBusy(true);
        }

        /// <summary>
        /// Called when adding all the cameras completes
        /// </summary>
        private void OnAddMultipleCameraCompleted(bool isRegistering)
        {
            IsFindCameraUIBusy(true);
            // When isRegistering is true the add flag stays set, so Add remains disabled after the
            // recount.
            if (!isRegistering)
            {
                m_isAddCameraOpened = false;
            }

            // Now update the UI
            StartUpdatingFindCamera operationAsync = UpdateUIOnCamerasAdded;
            // The recount runs on the UI thread, so it does not race with discovery or selection
            // changes. The busy state set above is cleared only by the work that method posts
            // back to the dispatcher.
            operationAsync();
            return;
        }

        /// <summary>
        /// Called when the closing event happens.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When closing is cancelled here, the find and add-success callbacks stay registered
            // and discovery keeps running.
            if (!m_isClosingAllowed)
            {
                e.Cancel = true;
                return;
            }

            // Unregister for all events.
            m_configMngr.StopFindCamera();

            if (m_configUpdateController != null)
            {
                // Passes this window with a null argument to the update controller. This happens
                // only if a controller was set through SetConfigUpdatingClientController.
                m_configUpdateController.UpdateEventCallback(this, null);
            }

            // Unregister for updating find camera
            m_configMngr.UnregisterForFindCamera(FindCameraUpdate);

            // Unregister for updating add camera
            m_configMngr.UnregisterForAddCameraSuccess();
        }

        /// <summary>  
        /// This method selects or deseletes all the cameras
        /// </summary>  
        private void OnSelectAllClick(object sender, RoutedEventArgs e)
        {
            // Flips the flag rather than reading the toggle's IsChecked;
            // UpdateSelectAllButtonState keeps the two in step.
            m_isSelectAll = (!m_isSelectAll);

            Boolean isChecked = m_isSelectAll;

            int index;
            for (index = 0; index < m_foundCameraList.Count; index++)
            {
                VCM_FoundCameraInfo camera = m_foundCameraList[index];

                // Select/Deselect the systems which are not registered
                if (!camera.Registered)
                {
                    // Registered cameras are left untouched, so selecting all only marks cameras
                    // that can be added, and deselecting all never touches registered ones.
                    camera.Selected = isChecked;
                }
            }

            UpdateSelectAllButtonTextContent();

            // Update the state of the Add button
            if (m_configMngr.HasPermission(m_ssgId, VCM_PermissionType.CAM_SERVER_ADD) && !m_isAddCameraOpened)
            {
                // Add follows the new toggle state only when the group grants the add permission
                // and no add is in progress.
                controlButtonAdd001.IsEnabled = isChecked;
            }
            else
            {
                controlButtonAdd001.IsEnabled = false;
            }

            if (m_srcViewCameras != null && m_srcViewCameras.View != null)
            {
                // Redraws the rows so the one-way bound check boxes show the new Selected values.
                m_srcViewCameras.View.Refresh();
            }
        }

        /// <summary>  
        /// This method handles the column selected and updates the ListBox
        /// </summary>  
        private void OnSort(object sender, RoutedEventArgs e)
        {
            // Get the GridViewColumnHeader corresponding to the selected column
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            // The ListView's GridViewColumnHeader.Click handler receives header clicks bubbling up
            // from the column headers; any other source is ignored.
            if (header == null)
            {
                return;
            }

            // Ignore if a padding is clicked
            if (header.Role == GridViewColumnHeaderRole.Padding)
            {
                // The padding header fills the space to the right of the last column and has no
                // column to sort.
                return;
            }

            // Example: the first click on Host sorts ascending, a second click sorts descending, a
            // third sorts ascending again. A click on Model after that starts at ascending.
            ListSortDirection sortDirection;

            // If the same column is selected
            if (header == m_lastSelectedHeader)
            {
                // Update the sort direction
                if (m_lastSortDirection == ListSortDirection.Ascending)
                {
                    sortDirection = ListSortDirection.Descending;
                }
                else
                {
                    sortDirection = ListSortDirection.Ascending;
                }
            }
            else
            {
                sortDirection = ListSortDirection.Ascending;
            }

            // Update the ListView based on the selected column header
            var parent = header.Parent as GridViewHeaderRowPresenter;
            if (parent != null)
            {
                // The index is the column's position in the GridView, which SortCamerasListView
                // maps to a property name.
                var index = parent.Columns.IndexOf(header.Column);
                SortCamerasListView(index, sortDirection);
            }

            if (sortDirection == ListSortDirection.Ascending)
            {
                // The arrow shows the direction just chosen. It is set even when
                // SortCamerasListView ignored the index.
                header.Column.HeaderTemplate = System.Windows.Application.Current.FindResource("HeaderTemplateArrowUp") as DataTemplate;
            }
            else
            {
                header.Column.HeaderTemplate = System.Windows.Application.Current.FindResource("HeaderTemplateArrowDown") as DataTemplate;
            }

            // Remove arrow from previously sorted header  
            if (m_lastSelectedHeader != null && m_lastSelectedHeader != header)
            {
                m_lastSelectedHeader.Column.HeaderTemplate = null;
            }

            // Stored after sorting so the next click on this same header flips the direction.
            m_lastSelectedHeader = header;
            m_lastSortDirection = sortDirection;
        }

        /// <summary>
        /// This method updates the list view based on the column selected.
        /// </summary>
        /// <param name="index">The sort column index.</param>
        /// <param name="direction">The sort direction.</param>
        private void SortCamerasListView(int index, ListSortDirection direction)
        {
            String header = String.Empty;
            // Indexes follow the GridView column order: name, host, model, registered. Any other
            // index returns and leaves the current sort unchanged.
            switch (index)
            {
                case 0:
                    // Uses the same UI-culture test as the constructor, so the name column sorts
                    // by the property its cell template displays.
                    if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "en")
                    {
                        header = "CameraNameEng";
                    }
                    else
                    {
                        header = "CameraNameJpn";
                    }
                    break;
                case 1:
                    header = "Host";
                    break;
                case 2:
                    header = "Model";
                    break;
                case 3:
                    header = "Registered";
                    break;
                default:
                    return;
            }
           
            // Sort the items now
            SortItems(direction, header);
        }

        /// <summary>
        /// Sorts the items based on the direction and header provided
        /// </summary>
        /// <param name="direction">The sort direction.</param>
        /// <param name="header">The column sort header.</param>
        private void SortItems(ListSortDirection direction, String header)
        {
            ListCollectionView lcv = (ListCollectionView)CollectionViewSource.GetDefaultView(m_srcViewCameras.View);
            // Setting CustomSort replaces any earlier sort, so only one column is sorted at a
            // time. The cast requires the view to be a ListCollectionView.
            lcv.CustomSort = new CustomColumnSort(header, direction);
            return;
        }

        /// <summary>  
        /// This method selects single camera on clicking its check box. For slow response we are using this function.
        /// </summary>  
        private void OnCameraNameClick(object sender, RoutedEventArgs e)
        {
            // Wired to the check box in both name cell templates.
            CheckBox checkBox = sender as CheckBox;
            
            // Walks up the cell template: check box, StackPanel, the ContentPresenter holding the
            // camera, GridViewRowPresenter, then ListViewItem. Changing how the templates are
            // nested breaks these casts.
            StackPanel parentStackPanel = checkBox.Parent as StackPanel;
            ContentPresenter parentContPresenter = parentStackPanel.TemplatedParent as ContentPresenter;
            VCM_FoundCameraInfo foundCamera = parentContPresenter.Content as VCM_FoundCameraInfo;
            // The check box binds Selected one way, so the click is written back to the camera
            // here.
            foundCamera.Selected = (Boolean)checkBox.IsChecked;

            // The below part is needed to improve the performance
            GridViewRowPresenter rowPresenter = parentContPresenter.Parent as GridViewRowPresenter;
            ListViewItem row = rowPresenter.TemplatedParent as ListViewItem;
            // Keeps the row's selection highlight in step with the check box.
            row.IsSelected = (Boolean)checkBox.IsChecked;
            


            // Update the Add button and Select All button state
            UpdateSelectAllAndAddButtonState();
        }

        /// <summary>
        /// This method updates Select All and Add button state based on the items selected and available.
        /// </summary>
        private void UpdateSelectAllAndAddButtonState()
        {
            // Counts only unregistered cameras. Example: 5 found, 2 registered and 3 unregistered
            // with 2 selected gives countSelected 2 and countNotRegistered 3. Add then follows the
            // permission check, and Select All ends unchecked.
            int countSelected = 0;
            int countNotRegistered = 0;
            int index;
            for (index = 0; index < m_foundCameraList.Count; index++)
            {
                VCM_FoundCameraInfo tempCamera = m_foundCameraList[index];

                // Do not update the cameras which are already registered
                if (!tempCamera.Registered)
                {
                    countNotRegistered++;
                    if (tempCamera.Selected)
                    {
                        countSelected++;
                    }
                }
            }

            UpdateAddButtonState(countSelected);
            UpdateSelectAllButtonState(countSelected, countNotRegistered);

            return;
        }

        /// <summary>
        /// Updates the state of the Add button
        /// </summary>
        /// <param name="countSelected">Count of selected cameras.</param>
        private void UpdateAddButtonState(int countSelected)
        {
            // Add is enabled only when at least one camera is selected, the group grants the add
            // permission and no add is in progress.
            if (countSelected == 0)
            {
                controlButtonAdd001.IsEnabled = false;
            }
            else
            {
                // Update the state of the Add button
                if (m_configMngr.HasPermission(m_ssgId, VCM_PermissionType.CAM_SERVER_ADD) && !m_isAddCameraOpened)
                {
                    controlButtonAdd001.IsEnabled = true;
                }
                else
                {
                    controlButtonAdd001.IsEnabled = false;
                }
            }

            return;
        }

        /// <summary>
        /// Updates the state of the Select All button
        /// </summary>
        /// <param name="countSelected">Count of selected cameras.</param>
        /// <param name="countNotRegistered">Count of cameras not registered.</param>
        private void UpdateSelectAllButtonState(int countSelected, int countNotRegistered)
        {
            // Update the Select All button state
            if (m_countAdded < m_foundCameraList.Count)
            {
                // Enable the Select All toggle button since there are unregistered cameras left
                controlToggleButtonSelectAll.IsEnabled = true;

                // If all the cameras are selected then update the Select All button to deselect all
                if (countSelected < countNotRegistered)
                {
                    // Example: 3 unregistered cameras with 2 selected gives 2 < 3, so the toggle
                    // is unchecked. With all 3 selected it is checked, and the text switches to
                    // the deselect label.
                    m_isSelectAll = false;
                    controlToggleButtonSelectAll.IsChecked = false;
                }
                else
                {
                    m_isSelectAll = true;
                    controlToggleButtonSelectAll.IsChecked = true;
                }
            }
            else
            {
                // Disable the Select All toggle button since all cameras are already registered
                m_isSelectAll = false;
                // IsChecked is not changed on this path; only the flag and the enabled state are.
                controlToggleButtonSelectAll.IsEnabled = false;
            }

            // Update the text of the Select All button
            UpdateSelectAllButtonTextContent();
        }

        /// <summary>
        /// This method updates the Select All button content based on the status
        /// </summary>
        private void UpdateSelectAllButtonTextContent()
        {
            // Both labels are fetched from application resources by key and cast to String.
            if (m_isSelectAll)
            {
                // If all the cameras are already selected then provide the DeSelect All text.
                controlToggleButtonSelectAll.Content = (String)System.Windows.Application.Current.FindResource("MsgDeselectAll");
            }
            else
            {
                // Set the Select All text
                controlToggleButtonSelectAll.Content = (String)System.Windows.Application.Current.FindResource("MsgSelectAll");
            }
        }

        /// <summary>  
        /// Selects cameras on clicking camera item. 
        /// </summary>  
        private void OnCamItemClick(object sender, MouseButtonEventArgs e)
        {
            // Check if the sender is a list box item (i.e. a camera item)
            if (sender == null)
            {
                return;
            }

            // The ListViewItem style's MouseLeftButtonUp setter attaches this handler.
            // ListViewItem derives from ListBoxItem, so the cast succeeds for list rows.
            ListBoxItem item = sender as ListBoxItem;
            if (item == null)
            {
                return;
            }

            // Check if this camera is in the disconnected state.
            if (IsItemDisconnected(item))
                return;

            VCM_FoundCameraInfo foundCameraInfo = item.Content as VCM_FoundCameraInfo;
            if (foundCameraInfo == null)
                return;

            // Clicking a row toggles its camera. For a registered camera the click does nothing:
            // no toggle, no refresh and no recount.
            if (!foundCameraInfo.Registered)
            {
                foundCameraInfo.Selected = !(foundCameraInfo.Selected);
            }
            else
            {
                // Dont select this camera since it's already registered
                return;
            }

            if (m_srcViewCameras != null && m_srcViewCameras.View != null)
            {
                m_srcViewCameras.View.Refresh();
            }

            // Check if all the cameras are checked and if yes then update the check box
            UpdateSelectAllAndAddButtonState();
            
        }

        /// <summary>
        /// If Item Disconnected, the data returned is of string type with value "{DisconnectedItem}".
        /// You have to typecast to 'VCM_FoundCameraInfo' but the sting returned cannot be typecasted,
        /// </summary>
        /// <param name="item"></param>
        /// <returns>Whether camera is connected or not</returns>
        private bool IsItemDisconnected(ListBoxItem item)
        {
            // A null item or null content counts as connected.
            bool bDiconnected = false;
            if (item != null)
            {
                if (item.Content != null)
                {
                    string cont = item.Content.ToString();
                    if (string.Equals(cont, "{DisconnectedItem}"))
                    {
                        bDiconnected = true;
                    }
                }
            }
            return bDiconnected;
        }

        /// <summary>  
        /// This method invoked while finding the camera  
        /// </summary>  
        /// <param name="foundCamera">foundWindow</param>  
        private void FindCameraUpdate(VCM_FoundCameraInfo foundCamera)
        {
            // The constructor registers this as the discovery callback. A host already in the list
            // is ignored, so repeated reports of one camera neither add a row nor change
            // m_countAdded.
            if (!CameraAlreadyExists(foundCamera.Host))
            {
                if (IsCameraRegistered(foundCamera.Host))
                {
                    foundCamera.Registered = true;
                    // Counting here keeps m_countAdded in line with the registered entries in the
                    // list.
                    m_countAdded++;
                }
                else
                {
                    foundCamera.Registered = false;
                }

                // Add the camera to the collection
                m_foundCameraList.Add(foundCamera);

                // Update the Add button and Select All state
                UpdateSelectAllAndAddButtonState();
            }

            // The view is refreshed on every report, duplicates included.
            if (m_srcViewCameras != null && m_srcViewCameras.View != null)
            {
                m_srcViewCameras.View.Refresh();
            }

            return;
        }

        /// <summary>  
        /// This method validate whether ip address is registered or not.  
        /// </summary>  
        /// <param name="hostName">address</param>  
        /// <returns>true/false</returns>  
        private Boolean IsCameraRegistered(String hostName)
        {
            // A null or empty host is never treated as registered.
            if (string.IsNullOrEmpty(hostName))
            {
                return false;
            }

            // With no config node for the group, nothing counts as registered.
            XmlNode ssgNode = m_configMngr.GetSsgConfigNode(m_ssgId);
            if (ssgNode == null)
            {
                return false;
            }

            // Check if the host name exists
            XmlNode camServerNodeTemp = FindCameraServerNode(ssgNode, hostName);
            // The fast path is an exact text match on any CameraServerObject Host anywhere below
            // the group node. The DNS comparison below looks only at direct CameraServerObject
            // children.
            if (camServerNodeTemp != null)
            {
                return true;
            }

            XmlNodeList camServerNodeList = ssgNode.SelectNodes("CameraServerObject");
            IPHostEntry host = null;

            IPAddress ipTemp;
            Boolean isReg = false;

            CheckIfCameraIsRegistered action = () =>
            {
                // If the hostname is already an IPv4/IPv6 address then do not do any DNS lookup
                if (!IPAddress.TryParse(hostName, out ipTemp))
                {
                    // Do a host route resolution
                    try
                    {
                        // If the lookup fails, host stays null and hostName is compared as text.
                        host = Dns.GetHostEntry(hostName);
                    }
                    catch
                    {
                        // The host name supplied is invalid or there are no dns entries in the database
                        isReg = false;
                    }
                }

                IPHostEntry temp = null;
                for (int index = 0; index < camServerNodeList.Count; index++)
                {
                    temp = null;
                    // SelectSingleNode requires every direct CameraServerObject to have a Host
                    // child.
                    String host2 = camServerNodeList[index].SelectSingleNode("Host").InnerText;

                    // Do a host IP address lookup
                    // If the host string is already an IPv4/IpV6 address then no need to lookup
                    if (!IPAddress.TryParse(host2, out ipTemp))
                    {
                        try
                        {
                            // A stored host that cannot be resolved is skipped, so it is never
                            // compared as text.
                            temp = Dns.GetHostEntry(host2);
                        }
                        catch
                        {
                            // Invalid host or there are no dns entries in the databases for this host
                            continue;
                        }
                    }

                    // Compare host with all the ip address and the hostname
                    if (temp == null)
                    {
                        // When neither side was resolved, the hosts are compared as plain strings.
                        if (host == null)
                        {
                            if (host2.Equals(hostName))
                            {
                                isReg = true;
                            }
                        }
                        else
                        {
                            // When only hostName was resolved, the stored text is compared with
                            // each of its addresses.
                            foreach (IPAddress ip in host.AddressList)
                            {
                                if (host2.Equals(ip.ToString()))
                                {
                                    isReg = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // When the stored host was resolved, its addresses are compared with the
                        // hostName text, or with each of hostName's resolved addresses.
                        foreach (IPAddress ip in temp.AddressList)
                        {
                            if (host == null)
                            {
                                if (ip.ToString().Equals(hostName))
                                {
                                    isReg = true;
                                    break;
                                }
                            }
                            else
                            {
                                foreach (IPAddress ip2 in host.AddressList)
                                {
                                    if (ip.ToString().Equals(ip2.ToString()))
                                    {
                                        isReg = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }
            };

            // The DNS comparison completes before the result is returned.
            action();

            return isReg;
        }

        /// <summary>
        /// Finds the camera server node whose host matches the given host name.
        /// </summary>
        /// <param name="ssgNode">The SSG configuration node.</param>
        /// <param name="hostName">The host name to look for.</param>
        /// <returns>The matching camera server node or null.</returns>
        private static XmlNode FindCameraServerNode(XmlNode ssgNode, String hostName)
        {
            // Returns the first server node below the group with a Host child whose text equals
            // hostName exactly (case-sensitive), or null if there is none.
            foreach (XmlNode camServerNode in ssgNode.SelectNodes("descendant::CameraServerObject"))
            {
                foreach (XmlNode hostNode in camServerNode.SelectNodes("Host"))
                {
                    if (String.Equals(hostNode.InnerText, hostName))
                    {
                        return camServerNode;
                    }
                }
            }

            return null;
        }


        /// <summary>  
        /// This method validate whether ip address has been added to the found list.  
        /// </summary>  
        /// <param name="hostName">address</param>  
        /// <returns>true/false</returns>  
        private bool CameraAlreadyExists(String hostName)
        {
            // Linear scan with an exact, case-sensitive comparison. A null hostName matches only a
            // camera whose Host is also null.
            for (int index = 0; index < m_foundCameraList.Count; index++)
            {
                VCM_FoundCameraInfo camera = m_foundCameraList[index];

                if (String.Compare(camera.Host, hostName) == 0)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion Methods

        #region Constructor
        /// <summary>  
        /// Find Camera constructor  
        /// </summary>  
        /// <param name="ssgId">SSG id</param>  
        public FindCamera(String ssgId)
        {
            InitializeComponent();
            m_foundCameraList = new Collection<VCM_FoundCameraInfo>();

            // The list is wrapped in an ObjectDataProvider, which feeds the CollectionViewSource
            // that the ListView's ItemsSource binds to. All sorting and refreshing go through
            // m_srcViewCameras.View.
            m_srcViewCameras = new CollectionViewSource();
            m_objDp = new ObjectDataProvider();
            m_objDp.ObjectInstance = m_foundCameraList;
            m_srcViewCameras.Source = m_objDp;
            Binding binding1 = new Binding();
            binding1.Source = m_srcViewCameras;
             // Picks the name cell template by UI language. This matches the property
             // SortCamerasListView uses for the name column.
             if(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "en")
            {
                controlGridViewColumnCamName.CellTemplate =
                                                 this.FindResource("CameraNameCellEng") as DataTemplate;
                
            }
            else
            {
                controlGridViewColumnCamName.CellTemplate =
                                                 this.FindResource("CameraNameCellJpn") as DataTemplate;
            }


            controlListViewCameras.SetBinding(ListView.ItemsSourceProperty, binding1);

            m_configMngr = VCM_ConfigMngr.GetInstance();
            m_docConfig = m_configMngr.XmlConfigDOM;

            m_ssgId = ssgId;

            // Both callbacks are registered before StartFindCamera, so discovery has its handler
            // from the start. OnClosing removes both.
            m_configMngr.RegisterForFindCamera(FindCameraUpdate);
            m_configMngr.RegisterForAddCameraSuccess(CameraSuccessUpdate);

            // Only update the UI to perform finding if nothing else is currently going on
            IsFindCameraUIBusy(false);
            // The IsFindCameraUIBusy(false) call just above is what first allows the window to
            // close.
            m_configMngr.StartFindCamera();

            // While the list is still empty, this disables Add (nothing selected) and Select All,
            // because m_countAdded 0 is not less than a count of 0.
            UpdateSelectAllAndAddButtonState();
        }
        #endregion Constructor

        #region IConfigChildWindow members
        public bool Update()
        {
            // Always returns true.
            return true;
        }

        public void SetConfigUpdatingClientController(IConfigUpdateController value)
        {
            // Stored for OnClosing, the only place it is used.
            m_configUpdateController = value;
        }

        public void SetRootParentWindow(IConfigRootParentWindow value)
        {
            // Stored and passed to the add manager on every Add click.
            m_rootParentWindow = value;
        }

        #endregion IConfigChildWindow members

        /// <summary>
        /// Parameterless delegate that holds the DNS comparison in IsCameraRegistered.
        /// </summary>
        private delegate void CheckIfCameraIsRegistered();

        /// <summary>
        /// Used to run the recount and as the action posted to the dispatcher.
        /// </summary>
        private delegate void StartUpdatingFindCamera();
    }
}
