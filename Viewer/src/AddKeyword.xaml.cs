/*
 * Keeps a list box of tag check boxes, seeded with the six built-in tags from the markup plus any
 * Keyword elements from an XML configuration, and lets the operator add new tags through a text
 * box. Each check box stores its tag with underscores doubled, and every lookup or read-back
 * halves them again, so comparisons always use the plain tag and ignore case. CheckAssociatedTags
 * marks the tags a camera already has, and Update gathers the checked tags into TagList, refusing
 * more than ten. The OK button hands off to the controller set through
 * SetConfigUpdatingClientController; the window closes only where Update sets DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml;
using Viewer.Interfaces;

namespace Viewer
{
    ///
    /// Represents the "Tags" dialog used to enter and save new tags to be
    /// assigned to the cameras selected by the operator.
    ///
    public sealed partial class AddKeyword : Window, IConfigChildWindow, IConfigUpdatingClient
    {
        /// <summary>
        /// Stays null until Update runs; after that it holds the plain names of the checked tags,
        /// in list order.
        /// </summary>
        private Collection<string> m_tagList = null;
        /// <summary>
        /// Set through SetConfigUpdatingClientController; while it is null the OK button does
        /// nothing.
        /// </summary>
        private IConfigUpdateController m_configUpdateController = null;
        private IConfigRootParentWindow m_rootParentWindow = null;

        public Collection<string> TagList { get { return m_tagList; } }

        ///
        /// Default contructor.
        ///
        public AddKeyword()
        {
            // Uses only the built-in check boxes from the markup and sets no sort order, unlike
            // the XML constructor.
            InitializeComponent();
        }

        ///
        /// Constructor with a parameter specicying the Xml element to create the user interface.
        ///
        /// Xml element to create the user interface.
        public AddKeyword(XmlElement configRoot)
        {
            InitializeComponent();

            if (null != configRoot)
            {
                // GetElementsByTagName searches all descendants, not only direct children, so
                // nested Keyword elements are picked up too.
                XmlNodeList nodeList = configRoot.GetElementsByTagName("Keyword");
                foreach (XmlNode node in nodeList)
                {
                    string tag = node.InnerText.Trim();
                    // Names already present are skipped, ignoring case and including the built-in
                    // ones: a Keyword of 'exit' adds nothing because 'Exit' exists. A name that is
                    // empty after trimming gets no check box, because CreateNewCheckbox returns
                    // null for it.
                    if (GetTagIndexInList(tag) < 0)
                    {
                        CreateNewCheckbox(tag);
                    }
                }
            }

            // Sorts the list view by each check box's Content; GetTagIndexInList and Update walk
            // the same Items collection, so the indices they use refer to this sorted view.
            controlListBoxTags.Items.SortDescriptions.Clear();
            controlListBoxTags.Items.SortDescriptions.Add(new SortDescription("Content", ListSortDirection.Ascending));
        }

        ///
        /// Event handler when this window gained the focus.
        ///
        /// Sender of this event
        /// Event data
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting the existing text lets the next keystrokes replace it instead of appending
            // to it.
            controlTextBoxTag.SelectAll();
        }

        ///
        /// Event handler for the text changed event of the text box for
        /// the keyword creation.
        ///
        /// Sender of this event
        /// Event data
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Add is enabled only while InputValidator.IsEmptyOrContainsAllSpaces returns false
            // for the current text.
            controlButtonAdd.IsEnabled = !InputValidator.IsEmptyOrContainsAllSpaces(controlTextBoxTag.Text);
        }

        ///
        /// Event handler which is triggered when the operator tries to delete a character
        /// in the text box. This checks whether the character about to be removed
        /// is some white space.
        ///
        /// Sender of this event
        /// Event data
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Runs in the preview phase, before the text box applies the key, so marking the event
            // handled here stops the edit.
            InputValidator.KeyDownHandler(e);
        }

        /// <summary>
        /// Event handler which should be triggered when the operator
        /// tries to paste a clip board data in the text box.
        /// </summary>
        /// <param name="sender">
        /// The object where the event handler is attached.
        /// </param>
        /// <param name="e">
        /// Event data.
        /// </param>
        private void KeywordPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            // Only string data is inspected; when the pasted text contains white space the whole
            // paste is cancelled, not trimmed.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (string)e.DataObject.GetData(DataFormats.UnicodeText);
                if (InputValidator.HasWhiteSpace(text))
                {
                    e.CancelCommand();
                }
            }
        }
       
        #region Responder Methods

        ///
        /// Updates the tags list of checkboxes with an additional one specified in the text box
        /// upon user clicking the ADD command.
        ///
        /// Sender of this event
        /// Event data
        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            // First check if the tag we about to add is already in the list.
            int index = GetTagIndexInList(controlTextBoxTag.Text);
            // The match ignores case, so typing 'carpark' finds 'Carpark'; that existing box is
            // checked instead of a second box being added.
            if (index >= 0)
            {
                string msg = string.Format((string)Application.Current.FindResource("MsgTagAlreadyExists"));
                MessageBox.Show(
                    msg,
                    (string)Application.Current.FindResource("MsgProductName"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
                CheckBox item = (CheckBox)controlListBoxTags.Items[index];
                item.IsChecked = true;
            }// if (index >= 0)
            else
            {
                CheckBox checkbox = new CheckBox();
                // WPF treats a single underscore in content as an access-key marker and hides it,
                // so 'gate_1' is stored as 'gate__1' and displays as gate_1.
                checkbox.Content = controlTextBoxTag.Text.Replace("_", "__");
                checkbox.IsChecked = true;
                controlListBoxTags.Items.Add(checkbox);
            }

            // Clear the entry box for the next entry.
            controlTextBoxTag.Text = string.Empty;
            // The preceding clear raises TextChanged, which disables Add until a new tag is typed;
            // focus returns to the box for the next entry.
            controlTextBoxTag.Focus();
        }

        /// 
        /// Finds the index of a tag in the tag list.
        /// Returns -1 if not found; index number if found.
        /// 
        /// Tag name to be searched for.
        /// An index number.
        private int GetTagIndexInList(string tag)
        {
            for (int i = 0; i < controlListBoxTags.Items.Count; i++)
            {
                CheckBox item = (CheckBox)controlListBoxTags.Items[i];
                // Halves doubled underscores before comparing, so the stored 'gate__1' matches the
                // plain tag 'gate_1'; the comparison ignores case and the first match wins.
                string content = item.Content.ToString().Replace("__", "_");
                if (0 == string.Compare(content, tag, true))
                {
                    return i;
                }

            }// for (int i = 0; i < controlListBoxTags.Items.Count; i++)
            return -1;
        }

        ///
        /// Handles the click event of Apply button.
        ///
        /// Sender of this event
        /// Event data
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (null != m_configUpdateController)
            {
                // Passes this window to the controller; no tags are gathered and the window is not
                // closed here.
                m_configUpdateController.UpdateEventCallback(this, null);
            }
        }

        #endregion

        #region Interface Methods

        ///
        /// Creates a new checkbox with its parameter string appened.
        /// Returns the created checkbox, or null if the text is empty.
        ///
        /// Text to be added as the content of a checkbox.
        private CheckBox CreateNewCheckbox(string text)
        {
            // Only null or empty text is rejected; text made of spaces still gets a box.
            if (false == String.IsNullOrEmpty(text))
            {
                CheckBox checkbox = new CheckBox();
                checkbox.Content = text.Replace("_", "__");
                controlListBoxTags.Items.Add(checkbox);
                return checkbox;
            }
            return null;
        }

        ///
        /// Checks the tags part of the Tag information of the currently selected camera.
        ///
        /// Tag list to be analyzed.
        public void CheckAssociatedTags(Collection<string> cameraTagList)
        {
            // Throws if cameraTagList is null. Each tag checks every box whose plain content
            // equals it, ignoring case, and gets a new checked box only when none matches.
            foreach (string tag in cameraTagList)
            {
                bool tagFound = false;

                // First search the non-custom tag list if the tag exists.
                for (int i = 0; i < controlListBoxTags.Items.Count; i++)
                {
                    if (0 == string.Compare(tag, ((CheckBox)controlListBoxTags.Items[i]).Content.ToString().Replace("__", "_"), true))
                    {
                        ((CheckBox)controlListBoxTags.Items[i]).IsChecked = true;
                        tagFound = true;
                    }

                }// for (int i = 0; i < controlListBoxTags.Items.Count; i++)
                if (!tagFound)
                {
                    CheckBox checkbox = CreateNewCheckbox(tag);
                    if (null != checkbox)
                    {
                        checkbox.IsChecked = true;
                    }
                }

                // Reapplied after each tag so that newly created boxes take their sorted place.
                controlListBoxTags.Items.SortDescriptions.Clear();
                controlListBoxTags.Items.SortDescriptions.Add(new SortDescription("Content", ListSortDirection.Ascending));

            }// foreach (string tag in cameraTagList)

        }

        ///
        /// Part of the IConfigChildWindow.
        ///
        /// Response from the Apply command of OK button.
        public bool Update()
        {
            // A new list replaces the previous one on every call, before any check is made.
            m_tagList = new Collection<string>();

            int checkCount = 0;
            for (int i = 0; i < controlListBoxTags.Items.Count; i++)
            {
                if (((CheckBox)controlListBoxTags.Items[i]).IsChecked == true)
                {
                    checkCount++;

                    // Check against the MAXIMUM NUMBER of TAGS allowed to be assigned.
                    if (checkCount > 10)
                    {
                        // The eleventh checked box triggers this: with 11 boxes checked, the
                        // message shows and false is returned, leaving DialogResult unset so the
                        // window stays open.
                        string acceptMsg = string.Format((string)Application.Current.FindResource("MsgMaxKeywords"));
                        MessageBox.Show(
                            acceptMsg,
                            (string)Application.Current.FindResource("MsgProductName"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);

                        return false;
                    }

                    // Stores the plain name, with doubled underscores halved back.
                    m_tagList.Add(((CheckBox)controlListBoxTags.Items[i]).Content.ToString().Replace("__", "_"));

                }// if (((CheckBox)controlListBoxTags.Items[i]).IsChecked == true)

            }// for (int i = 0; i < controlListBoxTags.Items.Count; i++)

            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;
            return true;
        }

        ///
        /// Part of IConfigUpdatingClient interface.
        ///
        /// IConfigUpdateController instance.
        public void SetConfigUpdatingClientController(IConfigUpdateController value)
        {
            m_configUpdateController = value;
        }

        ///
        /// Part of IConfigChildWindow interface.
        ///
        public void SetRootParentWindow(IConfigRootParentWindow value)
        {
            m_rootParentWindow = value;
        }

        #endregion

    }// public partial class AddKeyword : Window, IConfigChildWindow
}//namespace Viewer
