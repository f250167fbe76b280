/*
 * Shows and edits the recording drives of one storage server, chosen by group id and server id,
 * against the shared configuration DOM. The constructor reads local DiskDrive and NetworkDrive
 * nodes into m_driveList, which the ListView shows through a CollectionViewSource so header clicks
 * can sort it. Row handlers map a clicked row back to its m_driveList entry and edit DiskInUse,
 * IsLimitSet and DiskSpaceLimit there. OK writes changed clones of each drive node back through
 * the configuration manager, and config-manager callbacks add or drop network drives while the
 * window is open.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Windows.Data;
using System.ComponentModel;
using Viewer.Interfaces;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for StorageServerSettings.xaml
    /// </summary>
    public sealed partial class StorageServerSettings : Window, IConfigChildWindow, IConfigUpdatingClient
    {
        #region Private Members
        /// <summary>
        /// Sort state for the header clicks: a second click on the same header flips this
        /// direction, and a click on a new header starts again at Ascending.
        /// </summary>
        private ListSortDirection m_lastSortDirection = ListSortDirection.Ascending;
        private string m_ssId;
        private string m_ssgId;
        /// <summary>
        /// Sorted view over m_driveList; its View.CurrentItem is how the handlers learn which drive
        /// a row belongs to.
        /// </summary>
        private CollectionViewSource m_srcViewDrive;
        private ObjectDataProvider m_objDp;
        private GridViewColumnHeader m_lastSelectedHeader;
        /// <summary>
        /// Local drives are added first and network drives after them, so a local drive's index
        /// here is also its index in m_configTotalDiskSpace.
        /// </summary>
        private Collection<StorageServerDriveItem> m_driveList;
        /// <summary>
        /// Unrounded TotalDiskSpace of each local drive, in the same order as the local entries of
        /// m_driveList, so OK can write the stored value back instead of the truncated integer.
        /// </summary>
        private Collection<double> m_configTotalDiskSpace;
        private VCM.VCM_ConfigMngr m_configMngr = null;
        private IConfigUpdateController m_configUpdateController = null;
        private IConfigRootParentWindow m_rootParentWindow;
        /// <summary>
        /// Local drive node that Update() passes to ModifyLocalDrive; OnOkClick sets it before each
        /// update callback.
        /// </summary>
        private XmlNode m_diskDriveNode = null;
        #endregion Private Members

        #region Constructor
        /// <summary>
        /// Identifies the server by group id and server id; both are put into XPath predicates to
        /// find its configuration nodes.
        /// </summary>
        public StorageServerSettings(string ssgId, string ssId)
        {
            InitializeComponent();

            m_ssgId = ssgId;
            m_ssId = ssId;

            // get configuration manager
            m_configMngr = VCM.VCM_ConfigMngr.GetInstance();

            // Registered before the list is filled and removed again in
            // OnStorageServerSettingsClosed, so network drive changes made elsewhere reach this
            // list while the window is open.
            m_configMngr.RegisterForNetworkDrive(AddNetworkDriveUpdate);
            m_configMngr.RegisterForNetworkDriveRemoval(RemoveNetworkDriveUpdate);

            SetStorageServerName();

            // Both collections must exist before PopulateDriveList, which appends to them.
            m_driveList = new Collection<StorageServerDriveItem>();
            m_configTotalDiskSpace = new Collection<double>();
            PopulateDriveList();
            
            // Collection<T> sends no change notifications, so after adding or removing items the
            // code calls View.Refresh to update the rows.
            m_srcViewDrive = new CollectionViewSource();
            m_objDp = new ObjectDataProvider();
            m_objDp.ObjectInstance = m_driveList;
            m_srcViewDrive.Source = m_objDp;

            Binding gridbinding = new Binding();
            gridbinding.Source = m_srcViewDrive;
            controlListViewVideoStorage.SetBinding(ItemsControl.ItemsSourceProperty, gridbinding);

            // OK starts disabled unless at least one loaded drive is already marked in use.
            controlButtonOk.IsEnabled = EnableDisableOkButton();
        }
        #endregion Constructor

        #region Private Methods
        /// <summary>
        /// Fills the read-only server name box with the Host text of this server's node; if the
        /// group, server or Host node is missing or the text is empty, the box stays blank.
        /// </summary>
        private void SetStorageServerName()
        {
            // get xml config dom
            XmlDocument xmlDoc = m_configMngr.XmlConfigDOM;
            XmlElement root = xmlDoc.DocumentElement;

            if (root != null)
            {
                // get storage server group config node
                XmlNode ssgNode = root.SelectSingleNode("descendant::StorageServerGroupObject[ID='" + m_ssgId + "']");
                if (ssgNode != null)
                {
                    // get storage server config node
                    XmlNode ssNode = ssgNode.SelectSingleNode("descendant::" + string.Format("StorageServerObject[ID='{0}']", m_ssId));
                    if (ssNode != null)
                    {
                        // get storage server host name
                        XmlNode hostNode = ssNode.SelectSingleNode("descendant::Host");
                        if (hostNode != null)
                        {
                            if (!string.IsNullOrEmpty(hostNode.InnerText))
                            {
                                controlTextBoxStoragerServerName.Text = hostNode.InnerText;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one StorageServerDriveItem per DiskDrive node, then one per NetworkDrive node. A
        /// drive not in use gets its full size as the limit and no limit flag. A drive in use with
        /// a DiskSpaceLimit equal to its total is also treated as having no limit. Any exception
        /// ends the load silently, leaving the drives read up to that point.
        /// </summary>
        private void PopulateDriveList()
        {
            try
            {
                XmlNode ssgNode = m_configMngr.GetSsgConfigNode(m_ssgId);
                if (ssgNode != null)
                {
                    // get the storage server node
                    XmlNode ssNode = ssgNode.SelectSingleNode("descendant::StorageServerObject[ID='" + m_ssId + "']");
                    if (ssNode != null)
                    {
                        // get the local drive node
                        XmlNodeList localDrives = ssNode.SelectNodes("descendant::DiskDrive");

                        if (localDrives != null)
                        {
                            for (int i = 0; i < localDrives.Count; ++i)
                            {
                                StorageServerDriveItem driveItem = new StorageServerDriveItem();
                                double totalDiskSpace = 0.0;
                                double diskSpaceLimit = 0.0;

                                driveItem.DriveType = DriveType.DiskDrive;

                                // The same TotalDiskSpace text is parsed twice: the truncated int
                                // is shown and compared, and the double goes to
                                // m_configTotalDiskSpace; for example "500.75" becomes
                                // TotalDiskSpace 500 with 500.75 kept aside.
                                ViewerUIUtilities.ConvertToDouble(localDrives[i].SelectSingleNode("TotalDiskSpace").InnerText, ref diskSpaceLimit);
                                driveItem.TotalDiskSpace = (int)diskSpaceLimit;
                                ViewerUIUtilities.ConvertToDouble(localDrives[i].SelectSingleNode("TotalDiskSpace").InnerText, ref totalDiskSpace);                                
                                driveItem.Letter = localDrives[i].SelectSingleNode("Letter").InnerText;
                                driveItem.VolumeLabel = localDrives[i].SelectSingleNode("VolumeLabel").InnerText;

                                XmlNode diskInUseNode = localDrives[i].SelectSingleNode("DiskInUse");
                                // Without a DiskInUse node the item keeps its initial DiskInUse
                                // value.
                                if (diskInUseNode != null)
                                {
                                    driveItem.DiskInUse = XmlConvert.ToBoolean(diskInUseNode.InnerText);
                                }

                                if (driveItem.DiskInUse == false)
                                {
                                    driveItem.DiskSpaceLimit = driveItem.TotalDiskSpace;
                                    driveItem.IsLimitSet = false;
                                }
                                else
                                {
                                    // If an in-use drive has no DiskSpaceLimit node,
                                    // DiskSpaceLimit and IsLimitSet keep their initial values.
                                    XmlNode diskLimitNode = localDrives[i].SelectSingleNode("DiskSpaceLimit");
                                    if (diskLimitNode != null)
                                    {
                                        double diskSpaceLimitInDouble = 0.0;
                                        ViewerUIUtilities.ConvertToDouble(diskLimitNode.InnerText, ref diskSpaceLimitInDouble);
                                        driveItem.DiskSpaceLimit = (int)diskSpaceLimitInDouble;
                                        // Compared after truncation, so a stored limit of "500" on
                                        // a "500.75" drive counts as no limit.
                                        if (driveItem.DiskSpaceLimit == driveItem.TotalDiskSpace)
                                        {
                                            driveItem.IsLimitSet = false;
                                        }
                                        else
                                        {
                                            driveItem.IsLimitSet = true;
                                        }
                                    }
                                }
                                m_driveList.Add(driveItem);
                                // Added only for local drives, which keeps this collection
                                // index-aligned with the local part of m_driveList.
                                m_configTotalDiskSpace.Add(totalDiskSpace);
                            }
                        }

                        // get the network drive nodes
                        XmlNodeList networkDrives = ssNode.SelectNodes("descendant::NetworkDrive");
                        if (networkDrives != null)
                        {
                            for (int i = 0; i < networkDrives.Count; ++i)
                            {
                                StorageServerDriveItem driveItem = new StorageServerDriveItem();
                                driveItem.DriveType = DriveType.NetworkDrive;
                                // Network sizes may have a fraction; only the whole part is
                                // shown and compared.
                                double networkTotalDiskSpace = 0.0;
                                ViewerUIUtilities.ConvertToDouble(networkDrives[i].SelectSingleNode("TotalDiskSpace").InnerText, ref networkTotalDiskSpace);
                                driveItem.TotalDiskSpace = (int)networkTotalDiskSpace;
                                driveItem.NetworkPath = networkDrives[i].SelectSingleNode("NetworkPath").InnerText;
                                driveItem.UserName = networkDrives[i].SelectSingleNode("UserName").InnerText;
                                driveItem.Password = networkDrives[i].SelectSingleNode("Password").InnerText;

                                XmlNode diskInUseNode = networkDrives[i].SelectSingleNode("DiskInUse");
                                if (diskInUseNode != null)
                                {
                                    driveItem.DiskInUse = XmlConvert.ToBoolean(diskInUseNode.InnerText);
                                }

                                if (driveItem.DiskInUse == false)
                                {
                                    driveItem.DiskSpaceLimit = driveItem.TotalDiskSpace;
                                    driveItem.IsLimitSet = false;
                                }
                                else
                                {
                                    XmlNode diskLimitNode = networkDrives[i].SelectSingleNode("DiskSpaceLimit");
                                    if (diskLimitNode != null)
                                    {
                                        driveItem.DiskSpaceLimit = int.Parse(diskLimitNode.InnerText);
                                        if (driveItem.DiskSpaceLimit == driveItem.TotalDiskSpace)
                                        {
                                            driveItem.IsLimitSet = false;
                                        }
                                        else
                                        {
                                            driveItem.IsLimitSet = true;
                                        }
                                    }
                                }

                                m_driveList.Add(driveItem);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a modified clone of each configured drive that has a matching list entry, then
        /// sends local drives through the update controller and network drives straight to
        /// ModifyNetworkDrive. The window closes only if every step succeeds; an exception is
        /// shown in a message box and the dialog stays open.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                XmlNode storageSrerNode = m_configMngr.GetSsgConfigNode(m_ssgId);
                // Drives are matched by their configured Letter or NetworkPath, so nodes in the
                // DOM whose drive is no longer in m_driveList are not rewritten.
                XmlNode ssNode = storageSrerNode.SelectSingleNode("descendant::StorageServerObject[ID='" + m_ssId + "']");

                XmlNodeList localDrives = ssNode.SelectNodes("descendant::DiskDrive");
                if (localDrives != null)
                {
                    // Clones are split by their new DiskInUse value so that every in-use drive is
                    // sent before any drive that is not in use.
                    Collection<XmlNode> localNodeListDiskInUse = new Collection<XmlNode>();
                    Collection<XmlNode> localNodeListNotDiskInUse = new Collection<XmlNode>();

                    for (int i = 0; i < localDrives.Count; ++i)
                    {
                        XmlNode nodeLetter = localDrives[i].SelectSingleNode("Letter");
                        if (nodeLetter != null)
                        {
                            string path = nodeLetter.InnerText;
                            int index = GetDriveListIndex(DriveType.DiskDrive, path);
                            if (index != -1)
                            {
                                // Edits go to a clone, so the DOM node itself is changed only
                                // through the configuration manager calls below.
                                XmlNode clone = localDrives[i].Clone();
                                if (clone != null)
                                {
                                    // modify diskInUse flag
                                    GetOrAddChild(clone, "DiskInUse").InnerText = m_driveList[index].DiskInUse.ToString().ToLower();

                                    // modify the diskSpaceLimit
                                    GetOrAddChild(clone, "DiskSpaceLimit");
                                    if (m_driveList[index].IsLimitSet == false)
                                    {
                                        // With no limit, the limit is the unrounded stored total
                                        // written with the invariant culture, e.g. 500.75 becomes
                                        // "500.75" whatever the user's locale.
                                        clone.SelectSingleNode("DiskSpaceLimit").InnerText = m_configTotalDiskSpace[index].ToString(CultureInfo.InvariantCulture);
                                    }
                                    else
                                    {
                                        int item1ForCompare = 0;
                                        double item2 = 0.0;
                                        string item1 = m_driveList[index].DiskSpaceLimit.ToString();
                                        string item2InString = localDrives[i].SelectSingleNode("TotalDiskSpace").InnerText;
                                        ViewerUIUtilities.ConvertToDouble(item2InString, ref item2);
                                        item1ForCompare = (int)item2;
                                        // If the chosen limit equals the truncated total, the
                                        // original total text is written; for example limit 500 on
                                        // a "500.75" drive writes "500.75", while limit 300 writes
                                        // "300".
                                        if (string.Compare(item1, item1ForCompare.ToString()) == 0)
                                        {
                                            clone.SelectSingleNode("DiskSpaceLimit").InnerText = item2InString;
                                        }
                                        else
                                        {
                                            clone.SelectSingleNode("DiskSpaceLimit").InnerText = m_driveList[index].DiskSpaceLimit.ToString();
                                        }
                                    }

                                    if (clone.SelectSingleNode("DiskInUse").InnerText == "true")
                                    {
                                        localNodeListDiskInUse.Add(clone);
                                    }
                                    else
                                    {
                                        localNodeListNotDiskInUse.Add(clone);
                                    }
                                }
                            }
                        }
                    }

                    foreach (XmlNode node in localNodeListDiskInUse)
                    {
                        XmlNode clone = node;
                        if (clone != null)
                        {
                            // The controller's callback receives only this window, so the current
                            // node is passed through m_diskDriveNode, which Update() reads;
                            // setting it before each callback is what sends every clone in turn.
                            m_diskDriveNode = clone;
                            // If SetConfigUpdatingClientController was never called, no local
                            // drive changes are sent.
                            if (m_configUpdateController != null)
                            {
                                m_configUpdateController.UpdateEventCallback(this, null);
                            }
                        }
                    }

                    foreach (XmlNode node in localNodeListNotDiskInUse)
                    {
                        XmlNode clone = node;
                        if (clone != null)
                        {
                            m_diskDriveNode = clone;
                            if (m_configUpdateController != null)
                            {
                                m_configUpdateController.UpdateEventCallback(this, null);
                            }
                        }
                    }

                    // update totalDiskSpaceLimit              
                    XmlNode diskTotalDiskSpaceLimitNode = ssNode.SelectSingleNode("descendant::TotalDiskSpaceLimit");
                    if (diskTotalDiskSpaceLimitNode != null)
                    {
                        // Recomputed from the server node after the local updates have been sent,
                        // so the total reflects the drives' new limits.
                        diskTotalDiskSpaceLimitNode.InnerText = m_configMngr.GetTotalDiskSpaceLimit(ssNode);
                    }
                }

                XmlNodeList networkDrives = ssNode.SelectNodes("descendant::NetworkDrive");
                if (networkDrives != null)
                {
                    for (int i = 0; i < networkDrives.Count; ++i)
                    {
                        XmlNode nodeNetworkPath = networkDrives[i].SelectSingleNode("NetworkPath");
                        if (nodeNetworkPath != null)
                        {
                            string path = nodeNetworkPath.InnerText;
                            // Looked up by the path stored in the configuration; the clone then
                            // gets the list entry's path, user name, password, use flag and limit.
                            int index = GetDriveListIndex(DriveType.NetworkDrive, path);
                            if (index != -1)
                            {
                                XmlNode clone = networkDrives[i].Clone();

                                // modify the network path
                                clone.SelectSingleNode("NetworkPath").InnerText = m_driveList[index].NetworkPath;

                                // modify the user name
                                clone.SelectSingleNode("UserName").InnerText = m_driveList[index].UserName;

                                // modify the password
                                clone.SelectSingleNode("Password").InnerText = m_driveList[index].Password;

                                // modify diskInUse flag
                                GetOrAddChild(clone, "DiskInUse").InnerText = m_driveList[index].DiskInUse.ToString().ToLower();

                                // modify the diskSpaceLimit
                                GetOrAddChild(clone, "DiskSpaceLimit");
                                if (m_driveList[index].IsLimitSet == false)
                                {
                                    // With no limit set, the network drive's limit is its whole
                                    // integer size.
                                    clone.SelectSingleNode("DiskSpaceLimit").InnerText = m_driveList[index].TotalDiskSpace.ToString();
                                }
                                else
                                {
                                    clone.SelectSingleNode("DiskSpaceLimit").InnerText = m_driveList[index].DiskSpaceLimit.ToString();
                                }

                                m_configMngr.ModifyNetworkDrive(m_ssgId, m_ssId, clone);
                            }
                        }
                    }
                }

                // Reached only when no step above threw.
                Close();
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Returns the named child of parent, appending an empty one first if it is missing.
        /// </summary>
        private static XmlNode GetOrAddChild(XmlNode parent, string name)
        {
            XmlNode child = parent.SelectSingleNode(name);
            if (child == null)
            {
                child = parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            }
            return child;
        }

        /// <summary>
        /// Handles header clicks that bubble up from the ListView as button clicks. A repeated
        /// click on the same header reverses the order, e.g. Drive then Drive gives Ascending then
        /// Descending, and Drive then Max Space Used starts Max Space Used at Ascending. The
        /// clicked header gets an up or down arrow template from the application resources, and the
        /// previous header's arrow is removed.
        /// </summary>
        private void OnSort(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader c = e.OriginalSource as GridViewColumnHeader;
            if (c != null)
            {
                // The padding header fills the space to the right of the last column and has no
                // column to sort.
                if (c.Role == GridViewColumnHeaderRole.Padding)
                {
                    return;
                }

                ListSortDirection sortDirection;

                if (c != m_lastSelectedHeader)
                {
                    sortDirection = ListSortDirection.Ascending;
                }
                else
                {
                    if (m_lastSortDirection == ListSortDirection.Ascending)
                    {
                        sortDirection = ListSortDirection.Descending;
                    }
                    else
                    {
                        sortDirection = ListSortDirection.Ascending;
                    }
                }

                GridViewHeaderRowPresenter g = c.Parent as GridViewHeaderRowPresenter;
                if (g != null)
                {
                    // The column's position in the header row decides the sort key in
                    // SortDrivesListView.
                    int column = g.Columns.IndexOf(c.Column);
                    SortDrivesListView(column, sortDirection);
                }

                if (sortDirection == ListSortDirection.Ascending)
                {
                    c.Column.HeaderTemplate = Application.Current.FindResource("HeaderTemplateArrowUp") as DataTemplate;
                }
                else
                {
                    c.Column.HeaderTemplate = Application.Current.FindResource("HeaderTemplateArrowDown") as DataTemplate;
                }

                // Clearing the old header's template leaves an arrow on only one column at a time.
                if (m_lastSelectedHeader != null && m_lastSelectedHeader != c)
                {
                    m_lastSelectedHeader.Column.HeaderTemplate = null;
                }

                m_lastSelectedHeader = c;
                m_lastSortDirection = sortDirection;
            }
        }

        /// <summary>
        /// Column 0 sorts by DriveDisplay; column 1 sorts by SortData and then by DriveDisplay, so
        /// rows with equal SortData keep a stable name order. Any other index leaves the current
        /// sort unchanged.
        /// </summary>
        private void SortDrivesListView(int index, ListSortDirection direction)
        {
            string sortBy = string.Empty;

            switch (index)
            {
                // index[0]: drive name
                case 0:
                    sortBy = "DriveDisplay";
                    break;

                // index[1]: max space used
                case 1:              
                    sortBy = "SortData";
                    break;

                default:
                    return;
            }

            SortDescription sd = new SortDescription(sortBy, direction);
            // Clearing first stops an earlier column's key from staying as the primary sort.
            m_srcViewDrive.SortDescriptions.Clear();
            m_srcViewDrive.SortDescriptions.Add(sd);

            if (index == 1)
            {
                sd = new SortDescription("DriveDisplay", direction);
                m_srcViewDrive.SortDescriptions.Add(sd);
            }
        }

        /// <summary>
        /// The ListView is synchronized with the view's current item, so CurrentItem is the
        /// selected row; it is mapped back to its m_driveList entry by letter or path.
        /// </summary>
        private void OnDriveListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StorageServerDriveItem driveItem = m_srcViewDrive.View.CurrentItem as StorageServerDriveItem;
            if (driveItem != null)
            {
                int selectedIndex = GetDriveListIndex(driveItem);
                SelectDrive(selectedIndex);
            }
        }

        /// <summary>
        /// Walks up from a checkbox in DriveCellTemplate (CheckBox, StackPanel, ContentPresenter,
        /// GridViewRowPresenter, ListViewItem) and returns the row's index in the ListView's items,
        /// which follow the current sort order rather than m_driveList order.
        /// </summary>
        private int GetListViewItemIndex(object obj)
        {
            CheckBox c = obj as CheckBox;
            object presenter = (c.Parent as StackPanel).TemplatedParent;
            ContentPresenter p = presenter as ContentPresenter;
            object rowPresenter = (p.Parent as GridViewRowPresenter).TemplatedParent;
            ListViewItem item = rowPresenter as ListViewItem;
            int index = controlListViewVideoStorage.Items.IndexOf(item.Content);
            return index;
        }

        /// <summary>
        /// Finds a drive in m_driveList by Letter for local drives or NetworkPath for network
        /// drives, using an ordinal comparison; returns the first match or -1.
        /// </summary>
        private int GetDriveListIndex(StorageServerDriveItem driveItem)
        {
            int index;
            if (driveItem.DriveType == DriveType.DiskDrive)
            {
                for (index = 0; index < m_driveList.Count; ++index)
                {
                    if (string.Compare(driveItem.Letter, m_driveList[index].Letter) == 0)
                    {
                        return index;
                    }
                }
            }
            else if (driveItem.DriveType == DriveType.NetworkDrive)
            {
                for (index = 0; index < m_driveList.Count; ++index)
                {
                    if (string.Compare(driveItem.NetworkPath, m_driveList[index].NetworkPath) == 0)
                    {
                        return index;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Same lookup by a plain drive letter or network path, used when matching configuration
        /// nodes and callback paths to list entries.
        /// </summary>
        private int GetDriveListIndex(DriveType driveType, string driveRef)
        {
            int index;
            if (driveType == DriveType.DiskDrive)
            {
                for (index = 0; index < m_driveList.Count; ++index)
                {
                    if (string.Compare(driveRef, m_driveList[index].Letter) == 0)
                    {
                        return index;
                    }
                }
            }
            else if (driveType == DriveType.NetworkDrive)
            {
                for (index = 0; index < m_driveList.Count; ++index)
                {
                    if (string.Compare(driveRef, m_driveList[index].NetworkPath) == 0)
                    {
                        return index;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Marks only the entry at index as selected and clears LimitCurrentlyBeingSet on every
        /// other entry, so at most one row shows the limit editor; an index of -1 deselects all.
        /// </summary>
        private void SelectDrive(int index)
        {
            for (int i = 0; i < m_driveList.Count; ++i)
            {
                if (index == i)
                {
                    m_driveList[i].Selected = true;
                }
                else
                {
                    m_driveList[i].Selected = false;
                    m_driveList[i].LimitCurrentlyBeingSet = false;
                }
            }
        }

        /// <summary>
        /// Makes a row's limit consistent when it loses selection: a limit equal to the total
        /// clears the flag, and an unflagged row gets its limit reset to the total, e.g. total 500
        /// with limit 300 and no flag becomes limit 500.
        /// </summary>
        private void OnUnselected(object sender, RoutedEventArgs e)
        {
            ListBoxItem listBoxItem = sender as ListBoxItem;
            if (listBoxItem != null)
            {
                StorageServerDriveItem driveItem = listBoxItem.Content as StorageServerDriveItem;
                if (driveItem != null)
                {
                    if (driveItem.DiskSpaceLimit == driveItem.TotalDiskSpace)
                    {
                        driveItem.IsLimitSet = false;
                    }
                    else if (driveItem.IsLimitSet == false)
                    {
                        driveItem.DiskSpaceLimit = driveItem.TotalDiskSpace;
                    }
                }
            }
        }

        /// <summary>
        /// A refresh after a row click re-evaluates the sort and template triggers from the item's
        /// changed values, and the OK state is recalculated.
        /// </summary>
        private void OnDriveItemClick(object sender, MouseButtonEventArgs e)
        {
            if (m_srcViewDrive != null && m_srcViewDrive.View != null)
            {
                StorageServerDriveItem driveItem = m_srcViewDrive.View.CurrentItem as StorageServerDriveItem;
                if (driveItem != null)
                {
                    m_srcViewDrive.View.Refresh();
                    controlButtonOk.IsEnabled = EnableDisableOkButton();
                }
            }
        }

        /// <summary>
        /// A checkbox click does not select its row by itself, so the row is first selected through
        /// its list index, which moves the view's current item; the drive's DiskInUse then copies
        /// the checkbox value.
        /// </summary>
        private void OnDriveCheckBoxClick(object sender, System.EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            controlListViewVideoStorage.SelectedIndex = GetListViewItemIndex(sender);
            StorageServerDriveItem driveItem = m_srcViewDrive.View.CurrentItem as StorageServerDriveItem;
            if (driveItem != null)
            {
                int selectedIndex = GetDriveListIndex(driveItem);
                SelectDrive(selectedIndex);
                if (selectedIndex != -1)
                {
                    m_driveList[selectedIndex].DiskInUse = checkBox.IsChecked.Value;
                    if (checkBox.IsChecked.Value == true)
                    {
                        checkBox.IsChecked = true;
                    }
                    else
                    {
                        checkBox.IsChecked = false;
                    }
                    controlButtonOk.IsEnabled = EnableDisableOkButton();
                }
            }
        }

        /// <summary>
        /// True when at least one drive is marked in use; an empty list gives false.
        /// </summary>
        private bool EnableDisableOkButton()
        {
            bool enable = false;
            for (int i = 0; i < m_driveList.Count; ++i)
            {
                if (m_driveList[i].DiskInUse == true)
                {
                    enable = true;
                    break;
                }
            }
            return enable;
        }

        /// <summary>
        /// Runs for either the full-size or the limit button in MaxSpaceUsedCellTemplate. It walks
        /// up the template (Button, Grid, viewPanel, root Grid, ContentPresenter,
        /// GridViewRowPresenter, ListViewItem) to select that row. It then sets
        /// LimitCurrentlyBeingSet, whose trigger swaps the view panel for the edit panel.
        /// </summary>
        private void OnLimitButtonClick(object sender, RoutedEventArgs e)
        {
            Button driveItemDiskSpaceLimitsButton = sender as Button;
            Grid grid = driveItemDiskSpaceLimitsButton.Parent as Grid;
            StackPanel stackPanel = grid.Parent as StackPanel;
            object tempPresenter = (stackPanel.Parent as Grid).TemplatedParent;
            ContentPresenter prementer = tempPresenter as ContentPresenter;
            object tempPresenter2 = (prementer.Parent as GridViewRowPresenter).TemplatedParent;
            ListViewItem listViewItem = tempPresenter2 as ListViewItem;
            int index = controlListViewVideoStorage.Items.IndexOf(listViewItem.Content);
            controlListViewVideoStorage.SelectedIndex = index;

            StorageServerDriveItem driveItem = m_srcViewDrive.View.CurrentItem as StorageServerDriveItem;
            if (driveItem != null)
            {
                int selectedIndex = GetDriveListIndex(driveItem);
                SelectDrive(selectedIndex);
                if (selectedIndex != -1)
                {
                    m_driveList[selectedIndex].LimitCurrentlyBeingSet = true;
                    if (m_srcViewDrive != null && m_srcViewDrive.View != null)
                    {
                        m_srcViewDrive.View.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// The Set limit checkbox in the edit panel; its parents are the edit StackPanel and the
        /// template root Grid. The row is selected first, then the drive's IsLimitSet takes the
        /// checkbox value.
        /// </summary>
        private void OnSetLimitClick(object sender, System.EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            StackPanel stackPanel = checkBox.Parent as StackPanel;
            object tempPresenter = (stackPanel.Parent as Grid).TemplatedParent;
            ContentPresenter prementer = tempPresenter as ContentPresenter;
            object tempPresenter1 = (prementer.Parent as GridViewRowPresenter).TemplatedParent;
            ListViewItem listViewItem = tempPresenter1 as ListViewItem;
            int index = controlListViewVideoStorage.Items.IndexOf(listViewItem.Content);
            controlListViewVideoStorage.SelectedIndex = index;

            StorageServerDriveItem driveItem = m_srcViewDrive.View.CurrentItem as StorageServerDriveItem;
            if (driveItem != null)
            {
                int selectedIndex = GetDriveListIndex(driveItem);
                SelectDrive(selectedIndex);

                if (selectedIndex != -1)
                {
                    m_driveList[selectedIndex].IsLimitSet = checkBox.IsChecked.Value;
                }
            }
        }

        /// <summary>
        /// Sets up a spin box for the current drive: a four-character text field and a range from 1
        /// to the drive's whole size, e.g. 1 to 500 for a 500-unit drive.
        /// </summary>
        private void OnSpinBoxLoaded(object sender, RoutedEventArgs e)
        {
            EditSpinBox spinBox = sender as EditSpinBox;
            spinBox.controlTextBoxValue.Width = 35;
            spinBox.controlTextBoxValue.MaxLength = 4;
            StorageServerDriveItem driveItem = m_srcViewDrive.View.CurrentItem as StorageServerDriveItem;
            if (driveItem != null)
            {
                int selectedIndex = GetDriveListIndex(driveItem);
                if (selectedIndex != -1)
                {
                    spinBox.SetMinMaxValues(1, m_driveList[selectedIndex].TotalDiskSpace);
                }
            }
        }

        /// <summary>
        /// Called by the configuration manager when a network drive is added; it acts only when the
        /// group and server ids match this window. It reads the new node by its NetworkPath and
        /// builds the entry with the same limit rules as PopulateDriveList. The entry goes to the
        /// end of m_driveList, after the local drives, so m_configTotalDiskSpace stays aligned.
        /// </summary>
        private void AddNetworkDriveUpdate(string ssgId, string ssId, string networkPath)
        {
            if (string.Compare(m_ssgId, ssgId) == 0 &&
                string.Compare(m_ssId, ssId) == 0)
            {
                // get ssg Node
                XmlNode ssgNode = m_configMngr.GetSsgConfigNode(ssgId);

                // get ss Node
                XmlNode ssNode = ssgNode.SelectSingleNode("descendant::StorageServerObject[ID='" + ssId + "']");
                if (ssNode != null)
                {
                    // get 'networkDisks' node
                    XmlNode networkNode = ssNode.SelectSingleNode("descendant::NetworkDisks");

                    // get 'networkDrive' node
                    XmlNode networkDriveNode = networkNode.SelectSingleNode("NetworkDrive[NetworkPath='" + networkPath + "']");

                    StorageServerDriveItem driveItem = new StorageServerDriveItem();
                    driveItem.DriveType = DriveType.NetworkDrive;
                    double networkTotalDiskSpace = 0.0;
                    ViewerUIUtilities.ConvertToDouble(networkDriveNode.SelectSingleNode("TotalDiskSpace").InnerText, ref networkTotalDiskSpace);
                    driveItem.TotalDiskSpace = (int)networkTotalDiskSpace;
                    driveItem.NetworkPath = networkDriveNode.SelectSingleNode("NetworkPath").InnerText;
                    driveItem.UserName = networkDriveNode.SelectSingleNode("UserName").InnerText;
                    driveItem.Password = networkDriveNode.SelectSingleNode("Password").InnerText;

                    XmlNode diskInUseNode = networkDriveNode.SelectSingleNode("DiskInUse");
                    if (diskInUseNode != null)
                    {
                        driveItem.DiskInUse = XmlConvert.ToBoolean(diskInUseNode.InnerText);
                    }

                    if (driveItem.DiskInUse == false)
                    {
                        driveItem.DiskSpaceLimit = driveItem.TotalDiskSpace;
                        driveItem.IsLimitSet = false;
                    }
                    else
                    {
                        XmlNode diskLimitNode = networkDriveNode.SelectSingleNode("DiskSpaceLimit");
                        if (diskLimitNode != null)
                        {
                            driveItem.DiskSpaceLimit = int.Parse(diskLimitNode.InnerText);
                            if (driveItem.DiskSpaceLimit == driveItem.TotalDiskSpace)
                            {
                                driveItem.IsLimitSet = false;
                            }
                            else
                            {
                                driveItem.IsLimitSet = true;
                            }
                        }
                    }

                    m_driveList.Add(driveItem);

                    // Needed because Collection<T> does not announce the added item to the view.
                    if (m_srcViewDrive != null && m_srcViewDrive.View != null)
                    {
                        m_srcViewDrive.View.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Called when a network drive is removed; it drops the first entry with that path,
        /// refreshes the view and logs it. An empty path or a path not in the list changes nothing.
        /// Only network entries are removed here, so local indices stay aligned with
        /// m_configTotalDiskSpace.
        /// </summary>
        private void RemoveNetworkDriveUpdate(string networkPath)
        {
            if (!string.IsNullOrEmpty(networkPath))
            {
                int driveListIndex = GetDriveListIndex(DriveType.NetworkDrive, networkPath);
                if (driveListIndex >= 0 && driveListIndex < m_driveList.Count)
                {
                    m_driveList.RemoveAt(driveListIndex);

                    if (m_srcViewDrive != null && m_srcViewDrive.View != null)
                    {
                        m_srcViewDrive.View.Refresh();
                    }

                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, "Network drive (" + networkPath + ") is removed.");
                }
            }
        }

        /// <summary>
        /// Removes both callbacks so the configuration manager stops calling into this window after
        /// it closes.
        /// </summary>
        private void OnStorageServerSettingsClosed(object sender, System.EventArgs e)
        {
            m_configMngr.UnregisterForNetworkDrive(AddNetworkDriveUpdate);
            m_configMngr.UnregisterForNetworkDriveRemoval(RemoveNetworkDriveUpdate);
        }
        #endregion Private Methods

        #region IConfigChildWindow Interface Implementation

        /// <summary>
        /// Sends the node last stored in m_diskDriveNode to ModifyLocalDrive and always reports
        /// success.
        /// </summary>
        public bool Update()
        {
            m_configMngr.ModifyLocalDrive(m_ssgId, m_ssId, m_diskDriveNode);
            return true;
        }

        /// <summary>
        /// Needed before OK for local drive changes to be sent.
        /// </summary>
        public void SetConfigUpdatingClientController(IConfigUpdateController value)
        {
            m_configUpdateController = value;
        }

        public void SetRootParentWindow(IConfigRootParentWindow value)
        {
            m_rootParentWindow = value;
        }

        #endregion
    }
}
