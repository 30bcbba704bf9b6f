using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Microsoft.Win32.SafeHandles; //For SafeFileHandle
using System.Runtime.InteropServices; //For DllImport
using System.Security.Permissions; //For Permissions Attributes
       using System.Threading;

namespace Rennetor.Util
{
  public class FileLockManager
  {
    /// <summary>
    /// An exclusive request passes 0x3 and a shared one 0x1; both fail at once instead of waiting
    /// for a lock held elsewhere.
    /// </summary>
    const uint LOCKFILE_EXCLUSIVE_LOCK = 0x00000002;
    const uint LOCKFILE_FAIL_IMMEDIATELY = 0x00000001;


    //Declaration
    [DllImport("kernel32.dll")]
    static extern bool LockFileEx(SafeFileHandle handle, uint dwFlags,
        uint dwReserved, uint nNumberOfBytesToLockLow,
        uint nNumberOfBytesToLockHigh,
        [In] ref NativeOverlapped lpOverlapped);

    

    /// <summary>
    /// Returns an open stream holding the lock, which the caller then owns and must close to
    /// release; returns null when the file is missing, cannot be opened or is already locked
    /// incompatibly.
    /// </summary>
    private static FileStream CreateLock(String lockFileName, bool exclusive)
    {
      uint flags = exclusive ? LOCKFILE_EXCLUSIVE_LOCK | LOCKFILE_FAIL_IMMEDIATELY : LOCKFILE_FAIL_IMMEDIATELY;

      bool ret = false;
      FileStream f_handle = null;
      try
      {
        //Open the file
        f_handle = new FileStream(lockFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);

        //Try to get the lock
        ulong lockOffset = 0;
        // Locks 0xFFFFFFFF bytes from offset 0, so the low half is 0xFFFFFFFF and the high half 0,
        // independent of the file's actual length.
        ulong maxBytes = 0xFFFFFFFF;
        uint maxBytesLow = (uint)maxBytes; //Extract the lower 32 bits
        uint maxBytesHigh = (uint)(maxBytes >> 32); //Extract the upper 32 bits
        NativeOverlapped nativeOverlapped = new NativeOverlapped()
        {
          InternalLow = IntPtr.Zero,
          InternalHigh = IntPtr.Zero,
          OffsetLow = (int)lockOffset,
          OffsetHigh = (int)(lockOffset >> 32), //Extract the upper 32 bits
          EventHandle = IntPtr.Zero
        };

        ret = LockFileEx(f_handle.SafeFileHandle, flags, 0, maxBytesLow, maxBytesHigh, ref nativeOverlapped);

        if (ret)
        {
          return f_handle;
        }
        else
        {
          f_handle.Close();
          return null;
        }

      }
      catch (Exception)
      {
        if (f_handle != null) f_handle.Close();
        return null;
      }
    }

    /// <summary>
    /// Holds keys from GetFileNameKey; the locking methods here do not consult it.
    /// </summary>
    private static HashSet<string> readOnlyFiles = new HashSet<string>();

    /// <summary>Marks the file as not authorized to be opened for writing.</summary>
    /// <param name="filename">the name of the file (i.e. full path).</param>
    public static void AddReadOnlyFile(string filename)
    {
      readOnlyFiles.Add(GetFileNameKey(filename));
    }

    /// <summary>Authorizes that the file is opened for writing again.</summary>
    /// <param name="filename">the name of the file (i.e. full path).</param>
    public static void RemoveReadOnlyFile(string filename)
    {
      readOnlyFiles.Remove(GetFileNameKey(filename));
    }

    /// <summary>Reports if the file is authorized to be opened for writing.</summary>
    /// <param name="filename">the name of the file (i.e. full path).</param>
    /// <returns>true if the file is not authorized to be opened for writing.</returns>
    public static bool IsReadOnly(string filename)
    {
      bool isReadOnly = readOnlyFiles.Contains(GetFileNameKey(filename));

      return isReadOnly;
    }

    internal static bool Unlock(string lockfilename)
    {
        try
        {
          string str = GetFileNameKey(lockfilename);
          // Only locks acquired by this process are in the dictionary; any other name returns
          // false.
          if (locked.ContainsKey(str))
          {
            locked[str].Close();
            locked[str].Dispose();
            locked.Remove(str);
            return true;
          }
          return false;
        }
        catch (Exception)
        {
          return false;
        }
    }

