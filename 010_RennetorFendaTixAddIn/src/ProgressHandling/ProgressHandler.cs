/*
 * Drives a progress bar through an IProgressBarHandler and feeds the embedded progress and log
 * controls for one desktop, identified by DesktopTag. The constructor subscribes to the static
 * ProgressHandlerBase events, and each tagged handler ignores events whose tag differs from its
 * own. Start, update, end and cancel calls never touch the bar directly. Instead they replace a
 * shared ProgressBarStatus under a lock, and a BackgroundWorker polls that status every 100 ms and
 * passes it on to the bar handler through ReportProgress and RunWorkerCompleted. A start counter
 * lets nested starts share one worker, so the bar finishes only when the counter drops back to
 * zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows;

namespace Rennetor.FendaTix.AddIn.ProgressHandling
{
    using UserControls;

    /// <summary>
    /// An immutable snapshot of what the bar should show. It is replaced as a whole rather than
    /// changed, so the worker reads a matching value and title from a single reference.
    /// </summary>
    internal class ProgressBarStatus
    {
        public enum StatusType
        {
            Start,
            Finish,
            Update,
            Cancel
        }

        public readonly int ProgressValue;
        public readonly string ProgressTitle;
        public readonly StatusType Status;

        public ProgressBarStatus(int progressValue, string progressTitle, StatusType status)
        {
            ProgressValue = progressValue;
            ProgressTitle = progressTitle;
            Status = status;
        }
    }

    public class ProgressHandler: IProgressHandler
	{
        #region MemberVariables

        /// <summary>
        /// Guards every read and write of _progressBarStatus, which callers write and the worker
        /// thread reads.
        /// </summary>
        private readonly object _progressBarStatusLocker;

        private LogControl _logControl;
        private ProgressControl _progressControl;

        private IProgressBarHandler _progressBarHandler;

        public BackgroundWorker _progressBarBackgroundWorker;
        /// <summary>
        /// The state the bar should currently show; it is null until the first StartNewProgress.
        /// </summary>
        private ProgressBarStatus _progressBarStatus;
        /// <summary>
        /// Counts StartNewProgress calls not yet matched by an end; CancelProgressBar resets it to
        /// zero.
        /// </summary>
        private int _startCounter;

        public string DesktopTag { get; set; }

        public Dictionary<string, string> LogControlLocalizer { get; set; }
        public Dictionary<string, string> ProgressControlDictionary { get; set; }


        public bool IsProgressRunning => _progressBarBackgroundWorker != null && _progressBarBackgroundWorker.IsBusy;

        #endregion

        #region Ctor

        public ProgressHandler(string desktopTag, IProgressBarHandler progressBarHandler)
		{
            _progressBarStatusLocker = new object();

            DesktopTag = desktopTag;

            _progressBarHandler = progressBarHandler;

			ProgressHandlerBase.ProgressStarted += StartNewProgress;
			ProgressHandlerBase.ProgressDescriptionUpdated += UpdateProgressDescription;
			ProgressHandlerBase.ProgressUpdated += UpdateProgress;
			ProgressHandlerBase.ProgressLogUpdated += UpdateProgressLog;
			ProgressHandlerBase.ProgressCanceled += CancelProgress;
			ProgressHandlerBase.ProgressFinished += EndProgress;
			ProgressHandlerBase.ProgressLabelUpdated += UpdateProgressLabel;
            ProgressHandlerBase.ProgressStopButtonVisibilityUpdated += UpdateProgressStopButtonVisibility;
            ProgressHandlerBase.ProgressCancelButtonVisibilityUpdated += UpdateProgressCancelButtonVisibility;

            // Both features are needed: DoWork reports each polled status, and CancelProgressBar
            // calls CancelAsync.
            _progressBarBackgroundWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _progressBarBackgroundWorker.ProgressChanged += _progressBarBackgroundWorker_ProgressChanged;
            _progressBarBackgroundWorker.RunWorkerCompleted += _progressBarBackgroundWorker_RunWorkerCompleted;
            _progressBarBackgroundWorker.DoWork += _progressBarBackgroundWorker_DoWork;
		}

        /// <summary>
        /// Runs on a worker thread. On each pass it takes the current status: a null status or a
        /// Finish status ends the work, and any other status is reported before the loop sleeps for
        /// 100 ms. The same status is reported again on every pass until a caller replaces it.
        /// </summary>
        private void _progressBarBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!_progressBarBackgroundWorker.CancellationPending)
            {
                ProgressBarStatus status;
                lock (_progressBarStatusLocker)
                {
                    status = _progressBarStatus;
                }

                if (status == null)
                {
                    e.Result = "No progress bar status.";
                    return;
                }

                if (status.Status == ProgressBarStatus.StatusType.Finish)
                {
                    e.Result = status.ProgressValue;
                    return;
                }

                if (_progressBarBackgroundWorker.CancellationPending || status.Status == ProgressBarStatus.StatusType.Cancel)
                {
                    // Setting e.Cancel does not leave the loop. The loop ends when CancelAsync
                    // sets CancellationPending, which CancelProgressBar does right after it stores
                    // the Cancel status.
                    e.Cancel = true;
                }
                else
                {
                    _progressBarBackgroundWorker.ReportProgress(status.ProgressValue, status);
                }

                Thread.Sleep(100);
            }
        }

        private void _progressBarBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Raised once the polling loop ends, whether it finished, was cancelled or found no
            // status, so the bar is closed in each of these cases.
            _progressBarHandler.EndProgressBar();
        }

        /// <summary>
        /// Runs on the synchronization context captured by RunWorkerAsync. A Start status opens the
        /// bar on a fixed range of 0 to 100, whatever start and end were passed, and an Update
        /// status sets the value and title. Finish and Cancel never arrive here, because DoWork
        /// does not report them.
        /// </summary>
        private void _progressBarBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e.UserState != null)
                {
                    ProgressBarStatus status = e.UserState as ProgressBarStatus;
                    if (status != null)
                    {
                        if (status.Status == ProgressBarStatus.StatusType.Start)
                        {
                            _progressBarHandler.StartProgressBar(0, 100, status.ProgressTitle);
                        }
                        else if (status.Status == ProgressBarStatus.StatusType.Update)
                        {
                            _progressBarHandler.UpdateProgressValue(e.ProgressPercentage);
                            _progressBarHandler.UpdateProgressTitle(status.ProgressTitle);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// Open another progress bar
        /// </summary>
        private void StartProgressBar()
        {
            // A second start while the worker is running reuses that worker and only raises the
            // counter, so two starts give a counter of 2.
            if (!_progressBarBackgroundWorker.IsBusy)
            {
                _progressBarBackgroundWorker.RunWorkerAsync();
            }

            _startCounter++;
        }

        /// <summary>
        /// Close one of the opened progress bars.
        /// </summary>
        private void EndProgressBar()
        {
            try
            {
                _startCounter--;
                // For example, after two starts the first end drops the counter to 1 and leaves
                // the bar open. The second end drops it to 0 and stores a Finish status, which the
                // worker picks up on its next pass.
                if (_startCounter <= 0)
                {
                    if (_progressBarBackgroundWorker.IsBusy)
                    {
                        ProgressBarStatus oldStatus;
                        lock (_progressBarStatusLocker)
                        {
                            oldStatus = _progressBarStatus;
                        }
                        int progress = oldStatus.ProgressValue;
                        string title = oldStatus.ProgressTitle;
                        var newStatus = new ProgressBarStatus(progress, title, ProgressBarStatus.StatusType.Finish);
                        lock (_progressBarStatusLocker)
                        {
                            _progressBarStatus = newStatus;
                        }
                    }

                    // Sets the counter back to zero so that extra end calls do not leave it
                    // negative.
                    _startCounter = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes all progress bars.
        /// </summary>
        public void CancelProgressBar()
        {
            if (_progressBarBackgroundWorker.IsBusy)
            {
                // The Cancel status is stored before cancellation is requested, so the worker
                // stops reporting progress on its final pass.
                var newStatus = new ProgressBarStatus(0, "", ProgressBarStatus.StatusType.Cancel);
                lock (_progressBarStatusLocker)
                {
                    _progressBarStatus = newStatus;
                }
                _progressBarBackgroundWorker.CancelAsync();
            }

            _startCounter = 0;
        }

        #endregion

        #region Functions

        public void StartNewProgress(string desktopTag, int start, int end, string progressTitle)
        {
            // Handlers for every desktop receive the same static events, and only the one whose
            // tag matches acts on them.
            if (!DesktopTag.Equals(desktopTag))
            {
                return;
            }

            StartNewProgress(start, end, progressTitle);
        }

        public void StartNewProgress(int start, int end, string progressTitle)
        {
            try
            {
                var status = new ProgressBarStatus(start, progressTitle, ProgressBarStatus.StatusType.Start);
                lock (_progressBarStatusLocker)
                {
                    // The status is replaced before the worker starts, so its first pass reports
                    // this Start status rather than an older one.
                    _progressBarStatus = status;
                }
                StartProgressBar();

                if (_progressControl != null)
                {
                    _progressControl.StartNewProgress();
                    _progressControl.EnqueueUpdateInformation(ProgressControl.UpdateInformation.CreateDescriptionUpdate(progressTitle));
                }
            }
            catch (Exception)
            {
            }

        }

        public void UpdateProgress(string desktopTag, int progress)
		{
			if (!DesktopTag.Equals(desktopTag))
			{
				return;
			}

			UpdateProgress(progress);
		}

        public void UpdateProgress(int progress)
        {
            // Updates are ignored while no progress is started. The existing title is kept and
            // only the value changes.
            if (_startCounter > 0)
            {
                ProgressBarStatus oldStatus;
                lock (_progressBarStatusLocker)
                {
                    oldStatus = _progressBarStatus;
                }
                if (oldStatus.Status != ProgressBarStatus.StatusType.Finish || oldStatus.Status != ProgressBarStatus.StatusType.Cancel)
                {
                    string title = oldStatus.ProgressTitle;

                    var status = new ProgressBarStatus(progress, title, ProgressBarStatus.StatusType.Update);
                    lock (_progressBarStatusLocker)
                    {
                        _progressBarStatus = status;
                    }
                }

            }
        }

		public void UpdateProgressDescription(string desktopTag, string title)
		{
			if (!DesktopTag.Equals(desktopTag))
			{
				return;
			}

			UpdateProgressDescription(title);
		}

        public void UpdateProgressDescription(string title)
        {
            // Keeps the current value and changes only the title of the bar.
            if (_startCounter > 0)
            {
                ProgressBarStatus oldStatus;
                lock (_progressBarStatusLocker)
                {
                    oldStatus = _progressBarStatus;
                }
                if (oldStatus.Status != ProgressBarStatus.StatusType.Finish || oldStatus.Status != ProgressBarStatus.StatusType.Cancel)
                {
                    int progress = oldStatus.ProgressValue;

                    var status = new ProgressBarStatus(progress, title, ProgressBarStatus.StatusType.Update);
                    lock (_progressBarStatusLocker)
                    {
                        _progressBarStatus = status;
                    }
                }

            }

            // The progress control gets the description even when no bar is running.
            if (_progressControl != null)
            {
                _progressControl.EnqueueUpdateInformation(ProgressControl.UpdateInformation.CreateDescriptionUpdate(title));
            }
        }

		public void UpdateProgressLog(string desktopTag, string logText)
		{
			if (!DesktopTag.Equals(desktopTag))
			{
				return;
			}

			// Log lines are dropped while no log control has been created.
			if (_logControl != null)
			{
				_logControl.AppendLine(logText);
			}
		}

		public void UpdateProgressStopButtonVisibility(string desktopTag, int row, bool visible)
		{
			if (!DesktopTag.Equals(desktopTag))
			{
				return;
			}

			if (_progressControl != null)
			{
                _progressControl.EnqueueUpdateInformation(ProgressControl.UpdateInformation.CreateStopButtonVisibiltyUpdate(row, visible));
			}
		}

		public void UpdateProgressCancelButtonVisibility(string desktopTag, bool visible)
		{
			if (!DesktopTag.Equals(desktopTag))
			{
				return;
			}

			UpdateProgressCancelButtonVisibility(visible);
		}

        public void UpdateProgressCancelButtonVisibility(bool visible)
        {
            if (_progressControl != null)
            {
                _progressControl.EnqueueUpdateInformation(ProgressControl.UpdateInformation.CreateCancelButtonVisibilityUpdate(visible));
            }
        }

        public void UpdateProgressLabel(string desktopTag, int row, int column, string label)
		{
			if (!DesktopTag.Equals(desktopTag))
			{
				return;
			}

			if (_progressControl != null)
			{
				_progressControl.EnqueueUpdateInformation(ProgressControl.UpdateInformation.CreateLabelUpdate(row, column, label));
			}
		}

		#endregion

		#region IProgressHandler implementation

		public void UpdateProgressLogMessage(string logText)
		{
			// Goes through the tagged overload with this handler's own tag, so the tag check
			// always passes.
			UpdateProgressLog(DesktopTag, logText);
		}

		public void EndProgress(string desktopTag)
		{
			if (!DesktopTag.Equals(desktopTag))
			{
				return;
			}

			EndProgress();
		}

        /// <summary>
        /// Ends one level of the bar counter and tells the progress control that the progress
        /// ended; any exception is written to the trace.
        /// </summary>
        public void EndProgress()
        {
            try
            {
                EndProgressBar();

                if (_progressControl != null)
                {
                    _progressControl.EndProgress();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        private void CancelProgress(string desktopTag)
		{
			if (!DesktopTag.Equals(desktopTag))
			{
				return;
			}

			CloseProgress();
		}

        /// <summary>
        /// Closes the progress control and cancels the bar, however many starts are still
        /// outstanding.
        /// </summary>
        public void CloseProgress()
        {
            if (_progressControl != null)
            {
                _progressControl.CloseProgress();
            }

            CancelProgressBar();
        }

        public LogControl CreateLogControl(Dictionary<string, string> localizationDictionary, DirectoryInfo iconsFolder)
        {
            // The control created here becomes the target of later log lines, and a later call
            // replaces it.
            _logControl = new LogControl(localizationDictionary, iconsFolder)
            {
                Dock = System.Windows.Forms.DockStyle.Fill
            };


            return _logControl;
        }

        public ProgressControl CreateProgressControl(Dictionary<string, string> localizationDictionary)
        {
            // Each creation wires the cancel and stop buttons to this handler, and the control
            // starts hidden.
            _progressControl = new ProgressControl(localizationDictionary);
            _progressControl.CancelButton.Click += CancelButtonClick;
            _progressControl.StopButtonClicked += StopButtonClicked;
            _progressControl.Dock = System.Windows.Forms.DockStyle.Fill;
            _progressControl.HideProgress();
            return _progressControl;
        }
        public ProgressControl CreateProgressControl(Func<string, string> localizeFunc)
        {
            _progressControl = new ProgressControl(localizeFunc);
            _progressControl.CancelButton.Click += CancelButtonClick;
            _progressControl.StopButtonClicked += StopButtonClicked;
            _progressControl.Dock = System.Windows.Forms.DockStyle.Fill;
            _progressControl.HideProgress();
            return _progressControl;
        }


        public LogControl CreateLogControl(DirectoryInfo iconsFolder)
        {
            _logControl = new LogControl(iconsFolder)
            {
                Dock = System.Windows.Forms.DockStyle.Fill
            };

            return _logControl;
        }



        private bool StopButtonClicked(int row)
		{
            // Forwards a stop request for one row to ProgressHandlerBase with this desktop's tag
            // and hands its result back to the control.
            return ProgressHandlerBase.AddStopCall(DesktopTag, row);
        }

        private void CancelButtonClick(object sender, EventArgs e)
		{
			// The cancel command runs first; then the control is closed and the bar is cancelled
			// locally.
			CsCommands.CancelProgress.Invoke();
            CloseProgress();
        }

        #endregion
    }
}
