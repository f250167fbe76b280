/*
 * Menu item whose highlight follows keyboard focus: IsHighlighted is set to match focus before the
 * base handler runs.
 */
using System.Windows;

namespace Viewer
{
    /// <summary>
    /// Poup Menu item 
    /// </summary>
    internal class PopupMenuItem : System.Windows.Controls.MenuItem
    {

        protected override void OnIsKeyboardFocusedChanged(DependencyPropertyChangedEventArgs e)
        {
            
            IsHighlighted = IsKeyboardFocused;
            base.OnIsKeyboardFocusedChanged(e);
        }

    }
}
