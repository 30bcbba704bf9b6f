using System;

namespace Rennetor.InventorOneWindowAddIn.FileHandling
{
    internal partial class FileHandler
    {
        #region File events
        /// <summary>
        /// Listens to Inventor's save of documents and to its file dialogs and recent-file list, so
        /// that .mph files are saved and opened with the Inventor documents. Attaching twice keeps
        /// one subscription.
        /// </summary>
        internal void AttachFileEvents()
        {
            DettachFileEvents();
            m_ApplicationEvents.OnSaveDocument += ApplicationEnventsOnSaveDocument;
            m_FileUIEvents.OnFileOpenDialog += FileUIEventsOnFileOpenDialog;
            m_FileUIEvents.OnFileSaveAsDialog += FileUIEventsOnFileSaveAsDialog;
            m_FileUIEvents.OnFileOpenFromMRU += FileUIEventsOnFileOpenFromMRU;
            m_FileUIEvents.OnPopulateFileMetadata += FileUIEventsOnPopulateFileMetadata;
        }

        internal void DettachFileEvents()
        {
            m_ApplicationEvents.OnSaveDocument -= ApplicationEnventsOnSaveDocument;
            m_FileUIEvents.OnFileOpenDialog -= FileUIEventsOnFileOpenDialog;
            m_FileUIEvents.OnFileSaveAsDialog -= FileUIEventsOnFileSaveAsDialog;
            m_FileUIEvents.OnFileOpenFromMRU -= FileUIEventsOnFileOpenFromMRU;
            m_FileUIEvents.OnPopulateFileMetadata -= FileUIEventsOnPopulateFileMetadata;
        }
        #endregion

        #region Save dialogs
        /// <summary>
        /// Asks for the .mph file to save the model to, proposing the given name.
        /// </summary>
        /// <returns>The chosen file, or an empty string when the user cancels.</returns>
        internal string SaveMphAsFileDialog(string proposedFileName)
        {
            return ShowSaveDialog(FendaTix.AddIn.CsResources.LocalizeAndCapitalize("Save_as", false), mphFileType, proposedFileName);
        }

        /// <summary>
        /// Asks for the file to save the modeling document to, proposing its current name.
        /// </summary>
        /// <returns>The chosen file, or an empty string when the user cancels.</returns>
        internal string SaveAsFileDialog(string currentFileName)
        {
            string filter = ModelingDocument != null && ModelingDocument.DocumentType == Inventor.DocumentTypeEnum.kAssemblyDocumentObject
                ? "Inventor Assembly File (*.iam)|*.iam"
                : "Inventor Part File (*.ipt)|*.ipt";
            return ShowSaveDialog(FendaTix.AddIn.CsResources.LocalizeAndCapitalize("Save_as", false), filter, currentFileName);
        }

        private string ShowSaveDialog(string title, string filter, string fileName)
        {
            Inventor.FileDialog saveDialog;
            m_inventorApplication.CreateFileDialog(out saveDialog);
            if (null == saveDialog)
            {
                return "";
            }
            saveDialog.DialogTitle = title;
            saveDialog.Filter = filter;
            saveDialog.FileName = fileName;
            saveDialog.CancelError = true;
            try
            {
                saveDialog.ShowSave();
                return saveDialog.FileName ?? "";
            }
            catch (Exception)
            {
                // CancelError makes a cancelled dialog throw
                return "";
            }
        }
        #endregion
    }
}
