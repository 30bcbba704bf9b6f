using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;


using Rennetor.LiveLink.AutoCAD.Common;
using Rennetor.LiveLink.AutoCAD.Interfaces;

namespace  Rennetor.LiveLink.AutoCAD.Bridge
{

    [PartMetadata("RennetorVersion", "5.0")]
    [PartMetadata("Bridge", "5.0")]
    public sealed class BridgeOperations : AbstractRennetorBridgeOperations
    {
        #region Private Members

        private Constants _Constant;

        NumberFormatInfo _InvariantNumberFormat;

        bool _IsRennetorBridgeOpen = false;

        private readonly int _GeometricAngularUnit = 2;
        private readonly int _GeometricLengthUnit = 1;

        public ITransactionManager _TransactionManager = null;
        public IStateManager _StateManager = null;

        private IOperationReturn _OperationReturn = null;

        // choose the operations log to write to---file or console or both
        private IOperationsLog _OperationsLog = OperationsLog.Instance;
        #endregion


        #region Constructors
        [ImportingConstructor]
        public BridgeOperations(ITransactionManager transactionManager, IStateManager stateManager)
        {
            _OperationsLog.AddToLog("Bridge Ops initializing");
            _TransactionManager = transactionManager;
            _StateManager = stateManager;

            // constants must be setup first as almost everything else uses it to get things like the bridge connection string address
            _Constant = new Constants();
            if(_Constant == null)
            {
                throw new NullReferenceException("BridgeOperations.Constant");
            }

            _OperationsLog.AddToLog("BridgeOps setting constants");
            _InvariantNumberFormat = _Constant.InvariantNumberFormat;

            // we do not want to use the current thread culture for converting double into string for geometry because some countries, e.g. Germany, have , for the decimal point and we need .
            // using the NumberFormat of the invariant culture ensures we consistently use .

            // start the bridge
            _OperationsLog.AddToLog("BridgeOps attempting to start bridge");
            // The service starts inside the constructor, so once composition completes the bridge
            // is already listening.
            StartBridge();
        }

        #endregion

        #region Private Methods

        private void StartBridge()
        {
            // Calling this again has no effect while the bridge is open. The flag is cleared again
            // when the CAD program closes.
            if (_IsRennetorBridgeOpen) return;

            _OperationsLog.AddToLog(string.Format("bridge address: {0} endpoint: {1}", _Constant.BaseAddress, _Constant.EndPoint));
            base.StartBidirectionalService(_Constant.BaseAddress, _Constant.EndPoint, _Constant.ExposeMetaData);

            _IsRennetorBridgeOpen = true;
			_OperationsLog.AddToLog("started bidirectionalbridge");
            // Handlers are registered only after the service host has started, so the close
            // handler always has a host to close.
            RegisterEvents();
        }

        private void RegisterEvents()
        {
            _OperationsLog.AddToLog("BridgeOps registering events");
            _StateManager.ExternalModelProgramClose += OnExternalCadProgramClose;
        }

		public override void OnExternalCadProgramClose(object sender, EventArgs e)
        {
			// The host is closed and the flag cleared before deregistering. This allows
			// StartBridge to open a new host later.
			base.CloseServiceHost();
            _IsRennetorBridgeOpen = false;
			_OperationsLog.AddToLog("!!!!! ----- bridge closed ------- !!!!!");

			this.DeregisterEvents();
        }

        private void DeregisterEvents()
        {
            _StateManager.ExternalModelProgramClose -= OnExternalCadProgramClose;
        }

        #endregion

        #region RennetorBridgeOperations

        // called by addGeometry in the bridge
        public override List<string> exportModel2(String assocFileName)
        {
            // The lambda ignores its argument and captures assocFileName, so whatever string
            // CallExternalModelService passes in has no effect.
            Func<string, List<string>> operation = x => (List<string>)_TransactionManager.GetGeometry(assocFileName);

            // if it returns null the bridge crashes!!!
            List<string> result = this.CallExternalModelService(assocFileName, operation);
            // An empty list is sent in place of null, because a null return makes the bridge fail.
            if (result == null) result = new List<string>();

            return result;
        }

