/*
 * Drives a WPF dialog that creates a new dynamic layout or edits an existing one from up to five
 * rule rows, each a DockPanel holding a checkbox, a property combobox, an operator combobox and a
 * criteria combobox. Every row's criteria combobox carries the same item order: fixed Status,
 * Event Priority and Event Type entries, then tag names and storage server group names read from
 * the configuration DOM of ViewerUIUtilities.VcmConfigMngr. Choosing a property only changes which
 * slice of that list is visible. The shared m_selectedItemsList records the criteria indices taken
 * by all rows, so the visibility helpers can hide a criterion already used elsewhere, and the
 * dropdown, wheel and arrow-key handlers keep that list in step. On OK the checked rows become
 * rules with fixed internal strings, which are either written back to the edited layout, with its
 * player rebuilt, or used to build a new layout shown in the current main window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VIO;
using Viewer.Interfaces;
using VLM;
using System.Xml;
using ViewerComm.CMN;
using CMN = ViewerComm.CMN;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for NewDynamicLayout.xaml
    /// </summary>
    public sealed partial class NewDynamicLayout : Window, IModalProperty
    {
        #region Field Constant
        /// <summary>
        /// Operator slices are inclusive bounds as SetComboBoxItems uses them: Tags, Status, Event
        /// Type and storage server group rows show operator items OPT_START1 through OPT_END1,
        /// while only Event Priority rows show OPT_START2 through OPT_END2.
        /// </summary>
        private const int OPT_START1 = 0;       // select start index of property
        private const int OPT_END1 = 1;         // select end index of property which have operator is [is/isn't]
        private const int OPT_START2 = 2;       // select start index of property
        private const int OPT_END2 = 4;         // select end index of property which have combobox that have operator is [is] range index at [2], [is not] range index at [3]
        // Start index that display in criteria combobox control.
        private const int TAGS_START = 20;      // select start index of property which have operator is [is] of the Tags
        /// <summary>
        /// Criteria slices per property, all inclusive: Status 0..6, Event Priority 7..11, Event
        /// Type 12..19, tags from TAGS_START up to m_tagsEnd - 1, and server groups from m_tagsEnd
        /// on. Because every row has the same item order, one index names the same criterion in
        /// every row, which is what lets m_selectedItemsList hold plain indices.
        /// </summary>
        private const int STATUS_START = 0;         // select start index of property which have operator is [is] of the Status
        private const int STATUS_END = 6;         // select stop index of property which have operator is [is] of the Status
        private const int EVTYPE_START = 12;        // select start index of property which have operator is [is] of the Event Type    
        private const int EVTYPE_END = 19;      // select stop index of property which have operator is [is] of the Event Type
        private const int EVTPRTY_START = 7;      // select start index of property which have operator is [is] of the Event Priority   
        private const int EVTPRTY_END = 11;      // select stop index of property which have operator is [is] of the Event Priority
        /// <summary>
        /// Positions of a rule row's children inside its DockPanel. Every row is read through
        /// these, so each row's children must stay in the order checkbox, property, operator,
        /// criteria.
        /// </summary>
        private const int CHECKBOX_INDEX = 0;
        private const int PROPERTY_INDEX = 1;
        private const int OPERATOR_INDEX = 2;
        private const int CRITERIA_INDEX = 3;
        /// <summary>
        /// Number of rule rows and the size of m_arrDockPanel. SetPropertyComboBoxItemVisibility
        /// also loops to this count over the property items, which are indices 0 to 4 in the switch
        /// statements.
        /// </summary>
        private const int MAX_RULECOUNT = 5;
        /// <summary>
        /// Duration text a new layout starts with.
        /// </summary>
        private const String DEFAULT_DURATION = "30";
        private const int DURATION_SPIN_MIN_SECS = 15;  // lower bound of the duration spin box
        /// <summary>
        /// OnOkClick, OnUpClick and OnDownClick work within DURATION_MIN_SECS..DURATION_MAX_SECS
        /// inclusive. For example, OK rejects 0 or 61 with MsgErrDurationOfTimeout and accepts 1 or
        /// 60.
        /// </summary>
        private const int DURATION_MIN_SECS = 1;
        private const int DURATION_MAX_SECS = 60;
        private const int DURATION_DEFAULT_SECS = 15;   // duration stored when the timeout is not used

        /// <summary>
        /// Criteria item indices currently chosen by any row. Since all criteria boxes share one
        /// item order, an index here blocks the same criterion in every other row. It can hold -1
        /// when a row is recorded while it has no criterion selected.
        /// </summary>
        private List<int> m_selectedItemsList;
        /// <summary>
        /// Criteria index a row held when its dropdown opened. OnCmbCriteriaSelectionChanged swaps
        /// this index out for the newly picked one.
        /// </summary>
        private int m_lastSelectedIndex;
        /// <summary>
        /// First unrecorded criteria index in the slice last scanned by
        /// SetCriteriaComboBoxItemVisibility, or -1 when every index there is recorded.
        /// OnPropertySelectionChanged reads it right after that call.
        /// </summary>
        private int m_firstItem;
        /// <summary>
        /// Number of keyword names read from the configuration, taken before sorting and before
        /// duplicate names are skipped.
        /// </summary>
        private int m_TagsListCount;
        /// <summary>
        /// Number of StorageServerGroupObject elements. Together with m_tagsEnd it fixes the server
        /// group slice m_tagsEnd .. m_tagsEnd + m_SSGListCount - 1, e.g. 23..24 for two groups
        /// after three tags.
        /// </summary>
        private int m_SSGListCount;
        /// <summary>
        /// Direction that the arrow-key handlers pass to the wheel handlers when they call them
        /// with no event: 1 for Up/Left, like a wheel turned up, and -1 for Down/Right.
        /// </summary>
        private int m_delta;
        /// <summary>
        /// Rules built from the checked rows by OnOkClick, then compared by CheckRule and copied
        /// into the layout by CloneRuleList.
        /// </summary>
        private Collection<DynamicLytRule> m_ruleList;
        /// <summary>
        /// Layout being edited; it stays null when the new-layout constructor is used or when the
        /// edit lookup finds no dynamic layout.
        /// </summary>
        private LYT.LYT_DynamicLayout m_dynamicLayout;
        #region   /Edit
        /// <summary>
        /// True only when the editing constructor built the dialog. It selects the update path in
        /// OnOkClick and the initial focus in OnContentRendered.
        /// </summary>
        private bool m_isEditDynamicLayout;
        #endregion
        /// <summary>
        /// Result of a wheel handler run on behalf of a key press, which has no wheel event to
        /// mark. The key handler copies it into its own e.Handled and resets it to false.
        /// </summary>
        bool m_isHandled;

        /// <summary>
        /// Keyword names from the configuration, sorted so that tags appear in the same sorted
        /// order in every criteria combobox.
        /// </summary>
        List<string> m_tagsList;

        #region Text that allow to change in the duration text box

        /// <summary>
        /// Last duration text of at most two characters, put back when an edit makes the text
        /// longer.
        /// </summary>
        private string m_oldDuration;
        /// <summary>
        /// Caret position recorded on each selection change in the duration box, restored together
        /// with m_oldDuration.
        /// </summary>
        private int m_oldDurationCaretIdx;

        #endregion
        /// <summary>
        /// Index of the first item after the tags, which is also the first server group item. For
        /// example, three tags at 20, 21 and 22 give 23; with no tags it equals the item count
        /// before any tag was added.
        /// </summary>
        private int m_tagsEnd;
        #endregion
        
        /// <summary>
        /// The five rule rows, filled by InitializeDialog. A sender's Parent is compared against
        /// these panels to find its row number.
        /// </summary>
        DockPanel[] m_arrDockPanel = new DockPanel[MAX_RULECOUNT];
        /// <summary>
        /// Dialog instance returned by GetPropertiesInstance. Only the editing constructor sets it,
        /// and OnClosed clears it.
        /// </summary>
        static NewDynamicLayout m_newDynamicLayoutProperties;
        public LYT.LYT_DynamicLayout DynamicLayout { get { return m_dynamicLayout; } }

        #region IModalProperty Members

        /// <summary>
        /// Tells IModalProperty callers that this dialog is always treated as modal.
        /// </summary>
        bool IModalProperty.IsModal()
        {
            return true;
        }

        #endregion
        #region "Constructors"

        /// <summary>
        /// Constructor of the NewDynamicLayout class that showing dynamic layout window 
        /// for creating new dynamic layout.
        /// </summary>
        public NewDynamicLayout()
        {
            // InitializeDialog must follow InitializeComponent because it reads the rule-row
            // controls and fills their criteria lists.
            InitializeComponent();

            InitializeDialog();

            // A new layout defaults to matching any rule, with the timeout on and a 30-second
            // duration.
            controlRadioButtonMatchAny.IsChecked = true;
            
            controlCheckBoxTimeOut.IsChecked = true;
            controlViewerEditSpinBoxDuration.controlTextBoxValue.Text = DEFAULT_DURATION;
            // With count 0 every row is reset: its criterion is cleared, and OnCheckBoxChecked
            // disables and clears the combos of unchecked rows and re-evaluates OK, which leaves
            // OK disabled unless a row is already checked with a property.
            SetRuleSettings(0);

            VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, this.ToString() + " was initiliazed.");
        }

        /// <summary>
        /// Constructor of the NewDynamicLayout class that showing dynamiclayout window
        /// for editting dynamiclayout, by using a given dynamiclayout.
        /// </summary>
        /// <param name="lytName"> Dynamic layout instance.</param>
        /// <param name="logicalPath"> </param>
        public NewDynamicLayout(String lytName, LYT.LYT_LogicalPath logicalPath)
        {
            InitializeComponent();

            InitializeDialog();

            // While editing, the name box is locked, since the layout was found by its name and
            // logical path.
            m_isEditDynamicLayout = true;
            controlTextBoxLayoutName.IsEnabled = false;

            // count becomes the number of loaded rules, which tells SetRuleSettings where to start
            // resetting rows.
            int count = 0;
            int index = 0;

            string displayName = lytName;

            LYT.LYT_Layout layout = null;

            // The layout is found one of three ways. With no logical path, it is the layout at the
            // current index of the current main window. When the layout manager lists it, it is
            // the layout in the display window that GetDisplayWindowIndex reports. Otherwise it is
            // the stored layout info from the layout manager.
            if (LYT.LYT_LogicalPath.IsNullOrEmpty(logicalPath))
            {
                layout = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.ActiveLytList[ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentIndex()].Layout;
            }
            else if (((App)Application.Current).LytMngr.FindLayoutInList(lytName, logicalPath) != -1)
            {
                int rootDisplayIndex = 0;
                int index1 = 0;
                // If the display window is not found, layout stays null, the form keeps its
                // defaults, and m_dynamicLayout is null.
                if (ViewerUIUtilities.GetDisplayWindowIndex(lytName, logicalPath, ref rootDisplayIndex, ref index1))
                {
                    MainWindow main = ViewerUIUtilities.GetMainWindow(rootDisplayIndex);
                    if (main != null) layout = main.LytUIMngr.ActiveLytList[index1].Layout;
                }
            }
            else
            {
                layout = ((App)Application.Current).LytMngr.GetLayoutInfo(displayName, logicalPath);
            }

            // A layout that is not a dynamic layout gives null here and skips filling in the form.
            m_dynamicLayout = layout as LYT.LYT_DynamicLayout;

            if (m_dynamicLayout != null)
            {
                controlTextBoxLayoutName.Text = m_dynamicLayout.Name;
                // The stored duration is shown in both cases; the spin box can only be edited when
                // the timeout flag is set.
                if (m_dynamicLayout.TimeoutFlag)
                {
                    controlViewerEditSpinBoxDuration.controlTextBoxValue.Text = m_dynamicLayout.Duration.ToString();
                    controlViewerEditSpinBoxDuration.IsEnabled = true;
                }
                else
                {
                    controlViewerEditSpinBoxDuration.controlTextBoxValue.Text = m_dynamicLayout.Duration.ToString();
                    controlViewerEditSpinBoxDuration.IsEnabled = false;
                }

                controlCheckBoxTimeOut.IsChecked = m_dynamicLayout.TimeoutFlag;

                if (m_dynamicLayout.MatchFlag == DynamicLytCondType.ALL)
                {
                    controlRadioButtonMatchAll.IsChecked = true;
                    controlRadioButtonMatchAny.IsChecked = false;
                }
                else
                {
                    controlRadioButtonMatchAll.IsChecked = false;
                    controlRadioButtonMatchAny.IsChecked = true;
                }

                // Rule i is loaded into row i, so this assumes the layout holds at most
                // MAX_RULECOUNT rules.
                for (index = 0; index < m_dynamicLayout.RuleList.Count; index++)
                {
                    count++;
                    DynamicLytRule rule = m_dynamicLayout.RuleList[index];
                    ((CheckBox)(m_arrDockPanel[index].Children[0])).IsChecked = true;
                    ((ComboBox)(m_arrDockPanel[index].Children[1])).Text = DisplayDynamicPropertyValueWhenEdit(rule.Prop);
                    ((ComboBox)(m_arrDockPanel[index].Children[2])).Text = DisplayDynamicOperatorValueWhenEdit(rule.Oper);
                    // The property and operator are set by display text mapped back from the
                    // rule's internal names. Whatever criteria index is then current for this row
                    // is dropped from m_selectedItemsList, so the search below can record the
                    // rule's own criterion instead.
                    m_selectedItemsList.Remove(((ComboBox)(m_arrDockPanel[index].Children[3])).SelectedIndex);
                    // An empty stored criteria leaves the row with no criterion selected and
                    // nothing recorded.
                    if (string.Compare(rule.Criteria, string.Empty) == 0)
                    {
                        ((ComboBox)(m_arrDockPanel[index].Children[3])).SelectedIndex = -1;
                    }
                    else
                    {
                        ComboBox cmb = ((ComboBox)(m_arrDockPanel[index].Children[3]));
                        bool available = false;

                        // Each item is selected in turn and its text is run through
                        // GetDynamicCriteriaValue. Fixed items therefore match by their internal
                        // name, and tags or server groups match by their text. The first match is
                        // recorded and stays selected.
                        for (int indx = 0; indx < cmb.Items.Count; indx++)
                        {
                            cmb.SelectedIndex = indx;
                            if (rule.Criteria == GetDynamicCriteriaValue(cmb.Text))
                            {
                                int i = indx;
                                m_selectedItemsList.Add(i);
                                available = true;
                                break;
                            }
                        }

                        // Criteria text that matches no item, such as a tag name absent from the
                        // configuration, is kept as an extra item. It is selected so the closed
                        // box shows it and OK writes it back, but it is collapsed in the dropdown
                        // and not recorded in m_selectedItemsList.
                        if (!available)
                        {
                            ComboBoxItem item = new ComboBoxItem();
                            item.Content = rule.Criteria;
                            cmb.Items.Add(item);
                            cmb.SelectedItem = item;
                            item.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                // Only rows after the last loaded rule are reset; the filled rows keep what was
                // set above.
                SetRuleSettings(count);
            }

            // A layout with a root name, not on a personal server and without edit permission for
            // that root is shown read-only: the listed containers and the OK button are disabled.
            string rootName = logicalPath.GetRootName();
            if (!String.IsNullOrEmpty(rootName) && !VIO_DirectoryMngr.IsPersonalServer(logicalPath) &&
                !ViewerUIUtilities.HasPermissionToEditSharedLyt(rootName))
            {
                controlGrid001.IsEnabled = false;
                controlDockPanel002.IsEnabled = false;
                controlDockPanel003.IsEnabled = false;
                controlBorder001.IsEnabled = false;
                controlStackPanel003.IsEnabled = false;
                controlButtonOk.IsEnabled = false;
            }
            // Registers this dialog for GetPropertiesInstance until OnClosed clears it.
            m_newDynamicLayoutProperties = this;
            // With edit permission, OK is evaluated now, so it reflects the loaded rules and name.
            if(!String.IsNullOrEmpty(rootName) && ViewerUIUtilities.HasPermissionToEditSharedLyt(rootName))
            {
                EnableDisableOKButton();
            }
        }

        #endregion

        #region "Event Handlers"

        private void InitializeDialog()
        {
            // The spin box is limited to DURATION_SPIN_MIN_SECS..DURATION_MAX_SECS. Typed values
            // are checked separately against DURATION_MIN_SECS in OnOkClick and the step handlers.
            controlViewerEditSpinBoxDuration.SetMinMaxValues(DURATION_SPIN_MIN_SECS, DURATION_MAX_SECS);

            // The position in this array is the row number that every other method uses.
            m_arrDockPanel[0] = controlDockPanelRuleSet1;
            m_arrDockPanel[1] = controlDockPanelRuleSet2;
            m_arrDockPanel[2] = controlDockPanelRuleSet3;
            m_arrDockPanel[3] = controlDockPanelRuleSet4;
            m_arrDockPanel[4] = controlDockPanelRuleSet5;

            m_ruleList = new Collection<DynamicLytRule>();
            m_selectedItemsList = new List<int>();

            // Each property and operator box is given the width the converter returns for it.
            ComboBoxToMaxWidthConverter cmbWidthConv = new ComboBoxToMaxWidthConverter();

            for (int index = 0; index < MAX_RULECOUNT; index++)
            {
                ComboBox perperty = m_arrDockPanel[index].Children[PROPERTY_INDEX] as ComboBox;
                perperty.Width = (double)cmbWidthConv.Convert(perperty, null, null, null);
                perperty.UpdateLayout();

                ComboBox operation = m_arrDockPanel[index].Children[OPERATOR_INDEX] as ComboBox;
                operation.Width = (double)cmbWidthConv.Convert(operation, null, null, null);
                operation.UpdateLayout();
            }

            // Both variables refer to the same configuration DOM: xmlDoc supplies the tags and
            // xmlDoc1 the server groups.
            XmlDocument xmlDoc = ViewerUIUtilities.VcmConfigMngr.XmlConfigDOM;
            XmlDocument xmlDoc1 = ViewerUIUtilities.VcmConfigMngr.XmlConfigDOM;

            // Retrieve a collection of Tags
            XmlNodeList nodes = xmlDoc.GetElementsByTagName("Keyword");
            XmlNode keyword = null;
            // Retrieve tag name and then add to list
            m_tagsList = new List<string>();
            // Only Keyword elements with a Name child contribute, and the name is trimmed.
            foreach (XmlNode node in nodes)
            {
                keyword = node.SelectSingleNode("Name");
                if (keyword != null)
                {
                    m_tagsList.Add(keyword.InnerText.Trim());
                }
            }
            // Save tag list count
            m_TagsListCount = m_tagsList.Count;

            m_tagsList.Sort();

            // add tags to the control.
            {
                // Each tag is appended to every row's criteria list unless an item from TAGS_START
                // on already has the same text ignoring case. Names such as "Door" and "door"
                // therefore give one item. flag carries that result and is reset for the next tag.
                bool flag = false;
                for (int index = 0; index < MAX_RULECOUNT; index++)
                {
                    foreach (String tagName in m_tagsList)
                    {
                        ComboBoxItem item = new ComboBoxItem();
                        item.Content = tagName;
                        for (int i = TAGS_START; i < ((ComboBox)(m_arrDockPanel[index].Children[CRITERIA_INDEX])).Items.Count; i++)
                        {

                            ComboBoxItem value = ((ComboBox)(m_arrDockPanel[index].Children[CRITERIA_INDEX])).Items[i] as ComboBoxItem;
                            if (string.Compare(value.Content.ToString(),tagName,true) == 0)
                            {
                                flag = true;
                                break;
                            }
                        }

                        if (!flag)
                        {
                            ((ComboBox)(m_arrDockPanel[index].Children[CRITERIA_INDEX])).Items.Add(item);
                        }

                        flag = false;
                    }

                    // The criteria box is resized once this row's tags are in.
                    ComboBox criteria = m_arrDockPanel[index].Children[CRITERIA_INDEX] as ComboBox;
                    criteria.Width = (double)cmbWidthConv.Convert(criteria, null, null, null);
                    criteria.UpdateLayout();
                }
            }

            // Get SSG names
            m_tagsEnd = ((ComboBox)(m_arrDockPanel[0].Children[CRITERIA_INDEX])).Items.Count;
            // Get the collection of the Server group that added from VCM Config file
            XmlNodeList ssgList = xmlDoc1.GetElementsByTagName("StorageServerGroupObject");
            // m_tagsEnd, read above from row 0, is the first server group index in every row
            // because each row received the same tags. m_SSGListCount counts all
            // StorageServerGroupObject elements, named or not.
            m_SSGListCount = ssgList.Count;
            for (int index = 0; index < MAX_RULECOUNT; index++)
            {
                for (int i = 0; i < ssgList.Count; i++)
                {
                    XmlNode ssgName = ssgList[i].SelectSingleNode("StorageServerGroupName");
                    {
                        // Groups without a StorageServerGroupName are skipped. A group's ID, when
                        // present, is kept in the item's Tag and becomes the rule's Info on OK.
                        if (ssgName != null)
                        {
                            String strSsgName = ssgName.InnerXml.ToString();
                            ComboBoxItem item = new ComboBoxItem();
                            item.Content = strSsgName;
                            XmlNode ssgID = ssgList[i].SelectSingleNode("ID");
                            {
                                if (ssgID != null)
                                {
                                    item.Tag = ssgID.InnerXml.ToString();
                                }
                            }
                            ((ComboBox)(m_arrDockPanel[index].Children[CRITERIA_INDEX])).Items.Add(item);
                        }
                    }
                }

                ComboBox criteria = m_arrDockPanel[index].Children[CRITERIA_INDEX] as ComboBox;
                criteria.Width = (double)cmbWidthConv.Convert(criteria, null, null, null);
                criteria.UpdateLayout();
            }
            VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "Dialog has been initialized.");
        }

        private void OnPropertySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox property = (ComboBox)sender;
            ComboBox op = null;
            ComboBox criteria = null;
            DockPanel parent = (DockPanel)property.Parent;
            int index = 0;

            // Finds the row whose panel holds the sender, so the matching operator and criteria
            // boxes are used.
            for (int i = 0; i < MAX_RULECOUNT; i++)
            {
                if (parent == m_arrDockPanel[i])
                {
                    op = (ComboBox)(m_arrDockPanel[i].Children[OPERATOR_INDEX]);
                    index = i;
                    break;
                }
            }

            CheckBox checkbox = (CheckBox)(m_arrDockPanel[index].Children[CHECKBOX_INDEX]);
            criteria = (ComboBox)(m_arrDockPanel[index].Children[CRITERIA_INDEX]);

            // Each case shows the property's operator slice and selects its first operator, shows
            // its criteria slice, and hides criteria held by other rows. It then moves this row's
            // recorded criterion to the slice start if that is free, or else to m_firstItem.
            // Example: Status with 0 and 1 held elsewhere selects and records 2. If every index is
            // taken, m_firstItem is -1 and the row ends up with no criterion.
            switch (property.SelectedIndex)
            {
                case 0:     // Tags
                    SetComboBoxItems(OPT_START1, OPT_END1, op);
                    op.SelectedIndex = OPT_START1;
                    SetComboBoxItems(TAGS_START, m_tagsEnd - 1, criteria);
                    SetCriteriaComboBoxItemVisibility(m_selectedItemsList, criteria, 0);
                    m_selectedItemsList.Remove(criteria.SelectedIndex);
                    if (!m_selectedItemsList.Contains(TAGS_START))
                    {
                        criteria.SelectedIndex = TAGS_START;
                    }
                    else
                    {
                        criteria.SelectedIndex = m_firstItem;
                    }
                    m_selectedItemsList.Add(criteria.SelectedIndex);
                    break;
                case 1:     // Status
                    SetComboBoxItems(OPT_START1, OPT_END1, op);
                    op.SelectedIndex = OPT_START1;
                    SetComboBoxItems(STATUS_START, STATUS_END, criteria);
                    SetCriteriaComboBoxItemVisibility(m_selectedItemsList, criteria, 1);
                    m_selectedItemsList.Remove(criteria.SelectedIndex);
                    if (!m_selectedItemsList.Contains(STATUS_START))
                    {
                        criteria.SelectedIndex = STATUS_START;
                    }
                    else
                    {
                        criteria.SelectedIndex = m_firstItem;
                    }
                    m_selectedItemsList.Add(criteria.SelectedIndex);
                    break;
                case 2:     // Event Type
                    SetComboBoxItems(OPT_START1, OPT_END1, op);
                    op.SelectedIndex = OPT_START1;
                    SetComboBoxItems(EVTYPE_START, EVTYPE_END, criteria);
                    SetCriteriaComboBoxItemVisibility(m_selectedItemsList, criteria, 2); 
                    m_selectedItemsList.Remove(criteria.SelectedIndex);
                    if (!m_selectedItemsList.Contains(EVTYPE_START))
                    {
                        criteria.SelectedIndex = EVTYPE_START;
                    }
                    else
                    {
                        criteria.SelectedIndex = m_firstItem;
                    }
                    m_selectedItemsList.Add(criteria.SelectedIndex);
                    break;
                // Event Priority is the only property that uses the second operator slice.
                case 3:     // Event Priority
                    SetComboBoxItems(OPT_START2, OPT_END2, op);
                    op.SelectedIndex = OPT_START2;
                    SetComboBoxItems(EVTPRTY_START, EVTPRTY_END, criteria);
                    SetCriteriaComboBoxItemVisibility(m_selectedItemsList, criteria, 3); 
                    m_selectedItemsList.Remove(criteria.SelectedIndex);
                    if (!m_selectedItemsList.Contains(EVTPRTY_START))
                    {
                        criteria.SelectedIndex = EVTPRTY_START;
                    }
                    else
                    {
                        criteria.SelectedIndex = m_firstItem;
                    }
                    m_selectedItemsList.Add(criteria.SelectedIndex);
                    break;
                // Server groups use the slice after the tags. With no groups the end is m_tagsEnd
                // - 1, so no criteria item is shown.
                case 4:     // SSG
                    SetComboBoxItems(OPT_START1, OPT_END1, op);
                    op.SelectedIndex = OPT_START1;
                    SetComboBoxItems(m_tagsEnd, m_tagsEnd + (m_SSGListCount - 1), criteria);
                    SetCriteriaComboBoxItemVisibility(m_selectedItemsList, criteria, 4);
                    m_selectedItemsList.Remove(criteria.SelectedIndex);
                    if (!m_selectedItemsList.Contains(m_tagsEnd))
                    {
                        criteria.SelectedIndex = m_tagsEnd;
                    }
                    else
                    {
                        criteria.SelectedIndex = m_firstItem;
                    }
                    m_selectedItemsList.Add(criteria.SelectedIndex);
                    break;
                default:
                    break;
            }
            // Re-syncing through OnCheckBoxChecked enables the operator and criteria boxes now
            // that they hold selections, and re-evaluates OK.
            OnCheckBoxChecked(checkbox, null);
        }

        private static void SetComboBoxItems(int start, int end, ComboBox cmbControl)
        {
            // Shows exactly the items from start to end inclusive and collapses the rest, so an
            // end below start collapses everything. Only visibility changes here; the caller sets
            // the selection.
            for (int index = 0; index < cmbControl.Items.Count; index++)
            {
                ComboBoxItem item = (ComboBoxItem)cmbControl.Items[index];
                if ((index >= start) && (index <= end))
                {
                    item.Visibility = Visibility.Visible;
                }
                else
                {
                    item.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Product name, used as the caption of every message box below.
            String applicationName = Application.Current.FindResource("MsgProductName").ToString();
            VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, String.Concat(
                    "OnOkClick(", 
                    this.GetHashCode(),
                    ") {LayoutName:", controlTextBoxLayoutName.Text.Trim(), 
                    "}"
                ));

            // check duration value
            if(controlCheckBoxTimeOut.IsChecked == true)
            {
                // With the timeout on, the text must be present, numeric and within
                // DURATION_MIN_SECS..DURATION_MAX_SECS. Each failure shows a message and returns
                // without closing the dialog, so nothing below runs. Example: "0" fails the range
                // check, "ab" fails IsNumber, and empty text shows the duration message.
                if (controlViewerEditSpinBoxDuration != null && (!String.IsNullOrEmpty(controlViewerEditSpinBoxDuration.controlTextBoxValue.Text)))
                {
                    if (ViewerUIUtilities.IsNumber(controlViewerEditSpinBoxDuration.controlTextBoxValue.Text))
                    {
                        int controlDurationValue = Int32.Parse(controlViewerEditSpinBoxDuration.controlTextBoxValue.Text);
                        if (controlDurationValue < DURATION_MIN_SECS ||
                            controlDurationValue > DURATION_MAX_SECS)
                        {
                            String errMsg = (string)Application.Current.FindResource("MsgErrDurationOfTimeout");
                            MessageBox.Show(errMsg, applicationName,
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    else
                    {
                        String errMsg = (string)Application.Current.FindResource("MsgErrInvalidNumber");
                        MessageBox.Show(errMsg, applicationName,
                                MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                else
                {
                    String errMsg = (string)Application.Current.FindResource("MsgErrDurationOfTimeout");
                    MessageBox.Show(errMsg, applicationName,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            else
            {
                // With the timeout off, the duration text is forced to 15, so the parses below
                // always see a number.
                controlViewerEditSpinBoxDuration.controlTextBoxValue.Text = DURATION_DEFAULT_SECS.ToString();
            }

            // rule is created once, and its fields are reassigned for each checked row before it
            // is added to m_ruleList.
            DynamicLytRule rule = new DynamicLytRule();

            for (int index = 0; index < m_arrDockPanel.Length; index++)
            {
                CheckBox checkbox = (CheckBox)(m_arrDockPanel[index].Children[CHECKBOX_INDEX]);
                // Unchecked rows are skipped. A checked row is expected to have a property
                // selected, which EnableDisableOKButton ensures by keeping OK disabled otherwise.
                if (checkbox.IsChecked.Value)
                {
                    ComboBox property = (ComboBox)(m_arrDockPanel[index].Children[PROPERTY_INDEX]);
                    // Display text is mapped to the internal property name; text that matches no
                    // known item gives an empty string.
                    rule.Prop = this.GetDynamicPropertyValue(((ComboBoxItem)property.SelectedItem).Content.ToString());

                    ComboBox op = (ComboBox)(m_arrDockPanel[index].Children[OPERATOR_INDEX]);
                    rule.Oper = this.GetDynamicOperatorValue(((ComboBoxItem)op.SelectedItem).Content.ToString());

                    ComboBox criteria = (ComboBox)(m_arrDockPanel[index].Children[CRITERIA_INDEX]);
                    // Get Text of the combo box for use in checking
                    if (criteria.SelectedIndex != -1)
                    {
                        // Fixed criteria map to internal names, while tag, server group and
                        // kept-over texts pass through unchanged.
                        rule.Criteria = GetDynamicCriteriaValue(((ComboBoxItem)criteria.SelectedItem).Content.ToString());
                    }
                    else
                    {
                        rule.Criteria = string.Empty;
                    }

                    // A server group item carries its ID in Tag, and that ID becomes Info. Items
                    // without a Tag take the branch below.
                    if (criteria.SelectedIndex != -1 && ((ComboBoxItem)criteria.SelectedItem).Tag != null)
                    {
                        rule.Info = ((ComboBoxItem)criteria.SelectedItem).Tag.ToString();
                    }
                    else
                    {
                        // An Event Priority criteria ("2. High") gives the player its priority name ("High").
                        rule.Info = rule.Prop == "Event Priority" && rule.Criteria.Length > 3 ? rule.Criteria.Substring(3) : String.Empty;
                    }

                    m_ruleList.Add(rule);
                }
            }

            // Checking whether rule is new or not.
            if (m_isEditDynamicLayout)
            {
                // The copy taken before any field is overwritten is what the change checks below
                // compare against.
                LYT.LYT_DynamicLayout layoutClone = m_dynamicLayout.Clone();
                // A null radio button or checkbox state counts as false, which gives SINGLE and no
                // timeout.
                m_dynamicLayout.MatchFlag = controlRadioButtonMatchAll.IsChecked.GetValueOrDefault() &&
                    controlRadioButtonMatchAll.IsChecked != null ? DynamicLytCondType.ALL : DynamicLytCondType.SINGLE;
                m_dynamicLayout.TimeoutFlag = controlCheckBoxTimeOut.IsChecked.GetValueOrDefault() &&
                    controlCheckBoxTimeOut.IsChecked != null;
                CloneRuleList(m_ruleList, m_dynamicLayout);
                // currentDuration keeps the pre-edit duration. The text is never empty at this
                // point, because validation or the forced default above set it, so the parse runs.
                int currentDuration = 0;
                if (!String.IsNullOrEmpty(controlViewerEditSpinBoxDuration.controlTextBoxValue.Text))
                {
                    currentDuration = m_dynamicLayout.Duration;
                    m_dynamicLayout.Duration = Int32.Parse(controlViewerEditSpinBoxDuration.controlTextBoxValue.Text);
                }

                // Both display indices start at -1, and the refresh block below needs both to
                // differ from -1. A layout with a path and name is located through
                // GetDisplayWindowIndex; otherwise the current main window and its current layout
                // index are used.
                int rootDisplayIndex = -1;
                int subDisplayIndex = -1;
                MainWindow main = null;
                if (!LYT.LYT_LogicalPath.IsNullOrEmpty(m_dynamicLayout.LogicalPath) &&
                    !String.IsNullOrEmpty(m_dynamicLayout.Name))
                {
                    ViewerUIUtilities.GetDisplayWindowIndex(m_dynamicLayout.Name, m_dynamicLayout.LogicalPath, ref rootDisplayIndex, ref subDisplayIndex);
                    main = ViewerUIUtilities.GetMainWindow(rootDisplayIndex);
                }
                else
                {
                    main = ViewerUIUtilities.GetCurMainWindow();
                    rootDisplayIndex = ViewerUIUtilities.GetMWIndex(main);
                    subDisplayIndex = main.LytUIMngr.GetCurrentIndex();
                }

                // A change to the match flag, the rule set (see CheckRule), the timeout flag or
                // the duration marks the current layout modified. This only happens when the
                // current layout is this one by name and logical path.
                if (CheckRule(layoutClone) || layoutClone.TimeoutFlag != controlCheckBoxTimeOut.IsChecked ||
                    layoutClone.Duration != m_dynamicLayout.Duration)
                {
                    LayoutUIMngr mngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
                    CMN.ActiveLayout curLytData = mngr.GetCurLayoutData();
                    if (String.Equals(m_dynamicLayout.Name, curLytData.Layout.Name) &&
                        m_dynamicLayout.LogicalPath == curLytData.Layout.LogicalPath)
                    {
                        curLytData.IsModified = true;
                        mngr.SetCurLayoutData(curLytData);
                    }
                }

                if (rootDisplayIndex != -1 && subDisplayIndex != -1)
                {
                    // The timer is updated whenever the duration differs from its pre-edit value,
                    // while the player is rebuilt only when one of the change checks holds.
                    LayoutScrollViewer scrlViewer = ViewerUIUtilities.GetLayoutScrollViewer(rootDisplayIndex, subDisplayIndex);
                    //Update Dynamic player timer
                    if (currentDuration != m_dynamicLayout.Duration)
                    {
                        main.LytUIMngr.UpdateVWTimer(m_dynamicLayout.Duration);
                    }

                    // The player is looked up by name, path and the active entry's OpqDataId, and
                    // its DynamicId is reused for the rebuilt player.
                    DynamicLayoutPlayer player = main.LytUIMngr.GetDynamicLayoutPlayer(m_dynamicLayout.Name, m_dynamicLayout.LogicalPath,
                            main.LytUIMngr.ActiveLytList[subDisplayIndex].OpqDataId);

                    if (CheckRule(layoutClone) || layoutClone.TimeoutFlag != controlCheckBoxTimeOut.IsChecked ||
                        layoutClone.Duration != m_dynamicLayout.Duration)
                    {
                        main.LytUIMngr.RemoveDynamicPlayerInList(player);
                        main.LytUIMngr.ShowDynamicLayout(m_dynamicLayout, scrlViewer, player.DynamicId, false);
                        // An active entry without a positive OpqDataId is given the player's
                        // DynamicId, so later player lookups by that entry find it.
                        if (main.LytUIMngr.ActiveLytList[subDisplayIndex].OpqDataId <= 0)
                        {
                            CMN.ActiveLayout layoutData = main.LytUIMngr.ActiveLytList[subDisplayIndex];
                            layoutData.OpqDataId = player.DynamicId;
                            main.LytUIMngr.SetActiveLayoutData(subDisplayIndex, layoutData);
                        }

                        CMN.ActiveLayout curLayoutData = main.LytUIMngr.ActiveLytList[subDisplayIndex];
                        curLayoutData.IsModified = true;
                        main.LytUIMngr.SetActiveLayoutData(subDisplayIndex, curLayoutData);
                    }
                }
            }
            else
            {
                // A new layout replaces the one in the current main window. The current layout is
                // removed first, then a layout with the trimmed name, an empty logical path and a
                // DYNAMIC grid is shown and recorded as a new history entry.
                MainWindow curMainWindow = ViewerUIUtilities.GetCurMainWindow();
                LayoutUIMngr mngr = curMainWindow.LytUIMngr;
                mngr.RemoveCurrentLayout();

                LYT.LYT_DynamicLayout layout = new LYT.LYT_DynamicLayout();
                layout.Name = controlTextBoxLayoutName.Text.Trim();
                layout.LogicalPath = new LYT.LYT_LogicalPath();
                layout.Grid.Type = GridType.DYNAMIC;
                layout.Grid.SetGridSize(layout.Grid.Type);
                layout.MatchFlag = controlRadioButtonMatchAll.IsChecked.GetValueOrDefault() &&
                    controlRadioButtonMatchAll.IsChecked != null ? DynamicLytCondType.ALL : DynamicLytCondType.SINGLE;
                layout.TimeoutFlag = controlCheckBoxTimeOut.IsChecked.GetValueOrDefault() &&
                    controlCheckBoxTimeOut.IsChecked != null;
                CloneRuleList(m_ruleList, layout);

                if (!String.IsNullOrEmpty(controlViewerEditSpinBoxDuration.controlTextBoxValue.Text))
                {
                    layout.Duration = Int32.Parse(controlViewerEditSpinBoxDuration.controlTextBoxValue.Text);
                }

                curMainWindow.LytUIMngr.SetNewEntryForHistoryFlag(true);
                mngr.SetHistoryClickedFlagForCurIdx(false);
                curMainWindow.LytUIMngr.ShowLayout(layout, curMainWindow.controlGridLayout);
            }
            // Setting DialogResult closes the modal dialog with a true result. Every validation
            // failure has already returned before this point.
            this.DialogResult = true;
        }

        private String GetDynamicPropertyValue(String value)
        {
            // Maps a property item's display text to the internal name stored in rules, using a
            // case-sensitive, culture-aware compare. Unknown text gives an empty string, and
            // DisplayDynamicPropertyValueWhenEdit is the reverse mapping.
            if (string.Compare(value, controlComboBoxItemTags001.Content.ToString()) == 0)
            {
                return "Tags";
            }
            else if (string.Compare(value, controlComboBoxItemStatus002.Content.ToString()) == 0)
            {
                return "Status";
            }
            else if (string.Compare(value, controlComboBoxItemEventType002.Content.ToString()) == 0)
            {
                return "Event Type";
            }
            else if (string.Compare(value, controlComboBoxItemEventPriority002.Content.ToString()) == 0)
            {
                return "Event Priority";
            }
            else if (string.Compare(value, controlComboBoxItemStorageServerGroup002.Content.ToString()) == 0)
            {
                return "Storage Server Group";
            }
            else
            {
                return String.Empty;
            }
        }

        private String DisplayDynamicPropertyValueWhenEdit(String value)
        {
            // Reverse of GetDynamicPropertyValue, used when loading rules for editing; an unknown
            // internal name gives empty text.
            if (string.Compare(value, "Tags") == 0)
            {
                return controlComboBoxItemTags001.Content.ToString();
            }
            else if (string.Compare(value, "Status") == 0)
            {
                return controlComboBoxItemStatus002.Content.ToString();
            }
            else if (string.Compare(value, "Event Type") == 0)
            {
                return controlComboBoxItemEventType002.Content.ToString();
            }
            else if (string.Compare(value, "Event Priority") == 0)
            {
                return controlComboBoxItemEventPriority002.Content.ToString();
            }
            else if (string.Compare(value, "Storage Server Group") == 0)
            {
                return controlComboBoxItemStorageServerGroup002.Content.ToString();
            }
            else
            {
                return String.Empty;
            }
        }

        private String DisplayDynamicOperatorValueWhenEdit(String value)
        {
            // Maps stored operator names to display text for editing; this is the reverse of
            // GetDynamicOperatorValue, and an unknown name gives empty text.
            if (string.Compare(value, "is") == 0)
            {
                return controlComboBoxItemIs003.Content.ToString();
            }
            else if (string.Compare(value, "isn't") == 0)
            {
                return controlComboBoxItemIsnt002.Content.ToString();
            }
            else if (string.Compare(value, "is equal or higher than") == 0)
            {
                return controlComboBoxItemEqualHigherThan002.Content.ToString();
            }
            else if (string.Compare(value, "is equal or lower than") == 0)
            {
                return controlComboBoxItemEqualLowerThan002.Content.ToString();
            }
            else
            {
                return String.Empty;
            }
        }

        private String GetDynamicOperatorValue(String value)
        {
            // Maps operator display text to the internal name stored in rules; unknown text gives
            // an empty string.
            if (string.Compare(value, controlComboBoxItemIs003.Content.ToString()) == 0)
            {
                return "is";
            }
            else if (string.Compare(value, controlComboBoxItemIsnt002.Content.ToString()) == 0)
            {
                return "isn't";
            }
            else if (string.Compare(value, controlComboBoxItemEqualHigherThan002.Content.ToString()) == 0)
            {
                return "is equal or higher than";
            }
            else if (string.Compare(value, controlComboBoxItemEqualLowerThan002.Content.ToString()) == 0)
            {
                return "is equal or lower than";
            }
            else
            {
                return String.Empty;
            }
        }

        public static NewDynamicLayout GetPropertiesInstance()
        {
            // Returns the open edit dialog, or null before one is built or after it closes. The
            // new-layout constructor never assigns it.
            return m_newDynamicLayoutProperties;
        }

        private String GetDynamicCriteriaValue(String value)
        {
            // Maps fixed criteria item text to internal names, checked in order so the first equal
            // item wins. Any other text, such as tag and server group names or the kept-over item,
            // is returned unchanged, which lets the edit constructor match those by text. Priority
            // names keep their "1. " style prefix, which OnOkClick strips when filling Info.
            if (String.Compare(value, controlComboBoxItemRecording002.Content.ToString()) == 0)
            {
                return "Recording";
            }
            else if (string.Compare(value, controlComboBoxItemMonitoring002.Content.ToString()) == 0)
            {
                return "Monitoring";
            }
            else if (string.Compare(value, controlComboBoxItemConnecting002.Content.ToString()) == 0)
            {
                return "Connecting";
            }
            else if (String.Compare(value, controlComboBoxItemIdle001.Content.ToString()) == 0)
            {
                return "Idle";
            }
            else if (string.Compare(value, controlComboBoxItemDisabled001.Content.ToString()) == 0)
            {
                return "Disabled";
            }
            else if (string.Compare(value, controlComboBoxItemError001.Content.ToString()) == 0)
            {
                return "Error";
            }
            else if (string.Compare(value, controlComboBoxItemUnlicensed001.Content.ToString()) == 0)
            {
                return "Unlicensed";
            }
            else if (String.Compare(value, controlComboBoxItemAllEvents001.Content.ToString()) == 0)
            {
                return "All events";
            }
            else if (string.Compare(value, controlComboBoxItemMotion001.Content.ToString()) == 0)
            {
                return "Motion";
            }
            else if (string.Compare(value, controlComboBoxItemSensor001.Content.ToString()) == 0)
            {
                return "Sensor";
            }
            else if (string.Compare(value, controlComboBoxItemVideoAnalytic001.Content.ToString()) == 0)
            {
                return "Intelligent Function";
            }
            else if (string.Compare(value, controlComboBoxItemAudioDetection001.Content.ToString()) == 0)
            {
                return "Volume Detection";
            }
            else if (string.Compare(value, ComboBoxItemScreamDetectionInNewDynamicLayout001.Content.ToString()) == 0)
            {
                return "Scream Detection";
            }
            else if (string.Compare(value, ComboBoxItemLinkedEventInNewDynamicLayout001.Content.ToString()) == 0)
            {
                return "Linked Event";
            }
            else if (String.Compare(value, controlComboBoxItemOperatorTriggeredEvent001.Content.ToString()) == 0)
            {
                return "Operator triggered event";
            }
            else if (string.Compare(value, controlComboBoxItemHighest001.Content.ToString()) == 0)
            {
                return "1. Highest";
            }
            else if (string.Compare(value, controlComboBoxItemHigh001.Content.ToString()) == 0)
            {
                return "2. High";
            }
            else if (string.Compare(value, controlComboBoxItemMedium001.Content.ToString()) == 0)
            {
                return "3. Medium";
            }
            else if (string.Compare(value, controlComboBoxItemLow001.Content.ToString()) == 0)
            {
                return "4. Low";
            }
            else if (string.Compare(value, controlComboBoxItemLowest001.Content.ToString()) == 0)
            {
                return "5. Lowest";
            }
            else
            {
                return value;
            }
        }

        private void OnUpClick(object sender, RoutedEventArgs e)
        {
            // Empty text does nothing. A numeric value steps up only from 1..59, so 59 becomes 60
            // while 60 shows MsgErrDurationOfTimeout. Non-numeric text shows MsgErrInvalidNumber
            // and refocuses the box, and Parse only runs after IsNumber accepts the text.
            if (controlViewerEditSpinBoxDuration.controlTextBoxValue != null && (!String.IsNullOrEmpty(controlViewerEditSpinBoxDuration.controlTextBoxValue.Text)))
            {
                if (ViewerUIUtilities.IsNumber(controlViewerEditSpinBoxDuration.controlTextBoxValue.Text))
                {

                    int value = Int32.Parse(controlViewerEditSpinBoxDuration.controlTextBoxValue.Text);
                    if (value >= DURATION_MIN_SECS &&
                        value < DURATION_MAX_SECS)
                    {
                        controlViewerEditSpinBoxDuration.controlTextBoxValue.Text = (value+1).ToString() ;
                    }
                    else
                    {
                        String errMsg = (string)Application.Current.FindResource("MsgErrDurationOfTimeout");
                        String caption = (string)Application.Current.FindResource("MsgProductName");
                        MessageBox.Show(errMsg, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    String errMsg = (string)Application.Current.FindResource("MsgErrInvalidNumber");
                    String caption = (string)Application.Current.FindResource("MsgProductName");
                    MessageBox.Show(errMsg, caption,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    controlViewerEditSpinBoxDuration.controlTextBoxValue.Focus();
                }
            }
        }

        private void OnDownClick(object sender, RoutedEventArgs e)
        {
            // Mirrors OnUpClick: a value steps down only from 2..60, so 2 becomes 1 while 1 shows
            // the duration error.
            if (controlViewerEditSpinBoxDuration.controlTextBoxValue != null && (!String.IsNullOrEmpty(controlViewerEditSpinBoxDuration.controlTextBoxValue.Text)))
            {
                if (ViewerUIUtilities.IsNumber(controlViewerEditSpinBoxDuration.controlTextBoxValue.Text))
                {
                    int value = Int32.Parse(controlViewerEditSpinBoxDuration.controlTextBoxValue.Text);
                    if ((value > DURATION_MIN_SECS) &&
                        (value <= DURATION_MAX_SECS))
                    {
                        controlViewerEditSpinBoxDuration.controlTextBoxValue.Text = (value-1).ToString() ;
                    }
                    else
                    {
                        String errMsg = (string)Application.Current.FindResource("MsgErrDurationOfTimeout");
                        String caption = (string)Application.Current.FindResource("MsgProductName");
                        MessageBox.Show(errMsg, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    String errMsg = (string)Application.Current.FindResource("MsgErrInvalidNumber");
                    String caption = (string)Application.Current.FindResource("MsgProductName");
                    MessageBox.Show(errMsg, caption,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    controlViewerEditSpinBoxDuration.controlTextBoxValue.Focus();
                }
            }
        }

        private void OnUnchecked(object sender, EventArgs e)
        {
            // Unchecking the timeout locks the spin box. Its text stays as it is until OnOkClick
            // replaces it with 15.
            UpdateSpinbox(false);
        }

        private void OnChecked(object sender, EventArgs e)
        {
            // Turning the timeout on makes the duration spin box editable again.
            UpdateSpinbox(true);
        }

        #region "Private Methods"

        /// <summary>
        /// Enables or disables the spinbox control.
        /// </summary>
        /// <param name="isEnabled">True to enable, False to disable.</param>
        private void UpdateSpinbox(bool isEnabled)
        {
            // Events that arrive before the window reports IsInitialized are ignored.
            if (this.IsInitialized)
            {
                controlViewerEditSpinBoxDuration.IsEnabled = isEnabled;
            }
        }

        /// <summary>
        /// Function to compare the dynamic layout.
        /// </summary>
        /// <param name="currentLayout"> Indicate the current dynamic layout to be checked. </param>
        /// <returns> True if the current rule is different from that in the parameter. Otherwise, it returns 
        /// false. </returns>
        public bool CheckRule(LYT.LYT_DynamicLayout currentLayout)
        {
            // Compares m_ruleList, which OnOkClick fills, with currentLayout, so the result
            // reflects the dialog only after OK has built the rules. The match type is derived the
            // same way as in OnOkClick, and any difference in it counts as a change.
            DynamicLytCondType condType = controlRadioButtonMatchAll.IsChecked.GetValueOrDefault() && controlRadioButtonMatchAll.IsChecked != null
                ? DynamicLytCondType.ALL : DynamicLytCondType.SINGLE;
                
            if (currentLayout.MatchFlag != condType)
            {
                return true;
            }
            
            // A different rule count means a change without comparing individual rules.
            if (currentLayout.RuleList.Count != m_ruleList.Count)
            {
                return true;
            }

            #region Compare the current dynamic layout with that in the parameter.
            // Both lists are copied into temporary layouts, so matched rules can be removed
            // without touching m_ruleList or the layout's own list.
            LYT.LYT_DynamicLayout tempLayoutFromDialog = new LYT.LYT_DynamicLayout();
            CloneRuleList(m_ruleList, tempLayoutFromDialog);
            LYT.LYT_DynamicLayout tempLayoutFromLayoutManager = new LYT.LYT_DynamicLayout();
            CloneRuleList(currentLayout.RuleList, tempLayoutFromLayoutManager);
            // Check whether between two layouts has same values or not.
            for (int i = 0; i < tempLayoutFromLayoutManager.RuleList.Count; i++)
            {
                // Each stored rule is paired with the first dialog rule that has the same property
                // and operator and the same criteria ignoring case. Both are removed, so each rule
                // pairs only once, and i steps back because the next stored rule has shifted into
                // slot i. Example: stored [Tags is A, Status is Idle] and dialog [Status is Idle,
                // Tags is a] pair off completely, giving false.
                DynamicLytRule ruleLytMngr = tempLayoutFromLayoutManager.RuleList[i];
                for (int j = 0; j < tempLayoutFromDialog.RuleList.Count; j++)
                {
                    DynamicLytRule ruleDialog = tempLayoutFromDialog.RuleList[j];
                    if (ruleLytMngr.Prop == ruleDialog.Prop &&
                        ruleLytMngr.Oper == ruleDialog.Oper &&
                        ruleLytMngr.Criteria.ToLower() == ruleDialog.Criteria.ToLower())
                    {
                        tempLayoutFromLayoutManager.RuleList.RemoveAt(i);
                        tempLayoutFromDialog.RuleList.RemoveAt(j);
                        i--;
                        break;
                    }
                }
            }
            // Check whether any rule of the layout manager's layout was left unmatched.
            if (tempLayoutFromLayoutManager.RuleList.Count != 0)
            {
                // With equal counts, any stored rule left over also leaves a dialog rule
                // unmatched, so checking one side is enough.
                return true;
            }
            #endregion
            return false;
        }

        /// <summary>
        /// logic for duplicating rule list from source to destination.
        /// </summary>
        /// <param name="ruleList">Rule list of dialog</param>
        /// <param name="dest">Layout to apply to LayoutManager objects.</param>
        public void CloneRuleList(Collection<DynamicLytRule> ruleList,LYT.LYT_DynamicLayout  dest)
        {
            // Replaces dest's rules with the entries of ruleList in the same order; ruleList
            // itself is not changed.
            dest.RuleList.Clear();

            foreach (DynamicLytRule sourceRule in ruleList)
            {
                dest.RuleList.Add(sourceRule);
            }
            VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "Rule list has been cloned.");
        }
        #endregion
        #endregion
        
        private void OnCmbCriteriaSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsInitialized)
            {
                ComboBox criteria = (ComboBox)sender;
                // Only picks made while the dropdown is open update m_selectedItemsList, swapping
                // the index captured at DropDownOpened for the new one. Selection changes made in
                // code happen with the dropdown closed, and the code that makes them maintains the
                // list itself.
                if (!criteria.IsDropDownOpen)
                {
                    return;
                }

                m_selectedItemsList.Remove(m_lastSelectedIndex);
                m_selectedItemsList.Add(criteria.SelectedIndex);
            }
        }

        /// <summary>
        /// It is called when mouse button has pressed to open dropdown list of criteria combobox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCmbCriteriaDropDownOpened(object sender, EventArgs e)
        {
            if (this.IsInitialized)
            {
                // Remembers the row's current criterion for the swap in
                // OnCmbCriteriaSelectionChanged, then hides criteria held by other rows, using the
                // row's property to pick the slice.
                m_lastSelectedIndex = ((ComboBox)sender).SelectedIndex;
                SetCriteriaComboBoxItemVisibility(m_selectedItemsList, (ComboBox)sender,
                    ((ComboBox)(((DockPanel)((ComboBox)sender).Parent).Children[PROPERTY_INDEX])).SelectedIndex);
            }
        }
        /// <summary>
        /// It is called when mouse button has pressed to open dropdown list of property combobox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCmbPropertyDropDownOpened(object sender, EventArgs e)
        {
            if (this.IsInitialized)
            {
                ComboBox cmbProperty = (ComboBox)sender;
                DockPanel parent = (DockPanel)cmbProperty.Parent;
                ComboBox cmbCriteria = (ComboBox)(parent.Children[CRITERIA_INDEX]);
                int index = 0;
                for (int i = 0; i < MAX_RULECOUNT; i++)
                {
                    if (parent == m_arrDockPanel[i])
                    {
                        index = i;
                        break;
                    }
                }

                // The row's criterion is released while the property dropdown is open, so a new
                // property can claim a fresh criterion; OnPropertyDropDownClosed records it again
                // if it is still missing. Properties with no free criterion are then hidden for
                // this row.
                m_selectedItemsList.Remove(cmbCriteria.SelectedIndex);

                SetPropertyComboBoxItemVisibility(index);
            }
        }

        /// <summary>
        /// Set the visibility of criteria combo box items according to the properties of each rule panels.
        /// </summary>
        /// <param name="selectedIndicesList">List of selected indices of criteria combo box item.</param>
        /// <param name="cmbControl">Criteria combo box control.</param>
        /// <param name="propertyIndex">Index of the currently selected property item.</param>
        private void SetCriteriaComboBoxItemVisibility(List<int> selectedIndicesList, ComboBox cmbControl, int propertyIndex)
        {
            if (this.IsInitialized)
            {
                // With nothing recorded, the method returns at once, leaving visibility and
                // m_firstItem as they were.
                if (selectedIndicesList.Count == 0)
                {
                    return;
                }
                // The slice per property is the same as in OnPropertySelectionChanged. An index
                // outside 0..4, such as -1, leaves start and end at 0, so only item 0 is examined.
                int start = 0;
                int end = 0;

                // Check the property value.
                switch (propertyIndex)
                {
                    case 0:     // Tags
                        start = TAGS_START;
                        end = m_tagsEnd - 1;
                        break;
                    case 1:     // Status
                        start = STATUS_START;
                        end = STATUS_END;
                        break;
                    case 2:     // Event Type
                        start = EVTYPE_START;
                        end = EVTYPE_END;
                        break;
                    case 3:     // Event Priority
                        start = EVTPRTY_START;
                        end = EVTPRTY_END;
                        break;
                    case 4:     // SSG
                        start = m_tagsEnd;
                        end = m_tagsEnd + (m_SSGListCount - 1);
                        break;
                }
                // Inside the slice, an item recorded for another row is collapsed, the box's own
                // selection stays visible even though it is recorded, and the first unrecorded
                // index becomes m_firstItem. Example: Status slice 0..6, list {0, 3}, box holding
                // 3: item 0 collapses, 3 stays visible, and m_firstItem is 1. Items outside the
                // slice are left untouched.
                m_firstItem = -1;

                for (int index = start; index <= end; index++)
                {
                    ComboBoxItem item = (ComboBoxItem)cmbControl.Items[index];
                    if (selectedIndicesList.Contains(index))
                    {
                        if (cmbControl.SelectedIndex != index)
                        {
                            item.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            item.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        item.Visibility = Visibility.Visible;
                        if (m_firstItem == -1)
                        {
                            m_firstItem = index;
                        }
                    }
                }
            }
        }

        private void SetPropertyComboBoxItemVisibility(int index)
        {
            // Collapses every property item except the row's current one, then shows again each
            // property whose criteria slice still has an index nobody has recorded. Example: with
            // two tags both held by other rows, Tags is hidden for this row. With no tags the Tags
            // slice is empty, so Tags stays hidden unless it is already selected.
            for (int count = 0; count < MAX_RULECOUNT; count++)
            {
                if (((ComboBox)(m_arrDockPanel[index].Children[PROPERTY_INDEX])).SelectedIndex != count)
                    ((ComboBoxItem)((ComboBox)(m_arrDockPanel[index].Children[PROPERTY_INDEX])).Items[count]).Visibility = Visibility.Collapsed;
            }

            for (int count = TAGS_START; count <= m_tagsEnd - 1; count++)
            {
                if (!m_selectedItemsList.Contains(count))
                {
                    ((ComboBoxItem)((ComboBox)(m_arrDockPanel[index].Children[PROPERTY_INDEX])).Items[OPT_START1]).Visibility = Visibility.Visible;
                    break;
                }
            }

            // Property items 1 to 4 are Status, Event Type, Event Priority and storage server
            // group, in the same order as the switch statements.
            for (int count = STATUS_START; count <= STATUS_END; count++)
            {
                if (!m_selectedItemsList.Contains(count))
                {
                    ((ComboBoxItem)((ComboBox)(m_arrDockPanel[index].Children[PROPERTY_INDEX])).Items[1]).Visibility = Visibility.Visible;
                    break;
                }
            }
            for (int count = EVTYPE_START; count <= EVTYPE_END; count++)
            {
                if (!m_selectedItemsList.Contains(count))
                {
                    ((ComboBoxItem)((ComboBox)(m_arrDockPanel[index].Children[PROPERTY_INDEX])).Items[2]).Visibility = Visibility.Visible;
                    break;
                }
            }
            for (int count = EVTPRTY_START; count <= EVTPRTY_END; count++)
            {
                if (!m_selectedItemsList.Contains(count))
                {
                    ((ComboBoxItem)((ComboBox)(m_arrDockPanel[index].Children[PROPERTY_INDEX])).Items[3]).Visibility = Visibility.Visible;
                    break;
                }
            }
            for (int count = m_tagsEnd; count <= m_tagsEnd + (m_SSGListCount - 1); count++)
            {
                if (!m_selectedItemsList.Contains(count))
                {
                    ((ComboBoxItem)((ComboBox)(m_arrDockPanel[index].Children[PROPERTY_INDEX])).Items[4]).Visibility = Visibility.Visible;
                    break;
                }
            }
        }
        /// <summary>
        /// It is called when mouse wheel is rotating on operator combobox control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOperatorPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ComboBox cmbplatform = sender as ComboBox;
            int delta;
            
            // A null e means the call comes from OnOperatorPreviewKeyDown. The direction then
            // comes from m_delta, and a blocked move is reported through m_isHandled instead of
            // e.Handled.
            if (null == e)
            {
                delta = m_delta;
            }
            else{
                delta = e.Delta;
            }
                if (cmbplatform != null)
                {
                    // A positive delta moves toward the previous item; zero or negative moves
                    // toward the next. The move is blocked only when the neighbour in that
                    // direction is collapsed, i.e. lies outside the shown operator slice. Example:
                    // Event Priority rows show items 2..4, so moving up from 2 finds item 1
                    // collapsed and is stopped.
                    if (delta > 0)
                    {
                        // If selection is moved to the bottom of control we don't change selection.
                        if (cmbplatform.SelectedIndex - 1 < 0)
                        {
                            return;
                        }

                        if (((ComboBoxItem)cmbplatform.Items[cmbplatform.SelectedIndex - 1]).Visibility == Visibility.Collapsed)
                        {
                            if (null == e)
                            {
                                m_isHandled = true;
                            }
                            else { 
                                e.Handled = true;
                            }
                        }
                    }
                    else
                    {
                        // If selection is moved to the top of control we don't change selection.
                        if (cmbplatform.SelectedIndex + 1 == cmbplatform.Items.Count)
                        {
                            return;
                        }

                        if (((ComboBoxItem)cmbplatform.Items[cmbplatform.SelectedIndex + 1]).Visibility == Visibility.Collapsed)
                        {
                            if (null == e)
                            {
                                m_isHandled = true;
                            }
                            else
                            {
                                e.Handled = true;
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// It is called when mouse wheel is rotating on criteria combobox control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCmbCriteriaPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ComboBox cmbplatform = sender as ComboBox;
            int delta;
            if (null == e)
            {
                delta = m_delta;
            }
            else
            {
                delta = e.Delta;
            }
            if (cmbplatform != null)
            {
                // A real wheel event is swallowed unless the selection box is highlighted, so the
                // wheel over an unhighlighted box changes nothing. Key-driven calls with a null e
                // skip this check.
                if (!cmbplatform.IsSelectionBoxHighlighted && null != e)
                {
                    e.Handled = true;
                    return;
                }
                DockPanel parent = (DockPanel)(cmbplatform.Parent);
                int index = 0;
                for (int i = 0; i < MAX_RULECOUNT; i++)
                {
                    if (parent == m_arrDockPanel[i])
                    {
                        index = i;
                        break;
                    }
                }

                // Slice bounds are set as in SetCriteriaComboBoxItemVisibility, which then runs so
                // collapsed items match the current list before any stepping.
                int start = 0;
                int end = 0;

                switch (((ComboBox)(m_arrDockPanel[index].Children[PROPERTY_INDEX])).SelectedIndex)
                {
                    case 0:     // Tags
                        start = TAGS_START;
                        end = m_tagsEnd - 1;
                        break;
                    case 1:     // Status
                        start = STATUS_START;
                        end = STATUS_END;
                        break;
                    case 2:     // Event Type
                        start = EVTYPE_START;
                        end = EVTYPE_END;
                        break;
                    case 3:     // Event Priority
                        start = EVTPRTY_START;
                        end = EVTPRTY_END;
                        break;
                    case 4:     // SSG
                        start = m_tagsEnd;
                        end = m_tagsEnd + (m_SSGListCount - 1);
                        break;
                }
                SetCriteriaComboBoxItemVisibility(m_selectedItemsList, cmbplatform, ((ComboBox)(((DockPanel)((ComboBox)sender).Parent).Children[PROPERTY_INDEX])).SelectedIndex);
                int curIndex = cmbplatform.SelectedIndex;
                // Moving up walks SelectedIndex back over collapsed items inside the slice. Once
                // the item before the current one is visible, curIndex is released, that item's
                // index is recorded unless it is already present, and the event is left unhandled.
                // Example: slice 0..6, box on 4, items 2 and 3 held elsewhere: the selection steps
                // to 3, then 2, item 1 is visible, so 4 is released and 1 recorded.
                if (delta > 0)
                {
                    while (cmbplatform.SelectedIndex >= start)
                    {
                        // Check if next item is between visible item.
                        if (cmbplatform.SelectedIndex - 1 >= start &&
                            ((ComboBoxItem)cmbplatform.Items[cmbplatform.SelectedIndex - 1]).Visibility !=
                                                                                                        Visibility.Collapsed)
                        {
                            m_selectedItemsList.Remove(curIndex);

                            if (m_selectedItemsList.Contains(cmbplatform.SelectedIndex - 1))
                            {
                                break;
                            }
                            else
                            {
                                m_selectedItemsList.Add(cmbplatform.SelectedIndex - 1);
                            }
                            return;
                        }
                        else
                        {
                            // When there is no visible item before the slice start, the selection
                            // returns to curIndex if it stopped on a collapsed item, and the move
                            // is blocked. Example: a box on 1 with item 0 taken steps to 0, finds
                            // nothing before it, and goes back to 1.
                            if (cmbplatform.SelectedIndex - 1 >= start)
                            {
                                cmbplatform.SelectedIndex = cmbplatform.SelectedIndex - 1;
                            }
                            else
                            {
                                if (((ComboBoxItem)cmbplatform.Items[cmbplatform.SelectedIndex]).Visibility ==
                                    Visibility.Collapsed)
                                {
                                    cmbplatform.SelectedIndex = curIndex;
                                }
                                if (null == e)
                                {
                                    m_isHandled = true;
                                }
                                else
                                {
                                    e.Handled = true;
                                }
                                return;
                            }
                        }
                    }
                }
                else if(delta < 0)
                {
                    // Moving down mirrors the branch above toward the slice end; a delta of zero
                    // does nothing.
                    while (cmbplatform.SelectedIndex <= end)
                    {
                        if (cmbplatform.SelectedIndex + 1 <= end && ((ComboBoxItem)cmbplatform.Items[cmbplatform.SelectedIndex + 1]).Visibility != Visibility.Collapsed)
                        {
                            m_selectedItemsList.Remove(curIndex);
                            if (m_selectedItemsList.Contains(cmbplatform.SelectedIndex + 1))
                            {
                                break;
                            }
                            else
                            {
                                m_selectedItemsList.Add(cmbplatform.SelectedIndex + 1);
                            }
                            return;
                        }
                        else
                        {
                            if (cmbplatform.SelectedIndex + 1 <= end)
                            {
                                cmbplatform.SelectedIndex = cmbplatform.SelectedIndex + 1;
                            }
                            else
                            {
                                if (((ComboBoxItem)cmbplatform.Items[cmbplatform.SelectedIndex]).Visibility ==
                                    Visibility.Collapsed)
                                {
                                    cmbplatform.SelectedIndex = curIndex;
                                }
                                if (null == e)
                                {
                                    m_isHandled = true;
                                }
                                else
                                {
                                    e.Handled = true;
                                }
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// It is called when mouse wheel is rotating on property combobox control..
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCmbPropertyPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ComboBox cmbplatform = sender as ComboBox;
            int delta;
            if (null == e)
            {
                delta = m_delta;
            }
            else{
                delta = e.Delta;
            }
                if (cmbplatform != null)
                {
                    // A wheel event is swallowed unless the selection box is highlighted.
                    if (!cmbplatform.IsSelectionBoxHighlighted)
                    {
                        e.Handled = true;
                        return;
                    }
                    // Property items span 0..4. Hidden items are refreshed first by
                    // SetPropertyComboBoxItemVisibility, so properties without a free criterion
                    // are skipped.
                    int start = 0;
                    int end = 4;
                    int curIndex = cmbplatform.SelectedIndex;
                    DockPanel parent = (DockPanel)(cmbplatform.Parent);
                    int index = 0;
                    for (int i = 0; i < MAX_RULECOUNT; i++)
                    {
                        if (parent == m_arrDockPanel[i])
                        {
                            index = i;
                            break;
                        }
                    }
                    SetPropertyComboBoxItemVisibility(index);

                    // Stepping works as in the criteria handler, except that a visible neighbour
                    // just ends the loop and lets the event through, without touching
                    // m_selectedItemsList. With no visible neighbour, the selection is restored to
                    // curIndex if needed and the move is blocked.
                    if (delta > 0)
                    {
                        while (cmbplatform.SelectedIndex >= start)
                        {
                            // Check if next item is between visible item.
                            if (cmbplatform.SelectedIndex - 1 >= start &&
                                     ((ComboBoxItem)cmbplatform.Items[cmbplatform.SelectedIndex - 1]).Visibility != 
                                                                                                Visibility.Collapsed)
                            {
                                break;
                            }
                            else
                            {
                                if (cmbplatform.SelectedIndex - 1 >= start)
                                {
                                    cmbplatform.SelectedIndex = cmbplatform.SelectedIndex - 1;
                                }
                                else
                                {
                                    if (((ComboBoxItem)cmbplatform.Items[cmbplatform.SelectedIndex]).Visibility == Visibility.Collapsed)
                                    {
                                        cmbplatform.SelectedIndex = curIndex;
                                    }
                                    if(null == e)
                                    {
                                        m_isHandled = true;
                                    }
                                    else
                                    {
                                        e.Handled = true;
                                    }
                                    return;
                                }
                            }
                        }
                    }
                    else if (delta < 0)
                    {
                        while (cmbplatform.SelectedIndex <= end)
                        {
                            if (cmbplatform.SelectedIndex + 1 <= end && ((ComboBoxItem)cmbplatform.Items[cmbplatform.SelectedIndex + 1]).Visibility != Visibility.Collapsed)
                            {
                                break;
                            }
                            else
                            {
                                if (cmbplatform.SelectedIndex + 1 <= end)
                                {
                                    cmbplatform.SelectedIndex = cmbplatform.SelectedIndex + 1;
                                }
                                else
                                {
                                    if (((ComboBoxItem)cmbplatform.Items[cmbplatform.SelectedIndex]).Visibility == Visibility.Collapsed)
                                    {
                                        cmbplatform.SelectedIndex = curIndex;
                                    }
                                    if (null == e)
                                    {
                                        m_isHandled = true;
                                    }
                                    else
                                    {
                                        e.Handled = true;
                                    }
                                    return;
                                }
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// It is called when the window is initialized and displayed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnContentRendered(object sender, EventArgs e)
        {
            // Only in edit mode does the first rule checkbox take focus once the window has
            // rendered.
            if (m_isEditDynamicLayout)
            {
                controlCheckBoxRuleSet1.Focus();
            }
        }
        private void OnLayoutNameChanged(object sender, RoutedEventArgs e)
        {
            // Every name change re-evaluates OK, which needs a name that is neither empty nor all
            // spaces.
            EnableDisableOKButton();
        }


        #region "gradual design approach"

        /// <summary>
        /// Enables or disables the OK button by
        /// checking general criteria.
        /// </summary>
        private void EnableDisableOKButton()
        {
            // OK is enabled only when at least one row is checked, every checked row has a
            // property, and the name is neither empty nor all spaces. Example: row 1 checked on
            // Tags with row 2 checked but no property keeps OK disabled. Operator and criteria
            // selections are not examined here.
            bool check = false;
            bool isSelectionInvalid = false;
            for (int index = 0; index < m_arrDockPanel.Length; index++)
            {
                CheckBox checkbox = (CheckBox)(m_arrDockPanel[index].Children[CHECKBOX_INDEX]);
                if (checkbox.IsChecked.Value)
                {
                    ComboBox property = (ComboBox)(m_arrDockPanel[index].Children[PROPERTY_INDEX]);
                    if (property.SelectedIndex != -1)
                    {
                        check = true;
                    }
                    else
                    {
                        isSelectionInvalid = true;
                    }
                }

            }

            controlButtonOk.IsEnabled = check && !isSelectionInvalid && !InputValidator.IsEmptyOrContainsAllSpaces(controlTextBoxLayoutName.Text);
        }

        #endregion
        private void OnPropertyPreviewKeyDown(object sender, KeyEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // While the dropdown is open, the combobox handles keys itself.
            if (comboBox != null && comboBox.IsDropDownOpen)
            {
                return;
            }
            // Key can be State, version depend on IME or Keyboard.
            Key key;
            // With an IME active, the pressed key is reported in ImeProcessedKey.
            if (e.Key == Key.ImeProcessed)
            {
                key = e.ImeProcessedKey;
            }
            else
            {
                key = e.Key;
            }

            // Up and Left act like a wheel turned up, toward the previous item; Down and Right act
            // like a wheel turned down.
            if (key == Key.Up || key == Key.Left)
            {
                m_delta = 1;
            }
            else if (key == Key.Down || key == Key.Right)
            {
                m_delta = -1;
            }
            else
            {
                // If key is not arrow then process focus action.
                if (e.Key != Key.Tab)
                {
                    // Other keys are swallowed so typing cannot jump the selection; Tab is let
                    // through so focus can still move.
                    e.Handled = true;
                }
                return;
            }

            // The wheel handler runs with a null event, reads m_delta and reports through
            // m_isHandled. The flag is then reset so the next key starts clear, and an arrow left
            // unhandled reaches the combobox's own navigation.
            OnCmbPropertyPreviewMouseWheel(sender, null);
            e.Handled = m_isHandled;
            m_isHandled = false;
        }

        private void OnOperatorPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key can be State, version depend on IME or Keyboard.
            Key key;
            // Same key mapping as OnPropertyPreviewKeyDown, but this handler has no open-dropdown
            // check, so it also acts while the operator list is open.
            if (e.Key == Key.ImeProcessed)
            {
                key = e.ImeProcessedKey;
            }
            else
            {
                key = e.Key;
            }

            if (key == Key.Up || key == Key.Left)
            {
                m_delta = 1;
            }
            else if (key == Key.Down || key == Key.Right)
            {
                m_delta = -1;
            }
            else
            {
                // If key is not arrow then process focus action.
                if (e.Key != Key.Tab)
                {
                    e.Handled = true;
                }
                return;
            }

            OnOperatorPreviewMouseWheel(sender, null);
            e.Handled = m_isHandled;
            m_isHandled = false;
        }

        private void OnCriteriaPreviewKeyDown(object sender, KeyEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // Same handling as OnPropertyPreviewKeyDown, routed to the criteria wheel handler,
            // which also keeps m_selectedItemsList up to date.
            if (comboBox != null && comboBox.IsDropDownOpen)
            {
                return;
            }
            // Key can be State, version depend on IME or Keyboard.
            Key key;
            if (e.Key == Key.ImeProcessed)
            {
                key = e.ImeProcessedKey;
            }
            else
            {
                key = e.Key;
            }

            if (key == Key.Up || key == Key.Left)
            {
                m_delta = 1;
            }
            else if (key == Key.Down || key == Key.Right)
            {
                m_delta = -1;
            }
            else
            {
                // If key is not arrow then process focus action.
                if (e.Key != Key.Tab)
                {
                    e.Handled = true;
                }
                return;
            }

            OnCmbCriteriaPreviewMouseWheel(sender, null);
            e.Handled = m_isHandled;
            m_isHandled = false;
        }

        private void OnCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            DockPanel parentPanel = checkbox.Parent as DockPanel;
            ComboBox control;
            // Runs for real check changes and for the resyncs other methods trigger with a null
            // event; only the sender's state is used.
            bool check = checkbox.IsChecked.Value;

            // Children 1 to 3 are the three comboboxes. When the row is checked, each is enabled
            // in order up to and including the first one with no selection, so a freshly checked
            // row enables only its property box; operator and criteria follow on the resync after
            // a property is picked. When unchecked, all three are disabled and cleared, and the
            // criterion's index is released before its selection is lost.
            for (int index = 1; index < parentPanel.Children.Count; index++)
            {
                control = parentPanel.Children[index] as ComboBox;
                control.IsEnabled = check;
                if (check)
                {
                    if (control.SelectedIndex != -1)
                    {
                        continue;
                    }
                    break;
                }
                else
                {
                    if (index == CRITERIA_INDEX)
                    {
                        m_selectedItemsList.Remove(control.SelectedIndex);
                    }
                    control.SelectedIndex = -1;
                }
            }
            // OK is re-evaluated after every change to a row.
            EnableDisableOKButton();
        }

        private void SetRuleSettings(int count)
        {
            // Resets rows count..4: each criterion is cleared, then OnCheckBoxChecked brings the
            // combos in line with the row's checkbox. A negative count, or one of MAX_RULECOUNT or
            // more, changes nothing.
            if (count < MAX_RULECOUNT && count >= 0)
            {
                for (int index = count; index < m_arrDockPanel.Length; index++)
                {
                    ComboBox criteriaControl = (ComboBox)((DockPanel)m_arrDockPanel[index]).Children[CRITERIA_INDEX];
                    criteriaControl.SelectedIndex = -1;

                    CheckBox checkbox = (CheckBox)((DockPanel)m_arrDockPanel[index]).Children[CHECKBOX_INDEX];
                    OnCheckBoxChecked(checkbox, null);
                }
            }
        }

        private void OnPropertyDropDownClosed(object sender, EventArgs e)
        {
            ComboBox cmbProperty = sender as ComboBox;
            DockPanel parent = cmbProperty.Parent as DockPanel;
            CheckBox checkbox = (CheckBox)parent.Children[CHECKBOX_INDEX];
            ComboBox cmbCriteria = (ComboBox)parent.Children[CRITERIA_INDEX];
            // Records the criterion released in OnCmbPropertyDropDownOpened again if it is absent,
            // which covers a dropdown closed without a change. It then re-syncs the row and OK.
            if (!m_selectedItemsList.Contains(cmbCriteria.SelectedIndex))
            {
                m_selectedItemsList.Add(cmbCriteria.SelectedIndex);
            }
            OnCheckBoxChecked(checkbox, null);
        }

        /// <summary>
        /// The OnDurationTextChanged event handles the event when the user changes the contect of the TextBox 
        /// control, which contained inside the EditSpinBox custom control.
        /// </summary>
        /// <param name="sender"> The object where the event handler is attached. </param>
        /// <param name="e"> The event data. </param>
        private void OnDurationTextChanged(object sender, TextChangedEventArgs e)
        {
            EditSpinBox spinBox = sender as EditSpinBox;
            if (spinBox != null)
            {
                TextBox txtBox = spinBox.controlTextBoxValue;
                if (txtBox != null)
                {
                    // Allow at most two digits
                    if (txtBox.Text.Length > 2)
                    {
                        // A third character rolls the text back to the last accepted value and
                        // caret. For example, "45" plus a typed 6 returns to "45"; accepted text
                        // is saved for the next rollback.
                        txtBox.Text = m_oldDuration;
                        txtBox.CaretIndex = m_oldDurationCaretIdx;
                    }
                    else
                    {
                        m_oldDuration = txtBox.Text;
                    }
                }
            }
        }

        /// <summary>
        /// The OnGotFocus event is called when the user starts to edit the text box that showing the
        /// layout name, by using the keyboard.
        /// </summary>
        /// <param name="sender"> The object where the event handler is attached. </param>
        /// <param name="e"> The event data. </param>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox != null)
            {
                // Selecting all the text on focus lets typing replace it in one go.
                txtBox.SelectAll();
            }
        }

        /// <summary>
        /// The OnClosed event handles the event when the Dynamic Layout property dialog is being closed.
        /// </summary>
        /// <param name="sender"> The object where the event handler is attached. </param>
        /// <param name="e"> The event data. </param>
        private void OnClosed(object sender, EventArgs e)
        {
            // Release dialog instance.
            m_newDynamicLayoutProperties = null;
        }

        /// <summary>
        /// The OnDurationSelectionChanged event handles the event when the user changes the selection in the
        /// TextBox control, which contained inside the EditSpinBox custom control.
        /// </summary>
        /// <param name="sender"> The object where the event handler is attached. </param>
        /// <param name="e"> The event data. </param>
        private void OnDurationSelectionChanged(object sender, RoutedEventArgs e)
        {
            EditSpinBox spinBox = sender as EditSpinBox;
            if (spinBox != null)
            {
                TextBox txtBox = spinBox.controlTextBoxValue;
                if (txtBox != null)
                {
                    // The caret tracked here is what OnDurationTextChanged restores after
                    // rejecting an over-long edit.
                    m_oldDurationCaretIdx = txtBox.CaretIndex;
                }
            }
        }
    }
}
