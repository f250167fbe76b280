/*
 * A tree node for a layout folder or a layout file that shows an editable name and an image whose
 * Tag holds the node's type. The constructor fixes the name, type and read-only flag. Drag-over
 * rejects any payload that is not another node of this class. Key presses go to the edit box only
 * while the node is editable and selected. Losing keyboard focus commits a rename: the new name is
 * checked against sibling nodes, the application's layout manager renames the folder or file, and
 * any display or paused window showing an affected layout is updated; a duplicate name brings up a
 * warning and restores the old text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CMN = ViewerComm.CMN;
using System.Collections.ObjectModel;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for LayoutFolderTreeViewItem.xaml
    /// </summary>
    public sealed partial class LayoutFolderTreeViewItem : TreeViewItem
    {
        #region Members
        /// <summary>
        /// Set once in the constructor; when true, the edit box is made read-only and key presses
        /// are not forwarded to it.
        /// </summary>
        private bool m_isReadOnly;
        /// <summary>
        /// Compared against LYT.LAYOUT_TYPE values; FOLDER selects the folder rename branch and
        /// every other value takes the file branch.
        /// </summary>
        private int m_type;
        #endregion

        #region Properties
        public int LayoutType
        {
            get { return m_type; }
        }

        public bool IsReadOnly
        {
            get { return m_isReadOnly; }
        }
        #endregion

        #region Method


        /// <summary>
        /// The name fills the edit box, and the type is stored both as an int and as a string on
        /// the image's Tag.
        /// </summary>
        public LayoutFolderTreeViewItem(string name, int type, bool isReadOnly)
        {
            InitializeComponent();
            this.controlViewerEditBoxItemBlock.Text = name;
            // The Tag gets the type's decimal string, so anything reading the Tag sees text rather
            // than an int.
            this.controlImageLayout.Tag = type.ToString();
            m_type = type;
            m_isReadOnly = isReadOnly;

            if (m_isReadOnly)
            {
                controlViewerEditBoxItemBlock.MakeReadOnly();
            }

            this.DragOver += new DragEventHandler(OnDragOver);
        }

        /// <summary>
        /// A payload that is not a LayoutFolderTreeViewItem gets no drop effect and is marked
        /// handled. A matching payload is left untouched, so later handlers decide its effect.
        /// </summary>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            LayoutFolderTreeViewItem layoutFolderTreeViewItem = e.Data.GetData(typeof(LayoutFolderTreeViewItem)) as LayoutFolderTreeViewItem;

            if (layoutFolderTreeViewItem == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Both conditions must hold; a read-only node or an unselected node ignores keys
            // entirely.
            if ((!m_isReadOnly) && (IsSelected == true))
            {
                this.controlViewerEditBoxItemBlock.OnTextBoxKeyDown(sender, e);
            }
        }

        /// <summary>
        /// This handles the lost focus event of the textbox. Scenario handled:
        ///  1) Rename a layout file           
        /// </summary>
        public void OnTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Editing ends whether or not the text changed; unchanged text leaves the method with
            // nothing else done.
            this.controlViewerEditBoxItemBlock.IsEditing = false;

            if (this.controlViewerEditBoxItemBlock.IsTextChanged() == true)
            {
                LYT.LYT_LogicalPath path = new LYT.LYT_LogicalPath();
                // The logical path is derived from the node's place in the tree and describes the
                // location before the rename.
                ViewerUIUtilities.DeriveLogicalPath(this, ref path);

                // get parent tree view item before rename the file

                TreeViewItem parentTreeViewItem = (TreeViewItem) this.Parent;
               
                // Folders and files use different duplicate messages and different manager calls.
                if (m_type == (int)LYT.LAYOUT_TYPE.FOLDER)
                {
                    // The check receives the parent node, the new name, the folder type and this
                    // node's own index among its siblings.
                    if (ViewerUIUtilities.IsDuplicate(parentTreeViewItem,
                            (string)this.controlViewerEditBoxItemBlock.Text,
                            (int)LYT.LAYOUT_TYPE.FOLDER, ((TreeViewItem)this.Parent).Items.IndexOf(this)) == false)
                    {
                        // Text already holds the new name, so the old name comes from
                        // PreviousText.
                        string oldName = controlViewerEditBoxItemBlock.PreviousText;

                        // The returned collection lists active layouts inside the renamed folder;
                        // each one may be on screen under the old path.
                        Collection<CMN.ActiveLayout> activeLayoutInFolders = ((App)Application.Current).LytMngr.RenameFolder(oldName,
                                                                                                                            path,
                                                                                                                            this.controlViewerEditBoxItemBlock.Text);

                        if (activeLayoutInFolders.Count > 0)
                        {
                            foreach (CMN.ActiveLayout layout in activeLayoutInFolders)
                            {
                                // -1 marks "not found"; the update runs only when the lookup sets
                                // both indices.
                                int windowIndex = -1;
                                int displayIndex = -1;

                                // rename in logical path of the displayed layout
                                ViewerUIUtilities.GetDisplayWindowIndex(layout.Name, layout.LogicalPath,
                                                                        ref windowIndex, ref displayIndex);

                                if (windowIndex != -1 && displayIndex != -1)
                                {
                                    // RenameInPath builds the layout's new logical path from the
                                    // old folder name, the layout's current path and the new name.
                                    ViewerUIUtilities.UpdateLogicalPath(windowIndex, displayIndex,
                                        ((App)Application.Current).LytMngr.RenameInPath(oldName, layout.LogicalPath, this.controlViewerEditBoxItemBlock.Text));
                                }

                                // rename in logical path if the layout is transparent
                                if (layout.Type == (int)CMN.ActiveLayoutType.Transparent || 
                                    layout.Type == (int)CMN.ActiveLayoutType.TransparentWithAudio)
                                {
                                    // Reset so that indices found by the display lookup are not
                                    // reused when the paused lookup finds nothing.
                                    windowIndex = -1;
                                    displayIndex = -1;

                                    ViewerUIUtilities.GetPausedIndex(layout.Name, layout.LogicalPath,
                                                                        ref windowIndex, ref displayIndex);

                                    if (windowIndex != -1 && displayIndex != -1)
                                    {
                                        ViewerUIUtilities.UpdateLogicalPath(windowIndex, displayIndex,
                                            ((App)Application.Current).LytMngr.RenameInPath(oldName, layout.LogicalPath, this.controlViewerEditBoxItemBlock.Text));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // For a duplicate folder name the user is warned, the old text is
                        // restored, and the method returns before any manager call.
                        string warnMsg = string.Format((string)Application.Current.FindResource("MsgExistingLayoutFolderName"), this.controlViewerEditBoxItemBlock.Text);

                        MessageBox.Show(warnMsg,
                                        Application.Current.FindResource("MsgProductName").ToString(),
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                        this.controlViewerEditBoxItemBlock.Text = this.controlViewerEditBoxItemBlock.PreviousText;
                        return;
                    }
                }
                else
                {
                    // File nodes are checked for duplicates with their own type, not the folder
                    // type.
                    if (ViewerUIUtilities.IsDuplicate(parentTreeViewItem,
                            this.controlViewerEditBoxItemBlock.Text, m_type, ((TreeViewItem)this.Parent).Items.IndexOf(this)) == false)
                    {
                        // rename logtical path reference in project record
                        ((App)Application.Current).LytMngr.RenameFile(this.controlViewerEditBoxItemBlock.PreviousText,
                                                                      path, this.controlViewerEditBoxItemBlock.Text,
                                                                      m_type);

                        //update to the active layout and paused layout
                        int x = -1;
                        // Window lookups below still use PreviousText, because open windows know
                        // the layout by its old name.
                        int y = -1;

                        ViewerUIUtilities.GetDisplayWindowIndex(this.controlViewerEditBoxItemBlock.PreviousText, path,
                                                                ref x, ref y);
                        if ((x != -1) && (y != -1))
                        {
                            // Concurrent types, with or without audio, are renamed with
                            // RenameLayout; every other file type uses RenameLayoutSeq.
                            if ((m_type == (int)LYT.LAYOUT_TYPE.CONCURRENT) || (m_type == (int)LYT.LAYOUT_TYPE.CONCURRENT_WITH_AUDIO))
                            {
                                ViewerUIUtilities.RenameLayout(x, y, this.controlViewerEditBoxItemBlock.Text);
                            }
                            else
                            {
                                ViewerUIUtilities.RenameLayoutSeq(x, y, this.controlViewerEditBoxItemBlock.Text);
                            }
                        }

                        // Cleared again so that a hit in the display lookup does not count as a
                        // hit in the paused lookup.
                        x = -1;
                        y = -1;

                        // A paused layout is renamed with RenameLayout whatever its type.
                        ViewerUIUtilities.GetPausedIndex(this.controlViewerEditBoxItemBlock.PreviousText, path,
                                                                 ref x, ref y);
                        if ((x != -1) && (y != -1))
                        {
                            ViewerUIUtilities.RenameLayout(x, y, this.controlViewerEditBoxItemBlock.Text);
                        }

                        // If this happens to be the selected SSGOpaqueData, update it if necessary
                        string name = String.Empty;
                        // Both values are out parameters of GetSSGOpaqueDataID, which looks them
                        // up by the new name and the path before they go to UpdateAllLytSeq.
                        int id = -1;

                        ((App)Application.Current).DirMngr.GetSSGOpaqueDataID(this.controlViewerEditBoxItemBlock.Text, path, out name, out id);

                        ((App)Application.Current).LytMngr.UpdateAllLytSeq(this.controlViewerEditBoxItemBlock.Text, path, id, name, id);
                    }
                    else
                    {
                        // Unlike the folder message, this one wraps the name in single quotes,
                        // e.g. a name of Intro is shown as 'Intro'.
                        string warnMsg = string.Format((string)Application.Current.FindResource("MsgExistingLayoutName"), "'" + this.controlViewerEditBoxItemBlock.Text + "'");
                        MessageBox.Show(warnMsg,
                                        Application.Current.FindResource("MsgProductName").ToString(),
                                        MessageBoxButton.OK, MessageBoxImage.Warning);

                        // Restoring PreviousText undoes the edit; no return is needed because
                        // nothing follows in the method.
                        this.controlViewerEditBoxItemBlock.Text = this.controlViewerEditBoxItemBlock.PreviousText;
                    }
                }
            }
        }

        #endregion

    }
}
