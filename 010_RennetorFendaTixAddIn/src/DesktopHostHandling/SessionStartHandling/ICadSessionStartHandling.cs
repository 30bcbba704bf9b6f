/*
 * Declares hooks around a model session start: before and after starting, before and after loading
 * a model, a cancelled load, before and after a new analysis, CAD document setup and the end of a
 * new session. Six of the nine take the INewModelSessionSelection describing the choice being
 * started.
 */
namespace Rennetor.FendaTix.AddIn.DesktopHostHandling.SessionStartHandling
{
    public interface ICadSessionStartHandling
    {
        void PreStartRennetor(INewModelSessionSelection modelSessionSelection);

        void PostStartRennetor(INewModelSessionSelection modelSessionSelection);

        void OnCancelLoadModel();

        void PostStartNewAnalysis();

        void PreStartNewAnalysis();

        void PreLoadModel(INewModelSessionSelection modelSessionSelection);

        void PostModelLoaded(INewModelSessionSelection modelSessionSelection);

        void SetupCadDocument(INewModelSessionSelection modelSessionSelection);

        void PostNewModelSession(INewModelSessionSelection modelSessionSelection);
    }
}
