/*
 * Serves CAD operation requests. HandleOperation dispatches each request by its runtime type to a
 * handler. The handler builds a CadOpReplyCommand with the operation name, a HasResult flag, and
 * either Result or Error/ErrorParamPairs, then sends it through CommandManager.RunAndWait.
 * Plug-ins are found once by scanning plug-in directories for DLLs, and each is registered under
 * one or more generated "LiveLink" operation IDs. The link name in every request is looked up
 * among these IDs. Temporary files created for a link are tracked per link name and deleted when
 * that link is terminated. A status bar overrider is installed for the duration of each operation
 * to report progress and record cancel clicks.
 */
using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.Logging;
using Rennetor.NData;
using Rennetor.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Rennetor.CommunicationUtil
{
    public class CadOperation
    {
        /// <summary>
        /// Each member's name is sent as text in the reply's "Operation" parameter through
        /// ToString.
        /// </summary>
        enum OperationType
        {
            CAD_TEST_FUNCTION, EXPORT_FROM_CAD, GET_CAD_GEOM_UNITS, GET_CAD_PARAM_INFO, QUERY_CAD_FEATURE_TYPE, QUERY_CAD_FEATURE_VERSION,
            USES_CAD_IDS_FILE, CAD_TERMINATE, GET_DYNAMIC_OPS, EXTERNAL_CAD_IMPORT
        }

        /// <summary>
        /// Type codes passed to GetGeomUnit. getCadGeomUnits also compares the plug-in's feature
        /// version against the length code to decide whether angle units can be queried.
        /// </summary>
        private const int GEOM_UNIT_LENGTH = 1;
        private const int GEOM_UNIT_ANGLE = 2;

        public IBridgeCommandManager CommandManager { get; set; }
        /// <summary>
        /// Maps operation ID to plug-in. It stays null until the first getDynamicOpsInternal call
        /// builds it, and is then reused unchanged.
        /// </summary>
        private Dictionary<String, PlugIn> dynamicOperations = null;
        /// <summary>
        /// Link name to temporary file paths. The set keeps a path only once even if it is
        /// registered twice.
        /// </summary>
        private Dictionary<String, HashSet<String>> tmpFiles = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Pairs a loaded connection with the display name that its operation ID was generated
        /// from.
        /// </summary>
        class PlugIn
        {
            public CadConnection Connection;
            public String PluginName;

            public PlugIn(String pluginName, CadConnection connection)
            {
                this.PluginName = pluginName;
                this.Connection = connection;
            }

            /// <summary>
            /// With canonize set, only ASCII letters are kept, plus digits that follow an already
            /// kept letter. For example, "PTC Pro/ENGINEER" gives "LiveLinkPTCProENGINEER" and "3D
            /// Tool 2" gives "LiveLinkDTool2". Without canonize the name is prefixed verbatim, as
            /// in "LiveLinkPro/ENGINEER".
            /// </summary>
            public static String CreateOperationID(String name, bool canonize)
            {
                if (canonize)
                {
                    // Remove unwanted characters, e.g. space. Start letter must be upper case, otherwise id isn't recognized by Documenter
                    StringBuilder buf = new StringBuilder(30);
                    for (int i = 0; i < name.Length; i++)
                    {
                        char ch = name[i];
                        if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z'))
                            buf.Append(ch);
                        else if (buf.Length > 0 && ch >= '0' && ch <= '9')
                            buf.Append(ch);
                    }
                    name = buf.ToString();
                }
                return "LiveLink" + name;
            }
        }

        /// <summary>
        /// Supplies progress to the status bar while installed, and relays its cancel button to the
        /// owning CadOperation's CancelButtonClicked flag.
        /// </summary>
        class StatusBarOverrider : IStatusBarOverrider
        {
            private CadOperation parent;
            /// <summary>
            /// Percentage written by SetProgress and read by the status bar through GetProgress.
            /// </summary>
            public int progress;

            public StatusBarOverrider(CadOperation parent)
            {
                this.parent = parent;
            }

            public void CancelButtonClicked()
            {
                parent.CancelButtonClicked = true;
            }

            public int GetProgress()
            {
                return progress;
            }
        }

        private IStatusBarBase statusBar;
        /// <summary>
        /// Set by the overrider when cancel is clicked, and cleared at the start of every
        /// operation.
        /// </summary>
        public bool CancelButtonClicked = false;
        private StatusBarOverrider statusBarOverrider;

        public CadOperation(IStatusBarBase statusBar)
        {
            this.statusBar = statusBar;
            // The overrider exists only when there is a status bar. InstallStatusBarOverrider and
            // SetProgress both depend on this pairing.
            if (statusBar != null)
                statusBarOverrider = new StatusBarOverrider(this);
        }

        private void InstallStatusBarOverrider()
        {
            // Clearing the flag first keeps a cancel from an earlier operation from affecting this
            // one.
            CancelButtonClicked = false;
            if (statusBar != null)
            {
                statusBarOverrider.progress = 0;
                statusBar.SetOverrider(statusBarOverrider);
            }
        }

        public void RemoveStatusBarOverrider()
        {
            if (statusBar != null)
                statusBar.SetOverrider(null);
        }

        public void SetProgress(double work)
        {
            if (statusBarOverrider != null)
                statusBarOverrider.progress = (int)(work * 100.0);
        }

        /// <summary>
        /// Request types not matched below get no reply at all. The finally block detaches the
        /// overrider even if sending a reply throws. Handler failures themselves are caught inside
        /// each handler and turned into error replies.
        /// </summary>
        public void HandleOperation(NCadOperation nCadOperation)
        {
            InstallStatusBarOverrider();
            try
            {
                if (nCadOperation is NExportFromCad)
                {
                    NExportFromCad op = (NExportFromCad)nCadOperation;
                    exportFromCad(op.LinkName, op.CadIdsFilePath, op.NeedAllBodies, op.ObjectTypeFilter, op.AssocFlags, op.ParamNames,
                        op.ParamValues);
                }
                else if (nCadOperation is NQueryCadFeatureVersion)
                {
                    NQueryCadFeatureVersion op = (NQueryCadFeatureVersion)nCadOperation;
                    queryCadFeatureVersion(op.LinkName, op.CadFeature);
                }
                else if (nCadOperation is NQueryCadFeatureType)
                {
                    NQueryCadFeatureType op = (NQueryCadFeatureType)nCadOperation;
                    queryCadFeatureType(op.LinkName, op.CadFeature);
                }
                else if (nCadOperation is NGetCadParamInfo)
                {
                    NGetCadParamInfo op = (NGetCadParamInfo)nCadOperation;
                    getCadParamInfo(op.LinkName, op.InNames);
                }
                else if (nCadOperation is NGetCadGeomUnits)
                {
                    NGetCadGeomUnits op = (NGetCadGeomUnits)nCadOperation;
                    getCadGeomUnits(op.LinkName);
                }
                else if (nCadOperation is NCadTestFunction)
                {
                    NCadTestFunction op = (NCadTestFunction)nCadOperation;
                    cadTestFunction(op.LinkName, op.TestFunc, op.Path);
                }
                else if (nCadOperation is NUsesCadIdsFile)
                {
                    NUsesCadIdsFile op = (NUsesCadIdsFile)nCadOperation;
                    usesCadIdsFile(op.LinkName);
                }
                else if (nCadOperation is NCadTerminate)
                {
                    NCadTerminate op = (NCadTerminate)nCadOperation;
                    cadTerminate(op.LinkName);
                }
                else if (nCadOperation is NCadGetDynamicOps)
                {
                    NCadGetDynamicOps op = (NCadGetDynamicOps)nCadOperation;
                    getDynamicOps(op.UsedOperationIDs);
                }
                else if (nCadOperation is NCadRunExternalImport)
                {
                    NCadRunExternalImport op = (NCadRunExternalImport)nCadOperation;
                    runExternalImport(op.ClientPath, op.CadType, op.ModelPath, op.ModelSearchDir, op.CadProp);
                }
            }
            finally
            {
                RemoveStatusBarOverrider();
            }
        }

        private void exportFromCad(String linkName, String cadIdsFilePath, bool needAllBodies, int objectTypeFilter, int assocFlags,
          String[] paramNames, String[] paramValues)
        {
            CadOpReplyCommand cmd = new CadOpReplyCommand();
            cmd.AddParameter("Operation", OperationType.EXPORT_FROM_CAD.ToString());
            String[][] result = null;
            try
            {
                // A null result means the link name matched no plug-in. The reply then has
                // HasResult false and neither Result nor Error.
                result = exportFromCadInternal(linkName, cadIdsFilePath, needAllBodies, objectTypeFilter, assocFlags, paramNames, paramValues);
                cmd.AddParameter("HasResult", result != null);
                if (result != null)
                    cmd.AddParameter("Result", result);
            }
            catch (Exception ex)
            {
                setException(cmd, ex);
            }
            // The reply is sent on success and on failure alike. Only its parameters differ.
            CommandManager.RunAndWait(cmd);
        }

        /// <summary>
        /// Returns two rows. The first row is the length unit, the cadids file path, then a path
        /// and file-name pair for each exported model file: for example, two model files give six
        /// entries. The second row holds warnings collected after every plug-in call, in call
        /// order. Returns null for an unknown link.
        /// </summary>
        private String[][] exportFromCadInternal(String linkName, String cadIdsFilePath, bool needAllBodies, int objectTypeFilter, int assocFlags,
          String[] paramNames, String[] paramValues)  // throw CsException
        {
            CadConnection con = getCadConnection(linkName);
            if (con == null)
                return null;
            List<string> result = new List<string>();
            List<string> warning = new List<string>();

            // Get and convert parameters
            con.SetEquations(paramNames, paramValues);
            appendLastWarnings(con, warning);

            // Get geometry unit
            result.Add(con.GetGeomUnit(GEOM_UNIT_LENGTH));       // throw CsException
            appendLastWarnings(con, warning);

            // A negative filter or flag value means the setting is not passed to the plug-in.
            if (objectTypeFilter >= 0)
            {
                con.SetObjectTypeFilter(objectTypeFilter);
                appendLastWarnings(con, warning);
            }
            if (assocFlags >= 0)
            {
                con.SetAssocFlags(assocFlags);
                appendLastWarnings(con, warning);
            }

            bool usesCadIdsFile = con.UsesCadIdsFile();
            appendLastWarnings(con, warning);
            if (usesCadIdsFile)
            {
                try
                {
                    // An empty path gets a new temporary file that is registered for deletion. A
                    // given path that does not exist is created empty and is not registered.
                    if (cadIdsFilePath.Length == 0)
                        cadIdsFilePath = createCadIdsFile(linkName);
                    else if (!File.Exists(cadIdsFilePath))
                        File.Create(cadIdsFilePath).Close();
                }
                catch (IOException e)
                {
                    // Wrapping the error as CsException lets setException send it the same way as
                    // plug-in errors.
                    throw new CsException(e.Message);
                }
            }
            // The path is added even when the plug-in does not use a cadids file, so the model
            // file entries always start at index 2.
            result.Add(cadIdsFilePath);

            // Only the plug-in registered as "LiveLinkFakeCAD" receives the temp directory. An
            // IOException while getting that directory skips this step without failing the export.
            if (linkName.Equals("LiveLinkFakeCAD"))
            {
                try
                {
                    con.SetTempDir(SystemUtil.GetTempDir());
                    appendLastWarnings(con, warning);
                }
                catch (IOException)
                {
                }
            }

            // Export model
            String[] modelFiles = con.ExportModel(cadIdsFilePath, needAllBodies);  // throw CsException
            appendLastWarnings(con, warning);
            for (int i = 0; i < modelFiles.Length; i++)
            {
                result.Add(modelFiles[i]);
                // Each model path is followed by the value SystemUtil.GetFileName returns for it.
                result.Add(SystemUtil.GetFileName(modelFiles[i], true));
                // Exported files are recorded under the link so cadTerminate deletes them.
                registerTempFile(linkName, modelFiles[i]);
            }

            return new String[][] { result.ToArray(), warning.ToArray() };
        }

        private static void appendLastWarnings(CadConnection con, List<String> warnings)
        {
            foreach (String w in con.GetLastWarnings())
                warnings.Add(w);
        }

        private String createCadIdsFile(String linkName)  // throw IOException
        {
            // The file path is registered under the link so cadTerminate later deletes it.
            String cadIdsFilePath = SystemUtil.GetTempFilePath("cadids", ".dat");
            registerTempFile(linkName, cadIdsFilePath);
            return cadIdsFilePath;
        }

        private void registerTempFile(String linkName, String fileName)
        {
            HashSet<String> files;
            // TryGetValue leaves files null for a new link. The set is created the first time a
            // file is registered for that link.
            tmpFiles.TryGetValue(linkName, out files);
            if (files == null)
            {
                files = new HashSet<String>();
                tmpFiles.Add(linkName, files);
            }
            files.Add(fileName);
        }

        private void queryCadFeatureVersion(String linkName, String cadFeature)
        {
            CadOpReplyCommand cmd = new CadOpReplyCommand();
            cmd.AddParameter("Operation", OperationType.QUERY_CAD_FEATURE_VERSION.ToString());
            // Nullable so that an unknown link, which has no version, is reported as HasResult
            // false rather than as a number.
            int? version = null;
            try
            {
                CadConnection con = getCadConnection(linkName);
                if (con != null)
                    version = con.QueryFeatureVersion(cadFeature);
                cmd.AddParameter("HasResult", version != null);
                if (version != null)
                    cmd.AddParameter("Result", (int)version);
            }
            catch (Exception ex)
            {
                setException(cmd, ex);
            }
            CommandManager.RunAndWait(cmd);
        }

        private void queryCadFeatureType(String linkName, String cadFeature)
        {
            CadOpReplyCommand cmd = new CadOpReplyCommand();
            cmd.AddParameter("Operation", OperationType.QUERY_CAD_FEATURE_TYPE.ToString());
            String type = null;
            try
            {
                CadConnection con = getCadConnection(linkName);
                if (con != null)
                    type = con.QueryFeatureType(cadFeature);
                cmd.AddParameter("HasResult", type != null);
                if (type != null)
                    cmd.AddParameter("Result", type);
            }
            catch (Exception ex)
            {
                setException(cmd, ex);
            }
            CommandManager.RunAndWait(cmd);
        }

        private void getCadParamInfo(String linkName, String[] inNames)
        {
            CadOpReplyCommand cmd = new CadOpReplyCommand();
            cmd.AddParameter("Operation", OperationType.GET_CAD_PARAM_INFO.ToString());
            String[][] result = null;
            try
            {
                CadConnection con = getCadConnection(linkName);
                if (con != null)
                {
                    result = con.GetParameterInfo(inNames);
                    // A null result from a known link is replaced with an empty array, so known
                    // links always report HasResult true.
                    if (result == null)
                        result = new String[0][];
                }
                cmd.AddParameter("HasResult", result != null);
                if (result != null)
                    cmd.AddParameter("Result", result);
            }
            catch (Exception ex)
            {
                setException(cmd, ex);
            }
            CommandManager.RunAndWait(cmd);
        }

        private void getCadGeomUnits(String linkName)
        {
            CadOpReplyCommand cmd = new CadOpReplyCommand();
            cmd.AddParameter("Operation", OperationType.GET_CAD_GEOM_UNITS.ToString());
            String[] result = null;
            try
            {
                CadConnection con = getCadConnection(linkName);
                if (con != null)
                {
                    // Angle
                    int angleVersion = con.QueryFeatureVersion("getGeomUnit");
                    String angleUnit;
                    if (angleVersion > GEOM_UNIT_LENGTH)
                        angleUnit = con.GetGeomUnit(GEOM_UNIT_ANGLE);
                    else
                        angleUnit = "deg";
                    // Length
                    String lengthUnit = con.GetGeomUnit(GEOM_UNIT_LENGTH);

                    // Length comes first in the reply, even though the angle unit is queried
                    // first.
                    result = new String[] { lengthUnit, angleUnit };
                }
                cmd.AddParameter("HasResult", result != null);
                if (result != null)
                    cmd.AddParameter("Result", result);
            }
            catch (Exception ex)
            {
                setException(cmd, ex);
            }
            CommandManager.RunAndWait(cmd);
        }

        private void cadTestFunction(String linkName, int testFunc, String path)
        {
            CadOpReplyCommand cmd = new CadOpReplyCommand();
            cmd.AddParameter("Operation", OperationType.CAD_TEST_FUNCTION.ToString());
            bool? result = null;
            try
            {
                CadConnection con = getCadConnection(linkName);
                if (con != null)
                {
                    // Test codes: 0 closes, 1 opens the model at path, 2 saves to path, 3 quits.
                    // Any other code leaves result null, so the reply says HasResult false.
                    switch (testFunc)
                    {
                        case 0:
                            result = con.Close();
                            break;
                        case 1:
                            con.OpenModel(path);
                            // OpenModel throws on failure, so true is only reached after a
                            // successful open.
                            result = true;
                            break;
                        case 2:
                            result = con.SaveModel(path);
                            break;
                        case 3:
                            result = con.Quit();
                            break;
                    }
                }
                cmd.AddParameter("HasResult", result != null);
                if (result != null)
                    cmd.AddParameter("Result", (bool)result);
            }
            catch (Exception ex)
            {
                setException(cmd, ex);
            }
            CommandManager.RunAndWait(cmd);
        }

        private void usesCadIdsFile(String linkName)
        {
            CadOpReplyCommand cmd = new CadOpReplyCommand();
            cmd.AddParameter("Operation", OperationType.USES_CAD_IDS_FILE.ToString());
            String[] result = null;
            try
            {
                CadConnection con = getCadConnection(linkName);
                if (con != null)
                {
                    bool usesCadIdsFile = con.UsesCadIdsFile();
                    String cadIdsFilePath = usesCadIdsFile ? createCadIdsFile(linkName) : "";  // throw IOException
                    // For example, a plug-in that uses a cadids file replies {"yes", newTempPath},
                    // and one that does not replies {"no", ""}.
                    result = new String[] { usesCadIdsFile ? "yes" : "no", cadIdsFilePath };
                }
                cmd.AddParameter("HasResult", result != null);
                if (result != null)
                    cmd.AddParameter("Result", result);
            }
            catch (Exception ex)
            {
                setException(cmd, ex);
            }
            CommandManager.RunAndWait(cmd);
        }

        /// <summary>
        /// Temporary files are deleted before the plug-in is terminated. Delete errors are ignored,
        /// and the link's entry is dropped even if some files could not be removed. A successful
        /// terminate replies with HasResult false.
        /// </summary>
        private void cadTerminate(String linkName)
        {
            HashSet<String> files;
            tmpFiles.TryGetValue(linkName, out files);
            if (files != null)
            {
                foreach (String file in files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                    }
                }
                tmpFiles.Remove(linkName);
            }

            CadOpReplyCommand cmd = new CadOpReplyCommand();
            cmd.AddParameter("Operation", OperationType.CAD_TERMINATE.ToString());
            try
            {
                CadConnection con = getCadConnection(linkName);
                if (con != null)
                    con.Terminate();
                cmd.AddParameter("HasResult", false);
            }
            catch (Exception ex)
            {
                setException(cmd, ex);
            }
            CommandManager.RunAndWait(cmd);
        }

        /// <summary>
        /// The ID-to-plug-in map is flattened into alternating entries, such as
        /// {"LiveLinkSOLIDWORKS", "SOLIDWORKS", "LiveLinkSolidWorks", "SolidWorks"}.
        /// </summary>
        private void getDynamicOps(String[] usedOperationIDs)
        {
            CadOpReplyCommand cmd = new CadOpReplyCommand();
            cmd.AddParameter("Operation", OperationType.GET_DYNAMIC_OPS.ToString());
            String[] result = null;
            try
            {
                Dictionary<String, PlugIn> dynOp = getDynamicOpsInternal(usedOperationIDs);
                if (dynOp != null)
                {
                    List<string> strings = new List<string>();
                    foreach (KeyValuePair<String, PlugIn> entry in dynOp)
                    {
                        strings.Add(entry.Key);
                        strings.Add(entry.Value.PluginName);
                    }
                    result = strings.ToArray();
                }
                cmd.AddParameter("HasResult", result != null);
                if (result != null)
                    cmd.AddParameter("Result", result);
            }
            catch (Exception ex)
            {
                setException(cmd, ex);
            }
            CommandManager.RunAndWait(cmd);
        }

        /// <summary>
        /// Builds the map only on the first call. usedOperationIDs only affects that first build,
        /// and later calls return the cached map whatever IDs they pass. When getCadConnection
        /// triggers the first build, no IDs are reserved.
        /// </summary>
        private Dictionary<String, PlugIn> getDynamicOpsInternal(String[] usedOperationIDs)
        {
            if (dynamicOperations == null)
            {
                // The Pro/ENGINEER environment variable is set before getLiveLinks loads any
                // plug-in library.
                setupProEEnvironment();
                Dictionary<String, PlugIn> plugins = new Dictionary<String, PlugIn>();
                // Find all CAD plug-ins
                HashSet<String> used = new HashSet<String>(usedOperationIDs);
                foreach (CadConnection livelink in getLiveLinks())
                {
                    String name = livelink.GetName();
                    // PTC LiveLinks appears as both "Pro/ENGINEER" and "PTC Pro/ENGINEER" for backwards
                    // compatibility with e.g. keep import model files working. We only create dynamic operations
                    // for the new names though, to not clutter up the menus with unnecessary redundant entries.
                    createUniqueOperationID(livelink, name, true, used, plugins);
                    // For example, "PTC Pro/ENGINEER" yields "LiveLinkPTCProENGINEER", the
                    // verbatim "LiveLinkPro/ENGINEER", and "LiveLinkProENGINEER", all sharing one
                    // connection.
                    if (name.Equals("PTC Pro/ENGINEER"))
                    {
                        createUniqueOperationID(livelink, "Pro/ENGINEER", false, used, plugins);
                        createUniqueOperationID(livelink, "Pro/ENGINEER", true, used, plugins);
                    }
                    else if (name.Equals("PTC Creo Parametric"))
                    {
                        createUniqueOperationID(livelink, "Creo Parametric", false, used, plugins);
                        createUniqueOperationID(livelink, "Creo Parametric", true, used, plugins);
                    }
                    else if (name.Equals("SOLIDWORKS"))
                    {
                        // ID comparison is case-sensitive, so "LiveLinkSolidWorks" and
                        // "LiveLinkSOLIDWORKS" are distinct entries.
                        createUniqueOperationID(livelink, "SolidWorks", true, used, plugins);
                    }
                }

                dynamicOperations = plugins;
            }
            return dynamicOperations;
        }

        /// <summary>
        /// Appends 2, 3 and so on to the name until the generated ID is free. For example, if
        /// "LiveLinkSOLIDWORKS" is taken, the ID becomes "LiveLinkSOLIDWORKS2" with display name
        /// "SOLIDWORKS2". The new ID is added to used, so later calls avoid it and the Add below
        /// never sees a duplicate key.
        /// </summary>
        private static void createUniqueOperationID(CadConnection conn, String name, bool canonize, HashSet<String> used, Dictionary<String, PlugIn> dynOps)
        {
            int count = 2; // Starting actually with '2'
            String uniqueName = name;
            String id = PlugIn.CreateOperationID(name, canonize);
            while (used.Contains(id))
            {
                uniqueName = name + (count++);
                id = PlugIn.CreateOperationID(uniqueName, canonize);
            }
            used.Add(id);
            dynOps.Add(id, new PlugIn(uniqueName, conn));
        }

        /// <summary>
        /// Each install root comes from a system property first, then from lightweight preferences.
        /// When both executables are found, Pro/ENGINEER is chosen only if cs.useproe is set to any
        /// value, or if the preference value is exactly "proe". Otherwise Creo is preferred, then
        /// Pro/ENGINEER. The variable is left untouched when neither executable is found.
        /// </summary>
        private static void setupProEEnvironment()
        {
            Util.LightweightPreferences prefs = new LightweightPreferences();
            String proeroot = SystemUtil.GetProperty("cs.proeroot");
            if (proeroot == null && !prefs.NameToValue.TryGetValue("livelinks.proe.proeroot", out proeroot))
                proeroot = null;
            String proe = null;
            if (proeroot != null && proeroot.Length > 0 && Directory.Exists(proeroot))
                proe = getProECommMsgExeLocation(proeroot);

            String creoroot = SystemUtil.GetProperty("cs.creoproot");
            String creo = null;
            if (creoroot == null && !prefs.NameToValue.TryGetValue("livelinks.creo.creoproot", out creoroot))
                creoroot = null;
            if (creoroot != null && creoroot.Length > 0 && Directory.Exists(creoroot))
                creo = getProECommMsgExeLocation(creoroot);

            String useP2C = null;
            if (proe != null && creo != null)
            {
                useP2C = SystemUtil.GetProperty("cs.useproe");
                if (useP2C == null)
                {
                    if (!prefs.NameToValue.TryGetValue("livelinks.proecreo.useproe", out useP2C))
                        useP2C = null;
                    if (useP2C != "proe")
                        useP2C = null;
                }
            }

            // For example, with both found and useP2C null, the Creo executable is chosen. With
            // only the Pro/ENGINEER one found, that one is chosen.
            String filename = useP2C != null ? proe : creo != null ? creo : proe;
            if (filename != null)
                Environment.SetEnvironmentVariable("PRO_COMM_MSG_EXE", filename);
        }

        private static String getProECommMsgExeLocation(String proEDir)
        {
            // The "i486_nt" layout is checked before "x86e_win64". The first existing executable
            // wins.
            String filename = Path.Combine(proEDir, "i486_nt", "obj", "pro_comm_msg.exe");
            if (File.Exists(filename))
                return filename;
            filename = Path.Combine(proEDir, "x86e_win64", "obj", "pro_comm_msg.exe");
            if (File.Exists(filename))
                return filename;
            return null; // Failed...
        }

        private void runExternalImport(String clientPath, String cadType, String modelPath, String modelSearchDir, String[] cadProp)
        {
            CadOpReplyCommand cmd = new CadOpReplyCommand();
            cmd.AddParameter("Operation", OperationType.EXTERNAL_CAD_IMPORT.ToString());
            String[][] result = null;
            String translationLogFile = null;
            try
            {
                // The log path is created before the import so a later CsException can carry it.
                // If creating it throws, the path stays null and no log pair is added.
                translationLogFile = SystemUtil.GetTempFilePath("tmp", ".log");     // throw IOException
                ExternalCadImport eci = new ExternalCadImport(this);
                result = eci.runExternalImport(clientPath, cadType, modelPath, modelSearchDir, cadProp, translationLogFile);   // throw IOException, CsException
                cmd.AddParameter("HasResult", result != null);
                if (result != null)
                    cmd.AddParameter("Result", result);
            }
            catch (Exception ex)
            {
                if (ex is CsException)
                {
                    CsException cex = (CsException)ex;
                    if (translationLogFile != null)
                        cex.AddParameterPair("TranslationLogFile", translationLogFile);
                }
                setException(cmd, ex);
            }
            CommandManager.RunAndWait(cmd);
        }

        /// <summary>
        /// "Error" always carries the message. For a CsException, the first list of parameter pairs
        /// is split into parallel name and value rows. For example, (Detail,a) and (Detail,b)
        /// become {{"Detail","Detail"},{"a","b"}}.
        /// </summary>
        private void setException(CadOpReplyCommand cmd, Exception ex)
        {
            cmd.AddParameter("Error", ex.Message);
            if (ex is CsException)
            {
                List<Tuple<String, String>> pairs = ((CsException)ex).ParameterPairs[0];
                List<String> names = new List<string>();
                List<String> values = new List<string>();
                for (int i = 0; i < pairs.Count; i++)
                {
                    names.Add(pairs[i].Item1);
                    values.Add(pairs[i].Item2);
                }
                cmd.AddParameter("ErrorParamPairs", new String[][] { names.ToArray(), values.ToArray() });
            }
        }

        /// <summary>
        /// Plug-ins under the root come before those under its "test" subdirectory. This order
        /// decides which duplicates receive numbered IDs.
        /// </summary>
        private List<CadConnection> getLiveLinks()
        {
            String csRoot = SystemUtil.GetCsRoot();
            List<CadConnection> plugins = getLiveLinks(csRoot);
            plugins.AddRange(getLiveLinks(Path.Combine(csRoot, "test")));
            return plugins;
        }

        private List<CadConnection> getLiveLinks(String csRoot)
        {
            List<CadConnection> plugins = new List<CadConnection>();
            String dir = Path.Combine(csRoot, "ext", "plug-ins");
            if (!Directory.Exists(dir))
                return plugins;

            // Find all CAD plug-ins
            String[] dirs = Directory.GetDirectories(dir);
            Array.Sort(dirs);
            for (int i = 0; i < dirs.Length; i++)
            {
                if (Directory.Exists(dirs[i]))
                {
                    String archDir = Path.Combine(dirs[i], SystemUtil.GetArch());
                    if (Directory.Exists(archDir))
                    {
                        // The ".dll" extension is matched without regard to case.
                        String[] libs = Array.FindAll(Directory.GetFiles(archDir), f => f.EndsWith(".DLL", StringComparison.OrdinalIgnoreCase));
                        Array.Sort(libs);
                        for (int j = 0; j < libs.Length; j++)
                        {
                            try
                            {
                                CadConnection con = new CadConnection(libs[j]);
                                String name = con.GetName();
                                if (name == null || name.Length == 0)
                                    continue;   // not a CAD plug-in
                                Logger.Log("Found LiveLinkCad: " + name);
                                plugins.Add(con);
                            }
                            catch (Exception e)
                            {
                                Logger.Log("LiveLinkCAD: Problem loading " + libs[j] + "\n" + e.Message);
                            }
                        }
                    }
                }
            }
            return plugins;
        }

        /// <summary>
        /// The link name is an operation ID from the dynamic map, and the first lookup triggers
        /// plug-in discovery. A null or unknown name returns null, which the handlers report as
        /// HasResult false.
        /// </summary>
        private CadConnection getCadConnection(String linkName)
        {
            if (linkName == null)
                return null;

            PlugIn plugin;
            getDynamicOpsInternal(new String[0]).TryGetValue(linkName, out plugin);
            return plugin != null ? plugin.Connection : null;
        }
    }
}
