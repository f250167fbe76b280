using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using CMN = ViewerComm.CMN;
using ViewerComm.CMN;

namespace Viewer
{
   /// <summary>
   /// Interaction logic for LayoutProperties.xaml.
   /// </summary>
   public sealed partial class LayoutProperties : Window, Interfaces.IModalProperty
   {
      #region Members
      /// <summary>
      /// Filter pairs alternate display text and pattern lists, so the first pair is the default
      /// shown in the dialog.
      /// </summary>
      private const string FILE_FILTER = "All Formats|*.bmp; *.rle; *.dib; *.jpg; *.jpeg; *.jpe|BMP (*.bmp, *.rle, *.dib)|*.bmp; *.rle; *.dib|JPEG (*.jpg, *.jpeg, *.jpe)|*.jpg; *.jpeg; *.jpe";
      /// <summary>
      /// Cap on history entries in the combo box, not counting the "(None)" item at index 0.
      /// </summary>
      private const int MAX_BKGD_ITEMS = 5;
      private RoutedEventHandler ApplyClick;
      private LYT.LYT_LogicalPath m_logicalPath;
      private string m_bkgdFullPath;
      private string m_prevBkgdName;
      private bool m_isEndInit;
      private int m_selIndex;
      /// <summary>
      /// -1 means no imported background from the saved layout is in the combo box.
      /// </summary>
      private int m_savedBkgdIndex;         // Index of saved bkgd
      /// <summary>
      /// Set to true only around a RemoveLoadedBkgd call, so the item at m_savedBkgdIndex is
      /// removed only by those guarded calls.
      /// </summary>
      private bool m_canDelete;             // Bkgd can be deleted
      private LYT.LYT_Layout m_lyt;         // LYT_Layout for current layout tab
      #endregion

      #region Properties
      public string PrevBkgdName
      {
         get { return m_prevBkgdName; }
         set { m_prevBkgdName = value; }
      }

      public LYT.LYT_LogicalPath LytLogicalPath
      {
         get { return m_logicalPath; }
         set { m_logicalPath = value; }
      }

      public LYT.LYT_Background LayoutBkgd
      {
         get { return m_lyt.Background; }
      }
      #endregion

      #region IModalProperty Methods
      bool Interfaces.IModalProperty.IsModal()
      {
          return true;
      }
      #endregion

      #region Constructor
      public LayoutProperties()
      {
         try
         {
            InitializeComponent();

            // Add the Background item (just 'None' for now)
            AddBackgroundItem("(None)");

            //add item in the cfg file to background combobox
            for (int i = 0; i < ((App)Application.Current).BkgdMngr.ActiveBkgdList.Count; i++)
            {
                AddBackgroundItem(((App)Application.Current).BkgdMngr.ActiveBkgdList[i].LogicalName);
            }

            m_lyt = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurLayoutData().Layout;
            m_selIndex = -1;
            m_savedBkgdIndex = -1;

            // Display the LayoutProperties from the Layout saved under the LayoutTab
            // for the active MainWin
            if (m_lyt != null)
            {
               m_logicalPath = m_lyt.LogicalPath;
               controlTextBoxLayoutName.Text = m_lyt.Name;

               if (m_lyt.Background.IsSaved)
               {
                  m_prevBkgdName = m_lyt.Background.PhysicalName;
               }

               // Layout has background, first check if it's in cfg file
               int index = ((App)Application.Current).BkgdMngr.FindBackgroundInList(
                  m_lyt.Background.Name, m_lyt.Background.PhysicalPath);

               // See if layout has a valid background
               if (index != -1)    // Background found in cfg file
               {
                  // Combo index is list index plus one because "(None)" sits at index 0; for
                  // example, list entry 2 is combo item 3.
                  controlComboBoxBackground.SelectedIndex = index + 1;
               }
               else if (!String.IsNullOrEmpty(m_lyt.Background.Name))      // See if it's an imported background
               {
                  // Must be imported background; insert it to the combo box
                  ComboBoxItem importedItem = new ComboBoxItem();
                  importedItem.Content = m_lyt.Background.Name;
                  // Inserted at index 1 so it sits just after "(None)" and ahead of the configured
                  // backgrounds.
                  controlComboBoxBackground.Items.Insert(1, importedItem);
                  controlComboBoxBackground.SelectedItem = importedItem;
                  // Recorded so that a later selection change or browse removes this item again.
                  m_savedBkgdIndex = controlComboBoxBackground.SelectedIndex;
               }
               else
               {
                  controlComboBoxBackground.SelectedIndex = 0;
               }
            }
         }
         catch { }

         // Set only after construction, so selections made while filling the combo box do not
         // enable Apply.
         m_isEndInit = true;
      }
      #endregion

