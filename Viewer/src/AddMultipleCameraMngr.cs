/*
 * Registers a set of discovered cameras one after another with one set of settings. The first
 * camera opens an AddCamera dialog prefilled with its host and port. Its chosen group, user name,
 * password, SSL setting and tags are then reused for every other camera, which is added without a
 * dialog. Each add-camera status callback advances to the next camera until the callback count
 * reaches the number of selected cameras. Every camera is then checked against the group's
 * configuration by host name or resolved IP address, and any that are missing are passed to a new
 * manager that starts over with a dialog. SetRootParentWindow must be called before AddCamServer,
 * since the dialog launch and the topmost handling read that window.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Xml;
using System.Windows;
using VCM;
using Viewer.Interfaces;

namespace Viewer
{
    public class AddMultipleCameraMngr : IConfigChildWindow, IConfigUpdatingClient
    {
        private int m_processedCamCount;
        /// <summary>
        /// Null when the constructor is given null; AddCamServer reads its Count, so it needs a
        /// non-null list.
        /// </summary>
        private Collection<VCM_FoundCameraInfo> m_selectedCameras;
        private int m_selectedIndex;
        private Window m_findCamOwner;
        /// <summary>
        /// Empty unless SSL was ticked in the dialog; when set, it replaces every remaining
        /// camera's discovered port.
        /// </summary>
        private string m_sslPort;

        private string m_username;
        private string m_password;
        private string m_ssl;
        private VCM_ConfigMngr m_configMngr;
        private Collection<string> m_tags;
        private string m_ssgId;        
        private VCM_CameraServer m_camServer;
        private VCM_Camera m_camera;
        private IConfigUpdateController m_configUpdateController;
        private IConfigRootParentWindow m_rootParentWindow;
        private AddMultipleCameraCompleted m_multipleCameraCompletedCallback;
        private AddSingleCameraCompleted m_singleCameraCompetedCallback;

        /// <summary>
        /// The root window's topmost child before the dialog opened, restored once the dialog
        /// closes.
        /// </summary>
        private IConfigChildWindow m_currentTopmost;

        public delegate void AddMultipleCameraCompleted(bool isRegistering);
        public delegate void AddSingleCameraCompleted();

        public Collection<VCM_FoundCameraInfo> SelectedCameras
        {
            get
            {
                return m_selectedCameras;
            }
        }

        public AddMultipleCameraMngr(Collection<VCM_FoundCameraInfo> selectedCameras, Window owner, string ssgId)
        {
            if (selectedCameras != null)
            {
                m_selectedCameras = selectedCameras;
            }

            if (owner != null)
            {
                m_findCamOwner = owner;
            }
            m_ssgId = ssgId;
            m_configMngr = VCM_ConfigMngr.GetInstance();
        }

        /// <summary>
        /// Stores both callbacks before starting. The single-camera callback is invoked without a
        /// null check, so it must be supplied when more than one camera is selected.
        /// </summary>
        public void AddCamServer(AddMultipleCameraCompleted multiCallback, AddSingleCameraCompleted singleCallback)
        {
            m_multipleCameraCompletedCallback = multiCallback;
            m_singleCameraCompetedCallback = singleCallback;
            AddCamServer();
        }

        public void AddCamServer()
        {
            // Index and count are reset so that the same manager can be started again.
            m_selectedIndex = 0;
            m_processedCamCount = 0;
            if (m_selectedCameras.Count > 0)
            {
                AddCamera addCamera = new AddCamera(m_ssgId, this);
                // Only the first camera is shown to the user; the others get its settings.
                addCamera.controlTextBoxHostName.Text = m_selectedCameras[0].Host;
                addCamera.controlTextBoxPort.Text = m_selectedCameras[0].Port;

                m_currentTopmost = m_rootParentWindow.TopMost;
                bool confirmed = LaunchConfigChildModalWindow(addCamera);
                m_rootParentWindow.TopMost = m_currentTopmost;
                // A cancelled dialog ends the run and reports false.
                if (confirmed) 
                {
                    if (m_selectedCameras.Count > 1)
                    {
                        // From here the first camera counts as processed, so both the index and
                        // the count start at 1 for the remaining cameras.
                        m_singleCameraCompetedCallback.Invoke();
                        m_configMngr.RegisterForAddCameraStatus(new AddCameraStatusUpdateCallback(CheckAddedCameras));
                        m_selectedIndex++;
                        m_processedCamCount++;

                        XmlElement selectedItem = addCamera.controlComboBoxSSG.SelectedItem as XmlElement;
                        if (selectedItem != null)
                        {
                            // The group chosen in the dialog replaces the one given to the
                            // constructor and is used for all later cameras and for the
                            // registration check. With no group selected, the method returns at
                            // once and the remaining cameras are not added.
                            m_ssgId = selectedItem.SelectSingleNode("ID").InnerXml;
                        }
                        else
                        {
                            m_configMngr.UnregisterForAddCameraStatus(new AddCameraStatusUpdateCallback(CheckAddedCameras));
                            if (m_multipleCameraCompletedCallback != null)
                            {
                                m_multipleCameraCompletedCallback.Invoke(false);
                            }
                            return;
                        }
                        m_username = addCamera.controlTextBoxUserName.Text;
                        m_password = addCamera.controlPasswordBoxUserPassword.Password;
                        // The SSL flag is kept as the text "true" or "false" for
                        // VCM_CameraServer.SSL.
                        m_ssl = "false";
                        m_sslPort = string.Empty;
                        if (addCamera.controlCheckBoxSSL.IsChecked.Value)
                        {
                            m_ssl = "true";
                            m_sslPort = addCamera.controlTextBoxPort.Text;
                        }
                        m_tags = new Collection<string>();
                        for (int i = 0; i < addCamera.controlListBoxTags.Items.Count; i++)
                        {
                            // Each tag is taken from the Content of a ListBoxItem, so the list box
                            // is expected to hold ListBoxItem entries.
                            m_tags.Add((addCamera.controlListBoxTags.Items[i] as System.Windows.Controls.ListBoxItem).Content.ToString());
                        }
                        AddNextCamera();

                    }
                    else
                    {
                        if (m_multipleCameraCompletedCallback != null)
                        {
                            m_multipleCameraCompletedCallback.Invoke(false);
                        }
                    }  
                }
                else
                {
                    if (m_multipleCameraCompletedCallback != null)
                    {
                        m_multipleCameraCompletedCallback.Invoke(false);
                    }
                }
                addCamera.ClearBinding();
            }
        }

        /// <summary>
        /// Builds the server and camera for m_selectedCameras[m_selectedIndex], advances the index,
        /// and submits them through Update. An index past the end goes to the catch branch, which
        /// restores the topmost window and reports false. The finally block runs after either
        /// branch, using whatever selectedCam then holds.
        /// </summary>
        private void AddNextCamera()
        {
            VCM_FoundCameraInfo selectedCam = new VCM_FoundCameraInfo();
            try
            {
                selectedCam = m_selectedCameras[m_selectedIndex];
            }
            catch
            {
                m_rootParentWindow.TopMost = m_currentTopmost;
                if (m_multipleCameraCompletedCallback != null)
                {
                    m_multipleCameraCompletedCallback.Invoke(false);
                }
            }
            finally
            {
                //Construct CamServer and CamName
                VCM_CameraServer camServer = new VCM_CameraServer
                {
                    Host = selectedCam.Host,
                    Port = (String.IsNullOrEmpty(m_sslPort)) ? selectedCam.Port : m_sslPort,
                    User = m_username,
                    Password = m_password,
                    SSL = m_ssl
                };
                // The name is left empty here, and the camera carries only the dialog's tags as
                // keywords.
                VCM_Camera camera = new VCM_Camera
                {
                    Name = String.Empty
                };
                for (int i = 0; i < m_tags.Count; i++)
                {
                    camera.Keywords.Add(m_tags[i]);
                }
                m_camServer = camServer;
                m_camera = camera;
                m_selectedIndex++;
                Update();
            }
        }

        /// <summary>
        /// The window must implement IConfigChildWindow, or the cast throws. The root parent and
        /// update controller are handed down before ShowDialog, which blocks until the dialog
        /// closes. The method returns true only when the dialog ended with a true result.
        /// </summary>
        private bool LaunchConfigChildModalWindow(System.Windows.Window configChildWindow)
        {
            configChildWindow.Owner = m_findCamOwner;
            configChildWindow.Icon = m_findCamOwner.Icon;
            IConfigChildWindow iConfigChildWindow = (IConfigChildWindow)configChildWindow;
            //set RootParentWindow for ConfigChildWindow
            //NOTE: Not only the parent has to pass this RootParentWindow to its child ConfigChildWindow
            //but also each ConfigChildWindow has to pass this down the link!
            iConfigChildWindow.SetRootParentWindow(m_rootParentWindow);
            iConfigChildWindow.SetConfigUpdatingClientController(m_rootParentWindow);
            // Marks the dialog as the root window's topmost child while it is open.
            m_rootParentWindow.TopMost = iConfigChildWindow;
            bool? result = configChildWindow.ShowDialog();

            return result.Value;
        }

        /// <summary>
        /// Runs once per add-camera status report and ignores its arguments apart from counting.
        /// With three cameras, the count is 1 after the dialog, becomes 2 on the first report,
        /// which adds the third camera, and reaches 3 on the next report, which starts the check.
        /// Until then, each report notifies the single-camera callback and adds the next camera.
        /// </summary>
        private void CheckAddedCameras(string ssgId, string csId, bool status, VCM_ProtocolError error)
        {
            m_processedCamCount++;

            if (m_processedCamCount == m_selectedCameras.Count)
            {
                m_configMngr.UnregisterForAddCameraStatus(new AddCameraStatusUpdateCallback(CheckAddedCameras));
                Collection<VCM_FoundCameraInfo> removeList = new Collection<VCM_FoundCameraInfo>();

                for (int i = 0; i < m_selectedCameras.Count; i++)
                {
                    // A camera still not found is queued for another attempt, and its host is
                    // dropped from CamerasAdded. Once that list is empty, the not-found message is
                    // shown, for each further missing camera as well.
                    if (!IsCameraRegistered(m_selectedCameras[i].Host))
                    {
                        removeList.Add(m_selectedCameras[i]);
                        if (m_configMngr.CamerasAdded.Contains(m_selectedCameras[i].Host))
                        {
                            m_configMngr.CamerasAdded.Remove(m_selectedCameras[i].Host);
                        }

                        if (m_configMngr.CamerasAdded.Count == 0)
                        {
                            m_configMngr.DisplayCameraNameNotFoundMessage();
                        }
                    }
                }

                if (m_multipleCameraCompletedCallback != null)
                {
                    // true tells the caller that another registration round follows.
                    if (removeList.Count > 0)
                    {
                        m_multipleCameraCompletedCallback.Invoke(true);
                    }
                    else
                    {
                        m_multipleCameraCompletedCallback.Invoke(false);
                    }
                }

                if (removeList.Count > 0)
                {
                    // The retry manager uses the group picked in the dialog and the same callbacks
                    // and windows, so it repeats the dialog-then-batch flow for the missing
                    // cameras only.
                    AddMultipleCameraMngr addCamMngr = new AddMultipleCameraMngr(removeList, m_findCamOwner, m_ssgId);
                    addCamMngr.SetRootParentWindow(m_rootParentWindow);
                    addCamMngr.SetConfigUpdatingClientController(m_rootParentWindow);
                    addCamMngr.AddCamServer(m_multipleCameraCompletedCallback, m_singleCameraCompetedCallback);
                }
            }
            else
            {
                m_singleCameraCompetedCallback.Invoke();
                AddNextCamera();
            }
        }

        /// <summary>
        /// First looks for an exact Host text match anywhere under the group node. Only direct
        /// CameraServerObject children are then compared by address. A host that is not an IP
        /// address is resolved through DNS. If the incoming host cannot be resolved, the result is
        /// false; a registered host that cannot be resolved is skipped. Example: if "cam1" resolves
        /// to an address whose text equals a registered Host entry, the result is true.
        /// </summary>
        public bool IsCameraRegistered(string hostName)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                return false;
            }

            XmlNode ssgNode = m_configMngr.GetSsgConfigNode(m_ssgId);
            if (ssgNode == null)
            {
                return false;
            }

            // Check if a camera server with exactly this host has already been registered
            XmlNodeList registeredNodes = ssgNode.SelectNodes("descendant::CameraServerObject");
            foreach (XmlNode registeredNode in registeredNodes)
            {
                foreach (XmlNode hostNode in registeredNode.SelectNodes("Host"))
                {
                    if (string.Equals(hostName, hostNode.InnerText))
                    {
                        return true;
                    }
                }
            }

            XmlNodeList camServerList = ssgNode.SelectNodes("CameraServerObject");

            // Resolve the passed host unless it is an IP address
            IPHostEntry incomingHost = null;
            IPAddress parsedAddress;
            // parsedAddress is only a required out target; only the success of the parse is used.
            if (!IPAddress.TryParse(hostName, out parsedAddress))
            {
                try
                {
                    incomingHost = Dns.GetHostEntry(hostName);
                }
                catch
                {
                    return false;
                }
            }

            string currentHostName = string.Empty;
            IPHostEntry currentHost = null;
            for (int i = 0; i < camServerList.Count; i++)
            {
                currentHostName = camServerList[i].SelectSingleNode("Host").InnerText;
                currentHost = null;

                // Resolve the registered host unless it is an IP address
                if (!IPAddress.TryParse(currentHostName, out parsedAddress))
                {
                    try
                    {
                        currentHost = Dns.GetHostEntry(currentHostName);
                    }
                    catch
                    {
                        continue;
                    }
                }

                // The registered host is an IP literal: compare it with the incoming text, or with
                // each resolved incoming address.
                if (currentHost == null)
                {
                    if (incomingHost == null)
                    {
                        if (currentHostName.Equals(hostName))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        foreach (IPAddress incomingAddress in incomingHost.AddressList)
                        {
                            if (currentHostName.Equals(incomingAddress.ToString()))
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // The registered host is a name: any of its resolved addresses equal to the
                    // incoming IP, or to any resolved incoming address, counts as registered.
                    foreach (IPAddress registeredAddress in currentHost.AddressList)
                    {
                        if (incomingHost == null)
                        {
                            if (registeredAddress.ToString().Equals(hostName))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            foreach (IPAddress incomingAddress in incomingHost.AddressList)
                            {
                                if (registeredAddress.ToString().Equals(incomingAddress.ToString()))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        #region IConfigUpdatingClient members
        /// <summary>
        /// Submits the server and camera that AddNextCamera prepared. It always reports true, since
        /// the outcome arrives later through the status callback.
        /// </summary>
        public bool Update()
        {
            m_configMngr.AddCameraServer(m_ssgId, m_camServer, m_camera);
            return true;
        }

        public void SetConfigUpdatingClientController(IConfigUpdateController value)
        {
            m_configUpdateController = value;
        }
        #endregion

        public void SetRootParentWindow(IConfigRootParentWindow value)
        {
            m_rootParentWindow = value;
        }
    }
}
