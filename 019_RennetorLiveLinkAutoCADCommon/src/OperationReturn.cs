using System;
using System.IO;
using System.Linq;
using Rennetor.LiveLink.AutoCAD.Enums;
using System.Collections.Generic;
using Rennetor.LiveLink.AutoCAD.Interfaces;
using System.Management;
using System.Collections;
using Rennetor.LiveLink.AutoCAD.Common;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System.Reflection;

namespace Rennetor.LiveLink.AutoCAD.Common  {
    /// <summary>
    /// Creates an object that can be used to return information about actions performed on a file.
    /// </summary>
    public class OperationReturn : IOperationReturn {
        /// <summary>
        /// Gets or sets the OperationCode element.
        /// </summary>
        public OperationCode OperationCode { get; set; }

        /// <summary>
        /// Gets the return code element: 1 when the operation was successful,
        /// otherwise 0. The value is derived from the OperationCode getter.
        /// </summary>
        public int ReturnCode { 
            get {
                if (OperationCode == OperationCode.OperationSuccess) {
                    return 1;
                }
                return 0;
            } 
        }

        /// <summary>
        /// Gets or sets the ReturnDescription element.
        /// </summary>
        public string ReturnDescription { get; set; }

        /// <summary>
        /// Gets or sets a copy of the exception that occurred when the operation was carried out.
        /// </summary>
        public System.Exception Exception { get; set; }

        /// <summary>
        /// Gets or sets the description of the operation that was carried out.
        /// </summary>
        public string Operation { get; set; }

