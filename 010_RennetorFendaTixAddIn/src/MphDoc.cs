/*
 * Wraps save actions for the current model. It shows localized Yes/No/Cancel save prompts and
 * forwards save and save-as requests to CsCommands. It also registers external files to be stored
 * with the model under a folder name set beforehand. SetExternalSaveDataFolder must be called
 * before ResetSaveData or SetSaveData, which throw otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using LLutil;

namespace Rennetor.FendaTix.AddIn {
  public class MphDoc {
    



    public static DialogResult PromptSaveChanges(string fileName) { 
      DialogResult outputDlgResult = DialogResult.No;
      // An empty name is shown as Untitled.mph, and every "#" in the localized text is replaced by
      // the name.
      if (fileName.Length == 0) { fileName = "Untitled.mph"; }

      string promptMessage = LocalizationHelper.Localize("Do_you_want_to_save_changes_to_x").Replace("#", fileName);
      outputDlgResult = System.Windows.Forms.MessageBox.Show(promptMessage,LocalizationHelper.LocalizeAndCapitalize("RENNETOR", false), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
      return outputDlgResult;
    }


    public static DialogResult CheckAndPromptSaveChangesIfDirty(bool cadFileHasChanges = false) {
	  DialogResult outputDlgResult = DialogResult.No;
		// When the model has no unsaved changes and the caller reports no CAD change, no dialog is
		// shown and No is returned.
		bool modelIsDirty = CsCommands.GetDirty();
		if (modelIsDirty || cadFileHasChanges) {
			// Unlike PromptSaveChanges, this replaces the quoted placeholder "#", quotes included,
			// with the localized model name.
			var promptMessage = LocalizationHelper.Localize("Do_you_want_to_save_changes_to_x").Replace("\"#\"",LocalizationHelper.Localize("RENNETOR_model"));
			outputDlgResult = MessageBox.Show(promptMessage, LocalizationHelper.LocalizeAndCapitalize("RENNETOR", false), MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);		  
		}
      return outputDlgResult;
    }

    /// <summary>
    /// Returns an empty string in every case, so the outcome of the save is not reported here.
    /// </summary>
    public static string Save() {
      string errorMessage = "";
      CsCommands.RunAction("save");
      return errorMessage;
    }

    public static string SaveAs(string mphFilePath) {
      string errorMessage = "";
      CsCommands.SaveModelCommand(mphFilePath);
      return errorMessage;
    }

    public static string SaveAs( bool promptUserForStorage ) {
      string errorMessage = "";
      CsCommands.RunAction("saveas");
      return errorMessage;
    }

    private static string _saveDataFolderName;

    public static void SetExternalSaveDataFolder(string externalSaveDataFolderName) {
      _saveDataFolderName = externalSaveDataFolderName;      
    }

    public static bool ResetSaveData() {
      if(_saveDataFolderName == null)
        throw new Exception("Can't set external save data for mph when the external save data folder name isn't set.");
      // An empty folder name makes this return false without calling CsCommands.
      if (_saveDataFolderName.Length > 0) {
        CsCommands.ResetSaveData();
        return true;
      }
      return false;
    }

    public static bool SetSaveData(List<FileInfo> saveData) {
      if(_saveDataFolderName == null)
        throw new Exception("Can't set external save data for mph when the external save data folder name isn't set.");
      // Files are passed on as full path strings through FileInfoToString; an empty list or empty
      // folder name returns false.
      if (saveData.Count > 0 && _saveDataFolderName.Length > 0) {        
        CsCommands.AddSaveData(_saveDataFolderName, saveData.ConvertAll(FileInfoToString));
        return true;
      }
      return false;
    }

    public static string FileInfoToString(FileInfo fi) {
      return fi.FullName;
    }
  }
}
