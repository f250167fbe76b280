namespace Viewer {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Data;
    using System.Collections.ObjectModel;
    using LYT;
    using VCM;
    using SSC;
    using VIO;
    using VCM_PermissionType = VCM.VCM_PermissionType;
    using TextChangedEventArgs = System.Windows.Controls.TextChangedEventArgs;
    using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
    using TreeViewItem = System.Windows.Controls.TreeViewItem;
    using ListView = System.Windows.Controls.ListView;
    using StackPanel = System.Windows.Controls.StackPanel;
    using Interfaces;
    using CMN = ViewerComm.CMN;

    /// <summary>
    /// Interaction logic for NewLayoutSequence.xaml
    /// </summary>
    public sealed partial class NewLayoutSequence : Window, IModalProperty {
        /// <summary>
        /// Folder separator
        /// </summary>
        private const string FOLDER_SEPARATOR = "\\";

        /// <summary>
        /// Selected Layout Name
        /// </summary>
        private string m_selectedLytName;

        /// <summary>
        /// Selected Layout Logical path
        /// </summary>
        private LYT_LogicalPath m_selectedLytPath;

        /// <summary>
        /// Layout sequence which will be shown and added/modified
        /// </summary>
        private LYT_LayoutSequence m_lytSequence;

        /// <summary>
        /// Is ADD or edit
        /// </summary>
        private bool m_isAdd;

        /// <summary>
        /// Is Add Layout or not
        /// </summary>
        private bool m_isAddLayout;

        /// <summary>
        /// Instance of Layout Directory Tree
        /// </summary>
        private LayoutDirectoryTree m_Tree;

        /// <summary>
        /// Instance of Destination Folder
        /// </summary>
        private SelectDestinationFolder m_DestFolder;

        /// <summary>
        /// Previous layout sequence elements
        /// </summary>
        private Collection<LYT_LayoutSeqElement> m_prevLayoutSeqElements;

        /// <summary>
        /// Holds the duration intervals for each elements for cancel opertion
        /// </summary>
        private int[] m_previousIntervalContainer;

        /// <summary>
        /// Initialized version
        /// </summary>
        private bool m_isInitialized;

        /// <summary>
        /// Previous Type of layout sequence
        /// </summary>
        private string m_type;

        /// <summary>
        /// Previous combo-box text length
        /// </summary>
        private int m_selTextLength;

        /// <summary>
        /// Current lay-out sequence element
        /// </summary>
        private int m_curLaySeqElement;

        /// <summary>
        /// Variable to hold whether ok button is clicked.
        /// </summary>
        private bool m_isOkClicked;  //// this flag is used for closing operation

        /// <summary>
        /// Creates the configuration manager object
        /// </summary>
        private VCM_ConfigMngr m_configMngr;

        /// <summary>
        /// Instance of current class
        /// </summary>
        private static NewLayoutSequence m_self;

        /// <summary>
        /// If NewLayoutSequence is opened from Properties
        /// </summary>
        private static NewLayoutSequence m_newLayoutSequenceProperties;

        /// <summary>
        /// To Hold Duration of Lytsequence previous combobox text change
        /// </summary>
        private string m_cmbDurationPrevText;

        /// <summary>
        /// To store the prev duration present of Layout
        /// </summary>
        private int m_prevDuration;

        /// <summary>
        /// Flag to check if Launched from Edit
        /// </summary>
        private bool m_isLaunchedFromEdit;

        /// <summary>
        /// Holds instance of collection view source
        /// </summary>
        private CollectionViewSource m_srcViewLayoutSequence;

        /// <summary>
        /// Represent list of the layout sequence elements
        /// </summary>
        private ObservableCollection<LYT.LYT_LayoutSeqElement> m_lytSeqElements;

        /// <summary>
        /// Whether the layout sequence deleted message has been displayed
        /// </summary>
        private bool m_isLytSeqDeletedMsgDisplayed;

        /// <summary>
        /// New lay-out sequence folder path
        /// </summary>
        private Collection<string> newFolderPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="NewLayoutSequence" /> class.
        /// </summary>
        public NewLayoutSequence() {
            this.InitializeComponent();
            this.m_isAdd = true;
            this.m_isAddLayout = true;
            this.InitCommonInfo();
            this.m_isInitialized = true;
            this.m_type = string.Empty;
            this.m_cmbDurationPrevText = this.controlComboBoxDuration.Text;
            m_self = this;
            m_lytSeqElements = new ObservableCollection<LYT.LYT_LayoutSeqElement>();
            this.PopulateLayoutSequenceList();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NewLayoutSequence" /> class.
        /// </summary>
        /// <param name="lytSeqName">string data type</param>
        /// <param name="logicalPath">Logical path data type</param>
        /// <returns> void</returns>
        public NewLayoutSequence(string lytSeqName, LYT_LogicalPath logicalPath) {
            this.InitializeComponent();
            this.controlTextBoxSequenceName.IsEnabled = false;

            try {
                this.m_isLaunchedFromEdit = true;
                this.InitCommonInfo();

                // Find the previous layout sequence from the lyt manager if unsaved changes present else get it from file
                if (((App) Application.Current).LytMngr.FindLayoutSeqInList(lytSeqName, logicalPath) != -1) {
                    this.m_lytSequence = ((App) Application.Current).LytMngr.GetLayoutSeqInList(lytSeqName, logicalPath);
                }
                else {
                    this.m_lytSequence = ((App) Application.Current).LytMngr.GetLayoutSeqInfo(lytSeqName, logicalPath);
                }

                // The snapshot of elements and their durations is taken before LoadLytSeqInfo
                // prunes missing layouts, so a cancel restores the sequence as it was loaded.
                this.m_previousIntervalContainer = new int[this.m_lytSequence.LayoutSeqElemList.Count];

                for (int i = 0; i < this.m_lytSequence.LayoutSeqElemList.Count; i++) {
                    this.m_prevLayoutSeqElements.Add(this.m_lytSequence.GetElement(i));
                    this.m_previousIntervalContainer[i] = this.m_lytSequence.GetElement(i).Duration;
                }

                this.controlTextBoxSequenceName.Text = this.m_lytSequence.Name;

                // Sequences whose root name starts with "Personal" are shown as the personal type
                // (index 1); the type is then stored in m_type so OnOkClick can detect a type
                // change.
                bool fromPersonal = this.m_lytSequence.LogicalPath.GetRootName().StartsWith("Personal");

                if (fromPersonal) {
                    this.controlComboBoxType.SelectedIndex = 1;
                }

                this.m_type = this.controlComboBoxType.Text;

                if (this.m_lytSequence.LayoutSeqElemList.Count > 0) {
                    this.LoadLytSeqInfo();
                }

                // m_isInitialized is set only after loading, so the duration focus handlers ignore
                // events raised while the dialog is being filled.
                this.m_isInitialized = true;

                this.m_cmbDurationPrevText = this.controlComboBoxDuration.Text;

                string lytSeqFolderName = logicalPath.GetRootName();

                if (!string.IsNullOrEmpty(lytSeqFolderName)) {
                    // Shared sequences the user may not edit are shown read-only: both input grids
                    // and OK are disabled.
                    if (!VIO_DirectoryMngr.IsPersonalServer(logicalPath) && !ViewerUIUtilities.HasPermissionToEditSharedLyt(lytSeqFolderName)) {
                        this.controlGrid001.IsEnabled = false;
                        this.controlGrid003.IsEnabled = false;
                        this.controlButtonOk.IsEnabled = false;
                    }
                }

                m_newLayoutSequenceProperties = this;
                // The bound list is a copy of the element list, so every add and remove must
                // update both m_lytSequence and m_lytSeqElements.
                m_lytSeqElements = new ObservableCollection<LYT.LYT_LayoutSeqElement>(this.m_lytSequence.LayoutSeqElemList);
                this.PopulateLayoutSequenceList();
                this.ListViewLayoutSequenceInNewLayoutSequence.SelectedIndex = 0;
            }
            catch (Exception ex) {
                // A sequence that failed to load is not shown for editing: the error is reported
                // and the dialog closes as soon as it is shown, which its callers read as a cancel.
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.VLM_LL_TRACE, "Loading layout sequence failed: " + ex.Message);
                MessageDisplayer.ErrorMessageWithOkButton(ViewerUIUtilities.GetCurMainWindow(), string.Format(Application.Current.FindResource("MsgErrLoadingLayoutSequence").ToString(), lytSeqName));
                this.Loaded += delegate { this.Close(); };
            }
        }

        /// <summary>
        /// Gets a value indicating whether Lt sequence deleted message displayed
        /// </summary>
        public bool IsLytSeqDeletedMsgDisplayed {
            get { return m_isLytSeqDeletedMsgDisplayed; }
            set { m_isLytSeqDeletedMsgDisplayed = value; }
        }

        /// <summary>
        /// Gets lay-out sequence
        /// </summary>
        public LYT_LayoutSequence LayoutSeq {
            get { return this.m_lytSequence; }
        }

        /// <summary>
        /// Gets lay-out sequence name
        /// </summary>
        public string LytSeqName {
            get { return m_lytSequence.Name; }
        }

        /// <summary>
        /// Is dialog modal
        /// </summary>
        /// <returns>true whether modal</returns>
        bool IModalProperty.IsModal() {
            return true;
        }

        /// <summary>
        /// Binds the layout sequence list to its view source and hooks the paste command handlers
        /// </summary>
        private void PopulateLayoutSequenceList() {
            Binding binding = new Binding();
            m_srcViewLayoutSequence = new CollectionViewSource();
            m_srcViewLayoutSequence.Source = m_lytSeqElements;
            binding.Source = m_srcViewLayoutSequence;
            binding.Mode = BindingMode.OneWay;
            this.ListViewLayoutSequenceInNewLayoutSequence.SetBinding(ItemsControl.ItemsSourceProperty, binding);
            // The view is sorted by Order, so move up and move down only change Order values and
            // refresh the view instead of reordering the collection.
            this.SortLayoutSequenceList();
            this.SetLytSeqControls();
            // Paste is intercepted at the list so that paste into the per-row duration boxes can
            // be checked; OnClosing removes these handlers.
            CommandManager.AddPreviewExecutedHandler(this.ListViewLayoutSequenceInNewLayoutSequence, new ExecutedRoutedEventHandler(this.OnPreviewExecuted));
            CommandManager.AddPreviewCanExecuteHandler(this.ListViewLayoutSequenceInNewLayoutSequence, new CanExecuteRoutedEventHandler(this.OnPreviewCanExecute));
        }

        /// <summary>
        /// To Check the drag action
        /// </summary>
        public void CheckDragAction() {
            if (null != this.m_Tree) {
                this.m_Tree.CheckDragAction();
            }

            if (null != this.m_DestFolder) {
                this.m_DestFolder.CheckDragAction();
            }
        }

        /// <summary>
        /// To initialize common information
        /// </summary>
        public void InitCommonInfo() {
            this.m_configMngr = VCM_ConfigMngr.GetInstance();
            // m_isAdd is never set in the edit constructor before this call, so its value there is
            // false only as the field default.
            if (!this.m_isAdd) {
                this.windowTitleLayoutSequence.Title = Application.Current.FindResource("windowTitleLayoutProperties").ToString();
            }

            this.controlTextBoxSequenceName.Focus();

            Collection<string> connectedSSGNames = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
            bool hasPermission = false;
            for (int i = 0; i < connectedSSGNames.Count; i++) {
                // Shared layouts are viewable if at least one connected SSG grants
                // ViewSharedLayouts; otherwise the type is forced to personal and locked.
                if (VCM_ConfigMngr.GetInstance().HasPermission(connectedSSGNames[i], VCM_PermissionType.ViewSharedLayouts)) {
                    hasPermission = true;
                    break;
                }
            }

            if (!hasPermission) {
                this.controlComboBoxType.SelectedIndex = 1;
                this.controlComboBoxType.IsEnabled = false;
            }
           
            LayoutDirectoryTree Tree = new LayoutDirectoryTree();
            m_Tree = Tree;

            Tree.SetFolderSelectHandler(new RoutedEventHandler(this.OnFolderSel));
            Tree.SetLayoutSelectHandler(new RoutedEventHandler(this.OnLayoutSel));
            Tree.SetLayoutItemDoubleClickHandler(new MouseButtonEventHandler(this.OnLayoutItemDoubleClick));
            Tree.SetLayoutSeqSelectHandler(new RoutedEventHandler(this.OnLayoutSeqSel));
            
            // This builds the personal tree when the type was just forced to personal; any tree
            // OnTypeSelectionChanged built when SelectedIndex changed is cleared first.
            this.controlTreeViewLayoutsTree.Items.Clear();
            Tree.InitializeTree(this.controlTreeViewLayoutsTree, hasPermission ? "shared" : "Personal", true, true, false);
           
            this.m_lytSequence = new LYT_LayoutSequence();
            this.m_prevLayoutSeqElements = new Collection<LYT_LayoutSeqElement>();
            // Permission changes arrive through UpdateForPermissionChange until OnClosed
            // unregisters it.
            this.m_configMngr.RegisterForPermissions(new PermissionUpdateCallback(this.UpdateForPermissionChange));
        }

        /// <summary>
        /// To refreh dialog
        /// </summary>
        private void RefreshDialog() {
            Collection<string> connectedSSGNames = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
            bool hasPermission = false;
            for (int i = 0; i < connectedSSGNames.Count; i++) {
                if (VCM_ConfigMngr.GetInstance().HasPermission(connectedSSGNames[i], VCM_PermissionType.ViewSharedLayouts)) {
                    hasPermission = true;
                    break;
                }
            }

            // A new tree object replaces the old one because the old handlers are bound to items
            // being cleared.
            this.controlTreeViewLayoutsTree.Items.Clear();

            LayoutDirectoryTree Tree = new LayoutDirectoryTree();
            m_Tree = Tree;
            
            Tree.SetFolderSelectHandler(new RoutedEventHandler(this.OnFolderSel));
            Tree.SetLayoutSelectHandler(new RoutedEventHandler(this.OnLayoutSel));
            Tree.SetLayoutItemDoubleClickHandler(new MouseButtonEventHandler(this.OnLayoutItemDoubleClick));
            Tree.SetLayoutSeqSelectHandler(new RoutedEventHandler(this.OnLayoutSeqSel));
            if (!hasPermission) {
                this.controlComboBoxType.SelectedIndex = 1;
                this.controlComboBoxType.IsEnabled = false;
                this.controlTreeViewLayoutsTree.Items.Clear();
                Tree.InitializeTree(this.controlTreeViewLayoutsTree, "Personal", true, true, false);
                if (this.m_lytSequence.LayoutSeqElemList.Count > 0) {
                    for (int i = 0; i < this.m_lytSequence.LayoutSeqElemList.Count; i++) {
                        LYT_LayoutSeqElement tempLytSeqElement = this.m_lytSequence.GetElement(i);
                        // Once shared access is lost, elements outside the personal server are
                        // removed from both the sequence and the bound list; i steps back after
                        // each removal so the next element is not skipped.
                        if (!VIO_DirectoryMngr.IsPersonalServer(tempLytSeqElement.LogicalPath)) {
                            this.m_lytSequence.DeleteLayoutFromSeq(i);
                            this.m_lytSeqElements.Remove(tempLytSeqElement);
                            i--;
                        }
                    }
                }
            }
            else {
                // Index 0 is the shared type; with permission, the personal type shows the "all"
                // tree here, while OnTypeSelectionChanged shows only "Personal".
                if (this.controlComboBoxType.SelectedIndex == 0) {
                    Tree.InitializeTree(this.controlTreeViewLayoutsTree, "shared", true, true, false);
                }
                else {
                    Tree.InitializeTree(this.controlTreeViewLayoutsTree, "all", true, true, false);
                }

                this.controlComboBoxType.IsEnabled = true;
            }

            this.SetLytSeqControls();
        }

        /// <summary>
        /// To load lay-out sequence info
        /// </summary>
        private void LoadLytSeqInfo() {
            bool isLayoutAvailable;
            bool isDeletedLayout = false;
            string item = Application.Current.FindResource("MsgCantFindLayout").ToString();
            int curIdx = this.m_lytSequence.CurrentElement;
            this.m_curLaySeqElement = curIdx;

            LYT_LayoutSeqElement tempLytSeqElement = this.m_lytSequence.GetFirst();
            for (int i = 0; i < this.m_lytSequence.LayoutSeqElemList.Count; i++) {
                // An unavailable element is removed in place, so i steps back and the loop runs
                // once more per removal; curIdx is shifted to keep pointing at the same surviving
                // element, or set to -1 when the current element itself is removed.
                isLayoutAvailable = ((App) (System.Windows.Application.Current)).LytMngr.IsLayoutAvailable(tempLytSeqElement.LayoutName, tempLytSeqElement.LogicalPath);
                if (!isLayoutAvailable) {
                    this.m_lytSequence.DeleteLayoutFromSeq(tempLytSeqElement.Order);
                    // Example: with curIdx 3, removing the element at 1 makes it 2; removing the
                    // element at 3 leaves no current element, so it becomes -1.
                    if (i < curIdx) {
                        curIdx--;
                    }
                    else if (i == curIdx) {
                        curIdx = -1;
                    }

                    i--;

                    if (isDeletedLayout) {
                        item += ",";
                    }

                    item += " " + tempLytSeqElement.LayoutName;
                    isDeletedLayout = true;
                }

                tempLytSeqElement = this.m_lytSequence.GetNext();
            }

            this.m_lytSequence.CurrentElement = curIdx;

            // The pruned sequence is saved before the message is shown, so the removed layouts
            // stay gone even if the dialog is later cancelled.
            if (isDeletedLayout) {
                ((App) Application.Current).LytMngr.SaveLayoutSeq(this.m_lytSequence.Name, this.m_lytSequence.LogicalPath, this.m_lytSequence);
                MessageDisplayer.ErrorMessageWithOkButton(ViewerUIUtilities.GetCurMainWindow(), item);
            }

            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.VLM_LL_TRACE, "Loaded layout sequence info: " + this.m_lytSequence.LogicalPath + this.m_lytSequence.Name);
        }

        /// <summary>
        /// To get instance
        /// </summary>
        /// <returns>Instance of the New Layout sequence</returns>
        public static NewLayoutSequence GetInstance() {
            return m_self;
        }

        /// <summary>
        /// To get Properities instance
        /// </summary>
        /// <returns>Instance of the New Layout sequence</returns>
        public static NewLayoutSequence GetPropertiesInstance() {
            return m_newLayoutSequenceProperties;
        }

        /// <summary>
        /// Gets new lay-out sequence folder path
        /// </summary>
        public Collection<string> NewFolderPath {
            get { return this.newFolderPath; }
        }

        /// <summary>
        /// To update for permission change
        /// </summary>
        /// <param name="ssgId">string data type</param>
        /// <param name="groupId">string data type</param>
        /// <param name="keywords">Collection  string type</param>
        /// <param name="permissionType">string data type</param>
        /// <param name="updateType">To Hold VCM_UpdateType</param>
        public void UpdateForPermissionChange(string ssgId, string groupId, Collection<string> keywords, string permissionType, VCM_UpdateType updateType) {
            string connectedGrpId = string.Empty;
            connectedGrpId = this.m_configMngr.GetConnectedGrpId(ssgId);
            this.m_configMngr.UpdatePermissionTable(ssgId);
            // Only changes for the group this client is connected to with that SSG are acted on;
            // other permission types are ignored.
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(groupId)) {
                if (connectedGrpId.Equals(groupId)) {
                    switch (permissionType) {
                        case "AddEditSharedLayouts":
                        case "ViewSharedLayouts":
                            // Child dialogs are closed before the tree is rebuilt so none keeps a
                            // reference into the old tree.
                            ViewerUIUtilities.CloseAllChildDialogs(this);
                            this.RefreshDialog();
                            ViewerUIUtilities.DisplayPermissionChangedMessage(this);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// To set lay-out sequence controls
        /// </summary>
        private void SetLytSeqControls() {
            int startIndex = 0;
            // In edit mode Remove needs at least two items, so the last element cannot be removed
            // there; in add mode one item is enough.
            if (!this.m_isAdd) {
                startIndex = 1;
            }

            if (!this.m_isAddLayout) {
                this.controlButtonAddLayout.IsEnabled = false;
            }
            else {
                // A sequence holds at most 1000 layouts; OnAddLayoutClick checks the same limit.
                this.controlButtonAddLayout.IsEnabled = this.ListViewLayoutSequenceInNewLayoutSequence.Items.Count < 1000;
            }

            this.controlButtonRemoveLayout.IsEnabled = this.ListViewLayoutSequenceInNewLayoutSequence.Items.Count > startIndex && this.ListViewLayoutSequenceInNewLayoutSequence.SelectedIndex >= 0;

            LYT_LayoutSeqElement tempLytSeqElement = this.ListViewLayoutSequenceInNewLayoutSequence.SelectedItem as LYT_LayoutSeqElement;
            // Order is zero-based, so Order 0 cannot move up and Order Count-1 cannot move down.
            this.controlButtonMoveUp.IsEnabled = tempLytSeqElement != null && tempLytSeqElement.Order > 0;
            this.controlButtonMoveDown.IsEnabled = tempLytSeqElement != null && tempLytSeqElement.Order < this.ListViewLayoutSequenceInNewLayoutSequence.Items.Count - 1;

            // When editing, OK also needs AddEditSharedLayouts (ViewSharedLayouts for a personal
            // sequence) on some connected SSG, so losing it during editing disables OK.
            if (this.m_isLaunchedFromEdit) {
                this.controlButtonOk.IsEnabled = !InputValidator.IsEmptyOrContainsAllSpaces(this.controlTextBoxSequenceName.Text) && this.ListViewLayoutSequenceInNewLayoutSequence.Items.Count > 0 && this.HasPermissionToEditSharedLayout();
            }
            else {
                this.controlButtonOk.IsEnabled = !InputValidator.IsEmptyOrContainsAllSpaces(this.controlTextBoxSequenceName.Text) && this.ListViewLayoutSequenceInNewLayoutSequence.Items.Count > 0;
            }
        }

        /// <summary>
        /// To set whether user has permission to edit share layout 
        /// </summary>
        /// <returns>True to has permission to share layout</returns>
        private bool HasPermissionToEditSharedLayout() {
            VCM_PermissionType permission = (null == this.m_lytSequence || VIO_DirectoryMngr.IsPersonalServer(this.m_lytSequence.LogicalPath)) ? VCM_PermissionType.ViewSharedLayouts : VCM_PermissionType.AddEditSharedLayouts;
            Collection<string> connectedSSGNames = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
            for (int i = 0; i < connectedSSGNames.Count; i++) {
                if (VCM_ConfigMngr.GetInstance().HasPermission(connectedSSGNames[i], permission)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Interaction logic of On layout name control for the below conditions:
        /// 1) Receives an event when window is diaplyed.
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Event args data type</param>
        private void OnContentRendered(object sender, EventArgs e) {
            if (!this.m_isAdd) {
                this.controlComboBoxType.Focus();
            }
        }

        /// <summary>
        /// Interaction logic of On folder select control for the below conditions:
        /// 1)Stores the selected folder and disables adding a layout.
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Routedevent args data type</param>
        private void OnFolderSel(object sender, RoutedEventArgs e) {
            TreeViewItem selectedItem = e.Source as TreeViewItem;
            this.m_selectedLytName = ViewerUIUtilities.GetItemName(selectedItem);

            this.m_selectedLytPath = new LYT_LogicalPath();
            ViewerUIUtilities.DeriveLogicalPath(selectedItem, ref this.m_selectedLytPath);
            if (LYT_LogicalPath.IsNullOrEmpty(this.m_selectedLytPath)) {
                // A top-level folder derives no path, so its own name becomes the single path
                // part.
                this.m_selectedLytPath.AppendPathPart(new LYT_InvariantLogicalPathPart(ViewerUIUtilities.GetItemName(selectedItem)));
            }

            // Folders and sequences cannot be added to a sequence, so selecting one disables Add.
            this.m_isAddLayout = false;
            this.SetLytSeqControls();
        }

        /// <summary>
        /// Interaction logic of layout name control got focus control for the below conditions:
        /// 1)Selects all the text.
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Routedevent args data type</param>
        private void OnGotFocus(object sender, RoutedEventArgs e) {
            TextBox tb = sender as TextBox;
            if (tb != null) {
                tb.SelectAll();
            }
        }

        /// <summary>
        /// Interaction logic of On layout select control for the below conditions:
        /// 1)Stores the selected layout and enables adding it.
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Routedevent args data type</param>
        private void OnLayoutSel(object sender, RoutedEventArgs e) {
            TreeViewItem selectedItem = e.Source as TreeViewItem;
            this.m_selectedLytName = ViewerUIUtilities.GetItemName(selectedItem);
            this.m_selectedLytPath = new LYT_LogicalPath();
            ViewerUIUtilities.DeriveLogicalPath(selectedItem, ref this.m_selectedLytPath);
            this.m_isAddLayout = true;
            this.SetLytSeqControls();
        }

        /// <summary>
        /// Interaction logic of On lay-out sequence select control for the below conditions:
        /// 1)Stores the selected item and disables adding a layout.
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Routedevent args data type</param>
        private void OnLayoutSeqSel(object sender, RoutedEventArgs e) {
            TreeViewItem selectedItem = e.Source as TreeViewItem;
            this.m_selectedLytName = ViewerUIUtilities.GetItemName(selectedItem);
            this.m_selectedLytPath = new LYT_LogicalPath();
            ViewerUIUtilities.DeriveLogicalPath(selectedItem, ref this.m_selectedLytPath);
            this.m_isAddLayout = false;
            this.SetLytSeqControls();
        }

        /// <summary>
        /// Interaction logic of Add layout button for the below conditions:
        /// 1)Insert a layout into the layout sequence.
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Routedevent args data type</param>
        private void OnAddLayoutClick(object sender, RoutedEventArgs e) {
            try {
                if (!string.IsNullOrEmpty(this.controlComboBoxDuration.Text) && null != this.ListViewLayoutSequenceInNewLayoutSequence &&
                    this.ListViewLayoutSequenceInNewLayoutSequence.Items.Count < 1000) {
                    // The duration box accepts only up to four digits and is reset to 5..9999 on
                    // lost focus, so int.Parse normally succeeds; any failure is swallowed by the
                    // catch.
                    int newDuration = int.Parse(this.controlComboBoxDuration.Text);
                    // The new layout goes right after the selected row, or at the end when nothing
                    // is selected.
                    int inputIndex = this.ListViewLayoutSequenceInNewLayoutSequence.SelectedIndex + 1;
                    if (this.ListViewLayoutSequenceInNewLayoutSequence.SelectedIndex == -1) {
                        inputIndex = this.ListViewLayoutSequenceInNewLayoutSequence.Items.Count;
                    }

                    this.m_lytSequence.InsertLayoutToSeq(this.m_selectedLytName, newDuration, inputIndex, this.m_selectedLytPath);
                    // Only the element at inputIndex is added to the bound list; the positions of
                    // the others are shown through the Order sort after the refresh.
                    m_lytSeqElements.Add(this.m_lytSequence.GetElement(inputIndex));
                    // With no selection this sets index 0, the first row of the view, not the row
                    // just added.
                    this.ListViewLayoutSequenceInNewLayoutSequence.SelectedIndex = this.ListViewLayoutSequenceInNewLayoutSequence.SelectedIndex + 1;
                    m_srcViewLayoutSequence.View.Refresh();
                    this.SetLytSeqControls();
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Interaction logic of Ok button for the below conditions:
        /// 1) To create a layout sequence
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Routedevent args data type</param>
        private void OnOkClick(object sender, RoutedEventArgs e) {
            try {
                this.m_isOkClicked = true;  // sets flag of Ok button clicked..

                bool isSharedLayoutSequence;
                bool isPersonalLayoutSequence;

                // The type is decided by comparing the combo text with the localized shared-type
                // resource; anything else counts as personal.
                if (0 == string.Compare(this.controlComboBoxType.Text, Application.Current.FindResource("stringConstantSharedLayoutSequence").ToString())) {  // combobox type is shared layout seq
                    isSharedLayoutSequence = true;
                    isPersonalLayoutSequence = false;
                }
                else {  // or personal layout seq
                    isSharedLayoutSequence = false;
                    isPersonalLayoutSequence = true;
                }

                if (this.m_isAdd) {
                    this.m_lytSequence.Name = this.controlTextBoxSequenceName.Text.Trim();
                    if (true == this.CreateLayout(isSharedLayoutSequence, isPersonalLayoutSequence)) {
                        this.DialogResult = true;
                    }
                }
                else {
                    CMN.ActiveLayout curLayout = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurLayoutData();
                    LYT_LayoutSequence prevLayoutSeq = this.m_lytSequence;  // preserves lay-out sequence
                    string deletedMsg = string.Empty;

                    LYT_ViewerLayoutMngr lytMngr = ((Viewer.App)Application.Current).LytMngr;
                    // IsStale is checked after IsDeleted, so a layout that is both shows the
                    // modified message.
                    if (curLayout.IsDeleted) {
                        deletedMsg = Application.Current.FindResource("MsgLayoutSequenceDeletedByAnotherUser").ToString();
                    }

                    if (curLayout.IsStale) {
                        deletedMsg = Application.Current.FindResource("MsgLayoutSequenceModifiedByAnotherUser").ToString();
                    }

                    // A stale or deleted sequence is not saved over the stored one; the user must
                    // pick a destination and the manager list entry is replaced, and the active
                    // layout is pointed at the new file.
                    if (curLayout.IsStale || curLayout.IsDeleted) {
                        // The warning is skipped when another path has already shown it for this
                        // dialog.
                        if (!this.IsLytSeqDeletedMsgDisplayed) {
                            string caption = Application.Current.FindResource("MsgProductName").ToString();
                            MessageBox.Show(deletedMsg, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }

                        SelectDestinationFolder selectDestinationFolder = new SelectDestinationFolder(this.m_lytSequence, 2, "Save", isSharedLayoutSequence, isPersonalLayoutSequence, false);
                        this.m_DestFolder = selectDestinationFolder;
                        selectDestinationFolder.Owner = this;
                        selectDestinationFolder.Icon = this.Icon;
                        selectDestinationFolder.ShowDialog();
                        if (selectDestinationFolder.DialogResult == true) {
                            lytMngr.RemoveLayoutSeqInList(prevLayoutSeq);
                            lytMngr.AddLayoutSeqToList(this.m_lytSequence);

                            curLayout.LogicalPath = this.m_lytSequence.LogicalPath;
                            curLayout.Name = this.m_lytSequence.Name;
                            curLayout.OpqDataId = this.m_lytSequence.FileID;

                            curLayout.IsDeleted = false;
                            curLayout.IsModified = false;
                            curLayout.IsStale = false;

                            this.DialogResult = true;
                        }

                        return;
                    }
                    
                    string oldLytSeqName = this.m_lytSequence.Name;
                    int activeWndIdx = -1, displayWndIdx = -1;

                    // When the type changes, the sequence is saved to the new location first and
                    // only then deleted from the old path; if the user cancels the destination
                    // dialog nothing is deleted.
                    if (0 != string.Compare(this.m_type, this.controlComboBoxType.Text)) {
                        LYT_LogicalPath savePath = this.m_lytSequence.LogicalPath;

                        // Window indexes are looked up under the old path before CreateLayout
                        // changes LogicalPath.
                        ViewerUIUtilities.GetDisplayWindowIndex(oldLytSeqName, savePath, ref activeWndIdx, ref displayWndIdx);

                        if (false == this.CreateLayout(isSharedLayoutSequence, isPersonalLayoutSequence)) {
                            return;
                        }

                        VIO.VIO_DirectoryMngr dirMngr = ((Viewer.App) Application.Current).DirMngr;
                        dirMngr.DeleteFromDir(this.m_lytSequence.Name, savePath, dirMngr.FILE, false);

                        if (-1 != activeWndIdx && -1 != displayWndIdx) {
                            ViewerUIUtilities.UpdateLogicalPath(activeWndIdx, displayWndIdx, this.m_lytSequence.LogicalPath);
                        }
                    }

                    // SaveLayoutSeq gets the old name so a rename replaces the stored entry rather
                    // than adding one.
                    lytMngr.SaveLayoutSeq(oldLytSeqName, this.m_lytSequence.LogicalPath, this.m_lytSequence);
                    // Open windows showing the sequence are renamed only if it is still in the
                    // manager list.
                    if (-1 != lytMngr.FindLayoutSeqInList(this.m_lytSequence.Name, this.m_lytSequence.LogicalPath)) {
                        ViewerUIUtilities.GetDisplayWindowIndex(oldLytSeqName, this.m_lytSequence.LogicalPath, ref activeWndIdx, ref displayWndIdx);

                        if (-1 != activeWndIdx && -1 != displayWndIdx) {
                            ViewerUIUtilities.RenameLayoutSeq(activeWndIdx, displayWndIdx, this.m_lytSequence.Name);
                        }
                    }

                    this.DialogResult = true;
                }
            }
            catch (Exception ex) {
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.VLM_LL_TRACE, "Saving layout sequence failed: " + ex.Message);
                MessageDisplayer.ErrorMessageWithOkButton(ViewerUIUtilities.GetCurMainWindow(), ex.Message);
            }
        }

        /// <summary>
        /// To create a layout
        /// </summary>
        /// <param name="isSharedVisible">bool type whether share visible</param>
        /// <param name="isPersonalVisible">bool type whether personal is visible</param>
        /// <returns>true on success</returns>
        private bool CreateLayout(bool isSharedVisible, bool isPersonalVisible) {
            SelectDestinationFolder selectDestinationFolder = new SelectDestinationFolder(this.m_lytSequence, 2, "Save", isSharedVisible, isPersonalVisible, false);
            this.m_DestFolder = selectDestinationFolder;
            selectDestinationFolder.Owner = this;
            selectDestinationFolder.Icon = this.Icon;
            if (true == selectDestinationFolder.ShowDialog()) {
                // newFolderPath starts with the localized root name and then adds path parts; the
                // personal path skips one extra leading part (start 2 instead of 1).
                this.newFolderPath = new Collection<string>();
                int startCount;
                if (isSharedVisible) {
                    this.newFolderPath.Add((string) Application.Current.FindResource("MsgSharedLayouts"));
                    startCount = 1;
                }
                else {
                    this.newFolderPath.Add((string) Application.Current.FindResource("MsgPersonalLayouts"));
                    startCount = 2;
                }

                LYT_LogicalPath newPath = this.m_lytSequence.LogicalPath;
                int newPathCount = newPath.Count;
                for (int i = startCount; i < newPathCount; i++) {
                    this.newFolderPath.Add(newPath.GetPathPartAt(i).Name);
                }
            }

            // DialogResult is read after ShowDialog returned, so it is set; a closed dialog
            // without a result would give null and throw here.
            return selectDestinationFolder.DialogResult.Value;
        }

        /// <summary>
        /// Interaction logic of Cancel window for the below conditions:
        /// 1)Cancels the dialog.
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Routedevent args data type</param>
        private void OnCancel(object sender, RoutedEventArgs e) {              
            this.DialogResult = false;
        }

        /// <summary>
        /// Interaction logic of Remove layout  button for the below conditions:
        /// 1) To delete a layout from the layout seqence
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Layout logical args data type</param>
        private void OnRemoveLayoutClick(object sender, RoutedEventArgs e) {
            int index = this.ListViewLayoutSequenceInNewLayoutSequence.SelectedIndex;
            if (index >= 0) {
                // The element is removed by its Order, not by list index, because the list index
                // follows the sorted view.
                LYT_LayoutSeqElement delItem = this.ListViewLayoutSequenceInNewLayoutSequence.Items[index] as LYT_LayoutSeqElement;
                this.m_lytSequence.DeleteLayoutFromSeq(delItem.Order);
                m_lytSeqElements.Remove(delItem);
                // Reselecting the same index moves the selection to the next row; past the end it
                // leaves no selection.
                this.ListViewLayoutSequenceInNewLayoutSequence.SelectedIndex = index;
                this.SetLytSeqControls();
            }

            m_srcViewLayoutSequence.View.Refresh();
        }

        /// <summary>
        /// Interaction logic of Move layout up button for the below conditions:
        /// 1)To move a layout rank up
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Layout logical args data type</param>
        private void OnMoveUp(object sender, RoutedEventArgs e) {
            int index = this.ListViewLayoutSequenceInNewLayoutSequence.SelectedIndex;
            if (index >= 0) {
                LYT_LayoutSeqElement selItem = this.ListViewLayoutSequenceInNewLayoutSequence.Items[index] as LYT_LayoutSeqElement;
                this.m_lytSequence.MoveUp(selItem.Order);
                this.SetLytSeqControls();
            }

            m_srcViewLayoutSequence.View.Refresh();
        }

        /// <summary>
        /// Interaction logic of Move layout down button for the below conditions:
        /// 1) To move a layout rank down
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Layout logical args data type</param>
        private void OnMoveDown(object sender, RoutedEventArgs e) {
            int index = this.ListViewLayoutSequenceInNewLayoutSequence.SelectedIndex;
            if (index >= 0) {
                LYT_LayoutSeqElement selItem = this.ListViewLayoutSequenceInNewLayoutSequence.Items[index] as LYT_LayoutSeqElement;
                this.m_lytSequence.MoveDown(selItem.Order);
                this.SetLytSeqControls();
            }

            m_srcViewLayoutSequence.View.Refresh();
        }

        /// <summary>
        /// Interaction logic of duration of layout preview text input for the below conditions:
        /// 1)Shall accept input from keyboard numeric only, handled for paste action
        /// 2)Duration of layout combo-box shall only accept less than 4 digits
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Text composition event args data type</param>
        private void OnDurationPreviewTextInput(object sender, TextCompositionEventArgs e) {
            EditableComboBox cb = sender as EditableComboBox;
            TextBox tb = (TextBox) cb.Template.FindName("PART_EditableTextBox", cb);  
            // A character is refused if it is not numeric or would make a fifth digit; replacing
            // selected text frees room, e.g. "1234" with two chars selected accepts input.
            if (!InputValidator.IsNumeric(e.Text) || (tb.Text.Length - tb.SelectionLength == 4)) {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Interaction logic of duration of layout preivew key down for the below conditions:
        /// 1) Shall accept input from keyboard numeric only
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Key event args data type</param>
        private void OnDurationPreviewKeyDown(object sender, KeyEventArgs e) {
            InputValidator.NumericKeyDownHandler(sender, e);
        }

        /// <summary>
        /// Interaction logic of duration of layout pasting action for the below conditions:
        /// 1) Shall accept input from keyboard numeric only
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Datat object pasting event args data type</param>
        private void OnDurationPastingHandler(object sender, DataObjectPastingEventArgs e) {
            EditableComboBox cb = sender as EditableComboBox;
            if (e.DataObject.GetDataPresent(typeof(string))) {
                string duration = (string) e.DataObject.GetData(DataFormats.UnicodeText);
                // m_selTextLength is the selection length tracked by
                // OnDurationTextBoxSelectionChanged; e.g. text "120", selection 0 and a pasted
                // "55" gives 5 > 4 and is cancelled.
                if (!InputValidator.IsNumeric(duration) || cb.Text.Length - this.m_selTextLength + duration.Length > 4) {
                    e.CancelCommand();
                }
            }
        }

        /// <summary>
        /// Interaction logic of duration of layout selection chages for the below conditions:
        /// 1)Set the previous duration text before value change
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Selection changed event args data type</param>
        private void OnDurationSelectionChanged(object sender, SelectionChangedEventArgs e) {
            ComboBoxItem durationTimeItem = (ComboBoxItem)controlComboBoxDuration.SelectedItem;
            if (null != durationTimeItem) {
                this.m_cmbDurationPrevText = durationTimeItem.Content.ToString();
            }
        }

        /// <summary>       
        /// Interaction logic of duration of layout got focus control for the below conditions:
        /// 1)Stores the selected value.
        /// </summary> 
        /// <param name="sender">object data type</param>
        /// <param name="e">Routedevent args data type</param>
        private void OnDurationPerLayoutGotFocus(object sender, RoutedEventArgs e) {
            // Focusing a row's duration box also selects its row so the move and remove buttons
            // act on it.
            if (this.m_isInitialized) {
                EditableComboBox cb = sender as EditableComboBox;
                Int32.TryParse(cb.Text, out this.m_prevDuration);
                StackPanel stakpanel = cb.Parent as StackPanel;
                ContentPresenter contentPresenter = stakpanel.TemplatedParent as ContentPresenter;
                GridViewRowPresenter rowPresenter = contentPresenter.Parent as GridViewRowPresenter;
                ListViewItem item = rowPresenter.TemplatedParent as ListViewItem;
                item.IsSelected = true;
            }
        }

        /// <summary>       
        /// Interaction logic of duration of layout lost focus control for the below conditions:
        /// 1)Checks the selected value is in the range or not
        /// </summary> 
        /// <param name="sender">object data type</param>
        /// <param name="e">RoutedEvent args data type</param>
        private void OnDurationPerLayoutLostFocus(object sender, RoutedEventArgs e) {
            if (this.m_isInitialized) {
                EditableComboBox cb = sender as EditableComboBox;
                StackPanel stakpanel = cb.Parent as StackPanel;
                ContentPresenter contentPresenter = stakpanel.TemplatedParent as ContentPresenter;
                LYT_LayoutSeqElement lytSeqElement = contentPresenter.Content as LYT_LayoutSeqElement;
                int curDuration = lytSeqElement.Duration;

                // Durations must be 5..9999 seconds; out of range or empty text restores the value
                // saved when the box got focus.
                if (5 > curDuration || 9999 < curDuration || string.IsNullOrEmpty(cb.Text)) {
                    // Value out of range: restore the previous duration
                    lytSeqElement.Duration = this.m_prevDuration;
                }
                else {
                    // Value accepted: keep it as the previous duration
                    this.m_prevDuration = curDuration;
                }

                // The text box is rewritten from m_prevDuration so the shown text matches the
                // accepted value.
                TextBox tb = cb.Template.FindName("PART_EditableTextBox", cb) as TextBox;
                if (null != tb) {
                    tb.Text = this.m_prevDuration.ToString();
                }
            }
        }

        /// <summary>
        /// Interaction logic of duration of layout loss focus for the below conditions:
        /// 1)Cheks the values present in the control is result in less than 5 and greaterthan 9999
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Routedevent args data type</param>
        private void OnDurationLostFocus(object sender, RoutedEventArgs e) {
            if (this.m_isInitialized) {
                int newDuration = 0;
                int oldDuration;
                // An invalid or out-of-range entry falls back to the last accepted text, e.g.
                // typing "3" after "10" restores "10".
                Int32.TryParse(this.m_cmbDurationPrevText, out oldDuration);

                if (Int32.TryParse(this.controlComboBoxDuration.Text, out newDuration)) {
                    if (5 > newDuration || 9999 < newDuration) {
                        newDuration = oldDuration;
                    }
                }
                else {
                    newDuration = oldDuration;
                }

                this.m_cmbDurationPrevText = newDuration.ToString();
                this.controlComboBoxDuration.Text = this.m_cmbDurationPrevText;
            }
        }

        /// <summary>
        /// Interaction logic of Type slection changes for the below conditions:
        /// 1)Loads the tree based on the type
        /// 2)Gives warning message when type is change from custom to shared
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">SelectionChanged event args data type</param>
        private void OnTypeSelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (null != this.controlTreeViewLayoutsTree) {
                // Switching to shared (index 0) is refused while personal layouts are in the
                // sequence unless the user agrees to remove them.
                if (this.controlComboBoxType.SelectedIndex == 0 && null != this.m_lytSequence) {
                    string layoutItemText = string.Empty;
                    for (int i = 0; i < this.m_lytSequence.LayoutSeqElemList.Count; i++) {
                        if (this.m_lytSequence.LayoutSeqElemList[i].LogicalPath.GetRootName().StartsWith("Personal")) {
                            layoutItemText += "\n" + this.m_lytSequence.LayoutSeqElemList[i].LayoutName;
                        }
                    }

                    if (0 != string.Compare(layoutItemText, string.Empty)) {
                        string msg = string.Format((string) Application.Current.FindResource("MsgErrSharedLayoutSequence"), layoutItemText);
                        string caption = (string) Application.Current.FindResource("MsgProductName");
                        MessageBoxResult result = MessageBox.Show(msg, caption, MessageBoxButton.YesNo, MessageBoxImage.Error);
                        if (result == MessageBoxResult.Yes) {
                            // delete all personal lyts
                            for (int i = 0; i < this.ListViewLayoutSequenceInNewLayoutSequence.Items.Count; i++) {
                                LYT_LayoutSeqElement lytSeqElement = this.ListViewLayoutSequenceInNewLayoutSequence.Items[i] as LYT_LayoutSeqElement;
                                if (lytSeqElement.LogicalPath.GetRootName().StartsWith("Personal")) {
                                    this.m_lytSequence.DeleteLayoutFromSeq(lytSeqElement.Order);
                                    m_lytSeqElements.Remove(lytSeqElement);
                                    i--;
                                }
                            }

                            // Now change combo box to shared
                            this.controlComboBoxType.SelectedIndex = 0;
                        }
                        else {
                            // Going back to personal re-enters this handler and rebuilds the
                            // personal tree; this call then returns.
                            this.controlComboBoxType.SelectedIndex = 1;
                            return;
                        }
                    }
                }

                ComboBoxItem selectedItem = (ComboBoxItem) this.controlComboBoxType.SelectedItem;
                this.controlTreeViewLayoutsTree.Items.Clear();

                LayoutDirectoryTree Tree = new LayoutDirectoryTree();
                m_Tree = Tree;
                
                Tree.SetFolderSelectHandler(new RoutedEventHandler(this.OnFolderSel));
                Tree.SetLayoutSelectHandler(new RoutedEventHandler(this.OnLayoutSel));
                Tree.SetLayoutItemDoubleClickHandler(new MouseButtonEventHandler(this.OnLayoutItemDoubleClick));
                Tree.SetLayoutSeqSelectHandler(new RoutedEventHandler(this.OnLayoutSeqSel));

                if (0 == string.Compare((string) selectedItem.Content, Application.Current.FindResource("stringConstantSharedLayoutSequence").ToString())) {
                    Tree.InitializeTree(this.controlTreeViewLayoutsTree, "shared", true, true, false);
                }
                else {
                    Tree.InitializeTree(this.controlTreeViewLayoutsTree, "Personal", true, true, false);
                    // The first root item is selected so the personal tree starts with a
                    // selection.
                    if (0 != this.controlTreeViewLayoutsTree.Items.Count) {
                        ((TreeViewItem) this.controlTreeViewLayoutsTree.Items[0]).IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Interaction logic of Layout sequence list box for the below conditions:
        /// 1)Shows add and remove button based on the selection
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Layout Sequence Event args data type</param>
        private void OnLayoutSequenceSelectionChanged(object sender, SelectionChangedEventArgs e) {
            this.SetLytSeqControls();
        }

        /// <summary>
        /// Interaction logic of Sequence nmae text for the below conditions:
        /// 1)Enable or disable Ok button based on the names updation
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Text changed event args data type</param>
        private void OnSequenceNameTextChanged(object sender, TextChangedEventArgs e) {
            // The name change updates OK only when the list has items; with an empty list OK stays
            // disabled anyway.
            if ((null != this.ListViewLayoutSequenceInNewLayoutSequence) && (null != this.controlTextBoxSequenceName) && (this.ListViewLayoutSequenceInNewLayoutSequence.Items.Count > 0)) {
                this.SetLytSeqControls();
            }
        }

        /// <summary>
        /// Interaction logic of On duration drop down opened control for the below conditions:
        /// 1)Initialize the combo control with SelectedItem on drop open
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Event args data type</param>
        private void OnDurationDropDownOpened(object sender, EventArgs e) {
            EditableComboBox cb = sender as EditableComboBox;
            string curText = cb.Text;
            foreach (ComboBoxItem item in cb.Items) {
                if (string.Equals((string) item.Content, curText)) {
                    cb.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Interaction logic of On layout item double click control for the below conditions:
        /// 1)Adds the double clicked layout to the sequence
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Mouse button event args data type</param>
        private void OnLayoutItemDoubleClick(object sender, MouseButtonEventArgs e) {
            // Double click runs the same path as the Add button; the handler ignores its
            // arguments.
            this.OnAddLayoutClick(null, null);
        }

        /// <summary>
        /// Interaction logic of Duration text box selection changed for the below conditions:
        /// 1)Stores the lenth of text box selected
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Routedevent args data type</param>
        private void OnDurationTextBoxSelectionChanged(object sender, RoutedEventArgs e) {
            TextBox tb = e.OriginalSource as TextBox;
            if (null != tb) {
                this.m_selTextLength = tb.SelectionLength;
            }
        }

        /// <summary>
        /// Interaction logic of On close event for the below conditions:
        /// 1)Recovers if cancel operation done
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Event args data type</param>
        private void OnClosed(object sender, EventArgs e) {
            // if cancel is done
            if (false == this.m_isOkClicked || true != this.DialogResult) {
                // Cancel path: the sequence object may be shared with the layout manager's list,
                // so it is rebuilt in place from the snapshot taken in the edit constructor, using
                // the durations saved at that time, because elements edited in the list may hold
                // changed durations.
                if (null != this.m_lytSequence) {
                    this.m_lytSequence.Clear();
                    int i = 0;
                    foreach (LYT_LayoutSeqElement item in this.m_prevLayoutSeqElements) {
                        this.m_lytSequence.AddLayoutToSeq(item.LayoutName, this.m_previousIntervalContainer[i], i, item.LogicalPath, item.OpqDataId);  // append layouts with previous duration
                        i++;
                    }

                    // CurrentElement is restored only when a snapshot exists; in add mode the
                    // snapshot is empty and the sequence is dropped anyway.
                    if (0 < this.m_prevLayoutSeqElements.Count) {
                        this.m_lytSequence.CurrentElement = this.m_curLaySeqElement;
                    }
                }

                // After a cancel, LayoutSeq returns null, so callers must read it only after a
                // true DialogResult.
                this.m_lytSequence = null;
            }

            // Unregistering here pairs with the registration in InitCommonInfo; without it,
            // permission changes would keep reaching a closed window.
            this.m_configMngr.UnregisterForPermissions(this.UpdateForPermissionChange);
            m_self = null;
            m_newLayoutSequenceProperties = null;
            this.m_configMngr = null;
            this.m_isOkClicked = false;
            this.m_previousIntervalContainer = null;
        }

        /// <summary>
        /// To sort the layout sequence list on viewer
        /// </summary>
        private void SortLayoutSequenceList(){
            SortDescription layoutSequenceSort = new SortDescription("Order", ListSortDirection.Ascending);
            m_srcViewLayoutSequence.SortDescriptions.Clear();
            m_srcViewLayoutSequence.SortDescriptions.Add(layoutSequenceSort);
        }

        /// <summary>
        /// Allows the paste command on the layout sequence list
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Can execute routed event args data type</param>
        private void OnPreviewCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            if (e.Command == ApplicationCommands.Paste) {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Blocks pasting non numeric or too long text into the duration per layout
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Executed routed event args data type</param>
        private void OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e) {
            if (e.Command == ApplicationCommands.Paste) {
                ListView listView = sender as ListView;
                // The paste check is done against the text box receiving the paste; the first
                // generated duration box in the row templates is the fallback.
                EditableComboBox cb = ViewerUIUtilities.FindDataTemplateGeneratedElementFromListView(listView, "EditableComboBoxDurationPerLayoutInNewLayoutSequence") as EditableComboBox;
                TextBox tb = e.OriginalSource as TextBox ?? (TextBox) cb.Template.FindName("PART_EditableTextBox", cb);
                string pasteText = Clipboard.GetText(TextDataFormat.UnicodeText);
                // The same rule as for typing: numeric only and at most four digits after
                // replacing the selection.
                if (!InputValidator.IsNumeric(pasteText) || tb.Text.Length - tb.SelectionLength + pasteText.Length > 4) {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Removes the paste command handlers when the window is closing
        /// </summary>
        /// <param name="sender">object data type</param>
        /// <param name="e">Cancel event args data type</param>
        private void OnClosing(object sender, CancelEventArgs e) {
            // Removing with a new delegate works because delegates for the same method and target
            // compare equal.
            CommandManager.RemovePreviewExecutedHandler(this.ListViewLayoutSequenceInNewLayoutSequence, new ExecutedRoutedEventHandler(this.OnPreviewExecuted));
            CommandManager.RemovePreviewCanExecuteHandler(this.ListViewLayoutSequenceInNewLayoutSequence, new CanExecuteRoutedEventHandler(this.OnPreviewCanExecute));
        }
    }
}
