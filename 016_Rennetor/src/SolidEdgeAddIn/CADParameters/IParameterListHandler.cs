/*
 * Methods to read, add to and remove from a per-file list of parameter names; VersionHandler
 * checks for them by name.
 */
using System.Collections.Generic;

namespace Rennetor.SolidEdgeAddIn.CADParameters
{
    public interface IParameterListHandler
    {
        List<string> RetrieveParameterList(string cadPathFileName);
        void AddToParameterList(string cadPathFileName, string parameterName);
        void RemoveFromParameterList(string cadPathFileName, string parameterName);
    }
}
