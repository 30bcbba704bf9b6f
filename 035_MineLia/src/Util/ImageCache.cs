using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace MineLia.Util {
 public class ImageCache {

  // Singleton instance
  static private ImageCache instance;

 private static int MAX_SIZE_PIXELS = 5000000;

  // Synchronization lock object
  private readonly object SyncLock = new object();

  // Map between requested images and image objects
  // * Use lock of SyncLock when accessing image_map or
  //   recalculating map size
  private IDictionary<string,ImageCacheObject> imageMap = 
       new Dictionary<string,ImageCacheObject>();

  // Recalculate maps size
  private int nPixels  = 0;

  // For statistics purpose
  private int nGet = 0;

  private int nGetFound = 0;

  /**
   * Retrieve singleton instance 
   */
  static public ImageCache GetInstance() {
   if(instance == null)
    instance = new ImageCache();
   return instance;
  }

  /**
   * Get an image from cache based upon its unique tag 
   */
  public BitmapImage Get(string tag) {
   lock (this.SyncLock) {
    nGet++;
     if(this.imageMap.ContainsKey(tag)) {
      nGetFound++;
      return this.imageMap[tag].GetImage();
     }
   }
   return null;
  }


  /**
   * Add an image to cache based upon its unique tag
   */
  public void Add(string tag,BitmapImage img) {
   lock (this.SyncLock) {
    if(this.imageMap.ContainsKey(tag)) {
     ImageCacheObject eco = this.imageMap[tag];
     this.nPixels-=(eco.PixelHeight*eco.PixelWidth);
    }
    
    this.imageMap[tag] = new ImageCacheObject(img);
    this.nPixels+=(img.PixelHeight*img.PixelWidth);

    if(this.nPixels>MAX_SIZE_PIXELS) {
     this.imageMap.Clear();
     this.nPixels = 0;
    }
  }
}

 public override string ToString() {
  lock (this.SyncLock) {
    return (this.imageMap.Count)+" icons, "+(this.nPixels)+" pixels, "+this.nGetFound+"/"+this.nGet+" hits";
   }
 }
} // ImageCache
} // Namespace
