/*
 * Runs a modal dialog that collects a camera server's host, port, credentials, SSL flag and tags,
 * checks them as they are typed or pasted, and submits them to the config manager for the chosen
 * storage server group. On OK the request is stored in fields and the UI is marked busy. The
 * controller callback then calls Update, which hands the stored values to AddCameraServer. The
 * reply arrives later through ClosingAddCameraDialog, which either closes the dialog with a true
 * result or clears the busy state and shows an error. Callbacks registered during construction are
 * removed in OnClosedAddCamera, which also records the hosts of the added cameras.
 */
using System;
using System.Xml;
using System.Resources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using VCM;
using SSC;
using Viewer.Interfaces;

namespace Viewer
{   
    public sealed partial class AddCamera : System.Windows.Window, IConfigRootParentWindow, IConfigUpdateController, IConfigChildWindow, IConfigUpdatingClient
    {
        /// <summary>
        /// Parameterless delegate type, used only to pass lambdas to Dispatcher.Invoke and
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void ClosingDialogDelegate();

        /// <summary>
        /// True from a submitted request or a reconnect attempt until the reply, a disconnect or a
        /// connected update clears it. While it is true, OnOkClick does nothing and
        /// OnAddCameraDialogClosing cancels every close.
        /// </summary>
        private bool					m_isUIBusy;
		/// <summary>
		/// Starts true and then follows the config manager's connect and disconnect updates.
		/// ClosingAddCameraDialog reads it to decide whether a rejected request with no protocol
		/// error is reported as an authentication failure.
		/// </summary>
		private bool					m_isConnectedToSSG;
        private CollectionViewSource	m_srcViewSSG;
        /// <summary>
        /// Static, so every AddCamera instance binds through the same provider. Each
        /// PopulateSSGComboBox call repoints it at the current configuration document, and
        /// ClearBinding empties it for all instances.
        /// </summary>
        private static XmlDataProvider	m_xmlDataProvSSG;
        /// <summary>
        /// Holds the group passed to a constructor for preselection. OnOkClick later overwrites it
        /// with the group actually chosen, and Update sends that value.
        /// </summary>
        private string					m_ssgId;
        /// <summary>
        /// Optional. When it is set, a successful close also records this manager's selected,
        /// unregistered cameras in CamerasAdded.
        /// </summary>
        private AddMultipleCameraMngr	m_addMultipleCameraMngr;
        private VCM_ConfigMngr			m_configMngr;
        /// <summary>
        /// Together with m_rootParentWindow, this defaults to the dialog itself unless the setters
        /// at the end of the class replace it.
        /// </summary>
        private IConfigUpdateController	m_configUpdateController;
        private IConfigRootParentWindow m_rootParentWindow;

        private IConfigChildWindow      m_topMost;
        /// <summary>
        /// The pending request, kept between OnOkClick and Update. On failure, m_camServer.Host is
        /// also used to undo the CamerasAdded entry.
        /// </summary>
        private VCM_CameraServer		m_camServer;
		private VCM_Camera				m_camera;

		private SSC_ConnectionBridge	m_connectionBridge;

        /// <summary>
        /// Leaves m_ssgId null, so OnContentRendered selects the last group in the combo box.
        /// </summary>
        public AddCamera()
		{
			InitializeComponent();
            this.InitializeFunctionalComponents(); 
        }

        public AddCamera(string ssgId)
        {
            InitializeComponent();
            m_ssgId = ssgId;
            this.InitializeFunctionalComponents(); 
        }

        /// <summary>
        /// Chains to the ssgId constructor, so the manager is assigned only after registration and
        /// combo population have already run.
        /// </summary>
        public AddCamera(string ssgId, AddMultipleCameraMngr addMultipleCameraMngr)
            : this(ssgId)
        {
            m_addMultipleCameraMngr = addMultipleCameraMngr;
        }
        
