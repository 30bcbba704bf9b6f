/*
 * Carries out test client requests inside Inventor by opening and closing documents and running
 * add-in commands. Calls that touch add-in controls are marshalled with Invoke onto the thread
 * that owns OptionalViewsTabControl, and they block until done. Opening a model file sets static
 * FileHandler flags for the length of the call and resets them in finally, so they never outlive
 * it. Save, model-open, toolbar and extract requests throw NotSupportedException.
 */
using Rennetor.FendaTix.AddIn.Test;
using System;
using System.Windows.Forms;
using Rennetor.InventorOneWindowAddIn.FileHandling;
using System.IO;

namespace Rennetor.InventorOneWindowAddIn
{
    /// <summary>
    /// Handles Requests from InventorTestClient (InventorTest.Test)
    /// </summary>
    internal class InventorTestRunner : ICADTestRunner
    {
        internal InventorTestRunner(Inventor.Application inventorApplication, CommandsHandler commandsHandler, EmbeddedControlsHandler embeddedControlHandler)
        {
            m_commandsHandler = commandsHandler;
            m_inventorApplication = inventorApplication;
            m_embeddedControlsHandler = embeddedControlHandler;
        }

        /// <summary>
        /// Must be set before use: OpenCadFile and NewRennetorModel only log when it is null, while
        /// CloseCadFile dereferences it directly.
        /// </summary>
        public OneWindowAddin ParentInvAddin { get; set; }

        private CommandsHandler m_commandsHandler;
        private Inventor.Application m_inventorApplication;
        private EmbeddedControlsHandler m_embeddedControlsHandler;

        public void SaveMenuClick(string mphFilePathIfSaveAsDisplayed)
        {
            throw new NotSupportedException();
        }

        public void OpenCadFile(string cadFile)
        {
            if (ParentInvAddin != null)
            {
                m_inventorApplication.Documents.Open(cadFile, true);

            }
            else
            {
                LogHandler.Log("this.ParentInvAddin == null in InverntorTestRunner");
            }
        }

        public void CloseCadFile(string cadFile)
        {
            // A name without an extension is taken as a part file, so "Bracket" becomes
            // "Bracket.ipt".
            if (Path.HasExtension(cadFile) == false)
            {
                cadFile = cadFile + ".ipt";
            }

            // The analysis environment is switched off before any document is closed, even when no
            // matching document is found later.
            ParentInvAddin.m_ribbonHandler.DeactivateAnalyzeEnvironment();

            foreach (Inventor.Document d in m_inventorApplication.Documents)
            {
                // The first pass compares the full path exactly, case included.
                if (d.FullDocumentName == cadFile)
                {
                    // Clearing Dirty marks the document as unmodified before the close with
                    // SkipSave false. Because the method returns here, only the first match is
                    // closed.
                    d.Dirty = false;
                    d.Close(SkipSave: false);
                    return;
                }
            }

            // try other names
            foreach (Inventor.Document d in m_inventorApplication.Documents)
            {
                // The fallback pass matches the display name against the file name part, so
                // "C:\Parts\Bracket.ipt" matches a document shown as "Bracket.ipt".
                if (d.DisplayName == Path.GetFileName(cadFile))
                {
                    d.Dirty = false;
                    d.Close(SkipSave: false);
                    return;
                }
            }

            LogHandler.Log("Could not find requested CadFile to be closed - fullDocumentName: " + cadFile);

        }

        public void SaveCadFile(string cadFile)
        {
            throw new NotSupportedException();
        }

        public void NewRennetorModel()
        {
            if (ParentInvAddin != null)
            {
                // Invoke runs the command on the tab control's UI thread and waits for it to
                // finish.
                m_embeddedControlsHandler.OptionalViewsTabControl.Invoke(new MethodInvoker(() =>
                {
                    m_commandsHandler.ExecuteCommandAction("new");
                }));

            }
            else
            {
                LogHandler.Log("this.ParentInvAddin == null in InverntorTestRunner");
            }
        }

        public void OpenRennetorModel()
        {
            throw new NotSupportedException();
        }

        public void SelectToolbarButton(string button)
        {
            throw new NotSupportedException();
        }

        public void ExtractEmbeddedFile(string mphFilePath, string fileName, string saveDataFolder, string extractFolder)
        {
            throw new NotSupportedException();
        }

        public void OpenMph(string mphFilePath)
        {
            try
            {
                // The silent flag is raised before the file opens on the UI thread. It is cleared
                // in finally, also after a failure that was caught and logged.
                FileHandler.m_openMphSilent = true;

                m_embeddedControlsHandler.OptionalViewsTabControl.Invoke(new MethodInvoker(() =>
                {
                    // An exception thrown inside the invoked delegate comes back through Invoke
                    // and is logged by the catch below.
                    FileHandler.OpenMphFile(mphFilePath, false, false);
                }));
            }
            catch (Exception oEx)
            {
                LogHandler.Log("Error while performing Testcall: openMph");
                LogHandler.LogException(oEx);
                return;
            }
            finally
            {
                FileHandler.m_openMphSilent = false;
            }
        }

        public void OpenMphSilent(string mphFilePath, string partPath)
        {
            if (Path.HasExtension(partPath) == false)
            {
                // Uses the same extension rule as CloseCadFile: a bare part name gets ".ipt".
                partPath = partPath + ".ipt";
            }

            try
            {
                FileHandler.m_openMphSilent = true;
                // The part path is handed over through a static field that FileHandler can read
                // during OpenMphFile; it is emptied again in finally.
                FileHandler.m_testPartFilename = partPath;

                m_embeddedControlsHandler.OptionalViewsTabControl.Invoke(new MethodInvoker(() =>
                {
                    FileHandler.OpenMphFile(mphFilePath, false, false);
                }));
            }
            catch (Exception oEx)
            {
                LogHandler.Log("Error while performing Testcall: openMphSilent");
                LogHandler.LogException(oEx);
                return;
            }
            finally
            {
                FileHandler.m_openMphSilent = false;
                FileHandler.m_testPartFilename = "";
            }

        }

        public void SaveMph(string mphFilePath)
        {
            throw new NotSupportedException();
        }
    }
}
