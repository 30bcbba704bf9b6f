/*
 * Shows a check box as a 16×16 icon instead of the usual box. The two icon properties and the
 * Checked, Unchecked and Indeterminate events all lead to UpdateIcon, which hands the matching
 * icon to a DisablableImage, so a disabled check box shows a faded gray icon.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxteTia.Controls
{
    /// <summary>
    /// A check box drawn as an icon: CheckedIcon while checked, UncheckedIcon otherwise.
    /// </summary>
    public class ImageCheckBox : CheckBox
    {
        public static readonly DependencyProperty CheckedIconProperty = DependencyProperty.Register(
            "CheckedIcon", typeof(ImageSource), typeof(ImageCheckBox),
            new FrameworkPropertyMetadata(null, (d, e) => ((ImageCheckBox)d).UpdateIcon()));

        public static readonly DependencyProperty UncheckedIconProperty = DependencyProperty.Register(
            "UncheckedIcon", typeof(ImageSource), typeof(ImageCheckBox),
            new FrameworkPropertyMetadata(null, (d, e) => ((ImageCheckBox)d).UpdateIcon()));

        private readonly DisablableImage image = new DisablableImage { Width = 16, Height = 16 };

        public ImageCheckBox()
        {
            Content = image;
            Checked += (s, e) => UpdateIcon();
            Unchecked += (s, e) => UpdateIcon();
            Indeterminate += (s, e) => UpdateIcon();
        }

        public ImageSource CheckedIcon
        {
            get { return (ImageSource)GetValue(CheckedIconProperty); }
            set { SetValue(CheckedIconProperty, value); }
        }

        public ImageSource UncheckedIcon
        {
            get { return (ImageSource)GetValue(UncheckedIconProperty); }
            set { SetValue(UncheckedIconProperty, value); }
        }

        private void UpdateIcon()
        {
            // IsChecked is a nullable bool and only true picks CheckedIcon, so the indeterminate
            // state (null) shows UncheckedIcon.
            image.DisablableSource = IsChecked == true ? CheckedIcon : UncheckedIcon;
        }
    }
}