    private static string GetLockFilename(string filename)
    {
      string lockfilename = filename + ".lock";
      return lockfilename;
    }

    public static LockType GetLockType(String filename)
    {
      string lockfilename = GetLockFilename(filename);
      if (File.Exists(lockfilename))
      {
        // A lock this process holds reports NONE, so the caller is not blocked by its own lock.
        if (locked.ContainsKey(GetFileNameKey(lockfilename)))
        {
          return LockType.NONE;
        }
        else
        {
          // An exclusive lock succeeds only when no handle locks the range, so the file is a
          // leftover (SOFTLOCK) and the probe is dropped at once; failure, including any error
          // opening the file, gives HARDLOCK.
          FileStream hlock = FileLockManager.CreateLock(lockfilename, true);
          if (hlock != null)
          {
            hlock.Close();
            hlock.Dispose();
            return LockType.SOFTLOCK;
          }

          return LockType.HARDLOCK;
        }
      }

      return LockType.NONE;

    }

    public static string GetLockingUser(String filename)
    {
      string lockfilename = GetLockFilename(filename);
      string username = "";
      try
      {
        // FileShare.ReadWrite lets this read succeed while the holder keeps the file open; an
        // empty file yields null, and any error leaves "".
        using (StreamReader sr = new StreamReader(new FileStream(lockfilename, FileMode.Open, FileAccess.Read,
            FileShare.ReadWrite), System.Text.Encoding.ASCII))
        {
          username = sr.ReadLine();
        }
      }
      catch (Exception)
      {
      }

      return username;
    }
    


    public static string GetLockingTime(string filename)
    {
      string lockingTime;
      try
      {
        lockingTime = File.GetCreationTime(GetLockFilename(filename)).ToString();
      }
      catch (Exception)
      {
        lockingTime = "";
      }

      return lockingTime;
    }

    public static bool AcquireLock(String filename)
    {
        string lockfilename = GetLockFilename(filename);
        string username = Environment.UserName;

        // Acquiring a lock already held returns true without rewriting the file.
        if (locked.ContainsKey(GetFileNameKey(lockfilename)))
        {
          //Already in hand of me
          return true;
        }
        try
        {
          string[] lockLines = { username};

          // Overwrites the lock file with the user name before locking it; any exception, such as
          // the file being unwritable, returns false.
          File.WriteAllLines(lockfilename, lockLines);

          // Get the file system object 
          FileStream h_lock = CreateLock(lockfilename, false);
          
          // The stream stays open in the dictionary, keeping the shared lock until Unlock,
          // ReleaseLock or CleanUp closes it.
          if (h_lock != null)
          {
            locked.Add(GetFileNameKey(lockfilename), h_lock);
          }

          return (h_lock != null);
        }
        catch (Exception)
        {
          return false;
        }
    }



    public static bool ReleaseLock(String filename)
    {
        string lockfilename = GetLockFilename(filename);
      try
      {
        // Unlock returns false instead of throwing when nothing is held, and File.Delete does not
        // throw for a missing file, so releasing an unheld lock still returns true.
        Unlock(lockfilename);
        File.Delete(lockfilename);
        locked.Remove(GetFileNameKey(filename));
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    private static Dictionary<string, FileStream> locked = new Dictionary<string, FileStream>();

    public static void CleanUp()
    {
      foreach (KeyValuePair<string, FileStream> pair in locked)
      {
        try
        {
          // Errors on one entry are swallowed so the remaining streams are still closed; Name is
          // the stream's full path, used to delete its lock file.
          pair.Value.Close();
          pair.Value.Dispose();
          File.Delete(pair.Value.Name);
        }
        catch (Exception)
        {
        }
      }
    }

    private static String GetFileNameKey(String fileName)
    {
      String canonicalPath = fileName;
      if (fileName == "")
        // an empty name means that no lock file was given
        return "";
      try
      {
        canonicalPath = (new System.Uri(Path.GetFullPath(fileName))).ToString();
      }
      catch (Exception)
      {
      }
      return canonicalPath;
    }
  }
}
