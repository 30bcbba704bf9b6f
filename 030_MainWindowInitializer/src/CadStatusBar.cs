/*
 * Passes status-bar requests from the CAD side to a HostDesktopCommunicator. It keeps the last
 * accepted status data so the host can read it after being told it changed. A second class exposes
 * file-lock queries from the static FileLockManager through an object that can be reached over
 * .NET remoting.
 */
using MineLia;
using MineLia.Controls;
using MineLia.Data;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using Rennetor.Util;

namespace MainWindowInitializer
{
   public class CadStatusBar : IStatusBar, IStatusBarBase
   {
      public StatusBarData StatusBarData { get; private set; }

      public CadStatusBar(HostDesktopCommunicator hostDesktopCommunicator)
      {
         m_hostDesktopCommunicator = hostDesktopCommunicator;
      }

      public void HideProgress(bool operationalCancelButton)
      {
         m_hostDesktopCommunicator.HideProgress(operationalCancelButton);
      }

      public void SetCancel(bool visible, bool enabled, string icon, string cancelTooltip, string progressTooltip)
      {
         m_hostDesktopCommunicator.SetCancel(visible, enabled, icon, cancelTooltip, progressTooltip);
      }

      public void ShowProgress(int work)
      {
         m_hostDesktopCommunicator.ShowProgress(work);
      }

      public void Update(StatusBarData statusBarData)
      {
         // Updates missing either memory value are dropped without notifying the host, so
         // StatusBarData keeps its previous value, which stays null until the first complete
         // update; statusBarData itself must not be null.
         if (statusBarData.ServerMemory == null || statusBarData.ServerMemoryTooltip == null)
            return;

         StatusBarData = statusBarData;
         // The property is set before the host is notified, so a host that reads StatusBarData in
         // response sees the new data.
         m_hostDesktopCommunicator.StatusBarDataUpdated();
      }

      public void SetOverrider(IStatusBarOverrider overrider)
      {
         // Not used
      }

      public void ProgressMessage(string message)
      {

      }

      HostDesktopCommunicator m_hostDesktopCommunicator;
   }

    [System.Serializable]
    class ComsoDesktopUtil : System.MarshalByRefObject, IIxteTiaUtil
    {
        /// <summary>
        /// Returning null gives the remoting lease no expiry, so the object is not collected by
        /// lease timeout.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            // Lifetime neverending
            return null;
        }

        public string GetLockingUser(string fileName)
        {
            return Rennetor.Util.FileLockManager.GetLockingUser(fileName);
        }

        public string GetLockingTime(string filename)
        {
            return Rennetor.Util.FileLockManager.GetLockingTime(filename);
        }

        public bool ReleaseLock(string filename)
        {
            return Rennetor.Util.FileLockManager.ReleaseLock(filename);
        }

        public void AddReadOnlyFile(string filename)
        {
            Rennetor.Util.FileLockManager.AddReadOnlyFile(filename);
        }

        public string GetLockType(string filename)
        {
            // Returns the name of the lock type as a string rather than the lock-manager value
            // itself.
            return Rennetor.Util.FileLockManager.GetLockType(filename).ToString();
        }

        public bool IsReadOnly(string filename)
        {
            return Rennetor.Util.FileLockManager.IsReadOnly(filename);
        }
    }
}
