/*
 * Runs drawing and file operations in AutoCAD on behalf of callers and records each outcome as the
 * last operation in a data bag. Public methods mostly check that a drawing database is active,
 * then hand a delegate to CallAcad, which waits until the state manager reports readiness and runs
 * it synchronously through the state manager's synchronization context. After each call they read
 * results back from the DWG-operations object. A parameter selection is kept between calls so that
 * later reads can keep earlier transfer choices, and it can be written back to the drawing as
 * tags. Imports are filled in only after construction, so anything using the state manager must
 * wait until OnImportsSatisfied.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Rennetor.LiveLink.AutoCAD.Common;
using Rennetor.LiveLink.AutoCAD.Enums;
using Rennetor.LiveLink.AutoCAD.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Rennetor.LiveLink.AutoCAD
{

    [PartMetadata("RennetorVersion", "5.0")]
    public class TransactionManager : ITransactionManager, IPartImportsSatisfiedNotification
    {
        #region local variables

        private IOperationsLog _OperationsLog = OperationsLog.Instance;
        /// <summary>
        /// Set only while a close, open or quit is running, so that CallAcad skips waiting for the
        /// state manager to report readiness.
        /// </summary>
        private bool _AutocadFileCommandExecuting;
        /// <summary>
        /// Chooses whether SetParameterSelectionInExternalModel tags selected entities in the
        /// drawing or only untags them; set by SaveSelectionToExternalModel.
        /// </summary>
        private bool _SaveSelectionToAutoCad = false;
        private ICommandListener _CommandListener;
        private ITestCommandListener _TestCommandListener;

        #endregion

        #region properties

        [Import]
        public IDwgOperations _DwgOperations;
        [Import]
        public IStateManager _StateManager;
        /// <summary>
        /// Starts as a local bag but is replaced by the state manager's bag after each CallAcad
        /// that gets past the zero-document check, so callers should read it afresh rather than
        /// keep a reference.
        /// </summary>
        public IDataBag DataBag { get; private set; }
        /// <summary>
        /// AllowDefault lets this stay null; CloseFile, OpenFile and CloseProgram then return
        /// OperationErrorOperationUndefined without touching AutoCAD.
        /// </summary>
        [Import(AllowDefault = true)]
        public ITestAutomation _TestCommands;
        /// <summary>
        /// Reads through the imported state manager, so it throws a null reference if used before
        /// imports are satisfied.
        /// </summary>
        public SynchronizationContext SyncContext { get { return _StateManager.SyncContext; } }
        /// <summary>
        /// Holds the parameters chosen for transfer, carried over between reads so that
        /// GetSelectedParameters and UpdateParameterSelection can restore earlier choices by name.
        /// </summary>
        public IEnumerable<IParameterEntity> _ParameterSelection { get; private set; }
        [Import]
        public IResource _ErrorResources { get; private set; }

        #endregion

        #region constructor

        /// <summary>
        /// Runs before MEF fills the imports, so only the data bag and the singleton command
        /// listeners are wired here; the state manager is hooked up in OnImportsSatisfied.
        /// </summary>
        public TransactionManager()
        {
            _OperationsLog.AddToLog("Transaction Manager, initializing");

            // databag 
            this.DataBag = new Rennetor.LiveLink.AutoCAD.Common.DataBag();
            this.DataBag.LastOperationUpdate += OnDataBagLastOperationUpdate;

            // commands
            _CommandListener = CommandListener.Instance;
            // Gives the AutoCAD command listener a back-reference so each new command instance can
            // be pointed at this manager.
            _CommandListener.TransactionManager = this;
            _CommandListener.NewCommandInstance += OnNewAutoCadCommandInstance;

            _TestCommandListener = TestCommandListener.Instance;
            _TestCommandListener.NewCommandInstance += OnNewTestCommandInstance;

            _OperationsLog.AddToLog( "TransactionManager initialized");
        }
     
        /// <summary>
        /// Removing each handler before adding it means a repeated new-instance event never leaves
        /// the same handler attached twice, so each zero-documents command flips the flag only
        /// once.
        /// </summary>
        void OnNewTestCommandInstance(object sender, EventArgs e)
        {

                _TestCommandListener.Commands.AllowZeroDocumentsCommand -= OnAllowZeroDocumentsCommand;
                _TestCommandListener.Commands.StopZeroDocumentsCommand -= OnStopZeroDocumentsCommand;

                _TestCommandListener.Commands.AllowZeroDocumentsCommand += OnAllowZeroDocumentsCommand;
                _TestCommandListener.Commands.StopZeroDocumentsCommand += OnStopZeroDocumentsCommand;
        }

        void OnNewAutoCadCommandInstance(object sender, EventArgs e)
        {
            _OperationsLog.AddToLog("new command instance");
            // Each new command object starts without a manager, so the reference is handed on
            // every time the listener creates one.
            _CommandListener.Commands._TransactionManager = this;
        }

        void OnAllowZeroDocumentsCommand(object sender, EventArgs e)
        {
            // Passes the test command's request straight to the shared state manager, which owns
            // the zero-documents flag.
            _StateManager.StopZeroDocuments = false;
        }

        void OnStopZeroDocumentsCommand(object sender, EventArgs e)
        {
            _StateManager.StopZeroDocuments = true;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Runs the callback on AutoCAD's context and blocks the calling thread until it returns.
        /// With no open document it writes a no-file error into the data bag and never runs the
        /// callback, so callers see that error as the last operation.
        /// </summary>
        void CallAcad(SendOrPostCallback callback)
        {
            _OperationsLog.AddToLog(string.Format("TransactionManager.CallAcad, blocking for autocad ready : {0}", callback.Method));
            _OperationsLog.AddToLog(string.Format("AutoCAD document count(state manager): {0}", _StateManager.DocumentCount));
            if (_StateManager.DocumentCount == 0)
            {
                _OperationsLog.AddToLog( "zero document state, cannot execute function");
                var opReturn = new OperationReturn { Operation = callback.Method.Name, LastError = _ErrorResources.GetResourceString( "Error_exportModel_No_File_Open") };
                this.DataBag.LastOperation = opReturn;
                return;
            }
        
            // Busy-waits without sleeping until the state manager reports readiness, unless a file
            // command is running, since closing or quitting may leave AutoCAD in a state that
            // would never report ready.
            while (!_AutocadFileCommandExecuting && !_StateManager.IsReadyForExecution)
                continue;

            if (_DwgOperations == null)
            {
                _OperationsLog.AddToLog("oops");
            }
            else
            {
                _OperationsLog.AddToLog( "TransactionManager.CallAcad, asnyc execution of method");
                // Send is synchronous, so the DWG-operations results are in place when this
                // returns.
                SyncContext.Send(callback, null);
            }
           
            // Moves the last-operation handler from the old bag to the state manager's bag, so
            // updates written there are still logged and the old bag no longer triggers logging.
            if (_StateManager.DataBag != null)
            {
                if (this.DataBag != null)
                {
                    this.DataBag.LastOperationUpdate -= OnDataBagLastOperationUpdate;
                }

                this.DataBag = _StateManager.DataBag;
                this.DataBag.LastOperationUpdate += OnDataBagLastOperationUpdate;
            }

            _OperationsLog.AddToLog("TransactionManager.CallAcad, returning");
        }
      

        void OnDataBagLastOperationUpdate(object sender, EventArgs e)
        {
            _OperationsLog.AddToOperationsLog(this.DataBag.LastOperation);
        }

        /// <summary>
        /// Skips the document-count check, the readiness wait and the bag swap, so it can run when
        /// no drawing is open, as opening a file needs.
        /// </summary>
        void CallAcadImmediate(SendOrPostCallback callback)
        {
          
            if (_DwgOperations == null)
            {
                _OperationsLog.AddToLog("oops");
            }
            else
            {
                _OperationsLog.AddToLog( "ExternalModelService.CallAcad, asnyc execution of method");
                SyncContext.Send(callback, null);
            }
            
        }

       
        public IOperationReturn GetOperationResult()
        {
            // Returns whatever the last DWG operation recorded, with no new call to AutoCAD.
            return _DwgOperations.LastOperation;
        }

        public IOperationReturn CloseFile()
        {
            var opReturn = new OperationReturn();
            opReturn.Operation = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            
            // Records and returns an undefined-operation result when the optional test commands
            // were not imported.
            if (_TestCommands == null)
            {
                opReturn.OperationCode = OperationCode.OperationErrorOperationUndefined;
                opReturn.ErrorDescription = "Test Commands undefined";
                this.DataBag.LastOperation = opReturn;
                return this.DataBag.LastOperation;
            }

            // Set before CallAcad so its readiness loop does not block while the close runs, and
            // cleared afterwards.
            _AutocadFileCommandExecuting = true;
            _OperationsLog.AddToLog("TransactionManager.CloseFile(), entering method");


            CallAcad(a=> _TestCommands.CMPH_CLOSE());
       

            _AutocadFileCommandExecuting = false;

            // Success is reported only if the close left no error text; otherwise the bag's own
            // last operation, such as the no-file error from CallAcad, is returned unchanged.
            if (string.IsNullOrEmpty(this.DataBag.LastOperation.LastError))
            {
                opReturn.OperationCode = OperationCode.OperationSuccess;
                this.DataBag.LastOperation = opReturn;
            }

            _OperationsLog.AddToLog("TransactionManager.CloseFile(), returning");
           
            return this.DataBag.LastOperation;

        }

        public IOperationReturn OpenFile(string model)
        {


            // Error fields start empty so a successful result carries no stale text.
            var opReturn = new OperationReturn();
            opReturn.Operation = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            opReturn.LastError = string.Empty;
            opReturn.LastWarning = string.Empty;
            opReturn.ErrorDescription = string.Empty;

            if (_TestCommands == null)
            {
                opReturn.OperationCode = OperationCode.OperationErrorOperationUndefined;
                opReturn.ErrorDescription = "Test Commands undefined";
                this.DataBag.LastOperation = opReturn;
                return this.DataBag.LastOperation;
            }

            _AutocadFileCommandExecuting = true;
            _OperationsLog.AddToLog("TransactionManager.OpenFile, about to execute in correct context");
            _AutocadFileCommandExecuting = true;
            // The open command takes its target from this property rather than from a parameter,
            // so it must be set before the call.
            _TestCommands.FileName = model;

          
            // Goes through CallAcadImmediate because no drawing may be open yet, which CallAcad
            // would refuse.
            CallAcadImmediate(a => _TestCommands.CMPH_OPEN());

            if (DataBag == null)
            {
                _OperationsLog.AddToLog( "TransactionManager.OpenFile, databag is null");
            }
            if (DataBag.LastOperation == null)
            {
                _OperationsLog.AddToLog( "TransactionManager.OpenFile, last operation is null");
            }
            // The result code comes from the DWG-operations object, not from the data bag, which
            // CallAcadImmediate never swaps.
            opReturn.OperationCode = _DwgOperations.LastOperation.OperationCode;
            _OperationsLog.AddToLog("TransactionManager.OpenFile, returning");
            _AutocadFileCommandExecuting = false;
            // a failed open returns the error the open recorded
            this.DataBag.LastOperation = opReturn.Success ? opReturn : _DwgOperations.LastOperation;
            return this.DataBag.LastOperation;
        }

        public IOperationReturn CloseProgram()
        {
            var opReturn = new OperationReturn();
            opReturn.Operation = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            if (_TestCommands == null)
            {
                opReturn.OperationCode = OperationCode.OperationErrorOperationUndefined;
                opReturn.ErrorDescription = "Test Commands undefined";
                DataBag.LastOperation = opReturn;
                return this.DataBag.LastOperation;
            }

            _AutocadFileCommandExecuting = true;
            // Runs the quit through CallAcad with the file-command flag set, so the readiness wait
            // is skipped.
            CallAcad(a=>_TestCommands.CMPH_QUIT());
            _AutocadFileCommandExecuting = false;
            // Marks the existing last operation as a success only when it exists and has no error,
            // and so keeps its operation name.
            if (this.DataBag != null && this.DataBag.LastOperation != null && string.IsNullOrEmpty(this.DataBag.LastOperation.LastError))
            {
                this.DataBag.LastOperation.OperationCode = OperationCode.OperationSuccess;
            }
            
            return this.DataBag.LastOperation;
        }

        public IOperationReturn SaveFile(string fileName)
        {
            // Called directly on the current thread rather than through the synchronization
            // context, and not checked for an open document first.
            _DwgOperations.SaveDwgDatabase(fileName);
            return _DwgOperations.LastOperation;
        }

        /// <summary>
        /// Names and values are paired into parameter entities and then turned into AutoCAD
        /// expressions against the current selection before being applied to the active database.
        /// </summary>
        public IOperationReturn SetConstraintParameterExpressions(string[] names, string[] values)
        {
           
            var converter = new Rennetor.LiveLink.AutoCAD.Common.ParameterConverter();

            List<IParameterEntity> parameters = converter.ToParameterEntityList(names, values);
            
            parameters = converter.ToAutocadExpression(_ParameterSelection, parameters);
           

            CallAcad(a=>_DwgOperations.SetConstraintParameterExpressions(Active.Database, parameters));

            return this.DataBag.LastOperation;
        }

        /// <summary>
        /// Wraps the single pair in one-element arrays so the plural method does all the work.
        /// </summary>
        public IOperationReturn SetConstraintParameterExpression(string name, string expression)
        {
            var names = new string[] { name };
            var expressions = new string[] { expression };
            return SetConstraintParameterExpressions(names, expressions);
        }

        /// <summary>
        /// Both unit getters fill the same pair of unit properties through one call; this one
        /// returns the angular value, or an empty string with an error recorded when no database is
        /// active.
        /// </summary>
        public string GetAngularUnit()
        {
            OperationReturn returnCode;
            if ((returnCode = CheckAutocadDatabase(MethodInfo.GetCurrentMethod().Name)) != null)
            {
                DataBag.LastOperation = returnCode;
                return string.Empty;
            }
            CallAcad(a=> _DwgOperations.GetMeasurementUnits(Active.Database));
           
            return _DwgOperations.AngularUnit;
        }

        public string GetLengthUnit()
        {
            OperationReturn returnCode;
            if ((returnCode = CheckAutocadDatabase(MethodInfo.GetCurrentMethod().Name)) != null)
            {
                DataBag.LastOperation = returnCode;
                return string.Empty;
            }

            CallAcad(a=> _DwgOperations.GetMeasurementUnits(Active.Database));
          
            return _DwgOperations.LengthUnit;
        }

        /// <summary>
        /// Returns null when a document manager, active document and its database all exist;
        /// otherwise it returns an AutoCAD-object-not-found result carrying the localized no-file
        /// message.
        /// </summary>
        OperationReturn CheckAutocadDatabase(string methodname)
        {
            OperationReturn opReturn = null;
            if (Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager == null ||
            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument == null ||
            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database == null)
            {
                opReturn = new OperationReturn { OperationCode = OperationCode.OperationErrorAutocadObjectNotFound, Operation = methodname, LastError = _ErrorResources.GetResourceString( "Error_exportModel_No_File_Open") };
            }
            return opReturn;
        }

        #endregion

        #region parameter selection, transfer and synchronization


        /// <summary>
        /// Stores the selection in memory first, then reflects it in the drawing's synchronization
        /// tags.
        /// </summary>
        public void CreateParameterSelection(IEnumerable<IParameterEntity> parameters)
        {
            SetParameterSelection(parameters);
            SetParameterSelectionInExternalModel(parameters);


        }

        /// <summary>
        /// Keeps only entries marked for transfer in a new list; null input gives an empty
        /// selection, never null.
        /// </summary>
        void SetParameterSelection(IEnumerable<IParameterEntity> parameters)
        {
            if (parameters != null)
            {
                List<IParameterEntity> list = new List<IParameterEntity>();
                list.AddRange(parameters.Where(x => x.IsSelectedForTransfer));
                _ParameterSelection = list;
            }
            else
            {
                _ParameterSelection = new List<IParameterEntity>();
            }
        }

        void SetParameterSelectionInExternalModel(IEnumerable<IParameterEntity> parameters)
        {
            OperationReturn returnCode;

            // A missing database records an error in the data bag, but the method goes on to the
            // tagging step below.
            if ((returnCode = CheckAutocadDatabase(MethodInfo.GetCurrentMethod().Name)) != null)
                DataBag.LastOperation = returnCode;

            if (parameters != null && !Active.IsReadOnlyDocument)
            {
                // When saving is off, every given entity is untagged, whatever its selection flag.
                if (!_SaveSelectionToAutoCad)
                {
                    parameters.ToList().ForEach(x => 
                        CallAcad(a=> _DwgOperations.UnTagEntityForSynchronization(Active.Database, x)));
                    
                }
                else
                {
                    

                    IEnumerable<IParameterEntity> parametersToTransfer = parameters.Where(x => x.IsSelectedForTransfer);

                    // Select is lazy, so ToList is what runs the per-entity CallAcad calls; each
                    // entity gets its own blocking call.
                    parametersToTransfer.Select(x=> 
                        {
                        CallAcad(a=>_DwgOperations.TagEntityForSynchronization(Active.Database, x));
                        return x;
                        }).ToList();

                        
                        IEnumerable<IParameterEntity> parametersNotSelected = parameters.Where(x => !x.IsSelectedForTransfer);
                    parametersNotSelected.Select(x=> 
                        {
                        CallAcad(a=>_DwgOperations.UnTagEntityForSynchronization(Active.Database, x));
                        return x;
                        }).ToList();

                    
                }
            }
        }

        /// <summary>
        /// Reads the drawing's parameters, restores earlier transfer choices by name, adds the
        /// requested names, and returns only the selected entries; returns null when the drawing
        /// has no parameters.
        /// </summary>
        public IEnumerable<IParameterEntity> GetSelectedParameters(string[] parameterNames)
        {
            IEnumerable<IParameterEntity> parameters = GetConstraintParameters();
            if (parameters == null || parameters.Count() == 0)
            {
                return null;
            }
            else
            {

                IEnumerable<IParameterEntity> autocadParameters = UpdateAutocadParameterSelection(_ParameterSelection, parameters);
                // The stored selection becomes the deferred query built by
                // AddRennetorSpecifiedParameters; the ToList below is what sets its flags.
                _ParameterSelection = AddRennetorSpecifiedParameters(autocadParameters, parameterNames);


                return _ParameterSelection.Where(x => x.IsSelectedForTransfer).Select(x => x).ToList();


            }
        }

        /// <summary>
        /// Logs duplicate and unknown names, then returns a deferred sequence of entities that are
        /// requested and selectable, or already selected, setting each one's flag to selected as it
        /// is enumerated. For names A, A, C against drawing parameters A and B, the log lists A as
        /// a duplicate and C as not found, and A is returned if selectable.
        /// </summary>
        IEnumerable<IParameterEntity> AddRennetorSpecifiedParameters(IEnumerable<IParameterEntity> parameterSelection, string[] parameterNames)
        {
            if (parameterNames == null || parameterNames.Count() == 0)
                return parameterSelection;

            IEnumerable<string> duplicateNames;
            if (parameterNames.Count() > 1)
            {
                duplicateNames = GetDuplicateNames(parameterNames);
                if (duplicateNames != null && duplicateNames.Count() > 0)
                {
                    LogMessage("duplicate parameters found: ", duplicateNames);
                }
            }
            var ascadNames = parameterSelection.Select(x => x.Name).ToList();
            var commandParamNames = parameterNames.ToList();

            // Except gives distinct names, so an unknown name requested twice is logged once.
            var nonMatching = commandParamNames.Except(ascadNames).ToList();
            if (nonMatching != null && nonMatching.Count() > 0)
            {
                LogMessage("parameters not found in AutoCAD: ", nonMatching);
            }
            // Nothing runs until the result is enumerated, and each enumeration sets the flags
            // again.
            IEnumerable<IParameterEntity> added = parameterSelection.Where(x => (parameterNames.Contains(x.Name) && x.IsSelectableForTransfer) || x.IsSelectedForTransfer).Select(z => { z.IsSelectedForTransfer = true; return z; });
           
            return  added;
        }

        /// <summary>
        /// Each name is followed by a comma and space, so the message ends with ", ", for example
        /// "parameters not found in AutoCAD: C, ".
        /// </summary>
        void LogMessage(string prefix, IEnumerable<string> names)
        {
            StringBuilder message = new StringBuilder();
            message.Append(prefix);
            names.ToList().ForEach(x => message.AppendFormat("{0}, ", x));
            _OperationsLog.AddToLog(message.ToString());
        }

        /// <summary>
        /// Returns null for null or single-name input, otherwise each name that occurs more than
        /// once, listed once.
        /// </summary>
        IEnumerable<string> GetDuplicateNames(string[] names)
        {
            IEnumerable<string> duplicateNames = null;
            if (names != null && names.Count() > 1)
            {
                duplicateNames = names.ToList().GroupBy(x => x).Where(g => g.Count() > 1).Select(y => y.Key).ToList();

            }
            return duplicateNames;
        }

        /// <summary>
        /// Carries earlier choices onto freshly read parameters by name. With no earlier selection
        /// the new list is returned as is; with an empty new list the result is null. If A and B
        /// were selected before and only A is selectable now, only A's flag is set in the new list.
        /// </summary>
        IEnumerable<IParameterEntity> UpdateAutocadParameterSelection(IEnumerable<IParameterEntity> oldList, IEnumerable<IParameterEntity> newList)
        {
            if (oldList == null || oldList.Count() == 0)
            {
                _OperationsLog.AddToLog("TransactionManager.UpdateParameterSelection() _ParameterSelection contains no parameters");
                return newList;
            }
            else if (newList == null || newList.Count() == 0)
            {
                return null;
            }
            else
            {

                var selectedOld = oldList.Where(x => x.IsSelectedForTransfer).Select(x => x.Name).ToList();
                var msg = selectedOld == null ? "there are no parameters from _ParameterSelection selected for transfer" : string.Format("there are {0} parameters from _ParameterSelection selected for for transfer", selectedOld.Count());
                _OperationsLog.AddToLog(string.Format("TransactionManager.UpdateAutocadParameterSelection(): {0}", msg));
               
                // ToList forces the lazy Select so the flag changes happen; the resulting list
                // itself is not kept.
                newList.Where(x => selectedOld.Contains(x.Name) && x.IsSelectableForTransfer).Select(z => { z.IsSelectedForTransfer = true; return z; }).ToList();
            }
            return newList;
        }

        public void SaveSelectionToExternalModel(bool save)
        {
            _SaveSelectionToAutoCad = save;
        }

        /// <summary>
        /// Returns the parameters read from the active database, or null when no database is active
        /// or the read produced none.
        /// </summary>
        public IEnumerable<IParameterEntity> GetConstraintParameters()
        {
            OperationReturn returnCode;

            if ((returnCode = CheckAutocadDatabase(MethodInfo.GetCurrentMethod().Name)) != null)
            {
                DataBag.LastOperation = returnCode;
                return null;
            }

          
            CallAcad(a=> _DwgOperations.GetConstraintParameters(Active.Database));
         
            Rennetor.LiveLink.AutoCAD.Common.MeasurementUnitConverter converter = new Common.MeasurementUnitConverter();

            if (_DwgOperations == null)
            {
                _OperationsLog.AddToLog("dwgops is null");
            }
            // Only logs the null cases; the check below decides what is returned.
            if (_DwgOperations.Parameters == null)
            {
                _OperationsLog.AddToLog("dwgops parameters are null");
            }
            if (_DwgOperations != null && _DwgOperations.Parameters != null)
            {
                _OperationsLog.AddToLog(string.Format("get constraint parameters count: {0}", _DwgOperations.Parameters.Count()));

                return _DwgOperations.Parameters;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Marks every selectable parameter as selected, then stores and tags that selection as a
        /// new one.
        /// </summary>
        public void SetDefaultParameterSelection()
        {
            IEnumerable<IParameterEntity> parameters = GetConstraintParameters();
            if (parameters != null)
            parameters.ToList().ForEach(x => { if (x.IsSelectableForTransfer) x.IsSelectedForTransfer = true; });
          
            this.CreateParameterSelection(parameters);
            
        }

        /// <summary>
        /// Marks entries of the given list as selected when their names were selected in the stored
        /// selection. The stored selection's own flags are not changed, and without a stored
        /// selection the input is returned as it came.
        /// </summary>
        public IEnumerable<IParameterEntity> UpdateParameterSelection(IEnumerable<IParameterEntity> parameters)
        {
            IEnumerable<IParameterEntity> retVal;
            if (_ParameterSelection != null)
            {
                Dictionary<string, IParameterEntity> parametersSelectedForTransfer = GetParametersSelectedForTransfer();

                if (parametersSelectedForTransfer != null)
                {

                    // ToDictionary throws ArgumentException if two given parameters share a name.
                    Dictionary<string, IParameterEntity> parameterDictionary =
                        parameters.ToDictionary(x => x.Name, x => x);

                    foreach (string name in parametersSelectedForTransfer.Keys)
                    {
                        if (parameterDictionary.ContainsKey(name))
                        {
                            parameterDictionary[name].IsSelectedForTransfer = true;
                        }
                    }

                    retVal = new List<IParameterEntity>(parameterDictionary.Values);
                }
                else
                {
                    retVal = null;
                }

                return retVal;
            }
            else
            {
                return parameters;
            }
        }

        /// <summary>
        /// Builds a name lookup of the stored entries marked for transfer; duplicate names among
        /// them make ToDictionary throw.
        /// </summary>
        Dictionary<string, IParameterEntity> GetParametersSelectedForTransfer()
        {
            
            Dictionary<string, IParameterEntity> filteredOldParameters = this._ParameterSelection.Where(x => x.IsSelectedForTransfer).ToDictionary(x => x.Name, x => x);
            
            return filteredOldParameters; 
        }

        #endregion

        #region geometry

        /// <summary>
        /// Writes geometry from the active database through the DWG operations and returns what it
        /// produced. An empty or missing result gets the localized no-geometry error on the current
        /// last operation.
        /// </summary>
        public IEnumerable<string> GetGeometry(string fileName)
        {

            OperationReturn returnCode;
            if ((returnCode = CheckAutocadDatabase(MethodInfo.GetCurrentMethod().Name)) != null)
            {
                this.DataBag.LastOperation = returnCode;
                return null;
            }

            _OperationsLog.AddToLog("ExternalModelService.GetGeometry");
            CallAcad(a=> _DwgOperations.GetGeometry(Active.Database, fileName));
            _OperationsLog.AddToLog( "ExternalModelService.GetGeometry, returning from creating geometry file");
            if (_DwgOperations.Geometry == null || _DwgOperations.Geometry.Count() == 0)
            {
                this.DataBag.LastOperation.LastError = _ErrorResources.GetResourceString("Error_exportModel_No_Geometry");
                this.DataBag.LastOperation.ErrorDescription = "";

            }
            return _DwgOperations.Geometry;


        }
       
        #endregion

        #region document information

        /// <summary>
        /// Maps a null document name to an empty string.
        /// </summary>
        public string GetFileName()
        {
            if (Active.DocumentName == null)
            {
                return string.Empty;
            }
            return Active.DocumentName;
        }

        void OnDocumentCurrent(object sender, EventArgs e)
        {
        }

        #endregion

        #region MefExport

        // called when all imports are satisfied
        public void OnImportsSatisfied()
        {
            // Runs once MEF has set the imports, so the state manager is available here for the
            // first time.
            _OperationsLog.AddToLog( "transaction manager imports satisfied");

            if (_DwgOperations == null)
                _OperationsLog.AddToLog( "dwgops in transaction manager is null");

            _StateManager.DocumentCurrent += OnDocumentCurrent;
        }

        #endregion
    }
}
