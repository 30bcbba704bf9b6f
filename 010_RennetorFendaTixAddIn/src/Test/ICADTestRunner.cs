/*
 * Declares test steps that drive a CAD session: open, save and close CAD files, create or open
 * models, open Mph files normally or silently with a part path, press toolbar buttons and the save
 * menu, and extract embedded files.
 */
namespace Rennetor.FendaTix.AddIn.Test
{
    public interface ICADTestRunner
    {
        void CloseCadFile(string cadFile);

        void NewRennetorModel();

        void OpenCadFile(string cadFile);

        void OpenRennetorModel();

        void OpenMph(string mphFilePath);

        void OpenMphSilent(string mphFilePath, string partPath);

        void SaveCadFile(string cadFile);

        void SaveMph(string mphFilePath);

        void SelectToolbarButton(string button);

        void SaveMenuClick(string mphFilePathIfSaveAsDisplayed);

        void ExtractEmbeddedFile(string mphFilePath, string fileName, string saveDataFolder, string extractFolder);
    }
}
