// The layout folder tree of Save Layout, Organise Layouts, New Layout Sequence and Select Destination
// Folder: it fills a TreeView from the layout directory (VIO_Browser, walked like the Layouts menu)
// with LayoutFolderTreeViewItems. Shape, as ViewerUIUtilities.DeriveLogicalPath reads it:
//   "Shared layouts" (Tag RootItemLayoutTree, no path part) > group folders (Tag = group id)
//   "Personal layouts" (Tag "Personal") > user folders (Tag "user/groupId")
//   > folders (Tag = name) and layouts / dynamic layouts / sequences (Tag = opaque data id).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Viewer
{
    /// <summary>Item types of the tree, as its callers pass them (Save Layout: 1 a layout, 3 a folder); every layout
    /// file, static or dynamic, is a Layout item.</summary>
    public enum LayoutDirectoryTreeItemType
    {
        Layout = 1,
        DefaultLayout = 0,
        LayoutSequence = 2,
        LayoutFolder = 3
    }

    public sealed class LayoutDirectoryTree
    {
        private const string RootItemTag = UIConstants.RootTreeItemTag;
        private const string PersonalFolder = UIConstants.IdsPersonal;

        private TreeView m_treeView;
        private RoutedEventHandler m_folderSelectHandler;
        private RoutedEventHandler m_layoutSelectHandler;
        private RoutedEventHandler m_layoutSeqSelectHandler;
        private MouseButtonEventHandler m_layoutDoubleClickHandler;
        private bool m_isReadOnly = true;

        public void SetFolderSelectHandler(RoutedEventHandler handler)
        {
            m_folderSelectHandler = handler;
        }

        public void SetLayoutSelectHandler(RoutedEventHandler handler)
        {
            m_layoutSelectHandler = handler;
        }

        public void SetLayoutSeqSelectHandler(RoutedEventHandler handler)
        {
            m_layoutSeqSelectHandler = handler;
        }

        public void SetLayoutItemDoubleClickHandler(MouseButtonEventHandler handler)
        {
            m_layoutDoubleClickHandler = handler;
        }

        /// <summary>
        /// Adds the folders and layouts the user may see to the tree. filter "shared" / "Personal" keeps
        /// one of the two roots ("all" both); the visible flags can hide a root as well. Items can be
        /// renamed in place only where drag and drop (organising) is allowed.
        /// </summary>
        public void InitializeTree(TreeView treeView, string filter, bool isSharedVisible, bool isPersonalVisible, bool isDragDropAllowed)
        {
            m_treeView = treeView;
            m_isReadOnly = !isDragDropAllowed;
            bool showShared = isSharedVisible && !string.Equals(filter, PersonalFolder, System.StringComparison.OrdinalIgnoreCase);
            bool showPersonal = isPersonalVisible && !string.Equals(filter, "shared", System.StringComparison.OrdinalIgnoreCase);
            SSC.SSC_SSGCommMngr commMngr = SSC.SSC_SSGCommMngr.GetInstance();
            Collection<string> connected = commMngr.GetConnectedSsgIds();

            LayoutFolderTreeViewItem sharedRoot = null;
            LayoutFolderTreeViewItem personalRoot = null;
            VIO.VIO_Browser browser = new VIO.VIO_Browser();
            browser.SetRoot();
            if (!browser.DownOneLevel())
            {
                return;
            }

            do
            {
                string name = browser.GetName();
                if (name != PersonalFolder)
                {
                    if (!showShared || !connected.Contains(name) ||
                        !VCM.VCM_ConfigMngr.GetInstance().HasPermission(name, VCM.VCM_PermissionType.ViewSharedLayouts))
                    {
                        continue;
                    }
                    sharedRoot = sharedRoot ?? AddRoot("MsgSharedLayouts", RootItemTag);
                    AddFolderWithContents(browser, sharedRoot, commMngr.GetSSGName(name), name, true);
                }
                else if (showPersonal && browser.DownOneLevel())
                {
                    personalRoot = personalRoot ?? AddRoot("MsgPersonalLayouts", PersonalFolder);
                    do
                    {
                        string userFolder = browser.GetName();
                        if (ViewerUIUtilities.IsFolderUserSSGIdConnected(userFolder))
                        {
                            string[] userAndSsg = userFolder.Split('/');
                            AddFolderWithContents(browser, personalRoot, userAndSsg[0] + " (" + commMngr.GetSSGName(userAndSsg[1]) + ")", userFolder, true);
                        }
                    } while (browser.MoveToNext());
                    browser.UpOneLevel();
                }
            } while (browser.MoveToNext());

            foreach (TreeViewItem root in new[] { sharedRoot, personalRoot })
            {
                if (root != null)
                {
                    root.IsExpanded = true;
                }
            }

            SelectSaveFolder();
        }

        /// <summary>Adds a new item under parent, folders after the other folders and before the layouts.</summary>
        public void Add(TreeViewItem parent, LayoutFolderTreeViewItem item, LayoutDirectoryTreeItemType type)
        {
            if (parent == null || ViewerUIUtilities.IsDuplicate(parent, ViewerUIUtilities.GetItemName(item), (int)type, -1))
            {
                return;
            }

            int index = parent.Items.Count;
            if (type == LayoutDirectoryTreeItemType.LayoutFolder)
            {
                index = 0;
                while (index < parent.Items.Count && IsFolder(parent.Items[index] as LayoutFolderTreeViewItem))
                {
                    index++;
                }
            }
            HookItem(item);
            parent.Items.Insert(index, item);
        }

        /// <summary>Selects the item of that name and type in the folder reached by the folder names.</summary>
        public void SelectTreeViewItem(Collection<string> folderPath, string name, int type)
        {
            ItemsControl folder = m_treeView;
            foreach (string folderName in folderPath)
            {
                folder = FindChild(folder, folderName, (int)LayoutDirectoryTreeItemType.LayoutFolder, false);
                if (folder == null)
                {
                    return;
                }
                ((TreeViewItem)folder).IsExpanded = true;
            }

            TreeViewItem item = FindChild(folder, name, type, true);
            if (item != null)
            {
                item.IsSelected = true;
                item.BringIntoView();
            }
        }

        /// <summary>Shown names of the folders from the top of the tree down to folder.</summary>
        public void GetFullPathOfDstFolder(DependencyObject folder, ref Collection<string> path)
        {
            for (TreeViewItem item = folder as TreeViewItem; item != null; item = item.Parent as TreeViewItem)
            {
                path.Insert(0, ViewerUIUtilities.GetItemName(item));
            }
        }

        /// <summary>Only folders and layouts below the group and user folders can be moved.</summary>
        public bool FolderLayoutCanBeMoved(LayoutFolderTreeViewItem item)
        {
            return item != null && ViewerUIUtilities.CountDepth(item) > 2;
        }

        /// <summary>The tree starts no drag of its own, so nothing waits here.</summary>
        public void CheckDragAction()
        {
        }

        public void Dispose()
        {
            m_treeView = null;
            m_folderSelectHandler = null;
            m_layoutSelectHandler = null;
            m_layoutSeqSelectHandler = null;
            m_layoutDoubleClickHandler = null;
        }

        private LayoutFolderTreeViewItem AddRoot(string nameKey, string tag)
        {
            LayoutFolderTreeViewItem root = NewFolder((string)Application.Current.FindResource(nameKey), tag, true);
            m_treeView.Items.Add(root);
            return root;
        }

        /// <summary>Adds the folder the browser is on, then its contents, leaving the browser on the folder.</summary>
        private void AddFolderWithContents(VIO.VIO_Browser browser, TreeViewItem parent, string shownName, string tag, bool isReadOnly)
        {
            LayoutFolderTreeViewItem folder = NewFolder(shownName, tag, isReadOnly);
            parent.Items.Add(folder);
            if (browser.DownOneLevel())
            {
                AddContents(browser, folder);
            }
        }

        /// <summary>Adds the entries from the browser's position to the last sibling, then goes back up.</summary>
        private void AddContents(VIO.VIO_Browser browser, TreeViewItem parent)
        {
            do
            {
                string name = browser.GetName();
                if (browser.IsFolder())
                {
                    AddFolderWithContents(browser, parent, name, name, m_isReadOnly);
                }
                else
                {
                    int type = browser.GetFileType() == (int)LayoutDirectoryTreeItemType.LayoutSequence
                        ? (int)LayoutDirectoryTreeItemType.LayoutSequence : (int)LayoutDirectoryTreeItemType.Layout;
                    LayoutFolderTreeViewItem file = new LayoutFolderTreeViewItem(name, type, m_isReadOnly);
                    file.Tag = browser.GetId();
                    HookItem(file);
                    parent.Items.Add(file);
                }
            } while (browser.MoveToNext());
            browser.UpOneLevel();
        }

        /// <summary>
        /// Selects the folder of the current layout, else the first folder the user may save into, else the
        /// first folder: Save Layout reads the selected folder as soon as it sets the layout name.
        /// </summary>
        private void SelectSaveFolder()
        {
            MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();
            LYT.LYT_Layout current = mainWindow == null ? null : mainWindow.LytUIMngr.GetCurrentLayout();
            List<LayoutFolderTreeViewItem> folders = Folders(m_treeView).ToList();
            List<LayoutFolderTreeViewItem> savable = folders.Where(MaySaveInto).ToList();
            LayoutFolderTreeViewItem folder = savable.FirstOrDefault(f => current != null && PathOf(f) == current.LogicalPath)
                ?? savable.FirstOrDefault() ?? folders.FirstOrDefault();
            if (folder == null)
            {
                return;
            }

            for (TreeViewItem parent = folder.Parent as TreeViewItem; parent != null; parent = parent.Parent as TreeViewItem)
            {
                parent.IsExpanded = true;
            }
            folder.IsSelected = true;
        }

        private static IEnumerable<LayoutFolderTreeViewItem> Folders(ItemsControl parent)
        {
            foreach (LayoutFolderTreeViewItem folder in parent.Items.OfType<LayoutFolderTreeViewItem>().Where(IsFolder))
            {
                yield return folder;
                foreach (LayoutFolderTreeViewItem child in Folders(folder))
                {
                    yield return child;
                }
            }
        }

        /// <summary>The user folders and the group folders where the user may edit shared layouts, with the folders below them.</summary>
        private static bool MaySaveInto(TreeViewItem folder)
        {
            TreeViewItem group = null;
            TreeViewItem top = folder;
            while (top.Parent is TreeViewItem)
            {
                group = top;
                top = (TreeViewItem)top.Parent;
            }

            return group != null && (ViewerUIUtilities.GetItemTag(top) == PersonalFolder ||
                                     ViewerUIUtilities.HasPermissionToEditSharedLyt(ViewerUIUtilities.GetItemTag(group)));
        }

        private static LYT.LYT_LogicalPath PathOf(TreeViewItem folder)
        {
            LYT.LYT_LogicalPath path = new LYT.LYT_LogicalPath();
            ViewerUIUtilities.DeriveLogicalPathOfSelectedFolderItem(folder, ref path);
            return path;
        }

        private LayoutFolderTreeViewItem NewFolder(string shownName, string tag, bool isReadOnly)
        {
            LayoutFolderTreeViewItem folder = new LayoutFolderTreeViewItem(shownName, (int)LayoutDirectoryTreeItemType.LayoutFolder, isReadOnly);
            folder.Tag = tag;
            folder.AllowDrop = false;
            HookItem(folder);
            return folder;
        }

        private void HookItem(LayoutFolderTreeViewItem item)
        {
            item.Selected += OnItemSelected;
            if (!IsFolder(item))
            {
                item.MouseDoubleClick += OnItemDoubleClick;
            }
        }

        /// <summary>Calls the handler of the selected item's kind; Selected would otherwise reach every folder above it.</summary>
        private void OnItemSelected(object sender, RoutedEventArgs e)
        {
            LayoutFolderTreeViewItem item = e.OriginalSource as LayoutFolderTreeViewItem;
            if (item == null || item != sender)
            {
                return;
            }

            RoutedEventHandler handler = IsFolder(item) ? m_folderSelectHandler
                : item.LayoutType == (int)LayoutDirectoryTreeItemType.LayoutSequence ? m_layoutSeqSelectHandler : m_layoutSelectHandler;
            if (handler != null)
            {
                handler(sender, e);
            }
            e.Handled = true;
        }

        private void OnItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (m_layoutDoubleClickHandler != null && ((TreeViewItem)sender).IsSelected)
            {
                m_layoutDoubleClickHandler(sender, e);
                e.Handled = true;
            }
        }

        private static bool IsFolder(LayoutFolderTreeViewItem item)
        {
            return item != null && item.LayoutType == (int)LayoutDirectoryTreeItemType.LayoutFolder;
        }

        private static TreeViewItem FindChild(ItemsControl parent, string name, int type, bool matchType)
        {
            foreach (object child in parent.Items)
            {
                LayoutFolderTreeViewItem item = child as LayoutFolderTreeViewItem;
                if (item != null && ViewerUIUtilities.GetItemName(item) == name &&
                    (matchType ? item.LayoutType == type : IsFolder(item)))
                {
                    return item;
                }
            }

            return null;
        }
    }
}
