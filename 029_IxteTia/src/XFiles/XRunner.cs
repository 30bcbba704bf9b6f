/*
 * Starts XPlayer.RunXFile on a BackgroundWorker so the caller is not blocked while a script runs,
 * and turns a failed run into a new exception with a fuller message.
 */
using System.ComponentModel;
using IxteTia.XFiles.XML;
using System;
using System.Text;

namespace IxteTia.XFiles
{
    /// <summary>
    /// Asynchronous execution of x-java runnable.
    /// </summary>
    public class XRunner
    {
        private BackgroundWorker worker;
        private XRunnable runnable;

        /// <summary>
        /// Keeps the runnable so RunWorkerCompleted can test whether it is an XMLPlayer; a new
        /// worker is created on each call.
        /// </summary>
        public void Run(XRunnable runnable, XInfo xInfo)
        {
            this.runnable = runnable;
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(
                delegate(object sender, DoWorkEventArgs e)
                {
                    XPlayer.GetInstance().RunXFile(runnable, xInfo);
                }
                );
            worker.RunWorkerCompleted +=
                new RunWorkerCompletedEventHandler(RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// For an XMLPlayer the message combines the player's error message, the error's message
        /// and, if present, the inner exception's message; otherwise the inner message is preferred
        /// over the outer one. RunXFile's rethrow wraps the original exception as InnerException,
        /// so in that case the inner message is the original one.
        /// </summary>
        void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (runnable is XMLPlayer)
                {
                    StringBuilder msg = new StringBuilder();
                    msg.AppendLine(((XMLPlayer)runnable).GetErrorMessage());
                    msg.AppendLine("Message: " + e.Error.Message);
                    if (e.Error.InnerException != null)
                    {
                        msg.AppendLine("  " + e.Error.InnerException.Message);
                    }
                    HandleException(new Exception(msg.ToString(), e.Error));
                }
                else
                {
                    if (e.Error.InnerException != null)
                    {
                        HandleException(new Exception(e.Error.InnerException.Message, e.Error));
                    }
                    else
                    {
                        HandleException(new Exception(e.Error.Message, e.Error));
                    }
                }
            }
        }

        /// <summary>
        /// Throws on the thread that raises RunWorkerCompleted, with the worker error kept as
        /// InnerException.
        /// </summary>
        void HandleException(Exception e)
        {
            throw e;
        }
    }
}