        /// <summary>
        /// Returns a boolean value indicating whether the operation was successful or not. This
        /// interfaces points to the OperationCode getter.
        /// </summary>
        public bool Success {
            get {
                if (OperationCode == OperationCode.OperationSuccess) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the total number of items on which the operation was performed.
        /// </summary>
        public int ItemsUpdated { get; set; }

        /// <summary>
        /// Gets or sets the last warning raised by the operation.
        /// </summary>
        public string LastWarning { get; set; }

        /// <summary>
        /// Gets or sets the last error raised by the operation.
        /// </summary>
        public string LastError { get; set; }

        /// <summary>
        /// Gets or sets a description of the last error raised while performing the operation.
        /// </summary>
        public string ErrorDescription { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the operation was an internally
        /// performed by LiveLink for AutoCAD, as opposed to performed by the user
        /// using the package interface.
        /// </summary>
        public bool IsLiveLinkInternalOperation { get; set; }

        /// <summary>
        /// Writes a log of the Operation that has been performed.
        /// </summary>
        public void WriteToFile() {

            //Write log to file
            StreamWriter sw = null;
            LogPathResolver lpr = new LogPathResolver();
            var optionsReturnLog = lpr.GetOperationsReturnLogFullPath();
            var now = DateTime.Now;

            try {
                sw = new StreamWriter(optionsReturnLog);
                sw.WriteLine("RENNETOR LiveLink for AutoCAD");
                sw.WriteLine("Log file written: " + now.ToString());
                sw.WriteLine();
                WriteHeaderToFile(sw);

                //Write operations log
                var operationsLog = OperationsLog.Instance;
                operationsLog.WriteToFile(sw);

                WriteLastOperationDetails(sw);
                WriteExceptionDetails(sw);
                sw.Close();
            } catch (IOException ex) {
                var msg = String.Format("OperationReturn.WriteToFile threw an IOException with the following details {0}", ex.ToString());
                System.Diagnostics.Trace.WriteLine(msg);
            } catch (UnauthorizedAccessException ex) {
                var msg = String.Format("OperationReturn.WriteToFile threw an UnauthorizedAccessException with the following details {0}", ex.ToString());
                System.Diagnostics.Trace.WriteLine(msg);
            } finally {
                if (sw != null) {
                    sw.Dispose();
                }
            }
        }

        public void WriteHeaderToFile(StreamWriter streamWriter) {
            streamWriter.WriteLine(
                               string.Format("*************************************** RENNETOR LiveLink for AutoCAD {0} *****************************************",
                               DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")));

            var osInfo = GetOperatingSystemInfo();
            streamWriter.WriteLine(osInfo);
            streamWriter.WriteLine("Environment Variables:");

            var envVariables = GetEnvironmentVariables();

            foreach (var item in envVariables) {
                streamWriter.WriteLine(item);
            }

            var autocadInfo = GetAutocadInfo();
            streamWriter.WriteLine(autocadInfo);
        }

        public void WriteDetailToFile(StreamWriter streamWriter) {

            WriteLastOperationDetails(streamWriter);
            WriteExceptionDetails(streamWriter);
        }

        private void WriteExceptionDetails(StreamWriter sw) {

            if (this.Exception != null) {

                sw.WriteLine("********************************************* Exception details ********************************************************");
                sw.WriteLine(this.Exception.Source);
                sw.WriteLine(this.Exception.TargetSite.Name);
                sw.WriteLine(this.Exception.Message);
                sw.WriteLine(this.Exception.InnerException);
                sw.WriteLine(this.Exception.StackTrace);

                if (this.Exception.Data.Count > 0) {
                    sw.WriteLine("Custom Exception Data:");

                    foreach (var item in this.Exception.Data.Keys) {

                        if (item != null && this.Exception.Data[item] != null) {

                            if (this.Exception.Data[item] is string) {
                                sw.WriteLine(string.Format("key: {0} value: {1}", item, this.Exception.Data[item]));

                            } else if (this.Exception.Data[item] is IParameterEntity) {

                                var ce = this.Exception.Data[item] as ConstraintParameter;
                                var customExceptionDataFormatter = new ExceptionDataFormatter(new ParameterEntityExceptionDataWriter(ce));
                                customExceptionDataFormatter.Execute(sw);

                            } else if (this.Exception.Data[item] is DBDictionary) {
                                
                                var dbd = this.Exception.Data[item] as DBDictionary;
                                var customExceptionDataFormatter = new ExceptionDataFormatter(new DbDictionaryExceptionDataWriter(dbd));
                                customExceptionDataFormatter.Execute(sw);
                            } else if (this.Exception.Data[item] is ParameterInfo[]) {
                                
                                var pi = this.Exception.Data[item] as ParameterInfo[];
                                var customExceptionDataFormatter = new ExceptionDataFormatter(new ParameterInfoExceptionDataWriter(pi));
                                customExceptionDataFormatter.Execute(sw);
                            }
                        }
                    }
                }
            }
        }

        private void WriteLastOperationDetails(StreamWriter sw) {
            sw.WriteLine("************************************** Last Operation Details **********************************************************");
            var messageToWrite = String.IsNullOrEmpty(Operation) ? "Last operation not set" : String.Format("Last operation performed: {0}", Operation);

            sw.WriteLine(messageToWrite);
            messageToWrite = String.IsNullOrEmpty(LastWarning) ? "Last warning not set" : String.Format("Last warning: {0}", LastWarning);

            sw.WriteLine(messageToWrite);
            messageToWrite = String.IsNullOrEmpty(LastError) ? "Last error not set" : String.Format("Last error: {0}", LastError);

            sw.WriteLine(messageToWrite);
            messageToWrite = String.IsNullOrEmpty(ErrorDescription) ? "Error description not set" : String.Format("Error description: {0}", ErrorDescription);

            sw.WriteLine(messageToWrite);
            sw.WriteLine(String.Format("Operation code: {0}", OperationCode));
            sw.WriteLine(String.Format("Return code: {0}", ReturnCode));
            messageToWrite = String.IsNullOrEmpty(ReturnDescription) ? "Return description not set" : String.Format("Return description: {0}", ReturnDescription);

            sw.WriteLine(messageToWrite);
            sw.WriteLine(String.Format("ItemsUpdated: {0}", ItemsUpdated));
        }

        private string GetAutocadInfo() {
            string autocadInfo = string.Empty;
            if(Application.DocumentManager != null && Application.DocumentManager.MdiActiveDocument != null) {
                autocadInfo = String.Format("AutoCAD version: {0} DWG version: {1} Document: {2}",Application.Version.ToString(),Application.DocumentManager.MdiActiveDocument.Database.OriginalFileVersion, Application.DocumentManager.MdiActiveDocument.Name);

            }
            else {
                autocadInfo = "AutoCAD information not available";
            }

            return autocadInfo;
        }

        private IEnumerable<string> GetEnvironmentVariables() {
            IDictionary environmentVariables = System.Environment.GetEnvironmentVariables();

            var lst = new List<string>(environmentVariables.Count);

            foreach (DictionaryEntry item in environmentVariables) {

                if (item.Key is string && item.Value is string) {
                    lst.Add(string.Format("key: {0} value: {1}", item.Key, item.Value));
                }
            }
            return lst;
        }

        private string GetOperatingSystemInfo() {
            string result = string.Empty;
            // Mono has no WMI: ManagementObjectSearcher.Get throws NotImplementedException there
            if (Type.GetType("Mono.Runtime") != null) return string.Format("OS: {0}", Environment.OSVersion);

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem")) {
                var valueCollection = searcher.Get().Cast<ManagementObject>().First();
                result = string.Format("OS: {0} Version: {1} MaxProcessCount: {2} MaxProcessRAM: {3} OS Architecture: {4} Build number: {5}",
                    ((string)valueCollection["Caption"]).Trim(), (string)valueCollection["Version"],
                    (UInt32)valueCollection["MaxNumberOfProcesses"], (ulong)valueCollection["MaxProcessMemorySize"],
                    (string)valueCollection["OSArchitecture"], (string)valueCollection["BuildNumber"]);
            }

            return result;
        }
    }
}
