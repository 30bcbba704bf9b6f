// Stand-in for the Inventor API (COM interop, namespace Inventor): the file user interface events (open and save-as
// dialogs, the recent-files list) and the file dialog add-ins show. The host's part drives them: it opens a recent
// file through FileUIEvents, and answers file dialogs through Application.FileDialogUser.
using System;

namespace Inventor
{
    public delegate void FileUIEventsSink_OnFileOpenDialogEventHandler(ref string[] FileTypes, int ParentHWND, out string FileName, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public delegate void FileUIEventsSink_OnFileSaveAsDialogEventHandler(ref string[] FileTypes, bool SaveCopyAs, int ParentHWND, out string FileName, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public delegate void FileUIEventsSink_OnFileOpenFromMRUEventHandler(ref string FullFileName, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public delegate void FileUIEventsSink_OnPopulateFileMetadataEventHandler(ObjectsEnumerator FileMetadataObjects, string Formulae, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public class FileUIEvents
    {
        readonly Application application;

        internal FileUIEvents(Application application) { this.application = application; }

        public event FileUIEventsSink_OnFileOpenDialogEventHandler OnFileOpenDialog;
        public event FileUIEventsSink_OnFileSaveAsDialogEventHandler OnFileSaveAsDialog;
        public event FileUIEventsSink_OnFileOpenFromMRUEventHandler OnFileOpenFromMRU;
        public event FileUIEventsSink_OnPopulateFileMetadataEventHandler OnPopulateFileMetadata;

        /// <summary>The user picks a file of the recent-files list: handlers may take the file over (by cancelling);
        /// otherwise the document is opened. Gives the opened document, or null.</summary>
        public _Document OpenFromMRU(string fullFileName)
        {
            if (OnFileOpenFromMRU != null)
            {
                foreach (FileUIEventsSink_OnFileOpenFromMRUEventHandler handler in OnFileOpenFromMRU.GetInvocationList())
                {
                    HandlingCodeEnum code;
                    handler(ref fullFileName, new NameValueMap(), out code);
                    if (code == HandlingCodeEnum.kEventCanceled)
                    {
                        return null;
                    }
                }
            }
            return application.Documents.Open(fullFileName);
        }
    }

    /// <summary>A file open or save dialog. The host's part answers it through Application.FileDialogUser; with
    /// CancelError set, a cancelled dialog throws as the host's does.</summary>
    public class FileDialog
    {
        readonly Application application;

        internal FileDialog(Application application)
        {
            this.application = application;
            FileName = "";
            Filter = "";
        }

        public string DialogTitle { get; set; }
        public string Filter { get; set; }
        public int FilterIndex { get; set; }
        public string FileName { get; set; }
        public bool CancelError { get; set; }

        public void ShowOpen() { Show(); }

        public void ShowSave() { Show(); }

        void Show()
        {
            string chosen = application.FileDialogUser == null ? null : application.FileDialogUser(this);
            if (string.IsNullOrEmpty(chosen))
            {
                FileName = "";
                if (CancelError)
                {
                    throw new OperationCanceledException("The file dialog was cancelled");
                }
                return;
            }
            FileName = chosen;
        }
    }
}
