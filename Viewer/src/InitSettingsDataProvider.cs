/*
 * Keeps the viewer's startup settings as one in-memory XmlDocument, backed by an XML file in the
 * current user's application folder, and offers reads and edits on it by window name. When the
 * single instance is first built, it loads the file, or writes default templates when the file is
 * missing, and then reads the stored storage server group ids into memory. A parse failure
 * rewrites the file with defaults, and any other load error leaves the defaults in memory only.
 * Window elements are named after ViewerWindows members, and most lookups use the descendant axis,
 * so they return the first match in document order. Edits stay in memory until SaveSettings
 * rebuilds the group id list and saves through a temporary file.
 */
#region Using directives

using ViewerComm.CMN;

using System;
using System.IO;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Collections.ObjectModel;

using UI;
using SSC;
using VLM;
using System.Windows.Forms;
using Viewer;
#endregion

namespace Viewer
{
    /// <summary>
    /// The protected constructor means callers reach the instance through GetInstance. Most builder
    /// methods first append each new element to the document root and then append it to its real
    /// parent. XmlNode.AppendChild detaches a node from its current parent before adding it, so the
    /// temporary root placement disappears once the node is moved.
    /// </summary>
    public class InitSettingsDataProvider
	{  
		#region Fields
		/// <summary>
		/// Source name passed to every log call this class makes.
		/// </summary>
		private const string __MODULE_NAME__ = "VR Main";
        
		/// <summary>
		/// Holds the single instance once GetInstance has run.
		/// </summary>
		private static InitSettingsDataProvider m_self;
		//init settings DOM
		private XmlDocument m_initSetDom = new XmlDocument();
		/// <summary>
		/// Full path of viewerinitsettings.xml under UIConstants.CurrentUserAppDirPath, set once in
		/// the constructor; SaveXml builds its temporary file name by appending .tmp to it.
		/// </summary>
		private string m_path;

        /// <summary>
        /// Storage server group ids: filled from the file at load, then replaced by SaveSettings
        /// with the ids from SSC_SSGCommMngr just before they are written back.
        /// GetPrevConnectedSSGIds hands out this collection itself.
        /// </summary>
        private Collection<string> m_prevSSGs = new Collection<string>();

		/// <summary>
		/// Screen size, read once at construction and used only to centre default window positions
		/// in GetInitTopPos and GetInitLeftPos; later display changes are not picked up.
		/// </summary>
		int m_screenWidth;
		int m_screenHeight;
        #endregion

        #region Properties
		private XmlDocument InitSettingsDom
		{
			get { return m_initSetDom; }
			set { m_initSetDom = value; }
		}

       
        #endregion

        #region Constructors

        protected InitSettingsDataProvider()
        {
            // Screen.GetBounds(Control) returns the bounds of the screen holding the control. Both
            // dimensions feed the centring arithmetic, so they must be set before any template
            // below is built.
            m_screenWidth = Screen.GetBounds(new System.Windows.Forms.Control()).Width;
            m_screenHeight = Screen.GetBounds(new System.Windows.Forms.Control()).Height;
            m_path = System.IO.Path.Combine(UIConstants.CurrentUserAppDirPath, "viewerinitsettings" + ".xml");
            // A failure in loading or creating the file lands in the catch, which rebuilds the
            // defaults in memory only. Nothing is written to disk there, so the next SaveSettings
            // is what creates or repairs the file.
            try
            {
                if (System.IO.File.Exists(m_path))
                {
                    // LoadXml may itself call CreateXml when the file does not parse; the group id
                    // lookup that follows then finds no ids in the fresh defaults.
                    LoadXml();
                    PopulatePreviouslyConnectedSSG();
                }
                else
                {
                    // A missing file gets the defaults written to disk straight away.
                    CreateXml();
                }
            }
            catch
            {
                // XmlDocument.LoadXml replaces the whole document, so partial content from the
                // failed load is discarded before the templates are rebuilt.
                m_initSetDom.LoadXml("<InitialSettings>\n</InitialSettings>");
                // This fallback does not consult the NVR flag: title bar, toolbar and timeline are
                // on, the timeline height is 113, the slider position is 0 and the status bar is
                // off.
                CreateMainWindowsTemplate(true, WindowState.Maximized, new Size(1024, 768), GetInitTopPos(ViewerWindows.MainWindow), GetInitLeftPos(ViewerWindows.MainWindow), true, true, true, 113, 0, false);
                CreateSharedDialogsTemplates();
            }
        }

        #endregion

        /// <summary>
        /// return InitSettingsDataProvider
        /// </summary>
        /// <returns></returns>
        public static InitSettingsDataProvider GetInstance()
        {
            // The first caller builds the instance, and building it loads or creates the settings
            // file.
            if (null == m_self)
            {
                m_self = new InitSettingsDataProvider();
            }

            return m_self;

        }

        #region Xml Functions

        /// <summary>
        /// Create intial settings xml file
        /// </summary>
        private void CreateXml()
        {
            // Both handles are declared outside the try so that the catch can close whichever one
            // was opened before a failure.
            Stream stream = null;
            XmlWriter writer = null;

            try
            {
                // File.Create truncates an existing file, so any earlier content at m_path is
                // discarded once this branch runs.
                if (!string.IsNullOrEmpty(m_path))
                {
                    //Create file
                    stream = File.Create(m_path);
                    if (stream != null)
                    {
                        XmlWriterSettings settings = new XmlWriterSettings();
                        settings.Indent = true;
                        // With Indent on, the writer starts each nested line with its own line
                        // break and then repeats this string once per nesting level. Because the
                        // string holds another line break, deeper elements get extra blank lines
                        // in the saved file.
                        settings.IndentChars = ("\n\t");

                        writer = XmlWriter.Create(stream, settings);

                        // Resets the DOM to a bare InitialSettings root. Every template method
                        // below attaches its nodes to this document element, so it must exist
                        // before they run.
                        m_initSetDom.LoadXml("<InitialSettings>\n</InitialSettings>");

                        //Template for Vms Windows nodes
                        // Update the template with NVR info.
                        bool toolBarFlag = true;
                        bool timelineFlag = true;
                        bool statusBarFlag = false;

                        // When the NVR flag is True, the main window starts with its toolbar and
                        // timeline hidden; the status bar starts off in both cases.
                        if (CMN_NVRInfo.NVRFlag() == CMN_NVRInfo.NVRFlagValue.True)
                        {
                            toolBarFlag = false;
                            timelineFlag = false;
                            statusBarFlag = false;
                        }

                        // Example: on a 1920 by 1080 screen the default 1024 by 768 main window
                        // gets top (1080 - 768) / 2 = 156 and left (1920 - 1024) / 2 = 448.
                        CreateMainWindowsTemplate(true, WindowState.Maximized, new Size(1024, 768), GetInitTopPos(ViewerWindows.MainWindow), GetInitLeftPos(ViewerWindows.MainWindow), true, toolBarFlag, timelineFlag, 113, 0, statusBarFlag);
                        CreateSharedDialogsTemplates();

                        m_initSetDom.Save(writer);

                        // The writer is closed before the stream so that its buffered output
                        // reaches the file.
                        writer.Close();
                        stream.Close();
                    }
                }
            }
            catch
            {
                // Cleanup closes the open handles and rethrows. From the constructor this leads to
                // the in-memory defaults; from LoadXml's catch the exception passes out of LoadXml
                // to the same place.
                if (stream != null)
                {
                    stream.Close();
                }

                if (writer != null)
                {
                    writer.Close();
                }

                throw;
            }
        }

