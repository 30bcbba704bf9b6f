using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Rennetor.InventorOneWindowAddIn.FileHandling
{
    internal partial class FileHandler
    {
        #region Privates
        /// <summary>
        /// The Csharp resources which handles all kinds of resources not only csharp.
        /// </summary>
        private readonly Rennetor.FendaTix.AddIn.CsResources m_csResources;

        /// <summary>
        /// The current mph file name.
        /// </summary>
        private string m_mphFileName = "";

        /// <summary>
        /// File type extension for .mph files.
        /// Used as filters in OpenFileDialog and SaveAsFileDialog.
        /// </summary>
        private static string mphFileType;

        /// <summary>
        /// A reference to the Inventor Application.
        /// </summary>
        private Inventor.Application m_inventorApplication;

        /// <summary>
        /// Stores here what to save when Inventor saves.
        /// </summary>
        private FileHandler.SaveModelSelection m_saveModelSelection;

        /// <summary>
        /// Reference to our ribbon handler for controlling the buttons and panels enabled.
        /// </summary>
        private readonly RibbonHandler m_ribbonHandler;
        /// <summary>
        /// Static application reference.
        /// </summary>
        private static Inventor.Application InventorApplication;

        /// <summary>
        /// Name of the property set holding the linked models.
        /// </summary>
        private static readonly string LinkedModelsPropertySetName = "owinvdata";

        /// <summary>
        /// Name of the external save data folder in the mph file.
        /// </summary>
        private static readonly string MphSaveDataName = "owinvdata";

        /// <summary>
        /// Name of the info xml file.
        /// </summary>
        private static readonly string InfoXmlFileName = "info.xml";

        /// <summary>
        /// Whether mph files are opened without asking the user for the Inventor document.
        /// </summary>
        internal static bool m_openMphSilent = false;

        /// <summary>
        /// Part file name used for testing.
        /// </summary>
        internal static string m_testPartFilename = "";
        #endregion

        #region Publics
        internal System.Action<bool /*visible*/> ChangeGeometryVisibilityAction { get; set; }
        internal System.Func<Rennetor.InventorOneWindowAddIn.Graphics.GraphicsHandler.RenderMode> GetCurrentRenderModeAction { get; set; }
        #endregion

        #region Constructor
        public FileHandler(
            Inventor.Application inventorApplication,
            FendaTix.AddIn.CsResources csResources,
            RibbonHandler ribbonHandler,
            Inventor.FileUIEvents mFileUiEvents,
            Inventor.ApplicationEvents mApplicationEvents)
        {
            m_csResources = csResources;
            m_ApplicationEvents = mApplicationEvents;
            m_FileUIEvents = mFileUiEvents;
            m_inventorApplication = inventorApplication;
            FileHandler.InventorApplication = inventorApplication;
            m_ribbonHandler = ribbonHandler;
            FileHandler.CacheFolder = System.IO.Path.Combine(m_csResources.ExtractFolder, @"Cache\");
            FileHandler.mphFileType = FendaTix.AddIn.CsResources.LocalizeAndCapitalizeAll("RENNETOR_Multiphysics_model_file", false) +
                " (*.mph)|*.mph";

            Inventor.FileDialog localFileDialog = FileHandler.FileDialog;
            m_inventorApplication.CreateFileDialog(out localFileDialog);
            FileHandler.FileDialog = localFileDialog;
        }
        #endregion

        #region ModelingDocument
        /// <summary>
        /// A reference to the Document for the RENNETOR Model.
        /// OBS! May be null.
        /// </summary>
        /// <remarks>
        /// Keeping OneWindow alive while having opened a RENNETOR Model was causing repeated InvalidComObject exceptions since the Document was disposed.
        /// So we track this with the InternalName of that Document.
        /// </remarks>
        public Inventor.Document ModelingDocument
        {
            get
            {
                // thread-safe implementation
                lock (this)
                {
                    try
                    {
                        // try reading to check if it's alive
                        if (null != m_modelingDocument)
                            m_modelingDocumentInternalName = m_modelingDocument.InternalName;
                    }
                    catch (Exception ex)
                    {
                        LogHandler.LogException(ex, "Failed to retrieve InternalName on ModelingDocument. Reseting the modeling document.");

                        // retrieve it again
                        m_modelingDocument = Rennetor.InventorOneWindowAddIn.Common.Utils.GetInventorDocument(m_inventorApplication, m_modelingDocumentInternalName);
                    }
                }


                return m_modelingDocument;
            }

            set
            {
                m_modelingDocumentInternalName = value.InternalName;
                m_modelingDocument = value;
            }
        }
        private static Inventor.Document m_modelingDocument = null;
        private static string m_modelingDocumentInternalName = null;
        #endregion

        #region CacheFolder
        /// <summary>
        /// Gets the Out-folder where all extracted documents resides.
        /// </summary>
        /// <returns>The extraction folder.</returns>
		public static string CacheFolder
		{
			get;
			private set;
		}
        #endregion

        #region SaveAndContinue
        // given handlers and calling cadFile.Save2() are async operations
        // this true|false|null indicates to SaveAndContinue() caller how to proceed
        static bool? m_saveAndContinueAborted = null;

        /// <summary>
        /// Saves and continue
        /// </summary>
        /// <param name="cadFile"></param>
        /// <returns>false if cancelled</returns>
        internal static bool SaveAndContinue(Inventor.Document cadFile)
        {
            m_saveAndContinueAborted = null;

            try
            {
                // Ok is handled by Save2 async flow
                
                // Cancel is handled right away
                var res = FendaTix.AddIn.MphDoc.CheckAndPromptSaveChangesIfDirty(cadFile.Dirty);
                if (System.Windows.Forms.DialogResult.Cancel == res)
                    return false;

                // No is a noop, i.e. let the user continue what she/he's doing
                if (System.Windows.Forms.DialogResult.Yes == res)
                    cadFile.Save2(true, System.Reflection.Missing.Value);

                if (true == m_saveAndContinueAborted)
                    return false;

                // lastly, clear Dirty flag since even if saved with an intention to
                // continue doing something else, which certainly causes the document
                // to become dirty, but this is not what the user expects: for
                // example, when this was invoked with Alt+F4 or by command and
                // followed by End Model, she then expects to see this prompt again!
                FendaTix.AddIn.CsCommands.SetDirty(false);
            }
            finally { m_saveAndContinueAborted = null; }

            return true;
        }
        #endregion

        #region GetSaveModelSelection
        /// <summary>
        /// Gets the save model selection regarding both RENNETOR model and the geometry_in Inventor part document.
        /// - Prompts the user to select saving options
        /// - determines from saving options what it wants us to do about saving the model and/or the Inventor file
        /// - If the user chose to save anything it prompts for saving and/or save as filename (some of them might not be prompted at all)
        /// </summary>
        /// <param name="saveAs"></param>
        /// <param name="inventorDocument">Proposed Inventor file name in specific cases</param>
        /// <returns></returns>
        public FileHandler.SaveModelSelection GetSaveModelSelection(bool saveAs = false, string inventorDocument = null)
        {
            try
            {
                var saveOptionsForm = new Rennetor.InventorOneWindowAddIn.Forms.SaveOptionsForm();
                if ((Properties.Settings.Default.ShowSaveOptionsDialog) && (saveOptionsForm.ShowDialog() == System.Windows.Forms.DialogResult.Cancel))
                    return new SaveModelSelection(SaveModelResult.Cancel);
                System.IO.FileInfo mphFile;
                string newMphFileName;
                if (saveAs || m_mphFileName.CompareTo("") == 0)
                {
                    newMphFileName = SaveMphAsFileDialog("Untitled.mph");
                    if (newMphFileName.CompareTo("") == 0)
                    {
                        return new SaveModelSelection(SaveModelResult.Cancel);
                    }
                    mphFile = new System.IO.FileInfo(newMphFileName);
                }
                else
                {
                    mphFile = new System.IO.FileInfo(m_mphFileName);
                }

                string inventorFileName = "";
                if (Properties.Settings.Default.SaveInvFile)
                {
                    if (null != inventorDocument)
                    {
                        inventorFileName = inventorDocument;
                    }
                    else
                    {
                        if (saveAs)
                        {
                            inventorFileName = SaveAsFileDialog(ModelingDocument.FullFileName);
                            if (inventorFileName.Length == 0)
                                return new SaveModelSelection(SaveModelResult.Cancel);
                        }
                        else
                        {
                            inventorFileName = ModelingDocument.FullFileName;
                        }
                    }
                }
                if (mphFile.FullName.CompareTo("") != 0)
                {
                    return new SaveModelSelection(SaveModelResult.Ok, inventorFileName, mphFile.FullName);
                }
                else
                {
                    return new SaveModelSelection(SaveModelResult.Error);
                }
            }
            catch (Exception ex)
            {
                LogHandler.LogException(ex);

                return new SaveModelSelection(SaveModelResult.Error);
            }
        }
        #endregion

        #region SaveMphForModel
        /// <summary>
        /// Save an MPH file.
        /// Simply saves the MPH file.
        /// </summary>
        /// <param name="saveModelSelection">The selection holding the mph file name and the Inventor file name to save.</param>
        /// <returns></returns>
        public bool SaveMphForModel(FileHandler.SaveModelSelection saveModelSelection, string inventorFile = null, bool saveCopyAs = false)
        {
            try
            {
                // remove stray lockfile (if it results from a crashed RENNETOR instance)
                if (saveModelSelection.MphFileName.Length > 0 && System.IO.File.Exists(saveModelSelection.MphFileName + ".lock"))
                    FendaTix.AddIn.CsCommands.CleanUpFileLock();

                // prompt once more if still locked, i.e. when stray lockfile cleanup failed
                if (saveModelSelection.MphFileName.Length > 0 && System.IO.File.Exists(saveModelSelection.MphFileName + ".lock"))
                {
                    // Gather data on lockfile
                    string lockingUser = System.IO.File.ReadAllText(saveModelSelection.MphFileName + ".lock");
                    DateTime lockTime = System.IO.File.GetLastAccessTime(saveModelSelection.MphFileName + ".lock");
                    string text = FendaTix.AddIn.CsResources.Localize("The_file_was_locked_by_user_user_at_time").Replace("#0", lockingUser).Replace("#1", lockTime.ToString("yyyy:M:d HH:mm:ss"));
                    string caption = FendaTix.AddIn.CsResources.LocalizeAndCapitalize("Reset_lock_and_save", false);
                    System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OKCancel;
                    System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(text, caption, buttons);
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        // still there after all these years and mess, go ahead and kick it out the way
                        System.IO.File.Delete(saveModelSelection.MphFileName + ".lock");
                    }
                    else
                    {
                        // NOT OK => Abort
                        return false;
                    }
                }

                if (saveModelSelection.SaveModelResult != SaveModelResult.Ok)
                    return false;

                if (saveModelSelection.MphFileName.Length > 0)
                {
                    // Get the current Inventor document
                    Inventor.Document doc = ModelingDocument;
                    string inventorFileName;
                    string documentName;
                    if (null != inventorFile)
                    {
                        inventorFileName = inventorFile;
                        documentName = inventorFile;
                    }
                    else
                    {
                        inventorFileName = doc.FullFileName;
                        documentName = doc.FullDocumentName;
                    }

                    // save information xml to OWINVDATA folder
                    System.Xml.Linq.XDocument mphSaveInfoXml = CreateMphSaveDataXml(documentName, inventorFileName);
                    mphSaveInfoXml.Save(System.IO.Path.Combine(CacheFolder, FileHandler.InfoXmlFileName));

                    // Create a list of info about the files being saved
                    System.Collections.Generic.List<System.IO.FileInfo> saveData = new System.Collections.Generic.List<System.IO.FileInfo>();
                    saveData.Add(new System.IO.FileInfo(System.IO.Path.Combine(CacheFolder, FileHandler.InfoXmlFileName)));

                    if (Properties.Settings.Default.EmbedInvFileInMph)
                    {
                        // Only if the current document is a part document
                        if (ModelingDocument.DocumentType == Inventor.DocumentTypeEnum.kPartDocumentObject ||
                            ModelingDocument.DocumentType == Inventor.DocumentTypeEnum.kAssemblyDocumentObject)
                        {
                            // Save the main file
                            saveData.Add(new System.IO.FileInfo(inventorFileName));
                            // Add the referenced files.
                            saveData.AddRange(doc.File.AllReferencedFiles.Cast<Inventor.File>()
                                                                    .Where(file => System.IO.File.Exists(file.FullFileName))
                                                                    .Select(file => new System.IO.FileInfo(file.FullFileName)));
                        }
                    }
                    // Set the external folder for the save data
                    FendaTix.AddIn.MphDoc.SetExternalSaveDataFolder(FileHandler.MphSaveDataName);

                    // Set the save data
                    FendaTix.AddIn.MphDoc.SetSaveData(saveData);

                    // Call java/c#-api to let the server know about the new saveAs
                    FendaTix.AddIn.MphDoc.SaveAs(saveModelSelection.MphFileName);

                    // Handle any stray dialogs
                    if (FendaTix.AddIn.DesktopHostHandling.WindowsHandling.DialogsNeedToBeHandledInDefaultDomain)
                        CloseAllDialogs();

                    m_mphFileName = saveModelSelection.MphFileName;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHandler.LogException(ex);
                return false;
            }
            finally
            {
                if (saveModelSelection.SaveModelResult == SaveModelResult.Ok)
                {
                    FendaTix.AddIn.CsCommands.AcquireLock(System.IO.Path.GetFileName(saveModelSelection.MphFileName));
                }
                // delete temporary info.xml file
                System.IO.File.Delete(System.IO.Path.Combine(CacheFolder, FileHandler.InfoXmlFileName));
            }
        }
        #endregion

        #region CloseAllDialogs
        public void CloseAllDialogs()
        {
            System.Threading.ThreadStart threadStart = delegate ()
            {
                System.Diagnostics.Trace.WriteLine("Closing all dialog after saving");
                System.Threading.Thread.Sleep(1000);
                if (null != EmbeddedControlsHandler.ProgressContainer)
                    EmbeddedControlsHandler.ProgressContainer.BeginInvoke(new System.Windows.Forms.MethodInvoker(
                        FendaTix.AddIn.DesktopHostHandling.WindowsHandling.CloseAllDialogs));
            };
            System.Threading.Thread cadatathread = new System.Threading.Thread(threadStart);
            cadatathread.Start();
        }

        #endregion

        #region Set new model upon connection
        /// <summary>
        /// Sets a new model to OneWindow.
        /// </summary>
        /// <param name="mphFileName">The new mph file to replace the old model in OneWindow.</param>
        public void SetNewModel(string mphFileName)
        {
            m_mphFileName = mphFileName;

            // Set the external folder for the save data
            FendaTix.AddIn.MphDoc.SetExternalSaveDataFolder(FileHandler.MphSaveDataName);

            // Remove the save data
            FendaTix.AddIn.MphDoc.ResetSaveData();
        }
        #endregion

        #region FileDialog
        public static Inventor.FileDialog FileDialog
		{
			get;
			set;
		}
        #endregion

        #region ConvertMphGeometryToRennetorModelDoc
        internal void ConvertMphGeometryToRennetorModelDoc()
        {
            Inventor.PartDocument geometryDocument = CreatePartDocumentFromMphGeometry(m_inventorApplication);
            if (null == geometryDocument) { LogHandler.Log("Failed to import geometry."); return; }
            string proposedPartName = System.IO.Path.GetFileNameWithoutExtension(geometryDocument.DisplayName);
            FileHandling.FileHandler.TransferGeometryToPartDocument(m_inventorApplication, geometryDocument, ModelingDocument as Inventor.PartDocument, proposedPartName, true);
            if (null == ModelingDocument)
            {
                ModelingDocument = geometryDocument as Inventor.Document;
            }
            else
            {
                geometryDocument.Close(true);
            }
        }
        #endregion

        #region CreateAndSavePartDoc
        internal static Inventor.Document CreateAndSavePartDoc(Inventor.Application inventorApplication, string proposedFileNameWithoutExt)
        {
            // Testing
            if (m_testPartFilename.Length > 0)
            {
                Inventor.Document retDoc;
                try
                {
                    Inventor.Document tp = inventorApplication.Documents.Add(Inventor.DocumentTypeEnum.kPartDocumentObject, "", true);
                    tp.SaveAs(m_testPartFilename, false);
                    retDoc = tp;
                }
                catch (Exception)
                {
                    retDoc = null;
                }
                return retDoc;
            }

            // Get the filename
            string fileNameBase = System.IO.Path.GetFileNameWithoutExtension(proposedFileNameWithoutExt);
            Inventor.FileDialog tfileDialog;
            inventorApplication.CreateFileDialog(out tfileDialog);
            if (null != tfileDialog)
            {
                tfileDialog.DialogTitle = FendaTix.AddIn.CsResources.Localize("Save_document_for_model_geometry");
                tfileDialog.Filter = "Inventor Part File (*.ipt)|*.ipt";
                tfileDialog.FileName = fileNameBase + ".ipt";
                tfileDialog.CancelError = true;
                try
                {
                    tfileDialog.ShowSave();

                    // Create a new document and save it
                    Inventor.Document doc = inventorApplication.Documents.Add(Inventor.DocumentTypeEnum.kPartDocumentObject, "", true);
                    doc.SaveAs(tfileDialog.FileName, false);
                    return doc;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region OpenMphFile
        public static bool OpenMphFile(string mphFilePath, bool linkedFromInventorDoc = false, bool loadingFromModelLibrary = false)
        {
            // If it's not compatible, return false
            FendaTix.AddIn.MphModelInfo2 modelInfo2 = FendaTix.AddIn.CsMphModels.ReadMphModelInfo2(new System.IO.FileInfo(mphFilePath));
            FendaTix.AddIn.CsMphModels.ModelCompatibility sComp = 0;
            if (null != modelInfo2)
                sComp = FendaTix.AddIn.CsMphModels.CheckMphCompatibility2(modelInfo2, "llinventor");
            else
            {
                // An error occured when getting model info -> use the old function
                FendaTix.AddIn.MphModelInfo modelInfo = FendaTix.AddIn.CsMphModels.ReadMphModelInfo(new System.IO.FileInfo(mphFilePath));
                sComp = FendaTix.AddIn.CsMphModels.CheckMphCompatibility(modelInfo);
            }

            bool compatible = true;
            string errState;
            if (sComp != FendaTix.AddIn.CsMphModels.ModelCompatibility.Compatible)
            {
                compatible = false;
                switch (sComp)
                {
                    case FendaTix.AddIn.CsMphModels.ModelCompatibility.LaterVersion:
                        errState = "Model_created_by_a_later_version_of_RENNETOR_Multiphysics";
                        break;
                    case FendaTix.AddIn.CsMphModels.ModelCompatibility.NoGeometryNodes:
                        errState = "Model_does_not_contain_any_geometry";
                        break;
                    case FendaTix.AddIn.CsMphModels.ModelCompatibility.NotSpaceDimThree:
                        errState = "Model_contains_a_non-3D_geometry";
                        break;
                    case FendaTix.AddIn.CsMphModels.ModelCompatibility.TooManyGeometryNodes:
                        errState = "Model_contains_more_than_one_geometry_node";
                        break;
                    case FendaTix.AddIn.CsMphModels.ModelCompatibility.TooManyModelNodes:
                        errState = "Mph-file_contains_more_than_one_model";
                        compatible = true; // More than one model will still permit us to import the model.
                        break;
                    case FendaTix.AddIn.CsMphModels.ModelCompatibility.UnsupportedGeometryNodeFeatures:
                        errState = "Model_contains_unsupported_geometry_features";
                        break;
                    case FendaTix.AddIn.CsMphModels.ModelCompatibility.UnknownCompatibilityIssues:
                        errState = "Model_contains_unknown_compatibility_issues";
                        break;
                    default:
                        errState = "Unknown ERROR";
                        break;
                }
                // Present information
                Rennetor.InventorOneWindowAddIn.Forms.InfoDialog dlg = new Rennetor.InventorOneWindowAddIn.Forms.InfoDialog();
                dlg.Message = FendaTix.AddIn.CsResources.LocalizeError(errState);
                dlg.ShowDialog();
            }

            if (!compatible)
            {
                return false;
            }

            // Ask for password
            string password = string.Empty;

            if (EmbeddedControlsHandler.IsRennetorStarted)
            {
                if (null != modelInfo2)
                {
                    if (modelInfo2.isPasswordProtected)
                    {
                        using (var enterPasswordDialog = new FendaTix.AddIn.Forms.EnterPasswordDialog())
                        {
                            enterPasswordDialog.Icon = ResourceHandler.GetIconFromImageName("rennetor_medium.png");
                            enterPasswordDialog.ShowDialog();
                            if (System.Windows.Forms.DialogResult.OK == enterPasswordDialog.DialogResult)
                            {
                                password = enterPasswordDialog.Password;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }

                    if (modelInfo2.isPasswordProtected && string.IsNullOrWhiteSpace(password))
                    {
                        System.Windows.Forms.MessageBox.Show(FendaTix.AddIn.CsResources.Localize("The_file_is_protected_and_a_password_is_required_etc"));
                        return false;
                    }
                }
            }

            // Create the session selection object
            NewModelSessionSelection modelSessionSelection = null;

            if (linkedFromInventorDoc)
            {
                modelSessionSelection = new NewModelSessionSelection(FendaTix.AddIn.DesktopHostHandling.SessionStartHandling.ModelLoadOption.MphFromCadDoc,
                    mphFilePath, password, "");
            }
            else
            {
                modelSessionSelection = new NewModelSessionSelection(FendaTix.AddIn.DesktopHostHandling.SessionStartHandling.ModelLoadOption.Mph,
                    mphFilePath, password, "");
                // Check if the mph-model has our info file for saved data
                bool hasModelLiveLinkForInventorFeature = FendaTix.AddIn.CsMphModels.HasModelLiveLinkForInventorFeature(new System.IO.FileInfo(mphFilePath));
                if (hasModelLiveLinkForInventorFeature)
                {
                    // create temporary directory
                    string tempDir = System.IO.Path.Combine(CacheFolder, @"RENNETOR_Model_stored_files\");
                    try
                    {
                        System.IO.Directory.CreateDirectory(tempDir);

                        // extract info.xml file to temporary dir
                        string fileName = "info.xml";
                        string storedFilename = FileHandler.MphSaveDataName + "/" + fileName;
                        FendaTix.AddIn.IMphFile mphSaveData = FendaTix.AddIn.CsMphModels.CreateMphFileReader(mphFilePath, FileHandler.MphSaveDataName);
                        // get all inventor documents and find the referenced one
                        System.Collections.Generic.List<string> inventorDocumentPaths = new System.Collections.Generic.List<string>();
                        if (null != InventorApplication)
                            foreach (Inventor.Document doc in InventorApplication.Documents)
                            {
                                inventorDocumentPaths.Add(doc.FullFileName);
                            }
                        if (mphSaveData.GetStoredFileNames().Contains(storedFilename) || loadingFromModelLibrary)
                        {
                            string referencedInventorDocumentPath = "";
                            if (loadingFromModelLibrary)
                            {
                                // if model library add-in, assembly takes precedence over part
                                foreach (string file in System.IO.Directory.EnumerateFiles(System.IO.Path.GetDirectoryName(mphSaveData.FilePath), "*.iam"))
                                {
                                    if (mphSaveData.FilePath.Contains(System.IO.Path.GetFileNameWithoutExtension(file).Replace("_assembly","")))
                                    {
                                        referencedInventorDocumentPath = file;
                                    }
                                }
                                if (referencedInventorDocumentPath == "")
                                {
                                    foreach (string file in System.IO.Directory.EnumerateFiles(System.IO.Path.GetDirectoryName(mphSaveData.FilePath), "*.ipt"))
                                    {
                                        if (mphSaveData.FilePath.Contains(System.IO.Path.GetFileNameWithoutExtension(file)))
                                        {
                                            referencedInventorDocumentPath = file;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                mphSaveData.ExtractFile(storedFilename, tempDir);
                                referencedInventorDocumentPath = FileHandling.FileHandler.ReadReferencedCadFile(System.IO.Path.Combine(tempDir, fileName));
                            }
                            if (referencedInventorDocumentPath.Length > 0)
                            {
                                // Test the file exists and resides in a proper location
                                if (!System.IO.File.Exists(referencedInventorDocumentPath) ||
                                    (0 == System.IO.Path.GetDirectoryName(referencedInventorDocumentPath).Length))
                                {
                                    // Try to see if we can find the file in the same folder as the mph-file
                                    if (null != mphFilePath)
                                    {
                                        if (System.IO.File.Exists(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(mphFilePath), System.IO.Path.GetFileName(referencedInventorDocumentPath))))
                                            referencedInventorDocumentPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(mphFilePath), System.IO.Path.GetFileName(referencedInventorDocumentPath));
                                    }
                                }
                            }
                            // Open it in openMph Silent-mode
                            if (loadingFromModelLibrary || FileHandler.m_openMphSilent)
                            {
                                if (referencedInventorDocumentPath.Length > 0)
                                    modelSessionSelection = new NewModelSessionSelection(FendaTix.AddIn.DesktopHostHandling.SessionStartHandling.ModelLoadOption.Mph,
                                        mphFilePath, password, referencedInventorDocumentPath);
                            }
                            else
                            {
                                // Give the choices to the user
                                Forms.OpenFromMphDialog ofmDlg = new Forms.OpenFromMphDialog(referencedInventorDocumentPath, tempDir, inventorDocumentPaths.ToArray(), mphSaveData);
                                ofmDlg.HideNoFileOption();
                                if (ofmDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                {
                                    string openInventorFileName = ofmDlg.SelectedInventorFile;
                                    if (openInventorFileName.Length > 0)
                                        modelSessionSelection = new NewModelSessionSelection(FendaTix.AddIn.DesktopHostHandling.SessionStartHandling.ModelLoadOption.Mph,
                                            mphFilePath, password, openInventorFileName);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            // No referenced document stored, let the user choose one
                            Forms.OpenFromMphDialog ofmDlg = new Forms.OpenFromMphDialog("", tempDir, inventorDocumentPaths.ToArray(), mphSaveData);
                            ofmDlg.HideNoFileOption();
                            if (ofmDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                string openInventorFileName = ofmDlg.SelectedInventorFile;
                                if (openInventorFileName.Length != 0)
                                    modelSessionSelection = new NewModelSessionSelection(FendaTix.AddIn.DesktopHostHandling.SessionStartHandling.ModelLoadOption.Mph,
                                        mphFilePath, password, openInventorFileName);
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    finally
                    {
                        System.IO.Directory.Delete(tempDir, true);
                    }
                }
            }
            // Ask the session handler to start a Session
            CommandsHandler.NewModelSessionDel(modelSessionSelection);
            return true;
        }
        #endregion

        #region CreatePartDocument
        internal static object CreatePartDocument(Inventor.Application inventorApplication, string geometryFilePath)
        {
            // Check the extension and see how to handle it
            object retDoc = null;
            if (geometryFilePath.EndsWith(".x_b") || geometryFilePath.EndsWith(".x_t"))
            {
                retDoc = CreateParasolidPartDocument(inventorApplication, geometryFilePath);
            }
            if (geometryFilePath.EndsWith(".sat") || geometryFilePath.EndsWith(".sab"))
            {
                retDoc = CreateSatPartDocument(inventorApplication, geometryFilePath);
            }
            return retDoc;
        }
        /// <summary>
        /// Import a sat-file containing ACIS entitites.
        /// Based on com.autodesk.inventor.geometry.scriptWrapping.ImportAcis_Wrapping.script from the Inventor SDK.
        /// </summary>
        /// <param name="inventorApplication">Inventor application reference.</param>
        /// <param name="geometryFilePath">The path and name of the ACIS file to be loaded.</param>
        /// <returns>Reference to the with entitities from ACIS file loaded PartDocument.</returns>
        private static Inventor.PartDocument ImportSAT(Inventor.Application inventorApplication, string geometryFilePath)
        {
            // The ClientID defines the preferred translator to use.
            // "{89162634-02B6-11D5-8E80-0010B541CD80}" is the legacy SAT translator.
            // "{90174A64-D703-4C36-9E2D-1E6E024D1E98}" is the newer Spatial SAT translator.
            string clientID = "{89162634-02B6-11D5-8E80-0010B541CD80}";

            // Get a reference to the proper add-ins.
            Inventor.ApplicationAddIns addIns = inventorApplication.ApplicationAddIns;
            Inventor.TranslatorAddIn translator = addIns.get_ItemById(clientID) as Inventor.TranslatorAddIn;

            // Check to see if the translator is available.
            if (!translator.TranslatorAvailable)
            {
                LogHandler.Log("Cannot export/import SAT file because the SAT translator add-in is not available.");
            }
            if (translator != null)
            {
                translator.Activate();
            }

            // Create the translation context.
            Inventor.TranslationContext context = inventorApplication.TransientObjects.CreateTranslationContext();

            // Now create a NameValueMap object for key/value pairs
            Inventor.NameValueMap options = inventorApplication.TransientObjects.CreateNameValueMap();

            // Create a DataMedium object
            Inventor.DataMedium dataMedium = inventorApplication.TransientObjects.CreateDataMedium();

            // Set the file name on the data medium.
            dataMedium.FileName = geometryFilePath;

            // Now do the read.
            // Set the context type to open from a file.
            context = null;
            context = inventorApplication.TransientObjects.CreateTranslationContext();
            context.Type = Inventor.IOMechanismEnum.kFileBrowseIOMechanism;

            // Set the options for the document save.
            options = null;
            options = inventorApplication.TransientObjects.CreateNameValueMap();

            options.set_Value("SaveLocationIndex", /* SaveTogether */ 0);  // 1 = SeparateFolder
            options.set_Value("ComponentDestFolder", "");   // When save location is separate
            options.set_Value("SaveAssemSeperateFolder", /* false */ false);
            options.set_Value("AssemDestFolder", "");       // When save assembly in separate folder
            options.set_Value("ImportSolid", /* true */ true);
            options.set_Value("ImportSurface", /* true */ true);
            options.set_Value("ImportWire", /* true */ true);
            options.set_Value("ImportAASP", /* true */ true);
            options.set_Value("ImportAASPIndex", /* ApplyAASP */ 0);   // DoNotApplyAASP
            options.set_Value("CreateSurfIndex", /* CreateSurface */ 1);  // IgnoreSurface, CreateSurfaceBodies
            options.set_Value("GroupNameIndex", /* DoNotBreakImprint */ 0); // BreakImprint
            options.set_Value("GroupName", "");             // When imprint is broken
            options.set_Value("ExplodeMSB2Assm", /* false */ false);
            options.set_Value("DefaultNames", true);
            options.set_Value("ImportUnit", /*kCentimeterUnit*/ 0);
            // Improt advanced options (@since10.0.0)
            options.set_Value("CheckDuringLoad", /*true*/ true);
            options.set_Value("AutoStitchAndPromote", /*true*/ true);
            options.set_Value("AdvanceHealing", /*false*/ false);

            // Create the document via import of the loaded ACIS entitites.
            object targetObject;
            translator.Open(dataMedium, context, options, out targetObject);
            return targetObject as Inventor.PartDocument;
        }

        /// <summary>
        /// Collect surface bodies in separate boundary repesentations and create an IPT-document for each.
        /// Merge all IPT-documents with the collected entities into another IPT-document.
        /// Return a reference to this last IPT-document.
        /// </summary>
        /// <param name="surfaceBodies">A ACIS boundary representation topology structure holding the entities to document.</param>
        /// <returns>Reference to the IPT-document containing the ACIS entities.</returns>
        private static Inventor.PartDocument ImportAcisBodies(Inventor.Application inventorApplication, Inventor.SurfaceBodies surfaceBodies)
        {
            // Prepare list with soild loaded as separate IPT-documents.
            System.Collections.Generic.List<Inventor.PartDocument> solidPartDocuments = new System.Collections.Generic.List<Inventor.PartDocument>(surfaceBodies.Count);

            // Create control IPT-document where to insert all loaded entities.
            Inventor.PartDocument targetDocument =
            inventorApplication.Documents.Add(Inventor.DocumentTypeEnum.kPartDocumentObject, "", false) as Inventor.PartDocument;

            // Prepare list for surface bodies
            System.Collections.Generic.List<Inventor.SurfaceBody> surfaceBodiesParent = new System.Collections.Generic.List<Inventor.SurfaceBody>();

            try
            {
                // Loop through all bodies in the array of BREP's. There may be several
                // entities loaded if the ACIS file contained a set of different IPT entities.
                foreach (Inventor.SurfaceBody surfaceBody in surfaceBodies)
                {
                    // Only create documents for solid entities.
                    // If a load has only surface and/or curve data, fill those into the target IPT-document.
                    if (!surfaceBody.IsSolid)
                    {
                        surfaceBodiesParent.Add(surfaceBody);
                        continue;
                    }

                    // Create a new IPT-document for the solid entity.
                    Inventor.PartDocument tempDocument =
                    inventorApplication.Documents.Add(Inventor.DocumentTypeEnum.kPartDocumentObject, "", false) as Inventor.PartDocument;

                    if (null != tempDocument)
                    {
                        // Import the solid body into the temporary IPT-document.
                        tempDocument.ComponentDefinition.Features.NonParametricBaseFeatures.Add(surfaceBody);
                        // Collect the IPT document temporary locally.
                        solidPartDocuments.Add(tempDocument);
                    }
                }

                // Merge all temporary (loaded) IPT-documents into destination IPT-document.

                // Container for subset of SurfaceBodies from a solid part document.
                Inventor.ObjectCollection occolSurfacesFromSolidPartDocument = null;
                // The common collection at convenient scope
                Inventor.PartComponentDefinition compDefTargetDocument = targetDocument.ComponentDefinition;
                Inventor.PartFeatures partFeaturesTargetDocument = compDefTargetDocument.Features;
                foreach (Inventor.PartDocument singleSolidPartDocument in solidPartDocuments)
                {
                    occolSurfacesFromSolidPartDocument = inventorApplication.TransientObjects.CreateObjectCollection(System.Reflection.Missing.Value);

                    // Collect surface body (solid) from separate entity/IPT-document.
                    foreach (Inventor.SurfaceBody sb in singleSolidPartDocument.ComponentDefinition.SurfaceBodies)
                    {
                        occolSurfacesFromSolidPartDocument.Add(sb);
                    }

                    // Insert unique subset of SurfaceBodies into =targetDocument=.
                    Inventor.NonParametricBaseFeatureDefinition surfaceDefinition =
                    partFeaturesTargetDocument.NonParametricBaseFeatures.CreateDefinition();

                    // Define the feature.
                    surfaceDefinition.BRepEntities = occolSurfacesFromSolidPartDocument;
                    surfaceDefinition.OutputType = Inventor.BaseFeatureOutputTypeEnum.kSolidOutputType;

                    // Add it to the parent.
                    compDefTargetDocument.Features.NonParametricBaseFeatures.AddByDefinition(surfaceDefinition);

                }

                // Insert the ungrouped surfaces into same doucment as the grouped.
                foreach (Inventor.SurfaceBody surfaceBody in surfaceBodiesParent)
                {
                    partFeaturesTargetDocument.NonParametricBaseFeatures.Add(surfaceBody);
                }
            }
            catch (Exception ex)
            {
                LogHandler.LogException(ex);
            }
            // Release all temporary solid documents.
            foreach (Inventor.PartDocument partDocument in solidPartDocuments)
            {
                partDocument.Close(true);
            }

            return targetDocument;
        }

        /// <summary>
        /// Creates an IPT-document from an ACIS (SAT/SAB) file.
        /// SAT files are imported with the SAT translator, other files are read as
        /// boundary representations and merged into a new IPT-document.
        /// </summary>
        /// <param name="inventorApplication">Inventor application reference.</param>
        /// <param name="satFilePath">The name of the ACIS file to be loaded.</param>
        /// <returns>The result IPT-document.</returns>
        internal static object CreateSatPartDocument(Inventor.Application inventorApplication, string satFilePath)
        {
            Inventor.PartDocument partDocResult;
            if (satFilePath.EndsWith(".sat", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                partDocResult = ImportSAT(inventorApplication, satFilePath);
                partDocResult.Update();
                return partDocResult;
            }

            Inventor.SurfaceBodies satBoundRepres = inventorApplication.TransientBRep.ReadFromFile(satFilePath);

            partDocResult = ImportAcisBodies(inventorApplication, satBoundRepres);
            partDocResult.Update();

            return partDocResult;
        }
        /// <summary>
        /// Creates an IPT-document from Parasolid formatted geometry entities.
        /// Uses the Inventor X_B/X_T translator to open the Parasolid file.
        /// </summary>
        /// <param name="inventorApplication">Inventor application reference.</param>
        /// <param name="parasolidFilePath">The name of the Parasolid transmit file to be loaded.</param>
        /// <returns>The result of the translation, or an empty string if the translator isn't available.</returns>
        internal static object CreateParasolidPartDocument(Inventor.Application inventorApplication, string parasolidFilePath)
        {
            // The ClientID defines the preferred translator to use.
            string clientID;

            // X_B translator "ADSK:X_B Translator"
            if (parasolidFilePath.EndsWith(".x_b"))
            {
                clientID = "{A8F8F8E5-BBAB-4F74-8B1B-AC011251F8AC}";
            }
            // X_T translator "ADSK:X_T Translator"
            else
            {
                clientID = "{8F9D3571-3CB8-42F7-8AFF-2DB2779C8465}";
            }

            // Get a reference to the proper add-ins.
            Inventor.ApplicationAddIns addIns = inventorApplication.ApplicationAddIns;
            Inventor.TranslatorAddIn translator = addIns.get_ItemById(clientID) as Inventor.TranslatorAddIn;

            // Check to see if the translator is available.
            if (!translator.TranslatorAvailable)
            {
                LogHandler.Log("Cannot import binary parasolid file because the Parasolid Binary Import translator add-in isn't available.");
                return "";
            }
            // Activate translator
            if (translator != null)
            {
                translator.Activate();
            }

            // Get the object used to get data medium
            Inventor.TransientObjects transientObjects = inventorApplication.TransientObjects;

            // Create a data medium
            Inventor.DataMedium dataMedium = transientObjects.CreateDataMedium();
            // Set the file name on the data medium.
            dataMedium.FileName = parasolidFilePath;
            // Create the translation context.
            Inventor.TranslationContext context = transientObjects.CreateTranslationContext();
            context.Type = Inventor.IOMechanismEnum.kFileBrowseIOMechanism;

            // Create a NameValueMap object.
            Inventor.NameValueMap options = transientObjects.CreateNameValueMap();
            // set the default options value
            options.set_Value("SaveComponentDuringLoad", false);
            options.set_Value("SaveLocationIndex", 0);
            options.set_Value("ComponentDestFolder", "");
            options.set_Value("SaveAssemSeperateFolder", false);
            options.set_Value("AssemDestFolder", "");
            options.set_Value("EmbedInDocument", true);
            options.set_Value("SaveToDisk", false);
            options.set_Value("ImportSolid", true);
            options.set_Value("ImportSurface", true);
            options.set_Value("ImportWire", true);
            options.set_Value("ImportPoint", true);
            options.set_Value("ImportAASP", true);
            options.set_Value("ImportAASPIndex", 0);
            options.set_Value("CreateSurfIndex", 1);
            options.set_Value("GroupNameIndex", 0);
            options.set_Value("GroupName", "");
            options.set_Value("ExplodeMSB2Assm", false);
            options.set_Value("ImportUnit", 0);
            // Improt advanced options (@since10.0.0)
            options.set_Value("CheckDuringLoad", true);
            options.set_Value("AutoStitchAndPromote", true);
            options.set_Value("AdvanceHealing", false);

            // Create an object to get the result object.
            object targetObject = null;

            // Open file
            if (null != translator)
            {
                translator.Open(dataMedium, context, options, out targetObject);
            }
            return targetObject;
        }
        #endregion

        #region CreatePartDocumentFromMphGeometry
        public static Inventor.PartDocument CreatePartDocumentFromMphGeometry(Inventor.Application inventorApplication)
        {
            Inventor.PartDocument geometryDocument = null;

            // Try to convert the Finalized 3d geometry into Inventor-file.
            // The function retuned file name containing exported geometry data.
            string geometryExportFile = FendaTix.AddIn.CsCommands.ConvertFinalizedGeometry(true);

            // If the file name starts with "error" return null
            if (geometryExportFile.ToLower().StartsWith("error"))
                return null;

            object partDocument = CreatePartDocument(inventorApplication, geometryExportFile);

            if (null != partDocument)
            {
                if (typeof(Inventor.PartDocument).Equals(partDocument.GetType()))
                {
                    return null;
                }

                geometryDocument = partDocument as Inventor.PartDocument;
            }

            return geometryDocument;
        }
        #endregion

        #region TransferGeometryToPartDocument
        public static bool TransferGeometryToPartDocument(Inventor.Application inventorApplication,
            Inventor.PartDocument sourceDocument, Inventor.PartDocument destinationDocument,
            string destinationGeomId, bool clearDestination)
        {
            // Validate the objects
            if (null != sourceDocument && null != destinationDocument)
            {
                // If the source type is exactly PartDocument, return false
                if (typeof(Inventor.PartDocument).Equals(sourceDocument.GetType()))
                {
                    return false;
                }

                // Get temp variables to ease the code
                //component definitions (part documents)
                Inventor.PartComponentDefinition compDefSrc = sourceDocument.ComponentDefinition;

                // Clear destination
                if (clearDestination)
                {
                    try
                    {
                        foreach (Inventor.PartFeature f in destinationDocument.ComponentDefinition.Features)
                            f.Delete(false, false, false);
                    }
                    catch (Exception e)
                    {
                        LogHandler.LogException(e, "Error while emptying destination document.");
                    }
                }
                // Create a temporary assembly with two occurrences, one of source and one of destination
                Inventor.Document assDoc = inventorApplication.Documents.Add(Inventor.DocumentTypeEnum.kAssemblyDocumentObject);

                Inventor.AssemblyDocument assemblyDoc = assDoc as Inventor.AssemblyDocument;
                assemblyDoc.FullFileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() + ".iam");

                // Add the component definition to the occurrences
                Inventor.TransientGeometry tg = inventorApplication.TransientGeometry;
                Inventor.Matrix emptyTransf = tg.CreateMatrix();
                emptyTransf.Translation.AddVector(tg.CreateVector(2, 3, 4));
                emptyTransf.SetToRotation(0.5, tg.CreateVector(1, 0, 0), tg.CreatePoint(2, 3, 4));
                assemblyDoc.ComponentDefinition.Occurrences.AddByComponentDefinition(sourceDocument.ComponentDefinition as Inventor.ComponentDefinition, emptyTransf);
                assemblyDoc.ComponentDefinition.Occurrences.AddByComponentDefinition(destinationDocument.ComponentDefinition as Inventor.ComponentDefinition, emptyTransf);

                // Create a temporary definition
                Inventor.NonParametricBaseFeatureDefinition tempInput =
                    destinationDocument.ComponentDefinition.Features.NonParametricBaseFeatures.CreateDefinition();

                Inventor.ObjectCollection surfaces = null;
                // Insert the surface bodies
                int surfaceCount = 0;
                foreach (Inventor.SurfaceBody body in compDefSrc.SurfaceBodies)
                {
                    object proxy = null;

                    // Inside an assembly, create the proxy
                    assemblyDoc.ComponentDefinition.Occurrences[1].CreateGeometryProxy(body, out proxy);

                    surfaces = inventorApplication.TransientObjects.CreateObjectCollection(System.Reflection.Missing.Value);
                    surfaces.Add(proxy);

                    // Set definition properties
                    tempInput.BRepEntities = surfaces;
                    tempInput.OutputType = Inventor.BaseFeatureOutputTypeEnum.kSolidOutputType;
                    tempInput.TargetOccurrence = assemblyDoc.ComponentDefinition.Occurrences[2];

                    // Create a new non parametric base feature on the destination component definition
                    Inventor.NonParametricBaseFeature newFeature =
                        destinationDocument.ComponentDefinition.Features.NonParametricBaseFeatures.AddByDefinition(tempInput);

                    // Give it a proper ID/name
                    newFeature.SurfaceBody.Name = string.Format("{0}_{1}", destinationGeomId, surfaceCount);
                    surfaceCount++;
                }

                // Close the temporary assembly document without saving
                assemblyDoc.Close(true);

                // Synchronize the camera of both parts
                SynchronizeView(compDefSrc.Document as Inventor.Document, destinationDocument as Inventor.Document);

                return true;
            }
            
            return false;
        }
        #endregion

        #region SynchronizeView
        internal static void SynchronizeView(Inventor.Document source, Inventor.Document destination)
        {
            try
            {
                Inventor.Camera sourceCamera = source.Views[1].Camera;
                Inventor.Camera destCamera = destination.Views[1].Camera;

                destCamera.Target = sourceCamera.Target;
                destCamera.Eye = sourceCamera.Eye;

                destCamera.Perspective = sourceCamera.Perspective;
                destCamera.PerspectiveAngle = sourceCamera.PerspectiveAngle;

                destCamera.UpVector = sourceCamera.UpVector;

                double height, width;
                sourceCamera.GetExtents(out height, out width);
                destCamera.SetExtents(height, width);

                destCamera.Apply();

                destination.Views[1].Update();
            }
            catch (Exception) { }
        }
        #endregion

        #region FileDialogEvents_OnOptions
        private void FileDialogEvents_OnOptions(Inventor.NameValueMap Context, out Inventor.HandlingCodeEnum HandlingCode)
        {
            HandlingCode = Inventor.HandlingCodeEnum.kEventHandled;
            var saveOptionsForm = new Rennetor.InventorOneWindowAddIn.Forms.SaveOptionsForm();
            saveOptionsForm.ShowDialog();
        }
        #endregion

        #region FileUIEventsOnPopulateFileMetadata
        /// <summary>
        /// Wether to show model metadata
        /// </summary>
        /// <param name="FileMetadataObjects"></param>
        /// <param name="Formulae"></param>
        /// <param name="Context"></param>
        /// <param name="HandlingCode"></param>
        internal static void FileUIEventsOnPopulateFileMetadata(Inventor.ObjectsEnumerator FileMetadataObjects, string Formulae, Inventor.NameValueMap Context, out Inventor.HandlingCodeEnum HandlingCode)
        {
            HandlingCode = Inventor.HandlingCodeEnum.kEventHandled;
        }
        #endregion

        #region FileUIEventsOnFileOpenFromMRU
        internal static void FileUIEventsOnFileOpenFromMRU(ref string FullFileName, Inventor.NameValueMap Context, out Inventor.HandlingCodeEnum HandlingCode)
        {
            if (FullFileName.ToLower().EndsWith(".mph"))
            {
                HandlingCode = Inventor.HandlingCodeEnum.kEventCanceled;
                FileHandler.OpenMphFile(FullFileName);
            }
            else
            {
                HandlingCode = Inventor.HandlingCodeEnum.kEventHandled;
            }
        }
        #endregion

        #region FileUIEventsOnFileOpenDialog
        internal static void FileUIEventsOnFileOpenDialog(ref string[] FileTypes,
            int ParentHWND, out string FileName, Inventor.NameValueMap Context,
            out Inventor.HandlingCodeEnum HandlingCode)
        {
            HandlingCode = Inventor.HandlingCodeEnum.kEventHandled;
            FileName = "";
            try
            {
                StringBuilder sb = new StringBuilder();
                if (FileTypes.ToArray<string>().Contains(mphFileType))
                {
                    // The .mph file type is already present, let Inventor handle the dialog
                    HandlingCode = Inventor.HandlingCodeEnum.kEventHandled;
                }
                else
                {
                    try
                    {
                        // Create the filter for the file dialog, with Inventor type files first.
                        // This way it will be shown as default in the opening dialog.
                        // It looks like FileTypes contains all types selectable in the dialog box.
                        int i;
                        for (i = 0; i < FileTypes.Length - 1; i++)
                        {
                            sb.Append(FileTypes[i]);
                            sb.Append("|");
                        }
                        sb.Append(mphFileType);
                        sb.Append("|");
                        sb.Append(FileTypes[FileTypes.Length - 1]);

                        // Resize the inventor filetypes
                        string[] newArray = new string[FileTypes.Length + 1];
                        FileTypes.CopyTo(newArray, 0);
                        newArray[newArray.Length - 1] = mphFileType;
                        FileTypes = newArray;

                        if (null != FileDialog)
                        {
                            FileDialog.Filter = sb.ToString();
                            FileDialog.FilterIndex = sb.Length - 1;
                            FileDialog.ShowOpen();
                            if (FileDialog.FileName.ToLower().EndsWith(".mph"))
                            {
                                FileHandler.OpenMphFile(FileDialog.FileName);
                                HandlingCode = Inventor.HandlingCodeEnum.kEventNotHandled;
                            }
                            else
                            {
                                FileName = FileDialog.FileName;
                                HandlingCode = Inventor.HandlingCodeEnum.kEventNotHandled;
                            }
                        }
                        else
                        {
                            HandlingCode = Inventor.HandlingCodeEnum.kEventHandled;
                        }
                    }
                    catch (Exception e)
                    {
                        LogHandler.LogException(e);
                        HandlingCode = Inventor.HandlingCodeEnum.kEventHandled;
                    }
                }
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }
        }
        #endregion

        #region FileUIEventsOnFileSaveAsDialog
        /// <summary>
        /// Ok, Inventor has opened the save dialog as current containing .mph files.
        /// Save the model here. So far it looks like NewFileName isn't the current filename
        /// in Inventor, so if canceling Save As we can still use the original file name
        /// for saving, which we shouldn't try when we're in an mph file.
        /// </summary>
        /// <param name="FileTypes">Types of files used.</param>
        /// <param name="SaveCopyAs">Boolean indicating type of operation (Save As or Save As Copy)</param>
        /// <param name="ParentHWND">Handle to parent window.</param>
        /// <param name="FileName">In/Out: File name setting (empty = undecided).</param>
        /// <param name="Context">Used for regenerate/repair environment.</param>
        /// <param name="HandlingCode">In/Out: Event handling code for part document.</param>
        internal void FileUIEventsOnFileSaveAsDialog(ref string[] FileTypes, bool SaveCopyAs,
            int ParentHWND, out string FileName, Inventor.NameValueMap Context,
            out Inventor.HandlingCodeEnum HandlingCode)
        {
            HandlingCode = Inventor.HandlingCodeEnum.kEventHandled;
            m_isSaveAsCopyCalled = SaveCopyAs;
            FileName = "";
            try
            {
                if (!(SaveCopyAs) &&
                    ModelingDocument != null && m_inventorApplication.ActiveDocument.Equals(ModelingDocument))
                {
                    // - Ok, Inventor has opened the save dialog as current containing .mph files
                    // - Ask the server to save the geometry_in and geometry_out
                    // - Save the model and/or Inventor files

                    // Ask the user and the Pimpl backend what and how to save
                    FileHandling.FileHandler.SaveModelSelection saveModelSelection = GetSaveModelSelection(true);

                    if (saveModelSelection.SaveModelResult != SaveModelResult.Ok)
                    {
                        HandlingCode = Inventor.HandlingCodeEnum.kEventCanceled;
                        return;
                    }

                    // Check if the file already is opened (if saving to the mph-file the file must be the same as already open)
                    if (FendaTix.AddIn.CsCommands.GetFileStatus(saveModelSelection.MphFileName) == "readonly")
                    {
                        Rennetor.InventorOneWindowAddIn.Forms.InfoDialog dlg = new Rennetor.InventorOneWindowAddIn.Forms.InfoDialog();
                        dlg.ShowIcon = true;
                        dlg.messageIcon = System.Drawing.SystemIcons.Information.ToBitmap();
                        dlg.Message = FendaTix.AddIn.CsResources.Localize("The_model_was_opened_in_read-only_mode_and_must_be_saved_using_a_new_name");
                        dlg.ShowDialog();
                        HandlingCode = Inventor.HandlingCodeEnum.kEventCanceled;
                        return;
                    }

                    // Embed mph file path if we should
                    if (Properties.Settings.Default.SaveInvFile && saveModelSelection.InventorFileName.Length > 0)
                    {
                        if (Properties.Settings.Default.EmbedPathInInvFile)
                        {
                            // Embed in mph model-info
                            AddModelLink(ModelingDocument, new System.IO.FileInfo(saveModelSelection.MphFileName));
                        }
                    }
                    else
                    {
                        SaveMphForModel(saveModelSelection);
                        HandlingCode = Inventor.HandlingCodeEnum.kEventCanceled;
                        return;
                    }

                    // Hide parts during save in case of references to RENNETOR parts that has been consumed simple derived
                    if (null != ChangeGeometryVisibilityAction)
                        ChangeGeometryVisibilityAction(true);

                    // Dettach the event handler temporarily, so we won't get it on SaveAs
                    DettachFileEvents();
                    try
                    {
                        // Then we can actually save the inventor file
                        ModelingDocument.SaveAs(saveModelSelection.InventorFileName, false);
                    }
                    finally
                    {
                        // Re-attach events
                        AttachFileEvents();
                    }

                    // Save the mph-file
                    SaveMphForModel(saveModelSelection);

                    // Show geometry_in again if it were actively used
                    if (null != ChangeGeometryVisibilityAction)
                        ChangeGeometryVisibilityAction(false);

                    // Mark as not needing more work
                    m_saveModelSelection = null;

                    HandlingCode = Inventor.HandlingCodeEnum.kEventCanceled;

                    return;
                }
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }
            FileName = "";
        }
        #endregion

        #region ApplicationEnventsOnSaveDocument
        private readonly Inventor.ApplicationEvents m_ApplicationEvents;
        private readonly Inventor.FileUIEvents m_FileUIEvents;
        private bool m_isSaveAsCopyCalled = false;
        private bool m_saveAs;

        /// <summary>
        /// The event of saving a document is done here.
        /// The Save-event is received twice when saving a file (pimpl and main)
        /// </summary>
        /// <param name="documentobject">The document object being saved.</param>
        /// <param name="beforeorafter">Indicator informing wether it's called BEFORE or AFTER the save is actually done.</param>
        /// <param name="context">The context. You should sub-divide from here to use for instance model metadata and such.</param>
        /// <param name="handlingcode">In/Out: The handling code.</param>
        public void ApplicationEnventsOnSaveDocument(Inventor._Document documentobject, Inventor.EventTimingEnum beforeorafter, Inventor.NameValueMap context, out Inventor.HandlingCodeEnum handlingcode)
        {
            handlingcode = Inventor.HandlingCodeEnum.kEventHandled;

            int i;
            for (i = 1; i <= context.Count; i++)
            {
            }

            // Skip the event if the save was aborted
            if (Inventor.EventTimingEnum.kAbort == beforeorafter)
                return;

            if (null == ModelingDocument)
                return;

            if (!m_inventorApplication.ActiveDocument.Equals(ModelingDocument))
                return;

            if (((Inventor.Document)documentobject).InternalName.CompareTo(ModelingDocument.InternalName) != 0)
            {
                return;
            }

            if (Inventor.EventTimingEnum.kBefore == beforeorafter)
            {
                m_saveAs = false;
            }
            // Retrieve some data.
            string SaveCopyAsFileName = null;
            string TopLevelSaveFileName = null;
            try
            {
                TopLevelSaveFileName = context.get_Value("TopLevelSaveFileName").ToString();
            }
            catch (Exception)
            { }
            try
            {
                SaveCopyAsFileName = context.get_Value("SaveCopyAsFileName").ToString();
                if (Inventor.EventTimingEnum.kBefore == beforeorafter)
                {
                    if (SaveCopyAsFileName.CompareTo(TopLevelSaveFileName) != 0)
                    {
                        m_saveAs = true;
                    }
                    else
                    {
                        m_saveAs = false;
                    }
                }
            }
            catch (Exception)
            { }
            if (null == SaveCopyAsFileName)
            {
                try
                {
                    SaveCopyAsFileName = context.get_Value("SaveFileName").ToString();
                }
                catch (Exception)
                { }
            }

            if (m_saveAs && true == m_isSaveAsCopyCalled)
                return;

            if (Inventor.EventTimingEnum.kBefore == beforeorafter) // Before
            {
                handlingcode = Inventor.HandlingCodeEnum.kEventHandled;
                m_saveModelSelection = GetSaveModelSelection(m_saveAs, SaveCopyAsFileName);

                if (m_saveModelSelection.SaveModelResult != SaveModelResult.Ok)
                {
                    handlingcode = Inventor.HandlingCodeEnum.kEventCanceled;
                    m_saveAndContinueAborted = true;
                    return;
                }

                // Check if the file already is opened (if saving to the mph-file the file must be the same as already open)
                if (FendaTix.AddIn.CsCommands.GetFileStatus(m_saveModelSelection.MphFileName) == "readonly")
                {
                    Rennetor.InventorOneWindowAddIn.Forms.InfoDialog dlg = new Rennetor.InventorOneWindowAddIn.Forms.InfoDialog();
                    dlg.ShowIcon = true;
                    dlg.messageIcon = System.Drawing.SystemIcons.Information.ToBitmap();
                    dlg.Message = FendaTix.AddIn.CsResources.Localize("The_model_was_opened_in_read-only_mode_and_must_be_saved_using_a_new_name");
                    dlg.ShowDialog();
                    handlingcode = Inventor.HandlingCodeEnum.kEventCanceled;
                    m_saveAndContinueAborted = true;
                    return;
                }

                // Embed mph file path if we should
                if (Properties.Settings.Default.SaveInvFile && m_saveModelSelection.InventorFileName.Length > 0)
                {
                    if (Properties.Settings.Default.EmbedPathInInvFile)
                    {
                        // Try to embed
                        AddModelLink(ModelingDocument, new System.IO.FileInfo(m_saveModelSelection.MphFileName));
                    }
                }
                else
                {
                    if (m_saveAs)
                    {
                        SaveMphForModel(m_saveModelSelection);
                    }
                    else
                    {
                        SaveMphForModel(m_saveModelSelection);
                    }
                    handlingcode = Inventor.HandlingCodeEnum.kEventCanceled;
                    return;
                }
                // Deactivate environment.
                m_ribbonHandler.DeactivateAnalyzeEnvironment();
                return;
            }
            else if (Inventor.EventTimingEnum.kAfter == beforeorafter) // After
            {
                // Set the current modeling doc
                ModelingDocument = (Inventor.Document)documentobject;

                if (m_saveAs)
                {
                    SaveMphForModel(m_saveModelSelection, SaveCopyAsFileName, m_isSaveAsCopyCalled);
                }
                else
                {
                    SaveMphForModel(m_saveModelSelection);
                }

                m_ribbonHandler.ActivateAnalyzeEnvironment();

                // Mark as not needing more work
                m_saveModelSelection = null;
            }
        }
        #endregion

        #region GetInventorDocForMphLoad
        internal Inventor.Document GetInventorDocForMphLoad(NewModelSessionSelection modelSessionSelection)
        {
            Inventor.Document retDoc = null;
            if (modelSessionSelection.OptionalInventorFilePath.Length == 0)
            {
                // Auto create inventor document and save it to same path as model file
                string fileNameBase = System.IO.Path.GetFileNameWithoutExtension(modelSessionSelection.OptionalMphFilePath);
                try
                {
                    DettachFileEvents();
                    retDoc = CreateAndSavePartDoc(m_inventorApplication, fileNameBase);
                }
                finally
                {
                    AttachFileEvents();
                }
            }
            else
            {
                retDoc = m_inventorApplication.Documents.Open(modelSessionSelection.OptionalInventorFilePath, true);
            }

            return retDoc;
        }
        #endregion

        #region Xml Validators
        internal static System.Xml.Schema.XmlSchemaSet GetXmlSchemas(SchemaType schemaType)
        {
            string schemaFile = ".xsd";
            string schemaURI = "";

            switch (schemaType)
            {
                case SchemaType.LinkedModels:
                    schemaFile = "XMLLinkedModelsSchema" + schemaFile;
                    schemaURI = "http://tempuri.org/" + schemaFile;
                    break;
                case SchemaType.MphSaveData:
                    schemaFile = "XMLMphSaveInfoSchema" + schemaFile;
                    schemaURI = "http://tempuri.org/" + schemaFile;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("schemaType");
            }

            var xmlSchemaSet = new System.Xml.Schema.XmlSchemaSet();
            foreach (string resourceIdentifier in System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                if (resourceIdentifier.EndsWith(schemaFile))
                {
                    using (System.IO.Stream inStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceIdentifier))
                    {
                        if (null != inStream)
                            xmlSchemaSet.Add(schemaURI, System.Xml.XmlReader.Create(inStream));
                    }
                }
            }
            return xmlSchemaSet;
        }
        internal static bool ValidateXml(System.Xml.Linq.XDocument xDocument, SchemaType schemaType)
        {
            bool validationErrors = false;

            var schemas = GetXmlSchemas(schemaType);

            if (schemas.Count == 0)
            {
                throw new Exception("XSD schema could not be loaded.");
            }

            System.Xml.Schema.XmlSchemaException validationError = null;

            xDocument.Validate(schemas, (o, e) =>
            {
                LogHandler.LogException(e.Exception);
                validationError = e.Exception;
                validationErrors = true;
            });

            if (validationErrors)
            {
                validationErrors = true;
                throw validationError;
            }

            return (validationErrors);
        }

        private static System.Xml.Linq.XDocument CreateLinkedModelsXml()
        {
            var linkedModels = new System.Xml.Linq.XDocument(
                                  new System.Xml.Linq.XElement("Root",
                                  new System.Xml.Linq.XElement("Info",
                                     new System.Xml.Linq.XElement("SaveDataInfo", System.DateTime.Now.ToString())),
                             new System.Xml.Linq.XElement("LinkedModels"))
                             );
            var validErrors = ValidateXml(linkedModels, SchemaType.LinkedModels);
            if (validErrors)
            {
                LogHandler.Log(string.Format("{0} is not valid as {1}", "linkedModels", SchemaType.LinkedModels.ToString()));
            }
            return linkedModels;
        }

        private static System.Xml.Linq.XDocument CreateMphSaveDataXml(string fullDocumentName, string fullFileName)
        {
            DateTime dt = DateTime.Now;
            string dateTimeString = dt.ToString();
            
            System.Xml.Linq.XDocument mphSaveInfo = new System.Xml.Linq.XDocument(
                                  new System.Xml.Linq.XElement("Root",
                                    new System.Xml.Linq.XElement("Info",
                                        new System.Xml.Linq.XElement("SaveDataInfo",
                                            new System.Xml.Linq.XElement("LastUpdate", dateTimeString))),
                                    new System.Xml.Linq.XElement("Model",
                                    new System.Xml.Linq.XElement("CadFile",
                                        new System.Xml.Linq.XElement("Name", fullDocumentName),
                                        new System.Xml.Linq.XElement("FullPath", fullFileName))))
                             );
            var validErrors = ValidateXml(mphSaveInfo, SchemaType.MphSaveData);
            if (validErrors)
            {
                LogHandler.Log(string.Format("{0} is not valid as {1}", "mphSaveInfo", SchemaType.MphSaveData.ToString()));
            }
            return mphSaveInfo;
        }

        private static string ReadReferencedCadFile(string infoXmlFile)
        {
            string referencedCadFile = "";
            try
            {
                if (!System.IO.File.Exists(infoXmlFile))
                    return referencedCadFile;
                var models = System.Xml.Linq.XDocument.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(infoXmlFile))).Descendants("Model");
                var cadFilesq = models.Select(modelElement => modelElement.Element("CadFile"));
                referencedCadFile = cadFilesq.FirstOrDefault().Element("FullPath").Value;
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
            }
            return referencedCadFile;
        }

        internal static bool AddModelLink(Inventor.Document document, System.IO.FileInfo mphFile)
        {
            bool addSuccess = false;
            Inventor.PropertySet propertySet = null;
            System.Xml.Linq.XDocument linkedModels = null;

            // Try to read existing linkedModels if any
            object currentDocumentModelLinkExistsObj = null;
            if (document.PropertySets.PropertySetExists(LinkedModelsPropertySetName, out currentDocumentModelLinkExistsObj))
            {
                propertySet = currentDocumentModelLinkExistsObj as Inventor.PropertySet;
                if (null != propertySet[InfoXmlFileName])
                {
                    // Parse the linkedModels into xml
                    linkedModels = System.Xml.Linq.XDocument.Parse(propertySet[InfoXmlFileName].Value.ToString());
                }
            }
            else
            {
                // Create a new Inventor property set for each rennetor-file you want to add to the 
                // document model.
                propertySet = document.PropertySets.Add(LinkedModelsPropertySetName, System.Reflection.Missing.Value);
            }

            // Create the linkedMode xml object if needed
            if (null == linkedModels)
                linkedModels = CreateLinkedModelsXml();

            // Add the linked model to the xml object
            addSuccess = AddLinkedModel(linkedModels, mphFile);

            try
            {
                propertySet[InfoXmlFileName].Value = linkedModels.ToString();
            }
            catch (Exception)
            {
                propertySet.Add(linkedModels.ToString(), InfoXmlFileName, System.Reflection.Missing.Value);
            }
            return addSuccess;
        }

        internal static System.Collections.Generic.List<System.IO.FileInfo> ReadLinkedModels(Inventor.Document document)
        {
            System.Collections.Generic.List<System.IO.FileInfo> linkedModels = new System.Collections.Generic.List<System.IO.FileInfo>();
            Inventor.PropertySet propertySet = null;
            System.Xml.Linq.XDocument linkedModelsXml = null;

            // Try to read existing linkedModels
            object currentDocumentModelLinkExistsObj = null;
            if (document.PropertySets.PropertySetExists(LinkedModelsPropertySetName, out currentDocumentModelLinkExistsObj))
            {
                propertySet = currentDocumentModelLinkExistsObj as Inventor.PropertySet;
                if (null != propertySet)
                    if (null != propertySet[InfoXmlFileName])
                    {
                        linkedModelsXml = System.Xml.Linq.XDocument.Parse(propertySet[InfoXmlFileName].Value.ToString());
                    }
            }

            if (null != linkedModelsXml)
            {
                var allLinkedElements = linkedModelsXml.Descendants("MphFile").Select(el => el.Value);

                foreach (var fileName in allLinkedElements)
                {
                    if (System.IO.File.Exists(fileName))
                    {
                        linkedModels.Add(new System.IO.FileInfo(fileName));
                    }
                }
            }

            return linkedModels;
        }

        internal static bool RemoveLinkedModels(Inventor.Document document)
        {
            bool success = false;

            object currentDocumentModelLinkExistsObj = null;
            if (document.PropertySets.PropertySetExists(LinkedModelsPropertySetName, out currentDocumentModelLinkExistsObj))
            {
                Inventor.PropertySet propertySet = currentDocumentModelLinkExistsObj as Inventor.PropertySet;
                propertySet.Delete();
            }

            if (!document.PropertySets.PropertySetExists(LinkedModelsPropertySetName, out currentDocumentModelLinkExistsObj))
                success = true;

            return success;
        }

        private static bool AddLinkedModel(System.Xml.Linq.XDocument linkedModels, System.IO.FileInfo mphFile)
        {
            System.Xml.Linq.XElement mphModelNode = new System.Xml.Linq.XElement("LinkedModel",
                                    new System.Xml.Linq.XElement("Added", System.DateTime.Now.ToString()),
                                    new System.Xml.Linq.XElement("MphFile", mphFile.FullName));

            if (0 == linkedModels.Descendants("LinkedModels").Count())
                linkedModels.Add(new System.Xml.Linq.XElement("LinkedModels"));

            // Remove the model first if it already exists
            if (0 < linkedModels.Descendants("LinkedModels").FirstOrDefault().Descendants("LinkedModel").Count())
            {
                var allLinkedElements = linkedModels.Descendants("LinkedModels").Elements("LinkedModel");
                var elementsToDel = allLinkedElements.Where((el) => el.Descendants("MphFile").FirstOrDefault().Value == mphFile.FullName);
                if (0 < elementsToDel.Count())
                {
                    elementsToDel.Remove();
                }
            }

            // Add the new linked model
            linkedModels.Descendants("LinkedModels").FirstOrDefault().Add(mphModelNode);
            var validErrors = ValidateXml(linkedModels, SchemaType.LinkedModels);
            return (!validErrors);
        }
        #endregion

        #region SaveModelSelection
        /// <summary>
        /// Holds what to save: the result of the selection, the Inventor file name and the mph file name.
        /// </summary>
        public class SaveModelSelection
        {
            public string InventorFileName
            {
                get;
                private set;
            }

            public string MphFileName
            {
                get;
                private set;
            }

            public SaveModelResult SaveModelResult
            {
                get;
                private set;
            }

            public SaveModelSelection(SaveModelResult saveModelResult, string inventorFileName = "", string mphFileName = "")
            {
                this.SaveModelResult = saveModelResult;
                InventorFileName = inventorFileName;
                MphFileName = mphFileName;
            }
        }
        #endregion
    }
}
