/*
 * Adds a splash screen, run by a background worker, to the base progress handler. The constructor
 * passes an empty string and the bar handler to the base class. It also turns on progress
 * reporting and cancellation for the worker, which CloseSplash depends on.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.ProgressHandling;

namespace Rennetor.InventorOneWindowAddIn
{
    /// <summary>
    /// InventorProgressHandler Class
    /// </summary>
    internal class InventorProgressHandler : ProgressHandler
    {
        public InventorProgressHandler(IProgressBarHandler progressBarHandler, CsResources csResources)
            : base("", progressBarHandler)
        {
            m_csResources = csResources;
            this.SplashTopMost = true;
            m_splashBackGroundWorker.WorkerReportsProgress = true;
            m_splashBackGroundWorker.WorkerSupportsCancellation = true;
        }

        public bool SplashTopMost { get; set; }

        private CsResources m_csResources;

        private BackgroundWorker m_splashBackGroundWorker = new BackgroundWorker();

        private void m_splashBackGroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        private void m_splashBackGroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void m_splashBackGroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        public void StartSplash()
        {
            // BackgroundWorker throws InvalidOperationException while a run is still busy, so
            // StartSplash must not be called again before the first run ends.
            m_splashBackGroundWorker.RunWorkerAsync();
        }

        public void CloseSplash()
        {
            // ReportProgress and CancelAsync work only because the constructor enabled
            // WorkerReportsProgress and WorkerSupportsCancellation; without them both calls throw.
            m_splashBackGroundWorker.ReportProgress(100);
            m_splashBackGroundWorker.CancelAsync();
        }
    }
}
