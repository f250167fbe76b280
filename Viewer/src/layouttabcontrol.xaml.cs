using System.Windows;
using System.Windows.Controls;

namespace Viewer
{
   /// <summary>
   /// Interaction logic for LayoutTabControl.xaml
   /// </summary>
   public sealed partial class LayoutTabControl : TabControl
   {
      public LayoutTabControl()
      {
         // Builds the tab control with its single LayoutTabItem declared in XAML.
         InitializeComponent();
      }
   }
}