        private void InitializeFunctionalComponents()
        {
            // Starts with hit testing on, no wait cursor and m_isUIBusy false.
            SetAddCameraUIBusy(false);
			
			this.m_configMngr = VCM_ConfigMngr.GetInstance(); 
            this.m_connectionBridge = SSC_ConnectionBridge.GetInstance();
            // Assumes a live connection when the dialog opens. Later changes arrive through
            // UpdateAddCameraDialog.
            this.m_isConnectedToSSG = true;

            // These four registrations are paired with the unregistrations in OnClosedAddCamera.
            // Keep them in step, or a closed dialog keeps receiving callbacks.
            m_configMngr.RegisterForAddCameraStatus(this.ClosingAddCameraDialog);
            m_configMngr.RegisterClient(new ConfigUpdateCallback(UpdateAddCameraDialog));
			m_connectionBridge.RegisterPerfPostDiscAct(OnDisconnectedFromSSG);
			m_connectionBridge.RegisterPerfPreConnAct(new SSC_ConnectionBridge.PerfPreConnActivitiesDelegate(OnAttemptToReconnectToSSG));
            
			// Both fields are still null at this point of construction, so this branch always runs
			// and the dialog acts as its own root window and update controller.
			if (m_rootParentWindow == null || m_configUpdateController == null)
            {
                m_rootParentWindow = this;
				m_configUpdateController = this;
            }
            
            // check SSL checkbox must be disabled, it is not supported yet.
            this.controlCheckBoxSSL.IsEnabled = false;
            this.controlButtonEditTags.IsEnabled = false;
            this.PopulateSSGComboBox();
            // Cleanup is attached to Closed, so it runs only once a close has survived the busy
            // check in OnAddCameraDialogClosing.
            this.Closed += new EventHandler(this.OnClosedAddCamera);

            //Disables non-english input in the TextBox
            InputMethod.SetIsInputMethodEnabled(controlTextBoxHostName, false);
            InputMethod.SetIsInputMethodEnabled(controlTextBoxUserName, false);
            InputMethod.SetIsInputMethodEnabled(controlPasswordBoxUserPassword, false);
            InputMethod.SetIsInputMethodEnabled(controlTextBoxPort, false);
        }

        private void OnClosedAddCamera(object sender, EventArgs e)
        {
			// The shared CamerasAdded list is reset on every close. After a cancelled dialog it
			// stays empty, and after an accepted one it holds only this dialog's hosts.
			m_configMngr.CamerasAdded.Clear();            
			
			if (true == this.DialogResult)
            {
                //user has clicked Ok, so remember the hosts of the added cameras

                // first add any cameras in the multiple add group
                if (m_addMultipleCameraMngr != null)
                {
                    foreach(VCM_FoundCameraInfo cam in m_addMultipleCameraMngr.SelectedCameras)
                    {
                        // Skips hosts that IsCameraRegistered reports and hosts already listed, so
                        // each host appears only once.
                        if (!m_addMultipleCameraMngr.IsCameraRegistered(cam.Host) && !m_configMngr.CamerasAdded.Contains(cam.Host))
                        {
                            m_configMngr.CamerasAdded.Add(cam.Host);
                        }
                    }
                }
 
                // then the one in the single add group, if there's one
				if (!m_configMngr.CamerasAdded.Contains(this.controlTextBoxHostName.Text))
				{
					m_configMngr.CamerasAdded.Add(this.controlTextBoxHostName.Text);
				}
            }

            m_addMultipleCameraMngr = null;

            // Unregistering with fresh delegate instances works because delegates compare equal
            // when their target and method match.
            m_configMngr.UnregisterForAddCameraStatus(this.ClosingAddCameraDialog);
            m_configMngr.UnregisterClient(new ConfigUpdateCallback(UpdateAddCameraDialog));
            m_connectionBridge.UnregisterPerfPostDiscAct(OnDisconnectedFromSSG);
			m_connectionBridge.UnregisterPerfPreConnAct(new SSC_ConnectionBridge.PerfPreConnActivitiesDelegate(OnAttemptToReconnectToSSG));
        }
        /// <summary>
        /// Called when connection to SSG is disconnected
        /// </summary>
		private void OnDisconnectedFromSSG()
		{
			// Clears the busy flag, the wait cursor and the hit-test block, so the user is not
			// locked out when the connection drops during a request.
			this.SetAddCameraUIBusy(false);
		}

        /// <summary>
        /// Called when Attempt to connect to SSG is started
        /// </summary>
		private void OnAttemptToReconnectToSSG()
		{
            // Blocks input and closing but does not set the wait cursor. The block lasts until
            // OnDisconnectedFromSSG or a connected update clears it.
            ClosingDialogDelegate dlg = () =>
            {
                this.IsHitTestVisible = false;
                m_isUIBusy = true;
            };
            // Invoke runs the lambda on the window's dispatcher thread and waits for it, so the
            // flags are set before this method returns.
            this.Dispatcher.Invoke(dlg);
		}

