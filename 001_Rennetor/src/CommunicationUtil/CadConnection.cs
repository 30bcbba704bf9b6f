/*
 * Wraps a ManagedCadConnection that is loaded from one plug-in library and converts its failure
 * signals into CsException. Several methods treat a false return or an empty result as failure and
 * call ThrowError. ThrowError then reads the last error text and error details from the same
 * connection, so it is called directly after the failing call. SaveModel, Close and Quit return
 * the plug-in's boolean without throwing. GetLastWarnings exposes the warnings of the most recent
 * call to callers that collect them step by step.
 */
using Rennetor.Util;
using System;

namespace Rennetor.CommunicationUtil
{
    class CadConnection
    {
        private ManagedCadConnection Connection;
        private String Name;

        public CadConnection(String interfaceLibrary)
        {
            Connection = new ManagedCadConnection(interfaceLibrary);
            Name = Connection.getInterfaceName();
            // An empty interface name is stored as null. CadOperation.getLiveLinks treats a null
            // or empty name as "not a CAD plug-in" and skips the library.
            if (Name != null && Name.Length == 0)
                Name = null;
        }

        public String GetName()
        {
            return Name;
        }

        public int QueryFeatureVersion(String featureName)
        {
            return Connection.queryFeatureVersion(featureName);
        }

        public String QueryFeatureType(String featureName)
        {
            return Connection.queryFeatureType(featureName);
        }

        public void SetEquations(String[] names, String[] values)
        {
            if (!Connection.setEquations(names, values))
                ThrowError();
        }

        public String GetGeomUnit(int type)
        {
            String unit = Connection.getGeomUnit(type);
            // An empty unit string is the plug-in's failure signal for this call.
            if (unit.Length == 0)
                ThrowError();
            return unit;
        }

        public void SetObjectTypeFilter(int objectTypeFilter)
        {
            Connection.setObjectTypeFilter(objectTypeFilter);
        }

        public void SetAssocFlags(int assocFlags)
        {
            Connection.setAssocFlags(assocFlags);
        }

        public bool UsesCadIdsFile()
        {
            return Connection.usesCadIdsFile();
        }

        public String[] ExportModel(String cadIdsFilePath, bool needAllBodies)
        {
            String[] modelFiles = null;
            // The model file list is filled through the ref argument. An empty list is treated as
            // failure.
            Connection.exportModel(ref modelFiles, cadIdsFilePath, needAllBodies);  // throw CsException
            if (modelFiles.Length == 0)
                ThrowError();
            return modelFiles;
        }

        public String[][] GetParameterInfo(String[] inNames)
        {
            String[] outNames = null;
            String[] outDescs = null;
            String[] outValues = null;
            String unit = null;
            // The boolean returned here is the success flag. On success the four out values are
            // packed below.
            bool hasUnit = Connection.getParameterInfo(inNames, ref outNames, ref outDescs, ref outValues, ref unit);
            if (!hasUnit)
                ThrowError();
            // The result always has four rows: names, descriptions, values, and a unit row with
            // zero or one entry. For example, unit "mm" gives {"mm"}, and unit "" gives an empty
            // array.
            return new String[][] { outNames, outDescs, outValues, unit.Length > 0 ? new String[] { unit } : new String[0] };
        }

        public String GetLastError()
        {
            return Connection.getLastError();
        }

        public String[] GetLastWarnings()
        {
            String[] warnings = null;
            Connection.getLastWarnings(ref warnings);
            return warnings;
        }

        private void ThrowError()
        {
            String error = Connection.getLastError();
            // Without an error text, a generic exception with no detail pairs is thrown.
            if (error == null || error.Length == 0)
                throw new CsException("An_unknown_error_occurred_in_the_CAD_interface_plug-in");
            CsException e = new CsException(error);
            String[] details = null;
            Connection.getLastErrorDetails(ref details);
            // Each detail string becomes a "Detail" parameter pair. CadOperation.setException
            // forwards these in ErrorParamPairs.
            for (int i = 0; i < details.Length; i++)
                e.AddParameterPair("Detail", details[i]);
            throw e;
        }

        public void Terminate()
        {
            Connection.terminate();
        }

        public void OpenModel(String path)
        {
            if (!Connection.openModel(path))
                ThrowError();
        }

        public bool SaveModel(String path)
        {
            return Connection.saveModel(path);
        }

        public bool Close()
        {
            return Connection.close();
        }

        public bool Quit() {
            return Connection.quit();
        }

        public void SetTempDir(String tempDir)
        {
            Connection.setTempDir(tempDir);
        }
    }
}
