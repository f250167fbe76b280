/*
 * Shows and edits one camera's settings in a modal WPF dialog. It reads the settings from the
 * camera's node in the shared XML configuration and writes changes back as edited copies through
 * the configuration manager. The constructor finds the camera node and its camera server node two
 * levels up, then registers callbacks with the configuration, thumbnail and video managers.
 * OnLoaded fills the controls and decides whether this window is the root that handles conflict
 * and permission notifications, and OnClosed unregisters the callbacks again. Saving runs from OK
 * through UpdateEventCallback and Update into SaveChanges. Camera status changes decide which
 * controls are enabled, and static fields hold the open instance and a pending thumbnail.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using VCM;
using VVM;
using System.Windows.Input;
using System.Globalization;
using CSM;
using System.Windows.Threading;
using ViewerComm.CMN;

namespace Viewer
{
    public sealed partial class CameraProperties : System.Windows.Window, IDisposable, Viewer.Interfaces.IConfigRootParentWindow, Viewer.Interfaces.IConfigUpdateController, Viewer.Interfaces.IConfigChildWindow, Viewer.Interfaces.IConfigUpdatingClient, Viewer.Interfaces.IModalProperty
    {
        /// <summary>
        /// Parameterless delegate used with Dispatcher.BeginInvoke, so that the status flag is
        /// cleared on the window's dispatcher thread whatever thread raises the video status
        /// callback.
        /// </summary>
        private delegate void EnableTheDisableButtonDelegate();
        private const string ChkInvert = "chkInvert";

        /// <summary>
        /// One-second timer started by EnableDisableControl after a disconnect or a return to a
        /// normal status. OnTimerTick keeps it running while m_isWaitingForStatus is set.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_timer;

        #region IModalProperty Members

        /// <summary>
        /// The dialog always reports itself as modal to callers of IModalProperty.
        /// </summary>
        bool Viewer.Interfaces.IModalProperty.IsModal()
        {
            return true;
        }
        #endregion

        /// <summary>
        /// The single open dialog, shared across instances. It is set only when the constructor
        /// finds the camera node and cleared in OnClosed, which is what HasInstance and GetInstance
        /// report.
        /// </summary>
        private static CameraProperties m_self;

        /// <summary>
        /// Child window currently shown on top of this root. DisplaySettingsConflictMessage uses it
        /// as the owner of the conflict warning.
        /// </summary>
        private Viewer.Interfaces.IConfigChildWindow m_topMost;
        private XmlDocument m_doc;
        private XmlNode m_root;
        private XmlNode m_camObj;
        private XmlNode m_camServerObj;
        private string m_camId;
        private string m_camServerId;
        private string m_camHost;
        private string m_ssgId;
        /// <summary>
        /// Guards ExecuteOnSettingsConflict against showing a second warning while the first modal
        /// message box is still open, since the message box runs a nested message loop that can
        /// deliver another notification.
        /// </summary>
        private bool m_hasMessageBox;
        private bool m_isModifyCameraSuccessful;
        private bool m_isModifyCameraServerSuccessful;
        private int m_modifySensorSuccessfulCount;
        private bool m_isCamServerDeleted;
        private bool m_isModifyCameraNeeded;
        private bool m_isModifyCameraServerNeeded;
        /// <summary>
        /// Last status handled by EnableDisableControl. Controls are only switched when the status
        /// category changes from this value.
        /// </summary>
        private VCM_CameraStatusType m_previousCameraStatus;
        /// <summary>
        /// False until EnableDisableControl has run once, so the first call applies its control
        /// states even when the status equals the baseline read in the constructor.
        /// </summary>
        private bool m_isInitialControlStatesSet;
        /// <summary>
        /// Port parsed from the configuration in PopulateUI, for example "8080" gives 8080.
        /// </summary>
        private int m_defaultPortValue;
        private VCM_ConfigMngr m_configMngr;
        private ThumbnailMngr m_thumbnailMngr;
        private Collection<string> m_cameraProperties;
        /// <summary>
        /// Static, so a thumbnail set through TemporaryThumbnail is seen by any instance. It takes
        /// precedence over the stored thumbnail until it is saved or discarded.
        /// </summary>
        private static ImageSource m_tempThumbnail;
        private VideoWindowFrameworkElement m_vw;
        private VVM_VideoMngr m_videoMngr;
        private Viewer.Interfaces.IConfigUpdateController m_configUpdateController;
        private Viewer.Interfaces.IConfigRootParentWindow m_rootParentWindow;
        /// <summary>
        /// While true, OnTimerTick returns without stopping the timer. OnCameraConnectionStatus
        /// clears it when a DATABASE status arrives.
        /// </summary>
        private bool m_isWaitingForStatus;

        /// <summary>
        /// Needs both ids to locate the camera. If the group node or the camera node is not found,
        /// m_camObj stays null and the UI-filling code skips its work. Any exception while reading
        /// the XML is swallowed, leaving the later fields unset.
        /// </summary>
        public CameraProperties(string ssgId, string camId)
        {
            InitializeComponent();
            m_configMngr = VCM_ConfigMngr.GetInstance();
            // Registration order matters only for OnClosed, which passes new delegate instances
            // for the same methods to unregister. Those compare equal because delegate equality
            // checks target and method.
            m_configMngr.RegisterClient(new VCM.ConfigUpdateCallback(UpdateData));
            m_configMngr.RegisterForUpdateTagName(new VCM.UpdateTagNameCallback(UpdateTagNameListBox));
            m_camId = camId;
            m_ssgId = ssgId;
                    
            m_timer = new DispatcherTimer();
            // 1000 milliseconds, so the timer ticks once per second.
            m_timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            m_timer.Tick += new EventHandler(OnTimerTick);
            
            // Baseline status for EnableDisableControl, taken before any status callback is
            // registered.
            m_previousCameraStatus = m_configMngr.GetCameraStatus(ssgId, camId);

            try
            {
                // The preview tab is collapsed, so LoadPreviewWindow only runs if code elsewhere
                // makes that tab selectable.
                TabItemPreviewInCameraProperties.Visibility = Visibility.Collapsed;

                m_doc = m_configMngr.XmlConfigDOM;
                m_root = m_configMngr.GetSsgConfigNode(ssgId);

                if (m_root != null)
                {
                    // Selects the first CameraObject under this group's configuration whose ID
                    // child equals camId.
                    m_camObj = m_root.SelectSingleNode("descendant::CameraObject[ID='" + camId + "']");

                    if (m_camObj != null)
                    {
                        // The camera server node is two levels above the camera node. Its ID and
                        // Host are cached for matching update notifications.
                        m_camServerObj = m_camObj.ParentNode.ParentNode;
                        m_camServerId = m_camServerObj.SelectSingleNode("ID").InnerText;
                        m_camHost = m_camServerObj.SelectSingleNode("Host").InnerText;

                        controlTextBoxCamName.FontFamily = new FontFamily("meiryo, Yu Gothic UI");
                        controlTextBoxCamName.Text = m_camObj.SelectSingleNode("CameraName").InnerText;

                        // The status text is bound to the node's CameraStatus through XPath and
                        // the app's CameraStatusConverter resource, instead of being copied once.
                        Binding b = new Binding();
                        b.Source = m_camObj;
                        b.XPath = "descendant::CameraStatus";
                        b.Converter = App.Current.FindResource("CameraStatusConverter1") as CameraStatusConverter;
                        controlTextBlockIdle.SetBinding(System.Windows.Controls.TextBlock.TextProperty, b);
                        this.Title = string.Format((string)App.Current.FindResource("stringMsgCameraProperties"), this.controlTextBoxCamName.Text);

                        // Set only on this successful path, so HasInstance stays false if the
                        // camera could not be found.
                        m_self = this;
                    }

                }
            }
            catch
            {

            }

            m_thumbnailMngr = ThumbnailMngr.GetInstance();
            // Registered after the config lookup so the callbacks can use m_ssgId and m_camId.
            // RefreshThumbnailImage is called once right away to show an image before any update
            // arrives.
            m_thumbnailMngr.RegisterCallBacks(new ThumbnailMngr.UpdateReceived(RefreshThumbnailImage));
            m_thumbnailMngr.RegisterViewThumbnailCallBacks(ssgId, camId, new ThumbnailMngr.ViewThumbnailDelegate(UpdateThumbnailSource));
            RefreshThumbnailImage(m_ssgId, m_camId);

            ViewerUIUtilities.VcmConfigMngr.RegisterForCamStatus(new VCM.CameraStatusUpdateCallback(CameraStatusUpdate));
            EnableDisableTabsForEditing();

            m_videoMngr = VVM.VVM_VideoMngr.GetInstance();
            // Connection status callbacks feed OnCameraConnectionStatus, which ends the waiting
            // state used by the timer.
            m_videoMngr.RegisterForCameraStatus(m_ssgId, m_camId, new VVM.OnStatusCallback(OnCameraConnectionStatus));
            m_videoMngr.IsRegisterOnCameraConnectionStatus = true;

            // Turns off the input method editor for the user name, password, IP and port boxes, so
            // these fields take direct keyboard input.
            InputMethod.SetIsInputMethodEnabled(controlTextBoxUserName, false);
            InputMethod.SetIsInputMethodEnabled(controlPasswordBoxUserPassword, false);
            InputMethod.SetIsInputMethodEnabled(controlTextBoxIP, false);
            InputMethod.SetIsInputMethodEnabled(controlTextBoxPort, false);

            m_cameraProperties = new Collection<string>();
        }

        /// <summary>
        /// Chooses the image in a fixed order: a pending temporary thumbnail first, then the stored
        /// thumbnail, otherwise a fetch request. Calls for other cameras or an empty group id are
        /// ignored.
        /// </summary>
        private void RefreshThumbnailImage(string groupId, string camId)
        {
            if (groupId == m_ssgId && camId == m_camId && !string.IsNullOrEmpty(groupId))
            {
                ImageSource storedThumbnail = null;
                m_thumbnailMngr.GetStoredThumbnailImage(groupId, camId, ref storedThumbnail);
                if (m_tempThumbnail != null)
                {
                    this.controlImageThumbnail.Source = m_tempThumbnail;
                }
                else if (storedThumbnail != null)
                {
                    this.controlImageThumbnail.Source = storedThumbnail;
                }
                else
                {
                    // Nothing to show yet. The fetched image is expected to arrive later through
                    // the UpdateThumbnailSource callback.
                    m_thumbnailMngr.GetThumbnail(m_ssgId, m_camId, null, false);
                }
            }
        }

        private void UpdateThumbnailSource(string groupId, string camId, ImageSource source)
        {
            this.controlImageThumbnail.Source = source;
        }

        /// <summary>
        /// Enables or disables both the General and Advanced grids as a whole, from the edit-camera
        /// permission alone.
        /// </summary>
        private void EnableDisableTabsForEditing()
        {
            bool hasEditCameraPermission = m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM_PermissionType.VCM_PERM_EDITCAMERA);
            controlGridGeneral.IsEnabled = hasEditCameraPermission;
            controlGridAdvanced.IsEnabled = hasEditCameraPermission;
        }
        /// <summary>
        /// Fills the UI and applies the status-based control states. It then takes the root-window
        /// role when no parent has assigned both the root window and the update controller.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            if (DialogResult.HasValue)
            {
                //Window has already been Closed
                return;
            }
            ViewerUIUtilities.SetRenderMode(this, System.Windows.Interop.RenderMode.SoftwareOnly);
            PopulateUI();
            // The width is fixed from the desired size before layout. UpdateLayout runs before the
            // height is read, so the height reflects layout with the General tab selected.
            controlTabControl001.Width = controlTabControl001.DesiredSize.Width;
            controlTabItemGeneral.IsSelected = true;
            this.UpdateLayout();
            controlTabControl001.Height = controlTabControl001.DesiredSize.Height;
            controlTextBoxCamName.Focus();            
            VCM_CameraStatusType camStatus = m_configMngr.GetCameraStatus(m_ssgId, m_camId);
            EnableDisableControl(camStatus);

            // If either reference is missing, both are reset to this window, so a child needs both
            // set before it loads.
            if (m_rootParentWindow == null || m_configUpdateController == null)
            {
                m_rootParentWindow = this;
                m_configUpdateController = this;
            }

            // Only the root window listens for external config conflicts and permission changes,
            // and OnClosed unregisters under the same condition.
            if (m_rootParentWindow == this)
            {
                ViewerUIUtilities.VcmConfigMngr.RegisterForNotifyConfigUpdate(new VCM.NotifyConfigUpdateFromExternal(ExecuteOnSettingsConflict));
                ViewerUIUtilities.VcmConfigMngr.RegisterForSpecificPermissions(new VCM.PermissionSpecificUpdateCallback(UpdateForPermissionChange));
            }
        }

        /// <summary>
        /// Reads the frame rate setting with the current culture, falling back to 5. For example
        /// "12" gives 12, while "abc", "0" or "-3" give 5. With NumberStyles.Number in an English
        /// culture, "7,5" reads as 75 because the comma is a group separator.
        /// </summary>
        private double GetPreviewTabFrameRate()
        {
            double frameRate = 0;
            string frameRateFromSettings = CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(ViewerComm.CMN.keyWords.CONFIG_VIDEO_FRAMERATE);
            if (!string.IsNullOrEmpty(frameRateFromSettings))
            {
                double.TryParse(frameRateFromSettings, NumberStyles.Number, NumberFormatInfo.CurrentInfo, out frameRate);
            }

            if (frameRate <= 0)
            {
                frameRate = double.Parse("5");
            }

            return frameRate;
        }

        /// <summary>
        /// Builds the live preview inside the preview grid at the grid's size and the highest
        /// resolution. It does nothing when either id is empty.
        /// </summary>
        private void LoadPreviewWindow()
        {
            if (!((string.IsNullOrEmpty(m_ssgId)) || (string.IsNullOrEmpty(m_camId))))
            {
                m_vw = new VideoWindowFrameworkElement(m_ssgId, m_camId, GridPreviewTabInCameraProperties.Width, GridPreviewTabInCameraProperties.Height, false, false, false);
                m_vw.Resolution = VWResolutionType.VW_MAX;
                m_vw.SetFrameRate(GetPreviewTabFrameRate());
                GridPreviewTabInCameraProperties.Children.Add(m_vw);
            }
        }

        /// <summary>
        /// Selecting the preview tab creates the preview. Any other selection tears it down through
        /// Dispose, which does nothing when no preview exists.
        /// </summary>
        private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(controlTabControl001.SelectedItem.Equals(TabItemPreviewInCameraProperties))
            {
                LoadPreviewWindow();
            }
            else
            {
                Dispose();
            }
        }

        /// <summary>
        /// Can be called repeatedly: m_vw is nulled at the end, so later calls do nothing. The
        /// element leaves the visual tree, then live video stops, callbacks are unregistered and
        /// the camera connection is dropped before the element itself is disposed.
        /// </summary>
        public void Dispose()
        {
            if (m_vw != null)
            {
                if (GridPreviewTabInCameraProperties.Children.Count > 0)
                {
                    GridPreviewTabInCameraProperties.Children.Remove(m_vw);
                }

                m_vw.StopLiveVideo();
                m_vw.UnregisterCallbacks();
                m_videoMngr.DisconnectCameraObject(m_ssgId, m_camId);
                
                m_vw.Dispose();
                m_vw = null;
            }
        }

        /// <summary>
        /// Refreshes every displayed field from the cached camera and camera server nodes, then
        /// applies the permission-based lock. Any exception stops filling at that point and is
        /// swallowed, leaving the remaining fields as they were.
        /// </summary>
        private void PopulateUI()
        {
            try
            {
                if (m_camObj != null)
                {
                    controlTextBoxCamName.Text = m_camObj.SelectSingleNode("descendant::CameraName").InnerText;
                    Title = string.Format((string)App.Current.FindResource("stringMsgCameraProperties"), this.controlTextBoxCamName.Text);

                    controlTextBlockCamModel.Text = m_camServerObj.SelectSingleNode("CameraServerType").InnerXml;

                    // The tag list is rebuilt from scratch, with each KeywordRef converted to its
                    // display name.
                    controlListBoxTags.Items.Clear();
                    XmlNodeList nodeList = m_camObj.SelectNodes("descendant::KeywordRef");
                    if (nodeList.Count != 0)
                    {
                        controlTextBlockTagInstructions.Visibility = Visibility.Hidden;
                        foreach (XmlNode node in nodeList)
                        {
                            ListBoxItem newItem = new ListBoxItem();
                            newItem.Content = m_configMngr.TransformKeywordRefToName(m_ssgId, node.InnerText.Trim());
                            controlListBoxTags.Items.Add(newItem);
                        }
                        //sort the listBox contents
                        controlListBoxTags.Items.SortDescriptions.Clear();
                        // SortDescriptions are cleared first so repeated calls do not add
                        // duplicate sort rules.
                        controlListBoxTags.Items.SortDescriptions.Add(new SortDescription("Content", ListSortDirection.Ascending));
                    }
                    else
                    {
                        //keywords folder is empty, hence set the visibility 
                        //of TextBlock as Visible to display the instructions
                        controlTextBlockTagInstructions.Visibility = Visibility.Visible;
                    }

                    controlTextBoxIP.Text = m_camServerObj.SelectSingleNode("Host").InnerXml;
                    controlTextBoxPort.Text = m_camServerObj.SelectSingleNode("Port").InnerXml;
                    // An empty or non-numeric port leaves the default port value at 0, and the
                    // fields that follow are still filled in.
                    int.TryParse(controlTextBoxPort.Text, out m_defaultPortValue);
                    controlTextBoxUserName.Text = m_camServerObj.SelectSingleNode("User").InnerXml;
                    controlPasswordBoxUserPassword.Password = m_configMngr.DecodePassword(m_camServerObj.SelectSingleNode("Password").InnerXml);
                    bool ssl = false;
                    // bool.TryParse accepts "true" or "false" in any case. Any other value leaves
                    // the checkbox in its previous state.
                    bool parseResult = bool.TryParse(m_camServerObj.SelectSingleNode("SSL").InnerXml, out ssl);
                    if (parseResult)
                    {
                        controlCheckBoxSSL.IsChecked = ssl;
                    }

                    string strEnabled = m_camServerObj.SelectSingleNode("Enabled").InnerText;

                    // Culture-aware, case-sensitive comparison, so "True" counts as not enabled
                    // and the button offers "EnableCamera".
                    if (String.Compare(strEnabled, "true") == 0)
                    {
                        controlButtonDisableCamera.Content = (string)App.Current.FindResource("DisableCamera");
                    }
                    else
                    {
                        controlButtonDisableCamera.Content = (string)App.Current.FindResource("EnableCamera");
                    }

                    // The storage server group is searched for from the camera server's parent, by
                    // m_ssgId, to show its name.
                    XmlNode camSvrNode = m_camServerObj.ParentNode;
                    XmlNode ssgObj = camSvrNode.SelectSingleNode("descendant::StorageServerGroupObject[ID='" + m_ssgId + "']");
                    controlTextBoxSSG.Text = ssgObj.SelectSingleNode("StorageServerGroupName").InnerText;
                    DisableControls();
                }
            }
            catch
            {

            }
        }

        private void EnableDisableControlGeneral(bool isEnable)
        {
            controlButtonUpdate.IsEnabled = false;
            controlTextBoxCamName.IsEnabled = false;
            controlTextBlockTagInstructions.IsEnabled =false;
            controlButtonEditTags.IsEnabled = false;
        }

        private void EnableDisableControlAdvance(bool isEnable)
        {
            controlTextBoxUserName.IsEnabled = false;
            controlTextBoxPort.IsEnabled = false;
            controlPasswordBoxUserPassword.IsEnabled = false;
            controlTextBoxIP.IsEnabled = false;
            controlButtonDisableCamera.IsEnabled = false;
            controlCheckBoxSSL.IsEnabled = false;             
        }

        /// <summary>
        /// Asks the camera whether it reports SSL information. The SSL checkbox ends up enabled
        /// only with edit permission, isEnable true, and an SSL element present in the reply.
        /// </summary>
        private void EnableDisableSSLSupport(bool isEnable)
        {
            if (m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM_PermissionType.VCM_PERM_EDITCAMERA))
            {
                if (isEnable)
                {
                    XmlDocument isSslSupportedDoc = CSM_CameraSettingsMngr.GetInstance().CheckIfCameraSupportedFeature(m_ssgId, m_camId, "<vbc:CameraInfo xmlns:vbc=\"http://www.selnevel.com/ns/networkcamera/VBC\"><vbc:SSLInfo/></vbc:CameraInfo>");
                    XmlNode sslNode = isSslSupportedDoc.SelectSingleNode("descendant::SSL");

                    controlCheckBoxSSL.IsEnabled = false;

                    if (sslNode != null)
                    {
                        if (m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM_PermissionType.VCM_PERM_EDITCAMERA))
                        {
                            controlCheckBoxSSL.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    controlCheckBoxSSL.IsEnabled = false;
                }
            }
            else
            {
                controlCheckBoxSSL.IsEnabled = false;
            }
        }

        /// <summary>
        /// With no tag selected (SelectedIndex -1) the answer is false. Otherwise the answer
        /// depends on the configuration manager's check of the camera's current status.
        /// </summary>
        private bool EnableBtnRemove()
        {
            if (controlListBoxTags.SelectedIndex != -1)
            {
                VCM_CameraStatusType status = m_configMngr.GetCameraStatus(m_ssgId, m_camId);
                return m_configMngr.CheckCamBasedOnStatusType(status);
            }
            return false;
        }

        #region event handlers from CameraPropertiesDialog

        /// <summary>
        /// A deleted camera server ends the dialog with a warning and no save. A disabled Apply
        /// button means nothing is pending, so OK just closes. Otherwise the input is validated and
        /// saved through the update controller, and the dialog closes only if that save reports
        /// success.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (m_isCamServerDeleted)
            {
                string strCamSvrAlreadyDeletedError = (string)App.Current.FindResource("MsgCamServerAlreadyDeleted");
                System.Windows.MessageBox.Show(this, strCamSvrAlreadyDeletedError, (string)System.Windows.Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Warning);

                Close();
                return;
            }

            if (controlButtonApply.IsEnabled == true)
            {

                if (!IsValidEntry())
                {
                    return;
                }

                if (m_tempThumbnail != null)
                {
                    // The pending thumbnail is handed to the thumbnail manager before the settings
                    // are saved.
                    m_thumbnailMngr.SetThumbnail(m_ssgId, m_camId, m_tempThumbnail);
                }

                // Covers OK being clicked before OnLoaded assigned a controller.
                if (m_configUpdateController == null)
                {
                    SetConfigUpdatingClientController(this);
                }
                if (m_configUpdateController.UpdateEventCallback(this, null))
                {
                    Close();
                }
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Host validation returns at once without a message here. The user name check shows its
        /// own warning and then reports failure.
        /// </summary>
        private bool IsValidEntry()
        {
            bool isValidAll = true;
            // check host name validity
            if (!ViewerUIUtilities.IsValidCameraIpOrHostName(controlTextBoxIP.Text))
            {
                return false;
            }
            // check user name validity
            if (!ViewerUIUtilities.IsAlphaNumeric(controlTextBoxUserName.Text, 3))
            {
                string errorInvalidUserName = (string)System.Windows.Application.Current.FindResource("stringErrorMsgUserName");
                string strError = string.Format((string)App.Current.FindResource("MsgInvalidCharacters"), errorInvalidUserName);
                System.Windows.MessageBox.Show(strError, (string)System.Windows.Application.Current.FindResource("MsgProductName"), MessageBoxButton.OK, MessageBoxImage.Warning);
                isValidAll = false;
            }

            return isValidAll;
        }

        /// <summary>
        /// Applies the camera server changes first, then the camera changes, each through an edited
        /// clone of the cached node so the shared DOM is only changed by ModifyConfig. Each flag is
        /// cleared before its attempt and restored on failure, so a later OK or Apply retries only
        /// the part that failed. The pending thumbnail is dropped only when both parts succeed.
        /// </summary>
        private bool SaveChanges()
        {
            if (m_isModifyCameraServerNeeded)
            {
                m_isModifyCameraServerNeeded = false;
                XmlNode camSvrNode = m_camServerObj.Clone();
                camSvrNode.SelectSingleNode("Host").InnerText = controlTextBoxIP.Text;
                camSvrNode.SelectSingleNode("Port").InnerText = controlTextBoxPort.Text;
                camSvrNode.SelectSingleNode("User").InnerText = controlTextBoxUserName.Text;
                camSvrNode.SelectSingleNode("Password").InnerText = controlPasswordBoxUserPassword.Password;
                bool isSSL;
                if (controlCheckBoxSSL.IsChecked.Value)
                {
                    camSvrNode.SelectSingleNode("SSL").InnerText = "true";
                    isSSL = true;
                }
                else
                {
                    camSvrNode.SelectSingleNode("SSL").InnerText = "false";
                    isSSL = false;
                }
                VCM_ProtocolError error = VCM_ProtocolError.VCM_NO_ERROR;
                // Succeeds only when ModifyConfig returns true and also reports VCM_NO_ERROR. On
                // failure the error is shown and the camera part is not attempted.
                if (!(m_configMngr.ModifyConfig(m_ssgId, camSvrNode, out error) && error == VCM_ProtocolError.VCM_NO_ERROR))
                {
                    m_isModifyCameraServerNeeded = true;
                    ViewerUIUtilities.DisplayError(error);
                    return false;
                }

                // The video manager is told the new SSL choice only after the server change was
                // accepted.
                VVM.VVM_VideoMngr.GetInstance().SetSSLSupport(m_ssgId, m_camId, isSSL);
            }
            if (m_isModifyCameraNeeded)
            {
                // The flag is cleared before the edit and set again if CameraInfoEdit fails.
                m_isModifyCameraNeeded = false;
                
                if(!CameraInfoEdit())
                {
                    m_isModifyCameraNeeded = true;
                    return false;
                }               
            }

            m_tempThumbnail = null;
            return true;
        }

        /// <summary>
        /// OK and Apply are enabled together, and only when IP, port, user name and password are
        /// all non-empty. For example, clearing just the password disables both buttons.
        /// </summary>
        private void EnableOkApplyButton()
        {
            if (string.IsNullOrEmpty(controlTextBoxIP.Text) ||
                 string.IsNullOrEmpty(controlTextBoxPort.Text) ||
                 string.IsNullOrEmpty(controlTextBoxUserName.Text) ||
                 string.IsNullOrEmpty(controlPasswordBoxUserPassword.Password))
            {
                this.controlButtonOk.IsEnabled = false;
                this.controlButtonApply.IsEnabled = false;
            }
            else
            {
                this.controlButtonOk.IsEnabled = true;
                this.controlButtonApply.IsEnabled = true;
            }
        }
        #endregion

        #region timer tick event
        /// <summary>
        /// While waiting for a status the tick returns early and the timer keeps running, so the
        /// check repeats every second. Otherwise the timer stops after one pass. The
        /// advanced-controls routine is called only when the button currently offers
        /// "EnableCamera".
        /// </summary>
        void OnTimerTick(object sender, EventArgs e)
        {
            if (m_isWaitingForStatus)
                return;
            string disableCamera = (string)App.Current.FindResource("EnableCamera");
            m_timer.Stop();
            if (disableCamera.Equals(controlButtonDisableCamera.Content.ToString()))
                EnableDisableControlAdvance(true);
        }

        /// <summary>
        /// Returns the tag display names in the list box's current order.
        /// </summary>
        private Collection<string> ConvertToStringList()
        {
            Collection<string> list = new Collection<string>();
            for (int i = 0; i < controlListBoxTags.Items.Count; i++)
            {
                list.Add((controlListBoxTags.Items[i] as ListBoxItem).Content.ToString());
            }
            return list;
        }
        #endregion

        /// <summary>
        /// Builds a copy of the camera node with the edited name and a Keywords list rebuilt from
        /// the list box, then submits it. Any exception or a rejected change returns false, which
        /// SaveChanges uses to keep the camera change pending.
        /// </summary>
        private bool CameraInfoEdit()
        {
            try
            {
                if (m_camObj != null)
                {
                    XmlNode camElem = m_camObj.Clone();

                    camElem.SelectSingleNode("descendant::CameraName").InnerText = controlTextBoxCamName.Text;

                    XmlNode keywordsNode = camElem.SelectSingleNode("descendant::Keywords");

                    // RemoveAll drops every existing child and attribute of Keywords, so the list
                    // box becomes the full set of tags.
                    keywordsNode.RemoveAll();

                    for (int i = 0; i < controlListBoxTags.Items.Count; i++)
                    {
                        string keywordName = (controlListBoxTags.Items[i] as ListBoxItem).Content.ToString();
                        // Elements are created from m_doc because the clone belongs to that
                        // document, and AppendChild rejects nodes owned by another document.
                        XmlElement kwElement = m_doc.CreateElement("KeywordRef");
                        // Each display name is mapped back to its keyword reference, the reverse
                        // of the conversion PopulateUI uses.
                        kwElement.InnerText = m_configMngr.TransformKeywordNameToRef(m_ssgId, keywordName);
                        keywordsNode.AppendChild(kwElement);
                    }

                    if (m_configMngr.ModifyConfig(m_ssgId, camElem))
                    {
                        Title = string.Format((string)App.Current.FindResource("stringMsgCameraProperties"), controlTextBoxCamName.Text);
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        #region update event
        /// <summary>
        /// Reacts only to updates for this group that name this camera's server id, or this
        /// camera's id once the camera node is known. It then re-selects the camera node from
        /// m_root so the cached nodes are current.
        /// </summary>
        private void UpdateData(string ssgId, string camServerId, VCM_UpdateType type)
        {
            if (!string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camServerId) && ssgId.Equals(m_ssgId))
            {
                if (camServerId.Equals(m_camServerId) || (camServerId.Equals(m_camId) && m_camObj != null))
                {
                    m_camObj = m_root.SelectSingleNode("descendant::CameraObject[ID='" + m_camId + "']");
                    if (m_camObj != null)
                    {
                        m_camServerObj = m_camObj.ParentNode.ParentNode;

                        // The three success markers are reset on every update. In this method only
                        // a CameraConfig update sets one of them, which leads to the change
                        // notification and log entry.
                        m_isModifyCameraSuccessful = false;
                        m_isModifyCameraServerSuccessful = false;
                        m_modifySensorSuccessfulCount = 0;

                        if (type == VCM_UpdateType.CAM_SERVER_REMOVED)
                        {
                            // Remembered so that OnOkClick warns and closes instead of saving.
                            m_isCamServerDeleted = true;
                        }
                        else
                        {
                            switch (type)
                            {
                                case VCM_UpdateType.CameraConfig:
                                    m_isModifyCameraSuccessful = true;
                                    break;
                                case VCM_UpdateType.VCM_UPDTYPE_DISABLE_CAMERASERVER:
                                    controlButtonDisableCamera.Content = (string)App.Current.FindResource("EnableCamera");
                                    break;
                                case VCM_UpdateType.VCM_UPDTYPE_ENABLE_CAMERASERVER:
                                    controlButtonDisableCamera.Content = (string)App.Current.FindResource("DisableCamera");
                                    break;
                            }

                            if (m_isModifyCameraSuccessful || m_isModifyCameraServerSuccessful || m_modifySensorSuccessfulCount == 2)
                            {

                                ((App)App.Current).NotifyCameraPropertiesChange();
                                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.VLM_LL_TRACE, "Updated camera properties: " + camServerId);
                            }

                            this.Title = string.Format((string)App.Current.FindResource("stringMsgCameraProperties"), this.controlTextBoxCamName.Text);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a keyword rename or deletion to the first matching tag. For example, "Lobby"
        /// renamed to "Entrance" relabels that item, and an empty new name removes it. Only the
        /// first match is handled, and the instruction text reappears when the list becomes empty.
        /// </summary>
        private void UpdateTagNameListBox(string oldKeywordName, string newKeywordName, string ssgId)
        {
            for (int i = 0; i < controlListBoxTags.Items.Count; i++)
            {
                ListBoxItem item = (ListBoxItem)controlListBoxTags.Items[i];
                // if deleting that item from the tag list
                if (item != null && item.Content != null && item.Content.Equals(oldKeywordName))
                {
                    // if new name is not empty then update the name in tag list
                    if (!string.IsNullOrEmpty(newKeywordName))
                    {
                        item.Content = newKeywordName;
                        break;
                    }
                    //otherwise, deleted that item from list, because its parent keyword was removed
                    else
                    {
                        controlListBoxTags.Items.RemoveAt(i);
                        break;
                    }
                }
            }

            //if no items exist in the tag list, then keywords folder is empty, 
            //hence set the visibility of TextBlock as visible to display the instructions
            if (controlListBoxTags.Items.Count == 0)
                controlTextBlockTagInstructions.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Handles changes made elsewhere to this camera or its server while the dialog is open.
        /// The listed success notifications show a warning, discard the pending thumbnail, reload
        /// the thumbnail and the fields from the configuration, and disable Apply, so local edits
        /// are dropped. Other update names do nothing.
        /// </summary>
        private void ExecuteOnSettingsConflict(string ssgId, string csId, string updateName)
        {
            if (ssgId.Equals(m_ssgId))
            {
                if (csId.Equals(m_camServerId) || csId.Equals(m_camId))
                {
                    switch (updateName)
                    {
                        case "ModifyCameraSuccess":
                        case "DisableCameraServerSuccess":
                        case "EnableCameraServerSuccess":
                        case "ModifyOpaqueDataSuccess":
                        case "ModifyCameraServerSuccess":
                            if (m_hasMessageBox == false)
                            {
                                m_hasMessageBox = true;

                                DisplaySettingsConflictMessage();

                                // The flag is cleared right after the modal message returns, so
                                // later conflicts are announced again.
                                m_hasMessageBox = false;

                                m_tempThumbnail = null;
                                RefreshThumbnailImage(ssgId, m_camId);
                                PopulateUI();

                                controlButtonApply.IsEnabled = false;
                            }
                            break;
                        default:
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the group whose permissions changed is the group this client is connected
        /// to for ssgId, and only for the two listed update types.
        /// </summary>
        private void UpdateForPermissionChange(string ssgId, string groupId, XmlNodeList permissionRefNodes, VCM_UpdateType updateType)
        {
            string connectedGroup = string.Empty;
            connectedGroup = VCM_ConfigMngr.GetInstance().GetConnectedGrpId(ssgId);

            if (!string.IsNullOrEmpty(ssgId) && connectedGroup.Equals(groupId))
            {
                switch (updateType)
                {
                    case VCM_UpdateType.AddedToGroup:
                    case VCM_UpdateType.CAM_GROUP_CONTROL_PERMISSION_REMOVED:
                        foreach (XmlNode node in permissionRefNodes)
                        {
                            if (string.Equals(node.InnerText, VCM_PermissionType.VCM_PERM_EDITCAMERA.ToString()))
                            {
                                break;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        private void CloseOnNoEditCameraPermission()
        {
            if (!m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM_PermissionType.VCM_PERM_EDITCAMERA))
            {
                Close();
            }
        }
        #endregion

        /// <summary>
        /// Clears the static pending thumbnail and m_self so a later dialog starts fresh and
        /// HasInstance reports false. Tearing down the preview and unregistering the callbacks
        /// stops the managers from calling into this closed window.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            if (m_tempThumbnail != null)
            {
                m_tempThumbnail = null;
            }
            Dispose();
            m_configMngr.UnregisterClient(new VCM.ConfigUpdateCallback(UpdateData));
            m_configMngr.UnregisterForUpdateTagName(new VCM.UpdateTagNameCallback(UpdateTagNameListBox));
            m_thumbnailMngr.UnregisterCallBacks(new ThumbnailMngr.UpdateReceived(RefreshThumbnailImage));
            m_thumbnailMngr.UnregisterViewThumbnailCallBacks(m_camId, m_ssgId, new ThumbnailMngr.ViewThumbnailDelegate(UpdateThumbnailSource));
            m_videoMngr.UnRegisterForCameraStatus(m_ssgId, m_camId, new VVM.OnStatusCallback(OnCameraConnectionStatus));
            m_videoMngr.IsRegisterOnCameraConnectionStatus = false;
            ViewerUIUtilities.VcmConfigMngr.UnregisterForCamStatus(new VCM.CameraStatusUpdateCallback(CameraStatusUpdate));
            // Mirrors OnLoaded: only the root registered these two callbacks.
            if (m_rootParentWindow == this)
            {
                ViewerUIUtilities.VcmConfigMngr.UnregisterForNotifyConfigUpdate(new VCM.NotifyConfigUpdateFromExternal(ExecuteOnSettingsConflict));
                ViewerUIUtilities.VcmConfigMngr.UnregisterForSpecificPermissions(new VCM.PermissionSpecificUpdateCallback(UpdateForPermissionChange));
            }
            m_self = null;
        }

        /// <summary>
        /// Applied last in PopulateUI, so a user without edit-camera permission sees the filled-in
        /// fields with editing locked.
        /// </summary>
        private void DisableControls()
        {
            if (!m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM_PermissionType.VCM_PERM_EDITCAMERA))
            {
                EnableDisableControlGeneral(false);
                EnableDisableControlAdvance(false);
                controlButtonDisableCamera.IsEnabled = false;
            }
        }

        #region update event
        /// <summary>
        /// Status notifications for other cameras are ignored.
        /// </summary>
        private void CameraStatusUpdate(string ssgId, string camId, VCM_CameraStatusType camStatus)
        {
            if (m_ssgId == ssgId && m_camId == camId)
            {
                EnableDisableControl(camStatus);
            }
        }
        /// <summary>
        /// Switches controls only when the status moves into a different category (updating or
        /// database switching, disconnected, or anything else), or on the first call. For example,
        /// UPDATING followed by DATABASE_SWITCHING leaves the controls alone, while DISCONNECTED
        /// followed by a normal status resets them and starts the timer.
        /// </summary>
        private void EnableDisableControl(VCM_CameraStatusType camStatus)
        {
            if (camStatus == VCM_CameraStatusType.UPDATING_IN_PROGRESS || camStatus == VCM_CameraStatusType.DATABASE_SWITCHING_IN_PROGRESS)
            {
                //if previous status is not updating, dont enable/disable controls
                if ((m_previousCameraStatus != VCM_CameraStatusType.UPDATING_IN_PROGRESS && m_previousCameraStatus != VCM_CameraStatusType.DATABASE_SWITCHING_IN_PROGRESS)
                    || !m_isInitialControlStatesSet)
                {
                    EnableDisableControlGeneral(false);
                    EnableDisableControlAdvance(false);
                }
            }
            else if (camStatus == VCM_CameraStatusType.VCM_CAM_DISCONNECTED)
            {
                // A disconnect also locks the enable/disable button and starts the one-second
                // timer if it is not already running.
                if (m_previousCameraStatus != VCM_CameraStatusType.VCM_CAM_DISCONNECTED || !m_isInitialControlStatesSet)
                {
                    EnableDisableControlGeneral(false);
                    EnableDisableControlAdvance(false);
                    controlButtonDisableCamera.IsEnabled = false;
                    if (!m_timer.IsEnabled)
                        m_timer.Start();
                }
            }
            else
            {
                // Leaving an updating or disconnected state, or the first call, resets the
                // controls and starts the timer.
                if ((m_previousCameraStatus == VCM_CameraStatusType.UPDATING_IN_PROGRESS || 
                    m_previousCameraStatus == VCM_CameraStatusType.DATABASE_SWITCHING_IN_PROGRESS || 
                    m_previousCameraStatus == VCM_CameraStatusType.VCM_CAM_DISCONNECTED) 
                    || !m_isInitialControlStatesSet)
                {
                    EnableDisableControlGeneral(true);
                    EnableDisableControlAdvance(false);
                    controlButtonDisableCamera.IsEnabled = false;
                    if (!m_timer.IsEnabled)
                        m_timer.Start();
                }
            }

            // Stored after every call, whether or not controls changed, so the next call compares
            // against this status.
            m_previousCameraStatus = camStatus;
            m_isInitialControlStatesSet = true;
        }

        /// <summary>
        /// The warning is owned by this window unless a child is on top. In that case the child is
        /// used if it is a Window; otherwise no message is shown.
        /// </summary>
        private void DisplaySettingsConflictMessage()
        {
            string errorString = string.Format((string)App.Current.FindResource("MsgSettingsConflictError"));
            if (m_rootParentWindow.TopMost == null)
            {
                MessageDisplayer.WarningMessage(this, errorString);
            }
            else
            {
                Window win = m_rootParentWindow.TopMost as Window; 
                    
            if (win != null)
            {
                MessageDisplayer.WarningMessage(win, errorString);
            }
        }
        }
        #endregion

        /// <summary>
        /// Precondition: the window must implement IConfigChildWindow, or the cast throws. The
        /// child is given the same root and update controller as this window and recorded as
        /// TopMost before being shown modally. The result is the dialog's result, which ShowDialog
        /// has set by the time it returns.
        /// </summary>
        private bool LaunchConfigChildModalWindow(Window configChildWindow)
        {
            configChildWindow.Owner = this;
            configChildWindow.Icon = Icon;
            Viewer.Interfaces.IConfigChildWindow childWindow = (Viewer.Interfaces.IConfigChildWindow)(object)configChildWindow;
            childWindow.SetRootParentWindow(m_rootParentWindow);
            childWindow.SetConfigUpdatingClientController(m_rootParentWindow);
            m_rootParentWindow.TopMost = childWindow;
            bool dialogSuccess = configChildWindow.ShowDialog().Value;
            return dialogSuccess;
        }
        private void EnableCameraDisableEnableButton()
        {
            m_isWaitingForStatus = false;
        }

        /// <summary>
        /// A DATABASE status ends the waiting state. The change is queued on the window's
        /// dispatcher rather than made on the caller's thread.
        /// </summary>
        private void OnCameraConnectionStatus(VVM.StatusData data)
        {
            if (m_isWaitingForStatus && data.Type == VVM.StatusType.DATABASE)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new EnableTheDisableButtonDelegate(EnableCameraDisableEnableButton));
            }
        }

        #region Static public methods
        /// <summary>
        /// True from a successful construction until OnClosed.
        /// </summary>
        public static bool HasInstance()
        {
            bool retVal = false;
            if (m_self != null)
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Null when no dialog is open or the camera was not found.
        /// </summary>
        public static CameraProperties GetInstance()
        {
            return m_self;
        }
        #endregion

        #region IConfigUpdateController Members

        /// <summary>
        /// The sender must implement IConfigUpdatingClient. Its Update result (the outcome of
        /// SaveChanges for this window) decides whether OnOkClick closes.
        /// </summary>
        bool Viewer.Interfaces.IConfigUpdateController.UpdateEventCallback(object sender, EventArgs e)
        {            
            Viewer.Interfaces.IConfigUpdatingClient client = sender as Viewer.Interfaces.IConfigUpdatingClient;
            return client.Update();
        }
        #endregion

        #region IConfigRootParentWindow Members
        /// <summary>
        /// Set by LaunchConfigChildModalWindow and read by DisplaySettingsConflictMessage to choose
        /// the message owner.
        /// </summary>
        public Viewer.Interfaces.IConfigChildWindow TopMost
        {
            get
            {
                return m_topMost;
            }
            set
            {
                m_topMost = value;
            }
        }
        #endregion

        #region IConfigUpdatingClient Members

        /// <summary>
        /// Returns true only if every pending part of the save succeeded.
        /// </summary>
        public bool Update()
        {
            return SaveChanges();
        }

        /// <summary>
        /// Assigned before loading, this makes saves go through another controller. OnLoaded falls
        /// back to this window only if this or the root window is still unset.
        /// </summary>
        public void SetConfigUpdatingClientController(Viewer.Interfaces.IConfigUpdateController value)
        {
            m_configUpdateController = value;
        }

        #endregion

        #region IConfigRootParentWindow Members

        /// <summary>
        /// A parent assigned before loading makes this window a child: OnLoaded then skips the
        /// conflict and permission registrations, and OnClosed skips removing them.
        /// </summary>
        public void SetRootParentWindow(Viewer.Interfaces.IConfigRootParentWindow value)
        {
            m_rootParentWindow = value;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Static, so a value set here affects whichever dialog reads it. OK passes it to the
        /// thumbnail manager, and a successful save, a conflict reload or closing clears it.
        /// </summary>
        public static ImageSource TemporaryThumbnail
        {
            get
            {
                return m_tempThumbnail;
            }
            set
            {
                m_tempThumbnail = value;
            }
        }

        public string CamId
        {
            get
            {
                return m_camId;
            }
        }
        #endregion

    }
}
