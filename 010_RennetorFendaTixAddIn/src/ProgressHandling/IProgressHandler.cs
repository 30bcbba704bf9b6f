/*
 * Declares progress reporting keyed by desktop tag: start with a range and title, update value,
 * description, log, labels by row and column and a row's stop-button visibility, then end.
 * UpdateProgressLogMessage is the only member that takes no tag.
 */
namespace Rennetor.FendaTix.AddIn.ProgressHandling
{
    public interface IProgressHandler
    {
        void StartNewProgress(string desktopTag, int start, int end, string progressTitle);

        void UpdateProgress(string desktopTag, int progress);

        void UpdateProgressDescription(string desktopTag, string title);

        void UpdateProgressLog(string desktopTag, string logText);

        void UpdateProgressLogMessage(string logText);

        void UpdateProgressLabel(string desktopTag, int row, int column, string label);

        void UpdateProgressStopButtonVisibility(string desktoptag, int row, bool visible);

        void EndProgress(string desktopTag);
    }
}