        /// <summary>
        /// called when the dialog is about to close
        /// just prevent the dialog from closing if isuibusy == true
        /// </summary>
        private void OnAddCameraDialogClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
			// Cancelling here keeps the dialog open during a pending request, whether the close
			// comes from Cancel, Escape or the title bar.
			if (m_isUIBusy)
			{
				e.Cancel = true;
			}
        }

        /// <summary>
		/// Method to populate combobox of Storage Server Groups
		/// </summary>
		private void PopulateSSGComboBox()
        {
			// Created lazily and then shared by every instance, because the field is static.
			if (m_xmlDataProvSSG == null)
            {
                m_xmlDataProvSSG = new XmlDataProvider();
            }

            m_xmlDataProvSSG.Document = m_configMngr.XmlConfigDOM;
            // The items are the StorageServerGroupObject elements, and the combo box shows each
            // one's ID child through DisplayMemberPath.
            m_xmlDataProvSSG.XPath = "/ConfigManager/Configuration/StorageServerGroupObject";
			
            m_srcViewSSG = new CollectionViewSource();
			m_srcViewSSG.Source = m_xmlDataProvSSG;

			Binding binding = new Binding();
			binding.Source = m_srcViewSSG;
			// OneWay, so picking an item never writes back into the configuration document.
			binding.Mode = BindingMode.OneWay;

			this.controlComboBoxSSG.SetBinding(ItemsControl.ItemsSourceProperty, binding);
        }

        /// <summary>
        /// Method UpdateAddCameraDialog
		/// handle connect/disconnect to SSG events.
        /// </summary>
        private void UpdateAddCameraDialog(string ssgId, string camId, VCM_UpdateType type)
        {           
            // On a connected update the busy state is cleared and the first group is selected.
            // With three groups, index 0 is chosen, replacing any earlier preselection.
            if (type.Equals(VCM_UpdateType.ADD_SSG))
            {
                this.SetAddCameraUIBusy(false);
				m_isConnectedToSSG = true;

                if (controlComboBoxSSG.Items.Count != 0)
                {
                    controlComboBoxSSG.SelectedIndex = 0;
                }
            }
            else if (type.Equals(VCM_UpdateType.DISCONNECT))
            {
				// Only the flag changes here. The busy state is cleared separately by
				// OnDisconnectedFromSSG.
				m_isConnectedToSSG = false;
            }
        }

        /// <summary>
        /// Method SelectSelectedSSG
        /// </summary>
        public void SelectSelectedSSG()
        {
            for (int i=0;i < this.controlComboBoxSSG.Items.Count;i++)
            {
                XmlElement elem = this.controlComboBoxSSG.Items[i] as XmlElement;
                if (elem != null)
                {
	                string ssgElem = elem.SelectSingleNode("ID").InnerText;
	                // string.Compare returns 0 only for equal strings, and the comparison is
	                // case-sensitive. If no element matches, the current selection stays as it is.
	                if (string.Compare(m_ssgId, ssgElem) == 0)
	                {
	                    this.controlComboBoxSSG.SelectedIndex = i;
	                    break;
	                }
                }
            }	  			  
        }

        /// <summary>
        /// Method SetNewestConnectedSSG
        /// </summary>
        public void SetNewestConnectedSSG()
        {
            // For example, with four groups index 3 is selected. With none, the selection is left
            // unset.
            int index = this.controlComboBoxSSG.Items.Count;
            if (index > 0)
            {
                this.controlComboBoxSSG.SelectedIndex = index - 1;
            }
        }

