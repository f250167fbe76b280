/*
 * Turns a camera status value into localized display text for WPF bindings. Convert takes the
 * value's ToString() text and compares it with the names of VCM_CameraStatusType members, and on a
 * match replaces it with a string resource from the current application. Unmatched text passes
 * through unchanged, and null gives an empty string. ConvertBack always returns null, so nothing
 * is converted back.
 */
using System;
using System.Windows.Data;
using VCM;

namespace Viewer
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes")]
    public sealed class CameraStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            // Resource keys; each must exist in the application's resources, because FindResource
            // throws when a key is not found.
            string resourceStringStatusRecording = "stringConstantStatusRecording";
            string resourceStringStatusMonitoring = "stringConstantStatusMonitoring";
            string resourceStringStatusDisabled = "stringConstantStatusDisabled";
            string resourceStringStatusIdle = "stringConstantStatusIdle";
            string resourceStringStatusError = "stringConstantStatusError";
            string resourceStringStatusUnlicensed = "stringConstantStatusUnlicensed";
            string resourceStringStatusConnecting = "stringConstantStatusConnecting";

            string cameraStatusText = string.Empty;
            if (value != null)
            {
                cameraStatusText = value.ToString();
                // String.Compare with two arguments is case-sensitive and culture-aware, so
                // "statusrecording" does not match. The checks are separate ifs on one variable,
                // so each later check sees the text produced by earlier ones; this relies on no
                // localized string equalling a status name.
                if (String.Compare(cameraStatusText, VCM_CameraStatusType.StatusRecording.ToString()) == 0)
                    cameraStatusText = System.Windows.Application.Current.FindResource(resourceStringStatusRecording).ToString();

                if (String.Compare(cameraStatusText, VCM_CameraStatusType.StatusMonitoring.ToString()) == 0)
                    cameraStatusText = System.Windows.Application.Current.FindResource(resourceStringStatusMonitoring).ToString();

                if (String.Compare(cameraStatusText, VCM_CameraStatusType.StatusConnecting.ToString()) == 0)
                    cameraStatusText = System.Windows.Application.Current.FindResource(resourceStringStatusConnecting).ToString();

                if (String.Compare(cameraStatusText, VCM_CameraStatusType.StatusIdle.ToString()) == 0)
                    cameraStatusText = System.Windows.Application.Current.FindResource(resourceStringStatusIdle).ToString();

                if (String.Compare(cameraStatusText, VCM_CameraStatusType.Disabled.ToString()) == 0)
                    cameraStatusText = System.Windows.Application.Current.FindResource(resourceStringStatusDisabled).ToString();

                if (String.Compare(cameraStatusText, VCM_CameraStatusType.ERR_CAMERA_STATUS.ToString()) == 0)
                    cameraStatusText = System.Windows.Application.Current.FindResource(resourceStringStatusError).ToString();

                if (String.Compare(cameraStatusText, VCM_CameraStatusType.ERR_UNLICENSED.ToString()) == 0)
                    cameraStatusText = System.Windows.Application.Current.FindResource(resourceStringStatusUnlicensed).ToString();

                // StatusUpgrading is shown with the same text as ERR_CAMERA_STATUS.
                if (String.Compare(cameraStatusText, VCM_CameraStatusType.StatusUpgrading.ToString()) == 0)
                    cameraStatusText = System.Windows.Application.Current.FindResource(resourceStringStatusError).ToString();

                // Returns the localized text for a matched status, or the value's own text when
                // nothing matched.
                return cameraStatusText;
            }

            // Reached only when value is null, returning the empty string.
            return cameraStatusText;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
             System.Globalization.CultureInfo culture)
        {
            // Returns null for any input.
            return null;
        }
    }
}