        public override List<string> exportModel3(String cadIdsFile, int needAllBodies)
        {
            _OperationsLog.AddToLog("BridgeOperations.exportModel3");

            _OperationsLog.AddToLog(string.Format("cadidsfile: {0}", cadIdsFile));

            // needAllBodies is not used, and the request goes through the same geometry export as
            // exportModel2.
            return exportModel2(cadIdsFile);
        }

        public override string getGeomUnit(int type)
        {
            string unit = string.Empty;

            // Only the value 2 asks for the angular unit. Every other value, including 1, returns
            // the length unit.
            if (type == _GeometricAngularUnit)
            {
                Func<string> operation = () => _TransactionManager.GetAngularUnit();

                unit = this.CallExternalModelService(operation);
            }
            else
            {
                Func<string> operation = () => _TransactionManager.GetLengthUnit();

                unit = this.CallExternalModelService(operation);
            }

            // A null unit is turned into an empty string, so the caller always gets a non-null
            // string.
            if (string.IsNullOrEmpty(unit)) unit = string.Empty;

            _OperationsLog.AddToLog(string.Format("BridgeOperations.getGeomUnit unit : {0}", unit));
            _OperationsLog.AddToLog("BridgeOperations.getGeomUnit, returning");

            return unit;
        }

		public override List<string> getParameterInfo(string[] inNames, ref string warning)
        {
            _OperationsLog.AddToLog("BridgeOperations.getParameterInfo() entering method");

			Func<string[], IEnumerable<IParameterEntity>> operation = x => _TransactionManager.GetSelectedParameters(inNames);

			IEnumerable<IParameterEntity> parameters = this.CallExternalModelService(inNames, operation);

            // create return object
            var result = new List<string>();

            // if no parameters have been sent from the main app then if we have no parameters to send back
            if (parameters == null)
            {
                warning = "no parameters selected";

                return result;
            }

            // if no parameter names are sent back we send back all of the parameters
            if (inNames == null)
            {
                // Each parameter adds three entries in the order name, unit, expression. A caller
                // reads the list in groups of three, so with 2 parameters the list has 6 entries.
                parameters.ToList().ForEach(x =>
                {
                    result.Add(x.Name);
                    result.Add(x.RennetorUnit);
                    // The invariant format keeps '.' as the decimal separator whatever the thread
                    // culture is. For example, 1.5 stays "1.5" and does not become "1,5".
                    result.Add(string.Format(_InvariantNumberFormat, "{0}", x.RennetorExpression));
                });
            }
            // if parameter names are sent back then we return only those parameters
			else
			{
				// for speedier processing we turn the python parameter names into a dictionary
				var paramnames = inNames.Distinct().ToDictionary(x => x);

				parameters.ToList().ForEach(x =>
				{
					if (paramnames.ContainsKey(x.Name))
					{
						result.Add(x.Name);
						result.Add(x.RennetorUnit);
						result.Add(string.Format(_InvariantNumberFormat, "{0}", x.RennetorExpression));
					}
				});

				// The warning is set only when no requested name matches. If some names match and
				// others do not, no warning is given.
				if (result.Count == 0)
				{
					warning = "no matching parameters";
				}

			}

            _OperationsLog.AddToLog(string.Format("getParameterInfo returning with selected parameters count {0}", result.Count()));

			return result;
        }

        
        // note using a switch test as this replace possible further discrimination
        // we report back the type of object as well as associated file name---these are used by connect to live link and related update live link feature
        public override string queryFeatureType(string featStr)
        {
            // "objectType" always returns "12". Any other key, apart from "fileName", returns an
            // empty string.
            switch (featStr)
            {
                case "objectType":
                    return "12";
               case "fileName":
                    return _TransactionManager.GetFileName();
            }
            return "";
        }

        #endregion

        #region External CAD/Driver calls

        // private calls for external CAD

