/*
 * Turns an InlineMessageType into a 24-pixel icon for WPF bindings. Warning, Error and Information
 * each map to their own pack URI, None yields no image, and any other value falls back to the
 * warning icon. A new bitmap is built on every call, and the converter works in one direction
 * only.
 */
using System;
using System.Windows.Data;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;
using Bravaza.Model;
namespace ZenneRo.UserControls
{
    [ValueConversion(typeof(InlineMessageType), typeof(ImageSource))]
    public class MessageTypeToImageUrlConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // A binding whose target property is not typed ImageSource gets null instead of an
            // image.
            if (targetType != typeof(ImageSource))
                return null;
            string imageSourceUrlPath;
            switch ((InlineMessageType)value)
            {
                case InlineMessageType.Warning:
                    imageSourceUrlPath = "pack://application:,,,/Resources/Images/warning-24px.png";
                    break;

                case InlineMessageType.Error:
                    imageSourceUrlPath = "pack://application:,,,/Resources/Images/forbidden-24px.png";
                    break;

                case InlineMessageType.Information:
                    imageSourceUrlPath = "pack://application:,,,/Resources/Images/information-24px.png";
                    break;

                case InlineMessageType.None:
                    // None shows no image.
                    return null;

                // Values outside the named members, such as a cast integer, reuse the warning
                // icon.
                default:
                    imageSourceUrlPath = "pack://application:,,,/Resources/Images/warning-24px.png";
                    break;
            }
            // In the designer, the chosen icon is replaced by one fixed file path, whatever the
            // message type.
            if(DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                imageSourceUrlPath = "C:\\Projects\\Bravaza\\BravazaDropbox\\ZenneRo\\Resources\\Images\\forbidden-24px.png";
            }
            return new BitmapImage(new Uri(imageSourceUrlPath, UriKind.RelativeOrAbsolute));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
