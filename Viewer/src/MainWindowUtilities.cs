/*
 * Holds static helpers for the main window: opening dialogs owned by the current main window,
 * applying the custom-grid dialog to a layout, cloning layouts and remembering the last
 * disconnected server's details. LaunchDialog is the shared path for showing dialogs: it calls
 * SetOwner, classifies the dialog with GetViewerWindowType, and may switch sizing to manual before
 * showing it in one of three modes. The three disconnection fields are static state shared by
 * every caller. SaveSsgCredentialForDisconnection fills them and GetDisconnectedSsgCredential
 * reads them back, so reads before any save return nulls.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CMN = ViewerComm.CMN;

namespace Viewer
{
    public static class MainWindowUtilities
    {
        private static string m_disconnectedSsgId;
        private static string m_disconnectedUser;
        private static string m_disconnectedSsgName;

        /// <summary>
        /// Chooses how LaunchDialog shows a window: modal, modeless, or modeless with owner and
        /// dialog brought forward.
        /// </summary>
        public enum ShowDialogType
        {
            ShowDialog = 0,
            Show = 1,
            ShowActivate = 2,
        }

        /// <summary>
        /// The stored setting is the "prompt enabled" flag, so the result is its negation: "True"
        /// gives false. bool.Parse throws FormatException for any text other than true/false
        /// (case-insensitive) and ArgumentNullException for null.
        /// </summary>
        public static bool CheckIfSavePromptDisabled()
        {
            string setting = ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(ViewerComm.CMN.keyWords.SET_SAVE_LAYOUT_NOTIFICATION);
            bool promptEnabled = bool.Parse(setting);
            return !promptEnabled;
        }

        /// <summary>
        /// Replaces layout with a clone only when the active layout is a static or dynamic layout.
        /// For any other type, layout keeps whatever the caller passed in.
        /// </summary>
        public static void CloneLayout(CMN.ActiveLayout activeLyt, ref LYT.LYT_Layout layout)
        {
            LYT.LYT_StaticLayout staticLayout = activeLyt.Layout as LYT.LYT_StaticLayout;
            LYT.LYT_DynamicLayout dynamicLayout = activeLyt.Layout as LYT.LYT_DynamicLayout;
            if (staticLayout != null)
            {
                layout = staticLayout.Clone();
            }
            if (dynamicLayout != null)
            {
                layout = dynamicLayout.Clone();
            }
        }

        /// <summary>
        /// Shows the dialog modally with the localized title. It returns true only when the dialog
        /// set DialogResult to true; a cancelled or closed dialog leaves it false or null.
        /// </summary>
        public static bool IsOpenLayoutPropertiesOk(Window dlg, string layoutName)
        {
            dlg.Title = Application.Current.FindResource("windowTitleLayoutProperties").ToString();
            LaunchDialog(dlg, ShowDialogType.ShowDialog);
            return dlg.DialogResult == true;
        }

        /// <summary>
        /// Maps by the runtime class name, not by reference, so a subclass with another name falls
        /// through to None.
        /// </summary>
        public static ViewerWindows GetViewerWindowType(Window dlg)
        {
            string typeName = dlg.GetType().Name;
            if (typeName.Equals("Audio"))
            {
                return ViewerWindows.AudioPanel;
            }
            if (typeName.Equals("CameraControl"))
            {
                return ViewerWindows.CameraControl;
            }
            if (typeName.Equals("CameraSelector"))
            {
                return ViewerWindows.CameraSelector;
            }
            if (typeName.Equals("EventSearch"))
            {
                return ViewerWindows.EventSearch;
            }
            if (typeName.Equals("LiveEventsList"))
            {
                return ViewerWindows.LiveEventsLog;
            }
            if (typeName.Equals("MainWindow"))
            {
                return ViewerWindows.MainWindow;
            }
            if (typeName.Equals("Panorama"))
            {
                return ViewerWindows.Panorama;
            }
            if (typeName.Equals("ViewerPTZ"))
            {
                return ViewerWindows.ViewerPTZ;
            }
            return ViewerWindows.None;
        }

        /// <summary>
        /// The dialog must not be shown yet, because SetOwner assigns Owner first.
        /// </summary>
        public static void LaunchDialog(Window dlg, ShowDialogType flag)
        {
            SetOwner(dlg);
            ViewerWindows windowType = GetViewerWindowType(dlg);
            // When saved dialog settings exist for these window types, SizeToContent is switched
            // to Manual. This keeps the window from resizing itself to its content.
            if (windowType == ViewerWindows.CameraSelector
                || windowType == ViewerWindows.EventSearch
                || windowType == ViewerWindows.HealthCheck
                || windowType == ViewerWindows.RecordingSched)
            {
                if (InitSettingsDataProvider.GetInstance().IsDiagSettingsInitialized(windowType))
                {
                    dlg.SizeToContent = SizeToContent.Manual;
                }
            }

            switch (flag)
            {
                case ShowDialogType.ShowDialog:
                    dlg.ShowDialog();
                    break;
                case ShowDialogType.Show:
                    dlg.Show();
                    break;
                // The owner is activated before the dialog, so the dialog ends up in front of its
                // main window.
                case ShowDialogType.ShowActivate:
                    dlg.Show();
                    dlg.Owner.Activate();
                    dlg.Activate();
                    break;
            }
        }

        /// <summary>
        /// Needs a current main window. Its icon is copied onto the owner, which is that same
        /// window.
        /// </summary>
        public static void SetOwner(Window dlg)
        {
            Window mainWindow = ViewerUIUtilities.GetCurMainWindow();
            dlg.Owner = mainWindow;
            dlg.Owner.Icon = mainWindow.Icon;
        }

        /// <summary>
        /// Previews the grid size from the dialog's spin boxes before the dialog opens. On OK it
        /// writes that size to layout; on cancel it restores the layout's previous grid display.
        /// int.Parse throws if a spin box holds non-numeric text.
        /// </summary>
        public static void ShowCustomGridDialog(LayoutUIMngr lytUIMngr, CustomGrid dlg, ref LYT.LYT_Layout layout)
        {
            // When the current item type is 2, the layout sequence is paused. This method does not
            // resume it.
            if (lytUIMngr.GetCurItemType() == 2)
            {
                lytUIMngr.PauseCurrentLytSeq();
            }
            lytUIMngr.DisplayCustomGrid(int.Parse(dlg.controlViewerEditSpinBoxWidth.controlTextBoxValue.Text), int.Parse(dlg.controlViewerEditSpinBoxHeight.controlTextBoxValue.Text));
            dlg.ShowDialog();

            if (dlg.DialogResult == true)
            {
                System.Drawing.Size gridSize = new System.Drawing.Size(int.Parse(dlg.controlViewerEditSpinBoxWidth.controlTextBoxValue.Text), int.Parse(dlg.controlViewerEditSpinBoxHeight.controlTextBoxValue.Text));
                layout.Grid.Size = gridSize;
                layout.Grid.Type = CMN.GridType.Custom;
                // Only the exact item text "4 : 3" selects 4:3; any other selection becomes 16:9.
                if (((ComboBoxItem)dlg.controlComboBoxAspectRatio.SelectedItem).Content.ToString() == "4 : 3")
                {
                    layout.Grid.AspectRatio = CMN.AspectRatioType.FourThree;
                }
                else
                {
                    layout.Grid.AspectRatio = CMN.AspectRatioType.AR16V9;
                }
                lytUIMngr.SetCurrentLayout(layout);
                // Callouts for the custom grid are cleared and the layout is flagged as modified,
                // so the new grid starts without the old callout placement.
                lytUIMngr.DeleteAllCalloutInfo(CMN.GridType.Custom);
                lytUIMngr.SetCurrentLytStatus(true, CMN.LayoutStatus.MODIFIED);
                if (lytUIMngr.GetCurrentLayout() is LYT.LYT_DynamicLayout)
                {
                    lytUIMngr.ArrangeVideoWindows(true);
                }
            }
            else
            {
                // Cancel undoes the preview. For a custom grid the saved width and height are
                // shown again; otherwise the grid is shown by its type.
                if (layout.Grid.Type == CMN.GridType.Custom)
                {
                    lytUIMngr.DisplayCustomGrid(layout.Grid.Size.Width, layout.Grid.Size.Height);
                    return;
                }
                lytUIMngr.DisplayGrid(layout.Grid.Type);
            }
        }

        /// <summary>
        /// Reads indices 0, 1 and 3, so param needs at least four elements; index 2 is ignored. A
        /// non-string element throws InvalidCastException.
        /// </summary>
        public static void SaveSsgCredentialForDisconnection(object[] param)
        {
            m_disconnectedSsgId = (string)param[0];
            m_disconnectedUser = (string)param[1];
            m_disconnectedSsgName = (string)param[3];
        }

        /// <summary>
        /// The returned order is user, id, name, which is not the order in which the values were
        /// saved.
        /// </summary>
        public static string[] GetDisconnectedSsgCredential()
        {
            string[] credential = new string[3];
            credential[0] = m_disconnectedUser;
            credential[1] = m_disconnectedSsgId;
            credential[2] = m_disconnectedSsgName;
            return credential;
        }

        /// <summary>
        /// Event handler that hands focus back to the main window when a child closes. Activation
        /// is skipped while minimized so the window is not brought up, but Focus is still called.
        /// </summary>
        public static void OnChildWindowClosing(object sender, CancelEventArgs e)
        {
            MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();
            if (mainWindow != null)
            {
                if (mainWindow.WindowState != WindowState.Minimized)
                {
                    mainWindow.Activate();
                }
                mainWindow.Focus();
            }
        }
    }
}
