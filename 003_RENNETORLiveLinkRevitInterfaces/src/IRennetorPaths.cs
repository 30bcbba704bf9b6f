/*
 * Three settable folder path strings and a read-only logger.
 */
namespace RENNETOR.LiveLink.Revit.Interfaces
{
    public interface IRennetorPaths
    {
        string DocFolder { get; set; }
        string CsRoot { get; set; }
        string PluginsFolder { get; set; }
        ILogger Logger { get; }
    }
}
