using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using Rennetor.Common;
using Rennetor.CommonInterfaces;
using Rennetor.CommonInterfaces.TypeDefs;
using Rennetor.CadInterface.TelvaDex;
using Rennetor.CgUserCommunication;
using Rennetor.SolidEdgeAddIn.Common;

using SolidEdgeAssembly;
using SolidEdgeFramework;
using SolidEdgeFrameworkSupport;

using System.Reflection;				// To use Missing


using Debug = System.Diagnostics.Debug;
using System.Runtime.InteropServices.ComTypes;
using SolidEdgeConstants;
using System.Diagnostics.CodeAnalysis;

namespace Rennetor.SolidEdgeAddIn.CADParameters {
	public class SEParameterHandler : CADParameterHandler, IParameterListHandler {

		private const string _solidEdgeDocStorageName = "SolidEdgeDocParameterList";
		private const string _solidEdgeDocStreamName = "OriginalSolidEdgeFileStream";

		private object _ActiveParameterListHandler = null;
		private System.Reflection.MethodInfo _RetrieveParameterListMethod;
		private System.Reflection.MethodInfo _AddToParameterListMethod;
		private System.Reflection.MethodInfo _RemoveFromParameterListMethod;
		
		private	TreeDataGridView _ParametersTable = null;

		readonly private	SolidEdgeFramework.Application					_Application;
		private				Dictionary<int, string>		_LengthUnitsTranslationDictionary = null;
		private				Dictionary<DimTypeConstants, int>	_UnitTypeFromDimensionTypeDictionary = null;
		private				int _AngularUnitsTranslationDictionaryOffset = 100;		// To have 1 dictionary with 2 unit families. When needed.
		private				string _ActiveDocFileNamePath;
		private				SolidEdgeDocument _TopLevelDocument = null;				// This will be null if we are not in Edit mode or active doc IS the top level

		readonly       NumberFormatInfo			_NumberFormat = CultureInfo.InvariantCulture.NumberFormat;
		private 	   string						_DecimalSeparator = ".";
		private				string _EditDocumentFileName = "";							// This will be the current doc if we are not in Edit mode and _TopLevelDocument is null.


		public SEParameterHandler(SolidEdgeFramework.Application application) {
			this._Application = application;

			this.InitializeDictionaries();
		}

		public void Initialize() {
			SolidEdgeDocument activeDoc = (SolidEdgeDocument)_Application.ActiveDocument;

			if (activeDoc.InPlaceActivated) {
				_EditDocumentFileName = activeDoc.Name;
				activeDoc = BidirectionalHandler.GetTopLevelDocument(activeDoc);
				_TopLevelDocument = activeDoc;
			} else {
				_EditDocumentFileName = "";
				_TopLevelDocument = null;
			}


			_ActiveDocFileNamePath = activeDoc.FullName;
		}

		private void InitializeDictionaries() {
			/* Solid Edge units of length measure -> RENNETOR units of length measure */
			_LengthUnitsTranslationDictionary = new Dictionary<int, string>();
			
			// Metric
			_LengthUnitsTranslationDictionary.Add(15,  "m");
			_LengthUnitsTranslationDictionary.Add(16,  "cm");
			_LengthUnitsTranslationDictionary.Add(17,  "mm");
			_LengthUnitsTranslationDictionary.Add(18,  "km");
			_LengthUnitsTranslationDictionary.Add(19,  "nm");
                                                                    
			// British
			_LengthUnitsTranslationDictionary.Add(1,  "ft");		//					= ft length
			_LengthUnitsTranslationDictionary.Add(3,  "ft");		//	seUnitFoot			= ft length
			_LengthUnitsTranslationDictionary.Add(0,  "in");		//					= in length
			_LengthUnitsTranslationDictionary.Add(2,  "in");		//  seUnitInch			= in length
			_LengthUnitsTranslationDictionary.Add(6,  "yd");		//					= yd length
			_LengthUnitsTranslationDictionary.Add(7,  "mi");		//					= mi length
			_LengthUnitsTranslationDictionary.Add(10, "mil");		//					= mil
			_LengthUnitsTranslationDictionary.Add(4,  "in");		// seUnitTenthFoot
			_LengthUnitsTranslationDictionary.Add(5,  "in");		// seUnitSixteenthInch


			/* Solid Edge units of angular measure -> RENNETOR units of angular measure */
			_LengthUnitsTranslationDictionary.Add(_AngularUnitsTranslationDictionaryOffset		, "rad");
			_LengthUnitsTranslationDictionary.Add(1+_AngularUnitsTranslationDictionaryOffset		, "deg");
			_LengthUnitsTranslationDictionary.Add(6+_AngularUnitsTranslationDictionaryOffset		, "deg");



			/* Translate from dim type to unit family type */
			_UnitTypeFromDimensionTypeDictionary = new Dictionary<DimTypeConstants, int>();

			_UnitTypeFromDimensionTypeDictionary.Add(DimTypeConstants.igDimTypeLinear,			1);		//Length
			_UnitTypeFromDimensionTypeDictionary.Add(DimTypeConstants.igDimTypeRadial,			1);		//Length
			_UnitTypeFromDimensionTypeDictionary.Add(DimTypeConstants.igDimTypeRadialDiameter,	1);		//Length
			_UnitTypeFromDimensionTypeDictionary.Add((DimTypeConstants)9,						1);		//Length
			_UnitTypeFromDimensionTypeDictionary.Add(DimTypeConstants.igDimTypeArcLength,		1);		//Length
			_UnitTypeFromDimensionTypeDictionary.Add(DimTypeConstants.igDimTypeCircularDiameter, 	1);		//Length
			_UnitTypeFromDimensionTypeDictionary.Add((DimTypeConstants)10,						1);		//Length
																									 
			_UnitTypeFromDimensionTypeDictionary.Add(DimTypeConstants.igDimTypeAngular, 2);		//Angular
			_UnitTypeFromDimensionTypeDictionary.Add(DimTypeConstants.igDimTypeArcAngle,  2);		//Angular
		}
		
		
		#region Retrieve Parameters

