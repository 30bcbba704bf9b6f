/*
 * Turns the add-in's bitmap resources into the WPF image sources the ribbon buttons take. Where WPF is
 * missing (Mono) the buttons get no image; the signatures name no WPF type, so the ribbon code that
 * calls them still runs there. The result is dynamic: the host's image properties are ImageSource.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace RENNETOR.LiveLink.Revit.UI
{
    public static class ImageUtils
    {
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public static dynamic ConertBitmapToSource(Bitmap bitmap)
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                return null;
            }
            return CreateBitmapSource(bitmap);
        }

        private static object CreateBitmapSource(Bitmap bitmap)
        {
            var hBitmap = bitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }
    }
}