       #region Methods

      public void AddBackgroundItem(string name)
      {
         ComboBoxItem bkgdItem = new ComboBoxItem();
         bkgdItem.Content = name;
         controlComboBoxBackground.Items.Add(bkgdItem);
      }
      #endregion


      #region Button Event handlers
      /// <summary>
      /// Display Windows OpenFileDialog to allow user to import background
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void OnBrowseClick(object sender, RoutedEventArgs e)
      {
         Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
         dlg.Title = "Add Background";
         dlg.Filter = FILE_FILTER;
         
         if ((dlg.ShowDialog() == true) &&
            (!String.IsNullOrEmpty(dlg.FileName)))
         {
            FileInfo fileInfo = new FileInfo(dlg.FileName);

            // If background already exists in the list
            int index = ((App)Application.Current).BkgdMngr.FindBackgroundInList(fileInfo.Name, dlg.FileName);
            if (index != -1)
            {
               // A browsed file replaces the saved imported item; m_canDelete is raised only for
               // this call so RemoveLoadedBkgd acts.
               if (m_savedBkgdIndex != -1 && !m_canDelete)
               {
                  m_canDelete = true;
                  RemoveLoadedBkgd();
                  m_canDelete = false;
               }

               // Select this background
               int pendingIndex = m_selIndex;
               m_selIndex = -1;
               if (pendingIndex != -1)
               {
                  controlComboBoxBackground.Items.RemoveAt(pendingIndex);
               }
               // The pending import is gone, so index + 1 is this background's combo index.
               controlComboBoxBackground.SelectedIndex = index + 1;
               m_bkgdFullPath = String.Empty;
            }
            else if (m_selIndex != -1)      // If already imported a background, just replace it
            {
               //replace last item in combo box with imported item and select it
               ComboBoxItem comboBoxItem = (ComboBoxItem)controlComboBoxBackground.Items.GetItemAt(m_selIndex);
               comboBoxItem.Content = fileInfo.Name;
               m_bkgdFullPath = dlg.FileName;
            }
            else
            {
               if (m_savedBkgdIndex != -1 && !m_canDelete)
               {
                  m_canDelete = true;
                  RemoveLoadedBkgd();
                  m_canDelete = false;
               }

               //show imported item in combo box
               ComboBoxItem newComboBoxItem = new ComboBoxItem();
               newComboBoxItem.Content = fileInfo.Name;
               controlComboBoxBackground.Items.Insert(1, newComboBoxItem);

               // Selecting fires OnBackgroundSelChange while m_selIndex is still -1, so the new
               // item survives; m_selIndex is set only afterwards.
               controlComboBoxBackground.SelectedItem = newComboBoxItem;
               m_selIndex = controlComboBoxBackground.SelectedIndex;

               // Save full path so we can make it the current background when user selects OK
               m_bkgdFullPath = dlg.FileName;
            }
         }
      }

      private void RemoveLoadedBkgd()
      {
         if (m_canDelete)
         {
            //remove it from the combobox (it will be reinserted when browse is clicked again)
            controlComboBoxBackground.Items.RemoveAt(m_savedBkgdIndex);
            m_savedBkgdIndex = -1;
         }
      }

