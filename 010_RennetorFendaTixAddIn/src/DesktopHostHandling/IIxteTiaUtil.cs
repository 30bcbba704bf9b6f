/*
 * Declares per-file lock queries and control: who holds a lock, since when and of what type,
 * releasing it, and marking or testing read-only files.
 */
namespace Rennetor.FendaTix.AddIn.DesktopHostHandling
{
    public interface IIxteTiaUtil
    {
        string GetLockingUser(string fileName);

        string GetLockingTime(string filename);

        bool ReleaseLock(string filename);

        void AddReadOnlyFile(string filename);

        string GetLockType(string filename);

        bool IsReadOnly(string filename);
    }
}
