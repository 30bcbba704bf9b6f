/*
 * Getter and setter that VersionHandler calls by name to share handlers.
 */
namespace Rennetor.SolidEdgeAddIn.CADParameters
{
    public interface IParameterVersionHandler
    {
        void SetActiveParameterListHandler(object activeParameterListHandler);
        object GetParameterListHandler();
    }
}
