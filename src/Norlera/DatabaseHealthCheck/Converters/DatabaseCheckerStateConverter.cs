/*
 * Converts a DatabaseCheckerState into an image by mapping each of the four named states to a
 * fixed image index and passing that index to ImageIndexToImageSourceConverter.Instance;
 * converting back is not supported.
 */
using System.Windows.Data;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck.Converters
{
    internal sealed class DatabaseCheckerStateConverter:IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws InvalidCastException for a value of another type, and
            // NullReferenceException for null.
            var input = (DatabaseCheckerState) value;
            var image = 0;
            switch (input)
            {
                case DatabaseCheckerState.None:
                    image=21;    
                    break;
                case DatabaseCheckerState.Processing:
                    image=22;  
                    break;
                case DatabaseCheckerState.Success:
                    image=19;    
                    break;
                case DatabaseCheckerState.Error:
                    image= 20;    
                    break;
                // Any other value, such as an integer cast to the enum, throws here rather than
                // getting a default image.
                default:
                    throw new System.ApplicationException("Wrong logical branch.");
            }
            return ImageIndexToImageSourceConverter.Instance.Convert(image);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way, so a two-way binding that writes back would throw here.
            throw new System.NotSupportedException();
        }
    }
}
