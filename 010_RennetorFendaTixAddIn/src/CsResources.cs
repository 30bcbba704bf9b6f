/*
 * Supplies product-specific resources extracted under the per-user settings folder: 16×16 and
 * 32×32 icon ImageLists, single icon files, the splash bitmap and localized strings. The
 * constructor compares the resources package timestamp with the last icon-extraction date. From
 * that it either takes the lists from a ResourceUnpacker, waiting for its unpack task, or rebuilds
 * them from cached strip bitmaps or the Icons folder. The lists live in static fields, so every
 * instance shares them whatever product name it was given. WriteImageListToBitmap produces the
 * kind of strip the constructor reads back, and localization calls set up the LLutil helper on
 * first use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Globalization;
using LLutil;

namespace Rennetor.FendaTix.AddIn {
  public class CsResources {
    private readonly string _extractFolder;
    private string _productName;
    /// <summary>
    /// Static: once any constructor sets this true, later constructions skip the timestamp check
    /// and only record their own extract folder and product name.
    /// </summary>
    public static bool _allIconsAreExtracted = false;
    private static List<ZipFile.CompressedFileEntry> _rennetorUtilPackageEntries;
    private static ImageList _imageList;
    private static ImageList _largeImageList;
    private bool cacheNeedsToBeRecreated;

    /// <summary>
    /// True when the icons had to be re-extracted or loading failed, which tells callers the cached
    /// strips are out of date.
    /// </summary>
    public bool CacheNeedsToBeRecreated {
      get { return cacheNeedsToBeRecreated; }
      private set { cacheNeedsToBeRecreated = value; }
    }

    public string ExtractFolder {
      get { return _extractFolder; }
    }

    public string ProductName {
      get { return _productName; }
    }

    public static string GetIconsFolder(string productName) {
      return Path.Combine(Path.Combine(CsPaths.CsSettingsFolder, productName), "Icons");
    }

    public CsResources(string productName, bool useImageStrip, ResourceUnpacker resourceUnpacker) {
      _extractFolder = Path.Combine(CsPaths.CsSettingsFolder, productName);
      _productName = productName;

      if (!_allIconsAreExtracted) {

        try {
          DateTime resourcesPackageTimeStamp = ResourceUnpacker.GetResourcesLastWriteDateTime(CsPaths.GetCsPath(CsPaths.CsPath.RennetorResourcePackageFile));
          DirectoryInfo allIconsExtractFolder = new DirectoryInfo(Path.Combine(ExtractFolder, "Icons"));
          DateTime allIconsLastExtractTimeStamp = ResourceUnpacker.GetAllIconsExtractDate(allIconsExtractFolder);
          string cachedImageListFileName = Path.Combine(ExtractFolder, "imageList.bmp");
          string cachedLargeImageListFileName = Path.Combine(ExtractFolder, "largeImageList.bmp");
          string cachedImageListItemNamesFileName = Path.Combine(ExtractFolder, "imageList.txt");
          string cachedLargeImageListItemNamesFileName = Path.Combine(ExtractFolder, "largeImageList.txt");

          //If the resources package have changed since the icons were extracted we need to extract all of them again.
          if (resourcesPackageTimeStamp > allIconsLastExtractTimeStamp) {
            Trace.WriteLine("Icons needs to extracted.");
            CacheNeedsToBeRecreated = true;

            // Waits only when the unpacker has not extracted the icons yet and its static task
            // exists and has not run to completion. A faulted or cancelled task also counts as not
            // completed, and Task.WaitAll then throws into the catch below.
            if (!resourceUnpacker.AllIconsAreExtracted && ResourceUnpacker.UnpackTask != null && ResourceUnpacker.UnpackTask.Status != TaskStatus.RanToCompletion) {
              Task.WaitAll(ResourceUnpacker.UnpackTask);
            }
            _imageList = resourceUnpacker.ImageList;
            _largeImageList = resourceUnpacker.LargeImageList;
          } else {
            Trace.WriteLine("Cached icons are already extracted.");
            _allIconsAreExtracted = true;

            // AddStrip cuts the strip into images of the list's ImageSize, 16×16 by default, so a
            // 160×16 imageList.bmp yields ten icons. Line i of imageList.txt then becomes the key
            // of image i.
            if (useImageStrip) {
              _imageList = new ImageList();
              _imageList.Images.AddStrip(Image.FromStream(new MemoryStream(File.ReadAllBytes(cachedImageListFileName))));

              string[] imageNames = File.ReadAllLines(cachedImageListItemNamesFileName);
              for (int i = 0; i < imageNames.Count(); i++) {
                _imageList.Images.SetKeyName(i, imageNames[i]);
              }

              _largeImageList = new ImageList {ImageSize = new Size(32, 32)};
              _largeImageList.Images.AddStrip(Image.FromStream(new MemoryStream(File.ReadAllBytes(cachedLargeImageListFileName))));

              imageNames = File.ReadAllLines(cachedLargeImageListItemNamesFileName);
              for (int i = 0; i < imageNames.Count(); i++) {
                _largeImageList.Images.SetKeyName(i, imageNames[i]);
              }
            } else {
              // Without strips, GetImageList and GetLargeImageList fill the shared lists by
              // scanning the Icons folder, unless they were already filled.
              GetImageList();
              GetLargeImageList();
            }
          }
          // Records the extraction date after either path, so the next construction compares the
          // package against this moment.
          ResourceUnpacker.WriteAllIconsExtractDate(allIconsExtractFolder);
        } catch (Exception ex) {
          System.Diagnostics.Trace.WriteLine(ex);
          _allIconsAreExtracted = false;
          CacheNeedsToBeRecreated = true;
          _imageList = null;
          _largeImageList = null;
          return;
        }
      }
      _allIconsAreExtracted = true;
    }

    public static CultureInfo CurrentLanguage { get; set; }

    /// <summary>
    /// Runs before every localization call. The language defaults to en-US only when none was set,
    /// and the helper is initialized with the plugins folder only while it reports not being
    /// initialized.
    /// </summary>
    private static void InitializeLocalizationHelper()
    {
      if(!LLutil.LocalizationHelper.IsInitialized)
      {
        if (CurrentLanguage == null)
        {
          CurrentLanguage = CultureInfo.GetCultureInfo("en-US");
        }
        LLutil.LocalizationHelper.InitializeAll(CurrentLanguage, CsPaths.CsPluginFolder);
      }
    }

    public static string Localize(string resourceID)
    {
      InitializeLocalizationHelper();
      return LLutil.LocalizationHelper.Localize(resourceID);
    }

    public static string LocalizeError(string fileXNotFound) {
      InitializeLocalizationHelper();
      return LLutil.LocalizationHelper.LocalizeError(fileXNotFound);
    }

    public static string LocalizeAndCapitalize(string resourceID, bool ignoreNoCapWordList = false) {
      InitializeLocalizationHelper();
      return LLutil.LocalizationHelper.LocalizeAndCapitalize(resourceID, ignoreNoCapWordList);
    }
    public static string LocalizeAndCapitalizeAll(string resourceID, bool ignoreNoCapWordList = false) {
      InitializeLocalizationHelper();
      return LLutil.LocalizationHelper.LocalizeAndCapitalizeAll(resourceID);
    }

    public FileInfo ExtractSplashImageResource() {
      // The util package's entry list is read once and kept in a static field for all instances.
      if (_rennetorUtilPackageEntries == null) {
        _rennetorUtilPackageEntries = ZipFile.ReadZipCompressedFile(new FileInfo( CsPaths.GetCsPath(CsPaths.CsPath.RennetorUtilPackageFile)));
      }
      //Extract only the splash image
      foreach (ZipFile.CompressedFileEntry entry in _rennetorUtilPackageEntries) {
        // Extracts every entry whose name starts with splash.bmp and whose size is non-zero in
        // either size field. The returned FileInfo points at ExtractFolder/splash.bmp whether or
        // not anything was extracted, so callers must check Exists.
        if (entry.FileName.StartsWith("splash.bmp")) {
          if (entry.UncompressedSize != 0 || entry.UncompressedSize64 != 0) {
            ZipFile.ExtractZipFileEntry(entry, ExtractFolder);
          }
        }
      }
      return new FileInfo( Path.Combine(ExtractFolder, "splash.bmp"));
    }

    public FileInfo GetResourceImage(string iconName) {
      // iconName is resolved under ExtractFolder\Icons, and a missing file gives null rather than
      // a FileInfo.
      FileInfo imageFile = new FileInfo(Path.Combine(ExtractFolder, "Icons\\" + iconName));
      if (imageFile.Exists)
        return imageFile;
      else
        return null;
    }

    public ImageList GetImageList() {
      // Built once per process from the Icons folder, skipping any *_32.png: exactly 16×16 images
      // are kept, keyed by file name, and images of other sizes are disposed. Image.FromFile
      // reports an unreadable image as OutOfMemoryException, which is logged and the file skipped.
      if (_imageList == null) {
        _imageList = new ImageList(); 
        DirectoryInfo imagesLocation = new DirectoryInfo( Path.Combine(ExtractFolder, "Icons"));
        foreach (FileInfo fileInfo in imagesLocation.GetFiles("*.png")) {
          if (fileInfo.FullName.EndsWith("_32.png")) {
            continue;
          }

          Image icon = null;
          try {
            icon = Image.FromFile(fileInfo.FullName);
          } catch (OutOfMemoryException memEx) {
            DebugMsgOut.writeExceptionToFile(memEx, LogLevel.RELEASE);
          }

          if (icon != null && icon.Size.Height == 16) {
            if (icon.Size.Width == 16) {
              _imageList.Images.Add(fileInfo.Name, icon);
            } else {
              icon.Dispose();
            }
          } else if (icon != null) {
            icon.Dispose();
          }

        }
      }
      return _imageList;
    }

    public ImageList GetLargeImageList() {
      // Same scheme as GetImageList, but over *_32.png files, keeping only 32×32 images in a list
      // whose ImageSize is 32×32.
      if (_largeImageList == null) {
        _largeImageList = new ImageList {ImageSize = new Size(32, 32)};
        DirectoryInfo imagesLocation = new DirectoryInfo(Path.Combine(ExtractFolder, "Icons"));
        foreach (FileInfo fileInfo in imagesLocation.GetFiles("*_32.png")) {
          Image icon = null;

          try {
            icon = Image.FromFile(fileInfo.FullName);
          } catch (OutOfMemoryException memEx) {
            DebugMsgOut.writeExceptionToFile(memEx, LogLevel.RELEASE);
          }

          if (icon != null && icon.Size.Height == 32) {
            if (icon.Size.Width == 32) {
              _largeImageList.Images.Add(fileInfo.Name, icon);
            } else {
              icon.Dispose();
            }
          } else if (icon != null) {
            icon.Dispose();
          }

        }
      }
      return _largeImageList;
    }

    internal static ImageList ImageList {
      get { return _imageList; }
    }

    private static ImageList allLargeIconsImageList;
    private static ImageList allSmallIconsImageList;

    internal static ImageList GetAllIconsImageList(string iconsFolder, bool largeIcons ) {

      // Both lists are filled from the folder given on the first call. Later calls return the same
      // lists even when passed a different iconsFolder.
      if (allSmallIconsImageList == null || allLargeIconsImageList == null) {
        allSmallIconsImageList = new ImageList();
        allLargeIconsImageList = new ImageList() { ImageSize = new Size(32, 32) };

        PopulateImageListsWithAllIcons(iconsFolder, allSmallIconsImageList, allLargeIconsImageList);
      }

    if (largeIcons) {
        return allLargeIconsImageList;
    }
    return allSmallIconsImageList;
  }

    

    public static void PopulateImageListsWithAllIcons(string iconsFolder, ImageList smallImages, ImageList largeImages) {

      DirectoryInfo imagesLocation = new DirectoryInfo(iconsFolder);
      // Files ending in _32.png go to the large list without a size check, while other PNGs are
      // kept only when exactly 16×16. A failure on one file is logged and the loop moves on.
      foreach (FileInfo fileInfo in imagesLocation.GetFiles("*.png")) {
        try {
          Stream myStreamicOn = File.OpenRead(fileInfo.FullName);
          using (myStreamicOn) {
            if (fileInfo.Name.EndsWith("_32.png")) {
              largeImages.Images.Add(fileInfo.Name, Image.FromStream(myStreamicOn));
            } else {
              Image icon = Image.FromStream(myStreamicOn);

              if (icon != null) {
                if (icon.Size.Height == 16 && icon.Size.Width == 16) {
                  smallImages.Images.Add(fileInfo.Name, icon);
                } else {
                  icon.Dispose();
                }
              }
            }
            myStreamicOn.Close();

          }
        } catch (OutOfMemoryException memEx) {
          DebugMsgOut.writeExceptionToFile(memEx, LogLevel.RELEASE);
        } catch (Exception ex) {
          DebugMsgOut.writeExceptionToFile(ex, LogLevel.RELEASE);
        }
      }
    }

    /// <summary>
    /// Builds a horizontal strip with one slot per requested name. Icons that cannot be found are
    /// skipped, so found icons take consecutive slots and unused slots at the right stay
    /// transparent. For a 16×16 size and names a, missing, b, the bitmap is 48×16 and the result
    /// maps a→0 and b→1.
    /// </summary>
    public Dictionary<string, int> WriteImageListToBitmap(Size imageSize, FileInfo outputFile, bool preserveOriginalImageSize, List<string> images) {
      Dictionary<string, int> hashedPositions = new Dictionary<string, int>();
      try {
        using (Bitmap bmp = new Bitmap(imageSize.Width * images.Count, imageSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb)) {
          using (Graphics graphics = Graphics.FromImage(bmp)) {
          int finalPos = 0;
          foreach (string iconName in images) {
            FileInfo image = GetResourceImage(iconName);
            if (image != null && image.Exists) {
              using (Image icon = Image.FromFile(image.FullName)) {
                if (preserveOriginalImageSize) {
                  // The offset is computed in integer arithmetic before Math.Floor, e.g. a
                  // 15-pixel-wide icon in a 32-pixel slot gets (32−15)/2 = 8.
                  double tmp = ((imageSize.Width - icon.Width) / 2);
                  int xPos = (int) Math.Floor(tmp);
                 
                  tmp = ((imageSize.Height - icon.Height) / 2);
                  int yPos = (int) Math.Floor(tmp); 
                  graphics.DrawImage(icon, new Rectangle(imageSize.Width*finalPos + xPos, yPos, icon.Width, icon.Height));
                       
                }
                else {
                  graphics.DrawImage(icon, new Rectangle(imageSize.Width*finalPos, 0, imageSize.Width, imageSize.Height));
                }
                hashedPositions.Add(iconName, finalPos);
                finalPos++;
              }
            }

          }
          }
          bmp.Save(outputFile.FullName, System.Drawing.Imaging.ImageFormat.Bmp);
        }
      } catch (Exception ex) {
        MessageBox.Show(ex.Message + (ex.InnerException != null ? ex.InnerException.Message : ""));
        hashedPositions.Clear();
      }
      return hashedPositions;
    }
  }
}
