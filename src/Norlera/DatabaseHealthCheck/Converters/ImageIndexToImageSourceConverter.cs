/*
 * Converts image list indexes into WPF image sources for data binding, caching each converted
 * bitmap by index in a single shared instance. A binding value that is a sequence of indexes is
 * first combined into one composite index, and anything else is converted to an int. Conversion
 * back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

using Quest.Toad.Controls;

using ColorConverter = System.Windows.Media.ColorConverter;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck.Converters
{
	internal sealed class ImageIndexToImageSourceConverter : IValueConverter
	{
		private readonly Dictionary<int, ImageSource> _imageSourceCache = new Dictionary<int, ImageSource>();

		private ImageIndexToImageSourceConverter()
		{
		}

		private static ImageSource GetImageSource(int index)
		{
			var bitmap = GlobalComponent.Instance.ImageList.Images[index];
			return bitmap.ToBitmapSource();
		}

		public ImageSource Convert(int value)
		{
			ImageSource result;
			// The check is repeated inside the lock so that two callers missing the same index add
			// only one entry; Add would throw on a duplicate key.
			if (!_imageSourceCache.TryGetValue(value, out result))
			{
				lock(_imageSourceCache)
				{
					if (!_imageSourceCache.TryGetValue(value, out result))
					{
						result = GetImageSource(value);
						_imageSourceCache.Add(value, result);
					}
				}
			}
			return result;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var composite = value as IEnumerable<int>;
			if (composite != null)
				return Convert(CompositeImageManager.CompositeImageIndex(composite.ToArray()));
			return Convert(System.Convert.ToInt32(value));
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		public static readonly ImageIndexToImageSourceConverter Instance = new ImageIndexToImageSourceConverter();
	}
}