		public List<ParameterWrapper> RetrieveParameterInfoListForCurrentDoc(string[] inNames, bool addToCurrentTransferList=true) {
			List<ParameterWrapper> parameterInfoList = new List<ParameterWrapper>(inNames != null ? inNames.Length : 0);
			ParameterWrapper parameterInfo = null; 
			string strippedParameterName;
			string parameterFileName;
			List<SolidEdgeDocument> occurrenceDocumentList = null;
			List<string> mainParameterList=null;
			SolidEdgeDocument topLevelDoc;


			if (this._TopLevelDocument != null)
				topLevelDoc = this._TopLevelDocument;
			else
				topLevelDoc = (SolidEdgeDocument)_Application.ActiveDocument;
			
			
			// 1 - Retrieve the parameter list in the original Solid Edge file. Contains the list of parameters that are to be transferred.
			if (addToCurrentTransferList) {
				if (this._ActiveParameterListHandler == null)
					mainParameterList = RetrieveParameterList(topLevelDoc.FullName);
				else
					mainParameterList = (List<string>)(this._RetrieveParameterListMethod.Invoke(this._ActiveParameterListHandler, new object[] { topLevelDoc.FullName }));
			}


			// 2 - For each parameter we retrieve the values from the current Solid Edge document (that might be an assembly)
			string currentFileName = topLevelDoc.Name;
			if (inNames != null) {
				foreach (string parameterName in inNames) {
					parameterInfo = null;
					this.StripOfFileName(parameterName, out strippedParameterName, out parameterFileName);

					if (parameterFileName == "") {
						parameterInfo = this.RetrieveParameterInfo(strippedParameterName, "", topLevelDoc);
					} else if (currentFileName.Equals(parameterFileName, StringComparison.OrdinalIgnoreCase)) {
						parameterInfo = RetrieveParameterInfo(strippedParameterName, currentFileName, topLevelDoc);
					} else {
						if (topLevelDoc.Type == DocumentTypeConstants.igAssemblyDocument) {
							if (occurrenceDocumentList == null) {
								// Retrieve the list of occurrences, might be useful if we have >1 parameter in different documents.
								occurrenceDocumentList = new List<SolidEdgeDocument>();
								BidirectionalHandler.RetrieveOccurrenceDocuments(((AssemblyDocument)topLevelDoc).Occurrences, ref occurrenceDocumentList);
							}

							parameterInfo = this.RetrieveParameterInfoFromReferencedDocs(strippedParameterName, parameterFileName, occurrenceDocumentList);
						}
					}


					// We have found it...
					if (parameterInfo != null) {
						parameterInfoList.Add(parameterInfo);

						// 3 - Add to the main parameter list in case it was not already there (ignore if 2 equal entries)
						if (addToCurrentTransferList && !mainParameterList.Contains(parameterName)) {
							if (this._ActiveParameterListHandler == null)
								mainParameterList.Add(parameterName);
							else 
								this._AddToParameterListMethod.Invoke(this._ActiveParameterListHandler, new object[] { this._ActiveDocFileNamePath, parameterName });
						}
					}
				}
			}


			return parameterInfoList;
		}


