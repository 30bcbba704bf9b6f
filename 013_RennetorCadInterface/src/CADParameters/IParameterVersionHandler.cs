/*
 * Lets a caller read or replace the active parameter list handler.
 */
namespace Rennetor.CadInterface.CADParameters
{
    public interface IParameterVersionHandler
    {
        void SetActiveParameterListHandler(object activeParameterListHandler);
        object GetParameterListHandler();
    }
}
