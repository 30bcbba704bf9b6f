/*
 * Declares a progress bar that starts with a range and title, takes value and title updates, and
 * ends.
 */
namespace Rennetor.FendaTix.AddIn.ProgressHandling
{
    public interface IProgressBarHandler
    {
        void StartProgressBar(int start, int end, string titel);

        void EndProgressBar();

        void UpdateProgressValue(int progressValue);

        void UpdateProgressTitle(string progressTitle);
    }
}