		public List<ParameterWrapper> RetrieveParameterInfoListForCurrentDoc() {
			SolidEdgeDocument topLevelDoc;

			if (this._TopLevelDocument != null)
				topLevelDoc = this._TopLevelDocument;
			else
				topLevelDoc = (SolidEdgeDocument)_Application.ActiveDocument;


			// 1 - Retrieve the parameter list in the original Solid Edge file. Contains the list of parameters that are to be transferred.
			List<string> parameterList = null;

			if (this._ActiveParameterListHandler == null)
				parameterList = RetrieveParameterList(this._ActiveDocFileNamePath);
			else
				parameterList = (List<string>)(this._RetrieveParameterListMethod.Invoke(this._ActiveParameterListHandler, new object[] { this._ActiveDocFileNamePath }));


			// 2 - For each parameter we retrieve the values from the current Solid Edge document (that might be an assembly)
			ParameterWrapper parameterInfo = null;
			string strippedParameterName;
			string parameterFileName;
			List<ParameterWrapper> parameterInfoList = new List<ParameterWrapper>();
			List<string> parametersToRemove = new List<string>();
			List<SolidEdgeDocument> occurrenceDocumentList = null;
			

			foreach (string parameterName in parameterList) {
				parameterInfo = null;
				this.StripOfFileName(parameterName, out strippedParameterName, out parameterFileName);


				if (parameterFileName == "") {
					parameterInfo = this.RetrieveParameterInfo(strippedParameterName, "", topLevelDoc);
				} else if (topLevelDoc.Name.Equals(parameterFileName, StringComparison.OrdinalIgnoreCase)) {
					parameterInfo = RetrieveParameterInfo(strippedParameterName, parameterFileName, topLevelDoc);
				} else {
					// Maybe it's an occurrence parameter.
					if (topLevelDoc.Type == DocumentTypeConstants.igAssemblyDocument) {
						if (occurrenceDocumentList == null) {
							// Retrieve the occurrence list, might be useful if we have >1 parameter in different documents.
							occurrenceDocumentList = new List<SolidEdgeDocument>();
							BidirectionalHandler.RetrieveOccurrenceDocuments(((AssemblyDocument)topLevelDoc).Occurrences, ref occurrenceDocumentList);
						}
						parameterInfo = this.RetrieveParameterInfoFromReferencedDocs(strippedParameterName, parameterFileName, occurrenceDocumentList);
					}
				}



				// We have found it...
				if (parameterInfo != null) {
					parameterInfoList.Add(parameterInfo);
				} else {
					parametersToRemove.Add(strippedParameterName);		// parameterName is already in the right format here.
				}
			}


			// 3 - Remove the parameters that were not found in the list
			if (parametersToRemove.Count > 0) {
				foreach (string parameterToRemove in parametersToRemove) {
					if (this._ActiveParameterListHandler == null)
						parameterList.Remove(parameterToRemove);
					else
						this._RemoveFromParameterListMethod.Invoke(this._ActiveParameterListHandler, new object[] { this._ActiveDocFileNamePath, parameterToRemove });
				}
			}


			return parameterInfoList;
		}

		
		public void AddToParameterListForActiveDoc(string parameterName) {
			if (this._EditDocumentFileName != "")
				this.AddToParameterList(this._ActiveDocFileNamePath, parameterName + "." + this._EditDocumentFileName);
			else
				this.AddToParameterList(this._ActiveDocFileNamePath, parameterName);
		}

		
		public void RemoveFromParameterListForActiveDoc(string parameterName) {
			if (this._EditDocumentFileName != "")
				this.RemoveFromParameterList(this._ActiveDocFileNamePath, parameterName + "." + this._EditDocumentFileName);
			else
				this.RemoveFromParameterList(this._ActiveDocFileNamePath, parameterName);
		}


		/// <summary>
		/// Translate the document's unit for the given unit family (1: length, 2: angular) to a RENNETOR unit string.
		/// Other families give an empty string (dimensionless scalar).
		/// </summary>
		private string TranslateToRennetorUnitStr(int unitsType, SolidEdgeDocument doc) {
			string unitStr = "";


			// Length
			if (unitsType == 1) {
				if (this._LengthUnitsTranslationDictionary.TryGetValue(doc.UnitsOfMeasure.Item(unitsType).Units, out unitStr))
					return unitStr;
			} else

				// Angular
				if (unitsType == 2) {
					if (this._LengthUnitsTranslationDictionary.TryGetValue(doc.UnitsOfMeasure.Item(unitsType).Units + this._AngularUnitsTranslationDictionaryOffset, out unitStr))
						return unitStr;
				}




			// Default: Dimensionless scalar
			return unitStr;
		}


		/// <summary>
		/// Retrieve the value in DB units using the passed unit type. 
		/// </summary>
		private double ComputeDBValue(ref string valueInUserUnits, int unitType, UnitsOfMeasure unitsOfMeasure) {
			// Length
			if (unitType == 1) {
				int lengthUnit = unitsOfMeasure.Item(unitType).Units;
				if (lengthUnit == 4 || lengthUnit == 5) {
					// seUnitTenthFoot
					// seUnitSixteenthInch
					// The display unit is incorrectly reported by ParseUnit... dumb
					// https://forums.plm.automation.siemens.com/t5/Solid-Edge-Forum/Bug-with-the-ParseUnit-method-of-UnitsOfMeasure-object/m-p/438164

					// Length: 1 in ->  0.0254 m
					return 0.0254 * double.Parse(valueInUserUnits);
				}
			}
			

			// Angular: seUnitLevelADegrees, seUnitMinutes

			// Now the bug is taken care of
			return unitsOfMeasure.ParseUnit(unitType, valueInUserUnits);
		}


