// Stand-in for Xceed.Wpf.Toolkit's ColorPicker and ColorItem: a control keeping the selected color and
// the available and standard color lists with their headers. Nothing is drawn.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class ColorItem
    {
        public ColorItem(Color? color, string name)
        {
            Color = color;
        }

        public Color? Color { get; set; }
    }

    public class ColorPicker : Control
    {
        private Color selectedColor;

        /// <summary>Raised when the selected color changes.</summary>
        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged;

        public Color SelectedColor
        {
            get { return selectedColor; }
            set
            {
                Color old = selectedColor;
                selectedColor = value;
                if (old != value && SelectedColorChanged != null)
                    SelectedColorChanged(this, new RoutedPropertyChangedEventArgs<Color>(old, value));
            }
        }

        /// <summary>Whether the color drop-down is open.</summary>
        public bool IsOpen { get; set; }

        public ObservableCollection<ColorItem> AvailableColors { get; set; } = new ObservableCollection<ColorItem>();
        public string AvailableColorsHeader { get; set; }
        public bool ShowAvailableColors { get; set; } = true;
        public ObservableCollection<ColorItem> StandardColors { get; set; } = new ObservableCollection<ColorItem>();
        public string StandardColorsHeader { get; set; }
        public bool ShowStandardColors { get; set; } = true;
    }
}
