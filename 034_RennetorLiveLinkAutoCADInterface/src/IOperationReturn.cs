/*
 * Result record for one operation: what ran, its OperationCode, error and warning text, any
 * exception, and how many items changed. ReturnCode and Success have no setters, so callers cannot
 * set them; implementations must supply them.
 */
using System;
using System.IO;
using Rennetor.LiveLink.AutoCAD.Enums;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    public interface IOperationReturn
    {
        string ErrorDescription { get; set; }
        Exception Exception { get; set; }
        bool IsLiveLinkInternalOperation { get; set; }
        int ItemsUpdated { get; set; }
        string LastError { get; set; }
        string LastWarning { get; set; }
        string Operation { get; set; }
        OperationCode OperationCode { get; set; }
        int ReturnCode { get; }
        string ReturnDescription { get; set; }
        bool Success { get; }

        /// <summary>
        /// WriteToFile takes no destination, so the implementation chooses one. The header and
        /// detail writers take an open StreamWriter.
        /// </summary>
        void WriteToFile();
        void WriteHeaderToFile(StreamWriter streamWriter);
        void WriteDetailToFile(StreamWriter streamWriter);
    }
}