        // c# version of python metadata.exe single service method
        public IEnumerable<IParameterEntity> CallExternalModelService(string[] parameterNames, Func<string[], IEnumerable<IParameterEntity>> operation)
        {
            IEnumerable<IParameterEntity> returnObj = operation(parameterNames);

            // After a query the messages come from DataBag.LastOperation, because these operations
            // do not return an IOperationReturn themselves.
            UpdateBridgeMessages(_TransactionManager.DataBag.LastOperation);

            return returnObj;
        }

        // for modify operations where the operation returns an operation return object---like set equations
        public int CallExternalModelService(Func<IOperationReturn> operation)
        {
            IOperationReturn operationReturn = operation();

            // update the bridge messages iff there have been some
            UpdateBridgeMessages(operationReturn);

            return _OperationReturn.ReturnCode;
        }

        // for query operations that return a string---like the geometry units
        public string CallExternalModelService(Func<string> operation)
        {
            string fileName = operation();

            // update the bridge messages iff there have been some
            UpdateBridgeMessages(_TransactionManager.DataBag.LastOperation);

            return fileName;
        }

        // used for export models and import models
        public List<string> CallExternalModelService(string fileName, Func<string, List<string>> operation)
        {
            List<string> geomObjs = operation(fileName);

            // This line already reads DataBag.LastOperation. The null checks further down
            // therefore run only after the object has been accessed, and they only write to the
            // log.
            UpdateBridgeMessages(_TransactionManager.DataBag.LastOperation);

            if (_TransactionManager == null)
            {
                _OperationsLog.AddToLog("transaction manager is null");
            }

            if (_TransactionManager.DataBag == null)
            {
                _OperationsLog.AddToLog("databag is null");
            }

            if (_TransactionManager.DataBag.LastOperation == null)
            {
                _OperationsLog.AddToLog("last operation is null");
            }
            else
            {
                _OperationsLog.AddToLog("ExportModel2/3: " + _TransactionManager.DataBag.LastOperation.LastWarning);
            }

            return geomObjs;
        }

        // used for set parameter expressions
        public int CallExternalModelService(string[] names, string[] values, Func<string[], string[], IOperationReturn> operation)
        {
            IOperationReturn operationReturn = operation(names, values);

            UpdateBridgeMessages(operationReturn);

            return _OperationReturn.ReturnCode;
        }

        // for modify operations where the operation returns an operation return object---like close, open, new file, save as..., quit
        public int CallExternalModelService(string model, Func<string, IOperationReturn> operation)
        {
            IOperationReturn operationReturn = operation(model);

            UpdateBridgeMessages(operationReturn);

            return _OperationReturn.ReturnCode;
        }


        // used for calling exit on Python main App thread
        public void ExecuteExternalModelService(Func<IOperationReturn> operation)
        {
            // quit returns nothing, so only the messages are updated and no return code is read.
            IOperationReturn operationReturn = operation();

            UpdateBridgeMessages(operationReturn);
        }

        #endregion

       
        #region Internal Methods
        // this is where the bridge member variables can be updated based on the results of a call into the external code base
        // checks for null
        private void UpdateBridgeMessages(IOperationReturn operationReturn)
        {
            if (operationReturn != null)
            {
                _OperationsLog.AddToLog(string.Format("bridge messages update- last error: {0} last error details: {1} last warning: {2}", operationReturn.LastError, operationReturn.ErrorDescription, operationReturn.LastWarning));

				OutputOperationReturn(operationReturn);

                _OperationsLog.AddToOperationsLog(operationReturn);

                // The int overloads of CallExternalModelService read their return code from this
                // field, so it must be assigned before they return.
                _OperationReturn = operationReturn;

                _lastError = string.Empty;
                // Each message field is first set to a string of two '\0' characters and is
                // replaced only by a non-empty value. The bridge therefore never receives null or
                // an empty string for these fields.
                _lastError = string.Format("{0}{0}", (char)0);
                if(!string.IsNullOrEmpty(operationReturn.LastError)) _lastError = operationReturn.LastError;

                _lastErrorDetails = string.Empty;
                _lastErrorDetails = string.Format("{0}{0}", (char)0); 
                if (!string.IsNullOrEmpty(operationReturn.ErrorDescription))
                {
                    _lastErrorDetails = string.Empty;
                    _lastErrorDetails = operationReturn.ErrorDescription;
                }

                _lastWarnings = string.Empty;
                _lastWarnings = string.Format("{0}{0}", (char)0);
                if (!string.IsNullOrEmpty(operationReturn.LastWarning))
                {
                    _lastWarnings = string.Empty;
                    _lastWarnings = operationReturn.LastWarning;
                }
            }
        }

