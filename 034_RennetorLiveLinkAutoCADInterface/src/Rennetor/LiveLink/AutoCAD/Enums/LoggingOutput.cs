/*
 * Log output targets. None has the value zero, so default(LoggingOutput) is None.
 */
namespace Rennetor.LiveLink.AutoCAD.Enums
{
    public enum LoggingOutput
    {
        None = 0,
        Debug,
        Trace,
        File
    }
}
