/*
 * Keeps an in-memory list of camera thumbnails, one per camera and server, and fills it either
 * from thumbnail data stored on the server or from a single live image grabbed from the camera.
 * Camera updates from the configuration manager reach OnCameraUpdate, which calls GetThumbnail;
 * that starts one background thread on its first call and queues a request under a lock, skipping
 * cameras already queued or processed. The thread dequeues each request and either asks the video
 * manager for a live image, which comes back through OnSingleImage and is written to the server as
 * a 160-pixel-wide bitmap, or reads stored data and adds it through AddToLocalList on the
 * dispatcher thread. Listeners hear of changes through multicast callbacks and per-camera view
 * delegates. Dispose stops the thread by clearing its flag and signalling and closing the wake-up
 * event.
 */
using System; 
using System.Collections.ObjectModel; 
using System.Collections.Generic; 
using System.Linq; 
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Xml;
using System.IO;

namespace Viewer
{
    /// <summary>
    /// One acquisition request for one server, naming either a single camera in CamId or several in
    /// CamIdList; IsCamNewlyAdded chooses a live grab over loading stored data.
    /// </summary>
    public struct ThumbRequestInfo
    {
        string m_ssgId;
        string m_camId;
        Collection<string> m_camIdList;
        bool m_isCamNewlyAdded;

        public string SsgId
        {
            get { return m_ssgId; }
            set { m_ssgId = value; }
        }
        public string CamId
        {
            get { return m_camId; }
            set { m_camId = value; }
        }

        public Collection<string> CamIdList
        {
            get
            {
                return m_camIdList;
            }
        }

        /// <summary>
        /// The stored reference ends up being the caller's collection itself, so later edits to
        /// that collection show through CamIdList.
        /// </summary>
        public void SetCamIdList(Collection<string> newCollection)
        {
            m_camIdList = new Collection<string>();
            m_camIdList = newCollection;
        }

        public bool IsCamNewlyAdded
        {
            get { return m_isCamNewlyAdded; }
            set { m_isCamNewlyAdded = value; }
        }
    }
    public sealed class ThumbnailMngr : IDisposable
    {
        /// <summary>
        /// Used as the module name when ViewThumbnailCallback logs a failure.
        /// </summary>
        private const string __MODULE_NAME__ = "VR Main";
        //static instance of this class
        private static ThumbnailMngr m_instance = null;

        //thumbnail list for maintaining the thumbnails associated with cameras
        private static List<CameraThumbnail> m_cameraThumbnails = null;

        /// <summary>
        /// Bound to the application dispatcher; its OnSingleJPEGCallback is pointed at
        /// OnSingleImage, so images requested through AddThumbnail, and frames pushed by
        /// UpdateThumbnail, arrive there.
        /// </summary>
        private VVM.VVM_CameraCallback m_cameraCallback = null;

        // For changes when camera is not viewed in grid , Properties Dialog
        private UpdateReceived m_updateThumbnailDelegate = null;

        // For Events from outside of Video Viewer
        private UpdateReceived m_registeredDelegates = null;

        /// <summary>
        /// Guards the request queue and the processed-request collection, which are touched by
        /// GetThumbnail callers, RemoveThumbnail, Dispose and the worker thread.
        /// </summary>
        private object m_thumbnailAcquisitionLock;
        /// <summary>
        /// Created once during initialization and started on the first GetThumbnail call.
        /// </summary>
        private Thread m_thumbnailAcquisitionThread;
        /// <summary>
        /// Pending requests in arrival order, consumed one at a time by
        /// ThumbnailAcquisitionThreadProc.
        /// </summary>
        private Queue<ThumbRequestInfo> m_thumbnailRequestInfoQueue;
        /// <summary>
        /// Requests the worker has already taken; entries leave only through RemoveThumbnail for a
        /// matching camera or through Dispose, so until then DoesRequestExist keeps rejecting new
        /// requests for those cameras.
        /// </summary>
        private Collection<ThumbRequestInfo> m_thumbnailProcessedRequest;
        /// <summary>
        /// Loop condition of the worker thread; volatile so the worker sees the false written by
        /// Dispose.
        /// </summary>
        private volatile bool m_isThumbnailAcquisitionThreadRunning;
        /// <summary>
        /// Set by Dispose; once true, OnCameraUpdate ignores further updates.
        /// </summary>
        private volatile bool m_isDisposed;
        /// <summary>
        /// Per-camera view callbacks keyed by the string camId + ssgId; only the first delegate
        /// registered for a key is kept.
        /// </summary>
        private Dictionary<string, ViewThumbnailDelegate> m_thumbnailDelegatesDictionary;

        public delegate void AddActivityLogCallback(string ssgName, string activityType, string msg);
        /// <summary>
        /// Holds at most one callback; RegisterActivityLogs replaces it and UnregisterActivityLogs
        /// clears it.
        /// </summary>
        private AddActivityLogCallback AddActivityLog;
        /// <summary>
        /// Auto-reset event set on every enqueue and once more by Dispose; it wakes the worker when
        /// the queue was empty.
        /// </summary>
        private AutoResetEvent m_enqueueEvent;

        /// <summary>
        /// Signature of the change notifications sent by UpdateCallBack.
        /// </summary>
        public delegate void UpdateReceived(string groupId, string camId);

        /// <summary>
        /// Signature of the per-camera callbacks that receive a freshly loaded image on the UI
        /// dispatcher.
        /// </summary>
        public delegate void ViewThumbnailDelegate(string groupId, string camId, System.Windows.Media.ImageSource source);


        #region Constructor

        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        ThumbnailMngr()
        {
            InitializeFunctionalComponents();
        }

