using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using ViewerComm.CMN;
using LYT;
using SSC;
using VCM;
using VIO;
using VLM;
using Viewer.Interfaces;
namespace Viewer
{
	/// <summary>
	/// Interaction logic for SaveLayout.xaml
	/// </summary>
	public sealed partial class SaveLayout : System.Windows.Window, System.IDisposable, Viewer.Interfaces.IModalProperty
	{
		private const string FOLDER_SEPARATOR = "\\";
		private const int FILE_LYT = 0;
		private const int FILE_DYNLYT = 1;
		private const int FILE_LYTSEQ = 2;
		
		private LayoutDirectoryTree m_layoutTree;
		private bool m_hasSaved;
		private LYT.LYT_Layout m_currLyt;
		private VCM.VCM_ConfigMngr m_configMngr;
		/// <summary>
		/// Set only at the end of a constructor that did not throw, and reset to null in OnClosed.
		/// GetInstance returns null when no dialog is open or construction failed.
		/// </summary>
		private static SaveLayout m_self;
		
		private event RoutedEventHandler FolderItemFocusHandler;
		public bool HasSaved
		{
			get
			{
				return m_hasSaved;
			}
		}
		bool Viewer.Interfaces.IModalProperty.IsModal()
		{
			return true;
		}
		public SaveLayout()
		{
			InitializeComponent();
			
			try
			{
				// Refresh tree
				RefreshTree();
				
				// Save current layout
				m_currLyt = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurrentLayout();
				
				// Get config mngr
				m_configMngr = VCM.VCM_ConfigMngr.GetInstance();
				
				// Get current layout to save as new layout
				controlTextBoxLayoutName.Text = m_currLyt.Name;
				controlTextBoxLayoutName.Focus();
				
				// Event handler initialization
				FolderItemFocusHandler += new RoutedEventHandler(OnFolderSel);
				
				// Register for particular permissions updates
				// only for the connected group..
				m_configMngr.RegisterForSpecificPermissions(new PermissionSpecificUpdateCallback(ExecuteOnSettingsConflict));
				
				m_self = this;
			}
			catch {}
			
		}
		public void Dispose()
		{
			if (m_layoutTree != null)
			{
				m_layoutTree.Dispose();
				m_layoutTree = null;
			}
		}
		
		// function to check if drag action was performed
		public void CheckDragAction()
		{
			if (m_layoutTree != null)
			{
				m_layoutTree.CheckDragAction();
			}
		}
		
		/// <summary>
		/// Acts only when the update is for the group this client is connected to on that server,
		/// and only for PermissionsRemoved or AddedToGroup. Any other update type is ignored here.
		/// </summary>
		private void ExecuteOnSettingsConflict(string ssgId, string groupId, System.Xml.XmlNodeList permissionRefNodes, VCM_UpdateType updateType)
		{
			String connectedGroupId = String.Empty;
			connectedGroupId = VCM.VCM_ConfigMngr.GetInstance().GetConnectedGrpId(ssgId);
			
			if(connectedGroupId.Equals(groupId))
			{
				switch(updateType)
				{
					case VCM_UpdateType.CAM_GROUP_CONTROL_PERMISSION_REMOVED:
					case VCM_UpdateType.AddedToGroup:
						//No modifications allowed anymore..
						bool bAllowModification = false;
						// A ModifyViews entry closes child dialogs, rebuilds the tree and stops
						// scanning. A ViewCustomization entry closes child dialogs but keeps
						// scanning. The permission message is shown once if either entry was seen.
						foreach(System.Xml.XmlNode permissionNode in permissionRefNodes)
						{
							// Modification not allowed any longer..
							if(string.Equals(permissionNode.InnerText, VCM_PermissionType.AddEditSharedLayouts.ToString()))
							{
								bAllowModification = true;
								//CloseAllChildDialogs..
								ViewerUIUtilities.CloseAllChildDialogs(this);
								
								// Remove layouts that the user is not allowed to..
								this.controlTreeViewLayoutsTree.Items.Clear();
								RefreshTree();
								break;
							}
							else
							{
							  if(string.Equals(permissionNode.InnerText, VCM_PermissionType.ViewCustomization.ToString()))
							  {
								bAllowModification = true;
								//CloseAllChildDialogs..
								ViewerUIUtilities.CloseAllChildDialogs(this);
							  }
							}
						}
						
						if(bAllowModification == true)
						{
							//Responsibility of handling the closure opened dialogs is
							//of VCM..
							ViewerUIUtilities.DisplayPermissionChangedMessage(this);
						}
						break;
				}
			}
		}
		public static SaveLayout GetInstance()
		{
			return m_self;
		}
		
