/*
 * Code-behind for a resource dictionary whose handlers send right-click, double-click and
 * mouse-move events on an item to the EventsGrid singleton. Events are passed on only when the
 * item's content is exactly an EventItem, and other content is ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Viewer.Resources
{
    /// <summary>
    /// The purpose of this class is to keep all common template for the layout area. 
    /// </summary>
    public sealed partial class CommonStyles : ResourceDictionary
    {
        public CommonStyles()
        {
            // Loads the dictionary's XAML content.
            InitializeComponent();
        }
        private void OnItemRightMouseClick(object sender, MouseEventArgs args)
        {
            ContentControl content = sender as ContentControl;            
            // The sender must be a ContentControl with its Content set, because both are
            // dereferenced here. The exact type test means an object derived from EventItem is not
            // passed on.
            Type contentType = content.Content.GetType();

            if (contentType == typeof(EventItem))
            {
                EventsGrid.GetInstance().OnItemRightMouseClick(sender, args);
            }
        }

        private void OnItemMouseDoubleClick(object sender, MouseEventArgs args)
        {
            ContentControl content = sender as ContentControl;
            Type contentType = content.Content.GetType();

            if (contentType == typeof(EventItem))
            {
                // Double-click and mouse-move go through accessor methods on the grid, while
                // right-click calls the grid's own handler name.
                EventsGrid.GetInstance().ItemMouseDoubleClickHandlerAccessor(sender, args);
            }
        }

        private void OnItemMouseMove(object sender, MouseEventArgs args)
        {
            ContentControl content = sender as ContentControl;
            Type contentType = content.Content.GetType();
            if (contentType == typeof(EventItem))
            {
                EventsGrid.GetInstance().ItemMouseMoveHandlerAccessor(sender, args);
            }
        }
    }
}
