/*
 * Shows a modal dialog in which the user picks a destination folder in a layout directory tree, to
 * save a layout sequence or to copy or move a tree item, and also holds a converter that maps
 * priority strings to brushes. The constructor records the item, mode and visibility flags, then
 * builds the tree through RefreshTree, which routes the tree's three selection events to this
 * window. Folder selection fills m_selName and m_selLogicalPath and enables OK only for an
 * acceptable destination, while selecting a layout or sequence clears both. OnOkClick reads that
 * shared state, confirms the folder still exists, resolves name clashes with prompts, and closes
 * with DialogResult true on success. Before the checks it retargets a sequence's LogicalPath, and
 * on most refusals it restores the old path.
 */
namespace Viewer
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using global::System;
    using global::System.Globalization;

    public sealed partial class SelectDestinationFolder : Window
    {
        #region Private Fields

        private const string FOLDER_SEPARATOR = "\\";
        /// <summary>
        /// Module tag passed to the log manager when folder-selection handling throws.
        /// </summary>
        private const string __MODULE_NAME__ = "VR Main";

        /// <summary>
        /// Rebuilt on each accepted folder selection and reset to an empty path when a layout or
        /// sequence is selected; OnOkClick clones it as the destination.
        /// </summary>
        private LYT.LYT_LogicalPath m_selLogicalPath;
        /// <summary>
        /// Replaced by a new instance on every RefreshTree call, so it is never null once the
        /// constructor has run.
        /// </summary>
        private LayoutDirectoryTree m_Tree;
        /// <summary>
        /// Tag of the selected folder; OnOkClick does nothing while this is null or empty, which is
        /// how layout and sequence selections block saving.
        /// </summary>
        private string m_selName;
        /// <summary>
        /// Either a LYT_LayoutSequence (save) or a TreeViewItem (copy or move); OnOkClick tests for
        /// both kinds with "as", and OnFolderSel casts it to a tree item in copy and move modes.
        /// </summary>
        private object m_itemToSave;

        /// <summary>
        /// These three flags are kept so each tree rebuild after a failed OK uses the same options
        /// as the first build.
        /// </summary>
        private bool m_isSharedVisible;
        private bool m_isPersonalVisible;

        private bool m_isDragDropAllowed;

        private DialogMode dlgMode;

        #endregion Private Fields

        #region Enumerations
        /// <summary>
        /// Values start at 1, so an unrecognised mode string leaves dlgMode at its default 0, which
        /// matches none of these names.
        /// </summary>
        private enum DialogMode
        {
            SaveIn = 1,
            CopyTo = 2,
            MoveTo = 3
        }
        #endregion Enumerations
        #region Public Properties

        /// <summary>
        /// Exposes the chosen destination path to the code that opened the dialog.
        /// </summary>
        public LYT.LYT_LogicalPath LogicalPath
        {
            get { return this.m_selLogicalPath; }
            set { this.m_selLogicalPath = value; }
        }

        /// <summary>
        /// Set from the tree's current selection when OK is clicked, and used there for the
        /// duplicate-name check.
        /// </summary>
        public TreeViewItem SelectedItem
        {
            get { return m_selectedItem; }
            set { m_selectedItem = value; }
        }
        #endregion Public Properties

        /// <summary>
        /// Holds an empty item until OK is clicked.
        /// </summary>
        private TreeViewItem m_selectedItem = new TreeViewItem();
        /// <summary>
        /// Compared against LayoutDirectoryTreeItemType values to tell folders from layouts; -1
        /// until the constructor sets it.
        /// </summary>
        private int m_itemToSaveType = -1;

        #region Public Constructors

        /// <summary>
        /// mode must be "Save", "Copy" or "Move"; any other string sets neither the mode nor the
        /// action label. The tree is built last, after all fields it depends on are set.
        /// </summary>
        public SelectDestinationFolder(object itemToSave, int itemToSaveType, string mode, bool isSharedVisible, bool isPersonalVisible, bool isDragDropAllowed)
        {
            InitializeComponent();
            this.m_itemToSave = itemToSave;

            this.m_itemToSaveType = itemToSaveType;

            switch (mode)
            {
                case "Save":
                    this.dlgMode = DialogMode.SaveIn;
                    controlLabelAction.Content = Application.Current.FindResource("MsgSaveIn");
                    break;

                case "Copy":
                    this.dlgMode = DialogMode.CopyTo;
                    controlLabelAction.Content = Application.Current.FindResource("MsgCopyTo");
                    break;

                case "Move":
                    controlLabelAction.Content = Application.Current.FindResource("MsgMoveTo");
                    this.dlgMode = DialogMode.MoveTo;
                    break;
            }

            this.m_isSharedVisible = isSharedVisible;
            this.m_isPersonalVisible = isPersonalVisible;
            this.m_isDragDropAllowed = isDragDropAllowed;

            // Builds the tree and attaches the selection handlers, so selections can start
            // updating state only from here on.
            RefreshTree(this.m_isSharedVisible, this.m_isPersonalVisible, this.m_isDragDropAllowed);
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Forwards to the tree; the null check matters only if this is called before the
        /// constructor builds the tree.
        /// </summary>
        public void CheckDragAction()
        {
            if (m_Tree != null)
            {
                m_Tree.CheckDragAction();
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Decides whether the selected folder is a valid destination and records its name and
        /// logical path for OnOkClick. Any exception disables OK and is logged as a warning instead
        /// of propagating.
        /// </summary>
        private void OnFolderSel(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.TreeViewItem selItem = e.Source as TreeViewItem;
                // The Shared and Personal roots are found by comparing the visible name with
                // localized resource text and the tag with "RootItemLayoutTree"; both must match
                // before the root is refused.
                if ((0 == string.Compare(ViewerUIUtilities.GetItemName(selItem), (string)Application.Current.FindResource("MsgSharedLayouts"))
                    || 0 == string.Compare(ViewerUIUtilities.GetItemName(selItem), (string)Application.Current.FindResource("MsgPersonalLayouts")))
                    && 0 == string.Compare((string)selItem.Tag, "RootItemLayoutTree"))
                {
                    this.controlButtonOk.IsEnabled = false;
                    return;
                }

                // disable the OK button when the Personal Layouts option is selected and more then one SSG is connected
                if ((0 == string.Compare(ViewerUIUtilities.GetItemName(selItem), (string)Application.Current.FindResource("MsgPersonalLayouts")))
                    && SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSSGCount() > 1)
                {
                    this.controlButtonOk.IsEnabled = false;
                    return;
                }

                // The tag, not the displayed name, becomes m_selName, and the path is derived from
                // the tree position.
                this.m_selName = ViewerUIUtilities.GetItemTag(selItem);
                this.m_selLogicalPath = new LYT.LYT_LogicalPath();
                ViewerUIUtilities.DeriveLogicalPathOfSelectedFolderItem(selItem, ref this.m_selLogicalPath);

                // Only copy and move need the checks below, because only then is the item already
                // in the tree with a parent and a path of its own.
                if (dlgMode == DialogMode.MoveTo || dlgMode == DialogMode.CopyTo)
                {
                    if (m_itemToSave != null)
                    {
                        LYT.LYT_LogicalPath oldLogPath = new LYT.LYT_LogicalPath();
                        // Casts m_itemToSave straight to TreeViewItem, so a non-tree object here
                        // throws and the catch block disables OK.
                        ViewerUIUtilities.DeriveLogicalPathOfSelectedFolderItem((TreeViewItem)m_itemToSave, ref oldLogPath);

                        TreeViewItem itemToMove = m_itemToSave as TreeViewItem;
                        TreeViewItem itemParent = itemToMove.Parent as TreeViewItem;
                        LYT.LYT_LogicalPath oldParentLogPath = new LYT.LYT_LogicalPath();

                        ViewerUIUtilities.DeriveLogicalPathOfSelectedFolderItem(itemParent, ref oldParentLogPath);

                        // Searches for the item's own path inside the newly selected path; a
                        // result of 0 is one of the refusal cases below when a folder is being
                        // moved.
                        int indexNewParentLogPath = m_selLogicalPath.IndexOf(oldLogPath);

                        // Depth stays 0 for non-folders; for a folder it is the number of levels
                        // in its subtree, counted from 1.
                        int depth = 0;
                        LayoutFolderTreeViewItem item = m_itemToSave as LayoutFolderTreeViewItem;
                        if (item.LayoutType == (int)LayoutDirectoryTreeItemType.LayoutFolder)
                        {
                            depth = ViewerUIUtilities.CountItemLevels((TreeViewItem)m_itemToSave, 1);
                        }

                        // Because && binds tighter than ||, OK is refused when a folder targets
                        // its own path or a path where its own path is found at index 0, when any
                        // item targets its current parent, or when the target depth plus subtree
                        // depth exceeds 5. Example: a two-level folder moved under a folder at
                        // depth 4 gives 4 + 2 = 6, which is refused.
                        if ((indexNewParentLogPath == 0 || m_selLogicalPath == oldLogPath) && m_itemToSaveType == (int)LayoutDirectoryTreeItemType.LayoutFolder ||
                            (m_selLogicalPath == oldParentLogPath || /** move to the parent folder itself */                             
                             ViewerUIUtilities.CountDepth(selItem)+depth > 5 /** trying to move too deep **/ ))
                        {
                            this.controlButtonOk.IsEnabled = false;
                            return;
                        }
                    }
                }
                // Reached only when every refusal check above has passed.
                this.controlButtonOk.IsEnabled = true;
            }
            catch (Exception ex)
            {
                this.controlButtonOk.IsEnabled = false;
                VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.WARNING, __MODULE_NAME__, ex.Message);
            }
        }

        /// <summary>
        /// A layout cannot be a destination, so the selection is cleared and OK stays disabled.
        /// </summary>
        private void OnLayoutSel(object sender, System.Windows.RoutedEventArgs e)
        {
            this.m_selName = string.Empty;
            this.m_selLogicalPath = new LYT.LYT_LogicalPath();
            this.controlButtonOk.IsEnabled = false;
        }

        /// <summary>
        /// Same clearing as for a layout, so a sequence is not a destination either.
        /// </summary>
        private void OnLayoutSeqSel(object sender, System.Windows.RoutedEventArgs e)
        {
            this.m_selName = string.Empty;
            this.m_selLogicalPath = new LYT.LYT_LogicalPath();
            this.controlButtonOk.IsEnabled = false;
        }

        /// <summary>
        /// Validates the chosen folder against current directory and layout data, resolves name
        /// clashes, saves a sequence if one was given, and closes the dialog with true on success.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            m_selectedItem = (TreeViewItem)controlTreeViewLayoutsTree.SelectedItem;
            bool isClearLayoutSeq = false;
            LayoutUIMngr lytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            LYT.LYT_LogicalPath selectedLayoutLogPath = new LYT.LYT_LogicalPath();

            // Without a folder selection the click does nothing and the dialog stays open.
            if (!string.IsNullOrEmpty(this.m_selName))
            {
                string selectedItemName = string.Empty;
                LYT.LYT_LogicalPath destLogicalPath = m_selLogicalPath.Clone();

                // Exactly one of these two casts succeeds for the two supported kinds of item; the
                // other variable stays null.
                LYT.LYT_LayoutSequence itemToSave = this.m_itemToSave as LYT.LYT_LayoutSequence;
                System.Windows.Controls.TreeViewItem treeViewItem = this.m_itemToSave as System.Windows.Controls.TreeViewItem;

                // acquire the name of the layout and the logical path
                if (null != itemToSave)
                {
                    selectedItemName = itemToSave.Name;

                    if (null != itemToSave.LogicalPath)
                    {
                        // The old path is saved so every refusal branch below can put it back.
                        selectedLayoutLogPath = itemToSave.LogicalPath.Clone();
                    }
                    // The sequence is retargeted before the checks, so branches that stop after
                    // this point restore selectedLayoutLogPath.
                    itemToSave.LogicalPath = destLogicalPath;
                }
                if (null != treeViewItem)
                {
                    selectedItemName = ViewerUIUtilities.GetItemName(treeViewItem);
                }

                // The folder may have been deleted elsewhere since the tree was built; the user is
                // told, the tree is cleared and rebuilt, and the dialog stays open.
                if (((Viewer.App)Application.Current).DirMngr.TraverseLogicalPath(destLogicalPath) == null)
                {
                    System.Windows.MessageBox.Show(Application.Current.FindResource("MsgDeletedLayoutOrFolderFromOtherViewer").ToString(), Application.Current.FindResource("MsgProductName").ToString(),
                                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    controlTreeViewLayoutsTree.Items.Clear();
                    RefreshTree(m_isSharedVisible, m_isPersonalVisible, m_isDragDropAllowed);
                    return;
                }
                // check to see if the selected name in the selected location is a duplicate
                else if (ViewerUIUtilities.IsDuplicate(m_selectedItem, selectedItemName, m_itemToSaveType, -1))
                {
                    // A clashing folder name is always an error, with no option to overwrite.
                    if (m_itemToSaveType == (int)LayoutDirectoryTreeItemType.LayoutFolder)
                    {
                        System.Windows.MessageBox.Show((string)Application.Current.FindResource("MsgErrDuplicateFolder"),
                            (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    else
                    {
                        System.Windows.MessageBoxResult bOverwrite = System.Windows.MessageBoxResult.None;
                        LYT.LYT_LayoutSequence curLayoutSeq;
                        // The clash is matched against the layout manager's sequence and layout
                        // lists at the destination path.
                        if (((Viewer.App)Application.Current).LytMngr.FindLayoutSeqInList(selectedItemName, destLogicalPath) != -1 ||
                            ((Viewer.App)Application.Current).LytMngr.FindLayoutInList(selectedItemName, destLogicalPath) != -1)
                        {
                            // Whether overwrite is offered depends on whether a sequence is open
                            // under the layout UI manager's current name and path.
                            curLayoutSeq = ((Viewer.App)Application.Current).LytMngr.GetLayoutSeqInList(lytUIMngr.GetCurLayoutName(), lytUIMngr.GetCurLayoutPath());

                            if (null != curLayoutSeq)
                            {
                                bOverwrite = System.Windows.MessageBox.Show(Application.Current.FindResource("MsgDuplicateLayoutNameWarning").ToString(),
                                    Application.Current.FindResource("MsgProductName").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Warning);
                                isClearLayoutSeq = true;
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(Application.Current.FindResource("MsgDuplicateLayoutNameError").ToString(),
                                    Application.Current.FindResource("MsgProductName").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                                if (null != itemToSave)
                                {
                                    itemToSave.LogicalPath = selectedLayoutLogPath;
                                }
                                return;
                            }

                            // Declining the overwrite puts the sequence back on its original path.
                            if (null != itemToSave && bOverwrite == System.Windows.MessageBoxResult.No)
                            {
                                if (selectedLayoutLogPath != (LYT.LYT_LogicalPath)null)
                                {
                                    itemToSave.LogicalPath = selectedLayoutLogPath;
                                }
                                return;
                            }
                        }
                        else
                        {
                            // The tree reports a clash that neither layout-manager list contains,
                            // and the user is still asked whether to overwrite.
                            bOverwrite = System.Windows.MessageBox.Show(Application.Current.FindResource("MsgDuplicateLayoutNameWarning").ToString(),
                                Application.Current.FindResource("MsgProductName").ToString(), MessageBoxButton.YesNo, MessageBoxImage.Warning);
                        }

                        // A No here restores a sequence's path, or simply closes nothing for a
                        // tree item, and the dialog stays open.
                        if (bOverwrite == System.Windows.MessageBoxResult.No)
                        {
                            if (null != itemToSave)
                            {
                                itemToSave.LogicalPath = selectedLayoutLogPath;
                            }
                            return;
                        }

                        // Both lookups use the clashing name and destination path, so each returns
                        // the entry about to be overwritten, or null.
                        LYT.LYT_Layout lytInfo = ((Viewer.App)Application.Current).LytMngr.GetLayoutInfo(selectedItemName, destLogicalPath);
                        LYT.LYT_LayoutSequence lytSeqInfo = ((Viewer.App)Application.Current).LytMngr.GetLayoutSeqInfo(selectedItemName, destLogicalPath);
                        if (null != lytInfo)
                        {
                            ((Viewer.App)Application.Current).DirMngr.DeleteFromDir(lytInfo.Name, lytInfo.LogicalPath,
                                (int)LayoutDirectoryTreeItemType.Layout, false);
                        }
                        // delete the layout sequence from the directory manager
                        if (null != lytSeqInfo)
                        {
                            // The existing sequence entry is removed from the directory only when
                            // a tree item is being moved in.
                            if (null != treeViewItem) // implies a move
                            {
                                ((Viewer.App)Application.Current).DirMngr.DeleteFromDir(lytSeqInfo.Name, lytSeqInfo.LogicalPath,
                                    (int)LayoutDirectoryTreeItemType.Layout, false);
                            }

                            // save the updated information into the current properties
                            if (null != itemToSave)
                            {
                                ((Viewer.App)Application.Current).LytMngr.SaveLayoutSeq(lytSeqInfo.Name, lytSeqInfo.LogicalPath, itemToSave);

                                // Overwriting a sequence ends here, skipping the later directory
                                // check and the plain save.
                                this.DialogResult = true;
                                return;
                            }
                        }
                    }
                }

                // Last check against the directory manager for a folder or layout with this name
                // at the destination, created after the tree was loaded; the tree is rebuilt and
                // the dialog stays open.
                if (((Viewer.App)Application.Current).DirMngr.CheckDuplicateFolderLayout(selectedItemName, destLogicalPath, m_itemToSaveType))
                {
                    string appName = (string)Application.Current.FindResource("MsgProductName");
                    string message = (string)Application.Current.FindResource("MsgFolderLayoutCreatedByAnotherUser");

                    // notify the user and refresh and resync the tree
                    System.Windows.MessageBox.Show(message, appName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    this.controlTreeViewLayoutsTree.Items.Clear();
                    RefreshTree(m_isSharedVisible, m_isPersonalVisible, m_isDragDropAllowed);
                    return;
                }

                // The sequence's LogicalPath already points at the destination, so this saves it
                // in its new place.
                if (null != itemToSave)
                {
                    ((Viewer.App)Application.Current).LytMngr.SaveLayoutSeq(itemToSave);
                }

                // For a tree item nothing is saved here; the dialog closes with SelectedItem and
                // LogicalPath set for the caller.
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Always builds a fresh tree object; callers that refresh clear the TreeView's items
        /// first. Handlers are set before InitializeTree so selections made on the new tree reach
        /// this window.
        /// </summary>
        private void RefreshTree(bool isSharedVisible, bool isPersonalVisible, bool isDragDropAllowed)
        {
            m_Tree = new LayoutDirectoryTree();
            m_Tree.SetFolderSelectHandler(this.OnFolderSel);
            m_Tree.SetLayoutSelectHandler(this.OnLayoutSel);
            m_Tree.SetLayoutSeqSelectHandler(this.OnLayoutSeqSel);
            m_Tree.InitializeTree(this.controlTreeViewLayoutsTree, "all", isSharedVisible, isPersonalVisible, isDragDropAllowed);
        }

        #endregion Private Methods
    }

    /// <summary>
    /// Maps a priority string "0" to "4" to a brush from application resources.
    /// </summary>
    public class StringToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            //From string to background color
            string priorityLevel = (string)value;

            Brush returnBrush;
            switch (priorityLevel)
            {
                case "0":
                    returnBrush = (Brush)(System.Windows.Application.Current.FindResource("PriorityVeryLow"));
                    break;

                case "1":
                    returnBrush = (Brush)(System.Windows.Application.Current.FindResource("PriorityLow"));
                    break;

                case "2":
                    returnBrush = (Brush)(System.Windows.Application.Current.FindResource("PriorityMedium"));
                    break;

                case "3":
                    returnBrush = (Brush)(System.Windows.Application.Current.FindResource("PriorityHigh"));
                    break;

                case "4":
                    returnBrush = (Brush)(System.Windows.Application.Current.FindResource("PriorityVeryHigh"));
                    break;

                // Any other text, null included, gives a white background.
                default:
                    returnBrush = System.Windows.Media.Brushes.White;
                    break;
            }

            return returnBrush;
        }

        /// <summary>
        /// Conversion is one-way; returning null means no value is converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
