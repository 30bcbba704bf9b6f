using System;
using System.Collections.Generic;
namespace Rennetor.CadInterface.CADParameters
{
    public interface IParameterListHandler
    {
        /// <summary>
        /// Retrieves the parameters stored in the CAD file
        /// </summary>
        /// <param name="cadPathFileName">CAD path and filename</param>
        /// <returns>List of parameters as strings</returns>
        List<String> RetrieveParameterList(String cadPathFileName);

        void AddToParameterList(String cadPathFileName, String parameterName);

        void RemoveFromParameterList(String cadPathFileName, String parameterName);
    }
}
