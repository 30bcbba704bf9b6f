/*
 * Defines request payloads for file operations, each a subclass of NFileTransfer that carries
 * client or server paths, names and option flags for one kind of operation. The classes only hold
 * data; NFileLock alone adds a method, which turns its string Operation into the nested
 * OperationType enum. The constructors that exist only set explicit false defaults or create empty
 * lists, and list properties have protected setters so callers fill the given list instead of
 * replacing it.
 */
using System;
using System.Collections.Generic;

namespace Rennetor.NData {
    public class NGetFileInfo : NFileTransfer {
        public string ClientPath {
            get; set;
        }
        public string ChildPath {
            get; set;
        }
    }
    public class NGetUriInfo : NFileTransfer {
        public string ClientUri {
            get; set;
        }
    }

    public class NCopyFile : NFileTransfer {
        public string FromPath {
            get; set;
        }
        public string ToPath {
            get; set;
        }
    }

    public class NCreateDirectory : NFileTransfer {
        public string ClientPath {
            get; set;
        }
    }

    public class NCreateTempFile : NFileTransfer {
        public string Ext {
            get; set;
        }
        public bool Named {
            get; set;
        }
        /// <summary>
        /// Named is set to false explicitly, the same as the bool default, so it stays off unless a
        /// caller sets it.
        /// </summary>
        public NCreateTempFile() {
            Named = false;
        }
    }

    public class NFileLock : NFileTransfer {
        /// <summary>
        /// Operation stores one of these names as a string; GetOperationType converts it back.
        /// </summary>
        public enum OperationType {
            ACQUIRE_LOCK,
            ADD_READ_ONLY,
            GET_LOCKING_TIME,
            GET_LOCKING_USER,
            GET_LOCK_TYPE,
            IS_READ_ONLY,
            RELEASE_LOCK,
            REMOVE_READ_ONLY,
        }

        public string ClientPath {
            get; set;
        }
        public string Operation {
            get; set;
        }

        public OperationType GetOperationType() {
            // The parse ignores case, so "acquire_lock" gives ACQUIRE_LOCK; a null Operation
            // throws ArgumentNullException and a name outside the enum throws ArgumentException.
            return (OperationType)Enum.Parse(typeof(OperationType), Operation, true);
        }
    }

    public class NGetImageDimensions : NFileTransfer {
        public string ClientPath {
            get; set;
        }
    }

    public class NGetModelIndex : NFileTransfer {
        public string ClientPath {
            get; set;
        }
    }

    public class NExtractArchiveEntry : NFileTransfer {
        public string ClientPath {
            get; set;
        }
        public string EntryPath {
            get; set;
        }
        public string ClientOutDir {
            get; set;
        }
        public bool ForceReplace {
            get; set;
        }
        /// <summary>
        /// ForceReplace starts false explicitly and stays off unless a caller turns it on.
        /// </summary>
        public NExtractArchiveEntry() {
            ForceReplace = false;
        }
    }

    public class NCheckExistingFile : NFileTransfer {
        public string ClientPath {
            get; set;
        }
        public string ModelDir {
            get; set;
        }
        public string SearchPath {
            get; set;
        }
    }
    public class NResolveExternalFile : NFileTransfer {
        public string ClientPath {
            get; set;
        }
        public string ModelDir {
            get; set;
        }
        public string SearchPath {
            get; set;
        }
    }

    public class NGetTempDir : NFileTransfer {
        public bool Random {
            get; set;
        }
        public NGetTempDir() {
            Random = false;
        }
    }

    public class NHasChildOfType : NFileTransfer {
        public string ClientPath {
            get; set;
        }
        /// <summary>
        /// The protected setter keeps the list made in the constructor, so outside code adds
        /// extensions to it and it is not null after construction.
        /// </summary>
        public List<string> Extensions {
            get; protected set;
        }
        public NHasChildOfType() {
            Extensions = new List<string>();
        }
    }

    public class NListChildren : NFileTransfer {
        public string ClientPath {
            get; set;
        }
        public bool ListDirs {
            get; set;
        }
        public bool ListFiles {
            get; set;
        }
        public List<string> FileNames {
            get; protected set;
        }
        /// <summary>
        /// FileNames and Extensions both start empty, and outside code can only fill them in place.
        /// </summary>
        public List<string> Extensions {
            get; protected set;
        }

        public NListChildren() {
            FileNames = new List<string>();
            Extensions = new List<string>();
        }
    }

    public class NListSubdirectories : NFileTransfer {
        public string ClientPath {
            get; set;
        }
        /// <summary>
        /// No constructor sets Levels, so it starts at the int default of 0.
        /// </summary>
        public int Levels {
            get; set;
        }
        public bool Absolute {
            get; set;
        }
        public string LibraryName {
            get; set;
        }
        public List<string> Extensions {
            get; protected set;
        }

        public NListSubdirectories() {
            Extensions = new List<string>();
        }
    }

    public class NRemoveFile : NFileTransfer {
        public string ClientPath {
            get; set;
        }
    }

    public class NGetArchiveEntry : NFileTransfer {
        public string ClientPath {
            get; set;
        }
        public string EntryPath {
            get; set;
        }
        public string ServerPath {
            get; set;
        }
    }

    public class NGetModelLibraryInfo : NFileTransfer {
        public string ClientPath {
            get; set;
        }
        public string LibraryName {
            get; set;
        }
        /// <summary>
        /// DirtyFiles starts null, unlike the list properties in this file, so readers must allow
        /// for a missing array.
        /// </summary>
        public string[] DirtyFiles {
            get; set;
        }
    }
    
    public class NOpenNewMphSession : NFileTransfer {
        public string ClientPath {
            get; set;
        }
    }

    public class NHasModelLibraryChildren : NFileTransfer {
        public string ClientPath {
            get; set;
        }
        public string LibraryName {
            get; set;
        }
    }

    public class NReadExcelFile : NFileTransfer {
        public string ClientPath {
            get; set;
        }
        public string ServerPath {
            get; set;
        }
        public string Sheet {
            get; set;
        }
        public string Range {
            get; set;
        }
    }

    public class NWriteExcelFile : NFileTransfer {
        public string ClientPath {
            get; set;
        }
        public string ServerPath {
            get; set;
        }
        public string Sheet {
            get; set;
        }
        public string Range {
            get; set;
        }
        public bool Overwrite {
            get; set;
        }
    }
}
