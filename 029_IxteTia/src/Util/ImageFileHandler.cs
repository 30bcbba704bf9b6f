/*
 * Renders equation text to a PNG file through CsTextRenderer and reports either the image size or
 * the parse error as ImageInfo. The public method runs the rendering synchronously on the window
 * manager's WPF dispatcher and returns its result to the caller.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using Rennetor.NData;
using Communication.Util;
using IxteTia.Controls;
using IxteTia.TextRenderer;

namespace IxteTia.Util
{
  class ImageFileHandler : IImageFileHandler
  {
    private readonly DesktopApplication desktopApp;

    public
    ImageFileHandler (DesktopApplication desktopApp)
    {
      this.desktopApp = desktopApp;
    }

    public
    ImageInfo
    CreateEquationImageFile (string filePath, String equation)
    {
      // Null or empty input returns null without using the dispatcher.
      if (equation == null || equation.Length == 0) return null;

      return desktopApp.WindowManager.GetDispatcher ().Invoke (System.Windows.Threading.DispatcherPriority.Normal, (Func<ImageInfo>)(
        () =>
        {
          return DoCreateEquationImageFile (filePath, equation, true);
        })
      ) as ImageInfo;
    }

    private ImageInfo
    DoCreateEquationImageFile (string filePath, string equation, bool isLoggingEnabled = false)
    {
      CsTextRenderer textRenderer = new CsTextRenderer (WidgetUtil.DefaultFont, true);
      // A failed SetText returns an ImageInfo with only ErrorString set, rather than null. An
      // empty parse error is replaced by generic text.
      if (!textRenderer.SetText (cstextrenderer.MTR_Encoding.MTR_ENCODING_UTF8, equation))
      {
        var errorInfo = textRenderer.GetErrorInfo ();
        if (isLoggingEnabled)
        {
          CsTextRendererErrorLogger.Log (errorInfo);
        }

        var info = new ImageInfo ();
        var parseError = errorInfo.ParseError;
        String errorString = "".Equals (parseError) ? "#LaTeX parse error" : parseError;
        info.ErrorString = errorString;
        return info;
      }
      int width = textRenderer.GetWidth ();
      int height = textRenderer.GetHeight ();

      if (width > 0 && height > 0)
      {
        int resolution = CsTextRenderer.defaultFontResolution;
        PixelFormat pf = PixelFormats.Pbgra32;
        // Pbgra32 uses 32 bits per pixel, so the stride is width × 4 bytes: a 100 × 20 image has
        // 400-byte rows and an 8000-byte buffer.
        int stride = (width * pf.BitsPerPixel + 7) / 8;
        byte[] pixels = new byte[stride * height];
        // The buffer is pinned so the renderer can write through a raw address while the garbage
        // collector cannot move it. It is unpinned as soon as rendering ends.
        GCHandle pinnedMemory = GCHandle.Alloc (pixels, GCHandleType.Pinned);
        try
        {
          textRenderer.Render (cstextrenderer.MTR_ImageFormat.MTR_IMAGE_FORMAT_RGB, pinnedMemory.AddrOfPinnedObject (),
            width, height);
        }
        finally
        {
          pinnedMemory.Free ();
        }
        // The renderer's default resolution is used for both axes and returned as Dpi.
        BitmapSource source = BitmapSource.Create (width, height, resolution, resolution, pf, null,
          pixels, stride);

        // FileMode.Create replaces any existing file at filePath.
        using (FileStream fs = new FileStream (filePath, FileMode.Create))
        {
          PngBitmapEncoder encoder = new PngBitmapEncoder ();
          encoder.Frames.Add (BitmapFrame.Create (source));
          encoder.Save (fs);
        }

        return new ImageInfo {Width = width, Height = height, Dpi = resolution};
      }
      else
      {
        return null;
      }
    }
  }
}
