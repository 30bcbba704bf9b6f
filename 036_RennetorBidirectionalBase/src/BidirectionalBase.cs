/*
 * Lets a client process drive a CAD program through a WCF service that hosts itself over named
 * pipes. Subclasses supply the CAD operations through the abstract methods and report problems by
 * filling the protected error and warning fields, which the client reads back with separate calls.
 * StartBidirectionalService must run before CloseServiceHost, because it is the only place that
 * creates the host. GetTempFileName picks numbered temp file names that do not clash with earlier
 * exports, and CopyToDebugDir keeps copies of files only when the debug folder exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;

namespace Rennetor.Bidirectional.Base
{
    /// <summary>
    /// Hosting a ready-made service instance requires InstanceContextMode.Single, and
    /// ConcurrencyMode.Single makes calls into the CAD program run one at a time.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public abstract class BidirectionalBase : IBidirectionalService
    {
        private const string baseTempFileName = "rennetor_cad_livelink_";
        private ServiceHost _bidirServiceHost;
        /// <summary>
        /// GetPathRoot keeps its trailing separator, so a system directory on drive C gives
        /// C:\RennetorTemp; the temp path's root is the fallback when SystemDirectory is empty.
        /// </summary>
        protected string debugFolder = Path.GetPathRoot(Environment.SystemDirectory.Length > 0 ? Environment.SystemDirectory : Path.GetTempPath()) + "RennetorTemp";
        protected string _lastError = string.Empty;
        protected string _lastErrorDetails = string.Empty;
        protected string _lastWarnings = string.Empty;

        // The abstract methods
        public abstract int setEquations(int nEquations, string[] names, string[] values);
        public abstract List<string> exportModel2(string assocFileName);
        public abstract List<string> exportModel3(string cadIdsFile,int needAllBodies);
        public abstract List<string> getParameterInfo(string[] inNames, ref string warning);
        public abstract void setAssocFlags(int assocFlags);
        public abstract string getGeomUnit(int type);
        public abstract string queryFeatureType(string featStr);
        public abstract int openModel(string model);
        public abstract int saveModel(string filename);
        public abstract int close();
        public abstract void quit();

        public string getLastError() { return _lastError; }
        public string getLastErrorDetails() { return _lastErrorDetails; }
        public string getLastWarnings() { return _lastWarnings; }

        public void GetTempFileName(string tempGeomFileExtension, out string tempGeomFileName, string tempTxtFileExtension, out string tempTxtFileName)
        {
            // Lookbehind and lookahead make the match only the digits between the base name and
            // the geometry extension, so the match parses straight to an int.
            string pattern = @"(?<=" + baseTempFileName + ")\\d+(?=" + tempGeomFileExtension + ")";
            string tempDir = Path.GetTempPath();
            string number = "0";

            List<int> numbers = new List<int>();
            DirectoryInfo di = new DirectoryInfo(tempDir);

            // Only geometry-extension names are scanned, and the text file takes the same number.
            FileInfo[] rgFiles = di.GetFiles();
            foreach (FileInfo fi in rgFiles)
            {
                if (Regex.IsMatch(fi.FullName, pattern))
                {
                    numbers.Add(Int32.Parse(Regex.Match(fi.FullName, pattern).Value));
                }
            }

            if (numbers.Count > 0)
            {
                numbers.Sort();
                // Picks one past the largest number, so gaps are not reused: files numbered 3 and
                // 7 give 8, and no matching files leave "0".
                int newNumber = numbers[numbers.Count - 1] + 1;
                number = newNumber.ToString();
            }

            // GetTempPath ends with a separator, so plain concatenation forms a valid full path.
            tempGeomFileName = string.Format("{0}{1}{2}{3}", tempDir, baseTempFileName, number, tempGeomFileExtension);
            tempTxtFileName = string.Format("{0}{1}{2}{3}", tempDir, baseTempFileName, number, tempTxtFileExtension);
         }

        // Save files to debugfolder (if it exists)
        protected void CopyToDebugDir(List<string> filesToCopy)
        {
            if (Directory.Exists(debugFolder))
            {
                foreach (string filename in filesToCopy)
                {
                    // The substring keeps the leading backslash, so it joins debugFolder without
                    // an extra separator; missing files are skipped and existing copies are
                    // overwritten.
                    if (File.Exists(filename))
                        File.Copy(filename, debugFolder + filename.Substring(filename.LastIndexOf(@"\")), true);
                }
            }
        }

        public void StartBidirectionalService(string baseAddress, string endpointRelAddress, bool exposeMetadata)
        {
            // Mono supports local named pipes only: its host is "localhost", not "pipe"
            _bidirServiceHost = new ServiceHost(this, new Uri(Type.GetType("Mono.Runtime") == null ? baseAddress : baseAddress.Replace("://pipe/", "://localhost/")));

            try
            {
                if (exposeMetadata)
                {
                    ServiceMetadataBehavior smb = _bidirServiceHost.Description.Behaviors.Find<ServiceMetadataBehavior>();                    
                    if (smb == null)
                        smb = new ServiceMetadataBehavior();
                    // Metadata goes out only over the named-pipe mex endpoint, not over HTTP GET.
                    smb.HttpGetEnabled = false;
                    SetPolicyVersion(smb);
                    if (!_bidirServiceHost.Description.Behaviors.Contains(typeof(ServiceMetadataBehavior)))
                        _bidirServiceHost.Description.Behaviors.Add(smb);
                    _bidirServiceHost.AddServiceEndpoint("IMetadataExchange", MetadataExchangeBindings.CreateMexNamedPipeBinding(), "mex");
                }

                // bidirectionalChannel is a custom Channel, based on a built-in NetNamedPipeBinding, which is slightly modified to increase the time of timeout exceptions
                // timeouts are set to 45 minutes
                NetNamedPipeBinding bidirectionalChannel = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                bidirectionalChannel.ReceiveTimeout = new TimeSpan(0, 45, 0);
                bidirectionalChannel.SendTimeout = new TimeSpan(0, 45, 0);

                _bidirServiceHost.AddServiceEndpoint(typeof(IBidirectionalService), bidirectionalChannel, endpointRelAddress);
                _bidirServiceHost.Open();
            }
            catch (Exception ex)
            {
                // The host stays assigned even if Open failed, so CloseServiceHost can still run.
                MessageBox.Show(ex.Message + "Rennetor will NOT be able to run the LiveLink with this instance of the CAD-program. This is probably because an instance of the same CAD-program is already running");
            }
        }

        // Kept apart: Mono lacks MetadataExporter.PolicyVersion, and compiling the caller would fail with it
        private static void SetPolicyVersion(ServiceMetadataBehavior smb)
        {
            smb.MetadataExporter.PolicyVersion = PolicyVersion.Policy15;
        }

        public void CloseServiceHost()
        {
            // Close on a faulted communication object throws, so a faulted host is aborted
            // instead.
            if (_bidirServiceHost.State == CommunicationState.Faulted)
                _bidirServiceHost.Abort();
            else
                _bidirServiceHost.Close();
        }

        public string getDebugFolder() { return debugFolder; }
    }
}
