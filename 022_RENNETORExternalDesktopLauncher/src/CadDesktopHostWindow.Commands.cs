/*
 * The command half of the host window: binds the CsCommands delegates, through which the CAD add-in
 * drives the desktop, to the main window initializer in the desktop domain and to the render API
 * handler created there beside it.
 */
using System;
using System.IO;
using System.Reflection;
using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;

namespace RENNETOR.External.DesktopLauncher
{
    public partial class CadDesktopHostWindow
    {
        /// <summary>
        /// Creates the initializer assembly's RenderApiHandler inside the desktop domain and
        /// initializes it for this installation and platform.
        /// </summary>
        private static IRenderApiHandler CreateRenderApiHandler(AppDomain ixteTiaDomain)
        {
            // The initializer assembly is looked for in the folder of the executing assembly, so
            // MainWindowInitializer.dll has to be deployed beside it; GetDirectoryName drops the
            // file name and the literal supplies the separator.
            string pathToInitializerAssembly = Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location) + @"\MainWindowInitializer.dll";
            // CreateInstanceFromAndUnwrap loads the assembly into the given desktop domain,
            // creates RenderApiHandler there and hands back a proxy, so calls on the result run
            // inside that domain.
            IRenderApiHandler renderApiHandler =
                ixteTiaDomain.CreateInstanceFromAndUnwrap(pathToInitializerAssembly,
                    "MainWindowInitializer.RenderApiHandler") as IRenderApiHandler;
            // Init gets the installation root from CsPaths.CsRoot and a flag that is true only
            // when Utils.TargetPlatform is X86.
            renderApiHandler.Init(CsPaths.CsRoot, Utils.TargetPlatform == Utils.Platform.X86);
            return renderApiHandler;
        }

        /// <summary>
        /// Each assignment stores a lambda in a static CsCommands member. The lambdas capture this
        /// and read m_MainWindowInitializer and m_renderApiHandler when the add-in calls them, not
        /// here, so those fields need values before the first command arrives, even if they are set
        /// after this method runs. Calling SetupCommands again simply replaces the stored
        /// delegates.
        /// </summary>
        private void SetupCommands()
        {
            // RunAction is bound to this window's own method; every other command forwards to the
            // initializer or to the render API handler.
            CsCommands.RunAction = RunAction;
            CsCommands.HideFullWindowView = () => m_MainWindowInitializer.HideFullWindowView();
            CsCommands.SetSelectionCommand = (pointEntities, edgeEntities, boundaryEntities, domainEntities, doSelect, clearFirst) =>
                m_MainWindowInitializer.SetSelection(pointEntities, edgeEntities, boundaryEntities, domainEntities, doSelect, clearFirst);
            CsCommands.SwSetSelectionCommand = (pointEntities, edgeEntities, boundaryEntities, domainEntities) =>
                m_MainWindowInitializer.SwSetSelection(pointEntities, edgeEntities, boundaryEntities, domainEntities);
            CsCommands.ClearSelectionCommand = () => m_MainWindowInitializer.ClearSelection();
            CsCommands.TransferGeomCommand = (triggerTransfer, renderMode) => m_MainWindowInitializer.TransferGeom(triggerTransfer, renderMode);
            CsCommands.ConvertFinalizedGeometry = exportFinalized => m_MainWindowInitializer.ConvertFinalizedGeometry(exportFinalized);
            CsCommands.RefreshParameterList = () => m_MainWindowInitializer.RefreshCadParameters();
            CsCommands.GetCsUnits = () => m_MainWindowInitializer.GetUnitsInRennetor();
            CsCommands.GetRennetorVersion = () => m_MainWindowInitializer.GetRennetorVersion();

            // The file lock, dirty flag and the model open, save and status calls pass straight
            // through to the initializer.
            CsCommands.IsReadOnly = fileName => m_MainWindowInitializer.IsReadOnly(fileName);
            CsCommands.AcquireLock = fileName => m_MainWindowInitializer.AcquireLock(fileName);
            CsCommands.SetDirty = dirty => m_MainWindowInitializer.SetDirty(dirty);
            CsCommands.GetDirty = () => m_MainWindowInitializer.GetDirty();
            CsCommands.CleanUpFileLock = () => m_MainWindowInitializer.CleanUpFileLock();
            CsCommands.SaveModelCommand = fileName => m_MainWindowInitializer.SaveModel(fileName);
            CsCommands.OpenModelCommand = (fileName, password) => m_MainWindowInitializer.OpenModel(fileName, password);
            CsCommands.GetModelStatus = mphFileName => m_MainWindowInitializer.GetModelStatus(mphFileName);

            // External save data, preferences, progress cancelling and the mesh and render view
            // modes also go to the initializer; AddSaveDataCommand is bound to
            // SetExternalSaveData.
            CsCommands.ResetSaveDataCommand = () => m_MainWindowInitializer.ResetSaveData();
            CsCommands.AddSaveDataCommand = (saveDirectory, filesToSave) => m_MainWindowInitializer.SetExternalSaveData(saveDirectory, filesToSave);
            CsCommands.GetStoredExternalFilesCommand = (mphFilename, storedFolderName, destinationFolder) =>
                m_MainWindowInitializer.GetStoredExternalFiles(mphFilename, storedFolderName, destinationFolder);
            CsCommands.SetPreferenceAction = (preferenceName, preferenceValue) => m_MainWindowInitializer.SetPreference(preferenceName, preferenceValue);
            CsCommands.SavePreferences = () => m_MainWindowInitializer.SavePreferences();
            CsCommands.CancelProgress = () => m_MainWindowInitializer.CancelProgress();
            CsCommands.ChangeMeshViewState = viewState => m_MainWindowInitializer.ChangeMeshViewState(viewState);
            CsCommands.ChangeCadRenderMode = mode => m_MainWindowInitializer.ChangeCadRenderMode(mode);

            // The rendering and mouse callbacks, each taking a desktop tag, go to the render API
            // handler instead of the initializer.
            CsCommands.RepaintNotify = desktopTag => m_renderApiHandler.RepaintNotify(desktopTag);
            CsCommands.RenderScene = desktopTag => m_renderApiHandler.RenderScene(desktopTag);
            CsCommands.RenderDecorations = desktopTag => m_renderApiHandler.RenderDecorations(desktopTag);
            CsCommands.DestroyNotify = desktopTag => m_renderApiHandler.DestroyNotify(desktopTag);
            CsCommands.HandleMouseClick = (desktopTag, screenX, screenY, button) =>
                m_renderApiHandler.HandleMouseClick(desktopTag, screenX, screenY, button);
            // HandleLosClick passes two 3D points, (x1, y1, z1) and (x2, y2, z2), on to
            // HandleLosMouseClick.
            CsCommands.HandleLosClick = (desktopTag, x1, y1, z1, x2, y2, z2) =>
                m_renderApiHandler.HandleLosMouseClick(desktopTag, x1, y1, z1, x2, y2, z2);
            CsCommands.SetRenderArea = (desktop, canvasWidth, canvasHeight, left, bottom, width, height) =>
                m_renderApiHandler.SetRenderArea(desktop, canvasWidth, canvasHeight, left, bottom, width, height);
            CsCommands.SetReservedArea = (desktop, left, right, top, bottom) =>
                m_renderApiHandler.SetReservedArea(desktop, left, right, top, bottom);
            // GetRenderMode and SetWorldScale take no desktop tag and so act on the handler as a
            // whole.
            CsCommands.GetRenderMode = () => m_renderApiHandler.GetRenderMode();
            CsCommands.SetWorldScale = scale => m_renderApiHandler.SetWorldScale(scale);
        }
    }
}
