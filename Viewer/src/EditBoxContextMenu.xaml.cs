#region ICMTracker Usings
using System.Windows;
using System.Windows.Controls;
#endregion

namespace Viewer
{
    /// <summary>
    /// Interaction logic for EditBoxContextMenu.xaml
    /// </summary>
    public sealed partial class EditBoxContextMenu
    {

        /// <summary>
        /// Constructor - Sets the control to its Initial State.
        /// </summary>
        public EditBoxContextMenu()
        {
            // Auto-Generated Function
            InitializeComponent();
        }
    } // class EditBoxContextMenu
} // namespace Viewer