        /// <summary>
        /// Initializes all the included functional components.
        /// This function is called by the private constructor.
        /// </summary>
        private void InitializeFunctionalComponents()
        {
            m_cameraThumbnails = new List<CameraThumbnail>();
            // Registers OnCameraUpdate with the configuration manager, so camera status,
            // configuration and delete updates drive acquisition and removal here.
            VCM.VCM_ConfigMngr.GetInstance().RegisterForCamera(new VCM.CameraUpdateCallback(this.OnCameraUpdate));
            // Requires Application.Current to exist when the first instance is created.
            m_cameraCallback = new VVM.VVM_CameraCallback(Application.Current.Dispatcher);

            m_cameraCallback.OnSingleJPEGCallback = new VVM.OnSingleJPEGCallback(this.OnSingleImage);
            m_isThumbnailAcquisitionThreadRunning = false;
            m_thumbnailAcquisitionLock = new object();
            m_enqueueEvent = new AutoResetEvent(false);
            m_thumbnailRequestInfoQueue = new Queue<ThumbRequestInfo>();
            m_thumbnailProcessedRequest = new Collection<ThumbRequestInfo>();
            // Created but not started; GetThumbnail starts it.
            m_thumbnailAcquisitionThread = new Thread(new ThreadStart(ThumbnailAcquisitionThreadProc));
            m_thumbnailDelegatesDictionary = new Dictionary<string, ViewThumbnailDelegate>();
        }

        #endregion

        #region Group management public methods

        /// <summary>
        /// Creates the instance on the first call and returns that same object until
        /// ReleaseInstance clears it.
        /// </summary>
        public static ThumbnailMngr GetInstance()
        {
            if (m_instance == null)
                m_instance = new ThumbnailMngr();

            return m_instance;
        }

        /// <summary>
        /// Empties and drops the static thumbnail list, then disposes the instance and clears the
        /// reference, so the next GetInstance builds a fresh manager with a new list.
        /// </summary>
        public static void ReleaseInstance()
        {
            if (m_instance != null)
            {
                if (m_cameraThumbnails != null)
                {
                    for (int i = 0; i < m_cameraThumbnails.Count; i++)
                    {
                        m_cameraThumbnails[i] = null;
                    }
                    m_cameraThumbnails.Clear();                
                }
                m_cameraThumbnails = null;
                m_instance.Dispose();
                m_instance = null;
            }
        }

        /// <summary>
        /// Stores a single dialog callback; UpdateCallBack invokes it for the next change and then
        /// clears it.
        /// </summary>
        public void SetUpdateDialogCallBack(UpdateReceived updateReceived)
        {
            m_updateThumbnailDelegate = updateReceived;
        }

        /// <summary>
        /// Combines into a multicast delegate, so a handler added twice is called twice per change;
        /// UnregisterCallBacks removes one occurrence.
        /// </summary>
        public void RegisterCallBacks(UpdateReceived updateReceived)
        {
            m_registeredDelegates = m_registeredDelegates + updateReceived;
        }

        public void UnregisterCallBacks(UpdateReceived updateReceived)
        {
            m_registeredDelegates = m_registeredDelegates - updateReceived;
        }

        public void RegisterActivityLogs(AddActivityLogCallback callback)
        {
            AddActivityLog = callback;
        }

        public void UnregisterActivityLogs()
        {
            AddActivityLog = null;
        }

        /// <summary>
        /// Calls the dialog callback, then every registered handler, and finally clears the dialog
        /// callback so it fires for one change only.
        /// </summary>
        private void UpdateCallBack(string groupId, string camId)
        {
            if (m_updateThumbnailDelegate != null)
            {
                m_updateThumbnailDelegate(groupId, camId);
            }

            if (m_registeredDelegates != null)
            {
                m_registeredDelegates(groupId, camId);
            }

            m_updateThumbnailDelegate = null;
        }

        /// <summary>
        /// Ignores empty ids and keys already present, so a second delegate for the same camera
        /// does not replace the first.
        /// </summary>
        public void RegisterViewThumbnailCallBacks(string ssgId, string camId, ViewThumbnailDelegate viewThumbnail)
        {
            if (!String.IsNullOrEmpty(ssgId) && !String.IsNullOrEmpty(camId))
            {
                // The key is a plain concatenation: camId "1" with ssgId "23" and camId "12" with
                // ssgId "3" both give "123".
                if (!m_thumbnailDelegatesDictionary.ContainsKey(camId + ssgId))
                {
                    m_thumbnailDelegatesDictionary.Add(camId + ssgId, viewThumbnail);
                }
            }
        }

        /// <summary>
        /// Parameters come in camId, ssgId order here; the entry for the key is removed whatever
        /// delegate is passed, since viewThumbnail is not compared.
        /// </summary>
        public void UnregisterViewThumbnailCallBacks(string camId, string ssgId, ViewThumbnailDelegate viewThumbnail)
        {
            if (!String.IsNullOrEmpty(ssgId) && !String.IsNullOrEmpty(camId))
            {
                if (m_thumbnailDelegatesDictionary.ContainsKey(camId + ssgId))
                {
                    m_thumbnailDelegatesDictionary.Remove(camId + ssgId);
                }
            }
        }

