/*
 * A list row that shows a text label beside a checkbox and forwards the checkbox's checked and
 * unchecked changes to callbacks set by its owner. It passes the row itself, not the checkbox, as
 * the sender.
 */
using System.Windows;
using System.Windows.Controls;

namespace Viewer
{
    public sealed partial class FilterItemControl : ListViewItem
    {
        public string ItemName
        {
            get
            {
                return controlTextBlockItem.Text;
            }
            set
            {
                controlTextBlockItem.Text = value;
            }
        }
        public FilterItemControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces any earlier callback rather than adding to it. While no callback is set,
        /// checking the box has no further effect and focus is not moved.
        /// </summary>
        public void SetCheckItemCallback(RoutedEventHandler e)
        {
            m_onCheckItem = e;
        }

        private void OnChecked(object sender, RoutedEventArgs e)
        {
            if (m_onCheckItem != null)
            {
                // The row is the sender so the owner can compare it with its own rows. Focus then
                // goes back to the checkbox that raised the change.
                m_onCheckItem.Invoke(this, e);
                CheckBox cb = sender as CheckBox;
                cb.Focus();
            }
        }

        public void SetUnCheckItemCallback(RoutedEventHandler e)
        {
            m_onUnCheckItem = e;
        }

        private void OnUnChecked(object sender, RoutedEventArgs e)
        {
            if (m_onUnCheckItem != null)
            {
                m_onUnCheckItem.Invoke(this, e);
                CheckBox cb = sender as CheckBox;
                cb.Focus();
            }
        }

        private RoutedEventHandler m_onCheckItem;
        private RoutedEventHandler m_onUnCheckItem;
    }
}
