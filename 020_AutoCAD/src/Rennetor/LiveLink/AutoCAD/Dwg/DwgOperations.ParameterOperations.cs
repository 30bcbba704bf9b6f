/*
 * Exports AutoCAD geometry as ACIS .sat files, each paired with a text file of colours and
 * transforms. It also reads and writes associative constraint and user parameters, marks parameter
 * objects with Xrecord tags, and opens, saves and closes drawings and the application. Every
 * public operation builds an OperationReturn and stores it in LastOperation, whose setter raises
 * LastOperationUpdate. GetGeometry clears the file list and calls ExportGeometry, which passes
 * every selected entity to the recursive ExportBody. ExportBody recolours faces and edges with
 * running numbers, writes the text file, then the .sat. GetConstraintParameters fills Parameters,
 * which SetConstraintParameterExpressions reloads and uses as its name lookup before writing new
 * expressions.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Reflection;
using System.Collections.Concurrent;

using Rennetor.LiveLink.AutoCAD.Common;
using Rennetor.LiveLink.AutoCAD.Interfaces;
using Rennetor.LiveLink.AutoCAD.Enums;

namespace Rennetor.LiveLink.AutoCAD.Dwg
{
    /// <summary>
    /// MEF metadata on the exported part; together with the ImportingConstructor below, it lets the
    /// composition container build this class and supply its IResource.
    /// </summary>
    [PartMetadata("RennetorVersion", "5.0")]
    public class DwgOperations : IDwgOperations
    {
        /// <summary>
        /// Marker string appended to the Xrecord by AddEntitySynchronizationTag and searched for
        /// value by value by IsEntityTaggedForSynchronization. Both read it from Constants through
        /// the constructor, so it has to stay the same between sessions for tags saved in a drawing
        /// to be recognised later.
        /// </summary>
        private string _ParameterSynchronizationTag;
        /// <summary>
        /// Backing field for LastOperation. The setter stores with an "as OperationReturn" cast, so
        /// any other IOperationReturn implementation assigned here is stored as null.
        /// </summary>
        private OperationReturn _LastOperation;
        private string _BackUpFilePath;
        /// <summary>
        /// Numeric suffix that CreateFileName appends to every transfer file name. ExportGeometry
        /// resets it to 0 and increments it after each top-level entity, and ExportBody increments
        /// it after each block child, so every exported object gets a new suffix. The .sat and .txt
        /// file of one object share the same value and differ only by extension.
        /// </summary>
        private int _FileCounter;
        private IResource _ErrorMessageResources;

        private Constants _Constant = new Constants();
        /// <summary>
        /// Paths of every transfer file produced by the latest export, in creation order: for each
        /// object, the .txt first and then the .sat. GetGeometry and ExportGeometry replace it with
        /// a fresh list, ExportTxtFile and ExportBody append to it, and Geometry exposes it.
        /// </summary>
        private List<string> _GeometryFiles = new List<string>();
        /// <summary>
        /// Offset added to the packed RGB value that the Solid3d overload of ExportTxtFile writes.
        /// For example, a face coloured RGB(0,1,44) gives -1040187392 + 256 + 44 = -1040187092.
        /// </summary>
        private readonly int _TrueColourBase = -1040187392;
        /// <summary>
        /// Shared singleton log. Every method here writes its trace lines and failed
        /// OperationReturns to it, and error paths call WriteLogsToFile so the log reaches disk
        /// immediately.
        /// </summary>
        private IOperationsLog _OperationsLog = OperationsLog.Instance;

        /// <summary>
        /// Set only by GetMeasurementUnits. ExportTxtFile writes it into the LengthUnit line, so
        /// GetMeasurementUnits must run before an export for that line to carry a value.
        /// </summary>
        public string LengthUnit { get; private set; }

        public string AngularUnit { get; private set; }

        /// <summary>
        /// Last Operation provides ability for LiveLink Host Application to respond to operation results
        /// </summary>
        public IOperationReturn LastOperation
        {
            get
            {
                return _LastOperation;
            }
            private set
            {
                // Stores the result before raising the event, so handlers that read LastOperation
                // see the new value.
                _LastOperation = value as OperationReturn;
                // The event and the operations-log entry both sit inside this null check. With no
                // subscriber attached, an assignment only updates the field and records nothing in
                // the operations log.
                if (LastOperationUpdate != null)
                {
                    LastOperationUpdate(this, EventArgs.Empty);
                    _OperationsLog.AddToOperationsLog(_LastOperation);
                }
            }
        }

        public List<IOperationReturn> BridgeTransaction { get; set; }

        public event EventHandler LastOperationUpdate;

        /// <summary>
        /// Returns the live list, not a copy. A caller holding an earlier reference keeps seeing
        /// the old list after GetGeometry or ExportGeometry replace the field.
        /// </summary>
        public IEnumerable<string> Geometry
        {
            get
            {
                return _GeometryFiles;
            }
        }

        /// <summary>
        /// Filled by GetConstraintParameters. It is null when the drawing has no associative
        /// network, so callers must test for null before counting.
        /// </summary>
        public IEnumerable<IParameterEntity> Parameters { get; private set; }

        /// <summary>
        /// Holds the timestamp GetGeometry takes before exporting. ExportGeometry takes its own
        /// timestamp for the folder name, so the two can differ by a second.
        /// </summary>
        private string _LastTimeStamp { get; set; }

        [ImportingConstructor]
        public DwgOperations(IResource resources)
        {
            // A null resource provider is rejected up front, because every error path below looks
            // up its messages through _ErrorMessageResources.
            if (resources == null)
            {
                throw new ArgumentNullException("resources");
            }

            _ErrorMessageResources = resources;

            // Gives LastOperation a non-null starting value. No handler can be attached during
            // construction, so this assignment only sets the field.
            LastOperation = new OperationReturn();

            _ParameterSynchronizationTag = _Constant.RennetorParameterSynchronizationMarker;
            _BackUpFilePath = _Constant.BackupFilePath;

            _OperationsLog.AddToLog("DwgOperations intialized");
        }

        /// <summary>
        /// True when the handle resolves to an object id in this database. The resolved id itself
        /// is discarded.
        /// </summary>
        public bool IsValidHandle(Database database, Handle handle)
        {
            var id = ObjectId.Null;
            return database.TryGetObjectId(handle, out id);
        }

        /// <summary>
        /// Any measurement value other than Metric is reported as "English".
        /// </summary>
        public string GetMeasurementValue(Database database)
        {
            if (database.Measurement == MeasurementValue.Metric)
            {
                return "Metric";
            }
            else
            {
                return "English";
            }
        }

        /// <summary>
        /// determines the linear and angular units defined in the model
        /// </summary>
        /// <param name="database"></param>
        public void GetMeasurementUnits(Database database)
        {
            // The linear unit comes from GetAutoCadLinearUnit, which reads the active document's
            // database. The database argument only supplies Aunits and the file name for the log.
            // Both units are then converted into the target convention. An unsupported unit sets
            // LastError and ErrorDescription, but OperationCode is still set to OperationSuccess,
            // so callers must inspect LastError to detect it.
            OperationReturn operation = new OperationReturn()
            {
                Operation = MethodBase.GetCurrentMethod().Name
                ,IsLiveLinkInternalOperation = false
            };

            try
            {
                string linearUnit = GetAutoCadLinearUnit();
                _OperationsLog.AddToLog(string.Format("file {0} insunits {1}", database.Filename, database.Insunits.ToString()));
                _OperationsLog.AddToLog(string.Format("file {0} lunits {1}", database.Filename, database.Lunits.ToString()));
                MeasurementUnitConverter muc = new MeasurementUnitConverter();
                string angularUnit = muc.GetAutocadAngularUnit(database.Aunits);

                LengthUnit = muc.ConvertToRennetorLengthUnit(linearUnit);
                AngularUnit = muc.ConvertToRennetorAngularUnit(angularUnit);

                // The converter signals an unrecognised unit with a null or empty result. The
                // properties keep that empty value, and ExportTxtFile will then write an empty
                // LengthUnit line.
                if (string.IsNullOrEmpty(LengthUnit) || string.IsNullOrEmpty(AngularUnit))
                {
                    operation.LastError = _ErrorMessageResources.GetResourceString("Error_getGeomUnit_Unsupported_Unit");
                    operation.ErrorDescription = _ErrorMessageResources.GetResourceString("Error_getGeomUnit_Unsupported_Unit_Description");
                }

                operation.OperationCode = OperationCode.OperationSuccess;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception e)
            {
                // On an AutoCAD failure the error is logged and flushed to file. LastOperation is
                // assigned here and again by the statement after the catch, so handlers receive
                // two update events for a failed call.
                operation.Exception = e;
                operation.OperationCode = OperationCode.OperationError;
                operation.LastError = _ErrorMessageResources.GetResourceString("Error_getGeomUnit_Failed");
                operation.ErrorDescription = _ErrorMessageResources.GetResourceString("Error_getGeomUnit_Failed_Description");
                _OperationsLog.AddToOperationsLog(operation);
                _OperationsLog.WriteLogsToFile();
                LastOperation = operation;
            }
            LastOperation = operation;
        }

        /// <summary>
        /// Clears the geometry list and records a timestamp, then delegates to ExportGeometry.
        /// Success is reported only when at least one file was produced. If nothing was exported,
        /// this method assigns nothing, so LastOperation keeps whatever ExportGeometry set, such as
        /// its no-content error.
        /// </summary>
        public void GetGeometry(Database database, string assocfilename)
        {
            OperationReturn operation = new OperationReturn()
            {
                Operation = MethodBase.GetCurrentMethod().Name
            };

            _OperationsLog.AddToLog(operation.Operation);

            _GeometryFiles = new List<string>();

            try
            {
                string timestamp = GetTimeStamp();
                _LastTimeStamp = timestamp;

                // On success ErrorDescription carries the drawing's file name rather than an
                // error, so handlers can tell which drawing was exported.
                operation.ErrorDescription = database.Filename;
                ExportGeometry(database);
                if (_GeometryFiles.Count > 0)
                {
                    operation.OperationCode = OperationCode.OperationSuccess;
                    LastOperation = operation;
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception e)
            {
                operation.Exception = e;
                operation.OperationCode = OperationCode.OperationError;
                operation.LastError = _ErrorMessageResources.GetResourceString("Error_exportModel2_No_File_Open");
                // Unlike the other failure paths, the description here is the full exception text
                // rather than a resource string, so the stack trace reaches the host.
                operation.ErrorDescription = e.ToString();
                _OperationsLog.AddToOperationsLog(operation);
                _OperationsLog.WriteLogsToFile();
                LastOperation = operation;
            }
        }

        private string GetTimeStamp()
        {
            // Sortable local time with the invariant culture, so the digits and separators stay
            // fixed whatever the user's locale. It names the transfer and backup folders.
            return DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Selects every entity through the active document's editor, not through the database
        /// argument, so the active drawing must be the one being exported. Each selected entity
        /// goes to ExportBody at level 0 with the identity transform and an empty handle prefix.
        /// All files land in a temp folder named "LLACAD_" plus the timestamp, and they can be
        /// copied into the logging folder for diagnosis.
        /// </summary>
        public void ExportGeometry(Database database)
        {
            OperationReturn operation = new OperationReturn()
            {
                Operation = MethodBase.GetCurrentMethod().Name
            };

            _OperationsLog.AddToLog("DwgOperations.ExportGeometry");

            var editor = Active.Editor;
            var res = editor.SelectAll();

            // A status other than OK means nothing was selectable. The method reports
            // OperationErrorFileNoContent and exits before touching the file list.
            if (res.Status != PromptStatus.OK)
            {
                _OperationsLog.AddToLog("No solids found, exiting ExportGeometry");
                operation.LastError = _ErrorMessageResources.GetResourceString("Error_exportModel_No_Geometry");
                operation.OperationCode = OperationCode.OperationErrorFileNoContent;
                LastOperation = operation;
                return;
            }

            _GeometryFiles = new List<string>();
            _FileCounter = 0;

            List<ObjectId> objectids = new List<ObjectId>();
            string timestamp = GetTimeStamp();

            string folder = string.Format("{0}_{1}", "LLACAD", timestamp);

            objectids = res.Value.GetObjectIds().ToList();

            // The whole traversal runs inside one model-space write scope. ExportBody opens its
            // own scopes for reading each object and for recolouring.
            database.UsingModelSpaceWrite((transaction, modelspace) =>
            {
                objectids = res.Value.GetObjectIds().ToList();
                objectids.ForEach(x =>
                {
                    ExportBody(database, x, 0, Matrix3d.Identity, string.Empty, folder);
                    // Advances the suffix after each top-level entity, so the next entity's files
                    // do not overwrite this one's.
                    _FileCounter++;
                });
            });

            // Backups are made only when logging is enabled. Each transfer file is copied into a
            // folder under the logging path with the same LLACAD name, and existing copies are
            // overwritten.
            if (_Constant.LoggingOutputLevel != LoggingOutput.None)
            {
                LogPathResolver lp = new LogPathResolver();

                string loggingPath = lp.GetLoggingPath();

                DirectoryInfo backupfolder = Directory.CreateDirectory(Path.Combine(loggingPath, folder));

                _OperationsLog.AddToLog(
                    string.Format(
                    "DwgOperations.ExportGeometry, attempting to backup geometry files, _BackUpFilePath: {0} folder: {1}",
                    loggingPath, folder)
                    );

                _GeometryFiles.ForEach(x =>
                    {
                        string txtfile = Path.GetFileName(x);
                        File.Copy(x, Path.Combine(backupfolder.FullName, txtfile), true);
                    });
            }

            // Queues the UNDO command with an argument of 1 for AutoCAD to run once control
            // returns to it. Because it is only queued, it runs after all transfer files and
            // backups above have been written.
            Active.ActiveDocument.SendStringToExecute("UNDO\n1\n", false, false, false);
        }

        /// <summary>
        /// Recursive exporter for one object. Solids and surfaces on unlocked layers get
        /// recoloured, a text file and a .sat file. Regions and bodies get both files without
        /// recolouring. Block references recurse into every entity of their definition, and other
        /// types are skipped. The handle argument is a prefix: a solid 2D0 inside block 2C1, itself
        /// inside block 2A5, gets the instance ID "2A5_2C1_2D0".
        /// </summary>
        public void ExportBody(Database database, ObjectId objectid, int blockReferenceLevel, Matrix3d transform, string handle, string folder)
        {
            _OperationsLog.AddToLog(
                    string.Format(
                    "DwgOperations.ExportBody, block reference level: {0}",
                    blockReferenceLevel
                    ));

            string SatFile = string.Empty;
            string txtFile = string.Empty;
            bool returnFromBlockReferenceOrOther = false;
            bool isLockedLayer = false;

            // Both names are built from the current _FileCounter before the object's type is
            // known. They differ only by extension, and the transfer folder is created even when
            // the object is later skipped.
            SatFile = CreateFileName(database.Filename, folder, true);
            txtFile = CreateFileName(database.Filename, folder, false);

            DBObject dbObject = null;
            database.UsingModelSpaceWrite(
                (transaction, modelspace) =>
                {
                    try
                    {
                        // Opened for read only. The colouring helpers upgrade the object to write
                        // when they need to.
                        dbObject = transaction.GetObject(objectid, OpenMode.ForRead);

                        _OperationsLog.AddToLog(string.Format("DwgOperations.ExportBody, inspecting object:{0}", dbObject.Handle));

                        Solid3d solid = null;
                        Surface surface = null;

                        if (dbObject is Solid3d)
                        {
                            solid = dbObject as Solid3d;

                            // The lock test comes before recolouring, because modifying an entity
                            // on a locked layer fails in AutoCAD. A locked object produces no
                            // files at all.
                            if (IsLockedLayer(database, solid.Layer))
                            {
                                _OperationsLog.AddToLog(string.Format("ExportBody() solid3d object: {0} layer {1} is locked, skipping export operation", dbObject.Handle, solid.Layer));
                                isLockedLayer = true;
                                return;
                            }
                            _OperationsLog.AddToLog(string.Format("DwgOperations.ExportBody, solid3d found {0}", solid.BlockName));
                            ColourSolidEdges(database, solid);
                            ExportTxtFile(string.Format("{0}{1}", handle, dbObject.Handle), txtFile, solid, transform);
                        }
                        else if (dbObject is Region || dbObject is Body)
                        {
                            _OperationsLog.AddToLog("DwgOperations.ExportBody, region or body found");
                            // The solid variable is still null here because only the Solid3d
                            // branch assigns it. The Solid3d overload is therefore called with
                            // null: it writes the header and transform lines, skips the face and
                            // edge colours, and records the text file.
                            ExportTxtFile(string.Format("{0}{1}", handle, dbObject.Handle), txtFile, solid, transform);
                        }
                        else if (dbObject is Surface)
                        {
                            surface = dbObject as Surface;
                            _OperationsLog.AddToLog(string.Format("DwgOperations.ExportBody, surface found {0}", surface.BlockName));

                            if (IsLockedLayer(database, surface.Layer))
                            {
                                _OperationsLog.AddToLog(string.Format("ExportBody() surface object: {0} layer {1} is locked, skipping export operation", dbObject.Handle, surface.Layer));
                                isLockedLayer = true;
                                return;
                            }

                            ColourSolidEdges(database, surface);
                            // The Surface overload writes plain colour indexes under
                            // "ColorAttribName: color", where the solid overload writes packed RGB
                            // values.
                            ExportTxtFile(string.Format("{0}{1}", handle, dbObject.Handle), txtFile, surface, transform);
                        }
                        else if (dbObject is BlockReference)
                        {
                            _OperationsLog.AddToLog(string.Format("DwgOperations.ExportBody, block reference found: {0} {1}", dbObject.Handle, dbObject));

                            Handle thishandle = dbObject.Handle;
                            BlockReference br = dbObject as BlockReference;
                            ObjectId btrId = br.BlockTableRecord;
                            // PreMultiplyBy puts the parent transform on the left, giving parent ×
                            // block transform. An entity in a nested block is therefore mapped by
                            // the innermost block transform first, then by each enclosing one.
                            Matrix3d m3d = br.BlockTransform.PreMultiplyBy(transform);

                            var btr = transaction.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
                            // The reference ids are only counted for the log line. The recursion
                            // below walks the definition's own entities.
                            ObjectIdCollection blockRefs = btr.GetBlockReferenceIds(false, false);
                            _OperationsLog.AddToLog(string.Format("block references found: {0} from block reference {1}", blockRefs.Count, br.BlockName));

                            // Each child is exported with the combined matrix, one level deeper,
                            // and with a prefix extended by this reference's handle and an
                            // underscore. The counter advances after each child so sibling files
                            // do not share a name.
                            foreach (ObjectId id in btr)
                            {
                                ExportBody(database, id, blockReferenceLevel + 1, m3d, string.Format("{0}{1}_", handle, thishandle), folder);
                                _FileCounter++;
                            }
                            // A block reference gets no files of its own; only its contents are
                            // exported.
                            returnFromBlockReferenceOrOther = true;
                            return;
                        }
                        else
                        {
                            returnFromBlockReferenceOrOther = true;
                            return;
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        // Only AutoCAD runtime exceptions are absorbed here: the object is logged
                        // and skipped, and the export continues with the next id. The recursive
                        // calls run inside this try, so a child's AutoCAD failure that escapes it
                        // also ends here.
                        _OperationsLog.AddToLog(string.Format("Error traversing geometry, objectid: {0}", objectid));
                        _OperationsLog.AddToLog(ex.ToString());
                        returnFromBlockReferenceOrOther = true;
                        return;
                    }
                }
            );
            // Skipped, locked, failed and block-reference objects leave before the .sat step, so
            // no .sat exists without its matching text file.
            if (returnFromBlockReferenceOrOther || isLockedLayer)
            {
                return;
            }

            // Writes one .sat file holding just this object. The combined transform is not applied
            // to the body; it travels only in the text file's Transform line. The .sat path is
            // appended after the .txt path already recorded by ExportTxtFile.
            if (dbObject is Solid3d || dbObject is Region || dbObject is Surface || dbObject is Body)
            {
                DBObjectCollection dbc = new DBObjectCollection();
                dbc.Add(dbObject);
                _OperationsLog.AddToLog(string.Format("{0} : {1}", dbObject, dbObject.Handle));
                Body.AcisOut(SatFile, dbc);
                _GeometryFiles.Add(SatFile);
                _OperationsLog.AddToLog(string.Format("DwgOperations.ExportBody, sat file generated: {0}", SatFile));
            }
        }

        /// <summary>
        /// Writes the side file for a surface: Version, an optional LengthUnit, the colour
        /// attribute name, the Transform line and the InstanceID. Then it writes one line per face
        /// and per edge that has an explicit colour. For example, face index 3 with colour index 4
        /// gives "FaceId: 3, 3, 4", because placeholder {1} is used twice.
        /// </summary>
        private void ExportTxtFile(string handle, string txtFileName, Surface surface, Matrix3d transform)
        {
            _OperationsLog.AddToLog("DwgOperations.ExportTxtFile, using surface");
            using (StreamWriter f = new StreamWriter(txtFileName))
            {
                //write version header
                f.WriteLine("Version: 1");

                //write length unit line
                if (GetAutoCadLinearUnit() != "undefined")
                {
                    f.WriteLine("LengthUnit: {0}", LengthUnit);
                }

                //write color attribute string
                f.WriteLine("ColorAttribName: color");

                //write transformation matrix
                f.WriteLine(TransformToString(transform));

                //write the instance ID line
                f.WriteLine("InstanceID: {0}", handle);

                if (surface != null)
                {
                    //get a pointer to the sub entity id property extension
                    IntPtr p = surface.QueryX(RXObject.GetClass(typeof(AssocPersSubentityIdPE)));
                    if (p == System.IntPtr.Zero)
                    {//if we don't have the sub entity id just return
                        _OperationsLog.AddToLog("no sub entity id pointer found, returning");
                        // Leaving here keeps the header-only file on disk but does not add it to
                        // _GeometryFiles.
                        return;
                    }

                    //get the sub entity id property
                    AssocPersSubentityIdPE acs = RXObject.Create(p, false) as AssocPersSubentityIdPE;

                    var faces = acs.GetAllSubentities(surface, SubentityType.Face);

                    faces.ToList().ForEach(
                        x =>
                        {
                            try
                            {
                                // Per the log text, a face with no explicit colour throws here.
                                // The catch logs it and writes no line for that face, so the file
                                // lists only coloured sub-entities.
                                Color c = surface.GetSubentityColor(x);
                                f.WriteLine("FaceId: {1}, {1}, {0}", c.ColorIndex, x.IndexPtr.ToString());
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception e)
                            {
                                _OperationsLog.AddToLog(string.Format("ExportTxtFile() Surface Face Id {0} no colour explicitly set, AutoCAD runtime exception thrown {1}", x, e));
                            }
                        });

                    var edges = acs.GetAllSubentities(surface, SubentityType.Edge);
                    edges.ToList().ForEach(x =>
                    {
                        try
                        {
                            Color c = surface.GetSubentityColor(x);
                            f.WriteLine("EdgeId: {1}, {1}, {0}", c.ColorIndex, x.IndexPtr.ToString());
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception e)
                        {
                            _OperationsLog.AddToLog(string.Format("ExportTxtFile() Surface Edge Id {0} no colour explicitly set, AutoCAD runtime exception thrown {1}", x, e));
                        }
                    });
                }

                // The path is recorded only after every face and edge line has been written
                // successfully.
                _GeometryFiles.Add(txtFileName);
                _OperationsLog.AddToLog(string.Format("DwgOperations.ExportTxtFile, using surface, text file added for geometry transfer: {0}", txtFileName));
            }
        }

        /// <summary>
        /// Solid version of the side file. It writes "truecolor" and encodes each colour as
        /// _TrueColourBase plus R×65536 + G×256 + B. Because ColourSolidEdges builds colours from a
        /// running count with CreateRgbColour, the written value minus the base gives back that
        /// count. AutoCAD exceptions are logged and rethrown to ExportBody.
        /// </summary>
        private void ExportTxtFile(string handle, string txtFileName, Solid3d solid, Matrix3d transform)
        {
            _OperationsLog.AddToLog(string.Format("DwgOperations.ExportTxtFile, using solid, handle: {0} solid: {1} : {2}", handle.ToString(), solid, txtFileName));

            try
            {
                using (StreamWriter f = new StreamWriter(txtFileName))
                {
                    //write version header
                    f.WriteLine("Version: 1");

                    //write length unit line
                    if (GetAutoCadLinearUnit() != "undefined")
                    {
                        f.WriteLine("LengthUnit: {0}", LengthUnit);
                    }

                    //write color attribute string
                    f.WriteLine("ColorAttribName: truecolor");

                    //write transformation matrix
                    f.WriteLine(TransformToString(transform));

                    f.WriteLine("InstanceID: {0}", handle);

                    // A null solid, passed by the Region and Body branch, skips the sub-entity
                    // lines but still records the file.
                    if (solid != null)
                    {
                        //get a pointer to the sub entity id property extension
                        IntPtr p = solid.QueryX(RXObject.GetClass(typeof(AssocPersSubentityIdPE)));
                        if (p == System.IntPtr.Zero)
                        {//if we don't have the sub entity id just return
                            _OperationsLog.AddToLog("no sub entity id pointer found, returning");
                            return;
                        }

                        //get the sub entity id property
                        AssocPersSubentityIdPE acs = RXObject.Create(p, false) as AssocPersSubentityIdPE;

                        var faces = acs.GetAllSubentities(solid, SubentityType.Face);
                        faces.ToList().ForEach(
                            x =>
                            {
                                try
                                {
                                    Color c = solid.GetSubentityColor(x);
                                    // Example: the 5th face was given RGB(0,0,5), so cval =
                                    // -1040187392 + 5 = -1040187387. The 300th face was given
                                    // RGB(0,1,44), which gives base + 300.
                                    int cval = _TrueColourBase + (c.Red * 65536) + (c.Green * 256) + c.Blue;
                                    f.WriteLine("FaceId: {1}, {1}, {0}", cval, x.IndexPtr.ToString());
                                }
                                catch (Autodesk.AutoCAD.Runtime.Exception e)
                                {
                                    _OperationsLog.AddToLog(string.Format("ExportTxtFile() Solid3d Face Id {0} no colour explicitly set, AutoCAD runtime exception thrown {1}", x, e));
                                }
                            });

                        var edges = acs.GetAllSubentities(solid, SubentityType.Edge);
                        edges.ToList().ForEach(x =>
                        {
                            try
                            {
                                Color c = solid.GetSubentityColor(x);
                                int cval = _TrueColourBase + (c.Red * 65536) + (c.Green * 256) + c.Blue;
                                f.WriteLine("EdgeId: {1}, {1}, {0}", cval, x.IndexPtr.ToString());
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception e)
                            {
                                _OperationsLog.AddToLog(string.Format("ExportTxtFile() Solid3d Edge Id {0} no colour explicitly set, AutoCAD runtime exception thrown {1}", x, e));
                            }
                        });
                    }

                    _GeometryFiles.Add(txtFileName);
                    _OperationsLog.AddToLog(string.Format("DwgOperations.ExportTxtFile, using solid, text file added for geometry transfer: {0}", txtFileName));
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception e)
            {
                _OperationsLog.AddToLog(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Writes all 16 entries of Matrix3d.ToArray in row-major order, comma-separated, with no
        /// trailing comma. The identity matrix gives "Transform: 1,0,0,0,0,1,0,0,0,0,1,0,0,0,0,1".
        /// The invariant culture keeps "." as the decimal mark, so the commas stay unambiguous
        /// separators.
        /// </summary>
        private string TransformToString(Matrix3d transform)
        {
            string transformstring = string.Empty;
            double[] elems = new double[16];
            elems = transform.ToArray();
            transformstring = "Transform: ";
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    transformstring += elems[i * 4 + j].ToString(CultureInfo.InvariantCulture);
                    transformstring += ",";
                }
            }
            transformstring += elems[12].ToString(CultureInfo.InvariantCulture); transformstring += ",";
            transformstring += elems[13].ToString(CultureInfo.InvariantCulture); transformstring += ",";
            transformstring += elems[14].ToString(CultureInfo.InvariantCulture); transformstring += ",";
            transformstring += elems[15].ToString(CultureInfo.InvariantCulture);

            return transformstring;
        }

        /// <summary>
        /// determines whether a layer is locked or not
        /// </summary>
        /// <param name="database"></param>
        /// <param name="layer"></param>
        /// <returns></returns>
        private bool IsLockedLayer(Database database, string layer)
        {
            // Opens the layer table in its own transaction and reads the named record. The result
            // stays false unless a record is found and it is locked.
            bool retvalue = false;

            database.UsingTransaction(
                (transaction =>
                    {
                        LayerTable lt = transaction.GetObject(database.LayerTableId, OpenMode.ForRead) as LayerTable;
                        LayerTableRecord ltr = transaction.GetObject(lt[layer], OpenMode.ForRead) as LayerTableRecord;

                        if (ltr != null)
                        {
                            if (ltr.IsLocked)
                            {
                                _OperationsLog.AddToLog(string.Format("IsLockedLayer() layer {0} is locked", layer));
                                retvalue = true;
                            }
                        }
                    }
                )
            );

            return retvalue;
        }

        /// <summary>
        /// Gives each face of the surface a distinct ACI colour so ExportTxtFile can report it. The
        /// counter starts at 1 and is incremented before use, so faces get 2, 3, 4 and so on. Edges
        /// restart at 2, so a face and an edge can share a colour and are told apart only by their
        /// FaceId and EdgeId prefixes.
        /// </summary>
        private void ColourSolidEdges(Database database, Surface surface)
        {
            _OperationsLog.AddToLog("DwgOperations.ColourSolidEdges, using surface");

            database.UsingModelSpaceWrite
                (
                (transaction, modelspace) =>
                {
                    IntPtr p = surface.QueryX(RXObject.GetClass(typeof(AssocPersSubentityIdPE)));
                    _OperationsLog.AddToLog("DwgOperations.ColourSolidEdges using surface, sub entity id pointer: " + p);
                    if (p == System.IntPtr.Zero)
                    {
                        _OperationsLog.AddToLog("No sub entity id pointer found, returning");
                        return;
                    }

                    // ExportBody opened the object for read, so it must be upgraded before
                    // SetSubentityColor can change it.
                    if (!surface.IsWriteEnabled)
                    {
                        surface.UpgradeOpen();
                    }

                    AssocPersSubentityIdPE acs = RXObject.Create(p, false) as AssocPersSubentityIdPE;

                    short colourIndex = 1;

                    var faces = acs.GetAllSubentities(surface, SubentityType.Face);
                    faces.ToList().ForEach(x =>
                        {
                            colourIndex++;
                            Color c = Color.FromColorIndex(ColorMethod.ByAci, colourIndex);
                            surface.SetSubentityColor(x, c);
                        });

                    colourIndex = 1;
                    var edges = acs.GetAllSubentities(surface, SubentityType.Edge);
                    edges.ToList().ForEach(x =>
                    {
                        colourIndex++;
                        Color c = Color.FromColorIndex(ColorMethod.ByAci, colourIndex);
                        surface.SetSubentityColor(x, c);
                    });
                }
                );
        }

        /// <summary>
        /// RGB variant for solids. The counter starts at 0 and is incremented before use, so the
        /// first face gets RGB(0,0,1). Edges restart at 1. These running numbers are what the
        /// Solid3d ExportTxtFile recovers after subtracting _TrueColourBase.
        /// </summary>
        private void ColourSolidEdges(Database database, Solid3d solid)
        {
            _OperationsLog.AddToLog("DwgOperations.ColourSolidEdges, using solid3d");

            database.UsingModelSpaceWrite
                (
                (transaction, modelspace) =>
                {
                    //get a pointer to the sub entity id property extension
                    IntPtr p = solid.QueryX(RXObject.GetClass(typeof(AssocPersSubentityIdPE)));
                    _OperationsLog.AddToLog("DwgOperations.ColourSolidEdges using solid3d, sub entity id pointer: " + p);
                    if (p == System.IntPtr.Zero)
                    {
                        _OperationsLog.AddToLog("No sub entity id pointer found, returning");
                        return;
                    }

                    if (!solid.IsWriteEnabled)
                    {
                        solid.UpgradeOpen();
                    }

                    AssocPersSubentityIdPE acs = RXObject.Create(p, false) as AssocPersSubentityIdPE;

                    int colourIndex = 0;

                    var faces = acs.GetAllSubentities(solid, SubentityType.Face);
                    faces.ToList().ForEach(x =>
                    {
                        colourIndex++;

                        Color c = CreateRgbColour(colourIndex);
                        solid.SetSubentityColor(x, c);
                    });

                    colourIndex = 0;
                    var edges = acs.GetAllSubentities(solid, SubentityType.Edge);
                    edges.ToList().ForEach(x =>
                    {
                        colourIndex++;

                        Color c = CreateRgbColour(colourIndex);
                        solid.SetSubentityColor(x, c);
                    });
                }
                );
        }

        /// <summary>
        /// Splits the count into three bytes, high to low. For example, 70000 gives red 1
        /// (70000/65536), green 17 (4464/256) and blue 112 (70000 % 256). The red cast truncates,
        /// so counts above 16,777,215 wrap around.
        /// </summary>
        private Color CreateRgbColour(int colourIndex)
        {
            byte redvalue = (byte)(colourIndex / 65536);
            byte greenvalue = (byte)(((colourIndex % 65536)) / 256);
            byte bluevalue = (byte)(colourIndex % 256);

            Color c = Color.FromRgb(redvalue, greenvalue, bluevalue);

            return c;
        }

        /// <summary>
        /// Builds &lt;temp&gt;/&lt;folder&gt;/&lt;drawing file name&gt;_&lt;counter&gt;.sat or
        /// .txt. For example, drawing plan.dwg with counter 4 gives plan.dwg_4.sat. The folder is
        /// created on every call, which succeeds if it already exists. An IOException is logged and
        /// the name is still returned, so the later write fails instead.
        /// </summary>
        private string CreateFileName(string targetFileName, string folder, bool isSatFile)
        {
            string retvalue = string.Empty;

            string filename = Path.GetFileName(targetFileName);

            string transferFilePath = Path.Combine(Path.GetTempPath(), folder);

            try
            {
                Directory.CreateDirectory(transferFilePath);
            }
            catch (IOException ex)
            {
                ex.Data.Add("transferFilePath", transferFilePath);
                OperationReturn opret = new OperationReturn() { Exception = ex };
                _OperationsLog.AddToOperationsLog(opret);
            }

            retvalue = Path.Combine(transferFilePath, string.Format("{0}_{1}", filename, _FileCounter));

            if (isSatFile)
            {
                retvalue = retvalue + ".sat";
            }
            else
            {
                retvalue = retvalue + ".txt";
            }

            return retvalue;
        }

        /// <summary>
        /// Gets all constraint parameters defined in the model - returns in the current linear units
        /// </summary>
        /// <param name="database"></param>
        public void GetConstraintParameters(Database database)
        {
            // Collects the model parameters from the explicit (dimensional) constraints, angular
            // ones first, plus the numeric user variables whose names do not clash with them. The
            // result is sorted by type and name, tagged entries are flagged, and everything is
            // published through Parameters. It returns early with Parameters null when there is no
            // associative network.
            _OperationsLog.AddToLog("DwgOperations.GetConstraintParameters, entering method");

            OperationReturn operation = new OperationReturn()
            {
                Operation = MethodBase.GetCurrentMethod().Name
                ,IsLiveLinkInternalOperation = false
            };

            List<IParameterEntity> parameters = null;

            // With no network, LastOperation is not updated, so handlers keep the previous result.
            if (!database.HasAssociativeNetwork())
            {
                Parameters = parameters;
                return;
            }
            string linearUnit = GetAutoCadLinearUnit();
            MeasurementUnitConverter muc = new MeasurementUnitConverter();
            // Reads the angular unit from the active document's database, not from the argument,
            // just as GetAutoCadLinearUnit does for the linear unit.
            string autocadAngularUnit = muc.GetAutocadAngularUnit(Active.Database.Aunits);

            database.UsingAssociativeNetwork(
                (transaction, associativeNetwork) =>
                {
                    double temp;
                    RXClass rxClassAssocVariable = RXObject.GetClass(typeof(AssocVariable));
                    // Every AssocVariable in the network is loaded. GetAllUserParameters keeps
                    // only the named ones whose expression is a plain number.
                    List<AssocVariable> allconstraints = GetAssocVariables(transaction, associativeNetwork, rxClassAssocVariable);
                    List<IParameterEntity> userparameters = GetAllUserParameters(linearUnit, allconstraints);
                    userparameters.ForEach(x => _OperationsLog.AddToLog(
                        string.Format("alluserparams Name: {0} Expression: {1}", x.Name, x.AutocadExpression)
                        ));

                    RXClass rxClassAssoc2dGroup = RXObject.GetClass(typeof(Assoc2dConstraintGroup));

                    // Only constraint groups are opened; other network members are filtered by
                    // their runtime class before opening.
                    var assoc2dConstraintGroups = (from objid in associativeNetwork.Cast<ObjectId>()
                                                   where objid.ObjectClass.IsDerivedFrom(rxClassAssoc2dGroup)
                                                   select transaction.GetObject(objid, OpenMode.ForRead) as Assoc2dConstraintGroup).ToList();

                    // Only ExplicitConstraint instances carry a value dependency on a variable, so
                    // only they become model parameters.
                    List<ExplicitConstraint> constraints = (from x in assoc2dConstraintGroups select x.Constraints).SelectMany(x => x).OfType<ExplicitConstraint>().ToList();
                    constraints.ToList().ForEach(x =>
                        _OperationsLog.AddToLog(string.Format("{0} : {1}",x, x.ValueDependencyId))
                        );
                    parameters = new List<IParameterEntity>();

                    List<IParameterEntity> anglecon = GetExplicitConstraintParameters(autocadAngularUnit, transaction, constraints, true);
                    if (anglecon != null && anglecon.Count() > 0)
                    {
                        parameters.AddRange(anglecon);
                    }
                    List<IParameterEntity> lengthcon = GetExplicitConstraintParameters(linearUnit, transaction, constraints, false);
                    if (lengthcon != null && lengthcon.Count() > 0)
                    {
                        parameters.AddRange(lengthcon);
                    }
                    
                    // Only parameters whose expression parses as a number under the current
                    // culture can be selected for transfer. For example, "25.4" qualifies and
                    // "d1*2" does not. Angular expressions are tested after their unit suffixes
                    // were stripped.
                    parameters.Where(x => Double.TryParse(x.RennetorExpression, out temp))
                        .ToList()
                        .ForEach(x =>
                        {
                            x.IsSelectableForTransfer = true;
                        });

                    if (userparameters != null && userparameters.Count() > 0 )
                    {
                        // Names must be unique within each list, since ToDictionary throws an
                        // ArgumentException on a duplicate key.
                        Dictionary<string, IParameterEntity> userparamdict = userparameters.ToDictionary(x=>x.Name);
                        Dictionary<string,IParameterEntity> parameterdict = parameters.ToDictionary(x=>x.Name);

                        foreach (string name in userparamdict.Keys)
                        {
                            _OperationsLog.AddToLog(string.Format("key: {0} : ", name));
                            // A user variable whose name already belongs to a model parameter is
                            // dropped, so the constraint-derived entry wins.
                            if (!parameterdict.ContainsKey(name))
                            {
                                _OperationsLog.AddToLog(string.Format("adding new key: {0}", name));
                                userparamdict[name].IsUserParameter = true;
                                userparamdict[name].ParameterType = "User Parameter";
                                parameterdict.Add(name, userparamdict[name]);
                                parameters.Add(userparamdict[name]);
                            }
                        }
                    }

                      // Model Parameter entries sort before User Parameter entries, and each group
                      // is ordered by name.
                      parameters = parameters.OrderBy(x => x.ParameterType)
                        .ThenBy(x => x.Name)
                        .ToList();

                      // The Select has side effects that only run because of the final ToList.
                      // Each parameter is checked in its own transaction, and every check also
                      // overwrites LastOperation.
                      parameters.Where(
                         x => IsEntityTaggedForSynchronization(database, x)
                          )
                          .Select(
                          x =>
                          {
                              x.IsSelectedForTransfer = true;
                              x.HasSynchronizationTag = true;
                              return x;
                          })
                          .ToList();
                });
           
            
            // The count is logged and Parameters replaced only after the network lambda finished,
            // so readers never see a half-built list.
            _OperationsLog.AddToLog(string.Format("parameters found {0}",parameters.Count()));
            Parameters = parameters;
            operation.OperationCode = OperationCode.OperationSuccess;
            LastOperation = operation;
        }

        /// <summary>
        /// The model may have mixed units - i.e. some lengths in mm some in cm or mixtures of metric and english.  This method will return a list
        /// of parameters which all have the same length unit where the length unit is the same as insunits
        /// </summary>
        /// <param name="database"></param>
        /// <param name="transaction"></param>
        /// <param name="explicitConstraints"></param>
        /// <returns></returns>
        private List<IParameterEntity> GetExplicitConstraintParameters(string unit, Transaction transaction, List<ExplicitConstraint> explicitConstraints,bool isAngularConstraint)
        {
            // Turns the explicit constraints of one kind (angular or linear) into parameter
            // entities. It follows each constraint's value dependency to the AssocVariable it
            // depends on, and tags each entity with the caller's AutoCAD unit and its converted
            // form.
            string rennetorUnit = string.Empty;
            List<AssocValueDependency> assocValueDependencies;

            if (isAngularConstraint)
            {
                // The transaction-taking OfType extension turns dependency ids into opened
                // AssocValueDependency objects of the requested type.
                assocValueDependencies = explicitConstraints.Where(x => x.IsAngular).Select(x => x.ValueDependencyId).OfType<AssocValueDependency>(transaction, OpenMode.ForRead).ToList();
            }
            else
            {
                assocValueDependencies = explicitConstraints.Where(x => !x.IsAngular).Select(x => x.ValueDependencyId).OfType<AssocValueDependency>(transaction, OpenMode.ForRead).ToList();
            }

            List<AssocVariable> variables = assocValueDependencies
                .Select(x => x.DependentOnObject).OfType<AssocVariable>(transaction, OpenMode.ForRead)
                .ToList();

            MeasurementUnitConverter muc = new MeasurementUnitConverter();
            if (isAngularConstraint)
            {
                rennetorUnit = muc.ConvertToRennetorAngularUnit(unit);
            }
            else
            {
                rennetorUnit = muc.ConvertToRennetorLengthUnit(unit);
            }

            // Every entry starts unselectable and untagged; GetConstraintParameters sets those
            // flags afterwards.
            var parameters = variables.Select(x => new ConstraintParameter()
                {
                    Name = x.Name,
                    AutocadExpression = x.Expression,
                    RennetorExpression = x.Expression,
                    Handle = x.Handle,
                    ObjectId = x.ObjectId,
                    AutocadUnit = unit,
                    RennetorUnit = rennetorUnit,
                    IsSelectableForTransfer = false,
                    IsUserParameter = false,
                    ParameterType = "Model Parameter",
                    HasSynchronizationTag = false
                })
                .ToList<IParameterEntity>();

            // The order matters: SetAngularUnits first reads each expression's suffix to pick its
            // unit, then ConvertToRennetorAngularParameters strips that suffix based on the unit
            // just chosen.
            if (isAngularConstraint)
            {
                parameters = SetAngularUnits(parameters);
                parameters = ConvertToRennetorAngularParameters(parameters);
            }

            return parameters;
        }

        /// <summary>
        /// Autocad treats gradians and surveyors units as angular units of measure
        /// rennetor convention is the these units imply a unit of measure of undefined - hence in the 
        /// expression cannot terminate in single character or explicit unit of measure declaration - these are all units of measure
        /// so have to strip off the final character
        /// </summary>
        /// <param name="constraintParameters"></param>
        /// <returns></returns>
        private List<IParameterEntity> ConvertToRennetorAngularParameters(List<IParameterEntity> constraintParameters)
        {
            // Works on the caller's list in place; the returned reference is the same list. Unit
            // names that match none of the branches leave the entry unchanged. For user
            // parameters, whose unit is a linear unit name, that is the normal path.
            List<IParameterEntity> converted = constraintParameters;
            MeasurementUnitConverter muc = new MeasurementUnitConverter();
            
            converted
                .ForEach(
                x =>
                {
                    if(x.AutocadUnit == "gradians")
                    {
                        x.RennetorUnit = "undefined";
                        // Example: "50g" becomes "50" with unit "undefined". TrimEnd is
                        // case-sensitive, so a capital "G" would stay.
                        x.RennetorExpression = x.RennetorExpression.TrimEnd(new char[] { 'g' });
                    }
                    else if (x.AutocadUnit == "radians")
                    {
                        x.RennetorExpression = x.RennetorExpression.TrimEnd(new char[] { 'r' });
                    }
                    else if(x.AutocadUnit == "surveyors units")
                    {
                        x.RennetorUnit = "undefined";
                        char[] charstrip = {'N','W','E','S'};
                        // Example: "N45d30'E" loses its bearing letters to become "45d30'", and
                        // the converter then turns that into decimal degrees. Only leading and
                        // trailing letters are trimmed, and only in upper case.
                        x.RennetorExpression =  x.RennetorExpression.TrimStart(charstrip);
                        x.RennetorExpression =  x.RennetorExpression.TrimEnd(charstrip);
                        x.RennetorExpression = x.RennetorExpression.Trim();
                        x.RennetorExpression = muc.ConvertToDecimalDegrees(x.RennetorExpression);
                    }
                    else if (x.AutocadUnit == "degrees-minutes-seconds")
                    {
                        x.RennetorUnit = "deg";
                        // Degrees-minutes-seconds is converted to a decimal value and labelled
                        // "deg".
                        x.RennetorExpression = muc.ConvertToDecimalDegrees(x.RennetorExpression);
                    }
                }
                );

            return converted;
        }

        /// <summary>
        /// AutoCAD model may contain mixed sets of angular units defined on constraints e.g. degrees - minutes and seconds and surveying units
        /// This method reads the expressions for the angular constraints and sets the the angular unit accordingly setting either
        /// degrees - minutes - seconds - or surveyors units
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private List<IParameterEntity> SetAngularUnits(List<IParameterEntity> parameters)
        {
            // Infers each angular parameter's unit from the shape of its expression, using the
            // AUNITS codes also passed from database.Aunits elsewhere. A trailing "r" gives 3 and
            // a trailing "g" gives 2. An expression containing d, ' or " gives 4 if it starts or
            // ends with a bearing letter (n, w, e or s), otherwise 1. Anything else, such as "30",
            // keeps the unit set by the caller.
            MeasurementUnitConverter muc = new MeasurementUnitConverter();
            List<IParameterEntity> retvalue = parameters;
            retvalue.ForEach(x =>
                    {
                        if (x.RennetorExpression.ToLower().Trim().EndsWith("r"))
                        {
                            x.AutocadUnit = muc.GetAutocadAngularUnit(3);
                            x.RennetorUnit = muc.ConvertToRennetorAngularUnit(x.AutocadUnit);
                        }
                        else if (x.RennetorExpression.ToLower().Trim().EndsWith("g"))
                        {
                            x.AutocadUnit = muc.GetAutocadAngularUnit(2);
                            x.RennetorUnit = muc.ConvertToRennetorAngularUnit(x.AutocadUnit);
                        }
                        else if (x.RennetorExpression.ToLower().Trim().Contains("d") ||
                            x.RennetorExpression.ToLower().Trim().Contains("'") || x.RennetorExpression.ToLower().Trim().Contains("\""))
                        {
                            if (x.RennetorExpression.ToLower().Trim().StartsWith("n") ||
                                x.RennetorExpression.ToLower().Trim().StartsWith("w") ||
                                x.RennetorExpression.ToLower().Trim().StartsWith("e") ||
                                x.RennetorExpression.ToLower().Trim().StartsWith("s") ||
                                x.RennetorExpression.ToLower().Trim().EndsWith("n") ||
                                x.RennetorExpression.ToLower().Trim().EndsWith("w") ||
                                x.RennetorExpression.ToLower().Trim().EndsWith("e") ||
                                x.RennetorExpression.ToLower().Trim().EndsWith("s"))
                            {
                                x.AutocadUnit = muc.GetAutocadAngularUnit(4);
                                x.RennetorUnit = muc.ConvertToRennetorAngularUnit(x.AutocadUnit);
                            }
                            else
                            {
                                x.AutocadUnit = muc.GetAutocadAngularUnit(1);
                                x.RennetorUnit = muc.ConvertToRennetorAngularUnit(x.AutocadUnit);
                            }
                        }
                    }
            );

            
            return retvalue;
        }


        /// <summary>
        /// gets all the user parameters (AssocVariables) defined in the model.  These cannot be linked to RENNETOR
        /// but they need to be exported - so that they can be included in the synchronization
        /// passed into method assumes that the active document is already set.
        /// </summary>
        /// <param name="autocadUnit"></param>
        /// <param name="allconstraints"></param>
        /// <returns></returns>
        private List<IParameterEntity> GetAllUserParameters(string autocadUnit, List<AssocVariable> allconstraints)
        {
            // Lowercasing and trimming before each test means "1.2R" and " 1.2r" both count as
            // radians here, although the later TrimEnd only removes a lower-case "r".
            string insUnitString = GetAutoCadLinearUnit();
            double temp;

            MeasurementUnitConverter muc = new MeasurementUnitConverter();
            string rennetorLinearUnit = muc.ConvertToRennetorLengthUnit(autocadUnit);

            // Only named variables with a plain numeric expression qualify. For example, Width =
            // "250" is kept and Width = "d1*2" is dropped. The survivors start selectable and
            // carry the caller's linear unit in both conventions.
            List<IParameterEntity> retvalue =
                allconstraints.Cast<AssocVariable>()
                .Where(item => !string.IsNullOrWhiteSpace(item.Name))
                .Where(item => Double.TryParse(item.Expression, out temp))
                .Select(item =>
                    new ConstraintParameter()
                    {
                        Name = item.Name,
                        AutocadExpression = item.Expression,
                        RennetorExpression = item.Expression,
                        Handle = item.Handle,
                        ObjectId = item.ObjectId
                        , IsSelectableForTransfer = true
                        , IsUserParameter = true
                        , ParameterType = "User Parameter"
                        ,AutocadUnit = autocadUnit //already in Autocad convention
                        ,RennetorUnit = rennetorLinearUnit  //in rennetor recognized convention
                        , HasSynchronizationTag = false
                    })
                    .ToList<IParameterEntity>();

            // Runs the angular suffix stripping over the user parameters as well. Their unit is a
            // linear unit name, so entries pass through unchanged unless that name equals one of
            // the four angular names tested there.
            retvalue = ConvertToRennetorAngularParameters(retvalue);
            return retvalue;
        }

        private List<AssocVariable> GetAssocVariables(Transaction transaction, IEnumerable<ObjectId> associativeNetwork,RXClass assocVariableRxObject)
        {
            // Null ids are removed and the class is checked before opening, so only AssocVariable
            // objects are read through the transaction.
            List<AssocVariable> retvalue = associativeNetwork.Cast<ObjectId>()
                        .Where(objid => objid != ObjectId.Null)
                        .Where(objid => objid.ObjectClass.IsDerivedFrom(assocVariableRxObject))
                        .Select(objid => transaction.GetObject(objid, OpenMode.ForRead) as AssocVariable)
                        .ToList();

            return retvalue;
        }


        /// <summary>
        /// The autocad association status bar sets the linear unit to inches - even when the drawing is metric
        /// this is because the model may contain altercad specific objects.  Unless these are deleted Autocad reports they are only
        /// capable of working in english units - even though they might be plugged into a metric model.  Hence these invisible sub
        /// objects are simply confusing - and there's not really anything that can be done about this short of deleting the objects,
        /// somehow translating the model back into an autocad only data format or get the software vendors to fix the problem
        /// </summary>
        /// <returns></returns>
        private string GetAutoCadLinearUnit()
        {
            // Uses INSUNITS of the active database when it is defined. Otherwise it falls back to
            // the INSUNITSDEFTARGET system variable, where 0 yields "undefined" and any other
            // value the UnitsValue enum name. For example, 4 gives "Millimeters".
            if (Active.Database.Insunits != UnitsValue.Undefined)
            {
                return Active.Database.Insunits.ToString();
            }
            var insUnitInt = Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("INSUNITSDEFTARGET"));

            if (insUnitInt == 0)
            {
                return "undefined";
            }
            return ((UnitsValue)insUnitInt).ToString();
        }

        /// <summary>
        /// returns a list of IDrawingEntity identifiers for entities which are dependent on the given constraint parameters
        /// </summary>
        /// <param name="database"></param>
        /// <param name="constraintParameters"></param>
        /// <returns></returns>
        public IEnumerable<IDrawingEntity> GetDependentDrawingEntities(Database database, IEnumerable<IParameterEntity> constraintParameters)
        {
            // Walks constraint groups to explicit constraints, then to their connected geometries,
            // then to geometry dependencies, and finally to the entities those dependencies point
            // at. Each entity is wrapped with only its handle and id. There is no de-duplication,
            // so an entity linked to several constraints appears several times. On an AutoCAD
            // failure the result is null.
            OperationReturn operation = new OperationReturn()
            {
                Operation = MethodBase.GetCurrentMethod().Name
            };

            IEnumerable<IDrawingEntity> retvalue = null;
            try
            {

                database.UsingAssociativeNetwork(
                            (transaction, associativeNetwork) =>
                            {
                                var assoc2dConstraintGroups = associativeNetwork
                                    .Where(x => x != ObjectId.Null)
                                    .OfType<Assoc2dConstraintGroup>(transaction, OpenMode.ForRead);

                                var constraints = assoc2dConstraintGroups.SelectMany(x => x.Constraints).OfType<ExplicitConstraint>();
                                var constrainedgeom = constraints.SelectMany(x => x.ConnectedGeometries);
                                var assocgeomdependencies = constrainedgeom
                                    .Where(x => x.GeomDependencyId != ObjectId.Null)
                                    .Select(x => x.GeomDependencyId)
                                    .OfType<AssocGeomDependency>(transaction, OpenMode.ForRead);

                                var entities = assocgeomdependencies
                                    .Select(x => x.DependentOnObject)  
                                    .OfType<Entity>(transaction, OpenMode.ForRead);

                                var retvalues = entities
                                    .Select(x => new ConstraintParameter() {Handle = x.Handle, ObjectId = x.ObjectId});

                                // ToList must stay inside the lambda: the chained queries open
                                // objects through the transaction, and they must be evaluated
                                // while it is still live.
                                retvalue = retvalues.ToList<IDrawingEntity>();
                            });
                operation.OperationCode = OperationCode.OperationSuccess;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception e)
            {
                operation.Exception = e;
                operation.OperationCode = OperationCode.OperationError;
                operation.ErrorDescription = e.ToString();
                operation.LastError = e.Message;
                _OperationsLog.AddToOperationsLog(operation);
                _OperationsLog.WriteLogsToFile();
            }

            LastOperation = operation;

            return retvalue;
        }

        /// <summary>
        /// Returns whatever the network yields as AssocNetwork objects opened for read through the
        /// callback's transaction.
        /// </summary>
        public IEnumerable<AssocNetwork> GetAssociativeNetwork(Database database)
        {
            IEnumerable<AssocNetwork> retvalue = null;

            database.UsingAssociativeNetwork(
                (transaction, associativeNetwork) =>
                {
                    retvalue = associativeNetwork.OfType<AssocNetwork>(transaction, OpenMode.ForRead);
                });
            return retvalue;
        }

        /// <summary>
        /// In general if we setup objects programmatically they will not include actions or other operations.  Actions take place synchronously always
        /// and will alter the variables in the associative network when a dependent object (variable in this case) is manipulated.  I would consider this a bug
        /// unless its useful for some reason - but it messes up the synchronization to have actions rewriting the expressions on variables that are programmatically
        /// set.  Hence to determine whether an object was programmatically set the easiest way is by using extension dictionaries - these dictionaries can hold some sort
        /// of tag (we could use an autocad structure - ACRx file - or something else - but they're kludgy to use, fast forward we went with a variant style approach using an xrecord
        /// (that is the record can hold any basic type of information).
        /// </summary>
        /// <param name="database"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public void TagEntityForSynchronization(Database database, IParameterEntity entity)
        {
            // Locks the document because this change can arrive from outside a command, where
            // AutoCAD needs a document lock before the database can be modified.
            using (Active.ActiveDocument.LockDocument())
            {
                AddEntitySynchronizationTag(database, entity, true);
            }
        }

        /// <summary>
        /// the extension dictionary key - can be anything the combination of key and rennetor constant /parameter tag has to be unique
        /// </summary>
        /// <returns></returns>
        private string GetExtensionDictionaryKey()
        {
            // The single key shared by tagging, checking and untagging. Changing it orphans tags
            // already saved in drawings.
            return "Rennetor";
        }

        /// <summary>
        /// adding the parameter synchronization tag is currently done via XRecords - this was not the first
        /// attempt - I had initially tried to use the symbol table with xdata - i.e. using a registered application
        /// and naming it RENNETOR
        /// </summary>
        /// <param name="database"></param>
        /// <param name="entity"></param>
        private void AddEntitySynchronizationTag(Database database, IParameterEntity entity, bool includeForRennetorTransfer)
        {
            // Writes an Xrecord under the fixed key in the target object's extension dictionary.
            // The dictionary is not created here. If the object has none, the id is Null, the open
            // fails, and the catch records an error.
            OperationReturn operation = new OperationReturn()
            {
                Operation = MethodBase.GetCurrentMethod().Name
            };

            database.UsingModelSpace(
                (transaction, modelspace) =>
                {
                    DBObject targetObject = null;
                    ObjectId targetExtensionDictionaryObjectId = ObjectId.Null;
                    DBDictionary targetExtensionDictionary = null;
                    ResultBuffer xrdataitems = null;
                    Xrecord xrecord = null;
                    try
                    {
                        targetObject = transaction.GetObject(entity.ObjectId, OpenMode.ForRead);

                        targetExtensionDictionaryObjectId = targetObject.GetExtensionDictionaryId();
                        targetExtensionDictionary = transaction.GetObject(targetExtensionDictionaryObjectId, OpenMode.ForRead) as DBDictionary;

                        var key = GetExtensionDictionaryKey();

                        // An existing entry is left untouched. Tagging twice changes nothing, and
                        // a record written earlier without the marker stays unmarked.
                        if (!targetExtensionDictionary.Contains(key))
                        {
                            xrecord = new Xrecord();
                            xrdataitems = new ResultBuffer();

                            // The record holds the entity name, its handle and, when requested,
                            // the synchronization marker, all as ASCII strings. The checker only
                            // looks for a value equal to the marker, so the first two values are
                            // informational.
                            xrdataitems.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, entity.Name.ToString()));
                            xrdataitems.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, entity.Handle.ToString()));

                            //part of this is an extremely ugly fix - Rennetor may not acknowledge dependent parameters which
                            //do not have either user parameter names or are explictly parameterized to RENNETOR
                            //As this is only a spatial reference there will not be any problems from a synchronization perspective - so
                            //force such parameters to export to RENNETOR
                            if (includeForRennetorTransfer)
                            {
                                xrdataitems.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, _ParameterSynchronizationTag));
                            }


                            xrecord.Data = xrdataitems;

                            targetExtensionDictionary.UpgradeOpen();
                            targetExtensionDictionary.SetAt(key, xrecord);

                            // Registers the new Xrecord with the transaction so it is committed
                            // with it; the summary below explains why this matters for reading the
                            // tag back.
                            transaction.AddNewlyCreatedDBObject(xrecord, true);
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception e)
                    {

                        operation.Exception = e;
                        operation.OperationCode = OperationCode.OperationError;
                        operation.ErrorDescription = e.ToString();
                        operation.LastError = e.Message;
                        _OperationsLog.AddToOperationsLog(operation);
                        _OperationsLog.WriteLogsToFile();
                    }
                    finally
                    {
                        // Disposes the managed wrappers opened in this scope on every path.
                        if (targetObject != null)
                        {
                            targetObject.Dispose();
                        }

                        if (targetExtensionDictionary != null)
                        {
                            targetExtensionDictionary.Dispose();
                        }

                        if (xrdataitems != null)
                        {
                            xrdataitems.Dispose();
                        }

                        if (xrecord != null)
                        {
                            xrecord.Dispose();
                        }
                    }
                });

            // On success OperationCode is never set in this method, so it keeps OperationReturn's
            // default.
            LastOperation = operation;
            return;
        }


        /// <summary>
        /// while it is easy enough to set an extension dictionary to an entity - without having first increased the xrecord reference count you will
        /// never be able to read it again.  Finding the extension dictionary is only one part of the puzzle - the problem was that records were
        /// being created - but they could never be found again to be read.  Reading the extension dictionary is easy enough - providing the object
        /// already exists - i.e. it was read from the file - then it has an appropriate reference count.  Conversely if it was just created - it will
        /// not have a reference count (unless it was added as a new object to a transaction) and there is no way to examine it
        /// </summary>
        /// <param name="database"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool IsEntityTaggedForSynchronization(Database database, IParameterEntity entity)
        {
            // Returns true only when the object has a live extension dictionary holding the key,
            // and one of the Xrecord values equals the marker by string comparison. A missing
            // dictionary, an erased one, a missing key or no matching value all give false.
            // AutoCAD errors also give false, after being logged with the entity details.
            OperationReturn operation = new OperationReturn()
            {
                Operation = MethodBase.GetCurrentMethod().Name
            };

            bool retvalue = false;

            database.UsingModelSpace(
                (transaction, modelspace) =>
                {
                    DBObject targetObject = null;
                    ObjectId targetExtensionDictionaryObjectId = ObjectId.Null;
                    DBDictionary targetExtensionDictionary = null;

                    try
                    {
                        targetObject = transaction.GetObject(entity.ObjectId, OpenMode.ForRead);

                        targetExtensionDictionaryObjectId = targetObject.GetExtensionDictionaryId();
                        // Objects without an extension dictionary report a Null id, which ends the
                        // check with false instead of throwing.
                        if (targetExtensionDictionaryObjectId != ObjectId.Null)
                        {
                            targetExtensionDictionary = transaction.GetObject(targetExtensionDictionaryObjectId, OpenMode.ForRead) as DBDictionary;

                            if (targetExtensionDictionary != null && !targetExtensionDictionary.IsErased)
                            {
                                var key = GetExtensionDictionaryKey();

                                if (targetExtensionDictionary.Contains(key))
                                {
                                    Xrecord xrecord = transaction.GetObject(targetExtensionDictionary.GetAt(key), OpenMode.ForRead, false) as Xrecord;

                                    foreach (TypedValue record in xrecord.Data)
                                    {
                                        // Values are compared through ToString with case-sensitive
                                        // equality, so the marker must match exactly.
                                        if (record.Value.ToString().Equals(_ParameterSynchronizationTag))
                                        {
                                            _OperationsLog.AddToLog(string.Format("entity {0} has tag for synchronization: {1}", entity.Name, record.Value));
                                            retvalue = true;
                                            break;
                                        }
                                    }
                                    if (!retvalue)
                                    {
                                        _OperationsLog.AddToLog("no synchronization tag found");
                                    }
                                }
                            }
                        }
                        operation.OperationCode = OperationCode.OperationSuccess;
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception e)
                    {
                        // Attaches the entity and dictionary details to the exception so the
                        // logged record shows which object failed.
                        e.Data.Add("entityname", entity.Name);
                        e.Data.Add("targetentityid", entity.ObjectId.ToString());
                        e.Data.Add("extensiondictionaryid", targetExtensionDictionaryObjectId.ToString());
                        e.Data.Add("extensiondictionary", targetExtensionDictionary);

                        operation.Exception = e;
                        operation.OperationCode = OperationCode.OperationError;
                        operation.ErrorDescription = e.ToString();
                        operation.LastError = e.Message;

                        _OperationsLog.AddToOperationsLog(operation);
                        _OperationsLog.WriteLogsToFile();

                    }
                    finally
                    {
                        if (targetObject != null)
                        {
                            targetObject.Dispose();
                        }

                        if (targetExtensionDictionary != null)
                        {
                            targetExtensionDictionary.Dispose();
                        }
                    }

                });

            LastOperation = operation;
            return retvalue;
        }


        /// <summary>
        /// see comments in add entity synchronization method - because the extension dictionary isn't deleted if the xrecord is,
        /// must also manually remove the extension dictionary if the xrecord is removed
        /// </summary>
        /// <param name="database"></param>
        /// <param name="entity"></param>
        public void UnTagEntityForSynchronization(Database database, IParameterEntity entity)
        {
            // Removes the key entry only when the marker check passes, so an Xrecord without the
            // marker is left in place. Only the key is removed; the extension dictionary object
            // itself remains. If the entity was not tagged, LastOperation is not updated.
            OperationReturn operation = new OperationReturn()
            {
                Operation = MethodBase.GetCurrentMethod().Name
            };

            // The check runs in its own scope and also sets LastOperation, before the removal
            // scope opens.
            if (IsEntityTaggedForSynchronization(database, entity))
            {
                database.UsingModelSpace((transaction, modelspace) =>
                {
                    DBObject targetObject = null;
                    ObjectId objectIdExtensionDictionary = ObjectId.Null;
                    DBDictionary extensionDictionary = null;

                    try
                    {
                        targetObject = transaction.GetObject(entity.ObjectId, OpenMode.ForRead);
                        objectIdExtensionDictionary = targetObject.GetExtensionDictionaryId();
                        extensionDictionary = transaction.GetObject(objectIdExtensionDictionary, OpenMode.ForRead) as DBDictionary;

                        var key = GetExtensionDictionaryKey();

                        if (extensionDictionary.Contains(key))
                        {
                            // Upgrade to write only once the key is known to exist, so untagged
                            // dictionaries are never opened for write.
                            extensionDictionary.UpgradeOpen();
                            extensionDictionary.Remove(key);
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception e)
                    {
                        operation.Exception = e;
                        operation.OperationCode = OperationCode.OperationError;
                        operation.ErrorDescription = e.ToString();
                        operation.LastError = e.Message;
                        _OperationsLog.AddToOperationsLog(operation);
                        _OperationsLog.WriteLogsToFile();
                        LastOperation = operation;
                    }
                    LastOperation = operation;
                });
            }
        }

        #region ExampleCode_GetExtensionDictionary

        /// <summary>
        /// Scans every xdata value for the literal synchronize string whatever application group it
        /// belongs to. The loop does not stop at the first match.
        /// </summary>
        public bool HasXdataSyncTag(Database database, IParameterEntity parameter)
        {
            bool retvalue = false;
            database.UsingModelSpace(
                (transaction, modelspace) =>
                {
                    DBObject targetObject = null;
                    ResultBuffer xdata = null;
                    try
                    {
                        targetObject = transaction.GetObject(parameter.ObjectId, OpenMode.ForRead);
                        xdata = targetObject.XData;
                        if (xdata != null)
                        {
                            foreach (TypedValue val in xdata)
                            {
                                if (string.Equals(val.Value.ToString(),"RENNETOR_Synchronize"))
                                {
                                    retvalue = true;
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (xdata != null)
                        {
                            xdata.Dispose();
                        }
                    }

                }
                );
            return retvalue;
        }

        /// <summary>
        /// Attaches xdata under the RENNETOR application name. Registration comes first, because
        /// AutoCAD rejects xdata whose application name is not in the RegAppTable.
        /// </summary>
        public void AddXdataSyncTag(Database database, IParameterEntity parameter)
        {
            database.UsingModelSpaceWrite(
                (transaction,modelspace) =>
                {
                    DBObject targetObject = null;
                    ResultBuffer xdata = null;

                    try
                    {
                        targetObject = transaction.GetObject(parameter.ObjectId, OpenMode.ForWrite);

                        AddRegisteredApplicationTableRecord(database, "RENNETOR");

                        xdata = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.ExtendedDataRegAppName,"RENNETOR")
                        ,new TypedValue((int)DxfCode.ExtendedDataAsciiString,"RENNETOR_Synchronize")});

                        targetObject.XData = xdata;
                    }
                    finally{
                        if (xdata != null)
                        {
                            xdata.Dispose();
                        }
                    }
                }

                );
        }

        public void RemoveXdataSyncTag(Database database, IParameterEntity parameter)
        {
            database.UsingModelSpaceWrite(
                (transaction, modelspace) =>
                {
                    DBObject targetObject = null;
                    ResultBuffer xdata = null;

                    try
                    {
                        targetObject = transaction.GetObject(parameter.ObjectId, OpenMode.ForWrite);
                        targetObject.XData = xdata;
                    }
                    finally
                    {
                        if (xdata != null)
                        {
                            xdata.Dispose();
                        }
                    }
                }

                );
        }

        /// <summary>
        ///    Adds the given application name as a registered application to the database
        ///    if it is not registered yet.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="applicationName"></param>
        public void AddRegisteredApplicationTableRecord(Database database,string applicationName)
        {
            // Adds the name to the RegAppTable only if it is missing, so repeated calls are
            // harmless. The table is upgraded to write only when a record is actually added.
            database.UsingModelSpaceWrite(
                (transaction, modelspace) =>
                {
                    RegAppTable rat = transaction.GetObject(database.RegAppTableId, OpenMode.ForRead, false) as RegAppTable;
                    if (!rat.Has(applicationName))
                    {
                        rat.UpgradeOpen();
                        RegAppTableRecord ratr = new RegAppTableRecord();
                        ratr.Name = applicationName;
                        rat.Add(ratr);
                        transaction.AddNewlyCreatedDBObject(ratr, true);
                    }
                }
            );

            return;
        }

        /// <summary>
        /// Closes every document without saving. Returns true only when all of them closed without
        /// an AutoCAD exception; a failure is swallowed and reported only through the false result.
        /// </summary>
        public bool CloseAllDrawings(DocumentCollection documents)
        {
            bool retvalue = false;

            try
            {
                foreach (Document d in documents)
                {
                    d.CloseAndDiscard();
                }
                retvalue = true;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
            return retvalue;
        }
        #endregion ExampleCode_GetExtensionDictionary

        /// <summary>
        /// if rennetor is running the ideal is to interact with the file which is open rather than closing it and reopening it - but if the file is closed
        /// it can be opened.  If Autocad is running - and multiple files are open - the host must be the active document when this is done  The
        /// intent is that we use the activedocument to call this method.
        /// </summary>
        /// <param name="model"></param>
        public void OpenFile(string model)
        {
            // Opens an existing drawing for writing and makes it the active document. Later
            // operations read Active.Editor and Active.Database, so they act on the drawing that
            // is active. A missing file is not an error: OperationCode keeps its default and
            // LastOperation is still assigned.
            OperationReturn operation = new OperationReturn()
            {
                Operation = MethodBase.GetCurrentMethod().Name
            };

            _OperationsLog.AddToLog(string.Format("DwgOperations.OpenFile, Sync Context: {0}",Active.SyncContext));
            _OperationsLog.AddToLog("DwgOperations.OpenFile, model: " + model);

            try
            {

                if (File.Exists(model))
                {
                    _OperationsLog.AddToLog("DwgOperations.OpenFile, file exists");
                    DocumentCollection docs = Active.Documents;
                    _OperationsLog.AddToLog("DwgOperations.OpenFile, got the document manager");
                    // Logs whether the call runs in application context, which is needed to open
                    // documents from outside a command.
                    _OperationsLog.AddToLog(docs.IsApplicationContext ? "DwgOperations.OpenFile, is in correct application context" : "DwgOperations.OpenFile, is not in correct application context");
                    Document doc = docs.Open(model, false);
                    Active.WriteMessage(string.Format("opening model {0}\n", model));

                    if (!doc.IsActive)
                    {
                        _OperationsLog.AddToLog("DwgOperations.OpenFile, setting the active document");
                        docs.MdiActiveDocument = doc;
                    }

                    Active.WriteMessage("DwgOperations.OpenFile, opened model\n");

                    _OperationsLog.AddToLog("DwgOperations.OpenFile, opening file");

                    operation.OperationCode = OperationCode.OperationSuccess;
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception e)
            {
                _OperationsLog.AddToLog("DwgOperations.OpenFile AutoCAD runtime exception thrown");
                e.Data.Add("model", model);

                operation.Exception = e;
                operation.OperationCode = OperationCode.OperationError;
                operation.LastError = _ErrorMessageResources.GetResourceString("Error_openModel_Failed");
                operation.ErrorDescription = _ErrorMessageResources.GetResourceString("Error_openModel_Failed_Description");
                _OperationsLog.AddToOperationsLog(operation);
                _OperationsLog.WriteLogsToFile();

            }
            LastOperation = operation;
            _OperationsLog.AddToLog("DwgOperations.OpenFile, returning from method");
        }

        /// <summary>
        /// Closes every document first, letting the user save modified ones, and then quits.
        /// ShutdownAutocad sets LastOperation itself, and this method overwrites it just after.
        /// </summary>
        public void CloseAutoCad()
        {
            OperationReturn operation = new OperationReturn()
            {
                Operation = MethodBase.GetCurrentMethod().Name
            };

            try
            {
                CloseAllDocuments();
                ShutdownAutocad();

                operation.OperationCode = OperationCode.OperationSuccess;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception e)
            {
                operation.OperationCode = OperationCode.OperationError;

                operation.Exception = e;
                operation.LastError = _ErrorMessageResources.GetResourceString("Error_quit_Failed");
                operation.ErrorDescription = _ErrorMessageResources.GetResourceString("Error_quit_Failed_Description");
                _OperationsLog.AddToOperationsLog(operation);
                _OperationsLog.WriteLogsToFile();
            }

            LastOperation = operation;

        }

        /// <summary>
        /// Saves the active document's database, not one passed in, under the given name. It uses
        /// the current DWG format and keeps the drawing's existing security parameters.
        /// </summary>
        public void SaveDwgDatabase(string filename)
        {
            OperationReturn operation = new OperationReturn()
            {
                Operation= MethodBase.GetCurrentMethod().Name
            };

            try
            {
                Document doc = Active.ActiveDocument;
                doc.Database.SaveAs(filename,true,DwgVersion.Current,doc.Database.SecurityParameters );
                operation.OperationCode = OperationCode.OperationSuccess;
            }
            catch(Autodesk.AutoCAD.Runtime.Exception e)
            {
                operation.Exception = e;
                operation.OperationCode = OperationCode.OperationError;
                operation.LastError = _ErrorMessageResources.GetResourceString("Error_saveModel_Failed");
                operation.ErrorDescription = _ErrorMessageResources.GetResourceString("Error_saveModel_Failed_Description");
                _OperationsLog.AddToOperationsLog(operation);
                _OperationsLog.WriteLogsToFile();
            }
            LastOperation = operation;
        }


        /// <summary>
        /// Each document goes through CloseDocument, which may prompt the user before discarding
        /// it.
        /// </summary>
        private void CloseAllDocuments()
        {
            DocumentCollection documents = Active.Documents;
            foreach (Document doc in documents)
            {
                CloseDocument(doc);
            }
        }

        private static void CloseDocument(Document document)
        {
            // Sent only while a command is running, so that command is cancelled before the
            // document is made active and closed.
            string escape = ((char)0x3).ToString() + (char)0x3; // Control+C Escape character

            if (!string.IsNullOrEmpty(document.CommandInProgress))
            {
                document.SendStringToExecute(escape, true, true, true);
            }

            // Read-only documents cannot be saved, so they are discarded without a prompt.
            if (document.IsReadOnly)
            {
                document.CloseAndDiscard();
                return;
            }

            // DBMOD is read from the active document
            Active.Documents.MdiActiveDocument = document;
            Object dbMod = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DBMOD");

            // A non-zero DBMOD means unsaved changes. Only then is the user asked; choosing Yes
            // saves over the document's own path before the unconditional discard.
            if (Convert.ToInt16(dbMod, CultureInfo.InvariantCulture) != 0)
                if (System.Windows.Forms.MessageBox.Show("Do you wish to save this drawing?", "Save Drawing", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    document.Database.SaveAs(document.Name, true, DwgVersion.Current, document.Database.SecurityParameters);
                }

            document.CloseAndDiscard();
        }

        /// <summary>
        /// Quits only once no documents remain open. If a close failed or was blocked, it reports
        /// the quit failure instead.
        /// </summary>
        private void ShutdownAutocad()
        {
            OperationReturn operation = new OperationReturn();

            if (Active.Documents.Count < 1)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Quit();
                operation.OperationCode = OperationCode.OperationSuccess;
            }
            else
            {
                operation.LastError = _ErrorMessageResources.GetResourceString("Error_quit_Failed");
                operation.ErrorDescription = _ErrorMessageResources.GetResourceString("Error_quit_Failed_Description");
                operation.OperationCode = OperationCode.OperationError;
                _OperationsLog.AddToOperationsLog(operation);
                _OperationsLog.WriteLogsToFile();
            }
            LastOperation = operation;
        }

        /// <summary>
        /// Discards the given document without saving. On failure the file name and sync context
        /// are attached to the exception for the log.
        /// </summary>
        public void CloseDwg(Document document)
        {
            _OperationsLog.AddToLog("DwgOperations.CloseDwg, attempting to close and discard current AutoCAD file");

            OperationReturn operation = new OperationReturn()
            {
                Operation = MethodBase.GetCurrentMethod().Name
            };

            try
            {
                document.CloseAndDiscard();
                operation.OperationCode = OperationCode.OperationSuccess;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception e)
            {
                _OperationsLog.AddToLog("DwgOperations.CloseDwg, AutoCAD runtime exception thrown");
                e.Data.Add("filename", document.Name);
                e.Data.Add("synccontext", Active.SyncContext.ToString());

                operation.Exception = e;
                operation.OperationCode = OperationCode.OperationError;
                operation.LastError = _ErrorMessageResources.GetResourceString("Error_close_Failed");
                operation.ErrorDescription = _ErrorMessageResources.GetResourceString("Error_close_Failed_Description");
                _OperationsLog.AddToOperationsLog(operation);
                _OperationsLog.WriteLogsToFile();
            }
            LastOperation = operation;
        }


        /// <summary>
        /// Reloads the model's parameters through GetConstraintParameters, which replaces
        /// Parameters and LastOperation, and matches incoming items by name. A parameter is written
        /// only when the model's value differs from both the incoming RennetorExpression and its
        /// RoundedExpression. The new value comes from AutocadExpression. Names missing from the
        /// model are collected into a warning, and a failed item does not stop the loop.
        /// </summary>
        public void SetConstraintParameterExpressions(Database database, IEnumerable<IParameterEntity> constraintparameters)
        {
            OperationReturn operation = new OperationReturn()
            {
                Operation = MethodBase.GetCurrentMethod().Name
                ,OperationCode = OperationCode.OperationSuccess};

            _OperationsLog.AddToLog(operation.Operation);

            constraintparameters.ToList().ForEach(
                x => _OperationsLog.AddToLog(
                string.Format("attempting to update parameter: {0} exp: {1} rounded exp: {2}",
                x.Name, x.AutocadExpression,x.RoundedExpression)
                )
                );

            GetConstraintParameters(database);

            // Parameters is null when the drawing has no associative network, so both null and
            // empty end the call successfully with nothing to do.
            if (Parameters == null || Parameters.Count() == 0)
            {
                _OperationsLog.AddToLog("DwgOperations.SetConstraintParameterExpressions() no parameters found in current model, returning");

                LastOperation = operation;
                return;
            }

            IEnumerable<IParameterEntity> parameters = Parameters;

            parameters.ToList().ForEach(
                            x => _OperationsLog.AddToLog(
                            string.Format("found in model parameter: {0} exp: {1} rounded exp: {2}",
                            x.Name, x.AutocadExpression, x.RoundedExpression)
                            )
                        );

            // Building the lookup throws ArgumentException if two model parameters share a name.
            Dictionary<string, IParameterEntity> parameterLookup = parameters
                .ToDictionary(x => x.Name, x => x);

            string errormessage = string.Empty;
            List<string> parametersNotFound = new List<string> ();

            foreach (IParameterEntity item in constraintparameters)
            {
                if (parameterLookup.ContainsKey(item.Name))
                {
                    // Example: the model holds "25.4", the incoming value is "25.40001" and its
                    // rounded form is "25.4". The second comparison matches, so no write happens
                    // and no rounding churn reaches the drawing.
                    if (parameterLookup[item.Name].RennetorExpression != item.RennetorExpression && parameterLookup[item.Name].RennetorExpression != item.RoundedExpression)
                    {
                        database.UsingModelSpaceWrite(
                                (transaction, modelspace) =>
                                {
                                    AssocVariable av = null;
                                    ResultBuffer resbuf = null;

                                    try
                                    {
                                        _OperationsLog.AddToLog(
                                            string.Format("attempting to update parameter with name {0} from old value {1} to new value {2}",
                                                            item.Name,parameterLookup[item.Name].AutocadExpression, item.AutocadExpression));

                                        // Each update gets its own write scope, so a failure on
                                        // one variable does not undo the ones already written.
                                        av = transaction.GetObject(parameterLookup[item.Name].ObjectId, OpenMode.ForWrite) as AssocVariable;

                                        //set the new value expression
                                        av.SetExpression(
                                            item.AutocadExpression,
                                            string.Empty,
                                            true,
                                            true,
                                            ref errormessage,
                                            true
                                            );

                                        // Evaluates the new expression into a result buffer and
                                        // assigns it to Value, so the variable's stored value
                                        // matches its expression at once.
                                        av.EvaluateExpression(ref resbuf);
                                        av.Value = resbuf;


                                        // ItemsUpdated counts only variables whose expression and
                                        // value were both set without an exception.
                                        operation.ItemsUpdated += 1;
                                    }
                                    catch (Autodesk.AutoCAD.Runtime.Exception e)
                                    {
                                        e.Data.Add("newparameter", item);
                                        e.Data.Add("currentparameter", parameterLookup[item.Name]);
                                        e.Data.Add("dwgfilename", Active.DocumentName);
                                        e.Data.Add("synccontext", Active.SyncContext.ToString());
                                        e.Data.Add("acaderrormessage", errormessage);

                                        operation.ErrorDescription = e.ToString();
                                        operation.OperationCode = OperationCode.OperationError;
                                        operation.LastError = _ErrorMessageResources.GetResourceString("Error_setEquations_Failed");
                                        operation.ErrorDescription = _ErrorMessageResources.GetResourceString("Error_setEquations_Failed_Description");
                                        operation.Exception = e;
                                        _OperationsLog.AddToOperationsLog(operation);
                                        _OperationsLog.WriteLogsToFile();
                                    }
                                    finally
                                    {
                                        if (av != null)
                                        {
                                            av.Dispose();
                                        }

                                        if (resbuf != null)
                                        {
                                            resbuf.Dispose();
                                        }
                                        // Once any item has failed, operation.Exception stays set,
                                        // so the code remains OperationError for the rest of the
                                        // call. LastOperation is reassigned after every attempted
                                        // item, so handlers see progress item by item.
                                        if (operation.Exception == null) operation.OperationCode = OperationCode.OperationSuccess;
                                        LastOperation = operation;
                                    }
                                }
                            );
                    }
                }
                else
                {
                    _OperationsLog.AddToLog("parameter not found: " + item.Name);
                    parametersNotFound.Add(item.Name);
                }
            }

            // The warning is set even when every name matched, in which case it is the empty
            // string.
            operation.LastWarning = SetParametersNotFoundWarning (parametersNotFound);
            if (operation.Exception == null) operation.OperationCode = OperationCode.OperationSuccess;
            LastOperation = operation;
        }

        /// <summary>
        /// Joins the missing names after a resource prefix. For example, ["A","B","C"] gives the
        /// prefix plus "A, B, C", followed by two '\0' characters from the format string. An empty
        /// list gives string.Empty.
        /// </summary>
        private string SetParametersNotFoundWarning(List<string> parametersNotFound)
        {
            var sb = new StringBuilder();

            if (parametersNotFound.Count > 0)
            {
                sb.Append(_ErrorMessageResources.GetResourceString("Error_setEquations_Missing_Parameters") + parametersNotFound[0]);

                if (parametersNotFound.Count > 1)
                {
                    for (int i = 1; i < parametersNotFound.Count; i++)
                    {
                        sb.AppendFormat(", {0}", parametersNotFound[i]);
                    }
                }

                return String.Format("{0}{1}{1}",sb,'\0');
            }

            return string.Empty;
        }

        public AutocadVersionInformation GetAutoCadVersion()
        {
            // Version fields come from the running AutoCAD application, not from the drawing.
            AutocadVersionInformation retvalue = new AutocadVersionInformation()
            {
                Build = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Build,
                Major = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Major,
                MajorRevision = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.MajorRevision,
                Minor = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Minor,
                MinorRevision = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.MinorRevision,
                Revision = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Revision
            };

            // Maps the format the active drawing was originally saved in to a label. Any format
            // code not listed below gives "unsupported".
            switch (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.OriginalFileVersion)
            {
                case DwgVersion.AC1027:
                    retvalue.DwgVersion = "2013";
                    break;
                case DwgVersion.AC1024:
                    retvalue.DwgVersion = "2010";
                    break;
                case DwgVersion.AC1021:
                    retvalue.DwgVersion = "2007";
                    break;
                case DwgVersion.AC1015:
                    retvalue.DwgVersion = "2000";
                    break;
                case DwgVersion.AC1014:
                    retvalue.DwgVersion = "Release 14";
                    break;
                default:
                    retvalue.DwgVersion = "unsupported";
                    break;
            }

            // ACADVER is read as a system variable and returned as its string form, alongside the
            // numeric version fields above.
            retvalue.AcadVer = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADVER").ToString();

            return retvalue;
        }

    }
}//Rennetor.LiveLink.AutoCAD.Dwg
