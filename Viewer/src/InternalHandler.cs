using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using ViewerAPI;
using CMN = ViewerComm.CMN;

namespace Viewer
{
    public class InternalHandler
    {
        #region Constants
        private const string __MODULE_NAME__ = "Viewer API";
        private const string logMsgLayout = "Layout: ";
        private const string logMsgLayoutSeq = "Layout Sequence: ";
        private const string xPathFolderName = "descendant::ns:Folder[ns:Name=\"";
        private const string xPathFileId = "descendant::ns:File[ns:Id=\"";
        private const string namePath = "descendant::ns:Name";
        private const string backSlashString = "\"]";
        private const string slashString="/";
        #endregion

        #region Private Fields
        private static InternalHandler m_self = null;
        private VCM.VCM_ConfigMngr m_vcmConfigMngr;
        private ErrorHandler m_ErrorHandler = null;
        #endregion
        #region Private Methods

        /// <summary>
        /// constructor
        /// </summary>
        protected InternalHandler()
        {
            m_vcmConfigMngr = VCM.VCM_ConfigMngr.GetInstance();
        }

        /// <summary>
        /// Creates a controller object that implements all error handlers.
        /// </summary>
        private void InitializeErrorHandlers()
        {
            m_ErrorHandler = ErrorHandler.GetInstance();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Get the singleton instance of InternalHandler. Also used internally by the API as this is a public class.
        /// </summary>
        /// <returns>instance of InternalHandler</returns>
        public static InternalHandler GetInstance()
        {
            if (m_self == null)
            {
                m_self = new InternalHandler();
            }
            return m_self;
        }

        /// <summary>
        /// Releases the singleton instance of InternalHandler.
        /// </summary>
        public void ReleaseInstance()
        {
            if (m_self != null)
            {
                m_self = null;
            }
        }

        /// <summary>
        /// Activates a tab from user-specified targetTab. 
        /// </summary>
        /// <param name="mainWindow">Target main window where the tab is currently located.</param>
        /// <param name="tabId">The index of the target tab.</param>
        public void ActivateTargetTab(ref MainWindow mainWindow, int tabId)
        {
            if (!mainWindow.IsActive)
            {
                mainWindow.Activate();
            }
            mainWindow.LytUIMngr.SetSelectedTab(tabId);
            // If current layout is modified, set the layout status to not modified.
            if (mainWindow.LytUIMngr.IsCurrentLytModified())
            {
                mainWindow.LytUIMngr.SetCurrentLytStatus(false, CMN.LayoutStatus.Default);
            }
        }

        /// <summary>
        /// This method adds viewing object in Video Window that already exists.
        /// </summary>
        /// <param name="lytUIMngr">The layout UI manager.</param>
        /// <param name="ssgId">The storage server group id.</param>
        /// <param name="camId">The camera id.</param>
        /// <param name="x">The X Coord.</param>
        /// <param name="y">The Y Coord.</param>
        /// <param name="width">The width size.</param>
        /// <param name="height">The height size.</param>
        /// <returns>VideoWindowFrameworkElement object when a viewing object is successfully added. Otherwise, a null value.</returns>
        public VideoWindowFrameworkElement AddSingleVW(LayoutUIMngr lytUIMngr, string ssgId, string camId, int x, int y, double width, double height)
        {
            if (x < 0 || y < 0)
            {
                return null;
            }
            if (lytUIMngr.GetCurItemType() == (int)CMN.LayoutItemType.Sequence)
            {
                lytUIMngr.PauseCurrentLytSeq();
            }
            while (HasVideoWindowInThisLocation(x, y))
            {
                x += 20;
                y += 20;
            }   // end of while
            VCM.VCM_CameraData camData = m_vcmConfigMngr.GetCameraData(ssgId, camId);
            LYT.LYT_VideoWindow lytVideoWindow = SetUpVideoWindow(camData, 0, 0);
            LYT.LYT_StaticLayout currentStaticLayout = lytUIMngr.GetCurrentLayout() as LYT.LYT_StaticLayout;
            if (currentStaticLayout != null && lytVideoWindow != null)
            {
                lytVideoWindow.Id=currentStaticLayout.GetUniqueId();
                CMN.Position mainWindowPos = new CMN.Position();
                mainWindowPos.X = x;
                mainWindowPos.Y = y;
                lytVideoWindow.Position = mainWindowPos;
                currentStaticLayout.AddVW(lytVideoWindow);
                lytUIMngr.SetCurrentLytStatus(true, CMN.LayoutStatus.Default);
                VideoWindowFrameworkElement videoWindowFrameworkElement = new VideoWindowFrameworkElement(lytVideoWindow.SsgID, lytVideoWindow.CameraID, width, height, true, false, false);
                Thickness thickness = new Thickness();
                thickness.Top = y;
                thickness.Left = x;
                videoWindowFrameworkElement.Margin = thickness;
                videoWindowFrameworkElement.VideoWindowId = lytVideoWindow.Id;
                lytUIMngr.SrcCurView.AddVideoWindow(videoWindowFrameworkElement, false);
                lytUIMngr.AddToLayoutCamList(lytVideoWindow.SsgID + lytVideoWindow.CameraID);
                lytUIMngr.RefreshStatusBarCallback(CMN.StatusBarItem.Timestamps);
                lytUIMngr.RefreshStatusBarCallback(CMN.StatusBarItem.FrameCounter);
                lytUIMngr.AutoAdjustLayoutGridSize();
                return videoWindowFrameworkElement;
            }
            return null;
        }

        /// <summary>
        /// Adds a video window with the specified properties.
        /// </summary>
        /// <param name="videoWindowId">The video window id.</param>
        /// <param name="mainWindowId">The main window id.</param>
        /// <param name="tabId">The tab id.</param>
        /// <param name="storageServerGroupName">The Storage Server Group Name.</param>
        /// <param name="cameraHost">The camera host.</param>
        /// <param name="cameraPort">The camera port.</param>
        /// <param name="x">The X Coord.</param>
        /// <param name="y">The Y Coord.</param>
        /// <param name="width">The width size.</param>
        /// <param name="height">The height size.</param>
        /// <param name="IsToActivatedTab">If true, only target the active tab. If false, target the specified tab.</param>
        /// <returns>Returns a kind of ErrorCode. 0 indicates success, otherwise indicates failure.</returns>
        public int AddVideoWindow(out int videoWindowId, string mainWindowId, int tabId, string storageServerGroupName, string cameraHost, string cameraPort, int x, int y, int width, int height, bool IsToActivatedTab)
        {
            // Check InvalidCommand
            InitializeErrorHandlers();
            videoWindowId = -1;
            if (width < 96 || height < 72 || 2560 < width || 1920 < height)
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }
            if (x < 0 || y < 0)
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }
            string cameraId = String.Empty;
            string ssgId = GetStorageServerGroupId(storageServerGroupName);
            if (String.IsNullOrEmpty(ssgId))
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }
            if (!String.IsNullOrEmpty(cameraHost) && !String.IsNullOrEmpty(cameraPort))
            {
                bool isCameraExisted = false;
                Collection<string> cameraIdList = m_vcmConfigMngr.GetCameraIds(ssgId);
                foreach (string id in cameraIdList)
                {
                    VCM.VCM_CameraData camData = m_vcmConfigMngr.GetCameraData(ssgId, id);
                    if (String.Equals(camData.Host, cameraHost) && String.Equals(camData.Port, cameraPort))
                    {
                        cameraId = camData.CamId;
                        isCameraExisted = true;
                        break;
                    }
                }
                if (!isCameraExisted)
                {
                    return (int)ViewerAPI.ErrorCode.FailNotAvailableInfo;
                }
            }
            else
            {
                return (int)ViewerAPI.ErrorCode.FailNotAvailableInfo;
            }

            MainWindow mainWindow = null;
            LayoutUIMngr lytUIMngr = null;
            if (IsToActivatedTab)
            {
                mainWindow = ViewerUIUtilities.GetCurMainWindow();
                lytUIMngr = mainWindow.LytUIMngr;
                mainWindowId = mainWindow.MainWindowId;
                tabId = lytUIMngr.GetCurrentIndex();
            }
            else
            {
                // Check MainWindow and TabId error.
                int error = m_ErrorHandler.HasMainWindowAndTabIdError(mainWindowId, tabId, ref mainWindow, ref lytUIMngr);
                if (error != (int)ErrorCode.NoError)
                {
                    return error;
                }
            }

            #region [Step1]
            // Check OperationNotAllowedDueToModalDialog.
            if (m_ErrorHandler.HasModalDialogError())
            {
                return (int)ViewerAPI.ErrorCode.OperationNotAllowedDueToModalDialog;
            }

            // Activate target tab.
            ActivateTargetTab(ref mainWindow, tabId);

            // Check dynamic LayoutError.
            if (m_ErrorHandler.DynamicLayoutErrorChecker(lytUIMngr))
            {
                return (int)ViewerAPI.ErrorCode.NotSupportedInDynamicLayout;
            }

            // Check FailVideoWindowLicense.
            if (m_ErrorHandler.HasVideoWindowLicenseError(lytUIMngr.GetVWCount()))
            {
                return (int)ViewerAPI.ErrorCode.FailVideoWindowLicense;
            }

            // Add a video window by internal technique.
            VideoWindowFrameworkElement videoWindowFrameworkElement = AddSingleVW(lytUIMngr, ssgId, cameraId, x, y, width, height);
            if (videoWindowFrameworkElement == null)
            {
                return (int)ViewerAPI.ErrorCode.FailInternal;
            }
            videoWindowId = videoWindowFrameworkElement.VideoWindowId;

