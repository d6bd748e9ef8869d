/*
 * Extension methods that turn GDI+ images, icons and colors into their WPF counterparts. The Image
 * and Icon overloads first produce a Bitmap and then go through the Bitmap overload, which does
 * the handle-based conversion.
 */
using System;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck.Converters
{
    internal static class WinFormsConvertation
    {
        /// <summary>
        /// GetHbitmap creates a GDI handle that is released here once the image source has been
        /// created.
        /// </summary>
        public static BitmapSource ToBitmapSource(this Bitmap value)
        {
            // GetHbitmap allocates an unmanaged GDI bitmap. The finally block deletes it whether
            // or not the WPF conversion succeeds.
            IntPtr hBitmap = value.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        public static BitmapSource ToBitmapSource(this Image value)
        {
            return ToBitmapSource(new Bitmap(value));
        }

        public static BitmapSource ToBitmapSource(this Icon value)
        {
            return ToBitmapSource(value.ToBitmap());
        }

        /// <summary>
        /// Copies the alpha, red, green and blue bytes one to one. For example, FromArgb(128, 255,
        /// 0, 0) in GDI+ becomes the WPF color with the same four values.
        /// </summary>
        public static System.Windows.Media.Color Convert(this System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
