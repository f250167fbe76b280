using System.Windows;
using System.Windows.Controls;

namespace Viewer
{
    /// <summary> item Template selector class for video window's CamItemsControl. </summary>
    public class CamItemTemplateSelector : DataTemplateSelector
    {
        /// <summary> Sellect item Template. </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // select Template
            DataTemplate dataTemplate = (DataTemplate)Application.Current.FindResource("controlDataTemplateBlank");
            // A null item gets the blank template, so empty slots in the video window grid still
            // render; any non-null item gets the camera template.
            if (item != null)
            {
                dataTemplate = (DataTemplate)Application.Current.FindResource("CameraTemplate");
            }

            return dataTemplate;
        }
    }
}