		/// <summary>
		/// This method is intended to be called from ConnectionManager.AddParameters. 
		/// FLOW:
		///		1 - ConnectionManager: Retrieve value as a string in user units.
		///		2 - SE: Get the value as Double in database ODEUnits.
		///		3 - SE: Set the value of the parameter
		/// </summary>
		public void SetParameterValue(object parameter, string valueInUserUnits, UnitsOfMeasure unitsOfMeasure) {
			Dimension seDimension = (parameter as Dimension);
			if (seDimension != null) {
				if (seDimension.Formula != "") {
					seDimension.Formula = "";
				}

				seDimension.Value = this.ComputeDBValue(ref valueInUserUnits, this.GetUnitTypeFromDimensionType(seDimension.DimensionType), unitsOfMeasure);				

				return;
			} else {
				// Can only be Dimension or Variable
				variable seVariable = (parameter as variable);
				if (seVariable != null) {
					if(seVariable.Formula != "") {
						seVariable.Formula = "";
					}

					seVariable.Value = this.ComputeDBValue(ref valueInUserUnits, seVariable.UnitsType, unitsOfMeasure);
					
					return;
				}
			}

			// Oops!
			throw new Exception("SEParameterHandler.SetParameterValue(): Could not cast object as Dimension or variable!");
		}


		/// <summary>
		/// Get the value in database units and get the value in user units as a string. 
		/// </summary>
		public string GetValueInUserUnitsStr(double dbValue, int unitsType, SolidEdgeDocument doc) {
			double userValue;

			// Direct access to length to avoid the ParseUnit bug with length broken in Edit mode.
			double divisionFactor = 1.0;
			if (unitsType == 1) {		// LEngth
				int lengthUnit = doc.UnitsOfMeasure.Item(unitsType).Units;
				if (lengthUnit == 4 || lengthUnit == 5) {
					// seUnitTenthFoot
					// seUnitSixteenthInch
					// The display unit is incorrectly reported by ParseUnit... dumb
					// https://forums.plm.automation.siemens.com/t5/Solid-Edge-Forum/Bug-with-the-ParseUnit-method-of-UnitsOfMeasure-object/m-p/438164
					// db unit to display unit: 1 in ->  1/0.0254=39.37009812106511 m
					divisionFactor = 0.0254;
				} else {
					divisionFactor = (double)doc.UnitsOfMeasure.ParseUnit(unitsType, "1");		// Resolves to 0.001  ->  1/0.001 = 1000.  DB unit to user unit. m to mm
				}
			} else {
				divisionFactor = (double)doc.UnitsOfMeasure.ParseUnit(unitsType, "1");		// Resolves to 0.001  ->  1/0.001 = 1000.  DB unit to user unit. m to mm
			}



			userValue = dbValue / divisionFactor;

			return userValue.ToString(this._NumberFormat); 
		}


		private ParameterWrapper GetParameterInfoFromVariable(object parameter, SolidEdgeDocument doc, string fileName) {
			string		valueInUserUnitsStr;
			string		rennetorUnitsStr;
			string		paramName;
			string		paramType;
			string		formulaStr;

			int			modelLevel = -1;
			int			unitTypeForParameter;		// 1: LENGTH, ANGULAR,
			

			// Get info From dimension or variable
			Dimension seDimension = (parameter as Dimension);
			if (seDimension != null) {
				// 3 - Set the dropdown name - User units folder name and construct a new folder list with the
				// parameter in the right user units folder.
				 unitTypeForParameter= GetUnitTypeFromDimensionType(seDimension.DimensionType);

				valueInUserUnitsStr = this.GetValueInUserUnitsStr(seDimension.Value, unitTypeForParameter, doc);
				rennetorUnitsStr = this.TranslateToRennetorUnitStr(unitTypeForParameter, doc);

				paramName = seDimension.DisplayName;
				paramType = "Dim";
				formulaStr = seDimension.Formula;
			} else {
				variable seVariable = (parameter as variable);
				if (seVariable != null) {
					// 3 - Set the dropdown name - User units folder name and construct a new folder list with the
					// parameter in the right user units folder.
						unitTypeForParameter = seVariable.UnitsType;

					valueInUserUnitsStr = this.GetValueInUserUnitsStr(seVariable.Value, unitTypeForParameter, doc);
					rennetorUnitsStr = this.TranslateToRennetorUnitStr(unitTypeForParameter, doc);

					paramName = seVariable.DisplayName;
					paramType = "Var";
					formulaStr = seVariable.Formula;
				} else {
					// Oops! Not a dimension nor a variable
					return null;
				}
			}


			// Return the info
			if (fileName != "")
				return new ParameterWrapper(paramName + "." + fileName, valueInUserUnitsStr, rennetorUnitsStr, paramType, formulaStr, unitTypeForParameter, modelLevel);
			else
				return new ParameterWrapper(paramName, valueInUserUnitsStr, rennetorUnitsStr, paramType, formulaStr, unitTypeForParameter, modelLevel);
		}


