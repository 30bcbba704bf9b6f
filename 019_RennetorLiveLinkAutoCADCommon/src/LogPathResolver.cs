/*
 * Chooses folders for log files and builds the name of a timestamped operation-return log.
 * GetLoggingPath tries a per-user folder under the user profile, then a folder under the all-users
 * profile, and falls back to a folder in the temp directory, creating each candidate when it is
 * missing. IO and access-right errors on these folders never escape: each is traced, recorded as
 * an OperationReturn in the shared operations log, and turned into an empty string that the caller
 * must test for.
 */
using System;
using System.Diagnostics;
using System.IO;
using Rennetor.LiveLink.AutoCAD.Interfaces;

namespace Rennetor.LiveLink.AutoCAD.Common
{
    public class LogPathResolver
    {
        /// <summary>
        /// The shared singleton log; folder failures found here are added to it as operation
        /// returns.
        /// </summary>
        private readonly OperationsLog _OperationsLog = OperationsLog.Instance;

        /// <summary>
        /// Returns a file path in a fixed temp subfolder, named from the local time to the second:
        /// LLfAcad_OperationReturnLog_, then the yyyyMMdd_HHmmss stamp, then .txt. Only the folder
        /// is created here, never the file. When the folder cannot be made, the path stays empty.
        /// </summary>
        public string GetOperationsReturnLogFullPath()
        {
            var path = string.Empty;
            string tempLogPath = Path.Combine(Path.GetTempPath(), "RENNETORLiveLinkforAutoCAD");
  
            try
            {
                if (!Directory.Exists(tempLogPath))
                {
                    Directory.CreateDirectory(tempLogPath);
                }
                // The stamp has one-second resolution, so two calls within the same second return
                // the same path.
                var dateNow = DateTime.Now;
                var tstamp = dateNow.ToString("yyyyMMdd_HHmmss");
                path = Path.Combine(tempLogPath, String.Format("{0}{1}{2}", "LLfAcad_OperationReturnLog_", tstamp, ".txt"));
            }
            catch (IOException ioex)
            {
                // Only IO and access-right failures are caught; the path is left empty and the
                // error is both traced and logged before returning.
                var debugMsg = String.Format("LogPathResolver.GetOperationsReturnLogFullPath threw an IOException with the following details {0}", ioex.ToString());
                Trace.WriteLine(debugMsg);
                //fill operations log
                var operationReturn = new OperationReturn { Exception = ioex, Operation = "LogPathResolver.GetOperationsReturnLogFullPath" };
                this._OperationsLog.AddToOperationsLog(operationReturn);
            }
            catch (UnauthorizedAccessException unEx)
            {
                var debugMsg = String.Format("LogPathResolver.GetOperationsReturnLogFullPath threw an UnauthorizedAccessException with the following details {0}", unEx.ToString());
                Trace.WriteLine(debugMsg);
                //fill operations log
                var operationReturn = new OperationReturn { Exception = unEx, Operation = "LogPathResolver.GetOperationsReturnLogFullPath" };
                this._OperationsLog.AddToOperationsLog(operationReturn);
            }
            return path;
        }

        /// <summary>
        /// The temp folder is computed and created first even when a preferred folder wins, so it
        /// exists as a last resort. The result is the first non-empty of the user-profile folder,
        /// the all-users folder and the temp folder; if all three fail, the result is empty.
        /// </summary>
        public string GetLoggingPath()
        {
            var path = this.GetTempLogPath();
            var rennetorLogPath = this.GetRennetorLogPath();
            if (!string.IsNullOrEmpty(rennetorLogPath))
            {
                return rennetorLogPath;
            }
            rennetorLogPath = this.GetAllUserLogPath();
            if (!string.IsNullOrEmpty(rennetorLogPath))
            {
                return rennetorLogPath;
            }
            return path;
        }

