/*
 * Builds the viewer's core managers in the constructor, opens the main window, and later shuts
 * everything down in a fixed order. The constructor creates or fetches the singletons for
 * commands, video, storage-server communication, configuration, events and layout, gives them the
 * application's dispatcher, and registers configuration callbacks. On startup a "Personal" layout
 * folder is added. With no arguments the main window opens, followed by a modal connect dialog.
 * With command-line arguments the options are applied and the connection runs on a worker thread,
 * then finishes on the UI dispatcher. LaunchMainWindow also hosts a WCF API service on localhost.
 * Closing queues ShutdownCleanup, which saves state, releases the singletons and calls Shutdown
 * explicitly.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.IdentityModel.Selectors;
using System.ServiceModel.Security;

using System.Net.NetworkInformation;
using System.Net;

using AudioLib;

using CMD;
using CSM;
using EVT;
using LYT;
using OPQ;
using SSC;
using VCM;
using VIO;
using VLM;
using VPM;
using VVM;

using System.Threading;
using ViewerComm.CMN;

using ViewerAPI;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;

using System.IO;

namespace Viewer
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public sealed partial class App : System.Windows.Application, System.IDisposable
	{
		// definitions
		private const int WindowsVistaVersion = 6;

		// delegate declarations
		private delegate void NoReturnNoParamsDelegate();

		// member declarations
		private LYT.LYT_BackgroundMngr m_bkgdMngr;
		/// <summary>
		/// True from the start of a command-line connection in ApplicationStartup until
		/// ProcessPostConnectionActivitiesEventHandler finishes; read through
		/// CommandLineArgumentsConnectionOngoing.
		/// </summary>
		private bool m_commandLineArgumentsConnectionOngoing;
		private CMD_Interpreter m_cmdInterpreter;
		private SSC.SSC_SSGCommMngr m_commMngr;
		private VCM_ConfigMngr m_configMngr;
		/// <summary>
		/// Created on the thread running the constructor only so that its Dispatcher can be given
		/// to the event manager.
		/// </summary>
		private DependencyObject m_dependencyObjects;
		private VIO_DirectoryMngr m_dirMngr;
		private EVT_EventMngr m_eventMngr;
		private InitSettingsDataProvider m_initSettings;
		/// <summary>
		/// Set once by OnCloseAppHandler and never cleared.
		/// </summary>
		private bool m_isClosing;
		private VLM_LogMngr m_logMngr;
		private LYT.LYT_ViewerLayoutMngr m_lytMngr;
		private AudioLib.VolumeControl m_volumeControl;
		private MainWindowMngr m_mainWindowMngr;
		private VVM.VVM_VideoMngr m_videoMngr;
		private ViewerComm.CMN.CMN_ViewerSettingsDataProvider m_viewSetDataProvider;
		/// <summary>
		/// Stays null unless LaunchMainWindow opened the Viewer API host; Dispose closes it.
		/// </summary>
		private System.ServiceModel.ServiceHost m_selfHost;

		public App()
		{
			// The application ends in ShutdownCleanup (settings and history saved first), not when
			// the last window closes.
			ShutdownMode = ShutdownMode.OnExplicitShutdown;
            VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "UI Culture: " + Thread.CurrentThread.CurrentUICulture.ToString());
            VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "Culture: " + Thread.CurrentThread.CurrentCulture.ToString());

			// ES_CONTINUOUS keeps the system-required and display-required flags in force on this
			// thread, so the machine and screen stay awake while the viewer runs.
			NativeMethods.SetThreadExecutionState(NativeMethods.EXECUTION_STATE.ES_SYSTEM_REQUIRED | NativeMethods.EXECUTION_STATE.ES_DISPLAY_REQUIRED | NativeMethods.EXECUTION_STATE.ES_CONTINUOUS);
			
			// A failure to create the per-user folder because of access rights is only logged; any
			// other exception from CreateDirectory escapes the constructor.
			if (!System.IO.Directory.Exists(UIConstants.CurrentUserAppDirPath))
			{
				try
				{
					System.IO.Directory.CreateDirectory(UIConstants.CurrentUserAppDirPath);
				}
				catch (UnauthorizedAccessException UnauthorizedDirEx)
				{
					VLM_LogMngr.GetInstance().Log(VLM_LogLevel.Error, "Cannot Create Local Application Data\n" + UnauthorizedDirEx.TargetSite.ToString());
				}
			}

			// For a guest account none of the managers are created and the fields stay null;
			// ApplicationStartup makes the same check and does nothing either.
			if (!StartPoint.IsGuestAccount)
			{
				m_initSettings = InitSettingsDataProvider.GetInstance();

				m_logMngr = VLM_LogMngr.GetInstance();

				try
				{

                    m_cmdInterpreter = CMD_Interpreter.GetInstance();

                    m_videoMngr = VVM.VVM_VideoMngr.GetInstance();
                    m_videoMngr.Dispatcher = Dispatcher;

                    m_dirMngr = new VIO_DirectoryMngr();

                    m_commMngr = SSC.SSC_SSGCommMngr.GetInstance();
                    m_commMngr.Dispatcher = Dispatcher;

                    // The directory manager goes into the static utility before the layout manager
                    // is built from it.
                    VIO_ViewerIOUtilities.DirMngr = m_dirMngr;

                    m_bkgdMngr = new LYT_BackgroundMngr();

                    // The layout manager takes the directory and background managers, so it must
                    // be created after both.
                    m_lytMngr = new LYT_ViewerLayoutMngr(m_dirMngr, m_bkgdMngr);

                    m_configMngr = VCM_ConfigMngr.GetInstance();
                    m_configMngr.Dispatcher = Dispatcher;

                    ViewerUIUtilities.VcmConfigMngr = m_configMngr;

                    m_viewSetDataProvider = ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance();

                    m_eventMngr = EVT_EventMngr.GetInstance();
                    m_dependencyObjects = new DependencyObject();
                    // The event manager receives the dispatcher of the thread that built the App,
                    // not a new one.
                    m_eventMngr.Dispatcher = m_dependencyObjects.Dispatcher;

                    // initialize ThumbnailMngr before ViewerPlugins
                    ThumbnailMngr.GetInstance();

                    // initialize ViewerPluginMngr before updating camera info
                    // because viewer plugins have subscribed to change events
                    VPM_ViewerPluginMngr.GetInstance();

                    // Directory and thumbnail managers are told about opaque-data updates; for
                    // camera-server updates the video manager is registered first, then
                    // AddCameraCallback.
                    m_configMngr.RegisterForOpaqueData(m_dirMngr.LayoutFolderUpdateCallback);
                    m_configMngr.RegisterForOpaqueData(ThumbnailMngr.GetInstance().ThumbnailUpdateCallback);
                    m_configMngr.RegisterForCamServer(m_videoMngr.CameraServerUpdateCallback);
                    m_configMngr.RegisterForCamServer(this.AddCameraCallback);  // this is used to populate camera information

                    // Each video tuning value is read from the viewer settings provider by keyword
                    // and passed on exactly as returned.
                    m_videoMngr.SetLogTimeInterval(m_viewSetDataProvider.GetIndividualSetting(keyWords.INTERVAL_FOR_PERFORMANCE_MEASUREMENT));
                    m_videoMngr.SetLiveFrameRate(m_viewSetDataProvider.GetIndividualSetting(keyWords.CONFIG_VIDEO_FRAMERATE));
                    m_videoMngr.AutoAdjustEnabled(m_viewSetDataProvider.GetIndividualSetting(keyWords.CONFIG_AUTO_ADJUST_FRAMERATE_RESOLUTION));
                    m_videoMngr.SetMemoryPercentThreshold(m_viewSetDataProvider.GetIndividualSetting(keyWords.VIEWER_MEMORY_USAGE_THRESHOLD));
                    m_videoMngr.SetDecoderWithMemoryLimit(m_viewSetDataProvider.GetIndividualSetting(keyWords.DECODER_OPTIMAL_MEM_USED));
                    m_videoMngr.SetVideoBufferUseThreshold(m_viewSetDataProvider.GetIndividualSetting(keyWords.VIDEO_BUFFER_USE_THRESHOLD));
                    m_videoMngr.SetRequiredMemoryH264(m_viewSetDataProvider.GetIndividualSetting(keyWords.READ_REQUIRED_MEM_H264));
                    m_videoMngr.SetRequiredMemoryMPEG4(m_viewSetDataProvider.GetIndividualSetting(keyWords.READ_REQUIRED_MEM_MPEG4));
                }
                catch
                {
                    throw;
                }
			}
		}

		/// <summary>
		/// Starts the application by launching the Main Window
		/// For managed addins, by exposing delegate
		/// </summary>
		
		public void LaunchMainWindow()
		{
			//Viewer is initialized from NVR, set fullscreen mode
			if (CMN_NVRInfo.NVRFlag() == CMN_NVRInfo.NVRFlagValue.True)
			{
				// The NVR case forces the fullscreen command option before the main window manager
				// is created below.
				m_cmdInterpreter.SetCMDOptionFullScreen(true);
			}
			// The guard makes window creation, handler wiring, IPC registration and the
			// check-message menu happen only on the first call; the API service block after it
			// runs on every call.
			if (m_mainWindowMngr == null)
			{
				StartPoint.CloseSplashScreen();
		
				m_mainWindowMngr = MainWindowMngr.GetInstance();
				
				m_mainWindowMngr.SetMainWindowCloseAppHandler(OnCloseAppHandler);
				m_mainWindowMngr.ShutdownStarted += OnMainWindowMngrShutdownStarted;

				// Registering the IPC channel once matters because the channel name is fixed per
				// instance GUID.
				SetupRemoveServer();

				// With the CheckMessage option, a separator and a menu item that opens the
				// CheckMessage dialog are added to the View menu.
				if (m_cmdInterpreter.CMDOptions.CheckMessage)
				{

					Separator separator = new Separator();
					MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();
					MenuItem viewMenuItem = mainWindow.controlMenuItemView;
					viewMenuItem.Items.Add(separator);

					MenuItem themeMenuItem = new MenuItem();
					themeMenuItem.Header = Application.Current.FindResource("stringConstantViewCheckMessage").ToString();
					RoutedEventHandler themeMenuEventHandler = new RoutedEventHandler(OnChkmsgItemClick);
					themeMenuItem.AddHandler(MenuItem.ClickEvent, themeMenuEventHandler);

					viewMenuItem.Items.Add(themeMenuItem);
				}
			}

			try
			{
				// GetViewerAPISettings throws when the file, root or Port node is missing, which
				// lands in the catch below. The default 8731 is therefore used only when a Port
				// node exists but is empty.
				string port = GetViewerAPISettings("Port");

				if (String.IsNullOrEmpty(port))
				{
					port = "8731";
				}

				// A non-numeric port makes Int32.Parse throw, which is handled by the same catch.
				if (IsPortAvailable(Int32.Parse(port)))
				{
					BasicHttpBinding binding = new BasicHttpBinding();
					// TransportCredentialOnly means plain HTTP with Basic authentication; user
					// name and password go to the CustomUserNamePasswordValidator set below.
					binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
					binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;

					m_selfHost = new ServiceHost(
						typeof(ViewerService),
						new Uri("http://localhost:" + port + "/ViewerService/")
						);

					m_selfHost.Credentials.UserNameAuthentication.UserNamePasswordValidationMode = UserNamePasswordValidationMode.Custom;
					m_selfHost.Credentials.UserNameAuthentication.CustomUserNamePasswordValidator = new CustomUserNamePasswordValidator();
					m_selfHost.AddServiceEndpoint(
						typeof(ViewerAPI.IViewerService),
						binding,
						String.Empty
						);

					// HttpGetEnabled publishes the service metadata over HTTP GET at the base
					// address.
					ServiceMetadataBehavior smd = new ServiceMetadataBehavior();

					// turn on metadata behaviour
					smd.HttpGetEnabled = true;

					// assign behaviors

					m_selfHost.Description.Behaviors.Add(smd);
					// Open can throw, for example if the URL cannot be reserved; the catch logs
					// this and the viewer continues without the API.
					m_selfHost.Open();
				}
				else
				{
					m_logMngr.Log(VLM.VLM_LogLevel.Error, "The Viewer API service cannot be started. Another process is currently using the desired port number. Please specify different port number and restart the Viewer application if you wish to use this service. You can still connect to Storage Server Group without this service.");
				}
			}
			catch
			{
				m_logMngr.Log(VLM.VLM_LogLevel.Error, "The Viewer API service cannot be started. Please check the settings and restart the Viewer application if you wish to use this service. You can still connect to Storage Server Group without this service.");
			}
		}

		/// <summary>
		/// Loads ViewerApiSettings.xml from the all-users folder and returns the inner text of the
		/// root's child element named settingsName. Every failure, including a missing file,
		/// surfaces as a FaultException.
		/// </summary>
		private string GetViewerAPISettings(String settingsName)
		{
			try
			{
				string viewerAPIServiceSettingsFileName = System.IO.Path.Combine(UIConstants.AllUserAppDirPath, "ViewerApiSettings.xml");

				XmlDocument viewerAPISettingsDoc = new XmlDocument();
				if (viewerAPISettingsDoc == null)
				{
					throw new System.ServiceModel.FaultException();
				}
				// With no resolver, no external DTDs or entities are fetched while loading.
				viewerAPISettingsDoc.XmlResolver = null;

				// If the file is absent the document stays empty, so DocumentElement is null and
				// the next check throws.
				if (File.Exists(viewerAPIServiceSettingsFileName))
				{
					viewerAPISettingsDoc.Load(viewerAPIServiceSettingsFileName);
				}
				
				XmlElement viewerAPISettingsDocumentRoot = viewerAPISettingsDoc.DocumentElement;
				if (viewerAPISettingsDocumentRoot == null)
				{
					throw new System.ServiceModel.FaultException();
				}

				XmlNode settingsNode = viewerAPISettingsDocumentRoot.SelectSingleNode(settingsName);

				if (settingsNode == null)
				{
					throw new System.ServiceModel.FaultException();
				}

				return settingsNode.InnerText;
			}
			catch
			{
				throw new System.ServiceModel.FaultException();
			}
		}

		/// <summary>
		/// Treats the port as taken if any active TCP listener on any local address uses it; UDP
		/// and outgoing connections are not considered.
		/// </summary>
		bool IsPortAvailable(int port)
		{
			IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();

			IPEndPoint[] tcpListeners = properties.GetActiveTcpListeners();

			foreach (IPEndPoint endpoint in tcpListeners)
			{
				if (endpoint.Port == port)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Notify that camera properties have been changed
		/// </summary>

		public void NotifyCameraPropertiesChange()
		{
			// Requires LaunchMainWindow to have created m_mainWindowMngr.
			m_mainWindowMngr.NotifyCameraPropertiesChange();
		}


		/// <summary>
		/// Event Handlers
		/// </summary>

		public void OnCloseAppHandler(object sender, EventArgs e)
		{
			// Set before anything else so code checking IsClosing during the close sees it.
			m_isClosing = true;

			NoReturnNoParamsDelegate shutdownDelegate = delegate()
			{
				ShutdownCleanup();
			};

			// Unregistered synchronously so camera-added updates stop reaching the main window
			// manager before cleanup is queued.
			m_configMngr.UnregisterForCamServer(this.AddCameraCallback);
		
			// We have to call ShuttdownCleanup() asynchronously, because we want to finish this and go back to
			// main window close and not wait for it.  This should eliminate issue where we access ConfigMngr
			// after it has been released.
			this.Dispatcher.BeginInvoke(shutdownDelegate);
		}

		private void AddPersonalFolder()
		{
			// The Personal folder is created only if absent, but AddServer runs on every startup.
			if (!m_dirMngr.HasLayoutFolder("Personal", false))
			{
				m_dirMngr.CreateLayoutFolder("Personal", false);
			}
			m_dirMngr.AddServer("Personal");
		}

		private void ApplicationStartup(object sender, StartupEventArgs e)
		{
			if (!StartPoint.IsGuestAccount)
			{
				AddPersonalFolder();

				// Major version 6 or later gets the per-application volume mixer; ShutdownCleanup
				// checks the same condition before closing it.
				if (System.Environment.OSVersion.Version.Major >= WindowsVistaVersion)
				{
					AudioVolumeMixerOpen();
				}

				// Launch with Storage Server Configutaion setting
				if (e.Args.Length == 0)
				{
					LaunchMainWindow();

					if (m_commMngr.GetConnectedSSGCount() == 0)
					{
						ConnectToStorageServerGroup connectToSsg = ConnectToStorageServerGroup.GetInstance();
						MainWindowUtilities.LaunchDialog(connectToSsg, MainWindowUtilities.ShowDialogType.ShowDialog);
					}

					if (m_commMngr.GetConnectedSSGCount() > 0)
					{
						Collection<string> ids = m_commMngr.GetConnectedSsgIds();
						// Only the first connected storage server group id is used to restore the
						// previous session.
						m_mainWindowMngr.RestorePreviousSession(ids[0]); // restore session all displays
					}
				}
				// Launch with commandLine
				else if (e.Args.Length > 0)
				{
					// Set before the window is created so anything reading
					// CommandLineArgumentsConnectionOngoing during creation already sees true.
					m_commandLineArgumentsConnectionOngoing = true;
	
					// Options are written into the init settings before LaunchMainWindow runs.
					SetCommandLineOptions();
					LaunchMainWindow();

					// The wait cursor stays until ProcessPostConnectionActivitiesEventHandler
					// clears it.
					Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

					// Connecting on a worker thread leaves the UI thread free; the worker returns
					// to the UI through the dispatcher.
					Thread StartConnectingToSSGThread = new Thread(new ThreadStart(StartConnectingToSSG));
					StartConnectingToSSGThread.Start();
				}
			}
		}

		/// <summary>
		/// For ADDED updates, finds the camera server node in the group's configuration and adds
		/// each camera's video info to every main window. This happens only if the node has a Port
		/// that parses as an int and an SSL value that parses as a bool.
		/// </summary>
		private void AddCameraCallback(string ssgId, string csId, Collection<string> camIdList, VCM_UpdateType type)
		{
			if (type == VCM_UpdateType.ADDED)
			{
				// add camera to mainwindow
				Collection<string> mwIdList = new Collection<string>();
				m_mainWindowMngr.GetMainWindowIdList(mwIdList);

				XmlNode ssgConfig = null;
				XmlNode cameraServer = null;
				const string selectCameraServerByID = "descendant::CameraServerObject[ID=\"{0}\"]";
				// For csId "cs1" the query becomes descendant::CameraServerObject[ID="cs1"],
				// formatted with the invariant culture.
				String selectCameraServerByIDString = String.Format(CultureInfo.InvariantCulture, selectCameraServerByID, csId);

				int retryNumber = 0;
				// Up to 100 lookups with no delay between them; a NullReferenceException is logged
				// and retried, and any other exception leaves the callback.
				do
				{
					try
					{
						retryNumber++;
						ssgConfig = m_configMngr.GetSsgConfigNode(ssgId);
						if (ssgConfig != null)
						{
							cameraServer = ssgConfig.SelectSingleNode(selectCameraServerByIDString);
							if (cameraServer != null)
							{
								break;
							}
						}
					}
					catch (NullReferenceException nreEx)
					{
						VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, nreEx.Message);
						VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, nreEx.StackTrace);
					}
				} while (retryNumber < 100);


				if (cameraServer != null)
				{
					string port = null;
					string ssl = null;
					int statePort = -1;
					bool stateSsl = false;

					XmlNode xmlNodePort = cameraServer.SelectSingleNode("Port");
					if (xmlNodePort != null)
					{
						port = xmlNodePort.InnerText;
					}

					XmlNode xmlNodeSsl = cameraServer.SelectSingleNode("SSL");
					if (xmlNodeSsl != null)
					{
						ssl = xmlNodeSsl.InnerText;
					}
					// Port "554" with SSL "true" passes; SSL "1" fails Boolean.TryParse, so no
					// cameras are added. The parsed values are only used as this gate.
					if (!String.IsNullOrEmpty(port) && !String.IsNullOrEmpty(ssl) && Int32.TryParse(port, out statePort) && Boolean.TryParse(ssl, out stateSsl))
					{
						VVM.VVM_VideoMngr vwMngr = VVM.VVM_VideoMngr.GetInstance();
						for (int i = 0; i < camIdList.Count; i++)
						{
							vwMngr.AddVideoInfoInCamInfo(ssgId, camIdList[i], mwIdList);
						}
					}
				}
			}
		}

		private void AudioVolumeMixerOpen()
		{
			int newLevel = 10000;

			// Uses the default device: initialize, set the level, then set the display name from
			// the MsgProductName resource.
			m_volumeControl = new VolumeControl(VolumeControl.VolCtrlDevice.DEVICE_DEFAULT);
			m_volumeControl.InitializeApplicationVolume();

			m_volumeControl.SetApplicationVolume(newLevel);

			// set display name(Product Version)
			String productName = (String)Application.Current.FindResource("MsgProductName");

			m_volumeControl.SetDisplayName(productName);
		}

		private void AudioVolumeMixerClose()
		{
			// Does nothing if the mixer was never opened; nulling the field makes a second call a
			// no-op.
			if (m_volumeControl != null)
			{
				m_volumeControl.Release();
				m_volumeControl = null;
			}
		}

		private void OnChkmsgItemClick(object sender, RoutedEventArgs e)
		{
			// The dialog is modal, owned by the current main window and uses its icon.
			Window window = new CheckMessage();
			window.Icon = ViewerUIUtilities.GetCurMainWindow().Icon;
			window.Owner = (Window)ViewerUIUtilities.GetCurMainWindow();
			window.ShowDialog();
		}

		private void OnMainWindowMngrShutdownStarted(object sender, EventArgs e)
		{
			// Outstanding event requests are stopped as soon as the main window manager begins
			// shutting down.
			EVT_EventMngr.GetInstance().StopAllRequests();
		}

		/// <summary>
		/// When command line arguments are not used to start the viewer,
		/// 'ConnectToSsg' with ShowDialog shows and stops processing
		/// messages in the queue while waiting. the connection can complete
		/// normally during this pause. 
		/// when command arguments are used to start the viewer,
		/// connection activities must be handled in a queue to process after
		/// connection is complete.
		/// </summary>
		private void ProcessPostConnectionActivitiesEventHandler()
		{
			// Runs on the UI thread after StartConnectingToSSG posts it; first clears the wait
			// cursor set in ApplicationStartup.
			Mouse.OverrideCursor = null;

			ConnectToStorageServerGroup connectToSsg = ConnectToStorageServerGroup.GetInstance();

			ViewerUIUtilities.IsNotFromConnectToSsg = true;
	
			//Display connection messages
			ViewerUIUtilities.GetCurMainWindow().DisplayConnectionMessages();
			// Blocks the UI thread until the dialog's WaitConnectionEvent is signalled;
			// IsNotFromConnectToSsg stays true for the whole wait.
			connectToSsg.WaitConnectionEvent.WaitOne();

			ViewerUIUtilities.IsNotFromConnectToSsg = false;

			// The old instance is destroyed, so GetInstance below builds a fresh dialog if nothing
			// connected.
			ConnectToStorageServerGroup.DestroyInstance();
			
			// show ConnectToSSG dialog
			if (m_commMngr.GetConnectedSSGCount() == 0)
			{
				connectToSsg = ConnectToStorageServerGroup.GetInstance();
				connectToSsg.Icon = ViewerUIUtilities.GetCurMainWindow().Icon;
				connectToSsg.Owner = (Window)ViewerUIUtilities.GetCurMainWindow();
				connectToSsg.SetHostUI();
				connectToSsg.ShowDialog();
			}

			if (m_commMngr.GetConnectedSSGCount() > 0)
			{
				Collection<string> ids = m_commMngr.GetConnectedSsgIds();
				m_mainWindowMngr.RestorePreviousSession(ids[0]); // restore session all displays
			}

			// Cleared only after any session restore has finished.
			m_commandLineArgumentsConnectionOngoing = false;
		}

		/// <summary>
		/// For most options -1 means "not given". Width and Height are applied when zero or more,
		/// the logging switches act only on 1, and MaxVWToScale acts only when positive.
		/// </summary>
		private void SetCommandLineOptions()
		{
			// get command line options
			CMD.CMD_Options CMDOptions = m_cmdInterpreter.CMDOptions;

			if (CMDOptions.MainWindow != -1)
			{
				// A MainWindow option of 2 is stored as SetMainWindows("State", "2").
				m_initSettings.SetMainWindows("State", CMDOptions.MainWindow.ToString());
			}

			if (CMDOptions.Width >= 0)
			{
				m_initSettings.SetMainWindows("Width", CMDOptions.Width.ToString());
			}

			if (CMDOptions.Height >= 0)
			{
				m_initSettings.SetMainWindows("Height", CMDOptions.Height.ToString());
			}

			if (CMDOptions.Timeline != -1)
			{

				m_initSettings.SetMainWindows("Timeline", CMDOptions.Timeline.ToString());
			}

			if (CMDOptions.CameraSelector != -1)
			{
				m_initSettings.SetVisibilityDialog(ViewerWindows.CameraSelector, CMDOptions.CameraSelector);
			}

			if (CMDOptions.EventLog != -1)
			{
				m_initSettings.SetVisibilityDialog(ViewerWindows.LiveEventsLog, CMDOptions.EventLog);
			}
			
			if (CMDOptions.Fpsrec != -1)
			{
				if (CMDOptions.Fpsrec == 1)
				{
					VLM_LogMngr.GetInstance().EnableFpsLogging();
				}
			}

			if (CMDOptions.AVSync != -1)
			{
				if (CMDOptions.AVSync == 1)
				{
					VLM_LogMngr.GetInstance().EnableAVSyncLogging();
				}
			}
            if (CMDOptions.LytSeqLog)
            {
                VLM_LogMngr.GetInstance().EnableLayoutSequenceLogging();
            }

			if (CMDOptions.H264DataCheck != -1)
			{
				if (CMDOptions.H264DataCheck == 1)
				{
					VLM_LogMngr.GetInstance().EnableH264DataCheckLogging();
				}
			}

			if (CMDOptions.MaxVWToScale > 0)
			{
				ViewerPTZ.SetMaxScalingVW(CMDOptions.MaxVWToScale);
			}
		}

		/// <summary>
		/// Publishes a singleton NewWindowMessage at "Viewer"+GUID+".rem" on an IPC channel named
		/// "Viewer"+GUID, so other local processes can reach this instance by its GUID.
		/// </summary>
		private void SetupRemoveServer()
		{
			// Register the RemotingService
			IpcChannel _ipcChannel = new IpcChannel(@"Viewer" + StartPoint.VrGUID);
			// The true argument requests channel security for the registration.
			ChannelServices.RegisterChannel(_ipcChannel, true);

			RemotingConfiguration.RegisterWellKnownServiceType(typeof(NewWindowMessage), @"Viewer" + StartPoint.VrGUID + ".rem", WellKnownObjectMode.Singleton);
		}

		/// <summary>
		/// Saves settings and clears local data before any manager is released, then releases the
		/// singletons and stops SSLite if connected. History is saved before its provider is
		/// released. Shutdown must be called here because ShutdownMode is OnExplicitShutdown.
		/// </summary>
		private void ShutdownCleanup()
		{
			m_initSettings.SaveSettings();
			m_dirMngr.ClearLocalData();

			CMD_Interpreter.ReleaseInstance();

			VCM_ConfigMngr.ReleaseInstance();
			
			ThumbnailMngr.ReleaseInstance();

			CSM.CSM_CameraSettingsMngr.ReleaseInstance();

			VVM_VideoMngr.ReleaseInstance();
			CMN_DNSResolver.ReleaseInstance();

			VPM_ViewerPluginMngr.ReleaseInstance();

			OPQ_OpaqueDataMngr.ReleaseInstance();

			// SSLite
			if (SSC.SSC_Utilities.IsConnectedWithSSLite() == true)
			{
				SSC.SSC_SSLiteManager.GetInstance().StopSSLite();
				SSC.SSC_SSLiteManager.ReleaseInstance();
			}

			SSC.SSC_HistoryProvider.GetInstance().SaveHistory();
			SSC.SSC_HistoryProvider.ReleaseInstance();
			SSC.SSC_SSGCommMngr.ReleaseInstance();
			SSC.SSC_ConnectionBridge.ReleaseInstance();

			//print loaded assemblies

			System.Reflection.Assembly[] _loadedassemblies = System.AppDomain.CurrentDomain.GetAssemblies();
			VLM_LogMngr.GetInstance().ConsoleWriteLine("Loaded Assemblies in Current domain");
			for (int i = 0; i < _loadedassemblies.Length; i++)
			{
				VLM_LogMngr.GetInstance().ConsoleWriteLine(_loadedassemblies[i].FullName);
			}
			VLM_LogMngr.GetInstance().ConsoleWriteLine("Loaded Assemblies in Current domain");

			VLM_LogMngr.GetInstance().Log(VLM_LogLevel.LOG_INFO, "OnCloseAppHandler(" + GetHashCode() + ") {App closing.}");
			VLM_LogMngr.GetInstance().ConsoleWriteLine("App closed......");
			
			if (System.Environment.OSVersion.Version.Major >= WindowsVistaVersion)
			{
				AudioVolumeMixerClose();
			}

			// Dispose disposes the directory manager and closes the API host before the
			// application shuts down.
			Dispose();

			// have to do this here because the windows are closed, and when closing App, stops the the MessageQueueRun which is needed for the c++ code to
			// come back to us.
			App.Current.Shutdown();
		}
		
		public void Dispose()
		{
			m_dirMngr.Dispose();
			// The host is closed only when Opened, and set to null so a later call skips it.
			if (m_selfHost != null)
			{
				if (m_selfHost.State == System.ServiceModel.CommunicationState.Opened)
				{
					m_selfHost.Close();
				}

				m_selfHost = null;
			}
		}

		/// <summary>
		/// Runs on the worker thread started in ApplicationStartup. Post-connection work touches
		/// windows and the cursor, so it is queued to the UI dispatcher at Normal priority.
		/// </summary>
		private void StartConnectingToSSG()
		{

			// commnad line arguments exist
			SSC_ConnectionBridge SSCInstance = SSC_ConnectionBridge.GetInstance();
			SSCInstance.StartConnectingUsingCommandLineArgs();

			this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new NoReturnNoParamsDelegate(ProcessPostConnectionActivitiesEventHandler)); 
		}

		public LYT_BackgroundMngr BkgdMngr
		{
			get
			{
				return m_bkgdMngr;
			}
		}

		public VIO_DirectoryMngr DirMngr
		{
			get
			{
				return m_dirMngr;
			}
		}

		public bool IsClosing
		{
			get
			{
				return m_isClosing;
			}
		}

		/// <summary>
		/// True only while a command-line connection is in progress, between ApplicationStartup and
		/// the end of ProcessPostConnectionActivitiesEventHandler.
		/// </summary>
		public bool CommandLineArgumentsConnectionOngoing
		{
			get
			{
				return m_commandLineArgumentsConnectionOngoing;
			}
		}

		public LYT.LYT_ViewerLayoutMngr LytMngr
		{
			get
			{
				return m_lytMngr;
			}
		}
	}
}
