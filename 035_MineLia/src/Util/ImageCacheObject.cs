/*
 * Keeps an image as PNG-encoded bytes plus its pixel size, and builds a new BitmapImage from those
 * bytes on every GetImage call.
 */
using System.Linq;
using System.IO;
using System.Windows.Media.Imaging;


namespace MineLia.Util {
 public class ImageCacheObject {

  public int PixelWidth {get;private set;}
  public int PixelHeight {get;private set;}

  private byte[] bytes;

  /**
   * Constructor 
   */
  public ImageCacheObject(BitmapSource img) {
   MemoryStream ms = new MemoryStream();
   PngBitmapEncoder encoder = new PngBitmapEncoder();
   encoder.Frames.Add(BitmapFrame.Create(img));
   encoder.Save(ms);
   // Only the encoded bytes and the dimensions are stored as fields.
   bytes = ms.ToArray();
   PixelWidth = img.PixelWidth;
   PixelHeight = img.PixelHeight;
  }

  public BitmapImage GetImage() {
   BitmapImage bi = new BitmapImage();
   bi.BeginInit();
   bi.StreamSource = new MemoryStream(bytes);
   // Decoding at the stored width keeps the rebuilt image at its original size.
   bi.DecodePixelWidth = PixelWidth;
   bi.EndInit();

   return bi;
  }
 }
}