		private void OutputOperationReturn(IOperationReturn operationReturn)
		{
            _OperationsLog.AddToLog("BridgeOperations.OutputOperationReturn(), entering method");

			if (operationReturn != null)
			{
				if (!string.IsNullOrEmpty(operationReturn.Operation))
				{
					_OperationsLog.AddToLog("Operation: " + operationReturn.Operation);
				}

				if (!string.IsNullOrEmpty(operationReturn.LastError))
				{
					_OperationsLog.AddToLog("Last error: " + operationReturn.LastError);
				}

				if (!string.IsNullOrEmpty(operationReturn.LastWarning))
				{
					_OperationsLog.AddToLog("Last warning: " + operationReturn.LastWarning);
				}

				if (!string.IsNullOrEmpty(operationReturn.ErrorDescription))
				{
					_OperationsLog.AddToLog("Error description: " + operationReturn.ErrorDescription);
				}

				_OperationsLog.AddToLog("Operation success: " + operationReturn.OperationCode.ToString());
			}
		}

        #endregion
        
        #region Geometry file methods

        public override int close()
        {
            Func<IOperationReturn> operation = () => _TransactionManager.CloseFile();

            return this.CallExternalModelService(operation);
        }

        public override int openModel(string model)
        {
            Func<string, IOperationReturn> operation = x => _TransactionManager.OpenFile(model);

            int result = this.CallExternalModelService(model, operation);

            return result;
        }

        public override void quit()
        {
            Func<IOperationReturn> operation = () => _TransactionManager.CloseProgram();

            this.ExecuteExternalModelService(operation);
        }

        public override int saveModel(string filename)
        {
            Func<string, IOperationReturn> operation = x => _TransactionManager.SaveFile(filename);

            return this.CallExternalModelService(filename, operation);
        }

        #endregion


        #region setParameters

        // there is no check for whether file has been saved or not
        // saved file is required
        public override void setAssocFlags(int assocFlags)
        {

        }

        public override int setEquations(int nEquations, string[] names, string[] values)
        {
            _OperationsLog.AddToLog(string.Format("setEquations, number of equations {0}", nEquations));
            // names[i] and values[i] are read up to nEquations. If either array is shorter than
            // that, an index exception is thrown.
            for(int i=0; i<nEquations ; i++)
            {
                _OperationsLog.AddToLog(string.Format("equations to set: {0} : {1}", names[i], values[i]));
            }

            // on the bridge side the only valid results are 1 and 0
            // 0 = error
            // 1 = noerror or warnings
            // e.g., if there are lots of valid substitutions and one invalid substitution
            // the return is 1, but the last error message has the invalid name in it

            int result = 1;

			// When there is nothing to set, a new default OperationReturn is stored so that the
			// message fields are reset, and the result stays 1.
			if (names.Length > 0 && values.Length > 0)
			{
				// The lambda ignores x and y and uses the captured arrays, which are the same ones
				// passed to CallExternalModelService.
				Func<string[], string[], IOperationReturn> operation = (x, y) => _TransactionManager.SetConstraintParameterExpressions(names, values);

				result = this.CallExternalModelService(names, values, operation);
			}
			else
			{
				// The message fields and _OperationReturn are replaced with a default
				// OperationReturn, so messages from the previous call are not reported again.
				IOperationReturn operationReturn = new Rennetor.LiveLink.AutoCAD.Common.OperationReturn();
				this.UpdateBridgeMessages(operationReturn);
			}

            return result;
        }

        #endregion

    }
}
