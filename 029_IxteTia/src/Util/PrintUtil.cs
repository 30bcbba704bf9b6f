/*
 * Prints through the WPF PrintDialog, either an image file laid out on one page or an existing
 * visual. Both overloads return when the user cancels, and rethrow any printing failure as
 * CsException("Printing_failed").
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Rennetor;
using Rennetor.NData;
using Rennetor.Util;

namespace IxteTia.Util
{
  class PrintUtil
  {
    public static void Print(String imageFile, int dpi)
    {
      PrintDialog pd = new PrintDialog();
      bool ?dRes = pd.ShowDialog();
      // Only an explicit false stops here; a null dialog result still prints.
      if (dRes.HasValue && dRes.Value == false)
        return;

      System.Windows.Media.Imaging.BitmapImage bmpImgFrame = new System.Windows.Media.Imaging.BitmapImage(new Uri(imageFile,
        UriKind.Absolute));

      // Get dpi
      float dpiXfrom = (float) bmpImgFrame.DpiX/dpi;
      float dpiYfrom = (float) bmpImgFrame.DpiY/dpi;
      // The image's WPF width is in 1/96-inch units based on its own DPI, so scaling by DpiX/dpi
      // gives pixel width × 96 / dpi. A 960-pixel image at dpi 192 becomes 480 units, which is
      // five inches.
      double phyWidthImg = bmpImgFrame.Width * dpiXfrom;
      double phyHeightImg = bmpImgFrame.Height * dpiYfrom;

      Grid grid = new Grid();
      Image img = new Image();

      img.Width = phyWidthImg;
      img.Height = phyHeightImg;
      img.Stretch = System.Windows.Media.Stretch.Uniform;
      img.Source = bmpImgFrame;
      img.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
      img.VerticalAlignment = System.Windows.VerticalAlignment.Center;
      img.Margin = new Thickness(0);
      grid.Children.Add(img);
      // The grid is fixed to the printable area, with the image centered inside it.
      grid.MinWidth = grid.MaxWidth = grid.Width = pd.PrintableAreaWidth;
      grid.MinHeight = grid.MaxHeight = grid.Height = pd.PrintableAreaHeight;
      grid.Margin = new Thickness(0);
      grid.InvalidateVisual();
      // The grid is never placed in a window, so measure and arrange have to be run by hand before
      // PrintVisual can use the layout.
      grid.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
      grid.Arrange(new Rect(new Point(0, 0), new Size(pd.PrintableAreaWidth, pd.PrintableAreaHeight)));
      grid.UpdateLayout();

      try 
      {
        pd.PrintVisual(grid, "RENNETOR Multiphysics");
      }
      catch (Exception)
      {
        throw new CsException("Printing_failed");
      }
    }

    public static void Print(Visual drawContent, String description)
    {      
      PrintDialog pd = new PrintDialog();
      bool? dRes = pd.ShowDialog();
      if(dRes.HasValue && dRes.Value == false)
        return;

      try
      {
        pd.PrintVisual(drawContent, description);
      }
      catch(Exception)
      {
        throw new CsException("Printing_failed");
      }
    }
  }
}
