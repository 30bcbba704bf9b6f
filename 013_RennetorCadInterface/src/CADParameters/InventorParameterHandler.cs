/*
 * Builds a two-level tree table of the Inventor model and user parameters of the active part or
 * assembly, and turns a chosen list of parameter names back into value-and-unit records. Keys are
 * the bare parameter name for the active document and "name.file" for each referenced document.
 * One dictionary, built for each PopulateTable call, links each key to the feature, sketch,
 * constraint, iMate or pattern that uses it and to its row. The chosen names live in a
 * per-document list, reached either through RetrieveParameterList or through another handler
 * object found by reflection, and can be persisted on the active document as one comma-joined
 * custom property. PopulateTable reads the document's decimal separator before it adds any row,
 * because GetValueString uses that separator for every value cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Inventor;
using Rennetor.CadInterface.TelvaDex;
using Color = System.Drawing.Color;
using System.Globalization;

namespace Rennetor.CadInterface.CADParameters
{
    /// <summary>
    /// The lasting state is the Inventor application, the separator and units read by the last
    /// PopulateTable call, and an optional external list handler. The row dictionary is local to
    /// each PopulateTable call, so nothing from one table build carries over into the next.
    /// </summary>
    public class InventorParameterhandler : CADParameterHandler, IParameterListHandler
    {
        #region private fields
        /// <summary>
        /// Every lookup goes through this application's ActiveDocument at call time, so results
        /// follow whichever document is active when a public method is called, not the one that was
        /// active at construction.
        /// </summary>
        Inventor.Application _InventorApplication;
        /// <summary>
        /// Set from the active document's UnitsOfMeasure in PopulateTable and then handed to
        /// RetrieveInventorDecimalSeparator.
        /// </summary>
        UnitsOfMeasure _UnitConverter;

        //Variables used when the ParameterList Addin is shared with other Addins
        MethodInfo _RetrieveParameterListMethod;
        /// <summary>
        /// The three MethodInfo fields are filled together in SetActiveParameterListHandler and are
        /// invoked only while _ActiveParameterListHandler is non-null. Retrieve is called with a
        /// full file path and its result is cast to List&lt;string&gt;; Add and Remove are called
        /// with a path and a parameter name.
        /// </summary>
        MethodInfo _AddToParameterListMethod;
        MethodInfo _RemoveFromParameterListMethod;
        /// <summary>
        /// Null means the transfer list comes from RetrieveParameterList; non-null means reads and
        /// writes go through the reflected methods on this object. SetActiveParameterListHandler
        /// sets it back to null when any of the three methods cannot be found.
        /// </summary>
        object _ActiveParameterListHandler = null;

        // Name of the property set that is used to store a list of selected variables.
        // Rennetor and Inventor are not using the same decial separator, therefore the property set
        // must reside in the callee document. (Rennetor is always callee in Inventor)
        string _RennetorParameterPropertySetName = "RennetorPropertySet";
        /// <summary>
        /// The selection list is saved as the Expression of this one property inside the set named
        /// above, as parameter names joined with ",".
        /// </summary>
        string _RennetorParameterPropertyName = "_RennetorParameterSelectionList";
        /// <summary>
        /// Starts as "." and is overwritten in PopulateTable from the active document's unit
        /// formatting. GetValueString uses it to decide which character becomes the decimal
        /// separator in the value column.
        /// </summary>
        string _DecimalSeparator = ".";
        #endregion  
        #region Public interface
        /// <summary>
        /// Only stores the application; no document is touched until a public method runs. The list
        /// handler stays null until SetActiveParameterListHandler receives an object that has all
        /// three methods.
        /// </summary>
        public InventorParameterhandler(Inventor.Application inventorApplication)
        {
            _InventorApplication = inventorApplication;
        }

        #endregion
        #region private members
        #region List extraction

        /// <summary>
        /// Maps each parameter owned by a part feature to that feature's name. The key is "name"
        /// when fileName is empty and "name.fileName" otherwise; for example, d2 of Extrusion1 with
        /// fileName "Part1.ipt" gives "d2.Part1.ipt" → ParamInfo("Extrusion1", 0). The index 0 is a
        /// placeholder that the table builders overwrite once the row exists. Because the
        /// dictionary indexer overwrites, a parameter shared by several features keeps the name of
        /// the last feature enumerated.
        /// </summary>
        private void ExtractParameters(IEnumerator featureEnumerator, string fileName, ref Dictionary<string, ParamInfo> parameterFeatureNameDictionary)
        {
            while (featureEnumerator.MoveNext())
            {
                PartFeature feature = (PartFeature)featureEnumerator.Current;

                if (feature.Parameters.Count > 0)
                {
                    foreach (Parameter param in feature.Parameters)
                    {
                        if (fileName == "")
                        {
                            parameterFeatureNameDictionary[param.Name] = new ParamInfo(feature.Name, 0);
                        }
                        else
                        {
                            parameterFeatureNameDictionary[param.Name + "." + fileName] = new ParamInfo(feature.Name, 0);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Rectangular patterns contribute four parameters (column count and offset, row count and
        /// offset) and circular ones contribute two (angle offset, element count), all mapped to
        /// the pattern's name. Other pattern types add nothing. fileStr is built once, so every key
        /// is either "name" or "name.fileName".
        /// </summary>
        private void ExtractParameters(OccurrencePatterns patterns, string fileName, ref Dictionary<string, ParamInfo> parameterFeatureNameDictionary)
        {
            ObjectTypeEnum type;
            string fileStr = "";
            if (fileName != "")
            {
                fileStr = "." + fileName;
            }

            foreach (OccurrencePattern pattern in patterns)
            {
                type = pattern.Type;
                switch (type)
                {
                    case ObjectTypeEnum.kRectangularOccurrencePatternObject:
                        RectangularOccurrencePattern rectPattern = (RectangularOccurrencePattern)pattern;
                        parameterFeatureNameDictionary[rectPattern.ColumnCount.Name + fileStr] = new ParamInfo(rectPattern.Name, 0);
                        parameterFeatureNameDictionary[rectPattern.ColumnOffset.Name + fileStr] = new ParamInfo(rectPattern.Name, 0);
                        parameterFeatureNameDictionary[rectPattern.RowCount.Name + fileStr] = new ParamInfo(rectPattern.Name, 0);
                        parameterFeatureNameDictionary[rectPattern.RowOffset.Name + fileStr] = new ParamInfo(rectPattern.Name, 0);
                        break;
                    case ObjectTypeEnum.kCircularOccurrencePatternObject:
                        CircularOccurrencePattern circPattern = (CircularOccurrencePattern)pattern;
                        parameterFeatureNameDictionary[circPattern.AngleOffset.Name + fileStr] = new ParamInfo(circPattern.Name, 0);
                        parameterFeatureNameDictionary[circPattern.ElementCount.Name + fileStr] = new ParamInfo(circPattern.Name, 0);
                        break;
                }
            } 
        }
        

        /// <summary>
        /// Every dimension constraint in every planar sketch contributes its driving Parameter.
        /// That parameter is mapped to the sketch name rather than to a feature, so a sketch
        /// dimension shows the sketch in the feature column.
        /// </summary>
        private void ExtractParameters(PlanarSketches sketches, string fileName, ref Dictionary<string, ParamInfo> parameterFeatureNameDictionary)
        {
            Parameter param;
            string sketchName;

            foreach (PlanarSketch sketch in sketches)
            {
                sketchName = sketch.Name;
                foreach (DimensionConstraint dimConstraint in sketch.DimensionConstraints)
                {
                    param = dimConstraint.Parameter;
                    if (fileName == "")
                    {
                        parameterFeatureNameDictionary[param.Name] = new ParamInfo(sketchName, 0);
                    }
                    else
                    {
                        parameterFeatureNameDictionary[param.Name + "." + fileName] = new ParamInfo(sketchName, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the single driving parameter of eight constraint types: Offset for mate, flush and
        /// tangent, Angle for angle, Distance for insert, and Ratio for the three motion kinds. Any
        /// other constraint type falls through the switch and adds nothing. In the assembly case
        /// this runs after features and sketches, so a parameter also used there ends up labelled
        /// with the constraint.
        /// </summary>
        private void ExtractParameters(AssemblyConstraints assyConstraints, string fileName, ref Dictionary<string, ParamInfo> parameterFeatureNameDictionary)
        {
            ObjectTypeEnum type;
            string fileStr = "";
            if (fileName != "")
            {
                fileStr = "." + fileName;
            }

            foreach (AssemblyConstraint assyConstraint in assyConstraints)
            {
                type = assyConstraint.Type;
                switch (type)
                {
                    case (ObjectTypeEnum.kMateConstraintObject):
                        MateConstraint mateConstr = (MateConstraint)assyConstraint;
                        parameterFeatureNameDictionary[mateConstr.Offset.Name + fileStr] = new ParamInfo(mateConstr.Name, 0);
                        break;

                    case (ObjectTypeEnum.kFlushConstraintObject):
                        FlushConstraint flushConstr = (FlushConstraint)assyConstraint;
                        parameterFeatureNameDictionary[flushConstr.Offset.Name + fileStr] = new ParamInfo(flushConstr.Name, 0);
                        break;

                    case (ObjectTypeEnum.kTangentConstraintObject):
                        TangentConstraint tangentConstr = (TangentConstraint)assyConstraint;
                        parameterFeatureNameDictionary[tangentConstr.Offset.Name + fileStr] = new ParamInfo(tangentConstr.Name, 0);
                        break;

                    case (ObjectTypeEnum.kAngleConstraintObject):
                        AngleConstraint angleConstr = (AngleConstraint)assyConstraint;
                        parameterFeatureNameDictionary[angleConstr.Angle.Name + fileStr] = new ParamInfo(angleConstr.Name, 0);
                        break;

                    case (ObjectTypeEnum.kInsertConstraintObject):
                        InsertConstraint insertConstr = (InsertConstraint)assyConstraint;
                        parameterFeatureNameDictionary[insertConstr.Distance.Name + fileStr] = new ParamInfo(insertConstr.Name, 0);
                        break;

                    case (ObjectTypeEnum.kRotateRotateConstraintObject):
                        RotateRotateConstraint rotRotConstr = (RotateRotateConstraint)assyConstraint;
                        parameterFeatureNameDictionary[rotRotConstr.Ratio.Name + fileStr] = new ParamInfo(rotRotConstr.Name, 0);
                        break;

                    case (ObjectTypeEnum.kRotateTranslateConstraintObject):
                        RotateTranslateConstraint rotTransConstr = (RotateTranslateConstraint)assyConstraint;
                        parameterFeatureNameDictionary[rotTransConstr.Ratio.Name + fileStr] = new ParamInfo(rotTransConstr.Name, 0);
                        break;

                    case (ObjectTypeEnum.kTranslateTranslateConstraintObject):
                        TranslateTranslateConstraint transTransConstr = (TranslateTranslateConstraint)assyConstraint;
                        parameterFeatureNameDictionary[transTransConstr.Ratio.Name + fileStr] = new ParamInfo(transTransConstr.Name, 0);
                        break;
                }
            }

        }



        /// <summary>
        /// Applies the same mapping to iMate definitions, handling seven types: Offset for mate,
        /// flush and tangent, Angle, Distance, and Ratio for the two rotate kinds. Types not listed
        /// add nothing.
        /// </summary>
        private void ExtractParameters(iMateDefinitions mateDefs, string fileName, ref Dictionary<string, ParamInfo> parameterFeatureNameDictionary)
        {
            ObjectTypeEnum type;
            string fileStr = "";
            if (fileName != "")
            {
                fileStr = "." + fileName;
            }

            foreach (iMateDefinition mate in mateDefs)
            {
                type = mate.Type;
                switch (type)
                {
                    case (ObjectTypeEnum.kMateiMateDefinitionObject):
                        MateiMateDefinition mateDef = (MateiMateDefinition)mate;
                        parameterFeatureNameDictionary[mateDef.Offset.Name + fileStr] = new ParamInfo(mateDef.Name, 0);
                        break;

                    case (ObjectTypeEnum.kFlushiMateDefinitionObject):
                        FlushiMateDefinition flushMate = (FlushiMateDefinition)mate;
                        parameterFeatureNameDictionary[flushMate.Offset.Name + fileStr] = new ParamInfo(flushMate.Name, 0);
                        break;
                    case (ObjectTypeEnum.kTangentiMateDefinitionObject):
                        TangentiMateDefinition tangentMate = (TangentiMateDefinition)mate;
                        parameterFeatureNameDictionary[tangentMate.Offset.Name + fileStr] = new ParamInfo(tangentMate.Name, 0);
                        break;
                    case (ObjectTypeEnum.kAngleiMateDefinitionObject):
                        AngleiMateDefinition angleMate = (AngleiMateDefinition)mate;
                        parameterFeatureNameDictionary[angleMate.Angle.Name + fileStr] = new ParamInfo(angleMate.Name, 0);
                        break;
                    case (ObjectTypeEnum.kInsertiMateDefinitionObject):
                        InsertiMateDefinition insertMate = (InsertiMateDefinition)mate;
                        parameterFeatureNameDictionary[insertMate.Distance.Name + fileStr] = new ParamInfo(insertMate.Name, 0);
                        break;
                    case (ObjectTypeEnum.kRotateRotateiMateDefinitionObject):
                        RotateRotateiMateDefinition rotRotMate = (RotateRotateiMateDefinition)mate;
                        parameterFeatureNameDictionary[rotRotMate.Ratio.Name + fileStr] = new ParamInfo(rotRotMate.Name, 0);
                        break;
                    case (ObjectTypeEnum.kRotateTranslateiMateDefinitionObject):
                        RotateTranslateiMateDefinition rotTransMate = (RotateTranslateiMateDefinition)mate;
                        parameterFeatureNameDictionary[rotTransMate.Ratio.Name + fileStr] = new ParamInfo(rotTransMate.Name, 0);
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Decides whether an expression is a plain number. Everything from the last space on is
        /// dropped as the unit, and the rest must parse as a double in the current culture. "12.5
        /// mm" → "12.5" parses → false; "d0 * 2 mm" → "d0 * 2" fails → true; "d0" (no space) fails
        /// → true. A true result greys out and locks the row in the table builders.
        /// </summary>
        private bool ParameterContainsEquation(string paramExpression)
        {
            double value;

            // The expression contains the unit as well so need to strip it of if present
            int index = paramExpression.LastIndexOf(" ");
            if (index != -1)
            {
                paramExpression = paramExpression.Substring(0, index);
            }
            return (!double.TryParse(paramExpression, out value));
        }

        /// <summary>
        /// Cuts at the first space, so "12.500 mm" becomes "12.500", and a string with no space is
        /// returned as it is. The ref overload below lets callers update a local variable in place.
        /// </summary>
        private string RemoveUnitsFromString(string str)
        {
            int idx = str.IndexOf(" ");
            if(idx != -1)
            {
                return str.Substring(0, idx);
            }
            return str;
        }
        private void RemoveUnitsFromString(ref string str)
        {
            str = RemoveUnitsFromString(str);
        }

        /// <summary>
        /// Creates a grouping row with only the text cell filled and the other six of the seven
        /// cells null. The row is kept out of selection (no checkbox, read-only) and keeps its
        /// colour. It is used both for file rows and for the "Model Parameters" and "User
        /// Parameters" groups.
        /// </summary>
        TreeDataGridViewNode CreateParentNode(TreeDataGridViewNodeCollection nodes, string text)
        {
            // The seven-element array follows the cell order used by the parameter rows below:
            // name, units, expression, value, checkbox flag, feature text, key.
            TreeDataGridViewNode node = nodes.Add(new object[] { text, null, null, null, null, null, null });
            node.HideCheckBox = true;
            node.ConstantRowColor = true;
            node.ReadOnly = true;
            return node;
        }

        /// <summary>
        /// Adds one child row per model parameter under a new "Model Parameters" group. It must run
        /// after the ExtractParameters calls for the same document, because it looks each key up to
        /// fill the feature column. Keys it does not find are added with an empty feature name, so
        /// after this call every model parameter of the document has an entry that carries its row
        /// index.
        /// </summary>
        void AddModelParametersToTable(TreeDataGridViewNodeCollection childNodes, ModelParameters modelParameters,
                                             Dictionary<string, ParamInfo> parameterFeatureNameDictionary, string fileName)
        {
            TreeDataGridViewNode parentNode = CreateParentNode(childNodes, "Model Parameters");

            TreeDataGridViewNodeCollection nodeCollection = parentNode.ChildNodes;

            ParamInfo paramInfo;
            string paramValue;
            string paramName;
            foreach (ModelParameter param in modelParameters)
            {
                // The value cell comes from the parameter's internal _Value, formatted in its own
                // units by the parameter's parent document, with 6 passed as the precision for
                // CreateValueString.
                paramValue = GetValueString(param._Value, param.Units, (Document)param.Parent, 6);
                paramName = param.Name;
                if (fileName != "")
                {
                    paramName = paramName + "." + fileName;
                }
                // The key must be built exactly as in ExtractParameters ("name" or
                // "name.fileName"); otherwise the lookup misses and the row shows no feature.
                if (parameterFeatureNameDictionary.ContainsKey(paramName))
                {
                    // ParameterFeatureNameDictionary contains only variables that are controlling one or more features.
                    paramInfo = parameterFeatureNameDictionary[paramName];
                    parentNode = nodeCollection.Add(new object[] { param.Name, 
                                                                   param.Units, 
                                                                   param.Expression, 
                                                                   paramValue, 
                                                                   false,
                                                                   paramInfo.FeatureName,
                                                                   paramName});
                    // ParamInfo is a class, so setting Idx on the looked-up instance updates the
                    // entry held by the dictionary. PopulateTable later uses this value as an
                    // index into the table's Rows to tick saved selections.
                    paramInfo.Idx = parentNode.Index;
                }
                else
                {
                    parentNode = nodeCollection.Add(new object[] { param.Name, 
                                                                   param.Units, 
                                                                   param.Expression, 
                                                                   paramValue, 
                                                                   false,
                                                                   "", 
                                                                   paramName});
                    // New entries store the row index directly, so saved names can also be ticked
                    // for parameters that no feature uses.
                    parameterFeatureNameDictionary[paramName] = new ParamInfo("", parentNode.Index);
                }
                
                // Rows whose expression is not a plain number are drawn grey and set read-only, so
                // they cannot be chosen for transfer.
                if (ParameterContainsEquation(param.Expression))
                {
                    parentNode.DefaultCellStyle.ForeColor = Color.DarkGray;
                    // Read only -> cannot select row in tree view.
                    parentNode.ReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Builds the value cell in steps: Inventor's precise string with the units cut off, any
        /// comma turned into a period so the invariant-culture parse works, then CreateValueString
        /// with the given precision, and finally periods swapped for _DecimalSeparator. For
        /// example, "12,5 mm" → "12,5" → "12.5" → 12.5 → CreateValueString(12.5, 6), then periods
        /// become commas if the separator is ",". If the parse fails the trimmed string is kept; on
        /// any exception the string built so far is returned, which may be empty.
        /// </summary>
        string GetValueString(double value, string unitString, Document doc, int precision)
        {
            string retStr = "";
            try
            {
                retStr = doc.UnitsOfMeasure.GetPreciseStringFromValue(value, unitString);
                RemoveUnitsFromString(ref retStr);

                // Remove any distracting "," from the string. If "," is desired decimal separator in RENNETOR then it
                // will be replaced by "." and then be replaced by "," further down.
                retStr = retStr.Replace(',', '.');

                double number;
                // Using invariant culture as the string containing number should not be interpreted by the local culture settings
                // of windows.
                if (double.TryParse(retStr, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out number))
                {
                    // Creates a string in the invariant culture.
                    retStr = CreateValueString(number, precision);
                }

                
                // In the other branch any comma is replaced by the stored separator, which is "."
                // by default.
                if (_DecimalSeparator == ",")
                {
                    // Inventor use "." as decimal separator. If Rennetor use "," then replace.
                    retStr = retStr.Replace(".", _DecimalSeparator);
                }
                else
                {
                    retStr = retStr.Replace(",", _DecimalSeparator);
                }
                return retStr;                
            }
            catch (Exception)
            {
                // If an exception occurs then the value string obtained so far is returned.
                return retStr;
            }
        }

        /// <summary>
        /// Builds rows the same way as AddModelParametersToTable, but under a "User Parameters"
        /// group and with one extra step: the names of parameters that depend on this user
        /// parameter are appended to its feature cell.
        /// </summary>
        void AddUserParametersToTable(TreeDataGridViewNodeCollection childNodes, UserParameters userParameters, 
                                      Dictionary<string, ParamInfo> parameterFeatureNameDictionary, string fileName)
        {
            TreeDataGridViewNode parentNode = CreateParentNode(childNodes, "User Parameters");
            TreeDataGridViewNodeCollection nodeCollection = parentNode.ChildNodes;
            foreach (UserParameter param in userParameters)
            {
                string paramValue = GetValueString(param._Value, param.Units, (Document)param.Parent, 6);
                
                string paramName = param.Name;
                if (fileName != "")
                {
                    paramName = paramName + "." + fileName;
                }

                ParamInfo paramInfo;
                if (parameterFeatureNameDictionary.ContainsKey(paramName))
                {
                    // ParameterFeatureNameDictionary contains only variables that are controlling one or more features.
                    paramInfo = parameterFeatureNameDictionary[paramName];
                    parentNode = nodeCollection.Add(new object[] { param.Name, 
                                                                   param.Units, 
                                                                   param.Expression, 
                                                                   paramValue, 
                                                                   false,
                                                                   paramInfo.FeatureName,
                                                                   paramName});
                    paramInfo.Idx = parentNode.Index;
                }
                else
                {
                    parentNode = nodeCollection.Add(new object[] { param.Name, 
                                                                   param.Units, 
                                                                   param.Expression, 
                                                                   paramValue, 
                                                                   false,
                                                                   "", 
                                                                   paramName});
                    parameterFeatureNameDictionary[paramName] = new ParamInfo("", parentNode.Index);
                }
                if (ParameterContainsEquation(param.Expression))
                {
                    parentNode.DefaultCellStyle.ForeColor = Color.DarkGray;
                    // Read only -> cannot select row in tree view.
                    parentNode.ReadOnly = true;
                }   
 
                // The feature cell starts as the feature name or "", and each dependent Parameter
                // is appended with a comma separator. For example, an empty cell with dependents
                // d3 and d4 becomes "d3, d4", and "Extrusion1" becomes "Extrusion1, d3, d4".
                var dependantStr = parentNode.Cells["featureColumn"];
                foreach (object dependantVar in param.Dependents)
                {
                    Parameter parameter = dependantVar as Parameter;

                    // The as-cast yields null for objects that are not a Parameter, and the
                    // is-test is false for null, so only real parameters are listed.
                    if (parameter is Parameter)
                    {
                        if ((string)dependantStr.Value == "")
                        {
                            dependantStr.Value = dependantStr.Value + parameter.Name;
                        }
                        else
                        {
                            dependantStr.Value = dependantStr.Value + ", " + parameter.Name;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Fills one document's rows under parentNode, or at the top level of the table when
        /// parentNode is null. For a referenced document the key suffix is the text of parentNode's
        /// first cell, so passing isReferencedDoc true requires a non-null parentNode. The active
        /// document passes false and gets bare keys. Documents that are neither parts nor
        /// assemblies add nothing.
        /// </summary>
        private void AddParametersToTable(Document doc, TreeDataGridViewNode parentNode, TreeDataGridView parametersTreeTable, 
                                                    ref Dictionary<string, ParamInfo> parameterFeatureNameDictionary, bool isReferencedDoc)
        {
            ModelParameters modelParameters = null;
            UserParameters userParameters = null;
            TreeDataGridViewNodeCollection childNodes;

            string parentFileName = "";
            if(isReferencedDoc)
            {
                //parentNode contains full filepath
                parentFileName = (string)parentNode.Cells[0].Value;
            }
            if(parentNode == null)
            {
                childNodes = parametersTreeTable.Nodes;
            }
            else
            {
                childNodes = parentNode.ChildNodes;
            }
            
            // For each document type the extractors run first and the row builders last, so owner
            // names are in the dictionary before rows are created. The extractors run in a fixed
            // order and later ones overwrite earlier keys: for parts, features, sketches, iMates;
            // for assemblies, features, sketches, constraints, iMates, occurrence patterns.
            switch (doc.DocumentType)
            {
                #region Part document 
                case DocumentTypeEnum.kPartDocumentObject:
                    {
                        PartDocument partDoc = (PartDocument)doc;
                        PartComponentDefinition partDef = partDoc.ComponentDefinition;
                        modelParameters = partDoc.ComponentDefinition.Parameters.ModelParameters;
                        userParameters = partDoc.ComponentDefinition.Parameters.UserParameters;

                        ExtractParameters(partDef.Features.GetEnumerator(), parentFileName, ref parameterFeatureNameDictionary);
                        ExtractParameters(partDef.Sketches, parentFileName, ref parameterFeatureNameDictionary);
                        ExtractParameters(partDef.iMateDefinitions, parentFileName, ref parameterFeatureNameDictionary);
                        AddModelParametersToTable(childNodes, modelParameters, parameterFeatureNameDictionary, parentFileName);
                        AddUserParametersToTable(childNodes, userParameters, parameterFeatureNameDictionary, parentFileName);
                    }
                    break;
                #endregion
                #region Assembly document
                case DocumentTypeEnum.kAssemblyDocumentObject:
                    {
                        AssemblyDocument assyDoc = (AssemblyDocument)doc;
                        modelParameters = assyDoc.ComponentDefinition.Parameters.ModelParameters;
                        userParameters = assyDoc.ComponentDefinition.Parameters.UserParameters;
                        AssemblyComponentDefinition assyDef = assyDoc.ComponentDefinition;
                        ExtractParameters(assyDef.Features.GetEnumerator(), parentFileName, ref parameterFeatureNameDictionary);
                        ExtractParameters(assyDef.Sketches, parentFileName, ref parameterFeatureNameDictionary);
                        ExtractParameters(assyDef.Constraints, parentFileName, ref parameterFeatureNameDictionary);
                        ExtractParameters(assyDef.iMateDefinitions, parentFileName, ref parameterFeatureNameDictionary);
                        ExtractParameters(assyDef.OccurrencePatterns, parentFileName, ref parameterFeatureNameDictionary);
                        AddModelParametersToTable(childNodes, modelParameters, parameterFeatureNameDictionary, parentFileName);
                        AddUserParametersToTable(childNodes, userParameters, parameterFeatureNameDictionary, parentFileName);
                    }
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Formats 3.5 metres with the document's units and takes the character at index 1 as the
        /// separator: "3.5 m" gives "." and "3,5 m" gives ",".
        /// </summary>
        private void RetrieveInventorDecimalSeparator(UnitsOfMeasure unitConverter)
        {
            string retStr = unitConverter.GetStringFromValue(3.5, "m");
            _DecimalSeparator = retStr[1].ToString();
        }

        #region IParameterHandler members
        /// <summary>
        /// Adds rows to the table for the active document. The saved name list is read and the
        /// decimal separator is set before any row is added, because every value cell is formatted
        /// with that separator. A part gets its groups at the top level. An assembly gets one
        /// top-level node for itself plus one per referenced document, all sharing one dictionary.
        /// Finally, each saved name that matches a key has its checkbox set through the row index
        /// stored in the dictionary; saved names with no matching key are ignored.
        /// </summary>
        public void PopulateTable(TreeDataGridView parametersTreeTable)
        {
            Document doc = _InventorApplication.ActiveDocument;
            List<string> parameterNameList = RetrieveParameterList(doc.FullFileName); 
            
            // A dictionary is used to allow adding additional information when features are being iterated over.
            Dictionary<string, ParamInfo> parameterFeatureNameDictionary = new Dictionary<string, ParamInfo>();
            _UnitConverter = doc.UnitsOfMeasure;

            // Get decimal separator.
            RetrieveInventorDecimalSeparator(_UnitConverter);

            // Extract parameters from neccesary files in assembly document.
            switch (doc.DocumentType)
            {
                #region Part document 
                case DocumentTypeEnum.kPartDocumentObject:
                    {
                        PartDocument partDoc = (PartDocument)doc;
                        AddParametersToTable(doc, null, parametersTreeTable, ref parameterFeatureNameDictionary, false);
                    }
                    break;
                #endregion
                #region Assembly document
                case DocumentTypeEnum.kAssemblyDocumentObject:
                    {
                        AssemblyDocument assyDoc = (AssemblyDocument)doc;

                        //The root part node of the assembly.

                        string rootDocPath = GetFullCADFileName(assyDoc.FullFileName);
                        // The root node's text comes from GetFullCADFileName, but the root
                        // document's own rows still use bare keys because isReferencedDoc is
                        // false. Referenced documents get nodes at the same top level, not nested
                        // under this one.
                        TreeDataGridViewNode parentNode = CreateParentNode(parametersTreeTable.Nodes, rootDocPath);

                        AddParametersToTable(doc, parentNode, parametersTreeTable, ref parameterFeatureNameDictionary, false);
                        // Extract parameters from referenced documents.
                        foreach (Document document in assyDoc.AllReferencedDocuments)
                        {
                            rootDocPath = GetFullCADFileName(document.FullFileName);
                            parentNode = CreateParentNode(parametersTreeTable.Nodes, rootDocPath);

                            // Passing true makes AddParametersToTable suffix each key with this
                            // node's text. A parameter named d0 in the root and in a referenced
                            // file therefore keeps two separate entries.
                            AddParametersToTable(document, parentNode, parametersTreeTable, ref parameterFeatureNameDictionary, true);

                        }
                    }
                    break;
                #endregion
            }

            // Check the transfer checkbox for the parameter names already present in the parameter name list. 
            foreach (string parmName in parameterNameList)
            {
                if (parameterFeatureNameDictionary.ContainsKey(parmName))
                {
                    // Idx is the Index the node received when it was added, used here as a row
                    // number into Rows.
                    parametersTreeTable.Rows[parameterFeatureNameDictionary[parmName].Idx].Cells["transferToRennetorColumn"].Value = true;
                }
            }
        }

        /// <summary>
        /// Hands the given names to SaveParameterNameList under the active document's full path.
        /// </summary>
        public void SaveParameterNameListForActiveDoc(List<string> newParameterInfoList)
        {
            SaveParameterNameList(newParameterInfoList, _InventorApplication.ActiveDocument.FullFileName);
        }

        /// <summary>
        /// Deletes the whole custom property set from the active document. When the set does not
        /// exist, the lookup throws and the exception is swallowed, so the call does nothing.
        /// </summary>
        public void RemoveParameterListFromInventorFile()
        {
            try
            {
                _InventorApplication.ActiveDocument.PropertySets[_RennetorParameterPropertySetName].Delete();
            }
            catch (Exception)
            {
                //ignored  
            }
        }

        /// <summary>
        /// Reads the stored names and returns them without passing them to any list method. A
        /// missing set, a missing property or a null Expression each return an empty list. The
        /// stored string is split on ",", so "d0,d1.Part1.ipt" gives two names, while an empty
        /// stored string gives a list holding one empty name.
        /// </summary>
        public List<string> GetParameterListFromInventorFile()
        {
            Property prop = null;
            PropertySet propSet = null;
            var retParamList = new List<string>();

            // Get set or nothing
            try
            {
                propSet = _InventorApplication.ActiveDocument.PropertySets[_RennetorParameterPropertySetName];
            }
            catch (Exception)
            {
                return retParamList;
            }


            // Get variables or nothing
            try
            {
                prop = propSet[_RennetorParameterPropertyName];
                if (prop.Expression == null)
                {
                    return retParamList;  
                }

            }
            catch (Exception)
            {
                return retParamList;  
            }
            
            // Store and split stored string. The "," is a forbidden character in inventor parameter names 
            // hence can it be used as a separator for the names.
            return new List<string>(prop.Expression.Split(','));
        }

        /// <summary>
        /// Performs the same read as GetParameterListFromInventorFile, but passes the names to
        /// SaveParameterNameList for the active document's path and returns nothing. In the no-data
        /// cases SaveParameterNameList is not called.
        /// </summary>
        public void LoadParameterListFromInventorFile()
        {
            Property prop = null;
            PropertySet propSet = null;
            List<string> paramList;

            // Get set or nothing
            try
            {
                propSet = _InventorApplication.ActiveDocument.PropertySets[_RennetorParameterPropertySetName];
            }
            catch (Exception)
            {
                return;
            }


            // Get variables or nothing
            try
            {
                prop = propSet[_RennetorParameterPropertyName];
                if (prop.Expression == null)
                {
                    return;  // No past session variables present
                }

            }
            catch (Exception)
            {
                return;  // No past session variables present
            }
            
            // Store and split stored string. The "," is a forbidden character in inventor parameter names 
            // hence can it be used as a separator for the names.
            paramList = new List<string>(prop.Expression.Split(','));
            SaveParameterNameList(paramList, _InventorApplication.ActiveDocument.FullFileName);

        }

        /// <summary>
        /// Stores current parameter transfer list
        /// </summary>
        public void SaveParameterListInInventorFile()
        {
            // Save parameter list, at least in session. However a property_set may have to be created and added
            PropertySet propSet = null;
            // Uses get-or-create for both the property set and the property; if a lookup fails and
            // the follow-up Add also fails, the method returns without writing. A new property
            // starts with the empty string. The final Expression is the list joined with ",", so
            // ["d0", "d1.Part1.ipt"] gives "d0,d1.Part1.ipt".
            Property prop = null;
            string parameterString = "";

            try
            {
                // Get set or nothing
                propSet = _InventorApplication.ActiveDocument.PropertySets[_RennetorParameterPropertySetName];
            }
            catch (Exception)
            {
                try
                {
                    // Nothing found, then create a new.
                    propSet = _InventorApplication.ActiveDocument.PropertySets.Add(_RennetorParameterPropertySetName);
                }
                catch (Exception)
                {
                    // Failed to retrieve or create property set.
                    return;
                }
            }
            try
            {
                // Search existing variable.
                prop = propSet[_RennetorParameterPropertyName];
            }
            catch (Exception)
            {
                try
                {
                    // No existing variable found, then create a new.
                    prop = propSet.Add(parameterString, _RennetorParameterPropertyName);
                }
                catch (Exception)
                {
                    // Failed to retrieve or create store.
                    return;
                }
            }
            if(prop == null)
            {
                // Exit method.
                return;
            }
            // The names are read with RetrieveParameterList for the active document's full path.
            List<string> parameterList = RetrieveParameterList(_InventorApplication.ActiveDocument.FullFileName);

            parameterString = String.Join(",", parameterList.ToArray());

            prop.Expression = parameterString;
        }

        /// <summary>
        /// Retrieves currently selected parameters
        /// </summary>
        /// <returns></returns>
        public List<ParameterWrapper> RetrieveParameterInfoListForCurrentDoc(String[] inNames, bool addToCurrentTransferList = true)
        {
            // Resolves the given names into value records and, when addToCurrentTransferList is
            // true, adds each resolved name that is not yet in the document's transfer list. The
            // capacity is the input length, or 0 for null input, which returns an empty list. With
            // addToCurrentTransferList false the list stays null, and the && checks below keep it
            // from being read.
            List<ParameterWrapper> retPrmLst = new List<ParameterWrapper>(inNames == null ? 0 : inNames.Length);
            List<String> currentTransferList = null;
            Inventor.DocumentsEnumerator docEnumerator = null;

            Document doc = _InventorApplication.ActiveDocument;
            if (addToCurrentTransferList)
            {
                if (_ActiveParameterListHandler == null)
                    currentTransferList = RetrieveParameterList(doc.FullFileName);
                else
                    currentTransferList = (List<string>)_RetrieveParameterListMethod.Invoke(_ActiveParameterListHandler, new object[] { doc.FullFileName });
            }
            // Only assemblies have referenced documents to search. For a part docEnumerator stays
            // null, and a suffixed name that does not match the part's own file name resolves to
            // nothing.
            if (doc.DocumentType == DocumentTypeEnum.kAssemblyDocumentObject)
            {
                docEnumerator = ((AssemblyDocument)doc).AllReferencedDocuments;
            }

            // Fetch names and values of parameters. Parameter names without document-specified extension refers
            // to the root document, otherwise it refers to one of the referenced documents.
            if (inNames != null)
            {
                ParameterWrapper parameterInfo = null;
                string strippedPrmName;
                string fileName;
                foreach (String prmName in inNames)
                {
                    // Example: "d0.Part1.ipt" splits into "d0" and "Part1.ipt"; "Length" gives
                    // "Length" and "".
                    StripOfFileName(prmName, out strippedPrmName, out fileName);
                    // A suffix equal to GetFileNameWithExtension of the active path counts as the
                    // root document, so both the bare name and the name with that suffix resolve
                    // in the active document. This comparison is case-sensitive, whereas
                    // referenced documents are matched ignoring case.
                    if ((fileName == "") || (GetFileNameWithExtension(doc.FullFileName) == fileName))
                    {
                        parameterInfo = RetrieveParameterInfo(prmName, strippedPrmName, doc);

                        if (parameterInfo != null)
                        {
                            retPrmLst.Add(parameterInfo);
                            // The full name, including its suffix, is what gets stored, so the
                            // list holds the same keys that the table uses.
                            if (addToCurrentTransferList && (!currentTransferList.Contains(prmName)))
                            {
                                if (_ActiveParameterListHandler == null)
                                    currentTransferList.Add(prmName);
                                else
                                    _AddToParameterListMethod.Invoke(_ActiveParameterListHandler, new object[] { doc.FullFileName, prmName });
                            }
                        }
                    }
                    else if ((docEnumerator != null) && (fileName != ""))
                    {
                        // A name whose file part matches no referenced document, or whose
                        // parameter is not found there, yields null and is left out of the result.
                        parameterInfo = RetrieveParameterInfoFromReferencedDocs(prmName, strippedPrmName, fileName, docEnumerator);
                        if (parameterInfo != null)
                        {
                            retPrmLst.Add(parameterInfo);
                            if (addToCurrentTransferList && (!currentTransferList.Contains(prmName)))
                                currentTransferList.Add(prmName);
                        }
                    }
                }
            }
            return retPrmLst;
        }
        
        /// <summary>
        /// Retrieves currently selected parameters
        /// </summary>
        /// <returns></returns>
        public List<ParameterWrapper> RetrieveParameterInfoListForCurrentDoc()
        {
            // Resolves every name in the current transfer list and prunes the names that no longer
            // resolve. Removal waits until after the loop, because changing a List while a foreach
            // runs over it throws InvalidOperationException. Pruning goes through the reflected
            // Remove method when an external handler is set; otherwise it removes directly from
            // the retrieved list.
            List<String> currentTransferList = null;
            Inventor.DocumentsEnumerator docEnumerator = null;
            Document doc = _InventorApplication.ActiveDocument;
            if (_ActiveParameterListHandler == null)
                currentTransferList = RetrieveParameterList(doc.FullFileName);
            else
                currentTransferList = (List<string>)_RetrieveParameterListMethod.Invoke(_ActiveParameterListHandler, new object[] { doc.FullFileName });

            // Sized for the case where every stored name resolves.
            List<ParameterWrapper> retPrmLst = new List<ParameterWrapper>(currentTransferList.Count);
            List<String> parameterNamesNotPresentInFile = new List<string>();
            String strippedPrmName;
            String fileName;

            if (doc.DocumentType == DocumentTypeEnum.kAssemblyDocumentObject)
            {
                docEnumerator = ((AssemblyDocument)doc).AllReferencedDocuments;
            }

            ParameterWrapper parameterInfo = null;
            foreach (String prmName in currentTransferList)
            {
                StripOfFileName(prmName, out strippedPrmName, out fileName);

                // Uses the same root-or-referenced split as the overload above: no suffix, or the
                // active file's own name, resolves in the active document; any other suffix is
                // searched among the referenced documents.
                if ((fileName == "") || (GetFileNameWithExtension(doc.FullFileName) == fileName))
                {
                    parameterInfo = RetrieveParameterInfo(prmName, strippedPrmName, doc);

                    if (parameterInfo != null)
                    {
                        retPrmLst.Add(parameterInfo);
                    }
                    else
                    {
                        parameterNamesNotPresentInFile.Add(prmName);
                    }
                }
                else
                {
                    if ((docEnumerator != null) && (fileName != ""))
                    {
                        parameterInfo = RetrieveParameterInfoFromReferencedDocs(prmName, strippedPrmName, fileName, docEnumerator);
                        if (parameterInfo != null)
                        {
                            retPrmLst.Add(parameterInfo);
                        }
                    }
                    if(null == parameterInfo)
                    {
                        parameterNamesNotPresentInFile.Add(prmName);
                    }
                }
            }
            if (parameterNamesNotPresentInFile.Count > 0)
            {
                foreach (string paramNameNotInFile in parameterNamesNotPresentInFile)
                {
                    if (_ActiveParameterListHandler == null)
                    {
                        currentTransferList.Remove(paramNameNotInFile);
                    }
                    else
                    {
                        _RemoveFromParameterListMethod.Invoke(_ActiveParameterListHandler, new object[] { doc.FullFileName, paramNameNotInFile });
                    }
                }
            }
            return retPrmLst;
        }

        /// <summary>
        /// Strips a regular parameter name of any file extension and returns the result.
        /// </summary>
        /// <param name="parameterName">The parameter name containing file extension.</param>
        /// <param name="strippedName">Parameter name without file extension.</param>
        /// <param name="parameterFileName">The file extension of the parameter excluding ".".</param>
        private void StripOfFileName(string parameterName, out string strippedName, out string parameterFileName)
        {
            // Splits at the first ".", so the name part never holds a dot while the file part
            // keeps all later dots: "d0.Sub.Part1.ipt" gives "d0" and "Sub.Part1.ipt". A name with
            // no dot comes back unchanged with an empty file part.
            parameterFileName = "";
            strippedName = parameterName;
            int delimiterIdx = parameterName.IndexOf(".");

            if (delimiterIdx != -1)
            {
                parameterFileName = parameterName.Substring(delimiterIdx + 1);
                strippedName = parameterName.Substring(0, delimiterIdx);
            }
        }

        /// <summary>
        /// Maps three Inventor unit names to shorter symbols: "micron" → "um", "nauticalMile" →
        /// "nmi", "microin" → "uin". Any other unit string, including compound ones, is returned
        /// unchanged.
        /// </summary>
        private string TranslateToRennetorUnitStr(string inventorUnitString)
        {
            // Translate the most common inventor units names to the rennetor counterpart.

            // more unit conversion can be found in
            // http://download.autodesk.com/us/inventor/2013/iprogrammingreference/IADocs/html/E8C4EC8C.htm

            if (inventorUnitString == "micron")
            {
                return "um";
            }
            else if (inventorUnitString == "nauticalMile")
            {
                return "nmi";
            }
            else if (inventorUnitString == "microin")
            {
                return "uin";
            }
            return inventorUnitString;
        }
        
        /// <summary>
        /// Looks up the stripped name among model parameters first and then among user parameters.
        /// A failed lookup throws into the empty catch, so the next source is tried, and null is
        /// returned when neither has the name. The value is the precise string cut at its first
        /// space with commas turned into periods, so "12,5 mm" gives "12.5". Unlike GetValueString,
        /// it skips CreateValueString and ignores _DecimalSeparator. The record keeps the full,
        /// suffixed name so it matches the transfer list.
        /// </summary>
        private ParameterWrapper RetrieveParameterInfo(string fullParameterName, string strippedParameterName, Document doc)
        {
            Parameters documentParameters = null;
            
            if (doc.DocumentType == DocumentTypeEnum.kPartDocumentObject)
            {
                documentParameters = ((PartDocument)doc).ComponentDefinition.Parameters;
            }
            else if (doc.DocumentType == DocumentTypeEnum.kAssemblyDocumentObject)
            {
                documentParameters = ((AssemblyDocument)doc).ComponentDefinition.Parameters;
            }
            else
            {
                // Enlisted doc is not a inventor document ad hence has no parameters.
                return null;
            }
            
            string strValue;

            try
            {
                // Try to retrieve value from model parameters.
                ModelParameter modelParameter = documentParameters.ModelParameters[strippedParameterName];
                strValue = doc.UnitsOfMeasure.GetPreciseStringFromValue(modelParameter._Value, modelParameter.Units);
                RemoveUnitsFromString(ref strValue);
                // RENNETOR prefers decimal separator as "." hence must be replaced.
                strValue = strValue.Replace(",", ".");
                
                return new ParameterWrapper(fullParameterName, strValue, TranslateToRennetorUnitStr(modelParameter.Units));
            }
            catch (Exception)
            {
                //ignored  
            }
            try
            {
                UserParameter userParam = documentParameters.UserParameters[strippedParameterName];
                strValue = doc.UnitsOfMeasure.GetPreciseStringFromValue(userParam._Value, userParam.Units);
                RemoveUnitsFromString(ref strValue);
                // RENNETOR prefers decimal separator as "." hence must be replaced.
                strValue = strValue.Replace(",", ".");
                
                return new ParameterWrapper(fullParameterName, strValue, TranslateToRennetorUnitStr(userParam.Units));
            }
            catch (Exception)
            {
                //ignored
            }
            return null;
        }

        /// <summary>
        /// Tries to find parameter with name from referenced docs.
        /// </summary>
        /// <param name="fullParameterName">The paramter name as it was stored in the table i.e including cad file extension.</param>
        /// <param name="cadFileName">The file name and extension that identifies the document parameter.</param>
        /// <param name="referencedDocs">The documentsenumerator that contains the referenced documents.</param>
        /// <returns></returns>
        private ParameterWrapper RetrieveParameterInfoFromReferencedDocs(String fullParameterName, String strippedParameterName, String cadFileName, Inventor.DocumentsEnumerator referencedDocs)
        {
            // Returns the parameter from the first referenced document whose file name equals
            // cadFileName ignoring case, so "part1.IPT" matches "Part1.ipt". If two referenced
            // files in different folders share a name, only the first one enumerated is searched.
            foreach (Document doc in referencedDocs)
            {
                String refDocFileName = GetFileNameWithExtension(doc.FullFileName);
                if (refDocFileName.Equals(cadFileName, StringComparison.OrdinalIgnoreCase))
                {
                    return RetrieveParameterInfo(fullParameterName, strippedParameterName, doc);
                }
            }
            return null;
        }


        /// <summary>
        /// Accepts any object that has public methods named RetrieveParameterList,
        /// AddToParameterList and RemoveFromParameterList, found by name through reflection. A null
        /// argument is ignored and leaves any earlier handler in place. If any of the three methods
        /// is missing, the handler is cleared and the list calls fall back to this instance.
        /// Type.GetMethod(string) throws AmbiguousMatchException when a name is overloaded, so each
        /// of these methods must have a single public overload.
        /// </summary>
        public void SetActiveParameterListHandler(object activeParameterListHandler)
        {
            if (activeParameterListHandler == null)
            {

                return;
            }
            _ActiveParameterListHandler = activeParameterListHandler;
            Type parameterListHandlerType = activeParameterListHandler.GetType();
            _RetrieveParameterListMethod = parameterListHandlerType.GetMethod("RetrieveParameterList");
            _AddToParameterListMethod = parameterListHandlerType.GetMethod("AddToParameterList");
            _RemoveFromParameterListMethod = parameterListHandlerType.GetMethod("RemoveFromParameterList");
            if ((_RetrieveParameterListMethod == null) || (_AddToParameterListMethod == null) || _RemoveFromParameterListMethod == null)
            {
                _ActiveParameterListHandler = null;
            }
        }

        /// <summary>
        /// Returns this same instance typed as object; because the class implements
        /// IParameterListHandler, the cast never yields null.
        /// </summary>
        public Object GetParameterListHandler()
        {
            return (this as IParameterListHandler);
        }

        /// <summary>
        /// The per-key record in the PopulateTable dictionary. It is a reference type, so the row
        /// builders can update Idx through a looked-up instance without writing it back.
        /// FeatureName is "" for parameters that no feature, sketch, constraint, iMate or pattern
        /// uses, and Idx is 0 until a row is added.
        /// </summary>
        class ParamInfo
        {
            string _featureName;
            public string FeatureName { get { return _featureName; } set { _featureName = value; } }
            int _idx;
            public int Idx { get { return _idx; } set { _idx = value; } }

            public ParamInfo(string featureName, int idx)
            {
                _featureName = featureName;
                _idx = idx;
            }
        }
        #endregion
        #endregion

    }
}
