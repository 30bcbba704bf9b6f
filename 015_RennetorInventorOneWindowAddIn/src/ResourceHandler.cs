/*
 * Static helpers that supply images and icons for the add-in. They load from embedded resources or
 * from files in IconsFolder, and convert between Image, Icon and the COM IPictureDisp type.
 * Lookups return null instead of throwing when a resource or file is missing, and most failures
 * are swallowed or only logged. ConvertToSize centres small images in a 32 by 32 bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Rennetor.FendaTix.AddIn;

namespace Rennetor.InventorOneWindowAddIn
{
    internal class ResourceHandler
    {
        /// <summary>
        /// While this is null, GetImagePath and GetIconFromImageName return null.
        /// </summary>
        public static string IconsFolder { get; set; }
        public static string CacheFolder { get; set; }

        #region Graphic Stuff
        /// <summary>
        /// Reads from the calling assembly's manifest, not this one's. It returns null when that
        /// assembly has no such resource.
        /// </summary>
        public static Image GetRenderPointStyleImage()
        {
            Image img = null;
            using (
                Stream iconStream =
                    Assembly.GetCallingAssembly()
                        .GetManifestResourceStream(
                            "Rennetor.InventorOneWindowAddIn.Images.no_point_render_style.bmp"))
            {
                if (iconStream != null)
                    using (Image streamImage = Image.FromStream(iconStream))
                        img = new Bitmap(streamImage);
            }
            return img;
        }
        /// <summary>
        /// Only a 32 by 32 target with an image smaller in either dimension gets the padded bitmap.
        /// Every other case, including a failure, returns a copy of the image at its own size.
        /// </summary>
        public static Bitmap ConvertToSize(Image image, string convertedImageName,
            Size convertToSize)
        {
            try
            {
                if (image.Size != convertToSize && convertToSize.Height == 32 && convertToSize.Width == 32)
                {
                    if (image.Size.Height < convertToSize.Height || image.Size.Width < convertToSize.Width)
                    {
                        var mybitmap = new Bitmap(convertToSize.Width, convertToSize.Height);
                        
                        using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(mybitmap))
                        {

                            // find the middle of the image we want to convert
                            int x = 0;
                            int y = 0;
                            // Centres with integer division: a 16 by 16 image is drawn at (8, 8),
                            // and a 19 pixel wide one at x 6. A dimension already 32 or more
                            // starts at 0 and is clipped at the edge.
                            if (image.Size.Width < convertToSize.Width)
                                x = (convertToSize.Width - image.Size.Width)/2;
                            if (image.Size.Height < convertToSize.Height)
                                y = (convertToSize.Height - image.Size.Height)/2;
                            g.DrawImage(image, x, y);
                            
                        }
                        return mybitmap;
                    }
                }
            }
            catch (Exception)
            {
                return new Bitmap(image);
            }
            return new Bitmap(image);
        }

        /// <summary>
        /// Returns the combined path only when IconsFolder is set, exists and contains the file;
        /// otherwise it returns null. Exceptions, such as invalid characters in the name, are
        /// logged.
        /// </summary>
        public static string GetImagePath(string imageName)
        {
            try
            {
                if (IconsFolder != null && Directory.Exists(IconsFolder) &&
                    File.Exists(Path.Combine(IconsFolder, imageName)))
                {
                    return Path.Combine(IconsFolder, imageName);
                }
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }
            return null;
        }

        /// <summary>
        /// Null when the file is not found or cannot become an icon.
        /// </summary>
        public static Icon GetIconFromImageName(string imageName)
        {
            try
            {
                string iconFile = GetImagePath(imageName);
                if (iconFile != null)
                {
                    return GetIconFromImage(iconFile);
                }
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }
            return null;
        }

        /// <summary>
        /// Builds the icon from the bitmap's HICON. A non-bitmap image or an unreadable file gives
        /// null.
        /// </summary>
        public static Icon GetIconFromImage(string sourceFile)
        {
            try
            {
                using (Image sourceImage = Image.FromFile(sourceFile))
                    return IconFromBitmap((Bitmap)sourceImage);
            }
            catch (Exception)
            {

            }
            return null;
        }
        /// <summary>
        /// The same conversion for an image already in memory, with null on any failure.
        /// </summary>
        public static Icon GetIconFromImage(Image SourceImage)
        {
            try
            {
                return IconFromBitmap((Bitmap)SourceImage);

            }
            catch (Exception)
            {

            }
            return null;
        }

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        private static Icon IconFromBitmap(Bitmap bitmap)
        {
            IntPtr hIcon = bitmap.GetHicon();
            try
            {
                using (Icon temp = Icon.FromHandle(hIcon))
                    return (Icon)temp.Clone();
            }
            finally
            {
                DestroyIcon(hIcon);
            }
        }

        /// <summary>
        /// A converter class from the .NET Image class and the VB.NET style IPictureDisp.
        /// </summary>
        /// <see cref="http://social.msdn.microsoft.com/Forums/en-US/netfxcompact/thread/06067e34-1109-4047-baa7-de52b6c80a19"/>
        public sealed class ConverterForImageAndIPictureDisp : System.Windows.Forms.AxHost
        {

            /// <summary>
            /// This constructor is private just to avoid instantiation of this class.
            /// </summary>
            private ConverterForImageAndIPictureDisp() : base(null)
            {
            }

            /// <summary>
            /// Converts an Image object to an IPictureDisp object. 
            /// // This method exists just to make things easier when dealing with the CommandButton's API, 
            /// which converts the Image to an IPictureDisp object before assigning the value to the Picture property. 
            /// </summary>
            /// <param name="image">The Image value that needs to be converted to an IPictureDisp. 
            /// This should not be null.</param>
            /// <returns>The converted value for the Image object.</returns>
            public static stdole.IPictureDisp Convert(System.Drawing.Image image)
            {
                // GetIPictureDispFromPicture is a protected static member of AxHost, so it can be
                // called only from a subclass such as this one. Mono has no OLE pictures: no image there.
                if (Type.GetType("Mono.Runtime") != null) return null;
                return (stdole.IPictureDisp)(System.Windows.Forms.AxHost.GetIPictureDispFromPicture(image));
            }

            /// <summary>
            /// Converts an IPictureDisp object to an Image object.
            /// </summary> 
            /// <param name="picture">The IPictureDisp value that needs to be converted to an Image. 
            /// This should not be null.</param>
            /// <returns>The converted value for the IPictureDisp object.</returns>
            public static System.Drawing.Image Convert(stdole.IPictureDisp picture)
            {
                return (System.Windows.Forms.AxHost.GetPictureFromIPictureDisp(picture));
            }

            /// <summary>
            /// Converts an Image object to an IPictureDisp object and checks handle value to see if it is >= 0.
            /// // This method exists just to make things easier when dealing with the CommandButton's API, 
            /// which converts the Image to an IPictureDisp object before assigning the value to the Picture property. 
            /// </summary>
            /// <param name="image">The Image value that needs to be converted to an IPictureDisp. 
            /// This should not be null.</param>
            /// <returns>The converted value for the Image object.</returns>
            public static stdole.IPictureDisp ConvertWithHandleCheck(System.Drawing.Image image)
            {
                // Tries up to 100 conversions and returns the first whose Handle is zero or
                // positive. If all 100 give a negative handle, it returns null.
                if (Type.GetType("Mono.Runtime") != null) return null;
                for (int ii = 0; ii < 100; ii++)
                {
                    var returnVal = (stdole.IPictureDisp)(System.Windows.Forms.AxHost.GetIPictureDispFromPicture(image));
                    if (returnVal.Handle >= 0)
                    {
                        return returnVal;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Gets value from resource manager that matches given id.
        /// </summary>
        /// <param name="resourceNameEnding">Name end of the resource</param>
        /// <returns>Stream containing the resource</returns>
        public static Stream GetEmbeddedResourceStream(string resourceNameEnding)
        {
            // Returns the first resource, in the assembly's listed order, whose name ends with the
            // given text, so a short ending may match several names. No match gives null, and the
            // caller owns the returned stream.
            foreach (var name in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                if (name.EndsWith(resourceNameEnding))
                {
                    return Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
                }
            }
            return null;
        } 
        #endregion
    }
}
