/*
 * Gives the editable text part of a combo box its own Cut, Copy and Paste context menu each time
 * the control template is applied, and turns off input method editing for that text box. The menu
 * is built in OnApplyTemplate because the text box only exists once the template has been
 * expanded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Viewer
{
    public sealed partial class EditableComboBox : ComboBox
    {
        public const string PartEditableTextBox = "PART_EditableTextBox";

        public EditableComboBox()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ContextMenu contextMenu = new ContextMenu();
            // The name must match the text part declared in the applied template.
            TextBox textBox = (TextBox)Template.FindName(PartEditableTextBox, this);
            textBox.ContextMenu = contextMenu;
            MenuItem cutMenuItem = new MenuItem(), copyMenuItem = new MenuItem(), pasteMenuItem = new MenuItem();

            //Setting the command causes the textBox to enabled/disable the context menu items as needed automatically
            cutMenuItem.Command = ApplicationCommands.Cut;
            // Header text comes from application resources, and FindResource throws if a key is
            // missing.
            cutMenuItem.Header = Application.Current.FindResource("stringCut");
            copyMenuItem.Command = ApplicationCommands.Copy;
            copyMenuItem.Header = Application.Current.FindResource("stringCopy");
            pasteMenuItem.Command = ApplicationCommands.Paste;
            pasteMenuItem.Header = Application.Current.FindResource("stringPaste");

            contextMenu.Items.Add(cutMenuItem);
            contextMenu.Items.Add(copyMenuItem);
            contextMenu.Items.Add(pasteMenuItem);

            // With input method editing off, text reaches the box only through ordinary keystrokes
            // and paste.
            InputMethod.SetIsInputMethodEnabled(textBox, false);
        }
    }
}
