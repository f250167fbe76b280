/*
 * Models search filters. A SearchItem holds a category and a list of key strings, and renders them
 * as text and an icon path. A SearchGroupItem joins an ordered list of SearchItems into a one-line
 * label and a multi-line tooltip, copies them into its own collection, and tags itself with a
 * fresh GUID string. A null list instead yields a localized resource message and a null item list.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Resources;
using System.Windows.Controls.Primitives;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Threading;
using Viewer;

namespace Viewer
{
    [Serializable()]
    public class SearchGroupItem
    {
        private string m_groupStr;
        private string m_groupStrToolTip;
        private string m_searchGuid;
        private ObservableCollection<SearchItem> m_searchItemList;

        /// <summary>
        /// The label joins item DisplayStrings with " &gt; " and the tooltip joins them with CRLF,
        /// so items "Tag : a" and "Model : x" give "Tag : a &gt; Model : x". An empty list leaves
        /// both strings null and the item list empty.
        /// </summary>
        public SearchGroupItem(ObservableCollection<SearchItem> searchItemList)
        {
            if (searchItemList != null)
            {
                StringBuilder sbGroupStr = new StringBuilder();
                StringBuilder sbGroupStrToolTip = new StringBuilder();

                // A new collection, so later adds or removes on the caller's list do not reach the
                // group; the item objects themselves are shared.
                m_searchItemList = new ObservableCollection<SearchItem>();

                foreach (SearchItem searchItem in searchItemList)
                {
                    if (sbGroupStr.Length > 0)
                    {
                        sbGroupStr.Append(" > ");
                        sbGroupStrToolTip.Append("\r\n");
                    }
                    sbGroupStr.Append(searchItem.DisplayString);
                    sbGroupStrToolTip.Append(searchItem.DisplayString);
                }

                if (!string.IsNullOrEmpty(sbGroupStr.ToString()))
                {
                    this.m_groupStr = sbGroupStr.ToString();
                    this.m_groupStrToolTip = sbGroupStrToolTip.ToString();
                }

                if (searchItemList.Count > 0)
                {
                    foreach (SearchItem searchItem in searchItemList)
                    {
                        m_searchItemList.Add(searchItem);
                    }
                }
            }
            else
            {
                this.m_searchItemList = null;
                string message = Application.Current.FindResource("stringMsgNoSearchGroupItemMessage").ToString();
                this.m_groupStr = message;
                this.m_groupStrToolTip = message;
            }

            // Each construction gets a new GUID, so two groups with identical items still differ
            // by SearchGuid.
            this.m_searchGuid = Guid.NewGuid().ToString();
        }

        #region properties

        public string GroupStr
        {
            get
            {
                return this.m_groupStr;
            }
            set
            {
                this.m_groupStr = value;
            }
        }

        public string GroupStrToolTip
        {
            get
            {
                return this.m_groupStrToolTip;
            }
            set
            {
                this.m_groupStrToolTip = value;
            }
        }

        public string SearchGuid
        {
            get
            {
                return this.m_searchGuid;
            }
        }

        /// <summary>
        /// Null when the group was built from a null list.
        /// </summary>
        public ObservableCollection<SearchItem> SearchItemList
        {
            get
            {
                return this.m_searchItemList;
            }
        }

        #endregion
    }

    [Serializable()]
    public class SearchItem
    {
        /// <summary>
        /// Created empty in the constructor and never replaced; KeyList and GetKeyList expose this
        /// same instance.
        /// </summary>
        private Collection<string> m_keyList;

        public enum SearchCategory
        { 
            None = 0,
            NameOrHost = 1,
            Tag = 2,
            Status= 3,
            Model = 4,
            SSGName=5
        }

        public SearchCategory CategoryId { get; set; }

        public string Category { get; set; }

        public Collection<string> KeyList
        {
            get
            {
                return this.m_keyList;
            }
        }

        public SearchItem()
        {
            this.m_keyList = new Collection<string>();
        }

        /// <summary>
        /// Category, a space and colon, then each key preceded by a space. Category "Tag" with keys
        /// "a" and "b" gives "Tag : a b"; with no keys it gives "Tag :".
        /// </summary>
        public string DisplayString
        {
            get
            {
                StringBuilder sb = new StringBuilder(this.Category + " :");

                foreach (string key in this.m_keyList)
                {
                    sb.Append(" " + key);
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Keys alone, separated by single spaces, such as "a b"; empty when there are no keys.
        /// </summary>
        public string DisplayStringSearchItem
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                foreach (string key in this.m_keyList)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" ");
                    }
                    sb.Append(key);
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Relative image path chosen by category; None, NameOrHost and any unlisted value fall
        /// back to the name icon.
        /// </summary>
        public string DisplayIcon
        { 
            get
            {
                string imagePath = string.Empty;

                if (this.CategoryId.Equals(SearchCategory.Tag))
                {
                    imagePath = "../Graphics/CameraSelector/cameraFilter_tag.png";
                }
                else if (this.CategoryId.Equals(SearchCategory.Status))
                {
                    imagePath = "../Graphics/CameraSelector/cameraFilter_status.png";
                }
                else if (this.CategoryId.Equals(SearchCategory.Model))
                {
                    imagePath = "../Graphics/CameraSelector/cameraFilter_model.png";
                }
                else if (this.CategoryId.Equals(SearchCategory.SSGName))
                {
                    imagePath = "../Graphics/CameraSelector/cameraFilter_server.png";
                }
                else
                {
                    imagePath = "../Graphics/CameraSelector/cameraFilter_name.png"; 
                }

                return imagePath;
            }
        }

        /// <summary>
        /// Appends in order and keeps duplicates; a null list adds nothing.
        /// </summary>
        public void AddKeyToList(Collection<string> addKeyList)
        {
            if (addKeyList != null)
            {
                foreach (string key in addKeyList)
                {
                    this.m_keyList.Add(key);
                }
            }
        }

        /// <summary>
        /// Returns the live collection rather than a copy, so edits by the caller change this
        /// item's keys.
        /// </summary>
        public virtual Collection<string> GetKeyList()
        {
            return this.m_keyList;
        }
    }
}
