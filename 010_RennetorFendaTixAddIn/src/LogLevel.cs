/*
 * Two log levels, RELEASE as 0 and DEBUG as 1.
 */
namespace Rennetor.FendaTix.AddIn
{
    public enum LogLevel
    {
        RELEASE = 0,
        DEBUG = 1
    }
}
