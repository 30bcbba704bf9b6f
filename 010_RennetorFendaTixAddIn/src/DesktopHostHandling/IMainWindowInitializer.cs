/*
 * Declares the control surface over the main window: initializing the app from an IxteTia file
 * name and an architecture string, hosting rendering in a Windows Forms Panel, and returning views
 * as INativeHandleContract handles so they can be embedded across an add-in boundary. The
 * remaining members cover selection, geometry conversion and transfer, units, preferences, model
 * open and save, the dirty flag and file locks.
 */
using System.AddIn.Contract;
using System.Windows.Forms;

namespace Rennetor.FendaTix.AddIn.DesktopHostHandling
{
    public interface IMainWindowInitializer
    {
        void InitializeApp(string ixteTiaFileName, string arch);

        string AdditionalBinPath { get; set; }

        void AttachRenderEventsHandler();

        void SetCommandLineArguments(string[] args);

        object GetHostDesktopCommunicator();

        void Call(string message);

        void SetRenderPanel(Panel panel);

        void Close();

        INativeHandleContract GetViewHandleContract(string viewID);

        string GetStatusBarData();

        string GetServerMemoryToolTip();

        void CloseDesktopView(string mCreatedView, bool silent);

        void RunAction(string actionTag);

        string GetIconsRoot();

        string GetRennetorVersion();

        void CancelProgress();

        void ClearSelection();

        /// <summary>
        /// Entities come as four strings, one per kind: points, edges, boundaries and domains.
        /// </summary>
        void SetSelection(string pointEntities, string edgeEntities, string boundaryEntities, string domainEntities, bool doSelect, bool clearFirst);

        /// <summary>
        /// Takes the same four entity strings as SetSelection but has no select or clear flags, and
        /// returns a string.
        /// </summary>
        string SwSetSelection(string pointEntities, string edgeEntities, string boundaryEntities, string domainEntities);

        string ConvertFinalizedGeometry(bool exportFinalized);

        void TransferGeom(bool triggerTransfer, int renderMode);

        bool RefreshCadParameters();

        string[] GetUnitsInRennetor();

        void SetPreference(string preferenceName, string preferenceValue);

        void SavePreferences();

        void ResetSaveData();

        void SetExternalSaveData(string clientSaveDirectory, string[] clientFullFilePaths);

        bool GetStoredExternalFiles(string mphFilename, string storedFolderName, string destinationFolder);

        void OpenModel(string fileName, string password);

        void SaveModel(string fileName);

        bool GetDirty();

        void SetDirty(bool dirty);

        /// <summary>
        /// AcquireLock, IsReadOnly and CleanUpFileLock work per file name, like the lock queries in
        /// IIxteTiaUtil.
        /// </summary>
        bool AcquireLock(string fileName);

        bool IsReadOnly(string fileName);

        void CleanUpFileLock();

        bool GetModelStatus(string mphFileName);

        void ChangeMeshViewState(string viewState);

        void ChangeCadRenderMode(string mode);

        void AddUser(string userName);

        void HideFullWindowView();

        void OpenViewIfNecessary(string viewID);
    }
}