        /// <summary>
        /// Uses the user-profile folder only when its .rennetor\v50\logs parent already exists;
        /// that parent is never created here, only the LiveLinkforAutoCAD subfolder below it. A
        /// missing parent or a creation error gives an empty string, which sends GetLoggingPath on
        /// to the next candidate.
        /// </summary>
        private string GetRennetorLogPath()
        {
            var appData = Environment.GetEnvironmentVariable("USERPROFILE");
            appData = Path.Combine(appData, ".rennetor","v50", "logs");
            if (Directory.Exists(appData))
            {
                appData = Path.Combine(appData, "LiveLinkforAutoCAD");

                try
                {
                    if (!Directory.Exists(appData))
                    {
                        Directory.CreateDirectory(appData);
                    }
                }
                catch (IOException ioex)
                {
                    var debugMsg = String.Format("LogPathResolver.GetRennetorLogPath threw an IOException with the following details {0}", ioex.ToString());
                    Trace.WriteLine(debugMsg);
                    //fill operations log
                    var operationReturn = new OperationReturn { Exception = ioex, Operation = "LogPathResolver.GetRennetorLogPath" };
                    this._OperationsLog.AddToOperationsLog(operationReturn);
                    // An empty return, not the partly built path, tells the caller this candidate
                    // failed.
                    return string.Empty;
                }
                catch (UnauthorizedAccessException unEx)
                {
                    var debugMsg = String.Format("LogPathResolver.GetRennetorLogPath threw an UnauthorizedAccessException with the following details {0}", unEx.ToString());
                    Trace.WriteLine(debugMsg);
                    //fill operations log
                    var operationReturn = new OperationReturn { Exception = unEx, Operation = "LogPathResolver.GetRennetorLogPath" };
                    this._OperationsLog.AddToOperationsLog(operationReturn);
                    return string.Empty;
                }
                return appData;
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike the user-profile candidate, this one creates the whole
        /// RENNETOR\LiveLinkforAutoCAD path when it is missing, so it succeeds whenever the
        /// all-users profile folder can be written to.
        /// </summary>
        private string GetAllUserLogPath()
        {
            string allUsersAppData = string.Empty;
            try
            {
                allUsersAppData = System.IO.Path.Combine(Environment.GetEnvironmentVariable("ALLUSERSPROFILE"), "RENNETOR", "LiveLinkforAutoCAD");

                if (!System.IO.Directory.Exists(allUsersAppData))
                {
                    System.IO.Directory.CreateDirectory(allUsersAppData);
                }
            }
            catch (IOException ioex)
            {
                var debugMsg = String.Format("LogPathResolver.GetAllUserLogPath threw an IOException with the following details {0}", ioex.ToString());
                Trace.WriteLine(debugMsg);
                //fill operations log
                var operationReturn = new OperationReturn { Exception = ioex, Operation = "LogPathResolver.GetAllUserLogPath" };
                this._OperationsLog.AddToOperationsLog(operationReturn);
                return string.Empty;
            }
            catch (UnauthorizedAccessException unEx)
            {
                var debugMsg = String.Format("LogPathResolver.GetAllUserLogPath threw an UnauthorizedAccessException with the following details {0}", unEx.ToString());
                Trace.WriteLine(debugMsg);
                //fill operations log
                var operationReturn = new OperationReturn { Exception = unEx, Operation = "LogPathResolver.GetAllUserLogPath" };
                this._OperationsLog.AddToOperationsLog(operationReturn);
                return string.Empty;
            }
            return allUsersAppData;
        }

        /// <summary>
        /// Uses the LiveLinkforAutoCAD subfolder, not the RENNETORLiveLinkforAutoCAD one used for
        /// operation-return logs, so the two kinds of log land in separate temp folders.
        /// </summary>
        private string GetTempLogPath()
        {
            string tempLogPath = string.Empty;
            try
            {
                tempLogPath = Path.Combine(Path.GetTempPath(), "LiveLinkforAutoCAD");
                if (!System.IO.Directory.Exists(tempLogPath))
                {
                    System.IO.Directory.CreateDirectory(tempLogPath);
                }
            }
            catch (IOException ioex)
            {
                var debugMsg = String.Format("LogPathResolver.GetTempLogPath threw an IOException with the following details {0}", ioex.ToString());
                Trace.WriteLine(debugMsg);
                //fill operations log
                var operationReturn = new OperationReturn { Exception = ioex, Operation = "LogPathResolver.GetTempLogPath" };
                this._OperationsLog.AddToOperationsLog(operationReturn);
                // Returning empty here leaves GetLoggingPath with an empty last resort when both
                // preferred folders also fail.
                return string.Empty;
            }
            catch (UnauthorizedAccessException unEx)
            {
                var debugMsg = String.Format("LogPathResolver.GetTempLogPath threw an UnauthorizedAccessException with the following details {0}", unEx.ToString());
                Trace.WriteLine(debugMsg);
                //fill operations log
                var operationReturn = new OperationReturn { Exception = unEx, Operation = "LogPathResolver.GetTempLogPath" };
                this._OperationsLog.AddToOperationsLog(operationReturn);
                return string.Empty;
            }
            return tempLogPath;
        }
    }
}
