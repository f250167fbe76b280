/*
 * A TextBlock that serves as a tree item label and turns into an editable TextBox, shown through
 * an adorner. OnLoaded builds the TextBox and EditBoxAdorner once, attaches the adorner to the
 * adorner layer and finds the enclosing TreeViewItem. The mouse handlers arm editing only while
 * that item is selected, and a later mouse release that is not right or middle sets IsEditing,
 * whose setter also updates the adorner's visibility. Return, Escape or focus loss end the edit,
 * and the saved previous text comes back when the edit is cancelled or left empty. IsTextChanged
 * compares the saved text with the box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for EditBox.xaml
    /// </summary>
    public sealed partial class EditBox : TextBlock
    {                
        private EditBoxAdorner      m_adorner;
        private TextBox             m_textBox; 
        private bool                m_canBeEdit;                
        private bool                m_isMouseWithinScope;
        private TreeViewItem        m_treeViewItem;
        private string              m_prevText;
        private bool                m_isReadOnly;

        #region DependencyProperty
        /// <summary>
        /// Static, and registered by the constructor of the first instance only.
        /// </summary>
        private static DependencyProperty IsEditingProperty;
        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set
            {
                SetValue(IsEditingProperty, value);
                // Relies on m_adorner, which OnLoaded creates.
                m_adorner.UpdateVisibilty(value);
            }
        }

        #endregion

        /// <summary>
        /// Property
        /// </summary>
        private bool IsParentSelected
        {
            get
            {
                // Before OnLoaded finds a TreeViewItem, hovering never arms editing.
                if(null == m_treeViewItem) return false;

                return m_treeViewItem.IsSelected;
            }
        }

        public string PreviousText
        {
            get { return m_prevText; }
        }

        #region Constructor and Destructor
        public EditBox()
        {
            InitializeComponent();
            // Registering the same property name twice throws, so only the first constructed
            // instance registers it.
            if(null == IsEditingProperty)
            {
                IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(bool), typeof(EditBox), new FrameworkPropertyMetadata(false));
            }            
        }
        #endregion

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // MakeReadOnly only has effect if called before Loaded fires; it does not remove a box
            // or adorner that already exists.
            if(m_isReadOnly == false)
            {
                #region Create textbox
                if (null == m_textBox)
                {
                    m_textBox                       = new TextBox();
                    m_textBox.BorderThickness       = new Thickness(1);              
                    m_textBox.MaxLength             = 50;
                    m_textBox.KeyDown               += OnTextBoxKeyDown;
                    m_textBox.LostKeyboardFocus     += OnTextBoxLostKeyboardFocus;
                }
                #endregion
                #region Create adorner

                if (null == m_adorner)
                {
                    m_adorner = new EditBoxAdorner(this, m_textBox);
                }

                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                // Returning here also skips the parent lookup; since each part is null-checked, a
                // later Loaded event retries.
                if (null == adornerLayer)
                {
                    return;
                }
                // Keeps the adorner from being added a second time when Loaded fires again.
                if(null == m_adorner.Parent)
                {
                    adornerLayer.Add(m_adorner as Adorner);
                }
                #endregion
                #region Get parent
                if (null == m_treeViewItem)
                {
                    m_treeViewItem = GetDependencyObjectFromVisualTree(this, typeof(TreeViewItem)) as TreeViewItem;
                }
                #endregion

            }
        }

        public void MakeReadOnly()
        {
            m_isReadOnly = true;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);                                

            // Arms editing only when the item is already selected, so the click that selects an
            // item does not itself start an edit.
            if(IsEditing == false && IsParentSelected == true)
            {
                m_canBeEdit = true;
            }                
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            m_isMouseWithinScope = false;
            // Leaving the control disarms both triggers, so a click must come from a fresh hover
            // or click over a selected item.
            m_canBeEdit = false;

        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {            
            base.OnMouseUp(e);

            if (e.ChangedButton == MouseButton.Right || e.ChangedButton == MouseButton.Middle)
            {
                return;
            }

            if (!IsEditing)
            {
                if (e.Handled == false)
                {
                    if(m_canBeEdit == true || m_isMouseWithinScope == true)
                    {
                        IsEditing = true;

                        if(m_textBox != null)
                        {
                            // Saved for the Escape or empty-text restore and for IsTextChanged.
                            m_prevText = m_textBox.Text;
                        }                                                
                    }                    
                }

                if(IsParentSelected)
                {
                    m_isMouseWithinScope = true;
                }
            }
        }
        
        
        
        public void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Return and Escape toggle the state, and F2 can only start an edit. For example,
            // Return while editing sets IsEditing and m_canBeEdit to false.
            if (e.Key == Key.Return || e.Key == Key.Escape || (IsEditing == false && e.Key == Key.F2))
            {
                IsEditing = !IsEditing;
                m_canBeEdit = IsEditing;

                if (IsEditing == true)
                {
                    m_prevText = m_textBox.Text;
                }

                // Escape, or an empty box, puts back the text saved when editing began; on F2 that
                // text was just saved, so nothing changes.
                if (e.Key == Key.Escape || string.IsNullOrEmpty(m_textBox.Text))
                {
                    m_textBox.Text = m_prevText;
                }

                if (m_treeViewItem != null)
                {
                    // Moving focus to the tree item takes keyboard focus from the TextBox and
                    // raises OnTextBoxLostKeyboardFocus.
                    m_treeViewItem.Focus();
                }                
            }
        }


        private void OnTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {           
            IsEditing = false;
            // The enclosing item is cast to LayoutFolderTreeViewItem and is only used when the box
            // holds text.
            LayoutFolderTreeViewItem ltvi = GetDependencyObjectFromVisualTree(this, typeof(TreeViewItem)) as LayoutFolderTreeViewItem;

            // 기본값으로 돌아가기
            if (string.IsNullOrEmpty(m_textBox.Text))
            {
                m_textBox.Text = m_prevText;
            }
            else
            {
                // A non-empty edit is passed on to the tree item together with the original event.
                ltvi.OnTextBoxLostKeyboardFocus(sender, e);
            }            
        }

        /// <summary>
        /// Checks the start object itself, then each visual parent in turn, and returns null when
        /// no ancestor matches the type.
        /// </summary>
        private DependencyObject GetDependencyObjectFromVisualTree( System.Windows.DependencyObject startObject, System.Type type )
        {
            System.Windows.DependencyObject parent = startObject;
            while ( parent != null )
            {
                if ( type.IsInstanceOfType( parent ) )
                {
                    break;
                }
                parent = System.Windows.Media.VisualTreeHelper.GetParent( parent );
            }

            return parent;
        }

        public bool IsTextChanged()
        {            
            // Compares string values, and returns false when the text box was never created.
            if(m_textBox != null && m_prevText != m_textBox.Text)
            {
                return true;
            }
            return false;
        }
    }
}
