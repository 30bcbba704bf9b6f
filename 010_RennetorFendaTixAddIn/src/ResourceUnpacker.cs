/*
 * Extracts icon PNGs from a zip-format resource jar into a per-product folder on a background task
 * and loads them into small and large WinForms image lists. When image strips are enabled, it also
 * writes each list as a horizontal bitmap strip plus a text file of its keys. The constructor
 * prepares the folder and lists and then starts the static UnpackTask. Unpack compares the jar's
 * last write time with a .timestamp file in the Icons folder and re-extracts only when the jar is
 * newer. Callers can wait on UnpackTask or poll AllIconsAreExtracted before using the lists.
 */
namespace Rennetor.FendaTix.AddIn
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Globalization;
	using System.IO;
	using System.IO.Compression;
	using System.Linq;
	using System.Windows.Forms;
	using Trace = System.Diagnostics.Trace;
	using Task = System.Threading.Tasks.Task;

	public class ResourceUnpacker : IDisposable
	{
		private string extractFolder = string.Empty;
		private string csResourceJarPath = string.Empty;

		/// <summary>
		/// An empty resourceJarPath falls back to the path from CsPaths. Exceptions here are only
		/// traced, so a failure can leave the lists or the task unset.
		/// </summary>
		public ResourceUnpacker(string productName, string settingsFolder, bool useImageStrip, bool forceRegeneration = false, string resourceJarPath="")
		{
			try
			{

				if (string.IsNullOrEmpty(resourceJarPath))
				{
					csResourceJarPath = CsPaths.GetCsPath(CsPaths.CsPath.RennetorResourcePackageFile);
				}
				else
				{
					csResourceJarPath = resourceJarPath;
				}

				this.useImageStrip = useImageStrip;
				extractFolder = Path.Combine(settingsFolder, productName);

				// Deleting the folder also removes Icons/.timestamp, so the next Unpack reads the
				// zero date and re-extracts.
				if (forceRegeneration)
				{
					if (Directory.Exists(extractFolder))
					{
						Directory.Delete(extractFolder, true);
					}
				}

				Directory.CreateDirectory(extractFolder);

				imageList = new ImageList();
				largeImageList = new ImageList();

				largeImageList.ImageSize = new Size(32, 32);

				
				// Unpack runs on a thread-pool thread, and the constructor returns before
				// extraction ends.
				UnpackTask = new Task(() =>
				{
					Unpack();
				});


				UnpackTask.Start();

			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message);
			}

		}



		public bool AllIconsAreExtracted { get { return allIconsAreExtracted; } }

		public string CsResourceJarPath => csResourceJarPath;

		public string ExtractFolder { get { return extractFolder; } }

		public ImageList ImageList { get { return imageList; } }

		public ImageList LargeImageList { get { return largeImageList; } }

		/// <summary>
		/// Static, so each new instance replaces the task seen through every instance.
		/// </summary>
		public static Task UnpackTask { get { return unpackTask; } set { unpackTask = value; } }

		public void Dispose()
		{
			if (imageList != null)
			{
				imageList.Images.Clear();
				imageList.Dispose();
				imageList = null;
			}

			if (largeImageList != null)
			{
				largeImageList.Images.Clear();
				largeImageList.Dispose();
				largeImageList = null;
			}

		}

		/// <summary>
		/// Keeps entries under icons/ with non-zero length, which leaves out directory entries such
		/// as "icons/" itself.
		/// </summary>
		public static bool ExtractIconResource(ZipArchiveEntry e)
		{
			return e.FullName.StartsWith("icons/") && e.Length != 0;
		}

		private void Unpack()
		{
			DirectoryInfo iconExtractFolder = new DirectoryInfo(Path.Combine(ExtractFolder, "Icons"));
			
			try
			{
				var resourcesCreationDateTime = GetResourcesLastWriteDateTime(CsResourceJarPath);
				var allIconsExtractDate = GetAllIconsExtractDate(iconExtractFolder);

				var _imageListPath = Path.Combine(ExtractFolder, "imageList.bmp");
				var _LargeImageListPath = Path.Combine(ExtractFolder, "largeImageList.bmp");
				var imageListTextPath = Path.Combine(ExtractFolder, "imageList.txt");
				var largeImageListTextPath = Path.Combine(ExtractFolder, "largeImageList.txt");

				// A missing or unreadable timestamp yields DateTime(0), so any jar date is newer
				// and icons are re-extracted; a jar written at 10:00 after a timestamp of 09:00
				// triggers it too. When the icons are current, nothing is loaded into the image
				// lists.
				if (resourcesCreationDateTime > allIconsExtractDate)
				{
					Trace.WriteLine("Icons needs to extracted.");

					// Removes the whole product folder, including earlier strips, key files and
					// the timestamp, before extracting.
					if (Directory.Exists(ExtractFolder))
					{
						Directory.Delete(ExtractFolder, true);
					}

					var iconsFolder = Path.Combine(ExtractFolder, "Icons");
					Trace.WriteLine("Creating extract folder.");

					Directory.CreateDirectory(ExtractFolder);
					Directory.CreateDirectory(iconsFolder);

					Trace.WriteLine("Before ExtractAllIconResources.");
					ExtractAllIconResources();

					if (useImageStrip)
					{
						// Small icons are stretched to 16×16 cells, while large ones are drawn at
						// their own size, centered in 32×32 cells.
						WriteImageListToBitmap(new Size(16, 16), new FileInfo(_imageListPath), false);

						var imageListKeys = new List<String>(ImageList.Images.Keys.Count);
						foreach (string key in ImageList.Images.Keys)
						{
							imageListKeys.Add(key);
						}

						// Keys are written in list order, one per line, so line n names the image
						// in the nth cell of the strip.
						File.WriteAllLines(imageListTextPath, imageListKeys);

						WriteImageListToBitmap(new Size(32, 32), new FileInfo(_LargeImageListPath), true, true);

						var largeImageListKeys = new List<String>(LargeImageList.Images.Keys.Count);
						foreach (string key in LargeImageList.Images.Keys)
						{
							largeImageListKeys.Add(key);
						}

						File.WriteAllLines(largeImageListTextPath, largeImageListKeys);
					}
				}

				// Runs on both paths, so the timestamp is refreshed even when nothing was
				// extracted; an exception earlier skips it and leaves AllIconsAreExtracted false.
				WriteAllIconsExtractDate(iconExtractFolder);

				allIconsAreExtracted = true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
			}
		}

		private string ExtractAllIconResources()
		{
			DirectoryInfo iconExtractFolder = new DirectoryInfo(Path.Combine(ExtractFolder, "Icons"));

			// Returns at once if extraction already happened, without opening the jar.
			if (allIconsAreExtracted)
			{
				return iconExtractFolder.FullName;
			}
			if (!Directory.Exists(iconExtractFolder.FullName))
			{
				Directory.CreateDirectory(iconExtractFolder.FullName);
			}

			var jarFileInfo = new FileInfo(CsResourceJarPath);

			using (ZipArchive archive = ZipFile.OpenRead(jarFileInfo.FullName))
			{
				foreach (ZipArchiveEntry entry in
						 archive.Entries.Where(e => ExtractIconResource(e)))
				{
					try
					{
						// entry.Name drops the folder part of the path, so icons from different
						// subfolders land in one folder, and an equal name overwrites the earlier
						// file.
						string destinationPath = Path.Combine(iconExtractFolder.FullName, entry.Name);
						entry.ExtractToFile(destinationPath, true);

						// Names ending in _32.png go to the large list and every other icon to the
						// small list, keyed by file name.
						if (entry.Name.EndsWith("_32.png"))
						{
							using (var stream = entry.Open())
							{
								LargeImageList.Images.Add(entry.Name, Image.FromStream(stream));
							}
						}
						else
						{
							using (var stream = entry.Open())
							{
								imageList.Images.Add(entry.Name, Image.FromStream(stream));
							}
						}

					}
					catch (OutOfMemoryException outOfMemoryException)
					{
						DebugMsgOut.writeExceptionToFile(outOfMemoryException, LogLevel.RELEASE);
					}
					catch (System.IO.InvalidDataException invalidDataException)
					{
						DebugMsgOut.writeExceptionToFile(invalidDataException, LogLevel.RELEASE);
					}
					catch (Exception exception)
					{
						DebugMsgOut.writeExceptionToFile(exception, LogLevel.RELEASE);
					}


				}
			}

			allIconsAreExtracted = true;

			return iconExtractFolder.FullName;
		}

		#region Helpers


		public static DateTime GetResourcesLastWriteDateTime(string resourceJarFile)
		{
			DateTime resourcesCreationDateTime = new DateTime(0);
			try
			{
				var fileInfo = new FileInfo(resourceJarFile);
				resourcesCreationDateTime = fileInfo.LastWriteTime;
			}
			catch (Exception)
			{

			}
			Trace.WriteLine(string.Format("ResourcesCreationDateTime = {0}", resourcesCreationDateTime));
			return resourcesCreationDateTime;
		}

		public static DateTime GetAllIconsExtractDate(DirectoryInfo extractDirectory)
		{
			DateTime allIconsExtractDateTime = new DateTime(0);
			try
			{
				if (Directory.Exists(extractDirectory.FullName))
				{
					string timeStampFilePath = Path.Combine(extractDirectory.FullName, ".timestamp");
					if (File.Exists(timeStampFilePath))
					{
						var lines = File.ReadAllLines(timeStampFilePath);
						// Parsed with the invariant culture to match WriteAllIconsExtractDate. An
						// empty or unparsable file throws here, is caught below, and yields
						// DateTime(0).
						allIconsExtractDateTime = DateTime.Parse(lines[0], CultureInfo.InvariantCulture);
					}
					else
					{
						Trace.WriteLine(string.Format("timeStamp file does not exist."));
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
			}

			Trace.WriteLine(string.Format("AllIconsExtractDate = {0}", allIconsExtractDateTime));
			return allIconsExtractDateTime;
		}

		public static void WriteAllIconsExtractDate(DirectoryInfo extractDirectory)
		{
			try
			{
				if (!Directory.Exists(extractDirectory.FullName))
				{
					Directory.CreateDirectory(extractDirectory.FullName);
				}

				// Uses local time, the same kind as the FileInfo.LastWriteTime it is compared with
				// in Unpack.
				string timeStampString = DateTime.Now.ToString(CultureInfo.InvariantCulture);
				Trace.WriteLine(string.Format("Writing all icons extract date ({0})", timeStampString));
				File.WriteAllText(Path.Combine(extractDirectory.FullName, ".timestamp"), timeStampString);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
			}
		}

		/// <summary>
		/// Returns outputFile whether or not the save succeeded; errors are only traced.
		/// </summary>
		public FileInfo WriteImageListToBitmap(Size imageSize, FileInfo outputFile, bool preserveOriginalImageSize, bool large = false)
		{
			// Find all possible images to put in the component strip.
			ImageList.ImageCollection iconImages = null;
			if (!large)
			{
				iconImages = ImageList.Images;
			}
			else
			{
				iconImages = LargeImageList.Images;
			}

			// The strip is one cell wide per image, so 40 icons at 16×16 give a 640×16 bitmap.
			// With no images the width is zero, the Bitmap constructor throws, and no file is
			// written.
			try
			{
				// Initialize the component strip image.
				using (Bitmap iconStripImage = new Bitmap(imageSize.Width * iconImages.Count, imageSize.Height, PixelFormat.Format32bppArgb))
				using (Graphics iconStripGraphics = Graphics.FromImage(iconStripImage))
				{

				// Write all images into the component strip.
				int componentCount = 0;
				foreach (Image componentImage in iconImages)
				{
					if (preserveOriginalImageSize)
					{
						// Integer division happens before the cast, so the offset is truncated. A
						// 20-pixel icon in a 32-pixel cell gets offset 6 and a 17-pixel one gets
						// 7, while an icon larger than the cell gets a negative offset and
						// overhangs it.
						var halfHorizontalDifference = (double)((imageSize.Width - componentImage.Width) / 2);
						var horizontalDifference = (int)Math.Floor(halfHorizontalDifference);

						var halfVerticalDifference = (double)((imageSize.Height - componentImage.Height) / 2);
						var verticalDifference = (int)Math.Floor(halfVerticalDifference);

						iconStripGraphics.DrawImage(componentImage, new Rectangle(imageSize.Width * componentCount + horizontalDifference, verticalDifference, componentImage.Width, componentImage.Height));
					}
					else
					{
						iconStripGraphics.DrawImage(componentImage, new Rectangle(imageSize.Width * componentCount, 0, imageSize.Width, imageSize.Height));
					}
					componentCount++;
				}

				// Write the final bitmap to the apropriate file.
				iconStripImage.Save(outputFile.FullName, ImageFormat.Bmp);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
			}

			return outputFile;
		}

		#endregion Helpers



		private bool allIconsAreExtracted = false;

		/// <summary>
		/// Static although assigned in the constructor, so all instances share the lists created
		/// last, and Dispose on any instance clears them for all.
		/// </summary>
		private static ImageList imageList;

		private static ImageList largeImageList;

		private static Task unpackTask;

		private readonly bool useImageStrip;
	}
}
