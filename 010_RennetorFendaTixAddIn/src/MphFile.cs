/*
 * Reads a model archive once, when the object is built, and keeps the entries that sit inside the
 * named save-data folder; it then lists their names and extracts them. The constructor lists the
 * archive through LLutil.ZipFile.ReadZipCompressedFile and stores the matches in m_owFiles. Later
 * calls use only that stored list. Extraction reopens the archive file for each entry, reads the
 * entry's bytes and writes them under the target folder with the folder prefix removed, checking
 * each path with GetExtractPath. A failure while writing removes only the files this call wrote
 * and passes the exception on to the caller.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;

#endregion

namespace Rennetor.FendaTix.AddIn
{
	public class MphFile : LLutil.ZipFile, IMphFile
	{
		#region Private members

		private FileInfo m_mphFile;
		private String m_saveDataFolderName;
		/// <summary>
		/// Holds the entries whose names lie inside the save-data folder. ReadOwSaveData fills it
		/// once and nothing changes it afterwards.
		/// </summary>
		private List<CompressedFileEntry> m_owFiles =
			new List<CompressedFileEntry>();

		#endregion

		public MphFile(string fileName, string saveDataFolder)
		{
			m_mphFile = new FileInfo(fileName);
            m_saveDataFolderName = saveDataFolder;
            // Must run after both fields are set, because ReadOwSaveData reads m_mphFile and
            // m_saveDataFolderName.
            ReadOwSaveData();

		}

		/// <summary>
		/// Returns the file path of the current open application.
		/// </summary>
		public String FilePath
		{ 
			get { return m_mphFile.FullName; }
		}

		/// <summary>
		/// Retrieves a list of the 'ow' files in the mph
		/// </summary>
		private void ReadOwSaveData()
		{
			List<LLutil.ZipFile.CompressedFileEntry> compressedFileEntries =
				LLutil.ZipFile.ReadZipCompressedFile(m_mphFile);
			foreach (LLutil.ZipFile.CompressedFileEntry entry in compressedFileEntries)
			{
			    // Keeps names that carry the folder prefix but drops the folder's own entry: with
			    // folder "save", "save/a.ow" is kept and "save/" is not.
			    if (entry.FileName.StartsWith(m_saveDataFolderName + "/") && entry.FileName.CompareTo(m_saveDataFolderName + "/") != 0)
			    {
			        m_owFiles.Add(entry);
			    }
			}
		}

	    /// <summary>
        /// Retrieves a 'ow' file within the mph and places it in the
        /// given extract directory.
        /// </summary>
	    public void ExtractFile(string fileName, string extractDirectory)
	    {
	        if (!fileName.StartsWith(m_saveDataFolderName + "/"))
	        {
	            // Accepts a bare name or one that already has the prefix: "a.ow" becomes
	            // "save/a.ow", which matches the stored entry names.
	            fileName = fileName.Insert(0, m_saveDataFolderName + "/");
	        }

	        // Find file within zip
	        bool exists = false;
	        // Gives fileEntry a value so it is definitely assigned; it is read only after a match
	        // sets exists.
	        LLutil.ZipFile.CompressedFileEntry fileEntry = new CompressedFileEntry(m_mphFile);
            try
		    {
		        foreach (CompressedFileEntry entry in m_owFiles)
		        {
		            if (entry.FileName.CompareTo(fileName) == 0)
		            {
		                fileEntry = entry;
		                exists = true;
		                break;
		            }
		        }

		        if (m_owFiles.Count > 0) // Zip file has 1 or more 'ow' files
		        {
		            // If matching file has been found, extract
		            if (exists)
		            {
                        // Create new extract folder (if not already created)
                        Directory.CreateDirectory(extractDirectory);

                        string createdPath = null;
                        try
                        {
                            byte[] fileBuffer;
                            using (FileStream fs = File.OpenRead(m_mphFile.FullName))
                            {
                                fileBuffer = LLutil.ZipFile.ReadZipFileEntry(fs, fileEntry);
                            }

                            // Removes the folder prefix, so "save/a.ow" is written as a.ow
                            // directly under extractDirectory.
                            string extractPath = GetExtractPath(extractDirectory, fileEntry.FileName.Replace((m_saveDataFolderName + "/"), ""));
                            using (FileStream newFs = File.Create(extractPath))
                            {
                                createdPath = extractPath;
                                newFs.Write(fileBuffer, 0, fileBuffer.Length);
                            }
                        }
                        // Failsafe case
                        catch (Exception)
                        {
                            // Deletes only the file this call was writing, and then rethrows.
                            if (createdPath != null && File.Exists(createdPath))
                            {
                                File.Delete(createdPath);
                            }
                            throw;
                        }
                    }
		        }
		    }
            catch (Exception)
            {
                throw;
            }
	    }

	    private void ExtractAllFiles(string extractDirectory)
	    {
	        try
	        {
	            if (m_owFiles.Count > 0) // Zip file has 1 or more 'ow' files
	            {
	                // Create new extract folder (if not already created)
	                Directory.CreateDirectory(extractDirectory);

	                List<string> createdPaths = new List<string>();
	                try
	                {
	                    byte[] fileBuffer;
                        // Opens the archive again for each entry. A failure on any entry ends the
                        // loop, and the catch below removes the files already written as well.
                        foreach (CompressedFileEntry fileEntry in m_owFiles)
                        {
                            using (FileStream fs = File.OpenRead(m_mphFile.FullName))
                            {
                                fileBuffer = LLutil.ZipFile.ReadZipFileEntry(fs, fileEntry);
                            }

                            string extractPath = GetExtractPath(extractDirectory, fileEntry.FileName.Replace((m_saveDataFolderName + "/"), ""));
                            using (FileStream newFs = File.Create(extractPath))
                            {
                                createdPaths.Add(extractPath);
                                newFs.Write(fileBuffer, 0, fileBuffer.Length);
                            }
                        }
	                }
                    // Failsafe case
	                catch (Exception)
	                {
	                    // Deletes only the files this call wrote, and then rethrows.
	                    foreach (string createdPath in createdPaths)
	                    {
	                        if (File.Exists(createdPath))
	                        {
	                            File.Delete(createdPath);
	                        }
	                    }
	                    throw;
	                }
	            }
	        }
	        catch (Exception)
	        {
	            throw;
	        }
	    }

        /// <summary>
        /// Builds the full path of an entry within the extract directory.
        /// </summary>
        private static string GetExtractPath(string extractDirectory, string entryName)
        {
            string basePath = Path.GetFullPath(extractDirectory);
            // A trailing separator stops the prefix test below from matching a sibling folder, for
            // example C:\out2 against C:\out.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            // GetFullPath resolves ".." parts, so an entry named "../x.ow" lands outside basePath,
            // fails this test and throws to the caller's catch.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Entry '" + entryName + "' is outside the extract directory.");
            }
            return fullPath;
        }

        /// <summary>
        /// Returns all of the 'ow' file names
        /// </summary>
        public List<string> GetStoredFileNames()
        {
            var fileNames = new List<string>();
            foreach (CompressedFileEntry entry in m_owFiles)
            {
                // Names keep their folder prefix, and ExtractFile accepts that form as given.
                fileNames.Add(entry.FileName);
            }
            return fileNames;
        }
	}
}
