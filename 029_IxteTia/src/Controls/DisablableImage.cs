/*
 * Makes an image look disabled without needing a second picture: whenever DisablableSource or
 * IsEnabled changes, UpdateSource sets the base Image's Source, Opacity and OpacityMask to match.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxteTia.Controls
{
    /// <summary>
    /// An image that shows its DisablableSource while enabled and a gray, faded copy of it while disabled.
    /// </summary>
    public class DisablableImage : Image
    {
        public static readonly DependencyProperty DisablableSourceProperty = DependencyProperty.Register(
            "DisablableSource", typeof(ImageSource), typeof(DisablableImage),
            new FrameworkPropertyMetadata(null, (d, e) => ((DisablableImage)d).UpdateSource()));

        public DisablableImage()
        {
            IsEnabledChanged += (s, e) => UpdateSource();
        }

        public ImageSource DisablableSource
        {
            get { return (ImageSource)GetValue(DisablableSourceProperty); }
            set { SetValue(DisablableSourceProperty, value); }
        }

        private void UpdateSource()
        {
            ImageSource source = DisablableSource;
            BitmapSource bitmap = source as BitmapSource;
            // Sources that are not bitmaps, such as drawings, cannot be converted to gray, so
            // while disabled they are only faded to half opacity.
            if (IsEnabled || bitmap == null)
            {
                Source = source;
                Opacity = IsEnabled ? 1.0 : 0.5;
                OpacityMask = null;
            }
            else
            {
                Source = new FormatConvertedBitmap(bitmap, PixelFormats.Gray8, null, 0);
                // Gray8 has no alpha channel, so the original bitmap is laid over it as an opacity
                // mask to keep its transparent areas transparent.
                OpacityMask = new ImageBrush(bitmap);
                Opacity = 0.5;
            }
        }
    }
}
