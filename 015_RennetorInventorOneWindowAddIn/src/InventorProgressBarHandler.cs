/*
 * Drives one Inventor progress bar through the progress bar handler interface by mapping a
 * caller's start..end range onto a fixed 100-step bar. StartProgressBar creates the bar and sets
 * the step size, UpdateProgressValue advances it, UpdateProgressTitle sets its message and
 * EndProgressBar closes it. Every member takes the same lock, so calls from several threads run
 * one at a time against the single bar.
 */
using System;
using Inventor;
using Rennetor.FendaTix.AddIn.ProgressHandling;

namespace Rennetor.InventorOneWindowAddIn
{
    internal class InventorProgressBarHandler : IProgressBarHandler
    {
        public InventorProgressBarHandler(Inventor.Application inventorApplication)
        {
            m_inventorApplication = inventorApplication;
        }

        public void StartProgressBar(int start, int end, string titel)
        {
            lock (m_progressBarLock)
            {
                // A second start while a bar is open is ignored, including its range check and its
                // title.
                if (m_progressBar == null)
                {
                    if (end <= start)
                    {
                        throw new ArgumentOutOfRangeException(String.Format("Progress {0} value cannot be equal or larger than {1} value", start, end));
                    }

                    // One bar step is worth a hundredth of the range; for start 0 and end 200 each
                    // step is worth 2.
                    m_currentProgressIncrementValue = ((double)end - (double)start) / 100;
                    m_currentProgressValue = 0;

                    // The bar is built with 100 steps, so each UpdateProgress call moves it by one
                    // percent.
                    m_progressBar = m_inventorApplication.CreateProgressBar(
                        true,
                        100,
                        titel,
                        false,
                        0);
                }
            }
        }

        public void EndProgressBar()
        {
            lock (m_progressBarLock)
            {
                if (m_progressBar != null)
                {
                    // The message and the counter are reset, so the next bar starts empty and at
                    // zero.
                    m_progressBar.Message = "";
                    m_progressBar.Close();
                    m_progressBar = null;

                    m_currentProgressValue = 0;
                }
            }
        }

        public bool IsProgressBarStarted()
        {
            lock (m_progressBarLock)
            {
                if (m_progressBar == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public void UpdateProgressValue(int progressValue)
        {
            lock (m_progressBarLock)
            {
                if (m_progressBar != null)
                {
                    // Steps are issued until the accumulated value reaches the requested one: with
                    // a step of 2 and progressValue 10 the loop runs five times. A value at or
                    // below the current one adds nothing, so the bar never moves back.
                    while ((int)m_currentProgressValue < progressValue)
                    {
                        m_progressBar.UpdateProgress();
                        m_currentProgressValue += m_currentProgressIncrementValue;
                    }
                }
            }
        }

        public void UpdateProgressTitle(string progressTitle)
        {
            lock (m_progressBarLock)
            {
                if (m_progressBar != null)
                {
                    m_progressBar.Message = progressTitle;
                }
            }
        }

        private readonly object m_progressBarLock = new object();

        private ProgressBar m_progressBar;

        private Inventor.Application m_inventorApplication;

        private double m_currentProgressIncrementValue;
        private double m_currentProgressValue;
    }
}
