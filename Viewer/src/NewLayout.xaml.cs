/*
 * Runs a modal dialog that either creates a new static layout or edits the name, background and
 * playback options of an existing one. The parameterless constructor starts from an empty layout,
 * while the three-argument constructor locates the existing layout and fills the controls from it.
 * Item 0 of the background combo box means no background, and items from index 1 follow the
 * background manager's ActiveBkgdList, so list entry i sits at combo index i + 1. Browse and the
 * radio-button handler only stage choices in fields; OnOkClick writes them to m_lytStatic, updates
 * the background history and shows or marks the layout, in that order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Win32;
using System.IO;
using System.Windows.Media.Imaging;
using Viewer.Interfaces;
using CMN = ViewerComm.CMN;

namespace Viewer
{
    public sealed partial class NewLayout : Window, IModalProperty, IComponentConnector
    {
        /// <summary>
        /// Filter string for OpenFileDialog, made of alternating description|pattern pairs: one
        /// entry for bitmap files and one for JPEG files.
        /// </summary>
        private const String FILE_FILTER = "BMP (*.bmp, *.rle, *.dib)|*.bmp; *.rle; *.dib" 
                                         + "|JPEG (*.jpg, *.jpeg, *.jpe)|*.jpg; *.jpeg; *.jpe";
        /// <summary>
        /// Cap on history entries kept in the combo box; the "none" item at index 0 is extra to it.
        /// </summary>
        private const int MAX_BKGD_ITEMS = 5;

        LYT.LYT_LogicalPath m_logicalPath;
        /// <summary>
        /// Set only by the three-argument constructor and cleared in OnClosed, so
        /// GetPropertiesInstance returns null while no properties dialog is open.
        /// </summary>
        private static NewLayout m_newLayoutProperties;
        /// <summary>
        /// Full path of a file picked with Browse that OnOkClick has not yet applied; empty or null
        /// means the combo selection decides the background.
        /// </summary>
        private string m_bkgdFullPath;
        /// <summary>
        /// Physical name of the layout's background when it was already saved at open time; exposed
        /// through PrevBkgdName.
        /// </summary>
        private string m_prevBkgdName;
        /// <summary>
        /// Combo index that a Browse choice relabels in place; -1 means none, and it is reset to -1
        /// after each use.
        /// </summary>
        private int m_selIndex;
        /// <summary>
        /// Combo index of a background that came with the opened layout but was not yet in the
        /// history list; -1 when no such item is shown.
        /// </summary>
        private int m_savedBkgdIndex;
        /// <summary>
        /// True for the properties constructor (editing an existing layout); false for a new
        /// layout, which OnOkClick then shows in the main window.
        /// </summary>
        private bool m_isProperties;
        private bool m_isEditbyOrganiseLayoutDialog;
        /// <summary>
        /// Playback choice staged by OnSelectSaveOption and copied into the layout on OK.
        /// </summary>
        private CMN.PlaybackType m_SelectedPlaybackOption;
        /// <summary>
        /// Start time staged for video windows. It is today at midnight for live/playhead and a
        /// time of day on 1 January of year 1 for the start-at options.
        /// </summary>
        private DateTime m_StartTime;
        private LYT.LYT_StaticLayout m_lytStatic;

        /// <summary>
        /// Result of the last image check in OnOkClick; callers read it through IsImageSupported
        /// after the dialog closes.
        /// </summary>
        private bool m_isImageSupported;

        #region Interface Implementation
        bool IModalProperty.IsModal()
        {
            return (true);
        }
        #endregion

        #region Constructors/destructors

        public NewLayout()
            : base()
        {
            this.InitializeComponent();

            // A fresh static layout receives everything the user enters; m_isProperties stays
            // false, so OK will show it as a new layout.
            m_lytStatic = new LYT.LYT_StaticLayout();
            InitializeBackgroundComboBox();
            
            // Index 0 is the "none" entry added first by InitializeBackgroundComboBox.
            controlComboBoxBackground.SelectedIndex = 0;
            m_selIndex = -1;
            m_savedBkgdIndex = -1;

            m_SelectedPlaybackOption = CMN.PlaybackType.ShowLive;
            // Default start time is today at 00:00:00, the same value OnOkClick stores for the
            // live and playhead options.
            m_StartTime = new DateTime(DateTime.Today.Year,
                                       DateTime.Today.Month,
                                       DateTime.Today.Day,
                                       0, 0, 0);         
        }

        /// <summary>
        /// Builds the dialog for an existing layout named lytName under logicalPath.
        /// isEditbyOrganise stops OK from marking the displayed layout as modified.
        /// </summary>
        public NewLayout(String lytName, LYT.LYT_LogicalPath logicalPath, 
                         bool isEditbyOrganise)
            : base()
        {
            this.InitializeComponent();
            m_isEditbyOrganiseLayoutDialog = isEditbyOrganise;
            m_isProperties = true;
            m_selIndex = -1;
            m_savedBkgdIndex = -1;
            m_logicalPath = logicalPath;

            InitializeBackgroundComboBox();
            
            // Do not allow user to change the layout name of opened layout
            controlTextBoxLayoutName.IsEnabled = false;

            // Get the current layout         
            if (LYT.LYT_LogicalPath.IsNullOrEmpty(logicalPath))
            {
                // With no logical path, the layout comes from the main window's active list at its
                // current index; the "as" cast leaves null if that entry is not a static layout.
                int idx = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentIndex();
                m_lytStatic = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.
                                                    ActiveLytList[idx].Layout 
                              as LYT.LYT_StaticLayout;
            }
            // Reached when a path was given or the cast failed. The current layout data is reused
            // only if both name and path match; otherwise the layout manager loads the layout by
            // name and path.
            if (m_lytStatic == null)
            {
                if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurLayoutData().Layout.
                                            Name == lytName &&
                    ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurLayoutData().Layout.
                                            LogicalPath == logicalPath)
                {
                    m_lytStatic = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.
                                                    GetCurLayoutData().Layout
                                  as LYT.LYT_StaticLayout;
                }
                else
                {
                    m_lytStatic = ((App)Application.Current).LytMngr.
                                                GetLayoutInfo(lytName, logicalPath) 
                                  as LYT.LYT_StaticLayout;
                }
            }

            if (m_lytStatic != null)
            {
                controlTextBoxLayoutName.Text = m_lytStatic.Name;

                // Only a background that is already saved is recorded as the previous one.
                if (m_lytStatic.Background.IsSaved == true)
                {
                    m_prevBkgdName = m_lytStatic.Background.PhysicalName;
                }

                // The radio buttons and spin boxes are set from the stored playback option;
                // m_SelectedPlaybackOption itself is changed only in OnSelectSaveOption.
                SetPlaybackOptionControls(m_lytStatic);

                // Set the selected index and check whether the background is valid
                int index = ((App)Application.Current).BkgdMngr.
                                        FindBackgroundInList(m_lytStatic.Background.Name, 
                                                                 m_lytStatic.Background.
                                                                    PhysicalPath);
                // A background found in history at list position n is shown at combo index n + 1;
                // for example list index 2 selects item 3.
                if (index != -1)
                {
                    controlComboBoxBackground.SelectedIndex = index + 1;
                }
                else if (!String.IsNullOrEmpty(m_lytStatic.Background.Name))
                {
                    // Show loaded but not saved background.                   
                    if (controlComboBoxBackground.Items.Count > MAX_BKGD_ITEMS)
                    {
                        // Before inserting the layout's own background, the last combo item is
                        // dropped when there are more than MAX_BKGD_ITEMS items, which bounds the
                        // list length.
                        controlComboBoxBackground.Items.RemoveAt(controlComboBoxBackground.Items.Count - 1);
                    }

                    ((App)Application.Current).BkgdMngr.
                        AddBkgdToList(m_lytStatic.Background.PhysicalPath);

                    ComboBoxItem comboboxItem = new ComboBoxItem();
                    comboboxItem.Content = m_lytStatic.Background.Name;
                    // The background is inserted just below "none" and selected. Its position is
                    // kept in m_savedBkgdIndex so Browse or OK can remove it when another
                    // background replaces it.
                    controlComboBoxBackground.Items.Insert(1, comboboxItem);
                    controlComboBoxBackground.SelectedIndex = 1;

                    m_savedBkgdIndex = controlComboBoxBackground.SelectedIndex;
                }
                else
                {
                    // The layout has no background name, so "none" is selected.
                    controlComboBoxBackground.SelectedIndex = 0;
                }
            }
            else
            {
                controlComboBoxBackground.SelectedIndex = 0;
            }

            // A layout whose root is a shared server (non-empty root, not personal) is shown
            // read-only when the user lacks edit permission on that server. All editable controls
            // and OK are disabled.
            string serverName = logicalPath.GetRootName();
            if (!String.IsNullOrEmpty(serverName) &&
                VIO.VIO_DirectoryMngr.IsPersonalServer(logicalPath) == false &&
                ViewerUIUtilities.HasPermissionToEditSharedLyt(serverName) == false)
            {
                controlLabelLayoutName.IsEnabled = false;
                controlTextBoxLayoutName.IsEnabled = false;

                controlLabelBackground.IsEnabled = false;
                controlComboBoxBackground.IsEnabled = false;
                controlButtonBrowse.IsEnabled = false;

                controlGroupBoxPlaybackOptions.IsEnabled = false;

                controlButtonOk.IsEnabled = false;
            }
            // Registered as the properties instance only after setup is complete; OnClosed clears
            // it.
            m_newLayoutProperties = this;
        }

        /// <summary>
        /// Fills the combo in the order the index mapping depends on: the localized "none" item
        /// first, then one item per active background in list order.
        /// </summary>
        private void InitializeBackgroundComboBox()
        {
            // Populate the background combo box
            AddBackgroundItem(Application.Current.
                 FindResource("MsgNoneBackgroundItem").ToString());

            for (int i = 0; i < ((App)Application.Current).BkgdMngr.ActiveBkgdList.Count; i++)
            {
                AddBackgroundItem(((App)Application.Current).BkgdMngr.ActiveBkgdList[i].LogicalName);
            }
        }

        /// <summary>
        /// Shows a layout's playback option. Both time spin boxes start disabled, and only the one
        /// matching StartAtTime or StartAtOffset is re-enabled. The method does nothing for a null
        /// layout or if either spin box does not yet exist.
        /// </summary>
        void SetPlaybackOptionControls(LYT.LYT_StaticLayout currentStatLayout)
        {
            if (currentStatLayout != null)
            {
                if (controlViewerTimeEditSpinBoxPlayheadPosition == null
                    || controlViewerTimeEditSpinBoxOffsetPosition == null)
                {
                    return;
                }

                controlViewerTimeEditSpinBoxPlayheadPosition.IsEnabled = false;
                controlViewerTimeEditSpinBoxOffsetPosition.IsEnabled = false;

                switch(currentStatLayout.PlaybackOption)
                {
                    case CMN.PlaybackType.ShowLive:
                        controlRadioButtonShowLiveOption.IsChecked = true;
                        break;

                    case CMN.PlaybackType.Playhead:
                        controlRadioButtonPlayheadOption.IsChecked = true;
                        break;

                    case CMN.PlaybackType.StartAtTime:
                        // The stored time is written into the spin box before its radio button is
                        // checked, so anything that reads the box on the check sees the layout's
                        // time.
                        SetTimeSpinBoxValue(controlViewerTimeEditSpinBoxPlayheadPosition,
                                            currentStatLayout.StartTimeForVideoWindows);
                        controlViewerTimeEditSpinBoxPlayheadPosition.IsEnabled = true;                        
                 
                        controlRadioButtonStartAtTimeOption.IsChecked = true;
                        break;
                            
                    case CMN.PlaybackType.StartAtOffset:
                        SetTimeSpinBoxValue(controlViewerTimeEditSpinBoxOffsetPosition,
                                            currentStatLayout.StartTimeForVideoWindows);
                        controlViewerTimeEditSpinBoxOffsetPosition.IsEnabled = true;
                        controlRadioButtonStartAtOffsetOption.IsChecked = true;  
                        break;

                    // Any other option leaves every radio button as it is.
                    default:
                        break;
                }
            }
        }              
        #endregion Constructors/destructors

        #region Controls Event Handlers

        private void SetControlsState(bool isEnabled)
        {
            controlLabelBackground.IsEnabled = isEnabled;
            controlComboBoxBackground.IsEnabled = isEnabled;
            controlButtonBrowse.IsEnabled = isEnabled;

            controlLabelOpenedLayout.IsEnabled = isEnabled;
            controlRadioButtonPlayheadOption.IsEnabled = isEnabled;
            controlRadioButtonStartAtTimeOption.IsEnabled = isEnabled;
            controlLabelStartTime.IsEnabled = isEnabled;
            controlViewerTimeEditSpinBoxPlayheadPosition.IsEnabled = isEnabled;
            controlRadioButtonStartAtOffsetOption.IsEnabled = isEnabled;
            controlLabelOffset.IsEnabled = isEnabled;
            controlViewerTimeEditSpinBoxOffsetPosition.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Set the time of the TimeEditSpinBox from the given DateTime value.
        /// </summary>
        /// <param name="targetSpinBox">Target TimeEditSpinBox.</param>
        /// <param name="time">DateTime field value to assign to the TimeEditSpinBox.</param>
        private void SetTimeSpinBoxValue(TimeEditSpinBox targetSpinBox, DateTime time)
        {
            // Each part is written as two digits, for example 9:05:07 becomes "09", "05", "07".
            // The date part of time is ignored.
            if (targetSpinBox != null)
            {
                targetSpinBox.controlTextBoxHour.Text = time.Hour.ToString("00");
                targetSpinBox.controlTextBoxMinute.Text = time.Minute.ToString("00");
                targetSpinBox.controlTextBoxSeconds.Text = time.Second.ToString("00");
            }
        }

        /// <summary>
        /// Reads hours, minutes and seconds from a spin box into time, dated 1 January of year 1.
        /// When any part is not a number, time keeps its previous value.
        /// </summary>
        private void GetTimeSpinBoxValue(TimeEditSpinBox targetSpinBox, 
                                         ref DateTime time)
        {
            if (targetSpinBox != null)
            {
                String hour = targetSpinBox.controlTextBoxHour.Text;
                String min = targetSpinBox.controlTextBoxMinute.Text;
                String sec = targetSpinBox.controlTextBoxSeconds.Text;
                if (ViewerUIUtilities.IsNumber(hour) && ViewerUIUtilities.IsNumber(min) &&
                    ViewerUIUtilities.IsNumber(sec))
                {
                    time = new DateTime(1, 1, 1, int.Parse(hour), int.Parse(min), int.Parse(sec));
                }
            }
        }

        /// <summary>
        /// Appends to the end of the combo, so call order fixes the index mapping; this does not
        /// touch the background manager's list.
        /// </summary>
        public void AddBackgroundItem(String name)
        {
            ComboBoxItem newItem = new ComboBoxItem();
            newItem.Content = name;
            this.controlComboBoxBackground.Items.Add(newItem);
        }

        /// <summary>
        /// Get the singleton instance of the current modeless Layout Properties dialog
        /// </summary>
        /// <returns>Current modeless instance</returns>
        public static NewLayout GetPropertiesInstance()
        {
            return m_newLayoutProperties;
        }

        /// <summary>
        /// Stages a background file from an open-file dialog without changing the layout. The file
        /// is applied only when OK is pressed.
        /// </summary>
        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();

            openDlg.Title = Application.Current.FindResource(
                "MsgAddBackground").ToString();
            openDlg.Filter = NewLayout.FILE_FILTER;
            
            if (openDlg.ShowDialog() == true)
            {
                if (String.IsNullOrEmpty(openDlg.FileName) == false)
                {
                    // Create the new item
                    FileInfo fi = new FileInfo(openDlg.FileName);
                    // A file already in history is matched by file name and full path; a hit
                    // selects its existing combo item instead of adding a new one.
                    int index = ((App)Application.Current).BkgdMngr.
                        FindBackgroundInList(fi.Name, openDlg.FileName);
                    if (index != -1)
                    {
                        // Any unsaved background that came with the layout is removed before its
                        // replacement is selected.
                        if (this.m_savedBkgdIndex != -1)
                        {
                            RemoveLoadedBkgd();
                        }

                        m_selIndex = -1;
                        controlComboBoxBackground.SelectedIndex = index + 1;
                        // Cleared so OnOkClick takes the history-selection branch for this choice.
                        m_bkgdFullPath = String.Empty;
                    }                        
                    else if (m_selIndex != -1)
                    {
                        //scenario: user opened layout then selected a different background
                        // Replace the text of the currently selected item
                        ComboBoxItem newItem = (ComboBoxItem)controlComboBoxBackground.Items.GetItemAt(m_selIndex);
                        // Relabels the combo item at m_selIndex with the file name and stages the
                        // full path for OK.
                        newItem.Content = fi.Name;
                        m_bkgdFullPath = openDlg.FileName;
                    }
                    else
                    {
                        if (this.m_savedBkgdIndex != -1)
                        {
                            RemoveLoadedBkgd();
                        }

                        ComboBoxItem newItem = new ComboBoxItem();
                        newItem.Content = fi.Name;
                        // A new file: the path is staged and the combo shows its name, for example
                        // "C:\pics\map.jpg" shows "map.jpg".
                        m_bkgdFullPath = openDlg.FileName;
                        controlComboBoxBackground.Text = newItem.Content.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the combo item at m_savedBkgdIndex and forgets it; callers check that the index
        /// is not -1 first.
        /// </summary>
        private void RemoveLoadedBkgd()
        {
            controlComboBoxBackground.Items.RemoveAt(this.m_savedBkgdIndex);
            m_savedBkgdIndex = -1;
        }

        /// <summary>
        /// Applies the staged choices to m_lytStatic, then either shows the new layout or marks the
        /// shown layout as modified, and closes with DialogResult true. The background is chosen by
        /// the first matching case: "none" selected, a browsed file staged, or a history item
        /// selected.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Save the changes to the current background
            m_lytStatic.Name = controlTextBoxLayoutName.Text.Trim();

            // Reset to true on every OK; only the browsed-file branch can set it false.
            m_isImageSupported = true;

            // Index 0 is "none", so both the name and the path are cleared.
            if (controlComboBoxBackground.SelectedIndex == 0)
            {
                m_lytStatic.Background.Name = String.Empty;
                m_lytStatic.Background.PhysicalPath = String.Empty;
            }
            else if (!String.IsNullOrEmpty(m_bkgdFullPath))
            {
                // If the file is missing, the image is marked unsupported and the layout keeps its
                // previous background.
                try
                {
                    // Check if supported by the framework.
                    Stream filestream = new FileStream(m_bkgdFullPath, FileMode.Open, 
                                                       FileAccess.Read, FileShare.Read);

                    MemoryStream memstream = null;
                    // The file is copied into memory and closed before decoding, so the file
                    // handle is released whether or not decoding succeeds.
                    if (filestream != null)
                    {
                        memstream = VIO.VIO_ViewerIOUtilities.ConvertStreamToMemStream(filestream);
                        filestream.Close();
                    }

                    if (memstream != null)
                    {
                        try
                        {
                            memstream.Seek(0, SeekOrigin.Begin);
                            // A decoder is created only to test the format; the decoded image is
                            // discarded. NotSupportedException marks the file unsupported.
                            BitmapDecoder.Create(memstream, BitmapCreateOptions.PreservePixelFormat,
                                                 BitmapCacheOption.Default);
                        }
                        catch (NotSupportedException)
                        {
                            m_isImageSupported = false;
                        }
                        finally
                        {
                            memstream.Close();
                        }
                    }
                    else
                    {
                        m_isImageSupported = false;
                    }

                    // Only a supported image replaces the background. An unsupported one leaves
                    // the layout's previous background name and path.
                    if (this.m_isImageSupported == true)
                    {
                        // Get the name only without path
                        int lastSeparatorIndex = m_bkgdFullPath.LastIndexOf(Path.DirectorySeparatorChar);
                        if (lastSeparatorIndex > -1)
                        {
                            // Takes the text after the last separator, for example "C:\bk\a.bmp"
                            // gives "a.bmp". With no separator, Name keeps its old value while
                            // PhysicalPath still changes.
                            m_lytStatic.Background.Name = m_bkgdFullPath.Substring(lastSeparatorIndex + 1,
                                m_bkgdFullPath.Length - lastSeparatorIndex - 1);
                        }
                        m_lytStatic.Background.PhysicalPath = m_bkgdFullPath;

                        // Adds the file to the history and clears m_bkgdFullPath and m_selIndex.
                        AddToBkgdHistory();
                    }
                }
                catch (FileNotFoundException)
                {
                    m_isImageSupported = false;
                }
            }
            else
            {
                // A layout's unsaved background item is removed only when the user selected
                // something else.
                if (m_savedBkgdIndex != controlComboBoxBackground.SelectedIndex && m_savedBkgdIndex != -1)
                {
                    RemoveLoadedBkgd();
                }

                int backgroundIndex = controlComboBoxBackground.SelectedIndex; // Save the current combo box index
                // diff is the number of combo items that do not come from the history list: 1 for
                // "none", plus 1 while an unsaved background item remains. Only indexes at or past
                // diff are history entries.
                int diff = controlComboBoxBackground.Items.Count - ((App)Application.Current).BkgdMngr.ActiveBkgdList.Count;
                // Example: 4 items and 3 history entries give diff 1. Selecting index 2 moves that
                // item to index 1, uses ActiveBkgdList[1] for the layout, and moves that entry to
                // the top of the list.
                if (backgroundIndex >= diff)
                {
                    // If selected item is from the recently used, put it on top of the list
                    ComboBoxItem selectedComboItem = (ComboBoxItem)controlComboBoxBackground.Items.GetItemAt(backgroundIndex);

                    // Remove it and re-insert at the top of the list
                    controlComboBoxBackground.Items.RemoveAt(backgroundIndex);
                    controlComboBoxBackground.Items.Insert(1, selectedComboItem);
                    controlComboBoxBackground.SelectedIndex = 1;

                    // The name and path are read before PutToTopOfActiveList reorders the list,
                    // while backgroundIndex - 1 still points at the chosen entry.
                    m_lytStatic.Background.Name = ((App)Application.Current).BkgdMngr.ActiveBkgdList[backgroundIndex - 1].LogicalName;
                    m_lytStatic.Background.PhysicalPath = ((App)Application.Current).BkgdMngr.ActiveBkgdList[backgroundIndex - 1].PhysicalPath;

                    // Push it to the top of the list
                    ((App)Application.Current).BkgdMngr.PutToTopOfActiveList(backgroundIndex - 1);
                }
            }
            // Every OK marks the background as unsaved, whichever branch ran.
            m_lytStatic.Background.IsSaved = false;

            m_lytStatic.PlaybackOption = m_SelectedPlaybackOption;
            // Only the start-at options take a time from a spin box. If the box holds non-numbers,
            // the value staged by OnSelectSaveOption is kept.
            if (m_SelectedPlaybackOption == CMN.PlaybackType.StartAtTime)
            {
                GetTimeSpinBoxValue(controlViewerTimeEditSpinBoxPlayheadPosition, ref m_StartTime);
            }
            else if (m_SelectedPlaybackOption == CMN.PlaybackType.StartAtOffset)
            {
                GetTimeSpinBoxValue(controlViewerTimeEditSpinBoxOffsetPosition, ref m_StartTime);
            }
            else
            {
                // Live and playhead store today at 00:00:00, whatever OnSelectSaveOption staged.
                m_StartTime = new DateTime(DateTime.Today.Year,
                                           DateTime.Today.Month,
                                           DateTime.Today.Day,
                                           0, 0, 0);   
            }
            m_lytStatic.StartTimeForVideoWindows = m_StartTime;
  
            LayoutUIMngr lytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            // A new layout replaces the current one: the current layout is removed, the history
            // flags are set, and the new layout is shown in the main window's layout grid.
            if (m_isProperties == false)
            {
                // Remove the current layout if any
                lytUIMngr.RemoveCurrentLayout();

                // Set the new layout                
                lytUIMngr.SetNewEntryForHistoryFlag(true);
                lytUIMngr.SetHistoryClickedFlagForCurIdx(false);
                lytUIMngr.ShowLayout(m_lytStatic,
                                     ViewerUIUtilities.
                                            GetCurMainWindow().controlGridLayout);
            }

            // Check if the layout is currently opened and display is current
            String currLytName = String.Empty;
            LYT.LYT_LogicalPath logPath = new LYT.LYT_LogicalPath();
            // For a sequence, the name and path compared against come from the sequence player's
            // current element; otherwise they come from the current layout.
            if (lytUIMngr.GetCurItemType() == (int)CMN.LytRootItemType.SEQUENCE)
            {
                currLytName = lytUIMngr.GetCurrentLytSeqPlayer().CurrElement.LayoutName;
                logPath = lytUIMngr.GetCurrentLytSeqPlayer().CurrElement.LogicalPath;
            }
            else
            {
                currLytName = lytUIMngr.GetCurLayoutName();
                logPath = lytUIMngr.GetCurLayoutPath();
            }
            // The displayed layout is flagged modified only when it matches the edited layout by
            // name and logical path and the edit did not come from the organise dialog.
            if (String.Compare(currLytName, m_lytStatic.Name) == 0 &&
                logPath == m_lytStatic.LogicalPath && 
                m_isEditbyOrganiseLayoutDialog == false)
            {
                // Layout was modified, update the current layout data
                CMN.ActiveLayout currLytData = lytUIMngr.GetCurLayoutData();                                         
                currLytData.IsModified = true;
                lytUIMngr.SetCurLayoutData(currLytData);
            }

            // DialogResult is true even when the browsed image was unsupported; callers can check
            // IsImageSupported.
            this.DialogResult = true;
            this.Close();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Clears the instance so GetPropertiesInstance no longer returns a closed window.
            m_newLayoutProperties = null; // Clear modeless instance 
        }

        private void OnContentRendered(object sender, EventArgs e)
        {
            // In properties mode the name box is disabled, so focus goes to the background combo.
            if (this.m_isProperties == true)
            {
                controlComboBoxBackground.Focus();
            }
        }

        /// <summary>
        /// Records m_bkgdFullPath in the background manager's list and clears the staged state; it
        /// does nothing when no path is staged. It does not add a combo item itself.
        /// </summary>
        public void AddToBkgdHistory()
        {
            if (!String.IsNullOrEmpty(m_bkgdFullPath))
            {
                // Drops the last combo item only when the count is above MAX_BKGD_ITEMS + 1 (more
                // than 6 items), which bounds the list length.
                if (controlComboBoxBackground.Items.Count > MAX_BKGD_ITEMS + 1)
                {
                    // Remove the last item from the history to make room for the new entry.
                    controlComboBoxBackground.Items.RemoveAt(controlComboBoxBackground.Items.Count - 1);
                }

                // Add the background to the background history control
                ((App)Application.Current).BkgdMngr.AddBkgdToList(m_bkgdFullPath);

                // Both values are reset so a later Browse or OK starts with nothing staged.
                m_selIndex = -1;

                // Reset the path to the background                 
                m_bkgdFullPath = String.Empty;
            }
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // Only a TextBox sender gets its text selected; any other sender is ignored.
            TextBox textEditControl = sender as TextBox;
            if (textEditControl != null)
            {
                // just select all the text
                textEditControl.SelectAll();
            }
        }

        private void OnLayoutNameChanged(object sender, RoutedEventArgs e)
        {
            // OK stays disabled while the name is empty or only spaces.
            controlButtonOk.IsEnabled = InputValidator.IsEmptyOrContainsAllSpaces(
                controlTextBoxLayoutName.Text) == false;
        }

        /// <summary>
        /// Stages the playback choice from the radio button that raised the event. It does nothing
        /// until both spin boxes exist.
        /// </summary>
        private void OnSelectSaveOption(object sender, RoutedEventArgs e)
        {
            if (controlViewerTimeEditSpinBoxPlayheadPosition != null
                && controlViewerTimeEditSpinBoxOffsetPosition != null)
            {
                if (sender.Equals(controlRadioButtonShowLiveOption))
                {
                    controlViewerTimeEditSpinBoxPlayheadPosition.IsEnabled = false;
                    controlViewerTimeEditSpinBoxOffsetPosition.IsEnabled = false;

                    m_SelectedPlaybackOption = CMN.PlaybackType.ShowLive;

                    // Live and playhead disable both time boxes, stage today at 01:01:01, and
                    // return before reading any spin box.
                    m_StartTime = new DateTime(DateTime.Today.Year,
                                               DateTime.Today.Month,
                                               DateTime.Today.Day,
                                               1, 1, 1);
                    return;
                }
                else if (sender.Equals(controlRadioButtonPlayheadOption))
                {
                    controlViewerTimeEditSpinBoxPlayheadPosition.IsEnabled = false;
                    controlViewerTimeEditSpinBoxOffsetPosition.IsEnabled = false;

                    m_SelectedPlaybackOption = CMN.PlaybackType.Playhead;

                    m_StartTime = new DateTime(DateTime.Today.Year, 
                                               DateTime.Today.Month,
                                               DateTime.Today.Day,
                                               1, 1, 1);
                    return;
                }
                else if (sender.Equals(controlRadioButtonStartAtTimeOption))
                {
                    controlViewerTimeEditSpinBoxPlayheadPosition.IsEnabled = true;
                    controlViewerTimeEditSpinBoxOffsetPosition.IsEnabled = false;

                    m_SelectedPlaybackOption = CMN.PlaybackType.StartAtTime;
                }
                else if (sender.Equals(controlRadioButtonStartAtOffsetOption))
                {
                    controlViewerTimeEditSpinBoxPlayheadPosition.IsEnabled = false;
                    controlViewerTimeEditSpinBoxOffsetPosition.IsEnabled = true;

                    m_SelectedPlaybackOption = CMN.PlaybackType.StartAtOffset;
                }

                // Only StartAtOffset reads the offset box; every other path reaching here reads
                // the playhead box.
                TimeEditSpinBox sourceSpinBox =
                    (m_SelectedPlaybackOption == CMN.PlaybackType.StartAtOffset)
                        ? controlViewerTimeEditSpinBoxOffsetPosition
                        : controlViewerTimeEditSpinBoxPlayheadPosition;
                String hour = sourceSpinBox.controlTextBoxHour.Text;
                String min = sourceSpinBox.controlTextBoxMinute.Text;
                String sec = sourceSpinBox.controlTextBoxSeconds.Text;
                if (ViewerUIUtilities.IsNumber(hour) && ViewerUIUtilities.IsNumber(min) &&
                    ViewerUIUtilities.IsNumber(sec))
                {
                    // The staged time is dated 1 January of year 1; with non-numeric parts,
                    // m_StartTime keeps its previous value.
                    m_StartTime = new DateTime(1, 1, 1, int.Parse(hour), int.Parse(min), int.Parse(sec));
                }
            }
        }
        #endregion Controls Event Handlers

        #region Property encapsulators
        /// <summary>
        /// Valid after OnOkClick: false when the browsed file was missing or could not be decoded.
        /// </summary>
        public bool IsImageSupported
        {
            get
            {
                return m_isImageSupported;
            }
        }

        public string PrevBkgdName
        {
            get 
            { 
                return m_prevBkgdName; 
            }
            set 
            { 
                m_prevBkgdName = value; 
            }
        }

        public LYT.LYT_LogicalPath LytLogicalPath
        {
            get { return m_logicalPath; }
            set { m_logicalPath = value; }
        }

        /// <summary>
        /// The layout being built or edited, holding the values written by OnOkClick.
        /// </summary>
        public LYT.LYT_Layout Layout
        {
            get { return m_lytStatic; }
        }
        #endregion
    }
}
