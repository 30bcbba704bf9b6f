using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Rennetor.LiveLink.AutoCAD.Enums;
using Rennetor.LiveLink.AutoCAD.Interfaces;

namespace Rennetor.LiveLink.AutoCAD.Common {

    /// <summary>
    /// Singleton object for logging operations to an internal list. This can be configured 
    /// to output to Trace, to file or not output at all. Note that logging to trace 
    /// occurs in real time.
    /// </summary>
    public class OperationsLog : IOperationsLog {
        #region Private Properties

        /// <summary>
        /// An in-memory list of operations that have been called on the session.
        /// </summary>
        private IList<string> _OperationEvents = new List<string>();

        private IList<IOperationReturn> _OperationReturnEvents = new List<IOperationReturn>();

        /// <summary>
        /// Private constructor to avoid construction outside the singleton instance.
        /// </summary>
        private OperationsLog(){}
        #endregion

        #region Methods

        public void WriteLogsToFile() {

            if (Output == LoggingOutput.File && (this._OperationEvents.Count() > 0 || (this._OperationReturnEvents != null && this._OperationReturnEvents.Count() > 0))) {
                //Main log
                LogPathResolver lpr = new LogPathResolver();
                var logfiles = lpr.GetLoggingPath();
                var now = System.DateTime.Now.ToString("yyyyMMdd_HHmmss");
                string filename = String.Format("LLfAcad_OLog_{0}{1}", now, ".txt");

                WriteToFile(logfiles, filename);

                if (this._OperationReturnEvents == null || this._OperationReturnEvents.Count() == 0) {
                    return;
                }

                //Secondary log
                StreamWriter sw = null;
                filename = String.Format("{0}{1}{2}", "LLfAcad_ORLog_", now, ".txt");
                filename = Path.Combine(logfiles, filename);

                try {
                    sw = new StreamWriter(filename);
                    _OperationReturnEvents.First().WriteHeaderToFile(sw);
                    
                    _OperationReturnEvents.ToList<IOperationReturn>().ForEach(x =>
                                    {
                                        x.WriteDetailToFile(sw);

                                    });
                    sw.Close();
                } catch (IOException ex) {
                    var msg = String.Format("OperationsLog.WriteLogsToFile threw an IOException with the following details {0}", ex.ToString());
                    System.Diagnostics.Trace.WriteLine(msg);
                } catch (UnauthorizedAccessException ex) {
                    var msg = String.Format("OperationsLog.WriteLogsToFile threw an UnauthorizedAccessException with the following details {0}", ex.ToString());
                    System.Diagnostics.Trace.WriteLine(msg);
                } finally {
                    if (sw != null) {
                        sw.Dispose();
                    }
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the singleton instance of OperationsLog.
        /// </summary>
        public static OperationsLog Instance { get { return _Instance; } }
        /// <summary>
        /// The singleton instance of OperationsLog.
        /// </summary>
        private static readonly OperationsLog _Instance = new OperationsLog();

        /// <summary>
        /// Gets or sets the output type for the log.
        /// </summary>
        public LoggingOutput Output { get; set; }
        #endregion

        #region IOperationLog implementation
        /// <summary>
        /// Adds a new entry to the in-memory log and writes it to Trace unless the
        /// Output flag is set to None.
        /// </summary>
        /// <param name="message"><see cref="System.String"/> new log entry.</param>
        public void AddToLog(string message) {
            if (!String.IsNullOrEmpty(message)) {
                //Add to in-memory log
                _OperationEvents.Add(message);

                //Log to Trace (real time)
                if (this.Output != LoggingOutput.None) {
                    System.Diagnostics.Trace.WriteLine(message);
                }
            }
        }
        #endregion


        #region IOperationLog & ILog implementations
        /// <summary>
        /// Iterates over the log entries without writing any output.
        /// </summary>
        public void WriteToDebug() {
            _OperationEvents.ToList<string>().ForEach(x =>
            {

            }
                                );
        }
        /// <summary>
        /// Writes contents of log to an open StreamWriter instance. This can be used to 
        /// write the contents of the log to file or any other writeable stream.
        /// </summary>
        /// <param name="streamWriter"><see cref="System.IO.StreamWriter"/> instance used
        /// to write the log to a steam i.e. file.</param>
        public void WriteToFile(StreamWriter streamWriter) {
            _OperationEvents.ToList<string>().ForEach(x =>
            {
                streamWriter.WriteLine(String.Format("{0}", x));
            }
                                );
        }
        /// <summary>
        /// Writes contents of log to Trace.
        /// </summary>
        public void WriteToTrace() {
            _OperationEvents.ToList<string>().ForEach(x =>
            {
                System.Diagnostics.Trace.WriteLine(String.Format("{0}", x));
            }
                                );
        }
        /// <summary>
        /// Writes contents of log to file.
        /// </summary>
        /// <param name="path"><see cref="System.String"/> Absolute path for location of log
        /// file.</param>
        /// <param name="filename"><see cref="System.String"/> The filename used for the log
        /// file. If the file exists, the new content will be appended to existing file.</param>
        public void WriteToFile(string path, string filename) {
            if (!String.IsNullOrEmpty(path)) {
                if (!System.IO.Directory.Exists(path)) {
                    System.IO.Directory.CreateDirectory(path);
                }

                var fullLogPath = System.IO.Path.Combine(path, filename);
                StreamWriter sw = null;
                try {
                    sw = new StreamWriter(fullLogPath, true);
                    WriteToFile(sw);
                    sw.Close();
                } catch (IOException ex) {
                    var msg = String.Format("OperationsLog.WriteToFile threw an IOException with the following details {0}", ex.ToString());
                    System.Diagnostics.Trace.WriteLine(msg);
                } catch (UnauthorizedAccessException ex) {
                    var msg = String.Format("OperationsLog.WriteToFile threw an UnauthorizedAccessException with the following details {0}", ex.ToString());
                    System.Diagnostics.Trace.WriteLine(msg);
                } finally {
                    if (sw != null) {
                        sw.Dispose();
                    }
                }
            }
        }
        #endregion

        public void AddToOperationsLog(IOperationReturn operationResult) {
            if (operationResult != null) {
                this._OperationReturnEvents.Add(operationResult);
            }
        }
    }
}
