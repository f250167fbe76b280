/*
 * Serializable descriptions of a viewer tab and the layout it shows. MainWindowTabInfo ties a tab
 * to its parent viewer by MainWindowId and TabId. It records whether the tab is open and whether
 * its layout sequence is paused, and owns a LayoutInfo holding the layout's name, logical path and
 * type. Every property is a DataMember, so a whole tab, layout included, serializes as one nested
 * contract.
 */
using System.Runtime.Serialization;

namespace ViewerAPI
{
    [DataContract]
    public class LayoutInfo
    {
        #region Properties
        private string layoutName = string.Empty;
        private string layoutLogicalPath = string.Empty;
        /// <summary>
        /// No initializer, so LayoutType starts as the enum's zero value until set.
        /// </summary>
        private LayoutType layoutType;

        // 레이아웃 이름
        [DataMember]
        public string LayoutName
        {
            get { return layoutName; }
            set { layoutName = value; }
        }

        // 레이아웃 논리적 경로 
        [DataMember]
        public string LayoutLogicalPath
        {
            get { return layoutLogicalPath; }
            set { layoutLogicalPath = value; }
        }

        // 레이아웃 타입
        [DataMember]
        public LayoutType LayoutType
        {
            get { return layoutType; }
            set { layoutType = value; }
        }
        #endregion
    }

    [DataContract]
    public class MainWindowTabInfo
    {
        #region Properties
        private string mainWindowId = string.Empty;
        private int tabId;
        private bool isActive = false;
        /// <summary>
        /// Created eagerly so LayoutInfo is non-null after construction, but DataContractSerializer
        /// skips initializers, so it is null after deserialization if the payload omits it.
        /// </summary>
        private LayoutInfo layoutInfo = new LayoutInfo();

        // 부모 뷰어의 ID
        [DataMember]
        public string MainWindowId
        {
            get { return mainWindowId; }
            set { mainWindowId = value; }
        }

        // 프리뷰 윈도우의 경우 커맨드를 받는 뷰어(메인, 프리뷰)를 결정하기 위해 ID를 가진다.
        [DataMember]
        public int TabId
        {
            get { return tabId; }
            set { tabId = value; }
        }

        // 열린 탭 인지 여부
        [DataMember]
        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        // 레이아웃 정보
        [DataMember]
        public LayoutInfo LayoutInfo
        {
            get { return layoutInfo; }
            set { layoutInfo = value; }
        }

        // 레이아웃 시퀸스 중지 여부
        private bool isPauseLayoutSequence = false;

        [DataMember]
        public bool IsPauseLayoutSequence
        {
            get { return isPauseLayoutSequence; }
            set { isPauseLayoutSequence = value; }
        }
        #endregion
    }
}
