/*
 * Loads icons as bitmaps and caches them, makes faded grey copies for disabled states, and finds
 * an ancestor of a given type in the element tree. The GetImageSource overloads narrow down to the
 * width-based loader: they fill in defaults, handle the "_add" icon variant and choose the width.
 * IconSizeModifier scales the decoded width and is part of the cache key, so icons are cached per
 * scale.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Rennetor.Util;

namespace MineLia.Util {
    public class ControlsUtil {

        private static BitmapSource MakeFormatConvertedImage(BitmapSource image, PixelFormat pixelFormat) {
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen()) {
                // Gray32Float has no alpha channel, so the opacity mask made from the original
                // image below puts back its transparent areas.
                drawingContext.DrawImage(new FormatConvertedBitmap(image, pixelFormat, null, 0), new Rect(0, 0, image.Width, image.Height));
            }
            drawingVisual.OpacityMask = new ImageBrush(image);
            // Halves the opacity so the grey copy looks faded.
            drawingVisual.Opacity = 0.5;

            // The output keeps the source's pixel size and DPI.
            RenderTargetBitmap result = new RenderTargetBitmap(image.PixelWidth, image.PixelHeight, image.DpiX, image.DpiY, PixelFormats.Pbgra32);
            result.Render(drawingVisual);
            return result;
        }

        public static BitmapSource GetDisabledImage(BitmapSource image) {
            return MakeFormatConvertedImage(image, PixelFormats.Gray32Float);
        }

        public static BitmapSource GetImageSource(string icon) {
            return GetImageSource(icon, true);
        }

        public static BitmapSource GetImageSource(string icon, bool showAdd) {
            return GetImageSource(icon, showAdd, -1);
        }

        /// <summary>
        /// Empty or null names give null. Names ending in "_add.png" are drawn 24 wide when showAdd
        /// is true; otherwise "_add" is removed and the call repeats, so "open_add.png" becomes
        /// "open.png" at width 16. A positive iconWidth overrides either width.
        /// </summary>
        public static BitmapSource GetImageSource(string icon, bool showAdd, int iconWidth) {
            if (icon == null || icon.Length == 0) {
                return null;
            }
            int width = 16;
            if(icon.EndsWith("_add.png")) {
                if (showAdd) {
                    width = 24;
                } else {
                    icon = icon.Replace("_add", "");
                    return GetImageSource(icon, showAdd, iconWidth);
                }
            }
            if (iconWidth > 0) {
                width = iconWidth;
            }

            return GetImageSource(icon, width);
        }

        public static double IconSizeModifier { get; set; }

        /// <summary>
        /// Relative names are cached under "name_width_modifier", such as "open.png_16_1.5", while
        /// rooted paths skip the cache and are read fully at load. The key is built from the name
        /// as given, before any substitution below, so later lookups find the same entry.
        /// </summary>
        public static BitmapImage GetImageSource(string icon, int width) {
            bool loadIntoCache = !Path.IsPathRooted(icon);
            string key = icon + "_" + width + "_" + IconSizeModifier;
            BitmapImage img = null;
            ImageCache cache = ImageCache.GetInstance();
            if (loadIntoCache) {
                img = cache.Get(key);
            }
            if (img == null) {

                // At the default width with a scale above 1, a "_32.png" version in the icons
                // folder is used instead, if that file exists.
                if (width == 16 && IconSizeModifier > 1) {
                    string newIcon = icon.Replace(".png", "_32.png");
                    if (File.Exists(SystemUtil.GetIconsRoot() + @"\" + newIcon)) {
                        icon = newIcon;
                    }
                }

                // Any name that is not a rooted path to an existing file is taken as relative to
                // the icons folder.
                if (!File.Exists(icon) || !Path.IsPathRooted(icon)) {
                    icon = SystemUtil.GetIconsRoot() + @"\" + icon;
                }
                Uri url = new Uri(icon, UriKind.Absolute);
                img = new BitmapImage();
                img.BeginInit();
                if (!loadIntoCache) {
                    img.CacheOption = BitmapCacheOption.OnLoad;
                }
                img.UriSource = url;
                if (width >= 0) {
                    // Modify this parameter to increase / decrease icon width
                    img.DecodePixelWidth = (int) (width * IconSizeModifier);
                }
                try {
                    img.EndInit();
                } catch (Exception) {
                    // A file that cannot be decoded gives null, and nothing is cached for it.
                    return null;
                }
                if (loadIntoCache) {
                    cache.Add(key, img);
                }
            }
            return img;
        }

        /// <summary>
        /// Walks up from source, checking the source itself first, until an element whose type is
        /// exactly T, not a subclass. Visual elements follow the visual tree and others the logical
        /// tree; the result is null if the top is reached first.
        /// </summary>
        public static DependencyObject VisualUpwardSearch<T>(DependencyObject source) {
            while(source != null && source.GetType() != typeof(T)) {
                if(source is Visual) {
                    source = VisualTreeHelper.GetParent(source);
                } else {
                    source = LogicalTreeHelper.GetParent(source);
                }
            }
            return source;
        }
    }
}
