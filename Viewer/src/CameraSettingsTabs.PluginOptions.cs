using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Viewer.Resources;
using System.Linq;

using System.Collections.Generic;
using System.Xml;
using System.Collections.ObjectModel;
using IViewerInterface;

namespace Viewer
{
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// This class provides the camera settings for the remote
    /// </summary>
    public sealed partial class CameraSettingsTabs : TabControl
    {
        /// <summary>
        /// returns the list of supported plugins and their settings
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="pluginSettings">Current plugin settings</param>
        /// <param name="pluginId">plugin id</param>
        /// <param name="pOptionsTree">tree node</param>
        private void CreatePluginOptions(string settings, Dictionary<int, XmlNode> pluginSettings, int pluginId, ref TreeView pOptionsTree)
        {
            if (!string.IsNullOrEmpty(settings))
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(settings);

                if (doc.DocumentElement != null)
                {
                    //get plugin template
                    m_pluginSettingTemplate.Add(pluginId, CreatePluginSettingTemplate(doc));

                    // Create tree view only of the provided settings
                    // are containing GroupSettings
                    XmlNodeList pGrpSettingNodeList = doc.DocumentElement.SelectNodes("descendant::" + GroupSetting);

                    if (null != pGrpSettingNodeList && pGrpSettingNodeList.Count > 0)
                    {
                        CreateTreeView(pGrpSettingNodeList, pluginSettings, pluginId, doc, ref pOptionsTree);
                    }
                    else
                    {
                        string rootNodeString = ViewerUIUtilities.GetRootNodeString(doc);
                        var treeViewItem = new TreeViewItem();
                        XmlNodeList pSettingNodeList = doc.SelectNodes("descendant::" + Setting);
                        treeViewItem = this.CreateTreeViewItem(pSettingNodeList, pluginSettings, pluginId, false);
                        treeViewItem.Header = rootNodeString;
                        pOptionsTree.Items.Add(treeViewItem);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the tree view 
        /// </summary>
        /// <param name="grpSettingList">group setting list </param>
        /// <param name="pluginSettings">Plugin settings</param>
        /// <param name="pluginId">plugin id</param>
        /// <param name="xmlDoc">xml doc</param>
        /// <param name="tree">tree node</param>
        private void CreateTreeView(XmlNodeList grpSettingList, Dictionary<int, XmlNode> pluginSettings, int pluginId,
                XmlDocument xmlDoc, ref TreeView tree)
        {
            for (int count = 0; count < grpSettingList.Count; count++)
            {
                var treeViewItem = new TreeViewItem();

                //get the node list for each setting
                XmlNodeList pSettingNodeList = grpSettingList[count].SelectNodes("descendant::" + Setting);

                // create the tree view item
                treeViewItem = this.CreateTreeViewItem(pSettingNodeList, pluginSettings, pluginId, true);

                //set the header of the tree view
                treeViewItem.Header = grpSettingList[count].LocalName;

                //add tree view item to tree
                tree.Items.Add(treeViewItem);
            }
        }

        /// <summary>
        /// Creates the tree view item
        /// </summary>
        /// <param name="xmlNodeList">xml node list</param>
        /// <param name="pluginSettings">plugin settings</param>
        /// <param name="pluginId">plugin id</param>
        /// <param name="isMultiple">for group setting</param>
        /// <returns>treeViewItem</returns>
        private TreeViewItem CreateTreeViewItem(XmlNodeList xmlNodeList, Dictionary<int, XmlNode> pluginSettings, int pluginId, bool isMultiple)
        {
            var treeViewItem = new TreeViewItem();

            if (null != xmlNodeList)
            {
                for (int count = 0; count < xmlNodeList.Count; count++)
                {
                    var textBlock = new TextBlock();
                    treeViewItem.Items.Add(textBlock);

                    var radioButton = new RadioButton();
                    radioButton.Content = xmlNodeList[count].InnerText;

                    //get the current/updated setting for the plugin
                    XmlNode currentPluginSettingNode = null;

                    // set the default check option with existing plugin settings
                    if (pluginSettings.TryGetValue(pluginId, out currentPluginSettingNode))
                    {
                        string pluginSetting = currentPluginSettingNode.InnerText;
                        if (isMultiple)
                        {
                            pluginSetting = currentPluginSettingNode.SelectSingleNode("descendant::" + Setting).InnerText;
                        }

                        //check if plug in setting is same as the label
                        if (0 == string.Compare(xmlNodeList[count].InnerText, pluginSetting))
                        {
                            radioButton.IsChecked = true;
                        }
                    }
                    //else for the first time, check options that have been defined by the plugins
                    else
                    {
                        if (xmlNodeList[count].Attributes.Count > 0)
                        {
                            radioButton.IsChecked = true;
                        }
                    }
                    radioButton.Click += OnPluginOptionClicked;
                    radioButton.Tag = count;
                    treeViewItem.Items.Add(radioButton);

                }
            }

            return treeViewItem;
        }

        /// <summary>
        /// Gets all the plugin settings for all the loaded plugins
        /// </summary>
        /// <returns>dictionary of plugin id vs xmlnode(settings)</returns>
        private Dictionary<int, XmlNode> GetPluginSettings()
        {
            Dictionary<int, XmlNode> pluginSettings = new Dictionary<int, XmlNode>();
            for (int i = 0; i < m_viewerPluginIDs.Count; i++)
            {
                string settings = string.Empty;
                m_pController.GetSettings(m_viewerPluginIDs[i].ToString(), ref settings);
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                XmlNode Node;
                if (!string.IsNullOrEmpty(settings))
                {
                    doc.LoadXml(settings);
                    Node = doc.FirstChild;
                    pluginSettings.Add(m_viewerPluginIDs[i], Node);
                }
            }
            return pluginSettings;
        }

        /// <summary>
        /// Update the checkbox selection
        /// </summary>
        public void UpdatePluginOptionSelection()
        {
            bool isStoreCountGreater = false;

            //Get current plugin load ids
            m_viewerPluginIDs = m_vPluginMngr.GetListOfViewerPluginIds();

            if (!CheckIfPluginsCountMatch(m_viewerPluginIDs, ref isStoreCountGreater))
            {
                if (true == isStoreCountGreater)
                {
                    //fix to remove previous plugin's UI
                    RemovePluginOptionFromUI();
                }
                else
                {
                    // add new plugin UI
                    AddPluginOptionToUI();
                }
            }

            //Get current plugin settings
            var pluginSettings = GetPluginSettings();

            //for every plugin..
            foreach (var pair in pluginSettings)
            {
                UpdateTreeSelections(pair);
            }
        }


        /// <summary>
        /// Remove the plugin option from UI
        /// </summary>
        private void RemovePluginOptionFromUI()
        {
            //Get plugin ids
            m_viewerPluginIDs = m_vPluginMngr.GetListOfViewerPluginIds();

            //for every plugin
            for (int count = 0; count < controlGridPluginOptions.Children.Count; count++)
            {
                var treeComponent = controlGridPluginOptions.Children[count] as TreeView;
                if (null != treeComponent)
                {
                    if (null != treeComponent.Tag)
                    {
                        var pluginId = (int)treeComponent.Tag;
                        if (!m_viewerPluginIDs.Contains(pluginId))
                        {
                            m_pluginSettingTemplate.Remove(pluginId);
                            controlGridPluginOptions.Children.RemoveAt(count);
                            count--;
                        }
                    }
                }
            }

            for (int count = 0; count < controlListboxPlugin.Items.Count; count++)
            {
                var pluginTextBlock = controlListboxPlugin.Items[count] as TextBlock;

                //get plugin id
                int pluginId = (int)(pluginTextBlock.Tag);
                if (!m_viewerPluginIDs.Contains(pluginId))
                {
                    m_plugins.Remove(pluginId);
                    controlListboxPlugin.Items.RemoveAt(count);
                    count--;
                }
            }
        }

        /// <summary>
        /// Add plugin option from UI
        /// </summary>
        private void AddPluginOptionToUI()
        {
            //Get current plugin settings
            var pluginSettings = GetPluginSettings();

            //Get plugin ids
            m_viewerPluginIDs = m_vPluginMngr.GetListOfViewerPluginIds();
            foreach (KeyValuePair<int, XmlNode> pair in pluginSettings)
            {
                if (!m_pluginSettingTemplate.ContainsKey(pair.Key))
                {
                    AddListBoxItem(pair.Key);
                    TreeView pOptionsTree = new TreeView();
                    pOptionsTree.Width = 190;
                    pOptionsTree.BorderThickness = new Thickness(1.0);
                    string settings = string.Empty;
                    this.m_vPluginMngr.GetViewerPluginLoader(pair.Key).GetSettings(ref settings);
                    pOptionsTree.Tag = AddTagToItem(pair.Key);//Store plugin id for future operation
                    CreatePluginOptions(settings, pluginSettings, pair.Key, ref pOptionsTree);
                    pOptionsTree.Visibility = Visibility.Collapsed;
                    Grid.SetRow(pOptionsTree, 1);
                    Grid.SetColumn(pOptionsTree, 3);
                    this.controlGridPluginOptions.Children.Add(pOptionsTree);
                }
            }
        }

        /// <summary>
        /// Adds the list box item to the plugin selection list
        /// </summary>
        /// <param name="pluginId">plugin id</param>
        private void AddListBoxItem(int pluginId)
        {
            var textBlock = new TextBlock();
            VPM.VPM_FilterPluginLoader pluginLoader = this.m_vPluginMngr.GetViewerPluginLoader(pluginId);
            textBlock.Text = pluginLoader.PluginName;
            m_plugins.Add(pluginId, textBlock.Text);
            textBlock.Tag = AddTagToItem(pluginId);
            this.controlListboxPlugin.Items.Add(textBlock);
        }

        /// <summary>
        /// Checks if plug ins count match
        /// </summary>
        /// <param name="plugins">collection of plugins</param>
        /// <param name="isStoredCountGreater">true if stored count is greater</param>
        /// <returns>true if count matches</returns>
        private bool CheckIfPluginsCountMatch(Collection<int> plugins, ref bool isStoredCountGreater)
        {
            bool countStatus = false;
            if (null != plugins)
            {
                if (plugins.Count.Equals(m_plugins.Count))
                {
                    countStatus = true;
                }
                else if (m_plugins.Count > plugins.Count)
                {
                    isStoredCountGreater = true;
                }
                else
                {
                    isStoredCountGreater = false;
                }
            }

            return countStatus;
        }

    }
}