        /// <summary>
        /// Create Main Windows template
        /// Stores the Main Windows node items to the xml
        /// </summary>
        /// <param name="isVisible">pop-up window visibility</param>
        /// <param name="winState">window state</param>
        /// <param name="winSize">window size</param>
        /// <param name="dTop">window top position</param>
        /// <param name="dLeft">window left position</param>
        /// 
        public void CreateMainWindowsTemplate(bool isVisible,
                                            WindowState winState,
                                            Size winSize,
                                            double dTop,
                                            double dLeft,
                                            bool titleBar,
                                            bool toolBar,
                                            bool timelineBar,
                                            double timelineHeight,
                                            int timelineSliderPosition,
                                            bool statusBar)
        {
            // Builds MainWindow with WindowProperties, VideoWindowTitleBars, ToolBar, Timeline,
            // TimelineHeight, TimelineSliderPosition, StatusBar and an empty Tab, in that order.
            // The Tab holds LayoutName, LayoutSsgId and LayoutOpaqueId. Any exception is
            // swallowed, which can leave a partly built MainWindow or stray elements under the
            // root.
            try
            {
                // Requires a document element. With none, GetFirstWindow returns null and the
                // first AppendChild throws; that exception is swallowed and the document stays
                // unchanged.
                XmlElement rootNode = m_initSetDom.DocumentElement;

                //The new node is inserted before the existing first node in the saved doc
                //so that the order of the nodes stays the same.
                XmlNode firstMainWindowNode = GetFirstWindow(ViewerWindows.MainWindow);

                XmlElement mainWindowsNode = null;
                if (firstMainWindowNode == null)
                {
                    mainWindowsNode = m_initSetDom.CreateElement("MainWindow");
                    rootNode.AppendChild(mainWindowsNode);
                }
                else
                {
                    mainWindowsNode = m_initSetDom.CreateElement("MainWindow");
                    // Placing the new element before the old first MainWindow makes it the node
                    // GetFirstWindow returns from now on. The layout and property readers use that
                    // node.
                    rootNode.InsertBefore(mainWindowsNode as XmlNode, firstMainWindowNode as XmlNode);
                }

                // Store Layouts the Main Windows will be containing.
                XmlElement tabNode = m_initSetDom.CreateElement("Tab");
                // The three layout elements start empty. StoreLayouts overwrites them when their
                // values fail IsLytInfoValid; otherwise it adds new Tab elements.
                rootNode.AppendChild(tabNode);

                XmlElement layoutNameNode = m_initSetDom.CreateElement("LayoutName");
                rootNode.AppendChild(layoutNameNode);
                XmlElement layoutSsgIdNode = m_initSetDom.CreateElement("LayoutSsgId");
                rootNode.AppendChild(layoutSsgIdNode);
                XmlElement layoutOpqIdNode = m_initSetDom.CreateElement("LayoutOpaqueId");
                rootNode.AppendChild(layoutOpqIdNode);

                //Template for Windows Properties
                XmlElement windowProperties;
                // CreateWindowProperties also attaches its result to the root; appending it to
                // mainWindowsNode further down moves it rather than copying it.
                windowProperties = CreateWindowProperties(isVisible, winState, winSize, dTop, dLeft);
                rootNode.AppendChild(windowProperties);

                tabNode.AppendChild(layoutNameNode);
                tabNode.AppendChild(layoutSsgIdNode);
                tabNode.AppendChild(layoutOpqIdNode);

                //Additional Window Settings for VMS'
                mainWindowsNode.AppendChild(windowProperties);
                XmlElement TitleBarNode = m_initSetDom.CreateElement("VideoWindowTitleBars");
                rootNode.AppendChild(TitleBarNode);
                // Flags are stored as bool.ToString text, True or False, which is the exact form
                // ConvertWinPropNodeToStruct compares against.
                TitleBarNode.InnerText = titleBar.ToString();

                XmlElement toolBarNode = m_initSetDom.CreateElement("ToolBar");
                rootNode.AppendChild(toolBarNode);
                toolBarNode.InnerText = toolBar.ToString();

                XmlElement timelineNode = m_initSetDom.CreateElement("Timeline");
                rootNode.AppendChild(timelineNode);
                timelineNode.InnerText = timelineBar.ToString();

                XmlElement timelineHeightNode = m_initSetDom.CreateElement("TimelineHeight");
                rootNode.AppendChild(timelineHeightNode);
                // Written with double.ToString but read back with int.TryParse. Example: 113
                // round-trips, while a fractional height such as 113.5 fails to parse and is read
                // as the default 113.
                timelineHeightNode.InnerText = timelineHeight.ToString();

                XmlElement timelineSliderPositionNode = m_initSetDom.CreateElement("TimelineSliderPosition");
                rootNode.AppendChild(timelineSliderPositionNode);
                timelineSliderPositionNode.InnerText = timelineSliderPosition.ToString();

                XmlElement statusBarNode = m_initSetDom.CreateElement("StatusBar");
                rootNode.AppendChild(statusBarNode);
                statusBarNode.InnerText = statusBar.ToString();

                mainWindowsNode.AppendChild(TitleBarNode);
                mainWindowsNode.AppendChild(toolBarNode);
                mainWindowsNode.AppendChild(timelineNode);
                mainWindowsNode.AppendChild(timelineHeightNode);
                mainWindowsNode.AppendChild(timelineSliderPositionNode);
                mainWindowsNode.AppendChild(statusBarNode);
                // Tab goes last, after the flag elements; StoreLayouts appends any further Tab
                // elements after it.
                mainWindowsNode.AppendChild(tabNode);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Create SharedDialogs template
        /// Stores the SharedDialog node items to the xml
        /// </summary>
        private void CreateSharedDialogsTemplates()
        {
            // Produces one SharedDialog element holding CameraSelector, CameraControl,
            // LiveEventsLog, EventSearch, AudioPanel, Panorama and ViewerPTZ, in that order. Each
            // dialog gets a WindowProperties block whose size matches the offsets in GetInitTopPos
            // and GetInitLeftPos, so each dialog starts centred. Only the camera selector can
            // start visible.
            try
            {
                XmlElement rootNode = m_initSetDom.DocumentElement;
                XmlElement windowProp;
                XmlElement sharedDialog = m_initSetDom.CreateElement("SharedDialog");
                rootNode.AppendChild(sharedDialog);

                XmlElement cameraSelectorDialog = m_initSetDom.CreateElement("CameraSelector");
                rootNode.AppendChild(cameraSelectorDialog);
                bool visibility = true;
                // Update the template with NVR info.
                if ((CMN_NVRInfo.NVRFlag() == CMN_NVRInfo.NVRFlagValue.True))
                {
                    visibility = false;
                }
                windowProp = CreateWindowProperties(visibility, WindowState.Normal, new Size(200, 500), GetInitTopPos(ViewerWindows.CameraSelector), GetInitLeftPos(ViewerWindows.CameraSelector));
                cameraSelectorDialog.AppendChild(windowProp);
                // CreateSearchNodes has no exception handling of its own. A failure inside it is
                // swallowed by this method's catch, and the dialogs after the camera selector are
                // then never built.
                CreateSearchNodes(ref cameraSelectorDialog);

                XmlElement cameraControlDialog = m_initSetDom.CreateElement("CameraControl");
                rootNode.AppendChild(cameraControlDialog);
                windowProp = CreateWindowProperties(false, WindowState.Normal, new Size(175, 236), GetInitTopPos(ViewerWindows.CameraControl), GetInitLeftPos(ViewerWindows.CameraControl));
                cameraControlDialog.AppendChild(windowProp);
                XmlElement videoControlOptions = m_initSetDom.CreateElement("VideoControlOptions");
                cameraControlDialog.AppendChild(videoControlOptions);
                XmlElement PTZControlModeValue = m_initSetDom.CreateElement("PTZControlMode");
                // Default PTZ control mode, stored as plain text.
                PTZControlModeValue.InnerText = "Drag to Move";
                videoControlOptions.AppendChild(PTZControlModeValue);

                XmlElement liveEventsLogDialog = m_initSetDom.CreateElement("LiveEventsLog");
                rootNode.AppendChild(liveEventsLogDialog);
                windowProp = CreateWindowProperties(false, WindowState.Normal, new Size(660, 480), GetInitTopPos(ViewerWindows.LiveEventsLog), GetInitLeftPos(ViewerWindows.LiveEventsLog));
                liveEventsLogDialog.AppendChild(windowProp);
                XmlElement columnWidths = m_initSetDom.CreateElement("ColumnWidths");
                // CreateColumnWidths builds six empty width entries, and each of the two event
                // dialogs receives its own copy.
                columnWidths = CreateColumnWidths();
                liveEventsLogDialog.AppendChild(columnWidths);

                XmlElement eventSearchDialog = m_initSetDom.CreateElement("EventSearch");
                rootNode.AppendChild(eventSearchDialog);
                windowProp = CreateWindowProperties(false, WindowState.Normal, new Size(645, 400), GetInitTopPos(ViewerWindows.EventSearch), GetInitLeftPos(ViewerWindows.EventSearch));
                eventSearchDialog.AppendChild(windowProp);
                XmlElement columnWidths1 = m_initSetDom.CreateElement("ColumnWidths");
                columnWidths1 = CreateColumnWidths();
                eventSearchDialog.AppendChild(columnWidths1);

                XmlElement audioPanelDialog = m_initSetDom.CreateElement("AudioPanel");
                rootNode.AppendChild(audioPanelDialog);
                // The 0 height agrees with GetInitTopPos: for AudioPanel it returns screen height
                // / 2, which equals (screen height - 0) / 2.
                windowProp = CreateWindowProperties(false, WindowState.Normal, new Size(236, 0), GetInitTopPos(ViewerWindows.AudioPanel), GetInitLeftPos(ViewerWindows.AudioPanel));
                audioPanelDialog.AppendChild(windowProp);
                XmlElement audioPanelOptions = m_initSetDom.CreateElement("AudioPanelOptions");
                audioPanelDialog.AppendChild(audioPanelOptions);
                XmlElement listenWhilstUsingMicFlag = m_initSetDom.CreateElement("ListenWhilstUsingMic");
                // Both audio options default to False, in bool.ToString form.
                listenWhilstUsingMicFlag.InnerText = false.ToString();
                audioPanelOptions.AppendChild(listenWhilstUsingMicFlag);
                XmlElement useSilenceDetectionFlag = m_initSetDom.CreateElement("UseSilenceDetection");
                useSilenceDetectionFlag.InnerText = false.ToString();
                audioPanelOptions.AppendChild(useSilenceDetectionFlag);


                XmlElement panoramaDialog = m_initSetDom.CreateElement("Panorama");
                rootNode.AppendChild(panoramaDialog);
                windowProp = CreateWindowProperties(false, WindowState.Normal, new Size(486, 200), GetInitTopPos(ViewerWindows.Panorama), GetInitLeftPos(ViewerWindows.Panorama));
                panoramaDialog.AppendChild(windowProp);

                XmlElement viewerPTZDialog = m_initSetDom.CreateElement("ViewerPTZ");
                rootNode.AppendChild(viewerPTZDialog);
                windowProp = CreateWindowProperties(false, WindowState.Normal, new Size(326, 268), GetInitTopPos(ViewerWindows.ViewerPTZ), GetInitLeftPos(ViewerWindows.ViewerPTZ));
                viewerPTZDialog.AppendChild(windowProp);

                // Appending the dialogs here moves them from the root, where they were attached on
                // creation, into SharedDialog.
                sharedDialog.AppendChild(cameraSelectorDialog);
                sharedDialog.AppendChild(cameraControlDialog);
                sharedDialog.AppendChild(liveEventsLogDialog);
                sharedDialog.AppendChild(eventSearchDialog);
                sharedDialog.AppendChild(audioPanelDialog);
                sharedDialog.AppendChild(panoramaDialog);
                sharedDialog.AppendChild(viewerPTZDialog);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Crates Window Properties xml node. Returns the entire node.
        /// </summary>
        /// <param name="isVisible"></param>
        /// <param name="winState"></param>
        /// <param name="winSize"></param>
        /// <param name="dTop"></param>
        /// <param name="dLeft"></param>
        /// <returns></returns>
        private XmlElement CreateWindowProperties(bool isVisible,
                                            WindowState winState,
                                            Size winSize,
                                            double dTop,
                                            double dLeft)
        {
            // Builds WindowProperties with an empty DialogInitialized followed by Visibility,
            // State, Size and Position. IsDiagSettingsInitialized later reads the empty
            // DialogInitialized as never initialized. Returns null on any exception.
            try
            {
                XmlElement rootNode = m_initSetDom.DocumentElement;

                XmlElement winPropXmlNode = m_initSetDom.CreateElement("WindowProperties");
                // The element stays a child of the root until a caller appends it elsewhere.
                rootNode.AppendChild(winPropXmlNode);

                XmlElement dialogInitialized = m_initSetDom.CreateElement("DialogInitialized");

                XmlElement visibility = m_initSetDom.CreateElement("Visibility");
                visibility.InnerText = isVisible.ToString();
                rootNode.AppendChild(visibility);
                XmlElement winStateInfo = m_initSetDom.CreateElement("State");
                // WindowState is stored by enum name, such as Maximized or Normal;
                // ConvertWinPropNodeToStruct parses it back through
                // ViewerUIUtilities.StringToEnumObj.
                winStateInfo.InnerText = winState.ToString();
                rootNode.AppendChild(winStateInfo);
                XmlElement size = CreateWindowSizeTemplate(winSize);
                XmlElement position = CreateWindowPositionTemplate(dTop, dLeft);

                winPropXmlNode.AppendChild(dialogInitialized);
                winPropXmlNode.AppendChild(visibility);
                winPropXmlNode.AppendChild(winStateInfo);
                winPropXmlNode.AppendChild(size);
                winPropXmlNode.AppendChild(position);

                return winPropXmlNode;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Crates Column Widths xml node.
        /// This is stored in Live Events Log and Event Search Dialogs.
        /// Returns the entire node.
        /// </summary>
        /// <returns></returns>
        private XmlElement CreateColumnWidths()
        {
            // Returns a ColumnWidths element with six empty entries: IconWidth, EventWidth,
            // CameraWidth, PriorityWidth, DateAndTimeWidth and TagsWidth. The element stays under
            // the root unless the caller moves it; returns null on failure.
            try
            {
                XmlElement rootNode = m_initSetDom.DocumentElement;

                XmlElement columnWidthsNode = m_initSetDom.CreateElement("ColumnWidths");
                rootNode.AppendChild(columnWidthsNode);

                XmlElement element = m_initSetDom.CreateElement("IconWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("EventWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("CameraWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("PriorityWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("DateAndTimeWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("TagsWidth");
                columnWidthsNode.AppendChild(element);

                return columnWidthsNode;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Crates Column Widths xml node for Health Check dialog.
        /// Returns the entire node.
        /// </summary>
        /// <returns></returns>
        private XmlElement CreateColumnWidthsForHealthCheck()
        {
            // Same pattern as CreateColumnWidths, with 29 empty entries: 10 for camera columns, 11
            // for server columns and 8 for user columns. The element stays attached to the root
            // until a caller moves it; returns null on failure.
            try
            {
                XmlElement rootNode = m_initSetDom.DocumentElement;

                XmlElement columnWidthsNode = m_initSetDom.CreateElement("ColumnWidths");
                rootNode.AppendChild(columnWidthsNode);

                //Camera
                XmlElement element = m_initSetDom.CreateElement("CameraNameWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("TagsWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("CamHostNameWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("CamSSGWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("CamDSNameWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("CameraStatusWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("DesiredFpsWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("ActualFpsWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("ReceivingKbpsWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("WritingKbpsWidth");
                columnWidthsNode.AppendChild(element);

                //Server
                element = m_initSetDom.CreateElement("StorageServerWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("StorageServerGroupWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("StorageServerStatusWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("CpuUsageWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("RecordingFpsWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("PlaybackFpsWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("ServerRoleWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("CamAllocWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("MemUsageWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("AvailDiskSpaceWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("TotEventsWidth");
                columnWidthsNode.AppendChild(element);

                //User
                element = m_initSetDom.CreateElement("UserNameWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("UserGroupWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("ClientHostNameWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("ClientVersionWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("SsHostNameWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("UserStorageServerGroupWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("UserStatusWidth");
                columnWidthsNode.AppendChild(element);
                element = m_initSetDom.CreateElement("UserClientTypeWidth");
                columnWidthsNode.AppendChild(element);

                return columnWidthsNode;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Adds a SearchItemCondition to the given dialog. It holds Favorite, History and Current,
        /// each with one SearchGroup containing a SearchList. That SearchList has an empty
        /// CategoryId, an empty Category and a KeyList with one empty Key. SetSearchItem appends
        /// filled groups under this SearchItemCondition, and DeleteExpressionNode removes them by
        /// group name.
        /// </summary>
        private void CreateSearchNodes(ref XmlElement elemRootNode)
        {
            //store empty search expression group and list
            XmlElement searchExp = m_initSetDom.CreateElement("SearchItemCondition");
            elemRootNode.AppendChild(searchExp);
            //favorite
            XmlElement favoriteGroupList = m_initSetDom.CreateElement("Favorite");
            XmlElement searchGroup = m_initSetDom.CreateElement("SearchGroup");
            favoriteGroupList.AppendChild(searchGroup);
            XmlElement item = m_initSetDom.CreateElement("SearchList");
            searchGroup.AppendChild(item);
            XmlElement categoryIdNode = m_initSetDom.CreateElement("CategoryId");
            item.AppendChild(categoryIdNode);
            XmlElement categoryNode = m_initSetDom.CreateElement("Category");
            item.AppendChild(categoryNode);
            XmlElement keyGroupNode = m_initSetDom.CreateElement("KeyList");
            item.AppendChild(keyGroupNode);
            XmlElement keyNode = m_initSetDom.CreateElement("Key");
            keyGroupNode.AppendChild(keyNode);
            //History
            favoriteGroupList.AppendChild(searchGroup);
            searchExp.AppendChild(favoriteGroupList);
            XmlElement historyGroupList = m_initSetDom.CreateElement("History");
            searchExp.AppendChild(historyGroupList);
            searchGroup = m_initSetDom.CreateElement("SearchGroup");
            historyGroupList.AppendChild(searchGroup);
            item = m_initSetDom.CreateElement("SearchList");
            searchGroup.AppendChild(item);
            categoryIdNode = m_initSetDom.CreateElement("CategoryId");
            item.AppendChild(categoryIdNode);            
            categoryNode = m_initSetDom.CreateElement("Category");
            item.AppendChild(categoryNode);
            keyGroupNode = m_initSetDom.CreateElement("KeyList");
            item.AppendChild(keyGroupNode);
            keyNode = m_initSetDom.CreateElement("Key");
            keyGroupNode.AppendChild(keyNode);
            //Current
            historyGroupList.AppendChild(searchGroup);
            searchExp.AppendChild(historyGroupList);
            XmlElement currentGroupList = m_initSetDom.CreateElement("Current");
            searchExp.AppendChild(currentGroupList);
            searchGroup = m_initSetDom.CreateElement("SearchGroup");
            currentGroupList.AppendChild(searchGroup);
            item = m_initSetDom.CreateElement("SearchList");
            searchGroup.AppendChild(item);
            categoryIdNode = m_initSetDom.CreateElement("CategoryId");
            item.AppendChild(categoryIdNode);
            categoryNode = m_initSetDom.CreateElement("Category");
            item.AppendChild(categoryNode);
            keyGroupNode = m_initSetDom.CreateElement("KeyList");
            item.AppendChild(keyGroupNode);
            keyNode = m_initSetDom.CreateElement("Key");
            keyGroupNode.AppendChild(keyNode);

            currentGroupList.AppendChild(searchGroup);
            searchExp.AppendChild(currentGroupList);
        }

        /// <summary>
        /// Returns Size with Width and Height written by double.ToString, for example 1024 and 768
        /// for the main window. Readers find these values by element name through GetElementValue.
        /// </summary>
        private XmlElement CreateWindowSizeTemplate(Size winSize)
        {
            try
            { 
                XmlElement rootNode = m_initSetDom.DocumentElement;

                //Window Size information
                XmlElement sizeNode = m_initSetDom.CreateElement("Size");
                rootNode.AppendChild(sizeNode);

                XmlElement widthNode = m_initSetDom.CreateElement("Width");
                widthNode.InnerText = (winSize.Width).ToString();
                rootNode.AppendChild(widthNode);
                XmlElement heightNode = m_initSetDom.CreateElement("Height");
                heightNode.InnerText = (winSize.Height).ToString();
                rootNode.AppendChild(heightNode);

                sizeNode.AppendChild(widthNode);
                sizeNode.AppendChild(heightNode);

                return sizeNode;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Returns Position with Left before Top. Readers look the values up by name, so the order
        /// affects only the file layout.
        /// </summary>
        private XmlElement CreateWindowPositionTemplate(double dTop, double dLeft)
        {
            try
            {
                XmlElement rootNode = m_initSetDom.DocumentElement;

                //Window Position Information
                XmlElement posNode = m_initSetDom.CreateElement("Position");
                rootNode.AppendChild(posNode);
                XmlElement leftNode = m_initSetDom.CreateElement("Left");
                leftNode.InnerText = dLeft.ToString();
                rootNode.AppendChild(leftNode);
                XmlElement topNode = m_initSetDom.CreateElement("Top");
                topNode.InnerText = dTop.ToString();
                rootNode.AppendChild(topNode);

                posNode.AppendChild(leftNode);
                posNode.AppendChild(topNode);

                return posNode;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Create View Bar template
        /// </summary>
        private void CreateViewBars()
        {
            // Builds MenuView under the root with the title bar, toolbar and timeline flags set to
            // True and the status bar flag set to False. These are the same defaults as a main
            // window built without the NVR flag.
            try
            {
                XmlElement rootNode = m_initSetDom.DocumentElement;

                //View Bar Information
                XmlElement menuViewNode = m_initSetDom.CreateElement("MenuView");
                rootNode.AppendChild(menuViewNode);

                XmlElement titleBarNode = m_initSetDom.CreateElement("VideoWindowTitleBars");
                rootNode.AppendChild(titleBarNode);
                titleBarNode.InnerText = true.ToString();

                XmlElement toolBarNode = m_initSetDom.CreateElement("ToolBar");
                rootNode.AppendChild(toolBarNode);
                toolBarNode.InnerText = true.ToString();

                XmlElement timelineNode = m_initSetDom.CreateElement("Timeline");
                rootNode.AppendChild(timelineNode);
                timelineNode.InnerText = true.ToString();

                XmlElement statusBarNode = m_initSetDom.CreateElement("StatusBar");
                rootNode.AppendChild(statusBarNode);
                statusBarNode.InnerText = false.ToString();

                menuViewNode.AppendChild(titleBarNode);
                menuViewNode.AppendChild(toolBarNode);
                menuViewNode.AppendChild(timelineNode);
                menuViewNode.AppendChild(statusBarNode);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Save the written Xml document to a file
        /// </summary>
        /// <returns></returns>
        public void SaveSettings()
        {
            // The order matters. The group list is refreshed first, and the old
            // StorageServerGroups element is removed so that the saved file does not gain another
            // list on each save. Only then is the document written. m_prevSSGs is replaced by the
            // returned collection, so a caller holding the old one keeps the earlier ids.
            m_prevSSGs = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIdsWithoutOngoingReconnection();
            DeleteSSGNode();
            CreateSSGNode();
            SaveXml();
        }

        private void SaveXml()
        {
            Stream fileStream = null;
            XmlWriter writer = null;

            try
            {
                // The document is written to a temporary file first, which then replaces the
                // settings file, so a failed save leaves the previous settings in place.
                string tempPath = m_path + ".tmp";
                // FileMode.Create truncates any temporary file left behind by an earlier failed
                // save.
                fileStream = File.Open(tempPath, FileMode.Create, FileAccess.Write);

                if (fileStream != null)
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.IndentChars = ("\n\t");

                    writer = XmlWriter.Create(fileStream, settings);

                    m_initSetDom.Save(writer);

                    // The writer and stream are closed before the swap because File.Replace and
                    // File.Move need the temporary file released.
                    if (writer != null)
                    {
                        writer.Close();
                    }

                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }

                    // File.Replace needs an existing destination and File.Move fails when one
                    // exists, hence the check. Passing null to File.Replace keeps no backup copy.
                    if (File.Exists(m_path))
                    {
                        File.Replace(tempPath, m_path, null);
                    }
                    else
                    {
                        File.Move(tempPath, m_path);
                    }
                }
            }
            catch
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }

                if (writer != null)
                {
                    writer.Close();
                }

                // Failures are logged and swallowed, so SaveSettings reports nothing to its
                // caller. The settings file is touched only by the final Replace or Move, and a
                // .tmp file may remain next to it.
                VLM_LogMngr.GetInstance().LogEx(VLM_LogLevel.Error, __MODULE_NAME__, "Failed to save init settings");
            }
        }

        /// <summary>
        /// Create return connected SSG Ids xml node. Returns the entire node.
        /// </summary>
        /// <returns></returns>
        public void CreateSSGNode()
        {
            // Appends a StorageServerGroups element to the root with one StorageServerGroupId per
            // entry of m_prevSSGs, in list order. An empty list still produces the empty element.
            // An existing list is not removed here; SaveSettings calls DeleteSSGNode first.
            try
            {
                XmlNode rootVlmSettingNode = m_initSetDom.DocumentElement;

                XmlElement ssgItemNode = m_initSetDom.CreateElement("StorageServerGroups");
                rootVlmSettingNode.AppendChild(ssgItemNode);

                for (int index = 0; index < m_prevSSGs.Count; index++)
                {
                    XmlElement idNode = m_initSetDom.CreateElement("StorageServerGroupId");
                    idNode.InnerText = m_prevSSGs[index];
                    // Temporary root placement; the id is moved under StorageServerGroups right
                    // after.
                    rootVlmSettingNode.AppendChild(idNode);

                    ssgItemNode.AppendChild(idNode);
                }
            }
            catch
            {
               
            }
        }


		private void LoadXml()
		{
			Stream fileStream = null;
			XmlReader reader = null;

			try
			{
				// If the file disappears between the constructor's check and this one, nothing is
				// loaded. The DOM then has no document element, and the group id lookup that
				// follows finds nothing.
				if (File.Exists(m_path))
				{
					fileStream = File.Open(m_path, FileMode.Open, FileAccess.Read);
					fileStream.Seek(0, SeekOrigin.Begin);

					//Make sure the Read position of stream is set on the begining
					//This has to be done prior to creating the XmlReader object 
					reader = XmlReader.Create(fileStream);
					// XmlDocument.Load replaces the entire document, so nothing from the earlier
					// state survives.
					m_initSetDom.Load(reader);
				}

				if (fileStream != null)
				{
					fileStream.Close();
				}

				if (reader != null)
				{
					reader.Close();
				}
			}
			catch (Exception ex)
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}

				if (reader != null)
				{
					reader.Close();
				}

				// Only a parse failure (XmlException) replaces the file with freshly built
				// defaults. CreateXml reloads the DOM before writing. Any other error, such as an
				// I/O or access failure, is rethrown so that the constructor rebuilds the defaults
				// in memory.
				if (ex.GetType().Equals(typeof(XmlException)))
				{
					CreateXml();
				}
				else
				{
					throw;
				}
				
			}
		}

        /// <summary>
        /// Copies the text of every StorageServerGroupId anywhere in the document into m_prevSSGs
        /// and m_idHistory, in document order, keeping duplicates. Exceptions are swallowed, so a
        /// document without a root element leaves both collections empty.
        /// </summary>
        private void PopulatePreviouslyConnectedSSG()
        {
            XmlNodeList ssgList = null;
            try
            {
                XmlNode rootNode = m_initSetDom.DocumentElement;
                ssgList = rootNode.SelectNodes("descendant::StorageServerGroupId");                
                foreach (XmlNode aNode in ssgList)
                {
                    m_prevSSGs.Add(aNode.InnerText);
                    m_idHistory.Add(aNode.InnerText);
                }                
            }
            catch
            {
            }
        }

        /// <summary>
		/// Get Shared Dialog xml node
		/// </summary>
		/// <param name="mainWindow"></param>
		/// <param name="ViewerWindows"></param>
		/// <returns></returns>
		public bool GetSharedDialog(ViewerWindows sharedDialog, ref XmlNode sharedDialogNode)
		{
			// Returns true even when no element matches, and then sharedDialogNode is set to null.
			// It returns false only when the lookup throws, leaving sharedDialogNode as passed in.
			// The node returned is the live element, so edits to it change the settings directly.
			try
			{
				XmlNode rootNode = m_initSetDom.DocumentElement;
				sharedDialogNode = rootNode.SelectSingleNode("descendant::" + sharedDialog.ToString());
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Set Shared Dialog xml node
		/// </summary>
		/// <param name="newValueNode"></param>
		/// <returns>True - if successful, False - otherwise</returns>
		public bool SetSharedDialog(XmlNode newValueNode)
		{
			// Replaces the first element anywhere in the document whose name equals
			// newValueNode.Name with a deep copy of newValueNode. It also returns true when
			// nothing is replaced, such as for a null argument or no matching element; it returns
			// false only on an exception.
			try
			{
				if (newValueNode != null)
				{
					XmlNode rootNode = m_initSetDom.DocumentElement;
					if (rootNode != null && newValueNode != null)
					{
						XmlNode sharedDialogNode = rootNode.SelectSingleNode("descendant::" + newValueNode.Name);
						if (sharedDialogNode != null)
						{
							// ImportNode copies the node into this document, which ReplaceChild
							// requires when the node belongs to another XmlDocument. A node taken
							// from this document is copied too.
							XmlNode newXmlNode = m_initSetDom.ImportNode(newValueNode, true);
							if (newXmlNode != null)
							{
								XmlNode parentNode = sharedDialogNode.ParentNode;
								if (parentNode != null)
								{
									// Replace shared dialog node.
									parentNode.ReplaceChild(newXmlNode, sharedDialogNode);
								}
							}
						}
					}
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns all windows nodes by type
		/// </summary>
		/// <param name="windowType"></param>
		/// <param name="winNodes"></param>
		/// <returns></returns>
		public XmlNodeList GetAllWindowNodes(ViewerWindows windowType)
		{
			// Collects every element named after the window type, at any depth, in document order.
			// Returns null if the lookup throws, for example when the document has no root
			// element.
			XmlNodeList winNodes = null;
			try
			{
				XmlNode rootNode = m_initSetDom.DocumentElement;
				winNodes = rootNode.SelectNodes("descendant::" + windowType.ToString());
			}
			catch
			{
			}

			return winNodes;
		}

		/// <summary>
		/// Returns the first window node by tpe
		/// </summary>
		/// <param name="windowType"></param>
		/// <param name="firstWinNode"></param>
		/// <returns></returns>
		public XmlNode GetFirstWindow(ViewerWindows windowType)
		{
			// Returns the first match in document order, which is why CreateMainWindowsTemplate
			// puts a new MainWindow before the old one. Returns null when nothing matches or the
			// lookup throws.
			XmlNode firstWinNode = null;
			try
			{
				XmlNode rootNode = m_initSetDom.DocumentElement;
				firstWinNode = rootNode.SelectSingleNode("descendant::" + windowType.ToString());
			}
			catch
			{
			}

			return firstWinNode;
		}

		/// <summary>
		/// Deletes the first window of node by type
		/// </summary>
		/// <param name="windowType"></param>
		/// <returns></returns>
		public bool DeleteFirstWindow(ViewerWindows windowType)
		{
			XmlNode firstWinNode = null;
			try
			{
				XmlNode rootNode = m_initSetDom.DocumentElement;
				firstWinNode = rootNode.SelectSingleNode("descendant::" + windowType.ToString());
				// XmlNode.RemoveChild throws when the node is not a direct child of the root. Only
				// top-level windows such as MainWindow can therefore be removed; a dialog inside
				// SharedDialog ends in the catch and returns false. A window that is absent
				// returns true.
				if (firstWinNode != null)
				{
					// Delete node.
					rootNode.RemoveChild(firstWinNode);
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Deletes all window nodes by type
		/// </summary>
		/// <param name="windowType"></param>
		/// <returns></returns>
		public bool DeleteAllWindowNodes(ViewerWindows windowType)
		{
			// Removes matches one at a time from the root. The first match that is not a direct
			// child of the root throws, which ends the loop with false while earlier removals
			// remain. A null list from a failed lookup also gives false, because Count is read
			// inside the try.
			XmlNodeList winNodes = GetAllWindowNodes(windowType);
			try
			{
				XmlNode rootNode = m_initSetDom.DocumentElement;
				for (int index = 0; index < winNodes.Count; index++)
				{
					// Delete node.
					rootNode.RemoveChild(winNodes[index]);
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Check if the property node has previous session
		/// </summary>
		/// <param name="windowType"></param>
		/// <returns></returns>
		public bool HasPreviousSession(ViewerWindows windowType)
		{
			// Checks presence only, not content: an element from a freshly built default template
			// also counts as a previous session.
			XmlNodeList winNodes = GetAllWindowNodes(windowType);

			if (winNodes.Count > 0)
			{
				return true;
			}

			return false;
		}

        /// <summary>
        /// Gets the Value of the node
        /// </summary>
        /// <param name="searchNode"></param>
        /// <param name="elemInnerText"></param>
        /// <param name="elemName"></param>
        public static bool GetElementValue(XmlNode searchNode, string elemName, ref string elemInnerText)
        {
            // Reads the text of the first descendant of searchNode named elemName. Because of the
            // descendant axis, Width finds Size/Width inside WindowProperties when searchNode is a
            // whole dialog or MainWindow element. Returns true with the text, possibly empty, when
            // found; otherwise returns false with an empty string, including when searchNode is
            // null.
            try
            {
                XmlNode elementValue = searchNode.SelectSingleNode("descendant::" + elemName);

                if (elementValue != null)
                {
                    elemInnerText = (!(string.IsNullOrEmpty(elementValue.InnerText))) ? elementValue.InnerText : string.Empty;
                    return true;
                }
            }
            catch
            {
            }
            elemInnerText = string.Empty;

            return false;
        }

        /// <summary>
        /// Sets the Value of the node
        /// </summary>
        /// <param name="searchNode"></param>
        /// <param name="elemInnerText"></param>
        /// <param name="elemName"></param>
        public static bool SetElementValue(ref XmlNode searchNode, string elemName, string elemInnerText)
        {
            try
            {
                // Setting InnerText replaces all content of the first matching descendant with a
                // single text node, so pointing this at an element with children discards them.
                // Returns false when nothing matches or searchNode is null.
                XmlNode elementValue = searchNode.SelectSingleNode("descendant::" + elemName);

                if (elementValue != null)
                {
                    elementValue.InnerText = elemInnerText;
                    return true;
                }
            }
            catch
            {
            }
            elemInnerText = string.Empty;

            return false;
        }
        /// <summary>
        /// Save expression node to the xml
        /// </summary>
        /// <param name="list"></param>
        /// <param name="groupType">SearchItemGroups.Favorite or SearchItemGroups.Current</param>
        /// <param name="tab">-1 - Camera Search Type, 0 - Normal Schedule Type, 1- Special Schedule Type</param>
        /// <returns></returns>
        public bool SetSearchItem(ObservableCollection<SearchGroupItem> list, string groupType, int tab)
        {
            // Needs a non-empty list whose first group has a SearchItemList; otherwise nothing is
            // written, an error is logged and false is returned.
            try
            {
                if (list.Count > 0 && list[0].SearchItemList != null)
                {
                    XmlNode rootNode = m_initSetDom.DocumentElement;
                    //Get the viewer main window node;
                    XmlNode winNode = null;
                    // tab picks the parent. A negative tab uses CameraSelector, and 0 or 1 use the
                    // Normal or Special child of RecordingSched. Any other value leaves winNode
                    // null and returns false without logging, as does a missing RecordingSched.
                    if (tab >= 0)
                    {
                        XmlNode schedNode = rootNode.SelectSingleNode("descendant::" + ViewerWindows.RecordingSched.ToString());
                        if (schedNode == null)
                        {
                            return false;
                        }

                        if (tab == 0)
                            winNode = schedNode.SelectSingleNode("Normal");
                        else if (tab == 1)
                            winNode = schedNode.SelectSingleNode("Special");
                    }
                    else
                    {
                        winNode = rootNode.SelectSingleNode("descendant::" + ViewerWindows.CameraSelector.ToString());
                    }

                    if (winNode == null)
                    {
                        return false;
                    }
                    //Get the searchExpression node;
                    XmlNode searchExpNode = null;
                    // Descendant lookup here, whereas DeleteExpressionNode expects
                    // SearchItemCondition as a direct child of the same parent.
                    searchExpNode = winNode.SelectSingleNode("descendant::SearchItemCondition");

                    if (searchExpNode != null)
                    {
                        // A new groupType element is appended on each call; an existing element
                        // with that name stays, and DeleteExpressionNode removes only the first
                        // one. Example: one group with two items, the first holding keys a and b,
                        // produces groupType/SearchGroup with two SearchList entries, the first
                        // containing two Key elements.
                        XmlElement favoriteGroupNode = m_initSetDom.CreateElement(groupType);
                        searchExpNode.AppendChild(favoriteGroupNode);
                        for (int i = 0; i < list.Count; i++)
                        {
                            //store search items of one of Favorite/History/Current
                            XmlElement groupNode = m_initSetDom.CreateElement("SearchGroup");
                            favoriteGroupNode.AppendChild(groupNode);
                            // If a later group's SearchItemList is null, the inner loop throws.
                            // The catch logs it, the nodes already appended stay in the document,
                            // and a second log entry follows before false is returned.
                            ObservableCollection<SearchItem> searchItemList = list[i].SearchItemList;
                            for (int j = 0; j < searchItemList.Count; j++)
                            {
                                XmlElement searchItemNode = m_initSetDom.CreateElement("SearchList");
                                groupNode.AppendChild(searchItemNode);
                                XmlElement categoryIdNode = m_initSetDom.CreateElement("CategoryId");
                                searchItemNode.AppendChild(categoryIdNode);
								// CategoryId is cast to Int32 and stored as its decimal text.
								Int32 categoryId = (Int32)searchItemList[j].CategoryId;
                                categoryIdNode.InnerText = categoryId.ToString();
                                XmlElement categoryNode = m_initSetDom.CreateElement("Category");
                                searchItemNode.AppendChild(categoryNode);
                                categoryNode.InnerText = searchItemList[j].Category;
                                Collection<string> list_key = searchItemList[j].GetKeyList();
                                XmlElement keyGroupNode = m_initSetDom.CreateElement("KeyList");
                                searchItemNode.AppendChild(keyGroupNode);
                                for (int k = 0; k < list_key.Count; k++)
                                {
                                    XmlElement keyNode = m_initSetDom.CreateElement("Key");
                                    keyGroupNode.AppendChild(keyNode);
                                    keyNode.InnerText = list_key[k];
                                }
                            }
                        }
                        return true;
                    }
                }
            }
            catch
            {
                // Log.
                VLM_LogMngr.GetInstance().LogEx(VLM_LogLevel.Error, __MODULE_NAME__, "Failed to set search items for " + groupType + " Node");
            }

            // Log.
            VLM_LogMngr.GetInstance().LogEx(VLM_LogLevel.Error, __MODULE_NAME__, "Search items are not set for " + groupType + " Node");
            return false;
        }

        /// <summary>
        /// delete expression node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public bool? DeleteExpressionNode(string node, int tab)
        {
            // Returns true when the named group element was removed. Returns null when the parent,
            // its SearchItemCondition or the group is not found, tab values above 1 included.
            // Returns false when RecordingSched is missing or an exception occurs. Example: with
            // the default CameraSelector template, tab -1 and node History give true once and null
            // on a second call.
            try
            {
                XmlNode rootNode = m_initSetDom.DocumentElement;

                XmlNode viewerNode = null;

                if (tab >= 0)
                {
                    XmlNode schedNode = rootNode.SelectSingleNode("descendant::" + ViewerWindows.RecordingSched.ToString());

                    if (schedNode == null)
                    {
                        return false;
                    }

                    if (tab == 0)
                        viewerNode = schedNode.SelectSingleNode("Normal");
                    else if (tab == 1)
                        viewerNode = schedNode.SelectSingleNode("Special");
                }
                else
                {
                    viewerNode = rootNode.SelectSingleNode("descendant::" + ViewerWindows.CameraSelector.ToString());
                }

                if (viewerNode != null)
                {
                    XmlNode viewerSearchNode = null;
                    viewerSearchNode = viewerNode.SelectSingleNode("SearchItemCondition");
                    if (viewerSearchNode != null)
                    {
                        // node is evaluated as an XPath expression relative to
                        // SearchItemCondition, so a plain name selects the first child with that
                        // name.
                        XmlNode viewerSearchItemNode = viewerSearchNode.SelectSingleNode(node);
                        if (viewerSearchItemNode != null)
                        {
                            viewerSearchNode.RemoveChild(viewerSearchItemNode);
                            return true;
                        }
                    }
                }
                // Log.
                VLM_LogMngr.GetInstance().LogEx(VLM_LogLevel.Error, __MODULE_NAME__, "Search items are not deleted for " + node + " Node");
                return null;
            }
            catch
            {
                //Log.
                VLM_LogMngr.GetInstance().LogEx(VLM_LogLevel.Error, __MODULE_NAME__, "Failed to delete " + node + " Node");
                return false;
            }
        }

        /// <summary>
        /// Converts the given xml win prop node to Viewer window properties.
        /// </summary>
        /// <param name="winPropXml"></param>
        /// <param name="windPropStruct"></param>
        public static void ConvertWinPropNodeToStruct(XmlNode winPropXml, ref ViewerWindowProperties windPropStruct)
        {
            // A null node leaves windPropStruct untouched. Each value is looked up by name
            // anywhere below winPropXml, so the same routine can read a dialog, MainWindow or
            // WindowProperties element. Missing values keep the default set just before each
            // lookup.
            if (winPropXml != null)
            {
                double width = 0;
                string value = string.Empty;

                if (GetElementValue(winPropXml, "Width", ref value))
                {
                    ViewerUIUtilities.ConvertToDouble(value, ref width);
                }

                double height = 0;
                value = string.Empty;
                if (GetElementValue(winPropXml, "Height", ref value))
                {
                    ViewerUIUtilities.ConvertToDouble(value, ref height);
                }

                // Re-set to 0 if size is negative number.
                width =  (width < 0) ? 0 : width;
                height = (height < 0) ? 0 : height;

                double top = 0;
                value = string.Empty;
                if (GetElementValue(winPropXml, "Top", ref value))
                {
                    ViewerUIUtilities.ConvertToDouble(value, ref top);
                }

                double left = 0;
                value = string.Empty;
                if (GetElementValue(winPropXml, "Left", ref value))
                {
                    ViewerUIUtilities.ConvertToDouble(value, ref left);
                }

                // State falls back to Minimized when the element is absent or StringToEnumObj does
                // not return a WindowState.
                WindowState windState = WindowState.Minimized;
                value = string.Empty;
                if (GetElementValue(winPropXml, "State", ref value))
                {
                    object winState = ViewerUIUtilities.StringToEnumObj(value, typeof(WindowState));
                    if (winState != null && winState is WindowState)
                    {
                        windState = (WindowState)winState;
                    }
                }

                bool winVis = false;
                value = string.Empty;
                if (GetElementValue(winPropXml, "Visibility", ref value))
                {
                    // Only the exact text True makes the window visible; string.Compare is
                    // case-sensitive, so true or TRUE leaves it hidden.
                    if (string.Compare(value, true.ToString()) == 0)
                    {
                        winVis = true;
                    }
                }

                bool titleBar = true;
                value = string.Empty;
                if (GetElementValue(winPropXml, "VideoWindowTitleBars", ref value))
                {
                    // The bars default to shown, and only the exact text False hides them. This is
                    // the reverse of Visibility and StatusBar, which need the exact text True.
                    if (string.Compare(value, false.ToString()) == 0)
                    {
                        titleBar = false;
                    }
                }

                bool toolBar = true;
                value = string.Empty;
                if (GetElementValue(winPropXml, "ToolBar", ref value))
                {
                    if (string.Compare(value, false.ToString()) == 0)
                    {
                        toolBar = false;
                    }
                }

                bool timeline = true;
                value = string.Empty;
                if (GetElementValue(winPropXml, "Timeline", ref value))
                {
                    if (string.Compare(value, false.ToString()) == 0)
                    {
                        timeline = false;
                    }
                }

                double timelineHeight = 113;
                value = string.Empty;
                int convTimelineHeight;
                // Only whole numbers parse: 150 gives 150, while 150.5 or a missing element keeps
                // 113.
                if (GetElementValue(winPropXml, "TimelineHeight", ref value) && int.TryParse(value, out convTimelineHeight))
                {
                    timelineHeight = convTimelineHeight;
                }

                bool statusBar = false;
                value = string.Empty;
                if (GetElementValue(winPropXml, "StatusBar", ref value))
                {
                    if (string.Compare(value, true.ToString()) == 0)
                    {
                        statusBar = true;
                    }
                }
                

                windPropStruct.WindSize = new Size(width, height);

                // Zero or negative heights, such as a stored 0 or -20, are reset to 113, the value
                // the templates write.
                if (timelineHeight <= 0)
                {
                    timelineHeight = 113;
                }

                windPropStruct.WindTopPos = top;
                windPropStruct.WindLeftPos = left;
                windPropStruct.WindState = windState;
                windPropStruct.WindVisibility = winVis;
                windPropStruct.TitleBar = titleBar;
                windPropStruct.ToolBar = toolBar;
                windPropStruct.Timeline = timeline;
                windPropStruct.TimelineHeight = timelineHeight;
                windPropStruct.StatusBar = statusBar;                
            }
        }

        /// <summary>
        /// Return True if dialog is visible
        /// </summary>
        /// <param name="sharedDialog"></param>
        /// <returns></returns>
        public bool IsDiagPrevVisible(ViewerWindows sharedDialog)
        {
            try
            {
                // Reads only Visibility, through GetInstance rather than this. Returns false when
                // the window is absent or reading throws.
                XmlNode diag = GetInstance().GetFirstWindow(sharedDialog);
                if (diag != null)
                {
                    ViewerWindowProperties diagPropStruct = new ViewerWindowProperties();
                    ConvertWinPropNodeToStruct(diag, ref diagPropStruct);
                    return diagPropStruct.WindVisibility;
                }
            }
            catch
            {
            }

            return false;
        }

		/// <summary>
		/// Checks if the dialog if initialized previously. If dialog is initialized previously
		/// the settings will be retained in the xml file. Dialogs that has requerement to 
		/// retain settings are Camera Selector, Event Search and Live Events Log.
		/// </summary>
		/// <param name="sharedDialog"></param>
		/// <param name="initialized"></param>
		/// <returns></returns>
		public bool IsDiagSettingsInitialized(ViewerWindows sharedDialog)
		{
			// On the first call for a window whose DialogInitialized is empty, this returns false
			// and sets the element to True in memory, so later calls return true. The mark reaches
			// the file only with the next SaveSettings. A window with no element returns false.
			// The window must contain a DialogInitialized element, as each WindowProperties built
			// here does, because the lookup result is used directly.
			XmlNode diagNode = GetFirstWindow(sharedDialog);
			bool initialized = false;

			if (diagNode != null)
			{
				XmlNode dialogInitialized = diagNode.SelectSingleNode("descendant::DialogInitialized");

				// Check if the node has contents, return false
				if (string.IsNullOrEmpty(dialogInitialized.InnerText))
				{
					dialogInitialized.InnerText = true.ToString();
				}
				// Node contents has content
				else
				{
					initialized = true;
				}
			}

			return initialized;
		}

		/// <summary>
		/// Returns the window properties
		/// </summary>
		/// <param name="sharedDialog"></param>
		/// <returns></returns>
		public ViewerWindowProperties GetWindowProperties(ViewerWindows sharedDialog)
		{
			// Without a stored window the caller gets a default-constructed
			// ViewerWindowProperties, not the fallback values ConvertWinPropNodeToStruct would
			// apply.
			ViewerWindowProperties viewerWinProp = new ViewerWindowProperties();

			if (HasPreviousSession(sharedDialog))
			{
				XmlNode diagNode = GetFirstWindow(sharedDialog);
				if (diagNode != null)
				{
					ConvertWinPropNodeToStruct(diagNode, ref viewerWinProp);
				}
			}

			return viewerWinProp;
		}

        /// <summary>
        /// Deletes the SSG node
        /// </summary>        
        private void DeleteSSGNode()
        {
            try
            {
                XmlNode rootNode = m_initSetDom.DocumentElement;
                // Looks only at direct children of the root and removes the first
                // StorageServerGroups found, which is where CreateSSGNode appends it.
                XmlNode ssgNodeToDel = rootNode.SelectSingleNode("StorageServerGroups");

                //Check if the SSG node exists
                if (ssgNodeToDel != null)
                {
                    // Delete node.
                    rootNode.RemoveChild(rootNode.SelectSingleNode("StorageServerGroups"));
                }
            }
            catch
            {
            }
        }

        /// <summary>
		/// Writes value to the xml document
		/// </summary>
		/// <param name="property"></param>
		/// <param name="value"></param>
		/// <param name="mainWindow"></param>
        public void SetMainWindows(string property, string value)
        {
            // Null or empty values are ignored, leaving the stored text unchanged.
            if (!string.IsNullOrEmpty(value))
            {
                // Special case only for State, don't write minimized state
                if (string.Compare(property, "State") == 0)
                {
                    // State arrives as a number: 0 is stored as Normal and 1 is not written at
                    // all. Any other text, such as Maximized, is stored as given.
                    if (string.Compare(value, "0") == 0)
                    {
                        value = "Normal";
                    }
                    else if (string.Compare(value, "1") == 0)
                    {
                        return;
                    }
                }
                // Special case only for Timeline and Menubar, convert 0/1 to false/true
                else if (string.Compare(property, "Timeline") == 0 || string.Compare(property, "MenuBar") == 0)
                {
                    // Example: Timeline with 0 is stored as False, the exact text
                    // ConvertWinPropNodeToStruct tests for.
                    if (string.Compare(value, "0") == 0)
                    {
                        bool temp = false;
                        value = temp.ToString();
                    }
                    else if (string.Compare(value, "1") == 0)
                    {
                        value = true.ToString();
                    }
                }

                // Applies the value to every MainWindow element in the document, changing the
                // first descendant named property in each. Each MainWindow must contain such an
                // element, because the lookup result is written to directly.
                XmlNodeList xmlNodeList = m_initSetDom.SelectNodes("descendant::" + ViewerWindows.MainWindow.ToString());

                foreach (XmlNode xmlNode in xmlNodeList)
                {
                    XmlNode node = xmlNode.SelectSingleNode("descendant::" + property);
                    node.InnerText = value;
                }
            }
        }

        /// <summary>
        /// Set the dialog visibility value to the xml
        /// </summary>
        /// <param name="shared"></param>
        /// <param name="value"></param>
        public void SetVisibilityDialog(ViewerWindows shared, int value)
        {
            XmlNode dialog = null;
            // dialog is the live element, so SetElementValue already changes the document;
            // SetSharedDialog then swaps it for an imported copy with the same content. Values
            // other than 0 and 1 leave Visibility as it was. A missing dialog makes the final call
            // do nothing and return true.
            GetSharedDialog(shared, ref dialog);
            if (value == 0)
            {
                if (dialog != null)
                {
                    SetElementValue(ref dialog, "Visibility", false.ToString());
                }
            }
            else if (value == 1)
            {
                if (dialog != null)
                {
                    SetElementValue(ref dialog, "Visibility", true.ToString());
                }
            }

            SetSharedDialog(dialog);
        }

        /// <summary>
        /// Gets the initial TOP position of the given window
        /// </summary>
        /// <param name="shared"></param>
        /// <returns></returns>
        private int GetInitTopPos(ViewerWindows shared)
        {
            // Centres a window vertically: the default height is subtracted from the screen height
            // and the difference halved with integer division. A window taller than the screen
            // gets a negative top, and unlisted windows get -1. Example: a 1080 pixel screen
            // places the 236 pixel camera control at (1080 - 236) / 2 = 422.
            switch (shared)
            {
                case ViewerWindows.MainWindow:
                    return (m_screenHeight - 768) / 2;
                case ViewerWindows.CameraControl:
                    return (m_screenHeight - 236) / 2;
                case ViewerWindows.CameraSelector:
                    return (m_screenHeight - 500) / 2;
                case ViewerWindows.HealthCheck:
                    // HealthCheck and RecordingSched use a 606 pixel height; their elements are
                    // not built by the templates in this class.
                    return (m_screenHeight - 606) / 2;
                case ViewerWindows.LiveEventsLog:
                    return (m_screenHeight - 480) / 2;
                case ViewerWindows.RecordingSched:
                    return (m_screenHeight - 606) / 2;
                case ViewerWindows.AudioPanel:
                    return (m_screenHeight / 2);
                case ViewerWindows.Panorama:
                    return (m_screenHeight - 200) / 2;
                case ViewerWindows.EventSearch:
                    return (m_screenHeight - 400) / 2; 
                case ViewerWindows.ViewerPTZ:
                    return (m_screenHeight - 268) / 2; 
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Gets the Left Position of the given WINDOW.
        /// </summary>
        /// <param name="shared"></param>
        /// <returns></returns>
        private int GetInitLeftPos(ViewerWindows shared)
        {
            // Horizontal counterpart: screen width minus the default width, halved and truncated,
            // or -1 for unlisted windows. Example: 1366 wide gives the camera control (1366 - 175)
            // / 2 = 595, and a 1280 pixel screen gives RecordingSched (1280 - 1400) / 2 = -60,
            // past the left edge.
            switch (shared)
            {
                case ViewerWindows.MainWindow:
                    return (m_screenWidth - 1024) / 2;
                case ViewerWindows.CameraControl:
                    return (m_screenWidth - 175) / 2;
                case ViewerWindows.CameraSelector:
                    return ((m_screenWidth - 200) / 2);
                case ViewerWindows.HealthCheck:
                    return (m_screenWidth - 684) / 2;
                case ViewerWindows.LiveEventsLog:
                    return (m_screenWidth - 660) / 2;
                case ViewerWindows.RecordingSched:
                    return (m_screenWidth - 1400) / 2;
                case ViewerWindows.AudioPanel:
                    return (m_screenWidth - 236) / 2;
                case ViewerWindows.Panorama:
                    return (m_screenWidth - 486) / 2;
                case ViewerWindows.EventSearch:
                    return (m_screenWidth - 645) / 2;
                case ViewerWindows.ViewerPTZ:
                    return (m_screenWidth - 326) / 2;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Returns the ssg ids on the previous session
        /// </summary>
        /// <returns></returns>
        public Collection<string> GetPrevConnectedSSGIds()
        {
            // Returns the field itself, not a copy. Before the first SaveSettings it holds the ids
            // read at load; afterwards it holds the collection SaveSettings obtained.
            return m_prevSSGs;
        }

        /// <summary>
		/// Stores the layout being used by the Main Window.
		/// </summary>
		/// <param name="lytList"></param>
		public void StoreLayouts(Collection<UI_LayoutInfo> lytList)
        {
            // An empty list changes nothing, and layouts that fail
            // ViewerUIUtilities.IsLytInfoValid are skipped.
            if (lytList.Count > 0)
            {
                // Only the first MainWindow receives layouts, and GetLayoutInfo reads them back
                // from the same element.
                XmlNode firstMW = GetFirstWindow(ViewerWindows.MainWindow);
                try
                {
                    if (firstMW != null)
                    {
                        for (int i = 0; i < lytList.Count; i++)
                        {
                            if (ViewerUIUtilities.IsLytInfoValid(lytList[i].Name, lytList[i].SsgId, lytList[i].OpqId))
                            {
                                string layoutName = lytList[i].Name;
                                string ssgId = lytList[i].SsgId;
                                // The opaque id is stored as text; GetLayoutInfo and IsFirstTab
                                // parse it back with int.TryParse.
                                string opqId = lytList[i].OpqId.ToString();

                                // If Tab already contains a layout that is invalid, replace it with new tab
                                // if Tab is invalid then replace what is inside.
                                if (IsFirstTab(firstMW))
                                {
                                    // Create First Tab Node
                                    XmlNode layoutNameNode = firstMW.SelectSingleNode("descendant::LayoutName");
                                    layoutNameNode.InnerText = layoutName;
                                    XmlNode layoutSsgIdNode = firstMW.SelectSingleNode("descendant::LayoutSsgId");
                                    layoutSsgIdNode.InnerText = ssgId;
                                    XmlNode layoutOpqIdNode = firstMW.SelectSingleNode("descendant::LayoutOpaqueId");
                                    layoutOpqIdNode.InnerText = opqId;
                                }
                                // Additional Tabs.
                                else
                                {
                                    // Same temporary-root-then-move pattern as the templates; the
                                    // finished Tab is appended after the first MainWindow's
                                    // existing children.
                                    XmlElement rootNode = m_initSetDom.DocumentElement;

                                    XmlElement tabNode = m_initSetDom.CreateElement("Tab");
                                    rootNode.AppendChild(tabNode);

                                    //Layout info for Main Window Tab 1
                                    XmlElement layoutNameNode = m_initSetDom.CreateElement("LayoutName");
                                    rootNode.AppendChild(layoutNameNode);
                                    layoutNameNode.InnerText = layoutName;
                                    XmlElement layoutSsgIdNode = m_initSetDom.CreateElement("LayoutSsgId");
                                    rootNode.AppendChild(layoutSsgIdNode);
                                    layoutSsgIdNode.InnerText = ssgId;
                                    XmlElement layoutOpqIdNode = m_initSetDom.CreateElement("LayoutOpaqueId");
                                    rootNode.AppendChild(layoutOpqIdNode);
                                    layoutOpqIdNode.InnerText = opqId;

                                    tabNode.AppendChild(layoutNameNode);
                                    tabNode.AppendChild(layoutSsgIdNode);
                                    tabNode.AppendChild(layoutOpqIdNode);

                                    firstMW.AppendChild(tabNode);
                                }
                            }
                        }
                    }
                }
                catch
                {

                }
            }
        }


        /// <summary>
        /// Rertieves the layout info being used by the Main Windows upon start-up
        /// </summary>
        /// <returns></returns>
        public Collection<UI_LayoutInfo> GetLayoutInfo()
        {
            Collection<UI_LayoutInfo> lytList = new Collection<UI_LayoutInfo>();
            try
            {
                // Reads every Tab under the first MainWindow in document order. A Tab missing one
                // of its three children throws on InnerText, which ends the loop and returns the
                // layouts gathered so far.
                XmlNode firstMW = GetFirstWindow(ViewerWindows.MainWindow);
                if (firstMW != null)
                {
                    XmlNodeList tabNodes = firstMW.SelectNodes("descendant::Tab");
                    foreach (XmlNode tabNode in tabNodes)
                    {
                        UI_LayoutInfo temp = new UI_LayoutInfo();

                        XmlNode lytNames = tabNode.SelectSingleNode("LayoutName");
                        temp.Name = lytNames.InnerText;
                        XmlNode lytSsgIds = tabNode.SelectSingleNode("LayoutSsgId");
                        temp.SsgId = lytSsgIds.InnerText;
                        XmlNode lytOpqIds = tabNode.SelectSingleNode("LayoutOpaqueId");
                        int convOpaqueInfo;
                        // A non-numeric opaque id leaves OpqId as the new UI_LayoutInfo set it,
                        // and the validity check then decides whether the tab is kept.
                        if (int.TryParse(lytOpqIds.InnerText, out convOpaqueInfo))
                        {
                            temp.OpqId = convOpaqueInfo;
                        }

                        // Only insert valid lyt info into the list.
                        if (ViewerUIUtilities.IsLytInfoValid(temp.Name, temp.SsgId, temp.OpqId))
                        {
                            lytList.Add(temp);
                        }
                    }
                }
            }
            catch
            {
            }
            return lytList;
        }

        /// <summary>
        /// Check if the Xml node contains something.
        /// </summary>
        /// <param name="nodeMW"></param>
        /// <returns></returns>
        private bool IsFirstTab(XmlNode nodeMW)
        {
            // Returns true when the first LayoutName, LayoutSsgId and LayoutOpaqueId under the
            // MainWindow, those of its first Tab, fail IsLytInfoValid, so that tab can be
            // overwritten. Returns false when they pass or when any of them is missing.
            try
            {
                string name = nodeMW.SelectSingleNode("descendant::LayoutName").InnerText;
                string id = nodeMW.SelectSingleNode("descendant::LayoutSsgId").InnerText;
                string opq = nodeMW.SelectSingleNode("descendant::LayoutOpaqueId").InnerText;
                // A non-numeric opaque id parses to 0 before validation.
                int opaque; int.TryParse(opq, out opaque);
                if (!(ViewerUIUtilities.IsLytInfoValid(name, id, opaque)))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        public Collection<string> GetIdsHistory()
        {
            // Returns the field itself. In this class it is filled only by
            // PopulatePreviouslyConnectedSSG at load, so unlike m_prevSSGs it is not replaced by
            // SaveSettings.
            return m_idHistory;
        }

        /// <summary>
        /// Declared after the methods, but its initializer runs before the constructor body, so the
        /// collection already exists when PopulatePreviouslyConnectedSSG fills it during
        /// construction.
        /// </summary>
        private Collection<string> m_idHistory = new Collection<string>();
		#endregion Xml Functions

	}
}
