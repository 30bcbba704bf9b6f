/*
 * Implements the BidirectionalBase operations for Inventor by forwarding them to an
 * AutomationInterface and to the parameter UI's handler, acting on the application's active
 * document. The constructor locates the install root, initialises localisation, creates the
 * ParameterUI and starts the bidirectional service on a named pipe. Int-returning operations give
 * 1 for success and 0 for failure. Failures generally store a key such as "Internal_error" in
 * _lastError, sometimes with detail in _lastErrorDetails. Geometry export and equation updates
 * exchange multiple values as one string joined with '§'.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Rennetor.Bidirectional.Base;
using System.Linq;
using Inventor;

namespace Rennetor.CadInterface
{
    internal class BidirectionalHandler:BidirectionalBase
    {
        private CADParameters.ParameterUI parameterUi;
        public CADParameters.ParameterUI ParameterUi 
        { 
            get { return parameterUi; }
            private set { parameterUi = value; } 
        }

        private Selections.SelectionUI selectionUI_;
        public Selections.SelectionUI selectionUI
        {
            get { return selectionUI_; }
            private set { selectionUI_ = value; }
        }

        private AutomationInterface m_automationInterface;
        /// <summary>
        /// Static, so all instances share the application set by the most recently constructed
        /// handler.
        /// </summary>
        public static Inventor.Application m_inventorApplication;
        public BidirectionalHandler(Inventor.Application inventorApplication, AutomationInterface automationInterface, string addInCLSIDString, object addin)
        {
            DirectoryInfo installDir;

            m_inventorApplication = inventorApplication;
            m_automationInterface = automationInterface;

            // GetRENNETORRoot throws if no qualifying directory exists, so construction stops
            // before localisation, the parameter UI or the service are set up.
            installDir = GetRENNETORRoot();

            List<LLutil.LocalizationHelper.LanguageResources> resourceList = new List<LLutil.LocalizationHelper.LanguageResources> { LLutil.LocalizationHelper.LanguageResources.LiveLinkLanguageResources, LLutil.LocalizationHelper.LanguageResources.LLUtilLanguageResources };
            // The culture comes from Inventor's language code, and the resource folder is
            // "plugins" under the install root.
            LLutil.LocalizationHelper.InitializeAll(System.Globalization.CultureInfo.GetCultureInfo(m_inventorApplication.LanguageCode), System.IO.Path.Combine(installDir.FullName, "plugins"));

            ParameterUi = new CADParameters.ParameterUI(m_inventorApplication, addInCLSIDString, addin);

            StartBidirectionalService("net.pipe://pipe/com.rennetor.bidirectional.llinv.50", "llinv", false);
        }

        /// <summary>
        /// Walks upward from the folder holding this assembly and returns the first directory that
        /// has both a "plugins" and a "lib" subdirectory, matched by case-sensitive name
        /// comparison. If no ancestor qualifies, the walk passes the filesystem root, where Parent
        /// is null, and the next GetDirectories call throws. That error and any I/O error are
        /// rethrown wrapped with the assembly location. Returns null only when the assembly lookup
        /// yields null.
        /// </summary>
        private DirectoryInfo GetRENNETORRoot()
        {
            bool found = false;
            bool pluginsDirFound = false;
            bool libDirFound = false;
            
            Assembly assembly = Assembly.GetAssembly(typeof(BidirectionalHandler));

            if (assembly != null)
            {
                FileInfo fileInfo = new FileInfo(assembly.Location);

                try
                {
                    DirectoryInfo dir = fileInfo.Directory;

                    while (!found)
                    {
                        // Both flags are reset at every level, so a match needs both subfolders in
                        // the same directory.
                        pluginsDirFound = false;
                        libDirFound = false;

                        foreach (DirectoryInfo subDirInfo in dir.GetDirectories())
                        {
                            if (subDirInfo.Name.CompareTo("plugins") == 0)
                            {
                                pluginsDirFound = true;
                            }
                            else if (subDirInfo.Name.CompareTo("lib") == 0)
                            {
                                libDirFound = true;
                            }
                        }

                        if ((pluginsDirFound == true) && (libDirFound == true))
                        {
                            found = true;

                            return dir;
                        }

                        dir = dir.Parent;
                    }
                }
                catch (Exception e)
                {
                    string msg = "Could not find root directory from " + assembly.Location;
                    throw new Exception(msg, e);
                }
            }

            return null;
        }

        public void SetActiveParameterListHandler(object activeParameterListHandler)
        {
            parameterUi.ParameterHandler.SetActiveParameterListHandler(activeParameterListHandler);
            
            parameterUi.SetState(false,true);
        }

        public object GetParameterListHandler()
        {
            return parameterUi.ParameterHandler;
        }

        public void InitializeParameterSelection(Boolean isHighestLiveLinkVerison)
        {
            parameterUi.SetState(isHighestLiveLinkVerison, true);
        }

        /// <summary>
        /// Runs AnalyzeGeometry for the IDs file and splits its text output on '§' into the
        /// returned list. String.Split keeps empty fields, so "a§b§" gives "a", "b" and "". When no
        /// document is open or the output text is empty, returns an empty list and sets an error
        /// key.
        /// </summary>
        public override List<string> exportModel3(string cadIdsFile, int needAllBodies)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();
            List<string> outputStrings = new List<string>();

            string outstr;
            int analyzeResult;

            _Document oDoc = m_inventorApplication.ActiveDocument;
            if (oDoc == null)
            {
                _lastError = "No_document_open_in_Inventor";
                return outputStrings;
            }

            m_automationInterface.AnalyzeGeometry(out outstr, out analyzeResult, cadIdsFile, needAllBodies);

            if (outstr == "")
            {
                _lastError = "The_Inventor_document_contains_no_geometry";
                return outputStrings;
            }

            char splitSeparator = '§';

            foreach (string strData in outstr.Split(splitSeparator))
            {
                outputStrings.Add(strData);
            }

            watch.Stop();
            
            return outputStrings;
        }

        /// <summary>
        /// Returns a flat list of triples (name, unit, value) per parameter, with the unitless unit
        /// "ul" sent as an empty string; for example, a length d0 in mm adds "d0", "mm" and its
        /// value. Null inNames uses the retrieval overload without names; otherwise only the named
        /// parameters are requested. No open document returns null rather than an empty list. An
        /// exception records "Internal_error" with its message and returns the entries collected so
        /// far.
        /// </summary>
        public override List<string> getParameterInfo(string[] inNames, ref string warning)
        {
            List<string> outputStrings = new List<string>();
            
            try
            {
                Document oDoc = m_inventorApplication.ActiveDocument;
                if (oDoc == null)
                {
                    _lastError = "No_document_open_in_Inventor";
                    return null;
                }

                List<CADParameters.CADParameterHandler.ParameterWrapper> parameterList;
                if (inNames == null)
                {
                    parameterList = parameterUi.ParameterHandler.RetrieveParameterInfoListForCurrentDoc();
                }
                else
                {
                    parameterList = parameterUi.ParameterHandler.RetrieveParameterInfoListForCurrentDoc(inNames, true);
                }

                if (parameterList.Count != 0)
                {
                    foreach (CADParameters.CADParameterHandler.ParameterWrapper param in parameterList)
                    {
                        outputStrings.Add(param.Name);
                        if (param.Unit == "ul")
                        {
                            outputStrings.Add("");
                        }
                        else
                        {
                            outputStrings.Add(param.Unit);
                        }
                        outputStrings.Add(param.Value);
                    }
                }
                else
                {
                    // The warning is set only when no names were requested and the list came back
                    // empty.
                    if (inNames == null)
                    {
                        warning = "No_parameters_have_been_selected";
                    }
                }
            }
            catch (Exception e)
            {
                _lastError = "Internal_error";
                _lastErrorDetails = e.Message;
            }

            return outputStrings;
        }

        public override void setAssocFlags(int assocFlags) {}

        /// <summary>
        /// Same flow as exportModel3, but passes the association file name and always sends 1 as
        /// the needAllBodies argument.
        /// </summary>
        public override List<string> exportModel2(string assocFilename)
        {
            List<string> outputStrings = new List<string>();
            string outstr;
            int analyzeResult;

            _Document oDoc = m_inventorApplication.ActiveDocument;
            if (oDoc == null)
            {
                _lastError = "No_document_open_in_Inventor";
                return outputStrings;
            }

            m_automationInterface.AnalyzeGeometry(out outstr, out analyzeResult, assocFilename, 1);

            if (outstr == "")
            {
                _lastError = "The_Inventor_document_contains_no_geometry";
                return outputStrings;
            }

            char splitSeparator = '§';
            foreach (string strData in outstr.Split(splitSeparator))
            {
                outputStrings.Add(strData);
            }

            return outputStrings;
        }

        /// <summary>
        /// Ends the warning text with two '\0' characters, so an empty warning becomes just the two
        /// terminators.
        /// </summary>
        public void setLastWarnings(string lastWarning)
        {
            _lastWarnings = lastWarning + '\0' + '\0';
        }

        /// <summary>
        /// Joins names and values with '§' into two parallel strings and sends them to
        /// UpdateEquation; for example, names {"d0","d1"} and values {"10","20"} become "d0§d1" and
        /// "10§20". Both arrays must hold at least nEquations entries. With a document open, zero
        /// equations succeed at once with an empty warning. Only SUCCESS or INFO_MESSAGE return 1;
        /// any other result records "Updating_parameters_failed" and returns 0.
        /// </summary>
        public override int setEquations(int nEquations, string[] names, string[] values)
        {
            int updateResult;
            
            string sNames = "";
            string sValues = "";

            _Document oDoc = m_inventorApplication.ActiveDocument;
            if (oDoc == null)
            {
                _lastError = "No_document_open_in_Inventor";
                return 0;
            }

            if (nEquations == 0)
            {
                setLastWarnings("");
                return 1;
            }

            // Stops before the last entry, which is appended after the loop without a trailing
            // separator.
            for (int i = 0; i < nEquations - 1; i++)
            {
                sNames = sNames + names[i] + "§";
                sValues = sValues + values[i] + "§";
            }
            sNames += names[nEquations - 1];
            sValues += values[nEquations - 1];

            m_automationInterface.UpdateEquation(sNames, sValues, out updateResult);
            switch (updateResult)
            {
                case (int)BidirectionalServiceEventStatus.INFO_MESSAGE:
                    return 1;
                case (int)BidirectionalServiceEventStatus.SUCCESS:
                    return 1;

            }
            _lastError = "Updating_parameters_failed";
            return 0;
        }

        public override string getGeomUnit(int type)
        {
            string returnUnit;
            int result;

            m_automationInterface.getGeomunit(type, out returnUnit, out result);

            // A nonzero result from the automation interface counts as failure, both here and in
            // openModel, saveModel, close and quit.
            if (result != 0)
            {
                _lastError = "Internal_error";
                _lastErrorDetails = "Getting_geometry_unit_failed";
                return "";
            }
            return returnUnit;
        }

        public override int openModel(string model)
        {
            int result;
            m_automationInterface.OpenModel(model, 0, out result);
            if (result != 0)
            {
                _lastError = "Internal_error";
                _lastErrorDetails = "Open_model_failed";
                return 0;
            }
            return 1;
        }

        public override int saveModel(string filename)
        {
            int result;
            m_automationInterface.SaveModel(filename, out result);
            if (result != 0)
            {
                _lastError = "Internal_error";
                _lastErrorDetails = "Save_model_failed";
                return 0;
            }
            return 1;
        }

        public override int close()
        {
            int result;
            m_automationInterface.Close(out result);
            if (result != 0)
            {
                _lastError = "Internal_error";
                _lastErrorDetails = "Close_failed";
                return 0;
            }
            return 1;
        }

        public override void quit()
        {
            int result;

            m_automationInterface.Quit(out result);
            if (result != 0)
            {
                _lastError = "Internal_error";
                _lastErrorDetails = "Application.Quit()_failed";
                return;
            }
        }

        /// <summary>
        /// Answers "objectType" with the fixed "12" and "fileName" with the active document's full
        /// path, or "" when no document is open. Any other query returns "".
        /// </summary>
        public override string queryFeatureType(string featStr)
        {
            switch (featStr)
            {
                case "objectType":
                    return "12";
                case "fileName":
                    {
                        Document oDoc = m_inventorApplication.ActiveDocument;
                        if (oDoc == null)
                        {
                            return ""; //No document
                        }

                        return oDoc.FullFileName;
                    }
            }
            return "";
        }
    }
}
