/*
 * Reads file version resources from executables and turns them into short names such as RENNETOR
 * 4.3a, mapping build parts 1 to 3 onto the letters a to c.
 */
namespace Rennetor.LiveLink.AutoCAD.Loader
{
	using Microsoft.Win32;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.IO;
	using Rennetor.LiveLink.AutoCAD.Interfaces;

	public class RennetorVersionFinder
	{
		private ILog _BootLog = BootLog.Instance;
		
        public FileVersionInfo GetVersion(string path)
        {
            FileVersionInfo result = null;

            // A missing file returns null rather than throwing.
            if (File.Exists(path))
            {
                result = FileVersionInfo.GetVersionInfo(path);
                _BootLog.AddToLog(string.Format("RennetorVersionFinder.GetVersion, version returned {0}", result.ToString()));
            }
            _BootLog.AddToLog("RennetorVersionFinder.GetVersion returning");

            return result;
        }

		/// <summary>
		/// The list keeps one entry per input path in order, including nulls for missing files; a
		/// null or empty input gives an empty list.
		/// </summary>
		public IEnumerable<FileVersionInfo> GetVersion(IEnumerable<string> path)
		{
			var result = new List<FileVersionInfo>();

			if (null != path && path.Count() > 0)
			{
				path.ToList().ForEach(x =>
					{
						result.Add(GetVersion(x));
					});
			}

			return result;
		}
		
        /// <summary>
        /// The result is in the shape PartNumberComparer parses, where the trailing letter becomes
        /// the subminor field.
        /// </summary>
        public string ToCommonName(FileVersionInfo version)
        {
            return "RENNETOR " + ToCommonNumber(version);
        }

        /// <summary>
        /// Examples: 4.3a, 4.2b
        /// </summary>
        public string ToCommonNumber(FileVersionInfo version)
        {
            string commonNumber = null;

            commonNumber = string.Format("{0}.{1}", version.ProductMajorPart, version.ProductMinorPart);

            // For product version 4.3.2 this yields 4.3b; a build part above 3 adds no letter, so
            // 4.3.5 gives just 4.3.
            if (version.ProductBuildPart > 0)
            {
                var minorVersionToAppend = string.Empty;

                switch (version.ProductBuildPart)
                {
                    case 1:
                        minorVersionToAppend = "a";
                        break;
                    case 2:
                        minorVersionToAppend = "b";
                        break;
                    case 3:
                        minorVersionToAppend = "c";
                        break;
                }

                commonNumber += minorVersionToAppend;
            }

            return commonNumber;
        }
	}
}
