/*
 * Connects an outside caller to a running Solid Edge session. It reads and writes document
 * variables, exports visible bodies as Parasolid files with association records, reports document
 * units, and opens, saves and closes documents. Most public overrides first check the active
 * document, switch off Interactive while they work, and report failure through _lastError,
 * _lastErrorDetails or _lastWarnings while returning 0 or null. On export, exportModel2 loads an
 * association map, swaps the Parasolid INI options, and gathers visible bodies by document type.
 * Each body passes through UpdateAssocBody, which fills a shared StringBuilder, and then
 * SaveGeomAndTextFile, which writes the .x_t and .txt files and empties that builder.
 * ParameterHandler must be assigned before the parameter methods run, and setAssocFlags decides
 * which entity kinds get association records.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using SolidEdgeFramework;
using SolidEdgeGeometry;
using SolidEdgeFrameworkSupport;
using RevisionManager;
using Rennetor.Bidirectional.Base;
using Rennetor.SolidEdgeAddIn.Common;
using System.Globalization;
using Rennetor.SolidEdgeAddIn.CADParameters;
using System.Threading;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Rennetor.Bidirectional.CADId;

namespace Rennetor.SolidEdgeAddIn
{
    using SEInstallDataLib;
    using SolidEdgeAssembly;
    using SolidEdgePart;

public partial class BidirectionalHandler : BidirectionalBase
{
    /// <summary>
    /// The same delay is used before and after each Revision Manager or document open, save and
    /// close call in openModel, saveModel and close.
    /// </summary>
    const int _SleepTime = 250; // Sleep time in ms after communication with external software like Revision Manager.
    /// <summary>
    /// Solid Edge application passed to the constructor. Every method reaches the active document,
    /// the Documents collection and the Interactive and ScreenUpdating switches through this
    /// object.
    /// </summary>
    readonly SolidEdgeFramework.Application _Application;
    /// <summary>
    /// Invariant-culture format, so the rotation part of the transform string always uses '.' as
    /// decimal separator whatever the user's regional settings are.
    /// </summary>
    readonly NumberFormatInfo _NumberFormat = CultureInfo.InvariantCulture.NumberFormat;
    /// <summary>
    /// Full path of the INI file that holds Solid Edge's Parasolid export options. It is set once
    /// in the constructor and read and written by SetParasolidExportOptions.
    /// </summary>
    string _ParasolidExportIniFilePath;
    /// <summary>
    /// Must be assigned by the owner before setEquations or getParameterInfo is called, because
    /// both use it without a null check.
    /// </summary>
    public CADParameters.SEParameterHandler ParameterHandler { get; set; }
    /// <summary>
    /// Path quoted in the _lastErrorDetails text so the user knows where the stack trace was
    /// logged.
    /// </summary>
    string _logOutputFolder = "";

    /// <summary>
    /// Format pattern that, after string.Format, becomes a regex matching a quoted name followed by
    /// '='. For example, with {0} = d1 it matches "d1"=.
    /// </summary>
    const string nameMatchString  = "\\\"{0}\\\"=";
    /// <summary>
    /// The lookbehind requires a preceding quote and '=' without consuming them, so for the text
    /// "d1"=25 the match is just 25 up to the end of the input.
    /// </summary>
    const string valueMatchString = "(?<=\\\"=).+\\Z"; //zero with length asserting search

    // Options
    bool _AssocFlagVertices = true;
    /// <summary>
    /// Edge association records are written only while this is true. It defaults to on, like the
    /// vertex and face flags.
    /// </summary>
    bool _AssocFlagEdges    = true;
    /// <summary>
    /// Face association records are written only while this is true. setAssocFlags maps bit 4 to
    /// this flag.
    /// </summary>
    bool _AssocFlagFaces    = true;

    #region Constructors

    /// <summary>
    /// Default constructor intializes pertinent members.
    /// </summary>
    public BidirectionalHandler(SolidEdgeFramework.Application application)
    {
        // The same path is quoted in every "StackTrace has been saved to" message built by the
        // public methods.
        _logOutputFolder = "C:\\RennetorTemp\\llse.log";
        // Get Parasolid options file
        SEInstallData seInstallData = new SEInstallDataLib.SEInstallData();
        // The INI path is the Solid Edge install folder plus the file name. If the installed path
        // lacks a trailing separator, the added backslash supplies one.
        _ParasolidExportIniFilePath = seInstallData.GetInstalledPath() + "\\PSXMT.INI";
        // The install-data object is used only to get this path, so its reference is dropped right
        // away.
        seInstallData = null;

        // Set Solid Edge Application
        this._Application = application;
    }
    #endregion Constructors

    /// <summary>
    /// Decodes a bit mask into the three association flags: bit 1 is vertices, bit 2 edges, bit 4
    /// faces. For example, 5 (binary 101) turns on vertices and faces and turns off edges, and 0
    /// turns all three off. Bits above 4 are ignored.
    /// </summary>
    public override void setAssocFlags(int assocFlags)
    {
        // Only bitwise tests run here. The catch gives the same error reporting as the other
        // public methods.
        try
        {
            _AssocFlagVertices = ((assocFlags & 1) > 0);
            _AssocFlagEdges = ((assocFlags & 2) > 0);
            _AssocFlagFaces = ((assocFlags & 4) > 0);
        }
        catch (Exception ex)
        {
            DebugMsgOutputer.writeExceptionToFile(ex);
            DebugMsgOutputer.writeExceptionToLogFile(ex);
            _lastError = "Internal_error";
            // The two trailing NUL characters follow the pattern every detail and warning string
            // in this class uses.
            _lastErrorDetails = "An Exception occured in the LiveLink, the StackTrace has been saved to: " + _logOutputFolder + '\0' + '\0';
        }
    }

    /// <summary>
    /// Writes nEquations name/value pairs into the active document's variables. It is
    /// all-or-nothing: if any name cannot be found, no value is written and the missing names go to
    /// _lastWarnings. It returns 0 when there is no document, the user is editing in place, or an
    /// exception occurs, and 1 otherwise, including when names were unmatched. Afterwards the
    /// document is recomputed or updated for part, assembly and sheet metal types.
    /// </summary>
    public override int setEquations(int nEquations, string[] names, string[] values)
    {
        // Assigned inside the first try. Every path through that block either sets it or returns,
        // so the second block can use it.
        SolidEdgeDocument activeDocument;
        // Stays 0 on the early exits of the validation block.
        int ret = 0;
        try
        {
            // Check if there is a document open in Solid Edge
            activeDocument = (SolidEdgeDocument)(_Application.ActiveDocument);
            // Solid Edge has no document to edit, so the method returns 0 without touching
            // Interactive.
            if (activeDocument == null)
            {
                _lastError = "No_document_open_in_Solid_Edge";
                return ret;
            }
            else
            {
                // An in-place activated document means the user is editing a part inside an
                // assembly, where variables would go to the wrong document. The caller must return
                // to the top level first.
                if (activeDocument.InPlaceActivated)
                {
                    _lastError = "You_are_in_edit_mode_Please_switch_to_top-level_document";
                    return ret;
                }
            }
        }
        catch (Exception ex)
        {
            DebugMsgOutputer.writeExceptionToLogFile(ex);
            _lastError = "Internal_error";
            _lastErrorDetails = "An Exception occured in the LiveLink, the StackTrace has been saved to: " + _logOutputFolder + '\0' + '\0';
            // Interactive has not been changed yet on this path, so it does not need restoring.
            return ret;
        }

        try
        {
            // With zero equations nothing is matched or written, but the document is still
            // recomputed below and the method returns 1.
            if (nEquations > 0)
            {
                // Interactive stays false until every exit path below sets it back to true,
                // including the catch.
                _Application.Interactive = false;

                // One wrapper per input pair, in input order. Matched marks those already found in
                // the active document, so the second loop only searches occurrences for the rest.
                List<ParameterWrapper> parameterBuffer = new List<ParameterWrapper>();

                VariableList variableList = null;
                Variables variables = (Variables)(activeDocument.Variables);

                // Retrieve document name to be able to strip of filename if it exists
                string activeDocFileName = activeDocument.Name;

                // Variables found in the active document, with their new values. They are held
                // back until every name is known to exist.
                List<MatchedParameterInfo> matchedParameters = new List<MatchedParameterInfo>();
                for (int i = 0; i < nEquations; i++)
                {
                    // Quotes are stripped from the name. If ParameterHandler.StripOfFileName
                    // yields a file part equal to the active document's name (case-insensitive),
                    // that prefix is dropped so the bare variable name is searched.
                    string name = Regex.Replace(names[i], "\"", "");
                    string tmpName, filename;
                    ParameterHandler.StripOfFileName(name, out tmpName, out filename);
                    if (filename != "" && filename.Equals(activeDocFileName, StringComparison.OrdinalIgnoreCase))
                        name = tmpName;

                    // Quotes are removed and '.' is turned into the current culture's decimal
                    // separator. For example, "12.5" becomes 12,5 under a culture that uses a
                    // comma, because SetParameterValue later parses it in that culture.
                    string value = Regex.Replace(values[i], "\"", "");
                    value = value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

                    ParameterWrapper parameterWrapper = new ParameterWrapper(name, value);

                    // Searches the document's variables by name. When several match, only the
                    // first item (index 1, the COM collection being one-based) is used.
                    variableList = (VariableList)variables.Query(name, null, null, true);
                    if (variableList.Count > 0)
                    {
                        matchedParameters.Add(new MatchedParameterInfo(variableList.Item(1), value));
                        parameterWrapper.Matched = true;
                    }
                    parameterBuffer.Add(parameterWrapper);
                }

                // unmatchedParamsFound flips on the first missing name, which switches the warning
                // text from the leading sentence to comma-separated additions.
                bool unmatchedParamsFound = false;
                bool matchedInOccurrence = false;
                // Four lists stay null until the first unmatched name in an assembly needs them.
                // Then they are built once and reused for every later unmatched name.
                List<SolidEdgeDocument> occurrenceDocumentList = null;
                // parametersMatchedInOccurrences, valueList and unitsOfMeasureList are parallel.
                // MatchParameterInOccurrences appends to all three together, so index i refers to
                // the same variable, value and unit system.
                List<object> parametersMatchedInOccurrences    = null;
                List<string> valueList                         = null;
                List<SolidEdgeFramework.UnitsOfMeasure> unitsOfMeasureList = null;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                foreach (ParameterWrapper parameterWrapper in parameterBuffer)
                {
                    if (!parameterWrapper.Matched)
                    {
                        matchedInOccurrence = false;

                        // Apart from active document, also check in occurrences in an assembly
                        if (activeDocument.Type == SolidEdgeFramework.DocumentTypeConstants.igAssemblyDocument)
                        {
                            // The occurrence tree is walked only once, on the first name that is
                            // missing in an assembly, since walking it is costly and the result
                            // does not change during the call.
                            if (occurrenceDocumentList == null)
                            {
                                AssemblyDocument assemblyDocument = (AssemblyDocument)activeDocument;
                                occurrenceDocumentList = new List<SolidEdgeDocument>();
                                unitsOfMeasureList     = new List<SolidEdgeFramework.UnitsOfMeasure>();
                                parametersMatchedInOccurrences = new List<object>();
                                valueList              = new List<string>();
                                RetrieveOccurrenceDocuments(assemblyDocument.Occurrences, ref occurrenceDocumentList);
                            }
                            matchedInOccurrence = MatchParameterInOccurrences(parameterWrapper, occurrenceDocumentList, ref parametersMatchedInOccurrences, ref valueList, ref unitsOfMeasureList);
                        }

                        // Names not found in the active document (and, for assemblies, not in any
                        // occurrence document) are listed. For example, missing names a and b give
                        // "...X#a, b".
                        if (!matchedInOccurrence)
                        {
                            if (!unmatchedParamsFound)
                            {
                                sb.Append(String.Format("The_following_parameters_were_not_found_in_Solid_Edge_X#{0}", parameterWrapper.Name));
                                unmatchedParamsFound = true;
                                ret = 1;
                            }
                            else
                            {
                                sb.Append(String.Format(", {0}", parameterWrapper.Name));
                            }
                        }
                    }
                }

                // The warning text is always overwritten here. When everything matched it holds
                // only the two NUL characters.
                _lastWarnings = sb.ToString() + '\0' + '\0';
                // Returning before any SetParameterValue call keeps the model unchanged when even
                // one name is missing.
                if (unmatchedParamsFound)
                {
                    _Application.Interactive = true;
                    return 1;
                }

                // Values for the active document are written with that document's units.
                // Occurrence values below are written with the units of the document they were
                // found in.
                foreach (MatchedParameterInfo mpi in matchedParameters)
                {
                    ParameterHandler.SetParameterValue(mpi.Parameter, mpi.Value, activeDocument.UnitsOfMeasure);
                }

                if (parametersMatchedInOccurrences != null)
                {
                    int nParams = parametersMatchedInOccurrences.Count;
                    for (int i = 0; i < nParams; i++)
                    {
                        // The three lists are read at the same index, which is valid because
                        // MatchParameterInOccurrences appends one entry to each per match.
                        ParameterHandler.SetParameterValue(parametersMatchedInOccurrences[i], valueList[i], unitsOfMeasureList[i]);
                    }
                }
            }
            // Update the document
            if (activeDocument.Type == SolidEdgeFramework.DocumentTypeConstants.igPartDocument)
            {
                // Part and sheet metal documents use Recompute and assemblies use UpdateAll, so
                // the new variable values reach the geometry. Other document types are left as
                // they are.
                PartDocument partDocument = (PartDocument)activeDocument;
                partDocument.Recompute();
            }
            else if (activeDocument.Type == SolidEdgeFramework.DocumentTypeConstants.igAssemblyDocument)
            {
                AssemblyDocument assemblyDocument = (AssemblyDocument)activeDocument;
                assemblyDocument.UpdateAll();
            }
            else if (activeDocument.Type == SolidEdgeFramework.DocumentTypeConstants.igSheetMetalDocument)
            {
                SolidEdgePart.SheetMetalDocument sheetMetalDocument = (SheetMetalDocument)activeDocument;
                sheetMetalDocument.Recompute();
            }

            // Reached only when every name matched, or when nEquations was 0.
            ret = 1;
        }
        catch (Exception ex)
        {
            DebugMsgOutputer.writeExceptionToLogFile(ex);
            DebugMsgOutputer.writeExceptionToFile(ex);
            _lastError = "Internal_error";
            _lastErrorDetails = "An Exception occured in the LiveLink, the StackTrace has been saved to: " + _logOutputFolder + '\0' + '\0';
            // Interactive is restored before returning so a failure does not leave Solid Edge
            // blocking user input.
            _Application.Interactive = true;
            return 0;
        }

        _Application.Interactive = true;
        return ret;
    }

    /// <summary>
    /// Set value of parameter if it is found in an occurence in an assembly. Starts by finding the SolidEdgeDocument of the occurrence and then match it in the occurence document.
    /// </summary>
    bool MatchParameterInOccurrences(ParameterWrapper parameterWrapper, List<SolidEdgeDocument> occurrenceDocumentList, ref List<object> parametersMatchedInOccurrences, ref List<string> valueList, ref List<SolidEdgeFramework.UnitsOfMeasure> unitsOfMeasureList)
    {
        // Parameter name entered as occurrenceName>parameter name

        string parameterName, occurrenceName;
        // Splits the incoming name into a variable name and an occurrence part with
        // ParameterHandler.StripOfFileName. The occurrence part is compared with each occurrence
        // document's Name, so it must be the document's file name, case-insensitive. A name with
        // no occurrence part is never looked up in occurrences.
        ParameterHandler.StripOfFileName(parameterWrapper.Name, out parameterName, out occurrenceName);
        // An empty occurrence part means the name was a plain variable name, and that name has
        // already failed in the active document.
        if (occurrenceName == "")
            return false;

        VariableList variableList;
        foreach (SolidEdgeDocument document in occurrenceDocumentList)
        {
            // occurrenceDocumentList has one entry per occurrence, so a document placed several
            // times appears several times. The first entry that holds the variable wins and the
            // loop stops there.
            if (occurrenceName.Equals(document.Name, StringComparison.OrdinalIgnoreCase))
            {
                Variables variables = (Variables)document.Variables;
                variableList = (VariableList)variables.Query(parameterName, null, null, true);
                if (variableList.Count > 0)
                {
                    // The first matching variable from the one-based collection is recorded
                    // together with the value and that document's units.
                    parametersMatchedInOccurrences.Add(variableList.Item(1));
                    valueList.Add(parameterWrapper.Value);
                    unitsOfMeasureList.Add(document.UnitsOfMeasure);
                    return true;
                }
            }
        }
        // Either no occurrence document had that name, or none held the variable.
        return false;
    }

    /// <summary>
    /// Returns parameters as a flat list of triples in the order name, unit, value. For example,
    /// two parameters give six strings. A null inNames asks for every parameter of the current
    /// document, otherwise only the named ones. It returns null when there is no active document or
    /// an exception occurs, and an empty list when nothing was found.
    /// </summary>
    public override List<string> getParameterInfo(string[] inNames, ref string warning)
    {
        List<string> ret = new List<string>();

        SolidEdgeDocument activeDocument;
        try
        {
            // Reading ActiveDocument can throw when no document is open, so both that throw and a
            // null result give the same "no document" error.
            activeDocument = (SolidEdgeDocument)(_Application.ActiveDocument);
            if (activeDocument == null)
            {
                _lastError = "No_document_open_in_Solid_Edge";
                return null;
            }
        }
        catch (Exception)
        {
            _lastError = "No_document_open_in_Solid_Edge";
            return null;
        }

        // ParameterHandler is re-initialised on every call before any lookup, so the lists below
        // reflect the document as it is now.
        ParameterHandler.Initialize();

        List<CADParameterHandler.ParameterWrapper> parameterWrapperList;
        if (inNames == null)
        {
            parameterWrapperList = ParameterHandler.RetrieveParameterInfoListForCurrentDoc();
        }
        else
        {
            // The second argument is passed as true to ParameterHandler when names are given.
            parameterWrapperList = ParameterHandler.RetrieveParameterInfoListForCurrentDoc(inNames, true);
        }

        // Interactive is switched off only for the loop that copies results, and it is restored on
        // both the normal and the exception path.
        _Application.Interactive = false;
        try
        {
            if (parameterWrapperList.Count != 0)
            {
                foreach (CADParameterHandler.ParameterWrapper parameterWrapper in parameterWrapperList)
                {
                    ret.Add(parameterWrapper.Name);
                    ret.Add(parameterWrapper.Unit);
                    ret.Add(parameterWrapper.Value);
                }
            }
        }
        catch (Exception ex)
        {
            // The false argument is passed to writeExceptionToFile here, unlike the other handlers
            // in this class, which use the one-argument form.
            DebugMsgOutputer.writeExceptionToFile(ex, false);
            DebugMsgOutputer.writeExceptionToLogFile(ex);
            _lastError = "Internal_error";
            _lastErrorDetails = "An Exception occured in the LiveLink, the StackTrace has been saved to: " + _logOutputFolder + '\0' + '\0';
            _Application.Interactive = true;
            return null;
        }
        _Application.Interactive = true;

        return ret;
    }

    /// <summary>
    /// Export model and promote entities with an Associative ID written in a supplied file, e.g. data/tmp-new.asm/cadIdentifiers-new.txt.
    /// </summary>
    public override List<string> exportModel2(string assocFilename)
    {
        // Holds the pairs of .x_t and .txt paths produced for each exported body. Callers get null
        // on an exception and a possibly empty list when no geometry was found.
        List<string> filenames = null;
        SolidEdgeDocument activeDocument;
        try
        {
            // Check if there is a document open in Solid Edge
            activeDocument = (SolidEdgeDocument)(_Application.ActiveDocument);
            // The same top-level checks as setEquations. Exporting while editing in place would
            // read the wrong document's bodies.
            if (activeDocument == null)
            {
                _lastError = "No_document_open_in_Solid_Edge";
                return null;
            }
            else
            {
                if (activeDocument.InPlaceActivated)
                {
                    _lastError = "You_are_in_edit_mode_Please_switch_to_top-level_document";
                    return null;
                }
            }
        }
        catch (Exception ex)
        {
            DebugMsgOutputer.writeExceptionToLogFile(ex);
            _lastError = "Internal_error";
            _lastErrorDetails = "An Exception occured in the LiveLink, the StackTrace has been saved to: " + _logOutputFolder + '\0' + '\0';
            return null;
        }

        // Holds the user's original INI option values between the first SetParasolidExportOptions
        // call (save and override) and the second (restore). Every exit path after the first call
        // restores them.
        ParasolidExportOptions parasolidExportOptions = new ParasolidExportOptions();

        try
        {
            DateTime startTime = DateTime.Now;

            filenames = new List<string>();
            // Shared buffer for association records. UpdateAssocBody appends one body's entities
            // and SaveGeomAndTextFile writes and empties it, so the pair must run in that order
            // for each body.
            StringBuilder strGeomAssocEntities = new StringBuilder(600);
            int nEntity = 0;   // return number of structures found

            // Interaction and screen updates are switched off for the whole export. Both are
            // switched back on at every return below.
            _Application.Interactive = false;
            _Application.ScreenUpdating = false;

            AssocGlobalMap assocGlobalMap = AssocHelper.GetAssocMap(assocFilename);
            // An empty map from the file means this is the first export for it. Body maps are then
            // created rather than looked up, and entities get fresh IDs.
            bool initialize = assocGlobalMap.IsEmpty();

            #region Export all bodies of Solid Edge Document
            // Set parasolid export options
            SetParasolidExportOptions(ref parasolidExportOptions, false);

            // Only part, sheet metal and assembly types, in both ordinary and synchronous forms,
            // are handled. Any other type exports nothing, sets no error, and still stores the map
            // and returns an empty list.
            switch (activeDocument.Type)
            {
                case DocumentTypeConstants.igPartDocument:
                case DocumentTypeConstants.igSyncPartDocument:
                {
                    // Parts export each visible model and construction body. No occurrence ID or
                    // transform is passed because the part is the top-level document.
                    nEntity = UpdateAndExportAssocPart(activeDocument, null, assocGlobalMap, null, null, strGeomAssocEntities, initialize, ref filenames);
                    if (nEntity == 0)
                    {
                        // A document with no visible body is reported as an error, but the list
                        // returned is empty rather than null, and the INI options are restored
                        // first.
                        _lastError = "The_Solid_Edge_document_contains_no_geometry";
                        _Application.Interactive = true;
                        _Application.ScreenUpdating = true;
                        SetParasolidExportOptions(ref parasolidExportOptions, true);
                        return filenames;
                    }
                    break;
                }
                case DocumentTypeConstants.igAssemblyDocument:
                case DocumentTypeConstants.igSyncAssemblyDocument:
                {
                    AssemblyDocument assyDoc = (AssemblyDocument)activeDocument;

                    // Set once everything has been hidden, so hiding happens at most once and
                    // visibility is restored at the end only when it was changed.
                    bool temporaryVisibilityChanged = false;
                    List<SolidEdgeAssembly.Occurrence> visibleComponents;
                    List<SolidEdgeAssembly.SubOccurrence> visibleSubComponents;
                    List<SolidEdgeAssembly.AssemblyBody> visibleAssyBodies;
                    List<SolidEdgeAssembly.SubassemblyBody> visibleSubAssyBodies;

                    // Get all the visible occurrences and bodies of the assembly document
                    GetVisibleOccurrencesAndAssyBodies(assyDoc, out visibleComponents, out visibleSubComponents, out visibleAssyBodies, out visibleSubAssyBodies);

                    // Export assembly bodies
                    if (visibleAssyBodies.Count > 0)
                    {
                        // Assembly bodies are exported by saving a copy of the whole assembly, so
                        // all occurrences and bodies are hidden first. Each body is then made
                        // visible alone, which yields one body per file.
                        assyDoc.Activate();
                        // Hide occurrences and assemblybodies
                        SetOccurrenceVisibility(visibleComponents, visibleSubComponents, false);
                        SetAssemblyBodyVisibility(visibleAssyBodies, visibleSubAssyBodies, false);
                        temporaryVisibilityChanged = true;

                        // Export visible body
                        foreach (SolidEdgeAssembly.AssemblyBody assyBody in visibleAssyBodies)
                        {
                            UpdateAndExportAssocAssemblyBody(assyBody, assocGlobalMap, strGeomAssocEntities, initialize, ref filenames);
                            // Each assembly body counts as one entity, so an assembly holding only
                            // such bodies does not get the "no geometry" error.
                            nEntity++;
                        }
                    }

                    // Export subassembly bodies
                    if (visibleSubAssyBodies.Count > 0)
                    {
                        assyDoc.Activate();
                        // Hiding is skipped if the assembly-body step above already did it.
                        if (!temporaryVisibilityChanged)
                        {
                            // Hide occurrences and assemblybodies
                            SetOccurrenceVisibility(visibleComponents, visibleSubComponents, false);
                            SetAssemblyBodyVisibility(visibleAssyBodies, visibleSubAssyBodies, false);
                            temporaryVisibilityChanged = true;
                        }

                        // Export visible body
                        foreach (SolidEdgeAssembly.SubassemblyBody subAssyBody in visibleSubAssyBodies)
                        {
                            UpdateAndExportAssocAssemblyBody(subAssyBody, assocGlobalMap, strGeomAssocEntities, initialize, ref filenames);
                            nEntity++;
                        }
                    }

                    // Activate correct assembly document, export visible occurrences and the representation
                    foreach (SolidEdgeAssembly.Occurrence visibleOccurrence in visibleComponents)
                    {
                        // Everything is hidden only when an occurrence carries a body override.
                        // Other occurrences are exported while the others stay visible.
                        if (visibleOccurrence.HasBodyOverride && !temporaryVisibilityChanged)
                        {
                            // Hide occurrences and assemblybodies
                            SetOccurrenceVisibility(visibleComponents, visibleSubComponents, false);
                            SetAssemblyBodyVisibility(visibleAssyBodies, visibleSubAssyBodies, false);
                            temporaryVisibilityChanged = true;
                        }
                        // Adds the number of bodies the occurrence export reports. For example, 2
                        // assembly bodies plus occurrences returning 3 and 0 gives nEntity = 5.
                        nEntity = nEntity + UpdateAndExportAssocOccurrence(visibleOccurrence, assocGlobalMap, strGeomAssocEntities, initialize, ref filenames);
                    }
                    foreach (SolidEdgeAssembly.SubOccurrence visibleSubOccurrence in visibleSubComponents)
                    {
                        if ((visibleSubOccurrence.HasBodyOverride) && (!temporaryVisibilityChanged))
                        {
                            // Hide occurrences and assemblybodies
                            SetOccurrenceVisibility(visibleComponents, visibleSubComponents, false);
                            SetAssemblyBodyVisibility(visibleAssyBodies, visibleSubAssyBodies, false);
                            temporaryVisibilityChanged = true;
                        }
                        nEntity = nEntity + UpdateAndExportAssocSubOccurrence(visibleSubOccurrence, assocGlobalMap, strGeomAssocEntities, initialize, ref filenames);
                    }

                    // Reset visibility
                    if (temporaryVisibilityChanged)
                    {
                        SetOccurrenceVisibility(visibleComponents, visibleSubComponents, true);
                        SetAssemblyBodyVisibility(visibleAssyBodies, visibleSubAssyBodies, true);
                    }

                    // Counts every assembly body, subassembly body and occurrence body. A total of
                    // zero is reported as empty geometry after visibility has been restored.
                    if (nEntity == 0)
                    {
                        _lastError = "The_Solid_Edge_document_contains_no_geometry";
                        _Application.Interactive = true;
                        _Application.ScreenUpdating = true;
                        SetParasolidExportOptions(ref parasolidExportOptions, true);
                        return filenames;
                    }
                    break;
                }
                case DocumentTypeConstants.igSheetMetalDocument:
                case DocumentTypeConstants.igSyncSheetMetalDocument:
                {
                    // Sheet metal is handled the same way as a part. UpdateAndExportAssocPart
                    // reads its models and constructions through the SheetMetalDocument interface.
                    nEntity = UpdateAndExportAssocPart(activeDocument, null, assocGlobalMap, null, null,strGeomAssocEntities, initialize, ref filenames);
                    if (nEntity == 0)
                    {
                        _lastError = "The_Solid_Edge_document_contains_no_geometry";
                        _Application.Interactive = true;
                        _Application.ScreenUpdating = true;
                        SetParasolidExportOptions(ref parasolidExportOptions, true);
                        return filenames;
                    }
                    break;
                }
            }
            // Reset Solid Edge post processing options
            SetParasolidExportOptions(ref parasolidExportOptions, true);

            // Store the assoc data to file
            AssocHelper.StoreAssocMap(assocFilename, assocGlobalMap);
            #endregion Export all bodies of Solid Edge Document

            // Save total model execution time
            if (Directory.Exists(debugFolder))
                SaveExportModelExecutionTime(startTime);

            base.CopyToDebugDir(filenames);
        }
        catch (Exception ex)
        {
            // Stack traces go to both debug outputs before the generic error strings are set.
            DebugMsgOutputer.writeExceptionToFile(ex);
            DebugMsgOutputer.writeExceptionToLogFile(ex);
            _lastError = "Internal_error";
            _lastErrorDetails = "An Exception occured in the LiveLink, the StackTrace has been saved to: " + _logOutputFolder + '\0' + '\0';
            _Application.Interactive = true;
            _Application.ScreenUpdating = true;
            // The inner try keeps a failing INI restore from replacing the original exception's
            // outcome, so the method still returns null.
            try { SetParasolidExportOptions(ref parasolidExportOptions, true); } catch (Exception) { }
            return null;
        }

        _Application.Interactive = true;
        _Application.ScreenUpdating = true;
        return filenames;
    }

    /// <summary>
    /// Ignores needAllBodies and runs the same export as exportModel2 with the given file.
    /// </summary>
    public override List<string> exportModel3(string cadIdsFile, int needAllBodies)
    {
        return exportModel2(cadIdsFile);
    }

    /// <summary>
    /// Appends one block to a timing file in the debug folder: the active document's full path,
    /// then the elapsed time since startTime as a TimeSpan and as total hours, minutes, seconds and
    /// milliseconds. For example, 1.5 s shows as 1500 in the milliseconds line.
    /// </summary>
    void SaveExportModelExecutionTime(DateTime startTime)
    {
        TextWriter writeFile = new StreamWriter(debugFolder + "\\SE_exportmodel_times.txt", true);
        writeFile.WriteLine("-----------------------------");
        writeFile.WriteLine("File: " + ((SolidEdgeDocument)_Application.ActiveDocument).FullName);
        DateTime endTime = DateTime.Now;
        TimeSpan diff = endTime - startTime;
        writeFile.WriteLine("Elapsed: {0}", diff);
        writeFile.WriteLine("in hours       :" + diff.TotalHours);
        writeFile.WriteLine("in minutes     :" + diff.TotalMinutes);
        writeFile.WriteLine("in seconds     :" + diff.TotalSeconds);
        writeFile.WriteLine("in milliseconds:" + diff.TotalMilliseconds);
        writeFile.Close();
    }

    /// <summary>
    /// Holds the five INI values read before an export so they can be written back afterwards. A
    /// key that could not be read stays empty and is written back as an empty string.
    /// </summary>
    private class ParasolidExportOptions
    {
        public string ParasolidVersion { get; set;}
        public string ExportDisplayedParts { get; set; }
        public string ExportConstructionSolids { get; set; }
        public string ExportConstructionSheets { get; set; }
        public string ExportConstructionWires { get; set; }

        public ParasolidExportOptions()
        {
            ParasolidVersion = "";
            ExportDisplayedParts = "";
            ExportConstructionSolids = "";
            ExportConstructionSheets = "";
            ExportConstructionWires = "";
        }
    }

    /// <summary>
    /// With reset false, reads the current values of five keys in the [Options] section of the
    /// Parasolid INI into the given object, then overwrites them with fixed export settings. With
    /// reset true, writes the saved values back. Calls must come in that order, because a reset
    /// writes whatever the object holds.
    /// </summary>
    void SetParasolidExportOptions(ref ParasolidExportOptions currentParasolidExportOptions, bool reset)
    {
        if (!reset)
        {
            int lresult;
            // The buffer holds 100 characters, and its capacity is the size passed to
            // GetPrivateProfileString, so a longer stored value would be cut to that length.
            StringBuilder buf = new StringBuilder(100);
            // Store current export options settings
            lresult = (int)Win32.GetPrivateProfileString("Options", "Parasolid Version", "", buf, (uint)buf.Capacity, _ParasolidExportIniFilePath);
            // The return value is the number of characters copied. Only when it is positive is the
            // value kept and the buffer emptied for the next key.
            if (lresult > 0)
            {
                currentParasolidExportOptions.ParasolidVersion = buf.ToString();
                buf.Length = 0;
            }
            lresult = (int)Win32.GetPrivateProfileString("Options", "ExportConstructionSolids", "", buf, (uint)buf.Capacity, _ParasolidExportIniFilePath);
            if (lresult > 0)
            {
                currentParasolidExportOptions.ExportConstructionSolids = buf.ToString();
                buf.Length = 0;
            }
            lresult = (int)Win32.GetPrivateProfileString("Options", "ExportConstructionSheets", "", buf, (uint)buf.Capacity, _ParasolidExportIniFilePath);
            if (lresult > 0)
            {
                currentParasolidExportOptions.ExportConstructionSheets = buf.ToString();
                buf.Length = 0;
            }
            lresult = (int)Win32.GetPrivateProfileString("Options", "ExportConstructionWires", "", buf, (uint)buf.Capacity, _ParasolidExportIniFilePath);
            if (lresult > 0)
            {
                currentParasolidExportOptions.ExportConstructionWires = buf.ToString();
                buf.Length = 0;
            }
            lresult = (int)Win32.GetPrivateProfileString("Options", "ExportDisplayedParts", "", buf, (uint)buf.Capacity, _ParasolidExportIniFilePath);
            if (lresult > 0)
            {
                currentParasolidExportOptions.ExportDisplayedParts = buf.ToString();
                buf.Length = 0;
            }

            // Set parasolid export options to use
            Win32.WritePrivateProfileString("Options", "Parasolid Version", "24.0", _ParasolidExportIniFilePath);
            Win32.WritePrivateProfileString("Options", "ExportConstructionSolids", "0", _ParasolidExportIniFilePath);  //Do not export construction solids
            Win32.WritePrivateProfileString("Options", "ExportConstructionSheets", "0", _ParasolidExportIniFilePath);  //Do not export construction sheets
            Win32.WritePrivateProfileString("Options", "ExportConstructionWires", "0", _ParasolidExportIniFilePath);  //Do not export construction wires
            Win32.WritePrivateProfileString("Options", "ExportDisplayedParts", "1", _ParasolidExportIniFilePath);  //Export only displayed parts
        }
        else
        {
        // Reset Parasolid export options
        Win32.WritePrivateProfileString("Options", "Parasolid Version", currentParasolidExportOptions.ParasolidVersion, _ParasolidExportIniFilePath);
        Win32.WritePrivateProfileString("Options", "ExportConstructionSolids", currentParasolidExportOptions.ExportConstructionSolids, _ParasolidExportIniFilePath);
        Win32.WritePrivateProfileString("Options", "ExportConstructionSheets", currentParasolidExportOptions.ExportConstructionSheets, _ParasolidExportIniFilePath);
        Win32.WritePrivateProfileString("Options", "ExportConstructionWires", currentParasolidExportOptions.ExportConstructionWires, _ParasolidExportIniFilePath);
        Win32.WritePrivateProfileString("Options", "ExportDisplayedParts", currentParasolidExportOptions.ExportDisplayedParts, _ParasolidExportIniFilePath);
        }
    }

    #region Internal helper methods

    /// <summary>
    /// Retrieve all Occurrences for an assembly and all sub assemblies.
    /// The method is called recursively to find all the sub occurrences.
    /// </summary>
    internal static void RetrieveOccurrenceDocuments(Occurrences occurrences, ref List<SolidEdgeDocument> occurrenceDocumentList)
    {
        // Walks occurrences depth first and adds each occurrence's document before that of its
        // sub-occurrences. For example, an assembly with occurrence A holding sub-occurrences B
        // and C gives the order A, B, C. A null collection ends that branch.
        if (occurrences == null)
            return;
        
        foreach(Occurrence occumrrence in occurrences)
        {
            occurrenceDocumentList.Add((SolidEdgeDocument)occumrrence.OccurrenceDocument);
            RetrieveOccurrenceDocuments(occumrrence.SubOccurrences, ref occurrenceDocumentList);
        }    
    }

    /// <summary>
    /// Overload for sub-occurrences that recurses the same way, so arbitrarily deep subassemblies
    /// are covered by alternating between these two overloads.
    /// </summary>
    static void RetrieveOccurrenceDocuments(SubOccurrences subOccurrences, ref List<SolidEdgeDocument> occurrenceDocumentList)
    {
        if (subOccurrences == null)
            return;
        
        foreach(SubOccurrence subOccurrence in subOccurrences)
        {
            SolidEdgeDocument occDoc = (SolidEdgeDocument)subOccurrence.SubOccurrenceDocument;
            occurrenceDocumentList.Add((SolidEdgeDocument)subOccurrence.SubOccurrenceDocument);
            RetrieveOccurrenceDocuments(subOccurrence.SubOccurrences, ref occurrenceDocumentList);
        }
    }

    /// <summary>
    /// This function is called recursively, when occurrence is a sub assembly.
    /// </summary>
    void TraverseOccurence(Occurrence occurrence, 
                           ref List<Occurrence> visibleOccurrences, 
                           ref List<SubOccurrence> visibleSubOccurrences,
                           ref List<SubassemblyBody> visibleSubAssyBodies)
    {
        // Retrieve visible subassembly bodies in current occurrence
        SubassemblyBodies subAssyBodies = occurrence.SubassemblyBodies;
        // Visible subassembly bodies are gathered from every visible occurrence on the path,
        // whether it is a part or a subassembly.
        if (subAssyBodies != null && subAssyBodies.Count > 0)
        {
            foreach (SubassemblyBody subAssyBody in subAssyBodies)
            {
                if(subAssyBody.Visible)
                    visibleSubAssyBodies.Add(subAssyBody);
            }
        }

        // Only leaf occurrences (parts) are kept for export. A subassembly is not exported itself;
        // it is descended into instead.
        if (!occurrence.Subassembly)
        {
            visibleOccurrences.Add(occurrence);
            return;
        }

        // Retrieve subassemblies
        SubOccurrences subOccurrences = occurrence.SubOccurrences;
        if (subOccurrences == null || subOccurrences.Count == 0)
            return;

        foreach (SubOccurrence subOccurrence in subOccurrences)
        {
            // An invisible sub-occurrence is skipped together with its whole subtree, so nothing
            // below a hidden subassembly is exported.
            if (!subOccurrence.Visible)
                continue;

            // Visible sub-occurrences go to the sub-occurrence list through the other overload.
            // visibleOccurrences therefore only ever receives top-level leaf occurrences.
            TraverseOccurence(subOccurrence, ref visibleSubOccurrences, ref visibleSubAssyBodies,true);
        }
    }
    /// <summary>
    /// Same walk as the Occurrence overload, one level deeper: it collects visible subassembly
    /// bodies, adds leaf sub-occurrences, and recurses into visible children of subassemblies.
    /// </summary>
    void TraverseOccurence(SubOccurrence subOccurrence, 
                           ref List<SubOccurrence> visibleSubOccurrences, 
                           ref List<SubassemblyBody> visibleSubAssyBodies, 
                           bool retrieveAssyBodies = true)
    {
        // Retrieve visible subassembly bodies in current occurrence
        string debugName = subOccurrence.Name;
        SubassemblyBodies subAssyBodies = subOccurrence.SubassemblyBodies;
        // A null or empty collection simply adds nothing.
        if (subAssyBodies != null && subAssyBodies.Count > 0)
        {
            foreach (SubassemblyBody subAssyBody in subAssyBodies)
            {
                if(subAssyBody.Visible)
                    visibleSubAssyBodies.Add(subAssyBody);
            }
        }

        if (!subOccurrence.Subassembly)
        {
            visibleSubOccurrences.Add(subOccurrence);
            return;
        }

        // Retrieve subassemblies
        SubOccurrences subOccurrences = subOccurrence.SubOccurrences;
        if (subOccurrences == null || subOccurrences.Count == 0)
            return;

        foreach (SubOccurrence subOccurrenceBuf in subOccurrences)
        {
            if (!subOccurrenceBuf.Visible)
                continue;

            TraverseOccurence(subOccurrenceBuf, ref visibleSubOccurrences,ref visibleSubAssyBodies, true);
        }
    }

    /// <summary>
    /// Builds four new lists on every call. The top-level assembly bodies and occurrences are
    /// filtered by Visible, and deeper levels are filled by TraverseOccurence. exportModel2 hides
    /// and later shows exactly these items, so invisible items are never touched.
    /// </summary>
    void GetVisibleOccurrencesAndAssyBodies(AssemblyDocument assyDoc, 
                                            out List<Occurrence> visibleComponents, 
                                            out List<SubOccurrence> visibleSubComponents, 
                                            out List<AssemblyBody> visibleAssyBodies,
                                            out List<SubassemblyBody> visibleSubAssyBodies,
                                            bool onlyVisbleParts = true)
    {
        visibleComponents = new List<Occurrence>();
        visibleSubComponents = new List<SubOccurrence>();
        visibleAssyBodies = new List<AssemblyBody>();
        visibleSubAssyBodies = new List<SubassemblyBody>();

        Occurrences occurrences = assyDoc.Occurrences;
        AssemblyBodies assemblyBodies = assyDoc.AssemblyBodies;

        // Retrieve visible assemblybodies
        if (assemblyBodies != null && assemblyBodies.Count > 0)
        {
            foreach(AssemblyBody assyBody in assemblyBodies)
            {
                if(assyBody.Visible)
                    visibleAssyBodies.Add(assyBody);
            }
        }
        
        // An assembly with bodies but no occurrences still returns its visible assembly bodies.
        if (occurrences == null || occurrences.Count == 0)
            return;
        
        // Retrieve visible occurrences
        foreach (Occurrence occurrence in occurrences)
        {
            if (occurrence.Visible)
            {
                TraverseOccurence(occurrence, ref visibleComponents,ref visibleSubComponents, ref visibleSubAssyBodies);
            }
        }
    }

    /// <summary>
    /// Looks up the body's map in the global association map, appends the body's entity records,
    /// then briefly shows this one body while a copy of the top-level document is saved. It expects
    /// the caller to have hidden everything else first.
    /// </summary>
    void UpdateAndExportAssocAssemblyBody(SolidEdgeAssembly.AssemblyBody assemblyBody, AssocGlobalMap assocGlobalMap, StringBuilder strGeomAssocEntities, bool initialize, ref List<string> filenames)
    {
        SolidEdgeGeometry.Body geomBody = (SolidEdgeGeometry.Body)assemblyBody.Body;
        AssocBodyMap bodyMap = assocGlobalMap.getBodyAssocMap(geomBody);

        // Update the assoc data
        UpdateAssocBody(geomBody, bodyMap, assocGlobalMap, strGeomAssocEntities, initialize);
     
        // Make body temporary visible and export file
        assemblyBody.Visible = true;
        // No model object is passed, so SaveGeomAndTextFile saves a copy of the whole top-level
        // document. Because only this body is displayed and the INI exports displayed parts only,
        // the file holds just this body. No transform is written.
        SaveGeomAndTextFile(bodyMap.Label, (SolidEdgeFramework.SolidEdgeDocument)assemblyBody.TopLevelDocument, null, strGeomAssocEntities, null, null, ref filenames);

        // Reset visibility
        assemblyBody.Visible = false;
    }

    /// <summary>
    /// Overload for subassembly bodies that does the same steps, with the same reliance on
    /// everything else being hidden.
    /// </summary>
    void UpdateAndExportAssocAssemblyBody(SolidEdgeAssembly.SubassemblyBody subAssemblyBody, AssocGlobalMap assocGlobalMap, StringBuilder strGeomAssocEntities, bool initialize, ref List<string> filenames)
    {
        SolidEdgeGeometry.Body geomBody = (SolidEdgeGeometry.Body)subAssemblyBody.Body;
        AssocBodyMap bodyMap = assocGlobalMap.getBodyAssocMap(geomBody);

        // Update the assoc data
        UpdateAssocBody(geomBody, bodyMap, assocGlobalMap, strGeomAssocEntities, initialize);
     
        // Make body temporary visible and export file
        subAssemblyBody.Visible = true;
        SaveGeomAndTextFile(bodyMap.Label, (SolidEdgeFramework.SolidEdgeDocument)subAssemblyBody.TopLevelDocument, null, strGeomAssocEntities, null, null, ref filenames);

        // Reset visibility
        subAssemblyBody.Visible = false;
    }

    /// <summary>
    /// Exports each visible body of a part or sheet metal document, first from its design models
    /// and then from its construction models, and returns how many were exported. For example, two
    /// visible models and one hidden construction return 2 and add four paths to filenames. A model
    /// whose Body property throws is skipped.
    /// </summary>
    int UpdateAndExportAssocPart(SolidEdgeFramework.SolidEdgeDocument SolidEdgeDocument, Array occurrencePersistenID, AssocGlobalMap assocGlobalMap, UnitsOfMeasure unitsOfMeasure, Array transform, StringBuilder strGeomAssocEntities, bool initialize, ref List<string> filenames)
    {
        int nEntity = 0;

        Models models = null;
        Constructions constructions = null;
        Array noTransform = Array.CreateInstance(typeof(System.Byte), 0);

        // Get the models and construction models depending on the document type
        if (SolidEdgeDocument.Type == SolidEdgeFramework.DocumentTypeConstants.igPartDocument || SolidEdgeDocument.Type == SolidEdgeFramework.DocumentTypeConstants.igSyncPartDocument)
        {
            SolidEdgePart.PartDocument partDocument = (SolidEdgePart.PartDocument)SolidEdgeDocument;
            models = partDocument.Models;
            constructions = partDocument.Constructions;
        }
        else if (SolidEdgeDocument.Type == SolidEdgeFramework.DocumentTypeConstants.igSheetMetalDocument || SolidEdgeDocument.Type == SolidEdgeFramework.DocumentTypeConstants.igSyncSheetMetalDocument)
        {
            SolidEdgePart.SheetMetalDocument sheetMetalDocument = (SolidEdgePart.SheetMetalDocument)SolidEdgeDocument;
            models = sheetMetalDocument.Models;
            constructions = sheetMetalDocument.Constructions;
        }

        // Export each model
        if (models != null && models.Count > 0)
        {
            foreach (Model model in models)
            {
                SolidEdgeGeometry.Body geomBody;
                try
                {
                    // Reading Body can throw for models without geometry, and the catch then moves
                    // on to the next model.
                    geomBody = (SolidEdgeGeometry.Body)model.Body;
                }
                catch
                {
                    continue;
                }

                // Hidden bodies are not exported, which matches the displayed-parts-only INI
                // setting.
                if (geomBody != null && geomBody.Visible)
                {
                    ExportBody(geomBody, model, occurrencePersistenID, SolidEdgeDocument, assocGlobalMap, unitsOfMeasure, transform, strGeomAssocEntities, initialize, ref filenames);
                    nEntity++;
                }
            }
        }

        if (constructions != null && constructions.Count > 0)
        {
            foreach (ConstructionModel cModel in constructions)
            {
                SolidEdgeGeometry.Body geomBody;
                try
                {
                    geomBody = (SolidEdgeGeometry.Body)cModel.Body;
                }
                catch
                {
                    continue;
                }

                if (geomBody != null && geomBody.Visible)
                {
                    // Construction bodies are exported through the same path and counted the same
                    // way as design bodies.
                    ExportBody(geomBody, cModel, occurrencePersistenID, SolidEdgeDocument, assocGlobalMap, unitsOfMeasure, transform, strGeomAssocEntities, initialize, ref filenames);
                    nEntity++;
                }
            }
        }
        return nEntity;
    }

    /// <summary>
    /// When initialize is true, creates a new body map keyed by the body and the occurrence ID.
    /// Otherwise it looks up the existing one. It then writes the body's association records and
    /// saves the model with its matching text file.
    /// </summary>
    void ExportBody(SolidEdgeGeometry.Body geomBody, object modelObject, Array occurrencePersistenID,
                    SolidEdgeFramework.SolidEdgeDocument document, AssocGlobalMap assocGlobalMap, 
                    UnitsOfMeasure unitsOfMeasure, Array transform, StringBuilder strGeomAssocEntities, 
                    bool initialize, ref List<string> filenames)
    {
        AssocBodyMap assocBodyMap;
        // The choice follows whether the stored map was empty when the export started, so all
        // bodies in one export use the same mode.
        if (!initialize)
            assocBodyMap = assocGlobalMap.getBodyAssocMap(geomBody, occurrencePersistenID);
        else
            assocBodyMap = assocGlobalMap.AddBodyAssocMap(geomBody, occurrencePersistenID);

        // Update the assoc data
         UpdateAssocBody(geomBody, assocBodyMap, assocGlobalMap, strGeomAssocEntities, initialize);

        // Export the model
        SaveGeomAndTextFile(assocBodyMap.Label, document, modelObject, strGeomAssocEntities, unitsOfMeasure, transform, ref filenames);
    }

    /// <summary>
    /// Sets the same visibility on every body in both lists. exportModel2 calls it with false to
    /// isolate bodies and with true to restore them.
    /// </summary>
    void SetAssemblyBodyVisibility(List<AssemblyBody> assyBodies,List<SubassemblyBody> subAssyBodies, bool visible)
    {
        foreach(AssemblyBody assyBody in assyBodies)
        {
            assyBody.Visible = visible;
        }
        foreach(SubassemblyBody subAssyBody in subAssyBodies)
        {
            subAssyBody.Visible = visible;
        }
    }

    /// <summary>
    /// Sets the same visibility on every leaf occurrence and sub-occurrence gathered by
    /// GetVisibleOccurrencesAndAssyBodies.
    /// </summary>
    void SetOccurrenceVisibility(List<Occurrence> occurrences, List<SubOccurrence> subOccurrences, bool visible)
    {
        foreach (Occurrence occ in occurrences)
        {
            occ.Visible = visible;
        }
        foreach (SubOccurrence subOcc in subOccurrences)
        {
            subOcc.Visible = visible;
        }
    }

    /// <summary>
    /// Save the document (either a Model/ConstructionModel or entire document) to a Parasolid file and add corresponding record to the text file.
    /// </summary>
    void SaveGeomAndTextFile(int instanceIDLabel, SolidEdgeFramework.SolidEdgeDocument document, object modelObject, StringBuilder strGeomEntities, 
                             SolidEdgeFramework.UnitsOfMeasure unitsOfMeasure, Array transformMatrix, ref List<string> filenames)
    { 
        // Prepare and save the geometry
        string fileName = null;
        // GetTempFileName supplies a matching pair of paths, one ending in .x_t and one in .txt.
        // Both are added to filenames before the export runs, so they are listed even if saving
        // the geometry fails.
        string geomTempFileName = null;
        base.GetTempFileName(".x_t", out fileName, ".txt", out geomTempFileName);
        filenames.Add(fileName);
        filenames.Add(geomTempFileName);

        // Export the geometry
        if (File.Exists(fileName))
            File.Delete(fileName);

        try
        {
            // A null model object means the whole document is saved. A Model or a
            // ConstructionModel saves only its own body. Any other object saves nothing, and only
            // the text file is written.
            if (modelObject == null)
            {
                document.SaveCopyAs(fileName);
            }
            else if(modelObject as Model != null )
            {
                Model model = modelObject as Model;
                model.SaveBody(fileName);
            }
            else if( modelObject as ConstructionModel != null)
            {
                ConstructionModel model = modelObject as ConstructionModel;
                model.SaveBody(fileName);
            }
        }
        catch (Exception ex)
        {
            // An export failure is logged but not rethrown, so the text file is still written and
            // the export goes on with the next body.
            DebugMsgOutputer.writeToFile("Exporting Parasolid file: " + fileName, false);
            DebugMsgOutputer.writeExceptionToFile(ex);
        }

        // Create the text file
        TextWriter writeFile = new StreamWriter(geomTempFileName);
        // The header lines follow a fixed order: version, length unit, missing-ID check,
        // transform, instance ID, and then the entity records.
        writeFile.WriteLine("Version: 2");

        // LengthUnit string
        writeFile.WriteLine("LengthUnit: m");

        //Set missing CAD ids check to true
        writeFile.WriteLine("CheckMissingPSIDs: true");

        // Transform matrix string
        if (transformMatrix == null)
        {
            // Bodies exported without a transform, including every body passed by exportModel2
            // directly, are marked with None.
            writeFile.WriteLine("Transform: None");
        }
        else
        {
            writeFile.WriteLine(TransformMatrixToString(transformMatrix, unitsOfMeasure));
        }

        // Instance id string
        writeFile.WriteLine(string.Format("InstanceID: Obj{0}", instanceIDLabel));

        // Write the data in the text file
        writeFile.Write(strGeomEntities.ToString());

        writeFile.Close();

        // The builder is emptied so the next body's records do not include this body's.
        strGeomEntities.Length = 0;
    }
    /// <summary>
    /// Reads a 16-element array by index j + 4*i, for rows j = 0..2 and columns i = 0..3. Row 0
    /// therefore uses elements 0, 4, 8 and 12, where the last is the translation. The fixed last
    /// row "0,0,0,1" is appended at the end. For example, an identity matrix with zero translation
    /// gives "Transform: 1,0,0,0,0,1,0,0,0,0,1,0,0,0,0,1".
    /// </summary>
    string TransformMatrixToString(Array transformMatrix, UnitsOfMeasure unitsOfMeasure)
    {
        string str = "Transform: ";
        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 4; i++)
            {
                if (i == 3)
                {
                    // Only the fourth column (elements 12, 13 and 14) is treated as a length. A
                    // zero translation is written as 0 without formatting.
                    double value = (double)transformMatrix.GetValue((j + (4 * i)));
                    if (value == 0.0)
                    {
                        str = str + "0,";
                    }
                    else
                    {
                        // Because we have normalized from meters to millimeters we need to convert back now.
                        string lengthString = unitsOfMeasure.FormatUnit((int)SolidEdgeFramework.UnitTypeConstants.igUnitLinear, (double)transformMatrix.GetValue((j + (4 * i))), SolidEdgeConstants.DistancePrecisionConstants.igDistanceGeneral);
                        // FormatUnit returns text with a unit suffix after a space. Everything
                        // from the last space on is cut off and any ',' becomes '.', so for
                        // example "12,5 mm" becomes 12.5.
                        int lastIndex = lengthString.LastIndexOf(" ");
                        if (lastIndex != -1)
                            lengthString = lengthString.Substring(0, lastIndex);
                        lengthString = lengthString.Replace(",", ".");
                        str += lengthString;
                        str = str + ",";
                    }
                }
                else
                {
                    // Rotation and scale entries have no units and are written with the invariant
                    // number format.
                    str = str + string.Format(_NumberFormat, "{0}", ((double)transformMatrix.GetValue((j + (4 * i)))));
                    str = str + ",";
                }
            }
        }
        str = str + "0,0,0,1";
        return str;
    }

    /// <summary>
    /// Update an body's association, i.e. update each CAD Part (vertex,edge,face) in the supplied AssocBody object with a unique ID and the document instance it belongs to..
    /// </summary>
    void UpdateAssocBody(Body geomBody, AssocBodyMap assocBodyMap, AssocGlobalMap assocGlobalMap, StringBuilder strAssocGeomEntities, bool initializeAssocData, bool removedUnmatched = true)
    {
        // Face
        SolidEdgeGeometry.Faces faces = (SolidEdgeGeometry.Faces)geomBody.get_Faces(SolidEdgeGeometry.FeatureTopologyQueryTypeConstants.igQueryAll);
        // Faces are processed first, then edges, then vertices, each only when the body has some
        // and its association flag is on. The typed constant passed with each collection is handed
        // to UpdateAssocEntity with the collection.
        if(faces.Count > 0 && _AssocFlagFaces)
        {
            this.UpdateAssocEntity(faces, (GNTTypePropertyConstants)167551075, assocBodyMap.Faces, assocGlobalMap, strAssocGeomEntities, initializeAssocData, removedUnmatched);
        }

        // Update edge data (edges might be effected by usage of vertex, e.g. tangent edge example data/SE_manyEntities.par, therefore we need to it after faces).
        SolidEdgeGeometry.Edges edges = (SolidEdgeGeometry.Edges)geomBody.get_Edges(SolidEdgeGeometry.FeatureTopologyQueryTypeConstants.igQueryAll);
        if( edges.Count > 0 && _AssocFlagEdges)
        {
            this.UpdateAssocEntity(edges, (GNTTypePropertyConstants)167551093, assocBodyMap.Edges, assocGlobalMap, strAssocGeomEntities, initializeAssocData, removedUnmatched);
        }

        // Update vertex data
        SolidEdgeGeometry.Vertices vertices = (SolidEdgeGeometry.Vertices)geomBody.Vertices;
        if (vertices.Count > 0 && _AssocFlagVertices)
        {
            this.UpdateAssocEntity(vertices, (GNTTypePropertyConstants)167551101, assocBodyMap.Vertices, assocGlobalMap, strAssocGeomEntities, initializeAssocData, removedUnmatched);
        }
    }

    #endregion Internal methods

    /// <summary>
    /// Retreive the type of geometry unit (length or angle)
    /// </summary>
    /// <param name="type">Retrieve unit for type, 1:unit for length, 2: unit for Rotation</param>
    /// <returns>Retrieve unit for type {length: (mm,cm,m),Angle: (deg)}</returns>
    public override string getGeomUnit(int type)
    {
        // Maps the active document's unit setting to a short abbreviation: type 1 reads the linear
        // unit and type 2 the angular unit. Several fraction and decimal styles map to "ft" or
        // "in", and any unit not listed gives an empty string. Another type value sets an error
        // and also returns an empty string, since neither branch runs.
        string retUnit = string.Empty;
        try
        {
            if ((type != 1) && (type != 2))
            {
                _lastError = "Internal_error";
                _lastErrorDetails = "Unsupported Unit Type.";
                retUnit = string.Empty;
            }
            SolidEdgeDocument doc = ((SolidEdgeDocument)(object)this._Application.ActiveDocument);
            // While editing in place, the active document is the part being edited, so the units
            // are taken from the top-level document returned by GetTopLevelDocument.
            if (doc.InPlaceActivated)
            {
                doc = GetTopLevelDocument(doc);
            }
            // A null document from GetTopLevelDocument is the only case that returns null rather
            // than an empty string.
            if (doc == null)
            {
                _lastError = "No_document_open_in_Solid_Edge";
                return null;
            }
            if (type == 1)
            {
                int unitNumber = doc.UnitsOfMeasure.Item(SolidEdgeFramework.UnitTypeConstants.igUnitLinear).Units;
                switch (unitNumber)
                {
                    case (int)SolidEdgeFramework.LinearUnitConstants.igMillimeter:
                        retUnit = "mm";
                        break;
                    case (int)SolidEdgeFramework.LinearUnitConstants.igCentimeter:
                        retUnit = "cm";
                        break;
                    case (int)SolidEdgeFramework.LinearUnitConstants.igMeter:
                        retUnit = "m";
                        break;
                    case (int)SolidEdgeFramework.LinearUnitConstants.igInch:
                        retUnit = "in";
                        break;
                    case (int)SolidEdgeFramework.LinearUnitConstants.igFoot:
                        retUnit = "ft";
                        break;
                    case (int)SolidEdgeFramework.LinearUnitConstants.igNanometer:
                        retUnit = "nm";
                        break;
                    case (int)SolidEdgeFramework.LinearUnitConstants.igKilometer:
                        retUnit = "km";
                        break;
                    case (int)SolidEdgeFramework.LinearUnitConstants.igMile:
                        retUnit = "mi";
                        break;
                    case (int)SolidEdgeFramework.LinearUnitConstants.igMikeFractionsInch:
                        retUnit = "mil";
                        break;
                    case (int)SolidEdgeFramework.LinearUnitConstants.igYard:
                        retUnit = "yd";
                        break;
                    case (int)SolidEdgeFramework.LinearUnitConstants.igEngineerFractionsFoot:
                        retUnit = "ft";
                        break;
                    case (int)SolidEdgeFramework.LinearUnitConstants.igEngineerDecimalFoot:
                        retUnit = "in";
                        break;
                    case (int)SolidEdgeFramework.LinearUnitConstants.igArchitectFractionsInch:
                        retUnit = "in";
                        break;
                    case (int)SolidEdgeFramework.LinearUnitConstants.igArchitectDecimalInch:
                        retUnit = "in";
                        break;
                    default:
                        retUnit = string.Empty;
                        break;
                }
            }
            if (type == 2)
            {
                int unitNumber = doc.UnitsOfMeasure.Item(SolidEdgeFramework.UnitTypeConstants.igUnitAngle).Units;
                switch (unitNumber)
                {
                    case (int)SolidEdgeFramework.AngularUnitConstants.igDegree:
                        retUnit = "deg";
                        break;
                    case (int)SolidEdgeFramework.AngularUnitConstants.igRadian:
                        retUnit = "rad";
                        break;
                    // Survey decimal degrees are reported as plain degrees.
                    case (int)SolidEdgeFramework.AngularUnitConstants.igSurveyDEcimalDegree:
                        retUnit = "deg";
                        break;
                    default:
                        retUnit = string.Empty;
                        break;
                }
            }            
        }
        catch (Exception ex)
        {
            DebugMsgOutputer.writeExceptionToFile(ex);
            DebugMsgOutputer.writeExceptionToLogFile(ex);
            _lastError = "Internal_error";
            _lastErrorDetails = "An Exception occured in the LiveLink, the StackTrace has been saved to: " + _logOutputFolder + '\0' + '\0';
        }
        // On an exception retUnit still holds its last value, which is empty unless the unit was
        // mapped before the failure.
        return retUnit;
    }

    /// <summary>
    /// Opens a Solid Edge document.
    /// </summary>
    public override int openModel(string model)
    {
        // Opens the file through Revision Manager first, and only when that returns a document
        // opens it in Solid Edge. It returns 1 only if Solid Edge returns a document. The Revision
        // Manager objects are released and that application quit in finally, whatever the outcome.
        int ret = 0;
        RevisionManager.Document document = null;
        SolidEdgeDocument seDoc = null;
        RevisionManager.Application revMgr = null;
        Thread.Sleep(_SleepTime); // Need short delay to wait on Solid Edge to finish operation.
        try
        {
            // A new Revision Manager application is created on every call and closed in finally,
            // so no instance stays alive between calls.
            revMgr = new RevisionManager.ApplicationClass();
            if (revMgr != null)
                document = (RevisionManager.Document)(revMgr.Open(model));
        
            if (document != null)
            {
                Thread.Sleep(_SleepTime); // Need short delay to wait on Solid Edge to finish operation.
                seDoc = (SolidEdgeDocument)(_Application.Documents.Open(model));
            }
            if (seDoc != null)
            {
                ret = 1;
            }
            else
            {
                _lastError = "Internal_error";
                _lastErrorDetails = "Failed to open document in Solid Edge." + '\0' + '\0';
            }
        }
        catch (Exception ex)
        {
            DebugMsgOutputer.writeExceptionToFile(ex);
            DebugMsgOutputer.writeExceptionToLogFile(ex);
            _lastError = "Internal_error";
            _lastErrorDetails = "An Exception occured in the LiveLink, the StackTrace has been saved to: " + _logOutputFolder + '\0' + '\0';
        }
        finally 
        {
            if (document != null)
            {
                // The COM reference is released explicitly so the external process can exit after
                // Quit.
                if (Marshal.IsComObject(document)) Marshal.ReleaseComObject(document);
                document = null;
            }
            if (revMgr != null)
            {
                revMgr.Quit();
                if (Marshal.IsComObject(revMgr)) Marshal.ReleaseComObject(revMgr);
                revMgr = null;
            }
        }
        Thread.Sleep(_SleepTime);
        return ret;
    }

    /// <summary>
    /// Save Solid Edge document
    /// </summary>
    public override int saveModel(string filename)
    {
        // Saves in place when filename equals the active document's full path (exact,
        // case-sensitive string equality). Otherwise any existing file at that path is deleted and
        // the document is saved under the new name. It returns 1 on success and 0 when an
        // exception is caught.
        int ret = 0;
        Thread.Sleep(_SleepTime); // Need short delay to wait on Solid Edge to finish operation.
        try
        {
            SolidEdgeDocument ddoc = (SolidEdgeDocument)(_Application.ActiveDocument);
            if (filename == ddoc.FullName)
                ddoc.Save();
            else
            {
                FileInfo fileInfo = new FileInfo(filename);
                if (fileInfo.Exists)
                    fileInfo.Delete();
                ddoc.SaveAs(filename);
            }
            ret = 1;
        }
        catch (Exception ex)
        {
            DebugMsgOutputer.writeExceptionToFile(ex);
            DebugMsgOutputer.writeExceptionToLogFile(ex);
            _lastError = "Internal_error";
            _lastErrorDetails = "An Exception occured in the LiveLink, the StackTrace has been saved to: " + _logOutputFolder + '\0' + '\0';
        }
        Thread.Sleep(_SleepTime); // Need short delay to wait on Solid Edge to finish operation.
        return ret;
    }

    /// <summary>
    /// Close all documents in Solid Edge
    /// </summary>
    public override int close()
    {
        // Closes every open document with false passed to Close, so unsaved changes are not
        // written. It returns 1 when no exception occurred.
        int ret = 0;
        Thread.Sleep(_SleepTime); // Need short delay to wait on Solid Edge to finish operation.
        try
        {
            foreach (SolidEdgeDocument doc in _Application.Documents)
            {
                doc.Close(false);
            }
            ret = 1;
        }
        catch (Exception ex)
        {
            DebugMsgOutputer.writeExceptionToFile(ex);
            DebugMsgOutputer.writeExceptionToLogFile(ex);
            _lastError = "Internal_error";
            _lastErrorDetails = "An Exception occured in the LiveLink, the StackTrace has been saved to: " + _logOutputFolder + '\0' + '\0';
        }
        Thread.Sleep(_SleepTime); // Need short delay to wait on Solid Edge to finish operation.
        return ret;
    }

    /// <summary>
    /// Close all documents and quit Solid Edge
    /// </summary>
    public override void quit()
    {
        // Solid Edge quits even when close reported a failure, because close catches its own
        // exceptions.
        close();
        _Application.Quit();
    }

    /// <summary>
    /// Returns the object type or the active document's file name for the given key.
    /// </summary>
    public override string queryFeatureType(string featStr)
    {
        // Answers a fixed set of keys. "objectType" returns the constant shown, "fileName" returns
        // the active document's full path, or an empty string when none is open or reading it
        // throws, and any other key returns an empty string.
        switch (featStr)
        {
            case ("objectType"):
                return "12"; // filled in getObjectStr
            case ("fileName"):
            {
                try
                {
                    SolidEdgeDocument activeDocument = (SolidEdgeDocument)(_Application.ActiveDocument);
                    if (activeDocument == null)
                        return "";
                    else
                        return activeDocument.FullName;
                }
                catch (Exception)
                {
                    return "";
                }
            }
            default:
                return "";
        }
    }

    #region Matched Parameter Info class

    /// <summary>
    /// Holds one incoming name/value pair after quotes were stripped and the decimal separator
    /// adjusted. Name and Value cannot change after construction, and only Matched is updated once
    /// the name is found in the active document.
    /// </summary>
    internal class ParameterWrapper
    {
        private string name;
        private string value;
        private bool matched;
        public string Name
        {
            get
            {
                return name;
            }
        }
        public string Value
        {
            get
            {
                return value;
            }
        }
        public bool Matched
        {
            get
            {
                return matched;
            }
            set
            {
                matched = value;
            }
        }
        public ParameterWrapper(string name, string value)
        {
            this.name = name;
            this.value = value;
            // Every wrapper starts unmatched, and setEquations flips this only on a match in the
            // active document.
            matched = false;
        }
    }
    
    /// <summary>
    /// Pairs a variable object found in the active document with the value to write into it.
    /// setEquations keeps these until every name is known to exist and only then passes them to
    /// SetParameterValue.
    /// </summary>
    internal class MatchedParameterInfo
    {
        private object parameter;
        private string value;
        public object Parameter
        {
            get
            {
                return parameter;
            }
        }
        public string Value
        {
            get
            {
                return value;
            }
        }

        public MatchedParameterInfo(object parameter, string value)
        {
            this.parameter = parameter;
            this.value = value;
        }
    }

    #endregion MatchedParameterInfo
}

}
