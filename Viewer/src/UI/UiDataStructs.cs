using System.Windows;
using System.Xml;
using System.Collections.ObjectModel;
using VCM;
namespace UI
{
    /// <summary>
    /// UI structure for camera settings specifying recording mode, and pre/post event settings
    /// </summary>
    public struct UI_CamSettingsData
    {
        /// <summary>
        /// VCM_CameraData xml node
        /// </summary>
        private XmlNode m_camSettingsNode;
        /// <summary>
        /// VCM Recording mode
        /// </summary>
        private VCM_RecordingMode m_mode;
        /// <summary>
        /// CamSettingsNode member variable identifier
        /// </summary>
        public XmlNode CamSettingsNode
        {
            get { return m_camSettingsNode; }
            set { m_camSettingsNode = value; }
        }
        /// <summary>
        /// Mode member variable identifier
        /// </summary>
        public VCM_RecordingMode Mode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }
        private string m_id;

        /// <summary>
        /// Cam ID identifier
        /// </summary>
        public string ID
        {
            get { return m_id; }
            set { m_id = value; }
        }
        private string m_preEvent;
        /// <summary>
        /// Pre-Event identifier
        /// </summary>
        public string PreEvent
        {
            get { return m_preEvent; }
            set { m_preEvent = value; }
        }
        private string m_postEvent;
        /// <summary>
        /// Post-Event identifier
        /// </summary>
        public string PostEvent
        {
            get { return m_postEvent; }
            set { m_postEvent = value; }
        }
    }
    /// <summary>
    /// UI Structure specifying Layout info
    /// </summary>
    public struct UI_LayoutInfo
    {
        private string m_name;
        /// <summary>
        /// Name identifier
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        private int m_opqId;
        /// <summary>
        /// Opq identifier
        /// </summary>
        public int OpqId
        {
            get { return m_opqId; }
            set { m_opqId = value; }
        }
        private string m_ssgId;
        /// <summary>
        /// SSG identifier
        /// </summary>
        public string SsgId
        {
            get { return m_ssgId; }
            set { m_ssgId = value; }
        }
    }
    /// <summary>
	/// Structure to record states of layouts, used for Back/Forward button handling
	/// </summary>
    public struct LytHistory
    {
        private int m_curIndex;
        /// <summary>
        /// Index in history
        /// </summary>
        public int CurIndex
        {
            get { return m_curIndex; }
            set { m_curIndex = value; }
        }
        private Collection<UI_LayoutInfo> m_layoutsHistory;
        /// <summary>
        /// Collection of layout histroy
        /// </summary>
        public Collection<UI_LayoutInfo> History
        {
            get 
            {
                // A null list yields a new empty collection that is not stored, so items added to
                // it are lost; call SetList first.
                if(m_layoutsHistory == null)
                {
                    return new Collection<UI_LayoutInfo>();
                }
                return m_layoutsHistory; 
             }
        }
        /// <summary>
        /// Set History using input Collection
        /// </summary>
        /// <param name="uiInfoList">Collection of UI_LayoutInfo</param>
        public void SetList(Collection<UI_LayoutInfo> uiInfoList)
        {
            m_layoutsHistory = uiInfoList;
        }
        private bool m_isHistoryButtonsClicked;
        /// <summary>
        /// Did we just click a history button
        /// </summary>
        public bool IsHistoryClicked
        {
            get { return m_isHistoryButtonsClicked; }
            set { m_isHistoryButtonsClicked = value; }
        }
        private bool m_isNewLayout;
        /// <summary>
        /// Is this a new layout
        /// </summary>
        public bool IsNewLayout
        {
            get { return m_isNewLayout; }
            set { m_isNewLayout = value; }
        }
    }
    /// <summary>
    /// UI Structure for capturing position and size of a control
    /// </summary>
    public struct UiControlSizePosition
    {
        private double m_Height;
        /// <summary>
        /// Height identifier
        /// </summary>
        public double Height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }
        private double m_Width;
        /// <summary>
        /// Width identifier
        /// </summary>
        public double Width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }
        private double m_Top;
        /// <summary>
        /// Top Y position identifier
        /// </summary>
        public double Top
        {
            get { return m_Top; }
            set { m_Top = value; }
        }
        private double m_Left;
        /// <summary>
        /// Left X cooridnate identifier
        /// </summary>
        public double Left
        {
            get { return m_Left; }
            set { m_Left = value; }
        }
    }
    /// <summary>
    /// Structure to hold info about connecting multiple servers for multiple viewers.
    /// </summary>
    public struct MainWindowRestrictionInfo
    {
        private int m_maximumMainWindow;
        /// <summary>
        /// Maximum main window count
        /// </summary>
        public int MaximumMainWindow
        {
            get { return m_maximumMainWindow; }
            set { m_maximumMainWindow = value; }
        }
        private int m_maximumSSGConnected;
        /// <summary>
        /// Maximum SSG's connected identifier
        /// </summary>
        public int MaximumSSGConnected
        {
            get { return m_maximumSSGConnected; }
            set { m_maximumSSGConnected = value; }
        }
    }
    /// <summary>
    /// Struct to hold dimensions of black bars.  We need to know this ratio if we resize
    /// resolutions are changed.
    /// </summary>
    public struct RelativeBlackBarDimension
    {
        private double m_left;
        /// <summary>
        /// Left black bar ratio
        /// </summary>
        public double Left
        {
            get { return m_left; }
            set { m_left = value; }
        }
        private double m_top;
        /// <summary>
        /// Top black bar ratio
        /// </summary>
        public double Top
        {
            get { return m_top; }
            set { m_top = value; }
        }
        private double m_right;
        /// <summary>
        ///  Right black bar ratio
        /// </summary>
        public double Right
        {
            get { return m_right; }
            set { m_right = value; }
        }
        private double m_bottom;
        /// <summary>
        /// Bottom black bar ratio
        /// </summary>
        public double Bottom
        {
            get { return m_bottom; }
            set { m_bottom = value; }
        }
    }
}
