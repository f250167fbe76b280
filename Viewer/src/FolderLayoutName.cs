/*
 * Dialog that takes a new name for a layout folder or layout in a tree and rejects names already
 * used by the relevant tree items. The caller sets SelectedItem, DuplicateErrorMessage and
 * DuplicateErrorTitle before showing it. OnOkClick trims the name, checks it with
 * ViewerUIUtilities.IsDuplicate, and sets DialogResult to false after showing an error or to true
 * otherwise. The constructor flags choose folder or layout checking and, for folders, creation or
 * renaming.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Viewer
{
    /// <summary>
    ///    Class definition for FolderLayoutName
    /// </summary>
    public sealed partial class FolderLayoutName : Window
    {
        #region Constructor 

        /// <summary>
        ///    Constructor
        /// </summary>
        public FolderLayoutName(bool isFolderName, bool isCreate)
        {
            InitializeComponent();
            // isCreate matters only for folders; the layout branch always searches the selected
            // item's parent.
            m_isFolderName = isFolderName;
            m_isCreate = isCreate;
        }
        #endregion Constructor 
      
        #region Event Handler

        /// <summary>
        /// Occurs when the controlButtonOk button is clicked.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {            
            // Leading and trailing spaces are ignored for the duplicate check.
            string newName = controlTextBoxName.Text.Trim();
            // only check folder
            if (m_isFolderName)
            {
                if (m_isCreate)
                {
                    // On create the selected item itself is searched as the parent of the new
                    // folder, and -1 is passed where the rename branch passes an index.
                    if (ViewerUIUtilities.IsDuplicate(SelectedItem, newName, (int)LayoutDirectoryTreeItemType.LayoutFolder, -1))
                    {
                        string message = String.Format(DuplicateErrorMessage, newName);
                        MessageBox.Show(message,
                                        DuplicateErrorTitle,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Error);
                        // Setting DialogResult closes a dialog shown with ShowDialog, so a
                        // duplicate ends the dialog with false rather than letting the user
                        // retype.
                        this.DialogResult = false;
                        return;
                    }
                }
                else
                {
                    // On rename the parent is searched and the item's own index is passed; the
                    // parent must be a TreeViewItem or the cast throws.
                    TreeViewItem parent = (TreeViewItem)SelectedItem.Parent;
                    if (ViewerUIUtilities.IsDuplicate(parent, newName, (int)LayoutDirectoryTreeItemType.LayoutFolder, parent.Items.IndexOf(SelectedItem)))
                    {
                        string message = String.Format(DuplicateErrorMessage, newName);
                        MessageBox.Show(message,
                                        DuplicateErrorTitle,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Error);
                        this.DialogResult = false;
                        return;
                    }
                }
            }
            // only check layout & favorite layout
            else
            {
                TreeViewItem parent = (TreeViewItem)SelectedItem.Parent;
                // Layouts are checked against both plain and default layout entries, so a name
                // used by either kind is rejected.
                if (ViewerUIUtilities.IsDuplicate(parent, newName, (int)LayoutDirectoryTreeItemType.Layout, parent.Items.IndexOf(SelectedItem))
                    || ViewerUIUtilities.IsDuplicate(parent, newName, (int)LayoutDirectoryTreeItemType.DefaultLayout, parent.Items.IndexOf(SelectedItem)))
                {
                    string message = String.Format(DuplicateErrorMessage, newName);
                    MessageBox.Show(message,
                                    DuplicateErrorTitle,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    this.DialogResult = false;
                    return;
                }
            }

            this.DialogResult = true;
        }

        /// <summary>
        /// Occurs when Name textbox got focus
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            
            if (textbox != null)
            {
                // Selecting all lets typing replace the current name instead of appending to it.
                textbox.SelectAll();
            }
        }
        #endregion Event Handler

        void OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // OK is disabled while the box is empty or only spaces, matching the trim done in
            // OnOkClick.
            controlButtonOk.IsEnabled = !InputValidator.IsEmptyOrContainsAllSpaces(this.controlTextBoxName.Text);
        }

        #region Member property

        public TreeViewItem SelectedItem
        {
            get { return m_selectedItem; }
            set { m_selectedItem = value; }
        }

        /// <summary>
        /// Format string whose {0} is replaced by the rejected name.
        /// </summary>
        public String DuplicateErrorMessage
        {
            get { return m_duplicateErrorMessage; }
            set { m_duplicateErrorMessage = value; }
        }

        public String DuplicateErrorTitle
        {
            get { return m_duplicateErrorTitle; }
            set { m_duplicateErrorTitle = value; }
        }

        #endregion Member proerty

        #region Member variables
        bool m_isFolderName;
        bool m_isCreate;
        TreeViewItem m_selectedItem;
        String m_duplicateErrorMessage;
        String m_duplicateErrorTitle;
        #endregion Member variables
    }
}
