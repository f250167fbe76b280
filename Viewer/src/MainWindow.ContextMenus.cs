/*
 * Handles the main window's context-menu and menu actions for layouts, cameras and viewer tools.
 * LayoutContextMenuOpening stores the right-clicked layout's normalized logical path and name in
 * m_strCurLogicalPath and m_lytName. It also highlights that item and enables menu entries by
 * window count, tab limit and permission. OnLayoutPropertiesClick later reads those two fields, so
 * it depends on the opening handler having run first. Camera handlers act on the selection held in
 * m_selSsgId and m_selId, and the viewer handlers toggle the PTZ window or zoom the current scroll
 * viewer.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VCM;
using VIO;
using VLM;
using VVM;

namespace Viewer
{
    public sealed partial class MainWindow : Window, IDisposable
    {
        #region Layout context menu methods

        private void LayoutContextMenuOpening(System.Windows.Controls.MenuItem mnuItem)
        {
            // Restore the background color of the previously highlighted right clicked menu item.
            if (m_prevItem != null)
            {
                // m_prevItem is the item highlighted on the previous opening; restoring its normal
                // menu brushes first leaves only one highlighted item at a time.
                m_prevItem.Background = SystemColors.MenuBrush;
                m_prevItem.Foreground = SystemColors.MenuTextBrush;
            }

            LYT.LYT_LogicalPath strLogicalPath = new LYT.LYT_LogicalPath();
            DeriveLogicalPath(mnuItem, ref strLogicalPath);
            m_strCurLogicalPath = LYT.LYT_LogicalPathBuilder.NormalizeLogicalPath(strLogicalPath);

            // In WPF headers a single underscore marks an access key and a doubled one shows a
            // literal underscore, so collapsing "__" gives back the layout name: a header
            // "Lobby__East" yields "Lobby_East".
            m_lytName = ((string)mnuItem.Header).Replace("__", "_");

            // Highlighting the menu item to which we want to show a context menu.
            m_item = mnuItem;
            m_item.Background = SystemColors.HighlightBrush;
            m_item.Foreground = SystemColors.HighlightTextBrush;
            m_prevItem = m_item;

            // Context-menu entries are addressed by fixed index, so reordering the menu changes
            // what each check controls. Item 1 is enabled only while the open main-window count is
            // below the configured maximum; with no handler attached its state is left as it was.
            if (this.GetMainWindowCountHandler != null)
            {
                ((System.Windows.Controls.MenuItem)mnuItem.ContextMenu.Items[1]).IsEnabled = this.GetMainWindowCountHandler() < m_restrictionInfos.MaximumMainWindow;
            }

            // Item 2 is disabled once the layout manager reports the tab limit and re-enabled
            // otherwise, so the state is recomputed on every opening.
            if (m_lytUIMngr.IsMaxNumTabs())
            {
                ((System.Windows.Controls.MenuItem)mnuItem.ContextMenu.Items[2]).IsEnabled = false;
            }
            else
            {
                ((System.Windows.Controls.MenuItem)mnuItem.ContextMenu.Items[2]).IsEnabled = true;
            }

            // no need to check properties permission if it is personal server
            if (VIO_DirectoryMngr.IsPersonalServer(m_strCurLogicalPath))
            {
                ((System.Windows.Controls.MenuItem)mnuItem.ContextMenu.Items[6]).IsEnabled = true;
            }
            else
            {
                ((System.Windows.Controls.MenuItem)mnuItem.ContextMenu.Items[6]).IsEnabled = m_configMngr.HasPermission(m_strCurLogicalPath.GetRootName(), VCM_PermissionType.Properties);
            }
        }

        /// <summary>
        /// Both a layout and a layout sequence are looked up under the stored name and path; if
        /// both exist, both property dialogs are shown one after the other.
        /// </summary>
        private void OnLayoutPropertiesClick(object sender, RoutedEventArgs e)
        {
            // Close any opened submenu.
            this.controlMenuItemLayoutMenu.IsSubmenuOpen = false;
            this.controlMenuItemLayouts.IsSubmenuOpen = false;
            this.controlToggleButtonLayouts.IsChecked = false;

            // The layout manager comes from the current main window, not from this window's
            // m_lytUIMngr.
            LayoutUIMngr lytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;

            LYT.LYT_Layout staticLayout = ((App)Application.Current).LytMngr.GetLayoutInfo(m_lytName, m_strCurLogicalPath);
            LYT.LYT_LayoutSequence lytSeq = ((App)Application.Current).LytMngr.GetLayoutSeqInfo(m_lytName, m_strCurLogicalPath);

            if (staticLayout != null)
            {
                // Any layout that is not a static layout takes the dynamic-layout branch.
                if (staticLayout is LYT.LYT_StaticLayout)
                {
                    NewLayout newLayoutWin = new NewLayout(staticLayout.Name, staticLayout.LogicalPath, true);
                    if (MainWindowUtilities.IsOpenLayoutPropertiesOk(newLayoutWin, staticLayout.Name))
                    {
                        // FindLayoutInList returns -1 when the layout is absent; only a listed
                        // layout has its new background drawn into its display window.
                        if (((App)Application.Current).LytMngr.FindLayoutInList(m_lytName, m_strCurLogicalPath) != -1)
                        {
                            int DisplayWindowRow = 0;
                            int DisplayWindowColumn = 0;
                            // Row and column are returned through the ref arguments and start at 0
                            // before the lookup.
                            ViewerUIUtilities.GetDisplayWindowIndex(newLayoutWin.controlTextBoxLayoutName.Text, newLayoutWin.LytLogicalPath,
                                                                    ref DisplayWindowRow, ref DisplayWindowColumn);
                            lytUIMngr.AddBackground(ViewerUIUtilities.GetLayoutScrollViewer(DisplayWindowRow, DisplayWindowColumn),
                                                    newLayoutWin.Layout.Background, newLayoutWin.LytLogicalPath, newLayoutWin.IsImageSupported);
                            newLayoutWin.PrevBkgdName = string.Empty;
                        }
                        else if (newLayoutWin.IsImageSupported == false) // image file not supported.
                        {
                            lytUIMngr.DisplayUnsupportedFileFormat();
                        }

                        // The save runs whether or not the background was redrawn, and only a
                        // successful save is logged.
                        if (((App)Application.Current).LytMngr.SaveLayout(m_lytName, m_strCurLogicalPath, newLayoutWin.Layout))
                        {
                            VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, "Saved properties for static layout: " + String.Format("{0}", m_strCurLogicalPath) + m_lytName);
                        }
                    }
                }
                else // dynamic layout
                {
                    NewDynamicLayout newDynaLytWin = new NewDynamicLayout(staticLayout.Name, staticLayout.LogicalPath);
                    if (MainWindowUtilities.IsOpenLayoutPropertiesOk(newDynaLytWin, staticLayout.Name))
                    {
                        // Saving uses the name and path held by the dialog's layout rather than
                        // m_lytName, and is skipped when that path is null or empty.
                        if (LYT.LYT_LogicalPath.IsNullOrEmpty(newDynaLytWin.DynamicLayout.LogicalPath) == false)
                        {
                            if (((App)Application.Current).LytMngr.SaveLayout(newDynaLytWin.DynamicLayout.Name, newDynaLytWin.DynamicLayout.LogicalPath, newDynaLytWin.DynamicLayout))
                            {
                                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.LOG_INFO, "Saved properties for dynamic layout: " + newDynaLytWin.DynamicLayout.LogicalPath + newDynaLytWin.DynamicLayout.Name);
                            }
                        }
                    }
                }
            }

            if (lytSeq != null) // layout sequence
            {
                NewLayoutSequence newLaySeqWin = new NewLayoutSequence(m_lytName, m_strCurLogicalPath);
                // The dialog's result is not used here.
                MainWindowUtilities.IsOpenLayoutPropertiesOk(newLaySeqWin, m_lytName);
            }
        }

        /// <summary>
        /// Runs each time the layout submenu opens, clearing earlier highlighting and returning
        /// keyboard focus to the menu.
        /// </summary>
        private void OnLayoutSubMenuOpened(object sender, RoutedEventArgs e)
        {
            // Reset the background color every time sub-menu opens again.
            OnMenuFocused(null, null);

            // Restore the keyboard focus to the pop-up menu.
            this.controlMenuItemLayoutMenu.Focus();
        }

        #endregion

        #region Camera context menu methods

        private void OnManualRecordingClick(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless both the group id and the camera id of the selection are set.
            if (!string.IsNullOrEmpty(m_selSsgId) && !string.IsNullOrEmpty(m_selId))
            {
                // Control is requested only with Control permission and when not already held;
                // recording still starts below if a video window is found.
                if (m_configMngr.HasPermissionForCamera(m_selSsgId, m_selId, VCM_PermissionType.Control))
                {
                    if (m_videoMngr.HasCameraControl(m_selSsgId, m_selId) == false)
                    {
                        m_videoMngr.GetCameraControl(m_selSsgId, m_selId);
                    }
                }

                VideoWindowFrameworkElement videoWindowFrameworkElement = GetVideoWindowUI(m_selSsgId, m_selId);

                if (videoWindowFrameworkElement != null)
                {
                    videoWindowFrameworkElement.StartManualRecording();
                }
            }
        }

        private void OnManualRecordingAllClick(object sender, RoutedEventArgs e)
        {
            // Runs on a thread-pool thread so the UI thread does not wait for the all-camera
            // request; an empty string is passed as the state.
            ThreadPool.QueueUserWorkItem(m_configMngr.StartOperatorTriggeredRecordingForAll, string.Empty);
        }

        #endregion

        #region ViewerUI menu methods

        private void OnViewerPTZ(object sender, RoutedEventArgs e)
        {
            ViewerPTZ ptzViewer = ViewerPTZ.GetInstance();

            // A visible PTZ window is closed and a hidden one is shown, so the menu entry acts as
            // a toggle.
            if (ptzViewer.IsVisible == true)
            {
                ptzViewer.Close();
            }
            else
            {
                VideoWindowFrameworkElement videoWindow = ViewerUIUtilities.GetOneSelectedVideoWindowInCurrLyt();
                // Without exactly one selected video window the PTZ window opens without being
                // pointed at a camera.
                if (videoWindow != null)
                {
                    ptzViewer.UpdateViewerPTZUI(videoWindow.SsgId, videoWindow.CamId);
                }

                // Owning the PTZ window keeps it above this window and minimizes it along with it.
                ptzViewer.Owner = this;
                ptzViewer.Icon = this.Icon;
                ptzViewer.Show();
            }
        }


        /// <summary>
        /// Zooming applies only to the current scroll viewer of this window's layout manager.
        /// </summary>
        private void OnZoomInClick(object sender, RoutedEventArgs e)
        {
            m_lytUIMngr.ZoomInCurrentScrollViewer();
        }

        private void OnZoomOutClick(object sender, RoutedEventArgs e)
        {
            m_lytUIMngr.ZoomOutCurrentScrollViewer();
        }

        #endregion
    }
}
