/*
 * Extracts the entries that start with given prefixes from a zip archive into a target directory
 * through a native library, skipping work already done. A .timestamp file in the target directory
 * records the archive's last-write time on its first line and each unpacked prefix on the lines
 * after it. While that time still matches, recorded prefixes are skipped unless forceReplace is
 * set. The native extraction takes no target directory and the native lookup gets only a file
 * name, so the working directory is switched around those calls and then restored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Rennetor.Util
{
	public class ResourceUnpacker
	{
        /// <summary>
        /// Returned before anything on disk is touched when the archive file does not exist.
        /// </summary>
        public const int ARCHIVE_DOES_NOT_EXIST = 200;
	
		[DllImport("NativeUnpack.dll", CallingConvention = CallingConvention.Cdecl)]
		static extern int CopyFromArchive(String zipFilename, String prefix,
			int minLength);

		[DllImport("NativeUnpack.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int CreateArchive(String zipFilename, int nFiles,
			String[] files, String[] paths);

		[DllImport("NativeUnpack.dll", CallingConvention = CallingConvention.Cdecl)]
		static extern int IsInArchive2(String zipFilename, String filename);

        /// <summary>
        /// Records "&lt;archive&gt;/&lt;prefix&gt;" for each successful extraction in this process.
        /// </summary>
        private static ISet<string> unpacked = new HashSet<string>();
		public static int CopyFromArchive(String zipFilename, string targetDir, String prefix, int minLength)
		{
            return CopyFromArchive(zipFilename, targetDir, new String[] { prefix }, minLength, false);
		}
	    
	    public static int CopyFromArchive(String zipFilename, string targetDir, String prefix, int minLength, bool forceReplace)
	    {
            return CopyFromArchive(zipFilename, targetDir, new String[] { prefix }, minLength, forceReplace);
	    }
	    
        public static int CopyFromArchive(String zipFilename, string targetDir, String[] prefixes, int minLength)
        {
            return CopyFromArchive(zipFilename, targetDir, prefixes, minLength, false);
        }

	    /// <summary>
	    /// Returns 0 when every remaining prefix succeeds or none remain; otherwise it returns the
	    /// first nonzero native code.
	    /// </summary>
	    public static int CopyFromArchive(String zipFilename, string targetDir, String[] prefixes, int minLength, bool forceReplace)
	    {
            string un = zipFilename + "/";
	        if (!File.Exists(zipFilename)) 
	        {
	            return ARCHIVE_DOES_NOT_EXIST;
	        }
            string orgDir = Directory.GetCurrentDirectory();

            if (!File.Exists(targetDir))
            {
                Directory.CreateDirectory(targetDir);
            }
            string timestampFile =  targetDir + "/.timestamp";

            string timeStampOnDisk = null;
            HashSet<string> alreadyUnpacked = new HashSet<string>();
            HashSet<string> remainingPrefixes = new HashSet<string>();
            if (File.Exists(timestampFile))
            {
                try
                {
                    string[] fileContents = File.ReadAllLines(timestampFile);
                    if (fileContents.Length > 0)
                    {
                        timeStampOnDisk = fileContents[0];
                        for (int i = 1; i < fileContents.Length; i++)
                        {
                            alreadyUnpacked.Add(fileContents[i]);
                        }
                    }
                }
                catch (IOException) { }
            }

            DateTime lastModified = File.GetLastWriteTime(zipFilename);
            // Minute-resolution text in the current culture's short formats, compared as a string
            // with the first line of .timestamp.
            String timeStamp = lastModified.ToShortDateString() + " " + lastModified.ToShortTimeString();
            // True when the recorded time matches, meaning the archive is unchanged since it was
            // last recorded.
            bool isModified = timeStamp.Equals(timeStampOnDisk);
            if (!isModified)
            {
                // invalidate cached files from an earlier version of the jar
                alreadyUnpacked.Clear();
            }
            foreach (String prefix in prefixes)
            {
                // A prefix is extracted when forced, when it is not recorded, or when the archive
                // has changed; a changed archive therefore reprocesses every prefix.
                if (forceReplace || !alreadyUnpacked.Contains(prefix) || !isModified)
                {
                    remainingPrefixes.Add(prefix);
                }
            }
            if (remainingPrefixes.Count == 0)
            {
                // All prefixes have been unpacked before
                return 0;
            }
            // Switched before the copy below, so a renamed archive copy also lands in targetDir.
            Directory.SetCurrentDirectory(targetDir);

	        bool asciionly = true;
	        foreach (char ch in zipFilename) 
	        {
	            // A character below space or above 127 makes the archive be copied into the target
	            // directory under its file name; that copy is extracted and then deleted.
	            asciionly = asciionly && ch >= ' ' && ch <= 127;
	        }
	        
	        string tempName = null;
            if (!asciionly)
	        {
	            tempName = new FileInfo(zipFilename).Name;
	            File.Copy(zipFilename, tempName, true);
	            zipFilename = tempName;
	        }

	        // For a changed archive, .timestamp is rewritten with just the new time, because
	        // alreadyUnpacked was cleared; successful prefixes are appended below it.
	        if (!isModified)
	        {
	            try
	            {
	                File.WriteAllLines(timestampFile, new String[] { timeStamp });
	                foreach (String prefix in alreadyUnpacked)
	                {
	                    File.AppendAllLines(timestampFile, new String[] { prefix });
	                }
	            }
	            catch (IOException) { }
	        }

            int status = 0;
	        foreach (string prefix in remainingPrefixes) 
	        {
	            int rc = CopyFromArchive(zipFilename, prefix, minLength);
	            // The first error is kept, but the remaining prefixes are still attempted.
	            if (rc != 0 && status == 0)
	            {
	                status = rc;
	            }
	            if (rc == 0)
	            {
                    unpacked.Add(un + prefix);
                    try
                    {
                        File.AppendAllLines(timestampFile, new String[] { prefix });
                    }
                    catch (IOException) { }
	            }
	        }

            if (tempName != null)
	        {
	            File.Delete(tempName);
	        }
	        Directory.SetCurrentDirectory(orgDir);
            return status;
        }

        /// <summary>
        /// Returns false for a missing archive; otherwise it queries the native lookup by archive
        /// name from inside the archive's directory, where any nonzero result means the entry is
        /// present.
        /// </summary>
        public static bool IsInArchive(String zipFilename, String filename)
        {
            if (!File.Exists(zipFilename))
            {
                return false;
            }
            FileInfo zipFile = new FileInfo(zipFilename);
            DirectoryInfo zipDir = zipFile.Directory;
            string currentDir = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(zipDir.ToString());

            bool found = IsInArchive2(zipFile.Name, filename) != 0;

            Directory.SetCurrentDirectory(currentDir);
            return found;
        }

	}
}