            lytUIMngr.DeselectAllVW(lytUIMngr.SrcCurView);

            if (!SelectVideoWindow(mainWindow, videoWindowId))
            {
                return (int)ViewerAPI.ErrorCode.FailInternal;
            }

            #endregion
            #region [Step2]
            // Check PermissionDenied.
            if (m_ErrorHandler.HasPermissionErrorForCamera(ssgId, cameraId, VCM.VCM_PermissionType.LiveViewing))
            {
                return (int)ViewerAPI.ErrorCode.FailPermissionDenied;
            }
            #endregion
            return (int)ViewerAPI.ErrorCode.NoError;
        }

        /// <summary>
        /// Checks if the layout was found in the list.
        /// </summary>
        /// <param name="layoutName">The layout name.</param>
        /// <param name="lytLogicalPath">The layout logical path</param>
        /// <param name="layoutType">Out variable. The server layout type.</param>
        /// <returns>If the layout isn't found in the list, it returns false. Otherwise, true value.</returns>
        public bool CheckLayoutInfo(string layoutName, LYT.LYT_LogicalPath lytLogicalPath, out ViewerAPI.LayoutType layoutType)
        {
            layoutType = ViewerAPI.LayoutType.Normal;

            if (( (App)System.Windows.Application.Current).LytMngr.GetLayoutInfo(layoutName, lytLogicalPath) != null)
                return true;

            if ( ((App)System.Windows.Application.Current).LytMngr.GetLayoutSeqInfo(layoutName, lytLogicalPath) != null)
            {
                layoutType = ViewerAPI.LayoutType.Sequence;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Closes a specific video window.
        /// </summary>
        /// <param name="mainWindowId">The main window id.</param>
        /// <param name="tabId">The tab id.</param>
        /// <param name="videoWindowId">The video window id.</param>
        /// <param name="IsToActivatedTab">If true, only target the active tab. If false, target the specified tab.</param>
        /// <returns>Returns a kind of ErrorCode. 0 indicates success, otherwise indicates failure.</returns>
        public int CloseVideoWindow(string mainWindowId, int tabId, int videoWindowId, bool IsToActivatedTab)
        {
            InitializeErrorHandlers();
            MainWindow mainWindow = null;
            LayoutUIMngr lytUIMngr = null;
            if (IsToActivatedTab)
            {
                mainWindow = ViewerUIUtilities.GetCurMainWindow();
                lytUIMngr = mainWindow.LytUIMngr;
                mainWindowId = mainWindow.MainWindowId;
                tabId = lytUIMngr.GetCurrentIndex();
            }
            else
            {
                // Checks MainWindow and TabId error.
                int error = m_ErrorHandler.HasMainWindowAndTabIdError(mainWindowId, tabId, ref mainWindow, ref lytUIMngr);
                if (error != (int)ErrorCode.NoError)
                {
                    return error;
                }
            }

            // Checks TargetVideoWindowNotFound
            VideoWindowFrameworkElement targetVWFrameworkElement = GetVideoWindowFrameworkElement(lytUIMngr, tabId, videoWindowId);
            if (targetVWFrameworkElement == null)
            {
                return (int)ViewerAPI.ErrorCode.TargetVideoWindowNotFound;
            }

            #region [Step1]
            // Checks OperationNotAllowedDueToModalDialog
            if (m_ErrorHandler.HasModalDialogError())
            {
                return (int)ViewerAPI.ErrorCode.OperationNotAllowedDueToModalDialog;
            }
            ActivateTargetTab(ref mainWindow, tabId);

         
            // Checks dynamic LayoutError.
            if (m_ErrorHandler.DynamicLayoutErrorChecker(lytUIMngr))
            {
                return (int)ViewerAPI.ErrorCode.NotSupportedInDynamicLayout;
            }
            #endregion

            #region [Step3]
            lytUIMngr.DeselectAllVW(lytUIMngr.SrcCurView);

            // Checks SelectVideoWindow
            if (!SelectVideoWindow(mainWindow, videoWindowId))
            {
                return (int)ViewerAPI.ErrorCode.FailInternal;
            }
            #endregion

            //Last step.
            System.Threading.Thread.Sleep(200);
            if (lytUIMngr.DeleteSelVWInCurrentLayout())
            {
                lytUIMngr.SetCurrentLytStatus(true, CMN.LayoutStatus.Default);
            }
            return (int)ViewerAPI.ErrorCode.NoError;
        }

        /// <summary>
        /// Displays a specified layout in a specific main window and the user-specified tab.
        /// </summary>
        /// <param name="mainWindowId">The main window id.</param>
        /// <param name="tabId">The tab id.</param>
        /// <param name="storageServerGroupName">The storage server group name.</param>
        /// <param name="layoutName">The layout name.</param>
        /// <param name="layoutLogicalPath">The layout logical path.</param>
        /// <param name="IsToActivatedTab">Optional. If true, only target the active tab. If false, target the specified tab.</param>
        /// <returns>Returns a kind of ErrorCode. 0 indicates success, otherwise indicates failure.</returns>
        public int DisplayLayout(string mainWindowId, int tabId, string storageServerGroupName, string layoutName, string layoutLogicalPath, bool IsToActivatedTab)
        {
            InitializeErrorHandlers();

            // Checks InvalidCommand
            if (String.IsNullOrEmpty(layoutName) || String.IsNullOrEmpty(layoutLogicalPath))
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }

            string ssgId = GetStorageServerGroupId(storageServerGroupName);
            if (String.IsNullOrEmpty(ssgId))
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }

            MainWindow mainWindow = null;
            LayoutUIMngr lytUIMngr = null;
            if (IsToActivatedTab)
            {
                mainWindow = ViewerUIUtilities.GetCurMainWindow();
                lytUIMngr = mainWindow.LytUIMngr;
                mainWindowId = mainWindow.MainWindowId;
                tabId = mainWindow.LytUIMngr.GetCurrentIndex();
            }
            else
            {
                // Check MainWindow and TabId error.
                int error = m_ErrorHandler.HasMainWindowAndTabIdError(mainWindowId, tabId, ref mainWindow, ref lytUIMngr);
                if (error != (int)ErrorCode.NoError)
                {
                    return error;
                }
            }            

            // Checks OperationNotAllowedDueToModalDialog.
            if (m_ErrorHandler.HasModalDialogError())
            {
                return (int)ErrorCode.OperationNotAllowedDueToModalDialog;
            }

            // Checks PermissionDenied.
            if (m_ErrorHandler.HasPermissionError(ssgId, VCM.VCM_PermissionType.ViewSharedLayouts, layoutLogicalPath))
            {
                return (int)ErrorCode.FailPermissionDenied;
            }
            
            LYT.LYT_LogicalPath internalAHLytLogicalPath = null;
            List<string> lytLogicalPathParts = new List<string>(layoutLogicalPath.Split(char.Parse(slashString)));
            if (lytLogicalPathParts.Count >= 3)
            {
                if (String.Equals(lytLogicalPathParts[0], "Personal"))
                {
                    string user = SSC.SSC_SSGCommMngr.GetInstance().GetSSGUser(ssgId);
                    if(!String.Equals(lytLogicalPathParts[1], user))
                    {
                        return (int)ErrorCode.InvalidCommand;
                    }
                    if(!String.Equals(lytLogicalPathParts[2], ssgId))
                    {
                        return (int)ErrorCode.InvalidCommand;
                    }
                    internalAHLytLogicalPath = LYT.LYT_LogicalPathBuilder.CreateInvariantLogicalPath(new string[] { lytLogicalPathParts[0] });
                    internalAHLytLogicalPath.AppendPathPart(new LYT.LYT_InvariantLogicalPathPart(lytLogicalPathParts[1]+"/"+lytLogicalPathParts[2]));
                    lytLogicalPathParts.RemoveRange(0, 3);
                }
            }

            foreach (string lytLogicalPathPart in lytLogicalPathParts)
            {
                if (LYT.LYT_LogicalPath.IsNullOrEmpty(internalAHLytLogicalPath))
                {
                    if (!String.Equals(lytLogicalPathPart, ssgId))
                    {
                        return (int)ErrorCode.InvalidCommand;
                    }
                    internalAHLytLogicalPath = LYT.LYT_LogicalPathBuilder.CreateInvariantLogicalPath(new string[] { lytLogicalPathPart });
                }
                else
                {
                    internalAHLytLogicalPath.AppendPathPart(new LYT.LYT_InvariantLogicalPathPart(lytLogicalPathPart));
                }
            }
            SetLayoutLogicalPath(mainWindowId, ref internalAHLytLogicalPath);

            ViewerAPI.LayoutType checkLayout = ViewerAPI.LayoutType.Normal;
            bool layoutExisted = CheckLayoutInfo(layoutName, internalAHLytLogicalPath, out checkLayout);
            // Checks LayoutNotFound.
            if (layoutExisted == false)
            {
                return (int)ErrorCode.FailNotFound;
            }

            ActivateTargetTab(ref mainWindow, tabId);

            LayoutSelected(layoutName, internalAHLytLogicalPath, checkLayout);

            // If current layout is modified, set the layout status to not modified.
            if (lytUIMngr.IsCurrentLytModified())
            {
                lytUIMngr.SetCurrentLytStatus(false, CMN.LayoutStatus.Default);
            }

            return (int)ErrorCode.NoError;
        }       

        /// <summary>
        /// Gets the camera ID.
        /// </summary>
        /// <param name="cameraHost">The camera host.</param>
        /// <param name="cameraPort">The camera port.</param>
        /// <returns>The camera ID.</returns>
        public string GetCameraId(string cameraHost, string cameraPort)
        {
            if (!String.IsNullOrEmpty(cameraHost) && !String.IsNullOrEmpty(cameraPort))
            {
                XmlDocument configDOM = m_vcmConfigMngr.XmlConfigDOM;
                XmlNode configDOMroot = configDOM.DocumentElement;
                try
                {
                    XmlNodeList cameraServers = configDOMroot.SelectNodes("descendant::CameraServerObject[Host=\"" + cameraHost + backSlashString);                    
                    for (int i = 0; i < cameraServers.Count; i++)
                    {
                        XmlNode portNode = cameraServers[i].SelectSingleNode("descendant::Port");
                        if (portNode.InnerText == cameraPort)
                        {
                            XmlNode camIdNode = cameraServers[i].SelectSingleNode("descendant::Cameras/CameraObject/ID");
                            return camIdNode.InnerText;
                        }
                    }
                }
                catch { }
            }
            return null;
        }

        /// <summary>
        /// Get Layout information of personal or public Layouts.
        /// </summary>
        /// <param name="layoutInfos">Populates the list with layout info structs.</param>
        /// <param name="ssgId">The Storage Server Group name to get layout information from.</param>
        /// <param name="isPersonalLayout">Get public layouts or personal layouts based on this flag.</param>
        public void GetLayoutInformation(Collection<ViewerAPI.LayoutInfo> layoutInfos, string ssgId, bool isPersonalLayout)
        {
            string user = String.Empty;
            LYT.LYT_LogicalPath logicalPath = new LYT.LYT_LogicalPath();
            if (isPersonalLayout)
            {
                user = SSC.SSC_SSGCommMngr.GetInstance().GetSSGUser(ssgId);
                if (String.IsNullOrEmpty(user))
                {
                    return;
                }
                logicalPath.AppendPathPart(new LYT.LYT_LogicalPathPart[]{
                    new LYT.LYT_InvariantLogicalPathPart("Personal"),
                    new LYT.LYT_InvariantLogicalPathPart(user+"/"+ssgId)});
            }
            else
            {
                logicalPath.AppendPathPart(new LYT.LYT_InvariantLogicalPathPart(ssgId));
            }

            //Make namespace manager
            XmlNamespaceManager fileXmlNsmgr = new XmlNamespaceManager((System.Windows.Application.Current as App).DirMngr.DirectoryList.NameTable);
            fileXmlNsmgr.AddNamespace("ns", "http://tempuri.org/XMLSchema.xsd");

            //ContentsList
            XmlNode xnList = (System.Windows.Application.Current as App).DirMngr.GetContentsList(logicalPath);
            
            //NameList
            Dictionary<XmlNode, string> listLayoutFileNodes = new Dictionary<XmlNode, string>();
            string folderPath = String.Empty;
            GetFileNodeListFromXml(xnList, ref listLayoutFileNodes, ref folderPath, "");

            foreach (XmlNode xFileNode in listLayoutFileNodes.Keys)
            {
                ViewerAPI.LayoutInfo layoutInfo = new ViewerAPI.LayoutInfo();
                try
                {
                    XmlNode xnId = xFileNode.SelectSingleNode("descendant::ns:Id", fileXmlNsmgr);
                    if (xnId != null && xnId.InnerText != null)
                    {
                        layoutInfo.LayoutName = GetLayoutName(user, Int32.Parse(xnId.InnerText), ssgId, fileXmlNsmgr);
                        folderPath = listLayoutFileNodes[xFileNode];
                        layoutInfo.LayoutLogicalPath = logicalPath.ToString() + folderPath;
                    }
                    XmlNode xnType = xFileNode.SelectSingleNode("descendant::ns:Type", fileXmlNsmgr);
                    if (xnType != null && xnType.InnerText != null)
                    {
                        layoutInfo.LayoutType = (ViewerAPI.LayoutType)(Int32.Parse(xnType.InnerText));
                    }
                    if (!String.IsNullOrEmpty(layoutInfo.LayoutName))
                    {
                        layoutInfos.Add(layoutInfo);
                    }
                }
                catch
                { /* Skip, do not add to the list */ }
            }
        }

        /// <summary>
        /// A private recursive call method.
        /// </summary>
        /// <param name="xmlInfo">The Xml info about file node list.</param>
        /// <param name="xmlNodeDic">[output] The xml node of file node list.</param>
        /// <param name="folderPath">[output] The folder path.</param>
        /// <param name="prevFolderPath">The previous folder path.</param>
        private void GetFileNodeListFromXml(XmlNode xmlInfo, ref Dictionary<XmlNode, string> xmlNodeDic, ref string folderPath, string prevFolderPath)
        {
            foreach (XmlNode xnNodeFolder in xmlInfo.ChildNodes)
            {
                if (String.Equals(xnNodeFolder.Name, "Folder"))
                {
                    foreach (XmlNode xnFile in xnNodeFolder.ChildNodes)
                    {
                        if (String.Equals(xnFile.Name, "Name"))
                        {
                            prevFolderPath = folderPath;
                            XmlNode xnFolder = xnFile.FirstChild;
                            folderPath = folderPath + slashString + xnFolder.InnerText;
                        }
                        else if (String.Equals(xnFile.Name, "StorageList"))
                        {
                            GetFileNodeListFromXml(xnFile, ref xmlNodeDic, ref folderPath, prevFolderPath);
                            folderPath = prevFolderPath;
                        }
                    }// end of foreach
                    continue;       // To prevent unnecessary "if"
                }
                if (String.Equals(xnNodeFolder.Name, "File"))
                {
                    xmlNodeDic.Add(xnNodeFolder, folderPath);
                }
            }// end of foreach
        }


        /// <summary>
        /// Gets the layout name.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="opqDataId">The data id.</param>
        /// <param name="ssgId">The storage server group id.</param>
        /// <param name="nsmgr">The namespace manager.</param>
        /// <returns>The name.</returns>
        public string GetLayoutName(string user, int opqDataId, string ssgId, XmlNamespaceManager nsmgr)
        {
            string folderXpath = xPathFolderName;

            if (!String.IsNullOrEmpty(user))
            {
                folderXpath = folderXpath + user + slashString;
            }

            //Finds a layout Name using layout Id
            try
            {
                if ((opqDataId != -1) && (!String.IsNullOrEmpty(ssgId)))
                {
                    XmlNode xnFolder = (System.Windows.Application.Current as App).DirMngr.DirectoryList.DocumentElement.SelectSingleNode(folderXpath + ssgId + backSlashString, nsmgr);
                    if (xnFolder != null)
                    {
                        XmlNode xnFile = xnFolder.SelectSingleNode(xPathFileId + opqDataId + backSlashString, nsmgr);
                        if (xnFile != null)
                        {
                            XmlNode xnName = xnFile.SelectSingleNode(namePath, nsmgr);
                            if (xnName != null)
                            {
                                return xnName.InnerText;
                            }
                        }
                    }
                }
            }
            catch
            { /* Skip. Returns empty Layout Name below */ }
            return String.Empty;
        }

        /// <summary>
        /// Gets a main window.
        /// </summary>
        /// <param name="mwId">The main window id.</param>
        /// <returns>The main window.</returns>
        public MainWindow GetMainWindow(string mwId)
        {
            if (!String.IsNullOrEmpty(mwId))
            {
                ReadOnlyCollection<MainWindow> MainWindowList = ViewerUIUtilities.GetAllMainWindows();
                foreach (MainWindow mainWindow in MainWindowList)
                {
                    if (mainWindow.MainWindowId == mwId)
                    {
                        return mainWindow;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the storage server group id from the storage server group name.
        /// </summary>
        /// <param name="ssgName">The name of the storage server group.</param>
        /// <returns>The storage server group id.</returns>
        public string GetStorageServerGroupId(string ssgName)
        {
            if (!String.IsNullOrEmpty(ssgName))
            {
                XmlDocument configDOM = m_vcmConfigMngr.XmlConfigDOM;
                XmlNode configDOMroot = configDOM.DocumentElement;
                try
                {
                    XmlNode SSGName = configDOMroot.SelectSingleNode("descendant::StorageServerGroupObject[StorageServerGroupName=\"" + ssgName + backSlashString); ;
                    if (SSGName != null)
                    {
                        XmlNode SSGId = SSGName.SelectSingleNode("descendant::ID");
                        return SSGId.InnerText;
                    }
                }
                catch { };
            }
            return null;
        }

        /// <summary>
        /// Gets the tab information.
        /// </summary>
        /// <param name="mainWindowId">The main window id.</param>
        /// <param name="tabId">The tab id.</param>
        /// <param name="selectedTab">The selected tab.</param>
        /// <param name="mainWindow">The current main window.</param>
        /// <param name="mainWindowTabInfos">[out] The main window tab infos.</param>
        public void GetTabInfo(string mainWindowId, int tabId, int selectedTab, MainWindow mainWindow, Collection<ViewerAPI.MainWindowTabInfo> mainWindowTabInfos)
        {
            ViewerAPI.MainWindowTabInfo mainWindowTabInfo = new ViewerAPI.MainWindowTabInfo();
            mainWindowTabInfo.MainWindowId = mainWindowId;
            mainWindowTabInfo.TabId = tabId;
            if (tabId == selectedTab)
            {
                mainWindowTabInfo.IsActive = true;
            }

            GetTabLayoutInformation(mainWindow, ref mainWindowTabInfo);
            mainWindowTabInfos.Add(mainWindowTabInfo);
        }

        /// <summary>
        /// Get the Layout Information for a Tab or main window.
        /// </summary>
        /// <param name="mainWindow">The main window.</param>
        /// <param name="mainWindowTabInfo">[out] The main window tab info.</param>
        public void GetTabLayoutInformation(MainWindow mainWindow, ref ViewerAPI.MainWindowTabInfo mainWindowTabInfo)
        {
            mainWindowTabInfo.LayoutInfo.LayoutName = mainWindow.LytUIMngr.ActiveLytList[mainWindowTabInfo.TabId].Name;
            LYT.LYT_LogicalPath logicalPath = mainWindow.LytUIMngr.ActiveLytList[mainWindowTabInfo.TabId].LogicalPath;
            if (logicalPath != null)
            {
                mainWindowTabInfo.LayoutInfo.LayoutLogicalPath = logicalPath.ToString();
            }
            mainWindowTabInfo.LayoutInfo.LayoutType = (ViewerAPI.LayoutType)mainWindow.LytUIMngr.ActiveLytList[mainWindowTabInfo.TabId].Type;

            if (mainWindowTabInfo.LayoutInfo.LayoutType == ViewerAPI.LayoutType.Sequence)
            {
                LayoutSequencePlayer layoutSequencePlayer = mainWindow.LytUIMngr.GetLayoutSequencePlayer(mainWindowTabInfo.LayoutInfo.LayoutName, logicalPath);
                mainWindowTabInfo.IsPauseLayoutSequence = layoutSequencePlayer.IsPause;
            }
        }

        public VideoWindowFrameworkElement GetVideoWindow(MainWindow curMainWindow, int videoWindowId)
        {
            Grid srcViewGrid = (Grid)curMainWindow.LytUIMngr.SrcCurView.Content;
            for (int i = 0; i < srcViewGrid.Children.Count; i++)
            {
                if (srcViewGrid.Children[i] is VideoWindowFrameworkElement)
                {
                    VideoWindowFrameworkElement temp = (srcViewGrid.Children[i] as VideoWindowFrameworkElement);
                    if (temp.VideoWindowId == videoWindowId)
                    {
                        return temp;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the video window of the layout manager in its Dynamic and Static mode.
        /// </summary>
        /// <param name="lytUIMngr">The layout UI manager.</param>
        /// <param name="tabId">The tab id.</param>
        /// <param name="videoWindowId">The video window id.</param>
        /// <returns>The framework element object, containing the target video window in its dynamic and static mode.</returns>
        public VideoWindowFrameworkElement GetVideoWindowFrameworkElement(LayoutUIMngr lytUIMngr, int tabId, int videoWindowId)
        {
            TabControl tabControl = lytUIMngr.TabControl;
            LayoutScrollViewer scrVwr = null;
            if (tabControl != null)
            {
                Grid tabGrid = (Grid)((LayoutTabItem)tabControl.Items[tabId]).Content;
                for (int childIndex = 0; childIndex < tabGrid.Children.Count; childIndex++)
                {
                    if (tabGrid.Children[childIndex] is LayoutScrollViewer)
                    {
                        scrVwr = tabGrid.Children[childIndex] as LayoutScrollViewer;
                        break;
                    }
                }
                if (scrVwr != null && scrVwr.VideoWindows.Count != 0)
                {
                    foreach (VideoWindowFrameworkElement vw in scrVwr.VideoWindows)
                    {
                        if (vw.VideoWindowId == videoWindowId)
                        {
                            return vw;
                        }
                    }
                }
            }
            else
            {
                if (lytUIMngr.SrcCurView.VideoWindows.Count != 0)
                {
                    foreach (VideoWindowFrameworkElement vw in lytUIMngr.SrcCurView.VideoWindows)
                    {
                        if (vw.VideoWindowId == videoWindowId)
                        {
                            return vw;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the Video Window Information.
        /// </summary>
        /// <param name="mainWindowId">The main window id.</param>
        /// <param name="tabId">The tab id.</param>
        /// <param name="videoWindowFrameworkElement">The video window framework element.</param>
        /// <returns>Information about a video window.</returns>
        public ViewerAPI.VideoWindowInfo GetVideoWindowInfo(string mainWindowId, int tabId, VideoWindowFrameworkElement videoWindowFrameworkElement)
        {
            ViewerAPI.VideoWindowInfo videoWindowInfo = new ViewerAPI.VideoWindowInfo();
            videoWindowInfo.MainWindowId = mainWindowId;
            videoWindowInfo.TabId = tabId;
            videoWindowInfo.VideoWindowId = videoWindowFrameworkElement.VideoWindowId;
            videoWindowInfo.CameraId = videoWindowFrameworkElement.CamId;
            videoWindowInfo.StorageServerGroupName = SSC.SSC_SSGCommMngr.GetInstance().GetSSGName(videoWindowFrameworkElement.SsgId);
            VCM.VCM_CameraData camData = m_vcmConfigMngr.GetCameraData(videoWindowFrameworkElement.SsgId, videoWindowFrameworkElement.CamId);
            videoWindowInfo.CameraHost = camData.Host;
            videoWindowInfo.CameraPort = camData.Port;
            if (videoWindowFrameworkElement.IsPlaying)
            {
                videoWindowInfo.VideoWindowState = ViewerAPI.VideoWindowState.Play;
            }
            else if (videoWindowFrameworkElement.IsLive)
            {
                videoWindowInfo.VideoWindowState = ViewerAPI.VideoWindowState.Live;
            }
            else if (videoWindowFrameworkElement.PauseNow)
            {
                videoWindowInfo.VideoWindowState = ViewerAPI.VideoWindowState.Paused;
            }
            else
            {
                videoWindowInfo.VideoWindowState = ViewerAPI.VideoWindowState.NoDisplay;
            }

            videoWindowInfo.Width = (int)videoWindowFrameworkElement.Rectangle.Width;
            videoWindowInfo.Height = (int)videoWindowFrameworkElement.Rectangle.Height;
            videoWindowInfo.X = (int)videoWindowFrameworkElement.Margin.Left ;
            videoWindowInfo.Y = (int)videoWindowFrameworkElement.Margin.Top;
            return videoWindowInfo;
        }

        /// <summary>
        /// Creates a list of video window infos of the specified tab.
        /// </summary>
        /// <param name="videoWindowInfos">[out] The list of video window infos.</param>
        /// <param name="mainWindowId">The main window id.</param>
        /// <param name="tabId">The tab id.</param>
        /// <param name="scrVwr">The scroll viewer.</param>
        public void GetVideoWindowInfoInTab(Collection<ViewerAPI.VideoWindowInfo> videoWindowInfos, string mainWindowId, int tabId, LayoutScrollViewer scrVwr)
        {
            if (scrVwr.VideoWindows.Count != 0)
            {
                foreach (VideoWindowFrameworkElement videoWindowFrameworkElement in scrVwr.VideoWindows)
                {
                    ViewerAPI.VideoWindowInfo videoWindowInfo = GetVideoWindowInfo(mainWindowId, tabId, videoWindowFrameworkElement);
                    videoWindowInfos.Add(videoWindowInfo);
                }
            }
        }

        /// <summary>
        /// Checks whether the video window of the specified X and Y Coordinate exists.
        /// </summary>
        /// <param name="x">The X Coord.</param>
        /// <param name="y">The Y Coord.</param>
        /// <returns>True, when the video window with in that specific X,Y coordinate is found. Otherwise, false.</returns>
        public bool HasVideoWindowInThisLocation(int x, int y)
        {
            LayoutUIMngr lytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
            Grid srcViewGrid = (Grid)lytUIMngr.SrcCurView.Content;
            for (int i = 0; i < srcViewGrid.Children.Count; i++)
            {
                if (srcViewGrid.Children[i] is VideoWindowFrameworkElement)
                {
                    VideoWindowFrameworkElement temp = (VideoWindowFrameworkElement)srcViewGrid.Children[i];
                    Thickness thick = temp.Margin;
                    if (thick.Top == y && temp.Margin.Left == x)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Extracts a video recording of the given arguments.
        /// </summary>
        /// <param name="mainWindow">The main window.</param>
        /// <param name="fileName">The file name.</param>
        public void ExtractRecordedVideo(MainWindow mainWindow, string fileName,bool isZeroTimeSpan)
        {
            string currDir = Environment.CurrentDirectory;
            VVM.VVM_VideoMngr vvmVideoMngr = VVM.VVM_VideoMngr.GetInstance();
            // Create the progress report window with the associated arguments.
            ExtractVideo.Self.ExtVideoProgress = new ExtractVideoProgress(fileName, ExtractVideo.Self.StartTime, ExtractVideo.Self.EndTime,
                                                    new ExtractVideoProgress.SetIsExtractOngoingDelegate(ExtractVideo.Self.SetIsExtractionOngoing));
            Window mainWdw = mainWindow;
            ExtractVideo.Self.ExtVideoProgress.Icon = System.Windows.Application.Current.MainWindow.Icon;
            ExtractVideo.Self.ExtVideoProgress.Owner = mainWdw;
            ExtractVideo.Self.ExtVideoProgress.Left = mainWdw.Left;
            ExtractVideo.Self.ExtVideoProgress.Top = mainWdw.Top + mainWdw.ActualHeight - ExtractVideo.Self.ExtVideoProgress.Height;
            //in case of previous error by sdk 
            ExtractVideo.Self.ExtVideoProgress.IsExtractError = false; 
            if (!isZeroTimeSpan)
            {
                vvmVideoMngr.SetProgressCallbackData(ExtractVideo.Self.ExtVideoProgress.Dispatcher, 
                                                     new VVM.TimeSpanDelegate(ExtractVideo.Self.ExtVideoProgress.OnReceiveProgressData),
                                                     new RoutedEventHandler(ExtractVideo.Self.ExtVideoProgress.OnCancelClick),
                                                     new VVM.ShowProgressDelegate(ExtractVideo.Self.ExtVideoProgress.ShowProgressDialog),
                                                     new VVM.ShowErrorMessageDelegate(ExtractVideoError));
                ExtractVideo.ExtractVideoDelegate plyCaller = new ExtractVideo.ExtractVideoDelegate(vvmVideoMngr.PlaybackExtractRecordedVideo);
                AsyncCallback callBack = new AsyncCallback(ExtractVideoCompleted);
                plyCaller.BeginInvoke(ExtractVideo.Self.SsgId, ExtractVideo.Self.CamId, ExtractVideo.Self.StartTime, ExtractVideo.Self.EndTime, fileName,
                                         ExtractVideo.Self.WillGetAudio, callBack, plyCaller);
            }
            else//zero time span
            {
                VVM.ExtractVideoManager.LastMovId++;
                VVM.ExtractVideoManager.MovFileInvo = new VVM.MovFileInfo(VVM.ExtractVideoManager.LastMovId, ViewerAPI.MovFileStatus.Preparing);                
                if (VVM.ExtractVideoManager.MovFileList.Count ==VVM.ExtractVideoManager.MaxMovList)
                {
                    try
                    {
                        VVM.ExtractVideoManager.MovFileList.RemoveFirst();
                    }
                    catch (Exception){}
                }
                VVM.ExtractVideoManager.MovFileListNode = VVM.ExtractVideoManager.MovFileList.AddLast(VVM.ExtractVideoManager.MovFileInvo);
                ExtractVideoError();
                ViewerUIUtilities.CanExtractVideo = true;                
                ViewerUIUtilities.UpdateExtractButtonState();
            }
            Environment.CurrentDirectory = currDir;
        }

        public void ExtractVideoCompleted(IAsyncResult result)
        {
            ExtractVideo.ExtractVideoDelegate caller = (ExtractVideo.ExtractVideoDelegate)result.AsyncState;
            if (caller != null)
            {
                VCM.VCM_ProtocolError? error = caller.EndInvoke(result);

                if (!error.HasValue || error.Value != VCM.VCM_ProtocolError.VCM_NO_ERROR)
                {
                    ExtractVideo.Self.ExtVideoProgress.IsExtractError = true;
                    ExtractVideoError();
                    ViewerUIUtilities.CanExtractVideo = true;
                }
            }
        }

        public void ExtractVideoError()
        {
            VVM.MovFileInfo errorMovFileInfo = new VVM.MovFileInfo(VVM.ExtractVideoManager.LastMovId, ViewerAPI.MovFileStatus.NOK);
            VVM.ExtractVideoManager.MovFileListNode = VVM.ExtractVideoManager.MovFileList.AddAfter(VVM.ExtractVideoManager.MovFileListNode, errorMovFileInfo);
            VVM.ExtractVideoManager.MovFileList.Remove(VVM.ExtractVideoManager.MovFileInvo);
            VVM.ExtractVideoManager.MovFileInvo = errorMovFileInfo;
        }

        /// <summary>
        /// Checks if the video recording is extracted. If it is, it cannot be extracted again.
        /// </summary>
        /// <param name="storageServerGroupId">The Storage Server Group Id.</param>
        /// <param name="camId">The camera id.</param>
        /// <param name="includeAudio">If true, audio is included.</param>
        /// <param name="hasAudioPermission">If true, has permission for audio.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="mainWindow">The main window.</param>
        /// <param name="fileName">The file name.</param>
        /// <returns>true if it can be extracted. Otherwise, false.</returns>
        public bool IsVideoDataExtracted(string storageServerGroupId, string camId, bool includeAudio, bool hasAudioPermission, DateTime startTime, DateTime endTime, MainWindow mainWindow, string fileName, bool isZeroTimeSpan)
        {
            if (ExtractVideo.Self == null)
            {
                ExtractVideo.Self = new ExtractVideo();
                ExtractVideo.Self.SsgId = storageServerGroupId;
                ExtractVideo.Self.CamId = camId;
                ExtractVideo.Self.StartTime = startTime;
                ExtractVideo.Self.EndTime = endTime;
                ExtractVideo.Self.WillGetAudio = includeAudio ? hasAudioPermission : false;
            }

            // Check if an extraction is already ongoing.
            if (ExtractVideo.IsExtractionOngoing)
            {
                return false;
            }

            // Check if the video data has been saved.
            if (!IsVideoDataSaved(mainWindow, fileName, isZeroTimeSpan))
            {
                // Remove the extraction just requested.
                ExtractVideo.Self.Close();
                ExtractVideo.Self = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if video data has been saved.
        /// </summary>
        /// <param name="mainWindow">The main window.</param>
        /// <param name="fileName">The file name.</param>
        /// <returns>true if the video data has been saved. Otherwise, false</returns>
        public bool IsVideoDataSaved(MainWindow mainWindow, string fileName, bool isZeroTimeSpan)
        {
            bool isDataSaved = false;
            ExtractVideo.Self.IsRestrictedPath = true;
            if (!ViewerUIUtilities.IsRestrictedPath(fileName) &&
                    VSM.VSM_SecurityUtilities.CanWriteDirectory(Path.GetDirectoryName(fileName)))
            {
                ExtractVideo.Self.IsRestrictedPath = false; 
                // This extraction request is viable, so go ahead execute it.
                ExtractRecordedVideo(mainWindow, fileName, isZeroTimeSpan);
                isDataSaved = true;
            }
            return isDataSaved;
        }

        /// <summary>
        /// Checks if the supplied name and path matches a specific layout and its' path.
        /// </summary>
        /// <param name="layoutName">Name of the layout.</param>
        /// <param name="lytLogicalPath">The layout logical path.</param>
        /// <param name="checkLayout">Check whether it's sequence layout or regular layout.</param>
        public void LayoutSelected(string layoutName, LYT.LYT_LogicalPath lytLogicalPath, ViewerAPI.LayoutType checkLayout)
        {
            string layoutMessage = logMsgLayout;
            MainWindow.LayoutType layoutType = MainWindow.LayoutType.Layout;
            int idx = -1;

            if (checkLayout == ViewerAPI.LayoutType.Sequence)
            {
                layoutMessage = logMsgLayoutSeq;
                layoutType = MainWindow.LayoutType.Sequence;
                idx = ((App)System.Windows.Application.Current).LytMngr.FindLayoutSeqInList(layoutName, lytLogicalPath);
            }
            else
            {
                idx = ((App)System.Windows.Application.Current).LytMngr.FindLayoutInList(layoutName, lytLogicalPath);
            }

            if (idx != -1)
            {
                int i = 0, j = 0;
                if (ViewerUIUtilities.GetDisplayWindowIndex(layoutName, lytLogicalPath, ref i, ref j))
                {
                    // Checks the layout is an opened layout or not.
                    ViewerUIUtilities.SetActivatedWindowTab(i, j);
                    if (Audio.HasInstance())
                    {
                        Audio.GetInstance().UpdateAudioUI();
                    }
                    VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.EqualAndAbove, __MODULE_NAME__, "Loading an opened " + layoutMessage + lytLogicalPath + layoutName);
                    return;
                }
            }
            // Close an camera control layers and Loads a requested layout(regular or sequence).
            MainWindow mainWnd = ViewerUIUtilities.GetCurMainWindow();
            mainWnd.UpdateLayoutTab(layoutName, lytLogicalPath, null, layoutType);
            mainWnd.DisableCameraToolbarButtons();
            VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.EqualAndAbove, __MODULE_NAME__, "Loaded " + layoutMessage + lytLogicalPath + layoutName);
        }

        /// <summary>
        /// Changes the position and size of a video window.
        /// </summary>
        /// <param name="mainWindow">The main window.</param>
        /// <param name="videoWindowFrameworkElement">The video window framework element.</param>
        /// <param name="x">The X Coord.</param>
        /// <param name="y">The Y Coord.</param>
        /// <param name="width">The width size.</param>
        /// <param name="height">The height size.</param>
        public void ChangeVideoWindowPositionAndSize(ref MainWindow mainWindow, ref VideoWindowFrameworkElement videoWindowFrameworkElement, int x, int y, int width, int height)
        {
            //if no modification, there is no need to proceed with the changes as well as the previous layout
            //remain intact
            if ((videoWindowFrameworkElement.Width == width && videoWindowFrameworkElement.Height == height) &&
                 (videoWindowFrameworkElement.Margin.Top == y && videoWindowFrameworkElement.Margin.Left == x))
            {
                return;               
            }

            Thickness thickness = new Thickness((double)x, (double)y, 0, 0);//margin top and margin left attribute            
            videoWindowFrameworkElement.Margin = thickness;
            videoWindowFrameworkElement.Width = (double)width;
            videoWindowFrameworkElement.Height = (double)height;
            mainWindow.LytUIMngr.SetCurrentLytStatus(true, CMN.LayoutStatus.Default);
        }

        /// <summary>
        /// Moves a video window to the specified X,Y Coord.
        /// </summary>
        /// <param name="mainWindowId">The main window id.</param>
        /// <param name="tabId">The tab id where the video window is located.</param>
        /// <param name="videoWindowId">The video window id.</param>
        /// <param name="x">The new X Coord.</param>
        /// <param name="y">The new Y Coord.</param>
        /// <param name="width">The width size.</param>
        /// <param name="height">The height size.</param>
        /// <param name="IsToActivatedTab">If true, a moved video window will be set to an active window. If not, it will be set to a specific tab.</param>
        /// <returns>Returns a kind of ErrorCode. 0 indicates success, otherwise indicates failure.</returns>
        public int MoveVideoWindow(string mainWindowId, int tabId, int videoWindowId, int x, int y, int width, int height, bool IsToActivatedTab)
        {
            InitializeErrorHandlers();
            if (width < 96 || height < 72 || 2560 < width || 1920 < height)
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }
            if (x < 0 || y < 0)
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }

            MainWindow mainWindow = null;
            LayoutUIMngr lytUIMngr = null;
            if (IsToActivatedTab)
            {
                mainWindow = ViewerUIUtilities.GetCurMainWindow();
                lytUIMngr = mainWindow.LytUIMngr;
                mainWindowId = mainWindow.MainWindowId;
                tabId = lytUIMngr.GetCurrentIndex();
            }
            else
            {
                int error = m_ErrorHandler.HasMainWindowAndTabIdError(mainWindowId, tabId, ref mainWindow, ref lytUIMngr);
                if (error != (int)ErrorCode.NoError)
                {
                    return error;
                }
            }

            // Check TargetVideoWindowNotFound
            VideoWindowFrameworkElement videoWindowFrameworkElement = GetVideoWindowFrameworkElement(lytUIMngr, tabId, videoWindowId);
            if (videoWindowFrameworkElement == null)
            {
                return (int)ViewerAPI.ErrorCode.TargetVideoWindowNotFound;
            }

            #region [Step1]
            // Checks OperationNotAllowedDueToModalDialog.
            if (m_ErrorHandler.HasModalDialogError())
            {
                return (int)ViewerAPI.ErrorCode.OperationNotAllowedDueToModalDialog;
            }

            // Activates the target tab.
            ActivateTargetTab(ref mainWindow, tabId);

            // Checks if there exists a sequence layout
            if (lytUIMngr.GetCurItemType() == (int)CMN.LayoutItemType.Sequence)
            {
                // layout sequences are paused.
                lytUIMngr.PauseCurrentLytSeq();
            }
            
            #endregion
            #region [Step2]            
            // Changes the position and size of a video window.
            ChangeVideoWindowPositionAndSize(ref mainWindow, ref videoWindowFrameworkElement, x, y, width, height);                        
            #endregion

            # region [Step4]
            lytUIMngr.DeselectAllVW(lytUIMngr.SrcCurView);

            // Check the TargetVideoWindowNotFound.
            if (!SelectVideoWindow(mainWindow, videoWindowId))
            {
                return (int)ViewerAPI.ErrorCode.FailInternal;
            }
            #endregion

            lytUIMngr.SrcCurView.BringVWToFront(videoWindowFrameworkElement);
            lytUIMngr.AutoAdjustLayoutGridSize();      
            
            return (int)ViewerAPI.ErrorCode.NoError;
        }

        /// <summary>
        /// Pauses the playback of a video window.
        /// </summary>
        /// <param name="mainWindowId">The main window id.</param>
        /// <param name="tabId">The tab id.</param>
        /// <param name="storageServerGroupName">The storage server group name.</param>
        /// <param name="videoWindowId">The video window id.</param>
        /// <param name="IsToActivatedTab">If true, only target the active tab. If false, target the specified tab.</param>
        /// <returns>Returns a kind of ErrorCode. 0 indicates success, otherwise indicates failure.</returns>
        public int PausePlaybackVideo(string mainWindowId, int tabId, string storageServerGroupName, int videoWindowId, bool IsToActivatedTab)
        {
            InitializeErrorHandlers();
            string ssgId = GetStorageServerGroupId(storageServerGroupName);
            if (String.IsNullOrEmpty(ssgId))
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }

            MainWindow mainWindow = null;
            LayoutUIMngr lytUIMngr = null;
            if (IsToActivatedTab)
            {
                mainWindow = ViewerUIUtilities.GetCurMainWindow();
                lytUIMngr = mainWindow.LytUIMngr;
                mainWindowId = mainWindow.MainWindowId;
                tabId = lytUIMngr.GetCurrentIndex();
            }
            else
            {
                int error = m_ErrorHandler.HasMainWindowAndTabIdError(mainWindowId, tabId, ref mainWindow, ref lytUIMngr);
                if (error != (int)ErrorCode.NoError)
                {
                    return error;
                }
            }

            // Checks TargetVideoWindowNotFound
            VideoWindowFrameworkElement targetVWFrameworkElement = GetVideoWindowFrameworkElement(lytUIMngr, tabId, videoWindowId);
            if (targetVWFrameworkElement == null)
            {
                return (int)ViewerAPI.ErrorCode.TargetVideoWindowNotFound;
            }

            if (!String.Equals(targetVWFrameworkElement.SsgId, ssgId))
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }

            #region [Step1]
            // Checks OperationNotAllowedDueToModalDialog
            if (m_ErrorHandler.HasModalDialogError())
            {
                return (int)ViewerAPI.ErrorCode.OperationNotAllowedDueToModalDialog;
            }
            #endregion

            #region [Step2]
            // Checks PermissionDenied
            if (m_ErrorHandler.HasPermissionErrorForCamera(ssgId, targetVWFrameworkElement.CamId, VCM.VCM_PermissionType.PlaybackVideo))
            {
                return (int)ViewerAPI.ErrorCode.FailPermissionDenied;
            }

            // Activates the target:tab.
            ActivateTargetTab(ref mainWindow, tabId);

            // Checks if there is a sequence layout
            if (lytUIMngr.GetCurItemType() == (int)CMN.LayoutItemType.Sequence)
            {
                // layout sequences are paused.
                lytUIMngr.PauseCurrentLytSeq();
            }
            #endregion

            #region [Step3]
            // Checks that the video window is playing back
            if (!targetVWFrameworkElement.IsPlaying)
            {
                return (int)ViewerAPI.ErrorCode.FailInternal;
            }
            #endregion

            #region [Step4]
            lytUIMngr.DeselectAllVW(lytUIMngr.SrcCurView);

            //Checks TargetVideoWindowNotFound
            if (!SelectVideoWindow(mainWindow, videoWindowId))
            {
                return (int)ViewerAPI.ErrorCode.FailInternal;
            }
            #endregion

            #region Step5
            // Checks whether the timeline ignores responses
            if (mainWindow.TimelineUI.IsIgnoreResponse)
            {
                return (int)ViewerAPI.ErrorCode.FailInternal;
            }
            #endregion
            mainWindow.TimelineUI.ShowPlayButton();
            mainWindow.TimelineUI.SetPlaybackEvent("Pause", false);
            lytUIMngr.SrcCurView.BringVWToFront(targetVWFrameworkElement);

            return (int)ViewerAPI.ErrorCode.NoError;
        }

        /// <summary>
        /// Resumes the layout sequence starting on the first camera.
        /// </summary>
        /// <param name="mainWindowId">The main window id.</param>
        /// <param name="tabId">The tab id.</param>
        /// <param name="IsToActivatedTab">If true, only target the active tab. If false, target the specified tab.</param>
        /// <returns>Returns a kind of ErrorCode. 0 indicates success, otherwise indicates failure.</returns>
        public int ResumeLayoutSequence(string mainWindowId, int tabId, bool IsToActivatedTab)
        {
            InitializeErrorHandlers();

            MainWindow mainWindow = null;
            LayoutUIMngr lytUIMngr = null;
            if (IsToActivatedTab)
            {
                mainWindow = ViewerUIUtilities.GetCurMainWindow();
                lytUIMngr = mainWindow.LytUIMngr;
                mainWindowId = mainWindow.MainWindowId;
                tabId = lytUIMngr.GetCurrentIndex();
            }
            else
            {
                int error = m_ErrorHandler.HasMainWindowAndTabIdError(mainWindowId, tabId, ref mainWindow, ref lytUIMngr);
                if (error != (int)ErrorCode.NoError)
                {
                    return error;
                }
            }

            #region [Step1]
            // Checks OperationNotAllowedDueToModalDialog
            if (m_ErrorHandler.HasModalDialogError())
            {
                return (int)ViewerAPI.ErrorCode.OperationNotAllowedDueToModalDialog;
            }
            #endregion
            #region [Step2]
            //Checks the requested tab has a layout sequence or not
            if (lytUIMngr.ActiveLytList[tabId].Type != (int)CMN.LayoutItemType.Sequence)
            {
                return (int)ViewerAPI.ErrorCode.NotSupportedInALayoutMode;
            }

            //if current layout is modified, set the layout status to not modified.
            if (lytUIMngr.IsCurrentLytModified())
            {
                lytUIMngr.SetCurrentLytStatus(false, CMN.LayoutStatus.Default);
            }
            
            ActivateTargetTab(ref mainWindow, tabId);
            #endregion
            #region [Step3]
            lytUIMngr.DeselectAllVW(lytUIMngr.SrcCurView);
            #endregion
            #region [Step4]
            // resumes the layout sequence
            lytUIMngr.ResumeCurrentLytSeq();
            #endregion

            return (int)ViewerAPI.ErrorCode.NoError;
        }

        /// <summary>
        /// Resumes a live video.
        /// </summary>
        /// <param name="mainWindowId">The main window id.</param>
        /// <param name="tabId">The tab id.</param>
        /// <param name="storageServerGroupName">The storage server group name.</param>
        /// <param name="videoWindowId">The video window id.</param>
        /// <param name="IsToActivatedTab">If true, only target the active tab. If false, target the specified tab.</param>
        /// <returns>Returns a kind of ErrorCode. 0 indicates success, otherwise indicates failure.</returns>
        public int ResumeLiveVideo(string mainWindowId, int tabId, string storageServerGroupName, int videoWindowId, bool IsToActivatedTab)
        {
            InitializeErrorHandlers();
            string ssgId = GetStorageServerGroupId(storageServerGroupName);
            if (String.IsNullOrEmpty(ssgId))
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }

            MainWindow mainWindow = null;
            LayoutUIMngr lytUIMngr = null;
            if (IsToActivatedTab)
            {
                mainWindow = ViewerUIUtilities.GetCurMainWindow();
                lytUIMngr = mainWindow.LytUIMngr;
                mainWindowId = mainWindow.MainWindowId;
                tabId = lytUIMngr.GetCurrentIndex();
            }
            else
            {
                int error = m_ErrorHandler.HasMainWindowAndTabIdError(mainWindowId, tabId, ref mainWindow, ref lytUIMngr);
                if (error != (int)ErrorCode.NoError)
                {
                    return error;
                }
            }

            // Check TargetVideoWindowNotFound error.
            VideoWindowFrameworkElement targetVWFrameworkElement = GetVideoWindowFrameworkElement(lytUIMngr, tabId, videoWindowId);
            if (targetVWFrameworkElement == null)
            {
                return (int)ViewerAPI.ErrorCode.TargetVideoWindowNotFound;
            }

            //Check whether the given video window is from the same ssg
            if (!String.Equals(targetVWFrameworkElement.SsgId, ssgId))
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }
            #region [Step1]
            // Check OperationNotAllowedDueToModalDialog
            if (m_ErrorHandler.HasModalDialogError())
            {
                return (int)ViewerAPI.ErrorCode.OperationNotAllowedDueToModalDialog;
            }
            #endregion
            #region [Step2]
            ActivateTargetTab(ref mainWindow, tabId);

            // If there is a sequence layout, pause it.
            if (lytUIMngr.GetCurItemType() == (int)CMN.LayoutItemType.Sequence)
            {
                lytUIMngr.PauseCurrentLytSeq();
            }
            #endregion
            #region [Step3]
            lytUIMngr.DeselectAllVW(lytUIMngr.SrcCurView);

            //Check whether the main window has the given video window or not
            if (!SelectVideoWindow(mainWindow, videoWindowId))
            {
                return (int)ViewerAPI.ErrorCode.FailInternal;
            }

            mainWindow.TimelineUI.SetPlayheadToLive();
            lytUIMngr.SrcCurView.BringVWToFront(targetVWFrameworkElement);

            if (m_ErrorHandler.HasPermissionErrorForCamera(ssgId, targetVWFrameworkElement.CamId, VCM.VCM_PermissionType.LiveViewing))
            {
                return (int)ViewerAPI.ErrorCode.FailPermissionDenied;
            }

            #endregion

            return (int)ViewerAPI.ErrorCode.NoError;
        }        

        /// <summary>
        /// Saves a movie clip for a specific camera in a storage server group for a given time.
        /// </summary>
        /// <param name="movId">The result movie id</param>
        /// <param name="storageServerGroupName">The storage server group name.</param>
        /// <param name="cameraHost">The camera host.</param>
        /// <param name="cameraPort">The camera port.</param>
        /// <param name="includeAudio">If true, inclues audio in the save request. Otherwise, not.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="fileName">The file name.</param>
        /// <param name="displayMessage">if set to <c>true</c> [show message].</param>
        /// <returns>Returns a kind of ErrorCode. 0 indicates success, otherwise indicates failure.</returns>
        public int SaveRecordedVideo(out int movId, string storageServerGroupName, string cameraHost, string cameraPort, bool includeAudio, DateTime startTime, DateTime endTime, string fileName, bool displayMessage)
        {
            m_ErrorHandler = ErrorHandler.GetInstance(); 

            movId = -1;
            VVM.ExtractVideoManager.DisplayMessage = displayMessage;

            TimeSpan maxTimeSpan = new TimeSpan(1, 0, 0);//Allowed time span between start and end time
            TimeSpan timeSpan = endTime.Subtract(startTime);

            if (String.IsNullOrEmpty(fileName))
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }
            //Checking for same time, start time later than end time
            if (startTime > endTime)
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }
            // if connected with EX/EC, timespan is compared with 1 hour. No limit on time span in case of SSL
            if (!SSC.SSC_Utilities.IsConnectedWithSSLite())
            {                                        
                if (timeSpan > maxTimeSpan)
                { 
                    return (int)ViewerAPI.ErrorCode.InvalidCommand; 
                }            
            }

            string cameraId = String.Empty;
            string ssgId = GetStorageServerGroupId(storageServerGroupName);
            if (String.IsNullOrEmpty(ssgId))
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }
            if (!String.IsNullOrEmpty(cameraHost) && !String.IsNullOrEmpty(cameraPort))
            {
                bool isCameraExisted = false;
                Collection<string> cameraIdList = m_vcmConfigMngr.GetCameraIds(ssgId);
                foreach (string id in cameraIdList)
                {
                    VCM.VCM_CameraData camData = m_vcmConfigMngr.GetCameraData(ssgId, id);
                    if (String.Equals(camData.Host, cameraHost) && String.Equals(camData.Port, cameraPort))
                    {
                        cameraId = camData.CamId;
                        isCameraExisted = true;
                        break;
                    }
                }
                if (!isCameraExisted)
                {
                    return (int)ViewerAPI.ErrorCode.FailNotAvailableInfo;
                }
            }
            else
            {
                return (int)ViewerAPI.ErrorCode.FailNotAvailableInfo;
            }

            MainWindow mainWindow = null;
            LayoutUIMngr lytUIMngr = null;
            mainWindow = ViewerUIUtilities.GetCurMainWindow();
            lytUIMngr = mainWindow.LytUIMngr;

            // Checks OperationNotAllowedDueToModalDialog
            if (m_ErrorHandler.HasModalDialogError())
            {
                return (int)ViewerAPI.ErrorCode.OperationNotAllowedDueToModalDialog;
            }

            // Checks PermissionDeniedSaveVideo
            if (m_ErrorHandler.HasPermissionErrorForCamera(ssgId, cameraId, VCM.VCM_PermissionType.ExtractVideo))
            {
                return (int)ViewerAPI.ErrorCode.FailPermissionDenied;
            }

            // Checks if there is a sequence layout
            if (lytUIMngr.GetCurItemType() == (int)CMN.LayoutItemType.Sequence)
            {
                // layout sequences are paused.
                lytUIMngr.PauseCurrentLytSeq();
            }

            lytUIMngr.DeselectAllVW(lytUIMngr.SrcCurView);

            bool como = true; // flag for csaving with audio
            if (m_ErrorHandler.HasPermissionErrorForCamera(ssgId, cameraId, VCM.VCM_PermissionType.PlayRecordedAudio))
            {
                como = false;
            }
            bool zeroTimeSpan = false;

            if (timeSpan == new TimeSpan(0, 0, 0, 0, 0))
            {
                zeroTimeSpan = true;
            }              
            //Checking for ExtractVideo in progress.
            if (!IsVideoDataExtracted(ssgId, cameraId, includeAudio, como, startTime, endTime, mainWindow, fileName, zeroTimeSpan))
            { 
                return (int)ViewerAPI.ErrorCode.FailInternal; 
            }
            if (zeroTimeSpan)
            {
                movId = VVM.ExtractVideoManager.LastMovId;
            }
            else
            {
                movId = VVM.ExtractVideoManager.LastMovId + 1;
            }
            return (int)ViewerAPI.ErrorCode.NoError;
        }

        /// <summary>
        /// Select a video window in the main window.
        /// </summary>
        /// <param name="curMainWindow">The current main window.</param>
        /// <param name="videoWindowId">The video window id.</param>
        /// <returns>true if successfully selected. Otherwise, false.</returns>
        public bool SelectVideoWindow(MainWindow curMainWindow, int videoWindowId)
        {
            Grid srcViewGrid = (Grid)curMainWindow.LytUIMngr.SrcCurView.Content;
            for (int i = 0; i < srcViewGrid.Children.Count; i++)
            {
                if (srcViewGrid.Children[i] is VideoWindowFrameworkElement)
                {
                    VideoWindowFrameworkElement temp = (srcViewGrid.Children[i] as VideoWindowFrameworkElement);
                    if (temp.VideoWindowId == videoWindowId)
                    {
                        temp.SelectVideoWindow();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets all main window's layout status to not modified.
        /// </summary>
        public void SetAllLytStatusToNotModified()
        {
            ReadOnlyCollection<MainWindow> mwList = ViewerUIUtilities.GetAllMainWindows();
            foreach (MainWindow mainWindow in mwList)
            {
                LayoutUIMngr lytUIMngr = mainWindow.LytUIMngr;
                TabControl tabControl = lytUIMngr.TabControl;
                int i = 0;
                if (tabControl != null)
                {
                    int tabCount = tabControl.Items.Count;
                    while (i < tabCount)
                    {
                        lytUIMngr.SetSelectedTab(i);
                        if (lytUIMngr.IsCurrentLytModified())
                        {
                            lytUIMngr.SetCurrentLytStatus(false, CMN.LayoutStatus.Default);
                        }
                        i++;
                    }
                }
                else
                {
                    if (lytUIMngr.IsCurrentLytModified())
                    {
                        lytUIMngr.SetCurrentLytStatus(false, CMN.LayoutStatus.Default);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the layout logical path.
        /// </summary>
        /// <param name="mainWindowId">The main window id.</param>
        /// <param name="lytLogicalPath">The layout logical path.</param>
        public void SetLayoutLogicalPath(string mainWindowId, ref LYT.LYT_LogicalPath lytLogicalPath)
        {
            lytLogicalPath = LYT.LYT_LogicalPathBuilder.NormalizeLogicalPath(lytLogicalPath);
            if (Audio.HasInstance())
            {
                Audio.GetInstance().StopAllAudio();
            }
            GetMainWindow(mainWindowId).LayoutPath = lytLogicalPath;
        }

        /// <summary>
        /// Sets the play rate.
        /// </summary>
        /// <param name="curMainWindow">The current main window.</param>
        /// <param name="videoWindowId">The video window id.</param>
        /// <param name="speed">The playback speed.</param>
        public void SetPlayRate(MainWindow curMainWindow, int videoWindowId, ViewerAPI.PlaybackSpeed speed)
        {
            Grid srcViewGrid = (Grid)curMainWindow.LytUIMngr.SrcCurView.Content;
            for (int i = 0; i < srcViewGrid.Children.Count; i++)
            {
                if (srcViewGrid.Children[i] is VideoWindowFrameworkElement)
                {
                    VideoWindowFrameworkElement temp = (srcViewGrid.Children[i] as VideoWindowFrameworkElement);
                    if (temp.VideoWindowId == videoWindowId)
                    {
                        temp.PlayBackRate = ConvertPlaybackRate(speed);
                    }
                }
            }
        }

        /// <summary>
        /// Converts the playback rate type.
        /// </summary>
        /// <param name="speed">The playback speed.</param>
        /// <returns>The converted playback rate value.</returns>
        private VVM.PlaybackRate ConvertPlaybackRate(ViewerAPI.PlaybackSpeed speed)
        {
            VVM.PlaybackRate PlayRate = VVM.PlaybackRate.Normal;
            switch (speed)
            {
                case ViewerAPI.PlaybackSpeed.Backward10:
                    PlayRate = VVM.PlaybackRate.PlaybackRate_Neg10;
                    break;
                case ViewerAPI.PlaybackSpeed.Backward5:
                    PlayRate = VVM.PlaybackRate.PlaybackRate_Neg5;
                    break;
                case ViewerAPI.PlaybackSpeed.Backward2:
                    PlayRate = VVM.PlaybackRate.PlaybackRate_Neg2;
                    break;
                case ViewerAPI.PlaybackSpeed.Backward1:
                    PlayRate = VVM.PlaybackRate.PlaybackRate_Neg1;
                    break;
                case ViewerAPI.PlaybackSpeed.Normal:
                    PlayRate = VVM.PlaybackRate.Normal;
                    break;
                case ViewerAPI.PlaybackSpeed.Forward1:
                    PlayRate = VVM.PlaybackRate.Normal;
                    break;
                case ViewerAPI.PlaybackSpeed.Forward2:
                    PlayRate = VVM.PlaybackRate.PlaybackRate_2;
                    break;
                case ViewerAPI.PlaybackSpeed.Forward5:
                    PlayRate = VVM.PlaybackRate.PlaybackRate_5;
                    break;
                case ViewerAPI.PlaybackSpeed.Forward10:
                    PlayRate = VVM.PlaybackRate.PlaybackRate_10;
                    break;
                default:
                    PlayRate = VVM.PlaybackRate.Normal;
                    break;
            }
            return PlayRate;
        }

        /// <summary>
        /// Sets up the video window.
        /// </summary>
        /// <param name="camData">The camera data used to set up.</param>
        /// <param name="xPosition">The x position of video window.</param>
        /// <param name="yPosition">The y position of video window.</param>
        /// <returns>video window resource on success and null on failure.</returns>
        public LYT.LYT_VideoWindow SetUpVideoWindow(VCM.VCM_CameraData camData, Double xPosition, Double yPosition)
        {
            try
            {
                LYT.LYT_VideoWindow lytVideoWindow = new LYT.LYT_VideoWindow();
                if (null != camData)
                {
                    lytVideoWindow.CameraID = camData.CamId;
                    lytVideoWindow.SsgID = camData.GroupId;
                    CMN.Position mainWindowPos;
                    mainWindowPos.X = xPosition;
                    mainWindowPos.Y = yPosition;
                    lytVideoWindow.Position = mainWindowPos;
                    lytVideoWindow.Mode = CMN.VWMode.Playback;
                    lytVideoWindow.TimeCode = DateTime.Now;
                    lytVideoWindow.VideoFormat = VVM.VideoFormatType.MPEG4;
                    lytVideoWindow.Resolution = VVM.VWResolutionType.SQCIF;
                    string hostName = string.Empty;
                    int port = SSC.SSC_Config.DefaultPortNumber;
                    SSC.SSC_SSGCommMngr.GetInstance().GetSSGHostAndPort(lytVideoWindow.SsgID, ref hostName, ref port);
                    lytVideoWindow.SsgName = SSC.SSC_SSGCommMngr.GetInstance().GetSSGName(lytVideoWindow.SsgID);
                    lytVideoWindow.HostName = hostName;
                    lytVideoWindow.Port = port;
                }
                return lytVideoWindow;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Moves to a specific timeline for playback of a video window.
        /// </summary>
        /// <param name="mainWindow">The main window.</param>
        /// <param name="videoWindowId">The video window id.</param>
        /// <param name="jumpToTime">The time to start playback.</param>
        /// <param name="speed">The playback speed.</param>
        public void StartPlayback(MainWindow mainWindow, int videoWindowId, DateTime jumpToTime, ViewerAPI.PlaybackSpeed speed)
        {
            DateTime adjustedDaylightTime = TimeZone.CurrentTimeZone.GetDaylightChanges(jumpToTime.Year).Start;
            TimeSpan daylightTimeDiff = TimeZone.CurrentTimeZone.GetDaylightChanges(jumpToTime.Year).Delta;
            if (adjustedDaylightTime <= jumpToTime && jumpToTime < adjustedDaylightTime.Add(daylightTimeDiff))
            {
                jumpToTime = jumpToTime.Add(-daylightTimeDiff);
            }

            SetPlayRate(mainWindow, videoWindowId, speed);
            mainWindow.TimelineUI.MoveTimelineToDateTime(jumpToTime);
        }

        /// <summary>
        /// Jumps to a specific timeline for playback of a video window.
        /// </summary>
        /// <param name="mainWindowId">The main window id.</param>
        /// <param name="tabId">The tab id.</param>
        /// <param name="storageServerGroupName">The storage server group name.</param>
        /// <param name="videoWindowId">The video window id.</param>
        /// <param name="jumpToTime">The time to start playback.</param>
        /// <param name="speed">The playback speed.</param>
        /// <param name="IsToActivatedTab">If true, only target the active tab. If false, target the specified tab.</param>
        /// <returns>Returns a kind of ErrorCode. 0 indicates success, otherwise indicates failure.</returns>
        public int StartPlaybackVideo(string mainWindowId, int tabId, string storageServerGroupName, int videoWindowId, DateTime jumpToTime, ViewerAPI.PlaybackSpeed speed, bool IsToActivatedTab)
        {
            InitializeErrorHandlers();
            string ssgId = GetStorageServerGroupId(storageServerGroupName);
            if (String.IsNullOrEmpty(ssgId))
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }

            MainWindow mainWindow = null;
            LayoutUIMngr lytUIMngr = null;
            if (IsToActivatedTab)
            {
                mainWindow = ViewerUIUtilities.GetCurMainWindow();
                lytUIMngr = mainWindow.LytUIMngr;
                mainWindowId = mainWindow.MainWindowId;
                tabId = lytUIMngr.GetCurrentIndex();
            }
            else
            {
                int error = m_ErrorHandler.HasMainWindowAndTabIdError(mainWindowId, tabId, ref mainWindow, ref lytUIMngr);
                if (error != (int)ErrorCode.NoError)
                {
                    return error;
                }
            }

            // Check TargetVideoWindowNotFound error.
            VideoWindowFrameworkElement targetVWFrameworkElement = GetVideoWindowFrameworkElement(lytUIMngr, tabId, videoWindowId);
            if (targetVWFrameworkElement == null)
            {
                return (int)ViewerAPI.ErrorCode.TargetVideoWindowNotFound;
            }

            //Check if the given video window is from the same ssg.
            if (!String.Equals(targetVWFrameworkElement.SsgId, ssgId))
            {
                return (int)ViewerAPI.ErrorCode.InvalidCommand;
            }
            #region [Step1]
            // Check OperationNotAllowedDueToModalDialog
            if (m_ErrorHandler.HasModalDialogError())
            {
                return (int)ViewerAPI.ErrorCode.OperationNotAllowedDueToModalDialog;
            }
            #endregion
            #region [Step2]
            ActivateTargetTab(ref mainWindow, tabId);

            // Checks if there is a sequence layout
            if (lytUIMngr.GetCurItemType() == (int)CMN.LayoutItemType.Sequence)
            {
                // Pause the layout sequences.
                lytUIMngr.PauseCurrentLytSeq();
            }
            #endregion
            #region [Step3]
            lytUIMngr.DeselectAllVW(lytUIMngr.SrcCurView);
            #endregion
            #region [Step4]
            if (!SelectVideoWindow(mainWindow, videoWindowId))
            {
                return (int)ViewerAPI.ErrorCode.FailInternal;
            }

            StartPlayback(mainWindow, videoWindowId, jumpToTime, speed);
            lytUIMngr.SrcCurView.BringVWToFront(targetVWFrameworkElement);
            #endregion
            if (m_ErrorHandler.HasPermissionErrorForCamera(ssgId, targetVWFrameworkElement.CamId, VCM.VCM_PermissionType.PlaybackVideo))
            {
                return (int)ViewerAPI.ErrorCode.FailPermissionDenied;
            }
            return (int)ViewerAPI.ErrorCode.NoError;
        }
        #endregion
    }
}