      private void OnOkClick(object sender, RoutedEventArgs e)
      {
         try
         {
            //if none selected
            if (controlComboBoxBackground.SelectedIndex == 0)
            {
               m_lyt.Background.Name = String.Empty;
               m_lyt.Background.PhysicalPath = String.Empty;
            }
            else if (!String.IsNullOrEmpty(m_bkgdFullPath) && m_selIndex != -1)    // Imported bkgd
            {
               // If the path holds no separator, Name keeps its earlier value and only
               // PhysicalPath changes.
               int index = m_bkgdFullPath.LastIndexOf(Path.DirectorySeparatorChar);
               if (index > -1)
               {
                  m_lyt.Background.Name = m_bkgdFullPath.Substring(index + 1,
                     (m_bkgdFullPath.Length - index - 1));
               }

               // Save fully qualified name
               m_lyt.Background.PhysicalPath = m_bkgdFullPath;

               // Add background to list maintained by Background Manager
               AddToBkgdHistory();
            }
            else
            {
               //if a loaded background selected
               int loadedIndex = controlComboBoxBackground.SelectedIndex;    
               // Configured backgrounds fill the tail of the combo box, so any index at or past
               // this point maps to a list entry.
               int minIndex = controlComboBoxBackground.Items.Count - ((App)Application.Current).BkgdMngr.ActiveBkgdList.Count;

               // Check if selected bkgd is from load
               if (loadedIndex >= minIndex)
               {
                  //remove from current selection
                  ComboBoxItem comboBoxItem = 
                     (ComboBoxItem)controlComboBoxBackground.Items.GetItemAt(loadedIndex);
                  // The item moves to index 1 so the combo order keeps matching the manager's list
                  // after PutToTopOfActiveList.
                  controlComboBoxBackground.Items.RemoveAt(loadedIndex);

                  //and insert at the beginning, then select it
                  controlComboBoxBackground.Items.Insert(1, comboBoxItem);
                  controlComboBoxBackground.SelectedIndex = 1;

                  //set the new background data
                  m_lyt.Background.Name = ((App)Application.Current).BkgdMngr.ActiveBkgdList[loadedIndex - 1].LogicalName;
                  m_lyt.Background.PhysicalPath = ((App)Application.Current).BkgdMngr.ActiveBkgdList[loadedIndex - 1].PhysicalPath;

                  //put the background at the top of activelist
                  ((App)Application.Current).BkgdMngr.PutToTopOfActiveList(loadedIndex - 1);
               }
            }

            // Every path here marks the background unsaved, so the next save writes it again.
            m_lyt.Background.IsSaved = false;
            m_lyt.Background.PhysicalName = String.Empty;

            // Set IsModified flag
            LayoutUIMngr lytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            CMN.ActiveLayout lytData = lytUIMngr.GetCurLayoutData();
            lytData.IsModified = true;
            lytUIMngr.SetCurLayoutData(lytData);

            // Apply also calls this method; only the OK button closes the dialog.
            if (sender.Equals(controlButtonOk))
            {
               this.DialogResult = true;
            }
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
         }
      }

      /// <summary>
      /// Insert the background path to the combobox
      /// </summary>
      public void AddToBkgdHistory()
      {      
         if (!String.IsNullOrEmpty(m_bkgdFullPath))
         {
            //if number of items more than 5, remove the oldest from the end
            if (controlComboBoxBackground.Items.Count > MAX_BKGD_ITEMS + 1)  // + Item None
            {
               controlComboBoxBackground.Items.RemoveAt(controlComboBoxBackground.Items.Count - 1);
            }

            ((App)Application.Current).BkgdMngr.AddBkgdToList(m_bkgdFullPath);

            m_selIndex = -1;
            m_bkgdFullPath = String.Empty;
         }
      }

      /// <summary>
      /// Get selected item text from the combobox
      /// </summary>
      /// <returns></returns>
      private string GetSelectedItemText()
      {
         // Uses the view's current item, which can differ from SelectedItem.
         ComboBoxItem cbi = (ComboBoxItem)controlComboBoxBackground.Items.CurrentItem;
         return cbi.Content.ToString();
      }
      #endregion
      #region Events
      private void OnApplyClick(object sender, RoutedEventArgs e)
      {
         if (e != null)
         {
            e.Handled = true;

            OnOkClick(sender, e);        //call the common event handler
            // Runs the external handler and disables Apply only when the Apply button itself
            // raised the event, not a routed child event.
            if (sender == e.Source)
            {
               if (ApplyClick != null)
               {
                  ApplyClick(this, e);
               }

               ((Button)sender).IsEnabled = false;
            }
         }
      }
      #endregion
      #region Setter
      /// <summary>
      /// Setter
      /// </summary>
      /// <param name="e"></param>
      public void SetApplyClickHandler(RoutedEventHandler e)
      {
         ApplyClick = new RoutedEventHandler(e.Invoke);
      }
      #endregion

      #region Event handlers
      private void OnBackgroundSelChange(object sender, SelectionChangedEventArgs e)
      {
         if (m_isEndInit && !controlButtonApply.IsEnabled)
         {
            controlButtonApply.IsEnabled = true;
         }

         // Any selection change throws away a pending import that was not applied, so only OK or
         // Apply can keep it.
         if (m_selIndex != -1)
         {
            //remove the item from the combobox
            controlComboBoxBackground.Items.RemoveAt(m_selIndex);
            m_selIndex = -1;
            m_bkgdFullPath = String.Empty;
         }

         // The saved imported item is removed on any change, including the change caused by its
         // own first selection after m_isEndInit is set.
         if (m_savedBkgdIndex != -1 && !m_canDelete)
         {
            m_canDelete = true;
            RemoveLoadedBkgd();
            m_canDelete = false;
         }
      }
      #endregion
   }

}
