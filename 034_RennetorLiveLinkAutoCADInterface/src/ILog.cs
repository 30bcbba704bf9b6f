/*
 * Takes messages through AddToLog and writes them to debug output, trace output, a stream or a
 * named file.
 */
using System.IO;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    public interface ILog
    {
        void AddToLog(string message);
        void WriteToDebug();
        void WriteToFile(StreamWriter streamWriter);
        void WriteToFile(string path, string filename);
        void WriteToTrace();
    }
}
