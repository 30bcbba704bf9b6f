using System.Collections.Generic;
using MineLia.Util;
using System.Windows.Media.Imaging;

namespace IxteTia.Controls
{
    public class EquationLabelCache
    {
        #region EquationImageCacheObject state

        /// <summary>
        /// Object cached that holds the image and it's base line.
        /// </summary>
        private class EquationImageCacheObject : ImageCacheObject
        {
            #region PixelBaseline property

            /// <summary>
            /// Gets the pixel baseline, that is the pixel number of the "zero base line".
            /// </summary>
            public int PixelBaseline { get; private set; }
            #endregion

            /// <summary>
            /// The equation image cacheobject.
            /// </summary>                          
            /// <param name="img">The image cached.</param>
            /// <param name="pixelBaseline">The pixel baseline of the image.</param>
            public EquationImageCacheObject(BitmapSource img, int pixelBaseline)
                : base(img)
            {
                PixelBaseline = pixelBaseline;
            }
        }

        #endregion

        private readonly object SyncLock = new object();
        private static EquationLabelCache instance;
        private static readonly object InstanceLock = new object();
        private IDictionary<string, EquationImageCacheObject> labelMap = new Dictionary<string, EquationImageCacheObject>();
        private int nPixels;
        private int nGet;
        private int nGetFound;
        private const int MAX_SIZE_PIXELS = 1000000;

        public static EquationLabelCache GetInstance()
        {
            lock (InstanceLock)
            {
                if (instance == null)
                {
                    instance = new EquationLabelCache();
                }
                return instance;
            }
        }

        /// <summary>
        /// Gets from the cache.
        /// </summary>
        /// <returns>Returns the ImageSource if it exist in the cache. Or otherwise null.</returns>
        public BitmapSource Get(string tag, out int pixelBaseline)
        {
            lock (SyncLock)
            {
                nGet++;
                EquationImageCacheObject cacheObj;
                if (labelMap.TryGetValue(tag, out cacheObj))
                {
                    nGetFound++;
                    pixelBaseline = cacheObj.PixelBaseline;
                    return cacheObj.GetImage();
                }
                else
                {
                    pixelBaseline = 0;
                    return null;
                }
            }
        }

        /// <summary>
        /// Adds or overwrite an existing cached tag.
        /// </summary>
        public void Add(string tag, BitmapSource img, int pixelBaseline)
        {
            lock (SyncLock)
            {
                // Update number of pixels before adding the element. If too many pixels, clear the cache.
                if (labelMap.ContainsKey(tag))
                {
                    EquationImageCacheObject oldImg = labelMap[tag];
                    nPixels = nPixels - oldImg.PixelHeight * oldImg.PixelWidth;
                }
                labelMap[tag] = new EquationImageCacheObject(img, pixelBaseline);
                nPixels = nPixels + img.PixelHeight * img.PixelWidth;

                if (nPixels > MAX_SIZE_PIXELS)
                {
                    labelMap.Clear();
                    nPixels = 0;
                }
            }
        }

        public override string ToString()
        {
            lock (SyncLock)
            {
                return labelMap.Count + " labels, " + nPixels + " pixels, " + nGetFound + "/" + nGet + " hits";
            }
        }
    }
}
