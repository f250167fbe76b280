/*
 * Shows a popup that lists keyword rows with checkboxes plus an All row, keeps the All row and the
 * keyword rows mutually exclusive, and on OK hands the checked keywords to a callback supplied by
 * the caller. The constructor wires the All row to this popup's own check and uncheck handlers,
 * and callers register their sort and OK callbacks through the Set methods. Sort, OK, Cancel and
 * Escape all close the popup. Closing removes every keyword row, so rows have to be added again
 * before each showing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Viewer
{
    public sealed partial class KeywordsFilterPopupMenu : Popup
    {
        public KeywordsFilterPopupMenu(bool isSsgFilter)
        {
            InitializeComponent();
            // For this kind of filter both sort entries are collapsed, leaving only the keyword
            // choices.
            if (isSsgFilter)
            {
                controlMenuItemSortAscending.Visibility = System.Windows.Visibility.Collapsed;
                controlMenuItemSortDescending.Visibility = System.Windows.Visibility.Collapsed;
            }
            // Both handlers must exist before the delegate properties are read on the next lines;
            // otherwise the All row would be given null callbacks and would ignore its checkbox.
            CheckItemHandler = new RoutedEventHandler(OnCheckItem);
            UnCheckItemHandler = new RoutedEventHandler(OnUnCheckItem);
            controlLocalFilterItemControlAll.SetCheckItemCallback(CheckItemDelegateProperty);
            controlLocalFilterItemControlAll.SetUnCheckItemCallback(UnCheckItemDelegateProperty);
            m_keywordsList = new List<string>();
            // The All row starts checked, and this happens only after its callbacks are in place.
            controlLocalFilterItemControlAll.controlCheckBoxItem.IsChecked = true;
            Closed += OnKeywordsFilterWindowClosed;
        }

        void OnKeywordsFilterWindowClosed(object sender, System.EventArgs e)
        {
            controlStackPanelFilterKeywords.Children.Clear();
        }

        private void OnSelectSortAscending(object sender, RoutedEventArgs e)
        {
            // The popup is closed before the sort callback runs.
            controlPopupFilterKeywords.IsOpen = false;
            if (null != SortAscendingHandler)
            {
                SortAscendingHandler(sender, e);
            }
        }

        private void OnSelectSortDescending(object sender, RoutedEventArgs e)
        {
            controlPopupFilterKeywords.IsOpen = false;
            if (null != SortDescendingHandler)
            {
                SortDescendingHandler(sender, e);
            }
        }

        private void OnClickOk(object sender, RoutedEventArgs e)
        {
            m_keywordsList.Clear();
            // Every child of the panel is cast to FilterItemControl, so any other element type
            // there throws. With row "a" checked and row "b" unchecked, the list ends up holding
            // only "a".
            for (int i = 0; i < controlStackPanelFilterKeywords.Children.Count; i++)
            {
                if ((true == ((FilterItemControl)controlStackPanelFilterKeywords.Children[i]).controlCheckBoxItem.IsChecked) &&
                    (true == ((FilterItemControl)controlStackPanelFilterKeywords.Children[i]).controlCheckBoxItem.IsChecked.HasValue))
                {
                    m_keywordsList.Add(((FilterItemControl)controlStackPanelFilterKeywords.Children[i]).controlTextBlockItem.Text);
                }
            }
            // The keywords reach the OK callback through the event's Source, with this popup as
            // sender. The same list object is cleared and refilled on the next OK.
            e.Source = m_keywordsList;
            if (null != OkClickHandler)
            {
                OkClickHandler(this, e);
            }
            controlPopupFilterKeywords.IsOpen = false;
        }

        private void OnClickCancel(object sender, RoutedEventArgs e)
        {
            controlPopupFilterKeywords.IsOpen = false;
        }

        public void SetSortAscendingCallback(RoutedEventHandler e)
        {
            // Each Set method replaces any earlier callback instead of combining with it. A
            // callback that was never set is skipped by the null checks before invoking.
            SortAscendingHandler = new RoutedEventHandler(e);
        }

        public void SetSortDescendingCallback(RoutedEventHandler e)
        {
            SortDescendingHandler = new RoutedEventHandler(e);
        }

        public void SetOkClickCallback(RoutedEventHandler e)
        {
            OkClickHandler = new RoutedEventHandler(e);
        }

        private void OnCheckItem(object sender, RoutedEventArgs e)
        {
            FilterItemControl fic = (FilterItemControl)sender;
            // Checking All unchecks every keyword row, and checking any keyword row unchecks All.
            if (controlLocalFilterItemControlAll.Equals(fic))
            {
                for (int i = 0; i < controlStackPanelFilterKeywords.Children.Count; i++)
                {
                    ((FilterItemControl)controlStackPanelFilterKeywords.Children[i]).controlCheckBoxItem.IsChecked = false;
                }
            }
            else
            {
                controlLocalFilterItemControlAll.controlCheckBoxItem.IsChecked = false;
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Escape))
            {
                controlPopupFilterKeywords.IsOpen = false;
            }
        }

        /// <summary>
        /// Public so the owner can attach it to an opening event; all it does is move keyboard
        /// focus.
        /// </summary>
        public void OnKeywordsFilterWindowOpened(object sender, System.EventArgs e)
        { 
            controlStackPanel003.Focus();
        }

        private void OnUnCheckItem(object sender, RoutedEventArgs e)
        {
            FilterItemControl fic = (FilterItemControl)sender;
            // Unchecking the All row itself changes nothing here.
            if (!controlLocalFilterItemControlAll.Equals(fic))
            {
                int uncheckedItems = 0;
                for (int i = 0; i < controlStackPanelFilterKeywords.Children.Count; i++)
                {
                    if ((false == ((FilterItemControl)controlStackPanelFilterKeywords.Children[i]).controlCheckBoxItem.IsChecked) &&
                        (true == ((FilterItemControl)controlStackPanelFilterKeywords.Children[i]).controlCheckBoxItem.IsChecked.HasValue))
                    {
                        uncheckedItems++;
                    }
                }
                // With three rows, unchecking the last checked one gives 3 unchecked out of 3, so
                // All is checked again. In every other case All is turned off.
                if (uncheckedItems == controlStackPanelFilterKeywords.Children.Count)
                {
                    controlLocalFilterItemControlAll.controlCheckBoxItem.IsChecked = true;
                }
                else
                {
                    controlLocalFilterItemControlAll.controlCheckBoxItem.IsChecked = false;
                }
            }
        }

        // event targets
        private event RoutedEventHandler SortAscendingHandler;
        private event RoutedEventHandler SortDescendingHandler;
        /// <summary>
        /// These hold this popup's own OnCheckItem and OnUnCheckItem and are exposed read-only
        /// through the properties below, so the All row, and any row given them, reports back here.
        /// </summary>
        private event RoutedEventHandler CheckItemHandler;
        private event RoutedEventHandler UnCheckItemHandler;
        private event RoutedEventHandler OkClickHandler;

        // public event properties
        public RoutedEventHandler CheckItemDelegateProperty
        {
            get
            {
                return CheckItemHandler;
            }
        }

        public RoutedEventHandler UnCheckItemDelegateProperty
        {
            get
            {
                return UnCheckItemHandler;
            }
        }

        /// <summary>
        /// Reused between OK clicks and rebuilt from the rows on each one.
        /// </summary>
        private List<string> m_keywordsList;
    }
}