		private void OnFolderSel(object sender, RoutedEventArgs e)
		{
			TreeViewItem selItem = e.Source as TreeViewItem;			
			controlButtonCreateFolder.IsEnabled = true;
			controlButtonOk.IsEnabled = false;
			
			// Folder not selectable
			if (IsValidParentFolder(selItem) == false)
			{
				controlButtonCreateFolder.IsEnabled = false;
				controlButtonOk.IsEnabled = false;
			}
				
			// Folder is selectable
			else
			{				
				// No more new folder			
				// 5 depth: folder (Personal/Shared) - folder (rootfolder) - folder - folder - folder
				if (ViewerUIUtilities.CountDepth (selItem) >= 5)
					controlButtonCreateFolder.IsEnabled = false;
				else
					controlButtonCreateFolder.IsEnabled = true;
				
				// Name is not empty => enable OK
				if (!string.IsNullOrEmpty(controlTextBoxLayoutName.Text.Trim()))
					controlButtonOk.IsEnabled = true;
			}
		}
		
		// select all text
		private void OnGotFocus(object sender, RoutedEventArgs e)
		{
			TextBox item = sender as TextBox;
			
			if (item != null)
			{
				item.SelectAll();
			}
		}
		
		#region Selection_Event_Handlers
		private void OnLayoutSel(object sender, RoutedEventArgs e)
		{
			controlButtonCreateFolder.IsEnabled = false;
			controlButtonOk.IsEnabled = false;
		}
		private void OnLayoutSeqSel(object sender, RoutedEventArgs e)	
		{
			controlButtonCreateFolder.IsEnabled = false;
			controlButtonOk.IsEnabled = false;
		}
		#endregion
		/// <summary>
		/// Save button evnet handler..
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnOkButtonClick(object sender, RoutedEventArgs e)
		{
			// The order of the checks matters. The folder must still exist, then names are checked
			// across types, then same-type overwrite is confirmed, then names by other users are
			// checked. Only after all of these are old entries deleted and the layout saved. Every
			// failed check returns with the dialog still open.
			// Without a current layout there is nothing to save, so nothing is deleted either.
			if (m_currLyt == null)
				return;

			TreeViewItem selItem    = (TreeViewItem)controlTreeViewLayoutsTree.SelectedItem;
			String layoutName       = controlTextBoxLayoutName.Text.Trim();
			
			
			// Derive logical path information from selected item
			LYT_LogicalPath lysq  = new LYT_LogicalPath();
			ViewerUIUtilities.DeriveLogicalPathOfSelectedFolderItem(selItem, ref lysq);
			
			//check if the folder still exists, if not present a
			//warning message and refresh the tree :
			//Either the folder was deleted by another viewer or ssg
			//or due to the permission change.
			if(((App) Application.Current).DirMngr.TraverseLogicalPath(lysq) == null)
			{
				 MessageBox.Show(Application.Current.FindResource("MsgDeletedLayoutOrFolderFromOtherViewer").ToString(),
					 Application.Current.FindResource("MsgProductName").ToString(), 
					 MessageBoxButton.OK, MessageBoxImage.Hand);
				 //Clear and refresh the tree
				 controlTreeViewLayoutsTree.Items.Clear();
				 RefreshTree();
				 
				 return;
			}
			
			// Check duplicate layout and layoutsequence name by other user
			// The User can overwrite the same type unless it is open elsewhere. duplicate across types are caught here
			// No need to refresh the tree here..
			ActiveLayout curLayout = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetCurLayoutData();
			// A name clash with an open layout sequence, or with a layout open other than the current
			// one, in the target folder is an error only while the active layout is not marked deleted.
			if(!curLayout.IsDeleted)
			{
			  if (((App) Application.Current).LytMngr.FindLayoutSeqInList (layoutName, lysq) != -1 || (((App) Application.Current).LytMngr.FindLayoutInList(layoutName, lysq) != -1 && !(layoutName == m_currLyt.Name && lysq == m_currLyt.LogicalPath)))
			  {
				 String layoutNameCreatedByOtherUser = (string) Application.Current.FindResource ("MsgDuplicateLayoutNameError");
				 String layoutNameCreatedByOtherUserTitle = (string) Application.Current.FindResource ("MsgProductName");
					
				 MessageBox.Show (layoutNameCreatedByOtherUser, layoutNameCreatedByOtherUserTitle, MessageBoxButton.OK, MessageBoxImage.Hand);												    
				 return;
			  }
			}
			
			MessageBoxResult msgBoxResult  = MessageBoxResult.None;
			// Check duplicate layout and layoutsequence name
			//Should not save an active Layout/Layout Sequence under the same name like 
			//an existing Layout Sequence.
			// Used "-1" instead of "m_currLyt.Id" because the layouts may not be saved by the current user..
			String layoutNameToSave = controlTextBoxLayoutName.Text.Trim();
			
			// Passing -1 as the id means any layout with this name counts, including ones the
			// current user did not save. Only an explicit Yes goes on to overwrite.
			if (ViewerUIUtilities.IsDuplicate(selItem, layoutNameToSave, 1, -1))
			{
				// Can save 
				msgBoxResult = MessageBox.Show(Application.Current.FindResource("MsgDuplicateLayoutNameWarning").ToString(),
				                               Application.Current.FindResource("MsgProductName").ToString(), 
				                               MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

				if (msgBoxResult != MessageBoxResult.Yes)                             	
					return;                 
			}
			// For normal SSG, check for duplicate with other user							
			// Check on save
			else if (VIO_DirectoryMngr.IsPersonalServer(lysq)== false)
			{ 
				if (((App) Application.Current).DirMngr.CheckDuplicateFolderLayout (layoutName, lysq, FILE_LYT) || 
				    ((App) Application.Current).DirMngr.CheckDuplicateFolderLayout (layoutName, lysq, FILE_DYNLYT))
				{
					string duplicateCaption = (string) Application.Current.FindResource ("MsgProductName");
					string duplicateErrorMsg	= (string) Application.Current.FindResource ("MsgFolderLayoutCreatedByAnotherUser");
												
					MessageBox.Show (duplicateErrorMsg, duplicateCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					              	
					controlTreeViewLayoutsTree.Items.Clear();
					RefreshTree();
					return;
				}
			}
			
			// Find Layout among layouts in LytMngr
			LYT_Layout oldLytToDel     = ((App) Application.Current).LytMngr.GetLayoutInfo (layoutName, lysq);
			LYT_LayoutSequence oldLsqToDel = ((App) Application.Current).LytMngr.GetLayoutSeqInfo (layoutName, lysq);
			
			// We don't want to save lyt/dynlyt/lytseq with same filename/dir as current lyt/dynlyt/lytcurLayout.LogicalPath
			if (oldLytToDel != null)
			{
			  ((App) Application.Current).DirMngr.DeleteFromDir (oldLytToDel.Name, oldLytToDel.LogicalPath, 1, false);
			}
			if (oldLsqToDel != null)
			{
			  ((App) Application.Current).DirMngr.DeleteFromDir (oldLsqToDel.Name, oldLsqToDel.LogicalPath, 1, false);
			}
			
			// If current layout exists
			if (m_currLyt != null)
			{
				LayoutUIMngr lytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
				
				// Update - remove from layout lists
				if (curLayout.Type == FILE_LYT || curLayout.Type == FILE_DYNLYT)
				{
					// The lookup uses the old name and path, so it must run before m_currLyt is
					// renamed below.
					LYT_Layout curLayoutInList = (((App) Application.Current).LytMngr.GetLayoutInList (m_currLyt.Name, m_currLyt.LogicalPath));
					((App) Application.Current).LytMngr.RemoveLayoutInList (curLayoutInList);
					
					// Update dynamic layout player list
					if (curLayout.Type == FILE_DYNLYT)
					{	
						LYT_DynamicLayout dynLyt = curLayout.Layout as LYT_DynamicLayout;
						lytUIMngr.UpdateDynamicLayoutPlayer (dynLyt, layoutName, lysq);
					}
				}
				// Update layout sequence
				else
				{
					LYT_LayoutSequence curLayoutSeq = ((App) Application.Current).LytMngr.GetLayoutSeqInList (curLayout.Name, curLayout.LogicalPath);
					
					if (curLayoutSeq != null)
					{
						((App) Application.Current).LytMngr.RemoveLayoutSeqInList (curLayoutSeq);
					}
				}
				
				// Update current layout to save information
				m_currLyt.Name = layoutName;
				m_currLyt.LogicalPath = lysq;
				// Update UI before saving, as need to fetch video window values
				if (m_currLyt is LYT_StaticLayout)
				{
					// Video window values are read from the UI into the layout before SaveLayout
					// writes it. Because the layout is passed by ref, m_currLyt may be replaced.
					lytUIMngr.UpdateVideoWindowInfo (ref m_currLyt);
					// A layout that was a sequence is saved as a layout type from here on. A
					// non-static layout becomes FILE_DYNLYT.
					curLayout.Type = FILE_LYT;
				}
				else
				{
					curLayout.Type = FILE_DYNLYT;
				}
				
				// Save current layout at the location specified
				((App) Application.Current).LytMngr.SaveLayout (m_currLyt);
				
				// Saved, so add layout to layout list
				((App) Application.Current).LytMngr.AddLayoutToList (m_currLyt);
				
				// Update UI - reload proper layout
				lytUIMngr.RemoveLayoutsWithoutIds();

				// Replace with new layout
				lytUIMngr.InsertActiveLayout (lytUIMngr.GetCurrentIndex(), m_currLyt.Name, m_currLyt.LogicalPath, m_currLyt.Name, curLayout.Type, m_currLyt);
				
				// Change title and layout tab name
				lytUIMngr.SetTitleAndTabName (m_currLyt.Name);
				
				// Change tab icon
				lytUIMngr.SetLayoutTabIcon();
				
				// Reset layout to no deleted and no changes
				lytUIMngr.SetCurrentLytStatus (false, LayoutStatus.DELETED);
				lytUIMngr.SetCurrentLytStatus (false, LayoutStatus.ChangedHole);
				lytUIMngr.SetCurrentLytStatus (false, LayoutStatus.ChangedNormal);
								
				// Log
				VLM.VLM_LogMngr.GetInstance().Log(VLM_LogLevel.VLM_MAX, "Saved layout: " + m_currLyt.LogicalPath + m_currLyt.Name);
			}
			
			// Setting DialogResult on a modal window also closes it. HasSaved stays false if the
			// dialog ends any other way.
			m_hasSaved = true;			

			DialogResult = true;
			Close();
		}
		
		/// <summary>
		/// Returns the shared server id only when more than one server is connected and every
		/// camera id starts with the same prefix. That prefix has the length of the first connected
		/// server id and must itself be a connected id. For example, with ids of length 4 and
		/// cameras "ABCD1" and "ABCD2", the result is "ABCD". In every other case the result is
		/// empty.
		/// </summary>
		private string CheckIfAllCamsInLytFromSameSSG()
		{
			if(SSC_SSGCommMngr.GetInstance().GetConnectedSSGCount() > 1)
			{
				Collection <String> camList = ViewerUIUtilities.GetCurMainWindow().LytUIMngr.CamOnLayoutList;
				Collection <String> connectedSSGs = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
				
				if(camList.Count >= 1)
				{
					String ssgCheck = camList[0].Substring(0, connectedSSGs[0].Length);
					if(!string.IsNullOrEmpty(ssgCheck))
					{
						int index = 1;
						for (; index < camList.Count; index++)
						{
							if(!camList[index].StartsWith(ssgCheck))
							{
								break;
							}
						}
						if((connectedSSGs.Contains(ssgCheck)) && (index == camList.Count))
						{
							return ssgCheck;
						}
					}
				}
			}
			
			return string.Empty;
		}
		
		#region TextBoxLayoutName_Event_Handlers
		private void OnTextBoxLayoutNameChanged (object sender, RoutedEventArgs e)
		{
			// TextChanged can fire while InitializeComponent is still creating controls, before
			// the OK button exists.
			if (controlTextBoxLayoutName == null || controlButtonOk == null)
				return;

			if (InputValidator.IsEmptyOrContainsAllSpaces (controlTextBoxLayoutName.Text))
			{
				controlButtonOk.IsEnabled = false;
			}
			else
			{
				// Check valid parent folder
				LayoutFolderTreeViewItem selItem = (LayoutFolderTreeViewItem)(controlTreeViewLayoutsTree.SelectedItem);					
				// 3 is the type given to folder items, as created in OnNewFolderClick. Selecting a
				// layout or sequence keeps OK disabled.
				if (selItem != null && selItem.LayoutType == 3)					
					controlButtonOk.IsEnabled = IsValidParentFolder (selItem);
				else
					controlButtonOk.IsEnabled = false;
			}
		}
		#endregion		
		#region ControlButtonNewFolder_Event_Handlers
		private void OnNewFolderClick(object sender, RoutedEventArgs e)
		{
			TreeViewItem selItem = (TreeViewItem)(controlTreeViewLayoutsTree.SelectedItem);

			// Create FolderLayoutName dialog
			FolderLayoutName dlg = new FolderLayoutName(true, true);		// edit box mode
			
			dlg.Title		= Application.Current.FindResource("windowTitleNewFolder").ToString();
			dlg.controlTextBoxName.Text = Application.Current.FindResource("stringConstantUntitled").ToString();
			dlg.controlTextBoxName.Focus();
			
			dlg.Owner		= this;
			dlg.Icon		= Icon;
			dlg.SelectedItem = selItem;
			dlg.DuplicateErrorMessage = (string) Application.Current.FindResource ("MsgDuplicateFolderNameError");
			dlg.DuplicateErrorTitle	= (string) Application.Current.FindResource ("MsgProductName");
			                                                                             
			try
			{
				if (dlg.ShowDialog() == true)
				{					
					// Trim unnecessary spaces at start and end of the name
					string name = dlg.controlTextBoxName.Text.Trim ();
					
					// Create new folder
					LYT_LogicalPath parentPath = new LYT_LogicalPath();					
					// The path comes from the selected item. If CreateFolder fails, the parent is
					// treated as removed elsewhere and the tree is rebuilt.
					ViewerUIUtilities.DeriveLogicalPathOfSelectedFolderItem (selItem, ref parentPath);
					bool createFolderSaveResult = ((App) Application.Current).DirMngr.CreateFolder (name, parentPath);
					
					// Save to file result - error
					if (createFolderSaveResult == false)
					{
						String layoutNameCreatedByOtherUser = (string) Application.Current.FindResource ("MsgDeletedLayoutOrFolderFromOtherViewer");
						String layoutNameCreatedByOtherUserTitle = (string) Application.Current.FindResource ("MsgProductName");
						
						MessageBox.Show (layoutNameCreatedByOtherUser, layoutNameCreatedByOtherUserTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
						
						//Probabaly deleted folder was one of the create parents..
						controlTreeViewLayoutsTree.Items.Clear();
						RefreshTree();							
					
						//no point proceeding further ..									
						return;
					}
					
					// Folder					
					LayoutFolderTreeViewItem newItem = new LayoutFolderTreeViewItem(name, 3, true);
					newItem.Tag = name;
					
					// Also checks for duplicate folder name
					m_layoutTree.Add (selItem, newItem, LayoutDirectoryTreeItemType.LayoutFolder);
					//5 depth: folder (Personal/Shared) - folder (rootfolder) - folder - folder - folder
					if (ViewerUIUtilities.CountDepth (newItem) >= 5)
						newItem.AllowDrop = false;
					else
						newItem.AllowDrop = true;

					selItem.IsExpanded = true;
					newItem.IsSelected = true;
					
					// After new folder added - set focus to the treeview
					controlTreeViewLayoutsTree.Focus ();					
                }
			}
			catch	// Do nothing if folder cannot be created
			{
			}
		}
		#endregion
		
#region Window_Closing_event_handlers
		/// <summary>
		/// Unregister for updates upon closing..
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnClosed(object sender, EventArgs e)
		{
			m_self = null;
			
			// A new delegate for the same instance and method compares equal, so unregistering
			// removes the handler added in the constructor.
			if (m_configMngr != null)
				m_configMngr.UnregisterForSpecificPermissions(new PermissionSpecificUpdateCallback(ExecuteOnSettingsConflict));
		}
#endregion
		
		#region Dialog_Event_Handlers
		private void OnCancelClick (object sender, RoutedEventArgs e)
		{
			LayoutUIMngr lytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
			// Layouts without ids are cleared from the UI on cancel, the same way as after a save.
			lytUIMngr.RemoveLayoutsWithoutIds();
			
			DialogResult = false;
		}
		#endregion		
		#region Private_Functions
		/// <summary>
		/// The top-level Shared or Personal item is not a valid target when it carries the root
		/// tag, or when more than one server is connected. Every other item, including a null name
		/// match, is accepted.
		/// </summary>
		private bool IsValidParentFolder (TreeViewItem folder)
		{
			//Can save to the "Shared/Personal" folder if it has a name..
			if (string.Compare(ViewerUIUtilities.GetItemName(folder), (string) Application.Current.FindResource ("MsgSharedLayouts")) == 0 ||
			    string.Compare(ViewerUIUtilities.GetItemName(folder), (string) Application.Current.FindResource ("MsgPersonalLayouts")) == 0)
			{
				if ((String.Compare((string)folder.Tag, "RootItemLayoutTree") == 0) ||
				    (SSC_SSGCommMngr.GetInstance().GetConnectedSSGCount() > 1))
				{
					return false;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Refresh tree
		/// </summary>
		private void RefreshTree()
		{
			// Initialize tree
			Dispose();
			m_layoutTree = new LayoutDirectoryTree();
			// Selection handlers must be attached before InitializeTree fills the control.
			m_layoutTree.SetFolderSelectHandler(OnFolderSel);
			m_layoutTree.SetLayoutSelectHandler(OnLayoutSel);
			m_layoutTree.SetLayoutSeqSelectHandler(OnLayoutSeqSel);

			m_layoutTree.InitializeTree (controlTreeViewLayoutsTree, "all", true, true, false);
		}
		#endregion
	}
	
	/// <summary>
	/// Interaction logic for SilenceDetectionSettings
	/// </summary>
	public sealed partial class SilenceDetectionSettings : System.Windows.Window, Viewer.Interfaces.IModalProperty
	{
		private ViewerComm.CMN.CMN_ViewerSettingsDataProvider m_viewerSettDataProv;
		bool Viewer.Interfaces.IModalProperty.IsModal()
		{
			return true;
		}
		public SilenceDetectionSettings()
		{
			InitializeComponent();
			m_viewerSettDataProv = ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance();
			InitializeSettings();
		}
		private void OnSilenceDetectionSettingsClosed(object sender, EventArgs e)
		{
			// Settings are written only when OK set DialogResult to true. Cancel or closing the
			// window leaves the stored values unchanged.
			if(DialogResult.HasValue && DialogResult.Value)
			{
				// The flag is stored as bool text, and InitializeSettings compares it with
				// true.ToString() when reading it back.
				m_viewerSettDataProv.SetSettingsWithoutNotifying("DefaultSensitivitySettings", controlRadioButtonDefaultSensitivity.IsChecked.ToString());
				m_viewerSettDataProv.SetSettingsWithoutNotifying("ManualSensitivityValue", controlSliderSensitivity.Value.ToString());
				m_viewerSettDataProv.SaveSettings();
			}
		}		
		private void OnManualChecked(object sender, RoutedEventArgs e)
		{
			// Checked and Unchecked can fire while InitializeComponent applies XAML values. The
			// guard applies sensitivity only once the window is built.
			if(this.IsInitialized)
			{
				controlLabelHigh.IsEnabled = true;
				controlLabelLow.IsEnabled = true;
				controlSliderSensitivity.IsEnabled = true;
				VVM.VVM_VideoMngr.GetInstance().SetSilenceDetectionSensitivity((int)controlSliderSensitivity.Value);
			}
		}
		private void OnManualUnChecked(object sender, RoutedEventArgs e)
		{
			if(this.IsInitialized)
			{
				controlLabelHigh.IsEnabled = false;
				controlLabelLow.IsEnabled = false;
				controlSliderSensitivity.IsEnabled = false;
				// 50 is the default sensitivity, and it matches the slider's XAML default.
				VVM.VVM_VideoMngr.GetInstance().SetSilenceDetectionSensitivity(50);
			}
		}
		/// <summary>
		/// The slider drives the live sensitivity only in manual mode. Changes apply immediately,
		/// before OK is pressed.
		/// </summary>
		private void SldrSensitivityChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if(controlRadioButtonManualSensitivity.IsChecked.Value)
			{
				Slider slider = sender as Slider;
				VVM.VVM_VideoMngr.GetInstance().SetSilenceDetectionSensitivity((int)slider.Value);
			}
		}		
		private void InitializeSettings()
		{
			System.Xml.XmlNode rootNode = m_viewerSettDataProv.GetGroupSetting(ViewerComm.CMN.keyWords.SILENCEDETECTIONSETTINGS);
			if(rootNode !=null)
			{
				System.Xml.XmlNode defaultSensitivitySettingNode
					= rootNode.SelectSingleNode("descendant::DefaultSensitivitySettings");
				if(defaultSensitivitySettingNode != null)
				{
				  // With no stored setting group or flag node, the XAML defaults remain: default
				  // mode and 50.
				  if(String.Compare(defaultSensitivitySettingNode.InnerText, true.ToString())==0)
				  {
					 controlRadioButtonDefaultSensitivity.IsChecked = true;
					 controlSliderSensitivity.Value = 50;
				  }
				  else
				  {
					 controlRadioButtonManualSensitivity.IsChecked = true;
					 System.Xml.XmlNode manualSensitivityValueNode = rootNode.SelectSingleNode("descendant::ManualSensitivityValue");
					 if(manualSensitivityValueNode != null)
					 {
						double manualSensitivityValue = Double.NaN;
						// If the stored value does not parse, the slider keeps its current value.
						if(Double.TryParse(manualSensitivityValueNode.InnerText, out manualSensitivityValue))
						{
						  controlSliderSensitivity.Value = manualSensitivityValue;
						}
					 }
				  }
				}
			}
		}
		private void OnOkClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			// Changes were applied live while the dialog was open. Cancel reloads the stored
			// settings and pushes them back to the video manager.
			InitializeSettings();
			if(controlRadioButtonManualSensitivity.IsChecked.GetValueOrDefault())
			{
				VVM.VVM_VideoMngr.GetInstance().SetSilenceDetectionSensitivity((int)controlSliderSensitivity.Value);
			}
			else
			{
				VVM.VVM_VideoMngr.GetInstance().SetSilenceDetectionSensitivity(50);
			}
		}
		/// <summary>
		/// Each wheel event moves the slider one SmallChange, whatever the size of the delta. Steps
		/// stop once Minimum or Maximum is reached.
		/// </summary>
		private void OnSliderMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			Slider s = sender as Slider;
			if (e.Delta > 0)
			{
				if (s.Value < s.Maximum)
					s.Value += s.SmallChange;
			}
			else
			{
				if (s.Value > s.Minimum)
					s.Value -= s.SmallChange;
			}
		}
	}
}