		private ParameterWrapper GetParameterInfoFromVariableList(object parameter, SolidEdgeDocument doc) {
			string valueInUserUnitsStr;
			string rennetorUnitsStr;
			string paramName;
			string paramType;
			string formulaStr;

			int unitTypeForParameter = -1;
			int unitsLevel = -1;

			UnitsOfMeasure unitsOfMeasures = null;

			unitsOfMeasures = doc.UnitsOfMeasure;

			// Get info From dimension or variable
			Dimension seDimension = (parameter as Dimension);
			if (seDimension != null) {
				// 3 - Set the dropdown name - User units folder name and construct a new folder list with the parameter in the right user units folder.
				unitTypeForParameter = GetUnitTypeFromDimensionType(seDimension.DimensionType);

				if (unitTypeForParameter != 58) {
					rennetorUnitsStr = unitsOfMeasures.FormatUnit(unitTypeForParameter, 0);
					rennetorUnitsStr = rennetorUnitsStr.Split(' ')[1];
					if (unitTypeForParameter == 1) {
						unitsLevel = unitsOfMeasures.Item(unitTypeForParameter).Units;
					}
					if (unitTypeForParameter == 2) {
						unitsLevel = unitsOfMeasures.Item(unitTypeForParameter).Units;
					} 
				} else {
					rennetorUnitsStr = "";
				}
				

				valueInUserUnitsStr = unitsOfMeasures.FormatUnit(unitTypeForParameter, seDimension.Value);

				paramName = seDimension.DisplayName;
				paramType = "Dim";
				formulaStr = seDimension.Formula;
			} else {
				// Dimension or variable
				variable seVariable = (parameter as variable);
				if (seVariable != null) {
					// 2 - Set the dropdown name - User units folder name and construct a new folder list with the parameter in the right user units folder.
					unitTypeForParameter = seVariable.UnitsType;
					if (unitTypeForParameter != 58) {		//  seVariableUnitRatio = 58
						rennetorUnitsStr = unitsOfMeasures.FormatUnit(unitTypeForParameter, seVariable.Value);
						rennetorUnitsStr = rennetorUnitsStr.Split(' ')[1];
						if (unitTypeForParameter == 1) {
							unitsLevel = unitsOfMeasures.Item(unitTypeForParameter).Units;
						}
						if (unitTypeForParameter == 2) {
							unitsLevel = unitsOfMeasures.Item(unitTypeForParameter).Units;
						}
					} else {
						rennetorUnitsStr = "";
					}

					valueInUserUnitsStr = unitsOfMeasures.FormatUnit(unitTypeForParameter, seVariable.Value);

					paramName = seVariable.DisplayName;
					paramType = "Var";
					formulaStr = seVariable.Formula;
				} else {
					// Oops! Not a dimension nor a variable
					return null;
				}
			}


			// Return the info
			return new ParameterWrapper(paramName, valueInUserUnitsStr, rennetorUnitsStr, paramType, formulaStr, 
				unitTypeForParameter, unitsLevel);
		}


		public int GetUnitTypeFromDimensionType( DimTypeConstants dimensionType) {
			int unitFamilyType;

			if (_UnitTypeFromDimensionTypeDictionary.TryGetValue(dimensionType, out unitFamilyType)) {
				return unitFamilyType;
			} else {
				// Default!
				// Dimensionless scalar
				return 58;              //  seVariableUnitRatio = 58
			}
		}



		/// <summary>
		/// Seek and retrieve the parameter information. If the parameter is not found we return null.
		/// The cadFileName is used to tag the name with the variable and document where it comes from.
		/// </summary>
		private ParameterWrapper RetrieveParameterInfo(string strippedParameterName, string cadFileName, SolidEdgeDocument doc) {
			Variables		seDocVariables		= (Variables)doc.Variables;
			UnitsOfMeasure	seUnitsOfMeasure	= doc.UnitsOfMeasure;


			// Try to find the dimension or variable - Take the first match.
			VariableList seParameters = (VariableList)seDocVariables.Query(strippedParameterName, null, null, true);
			if (seParameters.Count > 0) return this.GetParameterInfoFromVariable(seParameters.Item(1), doc, cadFileName);

			return null;
		}


		private ParameterWrapper RetrieveParameterInfoFromReferencedDocs(string strippedParameterName, string cadFileName,
																	List<SolidEdgeDocument> occurrenceDocumentList) {
			foreach (SolidEdgeDocument occurrenceDoc in occurrenceDocumentList) {
				if (cadFileName.Equals(occurrenceDoc.Name, StringComparison.OrdinalIgnoreCase)) {
					Variables seDocVariables = (Variables)occurrenceDoc.Variables;


					// Try to find the dimension or variable - Take the first match.
					VariableList seParameters = (VariableList)seDocVariables.Query(strippedParameterName, null, null, true);
					if (seParameters.Count > 0) return this.GetParameterInfoFromVariable(seParameters.Item(1), occurrenceDoc, occurrenceDoc.Name);
				}
			}

			return null;
		}



