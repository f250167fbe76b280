/*
 * Runs a modal WPF dialog for organising the layout directory tree. It can create, rename, delete,
 * move, copy and reorder folders, layouts and layout sequences, and it can edit their properties.
 * RefreshTree rebuilds the tree through a LayoutDirectoryTree, whose selection callbacks work out
 * which of eight buttons are enabled. Each button handler reloads the selection into
 * m_selectedItem and derives its logical path. It then checks against the App's DirMngr that the
 * item still exists as shown, and if it doesn't, it warns the user and rebuilds the tree. If it
 * does, it applies the change through DirMngr or LytMngr and updates any display windows showing
 * the affected layouts. The constructor registers a permission callback and publishes the instance
 * through m_self, and OnClosed undoes both.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using Viewer.Interfaces;




using CMN = ViewerComm.CMN;






namespace Viewer
{
    /// <summary>
    /// Interaction logic for OrganiseLayouts.xaml
    /// </summary>
    public sealed partial class OrganiseLayouts : System.Windows.Window, IDisposable, Viewer.Interfaces.IModalProperty
    {
        /// <summary>
        /// Builds and owns the contents of controlTreeViewLayoutsTree. RefreshTree replaces it with
        /// a new object on every rebuild, and Dispose releases it.
        /// </summary>
        private LayoutDirectoryTree m_LayoutTree = null;
        /// <summary>
        /// The destination-folder dialog most recently opened by the move or copy handler. It is
        /// kept so that CheckDragAction can forward drag checks to it while it is open.
        /// </summary>
        SelectDestinationFolder m_DestFolder = null;
        /// <summary>
        /// The open instance that GetInstance returns. It is assigned as the last step of the
        /// constructor and set back to null in OnClosed.
        /// </summary>
        static OrganiseLayouts m_self;
        /// <summary>
        /// The tree item the current button handler works on. Each handler reloads it from the
        /// tree's SelectedItem before use, so it does not carry over from one click to the next.
        /// </summary>
        private LayoutFolderTreeViewItem m_selectedItem;
        /// <summary>
        /// The product-name resource, read once in the constructor. It is used as the title of
        /// duplicate-name errors in FolderLayoutName and of the rename warnings.
        /// </summary>
        private string m_strMessageBoxTitle;

        #region Event Handlers
        // IModalProperty method
        bool Viewer.Interfaces.IModalProperty.IsModal()
        {
            // This dialog always reports itself as modal.
            return true;
        }

        public OrganiseLayouts()
        {
            // InitializeComponent must run first, because RefreshTree fills
            // controlTreeViewLayoutsTree and wires the buttons, which are created from the XAML.
            InitializeComponent();
            this.RefreshTree();
            m_strMessageBoxTitle = Application.Current.FindResource("MsgProductName").ToString();
            // OnClosed unregisters a new delegate over the same instance method. Under delegate
            // equality it compares equal to this one, so both calls refer to the same callback.
            VCM.VCM_ConfigMngr.GetInstance().RegisterForPermissions(new VCM.PermissionUpdateCallback(UpdateForPermissionChange));
            // Assigned only after the tree and the permission callback are set up, so GetInstance
            // never returns a half-built window.
            m_self = this;
        }

        /// <summary>
        /// (Re)initializes the layout tree.
        /// </summary>
        private void RefreshTree()
        {
            // Callers that rebuild the tree clear controlTreeViewLayoutsTree.Items first, so the
            // new tree fills an empty control. On the first call from the constructor the control
            // is already empty.
            m_LayoutTree = new LayoutDirectoryTree();
            // Folder, layout and sequence selections are routed to separate handlers because each
            // kind enables a different set of buttons.
            m_LayoutTree.SetFolderSelectHandler(new RoutedEventHandler(this.OnFolderSel));
            m_LayoutTree.SetLayoutSelectHandler(new RoutedEventHandler(this.OnLayoutSel));
            m_LayoutTree.SetLayoutSeqSelectHandler(new RoutedEventHandler(this.OnLayoutSeqSel));
            //setting this to false ensures that layout sequences are always shown
            m_LayoutTree.InitializeTree(this.controlTreeViewLayoutsTree, "all", true, true, true);
        }

        /// <summary>
        /// Releases resources and frees memory occupied by the tree.
        /// </summary>
        public void Dispose()
        {
            // The null check together with nulling the field makes a second call do nothing, so an
            // explicit Dispose followed by OnClosed is harmless.
            if (m_LayoutTree != null)
            {
                m_LayoutTree.Dispose();
                m_LayoutTree = null;
            }
        }

        public static OrganiseLayouts GetInstance()
        {
            // Returns null when no dialog has been constructed yet or after the window has closed.
            return m_self;
        }

        public void CheckDragAction()
        {
            // Drag checks go to this window's tree and, if a move or copy has opened one, to the
            // destination dialog as well.
            if (m_LayoutTree != null)
            {
                m_LayoutTree.CheckDragAction();
            }
            if (m_DestFolder != null)
            {
                m_DestFolder.CheckDragAction();
            }
        }

        private void UpdateForPermissionChange(string ssgId, string groupId, Collection<string> keywords,
            string permissionType, VCM.VCM_UpdateType updateType)
        {
            string connectedGroupId = string.Empty;
            // Looks up which group this viewer is currently connected to on the server named by
            // ssgId, for comparison with the group the change concerns.
            connectedGroupId = VCM.VCM_ConfigMngr.GetInstance().GetConnectedGrpId(ssgId);

            // Reacts only when both ids are present and the change is for the group this viewer is
            // connected to on that server. Changes for other groups are ignored.
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(groupId) && connectedGroupId.Equals(groupId))
            {
                // Only Access and Directory permission changes rebuild the tree. The comparison
                // uses the enum member names, so permissionType must carry exactly those names.
                if (permissionType.Equals(VCM.VCM_PermissionType.Access.ToString()) ||
                     permissionType.Equals(VCM.VCM_PermissionType.Directory.ToString()))
                {
                    // Open child dialogs are closed before the rebuild so none of them keeps
                    // acting on items that are about to be discarded. The notice is shown only
                    // after the new tree is in place.
                    this.controlTreeViewLayoutsTree.Items.Clear();
                    ViewerUIUtilities.CloseAllChildDialogs(this);    
                    RefreshTree();
                    ViewerUIUtilities.DisplayPermissionChangedMessage(this);
                }
            }            
        }

        /// <summary>
        /// Called when a folder is selected.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref>RoutedEventArgs</see> instance containing the event data.</param>
        private void OnFolderSel(object sender, RoutedEventArgs e)
        {            
            // Null when the event source is not a TreeViewItem, in which case the button state is
            // left unchanged below.
            TreeViewItem curSel = e.Source as TreeViewItem;

            FocusManager.SetFocusedElement(this.controlTreeViewLayoutsTree, e.Source as IInputElement);

            if (curSel != null)
            {
                // All eight slots start disabled. The slot order is the one SetEnabled uses:
                // rename, delete, move up, move down, move to folder, copy to folder, create
                // folder, properties.
                bool[] enabledState = new bool[8];

                // A top-level item directly under the TreeView can have at most Create Folder
                // enabled. That happens unless the item's Tag is "RootItemLayoutTree", or it is
                // named with the Personal Layouts resource while more than one server is
                // connected. For example, with two servers connected and the top item named
                // Personal Layouts, every button stays disabled.
                if (curSel.Parent is TreeView)
                {
                    // If there is more than one app server connected, default layouts folder is renamed to
                    // "Personal Layouts".  In this case, folder is allowing to delete.
                    if (string.Compare(ViewerUIUtilities.GetItemName(curSel),
                        (string)Application.Current.FindResource("MsgPersonalLayouts")) != 0
                        || SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSSGCount() <= 1)
                    { 
                        // root item, should always put this item into disabled state
                        // delete,rename,moveup, movedown
                        if (string.Compare((string)curSel.Tag, "RootItemLayoutTree") != 0)
                        {
                            // Slot 6 is Create Folder. It is the only button a top-level item can
                            // enable.
                            enabledState[6] = true;
                        }
                    }

                    SetEnabled(enabledState);
                    // The return stops the general position-based rules below from re-enabling
                    // rename, delete or move for a top-level item.
                    return;
                }

                // A folder whose Tag names a connected user's server is a personal layout folder.
                // It allows only Create Folder.
                if (ViewerUIUtilities.IsFolderUserSSGIdConnected((string)curSel.Tag))
                {
                    //personal layout folder item
                    enabledState[6] = true;
                    SetEnabled(enabledState);
                    return;
                }

                // Folders one level below the root item are checked by name. Only the Shared
                // Layouts and Personal Layouts folders get the create-only state; other folders at
                // that level fall through to the general rules.
                if (curSel.Parent is TreeViewItem && string.Compare((string)((TreeViewItem)curSel.Parent).Tag,
                        "RootItemLayoutTree") == 0)
                {

                    if (string.Compare(ViewerUIUtilities.GetItemName((TreeViewItem)curSel.Parent), (string)Application.Current.FindResource("MsgSharedLayouts")) == 0 ||
                        string.Compare(ViewerUIUtilities.GetItemName((TreeViewItem)curSel.Parent), (string)Application.Current.FindResource("MsgPersonalLayouts")) == 0)
                    {
                        //shared layouts or personal layouts folder item
                        enabledState[6] = true;
                        SetEnabled(enabledState);
                        return;
                    }
                }

                // Type 3 marks a folder for CheckEnabledState, which turns Properties off and
                // Create Folder on. It then disables move up or move down according to the
                // folder's position among its siblings.
                CheckEnabledState((TreeViewItem)curSel.Parent, curSel, 3);

                //disable create folder button if more than 5 branches
                if (ViewerUIUtilities.CountDepth(curSel) >= 5)
                {
                    // This runs after CheckEnabledState, so it overrides the Create Folder state
                    // set there. A folder at depth 5 or more cannot get a new subfolder; for
                    // example, depth 4 still allows one and depth 5 does not.
                    controlButtonCreateFolder.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Called when a layout is selected.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref>RoutedEventArgs</see> instance containing the event data.</param>
        private void OnLayoutSel(object sender, RoutedEventArgs e)
        {                  
            // The hard cast of Parent below assumes every layout item sits under another
            // TreeViewItem. The selection event also has to come from a TreeViewItem, or curSel is
            // null and the Parent access throws.
            TreeViewItem curSel = e.Source as TreeViewItem;

            // Type 0 marks a layout for CheckEnabledState, which leaves Properties on and turns
            // Create Folder off.
            CheckEnabledState((TreeViewItem)curSel.Parent, curSel, 0);
        }

        /// <summary>
        /// Called when a layout sequence is selected.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref>RoutedEventArgs</see> instance containing the event data.</param>
        private void OnLayoutSeqSel(object sender, RoutedEventArgs e)
        {

            TreeViewItem curSel = e.Source as TreeViewItem;

            // Layout sequences get the same button rules as layouts.
            CheckEnabledState((TreeViewItem)curSel.Parent, curSel, 0);
           

        }

        /// <summary>
        /// Type 3 means folder and any other value means layout or sequence. The selection handlers
        /// pass 3 or 0, but the move handlers pass the item's LayoutType, so for them the outcome
        /// depends on that numeric value.
        /// </summary>
        private void CheckEnabledState(TreeViewItem parent, TreeViewItem layout, int type)
        {
            // Starts with everything enabled. The checks below only turn slots off, so the array
            // only gets more restrictive as it goes.
            bool[] enabledState = { true, true, true, true, true, true, true, true };

            if (type != 3)
            {
                //create folder button is disabled if selected item is layout or layout sequence
                enabledState[6] = false;
            }
            else
            {
                //properties button is disabled if selected item is folder
                enabledState[7] = false;
            }


            // A lone child can move in neither direction. SetEnabled is called several times in
            // this method, but each call only applies the array so far, and the last call at the
            // end holds the final state.
            if (IsSingleItem(parent))
            {
                // single item, should always put this item into disabled state, move up/down
                enabledState[2] = false;
                enabledState[3] = false;
               
                SetEnabled(enabledState);
            }

            // First and last are exclusive here because of the else-if. A lone child is both, but
            // the block above has already disabled both directions. Example: with three children,
            // index 0 loses move up, index 2 loses move down, and index 1 keeps both.
            if (IsFirstItem(parent, layout))
            {
                // first item, should be put to the disabled state
                // move up
                enabledState[2] = false;
                SetEnabled(enabledState);
            }
            else if (IsLastItem(parent, layout))
            {
                // last item, should be put to the disabled state
                // move down
                enabledState[3] = false;
                SetEnabled(enabledState);
            }
            
            SetEnabled(enabledState);

        }

        /// <summary>
        /// Sets the buttons' enabled state based on the parameter.
        /// </summary>
        /// <param name="values">Array of 8 bools representing the desired enabled state for 
        /// rename, delete, move up, move down, move to folder,  copy to folder, create folder, 
        /// and properties buttons in that order.</param>
        private void SetEnabled(bool[] values)
        {
            // The array must have at least eight entries; a shorter one throws
            // IndexOutOfRangeException. Each index maps to one button in the order given in the
            // summary.
            controlButtonRename.IsEnabled = values[0];
            controlButtonDelete.IsEnabled = values[1];
            controlButtonMoveUp.IsEnabled = values[2];
            controlButtonMoveDown.IsEnabled = values[3];
            controlButtonMoveToFolder.IsEnabled = values[4];
            controlButtonCopyToFolder.IsEnabled = values[5];
            controlButtonCreateFolder.IsEnabled = values[6];
            controlButtonProperties.IsEnabled = values[7];
        }

        private bool IsFirstItem(TreeViewItem parent, TreeViewItem child)
        {
            // IndexOf returns -1 when the child is not under this parent, so such a child is never
            // reported as first.
            if (parent.Items.IndexOf(child) == 0)
                return true;
            return false;
        }

        private bool IsLastItem(TreeViewItem parent, TreeViewItem child)
        {
            // Compares against Count - 1. A child that isn't found (-1) only matches when the
            // parent has no items, where Count - 1 is also -1.
            if (parent.Items.IndexOf(child) == (parent.Items.Count - 1))
                return true;
            return false;
        }

        private bool IsSingleItem(TreeViewItem parent)
        {
            // Exactly one child. An empty parent is not treated as a single item.
            if (parent.Items.Count == 1)
                return true;
            return false;
        }

        private void SetItemName(TreeViewItem item, string name)
        {
            // The header must be a DockPanel whose second child is the name TextBlock; any other
            // header shape throws InvalidCastException here. Only the on-screen text changes, not
            // the server data.
            DockPanel dp = (DockPanel)item.Header;
            TextBlock itemTxt = (TextBlock)dp.Children[1];
            itemTxt.Text = name;
        }

        /// <summary>
        /// Called when the Create Folder button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref>RoutedEventArgs</see> instance containing the event data.</param>
        private void OnCreateFolderClick(object sender, RoutedEventArgs e)
        {
            // A hard cast, so a selection of another item type throws. The selected folder becomes
            // the parent of the new folder.
            m_selectedItem = (LayoutFolderTreeViewItem)controlTreeViewLayoutsTree.SelectedItem;

            FolderLayoutName dlg = new FolderLayoutName(true, true);
            dlg.Title = Application.Current.FindResource("windowTitleNewFolder").ToString();
            dlg.controlTextBoxName.Text = Application.Current.FindResource("stringConstantUntitled").ToString();
            dlg.controlTextBoxName.Focus();
            dlg.Owner = this;
            dlg.Icon = this.Icon;
            // The dialog receives the selected folder along with the duplicate-name message and
            // title it shows to the user.
            dlg.SelectedItem = m_selectedItem;
            dlg.DuplicateErrorMessage = (string)Application.Current.FindResource("MsgDuplicateFolderNameError");
            dlg.DuplicateErrorTitle = this.m_strMessageBoxTitle;

            bool? dlgResult = dlg.ShowDialog();
            // True only when the dialog closed with a true result. A cancelled dialog (false) or a
            // closed window (null) creates nothing.
            if (dlgResult.GetValueOrDefault() && dlgResult.HasValue)
            {
                // The name is trimmed, so surrounding spaces never reach the server or the tree.
                string folderName = dlg.controlTextBoxName.Text.Trim();
                LYT.LYT_LogicalPath fullPath = new LYT.LYT_LogicalPath();
                // Derives the path of the selected folder item itself, which is the path the new
                // folder is created under.
                ViewerUIUtilities.DeriveLogicalPathOfSelectedFolderItem(m_selectedItem, ref fullPath);

                // The parent folder may have been removed by another viewer since the tree was
                // built. In that case the user is told and the tree is rebuilt instead of creating
                // anything.
                if (((App)Application.Current).DirMngr.TraverseLogicalPath(fullPath) == null)
                {
                    string msg = (string)Application.Current.FindResource("MsgDeletedLayoutOrFolderFromOtherViewer");
                    MessageDisplayer.ErrorMessageWithOkButton(this, msg);

                    //reload the tree
                    this.controlTreeViewLayoutsTree.Items.Clear();
                    this.RefreshTree();

                    return;
                }

                // The || short-circuits, so CreateFolder runs only when no duplicate exists. A
                // duplicate and a failed create both produce the same warning and a rebuild.
                if (((App)Application.Current).DirMngr.CheckDuplicateFolderLayout(folderName, fullPath, ((App)Application.Current).DirMngr.FOLDER)
                                    || !((App)Application.Current).DirMngr.CreateFolder(folderName, fullPath))
                {
                    string msg = (string)Application.Current.FindResource("MsgFolderLayoutCreatedByAnotherUser");
                    MessageDisplayer.WarningMessage(this, msg);

                    //refresh the tree
                    this.controlTreeViewLayoutsTree.Items.Clear();
                    this.RefreshTree();

                    return;
                }

                // The tree item is added only after the server-side create has succeeded. Its Tag
                // holds the folder name.
                LayoutFolderTreeViewItem item = new LayoutFolderTreeViewItem(folderName, (int)LayoutDirectoryTreeItemType.LayoutFolder, true);
                item.Tag = folderName;

                // The new item goes under the selected folder, which is then expanded so the item
                // can be selected and seen.
                m_LayoutTree.Add(m_selectedItem, item, LayoutDirectoryTreeItemType.LayoutFolder);
                item.AllowDrop = true;

                //Expansion and selection
                m_selectedItem.IsExpanded = true;
                item.IsSelected = true;
                this.controlTreeViewLayoutsTree.Focus();

                // The path and name are concatenated without a separator in the log text.
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, "Created new folder: " + fullPath + folderName);
            }

        }

        /// <summary>
        /// Called when the Delete button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref>RoutedEventArgs</see> instance containing the event data.</param>
        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            // Also reached from the Delete key through OnOrganizeLayoutKeyDown with null
            // arguments, which this method never reads.
            m_selectedItem = (LayoutFolderTreeViewItem)controlTreeViewLayoutsTree.SelectedItem;

            LYT.LYT_LogicalPath fullPath = new LYT.LYT_LogicalPath();
            // For a folder, the name is appended to this path further down, so fullPath is the
            // containing path. DeleteFromDir takes that path together with the item's name.
            ViewerUIUtilities.DeriveLogicalPath(m_selectedItem, ref fullPath);

            if (m_selectedItem.LayoutType == (int)LayoutDirectoryTreeItemType.LayoutFolder) 
            {
                //handle folder deletion
                string itemName = ViewerUIUtilities.GetItemName(m_selectedItem);

                // Cloned so that appending the folder name leaves fullPath as the parent path for
                // DeleteFromDir.
                LYT.LYT_LogicalPath folderPath = fullPath.Clone();
                folderPath.AppendPathPart(new LYT.LYT_InvariantLogicalPathPart(itemName));

                //If the folder has been deleted from other networked viewer.
                if (((App)Application.Current).DirMngr.TraverseLogicalPath(folderPath) == null)
                {
                    string msg = (string)Application.Current.FindResource("MsgDeletedLayoutOrFolderFromOtherViewer");
                    MessageDisplayer.ErrorMessageWithOkButton(this, msg);

                    //reload the tree
                    this.controlTreeViewLayoutsTree.Items.Clear();
                    this.RefreshTree();
                    return;
                } 
                else
                {
                    string msg = string.Empty;
                    // Every layout inside the folder is checked against the active sequences,
                    // active layouts and active sequence list. The first match stops the delete
                    // with an error naming the folder and that item.
                    Collection<CMN.ActiveLayout> folderFiles = ((App)Application.Current).LytMngr.GetFiles(folderPath);

                    foreach (CMN.ActiveLayout file in folderFiles)
                    {
                        string lytName = file.Name;
                        // Returns an index into LayoutSequenceList, or -1 when the layout is in no
                        // active sequence. The index is used to name the blocking sequence in the
                        // message.
                        int lytSeqIndex = ((App)Application.Current).LytMngr.IsInActiveLytSeq(file.Name, file.LogicalPath);
                        if (lytSeqIndex != -1)
                        {
                            //If the layout sequence with the layout is in the active layout sequences list then display error.
                            string lytSeqName = ((App)Application.Current).LytMngr.LayoutSequenceList[lytSeqIndex].Name;
                            msg = String.Format((string)Application.Current.FindResource("MsgErrCannotDeleteFolder2"),
                                                                            itemName, lytName, lytSeqName);
                            MessageDisplayer.ErrorMessageWithOkButton(this, msg);
                            return;
                        }

                        if (((App)Application.Current).LytMngr.FindLayoutInList(file.Name, file.LogicalPath) != -1)
                        { 
                            //If the layout is in the active layout list then display error.
                            msg = String.Format((string)Application.Current.FindResource("MsgErrCannotDeleteFolderWithCurrentLayout"), itemName, lytName);
                            MessageDisplayer.ErrorMessageWithOkButton(this, msg);
                            return;
                        }

                        if (((App)Application.Current).LytMngr.FindLayoutSeqInList(file.Name, file.LogicalPath) != -1)
                        {
                            //If the layout sequence is in the active layout sequences list then display error.
                            msg = String.Format((string)Application.Current.FindResource("MsgErrCannotDeleteFolderWithCurrentLayout"), itemName, lytName);
                            MessageDisplayer.ErrorMessageWithOkButton(this, msg);
                            return;
                        }
                    }

                    // The confirmation is asked only after every contained item has passed the
                    // checks, so a folder that cannot be deleted never prompts.
                    msg = String.Format((string)Application.Current.FindResource("MsgConfirmFolderDelete"), itemName);
                    if (!MessageDisplayer.WarningMessageWithYesNo(this, msg))
                    {
                        return;
                    }

                    // fullPath is still the parent path here, and FOLDER selects folder deletion.
                    // The log entry is written only when the delete succeeded.
                    bool isDeleted = ((App)Application.Current).DirMngr.DeleteFromDir(itemName, fullPath,
                            ((App)Application.Current).DirMngr.FOLDER, false);

                    // The tree item is removed after this branch whether or not isDeleted is true.
                    VLM.VLM_LogMngr.GetInstance().LogIf(isDeleted,
                        VLM.VLM_LogLevel.LOG_INFO, "Deleted folder: "
                        + fullPath.ToXml() + Path.DirectorySeparatorChar + itemName);
                }
            }
            else //handle layout and layout sequence deletion
            {

                String name = ViewerUIUtilities.GetItemName(m_selectedItem);

                // For layouts and sequences the Tag holds an integer id, which LayoutExists uses
                // to look the item up on the server; a non-numeric Tag throws FormatException. A
                // false result means LayoutExists has already warned the user and rebuilt the
                // tree.
                if (!LayoutExists(name, fullPath, int.Parse(m_selectedItem.Tag.ToString()), fullPath.GetRootName()))
                    return;

                // The item is blocked if it belongs to an active sequence, is an active layout, or
                // is an active sequence. Each case has its own error message and returns before
                // any confirmation.
                string msg = string.Empty;
                //Check to see if there are layouts in the active list with the same layout name, specified logical path
                if (((App)Application.Current).LytMngr.IsInActiveLytSeq(name, fullPath) != -1)
                {
                    msg = String.Format((string)Application.Current.FindResource("MsgErrCannotDeleteLayout2"), name);
                    MessageDisplayer.ErrorMessageWithOkButton(this, msg);
                    return;
                }

                if (((App)Application.Current).LytMngr.FindLayoutInList(name, fullPath) != -1)
                {
                    msg = String.Format((string)Application.Current.FindResource("MsgErrCannotDeleteLayout"), name);
                    MessageDisplayer.ErrorMessageWithOkButton(this, msg);
                    return;
                }

                if (((App)Application.Current).LytMngr.FindLayoutSeqInList(name, fullPath) != -1)
                {
                    msg = String.Format((string)Application.Current.FindResource("MsgErrCannotDeleteLayoutSequence"), name);
                    MessageDisplayer.ErrorMessageWithOkButton(this, msg);
                    return;
                }

                // Both lookups run because the item may be either kind. If both return a result,
                // the sequence message assigned second wins. If neither does, the question is
                // shown with an empty message.
                LYT.LYT_Layout layout = ((App)Application.Current).LytMngr.GetLayoutInfo(name, fullPath);
                LYT.LYT_LayoutSequence layoutSeq = ((App)Application.Current).LytMngr.GetLayoutSeqInfo(name, fullPath);

                if (layout != null)
                {
                    msg = String.Format((string)Application.Current.FindResource("MsgConfirmLayoutDeleteWarning"), name);
                }

                if (layoutSeq != null)
                {
                    msg = String.Format((string)Application.Current.FindResource("MsgConfirmLayoutSeqDeleteWarning"), name);
                }

                // QuestionMessage returns true to go ahead. Any other answer leaves the server and
                // the tree unchanged.
                if (!MessageDisplayer.QuestionMessage(this, msg))
                {
                    return;
                }

                // Checked a second time because another viewer may rename, move or delete the item
                // while the question is on screen.
                if (!LayoutExists(name, fullPath, int.Parse(m_selectedItem.Tag.ToString()), fullPath.GetRootName()))
                    return;

                // FILE selects deletion of a layout or sequence rather than a folder. The log
                // entry is written only when the delete succeeded.
                bool isDeleted = ((App)Application.Current).DirMngr.DeleteFromDir(name, fullPath,
                    ((App)Application.Current).DirMngr.FILE, false);

                VLM.VLM_LogMngr.GetInstance().LogIf(isDeleted,
                    VLM.VLM_LogLevel.LOG_INFO, "Deleted File: "
                    + fullPath.ToXml() + Path.DirectorySeparatorChar + name);
            }

            ((TreeViewItem)m_selectedItem.Parent).Items.Remove(m_selectedItem);
        }

        /// <summary>
        /// Called when the Move to Folder button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref>RoutedEventArgs</see> instance containing the event data.</param>
        private void OnMoveToFolderClick(object sender, RoutedEventArgs e)
        {
            // get the selected layout items, we need to move it into another folder
            this.m_selectedItem = (LayoutFolderTreeViewItem)controlTreeViewLayoutsTree.SelectedItem;

            // Items the tree reports as not movable are ignored silently, with no message.
            if (!this.m_LayoutTree.FolderLayoutCanBeMoved(this.m_selectedItem))
            {
                return;
            }

            // The same dialog class serves the copy handler, which passes "Copy" in place of
            // "Move".
            SelectDestinationFolder dlg = new SelectDestinationFolder((LayoutFolderTreeViewItem)m_selectedItem,
                                                     m_selectedItem.LayoutType,
                                                     "Move",
                                                     true,
                                                     true,
                                                     false);
            // Stored so CheckDragAction can reach the dialog while it is open.
            m_DestFolder = dlg;
            dlg.Owner = this;
            dlg.Icon = Icon;
            bool? dlgResult = dlg.ShowDialog();
            if (dlgResult.GetValueOrDefault() && dlgResult.HasValue)
            {
                // after a folder is choosed as destination folder,we will move the selected item to this folder
                TreeViewItem destFolder = dlg.SelectedItem;
                //Get the  logical path for the destination folder
                LYT.LYT_LogicalPath destFullPath = new LYT.LYT_LogicalPath();
                // The destination folder item's own path, so the moved item ends up inside it.
                ViewerUIUtilities.DeriveLogicalPathOfSelectedFolderItem(destFolder, ref destFullPath);


                //Get the  logical path for the selected folder/layout
                LYT.LYT_LogicalPath srcFullPath = new LYT.LYT_LogicalPath();
                // The containing path of the source item. For a folder, its name is combined with
                // this path below.
                ViewerUIUtilities.DeriveLogicalPath(m_selectedItem, ref srcFullPath);

                string name;

                if (m_selectedItem.LayoutType == (int)LayoutDirectoryTreeItemType.LayoutFolder)
                {
                    //Handle folder move
                    name = ViewerUIUtilities.GetItemName(m_selectedItem);

                    // Builds the same source-folder path that Clone plus AppendPathPart builds in
                    // the other handlers.
                    LYT.LYT_LogicalPath folderPath = LYT.LYT_LogicalPathBuilder.Combine(
                        srcFullPath, new LYT.LYT_InvariantLogicalPathPart(name));

                    //If the folder has been deleted from other networked viewer.
                    if (((App)Application.Current).DirMngr.TraverseLogicalPath(folderPath) == null)
                    {
                        MessageBox.Show(Application.Current.FindResource("MsgDeletedLayoutOrFolderFromOtherViewer").ToString(),
                            Application.Current.FindResource("MsgProductName").ToString(),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);

                        //reload the tree
                        this.controlTreeViewLayoutsTree.Items.Clear();
                        this.RefreshTree();
                        return;
                    }

                    // Only the name is checked at the destination. A folder of the same name there
                    // cancels the move with a warning and a rebuild.
                    if (((App)Application.Current).DirMngr.CheckDuplicateFolderLayout(name, destFullPath, ((App)Application.Current).DirMngr.FOLDER))
                    {
                        string title = (string)Application.Current.FindResource("MsgProductName");
                        string msg = (string)Application.Current.FindResource("MsgFolderLayoutCreatedByAnotherUser");
                        MessageBox.Show(msg, title,
                        MessageBoxButton.OK, MessageBoxImage.Warning);

                        //refresh the tree
                        this.controlTreeViewLayoutsTree.Items.Clear();
                        this.RefreshTree();
                        return;
                    }

                    // Returns the active layouts and sequences affected by the move. When it
                    // returns none, the folder is passed to DirMngr.CopyMoveFolder with its last
                    // argument true; the copy handler makes the same call with false.
                    Collection<CMN.ActiveLayout> movingSel =
                            ((App)Application.Current).LytMngr.MoveFolder(name, srcFullPath, destFullPath);

                    // change layout data of DisplayControl according to the changes
                    if (movingSel.Count > 0)
                    {
                        foreach (CMN.ActiveLayout item in movingSel)
                        {
                            int displayWindowIndex = -1;
                            int layoutIndexInDisplayWindow = -1;

                            bool bIsSelectedLayout = false;

                            // Fills both indices when the item is open in a display window and
                            // leaves them at -1 otherwise, which is why both start at -1.
                            ViewerUIUtilities.GetDisplayWindowIndex(item.Name, item.LogicalPath, ref displayWindowIndex, ref layoutIndexInDisplayWindow);

                            if (displayWindowIndex != -1 && layoutIndexInDisplayWindow != -1)
                            {
                                // The new path is destFullPath combined with the part of the
                                // item's path taken from position srcFullPath.Count, so that the
                                // folder's inner structure is kept under the destination.
                                LYT.LYT_LogicalPath tmpLogPath = item.LogicalPath.SubLogicalPath(srcFullPath.Count);
                                ViewerUIUtilities.UpdateLogicalPath(displayWindowIndex, layoutIndexInDisplayWindow, LYT.LYT_LogicalPathBuilder.Combine(destFullPath, tmpLogPath));
                                bIsSelectedLayout = true;
                            }

                            // Only layouts and sequences are also looked up in the paused entries.
                            // The indices are reset first so the earlier hit isn't reused.
                            if (item.Type == (int)CMN.ReceivedViewerLayoutListItemType.LAYOUT ||
                                item.Type == (int)CMN.ReceivedViewerLayoutListItemType.LAYOUT_SEQ)
                            {
                                displayWindowIndex = -1;
                                layoutIndexInDisplayWindow = -1;

                                LYT.LYT_LogicalPath logPath;
                                // If the display window entry was already rewritten above, the
                                // paused entry is found under the rebased path; otherwise it is
                                // found under the old path.
                                if (bIsSelectedLayout)
                                {
                                    //the layout/layout seq that in display control list is a border instance
                                    //and the layout in active layout list is same border instance
                                    logPath = LYT.LYT_LogicalPathBuilder.Combine(destFullPath, item.LogicalPath.SubLogicalPath(srcFullPath.Count));
                                }
                                else
                                {
                                    logPath = item.LogicalPath;
                                }

                                // Uses the same index-filling convention as GetDisplayWindowIndex,
                                // with -1 meaning not found.
                                ViewerUIUtilities.GetPausedIndex(item.Name, logPath, ref displayWindowIndex, ref layoutIndexInDisplayWindow);

                                if (displayWindowIndex != -1 && layoutIndexInDisplayWindow != -1)
                                {
                                    LYT.LYT_LogicalPath tmpLogPath = item.LogicalPath.SubLogicalPath(srcFullPath.Count);
                                    ViewerUIUtilities.UpdateLogicalPath(displayWindowIndex, layoutIndexInDisplayWindow, LYT.LYT_LogicalPathBuilder.Combine(destFullPath, tmpLogPath));
                                }
                            }
                        }
                    }
                    else
                    {
                        ((App)Application.Current).DirMngr.CopyMoveFolder(name, srcFullPath, destFullPath, true);
                    }

                    // Source path and name are concatenated without a separator in the log text.
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, "Moved folder: " + srcFullPath + name + " to " + destFullPath);

                }
                else
                {
                    //handle layout/layout sequence move
                    name = ViewerUIUtilities.GetItemName(m_selectedItem);

                    // Confirms by id that the layout still has this name and path on the server
                    // before moving it.
                    if (!LayoutExists(name, srcFullPath, int.Parse(m_selectedItem.Tag.ToString()), srcFullPath.GetRootName()))
                        return;

                    int displayWindowIndex = -1;
                    int layoutIndexInDisplayWindow = -1;
                    // A single layout sits directly in srcFullPath, so its display entry is
                    // pointed straight at destFullPath without rebasing.
                    ViewerUIUtilities.GetDisplayWindowIndex(name, srcFullPath, ref displayWindowIndex, ref layoutIndexInDisplayWindow);

                    if (displayWindowIndex != -1 && layoutIndexInDisplayWindow != -1)
                    {
                        ViewerUIUtilities.UpdateLogicalPath(displayWindowIndex, layoutIndexInDisplayWindow, destFullPath);
                    }

                    // Paused entries are updated only for plain and default layouts here, not for
                    // sequences.
                    int lytType = m_selectedItem.LayoutType;
                    if (lytType == (int)LayoutDirectoryTreeItemType.Layout
                        || lytType == (int)LayoutDirectoryTreeItemType.DefaultLayout)
                    {
                        displayWindowIndex = -1;
                        layoutIndexInDisplayWindow = -1;
                        ViewerUIUtilities.GetPausedIndex(name, srcFullPath, ref displayWindowIndex, ref layoutIndexInDisplayWindow);

                        if (displayWindowIndex != -1 && layoutIndexInDisplayWindow != -1)
                        {
                            ViewerUIUtilities.UpdateLogicalPath(displayWindowIndex, layoutIndexInDisplayWindow, destFullPath);
                        }
                    }

                    // The server ids are read before MoveFile and again after it. UpdateAllLytSeq
                    // then gets both, so sequences that refer to the layout follow it to its new
                    // location. Swapping the order would read the same state twice.
                    string prevSSGId = string.Empty;
                    int prevOpaqueDataId = -1;
                    ((App)Application.Current).DirMngr.GetSSGOpaqueDataID(name, srcFullPath, out prevSSGId, out prevOpaqueDataId);
                    ((App)Application.Current).LytMngr.MoveFile(name, srcFullPath, destFullPath, m_selectedItem.LayoutType);

                    string newSSGId = string.Empty;
                    int newOpaqueDataId = -1;
                    ((App)Application.Current).DirMngr.GetSSGOpaqueDataID(name, destFullPath, out newSSGId, out newOpaqueDataId);
                    ((App)Application.Current).LytMngr.UpdateAllLytSeq(name, destFullPath, prevOpaqueDataId,
                                                   prevSSGId, newOpaqueDataId);

                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, "Moved file: " + srcFullPath + name + " to " + destFullPath);
                }

                // reflesh tree
                this.controlTreeViewLayoutsTree.Items.Clear();
                // Rebuilding discards the old items, so the moved item is found again below by
                // destination path, name and type rather than by reference.
                this.RefreshTree();

                // show the result after copying or moving
                Collection<string> path = new Collection<string>();
                // destFolder comes from the destination dialog. Its chain of names is collected
                // into path and used to select the moved item in the rebuilt tree.
                m_LayoutTree.GetFullPathOfDstFolder(destFolder, ref path);
                m_LayoutTree.SelectTreeViewItem(path, name, m_selectedItem.LayoutType);

                // give focus to the close button
                this.controlButtonClose.Focus();

            }
        }

        /// <summary>
        /// Looks the item up on the server by opaque data id and server id, then compares it with
        /// what the tree shows. An empty path means it was deleted, a different path means it was
        /// moved, and a different name means it was renamed. Each mismatch warns the user, rebuilds
        /// the tree and returns false, so callers simply return.
        /// </summary>
        private bool LayoutExists(string oldName, LYT.LYT_LogicalPath oldLogicalPath, int opaquedataId, string ssgId)
        {
            // The lookup is by id rather than by name, so it finds the item even after another
            // viewer has renamed or moved it.
            LYT.LYT_LogicalPath curLogicalPath = ((App)Application.Current).DirMngr.GetNewLogicalPath(opaquedataId, ssgId);

            if (curLogicalPath.Empty)
            {
                MessageBox.Show(Application.Current.FindResource("MsgLayoutDeletedByAnotherUser2").ToString(),
                    Application.Current.FindResource("MsgProductName").ToString(),
                    MessageBoxButton.OK, MessageBoxImage.Warning);

                this.controlTreeViewLayoutsTree.Items.Clear();
                this.RefreshTree();

                return false;
            }
            else if (!(oldLogicalPath == curLogicalPath))
            {
                // The path comparison uses the == operator of LYT_LogicalPath.
                MessageBox.Show(Application.Current.FindResource("MsgLayoutMovedRenamedByAnotherUser").ToString(),
                    Application.Current.FindResource("MsgProductName").ToString(),
                    MessageBoxButton.OK, MessageBoxImage.Warning);

                this.controlTreeViewLayoutsTree.Items.Clear();
                this.RefreshTree();

                return false;
            }
            else if (string.Compare(((App)Application.Current).DirMngr.GetName(opaquedataId, ssgId), oldName) != 0)
            {
                // Reached when the path still matches but the stored name differs, so it shows the
                // same moved-or-renamed warning.
                MessageBox.Show(Application.Current.FindResource("MsgLayoutMovedRenamedByAnotherUser").ToString(),
                    Application.Current.FindResource("MsgProductName").ToString(),
                    MessageBoxButton.OK, MessageBoxImage.Warning);

                this.controlTreeViewLayoutsTree.Items.Clear();
                this.RefreshTree();

                return false;
            }

            return true;
        }

        /// <summary>
        /// Called when OnCopyToFolderClick button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref>RoutedEventArgs</see> instance containing the event data.</param>
        private void OnCopyToFolderClick(object sender, RoutedEventArgs e)
        {
            // get the selected layout items, we need to copy it into another folder
            this.m_selectedItem = (LayoutFolderTreeViewItem)controlTreeViewLayoutsTree.SelectedItem;

            // Unlike move, copy does not check FolderLayoutCanBeMoved first.
            SelectDestinationFolder dlg = new SelectDestinationFolder((LayoutFolderTreeViewItem)m_selectedItem,
                                                     m_selectedItem.LayoutType,
                                                     "Copy",
                                                     true, true, false);
            // Stored for CheckDragAction in the same way as in the move handler.
            m_DestFolder = dlg;
            dlg.Owner = this;
            dlg.Icon = Icon;
            bool? dlgResult = dlg.ShowDialog();
            if (dlgResult.GetValueOrDefault() && dlgResult.HasValue)
            {
                // after a folder is choosed as destination folder,we will copy the selected item to this folder
                TreeViewItem destFolder = dlg.SelectedItem;
                //Get the  logical path for the destination folder
                LYT.LYT_LogicalPath destFullPath = new LYT.LYT_LogicalPath();
                // The destination folder item's own path, under which the copy is placed.
                ViewerUIUtilities.DeriveLogicalPathOfSelectedFolderItem(destFolder, ref destFullPath);


                //Get the  logical path for the selected folder/layout
                LYT.LYT_LogicalPath srcFullPath = new LYT.LYT_LogicalPath();
                ViewerUIUtilities.DeriveLogicalPath(m_selectedItem, ref srcFullPath);

                string name;

                if (m_selectedItem.LayoutType == (int)LayoutDirectoryTreeItemType.LayoutFolder)
                {
                    //Handle folder copy
                    name = ViewerUIUtilities.GetItemName(m_selectedItem);

                    // The source folder path is checked so that a folder deleted by another viewer
                    // triggers a rebuild instead of a copy.
                    LYT.LYT_LogicalPath folderPath = LYT.LYT_LogicalPathBuilder.Combine(
                        srcFullPath, new LYT.LYT_InvariantLogicalPathPart(name));

                    //If the folder has been deleted from other networked viewer.
                    if (((App)Application.Current).DirMngr.TraverseLogicalPath(folderPath) == null)
                    {
                        MessageBox.Show(Application.Current.FindResource("MsgDeletedLayoutOrFolderFromOtherViewer").ToString(),
                            Application.Current.FindResource("MsgProductName").ToString(),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);

                        //reload the tree
                        this.controlTreeViewLayoutsTree.Items.Clear();
                        this.RefreshTree();
                        return;
                    }

                    ((App)Application.Current).DirMngr.CopyMoveFolder(name, srcFullPath, destFullPath, false);
                }
                else
                {
                    //handle layout/layout sequence copy
                    name = ViewerUIUtilities.GetItemName(m_selectedItem);

                    // Verifies the layout by id before it is copied with DirMngr.CopyMoveFile.
                    if (!LayoutExists(name, srcFullPath, int.Parse(m_selectedItem.Tag.ToString()), srcFullPath.GetRootName()))
                        return;

                    ((App)Application.Current).DirMngr.CopyMoveFile(name, srcFullPath, destFullPath, false);
                }

                // reflesh tree
                this.controlTreeViewLayoutsTree.Items.Clear();
                // Rebuilt after the copy so the new item appears in the tree.
                this.RefreshTree();

                // show the result after copying or moving
                Collection<string> path = new Collection<string>();
                // Selects the copy in the rebuilt tree through the names of the destination
                // dialog's folder chain. The copy keeps the source name.
                m_LayoutTree.GetFullPathOfDstFolder(destFolder, ref path);
                m_LayoutTree.SelectTreeViewItem(path, name, m_selectedItem.LayoutType);

                // give focus to the close button
                this.controlButtonClose.Focus();

            }
        }

        /// <summary>
        /// Called when OnMoveUpClick button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref>RoutedEventArgs</see> instance containing the event data.</param>
        private void OnMoveUpClick(object sender, RoutedEventArgs e)
        {
            this.m_selectedItem = (LayoutFolderTreeViewItem)controlTreeViewLayoutsTree.SelectedItem;

            // The same gate as for move to folder; items that cannot be moved are ignored
            // silently.
            if (!this.m_LayoutTree.FolderLayoutCanBeMoved(this.m_selectedItem))
            {
                return;
            }

            // The parent and index are captured before any server call. The on-screen swap below
            // relies on them.
            TreeViewItem parent = (TreeViewItem)m_selectedItem.Parent;
            int i = parent.Items.IndexOf(m_selectedItem);
            // A placeholder object that is replaced by the sibling taken out of the parent below.
            TreeViewItem item = new TreeViewItem();

            LYT.LYT_LogicalPath path = new LYT.LYT_LogicalPath();

            ViewerUIUtilities.DeriveLogicalPath(m_selectedItem, ref path);

            if (m_selectedItem.LayoutType == (int)LayoutDirectoryTreeItemType.LayoutFolder)
            {
                //handle move up for folders
                string itemName = ViewerUIUtilities.GetItemName(m_selectedItem);

                LYT.LYT_LogicalPath folderPath = path.Clone();
                folderPath.AppendPathPart(new LYT.LYT_InvariantLogicalPathPart(itemName));

                //If the folder has been deleted from other networked viewer.
                if (((App)Application.Current).DirMngr.TraverseLogicalPath(folderPath) == null)
                {
                    MessageBox.Show(Application.Current.FindResource("MsgDeletedLayoutOrFolderFromOtherViewer").ToString(),
                        Application.Current.FindResource("MsgProductName").ToString(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);

                    //reload the tree
                    this.controlTreeViewLayoutsTree.Items.Clear();
                    this.RefreshTree();
                    return;
                }

                // The MoveUp result controls only the log entry. The on-screen swap below runs
                // whether or not the server move succeeded.
                if (((App)Application.Current).DirMngr.MoveUp(itemName, path, ((App)Application.Current).DirMngr.FOLDER))
                {
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, "Moved folder UP: " + path + itemName);
                }
            }
            else
            {

                //handle move up for layouts
                String name = ViewerUIUtilities.GetItemName(m_selectedItem);

                // Confirms by id that the layout still matches the tree before reordering it.
                if (!LayoutExists(name, path, int.Parse(m_selectedItem.Tag.ToString()), path.GetRootName()))
                    return;

                if (((App)Application.Current).DirMngr.MoveUp(name, path, ((App)Application.Current).DirMngr.FILE))
                {
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, "Moved file UP: " + path + name);
                }
            }

            // The sibling above is moved below the selection. For example, with the selected item
            // at i = 2, the item at 1 is removed and inserted at 2, which leaves the selection at
            // 1. The button states are then recomputed for the new position.
            if (!IsFirstItem(parent, m_selectedItem))
            {
                item = (TreeViewItem)parent.Items.GetItemAt(i - 1);

                parent.Items.RemoveAt(i - 1);
                parent.Items.Insert(i, item);
                this.CheckEnabledState(parent, m_selectedItem, m_selectedItem.LayoutType);
            }
        }

        /// <summary>
        /// Called when OnMoveDownClick button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref>RoutedEventArgs</see> instance containing the event data.</param>
        private void OnMoveDownClick(object sender, RoutedEventArgs e)
        {
            this.m_selectedItem = (LayoutFolderTreeViewItem)controlTreeViewLayoutsTree.SelectedItem;

            // Items the tree reports as not movable are ignored silently.
            if (!this.m_LayoutTree.FolderLayoutCanBeMoved(this.m_selectedItem))
            {
                return;
            }

            TreeViewItem parent = (TreeViewItem)m_selectedItem.Parent;
            // The index of the selection, used to pick and re-insert the sibling below it.
            int i = parent.Items.IndexOf(m_selectedItem);
            TreeViewItem item = new TreeViewItem();

            LYT.LYT_LogicalPath path = new LYT.LYT_LogicalPath();

            ViewerUIUtilities.DeriveLogicalPath(m_selectedItem, ref path);

            if (m_selectedItem.LayoutType == (int)LayoutDirectoryTreeItemType.LayoutFolder)
            {
                //handle move down for folders
                string itemName = ViewerUIUtilities.GetItemName(m_selectedItem);

                LYT.LYT_LogicalPath folderPath = path.Clone();
                folderPath.AppendPathPart(new LYT.LYT_InvariantLogicalPathPart(itemName));

                //If the folder has been deleted from other networked viewer.
                if (((App)Application.Current).DirMngr.TraverseLogicalPath(folderPath) == null)
                {
                    MessageBox.Show(Application.Current.FindResource("MsgDeletedLayoutOrFolderFromOtherViewer").ToString(),
                        Application.Current.FindResource("MsgProductName").ToString(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);

                    //reload the tree
                    this.controlTreeViewLayoutsTree.Items.Clear();
                    this.RefreshTree();
                    return;
                }

                // As with move up, the server result only decides whether the move is logged.
                if (((App)Application.Current).DirMngr.MoveDown(itemName, path, ((App)Application.Current).DirMngr.FOLDER))
                {
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, "Moved folder DOWN: " + path + itemName);
                }
            }
            else
            {
                //handle move down for layouts
                String name = ViewerUIUtilities.GetItemName(m_selectedItem);

                // Confirms by id that the layout still matches the tree before reordering it.
                if (!LayoutExists(name, path, int.Parse(m_selectedItem.Tag.ToString()), path.GetRootName()))
                    return;

                if (((App)Application.Current).DirMngr.MoveDown(name, path, ((App)Application.Current).DirMngr.FILE))
                {
                    VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, "Moved file DOWN: " + path + name);
                }
            }

            // The sibling below is moved above the selection. For example, with [a, s, b] and s at
            // i = 1, b is removed from 2 and inserted at 1, giving [a, b, s] with the selection
            // now at 2.
            if (!IsLastItem(parent, m_selectedItem))
            {
                item = (TreeViewItem)parent.Items.GetItemAt(i + 1);

                parent.Items.RemoveAt(i + 1);
                parent.Items.Insert(i, item);
                this.CheckEnabledState(parent, m_selectedItem, m_selectedItem.LayoutType);
            }

        }

        /// <summary>
        /// Called when OnEditClick button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref>RoutedEventArgs</see> instance containing the event data.</param>
        private void OnEditClick(object sender, RoutedEventArgs e)
        {
            this.m_selectedItem = (LayoutFolderTreeViewItem)controlTreeViewLayoutsTree.SelectedItem;

            //Get the  logical path for the parent folder
            LYT.LYT_LogicalPath fullPath = new LYT.LYT_LogicalPath();
            // The containing path of the item. For a folder, its name is appended to this path
            // below.
            ViewerUIUtilities.DeriveLogicalPath(m_selectedItem, ref fullPath);

            // A local alias for the directory manager, used for the existence, duplicate and id
            // lookups in both rename paths.
            VIO.VIO_DirectoryMngr mngr = ((App)Application.Current).DirMngr;

            //Get the name of the folder/layout
            string itemName = ViewerUIUtilities.GetItemName(m_selectedItem);

            if (m_selectedItem.LayoutType == (int)LayoutDirectoryTreeItemType.LayoutFolder)
            {
                //handle folder rename
                LYT.LYT_LogicalPath folderPath = fullPath.Clone();
                folderPath.AppendPathPart(new LYT.LYT_InvariantLogicalPathPart(itemName));

                //If the folder has been deleted from other networked viewer.
                if (mngr.TraverseLogicalPath(folderPath) == null)
                {
                    MessageBox.Show(Application.Current.FindResource("MsgDeletedLayoutOrFolderFromOtherViewer").ToString(),
                        Application.Current.FindResource("MsgProductName").ToString(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);

                    //reload the tree
                    this.controlTreeViewLayoutsTree.Items.Clear();
                    this.RefreshTree();
                    return;
                }

                // The folder variant of the name dialog, pre-filled with the current name.
                FolderLayoutName dlg = new FolderLayoutName(true, false);
                dlg.Title = Application.Current.FindResource("windowTitleFolderName").ToString();
                dlg.controlTextBoxName.Focus();
                dlg.controlTextBoxName.Text = ViewerUIUtilities.GetItemName(m_selectedItem);
                dlg.Owner = this;
                dlg.Icon = Icon;
                dlg.SelectedItem = m_selectedItem;
                dlg.DuplicateErrorMessage = (string)Application.Current.FindResource("MsgExistingLayoutFolderName");
                dlg.DuplicateErrorTitle = m_strMessageBoxTitle;
                bool? dlgResult = dlg.ShowDialog();
                if (dlgResult.GetValueOrDefault()
                     && dlgResult.HasValue)
                {
                    string folderName = dlg.controlTextBoxName.Text.Trim();

                    // Renaming to the same trimmed name does nothing, so no duplicate check or
                    // server call is made.
                    if (!folderName.Equals(itemName))
                    {
                        //If the name of the folder has been changed then neeed to check if its valid.
                        if (mngr.CheckDuplicateFolderLayout(folderName, fullPath, mngr.FOLDER))
                        {
                            string msg = (string)Application.Current.FindResource("MsgFolderLayoutCreatedByAnotherUser");
                            MessageBox.Show(msg, this.m_strMessageBoxTitle,
                                MessageBoxButton.OK, MessageBoxImage.Error);

                            //refresh the tree
                            this.controlTreeViewLayoutsTree.Items.Clear();
                            this.RefreshTree();
                            return;
                        }

                        // as the base path of moving operation,we need to get the source logical path
                        string srcfolderName = ViewerUIUtilities.GetItemName(m_selectedItem);

                        // Returns the active layouts and sequences under the renamed folder. Each
                        // one's path is rewritten with RenameInPath, which is given the old folder
                        // name, the item's path and the new name.
                        Collection<CMN.ActiveLayout> movingSel =
                                        ((App)Application.Current).LytMngr.RenameFolder(srcfolderName, fullPath, folderName);

                        // change layout data of DisplayControl according to the changes
                        if (movingSel.Count > 0)
                        {
                            foreach (CMN.ActiveLayout item in movingSel)
                            {
                                int displayWindowIndex = -1;
                                int layoutIndexInDisplayWindow = -1;

                                ViewerUIUtilities.GetDisplayWindowIndex(item.Name, item.LogicalPath, ref displayWindowIndex, ref layoutIndexInDisplayWindow);

                                // Display windows showing a layout from the renamed folder get the
                                // rewritten path.
                                if (displayWindowIndex != -1 && layoutIndexInDisplayWindow != -1)
                                {
                                    ViewerUIUtilities.UpdateLogicalPath(displayWindowIndex, layoutIndexInDisplayWindow,
                                                                    ((App)Application.Current).LytMngr.RenameInPath(srcfolderName,
                                                                    item.LogicalPath, folderName));
                                }

                                // Layouts and sequences also have their paused entry updated. The
                                // indices are reset first so the display-window hit isn't reused.
                                if (item.Type == (int)CMN.ReceivedViewerLayoutListItemType.LAYOUT ||
                                    item.Type == (int)CMN.ReceivedViewerLayoutListItemType.LAYOUT_SEQ)
                                {
                                    displayWindowIndex = -1;
                                    layoutIndexInDisplayWindow = -1;
                                    ViewerUIUtilities.GetPausedIndex(item.Name, item.LogicalPath, ref displayWindowIndex, ref layoutIndexInDisplayWindow);

                                    if (displayWindowIndex != -1 && layoutIndexInDisplayWindow != -1)
                                    {
                                        ViewerUIUtilities.UpdateLogicalPath(displayWindowIndex, layoutIndexInDisplayWindow,
                                                                    ((App)Application.Current).LytMngr.RenameInPath(srcfolderName,
                                                                    item.LogicalPath, folderName));
                                    }
                                }
                            }
                        }
                        // The old item's text is updated before the rebuild. The old item still
                        // links to its former ancestors, so its Parent is used below to find the
                        // renamed folder in the new tree.
                        SetItemName(m_selectedItem, folderName);

                        this.controlTreeViewLayoutsTree.Items.Clear();
                        this.RefreshTree();

                        Collection<string> path = new Collection<string>();
                        m_LayoutTree.GetFullPathOfDstFolder(m_selectedItem.Parent, ref path);
                        // Selects the renamed folder in the rebuilt tree by its new name.
                        m_LayoutTree.SelectTreeViewItem(path, folderName, m_selectedItem.LayoutType);

                        // give focus to the close button
                        this.controlButtonClose.Focus();
                    }
                }
            }
            else
            {
                //handle rename for layout/layout sequence
                if (!LayoutExists(itemName, fullPath, int.Parse(m_selectedItem.Tag.ToString()),
                    fullPath.GetRootName()))
                    return;

                // The layout variant of the name dialog, with its own title and duplicate-name
                // message.
                FolderLayoutName dlg = new FolderLayoutName(false, false);
                dlg.Title = Application.Current.FindResource("windowTitleLayoutName").ToString();
                dlg.controlTextBoxName.Focus();
                dlg.controlTextBoxName.Text = itemName;
                dlg.Owner = this;
                dlg.Icon = Icon;
                dlg.SelectedItem = m_selectedItem;
                dlg.DuplicateErrorMessage = (string)Application.Current.FindResource("MsgExistingLayoutName");
                dlg.DuplicateErrorTitle = m_strMessageBoxTitle;
                bool? dlgResult = dlg.ShowDialog();
                if (dlgResult.GetValueOrDefault()
                     && dlgResult.HasValue)
                {
                    string lytNewName = dlg.controlTextBoxName.Text.Trim();

                    // As for folders, an unchanged name does nothing.
                    if (!lytNewName.Equals(itemName))
                    {
                        //If the name of the layout/layout sequence has been changed then neeed to check if its valid
                        if (mngr.CheckDuplicateFolderLayout(lytNewName, fullPath, mngr.FILE))
                        {
                            string msg = (string)Application.Current.FindResource("MsgFolderLayoutCreatedByAnotherUser");
                            MessageBox.Show(msg, this.m_strMessageBoxTitle,
                                MessageBoxButton.OK, MessageBoxImage.Error);

                            //refresh the tree
                            this.controlTreeViewLayoutsTree.Items.Clear();
                            this.RefreshTree();
                            return;
                        }

                        // RenameFile gets the item's type so the rename is handled as a layout or
                        // as a sequence.
                        int itemType = m_selectedItem.LayoutType;
                        ((App)Application.Current).LytMngr.RenameFile(itemName, fullPath, lytNewName, itemType);

                        // change layout data of DisplayControl according to the changes
                        int displayWindowIndex = -1;
                        int layoutIndexInDisplayWindow = -1;
                        // The display entry is still found under the old name, because only the
                        // server side has been renamed at this point.
                        ViewerUIUtilities.GetDisplayWindowIndex(itemName, fullPath, ref displayWindowIndex, ref layoutIndexInDisplayWindow);

                        if (displayWindowIndex != -1 && layoutIndexInDisplayWindow != -1)
                        {
                            // Plain and default layouts are renamed with RenameLayout; every other
                            // type is renamed as a sequence.
                            if (itemType == ((int)LayoutDirectoryTreeItemType.Layout)
                               || itemType == ((int)LayoutDirectoryTreeItemType.DefaultLayout))
                            {
                                ViewerUIUtilities.RenameLayout(displayWindowIndex, layoutIndexInDisplayWindow,
                                                                    lytNewName);
                            }
                            else
                            {
                                ViewerUIUtilities.RenameLayoutSeq(displayWindowIndex, layoutIndexInDisplayWindow,
                                                                    lytNewName);
                            }
                        }

                        displayWindowIndex = -1;
                        layoutIndexInDisplayWindow = -1;
                        // Paused entries are looked up under the old name and renamed with
                        // RenameLayout whatever the item type.
                        ViewerUIUtilities.GetPausedIndex(itemName, fullPath, ref displayWindowIndex, ref layoutIndexInDisplayWindow);

                        if (displayWindowIndex != -1 && layoutIndexInDisplayWindow != -1)
                        {
                            ViewerUIUtilities.RenameLayout(displayWindowIndex, layoutIndexInDisplayWindow, lytNewName);
                        }

                        // Updates the old item's text before the rebuild, as in the folder branch.
                        SetItemName(m_selectedItem, lytNewName);

                        string prevSSGId = string.Empty;
                        int prevOpaqueDataId = -1;
                        // The ids are read under the new name, after RenameFile. The same id is
                        // then passed to UpdateAllLytSeq as both the previous and the new id,
                        // together with the new name and the server id read here.
                        mngr.GetSSGOpaqueDataID(lytNewName, fullPath, out prevSSGId, out prevOpaqueDataId);

                        ((App)Application.Current).LytMngr.UpdateAllLytSeq(lytNewName, fullPath, prevOpaqueDataId, prevSSGId, prevOpaqueDataId);
                        this.controlTreeViewLayoutsTree.Items.Clear();
                        this.RefreshTree();

                        Collection<string> path = new Collection<string>();
                        m_LayoutTree.GetFullPathOfDstFolder(m_selectedItem.Parent, ref path);

                        // Selects the renamed item in the rebuilt tree through the names of its
                        // old ancestors.
                        m_LayoutTree.SelectTreeViewItem(path, lytNewName, m_selectedItem.LayoutType);

                        // give focus to the close button
                        this.controlButtonClose.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Called when Properties button is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref>RoutedEventArgs</see> instance containing the event data.</param>
        private void OnPropertiesClick(object sender, RoutedEventArgs e)
        {
            TreeViewItem parent = null;
            this.m_selectedItem = (LayoutFolderTreeViewItem)controlTreeViewLayoutsTree.SelectedItem;
            //Get the name of the folder/layout
            string itemName = ViewerUIUtilities.GetItemName(m_selectedItem);
            // The main window's layout UI manager, used to redraw the background of an active
            // static layout and to clear the modified flag after a save.
            LayoutUIMngr layUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;

            if (!m_selectedItem.Equals(null))
            {
                // The parent is kept so the item can be removed from the tree if its layout turns
                // out to be gone.
                parent = (TreeViewItem)m_selectedItem.Parent;
            }

            //Get the  pull path for the folder/layout
            LYT.LYT_LogicalPath fullPath = new LYT.LYT_LogicalPath();
            ViewerUIUtilities.DeriveLogicalPath(m_selectedItem, ref fullPath);

            // A false result means LayoutExists has already warned the user and rebuilt the tree.
            if (!LayoutExists(itemName, fullPath, int.Parse(m_selectedItem.Tag.ToString()),
                fullPath.GetRootName()))
                return;

            //handle static/dynamic layout and layout sequence properties
            int type = m_selectedItem.LayoutType;

            // Plain and default layouts are handled here. The dialog is chosen by the runtime type
            // of the layout: the static layout dialog for LYT_StaticLayout, the dynamic one for
            // anything else.
            if (type == (int)LayoutDirectoryTreeItemType.Layout || type == (int)LayoutDirectoryTreeItemType.DefaultLayout)
            {
                LYT.LYT_Layout layout = ((App)Application.Current).LytMngr.GetLayoutInfo(itemName, fullPath);
                bool isSaved = false;

                if (layout == null)
                {
                    String title = (string)Application.Current.FindResource("MsgProductName");
                    String msg = (string)Application.Current.FindResource("MsgDeletedLayoutOrFolderFromOtherViewer");
                    MessageBox.Show(msg, title, MessageBoxButton.OK, MessageBoxImage.Error);

                    // If the layout cannot be loaded, the user is told and the item is removed
                    // from the tree without a rebuild.
                    parent.Items.Remove(m_selectedItem);
                }
                else if (layout is LYT.LYT_StaticLayout)
                {
                    NewLayout dlgStatic = new NewLayout(layout.Name, layout.LogicalPath, true);
                    dlgStatic.Owner = this;
                    dlgStatic.Icon = Icon;
                    dlgStatic.Title = Application.Current.FindResource("windowTitleLayoutProperties").ToString();

                    dlgStatic.ShowDialog();

                    // Nothing is redrawn or saved unless the dialog closed with a true result.
                    if (dlgStatic.DialogResult.GetValueOrDefault()
                        && dlgStatic.DialogResult.HasValue)
                    {
                        // For a layout in the active list, the background is redrawn in its
                        // display window. The window is looked up by the name text and path from
                        // the dialog.
                        if (((App)Application.Current).LytMngr.FindLayoutInList(itemName, fullPath) != -1)
                        {
                            int displayWindowIndex = 0;
                            int layoutIndexInDisplayWindow = 0;

                            ViewerUIUtilities.GetDisplayWindowIndex(
                                    dlgStatic.controlTextBoxLayoutName.Text,
                                    dlgStatic.LytLogicalPath,
                                    ref displayWindowIndex, ref layoutIndexInDisplayWindow);

                            layUIMngr.AddBackground(ViewerUIUtilities.GetLayoutScrollViewer(displayWindowIndex, layoutIndexInDisplayWindow),
                                dlgStatic.Layout.Background, dlgStatic.LytLogicalPath, dlgStatic.IsImageSupported);
                            // Cleared after the background has been applied.
                            dlgStatic.PrevBkgdName = string.Empty;
                        }
                        else if (!dlgStatic.IsImageSupported)
                        {
                            // An inactive layout with an unsupported image gets the
                            // unsupported-format notice, and nothing is redrawn.
                            layUIMngr.DisplayUnsupportedFileFormat();
                        }

                        // save the data we modified about this layout
                        isSaved = ((App)Application.Current).LytMngr.SaveLayout(itemName, fullPath, dlgStatic.Layout);

                        // Logs only when the save failed, using the name and path the layout was
                        // saved under.
                        VLM.VLM_LogMngr.GetInstance().LogIf(!isSaved,
                            VLM.VLM_LogLevel.WARNING,
                            "Failed to save edited static layout properties: "
                            + fullPath.ToXml() + Path.DirectorySeparatorChar + itemName);
                    }
                }
                else
                {
                    NewDynamicLayout dlg = new NewDynamicLayout(layout.Name,
                        layout.LogicalPath);
                    dlg.Owner = this;
                    dlg.Icon = Icon;
                    dlg.Title = Application.Current.FindResource("windowTitleLayoutProperties").ToString();

                    dlg.ShowDialog();

                    // The dynamic layout is saved only if the dialog returned a layout with a
                    // non-empty path. It is saved under the name and path that layout now carries,
                    // not the ones from the tree.
                    if (dlg.DialogResult.GetValueOrDefault()
                        && dlg.DialogResult.HasValue
                        && !LYT.LYT_LogicalPath.IsNullOrEmpty(((LYT.LYT_Layout)dlg.DynamicLayout).LogicalPath))
                    {
                        // save the data we modified about this layout
                        isSaved = ((App)Application.Current).LytMngr.SaveLayout(
                            ((LYT.LYT_Layout)dlg.DynamicLayout).Name,
                            ((LYT.LYT_Layout)dlg.DynamicLayout).LogicalPath,
                            ((LYT.LYT_Layout)dlg.DynamicLayout));

                        VLM.VLM_LogMngr.GetInstance().LogIf(!isSaved,
                            VLM.VLM_LogLevel.WARNING,
                            "Failed to save edited dynamic layout properties: "
                            + ((LYT.LYT_Layout)dlg.DynamicLayout).LogicalPath.ToXml() + Path.DirectorySeparatorChar
                            + ((LYT.LYT_Layout)dlg.DynamicLayout).Name);
                    }
                }

                // if success, refresh layout/layout sequence status 
                if (isSaved == true)
                {
                    // Reached only after a successful save. The active entry is found under the
                    // layout's name and path as loaded before the dialog opened.
                    int idx = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.
                              FindInActiveList(layout.Name, layout.LogicalPath);
                    if (idx >= 0)
                    {
                        // set modify flag to unmodified status
                        CMN.ActiveLayout item = 
                            ViewerUIUtilities.GetCurMainWindow().LytUIMngr.ActiveLytList[idx];

                        // The entry is modified and then written back through SetActiveLayoutData,
                        // so the main window shows the layout as unmodified.
                        item.IsModified = false;
                        ViewerUIUtilities.GetCurMainWindow().LytUIMngr.SetActiveLayoutData(idx, item);
                    }
                }
            }

            // A separate if, not else-if, so sequences are handled here after the layout branch is
            // skipped.
            if (m_selectedItem.LayoutType == (int)LayoutDirectoryTreeItemType.LayoutSequence)
            {
                NewLayoutSequence dlg = new NewLayoutSequence(itemName, fullPath);
                dlg.Owner = this;
                dlg.Icon = Icon;
                dlg.Title = Application.Current.FindResource("windowTitleLayoutProperties").ToString();
                dlg.ShowDialog();

                // Nothing changes unless the dialog closed with a true result.
                if (dlg.DialogResult.GetValueOrDefault()
                     && dlg.DialogResult.HasValue)
                {
                    // A null path means the tree is neither rebuilt nor reselected. Otherwise the
                    // sequence is selected in the rebuilt tree under that folder path.
                    Collection<string> path = dlg.NewFolderPath;
                    if (path != null)
                    {
                        //refresh the tree
                        this.controlTreeViewLayoutsTree.Items.Clear();
                        this.RefreshTree();

                        m_LayoutTree.SelectTreeViewItem(dlg.NewFolderPath,
                                    itemName, type);
                    }
                }
            }
        }
        #endregion

        #region Key handlers

        /// <summary>
        /// Called when a key is pressed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref>KeyEventArgs</see> instance containing the event data.</param>
        private void OnOrganizeLayoutKeyDown(object sender, KeyEventArgs e)
        {
            //this handle is for delete button and DEL key
            if (Mouse.LeftButton != MouseButtonState.Pressed &&
                Mouse.MiddleButton != MouseButtonState.Pressed &&
                Mouse.RightButton != MouseButtonState.Pressed &&
                Mouse.XButton1 != MouseButtonState.Pressed &&
                Mouse.XButton2 != MouseButtonState.Pressed &&
                e.Key == Key.Delete &&
                this.controlButtonDelete.IsEnabled == true)
            {
                // Delete acts only while no mouse button is held and the Delete button is enabled,
                // so the key follows the same enablement rules as the button.
                this.OnDeleteClick(null, null);
            }
        }

        /// <summary>
        /// Called when the window has closed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref>EventArgs</see> instance containing the event data.</param>
        private void OnClosed(object sender, EventArgs e)
        {
            // Releases the tree, stops permission callbacks, and then clears the static instance
            // so GetInstance returns null once the window is gone.
            Dispose();
            VCM.VCM_ConfigMngr.GetInstance().UnregisterForPermissions(new VCM.PermissionUpdateCallback(UpdateForPermissionChange));
            m_self = null;
        }
        #endregion

        /// <summary>
        /// Called when window is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Run once the window is loaded, so the minimum width can be set for the dialog as it
            // is laid out.
            ViewerUIUtilities.SetDialogMinWidth(this);
        }
    }

}
