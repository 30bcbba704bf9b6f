/*
 * Collects static delegate slots through which this add-in sends commands into an assigned
 * handler, covering selection, geometry transfer, units, file locking, saving and loading,
 * preferences, rendering and mouse input. Most wrappers test their slot and become no-ops when it
 * is null. StartNewAnalysis and SwSetSelection invoke their delegates directly, so those must be
 * assigned before the call. TransferGeom, GetLengthUnitValue and LoadModel swallow exceptions,
 * returning a default or tracing the error. GetFileStatus treats an unset IsReadOnly as read-only.
 * Because the slots are static, every caller in the process shares the same handlers.
 */
using System;
using System.Collections.Generic;

namespace Rennetor.FendaTix.AddIn
{
    public class CsCommands
    {
        /// <summary>
        /// Receives a command word; StartNewAnalysis passes "new".
        /// </summary>
        public static System.Action<string> RunAction { get; set; }
        /// <summary>
        /// A null dirty leaves the dirty flag untouched. True or false is pushed through SetDirty
        /// before RunAction("new") runs. Requires RunAction, and SetDirty when dirty is given, to
        /// be assigned.
        /// </summary>
        public static void StartNewAnalysis(bool? dirty=null)
        {
            if ( dirty != null )
                SetDirty(dirty.Value);
            RunAction("new");
        }
        public static System.Action HideFullWindowView { get; set; }
        public static System.Action<string,string,string,string,bool,bool> SetSelectionCommand { get; set; }
        /// <summary>
        /// Unlike SetSelectionCommand, this one takes no select or clear flags and returns a string
        /// result.
        /// </summary>
        public static System.Func<string, string, string, string, string> SwSetSelectionCommand { get; set; }
        public static System.Action ClearSelectionCommand { get; set; }

        public static void ClearSelection()
        {
            if (ClearSelectionCommand != null)
            {
                ClearSelectionCommand();
            }
        }

        public static void SetSelection(string pointEntities, string edgeEntities, string boundaryEntities, string domainEntities, bool doSelect, bool clearFirst)
        {
            if (null != SetSelectionCommand)
            {
                SetSelectionCommand(pointEntities, edgeEntities, boundaryEntities, domainEntities, doSelect, clearFirst);
            }
        }

        /// <summary>
        /// Invokes the delegate without a null check, so it must be assigned; the handler's string
        /// is returned as is.
        /// </summary>
        public static string SwSetSelection(string pointEntities, string edgeEntities, string boundaryEntities, string domainEntities)
        {
            return SwSetSelectionCommand(pointEntities, edgeEntities, boundaryEntities, domainEntities);
        }

        public static System.Action<bool,int> TransferGeomCommand { get; set; }
        /// <summary>
        /// If GetRenderMode is unset or throws, renderMode stays 0. Any exception from
        /// TransferGeomCommand, including from an unset slot, is also swallowed, so the caller
        /// never sees a failure.
        /// </summary>
        public static void TransferGeom(bool triggerTransfer)
        {
            int renderMode = 0;
            try
            {
                renderMode = GetRenderMode();
            }
            catch (Exception){}
            try
            {
                TransferGeomCommand(triggerTransfer, renderMode);
            }
            catch (Exception){}
        }

        public static System.Func<bool,string> ConvertFinalizedGeometry { get; set; }
        public static System.Func<bool> RefreshParameterList { get; set; }
        
        public static System.Func<string[]> GetCsUnits { get; set; }
        /// <summary>
        /// Returns the third unit string (index 2). With two strings, no delegate, a null array or
        /// a throwing handler, the result is "".
        /// </summary>
        public static string GetLengthUnitValue()
        {
            string returnValue = "";
            try
            {
                if ( GetCsUnits != null)
                {
                    string[] units = GetCsUnits();
                    if (units.Length >= 3)
                        returnValue = units[2];
                }
            }
            catch (Exception){}
            return returnValue;
        }
        
        public static System.Func<string> GetRennetorVersion { get; set; }

        public static System.Func<string,bool> IsReadOnly { get; set; }
        public static System.Func<string, bool> AcquireLock { get; set; }

        public static System.Action<bool> SetDirty { get; set; }
        public static System.Func<bool> GetDirty { get; set; }
        public static System.Action CleanUpFileLock { get; set; }
       
