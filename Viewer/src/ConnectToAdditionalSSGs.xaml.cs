/*
 * Shows a modal prompt whose body text is the caller's message and whose title is the
 * application's product-name resource; clicking Yes sets a true dialog result, which closes the
 * window.
 */
using System.Windows;
using System.Windows.Controls;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for ConnectToAdditionalSSGs.xaml
    /// </summary>
    public sealed partial class ConnectToAdditionalSSGs : Window
    {
        public ConnectToAdditionalSSGs(string message)
        {
            InitializeComponent();
            this.controlTextBlockConnectToAdditionalSSGs.Text = message;
            this.Title = Application.Current.FindResource("MsgProductName").ToString();
        }
        private void OnYesClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