        /// <summary>
        /// Method OnContentRendered
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e)
		{
			// Runs after the first render, when the bound items exist in the combo box.
			if (!String.IsNullOrEmpty(m_ssgId))
			{
				this.SelectSelectedSSG();
			}
			else
			{
				this.SetNewestConnectedSSG();
			}
        }

        /// <summary>
        /// Method ClearBinding
        /// </summary>
        public void ClearBinding()
        {
            // Detaches the combo box first, then empties the static provider and the view source.
            System.Windows.Data.BindingOperations.ClearAllBindings(controlComboBoxSSG);
            m_xmlDataProvSSG.XPath = null;
            m_xmlDataProvSSG.Document = null;
            m_srcViewSSG.Source = null;
            m_srcViewSSG = null;
        }

        /// <summary>
		/// Method SetAddCameraUIBusy
		/// </summary>
		private void SetAddCameraUIBusy(bool isBusy)
		{
            ClosingDialogDelegate dlg = () =>
            {
                if (isBusy)
                {
                    this.IsHitTestVisible = false;
                    m_isUIBusy = true;
                    // Mouse.OverrideCursor applies to the whole application, so the wait cursor
                    // shows over every window until it is reset to null.
                    Mouse.OverrideCursor = Cursors.Wait;
                }
                else
                {
                    this.IsHitTestVisible = true;
                    m_isUIBusy = false;
                    Mouse.OverrideCursor = null;
                }
            };
            // Invoke is synchronous, so when OnOkClick calls this, m_isUIBusy is already true
            // before the request is sent.
            Dispatcher.Invoke(dlg);
        }

        /// <summary>
        /// Method OnOkClick
        /// </summary>
        /// 
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
			// Checks run in short-circuit order: busy flag, host validity, then HasNoErrors.
			// Because HasNoErrors comes last, its message boxes appear only for a valid host.
			if (false == m_isUIBusy && ViewerUIUtilities.IsValidCameraIpOrHostName(this.controlTextBoxHostName.Text) && HasNoErrors())
			{
				try
				{
					VCM_CameraServer camServer = new VCM_CameraServer();

					camServer.Host = this.controlTextBoxHostName.Text;
					camServer.Port = this.controlTextBoxPort.Text;
					camServer.User = this.controlTextBoxUserName.Text;
					camServer.Password = this.controlPasswordBoxUserPassword.Password;
					
					// The checkbox is disabled during initialization and starts unchecked, so this
					// branch normally sends "false".
					if (true == controlCheckBoxSSL.IsChecked)
					{
						camServer.SSL = "true";
					}
					else
					{
						camServer.SSL = "false";
					}
		
					VCM_Camera camera = new VCM_Camera();
					
					camera.Name = string.Empty;
                    // Copies each tag as the string content of its ListBoxItem.
                    for (int i = 0; i < controlListBoxTags.Items.Count; i++)
                    {
                        string tag = (controlListBoxTags.Items[i] as ListBoxItem).Content.ToString();
                        camera.Keywords.Add(tag);
                    }

					string ssgId;
					XmlElement selectedSSGElement = controlComboBoxSSG.SelectedItem as XmlElement;
					if (selectedSSGElement != null)
					{
						// Takes the ID child of the selected group element as the target group.
						ssgId = selectedSSGElement.SelectSingleNode("ID").InnerXml;
					}
					else
					{
						// Returns before the busy state is set, so with no group selected the
						// dialog stays usable.
						return;
					}

					if (this.m_configUpdateController != null)
					{
						// The busy state is set before the request fields are filled and the
						// request is sent, so the closing guard is already active when a reply
						// arrives.
						this.SetAddCameraUIBusy(true);  

						this.m_ssgId = ssgId;
						this.m_camServer = camServer;
						this.m_camera = camera;

						// With the default controller, this reaches UpdateEventCallback, which
						// casts the sender to IConfigUpdatingClient and calls Update.
						this.m_configUpdateController.UpdateEventCallback(this, null);
					}
				 }
				 catch
				 {
					this.SetAddCameraUIBusy(false);
				 }
			}
        }
        /// <summary>
        /// Method OnTextChanged
		/// enable or disable the OK button, no empty textbox
        /// </summary>
        private void OnTextChanged(object sender, RoutedEventArgs e)
        {
			// TextChanged can fire during InitializeComponent, for example when the port box's
			// Text of 80 is applied, before controlButtonOk has been connected.
			if (null != controlButtonOk)
			{
				// OK is enabled only when all four fields are non-empty. HasNoErrors relies on
				// this, because it reads the first character of the user name.
				if (String.IsNullOrEmpty(this.controlTextBoxHostName.Text) || 
					String.IsNullOrEmpty(this.controlTextBoxPort.Text) ||
					String.IsNullOrEmpty(this.controlTextBoxUserName.Text) ||
					String.IsNullOrEmpty(this.controlPasswordBoxUserPassword.Password))
				{
					controlButtonOk.IsEnabled = false;
				}
				else
				{
					controlButtonOk.IsEnabled = true;
				}
			}
        }

        private void OnTagInstructionsMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void UserNamePastingHandler(object sender, DataObjectPastingEventArgs e)
        {
			// A paste is rejected as a whole if the validator fails on the clipboard text, even
			// when only one character is invalid.
			if (e.DataObject.GetDataPresent(typeof(System.String)))
			{
				String clipboard = (String)e.DataObject.GetData(DataFormats.UnicodeText);
				if (!InputValidator.IsAlpanumericUnderscoreHyphen(clipboard))
				{
					e.CancelCommand();
				}
			}
        }

        private void OnUserNamePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
			// Marking the event handled drops the typed text before it reaches the box.
			if (!InputValidator.IsAlpanumericUnderscoreHyphen(e.Text))
			{
				e.Handled = true;
			}
        }

        /// <summary>
        /// Method OnAddKeywordClick
        /// </summary>
        private void OnAddKeywordClick(object sender, RoutedEventArgs e)
        {
            this.AddEditTags();
        }

        /// <summary>
        /// Method AddEditTags
        /// </summary>
        private void AddEditTags()
        {
           try
           {
                // The selected group element's parent is the Configuration element passed to
                // AddKeyword. With no group selected, nothing opens.
                XmlNode node = this.controlComboBoxSSG.SelectedItem as XmlNode;
                if (node != null)
                {
					XmlElement configurationElement = node.ParentNode as XmlElement;
					if (configurationElement != null)
                    {
						AddKeyword configChildWindow = new AddKeyword(configurationElement);
						configChildWindow.Title = (string)Application.Current.FindResource("MsgEditTags");
                        if(controlListBoxTags.Items.Count > 0)
                        {
                            // The current tags are passed in so the child window can show them as
                            // already associated.
                            Collection<string> list = ConvertToStringList();
                            configChildWindow.CheckAssociatedTags(list);
                        }
                   
						if (null == this.m_rootParentWindow.TopMost) 
						{
							this.m_rootParentWindow.TopMost = this;
						}
						// Only a true result from the child replaces the list with its TagList.
						// The instruction text is shown again if that list is empty.
						if (LaunchConfigChildModalWindow(configChildWindow))
                        {
                            this.RefreshTagList(configChildWindow.TagList);
                            controlListBoxTags.SelectedIndex = 0;
                            if (controlListBoxTags.Items.Count == 0)
                            {
                                controlTextBlockTagInstructions.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                controlTextBlockTagInstructions.Visibility = System.Windows.Visibility.Hidden;
                            }
                        }
						// Restores this dialog as TopMost after the child closes, whatever its
						// result.
						this.m_rootParentWindow.TopMost = this;
                    }
                }
            }
            catch
            {
				// LOG: Error unable to launch Keyword Window, or something missing.
            }       
        }

		/// <summary>
		/// Method LaunchConfigChildModalWindow
		/// </summary>
		private bool LaunchConfigChildModalWindow(Window configChildWindow)
		{
		
			// Setting Owner makes the child center on this dialog and stay above it.
			configChildWindow.Owner = this;
			configChildWindow.Icon = this.Icon;

			IConfigChildWindow configChild = configChildWindow as IConfigChildWindow;
			
			// Registers the controller to the parent window, and the parent window with it's controller through the child.
			configChild.SetRootParentWindow(m_rootParentWindow);	
			configChild.SetConfigUpdatingClientController(m_rootParentWindow);

			// Focus on the newly launschild.
			m_rootParentWindow.TopMost = configChild;
			// ShowDialog blocks until the child closes.
			bool result = (bool)configChildWindow.ShowDialog();

			return result;
		}

        /// <summary>
        /// Method RefreshTagList
        /// </summary>
        private void RefreshTagList(Collection<string> list)
        {
            controlListBoxTags.Items.Clear();
            foreach (string tag in list)
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = tag;
                controlListBoxTags.Items.Add(item);
            }
            // The sort descriptions are cleared first, so repeated refreshes do not stack
            // duplicate sort keys.
            controlListBoxTags.Items.SortDescriptions.Clear();
            controlListBoxTags.Items.SortDescriptions.Add(new SortDescription("Content", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Method ConvertToStringList
        /// </summary>
        private Collection<string> ConvertToStringList()
        {
            Collection<string> list = new Collection<string>();
            for (int i = 0; i < controlListBoxTags.Items.Count; i++)
            {
                // Reads the items through the ItemCollection indexer, which returns them in the
                // list's current view order.
                list.Add((controlListBoxTags.Items[i] as ListBoxItem).Content.ToString());
            }
            return list;
        }

        /// <summary>
        /// Method OnRemoveClick
        /// </summary>
        private void OnRemoveClick(object sender, RoutedEventArgs e)
        {
            // Keeps a nearby item selected after removal. With three items, removing index 2
            // leaves two, so index 1 is selected. Removing index 0 selects the item that moved
            // into index 0.
            int removeAt = controlListBoxTags.SelectedIndex;
            if (removeAt >= 0)
            {
                controlListBoxTags.Items.RemoveAt(removeAt);
                if (controlListBoxTags.Items.Count > 0)
                {
                    //note: removeAt is the ex-index of the removed element
                    if (removeAt == controlListBoxTags.Items.Count)
                        controlListBoxTags.SelectedIndex = removeAt - 1;
                    else
                        controlListBoxTags.SelectedIndex = removeAt;
                }
                else
                {
                    // Removing the last tag shows the instruction text again.
                    controlTextBlockTagInstructions.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Method OnSelectionChanged
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(controlListBoxTags.SelectedIndex != -1)
            {
                // Remove is enabled only while a tag is selected, so OnRemoveClick normally sees a
                // valid index.
                controlButtonRemove001.IsEnabled = true;
            }
            else controlButtonRemove001.IsEnabled = false;
        }

		private void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			InputValidator.KeyDownHandler(e);
		}

        private void OnPortPreviewKeyDown(object sender, KeyEventArgs e)
		{
			InputValidator.NumericKeyDownHandler(sender, e);
		}

		//No pasting of invalid characters
		private void PasswordPastingHandler(object sender, DataObjectPastingEventArgs e)
		{
			if (e.DataObject.GetDataPresent(typeof(System.String)))
			{
				String clipboard = (String)e.DataObject.GetData(DataFormats.UnicodeText);
				if (!InputValidator.IsValidCameraPassword(clipboard))
				{
					e.CancelCommand();
				}
			}
		}

		private void OnPasswordPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if (!InputValidator.IsValidCameraPassword(e.Text))
			{
				e.Handled = true;
			}
		}

		private void OnPortPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if (!InputValidator.IsNumeric(e.Text))
			{
				e.Handled = true;
			}
		}

		//No pasting of invalid characters
        private void OnPortPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
			if (e.DataObject.GetDataPresent(typeof(System.String)))
			{
				String clipboard = (String)e.DataObject.GetData(DataFormats.UnicodeText);
				if(!InputValidator.IsNumeric(clipboard))
				{
					e.CancelCommand();
				}
			}
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
			// Selects all content on focus for both text boxes and the password box. Other senders
			// are ignored.
			TextBox txtbox = sender as TextBox;
			if (null == txtbox)
			{
                PasswordBox psWordBox = sender as PasswordBox;
				if (null != psWordBox)
				{
                    psWordBox.SelectAll();
				}
			}
			else
			{
				txtbox.SelectAll();
			}            
       }

	   private void OnHostNameOrIPPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if (!InputValidator.IsValidCameraHostnameOrIPAddress(e.Text))
			{
				e.Handled = true;
			}
		}

		//No pasting of invalid characters
        private void OnHostNameOrIPPastingHandler(object sender, DataObjectPastingEventArgs e)
        {
			if (e.DataObject.GetDataPresent(typeof(System.String)))
			{
				String clipboard = (String)e.DataObject.GetData(DataFormats.UnicodeText);
				if(!InputValidator.IsValidCameraHostnameOrIPAddress(clipboard))
				{
					e.CancelCommand();
				}
			}
        }

		//Here check for unsafe input in username
		private bool HasNoErrors()
		{
            bool retVal = true;
			string errorMsg;
            // Reads Text[0], so this relies on OnTextChanged having allowed OK only with a
            // non-empty user name.
            if (Char.IsDigit(controlTextBoxUserName.Text[0]))
            {
                errorMsg = (string)String.Format(((string)Application.Current.FindResource("MsgUserStartsWithLetter")), Application.Current.FindResource("stringErrorMsgUserName").ToString());
                MessageBox.Show(errorMsg, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                retVal = false;
            }
           
            else if ( false == ViewerUIUtilities.IsAlphaNumeric(controlTextBoxUserName.Text,1))
            {
                errorMsg = (string)String.Format(((string)Application.Current.FindResource("MsgInvalidCharacters")), Application.Current.FindResource("stringErrorMsgUserName").ToString());
                MessageBox.Show(errorMsg, (string)Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
				retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Method ClosingAddCameraDialog
        /// </summary>
        private void ClosingAddCameraDialog(string ssgId, string csId, bool status, VCM_ProtocolError error)
        {
            // An empty id is detected here, but processing continues regardless.
            if (string.IsNullOrEmpty(ssgId) || string.IsNullOrEmpty(csId))
            {
                // LOG: invalid parameter
            }

            // Treated as a failure when the status is false or when any protocol error is
            // reported.
            if (!status || error != VCM_ProtocolError.VCM_NO_ERROR)
            {
                SetAddCameraUIBusy(false);

				// Removes the failed host from CamerasAdded if it is present, so a later accepted
				// close does not record it.
				if (this.m_configMngr.CamerasAdded.Contains(m_camServer.Host))
				{
					this.m_configMngr.CamerasAdded.Remove(m_camServer.Host);
				}

                ClosingDialogDelegate dlg = () =>
                {					
                    // A protocol error is shown as is. A plain false status is reported as an
                    // authentication failure, but only while connected.
                    if (error != VCM_ProtocolError.VCM_NO_ERROR)
                    {
                        ViewerUIUtilities.DisplayError(error, this);
                    }
                    else
                    {
						if (true == m_isConnectedToSSG)
						{
							// Unknown reason, either user name or password is not accepted 
							ViewerUIUtilities.DisplayError(VCM_ProtocolError.HttpAuthenticationFailure, this);
						}
					}
                    // OK is re-enabled so the user can correct the input and retry.
                    controlButtonOk.IsEnabled = true;
                };
                // BeginInvoke queues the lambda on the dispatcher without waiting for it.
                this.Dispatcher.BeginInvoke(dlg);
            }
            else
            {
                //Close the Add Camera dialog
                ClosingDialogDelegate dlg = () => {
                    // DialogResult is set only once. The busy state is cleared first, because
                    // setting it closes the modal window and OnAddCameraDialogClosing would
                    // otherwise cancel the close.
                    if (null == DialogResult)
                    {
                        SetAddCameraUIBusy(false);
                        DialogResult = true;
                    }
                };
                this.Dispatcher.BeginInvoke(dlg);
            }
        }

		private void OnPortTxtboxLostFocus(object sender, RoutedEventArgs e)
		{
			if (String.IsNullOrEmpty(this.controlTextBoxPort.Text))
			{
				// An empty port falls back to 80 when the box loses focus.
				this.controlTextBoxPort.Text = "80";
			}
			else
			{
				int portNumber;
				// Text that does not fit an Int32, such as a long digit string, fails to parse and
				// is left unchanged.
				if (Int32.TryParse(this.controlTextBoxPort.Text, out portNumber))
				{
					portNumber = ConfigUtilities.GetMinMaxPortNumber(portNumber);
					this.controlTextBoxPort.Text = portNumber.ToString();
				}
			}
		}

		// begin IConfigChildWindow implement functions	
        public IConfigChildWindow TopMost
        {
            set
            {
                m_topMost = value;

            }
            get
            {
                return m_topMost;
            }
        }

		// end IConfigChildWindow

		// begin IConfigUpdateController implement functions
		bool IConfigUpdateController.UpdateEventCallback(object sender, EventArgs e)
		{
            IConfigUpdatingClient client = sender as IConfigUpdatingClient;
            bool retVal = false;

            // Delegates to the sender's Update. With the default wiring, the sender is this
            // dialog.
            retVal = client.Update();
            return retVal;
		}

		/// <summary>
		/// Returns true as soon as the request is handed over. The real outcome arrives later
		/// through ClosingAddCameraDialog.
		/// </summary>
		public bool Update()
		{
            bool retVal = false;

            m_configMngr.AddCameraServer(m_ssgId, m_camServer, m_camera);
            retVal = true;

			return retVal;
		}

		public void SetConfigUpdatingClientController(IConfigUpdateController value)
		{
			// Replaces the self-reference set during initialization, so OnOkClick sends through
			// the given controller.
			m_configUpdateController = value;
		}

		public void SetRootParentWindow(IConfigRootParentWindow value)
		{
			// Replaces the self-reference set during initialization. AddEditTags then uses it for
			// TopMost handling and passes it on to child windows.
			m_rootParentWindow = value;
		}
		
	}
}
