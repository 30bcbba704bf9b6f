/*
 * RibbonButton with two extra dependency properties, Icon and Text. Both default to null and can
 * be bound or styled like any dependency property.
 */
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Media.Imaging;

namespace IxteTia.Controls
{
	public class RibbonToolBarButton : RibbonButton
	{
		public BitmapSource Icon
		{
			get { return (BitmapSource)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// Registration uses UIPropertyMetadata with only a default value, so changing these
		/// properties triggers no callback or layout option.
		/// </summary>
		public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(BitmapSource), typeof(RibbonToolBarButton), new UIPropertyMetadata(null));
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(RibbonToolBarButton), new UIPropertyMetadata(null));
	}
}
