/*
 * Holds the details of one plugin to install as a value record, with plain get/set properties over
 * private fields. The view-per-host dictionary has only a getter and a separate setter method.
 * Because this is a struct, each copy keeps its own field values but shares the same dictionary
 * and XmlNode objects. A setter called on a copy leaves the original unchanged.
 */
using System.Collections.Generic;
using System.Xml;

namespace Viewer
{
    /// <summary>
    /// CLIPIInfo structure
    /// </summary>
    public struct PluginInstallInfo
    {
        // plugin info
        private string m_ssgId;
        /// <summary>
        /// In a default-constructed struct the integer ids start at zero and the strings at null,
        /// and no property checks its input.
        /// </summary>
        private int m_pluginId;
        private string m_filename;
        private int m_placeHolderId;
        private string m_message;
        private int m_unifiedId;
        /// <summary>
        /// Holds a reference, so changes made to the node are seen through every copy of this
        /// struct.
        /// </summary>
        private XmlNode m_pInfoNode;
        // plugin views available for each host
        Dictionary<VPM.SupportedUiPluginTypes, int> m_pluginViewList;

        /// <summary>
        /// Ssg identifier
        /// </summary>
        public string SSGId
        {
            get { return m_ssgId; }
            set { m_ssgId = value; }
        }

        /// <summary>
        /// Plugin identifier
        /// </summary>
        public int PluginId
        {
            get { return m_pluginId; }
            set { m_pluginId = value; }
        }

        /// <summary>
        /// Filename
        /// </summary>
        public string Filename
        {
            get { return m_filename; }
            set { m_filename = value; }
        }

        /// <summary>
        /// Placeholder
        /// </summary>
        public int PlaceHolderId
        {
            get { return m_placeHolderId; }
            set { m_placeHolderId = value; }
        }

        /// <summary>
        /// Message
        /// </summary>
        public string Message
        {
            get { return m_message; }
            set { m_message = value; }
        }

        /// <summary>
        /// Unified Id
        /// </summary>
        public int UnifiedId
        {
            get { return m_unifiedId; }
            set { m_unifiedId = value; }
        }

        /// <summary>
        /// Plugin Info XMLNode
        /// </summary>
        public XmlNode PluginInfoNode
        {
            get { return m_pInfoNode; }
            set { m_pInfoNode = value; }
        }

        /// <summary>
        /// Getter for the Plugin View List
        /// </summary>
        public Dictionary<VPM.SupportedUiPluginTypes, int> PluginViewList
        {
            // Returns the stored dictionary itself, not a copy, so callers can change its entries
            // in place. It is null until SetPluginViewList is called.
            get { return m_pluginViewList; }
        }

        /// <summary>
        /// Setter for the Plugin View List
        /// </summary>
        /// <param name="value">dictionary of supported plugin types and integer value</param>
        public void SetPluginViewList(Dictionary<VPM.SupportedUiPluginTypes, int> value)
        {
            // Stores the caller's dictionary by reference, so later changes the caller makes to it
            // show through PluginViewList. Null is accepted.
            m_pluginViewList = value;
        }
    }
}
