// The adorner that lays the rename text box of an EditBox over the text (EditBox.OnLoaded adds it to
// the adorner layer; EditBox.IsEditing shows or hides it through UpdateVisibilty).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace Viewer
{
    public sealed class EditBoxAdorner : Adorner
    {
        private readonly VisualCollection m_visuals;
        private readonly TextBox m_textBox;

        public EditBoxAdorner(UIElement adornedElement, TextBox textBox) : base(adornedElement)
        {
            m_textBox = textBox;
            // The text box edits the EditBox's own text.
            m_textBox.SetBinding(TextBox.TextProperty, new Binding("Text")
            {
                Source = adornedElement,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            m_visuals = new VisualCollection(this);
            m_visuals.Add(m_textBox);
            m_textBox.Visibility = Visibility.Hidden;
        }

        /// <summary>The adorner layer holding the adorner, null until it is added to one.</summary>
        public new DependencyObject Parent
        {
            get { return VisualTreeHelper.GetParent(this); }
        }

        /// <summary>Shows the text box while editing, hides it otherwise.</summary>
        public void UpdateVisibilty(bool isEditing)
        {
            if (isEditing)
            {
                m_textBox.Visibility = Visibility.Visible;
                m_textBox.Focus();
                m_textBox.SelectAll();
            }
            else
            {
                m_textBox.Visibility = Visibility.Hidden;
            }
            InvalidateMeasure();
        }

        protected override int VisualChildrenCount
        {
            get { return m_visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return m_visuals[index];
        }

        protected override Size MeasureOverride(Size constraint)
        {
            m_textBox.Measure(constraint);
            return new Size(AdornedElement.DesiredSize.Width + 20, m_textBox.DesiredSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_textBox.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            return finalSize;
        }
    }
}