        public static System.Action<String> SaveModelCommand { get; set; }
        public static System.Action<string, string> OpenModelCommand { get; set; }
        
        public static System.Func<string, bool> GetModelStatus { get; set; }
       
        /// <summary>
        /// Errors from the open handler are traced and not rethrown, so a failed load is invisible
        /// to the caller.
        /// </summary>
        public static void LoadModel(string mphFile, string password)
        {
            if (OpenModelCommand != null)
            {
                try
                {
                    OpenModelCommand(mphFile,password);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e);
                };
            }
        }

        /// <summary>
        /// Defaults to read-only: with IsReadOnly unset the result is "readonly", and only a
        /// handler answering false yields "".
        /// </summary>
        public static string GetFileStatus(string mphFileName)
        {
            bool readOnly = true;
            if (IsReadOnly != null)
            {
                readOnly = IsReadOnly(mphFileName);
            }
            if (!readOnly)
                return "";
            return "readonly";
        }

        public static System.Action ResetSaveDataCommand { get; set; }
        public static System.Action<string, string[]> AddSaveDataCommand { get; set; }
        public static System.Func<string, string, string, bool> GetStoredExternalFilesCommand { get; set; }
       
        // Extract stored version from previously saved model to a folder.
        public bool GetStoredExternalFiles(string mphFilename, string storedFolderName, string destinationFolder) 
        {
            // This is an instance method, unlike the rest of the class, so the caller needs a
            // CsCommands object. It returns false when no handler is set.
            if (GetStoredExternalFilesCommand != null)
            {
                return GetStoredExternalFilesCommand(mphFilename, storedFolderName, destinationFolder);
            }
            return false;
        }
        public static void ResetSaveData()
        {
            if (ResetSaveDataCommand != null)
            {
                ResetSaveDataCommand();
            }
        }

        /// <summary>
        /// The list is copied with ToArray only when a handler exists, so with no handler
        /// filesToSave is never touched.
        /// </summary>
        public static void AddSaveData(string saveDirectory, List<string> filesToSave)
        {
            if (AddSaveDataCommand != null)
            {
                AddSaveDataCommand(saveDirectory, filesToSave.ToArray());
            }
        }
        public static System.Action<string, string> SetPreferenceAction { get; set; }
      
        public static void SetPreference(string preferenceName, string preferenceValue)
        {
            if (null != SetPreferenceAction)
            {
                SetPreferenceAction(preferenceName, preferenceValue);
            }
        }

        public static System.Action SavePreferences { get; set; }

        public static System.Action CancelProgress { get; set; }
        public static System.Action<string> RepaintNotify{get;set;}
        
        public static System.Func<string, bool> RenderScene { get; set; }
        public static System.Action<string> RenderDecorations{ get; set; }
        public static System.Action<string> DestroyNotify{get;set;}
        
        public static System.Action<string, int, int, int> HandleMouseClick { get; set; }
        public static System.Action<string, double, double, double, double, double, double> HandleLosClick { get; set; }

        /// <summary>
        /// The first handler argument is an empty string here, where SendMouseLineOfSightClick
        /// passes a desktop tag.
        /// </summary>
        public static void SendMouseClick(int screenX, int screenY, int button)
        {
            if (null != HandleMouseClick)
            {
                HandleMouseClick("",screenX, screenY, button);
            }
        }
        public static void SendMouseLineOfSightClick(string desktopTag, double x1_, double y1_, double z1_, 
                                                    double x2_, double y2_, double z2_)
        {
            if (null != HandleLosClick)
            {
                HandleLosClick(desktopTag, x1_, y1_, z1_, x2_, y2_, z2_);
            }
        }

        /// <summary>
        /// The rendering slots from here down have no wrappers; callers check them for null before
        /// invoking.
        /// </summary>
        public static System.Action<string> ChangeMeshViewState{ get; set; }
        public static System.Action<string, int, int, int, int, int, int> SetRenderArea { get; set; }
        public static System.Action<string, int, int, int, int> SetReservedArea { get; set; }
        public static System.Action<string> ChangeCadRenderMode { get; set; }
        /// <summary>
        /// TransferGeom reads this; an unset slot there results in render mode 0.
        /// </summary>
        public static System.Func<int> GetRenderMode { get; set; }
       
        public static System.Action<float> SetWorldScale { get; set; }
    }
}
