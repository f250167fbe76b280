/*
 * Lets the user pick keyword tags from check boxes: the list starts with the boxes declared in the
 * window's markup, the configuration constructor adds one per distinct Keyword element, and the
 * list is shown sorted by text. Every box runs OnChecked and OnUnchecked, which keep m_checkCount
 * equal to the number of checked boxes and enable Check All and Uncheck All to match. OK passes
 * control to the controller set through SetConfigUpdatingClientController, whose answer becomes
 * DialogResult. Update collects the checked tags into TagList and rejects more than ten.
 */
using System.Xml;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using Viewer.Interfaces;
using System.Collections.ObjectModel;

namespace Viewer
{
    public sealed partial class SelectTags: System.Windows.Window, IConfigChildWindow, IConfigUpdatingClient
    {
        /// <summary>
        /// m_tagList is null until Update first runs and is replaced by a new collection on each
        /// run.
        /// </summary>
        Collection<string> m_tagList;
        int m_checkCount;
        IConfigUpdateController m_configUpdateController;
        IConfigRootParentWindow m_rootParentWindow;

        public Collection<string> TagList
        {
            get
            {
                return m_tagList;
            }

        }

        public SelectTags()
        {
            InitializeComponent();
        }

        public SelectTags(XmlElement configRoot)
        {
            InitializeComponent();
            if (configRoot != null)
            {
                string strTag;

                // Keyword elements are found at any depth under configRoot; their text is trimmed,
                // and a keyword matching an existing box case-insensitively, including the markup
                // boxes, is skipped, so "exit" adds nothing beside Exit.
                XmlNodeList tagList = configRoot.GetElementsByTagName("Keyword");
                foreach (XmlNode tag in tagList)
                {
                    strTag = tag.InnerText.Trim();
                    if (IsUnique(strTag))
                    {
                        CreateNewCheckbox(strTag);
                    }
                }
            }

            // sorting policy in select tags window
            controlListBoxTags.Items.SortDescriptions.Clear();
            // Sorting applies to the view, so every box, whether from markup or configuration, is
            // shown in ascending order of its text.
            controlListBoxTags.Items.SortDescriptions.Add(new SortDescription("Content", ListSortDirection.Ascending));
        }

        private void OnCheckAllClick(object sender, RoutedEventArgs e)
        {
            // Each box that changes state raises Checked, so m_checkCount and the button states
            // follow; boxes already checked raise nothing.
            foreach (CheckBox checkbox in controlListBoxTags.Items)
            {
                checkbox.IsChecked = true;
            }
        }

        private void OnUncheckAllClick(object sender, RoutedEventArgs e)
        {
            foreach (CheckBox checkbox in controlListBoxTags.Items)
            {
                checkbox.IsChecked = false;
            }
        }

        private bool IsUnique(string tag)
        {
            string strTag;

            for (int i = 0; i < controlListBoxTags.Items.Count; i++)
            {
                // string.Compare with ignoreCase uses the current culture's case rules to decide
                // equality.
                strTag = ((CheckBox)controlListBoxTags.Items[i]).Content.ToString();
                // Case insensitive compare
                if (string.Compare(strTag, tag, true) == 0)
                {
                    return false;
                }
            }

            return true;
        }

        private void CreateNewCheckbox(string text)
        {
            // Null or empty text is dropped; the new box gets the same handlers as the markup
            // boxes so m_checkCount stays accurate.
            if (text != null && text != string.Empty)
            {
                CheckBox tag = new CheckBox();
                tag.Content = text;
                tag.Checked += OnChecked;
                tag.Unchecked += OnUnchecked;

                controlListBoxTags.Items.Add(tag);
            }
        }

        private void OnChecked(object sender, RoutedEventArgs e)
        {
            // Example with seven boxes: the seventh check brings the count to 7, disabling Check
            // All and enabling Uncheck All.
            m_checkCount++;

            if (m_checkCount == controlListBoxTags.Items.Count)
            {
                controlButtonCheckAll.IsEnabled = false;
                controlButtonUncheckAll.IsEnabled = true;
            }
            else
            {
                controlButtonCheckAll.IsEnabled = true;

                if (m_checkCount == 0)
                {
                    controlButtonUncheckAll.IsEnabled = false;
                }
                else
                {
                    controlButtonUncheckAll.IsEnabled = true;
                }
            }
        }

        private void OnUnchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking the last checked box brings the count to 0, disabling Uncheck All and
            // re-enabling Check All.
            m_checkCount--;

            if (m_checkCount == 0)
            {
                controlButtonUncheckAll.IsEnabled = false;
                controlButtonCheckAll.IsEnabled = true;
            }
            else
            {
                controlButtonUncheckAll.IsEnabled = true;

                if (m_checkCount == controlListBoxTags.Items.Count)
                {
                    controlButtonCheckAll.IsEnabled = false;
                }
                else
                {
                    controlButtonCheckAll.IsEnabled = true;
                }
            }
        }

        public void CheckAssociatedTags(Collection<string> permissionTagList)
        {
            // Matching is trimmed and case-insensitive, and tags with no box are ignored; only
            // unchecked boxes are set, so a tag listed twice raises m_checkCount once. A null
            // permissionTagList throws here.
            foreach (string tag in permissionTagList)
            {
                for (int i = 0; i < controlListBoxTags.Items.Count; i++)
                {
                    if ((string.Compare(tag.Trim(), ((CheckBox)controlListBoxTags.Items[i]).Content.ToString(), true)) == 0
                        && (((CheckBox)controlListBoxTags.Items[i]).IsChecked == false))
                    {
                        ((CheckBox)controlListBoxTags.Items[i]).IsChecked = true;
                    }
                }

                // sorting policy in select tags window
                controlListBoxTags.Items.SortDescriptions.Clear();
                controlListBoxTags.Items.SortDescriptions.Add(new SortDescription("Content", ListSortDirection.Ascending));
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (m_configUpdateController != null)
            {
                // Assigning DialogResult ends a modal ShowDialog with the controller's answer;
                // with no controller set, OK does nothing.
                DialogResult = m_configUpdateController.UpdateEventCallback(this, null);
            }
        }

        public bool Update()
        {
            // Tags are gathered in the ListBox's item order. Example: with eleven boxes checked,
            // ten are added, the eleventh shows the message and false is returned, leaving those
            // ten in TagList.
            m_tagList = new Collection<string>();
            string tagSelected;
            int tagCount = 0;

            for (int i = 0; i < controlListBoxTags.Items.Count; i++)
            {
                if (((CheckBox)controlListBoxTags.Items[i]).IsChecked == true)
                {
                    tagCount++;
                    
                    // check tag count, 10 is the maximum tag count in the list
                    if (tagCount > 10)
                    {
                        string strMessage = string.Format((string)Application.Current.FindResource("MsgMaxKeywords"));
                        MessageBox.Show(strMessage, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Stop);
                        return false;
                    }

                    tagSelected = ((CheckBox)controlListBoxTags.Items[i]).Content.ToString();
                    m_tagList.Add(tagSelected);
                }

            }

            return true;
        }

        public void SetConfigUpdatingClientController(IConfigUpdateController value)
        {
            m_configUpdateController = value;
        }

        public void SetRootParentWindow(IConfigRootParentWindow value)
        {
            m_rootParentWindow = value;
        }


    }
}
