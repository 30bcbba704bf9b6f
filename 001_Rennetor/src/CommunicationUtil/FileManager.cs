/*
 * Carries out file-system, archive, spreadsheet, temporary-file, lock and shell requests that
 * arrive as NFileTransfer objects, and answers each one by sending FileTransferCommand messages
 * through CommandManager. HandleFileTransfer takes a lock, picks a handler by the request's
 * runtime type and passes it the request's fields. Each handler builds a command whose "Operation"
 * parameter names what it answers, adds result or "Error" parameters, and normally ends with
 * "Done". Bulk data moves in blocks of up to 1,000,000 bytes: outgoing files are pushed one
 * RunAndWait per block and closed by an empty block, and incoming files are pulled by requesting
 * blocks until an empty one arrives. Temporary files created or extracted for the peer are kept in
 * one set and deleted together by RemoveTemporaryFiles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Xml.Linq;
using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.Logging;
using Rennetor.NData;
using Rennetor.Util;
using Communication.Util;
using ExcelUtil = Communication.Util.ExcelUtil;
using Path = System.IO.Path;
using Math = System.Math;


namespace Rennetor.CommunicationUtil
{
    /// <summary>
    /// Handles one request at a time under SyncLock. CommandManager must be assigned before the
    /// first request, since every handler calls it; ImageFileHandler is needed only for equation
    /// images.
    /// </summary>
    public class FileManager
    {
        /// <summary>
        /// Channel for every reply. Run sends one-way; RunAndWait waits for the peer's answer, and
        /// SaveFile and WriteExcelFile read that answer as their next data block.
        /// </summary>
        public IBridgeCommandManager CommandManager { get; set; }

        /// <summary>
        /// Optional; when it is null, CreateEquationImageFile replies with an Error instead of
        /// image sizes.
        /// </summary>
        public IImageFileHandler ImageFileHandler { get; set; }
        
        /// <summary>
        /// Paths handed out or extracted for the peer, deleted later by RemoveTemporaryFiles.
        /// Because it is a set, a path registered twice is deleted once.
        /// </summary>
        private ISet<String> TemporaryFiles = new HashSet<string>();

        /// <summary>
        /// Serializes HandleFileTransfer so that two requests never run their handlers at the same
        /// time, including the multi-message block transfers.
        /// </summary>
        private readonly object SyncLock = new object();

        public FileManager()
        {
        }

        /// <summary>
        /// Dispatches on the runtime type of data, and the first matching branch wins; a null
        /// request or a type that matches no branch gets no reply. The lock is held for the whole
        /// handler, so a long transfer, a sound being played or a slow archive extraction holds
        /// back every other request until it finishes.
        /// </summary>
        public void HandleFileTransfer(NFileTransfer data)
        {
            lock (SyncLock)
            {
                if (data is NCheckExistingFile)
                {
                    var nCheckExistingFile = data as NCheckExistingFile;
                    CheckExistingFile(nCheckExistingFile.ClientPath, nCheckExistingFile.ModelDir, nCheckExistingFile.SearchPath);
                }
                else if (data is NGetExistingFile)
                {
                    var nGetExistingFile = data as NGetExistingFile;
                    GetExistingFile(nGetExistingFile.ClientPath, nGetExistingFile.ServerPath, nGetExistingFile.ModelDir, nGetExistingFile.SearchPath, nGetExistingFile.Search);
                }
                else if (data is NResolveExternalFile)
                {
                    var nResolveExternalFile = data as NResolveExternalFile;
                    ResolveExternalFile(nResolveExternalFile.ClientPath, nResolveExternalFile.ModelDir, nResolveExternalFile.SearchPath);
                }
                else if (data is NCheckCanWriteFile)
                {
                    var nCheckCanWriteFile = data as NCheckCanWriteFile;
                    CheckCanWrite(nCheckCanWriteFile.ClientPath);
                }
                else if (data is NCreateDirectory)
                {
                    var nCreateDirectory = data as NCreateDirectory;
                    CreateDirectory(nCreateDirectory.ClientPath);
                }
                else if (data is NSaveFile)
                {
                    var nSaveFile = data as NSaveFile;
                    SaveFile(nSaveFile.ClientPath, nSaveFile.ServerPath);
                }
                else if  (data is NAppendFile)
                {
                    var nAppendFile = data as NAppendFile;
                    AppendFile(nAppendFile.ClientPath, nAppendFile.NewLines, nAppendFile.Append);
                }
                else if (data is NGetFileInfo)
                {
                    var nGetFileInfo = data as NGetFileInfo;
                    GetFileInfo(nGetFileInfo.ClientPath, nGetFileInfo.ChildPath);
                }
                else if (data is NGetUriInfo)
                {
                    var nGetUriInfo = data as NGetUriInfo;
                    GetUriInfo(nGetUriInfo.ClientUri);
                }
                else if (data is NExtractArchiveEntry)
                {
                    var nExtractArchiveEntry = data as NExtractArchiveEntry;
                    ExtractArchiveEntry(nExtractArchiveEntry.ClientPath, nExtractArchiveEntry.EntryPath, nExtractArchiveEntry.ClientOutDir, nExtractArchiveEntry.ForceReplace);
                }
                else if (data is NGetArchiveEntry)
                {
                    var nGetArchiveEntry = data as NGetArchiveEntry;
                    GetArchiveEntry(nGetArchiveEntry.ClientPath, nGetArchiveEntry.EntryPath, nGetArchiveEntry.ServerPath);
                }
                else if (data is NGetModelLibraryInfo)
                {
                    var nGetModelLibraryInfo = data as NGetModelLibraryInfo;
                    GetModelLibraryInfo(nGetModelLibraryInfo.ClientPath, nGetModelLibraryInfo.LibraryName, nGetModelLibraryInfo.DirtyFiles);
                }
                else if (data is NHasModelLibraryChildren)
                {
                    var nHasModelLibraryChildren = data as NHasModelLibraryChildren;
                    HasModelLibraryChildren(nHasModelLibraryChildren.ClientPath, nHasModelLibraryChildren.LibraryName);
                }
                else if (data is NHasChildOfType)
                {
                    var nHasChildOfType = data as NHasChildOfType;
                    HasChildOfType(nHasChildOfType.ClientPath, nHasChildOfType.Extensions);
                }
                else if (data is NHasExcel)
                {
                    // Requests that carry no parameters call their handler directly without a
                    // cast.
                    HasExcel();
                }
                else if (data is NGetModelIndex)
                {
                    var nGetModelIndex = data as NGetModelIndex;
                    GetModelIndex(nGetModelIndex.ClientPath);
                }
                else if (data is NClearModelFilters)
                {
                    ClearModelFilters();
                }
                else if (data is NGetClientUserHomeDirectory)
                {
                    GetClientUserHomeDirectory();
                }
                else if (data is NListChildren)
                {
                    var nListChildren = data as NListChildren;
                    ListChildren(nListChildren.ClientPath, nListChildren.ListDirs, nListChildren.ListFiles, nListChildren.FileNames, nListChildren.Extensions);
                }
                else if (data is NListSubdirectories)
                {
                    var nListSubdirectories = data as NListSubdirectories;
                    ListSubdirectories(nListSubdirectories.ClientPath, nListSubdirectories.Levels, nListSubdirectories.Absolute, nListSubdirectories.LibraryName, nListSubdirectories.Extensions);
                }
                else if (data is NWriteExcelFile)
                {
                    var nWriteExcelFile = data as NWriteExcelFile;
                    WriteExcelFile(nWriteExcelFile.ClientPath, nWriteExcelFile.ServerPath, nWriteExcelFile.Sheet, nWriteExcelFile.Range, nWriteExcelFile.Overwrite);
                }
                else if (data is NReadExcelFile)
                {
                    var nReadExcelFile = data as NReadExcelFile;
                    ReadExcelFile(nReadExcelFile.ClientPath, nReadExcelFile.ServerPath, nReadExcelFile.Sheet, nReadExcelFile.Range);
                }
                else if (data is NCreateTempFile)
                {
                    var nCreateTempFile = data as NCreateTempFile;
                    CreateTemporaryFile(nCreateTempFile.Ext, nCreateTempFile.Named);
                }
                else if (data is NGetTempDir)
                {
                    var nGetTempDir = data as NGetTempDir;
                    GetTemporaryDirectory(nGetTempDir.Random);
                }
                else if (data is NRemoveDirectory)
                {
                    var nRemoveDirectory = data as NRemoveDirectory;
                    RemoveDirectory(nRemoveDirectory.ClientPath);
                }
                else if (data is NRemoveFile)
                {
                    var nRemoveFile = data as NRemoveFile;
                    RemoveFile(nRemoveFile.ClientPath);
                }
                else if (data is NGetImageDimensions)
                {
                    var nGetImageDimensions = data as NGetImageDimensions;
                    GetImageDimensions(nGetImageDimensions.ClientPath);
                }
                else if (data is NCreateEquationImageFile)
                {
                    var nCreateEquationImageFile = data as NCreateEquationImageFile;
                    CreateEquationImageFile(nCreateEquationImageFile.FilePath, nCreateEquationImageFile.Equation);
                }
                else if (data is NCopyFile)
                {
                    var nCopyFile = data as NCopyFile;
                    CopyFile(nCopyFile.FromPath, nCopyFile.ToPath);
                }
                else if (data is NOpenNewMphSession)
                {
                    var nOpenNewMphSession = data as NOpenNewMphSession;
                    OpenNewMphSession(nOpenNewMphSession.ClientPath);
                }
                else if (data is NFileLock)
                {
                    // Lock requests carry their own operation enum, which HandleFileLock sends
                    // back as the reply's Operation value.
                    var nFileLockNdata = data as NFileLock;
                    HandleFileLock(nFileLockNdata.GetOperationType(), nFileLockNdata.ClientPath);
                }
                else if (data is NOpenDocument)
                {
                    var nOpenDocument = data as NOpenDocument;
                    OpenDocument(nOpenDocument.ClientPath);
                }
                else if (data is NPlaySound)
                {
                    var nPlaySound = data as NPlaySound;
                    PlaySound(nPlaySound.ClientPath);
                }
            }
        }

        /// <summary>
        /// Deletes each registered path and then empties the set even when some deletions failed,
        /// so a failed file is logged once and then forgotten. File.Delete does not throw for a
        /// missing file, so a temporary path that was never created is passed over silently.
        /// </summary>
        public void RemoveTemporaryFiles()
        {
            foreach (String path in TemporaryFiles)
            {
                try
                {
                    File.Delete(path);
                }
                catch (Exception)
                {
                    Rennetor.Logging.Logger.Log("Failed to delete temporary file: " + path);
                }
            }
            TemporaryFiles.Clear();
        }

        /// <summary>
        /// Replies with whether clientPath can be opened for writing; DoCheckCanWrite does the
        /// actual test.
        /// </summary>
        private void CheckCanWrite(String clientPath)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.CHECK_CAN_WRITE.ToString());
            var fileCanWrite = DoCheckCanWrite(clientPath);
            command.AddParameter("FileCanWrite", fileCanWrite);
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Tests writability by actually opening the file read-write with OpenOrCreate, which
        /// creates the file when it is absent. A file created only for the test is deleted again
        /// afterwards, so the file system is left as it was found. Any exception, such as a missing
        /// directory, denied access, a sharing violation or a bad path, yields false.
        /// </summary>
        private static bool DoCheckCanWrite(string clientPath)
        {
            var canWrite = false;
            var fileExists = false;
            var fileInfo = new FileInfo(clientPath);
            FileStream fileStream = null;
            try
            {
                // Recorded before the open, because after OpenOrCreate the file exists either way;
                // only this flag tells whether the test created it.
                fileExists = fileInfo.Exists;
                fileStream = new FileStream(clientPath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                canWrite = fileStream.CanWrite;
            }
            catch (Exception)
            {
                canWrite = false;
            }
            finally
            {
                // Cleanup runs only when the open succeeded; if the open failed, nothing was
                // created and there is nothing to remove.
                if (fileStream != null)
                {
                    fileStream.Dispose();
                    // The file is deleted only after Dispose has released the handle, which would
                    // otherwise prevent the deletion.
                    if (!fileExists)
                    {
                        try
                        {
                            fileInfo.Delete();
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }
                }
            }
            return canWrite;
        }

        /// <summary>
        /// Reports whether the file exists. It first tries SystemUtil.ResolveExternalFile with the
        /// model directory and search path, and falls back to clientPath as given when that returns
        /// null. Any exception, such as one from a malformed path, reports false rather than an
        /// Error.
        /// </summary>
        private void CheckExistingFile(String clientPath, String modelDir, String searchPath)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.CHECK_EXISTING_FILE.ToString());
            bool fileExists;
            try
            {
                var clientFile = SystemUtil.ResolveExternalFile(clientPath, modelDir, searchPath);
                if (clientFile == null)
                {
                    clientFile = new FileInfo(clientPath);
                }
                fileExists = clientFile.Exists;
            }
            catch (Exception)
            {
                fileExists = false;
            }
            command.AddParameter("FileExists", fileExists);
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Replies with the resolved full path, or with a null FullPath when resolution finds
        /// nothing or throws. This handler never sends an Error parameter.
        /// </summary>
        private void ResolveExternalFile(string clientPath, string modelDir, string searchPath)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.RESOLVE_EXTERNAL_FILE.ToString());
            string fullPath = null;
            try
            {
                var clientFile = SystemUtil.ResolveExternalFile(clientPath, modelDir, searchPath);
                if (clientFile != null)
                {
                    fullPath = clientFile.FullName;
                }
            }
            catch (Exception)
            {
                // ignored
            }
            command.AddParameter("FullPath", fullPath);
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Sends a local file to the peer in blocks of up to 1,000,000 bytes, each in its own
        /// GET_EXISTING_FILE message sent with RunAndWait. The external-file search runs only when
        /// search is true; when it is false or finds nothing, clientPath is used as given.
        /// </summary>
        private void GetExistingFile(String clientPath, String serverPath, String modelDir, String searchPath, Boolean search)
        {
            var fileExists = false;
            try
            {
                FileInfo file = null;
                if (search)
                {
                    file = SystemUtil.ResolveExternalFile(clientPath, modelDir, searchPath);
                }
                if (file == null)
                {
                    file = new FileInfo(clientPath);
                }
                // Kept so that the error reply can tell a missing file from one that exists but
                // could not be read.
                fileExists = file.Exists;

                using (var br = new BinaryReader(file.OpenRead()))
                {
                    bool done;
                    // The loop always ends by sending one empty block with Done=true. Example:
                    // 2,500,000 bytes go out as 1,000,000, 1,000,000, 500,000 and then 0 bytes,
                    // four messages in all; an empty file sends only the single empty Done block.
                    do
                    {
                        byte[] data = br.ReadBytes(1000000);
                        done = data.Length == 0;
                        var command = new FileTransferCommand();
                        command.AddParameter("Operation", OperationType.GET_EXISTING_FILE.ToString());
                        command.AddParameter("ServerPath", serverPath);
                        command.AddAttachment("Data");
                        command.Data = data;
                        command.AddParameter("Done", done);
                        // RunAndWait keeps at most one block in flight, so the next block is read
                        // only after the peer has answered the previous one.
                        CommandManager.RunAndWait(command);
                    } while (!done);
                }
            }
            catch (Exception e)
            {
                // Any exception, including one in the middle of a transfer after some blocks have
                // gone out, ends in this single Error reply marked Done.
                var command = new FileTransferCommand();
                command.AddParameter("Operation", OperationType.GET_EXISTING_FILE.ToString());
                command.AddParameter("Error", e.Message);
                command.AddParameter("FileExists", fileExists);
                command.AddParameter("ClientPath", clientPath);
                command.AddParameter("Done", true);
                CommandManager.Run(command);
            }
        }

        /// <summary>
        /// Creates the directory together with any missing parents. Exists is true both when the
        /// directory was already there and when it was just created, and false with an Error when
        /// creation failed.
        /// </summary>
        private void CreateDirectory(string clientPath)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.CREATE_DIRECTORY.ToString());
            bool exists = false;
            try
            {
                exists = Directory.Exists(clientPath);
                if (!exists)
                {
                    Directory.CreateDirectory(clientPath);
                }
            }
            catch (Exception e)
            {
                exists = false;
                command.AddParameter("Error", e.Message);
            }
            command.AddParameter("ClientPath", clientPath);
            command.AddParameter("Exists", exists);
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Receives a file from the peer by pulling it block by block and writes it to clientPath.
        /// Each round sends a SAVE_FILE request for up to 1,000,000 bytes and reads the answer's
        /// FileTransfer as an NFileDataBlock. A missing block, null data or zero length ends the
        /// transfer.
        /// </summary>
        private void SaveFile(string clientPath, string serverPath)
        {
            try
            {
                var fi = new FileInfo(clientPath);
                // FileInfo.OpenWrite does not truncate, so without this delete a shorter new file
                // would keep the old file's trailing bytes. FileInfo.Delete does nothing when the
                // file is missing.
                fi.Delete();
                using (var bw = new BinaryWriter(fi.OpenWrite()))
                {
                    for (;;)
                    {
                        var command = new FileTransferCommand();
                        command.AddParameter("Operation", OperationType.SAVE_FILE.ToString());
                        command.AddParameter("ServerPath", serverPath);
                        command.AddParameter("BlockSize", 1000000);
                        // Blocks until the peer answers; the answer carries the next block of file
                        // data.
                        var answer = CommandManager.RunAndWait(command);
                        var fileTransfer = answer.FileTransfer as NFileDataBlock;
                        if (fileTransfer == null || fileTransfer.Data == null || fileTransfer.Data.Length == 0)
                        {
                            // The writer is closed before the final message, so the file is
                            // complete on disk when the peer is told, with its full local path,
                            // that the save is done.
                            bw.Close();
                            // Reuses the last request command, so the closing message also carries
                            // ServerPath and BlockSize alongside ClientPath and Done.
                            command.AddParameter("ClientPath", fi.FullName);
                            command.AddParameter("Done", true);
                            CommandManager.RunAndWait(command);
                            break;
                        }
                        bw.Write(fileTransfer.Data);
                    }
                }
            }
            catch(Exception e)
            {
                // Failures to delete, open or write the file, and failures of the command channel,
                // end in one Error reply. A partly written file stays on disk.
                var command = new FileTransferCommand();
                command.AddParameter("Operation", OperationType.SAVE_FILE.ToString());
                command.AddParameter("Error", e.Message);
                command.AddParameter("ClientPath", clientPath);
                command.AddParameter("Done", true);
                CommandManager.Run(command);
            }
        }

        /// <summary>
        /// Writes newLines to clientPath, appending when append is true and replacing the file
        /// otherwise. An empty clientPath sends the lines to standard output instead of a file.
        /// Replies with Done on success, or with an Error and the path on any exception.
        /// </summary>
        private void AppendFile(string clientPath, string[] newLines, bool append)
        {
            try
            {
                if ("" == clientPath)
                {
                    foreach(var line in newLines)
                        Console.WriteLine(line);
                }
                else if (append)
                {
                    // File.AppendAllLines creates the file if it is absent, but not its directory,
                    // so a missing parent folder ends in the Error reply on this branch.
                    File.AppendAllLines(clientPath, newLines);
                }
                else
                {
                    // Only the overwrite branch creates the parent folder;
                    // Directory.CreateDirectory does nothing when the folder already exists.
                    var parentPath = Directory.GetParent(clientPath).FullName;
                    Directory.CreateDirectory(parentPath); // Create if it does not exist.
                    File.WriteAllLines(clientPath, newLines);
                }

                var command = new FileTransferCommand();
                command.AddParameter("Operation", OperationType.APPEND_FILE.ToString());
                command.AddParameter("Done", true);
                CommandManager.Run(command);
            }
            catch (Exception e)
            {
                var command = new FileTransferCommand();
                command.AddParameter("Operation", OperationType.APPEND_FILE.ToString());
                command.AddParameter("Error", e.Message);
                command.AddParameter("ClientPath", clientPath);
                command.AddParameter("Done", true);
                CommandManager.Run(command);
            }
        }

        /// <summary>
        /// Describes the path formed from dirPath and childPath, where an empty or null childPath
        /// means dirPath itself. A null or empty combined path gets a fixed set of blank and false
        /// fields; any other path gets fields read from the file system.
        /// </summary>
        private void GetFileInfo(string dirPath, string childPath)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.GET_FILE_INFO.ToString());
            string path = null;
            if (dirPath != null)
            {
                // The two parts are joined with the platform separator without normalizing. On
                // Windows, dirPath "C:\data" and childPath "m.mph" give "C:\data\m.mph", and a
                // dirPath that already ends in a separator yields a doubled one. A null dirPath
                // leaves path null whatever childPath is.
                path = childPath == null || "".Equals(childPath) ? dirPath : dirPath + Path.DirectorySeparatorChar + childPath;
            }
            if (path == null || path.Equals(""))
            {
                command.AddParameter("IsAbsolute", false);
                command.AddParameter("AbsolutePath", "");
                command.AddParameter("Name", "");
                command.AddParameter("URI", "");
                command.AddParameter("IsDirectory", false);
                command.AddParameter("Exists", false);
                command.AddParameter("IsReadOnly", false);
                command.AddParameter("ParentPath", "");
                command.AddParameter("ParentName", "");
            }
            else
            {
                try
                {
                    // isDir is true only for a directory that exists; a missing path is treated as
                    // a file when the Name field is chosen.
                    var isDir = (new DirectoryInfo(path)).Exists;
                    var pathIsAbsolute = Path.IsPathRooted(path);
                    command.AddParameter("IsAbsolute", pathIsAbsolute);
                    command.AddParameter("AbsolutePath", Path.GetFullPath(path));
                    // Path.GetFileName takes the text after the last separator, so "C:\data\m.mph"
                    // gives "m.mph".
                    command.AddParameter("Name", isDir ? new DirectoryInfo(path).Name : Path.GetFileName(path));
                    command.AddParameter("URI", new Uri(Path.GetFullPath(path)).ToString());
                    command.AddParameter("IsDirectory", isDir);
                    // Exists, IsReadOnly, Size, Extension and LastModified come from FileInfo,
                    // which treats an existing directory as not existing. For a directory these
                    // file-only fields are therefore false or absent.
                    var fileInfo = new FileInfo(path);
                    var exists = fileInfo.Exists;
                    command.AddParameter("Exists", exists);
                    command.AddParameter("IsReadOnly", exists && fileInfo.IsReadOnly);
                    if (!isDir)
                    {
                        if (exists)
                        {
                            // Size is sent as a decimal string of the length in bytes.
                            command.AddParameter("Size", fileInfo.Length.ToString());
                            command.AddParameter("Extension", fileInfo.Extension);
                        }
                    }
                    DirectoryInfo parentDirectory = null;
                    if (exists)
                    {
                        // LastModified is the last write time converted by
                        // SystemUtil.MillisecondsSinceEpoch, sent as a string.
                        command.AddParameter("LastModified", SystemUtil.MillisecondsSinceEpoch(fileInfo.LastWriteTime).ToString());
                        // IsPre40Model is added only when the header check matches; it is never
                        // sent as false.
                        if (IsPre40ModelFile(new FileInfo(path)))
                        {
                            command.AddParameter("IsPre40Model", true);
                        }
                        parentDirectory = (new FileInfo(Path.GetFullPath(path))).Directory;
                    }
                    else if (isDir)
                    {
                        parentDirectory = (new DirectoryInfo(Path.GetFullPath(path))).Parent;
                    }
                    // The parent is taken from the path text, not from the file system. A relative
                    // path keeps a relative parent, and a root such as "C:\" has no parent, which
                    // gives "" for both ParentPath and ParentName.
                    var parentPath = Path.GetDirectoryName(path) ?? "";
                    command.AddParameter("ParentPath", parentPath);
                    command.AddParameter("ParentName", parentPath == "" ? "" : new DirectoryInfo(parentPath).Name);
                }
                catch (Exception e)
                {
                    // After errors such as invalid characters or an unsupported path format, the
                    // fields added before the failure stay in the reply next to the Error.
                    command.AddParameter("Error", e.Message);
                    command.AddParameter("ClientPath", path);
                }
            }
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Converts a URI string to a local path. A valid URI that is not a file URI gives an empty
        /// Path; a string the Uri constructor rejects, such as a relative reference, gives an
        /// Error.
        /// </summary>
        private void GetUriInfo(String uri)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.GET_URI_INFO.ToString());
            try
            {
                var path = "";
                var javaUri = new Uri(uri);
                if (javaUri.IsFile)
                {
                    path = javaUri.LocalPath;
                }
                command.AddParameter("Path", path);
            }
            catch (Exception e)
            {
                command.AddParameter("Error", e.Message);
                command.AddParameter("ClientUri", uri);
            }
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Recognizes an older model format by its header. Only files whose extension is .mph,
        /// compared case-insensitively, are read, and their first 50 bytes must equal a fixed
        /// 50-byte signature. Any read failure counts as no match.
        /// </summary>
        private bool IsPre40ModelFile(FileInfo file)
        {
            if (!file.Extension.ToLowerInvariant().Equals(".mph"))
                return false;

            try
            {
                var reader = new BinaryReader(file.OpenRead());
                // ReadBytes returns fewer bytes at the end of the file, so a file shorter than 50
                // bytes gives a shorter array.
                var data = reader.ReadBytes(50);
                reader.Close();
                return CsArrayUtil.DeepEquals(data,new byte[] {172, 237, 0, 5, 115, 114, 0, 33, 99, 111, 109, 46, 102, 101, 109, 108, 97, 98, 46, 115, 101, 114, 118, 101, 114, 46, 77, 111, 100, 101, 108, 70, 105, 108, 101, 72, 101, 97, 100, 101, 114, 175, 2, 68, 143, 239, 27, 211, 37, 3});
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reports whether LibraryManager finds library content under clientPath for libraryName.
        /// An empty path or a folder that does not exist answers false without an Error; an
        /// exception answers false with an Error.
        /// </summary>
        private void HasModelLibraryChildren(string clientPath, string libraryName)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.HAS_MODEL_LIBRARY_CHILDREN.ToString());
            bool result = false;
            // Directory.Exists returns false for null, so a null path also answers false.
            if ("" != clientPath && Directory.Exists(clientPath))
            {
                try
                {
                    result = LibraryManager.HasLibraryChildren(clientPath, libraryName);
                }
                catch (Exception e)
                {
                    command.AddParameter("Error", e.Message);
                    command.AddParameter("ClientPath", clientPath);
                }
            }
            command.AddParameter("HasChildren", result);
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Same reply shape as HasModelLibraryChildren, but the test is whether any file at any
        /// depth below clientPath has one of the given extensions.
        /// </summary>
        private void HasChildOfType(string clientPath, List<String> extensions)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.HAS_CHILD_OF_TYPE.ToString());
            bool result = false;
            if ("" != clientPath && Directory.Exists(clientPath))
            {
                try
                {
                    result = GetHasChildOfType(clientPath, extensions);
                }
                catch (Exception e)
                {
                    command.AddParameter("Error", e.Message);
                    command.AddParameter("ClientPath", clientPath);
                }
            }
            command.AddParameter("HasChildOfType", result);
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Depth-first search that checks a directory's own files before going into its
        /// subdirectories and returns at the first match. Extensions are compared without the dot
        /// and case-sensitively, so "report.csv" matches "csv" but "REPORT.CSV" does not, and a
        /// file with no extension matches only an empty entry. An unreadable subdirectory throws,
        /// and the callers turn that into an Error.
        /// </summary>
        private bool GetHasChildOfType(string clientPath, List<String> extensions)
        {
            DirectoryInfo dir = new DirectoryInfo(clientPath);
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                // Extension includes its leading dot, as in ".csv"; trimming it leaves "csv" for
                // comparison with the dotless entries in extensions.
                string ext = file.Extension.Trim('.');
                foreach (String extension in extensions)
                {
                    if (ext.Equals(extension))
                    {
                        return true;
                    }
                }
            }
            DirectoryInfo[] dirs = dir.GetDirectories();
            foreach (DirectoryInfo dr in dirs)
            {    
                if (GetHasChildOfType(dr.FullName, extensions))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds catalog rows for one library folder. Qualifying subfolders are added first, then
        /// one AddLibraryFileInfo call per file, so the rows keep that order. An empty path or
        /// missing folder yields an empty array without an Error; an exception sends whatever rows
        /// were gathered before it, together with the Error.
        /// </summary>
        private void GetModelLibraryInfo(string clientPath, string libraryName, string[] dirtyFiles)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.GET_MODEL_LIBRARY_INFO.ToString());
            var catalogContentsInfo = new List<String[]>();
            if ("" != clientPath)
            {
                try
                {
                    var dir = new DirectoryInfo(clientPath);
                    if (dir.Exists)
                    {
                        // Dirty files go to LibraryManager.ClearLibraryFileInfo before any rows
                        // are built, so every row-building call below runs after that clearing.
                        if (dirtyFiles != null && dirtyFiles.Length > 0)
                        {
                            LibraryManager.ClearLibraryFileInfo(dir, dirtyFiles);
                        }
                        DirectoryInfo[] dirs = dir.GetDirectories();
                        foreach (DirectoryInfo d in dirs)
                        {
                            // A subfolder is listed only if it has library content and, when the
                            // LiveLink XML file exists, only if LiveLinkAccept also approves it.
                            // Without that file, the second test is skipped.
                            if (LibraryManager.HasLibraryChildren(d.FullName, libraryName) && (!LibraryManager.LiveLinkXMLFileExists() || LibraryManager.LiveLinkAccept(d.FullName)))
                            {
                                LibraryManager.AddSubcatalogInfo(d, catalogContentsInfo);
                            }
                        }
                        FileInfo[] files = dir.GetFiles();
                        foreach (FileInfo f in files)
                        {
                            LibraryManager.AddLibraryFileInfo(f, catalogContentsInfo, libraryName);
                        }
                    }
                }
                catch (Exception e)
                {
                    command.AddParameter("Error", e.Message);
                    command.AddParameter("ClientPath", clientPath);
                }
            }
            command.AddParameter("CatalogContentsInfo", catalogContentsInfo.ToArray());
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Returns the keywords LibraryManager reads from an existing file. A missing file or any
        /// exception yields an empty array and no Error.
        /// </summary>
        private void GetModelIndex(string clientPath)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.GET_MODEL_INDEX.ToString());
            string[] indexResult = new string[] { };
            try
            {
                // File.Exists is false for directories and for null, so either of these yields the
                // empty index.
                if (File.Exists(clientPath))
                {
                    indexResult = LibraryManager.GetKeywords(clientPath);
                }
            }
            catch (Exception)
            {
                // Ignore silently
            }
            command.AddParameter("ModelIndex", indexResult);
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Asks LibraryManager to drop its model filters, and reports any failure as an Error.
        /// </summary>
        private void ClearModelFilters()
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.CLEAR_MODEL_FILTERS.ToString());
            try
            {
                LibraryManager.ClearModelFilters();
            }
            catch (Exception e)
            {
                command.AddParameter("Error", e.Message);
            }
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Reports the value of SystemUtil.GetUserHome as the client user's home directory.
        /// </summary>
        private void GetClientUserHomeDirectory()
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.GET_CLIENT_USER_HOME.ToString());
            command.AddParameter("ClientUserHomeDirectory", SystemUtil.GetUserHome());
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Lists the full paths of the children of clientPath, filtered as AddChildren describes.
        /// Exists is false for a missing folder. A null path or an unreadable folder gives an
        /// Error, with Exists reflecting any check made before the failure and Children holding
        /// whatever had been collected.
        /// </summary>
        public void ListChildren(string clientPath, bool listDirs, bool listFiles, List<String> fileNames, List<String> extensions)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.LIST_CHILDREN.ToString());

            var childList = new List<String>();
            var exists = false;

            try
            {
                var dir = new DirectoryInfo(clientPath);
                exists = dir.Exists;
                if (exists)
                {
                    AddChildren(dir, childList, listDirs, listFiles, fileNames, extensions);
                }
            }
            catch (Exception e)
            {
                command.AddParameter("Error", e.Message);
                command.AddParameter("ClientPath", clientPath);
            }

            command.AddParameter("Exists", exists);
            command.AddParameter("Children", childList.ToArray());
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Adds full paths to childList: all immediate subdirectories when listDirs is set, then
        /// files when listFiles is set. When both fileNames and extensions are empty, every file is
        /// kept. Otherwise a file is kept if its full path ends with any entry of fileNames, or its
        /// extension equals "." plus any entry of extensions. Neither list may be null when
        /// listFiles is true, and nothing below dir is visited.
        /// </summary>
        public void AddChildren(DirectoryInfo dir, List<String> childList, Boolean listDirs, Boolean listFiles, List<String> fileNames, List<String> extensions)
        {
            if (listDirs)
            {
                var ds = dir.GetDirectories();
                foreach (DirectoryInfo d in ds)
                {
                    var path = d.FullName;
                    childList.Add(path);
                }
            }
            if (listFiles)
            {
                var fs = dir.GetFiles();
                foreach (FileInfo f in fs)
                {
                    var path = f.FullName;
                    var res = fileNames.Count == 0 && extensions.Count == 0;
                    if (!res && fileNames.Count > 0)
                    {
                        foreach (String fileName in fileNames)
                        {
                            // This is a suffix test on the full path, case-sensitive and not
                            // anchored at a separator: "a.txt" matches both "C:\x\a.txt" and
                            // "C:\x\data.txt".
                            if (path != null && path.EndsWith(fileName))
                            {
                                res = true;
                                break;
                            }
                        }
                    }
                    if (!res && extensions.Count > 0)
                    {
                        var ext = f.Extension;
                        foreach (String extension in extensions)
                        {
                            // The comparison is case-sensitive, so extension "png" matches
                            // "pic.png" but not "pic.PNG".
                            if (ext != null && ext.Equals("." + extension))
                            {
                                res = true;
                                break;
                            }
                        }
                    }
                    if (res)
                    {
                        childList.Add(path);
                    }
                }
            }
        }

        /// <summary>
        /// Lists the subdirectories of clientPath down to the given depth. With a non-empty
        /// extensions list, a subdirectory is included when it holds a matching file at any depth.
        /// Otherwise it is included when libraryName is null or LibraryManager finds library
        /// content in it. extensions must not be null.
        /// </summary>
        private void ListSubdirectories(string clientPath, int levels, bool absolute, string libraryName, List<String> extensions)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.LIST_SUBDIRECTORIES.ToString());

            var subdirList = new List<String>();
            var exists = false;

            if ("" != clientPath)
            {
                try
                {
                    var dir = new DirectoryInfo(clientPath);
                    exists = dir.Exists;
                    if (exists)
                    {
                        if (extensions.Count > 0)
                        {
                            // When absolute is false, clientPath is passed so that each entry has
                            // that prefix removed; when it is true, null is passed and the full
                            // paths are kept.
                            AddSubdirectories(absolute ? null : clientPath, dir, subdirList, levels, extensions);
                        }
                        else
                        {
                            AddSubdirectories(absolute ? null : clientPath, dir, subdirList, levels, libraryName);
                        }
                    }
                }
                catch (Exception e)
                {
                    command.AddParameter("Error", e.Message);
                    command.AddParameter("ClientPath", clientPath);
                }
            }

            command.AddParameter("Exists", exists);
            command.AddParameter("Subdirectories", subdirList.ToArray());
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Pre-order walk: each subdirectory is tested and added before its own subdirectories are
        /// visited, and descendants are visited whether or not their parent was added. levels
        /// counts extra depth: 0 visits only the immediate children, 1 also their children, and a
        /// negative value never reaches zero, so the whole tree is walked.
        /// </summary>
        private void AddSubdirectories(String path, DirectoryInfo dir, List<String> subdirList, int levels, String libraryName)
        {
            var subdirs = dir.GetDirectories();
            foreach (DirectoryInfo d in subdirs)
            {
                var subpath = d.FullName;
                if (libraryName == null || LibraryManager.HasLibraryChildren(subpath, libraryName))
                {
                    // String.Replace removes every occurrence of path, not only the leading one.
                    // With path "C:\lib" and subpath "C:\lib\a\b" the entry is "\a\b"; with path
                    // "C:\lib\" it is "a\b".
                    subdirList.Add(path == null ? subpath : subpath.Replace(path, ""));
                }
                if (levels != 0)
                {
                    AddSubdirectories(path, d, subdirList, levels - 1, libraryName);
                }
            }
        }

        /// <summary>
        /// Same walk and depth rule as the library overload, but a directory qualifies when
        /// GetHasChildOfType finds a matching file anywhere beneath it. Each visited directory
        /// therefore runs its own full search of its subtree.
        /// </summary>
        private void AddSubdirectories(String path, DirectoryInfo dir, List<String> subdirList, int levels, List<String> extensions)
        {
            var subdirs = dir.GetDirectories();
            foreach (DirectoryInfo d in subdirs)
            {
                var subpath = d.FullName;
                if (GetHasChildOfType(subpath, extensions))
                {
                    subdirList.Add(path == null ? subpath : subpath.Replace(path, ""));
                }
                if (levels != 0)
                {
                    AddSubdirectories(path, d, subdirList, levels - 1, extensions);
                }
            }
        }

        /// <summary>
        /// Extracts one archive entry to a local folder and replies with its path. The target
        /// folder is clientOutDir when that is non-empty; otherwise it is a subfolder of the temp
        /// directory named by the hash code of clientPath. The entry's own folder part is then
        /// added to it. res stays -1 on failure and becomes 0 on success or when the file was
        /// already extracted; only res 0 sends a non-empty ExtractedResourcePath.
        /// </summary>
        private void ExtractArchiveEntry(String clientPath, String entryPath, String clientOutDir, Boolean forceReplace)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.EXTRACT_ARCHIVE_ENTRY.ToString());

            if (!Path.IsPathRooted(clientPath))
            {
                // Path.GetFullPath resolves a relative path against the process's current
                // directory.
                clientPath = Path.GetFullPath(clientPath); // Resolve relative path with user.dir.
            }

            var jarFile = new FileInfo(clientPath);
            var archiveExists = jarFile.Exists;
            var res = -1;
            var extractedPath = "";

            if (archiveExists)
            {
                // String.GetHashCode gives one folder per archive path. The hash is an int and can
                // be negative, in which case the folder name starts with "-".
                var tempDir = clientOutDir != null && clientOutDir.Length > 0 ? clientOutDir : SystemUtil.GetTempDir() + '\\' + clientPath.GetHashCode();
                var fileName = Path.GetFileName(entryPath);
                // An entry with a folder part, such as "images/a.png", places the file under
                // tempDir plus that folder, ending in \images\a.png. A bare "a.png" goes straight
                // into tempDir.
                if (!entryPath.Equals(fileName))
                {
                    tempDir += '\\' + Path.GetDirectoryName(entryPath);
                }
                extractedPath = tempDir + '\\' + fileName;

                var extractedFile = new FileInfo(extractedPath);
                // An already extracted file is reused as it is unless forceReplace is set.
                if (!forceReplace && extractedFile.Exists)
                {
                    res = 0;
                }
                else
                {
                    try
                    {
                        if (!Directory.Exists(tempDir))
                        {
                            Directory.CreateDirectory(tempDir);
                        }

                        // CopyFromArchive receives the folder of the expected file, and its result
                        // counts only if that exact file exists afterwards.
                        res = ResourceUnpacker.CopyFromArchive(clientPath, extractedFile.Directory.FullName, entryPath, 1, forceReplace);

                        // When the entry names a folder inside the archive, no file appears at
                        // extractedPath, and the result is reset to failure.
                        if (!new FileInfo(extractedPath).Exists) // Recognize folder names in jar archives.
                        {
                            res = -1;
                        }

                        // FullName is the normalized form of extractedPath; the move happens only
                        // when the two strings differ.
                        if (res == 0 && !extractedFile.FullName.Equals(extractedPath)) // Try to keep clean file appearance.
                        {
                            extractedFile.MoveTo(extractedPath);
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure while creating the folder or extracting is reported as
                        // ArchiveExists=false, the same answer as for a missing archive.
                        archiveExists = false;
                    }
                }
            }

            command.AddParameter("ArchiveExists", archiveExists);
            command.AddParameter("ExtractedResourcePath", res == 0 ? extractedPath : "");
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Extracts one archive entry to a temporary location and streams it to the peer with the
        /// same 1,000,000-byte block protocol as GetExistingFile, each block marked Success. A
        /// missing archive gets Success=false with ArchiveExists=false. An archive whose entry
        /// could not be extracted gets Success=false with ArchiveExists=true, and an exception gets
        /// an Error reply.
        /// </summary>
        private void GetArchiveEntry(string clientPath, string entryPath, string serverPath)
        {
            if (!File.Exists(clientPath))
            {
                var commandP = new FileTransferCommand();
                commandP.AddParameter("Operation", OperationType.GET_ARCHIVE_ENTRY.ToString());
                commandP.AddParameter("ClientPath", clientPath);
                commandP.AddParameter("EntryPath", entryPath);
                commandP.AddParameter("Success", false);
                commandP.AddParameter("ArchiveExists", false);
                commandP.AddParameter("Done", true);
                CommandManager.Run(commandP);
                return;
            }

            var success = false;
            try
            {
                var entryFile = new FileInfo(entryPath);
                var fileName = entryFile.Name;
                // Only the entry's last name component is used, so the temp file is named like the
                // entry, and CopyFromArchive then writes into that temp file's folder.
                var tempFile = SystemUtil.CreateNamedTempFile(fileName);
                var res = ResourceUnpacker.CopyFromArchive(clientPath, tempFile.Directory.FullName, entryPath, 1, false);
                if (res == 0 && tempFile.Exists)
                {
                    // Registered before streaming starts, so RemoveTemporaryFiles deletes the file
                    // later even when streaming fails.
                    TemporaryFiles.Add(tempFile.FullName);
                    using (var br = new BinaryReader(tempFile.OpenRead()))
                    {
                        bool done;
                        do
                        {
                            byte[] data = br.ReadBytes(1000000);
                            done = data.Length == 0;
                            var command = new FileTransferCommand();
                            command.AddParameter("Operation", OperationType.GET_ARCHIVE_ENTRY.ToString());
                            command.AddParameter("Success", true);
                            command.AddParameter("ServerPath", serverPath);
                            command.AddAttachment("Data");
                            command.Data = data;
                            command.AddParameter("Done", done);
                            CommandManager.RunAndWait(command);
                        } while (!done);
                        // success is set only after the empty final block has gone out. An
                        // exception in the middle of the transfer skips it and leads to the Error
                        // reply.
                        success = true;
                    }
                }
                if (!success)
                {
                    var commandP = new FileTransferCommand();
                    commandP.AddParameter("Operation", OperationType.GET_ARCHIVE_ENTRY.ToString());
                    commandP.AddParameter("ClientPath", clientPath);
                    commandP.AddParameter("EntryPath", entryPath);
                    commandP.AddParameter("Success", false);
                    commandP.AddParameter("ArchiveExists", true);
                    commandP.AddParameter("Done", true);
                    CommandManager.Run(commandP);
                }
            }
            catch (Exception e)
            {
                var command = new FileTransferCommand();
                command.AddParameter("Operation", OperationType.GET_ARCHIVE_ENTRY.ToString());
                command.AddParameter("Error", e.Message);
                command.AddParameter("ClientPath", clientPath);
                command.AddParameter("EntryPath", entryPath);
                command.AddParameter("Done", true);
                CommandManager.Run(command);
            }
        }

        /// <summary>
        /// Receives text data from the peer into a temporary .txt file using the same pull protocol
        /// as SaveFile. ExcelUtil then writes that data into the given sheet and range of
        /// clientPath, honoring overwrite, and the temp file is deleted.
        /// </summary>
        private void WriteExcelFile(string clientPath, string serverPath, string sheet, string range, Boolean overwrite)
        {
            try
            {
                string tmpFile = SystemUtil.GetTempFilePath(".txt");
                var fi = new FileInfo(tmpFile);
                // Deleted first for the same reason as in SaveFile: OpenWrite keeps the existing
                // bytes of a file.
                fi.Delete();
                using (var bw = new BinaryWriter(fi.OpenWrite()))
                {
                    for (; ; )
                    {
                        var command = new FileTransferCommand();
                        command.AddParameter("Operation", OperationType.WRITE_EXCEL_FILE.ToString());
                        command.AddParameter("ServerPath", serverPath);
                        command.AddParameter("BlockSize", 1000000);
                        var answer = CommandManager.RunAndWait(command);
                        var fileTransfer = answer.FileTransfer as NFileDataBlock;
                        if (fileTransfer == null || fileTransfer.Data == null || fileTransfer.Data.Length == 0)
                        {
                            // The Done message goes out when the data ends, before the sheet is
                            // written. An exception from the write then sends a second, separate
                            // Error reply.
                            command.AddParameter("Done", true);
                            CommandManager.RunAndWait(command);
                            break;
                        }
                        bw.Write(fileTransfer.Data);
                    }
                }

                ExcelUtil.WriteExcelSheet(
                    tmpFile, clientPath, sheet, range, overwrite);

                // Reached only when the sheet write succeeded.
                File.Delete(tmpFile);
            }
            catch (Exception e)
            {
                var command = new FileTransferCommand();
                command.AddParameter("Operation", OperationType.WRITE_EXCEL_FILE.ToString());
                command.AddParameter("Error", e.Message);
                command.AddParameter("ClientPath", clientPath);
                command.AddParameter("Done", true);
                CommandManager.Run(command);
            }
        }

        /// <summary>
        /// Has ExcelUtil export the sheet and range of clientPath to a temporary .txt file. It then
        /// streams that file to the peer in 1,000,000-byte blocks, ending with an empty Done block,
        /// and deletes it afterwards.
        /// </summary>
        private void ReadExcelFile(string clientPath, string serverPath, string sheet, string range)
        {
            var fileExists = false;
            try
            {
                string tmpFile = SystemUtil.GetTempFilePath(".txt");
                ExcelUtil.ReadExcelSheet(
                    tmpFile, clientPath, sheet, range);

                var file = new FileInfo(tmpFile);
                // Kept for the error reply, which tells a failed export (false) from a failure
                // while streaming an exported file (true).
                fileExists = file.Exists;

                using (var br = new BinaryReader(file.OpenRead()))
                {
                    bool done;
                    do
                    {
                        byte[] data = br.ReadBytes(1000000);
                        done = data.Length == 0;
                        var command = new FileTransferCommand();
                        command.AddParameter("Operation", OperationType.READ_EXCEL_FILE.ToString());
                        command.AddParameter("ServerPath", serverPath);
                        command.AddAttachment("Data");
                        command.Data = data;
                        command.AddParameter("Done", done);
                        CommandManager.RunAndWait(command);
                    } while (!done);
                }
                File.Delete(tmpFile);
            }
            catch (Exception e)
            {
                var command = new FileTransferCommand();
                command.AddParameter("Operation", OperationType.READ_EXCEL_FILE.ToString());
                command.AddParameter("Error", e.Message);
                command.AddParameter("FileExists", fileExists);
                command.AddParameter("ClientPath", clientPath);
                command.AddParameter("Done", true);
                CommandManager.Run(command);
            }
        }

        /// <summary>
        /// Reports the result of ExcelUtil.HasExcel as a boolean.
        /// </summary>
        private void HasExcel()
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.HAS_EXCEL.ToString());
            command.AddParameter("HasExcel", ExcelUtil.HasExcel());
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Gives the peer a temporary path with extension ext. When named is true,
        /// SystemUtil.CreateNamedTempFile supplies a file; otherwise SystemUtil.GetTempFilePath
        /// supplies the path. In both cases the path is registered for RemoveTemporaryFiles.
        /// </summary>
        private void CreateTemporaryFile(String ext, Boolean named)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.CREATE_TEMPORARY_FILE.ToString());
            try
            {
                var path = named ? SystemUtil.CreateNamedTempFile(ext).FullName : SystemUtil.GetTempFilePath(ext);
                command.AddParameter("ClientPath", path);
                // Registered only after ClientPath has been added, so a failure in either
                // SystemUtil call leaves nothing registered.
                TemporaryFiles.Add(path);
            }
            catch (Exception e)
            {
                command.AddParameter("Error", e.Message);
            }
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Replies with either SystemUtil.GetRndTmpDirPath or SystemUtil.GetTempDir. Neither
        /// directory is registered for cleanup.
        /// </summary>
        private void GetTemporaryDirectory(Boolean random)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.GET_TEMPORARY_DIRECTORY.ToString());
            try
            {
                command.AddParameter("ClientPath", random ? SystemUtil.GetRndTmpDirPath() : SystemUtil.GetTempDir());
            }
            catch (Exception e)
            {
                command.AddParameter("Error", e.Message);
            }
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Deletes a directory tree through SystemUtil.DeleteDirectoryRecursively. Deleted is true
        /// whenever that call returns without throwing.
        /// </summary>
        private void RemoveDirectory(String clientPath)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.REMOVE_DIRECTORY.ToString());
            bool success = true;
            try
            {
                SystemUtil.DeleteDirectoryRecursively(clientPath);
                success = true;
            }
            catch (Exception e)
            {
                success = false;
                command.AddParameter("Error", e.Message);
            }
            command.AddParameter("Deleted", success);
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Deleted is false without an Error when the file does not exist, and false with an Error
        /// when the deletion throws.
        /// </summary>
        private void RemoveFile(String clientPath)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.REMOVE_FILE.ToString());
            // File.Exists returns false rather than throwing for a null or malformed path, which
            // is why this check can sit outside the try.
            var success = File.Exists(clientPath);
            if (success)
            {
                try
                {
                    File.Delete(clientPath);
                }
                catch (Exception e)
                {
                    success = false;
                    command.AddParameter("Error", e.Message);
                }
            }
            command.AddParameter("Deleted", success);
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Loads the image with GDI+ through Bitmap and reports its Width and Height in pixels; the
        /// using block disposes the bitmap and so releases the file. An unsupported format or a
        /// missing file gives an Error.
        /// </summary>
        private void GetImageDimensions(string filename)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.GET_IMAGE_DIMENSIONS.ToString());
            try
            {
                using (Bitmap bmp = new Bitmap(filename))
                {
                    command.AddParameter("Width", bmp.Width);
                    command.AddParameter("Height", bmp.Height);
                }
            }
            catch (Exception e)
            {
                command.AddParameter("Error", e.Message);
            }
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Replaces toPath with a copy of fromPath. File.Copy without the overwrite flag throws
        /// when the target exists, hence the delete first. If the copy then fails, the old target
        /// is already gone.
        /// </summary>
        private void CopyFile(String fromPath, String toPath)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.COPY_FILE.ToString());
            try
            {
                if (File.Exists(toPath))
                {
                    File.Delete(toPath);
                }
                File.Copy(fromPath, toPath);
            }
            catch (Exception e)
            {
                command.AddParameter("Error", e.Message);
            }
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Starts a separate program instance that opens clientPath; the executable sits at
        /// GetCsRoot\bin\GetArch\rennetor.exe. The reply is sent as soon as the process has
        /// started, not when it ends.
        /// </summary>
        private void OpenNewMphSession(String clientPath)
        {
            try
            {
                string command = SystemUtil.GetCsRoot() + Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar + SystemUtil.GetArch() + Path.DirectorySeparatorChar + "rennetor.exe";
                // The path is wrapped in double quotes so that a path containing spaces arrives as
                // a single argument.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(command, "-open \"" + clientPath + "\""));

                var comm = new FileTransferCommand();
                comm.AddParameter("Operation", OperationType.OPEN_MPH_SESSION.ToString());
                comm.AddParameter("Done", true);
                CommandManager.Run(comm);
            }
            catch (Exception e)
            {
                var comm = new FileTransferCommand();
                comm.AddParameter("Operation", OperationType.OPEN_MPH_SESSION.ToString());
                comm.AddParameter("Error", e.Message);
                comm.AddParameter("Done", true);
                CommandManager.Run(comm);
            }
        }

        /// <summary>
        /// Asks ImageFileHandler to render the equation to filePath and replies with the Width,
        /// Height and Resolution from its ImageInfo. A missing handler or a null result is turned
        /// into a CsException, so both reach the single Error branch. An ImageInfo with an
        /// ErrorString sends both the sizes and that Error.
        /// </summary>
        private void CreateEquationImageFile(String filePath, String equation)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.CREATE_EQUATION_IMAGE_FILE.ToString());
            ImageInfo imageInfo = null;
            try
            {
                if (ImageFileHandler != null)
                {
                    imageInfo = ImageFileHandler.CreateEquationImageFile(filePath, equation);
                }
                if (imageInfo == null)
                {
                    throw new CsException("Image_file_path_X#" + filePath);
                }
                command.AddParameter("Width", imageInfo.Width);
                command.AddParameter("Height", imageInfo.Height);
                command.AddParameter("Resolution", imageInfo.Dpi);
                if (imageInfo.ErrorString != null)
                {
                    command.AddParameter("Error", imageInfo.ErrorString);
                }
            }
            catch (Exception e)
            {
                command.AddParameter("Error", e.Message);
            }
            command.AddParameter("Done", true);
            CommandManager.Run(command);
        }

        /// <summary>
        /// Forwards one lock operation for filePath to FileLockManager. The reply's Operation is
        /// the lock operation's own name, not a value of the private OperationType. ADD_READ_ONLY,
        /// REMOVE_READ_ONLY and any value outside the listed cases reply with Done only; the others
        /// add one result parameter. Exceptions are not caught here and propagate out of
        /// HandleFileTransfer without a reply.
        /// </summary>
        private void HandleFileLock(NData.NFileLock.OperationType operationType, string filePath)
        {
            var comm = new FileTransferCommand();
            comm.AddParameter("Operation", operationType.ToString());
            switch (operationType)
            {
                case NData.NFileLock.OperationType.ACQUIRE_LOCK:
                    comm.AddParameter("AcquireLock", FileLockManager.AcquireLock(filePath));
                    break;
                case NData.NFileLock.OperationType.ADD_READ_ONLY:
                    FileLockManager.AddReadOnlyFile(filePath);
                    break;
                case NData.NFileLock.OperationType.GET_LOCKING_TIME:
                    comm.AddParameter("LockingTime", FileLockManager.GetLockingTime(filePath));
                    break;
                case NData.NFileLock.OperationType.GET_LOCKING_USER:
                    comm.AddParameter("LockingUser", FileLockManager.GetLockingUser(filePath));
                    break;
                case NData.NFileLock.OperationType.GET_LOCK_TYPE:
                    // LockType is sent as the name of the value that GetLockType returns.
                    comm.AddParameter("LockType", FileLockManager.GetLockType(filePath).ToString());
                    break;
                case NData.NFileLock.OperationType.IS_READ_ONLY:
                    comm.AddParameter("IsReadOnly", FileLockManager.IsReadOnly(filePath));
                    break;
                case NData.NFileLock.OperationType.RELEASE_LOCK:
                    comm.AddParameter("ReleaseLock", FileLockManager.ReleaseLock(filePath));
                    break;
                case NData.NFileLock.OperationType.REMOVE_READ_ONLY:
                    FileLockManager.RemoveReadOnlyFile(filePath);
                    break;
            }
            comm.AddParameter("Done", true);
            CommandManager.Run(comm);
        }

        /// <summary>
        /// Hands path to Process.Start, which on .NET Framework opens a document with the program
        /// associated with it. Done is added up front, so the single reply carries it whether or
        /// not an Error follows.
        /// </summary>
        private void OpenDocument(string path)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.OPEN_DOCUMENT.ToString());
            command.AddParameter("Done", true);
            try
            {
                System.Diagnostics.Process.Start(path);
            }
            catch (Exception e)
            {
                command.AddParameter("Error", e.Message);
                command.AddParameter("ClientPath", path);
            }
            CommandManager.Run(command);
        }

        /// <summary>
        /// Plays the sound file synchronously, so the reply, and the release of SyncLock, wait
        /// until playback ends. SoundPlayer plays WAV data; other formats or a missing file give an
        /// Error.
        /// </summary>
        private void PlaySound(string path)
        {
            var command = new FileTransferCommand();
            command.AddParameter("Operation", OperationType.PLAY_SOUND.ToString());
            command.AddParameter("Done", true);
            try
            {
                using (var player = new SoundPlayer(path))
                {
                    player.PlaySync();
                }
            }
            catch (Exception e)
            {
                command.AddParameter("Error", e.Message);
                command.AddParameter("ClientPath", path);
            }
            CommandManager.Run(command);
        }

        /// <summary>
        /// The values are sent by name through ToString() in each reply's Operation parameter, so
        /// renaming a member changes what the peer receives. Their numeric order plays no part
        /// here.
        /// </summary>
        private enum OperationType
        {
            APPEND_FILE,
            CHECK_CAN_WRITE,
            CHECK_EXISTING_FILE,
            CLEAR_MODEL_FILTERS,
            COPY_FILE,
            CREATE_EQUATION_IMAGE_FILE,
            CREATE_DIRECTORY,
            CREATE_TEMPORARY_FILE,
            EXTRACT_ARCHIVE_ENTRY,
            GET_ARCHIVE_ENTRY,
            GET_CLIENT_USER_HOME,
            GET_EXISTING_FILE,
            GET_FILE_INFO,
            GET_IMAGE_DIMENSIONS,
            GET_MODEL_INDEX,
            GET_MODEL_LIBRARY_INFO,
            GET_TEMPORARY_DIRECTORY,
            GET_URI_INFO,
            HAS_CHILD_OF_TYPE,
            HAS_EXCEL,
            HAS_MODEL_LIBRARY_CHILDREN,
            LIST_CHILDREN,
            LIST_SUBDIRECTORIES,
            OPEN_DOCUMENT,
            OPEN_MPH_SESSION,
            PLAY_SOUND,
            READ_EXCEL_FILE,
            REMOVE_DIRECTORY,
            REMOVE_FILE,
            RESOLVE_EXTERNAL_FILE,
            SAVE_FILE,
            WRITE_EXCEL_FILE,
        }
    }
}
