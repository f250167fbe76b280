/*
 * Restores the modeless dialogs that were visible last session and moves owned dialogs back under
 * the first main window. InitializeSharedDialogs checks each dialog in a fixed order: camera
 * selector, camera control, live events log, event search, audio, panorama, PTZ. Each dialog it
 * shows gets the saved size, position and state from InitSettingsDataProvider through that
 * dialog's GetInstance, and is shown modeless through MainWindowUtilities. The main window is
 * activated last so it stays in front of the restored dialogs.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace Viewer
{
    public static class SharedDialogsPresenter
    {
        public static void InitializeSharedDialogs(InitSettingsDataProvider m_initSettings)
        {
            InitializeCameraSelectorDialog(m_initSettings);
            InitializeCameraControlDialog(m_initSettings);
            InitializeLiveEventsLogDialog(m_initSettings);
            InitializeEventsSearchDialog(m_initSettings);
            InitializeAudioPanelDialog(m_initSettings);
            InitializePanoramaDialog(m_initSettings);
            InitializeViewerPTZDialog(m_initSettings);
            // Activated after all dialogs are shown; otherwise the last dialog shown would keep
            // the foreground.
            ViewerUIUtilities.GetCurMainWindow().Activate();
        }

        /// <summary>
        /// Every owned window of every main window, the first included, is re-owned by the first
        /// main window and hidden rather than closed. The list must not be empty, since index 0 is
        /// read first.
        /// </summary>
        public static void HideNonModalDialogs(Collection<MainWindow> m_mainWindowList)
        {
            MainWindow firstWindow = m_mainWindowList[0];
            for (int windowIndex = 0; windowIndex < m_mainWindowList.Count; windowIndex++)
            {
                WindowCollection ownedWindows = m_mainWindowList[windowIndex].OwnedWindows;
                if (ownedWindows.Count > 0)
                {
                    for (int ownedIndex = 0; ownedIndex < ownedWindows.Count; ownedIndex++)
                    {
                        ownedWindows[ownedIndex].Owner = firstWindow;
                        ownedWindows[ownedIndex].Hide();
                    }
                }
            }
        }

        private static void InitializeAudioPanelDialog(InitSettingsDataProvider m_initSettings)
        {
            if (m_initSettings.IsDiagPrevVisible(ViewerWindows.AudioPanel))
            {
                WindowProperties properties = m_initSettings.GetWindowProperties(ViewerWindows.AudioPanel);
                Audio dialog = Audio.GetInstance(properties.WindSize, properties.WindTopPos, properties.WindLeftPos, properties.WindState);
                MainWindowUtilities.LaunchDialog(dialog, MainWindowUtilities.ShowDialogType.Show);
            }
        }

        private static void InitializeCameraControlDialog(InitSettingsDataProvider m_initSettings)
        {
            if (m_initSettings.IsDiagPrevVisible(ViewerWindows.CameraControl))
            {
                WindowProperties properties = m_initSettings.GetWindowProperties(ViewerWindows.CameraControl);
                CameraControl dialog = CameraControl.GetInstance(properties.WindSize, properties.WindTopPos, properties.WindLeftPos, properties.WindState);
                dialog.DisableCameraCtrl();
                MainWindowUtilities.LaunchDialog(dialog, MainWindowUtilities.ShowDialogType.Show);
            }
        }

        private static void InitializeCameraSelectorDialog(InitSettingsDataProvider m_initSettings)
        {
            if (m_initSettings.IsDiagPrevVisible(ViewerWindows.CameraSelector))
            {
                WindowProperties properties = m_initSettings.GetWindowProperties(ViewerWindows.CameraSelector);
                CameraSelector dialog = CameraSelector.GetInstance(properties.WindSize, properties.WindTopPos, properties.WindLeftPos, properties.WindState);
                MainWindowUtilities.LaunchDialog(dialog, MainWindowUtilities.ShowDialogType.Show);
            }
        }

        /// <summary>
        /// Unlike the other dialogs, no saved size is passed; only position and state are restored.
        /// </summary>
        public static void InitializeViewerPTZDialog(InitSettingsDataProvider m_initSettings)
        {
            if (m_initSettings.IsDiagPrevVisible(ViewerWindows.ViewerPTZ))
            {
                WindowProperties properties = m_initSettings.GetWindowProperties(ViewerWindows.ViewerPTZ);
                ViewerPTZ dialog = ViewerPTZ.GetInstance(properties.WindTopPos, properties.WindLeftPos, properties.WindState);
                MainWindowUtilities.LaunchDialog(dialog, MainWindowUtilities.ShowDialogType.Show);
            }
        }

        private static void InitializeEventsSearchDialog(InitSettingsDataProvider m_initSettings)
        {
            if (m_initSettings.IsDiagPrevVisible(ViewerWindows.EventSearch))
            {
                WindowProperties properties = m_initSettings.GetWindowProperties(ViewerWindows.EventSearch);
                EventSearch dialog = EventSearch.GetInstance(properties.WindSize, properties.WindTopPos, properties.WindLeftPos, properties.WindState);
                MainWindowUtilities.LaunchDialog(dialog, MainWindowUtilities.ShowDialogType.Show);
            }
        }

        /// <summary>
        /// Shown without LaunchDialog, so the SizeToContent step is skipped. A hidden instance has
        /// its sort and filter reset before showing, and the grid view is refreshed after it is
        /// visible.
        /// </summary>
        private static void InitializeLiveEventsLogDialog(InitSettingsDataProvider m_initSettings)
        {
            if (m_initSettings.IsDiagPrevVisible(ViewerWindows.LiveEventsLog))
            {
                WindowProperties properties = m_initSettings.GetWindowProperties(ViewerWindows.LiveEventsLog);
                LiveEventsList dialog = LiveEventsList.GetInstance(properties.WindSize, properties.WindTopPos, properties.WindLeftPos, properties.WindState);
                MainWindowUtilities.SetOwner(dialog);
                if (dialog.Visibility == Visibility.Hidden)
                {
                    dialog.EventsGridInstance.ResetSortAndFilter();
                }
                dialog.Show();
                dialog.Activate();
                dialog.EventsGridInstance.RefreshView();
                return;
            }

            // Even when not restored as visible, the instance is still created and owned by the
            // main window, with sort and filter reset if hidden. This way it exists for later use
            // without being shown.
            LiveEventsList hiddenDialog = LiveEventsList.GetInstance();
            MainWindowUtilities.SetOwner(hiddenDialog);
            if (hiddenDialog.Visibility == Visibility.Hidden)
            {
                hiddenDialog.EventsGridInstance.ResetSortAndFilter();
            }
        }

        private static void InitializePanoramaDialog(InitSettingsDataProvider m_initSettings)
        {
            if (m_initSettings.IsDiagPrevVisible(ViewerWindows.Panorama))
            {
                WindowProperties properties = m_initSettings.GetWindowProperties(ViewerWindows.Panorama);
                // Opened with the current main window's selected server and selection ids as well
                // as the saved geometry.
                Panorama dialog = Panorama.GetInstance(ViewerUIUtilities.GetCurMainWindow().SelSsgId, ViewerUIUtilities.GetCurMainWindow().SelId, properties.WindSize, properties.WindTopPos, properties.WindLeftPos, properties.WindState);
                MainWindowUtilities.LaunchDialog(dialog, MainWindowUtilities.ShowDialogType.Show);
            }
        }
    }
}