        /// <summary>
        /// Looks up the delegate for this camera and posts it to the UI dispatcher with
        /// BeginInvoke, so it can be reached from the worker thread without blocking; exceptions
        /// are logged and not rethrown.
        /// </summary>
        private void ViewThumbnailCallback(string groupId, string camId, System.Windows.Media.ImageSource source)
        {
            //CameraProperties is moved to main thread
            try
            {
                ViewThumbnailDelegate remDelegate;
                if (m_thumbnailDelegatesDictionary.Count > 0)
                {
                    if (m_thumbnailDelegatesDictionary.TryGetValue(camId+groupId, out remDelegate))
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, remDelegate, groupId, camId, source);
                    }
                }
            }
            catch (Exception e)
            {
                VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.Error, __MODULE_NAME__, "ViewThumbnailCallback[" + groupId + ", " + camId + "]:Failed " + e.Message + " " + e.StackTrace);
            }
        }
        #endregion

        #region VCM callbacks
        /// <summary>
        /// Turns configuration-manager camera updates into thumbnail requests or removals; ignored
        /// after Dispose, for an empty group id or a null list.
        /// </summary>
        private void OnCameraUpdate(string groupId, Collection<string> camIdList, VCM.VCM_UpdateType type, bool isCameraAdded)
        {
            if (!m_isDisposed && !String.IsNullOrEmpty(groupId) && camIdList != null)
            {
                switch (type)
                {
                    // For a status change, cameras with no stored thumbnail on the server are
                    // queued one by one as newly added (live grab), while those that have one are
                    // batched with the caller's isCameraAdded flag. Example: camIdList {A, B} and
                    // stored names {A} queue B alone as newly added, then {A} as one batch.
                    case VCM.VCM_UpdateType.StatusChange:
                        OPQ.IdNamePair[] opaques = null;
                        OPQ.OPQ_OpaqueDataMngr.GetInstance().ListOpaqueData(groupId, OPQ.OpqDataType.OPQ_DATA_TYPE_THUMBNAIL, ref opaques);

                        // No stored thumbnails at all, so the whole list is requested as a live
                        // grab.
                        if ((opaques == null) || (0 == opaques.Length))
                        {
                            GetThumbnail(groupId, string.Empty, camIdList, true);
                        }
                        else
                        {
                            Collection<string> newCamList = new Collection<string>();
                            int i;
                            foreach (string camId in camIdList)
                            {
                                for (i = 0; i < opaques.Length; i++)
                                {
                                    // Matches the camera id against the opaque entry's name with
                                    // ordinal, case-sensitive comparison.
                                    if (string.Equals(opaques[i].OpaqueName, camId)) break;
                                }

                                // The inner loop ran past the end, meaning no stored thumbnail
                                // carries this camera's name.
                                if (i == opaques.Length)
                                {
                                    GetThumbnail(groupId, camId, null, true);
                                }
                                else
                                {
                                    newCamList.Add(camId);
                                }
                            }

                            if (newCamList.Count > 0)
                                GetThumbnail(groupId, string.Empty, newCamList, isCameraAdded);
                        }
                        break;
                    // Requeues the whole list; DoesRequestExist later drops cameras already queued
                    // or processed.
                    case VCM.VCM_UpdateType.CameraConfig:
                        GetThumbnail(groupId, string.Empty, camIdList, isCameraAdded);
                        break;
                    // Deletes each camera's cached thumbnail; cameras not in the list are skipped
                    // by RemoveThumbnail.
                    case VCM.VCM_UpdateType.DeleteCamera:
                        for (int j = 0; j < camIdList.Count; j++)
                        {
                            RemoveThumbnail(groupId, camIdList[j]);
                        }
                        break;
                }
            }
        }
        #endregion

        #region VVM Methods
        /// <summary>
        /// Leaves source unchanged when either id is empty or no cached entry matches the pair.
        /// </summary>
        public void GetStoredThumbnailImage(string ssgId, string camId, ref ImageSource source)
        {
            if (!String.IsNullOrEmpty(camId) && !String.IsNullOrEmpty(ssgId))
            {
                CameraThumbnail cameraThumbnail = null;                            
                int i = SearchForThumbnail(ssgId, camId, out cameraThumbnail);  
                if (cameraThumbnail != null && i >= 0)
                {
                    source = cameraThumbnail.ThumbnailImage;
                }
            }
        }

        /// <summary>True when the camera's thumbnail is already held; source then receives it.</summary>
        public bool IsThumbnailLoaded(string ssgId, string camId, ref ImageSource source)
        {
            // A local receives the lookup, so on a miss the caller's source stays as it was.
            ImageSource stored = null;
            GetStoredThumbnailImage(ssgId, camId, ref stored);
            if (stored == null)
            {
                return false;
            }

            source = stored;
            return true;
        }

        /// <summary>
        /// Newly added cameras are grabbed live from the camera; everything else is
        /// loaded from the server's stored opaque data.
        /// </summary>
        public void GetThumbnailImageAsync(ThumbRequestInfo thumbReqInfo)
        {
            // Runs on the worker thread for each dequeued request.
            if (thumbReqInfo.IsCamNewlyAdded)
            {
                GetThumbnailFromCamera(thumbReqInfo);
            }
            else
            {
                GetThumbnailFromSSG(thumbReqInfo);
            }
        }

        /// <summary>
        /// More than one id goes to the batched load; with one id or none, the first list entry is
        /// used, falling back to CamId. Example: list {A} loads A alone; a null list loads CamId.
        /// </summary>
        private bool GetThumbnailFromSSG(ThumbRequestInfo thumbReqInfo)
        {
            string camId = thumbReqInfo.CamId;
            string ssgId = thumbReqInfo.SsgId;
            Collection<string> camIdList = thumbReqInfo.CamIdList;
            bool retVal = false;
            if(camIdList != null && camIdList.Count > 1) 
            {
                retVal = LoadThumbnailsFromSSG(ssgId, camIdList);
            }
            else
            {
                string cameraId = string.Empty;
                if (camIdList != null && camIdList.Count != 0)
                {
                    cameraId = camIdList[0];
                }
                else
                {
                    cameraId = camId;
                }

                retVal = LoadThumbnailsFromSSGSingle(ssgId, cameraId);
            }
            return retVal;
        }

        /// <summary>
        /// Issues one GetSingleImage per camera; the image does not come back here but later
        /// through OnSingleImage.
        /// </summary>
        private void GetThumbnailFromCamera(ThumbRequestInfo thumbReqInfo)
        {
            string camId = thumbReqInfo.CamId;
            string ssgId = thumbReqInfo.SsgId;
            Collection<string> camIdList = thumbReqInfo.CamIdList;
            if (camIdList != null && camIdList.Count > 1)
            {
                foreach (string cameraId in camIdList)
                {
                    AddThumbnail(ssgId, cameraId);
                }
            }
            else
            {
                string cameraId = string.Empty; ;
                if (camIdList != null && camIdList.Count != 0)
                {
                    cameraId = camIdList[0];
                }
                else
                {
                    cameraId = camId;
                }

                AddThumbnail(ssgId, cameraId);
            }
        }

        /// <summary>
        /// Public entry for queuing thumbnail work for one camera or a list.
        /// </summary>
        public void GetThumbnail(string serverId, string camId, Collection<string> camIdList, bool isNewlyAdded)
        {
            //Thread with infinite loop is started through the first call. This thread is exited when
            //the bool flag m_isThumbnailAcquisitionThreadRunning is marked as false
            if (!m_isThumbnailAcquisitionThreadRunning)
            {
                // The flag is set before Start so the worker's loop condition already holds when
                // the thread begins.
                m_isThumbnailAcquisitionThreadRunning = true;
                m_thumbnailAcquisitionThread.Start();
            }
            AddRequestToAcquireThumbnail(serverId, camId, camIdList, isNewlyAdded);    
        }

        /// <summary>
        /// Lists the server's stored thumbnails, takes each entry whose name equals camId, fetches
        /// its data, decodes it, caches it and notifies the camera's view delegate; returns true at
        /// the first successful fetch, keeps scanning if a fetch fails, and returns false when
        /// nothing loads.
        /// </summary>
        private bool LoadThumbnailsFromSSGSingle(string ssgId, string camId)
        {
            string cameraId = string.Empty;
            int version = 0;
            MemoryStream memStream = null;
            if (!String.IsNullOrEmpty(ssgId) && !String.IsNullOrEmpty(camId))
            {
                OPQ.IdNamePair[] opaques = null;
                OPQ.OPQ_OpaqueDataMngr.GetInstance().ListOpaqueData(ssgId, OPQ.OpqDataType.OPQ_DATA_TYPE_THUMBNAIL, ref opaques);

                if (opaques != null)
                {
                    cameraId = camId;
                    for (int i = 0; i < opaques.Length; i++)
                    {
                        if ((cameraId.CompareTo(opaques[i].OpaqueName) == 0))
                        {
                            // GetOpaqueThumbnailData may overwrite cameraId with the attachment
                            // name, but the cached entry and the callback use the original camId.
                            if (GetOpaqueThumbnailData(ssgId, opaques[i].OpaqueId, ref cameraId, ref version, ref memStream))
                            {
                                CameraThumbnail cameraThumbnail = new CameraThumbnail(camId, ssgId, opaques[i].OpaqueId, version, ConvertToImageSource(memStream));
                                AddToLocalList(camId, ssgId, cameraThumbnail);
                                ViewThumbnailCallback(ssgId, camId, cameraThumbnail.ThumbnailImage);
                                return true;
                            }
                        }
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Batch version of LoadThumbnailsFromSSGSingle: maps every camera to its stored opaque id
        /// by name, fetches all of them in one call, then caches and notifies per camera. The
        /// arrays are positional, so index i of cameraId, opaqueId, version and memStream describe
        /// the same camera; a camera with no stored entry keeps opaqueId 0.
        /// </summary>
        private bool LoadThumbnailsFromSSG(string serverId, Collection<string> camIdList)
        {
            string[] cameraId = new string[camIdList.Count];
            int[] version = new int[camIdList.Count];
            MemoryStream[] memStream = null;
            if (camIdList != null && !String.IsNullOrEmpty(serverId))
            {
                OPQ.IdNamePair[] opaques = null;
                OPQ.OPQ_OpaqueDataMngr.GetInstance().ListOpaqueData(serverId, OPQ.OpqDataType.OPQ_DATA_TYPE_THUMBNAIL, ref opaques);
                int[] opaqueId = new int[camIdList.Count];

                if (opaques != null)
                {

                    // Copies the ids into the array that the batch fetch later fills with the
                    // returned attachment names.
                    camIdList.CopyTo(cameraId, 0);
                    for (int i = 0; i < cameraId.Length; i++)
                    {
                        for (int j = 0; j < opaques.Length; j++)
                        {
                            if ((string.Equals(cameraId[i], opaques[j].OpaqueName)))
                            {
                                opaqueId[i] = opaques[j].OpaqueId;
                                break;
                            }
                        }
                    }

                    // On success memStream holds one stream per requested id and version the
                    // stored version of each.
                    if ((opaqueId != null) && GetMultipleOpaqueThumbnailData(serverId, opaqueId, ref cameraId, ref version, ref memStream))
                    {
                        System.Windows.Media.ImageSource imageSource = null;
                        for (int i = 0; i < cameraId.Length; i++)
                        {
                            imageSource = ConvertToImageSource(memStream[i]);

                            CameraThumbnail cameraThumbnail = new CameraThumbnail(cameraId[i], serverId, opaqueId[i], version[i], imageSource);
                            AddToLocalList(cameraId[i], serverId, cameraThumbnail);
                            ViewThumbnailCallback(serverId, cameraId[i], imageSource);
                        }
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Inserts or replaces the cached entry for a camera and server. Calls from a non-UI thread
        /// are re-run on the dispatcher with a blocking Invoke, so the worker waits until the list
        /// is changed; when Application.Current is null it runs on the calling thread.
        /// </summary>
        private void AddToLocalList(string cameraId, string serverId, CameraThumbnail cameraThumbnail)
        {
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => AddToLocalList(cameraId, serverId, cameraThumbnail)));
                return;
            }
            if (cameraThumbnail != null && m_cameraThumbnails != null)
            {
                int i;
                for (i = 0; i < m_cameraThumbnails.Count; i++)
                {
                    if ((m_cameraThumbnails[i].CameraId == cameraId) && (m_cameraThumbnails[i].ServerId == serverId))
                        break;
                }

                // A match was found before the end; it is removed so the new entry does not
                // duplicate it, and the replacement goes to the end of the list.
                if (i != m_cameraThumbnails.Count)
                {
                    m_cameraThumbnails.RemoveAt(i);
                }
                m_cameraThumbnails.Add(cameraThumbnail);
            }
        }

        /// <summary>
        /// Decodes an encoded image stream into its first frame; returns null for a null stream.
        /// </summary>
        private System.Windows.Media.ImageSource ConvertToImageSource(MemoryStream memoryStream)
        {
            if (memoryStream != null)
            {
                System.Windows.Media.Imaging.BitmapDecoder decoder;
                // Rewinds first, because a stream that has just been written, as
                // ConvertToMemoryStream returns it, is positioned at its end.
                memoryStream.Seek(0, SeekOrigin.Begin);
                decoder = System.Windows.Media.Imaging.BitmapDecoder.Create(
                     memoryStream,
                     System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat,
                     System.Windows.Media.Imaging.BitmapCacheOption.Default);                

                return decoder.Frames[0];
            }
            return null;
        }

        /// <summary>
        /// Asks the video manager for one image through m_cameraCallback; nothing is requested for
        /// an empty camId, and the result arrives asynchronously in OnSingleImage.
        /// </summary>
        private bool AddThumbnail(string serverId, string camId)
        {
            bool opStatus = false;
            if (!String.IsNullOrEmpty(camId))
            {
                opStatus = VVM.VVM_VideoMngr.GetInstance().GetSingleImage(serverId, camId, m_cameraCallback);
            }
            return opStatus;
        }

        /// <summary>
        /// Pulls one frame from the camera's stream and feeds it straight into the live-image
        /// callback on the calling thread, stamped with the current time, so OnSingleImage stores
        /// it exactly as it would a grabbed image.
        /// </summary>
        public bool UpdateThumbnail(string serverId, string cameraId)
        {
            if (!String.IsNullOrEmpty(cameraId) && !String.IsNullOrEmpty(serverId))
            {
                System.Windows.Media.Imaging.BitmapSource bitMapSource = null;
                if (VVM.VVM_VideoMngr.GetInstance().GetSingleImageFromStream(serverId, cameraId, "-1", ref bitMapSource))
                {
                    m_cameraCallback.OnSingleJPEGCallback(serverId, cameraId, bitMapSource, DateTime.Now);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes a cached thumbnail and returns true only when one was cached for the pair;
        /// returns false for empty ids or no entry.
        /// </summary>
        public bool RemoveThumbnail(string serverId, string cameraId)
        {
            if (!String.IsNullOrEmpty(cameraId) && !String.IsNullOrEmpty(serverId))
            {
                CameraThumbnail cameraThumbnail = null;
                int i = -1;
                int itemToBeRemoved = -1;
                i = SearchForThumbnail(serverId, cameraId, out cameraThumbnail);
                if (cameraThumbnail != null && i >= 0)
                {
                    // The server copy is deleted only when the configuration manager's flag is
                    // set, and the flag is reset only if that delete succeeds.
                    if (VCM.VCM_ConfigMngr.GetInstance().IsRemoveCameraSender)
                    {
                        if (RemoveOpaqueThumbnailData(serverId, cameraThumbnail.OpaqueId))
                        {
                            VCM.VCM_ConfigMngr.GetInstance().IsRemoveCameraSender = false;
                        }
                    }

                    // Locked because the worker thread adds to the processed collection.
                    lock (m_thumbnailAcquisitionLock)
                    {
                        for (int j = 0; j < m_thumbnailProcessedRequest.Count; j++)
                        {
                            // Only the first matching record is removed. When it is a batch
                            // record, all its cameras become requestable again, since
                            // CompareThumbnailRequest matches any member of the list.
                            ThumbRequestInfo reqInfo = m_thumbnailProcessedRequest[j];
                            if (CompareThumbnailRequest(reqInfo, serverId, cameraId))
                            {
                                itemToBeRemoved = j;
                                break;
                            }
                        }

                        if (itemToBeRemoved != -1)
                        {
                            m_thumbnailProcessedRequest.RemoveAt(itemToBeRemoved);
                        }
                    }
                    if (i != -1)
                    {
                        m_cameraThumbnails.RemoveAt(i);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear search by camera and server with string equality; returns the index and entry of
        /// the first match, or -1 and null when the list is null or has no match.
        /// </summary>
        private int SearchForThumbnail(string serverId, string cameraId, out CameraThumbnail item)
        {
            if (m_cameraThumbnails != null)
            {
                for (int i = 0; i < m_cameraThumbnails.Count; i++)
                {
                    if ((m_cameraThumbnails[i].CameraId == cameraId) && (m_cameraThumbnails[i].ServerId == serverId))
                    {
                        item = m_cameraThumbnails[i];
                        return i;
                    }
                }

            }
            item = null;
            return -1;
        }
        #endregion

        #region Opaque Data Methods
        /// <summary>
        /// Creates a new server-side thumbnail entry named after the camera; on success id and
        /// version receive the values the server assigned.
        /// </summary>
        private bool AddOpaqueThumbnailData(string serverId, string name, MemoryStream thumbnail, ref int id, ref int version)
        {
            Collection<OPQ.OpqDataAttachment> opqAttachments = null;
            // With a null stream or empty name no attachment is built and opqAttachments stays
            // null when passed on.
            AddToOpqAttachments(thumbnail, name, ref opqAttachments);
            if (OPQ.OPQ_OpaqueDataMngr.GetInstance().AddOpaqueData(serverId, name, OPQ.OpqDataType.OPQ_DATA_TYPE_THUMBNAIL, opqAttachments, ref id, ref version))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Overwrites the existing server entry id; version is passed by reference to receive the
        /// new value.
        /// </summary>
        private bool ModifyOpaqueThumbnailData(string serverId, string name, MemoryStream thumbnail, int id, ref int version)
        {
            Collection<OPQ.OpqDataAttachment> opqAttachments = null;
            AddToOpqAttachments(thumbnail, name, ref opqAttachments);
            if (OPQ.OPQ_OpaqueDataMngr.GetInstance().ModifyOpaqueData(serverId, name, OPQ.OpqDataType.OPQ_DATA_TYPE_THUMBNAIL, opqAttachments, id, ref version))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads one stored entry and returns only its first attachment, replacing name with that
        /// attachment's name; false when the read fails or there are no attachments.
        /// </summary>
        private bool GetOpaqueThumbnailData(string serverId, int id, ref string name, ref int version, ref MemoryStream thumbnail)
        {
            Collection<OPQ.OpqDataAttachment> opaqueAttachments;
            opaqueAttachments = new Collection<OPQ.OpqDataAttachment>();
            if (OPQ.OPQ_OpaqueDataMngr.GetInstance().GetOpaqueData(serverId, id, ref name, ref version, ref opaqueAttachments))
            {
                if (opaqueAttachments.Count > 0)
                {
                    name = opaqueAttachments[0].Name;
                    thumbnail = opaqueAttachments[0].StreamData;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads several entries in one call and pairs attachment i with name i for every index of
        /// name; thumbnail is sized to the number of ids.
        /// </summary>
        private bool GetMultipleOpaqueThumbnailData(string serverId, int[] id, ref string[] name, ref int[] version, ref MemoryStream[] thumbnail)
        {
            Collection<OPQ.OpqDataAttachment> opaqueAttachments;
            opaqueAttachments = new Collection<OPQ.OpqDataAttachment>();
            if (OPQ.OPQ_OpaqueDataMngr.GetInstance().GetMultipleOpaqueData(serverId, id, ref name, ref version, ref opaqueAttachments))
            {
                thumbnail = new MemoryStream[id.Length];
                for (int i = 0; i < name.Length; i++)
                {
                    name[i] = opaqueAttachments[i].Name;
                    thumbnail[i] = opaqueAttachments[i].StreamData;
                }

                return true;
            }

            return false;
                      
        }

        private bool RemoveOpaqueThumbnailData(string serverId, int id)
        {
            if (OPQ.OPQ_OpaqueDataMngr.GetInstance().RemoveOpaqueData(serverId, id))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates the collection on first use, then appends one attachment carrying the stream
        /// under the given name.
        /// </summary>
        private void AddToOpqAttachments(MemoryStream mstream, string name, ref Collection<OPQ.OpqDataAttachment> files)
        {
            if ((null != mstream) && !String.IsNullOrEmpty(name))
            {
                if (files == null)
                {
                    files = new Collection<OPQ.OpqDataAttachment>();
                }

                OPQ.OpqDataAttachment attachment;
                attachment = new OPQ.OpqDataAttachment();
                attachment.Name = name;
                attachment.StreamData = mstream;

                files.Add(attachment);
            }
        }

        /// <summary>
        /// Scales an image to 160 pixels wide while keeping its aspect ratio, then encodes it as a
        /// bitmap in a new memory stream; returns null for a null image or if encoding throws. The
        /// stream is left positioned at its end.
        /// </summary>
        private MemoryStream ConvertToMemoryStream(ImageSource imageSource)
        {
            if (imageSource != null)
            {
                // Fallback height for an image whose width or height is not positive.
                double height = 120;
                if (imageSource.Width > 0 && imageSource.Height > 0)
                {
                    // Example: 640×480 gives ratio 1.333 and height 120; 1280×720 gives ratio
                    // 1.778 and height 90.
                    double ratio = imageSource.Width / imageSource.Height;
                    height = 160 / ratio;
                }

                Rect rect = new Rect(0, 0, 160, height);

                System.Windows.Media.DrawingVisual drawingVisual = new System.Windows.Media.DrawingVisual();

                using (System.Windows.Media.DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    drawingContext.DrawImage(imageSource, rect);
                }

                // Casting truncates: 1366×768 gives height 89.96, so the bitmap is 89 pixels high.
                RenderTargetBitmap rtb = new RenderTargetBitmap(160, (int)height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);

                rtb.Render(drawingVisual);

                MemoryStream memoryStream = null;

                try
                {
                    BmpBitmapEncoder pngBitmapEncoder;
                    pngBitmapEncoder = new BmpBitmapEncoder();
                    pngBitmapEncoder.Frames.Add(BitmapFrame.Create(rtb));

                    memoryStream = new MemoryStream();

                    if (memoryStream != null)
                    {
                        pngBitmapEncoder.Save(memoryStream);
                        return memoryStream;
                    }
                }

                catch
                {
                    return null;
                }
            }
            return null;
        }

        #endregion

        #region Methods to listen for thumbnail changes and apply

        /// <summary>
        /// Changes the thumbnail associated with a particular camera
        /// </summary>
        /// <param name="serverId">reference to the server object</param>
        /// <param name="cameraId">id of the camera whose thumbnail has to change</param>
        /// <param name="imageSource">BitmapImage of the camera thumbnail which has to be changed</param>
        public void SetThumbnail(string serverId, string cameraId, System.Windows.Media.ImageSource imageSource)
        {
            CameraThumbnail item = null;
            int index = -1;
            index = SearchForThumbnail(serverId, cameraId, out item);

            MemoryStream memStream = null;

            memStream = ConvertToMemoryStream(imageSource);

            // Only an existing entry is updated: the server copy is modified first, and on success
            // the entry moves to the end of the list with the version the server returned. With no
            // entry nothing is stored, yet listeners are still notified below.
            if (item != null && index >= 0)
            {
                int version = item.Version;
                if (ModifyOpaqueThumbnailData(serverId, item.CameraId, memStream, item.OpaqueId, ref version))
                {
                    m_cameraThumbnails.RemoveAt(index);
                    item.Version = version;
                    item.ThumbnailImage = imageSource;
                    m_cameraThumbnails.Add(item);
                }
            }
            UpdateCallBack(serverId, cameraId);
        }

        /// <summary>
        /// Callback of the event fired when the compiled library is ready with an out of view camera's image.
        /// </summary>
        /// <param name="serverId">reference to the object signifying the server id</param>
        /// <param name="cameraId">id of the camera</param>
        /// <param name="imageSource">image containing the thumbnail of the camera</param>
        /// <param name="captureTime">capture time of the image</param>
        private void OnSingleImage(string serverId, string cameraId, System.Windows.Media.ImageSource imageSource, System.DateTime captureTime)
        {
            CameraThumbnail item = null;
            int index = -1;
            index = SearchForThumbnail(serverId, cameraId, out item);

            MemoryStream memStream = null;

            memStream = ConvertToMemoryStream(imageSource);

            // For a camera already cached, the flag decides whether the image replaces the stored
            // thumbnail on the server and in the list, or is only held in
            // CameraProperties.TemporaryThumbnail without being stored.
            if (item != null && index >= 0)
            {
                int version = item.Version;
                if (ViewerUIUtilities.IsUpdateDialogNotFromCamProperties)
                {
                    if (ModifyOpaqueThumbnailData(serverId, item.CameraId, memStream, item.OpaqueId, ref version))
                    {
                        m_cameraThumbnails.RemoveAt(index);
                        item.Version = version;
                        item.ThumbnailImage = imageSource;
                        m_cameraThumbnails.Add(item);
                    }
                }
                else
                {
                    CameraProperties.TemporaryThumbnail = imageSource;
                }
            }
            else
            {
                // Camera not cached: a new server entry is created, and its assigned id and
                // version are cached with the image.
                int opaqueId = 0;
                int version = 0;

                if (AddOpaqueThumbnailData(serverId, cameraId, memStream, ref opaqueId, ref version))
                {
                    CameraThumbnail cameraThumbnail = new CameraThumbnail(cameraId, serverId, opaqueId, version, imageSource);
                    // Added directly rather than through AddToLocalList; the search above found no
                    // entry for this pair.
                    m_cameraThumbnails.Add(cameraThumbnail);
                }
            }
            // Listeners are notified on every path, whether or not anything was stored.
            UpdateCallBack(serverId, cameraId);
        }

        /// <summary>
        /// Callback of the event fired when an opaque node is added/modified in the OPQ Data Manager.
        /// </summary>
        /// <param name="opqNode">The node containing the opaque data</param>
        /// <param name="type">The type of update[Added,Modified..]</param>
        public void ThumbnailUpdateCallback(string ssgId, XmlNode opqNode, VCM.VCM_UpdateType type)
        {
            // Reacts only to added or modified opaque data whose XML node has an OpaqueDataType
            // child with text Thumbnail and a numeric ID child.
            if (opqNode != null && ((type == VCM.VCM_UpdateType.VCM_UPDATE_TYPE_OPQ_DATA_MODIFIED) ||
                                    (type == VCM.VCM_UpdateType.VCM_UPDATE_TYPE_OPQ_DATA_ADDED)))
            {
                XmlNode typeNode = opqNode.SelectSingleNode("OpaqueDataType");
                XmlNode idNode = opqNode.SelectSingleNode("ID");

                int opaqueId;
                if (typeNode != null && idNode != null && typeNode.InnerText == "Thumbnail" && int.TryParse(idNode.InnerText, out opaqueId))
                {

                    // Replaced by the attachment's stream when the read succeeds.
                    MemoryStream mStream = new MemoryStream();
                    string camId = string.Empty;
                    int ver = 0;

                    // On success camId holds the attachment name, which identifies the camera for
                    // the lookup below.
                    if (GetOpaqueThumbnailData(ssgId, opaqueId, ref camId, ref ver, ref mStream))
                    {
                        if (type == VCM.VCM_UpdateType.VCM_UPDATE_TYPE_OPQ_DATA_MODIFIED)
                        {
                            CameraThumbnail cameraThumbnail = null;
                            int index = SearchForThumbnail(ssgId, camId, out cameraThumbnail);
                            // A modification for a camera that is not cached has no effect.
                            if (cameraThumbnail != null && index != -1)
                            {
                                m_cameraThumbnails.RemoveAt(index);
                                cameraThumbnail.Version = ver;
                                cameraThumbnail.ThumbnailImage = ConvertToImageSource(mStream);
                                m_cameraThumbnails.Add(cameraThumbnail);
                                // Modified thumbnails go to UpdateCallBack listeners, while added
                                // ones below go to the camera's view delegate.
                                UpdateCallBack(ssgId, camId);
                                return;
                            }
                        }
                        else
                        {
                            // New entry built from the server's id and version; AddToLocalList
                            // replaces any cached entry for the same pair.
                            CameraThumbnail item = new CameraThumbnail(camId, ssgId, opaqueId, ver, ConvertToImageSource(mStream));
                            AddToLocalList(camId, ssgId, item);
                            ViewThumbnailCallback(ssgId, camId, item.ThumbnailImage);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets m_isDisposed before taking the lock, so camera updates arriving from then on are
        /// dropped.
        /// </summary>
        public void Dispose()
        {
            if (m_cameraCallback != null)
            {
                m_cameraCallback.Dispose();
            }
            m_isDisposed = true;
            lock (m_thumbnailAcquisitionLock)
            {
                // Under the lock: stops the worker loop and drops pending and processed requests.
                // Set wakes a waiting worker so it rechecks the flag, and Close makes any later
                // WaitOne throw ObjectDisposedException, which the worker treats as an exit.
                m_isThumbnailAcquisitionThreadRunning = false;
                m_thumbnailRequestInfoQueue.Clear();
                m_thumbnailProcessedRequest.Clear();
                m_enqueueEvent.Set();
                m_enqueueEvent.Close();
            }
        }

        #region Thumbnail public methods

        /// <summary>
        /// Checks for duplicates and enqueues under one lock, so a request cannot slip in between
        /// the check and the enqueue; the event is set only when something was queued.
        /// </summary>
        private void AddRequestToAcquireThumbnail(string ssgId, string camId, Collection<string> camIdList, bool isNewlyAdded)
        {
            lock (m_thumbnailAcquisitionLock)
            {
                if (!DoesRequestExist(ssgId, camId, ref camIdList))
                {
                    ThumbRequestInfo thumbReqInfo = default(ThumbRequestInfo);
                    thumbReqInfo.SsgId = ssgId;
                    thumbReqInfo.IsCamNewlyAdded = isNewlyAdded;
                    thumbReqInfo.CamId = camId;
                    // Stores the list as DoesRequestExist left it, possibly reduced to cameras not
                    // yet requested.
                    thumbReqInfo.SetCamIdList(camIdList);
                    m_thumbnailRequestInfoQueue.Enqueue(thumbReqInfo);
                    m_enqueueEvent.Set();
                }
            }
        }

        /// <summary>
        /// Returns true when the request adds nothing new. A non-empty camId is checked alone;
        /// otherwise the list is rewritten to its non-empty ids that are not yet requested.
        /// Example: {A, B, C} with A already queued becomes {B, C}; if all are present the result
        /// is true and nothing is queued. Empty camId with a null list returns false, so such a
        /// request is queued.
        /// </summary>
        private bool DoesRequestExist(string ssgId, string camId, ref Collection<string> camIdList)
        {
            if (!String.IsNullOrEmpty(camId))
            {
                if (SearchInThumbnailRequestLists(ssgId, camId))
                    return true;
            }
            else if (camIdList != null)
            {
                Collection<string> filteredCollection = new Collection<string>();
                foreach (string cameraId in camIdList)
                {
                    if ((!String.IsNullOrEmpty(cameraId)) && (!SearchInThumbnailRequestLists(ssgId, cameraId)))
                    {
                        filteredCollection.Add(cameraId);
                    }
                }
                if (filteredCollection.Count == 0)
                {
                    return true;                    
                }
                camIdList = filteredCollection;               
            }
            return false;
        }

        /// <summary>
        /// Looks in processed requests first, then in the queue; callers hold
        /// m_thumbnailAcquisitionLock.
        /// </summary>
        private bool SearchInThumbnailRequestLists(string ssgId, string camId)
        {
            foreach(ThumbRequestInfo reqInfo in m_thumbnailProcessedRequest)
            {
                if (CompareThumbnailRequest(reqInfo, ssgId, camId))
                    return true;
            }

            foreach (ThumbRequestInfo reqInfo in m_thumbnailRequestInfoQueue)
            {
                if (CompareThumbnailRequest(reqInfo, ssgId, camId))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Matches only on the same server; a request with a single CamId compares that, otherwise
        /// any non-empty id in its list can match.
        /// </summary>
        private bool CompareThumbnailRequest(ThumbRequestInfo requestInfo, string ssgId, string camId)
        {
            bool toReturn = false;
            if (string.Equals(requestInfo.SsgId, ssgId))
            {
                if (!String.IsNullOrEmpty(requestInfo.CamId))
                {
                    if (string.Equals(requestInfo.CamId, camId))
                    {
                        toReturn = true;
                    }
                }
                else if(requestInfo.CamIdList != null)
                {
                    foreach (string cameraId in requestInfo.CamIdList)
                    {
                        if ((!String.IsNullOrEmpty(cameraId)) && (string.Equals(cameraId, camId)))
                        {
                            toReturn = true;
                            break;
                        }
                    }
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Worker loop: under the lock it takes the next request and records it as processed before
        /// working, so a duplicate arriving meanwhile is rejected; the work itself runs outside the
        /// lock so enqueuers are not blocked. When the queue is empty it waits on the auto-reset
        /// event, which stays set if an enqueue happened after the lock was released, so that
        /// wake-up is not lost.
        /// </summary>
        private void ThumbnailAcquisitionThreadProc()
        {
            ThumbRequestInfo thumbReqInfo = default(ThumbRequestInfo);
            bool toWaitForNewRequest = false;
            while (m_isThumbnailAcquisitionThreadRunning)
            {
                lock (m_thumbnailAcquisitionLock)
                {
                    if (m_thumbnailRequestInfoQueue.Count > 0)
                    {
                        toWaitForNewRequest = false;
                        thumbReqInfo = m_thumbnailRequestInfoQueue.Dequeue();
                        m_thumbnailProcessedRequest.Add(thumbReqInfo);                     
                    }
                    else
                    {
                        toWaitForNewRequest = true;
                    }
                }

                if (toWaitForNewRequest)
                {
                    try
                    {
                        m_enqueueEvent.WaitOne();
                    }
                    catch (ObjectDisposedException)
                    {
                        // The event was closed by Dispose, so the thread ends.
                        break;
                    }
                }
                else
                {
                    // Handles one request; the loop condition is checked again afterwards, so a
                    // Dispose during this call ends the thread once it returns.
                    GetThumbnailImageAsync(thumbReqInfo);
                }
            }
        }
        #endregion
    }


}
