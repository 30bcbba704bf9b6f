/*
 * Logging contract that takes either a text message or an exception.
 */
using System;

namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public interface ILogger
    {
        void Log(string message);

        void LogException(Exception ex);
    }
}
