namespace IxteTia.XFiles
{
    /// <summary>
    /// An X-file script: it gets the X instance to drive the desktop with, then runs.
    /// </summary>
    public interface XRunnable
    {
        void SetX(X x);

        void RunX();
    }
}
