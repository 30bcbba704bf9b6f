/*
 * Runs an external converter program that turns a CAD input file into a temporary .x_t file, and
 * returns the results as a jagged string array. runExternalImport first resolves the input path.
 * It then builds a command line with hex-encoded file paths and starts the process, whose PATH,
 * licence and other environment entries are set by getProcess. The nested ImportProcessListener
 * reads the child's stderr and stdout on two threads: stdout lines become progress, tagged stderr
 * lines set the unit code, scale factor and missing parts, and any other stderr line is buffered
 * as an error. The listener must be joined through StopListen before HandleErrorsAndWarnings,
 * GetUnitCode or GetScaleFactor are read, because its threads write that state.
 */
using Rennetor.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Rennetor.CommunicationUtil
{

    /// <summary>
    /// Keeps the CadOperation that supplies the cancel flag, progress reporting and status bar
    /// handling; every import run creates its own listener around it.
    /// </summary>
    public class ExternalCadImport
    {

        private CadOperation cadOperation;

        public ExternalCadImport(CadOperation cadOperation)
        {
            this.cadOperation = cadOperation;
        }

        /// <summary>
        /// Returns five rows in fixed order: the unit code, the scale factor, the temporary output
        /// path, the tagged messages from HandleErrorsAndWarnings (possibly zero entries) and the
        /// tmpLogFile passed in. Any failure is thrown as a CsException: a missing input, a cancel,
        /// reported exceptions or a non-zero exit code.
        /// </summary>
        public String[][] runExternalImport(String fileToRead,
                                      String cadType,
                                      String modelPath,
                                      String modelSearchDir,
                                      String[] cadProp,
                                      String tmpLogFile)
        {
            // Check that the input file exists
            if (!File.Exists(fileToRead))
            {
                // A path that does not exist as given is looked up relative to modelPath and
                // modelSearchDir, and it replaces fileToRead only if the match exists.
                FileInfo fileInfo = Util.SystemUtil.ResolveExternalFile(
                    fileToRead, modelPath, modelSearchDir);
                if (fileInfo != null && fileInfo.Exists)
                {
                    fileToRead = fileInfo.FullName;
                }
                else
                {
                    throw new Util.CsException("File_not_found");
                }
            }

            // This method never deletes the output file; its path goes back to the caller in the
            // third row.
            String tmpCadFile = Util.SystemUtil.GetTempFilePath("tmp", ".x_t");

            // These defaults are overwritten from the listener after a successful run, and the
            // listener starts from the same values when the converter reports no unit or scale.
            String unitCode = "-1";
            String scaleFactor = "1.0";
            String[] acisFixes = new String[] {};

            // Create a temporary acisToPS.archive file, specific for this session. Note that
            // the archive file is deleted at the end of this method.
            String archive = null;
            try
            {
                // The archive name comes from the log path, so each log gets its own archive; for
                // example, a log at a.log gives a.log_acisToPS.
                archive = tmpLogFile + "_acisToPS";
            }
            catch (IOException e)
            {
                throw new Util.CsException("Error_writing_intermediate_file");
            }

            Logger.Log("Running external import: " + cadType +
                " Filename: " + fileToRead);

            try
            {
                string tempDir = Util.SystemUtil.GetTempDir();
                // getCmdLine returns two elements, the executable and the joined argument string,
                // which getProcess places into FileName and Arguments.
                string[] cmdLine = getCmdLine(cadType, cadProp, fileToRead,
                    tmpCadFile, tmpLogFile);
                Process p = getProcess(cmdLine, tempDir, cadType);

                // Both streams must be redirected before Start, or the listener threads cannot
                // read StandardError and StandardOutput.
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;

                p.Start();

                int exitValue = -1;

                // A new listener for each run keeps the error lines and missing parts of earlier
                // runs out of this result.
                ImportProcessListener importProcessListener = new ImportProcessListener(
                    cadOperation);
                try
                {
                    // Draining both pipes on separate threads stops the child from blocking on a
                    // full pipe while this thread only polls.
                    importProcessListener.StartListen(p);
                    while (!p.HasExited)
                    {
                        const int WAIT_TIME_MS = 100;
                        // Polling in 100 ms steps means a cancel click is noticed within about
                        // that time; the loop leaves on exit or on cancel.
                        if (p.WaitForExit(WAIT_TIME_MS) ||
                            cadOperation.CancelButtonClicked)
                        {
                            break;
                        }
                        p.Refresh();
                    }
                    // On cancel the exit code stays -1, because the process may still be running
                    // and reading ExitCode then would throw.
                    if (!cadOperation.CancelButtonClicked)
                    {
                        exitValue = p.ExitCode;
                    }
                }
                finally
                {
                    // Only a process that is still running is killed, which happens on the cancel
                    // path; its pipes then close, so the joins in StopListen can return.
                    if (!p.HasExited)
                    {
                        p.Kill();
                    }
                    // Joining here makes errBuf, unitCode and scaleFactor complete before they are
                    // read below.
                    importProcessListener.StopListen();
                    p.Dispose();
                }

                // This runs before the cancel check, so a cancelled import also removes the status
                // bar override.
                cadOperation.RemoveStatusBarOverrider();

                if (cadOperation.CancelButtonClicked)
                {
                    // The archive cleanup in the outer finally still runs when a cancel is thrown
                    // here.
                    throw new Util.CsException("<CANCEL>");
                }

                // This is called before the exit code is checked, so reported exception lines win:
                // a run that exits with 1 and prints a "[RENNETOR] Exception: " line throws the
                // listener's exception instead of the log-based one.
                acisFixes = importProcessListener.HandleErrorsAndWarnings(fileToRead);

                // Report error if the import returned with an error.
                if (exitValue != 0)
                {
                    // The last "Translation Result" line of the log decides the message: one known
                    // text maps to the version error, any other text is attached as Detail, and a
                    // log without such a line gives the internal error.
                    String failureString = getTranslationResult(tmpLogFile);
                    if ("File version is not supported" == failureString)
                    {
                        throw new Util.CsException("File_version_is_not_supported");
                    }
                    else if (failureString != null)
                    {
                        Util.CsException ex = new Util.CsException("Failed_to_import_file");
                        ex.AddParameterPair("Detail", failureString);
                        throw ex;
                    }
                    throw new Util.CsException("Internal_error_CAD_import");
                }

                // Set unit code and scale factor
                unitCode = importProcessListener.GetUnitCode();
                // The unit code and scale factor stay raw strings taken from the tagged stderr
                // lines; nothing is parsed or checked here.
                scaleFactor = importProcessListener.GetScaleFactor();
            }
            finally
            {
                // Clean up acisToPS.archive file
                File.Delete(archive);
            }

            // Success
            Logger.Log("Created the temporary CAD file: '" +
                       tmpCadFile + "' on client");

            // acisFixes is placed as a whole row, so this row can have any length, including zero.
            return new String[][] { new String[] { unitCode },
                                    new String[] { scaleFactor },
                                    new String[] { tmpCadFile },
                                    acisFixes,
                                    new String[] { tmpLogFile } };
        }

        /// <summary>
        /// Builds a process that has not been started yet; the caller sets the stream redirection
        /// and starts it. Changes to StartInfo.EnvironmentVariables reach only the child. The
        /// licence fallbacks are the exception: they also write this process's variable and
        /// properties through SystemUtil.
        /// </summary>
        private Process getProcess(String[] cmdLine,
                                   String tempDir,
                                   String cadType)
        {
            // Create a new process
            Process p = new Process();

            // Set up process parameters
            p.StartInfo.FileName = cmdLine[0];
            // The three file paths are hex-encoded, so they contain no spaces or quotes; cadProp
            // entries are joined exactly as given.
            p.StartInfo.Arguments = cmdLine[1];
            // Shell execution must be off for both the stream redirection and the
            // EnvironmentVariables changes to take effect.
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.WorkingDirectory = tempDir;
            p.StartInfo.CreateNoWindow = true;

            // Modify environment
            String pathName = getPathName(p.StartInfo.EnvironmentVariables);
            // getPathName finds the existing key for PATH whatever its case, so this edits that
            // entry instead of adding a second one.
            String path = p.StartInfo.EnvironmentVariables[pathName];
            // Each prepend puts its entry first, so the final order is the acis/code/bin
            // directory, then the ext/cadimport arch directory, then the two lib directories, then
            // the original PATH.
            path = prependPathString(path, getLibPath(cadType));
            path = prependPathString(path, getArchPath(cadType, "ext/cadimport"));
            // getArchPath ends with a slash, so this gives a path such as
            // csRoot/ext/cadimport/win64/acis/code/bin.
            path = prependPathString(path, getArchPath(cadType, "ext/cadimport") + "acis/code/bin");
            p.StartInfo.EnvironmentVariables[pathName] = path;

            // The licence file is looked up in this order: the environment variable, then the cs.c
            // property (copied into the variable and fl.license_file), then fl.license_file, then
            // csRoot/license/license.dat. Each fallback is written back so later calls find it
            // directly.
            String license = Util.SystemUtil.GetEnvironmentVariable("LMCOMSOL_LICENSE_FILE");
            if (license == null || license.Length == 0)
            {
                // support old var and check if it is set as system property prior to t4.2
                String file = Util.SystemUtil.GetProperty("cs.c");
                if (file != null && file.Length > 0)
                {
                    Util.SystemUtil.SetEnvironmentVariable("LMCOMSOL_LICENSE_FILE", file);
                    Util.SystemUtil.SetProperties(new List<String> { "fl.license_file", file });
                }
                String licensePath = Util.SystemUtil.GetProperty("fl.license_file");
                if (licensePath == null || licensePath.Length == 0)
                {
                    String csRoot = Util.SystemUtil.GetCsRoot();
                    licensePath = csRoot + "/license/license.dat";
                    Util.SystemUtil.SetProperties(new List<String> { "fl.license_file", licensePath });
                    Util.SystemUtil.SetEnvironmentVariable("LMCOMSOL_LICENSE_FILE", licensePath);
                }
                license = licensePath;
            }
            p.StartInfo.EnvironmentVariables["LMCOMSOL_LICENSE_FILE"] = license;
            // Both OpenMP runtime settings change only the child: one variable is forced to TRUE
            // and the affinity variable is removed so it is not inherited.
            p.StartInfo.EnvironmentVariables["KMP_DUPLICATE_LIB_OK"] = "TRUE";
            p.StartInfo.EnvironmentVariables.Remove("KMP_AFFINITY");

            String projectName = Util.SystemUtil.GetEnvironmentVariable("LM_PROJECT");
            // The project name is copied only when this process has one set.
            if (projectName != null)
            {
                p.StartInfo.EnvironmentVariables["LM_PROJECT"] = projectName;
            }

            // Type-specific variables are applied last, so they override anything set above.
            addEnvSettings(cadType, p.StartInfo.EnvironmentVariables);

            return p;
        }

        /// <summary>
        /// Returns the first key equal to "path" ignoring case, or "Path" when the dictionary has
        /// none.
        /// </summary>
        private static String getPathName(StringDictionary env)
        {
            foreach (System.Collections.DictionaryEntry e in env)
            {
                String name = (String)e.Key;
                if (name.ToLower() == "path") return name;
            }
            return "Path";
        }

        /// <summary>
        /// The first list element becomes the executable; every later element is joined with single
        /// spaces into one argument string, with no quoting added.
        /// </summary>
        private String[] getCmdLine(String cadType,
                                    String[] cadProp,
                                    String inputFile,
                                    String outputFile,
                                    String logFile)
        {
            // Construct cmd vector
            List<String> cmd = new List<String>();

            // Add import executable
            String[] importCommand = getImportCommand(cadType);
            // getImportCommand returns one element here; a longer array would add leading
            // arguments right after the executable.
            for (int i = 0; i < importCommand.Length; i++)
            {
                cmd.Add(importCommand[i]);
            }

            // Add input file
            cmd.Add("--input-file-hex=" + encodeString(inputFile));

            // Add output file
            cmd.Add("--output-file-hex=" + encodeString(outputFile));

            // Add log file
            cmd.Add("--log-file-hex=" + encodeString(logFile));

            // Add cad properties
            foreach (String prop in cadProp)
            {
                cmd.Add(prop);
            }

            // Construct cmd string
            StringBuilder cmdString = new StringBuilder(200);
            // Starts at index 1 because cmd[0] is passed separately as FileName.
            for (int i = 1; i < cmd.Count; i++)
            {
                if (i > 1)
                {
                    cmdString.Append(" ");
                }
                cmdString.Append(cmd[i]);
            }
            return new String[] { cmd[0], cmdString.ToString() };
        }

        /// <summary>
        /// Matches cadType exactly and case-sensitively to a converter name in the arch-specific
        /// bin directory; an unknown type throws the internal error. For example, "Step" on a
        /// 64-bit arch gives csRoot/bin/win64/readstep.
        /// </summary>
        private String[] getImportCommand(String cadType)
        {
            if (cadType == "AutoCAD")
            {
                return new String[] { getBinPath(cadType) +
                                      "readautocad" };
            }
            else if (cadType == "CatiaV5")
            {
                return new String[] { getBinPath(cadType) +
                                      "readcatiav5" };
            }
            else if (cadType == "Iges")
            {
                return new String[] { getBinPath(cadType) +
                                      "readiges" };
            }
            else if (cadType == "Inventor")
            {
                return new String[] { getBinPath(cadType) +
                                      "readinventor" };
            }
            else if (cadType == "ProE")
            {
                return new String[] { getBinPath(cadType) +
                                      "readproenx" };
            }
            else if (cadType == "Sat")
            {
                return new String[] { getBinPath(cadType) +
                                      "readsat" };
            }
            else if (cadType == "SolidWorks")
            {
                return new String[] { getBinPath(cadType) +
                                      "readsolidworks" };
            }
            else if (cadType == "Step")
            {
                return new String[] { getBinPath(cadType) +
                                      "readstep" };
            }
            else
            {
                throw new Util.CsException("Internal_error_CAD_import");
            }
        }

        /// <summary>
        /// One CAD type always uses /win32/; every other type follows GetArch, and any value other
        /// than "win32" gives /win64/. The result starts and ends with a slash so callers can
        /// append a name directly.
        /// </summary>
        private static String getExeArchDir(String cadType)
        {
            if (cadType == "CatiaV5" || Util.SystemUtil.GetArch() == "win32")
                return "/win32/";
            else
                return "/win64/";
        }

        /// <summary>
        /// Only two CAD types get extra variables; the environment of every other type is left as
        /// is.
        /// </summary>
        private static void addEnvSettings(String cadType, StringDictionary env)
        {
            if (cadType == "CatiaV5")
            {
                env["DISPLAY"] = ":0.0";
            }
            else if (cadType == "Sat") {
                env["P_SCHEMA"] = Util.SystemUtil.GetCsRoot() + "/ext/cadimport/schema";
            }
        }

        /// <summary>
        /// For example, the path "ext/cadimport" gives csRoot/ext/cadimport/win64/ on a 64-bit
        /// arch.
        /// </summary>
        private static String getArchPath(String cadType, String newPath)
        {
            return Util.SystemUtil.GetCsRoot() +
                "/" + newPath + getExeArchDir(cadType);
        }

        private static String getBinPath(String cadType)
        {
            return Util.SystemUtil.GetCsRoot() +
                "/bin" + getExeArchDir(cadType);
        }

        /// <summary>
        /// Returns two ';'-separated entries: the arch lib directory and, because that directory
        /// ends with a slash, the subdirectory named by GetIPVer() inside it.
        /// </summary>
        private static String getLibPath(String cadType)
        {
            String csRoot = Util.SystemUtil.GetCsRoot();
            String exeArchDir = getExeArchDir(cadType);

            String libPath = csRoot + "/lib" + exeArchDir;
            return libPath + ";" + libPath + Util.SystemUtil.GetIPVer();
        }

        /// <summary>
        /// Each UTF-16 char becomes four lowercase hex digits, so the output is always four times
        /// the input length; for example, "C:" becomes "0043003a".
        /// </summary>
        private static String encodeString(String s)
        {
            // Encode string in hex
            StringBuilder buf = new StringBuilder(200);
            for (int i = 0; i < s.Length; i++)
            {
                int c = s[i];
                string hexStr = c.ToString("x4");
                buf.Append(hexStr);
            }

            return buf.ToString();
        }

        /// <summary>
        /// Uses ';' as the separator; an empty or null old path gives newPath alone, with no
        /// trailing ';'.
        /// </summary>
        private static String prependPathString(String oldPath, String newPath)
        {
            return (oldPath == null || oldPath.Length == 0) ? newPath :
                       newPath + ";" + oldPath;
        }

        /// <summary>
        /// Returns the text after the last "Translation Result" line, or null if the log has none.
        /// \W* drops the non-word characters around the colon, so "Translation Result : File
        /// version is not supported" yields "File version is not supported". IO failures, including
        /// a missing log, are rethrown as CsException with their message.
        /// </summary>
        private static String getTranslationResult(String logFile)
        {
            string res = null;
            StreamReader stream = null;
            try
            {
                stream = File.OpenText(logFile);
                String line;
                while ((line = stream.ReadLine()) != null)
                {
                    if (line.StartsWith("Translation Result"))
                    {
                        Regex r = new Regex(@"^Translation Result\W*:\W*(?<res>.*)");
                        foreach (Match match in r.Matches(line))
                        {
                            res = match.Groups["res"].Value;
                        }
                    }
                }
            }
            catch (IOException e)
            {
                throw new Rennetor.Util.CsException(e.Message);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return res;
        }

        /// <summary>
        /// State is written by the two reader threads and read by the caller only after StopListen.
        /// errBuf, missingFiles, unitCode and scaleFactor are touched only by the stderr thread,
        /// while stdout only drives SetProgress from a background thread.
        /// </summary>
        class ImportProcessListener
        {
            private Thread stdErrThread;
            private Thread stdOutThread;
            private CadOperation cadOperation;
            private HashSet<String> missingFiles = new HashSet<String>();
            private List<String> errBuf = new List<String>();
            private String unitCode = "-1";
            private String scaleFactor = "1.0";

            public ImportProcessListener(
                CadOperation cadOperation)
            {
                this.cadOperation = cadOperation;
            }

            public void StartListen(Process process)
            {
                // The lambdas capture the started process; each stream is read by its own thread
                // until it ends.
                stdErrThread = new Thread(() => threadStdErrLoop(process.StandardError));
                stdErrThread.Start();
                stdOutThread = new Thread(() => threadStdOutLoop(process.StandardOutput));
                stdOutThread.Start();
            }

            public void StopListen()
            {
                // Each join has no timeout and returns once its stream has reached end of file.
                stdErrThread.Join();
                stdOutThread.Join();
            }

            /// <summary>
            /// A null line means end of stream; an IOException also ends the loop without a report.
            /// </summary>
            private void threadStdErrLoop(StreamReader stream)
            {
                try
                {
                    while (true)
                    {
                        String line = stream.ReadLine();
                        if (line == null) break;
                        handleStdErr(line);
                    }
                }
                catch (IOException)
                {
                }
            }

            private void threadStdOutLoop(StreamReader stream)
            {
                try
                {
                    while (true)
                    {
                        String line = stream.ReadLine();
                        if (line == null) break;
                        handleStdOut(line);
                    }
                }
                catch (IOException)
                {
                }
            }

            /// <summary>
            /// Checks run in order and the first match wins. Debug lines are logged without their
            /// 10-character prefix, and "[E] " lines, two known noise texts and lines containing
            /// "OMP:" are dropped. Tagged lines store their value: repeated unit or scale lines
            /// keep the last one, and missing parts are de-duplicated by the HashSet. Anything else
            /// becomes an error line.
            /// </summary>
            private void handleStdErr(String line)
            {
                if (line.StartsWith("[CSDEBUG] "))
                {
                    Logger.Log("readcad: " + line.Substring(10));
                    return;
                }
                if (line.StartsWith("[E] "))
                {
                    return;
                }
                                
                if (line.Contains("building late types") || 
                    line.Contains("cannot find CATContainer"))
                {
                    return;
                }
                if (line.StartsWith("[RENNETOR] MISSING-PART: "))
                {
                    missingFiles.Add(line.Substring("[RENNETOR] MISSING-PART: ".Length));
                    return;
                }
                if (line.StartsWith("[RENNETOR] LENGTH UNIT: "))
                {
                    unitCode = line.Substring("[RENNETOR] LENGTH UNIT: ".Length);
                    return;
                }
                if (line.StartsWith("[RENNETOR] SCALE FACTOR: "))
                {
                    scaleFactor = line.Substring("[RENNETOR] SCALE FACTOR: ".Length);
                    return;
                }
                if (line.Contains("OMP:"))
                {
                    // suppress OpenMP messages
                    return;
                }

                // Non-debug output is an error
                errBuf.Add(line);
            }

            /// <summary>
            /// Each stdout line is parsed as a number and halved, so "80" reports 40 and "150"
            /// reports 75; lines that fail to parse are ignored.
            /// </summary>
            private void handleStdOut(String line)
            {
                // expecting percents, but need to check:
                try
                {
                    double progress = 0.5 * Double.Parse(line); // readcatiav5 can create percents > 100%
                    cadOperation.SetProgress(progress);
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Return acis fixes from error log, and throw exception if there
            /// are errors or exceptions in the error log.
            /// </summary>
            public String[] HandleErrorsAndWarnings(String fileName)
            {
                // The first exception line becomes the message of the thrown CsException. Each
                // later one is split at its first ':' into a name and value, so "Face: bad" gives
                // ("Face", " bad") with the leading space kept; a line without ':' is added under
                // Detail.
                List<String> exceptions = new List<String>();
                List<String> acisFixes = new List<String>();

                foreach (String readErr in errBuf)
                {
                    String line = readErr;
                    if (line.StartsWith("[RENNETOR] Exception: "))
                    {
                        // Collect exceptions to show in an exception dialog
                        line = line.Substring("[RENNETOR] Exception: ".Length);
                        if (line.Length > 0)
                        {
                            exceptions.Add(line);
                        }
                    }
                    else if (line.Length > 0)
                    {
                        // Collect the the messages to show in an exception dialog
                        acisFixes.Add(line);
                    }
                }

                if (exceptions.Count > 0)
                {
                    Util.CsException cse = new Util.CsException(exceptions[0]);
                    for (int i = 1; i < exceptions.Count; i++)
                    {
                        if (exceptions[i] == null || exceptions[i].Length == 0)
                        {
                            continue;
                        }
                        int c = exceptions[i].IndexOf(':');
                        if (c == -1)
                        {
                            cse.AddParameterPair("Detail", exceptions[i]);
                        }
                        else
                        {
                            cse.AddParameterPair(exceptions[i].Substring(0, c),
                                                 exceptions[i].Substring(c + 1));
                        }
                    }

                    // Add acis fixes as any other exceptions
                    foreach (String acisFix in acisFixes)
                    {
                        // When an exception is thrown, every non-exception error line is attached
                        // under Detail and the returned list is never built.
                        cse.AddParameterPair("Detail", acisFix);
                    }

                    cse.AddParameterPair("Filename", fileName);

                    throw cse;
                }
                // With no exceptions, the error lines are returned with a leading '#', and any
                // missing parts are added as one entry: a key, then the part names separated by
                // newlines in HashSet order.
                List<String> acisFixWithTag = new List<String>();
                foreach (String acisFix in acisFixes)
                {
                    acisFixWithTag.Add("#" + acisFix);
                }

                if (missingFiles.Count > 0)
                {
                    String impmsg = "Linked_part_files_not_found_X#\n" +
                                    String.Join("\n", missingFiles);
                    acisFixWithTag.Add(impmsg);
                }

                return acisFixWithTag.ToArray();
            }

            public String GetUnitCode()
            {
                return unitCode;
            }

            public String GetScaleFactor()
            {
                return scaleFactor;
            }
        }
    }
}
