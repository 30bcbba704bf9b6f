/*
 * Extends ILog so it can collect operation results and choose a LoggingOutput target.
 */
using Rennetor.LiveLink.AutoCAD.Enums;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    public interface IOperationsLog : ILog
    {
        void AddToOperationsLog(IOperationReturn operationResult);
        void WriteLogsToFile();
        LoggingOutput Output { get; set; }
    }
}
