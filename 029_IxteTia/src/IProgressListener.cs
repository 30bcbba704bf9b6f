using Rennetor.NData;

namespace IxteTia
{
    /// <summary>
    /// Gets each progress update the server sends.
    /// </summary>
    public interface IProgressListener
    {
        void ProgressUpdate(NProgressInfo info);
    }
}