		public void StripOfFileName(string parameterName, out string strippedName, out string parameterFileName) {
			parameterFileName = "";
			strippedName = parameterName;
			int posOfDot = parameterName.IndexOf(".");
			if(posOfDot != -1){
				parameterFileName = parameterName.Substring(posOfDot + 1);
				strippedName = parameterName.Substring(0, posOfDot);
			}
		}
		#endregion



		#region Add/Remove parameters


		/// <summary>
		/// Update the stored parameter list file names (in case we save a copy) so that opening
		/// the new file retains the referenced parameters.
		/// </summary>
		public void UpdateParameters(string oldParameterFileNamePath, string newParameterFileNamePath) {
			if (this._TopLevelDocument == null)
				return;


			string strippedParameterName;
			string oldParameterFileName;
			List<string> mainParameterList = RetrieveParameterList(this._TopLevelDocument.FullName);
			int count = 0;

			string newFileNameWithExtension = GetFileNameWithExtension(newParameterFileNamePath);
			string oldFileNameWithExtension = GetFileNameWithExtension(oldParameterFileNamePath);

			for (count = 0; count < mainParameterList.Count; count++) {
				this.StripOfFileName(mainParameterList[count], out strippedParameterName, out oldParameterFileName);


				// Swap one by one
				if (oldParameterFileName == oldFileNameWithExtension) {
					// Update name
					mainParameterList[count] = strippedParameterName + "." + newFileNameWithExtension;
				}
			}
		}
		#endregion

		
		/// <summary>
		/// Populate the Parameter Selection Table
		/// </summary>
		/// <param name="parametersTable"></param>
		public void PopulateTable(TreeDataGridView parametersTable, global::SolidEdgeAddIn.UserControls.ParameterSelectionDialog parameterSelectionDialogText) {
			SolidEdgeDocument doc = (SolidEdgeDocument)_Application.ActiveDocument;
			List<string> mainParameterList = null;


			if (this._TopLevelDocument != null)
				mainParameterList = RetrieveParameterList(this._TopLevelDocument.FullName);
			else
				mainParameterList = RetrieveParameterList(doc.FullName);


			// Retrieve decimal separator specified in SE.
			RetrieveSEDecimalSeparator(doc.UnitsOfMeasure);

			parameterSelectionDialogText.Text = doc.Name + ":RENNETOR Parameter Selection";


			// Populate table
			this.AddParametersToTable(doc, parametersTable);

			// Find which parameters that are selected.
			DataGridViewRowCollection parameterRows = parametersTable.Rows;
			bool toSelect = false;
			foreach (DataGridViewRow r in parameterRows) {
				if (this._EditDocumentFileName != "")
					toSelect = mainParameterList.Contains((string)r.Cells[1].Value + "." + _EditDocumentFileName);
				else
					toSelect = mainParameterList.Contains((string)r.Cells[1].Value);
				

				r.Cells["AddtoRENNETORModel"].Value = toSelect;
			}
		}

		
		private void AddParametersToTable(SolidEdgeDocument doc, TreeDataGridView parametersTable){
			try {
			Variables	seDocVariables   = (Variables)doc.Variables;      // Get the collection of parameters in the part.	
			VariableList seParameters    = (VariableList)seDocVariables.Query("*", Missing.Value, Missing.Value, Missing.Value);
				this.AddParametersToTable(seParameters, doc, parametersTable);
			} catch (Exception e) {
				Debug.WriteLine("AddParametersToTable: Part: " + doc.Name + " - Couldn't retrieve variables from documen");
			}
		}

		
		private void AddParametersToTable(VariableList parameters, SolidEdgeDocument doc, TreeDataGridView parametersTable){
			try {
				ParameterWrapper parameterInfo = null;
				this._ParametersTable  = parametersTable;
				int currentParamRow   = 0;
				int currentParamCol   = 0;
				
				string udTxt   = doc.Name;


				foreach (object parameter in parameters) {
					try {
						parameterInfo = this.GetParameterInfoFromVariableList(parameter, doc);
					} catch (Exception e) {
						// Not a Dim or Var - Discard
						continue;
					}

				
					
					// 1: Length, 2: Angular, 58: Ratio (dimensionless scalar)
					bool doOutput = (parameterInfo.UnitFamilyType == 1 || parameterInfo.UnitFamilyType == 2 || parameterInfo.UnitFamilyType == 58);
					
					if (doOutput) {
						if (!this._LengthUnitsTranslationDictionary.ContainsKey(parameterInfo.UnitType) && parameterInfo.UnitFamilyType != 58 && !this._LengthUnitsTranslationDictionary.ContainsKey(parameterInfo.UnitType + this._AngularUnitsTranslationDictionaryOffset)) {
							
							// Unsupported units!

							this._ParametersTable.Rows.Add(1);
							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol].Value     = parameterInfo.Type;
							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 1].Value = parameterInfo.Name;

							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 2].Value = parameterInfo.Value;
							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 2].Style.ForeColor = Color.Orange;
							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 2].ToolTipText = "This unit type is not supported by RENNETOR and will be transferred as a dimensionless scalar.";

							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 3].Value = parameterInfo.Formula;
							if (parameterInfo.Formula != "") {
								this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 2].Style.BackColor = Color.FromArgb(232, 232, 232);
								this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 2].ToolTipText = "This parameter is controlled by a formula.";
								this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 4].ReadOnly = true;
							}

							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 4].Value = false;

							// Add parameter to list
							currentParamRow++;
						} else {
							// Supported unit

							this._ParametersTable.Rows.Add(1);
							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol].Value     = parameterInfo.Type;
							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 1].Value = parameterInfo.Name;
							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 2].Value = parameterInfo.Value;
							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 3].Value = parameterInfo.Formula;
							if (parameterInfo.Formula != "") {
								this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 2].Style.BackColor = Color.FromArgb(232, 232, 232);
								this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 2].ToolTipText = "This parameter is controlled by a formula.";
								this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 4].ReadOnly = true;
							}

							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 4].Value = false;

							// Add parameter to list
							currentParamRow++;
						}
					} else {
						// Other unit families: transferred as a dimensionless scalar.

						this._ParametersTable.Rows.Add(1);
						this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol].Value     = parameterInfo.Type;
						this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 1].Value = parameterInfo.Name;
						this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 2].Value = parameterInfo.Value;
						this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 2].Style.ForeColor = Color.Orange;
						this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 2].ToolTipText = "This unit type is not supported by RENNETOR and will be transferred as a dimensionless scalar.";

						this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 3].Value = parameterInfo.Formula;
						if (parameterInfo.Formula != "") {
							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 2].Style.BackColor = Color.FromArgb(232, 232, 232);
							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 2].ToolTipText = "This parameter is controlled by a formula.";
							this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 4].ReadOnly = true;
						}

						this._ParametersTable.Rows[currentParamRow].Cells[currentParamCol + 4].Value = false;

						// Add parameter to list
						currentParamRow++;
					}
				}
			} catch(Exception ex) {
				Debug.WriteLine("AddParametersToTable - Adding parameters error: " + ex.Message);
			}
		}


		/// <summary>
		/// Gets the first character used as a decimal separator in Solid Edge and ensures that this is the decimal
		/// separator that is used when presenting numeric parameter values.
		/// </summary>
		/// <param name="unitConverter"></param>
		private void RetrieveSEDecimalSeparator(UnitsOfMeasure unitConverter) {
			string	formattedUnits  = (string)unitConverter.FormatUnit((int)UnitTypeConstants.igUnitLength, 0.0, 
			                                                           (DistancePrecisionConstants)7);
			_DecimalSeparator = formattedUnits[1].ToString();
		}
		
		
		#region "Writing and reading parameter lists to SE-document Storages"

		/// <summary>
		/// Saves the _ActiveParameterList to the currently active SEDocument
		/// </summary>
		public void SaveParameterListToSEFile() {
			System.Runtime.InteropServices.ComTypes.IStream seStream  = null;
			IStorage			 seStorage = null;
			SolidEdgeDocument    activeDocument = null;

			// Get SolidEdgeDocument-variables local in scope of this method
			activeDocument = (SolidEdgeDocument)this._Application.ActiveDocument;
			List<string> mainParameterList = null;
			
			try {
				if (this._TopLevelDocument != null) {
					seStorage = (IStorage)this._TopLevelDocument.AddInsStorage[_solidEdgeDocStorageName, 17];
					mainParameterList = RetrieveParameterList(this._TopLevelDocument.FullName);
				} else {
					seStorage = (IStorage)activeDocument.AddInsStorage[_solidEdgeDocStorageName, 17];
					mainParameterList = RetrieveParameterList(activeDocument.FullName);
				}



				seStorage.CreateStream(_solidEdgeDocStreamName, 4113, 0, 0,  out seStream);
				string parameterString = String.Join(",", mainParameterList.ToArray());

				// convert the string to bytes
				byte[] bytesArray = Encoding.UTF8.GetBytes(parameterString);
				IntPtr p    = IntPtr.Zero; 

				seStream.Write(bytesArray, bytesArray.Length, p); 
				seStream.Commit((int)tagSTGC.STGC_OVERWRITE);
			} catch (Exception ex) {
				Debug.WriteLine("SaveParameterListToSEFile(): The parameter list storage could not be found in the active document.");
				DebugMsgOutputer.writeExceptionToFile(ex, true);
			} finally {
				if (seStream != null) {
					if (Marshal.IsComObject(seStream)) Marshal.ReleaseComObject(seStream);
					seStream = null;
				}
				if (seStorage != null) {
					if (Marshal.IsComObject(seStorage)) Marshal.ReleaseComObject(seStorage);
					seStorage = null;
				}
			}
		}

		
		public void RemoveParameterListFromSEFile() {
			IStorage		seStorage = null;
			System.Runtime.InteropServices.ComTypes.IStream		seStream = null;
			SolidEdgeDocument   activeDocument = null;

			// Get SolidEdgeDocument-variables local in scope of this method
			activeDocument = (SolidEdgeDocument)this._Application.ActiveDocument;

			try {
				if (this._TopLevelDocument != null) {
					seStorage = (IStorage)this._TopLevelDocument.AddInsStorage[_solidEdgeDocStorageName, 17];
					RetrieveParameterList(this._TopLevelDocument.FullName);
				} else {
					seStorage = (IStorage)activeDocument.AddInsStorage[_solidEdgeDocStorageName, 17];
				}


				seStorage.CreateStream(_solidEdgeDocStreamName, 4113, 0, 0, out seStream);
				string parameterString = "";

				// convert the string to bytes
				byte[] bytesArray = Encoding.UTF8.GetBytes(parameterString);
				IntPtr p    = IntPtr.Zero;
					
				seStream.Write(bytesArray, bytesArray.Length, p); 
				seStream.Commit((int)tagSTGC.STGC_OVERWRITE);
			} catch (Exception ex) {
				Debug.WriteLine("RemoveParameterListFromSEFile(): The parameter list storage could not be found in the active document.");
				DebugMsgOutputer.writeExceptionToFile(ex, true);
			} finally {
				if (seStream != null) {
					if (Marshal.IsComObject(seStream)) Marshal.ReleaseComObject(seStream);
					seStream = null;
				}
				if (seStorage != null) {
					if (Marshal.IsComObject(seStorage)) Marshal.ReleaseComObject(seStorage);
					seStorage = null;
				}
			}
		}

		
		public List<string> GetParameterListFromSEFile() {
			IStorage		seStorage		= null;
			System.Runtime.InteropServices.ComTypes.IStream		seStream		= null;
			System.Runtime.InteropServices.ComTypes.STATSTG		seStreamAttribute;
			List<string>		parameterList		= new List<string>();

			SolidEdgeDocument			activeDocument		= null;

			try {
				// Get SolidEdgeDocument-variables local in scope of this method

				activeDocument = (SolidEdgeDocument)this._Application.ActiveDocument;
				if (this._TopLevelDocument != null)
					seStorage = (IStorage)this._TopLevelDocument.AddInsStorage[_solidEdgeDocStorageName, 0];  // 0 = stgmREAD;
				else
					seStorage = (IStorage)activeDocument.AddInsStorage[_solidEdgeDocStorageName, 0];  // 0 = stgmREAD;


				if (seStorage == null) {
					// We don't have parameters
					return parameterList;
				}
					

				// Open stream
				seStorage.OpenStream(_solidEdgeDocStreamName, IntPtr.Zero, (16 /*STGM.STGM_SHARE_EXCLUSIVE*/), 0, out seStream);
					
				// Get size of stream
				seStream.Stat(out seStreamAttribute, 0);
					
				// Read stream
				byte[] bytesArray = new byte[seStreamAttribute.cbSize];
				seStream.Read(bytesArray, bytesArray.Length, IntPtr.Zero);
					
				seStream.Commit((int)tagSTGC.STGC_CONSOLIDATE);

				// convert the bytes to a string and split it up to the _parameterSelectedList
				string parametersString = Encoding.UTF8.GetString(bytesArray);
					
				if (parametersString != "") {
					parameterList = new List<string>(parametersString.Split(','));
					return parameterList;
				} else {
					// We don't have parameters. Clear list
					return new List<string>();
				}
			} catch (Exception ex) {
				// GetStream failed... The parameter list is not present.
				return new List<string>();
			} finally {
				if (seStream != null) {
					if (Marshal.IsComObject(seStream)) Marshal.ReleaseComObject(seStream);
					seStream = null;
				}

				if (seStorage != null) {
					if (Marshal.IsComObject(seStorage)) Marshal.ReleaseComObject(seStorage);
					seStorage = null;
				}
			}
		}
		#endregion

		public void SetActiveParameterListHandler(object activeSEParameterListHandler) {
			if (activeSEParameterListHandler == null)
				return;

			this._ActiveParameterListHandler = activeSEParameterListHandler;
			Type seParameterType = activeSEParameterListHandler.GetType();
			this._RetrieveParameterListMethod = seParameterType.GetMethod("RetrieveParameterList");
			this._AddToParameterListMethod = seParameterType.GetMethod("AddToParameterList");
			this._RemoveFromParameterListMethod = seParameterType.GetMethod("RemoveFromParameterList");

			if (this._RetrieveParameterListMethod == null || this._AddToParameterListMethod == null || this._RemoveFromParameterListMethod == null)
				this._ActiveParameterListHandler = null;	// Assuming that this won't crash.
		}

		public object GetParameterListHandler() {
			return this;
		}

		
		// Not really needed but a nice wrapper in case of change of the paramterHandler architecture
		public SolidEdgeFramework.Application Application {
			get {
				return this._Application;
			}
		}
	}
}
