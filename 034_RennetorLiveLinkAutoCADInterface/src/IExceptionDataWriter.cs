/*
 * Contract for writing exception details to a stream writer supplied by the caller.
 */
using System.IO;

namespace Rennetor.LiveLink.AutoCAD.Interfaces
{
    public interface IExceptionDataWriter
    {
        void Write(StreamWriter streamWriter);
    }
}
